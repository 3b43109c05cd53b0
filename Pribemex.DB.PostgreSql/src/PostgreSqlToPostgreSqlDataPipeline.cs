/*
 * Pipeline for copying PostgreSQL into PostgreSQL, where source type names are used as they are,
 * without translation.
 */
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    internal class PostgreSqlToPostgreSqlDataPipeline : DataPipelineBase, IDataPipeline
    {
        public PostgreSqlToPostgreSqlDataPipeline(IDBDriver dbDriver)
            : base(dbDriver)
        {
        }

        /// <summary>
        /// Returns the source type name unchanged and always reports success, without calling the
        /// base lookup.
        /// </summary>
        public int GetMappingTypeName(string srcTypeName, out string mappingTypeName)
        {
            mappingTypeName = srcTypeName;
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Empty mapper, since GetMappingTypeName in this class never reads a type table.
        /// </summary>
        protected override IReadOnlyDictionary<string, string> CreateTypeMapper()
        {
            return new Dictionary<string, string>();
        }
    }
}
