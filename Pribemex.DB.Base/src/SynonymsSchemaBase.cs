/*
 * Lists synonyms through a driver and answers index-based or name-based questions about them and
 * their columns. Subclasses load the synonym list and the columns of one synonym. The list is
 * loaded on the first DoGetCount and cached, and index lookups read only that cache. Columns are
 * held in one shared list that DoGetColumnCount refills for a single synonym and DoGetColumnInfo
 * reads without reloading. So the count must be requested first for the synonym whose columns are
 * wanted.
 */
using System;
using System.Collections.Generic;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// Represents the synonyms schema.
    /// </summary>
    public abstract class SynonymsSchemaBase
    {
        protected readonly IDBDriver _dbDriver;
        /// <summary>
        /// Cached synonym list; it is filled by DoGetCount while it is empty.
        /// </summary>
        private readonly List<DBObject> _synonyms;
        /// <summary>
        /// Columns of the synonym last passed to DoGetColumnCount; the list is cleared and refilled
        /// on each such call.
        /// </summary>
        private readonly List<IColumnSchema> _columns;

        /// <summary>
        /// 加载同义词基本信息。
        /// </summary>
        protected abstract IList<DBObject> GetSynonyms();
        /// <summary>
        /// 通过同义词的Owner及其名称返回其列。
        /// </summary>
        /// <param name="strOwner">同义词所有者。</param>
        /// <param name="strName">同义词名称。</param>
        protected abstract IList<IColumnSchema> GetSynonymColumns(string strOwner, string strName);

        public SynonymsSchemaBase(IDBDriver dbDriver)
        {
            _dbDriver = dbDriver;
            _columns = new List<IColumnSchema>();
            _synonyms = new List<DBObject>();
        }

        public int DoGetCount()
        {
            return InternalGetSynonyms().Count;
        }

        /// <summary>
        /// Reads the cache only, so an index used before DoGetCount, or one out of range, gives an
        /// empty string.
        /// </summary>
        public string DoGetName(int iSynonymsIndex)
        {
            DBObject synonyms = InternalGetSynonyms(iSynonymsIndex);
            if (synonyms != null)
            {
                return synonyms.Name;
            }

            return string.Empty;
        }

        public string DoGetOwner(int iSynonymsIndex)
        {
            DBObject synonyms = InternalGetSynonyms(iSynonymsIndex);
            if (synonyms != null)
            {
                return synonyms.Owner;
            }

            return string.Empty;
        }

        /// <summary>
        /// An out-of-range index yields an empty owner and name, which leaves the column cache
        /// empty and the count at 0.
        /// </summary>
        public int DoGetColumnCount(int iSynonymsIndex)
        {
            string strOwner = DoGetOwner(iSynonymsIndex);
            string strName = DoGetName(iSynonymsIndex);

            return InternalGetColumns(strOwner, strName, true).Count;
        }

        public int DoGetColumnCount(string strOwner, string strName)
        {
            return InternalGetColumns(strOwner, strName, true).Count;
        }

        public IColumnSchema DoGetColumnInfo(int iSynonymsIndex, int iColumnIndex)
        {
            string strOwner = DoGetOwner(iSynonymsIndex);
            string strName = DoGetName(iSynonymsIndex);

            // Passes false, so the owner and name here do not reload anything; the columns cached
            // by the last DoGetColumnCount are indexed as they stand.
            IList<IColumnSchema> columns = InternalGetColumns(strOwner, strName, false);
            if (iColumnIndex >= 0 && columns.Count > iColumnIndex)
            {
                return columns[iColumnIndex];
            }

            return null;
        }

        public IColumnSchema DoGetColumnInfo(string strOwner, string strName, int iColumnIndex)
        {
            IList<IColumnSchema> columns = InternalGetColumns(strOwner, strName, false);
            if (iColumnIndex >= 0 && columns.Count > iColumnIndex)
            {
                return columns[iColumnIndex];
            }

            return null;
        }

        public bool DoGetIsSystem(int iIndex)
        {
            DBObject synonyms = InternalGetSynonyms(iIndex);
            return synonyms != null && synonyms.IsSystem;
        }

        /// <summary>
        /// Unlike the procedure version, the caller chooses the command behavior. Rows go to
        /// readData until Read fails or runs out, and once the query succeeds the reader is closed
        /// in every case. The return value reports only whether the query itself succeeded.
        /// </summary>
        protected bool ExecuteSql(string sqlText, int iCommandBehavior, Action<IDataReader> readData)
        {
            ISQLResult result = _dbDriver.ExecuteQuery(sqlText, iCommandBehavior, null, out var data);
            if (result.GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    while (data.Read(out bool bRead) == DBDriverConstants.SUCCESS && bRead)
                    {
                        readData(data);
                    }
                }
                finally
                {
                    data.Close();
                }
            }

            return result.GetDBCode() == DBDriverConstants.SUCCESS;
        }

        private IList<DBObject> InternalGetSynonyms()
        {
            // Loads only while the cache is empty; an empty result leads to a new query on the
            // next call.
            if (_synonyms.Count < 1)
            {
                IList<DBObject> synonyms = GetSynonyms();
                _synonyms.AddRange(synonyms);
            }

            return _synonyms;
        }

        private DBObject InternalGetSynonyms(int index)
        {
            if (index >= 0 && _synonyms.Count > index)
            {
                return _synonyms[index];
            }

            return null;
        }

        private IList<IColumnSchema> InternalGetColumns(string strOwner, string strName, bool reacquireColumns)
        {
            if (reacquireColumns)
            {
                _columns.Clear();
                // Both owner and name must be non-blank; otherwise the cache stays cleared and
                // callers see zero columns.
                if (!string.IsNullOrWhiteSpace(strOwner) && !string.IsNullOrWhiteSpace(strName))
                {
                    IList<IColumnSchema> columns = GetSynonymColumns(strOwner, strName);
                    _columns.AddRange(columns);
                }
            }

            return _columns;
        }
    }
}
