/*
 * Runs the SQL Server driver, created by CDBDriverProvider.CreateDriver(1), against a loopback
 * port with nothing listening, so every connect fails fast with the provider's own error. After a
 * failed connect the test reads the connection the driver built through its connection proxy and
 * parses its string with the driver's builder, to check how arguments, DBParm values and the
 * provider string were merged. The remaining tests need no server: SQL helper formatting, config,
 * type maps, call parsing and table scripts.
 */
using System.Data.Common;
using System.Net;
using System.Net.Sockets;
using Pribemex.DB.Base;
using Pribemex.DB.Base.Common;
using Pribemex.DB.Proxy;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Tests;

// No SQL Server can be had here: these run the SQL Server driver (type 1) up to the point where
// it would need one.
public class SqlServerTests
{
    /// <summary>
    /// Checks by full type name that CreateDriver(1) gives the SQL Server driver, so the asserts
    /// below test the intended implementation.
    /// </summary>
    private static IDBDriver Create()
    {
        var driver = CDBDriverProvider.CreateDriver(1);
        Assert.Equal("Pribemex.DB.SQLServer.DBDriver", driver.GetType().FullName);
        return driver;
    }

    /// <summary>
    /// Binding to port 0 lets the system pick a free loopback port. Stopping the listener leaves
    /// that port with nothing listening, so a connect there is refused instead of waiting.
    /// </summary>
    private static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void Connect_ClosedPortFailsWithProviderErrorAndBuildsConnectionString()
    {
        var driver = Create();
        string dataSource = "127.0.0.1," + ClosedPort();
        var dbParm = new DBParamBase();
        dbParm.SetValue("datasource", dataSource);
        dbParm.SetValue("database", "parmdb");
        dbParm.SetValue("providerstring", "Application Name=mstest;Pooling=true;Data Source=elsewhere");
        dbParm.SetValue("TimeOut", "3");

        // With TimeOut 3 and a refused port, the failure must come within 20 seconds.
        var started = DateTime.UtcNow;
        Assert.Equal(DBDriverConstants.FAILURE, driver.Connect("ignored", "", "u1", "p1", dbParm, out string message, out int code));
        Assert.True(DateTime.UtcNow - started < TimeSpan.FromSeconds(20));

        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetConnectionProxy(out object proxy));
        var connection = (DbConnection)((IAdoConnectionProxy)proxy).Connection;
        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetDBConnectionStringBuilder(out var builder));
        builder.ConnectionString = connection.ConnectionString;
        // The DBParm data source wins both over the server argument "ignored" and over the Data
        // Source inside the provider string.
        Assert.Equal(dataSource, builder["Data Source"]);
        Assert.Equal("parmdb", builder["Initial Catalog"]);
        Assert.Equal(("u1", "p1"), (builder["User ID"], builder["Password"]));
        // The provider string supplies Application Name and Pooling, and TimeOut becomes Connect
        // Timeout.
        Assert.Equal(("mstest", true, 3), (builder["Application Name"], builder["Pooling"], builder["Connect Timeout"]));
        // Multiple Active Result Sets is on and Encrypt is off in the string the driver built.
        Assert.Equal("True/False", $"{builder["Multiple Active Result Sets"]}/{builder["Encrypt"]}");

        // The provider's own error for the same string: the driver hands on its message and number.
        var expected = Assert.Throws<Microsoft.Data.SqlClient.SqlException>(() =>
        {
            // Opening the same string directly gives the provider's exception. The driver's
            // message and code must equal its Message and Number.
            using var direct = new Microsoft.Data.SqlClient.SqlConnection(connection.ConnectionString);
            direct.Open();
        });
        Assert.Equal(expected.Message, message);
        Assert.Equal(expected.Number, code);
        Assert.StartsWith("A network-related or instance-specific error", message);
        // The provider assembly is the one loaded from the test output folder.
        Assert.StartsWith(AppContext.BaseDirectory, connection.GetType().Assembly.Location);

        // A database given to Connect wins over the DBParm one; the driver keeps the DBParm it got.
        driver.Connect("ignored", "argdb", "", "", dbParm, out _, out _);
        builder.ConnectionString = connection.ConnectionString;
        Assert.Equal("argdb", builder["Initial Catalog"]);
        Assert.Equal(("", ""), (builder["User ID"], builder["Password"]));
        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetDBParam(out var held));
        // The DBParm object the driver holds still has the provider string it was given.
        Assert.True(held.TryGetValue("providerstring", out string kept) && kept.StartsWith("Application Name"));
        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetDatabaseType(out int type));
        Assert.Equal((int)DatabaseType.SQLServer, type);
    }

    [Fact]
    public void Connect_SecuredStringHandsThePasswordAsCredential()
    {
        var driver = Create();
        string server = "127.0.0.1," + ClosedPort();
        var dbParm = new DBParamBase();
        dbParm.SetValue("TimeOut", "3");
        // In the secured string, ServerName, Database, UserId and LogPass are read as properties.
        Assert.Equal(DBDriverConstants.FAILURE, driver.Connect($"ServerName={server};Database=secdb;UserId=u2;LogPass=s3cret", dbParm, out string message, out _));
        Assert.StartsWith("A network-related or instance-specific error", message);

        driver.GetConnectionProxy(out object proxy);
        var connection = (Microsoft.Data.SqlClient.SqlConnection)((IAdoConnectionProxy)proxy).Connection;
        driver.GetDBConnectionStringBuilder(out var builder);
        builder.ConnectionString = connection.ConnectionString;
        // User and password stay out of the connection string.
        Assert.Equal((server, "secdb", "", ""), (builder["Data Source"], builder["Initial Catalog"], builder["User ID"], builder["Password"]));
        Assert.Equal("u2", connection.Credential.UserId);
        // The password sits in a SqlCredential as a SecureString. NetworkCredential converts it
        // back to plain text for the comparison.
        Assert.Equal("s3cret", new NetworkCredential("", connection.Credential.Password).Password);
    }

    [Fact]
    public void SQLHelper_FormatsTypesIdentityAndDelimits()
    {
        var driver = Create();
        driver.GetSQLHelper(out var helper);
        driver.GetDBParam(out var dbParm);
        // Length -1 is written as max.
        Assert.Equal("varchar(max)", helper.GetFullDataTypeName("varchar", -1, 0, 0));
        Assert.Equal("datetime2(3)", helper.GetFullDataTypeName("datetime2", 0, 0, 3));
        // datetime2 takes its precision from the scale argument, and a scale of 0 omits the
        // parentheses.
        Assert.Equal("datetime2", helper.GetFullDataTypeName("datetime2", 0, 0, 0));
        Assert.Equal("decimal(10,2)", helper.GetFullDataTypeName("decimal", 10, 10, 2));
        Assert.Equal("select @@Identity", helper.GetIdentitySegment("id", "dbo.t"));
        // The helper reads the driver's DBParam object at call time, so a value set after
        // GetSQLHelper still changes its output.
        dbParm.SetValue("identity", "ident_current()");
        // The ident_current form quotes the table name inside the call.
        Assert.Equal("select ident_current('dbo.t')", helper.GetIdentitySegment("id", "dbo.t"));
        Assert.Equal("@@IDENTITY;IDENT_CURRENT();SCOPE_IDENTITY()", helper.GetIdentitySegments());

        Assert.Equal("\"a b\"", helper.DelimitIdentifier("a b"));
        // Surrounding spaces are trimmed and one layer of brackets is removed: " [[x]] " becomes
        // "[x]".
        Assert.Equal("[x]", helper.RemoveDelimitIdentifier(" [[x]] "));
        Assert.Equal("y", helper.RemoveDelimitIdentifier("\"y\""));
        Assert.Equal("t", helper.DelimitIdentifierAccordingDBParam("t"));
        dbParm.SetValue("DelimitIdentifier", "yes");
        // Setting DelimitIdentifier to yes on the shared DBParam makes the same helper start
        // quoting.
        Assert.Equal("\"t\"", helper.DelimitIdentifierAccordingDBParam("t"));
        Assert.Equal(('@', "sys", true), (helper.GetParameterIdentifier(), helper.GetSystemOwner(), helper.IsSystemOwner("SYS")));
    }

    [Fact]
    public void DBConfig_ReadsClusteringFromTheHelperSegments()
    {
        Create().GetDBConfig(out var config);
        Assert.True(config.IsClusteredIndex());
        Assert.True(config.IsClusteredPrimaryKey());
        Assert.Equal(1, config.GetOuterJoinSyntax());
        Assert.False(config.UseSpecificalName());
    }

    [Fact]
    public void MetadataTypeSchema_MapsSqlServerTypes()
    {
        var driver = Create();
        driver.GetMetadataTypeSchema(out var types);
        (int, int) Map(string name) => (types.GetPBAdoType(name), types.GetPBDataType(name));
        Assert.Equal(((int)PBAdoType.LONGNVARCHAR, (int)PBDataType.BLOB), Map("ntext"));
        Assert.Equal(((int)PBAdoType.LONGVARBINARY, (int)PBDataType.TIMESTAMP), Map("timestamp"));
        Assert.Equal(((int)PBAdoType.DOUBLE, (int)PBDataType.FLOAT), Map("float"));
        Assert.Equal(((int)PBAdoType.TIMESTAMP, (int)PBDataType.DATETIME), Map("datetime"));
        Assert.Equal(((int)PBAdoType.AdUdt, (int)PBDataType.BLOB), Map("sys.geometry"));
        Assert.Equal(((int)PBAdoType.INT, (int)PBDataType.INT), Map("int"));

        var entities = types.GetDBTypeEntityCollection();
        Assert.Equal("varchar", entities.Find("INT").Name);
        // A leading owner prefix is removed before the lookup, so dbo.int finds int.
        Assert.Equal("int", entities.Find("dbo.int").Name);
        Assert.Equal("nvarchar", entities.Find(typeof(string)).Name);
        Assert.Equal("int identity", entities.Find(typeof(uint?)).Name);
        driver.GetDBParam(out var dbParm);
        // The entity collection reads NCharBind at lookup time: with "no", strings map to varchar
        // instead of nvarchar.
        dbParm.SetValue("NCharBind", "no");
        Assert.Equal("varchar", entities.Find(typeof(string)).Name);
    }

    [Theory]
    [InlineData("execute @ret = dbo.p_order @id = 5, @total = @t output", "dbo.p_order @id = 5, @total = @t output")]
    [InlineData("EXECUTE @ret = dbo.[p order](5, 'a,b', @t output)", "dbo.[p order] 5, 'a,b', @t output")]
    [InlineData("execute dbo.p_order @id = 5, @total = @t output", "execute dbo.p_order @id = 5, @total = @t output")]
    [InlineData("call dbo.p_order(5, @t)", "call dbo.p_order(5, @t)")]
    public void ExecuteCommand_ParsesTheCallBeforeTheServer(string sql, string sent)
    {
        var driver = Create();
        var result = driver.ExecuteCommand(sql, 0, out var outArgs, out var ret, out var reader);
        Assert.Equal(sent, result.GetSqlText());
        // Parsing finishes before any server is needed. The call then fails with -1 and an error
        // about the connection not being open, leaving no out arguments, return value or reader.
        Assert.Equal(-1, result.GetDBCode());
        Assert.Contains("open", result.GetErrorText());
        Assert.Null(outArgs);
        Assert.Null(ret);
        Assert.Null(reader);
    }

    [Fact]
    public void TableManager_BuildsScriptsWithoutTheServer()
    {
        var driver = Create();
        driver.GetTableManager(out var manager);
        var table = manager.NewTableInfo();
        table.SetOwner("dbo");
        table.SetName("ms_t1");
        Assert.Equal(DBDriverConstants.SUCCESS, table.AddColumn("id", "int", 0, 0, true, false, null));
        Assert.Equal(DBDriverConstants.SUCCESS, table.AddColumn("note", "nvarchar", 0, 0, false, true, "'n'"));
        Assert.Equal(DBDriverConstants.SUCCESS, table.AddColumn("amount", "decimal", 12, 2, false, true, null));
        // Column names compare without regard to case, so "ID" is refused as a duplicate of "id".
        Assert.Equal(DBDriverConstants.FAILURE, table.AddColumn("ID", "int", 0, 0, false, true, null));
        // nvarchar with length 0 becomes nvarchar(max). Column lines are joined with "\r\n", and
        // the statement ends with a semicolon.
        Assert.Equal("CREATE TABLE dbo.ms_t1 (id int IDENTITY NOT NULL,\r\nnote nvarchar(max) NULL DEFAULT 'n',\r\namount decimal(12,2) NULL);", table.ToString());

        // The default is added as a second statement, a constraint named DF_ followed by the table
        // and column names. Each statement ends with Environment.NewLine.
        Assert.Equal("ALTER TABLE dbo.ms_t1 ADD c1 varchar(20)  NOT NULL" + Environment.NewLine
            + "ALTER TABLE dbo.ms_t1 ADD CONSTRAINT DF_ms_t1_c1 DEFAULT('a') FOR c1" + Environment.NewLine,
            manager.GetAddColumnScript("dbo", "ms_t1", "c1", "varchar", 20, 0, false, false, "'a'"));
        Assert.Equal("ALTER TABLE dbo.ms_t1 ALTER COLUMN c1 int  NULL", manager.GetAlterColumnScript("dbo", "ms_t1", "c1", "int", 0, 0, false, "y", null));
        Assert.Equal("CREATE UNIQUE NONCLUSTERED INDEX ix1 ON dbo.ms_t1 (a DESC,b DESC)", manager.GetCreateIndexScript("dbo", "ms_t1", "ix1", "[\"a\",\"b\"]", true, false, false));
        Assert.Equal("DROP INDEX ix1 ON dbo.ms_t1", manager.GetDropIndexScript("dbo", "ms_t1", "ix1"));
        // The single quote in the name is doubled inside the sp_rename literal.
        Assert.Equal("EXEC dbo.sp_rename 'dbo.O''Brien', 'new'", manager.GetRenameTableScript("dbo", "O'Brien", "new"));
        // An empty referenced-column list leaves out the column list after REFERENCES.
        Assert.Equal("ALTER TABLE dbo.ms_t2 ADD CONSTRAINT fk1 FOREIGN KEY (a) REFERENCES dbo.ms_t1", manager.GetCreateForeignKeyScript("dbo", "ms_t2", "fk1", "[\"a\"]", "dbo", "ms_t1", "[]"));

        driver.GetDBParam(out var dbParm);
        dbParm.SetValue("DelimitIdentifier", "yes");
        // With DelimitIdentifier set, owner, table and constraint names are quoted, but the
        // primary key's column list is written as given.
        Assert.Equal("ALTER TABLE \"dbo\".\"ms_t1\" ADD CONSTRAINT \"pk1\" PRIMARY KEY CLUSTERED (id)", manager.GetCreatePrimaryKeyScript("dbo", "ms_t1", "pk1", "[\"id\"]", true));
        var quoted = manager.NewTableInfo();
        quoted.SetOwner("dbo");
        quoted.SetName("ms_t1");
        quoted.AddColumn("id", "int", 0, 0, false, false, null);
        // In CREATE TABLE, the delimit setting also quotes column names.
        Assert.Equal("CREATE TABLE \"dbo\".\"ms_t1\" (\"id\" int NOT NULL);", quoted.ToString());
    }
}
