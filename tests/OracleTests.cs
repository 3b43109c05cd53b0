using Oracle.ManagedDataAccess.Client;
using Pribemex.DB.Base;
using Pribemex.DB.Base.Common;
using Pribemex.DB.Proxy;

namespace Pribemex.DB.Tests;

/// <summary>
/// The Oracle driver (Pribemex.DB.Oracle), created as the host creates it. No Oracle server can be had here, so
/// these run what needs none: the failed connect, config, helper, type maps, call parsing and
/// table scripts.
/// </summary>
public class OracleTests
{
    private static IDBDriver CreateOracle() => CDBDriverProvider.CreateDriver(3);

    [Fact]
    public void Connect_ClosedPortFailsWithProviderMessageAndNumber_KeepsBoolType()
    {
        var driver = CreateOracle();
        var dbParam = new DBParamBase();
        dbParam.SetValue("TimeOut", "3");
        var rc = driver.Connect("127.0.0.1:1/FREEPDB1", "", "ora_user", "ora_pass", dbParam, out var message, out var code);
        Assert.Equal(DBDriverConstants.FAILURE, rc);
        Assert.True(code > 0);
        Assert.StartsWith($"ORA-{code}:", message);
        // DBParm is merged into the driver's own parameters, and BOOLEAN is only dropped after a
        // successful connect.
        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetDBParam(out var kept));
        Assert.True(kept.TryGetValue<int>("timeout", out var timeout) && timeout == 3);
        driver.GetMetadataTypeSchema(out var types);
        Assert.Equal((int)PBDataType.BOOL, types.GetPBDataType("BOOLEAN"));
        Assert.Contains("BOOLEAN", Enumerable.Range(0, types.GetCount()).Select(types.GetName));
    }

    [Fact]
    public void SecuredConnect_BuildsConnectStringWithoutCredentials()
    {
        var driver = CreateOracle();
        var dbParam = new DBParamBase();
        dbParam.SetValue("TimeOut", "3");
        dbParam.SetValue("datasource", "127.0.0.1:1/FREEPDB1");
        var rc = driver.Connect("ServerName=ora_ignored;UserId=ora_user;LogPass=ora_pass;", dbParam, out var message, out var code);
        Assert.Equal(DBDriverConstants.FAILURE, rc);
        Assert.StartsWith($"ORA-{code}:", message);
        // The DBParm data source wins over the server, pooling is off, and the user and password
        // go through OracleCredential instead of the connect string.
        driver.GetConnectionProxy(out var proxy);
        var connection = Assert.IsType<OracleConnection>(((Pribemex.DB.Sharing.IAdoConnectionProxy)proxy).Connection);
        var built = new OracleConnectionStringBuilder(connection.ConnectionString);
        Assert.Equal("127.0.0.1:1/FREEPDB1", built.DataSource);
        Assert.False(built.Pooling);
        Assert.Equal(3, built.ConnectionTimeout);
        Assert.Equal("", built.UserID);
        Assert.Equal("", built.Password);
        Assert.Equal("ora_user", connection.Credential.UserId);
    }

    [Fact]
    public void HelperConfigBuilderAndDatabaseType()
    {
        var driver = CreateOracle();
        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetDatabaseType(out var type));
        Assert.Equal((int)DatabaseType.Oracle, type);
        driver.GetSQLHelper(out var helper);
        Assert.Equal("\"a b\"", helper.DelimitIdentifier("a b"));
        Assert.Equal("NUMBER(10,2)", helper.GetFullDataTypeName("NUMBER", 10, 10, 2));
        Assert.Equal("VARCHAR2(20)", helper.GetFullDataTypeName("VARCHAR2", 20, 20, 0));
        // The config reads the helper's index template: Oracle's has no "&Clustered".
        driver.GetDBConfig(out var config);
        Assert.False(config.IsClusteredIndex());
        Assert.True(config.IsPackage());
        Assert.Equal(30, config.GetMaxNameLength());
        driver.GetDBConnectionStringBuilder(out var builder);
        Assert.IsType<OracleConnectionStringBuilder>(builder);
        Assert.Equal("", builder.ConnectionString);
    }

    [Fact]
    public void MetadataTypeSchema_OracleMapOverridesBaseMap()
    {
        CreateOracle().GetMetadataTypeSchema(out var types);
        Assert.Equal((int)PBDataType.DECIMAL, types.GetPBDataType("number"));
        Assert.Equal((int)PBDataType.FLOAT4, types.GetPBDataType("BINARY_FLOAT"));
        Assert.Equal((int)PBAdoType.NVARCHAR, types.GetPBAdoType("nvarchar2"));
        Assert.Equal((int)PBAdoType.ORA_ROWID, types.GetPBAdoType("ROWID"));
        Assert.Equal("BINARY_DOUBLE", types.GetTypeNameByPBAdoType((int)PBAdoType.BINARYDOUBLE));
        Assert.Equal((int)PBDataType.UNSUPPORTED, types.GetPBDataType("no_such_type"));
    }

    [Fact]
    public void ExecuteCommand_ParsesCallsUpToTheServer()
    {
        var driver = CreateOracle();
        // A plain call goes to ExecuteProcedure with the parsed name; an argument that is an
        // expression makes it a raw call, which keeps the whole text. Both stop at the server.
        var forms = new Dictionary<string, string>
        {
            ["call pkg.proc(1, p_out => ?)"] = "pkg.proc",
            ["execute scott.myproc 1, 'a'"] = "scott.myproc",
            [":ret = call f(p_in => 1)"] = "f",
            ["call pkg.proc(p_a => 1 + 2 + 3)"] = "call pkg.proc(p_a => 1 + 2 + 3)",
        };
        foreach (var (sql, reported) in forms)
        {
            var result = driver.ExecuteCommand(sql, 0, out var outArgs, out var ret, out var reader);
            Assert.Equal(reported, result.GetSqlText());
            Assert.StartsWith("ORA-", result.GetErrorText());
            Assert.Null(outArgs);
            Assert.Null(reader);
        }
        // "execute select" runs as a query without its keyword.
        var query = driver.ExecuteQuery("execute select 1 from dual", 0, null, out _);
        Assert.Equal(" select 1 from dual", query.GetSqlText());
    }

    [Fact]
    public void TableManager_BuildsScriptsFromTableInfo()
    {
        CreateOracle().GetTableManager(out var manager);
        var table = manager.NewTableInfo();
        table.SetOwner("ORA_OWNER");
        table.SetName("ora_t1");
        Assert.Equal(DBDriverConstants.SUCCESS, table.AddColumn("ID", "NUMBER", 10, 0, true, false, "1"));
        Assert.Equal(DBDriverConstants.SUCCESS, table.AddColumn("NAME", "VARCHAR2", 40, 0, false, true, "'x'"));
        Assert.Equal(DBDriverConstants.FAILURE, table.AddColumn("id", "NUMBER", 1, 0, false, false, null));
        Assert.Equal("CREATE TABLE \"ORA_OWNER\".\"ora_t1\" (\"ID\" NUMBER(10,0) GENERATED ALWAYS AS IDENTITY,\r\n"
            + "\"NAME\" VARCHAR2(40) DEFAULT 'x' NULL)", table.ToString());
        Assert.Equal("ALTER TABLE \"ORA_OWNER\".\"ora_t1\" RENAME TO \"ora_t2\"", manager.GetRenameTableScript("ORA_OWNER", "ora_t1", "ora_t2"));
        Assert.Equal("ALTER TABLE \"ORA_OWNER\".\"ora_t1\" MODIFY \"C\" NUMBER(8,2) DEFAULT 0 NOT NULL",
            manager.GetAlterColumnScript("ORA_OWNER", "ora_t1", "C", "NUMBER", 8, 2, false, "N", "0"));
        Assert.Equal("ALTER TABLE \"ORA_OWNER\".\"ora_t1\" ADD CONSTRAINT \"PK_T1\" PRIMARY KEY (\"ID\",\"NAME\")",
            manager.GetCreatePrimaryKeyScript("ORA_OWNER", "ora_t1", "PK_T1", "[\"ID\",\"NAME\"]", false));
    }
}
