/*
 * Reads the SQL Server user list and the current user name by running two queries through
 * ExecuteSql and taking the first column of each row. The public members forward to the base
 * class's Do* methods, and the two overrides supply their data.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pribemex.DB.SQLServer
{
    internal class UserSchema:UserSchemaBase ,IUserSchema
    {
        private readonly String _currUserSqlText = "select current_user";
        private readonly String _userSqlText = "select name from sys.sysusers";

        private class UserInfoIndex
        {
            public const int NAME_INDEX = 0;
        }

        public UserSchema(IDBDriver dbDriver):base(dbDriver)
        {
        }

        public int GetCount()
        {
            return DoGetCount();
        }

        public String GetCurrentName()
        {
            return DoGetCurrentName();
        }

        public String GetName(int iIndex)
        {
            return DoGetName(iIndex);
        }

        protected override String GetCurrentUser()
        {
            // Starts empty so a query that returns no row yields an empty string rather than null.
            string currentUser = String.Empty;
            Action<IDataReader> callback = reader =>
            {
                reader.GetString(0, out currentUser);
            };

            ExecuteSql(_currUserSqlText, callback);
            return currentUser;
        }

        protected override IList<String> GetUsers()
        {
             List<string> users = new List<string> ();
            // Adds one name per row of sys.sysusers in the order the server returns them.
            Action<IDataReader> callback = reader =>
            {
                reader.GetString(0, out string user);
                users.Add(user);
            };

            ExecuteSql(_userSqlText, callback);
            return users;
        }

    }
}
