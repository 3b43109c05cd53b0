/*
 * Issues SQL Anywhere group administration statements: making a user a group, undoing that, and
 * granting or revoking a user's membership in a group. Each public method fills one fixed template
 * with quoted identifiers and runs it through the driver's ExecuteNonQuery. It returns that call's
 * ISQLResult unchanged.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere
{
    internal class GroupManager : GroupManagerBase, IGroupManager
    {
        private readonly string _createGroupSql = "GRANT GROUP TO {0}";
        private readonly string _dropGroupSql = "REVOKE GROUP FROM {0}";
        /// <summary>
        /// {0} is the group and {1} the member; AddMemeber and RemoveMemeber fill them in that
        /// order.
        /// </summary>
        private readonly string _addMemberSql = "GRANT MEMBERSHIP IN GROUP {0} TO {1}";
        private readonly string _removeMemberSql = "REVOKE MEMBERSHIP IN GROUP {0} FROM {1}";

        public GroupManager(IDBDriver dbDriver)
            : base(dbDriver)
        {
        }

        public ISQLResult CreateGroup(string strGroup)
        {
            string strSql = string.Format(_createGroupSql, QuoteIdentifier(strGroup));
            return _dbDriver.ExecuteNonQuery(strSql, null);
        }

        public ISQLResult DeleteGroup(string strGroup)
        {
            string strSql = string.Format(_dropGroupSql, QuoteIdentifier(strGroup));
            return _dbDriver.ExecuteNonQuery(strSql, null);
        }

        public ISQLResult RemoveMemeber(string strGroup, string strMember)
        {
            string strSql = string.Format(_removeMemberSql, QuoteIdentifier(strGroup), QuoteIdentifier(strMember));
            return _dbDriver.ExecuteNonQuery(strSql, null);
        }

        public ISQLResult AddMemeber(string strGroup, string strMember)
        {
            string strSql = string.Format(_addMemberSql, QuoteIdentifier(strGroup), QuoteIdentifier(strMember));
            return _dbDriver.ExecuteNonQuery(strSql, null);
        }

        /// <summary>
        /// Wraps the name in double quotes and doubles any embedded double quote, so ab"c becomes
        /// "ab""c". A null name becomes the empty quoted identifier "".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
