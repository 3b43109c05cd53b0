/*
 * Reads SQL Anywhere system views to list groups and their members for the base schema class.
 * GetGroups selects the names of users flagged as groups from sys.SYSUSERLIST. GetMembers selects
 * the member names of one group from sys.SYSGROUPS. Both collect column 0 through a callback
 * handed to ExecuteSql, and the public accessors forward to the base's Do* methods without adding
 * anything.
 */
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere
{
    internal class GroupSchema : GroupSchemaBase, IGroupSchema
    {
        private readonly string _groupSqlText = "select name from sys.SYSUSERLIST where user_group='Y'";
        private readonly string _membersSqlText = "select member_name from sys.SYSGROUPS where group_name='{0}'";

        public GroupSchema(IDBDriver dbDriver)
            : base(dbDriver)
        {
        }

        public int GetCount()
        {
            return DoGetCount();
        }

        public string GetName(int iGroupIndex)
        {
            return DoGetName(iGroupIndex);
        }

        public int GetMemberCount(int iGroupIndex)
        {
            return DoGetMemberCount(iGroupIndex);
        }

        public int GetMemberCount(string strGroupName)
        {
            return DoGetMemberCount(strGroupName);
        }

        public string GetMemberName(int iGroupIndex, int iMemberIndex)
        {
            return DoGetMemberName(iGroupIndex, iMemberIndex);
        }

        public string GetMemberName(string strGroupName, int iMemberIndex)
        {
            return DoGetMemberName(strGroupName, iMemberIndex);
        }

        /// <summary>
        /// A fresh list is built on every call, so nothing is cached here. Names are appended in
        /// the order the callback receives them.
        /// </summary>
        protected override IList<string> GetGroups()
        {
            List<string> groups = new List<string>();
            void Action(IDataReader reader)
            {
                reader.GetString(GroupInfoIndex.NAME_INDEX, out string group);
                groups.Add(group);
            }
            ExecuteSql(_groupSqlText, Action);
            return groups;
        }

        protected override IList<string> GetMembers(string strGroup)
        {
            List<string> members = new List<string>();
            void Action(IDataReader reader)
            {
                reader.GetString(MemberInfoIndex.NAME_INDEX, out string member);
                members.Add(member);
            }
            // The group name goes inside a single-quoted literal, so backslashes are doubled and
            // then single quotes are doubled: O'Hare becomes O''Hare. A null name formats as
            // empty, which queries group_name=''.
            ExecuteSql(string.Format(_membersSqlText, strGroup?.Replace("\\", "\\\\").Replace("'", "''")), Action);
            return members;
        }

        /// <summary>
        /// Column positions in the result rows; 0 matches the single column each query selects.
        /// </summary>
        private class GroupInfoIndex
        {
            public const int NAME_INDEX = 0;
        }

        private class MemberInfoIndex
        {
            public const int NAME_INDEX = 0;
        }
    }
}
