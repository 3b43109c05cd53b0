/*
 * Base for group listings: a derived class supplies GetGroups and GetMembers(group), which can run
 * SQL through ExecuteSql, and the Do* methods answer by zero-based index or by name. Group names
 * are cached on first use. Members live in one shared buffer that only the DoGetMemberCount
 * overloads refill. DoGetMemberName reads that buffer as it stands, so callers first call
 * DoGetMemberCount for a group and then read its names by index.
 */
using System;
using System.Collections.Generic;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Base
{
    public abstract class GroupSchemaBase
    {
        protected readonly IDBDriver _dbDriver;
        private readonly List<string> _groups;
        /// <summary>
        /// Holds the members of whichever group the last DoGetMemberCount call loaded.
        /// </summary>
        private readonly List<string> _members;


        public GroupSchemaBase(IDBDriver dbDriver)
        {
            _dbDriver = dbDriver;
            _groups = new List<string>();
            _members = new List<string>();
        }

        /// <summary>
        ///     获取group总数
        /// </summary>
        /// <returns>group总数</returns>
        public int DoGetCount()
        {
            return InternalGetGroups().Count;
        }

        /// <summary>
        ///     获取特定的group名
        /// </summary>
        /// <param name="iGroupIndex">group序列，由调用者传进来（从0开始计数）</param>
        ///<returns>特定group的名称</returns>
        public string DoGetName(int iGroupIndex)
        {
            return InternalGetGroup(iGroupIndex);
        }

        /// <summary>
        ///     获取group中member成员的总数
        /// </summary>
        /// <param name="iGroupIndex">group序列，由调用者传进来（从0开始计数）</param>
        ///<returns>group中member成员的总数</returns>
        public int DoGetMemberCount(int iGroupIndex)
        {
            return InternalGetMembers(iGroupIndex, true).Count;
        }

        /// <summary>
        ///     获取group中member成员的总数
        /// </summary>
        /// <param name="strGroupName">group名称</param>
        ///<returns>group中member成员的总数</returns>
        public int DoGetMemberCount(string strGroupName)
        {
            return InternalGetMembers(strGroupName, true).Count;
        }

        /// <summary>
        ///     获取group中指定member的名称
        /// </summary>
        /// <param name="iGroupIndex">group序列，由调用者传进来（从0开始计数）</param>
        ///<param name="iMemberIndex">member序列，由调用者传进来（从0开始计数）</param>
        ///<returns>group中member成员的名称</returns>
        public string DoGetMemberName(int iGroupIndex, int iMemberIndex)
        {
            // With reacquireMember false, the group argument does not change what is read. For
            // example, after DoGetMemberCount("a") loaded [x, y], DoGetMemberName(1, 1) returns y
            // whatever group 1 is.
            var members = InternalGetMembers(iGroupIndex, false);
            return iMemberIndex >= 0 && members.Count > iMemberIndex ? members[iMemberIndex] : string.Empty;
        }

        /// <summary>
        ///     获取group中指定member的名称
        /// </summary>
        /// <param name="strGroupName">group名称</param>
        ///<param name="iMemberIndex">member序列，由调用者传进来（从0开始计数）</param>
        ///<returns>group中member成员的名称</returns>
        public string DoGetMemberName(string strGroupName, int iMemberIndex)
        {
            var members = InternalGetMembers(strGroupName, false);
            return iMemberIndex >= 0 && members.Count > iMemberIndex ? members[iMemberIndex] : string.Empty;
        }

        /// <summary>
        /// The query runs once; rows are read only on success, and the reader is closed in finally
        /// even if readData throws. The result reflects the query status alone, not a read that
        /// stopped early.
        /// </summary>
        protected bool ExecuteSql(string sqlText, Action<IDataReader> readData)
        {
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

        protected abstract IList<string> GetGroups();

        protected abstract IList<string> GetMembers(string strGroup);

        private IList<string> InternalGetGroups()
        {
            // An empty list counts as not loaded, so a source with no groups is queried on every
            // call.
            if (_groups.Count < 1)
            {
                var groups = GetGroups();
                _groups.AddRange(groups);
            }

            return _groups;
        }

        private string InternalGetGroup(int index)
        {
            var groups = InternalGetGroups();
            return index >= 0 && groups.Count > index ? groups[index] : string.Empty;
        }

        private IList<string> InternalGetMembers(int iGroupIndex, bool reacquireMember)
        {
            // An out-of-range index gives an empty name here, which the next step treats as no
            // group: the buffer is cleared and stays empty, so the count is 0.
            var strGroupName = DoGetName(iGroupIndex);
            var groups = InternalGetMembers(strGroupName, reacquireMember);
            return groups;
        }

        private IList<string> InternalGetMembers(string strGroupName, bool reacquireMember)
        {
            if (reacquireMember)
            {
                // Clearing before the name check makes a blank or whitespace name yield zero
                // members instead of leaving the previous group's members in place.
                _members.Clear();
                if (!string.IsNullOrWhiteSpace(strGroupName))
                {
                    var groups = GetMembers(strGroupName);
                    _members.AddRange(groups);
                }
            }

            return _members;
        }
    }
}
