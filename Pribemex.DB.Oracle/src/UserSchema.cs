/*
 * Lists database users and reports the current one for the Oracle driver. The public getters pass
 * through to the base class, which relies on the GetCurrentUser and GetUsers overrides to run the
 * two queries below and read their first column.
 */
using System;
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Oracle;

internal class UserSchema : UserSchemaBase, IUserSchema
{
    private readonly string _currUserSqlText = "select user from dual";
    private readonly string _userSqlText = "SELECT USERNAME FROM SYS.ALL_USERS";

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
        string currentUser = string.Empty;
        // The delegate runs once per returned row and writes into the captured variable, so with
        // no row the result stays empty and with several rows the last one wins.
        Action<IDataReader> rowAction = delegate (IDataReader reader)
        {
            reader.GetString(0, out currentUser);
        };
        ExecuteSql(_currUserSqlText, rowAction);
        return currentUser;
    }

    protected override IList<string> GetUsers()
    {
        List<string> users = new List<string>();
        Action<IDataReader> rowAction = delegate (IDataReader reader)
        {
            reader.GetString(0, out var name);
            users.Add(name);
        };
        ExecuteSql(_userSqlText, rowAction);
        return users;
    }

    private class UserInfoIndex
    {
        public const int NAME_INDEX = 0;
    }
}
