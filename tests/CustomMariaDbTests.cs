/*
 * Runs the provider-neutral custom driver against a MariaDB server through the MySql.Data provider
 * file, with host, port, database, user and password read from environment variables or loopback
 * defaults. xUnit builds a new instance for each test, so each test gets its own connection from
 * the constructor, which fails the test unless Connect returns SUCCESS, and Dispose disconnects it
 * afterwards. The tests cover the login paths (wrong password, a password with separator
 * characters, the secured connect string), procedures with in and out arguments, the schema,
 * config and helper objects the driver picks for this server, and a catalog round trip through
 * CustomDrivers.CatalogRoundTrip.
 */
using Pribemex.DB.Base;
using Pribemex.DB.Proxy;
using static Pribemex.DB.Tests.DriverValues;

namespace Pribemex.DB.Tests;

/// <summary>The provider-neutral driver on MariaDB through the MySql.Data provider file.</summary>
public class CustomMariaDbTests : IDisposable
{
    /// <summary>
    /// The provider string holds no user or password; Connect passes them separately, so the same
    /// string serves every login in these tests.
    /// </summary>
    private static readonly string ProviderString = $"Server={Env("MY_HOST", "127.0.0.1")};Port={Env("MY_PORT", "3306")};Database={Env("MY_DATABASE", "pbtest")}";

    private readonly IDBDriver _driver;

    public CustomMariaDbTests()
    {
        // The code and message are checked here, so a server that can't be reached fails each test
        // at construction with the driver's own message.
        _driver = Connect(Env("MY_PASSWORD", "pbtest"), out var code, out var message);
        Assert.True(code == DBDriverConstants.SUCCESS, message);
    }

    /// <summary>
    /// Static, so a test can try another password without touching _driver; code and message come
    /// back as out values so a caller can assert on a failure as well as a success.
    /// </summary>
    private static IDBDriver Connect(string password, out int code, out string message) =>
        CustomDrivers.Connect(CustomDrivers.ProviderFile("MySql.Data"), ProviderString, Env("MY_USER", "pbtest"), password, out code, out message);

    /// <summary>
    /// Runs after each test, since xUnit disposes every test class instance it creates.
    /// </summary>
    public void Dispose() => _driver.DisConnect();

