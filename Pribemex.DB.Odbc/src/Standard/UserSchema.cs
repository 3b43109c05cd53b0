/*
 * Provides user metadata for the Standard ODBC driver, supplying no users: the current user is an
 * empty string and the user list is empty. The public members forward to UserSchemaBase's
 * Do-methods, which draw on these two overrides.
 */
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Standard
{
    internal class UserSchema : UserSchemaBase, IUserSchema
    {
        public UserSchema(IDBDriver dbDriver) : base(dbDriver)
        {

        }

        public int GetCount()
        {
            return DoGetCount();
        }

        public string GetCurrentName()
        {
            return DoGetCurrentName();
        }

        public string GetName(int iIndex)
        {
            return DoGetName(iIndex);
        }

        protected override string GetCurrentUser()
        {
            // Returns an empty string on every call, with no query to the database.
            return string.Empty;
        }

        protected override IList<string> GetUsers()
        {
            return new List<string>();
        }
    }
}
