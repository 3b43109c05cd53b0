/*
 * Supplies user names to UserSchemaBase: the session user comes from CURRENT USER and every user
 * comes from sys.SYSUSER, while the public members forward to the base class's Do* helpers.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere;

internal class UserSchema : UserSchemaBase, IUserSchema
{
    private readonly string _currUserSqlText = "select CURRENT USER";
    private readonly string _userSqlText = "select user_name from sys.SYSUSER";

    private class UserInfoIndex
    {
        public const int NAME_INDEX = 0;
    }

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

    /// <summary>
    /// Stays the empty string if the query returns no row, because only the callback overwrites it,
    /// with column 0.
    /// </summary>
    protected override string GetCurrentUser()
    {
        string currentUser = string.Empty;
        ExecuteSql(_currUserSqlText, reader => reader.GetString(0, out currentUser));
        return currentUser;
    }

    /// <summary>
    /// Names are added in the order the query returns them, with no sorting or duplicate check.
    /// </summary>
    protected override IList<string> GetUsers()
    {
        List<string> users = new List<string>();
        ExecuteSql(_userSqlText, reader =>
        {
            reader.GetString(UserInfoIndex.NAME_INDEX, out var user);
            users.Add(user);
        });
        return users;
    }
}
