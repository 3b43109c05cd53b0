/*
 * Connects the driver from CDBDriverProvider.CreateDriver(4) through a secured,
 * semicolon-separated property string instead of separate server, user and password arguments,
 * once with the environment's password and once with a wrong one. FirstCell reads one value back
 * to prove which database and user the connection landed on.
 */
using Pribemex.DB.Base;
using Pribemex.DB.Proxy;
using static Pribemex.DB.Tests.DriverValues;

namespace Pribemex.DB.Tests;

// Connect(strSecurityConnect, ...) hands the string to the host's DBI_GetSecurityConnectPropValue,
// here the PBSHR stand-in (stubs/pbshr), and connects with the properties it gives back.
public class SecurityConnectTests
{
    static readonly int OK = DBDriverConstants.SUCCESS;

    /// <summary>
    /// Returns the first column of the first row as a string and closes the reader. The test fails
    /// if the query fails or returns no row.
    /// </summary>
    static string FirstCell(IDBDriver driver, string sql)
    {
        var result = driver.ExecuteQuery(sql, DBDriverCommandBehavior.DEFAULT, null, out var reader);
        Assert.True(result.GetDBCode() == OK, result.GetErrorText());
        Assert.Equal(OK, reader.Read(out var canRead));
        Assert.True(canRead);
        reader.GetValue(0, out var value);
        reader.Close();
        return Convert.ToString(value);
    }

    [Fact]
    public void PostgreSql_ConnectsFromSecuredString_WrongLogPassReportsServerError()
    {
        string Secured(string password) =>
            $"DBMS=PostgreSQL;ServerName={Env("PG_HOST", "127.0.0.1")};Database={Env("PG_DATABASE", "pbtest")};" +
            $"UserId={Env("PG_USER", "pbtest")};LogId={Env("PG_USER", "pbtest")};LogPass={password}";
        var driver = CDBDriverProvider.CreateDriver(4);
        driver.GetDBParam(out var dbParam);
        dbParam.SetValue("port", Env("PG_PORT", "5432"));
        Assert.Equal(OK, driver.Connect(Secured(Env("PG_PASSWORD", "pbtest")), dbParam, out var message, out _));
        // The database and the user on the server must be the ones named in the secured string.
        Assert.Equal(Env("PG_DATABASE", "pbtest") + "|" + Env("PG_USER", "pbtest"), FirstCell(driver, "select current_database() || '|' || current_user"));
        driver.DisConnect();

        var wrong = CDBDriverProvider.CreateDriver(4);
        wrong.GetDBParam(out dbParam);
        dbParam.SetValue("port", Env("PG_PORT", "5432"));
        // A wrong LogPass must reach the server and come back as its authentication error.
        Assert.NotEqual(OK, wrong.Connect(Secured("not-the-password"), dbParam, out message, out _));
        Assert.Contains("password authentication failed", message);
    }
}
