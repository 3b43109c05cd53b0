using System.Collections.Generic;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// Represents the primary key of a table.
    /// </summary>
    public class PrimaryKeySchemaBase : IPrimaryKeySchema
    {
        /// <summary>
        /// Values are stored as given, with no null or empty checks; the getters return them
        /// unchanged.
        /// </summary>
        public PrimaryKeySchemaBase(string strName, string strTable, string strOnwer, bool bClustered)
        {
            Name = strName;
            Table = strTable;
            Owner = strOnwer;
            Clustered = bClustered;

            // Columns starts empty and is filled by the caller after construction; each entry
            // pairs the key sequence (Key) with the column name (Value).
            Columns = new List<KeyValuePair<int, string>>();
        }

        /// <summary>
        /// 获取主键名称
        /// </summary>
        private string Name { get; }

        /// <summary>
        /// 获取表名
        /// </summary>
        private string Table { get; }

        /// <summary>
        /// 获取Owner
        /// </summary>
        private string Owner { get; }

        /// <summary>
        /// 获取主键是否聚簇
        /// </summary>
        private bool Clustered { get; }

        /// <summary>
        /// 获取主键包含的列信息
        /// </summary>
        public IList<KeyValuePair<int, string>> Columns { get; }

        /// <summary>
        /// 获取主键名。
        /// </summary>
        /// <returns>主键名。</returns>
        public string GetName()
        {
            return Name;
        }

        /// <summary>
        /// 获取Owner。
        /// </summary>
        /// <returns>Owner。</returns>
        public string GetOwner()
        {
            return Owner;
        }

        /// <summary>
        /// 获取表名。
        /// </summary>
        /// <returns>表名。</returns>
        public string GetTable()
        {
            return Table;
        }

        public bool GetClustered()
        {
            return Clustered;
        }

        /// <summary>
        /// Number of columns.
        /// </summary>
        /// <returns>Number of columns.</returns>
        public int GetColumnCount()
        {
            return Columns.Count;
        }

        /// <summary>
        /// Column name at the specified position.
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>Column name.</returns>
        public string GetColumnName(int index)
        {
            // No bounds check here, so an index outside 0..Count-1 throws from the list rather
            // than returning an empty name.
            return Columns[index].Value;
        }

        /// <summary>
        /// Column sequence at the specified position.
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>Column sequence.</returns>
        public int GetColumnSequence(int index)
        {
            // The sequence is whatever Key was added, not the position; entries are not sorted, so
            // index 0 need not hold sequence 1.
            return Columns[index].Key;
        }
    }
}
