/*
 * Base for event listings: a derived class supplies GetEvents, which can run SQL through
 * ExecuteSql, and the public Do* methods read the resulting list by zero-based index. The list is
 * fetched on first use and then reused, so once it holds entries the same instance no longer sees
 * database changes.
 */
using System;
using System.Collections.Generic;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Base
{
    public abstract class EventSchemaBase
    {
        protected readonly IDBDriver _dbDriver;
        private readonly List<DBObject> _events;

        public EventSchemaBase(IDBDriver dbDriver)
        {
            _dbDriver = dbDriver;
            _events = new List<DBObject>();
        }

        /// <summary>
        ///     获取Event总数
        /// </summary>
        /// <returns>Event总数</returns>
        public int DoGetCount()
        {
            return InternalGetEvents().Count;
        }

        /// <summary>
        ///     获取Event名称
        /// </summary>
        /// <param name="iIndex">Event序列，由调用者传进来（从0开始计数）</param>
        ///<returns>该Event名字</returns>
        public string DoGetName(int iIndex)
        {
            var events = InternalGetEvents();
            // Any out-of-range index, negative ones included, gives an empty string instead of
            // throwing.
            return iIndex >= 0 && events.Count > iIndex ? events[iIndex].Name : string.Empty;
        }

        /// <summary>
        ///     获取Event所属用户
        /// </summary>
        /// <param name="iIndex">Event序列，由调用者传进来（从0开始计数）</param>
        ///<returns>Event所属用户</returns>
        public string DoGetOwner(int iIndex)
        {
            var events = InternalGetEvents();
            return iIndex >= 0 && events.Count > iIndex ? events[iIndex].Owner : string.Empty;
        }

        protected bool ExecuteSql(string sqlText, Action<IDataReader> readData)
        {
            // Rows are read only when the query succeeds, and the reader is closed in finally even
            // if readData throws. The return value reports only the query's status, not whether
            // reading stopped early.
            var results = _dbDriver.ExecuteQuery(sqlText, DBDriverCommandBehavior.DEFAULT, null, out var dataReader);
            if (results.GetDBCode() == DBDriverConstants.SUCCESS)
                try
                {
                    while (dataReader.Read(out var hasDataReady) == DBDriverConstants.SUCCESS && hasDataReady)
                        readData(dataReader);
                }
                finally
                {
                    dataReader.Close();
                }

            return results.GetDBCode() == DBDriverConstants.SUCCESS;
        }

        protected abstract IList<DBObject> GetEvents();

        private IList<DBObject> InternalGetEvents()
        {
            // An empty cache counts as not loaded, so if GetEvents returns no rows it is called
            // again on every access.
            if (_events.Count < 1)
            {
                var events = GetEvents();
                _events.AddRange(events);
            }

            return _events;
        }
    }
}
