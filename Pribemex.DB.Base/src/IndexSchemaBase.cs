/*
 * Describes one index. Name, table, owner and the unique, clustered and primary-key flags are
 * fixed at construction, while Ascending and the Columns list of (sequence, column name) pairs are
 * set afterwards.
 */
using System.Collections.Generic;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Base
{
    public class IndexSchemaBase: IIndexSchema
    {
        public IndexSchemaBase(string strName, string strTable, string strOnwer, bool bUnique, bool bClustered,
            bool bIsPrimaryKey)
        {
            Name = strName;
            Table = strTable;
            Owner = strOnwer;
            Unique = bUnique;
            Clustered = bClustered;
            IsPrimaryKey = bIsPrimaryKey;

            Columns = new List<KeyValuePair<int, string>>();
        }

        private string Name { get; }

        private string Table { get; }

        private string Owner { get; }

        private bool Unique { get; }

        /// <summary>
        /// Readable both as this property and through IsPrimaryKeyEntry; both return the
        /// constructor's value.
        /// </summary>
        public bool IsPrimaryKey { get; }

        private bool Clustered { get; }

        /// <summary>
        /// The constructor does not set this, so GetAscending returns false until a caller assigns
        /// it.
        /// </summary>
        public bool Ascending { get; set; }

        public IList<KeyValuePair<int, string>> Columns { get; }

        public string GetName()
        {
            return Name;
        }

        public string GetOwner()
        {
            return Owner;
        }

        public string GetTable()
        {
            return Table;
        }

        public bool GetUnique()
        {
            return Unique;
        }

        public bool GetAscending()
        {
            return Ascending;
        }

        public bool GetClustered()
        {
            return Clustered;
        }

        public int GetColumnCount()
        {
            return Columns.Count;
        }

        public string GetColumnName(int index)
        {
            // Reads by list position, not by the stored sequence Key. An index outside 0..Count-1
            // throws, unlike the Do* getters of the schema base classes, which return empty
            // values.
            return Columns[index].Value;
        }

        public int GetColumnSequence(int index)
        {
            return Columns[index].Key;
        }

        public bool IsPrimaryKeyEntry()
        {
            return IsPrimaryKey;
        }
    }
}
