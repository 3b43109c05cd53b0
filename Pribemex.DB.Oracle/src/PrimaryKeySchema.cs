/*
 * Extends the base primary-key description with the name of the index behind the key, stored at
 * construction and returned unchanged by GetIndexName.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Oracle
{
    internal class PrimaryKeySchema : PrimaryKeySchemaBase
    {
        private string indexName;

        public PrimaryKeySchema(string strName, string strIndexName, string strTable, string strOnwer, bool bClustered) : base(strName, strTable, strOnwer, bClustered)
        {
            this.indexName = strIndexName;
        }

        public string GetIndexName()
        {
            return indexName;
        }
    }
}