    [Fact]
    public void Connect_ReadsTheVersionAndReportsAWrongPassword()
    {
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetVersion(out var version));
        // The version string must name MariaDB, showing it was read from the server this
        // connection reached.
        Assert.Contains("MariaDB", version);
        // This failed login goes through the static Connect and leaves the open _driver alone; the
        // server's refusal text reaches the caller through message.
        Connect("wrong", out var code, out var message);
        Assert.Equal(DBDriverConstants.FAILURE, code);
        Assert.Contains("Access denied", message);
        // A password holding ';' and '=' stays one value (.ci/services.sh makes this login).
        CustomDrivers.Connect(CustomDrivers.ProviderFile("MySql.Data"), ProviderString, "pb_semi", "pb;semi=1", out code, out message).DisConnect();
        Assert.True(code == DBDriverConstants.SUCCESS, message);
        // The host's secured connect string gives the login (the PBSHR stand-in reads it plain).
        var secured = CDBDriverProvider.CreateDriver(DBDriverConstants.STANDARD_TYPE);
        secured.GetDBParam(out var dbParam);
        // DriverFile points the standard driver at the same MySql.Data provider file the custom
        // Connect uses.
        dbParam.SetValue("DriverFile", CustomDrivers.ProviderFile("MySql.Data"));
        // A copy of the provider string, so a wipe would show here and not in the other tests.
        dbParam.SetValue("providerstring", new string(ProviderString));
        // Here the login travels as LogId and LogPass in a connect string, beside the DBParam, not
        // as separate arguments.
        code = secured.Connect($"LogId={Env("MY_USER", "pbtest")};LogPass={Env("MY_PASSWORD", "pbtest")}", dbParam, out message, out _);
        Assert.True(code == DBDriverConstants.SUCCESS, message);
        // DO evaluates an expression and returns no rows, so this is the smallest statement that
        // shows the secured connection works.
        Assert.Equal(DBDriverConstants.SUCCESS, secured.ExecuteNonQuery("do 1").GetDBCode());
        // The providerstring value must still equal the original text after Connect and a
        // statement have run.
        Assert.True(dbParam.TryGetValue("providerstring", out string providerString) && providerString == ProviderString);
        secured.DisConnect();
    }

    [Fact]
    public void Procedures_RunWithInAndOutArgumentsAndThroughExecute()
    {
        _driver.ExecuteNonQuery("drop procedure if exists cu_p1");
        // cu_p1 both sets an out argument and returns a two-row result, so one call checks both
        // paths: with a = 20 the rows are 21 and 22 and b is 40.
        _driver.ExecuteNonQuery("create procedure cu_p1(in a int, out b int) begin set b = a * 2; select a + 1 as x union all select a + 2; end");
        var result = _driver.ExecuteProcedure("cu_p1", 0, DriverValues.Arguments(("a", 20)), out var outArguments, out _, out var reader);
        Assert.True(result.GetDBCode() == DBDriverConstants.SUCCESS, result.GetErrorText());
        // MariaDB returns the sums as 64-bit integers, hence 21L and 22L; ReadAll also closes the
        // reader, which the out value check below relies on.
        Assert.Equal(new object[] { 21L, 22L }, DriverValues.ReadAll(reader).Select(r => r[0]));
        // The provider fills the out value once the reader is closed; the argument reads it then.
        Assert.Equal(40, Convert.ToInt32(outArguments.GetArgument(0).GetValue()));
        _driver.ExecuteNonQuery("drop procedure if exists cu_p2");
        _driver.ExecuteNonQuery("create procedure cu_p2(in a int) select a + 1 as x union all select a + 2");
        // The "execute name arguments" text is run as a call of cu_p2 with a = 5, giving rows 6
        // and 7.
        result = _driver.ExecuteCommand("execute cu_p2 5", 0, out _, out _, out reader);
        Assert.True(result.GetDBCode() == DBDriverConstants.SUCCESS, result.GetErrorText());
        Assert.Equal(new object[] { 6L, 7L }, DriverValues.ReadAll(reader).Select(r => r[0]));
        // Only a code other than SUCCESS is required for a procedure that doesn't exist.
        Assert.NotEqual(DBDriverConstants.SUCCESS, _driver.ExecuteCommand("execute cu_nowhere 5", 0, out _, out _, out _).GetDBCode());
    }

    [Fact]
    public void Schema_MySqlTablesStandardViewsProceduresAndTypes()
    {
        // Every object is dropped and created again, so a run doesn't depend on what an earlier
        // run left behind.
        _driver.ExecuteNonQuery("drop view if exists cu_v1");
        _driver.ExecuteNonQuery("drop table if exists cu_t1");
        // Three columns, a primary key and one named index; the mediumint column feeds the type
        // check further down.
        _driver.ExecuteNonQuery("create table cu_t1 (id int primary key, name varchar(20) not null, size mediumint, key cu_ix1 (name))");
        _driver.ExecuteNonQuery("create view cu_v1 as select id, name from cu_t1");
        _driver.ExecuteNonQuery("drop procedure if exists cu_p3");
        _driver.ExecuteNonQuery("create procedure cu_p3(in a int, out b varchar(10)) set b = 'x'");
        var owner = Env("MY_DATABASE", "pbtest");
        // The table schema is the MySQL-specific class, while the view schema checked below is the
        // Standard one.
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetTableSchema(out var tables));
        Assert.Equal("Pribemex.DB.Custom.MySql.TableSchema", tables.GetType().FullName);
        // Lookups go by owner and table name, the owner being the database name.
        Assert.Equal(3, tables.GetColumnCount(owner, "cu_t1"));
        // Column positions are zero-based, so position 1 is the second column.
        Assert.Equal("name", tables.GetColumnName(owner, "cu_t1", 1));
        // One index per name, the rows of its columns joined.
        Assert.Equal("PRIMARY,cu_ix1", string.Join(",", Enumerable.Range(0, tables.GetIndexCount(owner, "cu_t1")).Select(i => tables.GetIndexName(owner, "cu_t1", i))));
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetViewSchema(out var views));
        Assert.Equal("Pribemex.DB.Custom.Standard.ViewSchema", views.GetType().FullName);
        Assert.Equal(2, views.GetColumnCount(owner, "cu_v1"));
        // Single fails if the view is listed twice or not at all; its position then gives its
        // owner.
        var view = Enumerable.Range(0, views.GetCount()).Single(i => views.GetName(i) == "cu_v1");
        Assert.Equal(owner, views.GetOwner(view));
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetProcedureSchema(out var procedures));
        Assert.Equal(2, procedures.GetParameterCount(owner, "cu_p3"));
        // Position 1 is b, and its direction is compared as the integer value of
        // ParameterDirection.Output.
        Assert.Equal(("b", (int)System.Data.ParameterDirection.Output), (procedures.GetParameter(owner, "cu_p3", 1).GetName(), procedures.GetParameter(owner, "cu_p3", 1).GetDirection()));
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetMetadataTypeSchema(out var types));
        // A type name with a length in parentheses still maps to VARCHAR.
        Assert.Equal((int)PBAdoType.VARCHAR, types.GetPBAdoType("varchar(20)"));
        Assert.Equal((int)PBDataType.LONG, types.GetPBDataType("int"));
        // A name no entity has falls back to CHAR on both sides.
        Assert.Equal(((int)PBAdoType.CHAR, (int)PBDataType.CHAR), (types.GetPBAdoType("no_such_type"), types.GetPBDataType("no_such_type")));
        // A type only the server reports is added from its CLR type: an integer takes no length.
        Assert.Equal((false, (int)PBAdoType.INT), (types.IsLengthValid("mediumint"), types.GetPBAdoType("mediumint")));
        // These four schemas are returned as objects even though each lists nothing, so GetCount
        // can be called on all of them.
        _driver.GetUserSchema(out var users);
        _driver.GetGroupSchema(out var groups);
        _driver.GetEventSchema(out var events);
        _driver.GetSynonymsSchema(out var synonyms);
        Assert.Equal((0, 0, 0, 0), (users.GetCount(), groups.GetCount(), events.GetCount(), synonyms.GetCount()));
    }

    [Fact]
    public void Config_StandardConfigOffersProcedures()
    {
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetDBConfig(out var config));
        // The config is the Standard one, which reports both procedures and return values as
        // supported.
        Assert.Equal("Pribemex.DB.Custom.Standard.DBConfig", config.GetType().FullName);
        Assert.True(config.IsProcedure());
        Assert.True(config.IsReturnValue());
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetDBConnectionStringBuilder(out var builder));
        // The builder is the provider's own MySqlConnectionStringBuilder, found by name from the
        // loaded provider file.
        Assert.Equal("MySqlConnectionStringBuilder", builder.GetType().Name);
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetSQLHelper(out var helper));
        // Parameters are marked with '?' in SQL passed to this driver.
        Assert.Equal((int)ParameterPlaceHolderType.QuestionMark, helper.GetParameterPlaceHolderType());
    }

    /// <summary>
    /// The catalog round trip runs in the database MY_DATABASE names, the same default as the
    /// provider string.
    /// </summary>
    [Fact]
    public void Catalog_TablesRoundTripOnMariaDb() => CustomDrivers.CatalogRoundTrip(_driver, Env("MY_DATABASE", "pbtest"));
}
