/*
 * Immutable description of one foreign key, read back through the IForeignKeySchema getters.
 * Columns starts empty and is the only part changed after construction, by adding (sequence,
 * column name) pairs to the public list.
 */
using System.Collections.Generic;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Base
{
    public class ForeignKeySchemaBase: IForeignKeySchema
    {
        public ForeignKeySchemaBase(string strName, string strTable, string strOnwer, string pkTableName, string pkTableOwner, int deleteRule)
        {
            Name = strName;
            Table = strTable;
            Owner = strOnwer;
            // DeleteRule is kept as the raw int given, with no range check.
            DeleteRule = deleteRule;
            PkTableName = pkTableName;
            PkTableOwner = pkTableOwner;

            Columns = new List<KeyValuePair<int, string>>();
        }

        private string Name { get; }

        private string Table { get; }

        private string Owner { get; }

        private string PkTableName { get; }

        private string PkTableOwner { get; }

        private int DeleteRule { get; }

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

        public int GetColumnCount()
        {
            return Columns.Count;
        }

        public string GetColumnName(int index)
        {
            // The index is a position in Columns in insertion order, while GetColumnSequence
            // returns the stored Key, which need not equal that position. An index outside
            // 0..Count-1 throws from the list instead of returning a default.
            return Columns[index].Value;
        }

        public int GetColumnSequence(int index)
        {
            return Columns[index].Key;
        }

        public string GetPkTableName()
        {
            return PkTableName;
        }

        public int GetDeleteRule()
        {
            return DeleteRule;
        }

        public string GetPkTableOwner()
        {
            return PkTableOwner;
        }
    }
}
