/*
 * Creates users, changes their passwords and removes them by formatting GRANT CONNECT and REVOKE
 * CONNECT statements and running them through the driver. User names are double-quoted as
 * identifiers and passwords single-quoted as literals before they go into the statements.
 * ChangePassword first looks the user up through the driver's user schema, and reissues the create
 * statement only for a user that exists.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere;

internal class UserManager : UserManagerBase, IUserManager
{
    private readonly string _createUserSql = "GRANT CONNECT TO {0} IDENTIFIED BY {1}";
    private readonly string _dropUserSql = "REVOKE CONNECT FROM {0}";

    public UserManager(IDBDriver dbDriver) : base(dbDriver)
    {
    }

    /// <summary>
    /// Returns a SQLResultBase built with -1, without running any SQL, when the user is not found
    /// or the user list could not be read (ExistUser gives false or null).
    /// </summary>
    public ISQLResult ChangePassword(string strUser, string strPassword)
    {
        bool? isUserExist = ExistUser(strUser);
        if (isUserExist.HasValue && isUserExist.Value)
        {
            string createUser = string.Format(_createUserSql, QuoteIdentifier(strUser), QuoteLiteral(strPassword));
            return _dbDriver.ExecuteNonQuery(createUser);
        }

        return new SQLResultBase(-1, 0, string.Empty, string.Empty);
    }

    public ISQLResult CreateUser(string strUser, string strPassword)
    {
        string createUser = string.Format(_createUserSql, QuoteIdentifier(strUser), QuoteLiteral(strPassword));
        return _dbDriver.ExecuteNonQuery(createUser);
    }

    public ISQLResult DeleteUser(string strUser)
    {
        string deleteUser = string.Format(_dropUserSql, QuoteIdentifier(strUser));
        return _dbDriver.ExecuteNonQuery(deleteUser);
    }

    /// <summary>
    /// Scans all user names case-insensitively. Null means the driver did not return SUCCESS for
    /// the user schema, and false means no name matched.
    /// </summary>
    private bool? ExistUser(string strUser)
    {
        IUserSchema schema;
        var result = _dbDriver.GetUserSchema(out schema);
        if (result == DBDriverConstants.SUCCESS)
        {
            var userSchema = schema;
            var count = userSchema.GetCount();
            var outValue = false;
            for (var i = 0; i < count; i++)
            {
                var userName = userSchema.GetName(i);
                if (userName.Equals(strUser, StringComparison.OrdinalIgnoreCase))
                {
                    outValue = true;
                    break;
                }
            }

            return outValue;
        }

        return null;
    }

    /// <summary>
    /// Wraps the value in double quotes and doubles any inner ones, so ab"c becomes "ab""c".
    /// </summary>
    private static string QuoteIdentifier(string value)
    {
        return "\"" + value.Replace("\"", "\"\"") + "\"";
    }

    /// <summary>
    /// Doubles backslashes and single quotes, then adds the surrounding single quotes, so it's
    /// becomes 'it''s'.
    /// </summary>
    private static string QuoteLiteral(string value)
    {
        return "'" + value.Replace("\\", "\\\\").Replace("'", "''") + "'";
    }

}
