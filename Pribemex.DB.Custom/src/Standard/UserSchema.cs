/*
 * Exposes the database's user list and current user name through the base class's Do* methods,
 * with the two protected overrides supplying the current user name and the user list that the base
 * class reads from.
 */
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard
{
    internal class UserSchema : UserSchemaBase, IUserSchema
    {
        public UserSchema(IDBDriver dbDriver)
            : base(dbDriver)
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
            return string.Empty;
        }

        protected override IList<string> GetUsers()
        {
            return new List<string>();
        }
    }
}
