/*
 * Exercises the ODBC driver made by CDBDriverProvider.CreateDriver(2) against two live data
 * sources, one PostgreSQL and one MariaDB, and against flavours built without a server by invoking
 * the private CreateDbDriver through reflection. Open connects through a DBParam entry naming the
 * data source; Run and Query pass positional values as unnamed arguments and assert that the call
 * succeeded, Query reading all rows back. Inner reaches the flavour driver the outer driver holds,
 * so tests can check which flavour Connect chose. Where the two servers behave differently, the
 * expected values branch on the data source name.
 */
using System.Data.Odbc;
using System.Reflection;
using Pribemex.DB.Base;
using Pribemex.DB.Base.Common;
using Pribemex.DB.Proxy;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Tests;

/// <summary>
/// The ODBC driver (Pribemex.DB.Odbc) as the host starts it, CDBDriverProvider.CreateDriver(2), through the unixODBC
/// data sources pbtest_pg and pbtest_my (.ci/services.sh writes them). Both report a DBMS that takes the
/// Standard flavour. The other flavours have no server here; their own parts run without one.
/// </summary>
public class OdbcTests
{
    /// <summary>
    /// Each theory fed by this list runs once per data source.
    /// </summary>
    public static TheoryData<string> Dsns => new() { "pbtest_pg", "pbtest_my" };

    private static IDBDriver Open(string dsn, string key = "datasource")
    {
        var driver = CDBDriverProvider.CreateDriver(2);
        driver.GetDBParam(out var dbParam);
        dbParam.SetValue(key, dsn);
        // The empty login arguments leave user and password to the data source entry; a failed
        // connect fails the test with the driver's message.
        Assert.True(driver.Connect("", "", "", "", dbParam, out var message, out _) == DBDriverConstants.SUCCESS, message);
        return driver;
    }

    private static int Run(IDBDriver driver, string sql, params object[] values)
    {
        // The values carry no names, so the driver binds them in order to the '?' placeholders.
        var result = driver.ExecuteNonQuery(sql, DriverValues.Arguments(values.Select(v => ((string)null, v)).ToArray()));
        Assert.True(result.GetDBCode() == DBDriverConstants.SUCCESS, result.GetErrorText());
        // The affected row count is returned for the insert and update checks.
        return result.GetAffectedRow();
    }

    private static List<object[]> Query(IDBDriver driver, string sql, params object[] values)
    {
        var result = driver.ExecuteQuery(sql, DBDriverCommandBehavior.DEFAULT, DriverValues.Arguments(values.Select(v => ((string)null, v)).ToArray()), out var reader);
        Assert.True(result.GetDBCode() == DBDriverConstants.SUCCESS, result.GetErrorText());
        return DriverValues.ReadAll(reader);
    }

    private static object Inner(IDBDriver driver)
        => driver.GetType().GetField("_dbDriver", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(driver);

    [Theory]
    [MemberData(nameof(Dsns))]
    public void Connect_OpensTheDataSourceAndTakesTheStandardFlavour(string dsn)
    {
        var driver = Open(dsn);
        // Both data sources end on the Standard flavour.
        Assert.Equal("Pribemex.DB.Odbc.Standard.DBDriver", Inner(driver).GetType().FullName);
        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetDatabaseType(out int databaseType));
        Assert.Equal((int)DatabaseType.Odbc, databaseType);
        driver.GetVersion(out string version);
        // Any version text starting with a dotted number passes, whichever server answered.
        Assert.Matches(@"^\d+\.\d+", version);
        Assert.Equal(DBDriverConstants.SUCCESS, driver.DisConnect());
        // After DisConnect the same driver object can no longer run a statement.
        Assert.NotEqual(DBDriverConstants.SUCCESS, driver.ExecuteNonQuery("select 1", null).GetDBCode());

        // A "dsn" parameter takes "uid" and "pwd" with it; a wrong password is the server's refusal.
        var other = CDBDriverProvider.CreateDriver(2);
        other.GetDBParam(out var dbParam);
        dbParam.SetValue("dsn", dsn);
        dbParam.SetValue("uid", "pbtest");
        dbParam.SetValue("pwd", "odbc_wrong");
        // The refusal message names the user, which is how the server's answer is recognised here.
        Assert.Equal(DBDriverConstants.FAILURE, other.Connect("", "", "", "", dbParam, out string message, out _));
        Assert.Contains("pbtest", message);
        dbParam.SetValue("uid", "pb_semi");
        dbParam.SetValue("pwd", "pb;semi=1"); // ';' and '=' stay in the password (.ci/services.sh makes this login)
        // The same driver object connects after a failed attempt once the DBParam values change.
        Assert.True(other.Connect("", "", "", "", dbParam, out message, out _) == DBDriverConstants.SUCCESS, message);
        other.DisConnect();
    }

    /// <summary>
    /// The secured connect string goes through the host's export (the PBSHR stand-in); its LogId and
    /// LogPass become UID and PWD after the data source that DBParm names. Connect then writes '*'
    /// over the connection string in place, the same instance the ODBC pool keeps as a key; two such
    /// strings of one length would then clash in the pool, so one data source is used here.
    /// </summary>
    [Fact]
    public void Connect_ThroughTheSecuredConnectString()
    {
        var driver = CDBDriverProvider.CreateDriver(2);
        driver.GetDBParam(out var dbParam);
        dbParam.SetValue("datasource", "pbtest_pg");
        // The data source comes from DBParam and the login from the connect string, so a wrong
        // LogPass must be refused by the server.
        Assert.Equal(DBDriverConstants.FAILURE, driver.Connect("DBMS=ODBC;LogId=pbtest;LogPass=odbc_wrong", dbParam, out string message, out _));
        Assert.Contains("pbtest", message);
        Assert.Equal(DBDriverConstants.SUCCESS, driver.Connect("DBMS=ODBC;LogId=pbtest;LogPass=pbtest", dbParam, out message, out _));
        // Connecting through the connect string leaves EnableSecurity set to true in the DBParam.
        Assert.True(dbParam.TryGetValue("EnableSecurity", out bool secured) && secured);
        // One row from SELECT 1 shows the secured connection works.
        Assert.Single(Query(driver, "SELECT 1"));
        driver.DisConnect();
    }

    [Fact]
    public void Connect_ToAMissingDataSource_ReportsTheDriverManager()
    {
        var driver = CDBDriverProvider.CreateDriver(2);
        driver.GetDBParam(out var dbParam);
        dbParam.SetValue("datasource", "odbc_missing");
        Assert.Equal(DBDriverConstants.FAILURE, driver.Connect("", "", "", "", dbParam, out string message, out _));
        // The message carries the driver manager's own text for an unknown data source name.
        Assert.Contains("Data source name not found", message);
    }

    [Theory]
    [MemberData(nameof(Dsns))]
    public void NonQueryWithArguments_AndAQueryReadThroughTheReader(string dsn)
    {
        var driver = Open(dsn);
        Run(driver, "DROP TABLE IF EXISTS odbc_t1");
        // The date-time column type is chosen per server; both read back below through GetDateTime
        // with the time of day intact.
        Run(driver, $"CREATE TABLE odbc_t1 (id int, name varchar(20), amount decimal(10,2), born {(dsn == "pbtest_my" ? "datetime" : "timestamp")})");
        Assert.Equal(1, Run(driver, "INSERT INTO odbc_t1 VALUES (?, ?, ?, ?)", 1, "one", 1.5m, new DateTime(2020, 2, 29, 13, 45, 10))); // the time is kept
        // Row 2 leaves name and born null.
        Assert.Equal(1, Run(driver, "INSERT INTO odbc_t1 (id, amount) VALUES (?, ?)", 2, 20m));
        // Both rows have id above 0, so amount doubles: 1.5 becomes 3 and 20 becomes 40.
        Assert.Equal(2, Run(driver, "UPDATE odbc_t1 SET amount = amount * ? WHERE id > ?", 2, 0L)); // a long binds as Int64

        // A single unnamed argument of 1; both rows have id of at least 1 and come back ordered by
        // id.
        var result = driver.ExecuteQuery("SELECT id, name, amount, born FROM odbc_t1 WHERE id >= ? ORDER BY id", DBDriverCommandBehavior.DEFAULT, DriverValues.Arguments((null, 1)), out var reader);
        Assert.Equal(DBDriverConstants.SUCCESS, result.GetDBCode());
        reader.GetColumnCount(out int columns);
        reader.GetName(2, out string name);
        reader.GetOrdinal("born", out int ordinal);
        // Positions are zero-based: amount is 2 and born is 3 in the select list.
        Assert.Equal((4, "amount", 3), (columns, name, ordinal));
        reader.Read(out bool canRead);
        reader.GetInt(0, out int id);
        reader.GetString(1, out string text);
        reader.GetDecimal(2, out decimal amount);
        reader.GetDateTime(3, out DateTime born);
        // amount reads 3 because the update doubled 1.5.
        Assert.Equal((true, 1, "one", 3m, new DateTime(2020, 2, 29, 13, 45, 10)), (canRead, id, text, amount, born));
        reader.Read(out canRead);
        reader.IsDBNull(1, out bool isNull);
        // Row 2 was inserted without a name, so column 1 is null.
        Assert.True(canRead && isNull);
        // Both rows were read by hand, so ReadAll finds none left and only closes the reader.
        Assert.Empty(DriverValues.ReadAll(reader));

        // The server's own error number: MariaDB's 1146 for a missing table, psqlODBC's 1.
        Assert.Equal(dsn == "pbtest_my" ? 1146 : 1, driver.ExecuteNonQuery("INSERT INTO odbc_missing VALUES (1)", null).GetDBCode());
        driver.DisConnect();
    }

    /// <summary>
    /// PostgreSQL's ODBC driver calls a function, whose OUT value comes back as a result column.
    /// The MariaDB ODBC driver reports procedure parameters with an INTEGER COLUMN_TYPE, which
    /// System.Data.Odbc's ProcedureParameters collection skips, so only a procedure without
    /// parameters can be called there.
    /// </summary>
    [Theory]
    [InlineData("pbtest_pg", "DROP FUNCTION IF EXISTS odbc_f1", "CREATE FUNCTION odbc_f1(a int, OUT b int) AS $$ SELECT a * 2 $$ LANGUAGE sql", "odbc_f1", "odbc_f1 21")]
    [InlineData("pbtest_my", "DROP PROCEDURE IF EXISTS odbc_f1", "CREATE PROCEDURE odbc_f1() SELECT 42 AS b", "odbc_f1", "odbc_f1")]
    public void ExecuteProcedureCommandAndRpc_ReturnTheOutValue(string dsn, string drop, string create, string name, string command)
    {
        var driver = Open(dsn);
        Run(driver, drop);
        Run(driver, create);
        // The PostgreSQL function gets a = 21; the MariaDB procedure takes no arguments, so null
        // is passed there, the case told apart by the name equalling the command.
        var result = driver.ExecuteProcedure(name, 0, name == command ? null : DriverValues.Arguments((null, 21)), out var outs, out _, out var reader);
        Assert.True(result.GetDBCode() == DBDriverConstants.SUCCESS, result.GetErrorText());
        // The driver builds an ODBC call escape from the procedure name.
        Assert.StartsWith("{CALL odbc_f1", result.GetSqlText());
        // The single result row carries 42 either way: 21 times 2 from the function, the literal
        // from the procedure.
        Assert.Equal(42, Convert.ToInt32(Assert.Single(DriverValues.ReadAll(reader))[0]));
        // The out values joined: "42" for PostgreSQL's b, an empty text where the procedure has no
        // parameters.
        Assert.Equal(name == command ? "" : "42", string.Join(",", outs.ToArray()));

        // For PostgreSQL the command text puts the argument after the name; for MariaDB it is the
        // bare name.
        result = driver.ExecuteCommand(command, 0, out _, out _, out reader);
        Assert.True(result.GetDBCode() == DBDriverConstants.SUCCESS, result.GetErrorText());
        Assert.Equal(42, Convert.ToInt32(Assert.Single(DriverValues.ReadAll(reader))[0]));

        // ExecuteRPC returns the out values too, without a reader.
        result = driver.ExecuteRPC(name, name == command ? null : DriverValues.Arguments((null, 21)), out outs, out _);
        Assert.True(result.GetDBCode() == DBDriverConstants.SUCCESS, result.GetErrorText());
        Assert.Equal(name == command ? "" : "42", string.Join(",", outs.ToArray()));

        result = driver.ExecuteProcedure("odbc_missing", 0, null, out _, out _, out _);
        // The error text for a missing procedure names it.
        Assert.Contains("odbc_missing", result.GetErrorText());
        driver.DisConnect();
    }

    [Theory]
    [MemberData(nameof(Dsns))]
    public void Transactions_CommitAndRollBack_AndAProxyShareThem(string dsn)
    {
        var driver = Open(dsn);
        Run(driver, "DROP TABLE IF EXISTS odbc_t2");
        Run(driver, "CREATE TABLE odbc_t2 (id int)");
        Assert.Equal(DBDriverConstants.SUCCESS, driver.BeginTransaction());
        Run(driver, "INSERT INTO odbc_t2 VALUES (?)", 1);
        // The rolled-back insert leaves the table empty.
        Assert.Equal(DBDriverConstants.SUCCESS, driver.Rollback());
        Assert.Empty(Query(driver, "SELECT id FROM odbc_t2"));
        driver.BeginTransaction();
        Run(driver, "INSERT INTO odbc_t2 VALUES (?)", 2);
        Assert.Equal(DBDriverConstants.SUCCESS, driver.Commit());
        // The committed insert stays: one row.
        Assert.Single(Query(driver, "SELECT id FROM odbc_t2"));

        // A second driver given the first one's proxy needs no Connect: it shares the connection
        // and the transaction, so its rollback undoes the first driver's insert.
        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetConnectionProxy(out object proxy));
        // The proxy exposes the underlying OdbcConnection.
        Assert.IsType<OdbcConnection>(((IAdoConnectionProxy)proxy).Connection);
        driver.BeginTransaction();
        Run(driver, "INSERT INTO odbc_t2 VALUES (?)", 3);
        var shared = CDBDriverProvider.CreateDriver(2);
        Assert.Equal(DBDriverConstants.SUCCESS, shared.SetConnectionProxy(proxy));
        // Two rows: the committed 2 and the uncommitted 3 the first driver inserted, seen because
        // the connection is the same.
        Assert.Equal(2, Query(shared, "SELECT id FROM odbc_t2").Count);
        Assert.Equal(DBDriverConstants.SUCCESS, shared.Rollback());
        // After the shared rollback only the committed row remains; shared never called Connect,
        // so only driver disconnects.
        Assert.Single(Query(driver, "SELECT id FROM odbc_t2"));
        driver.DisConnect();
    }

    [Theory]
    [MemberData(nameof(Dsns))]
    public void Schemas_ListTablesIndexesViewsProceduresAndTypes(string dsn)
    {
        var driver = Open(dsn);
        // The view is dropped first, then the table it selects from.
        Run(driver, "DROP VIEW IF EXISTS odbc_v3");
        Run(driver, "DROP TABLE IF EXISTS odbc_t3");
        Run(driver, "CREATE TABLE odbc_t3 (id int NOT NULL, name varchar(30))");
        // A unique two-column index, read back below as one index with two columns.
        Run(driver, "CREATE UNIQUE INDEX odbc_t3_ix ON odbc_t3 (id, name)");
        Run(driver, "CREATE VIEW odbc_v3 AS SELECT id FROM odbc_t3");
        Run(driver, dsn == "pbtest_pg" ? "DROP FUNCTION IF EXISTS odbc_f3" : "DROP PROCEDURE IF EXISTS odbc_f3");
        Run(driver, dsn == "pbtest_pg" ? "CREATE FUNCTION odbc_f3() RETURNS int AS $$ SELECT 1 $$ LANGUAGE sql" : "CREATE PROCEDURE odbc_f3() SELECT 1");

        driver.GetTableSchema(out var tables);
        // First picks the table by name among all tables the data source lists.
        int t = Enumerable.Range(0, tables.GetCount()).First(i => tables.GetName(i) == "odbc_t3");
        Assert.Equal(2, tables.GetColumnCount(t));
        var column = tables.GetColumnInfo(t, 1);
        // Position 1 is name, which is nullable; the NOT NULL id at position 0 reads back as not
        // nullable.
        Assert.Equal(("name", 1, true), (column.GetName(), column.GetNumber(), column.GetNullable()));
        // ignoreCase lets either case of the reported type name pass.
        Assert.Equal("varchar", column.GetDataType(), ignoreCase: true);
        Assert.False(tables.GetColumnInfo(t, 0).GetNullable());
        // Indexes are read only for a table with an owner; MariaDB reports tables without a schema.
        Assert.Equal(dsn == "pbtest_pg" ? "public" : null, tables.GetOwner(t));
        var index = Enumerable.Range(0, tables.GetIndexCount(t)).Select(i => tables.GetIndexInfo(t, i)).SingleOrDefault();
        // Where no index is read, the tuple is (null, false, 0), which equals default for these
        // types.
        Assert.Equal(dsn == "pbtest_pg" ? ("odbc_t3_ix", true, 2) : default, (index?.GetName(), index?.GetUnique() ?? false, index?.GetColumnCount() ?? 0));

        driver.GetViewSchema(out var views);
        int v = Enumerable.Range(0, views.GetCount()).First(i => views.GetName(i) == "odbc_v3");
        // The view selects only id, so it has one column.
        Assert.Equal(1, views.GetColumnCount(v));

        driver.GetProcedureSchema(out var procedures);
        // The function or procedure must appear among the listed procedures.
        Assert.Contains(Enumerable.Range(0, procedures.GetCount()), i => procedures.GetName(i) == "odbc_f3");

        driver.GetMetadataTypeSchema(out var types);
        Assert.Equal((int)PBAdoType.VARCHAR, types.GetPBAdoType("varchar"));
        Assert.Equal((int)PBDataType.DECIMAL, types.GetPBDataType("DECIMAL"));
        // VARCHAR maps back to the lower-case name varchar.
        Assert.Equal("varchar", types.GetTypeNameByPBAdoType((int)PBAdoType.VARCHAR));

        // The Standard flavour has no users, groups, events or synonyms to list.
        driver.GetUserSchema(out var users);
        driver.GetGroupSchema(out var groups);
        driver.GetEventSchema(out var events);
        driver.GetSynonymsSchema(out var synonyms);
        Assert.Equal((0, 0, 0, 0), (users.GetCount(), groups.GetCount(), events.GetCount(), synonyms.GetCount()));
        driver.DisConnect();
    }

    [Theory]
    [MemberData(nameof(Dsns))]
    public void Managers_ViewManagerRunsItsScripts_TableManagerIsNotGiven(string dsn)
    {
        var driver = Open(dsn);
        // Without a table manager the call reports FAILURE and leaves the out value null.
        Assert.Equal(DBDriverConstants.FAILURE, driver.GetTableManager(out var tableManager));
        Assert.Null(tableManager);
        Assert.Equal(DBDriverConstants.FAILURE, driver.GetUserManager(out _));
        Assert.Equal(DBDriverConstants.FAILURE, driver.GetGroupManager(out _));

        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetViewManager(out var views));
        Run(driver, "DROP VIEW IF EXISTS odbc_v4");
        // CreateView runs the complete script it is given.
        Assert.Equal(DBDriverConstants.SUCCESS, views.CreateView("CREATE VIEW odbc_v4 AS SELECT 1 AS x").GetDBCode());
        // The drop script is built from owner and name alone, without running anything.
        Assert.Equal("DROP VIEW pbtest.odbc_v4", views.GetDropViewScript("pbtest", "odbc_v4"));
        // The owner of the view is the server's schema: public on PostgreSQL, the database name on
        // MariaDB.
        string owner = dsn == "pbtest_pg" ? "public" : "pbtest";
        Assert.Equal(DBDriverConstants.SUCCESS, views.DropView(owner, "odbc_v4").GetDBCode());
        // A second drop fails, since the view is already gone.
        Assert.NotEqual(DBDriverConstants.SUCCESS, views.DropView(owner, "odbc_v4").GetDBCode());
        driver.DisConnect();
    }

    [Theory]
    [MemberData(nameof(Dsns))]
    public void SqlHelperDbConfigDbParmAndConnectionStringBuilder(string dsn)
    {
        // Before Connect the driver keeps one parameter set; after it, the flavour's set holds its copy.
        var driver = CDBDriverProvider.CreateDriver(2);
        driver.GetDBParam(out var before);
        driver.GetDBParam(out var again);
        Assert.Same(before, again);
        // GetDataPipeLine reports FAILURE for this driver.
        Assert.Equal(DBDriverConstants.FAILURE, driver.GetDataPipeLine(null, out _));
        before.SetValue("datasource", dsn);
        // CommandTimeOut is given as text and reads back after Connect as the integer 7.
        before.SetValue("CommandTimeOut", "7");
        driver.Connect("", "", "", "", before, out _, out _);
        driver.GetDBParam(out var after);
        Assert.NotSame(before, after);
        Assert.True(after.TryGetValue("CommandTimeOut", out int timeout) && timeout == 7);

        driver.GetSQLHelper(out var helper);
        Assert.Equal((int)ParameterPlaceHolderType.QuestionMark, helper.GetParameterPlaceHolderType());
        // The full type name appends the length in parentheses: varchar with 10 gives varchar(10).
        Assert.Equal("varchar(10)", helper.GetFullDataTypeName("varchar", 10, 0, 0));
        driver.GetDBConfig(out var config);
        // The Standard config lists 28 data types.
        Assert.Equal(28, config.GetNumOfDataTypes());
        Assert.True(config.IsProcedure());

        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetDBConnectionStringBuilder(out var builder));
        // The builder is a plain OdbcConnectionStringBuilder, so setting Dsn yields "Dsn="
        // followed by the name.
        var odbc = Assert.IsType<OdbcConnectionStringBuilder>(builder);
        odbc.Dsn = dsn;
        Assert.Equal($"Dsn={dsn}", odbc.ConnectionString);
        // PrepareCommand only has to report SUCCESS for a trivial statement.
        Assert.Equal(DBDriverConstants.SUCCESS, driver.PrepareCommand("SELECT 1").GetDBCode());
        driver.DisConnect();
    }

    /// <summary>
    /// The catalog tables have fixed names, so they go into a database of their own (odbc_cat),
    /// named after the data source in the datasource parameter as ODBC allows.
    /// </summary>
    [Theory]
    [MemberData(nameof(Dsns))]
    public void CatalogTables_CreateInsertReadUpdateDeleteAndScripts(string dsn)
    {
        var setup = Open(dsn);
        // This goes through ExecuteNonQuery, not Run, so its result isn't checked and a database
        // left by an earlier run doesn't stop the test.
        setup.ExecuteNonQuery("CREATE DATABASE odbc_cat", null);
        setup.DisConnect();
        // Database=odbc_cat is appended to the value of the datasource parameter.
        var driver = Open(dsn + ";Database=odbc_cat");
        // All five catalog tables are dropped so each Init call below creates its table fresh.
        Run(driver, "DROP TABLE IF EXISTS pb_cat_tbl, pb_cat_col, pb_cat_edt, pb_cat_fmt, pb_cat_vld");
        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetPBEnvironment(out var env));
        foreach (var init in new Func<ISQLResult>[] { env.InitPBCatTblTable, env.InitPBCatColTable, env.InitPBCatEdtTable, env.InitPBCatFmtTable, env.InitPBCatVldTable })
        {
            var result = init();
            Assert.True(result.GetDBCode() == DBDriverConstants.SUCCESS, result.GetErrorText());
        }
        // InitPBCatTblTable also succeeds when its table already exists.
        Assert.Equal(DBDriverConstants.SUCCESS, env.InitPBCatTblTable().GetDBCode());

        Assert.Equal(DBDriverConstants.SUCCESS, env.InsertPBCatFmtTableData("odbc_fmt", "#,##0", 81, 0).GetDBCode());
        // The format row is inserted, then updated, so its format text becomes "0.00".
        Assert.Equal(DBDriverConstants.SUCCESS, env.UpdatePBCatFmtTableData("odbc_fmt", "0.00", 81, 1).GetDBCode());
        env.GetPBCatFmtTableData(out var reader);
        // ReadAll gives the single row; only its first two columns, name and format, are compared.
        Assert.Equal(new object[] { "odbc_fmt", "0.00" }, Assert.Single(DriverValues.ReadAll(reader)).Take(2));
        Assert.Equal(DBDriverConstants.SUCCESS, env.InsertPBCatTblTableData("odbc_t1", "public", 1, 2, "N", "N", 0, 0, "Arial", 1, 2, "N", "N", 0, 0, "Arial", 1, 2, "N", "N", 0, 0, "Arial", "it's").GetDBCode());
        env.ExistPBCatTblTableData("public", "odbc_t1", out bool exist);
        Assert.True(exist);
        // The script doubles the single quote inside the comment text, as SQL literals require.
        Assert.EndsWith("'Arial', 'it''s')", env.GetInsertPBCatTblTableDataScript("odbc_t1", "public", 1, 2, "N", "N", 0, 0, "Arial", 1, 2, "N", "N", 0, 0, "Arial", 1, 2, "N", "N", 0, 0, "Arial", "it's"));
        Assert.Equal("DELETE FROM pb_cat_fmt WHERE pbf_name = 'odbc_fmt'", env.GetDeletePBCatFmtTableDataByNameScript("odbc_fmt"));
        // The row inserted above is deleted, so ExistPBCatTblTableData then reports false.
        Assert.Equal(DBDriverConstants.SUCCESS, env.DeletePBCatTblTableData("public", "odbc_t1").GetDBCode());
        env.ExistPBCatTblTableData("public", "odbc_t1", out exist);
        Assert.False(exist);
        // pb_cat_col is recognised as a catalog table even with an empty owner.
        Assert.True(env.IsPbSystemTable("", "pb_cat_col"));
        driver.DisConnect();
    }

    /// <summary>A flavour with no server here, created by the DBMS name as CreateDbDriver creates it, over a connection that stays closed.</summary>
    private static IDBDriver Flavour(string dbms) => (IDBDriver)typeof(Odbc.DBDriver)
        .GetMethod("CreateDbDriver", BindingFlags.NonPublic | BindingFlags.Instance, new[] { typeof(string), typeof(OdbcConnection) })
        .Invoke(new Odbc.DBDriver(), new object[] { dbms, new OdbcConnection() });

    /// <summary>
    /// Each row gives a DBMS name, the flavour namespace it selects, its database type, a type name
    /// with its expected mappings, and the rename table segment.
    /// </summary>
    [Theory]
    [InlineData("Adaptive Server Enterprise", "ASE", DatabaseType.Ase, "unitext", PBAdoType.LONGNVARCHAR, PBDataType.STRINGLONG, "EXECUTE sp_rename &OldTableName, &NewTableName")]
    [InlineData("sql anywhere", "SQLAnywhere", DatabaseType.SqlAnywhere, "varbit", PBAdoType.VARBIT, PBDataType.VCHAR, "ALTER TABLE &OldTableName RENAME &NewTableName")]
    [InlineData("Oracle", "Oracle", DatabaseType.Oracle, "ROWID", PBAdoType.ORA_ROWID, PBDataType.ANY, "RENAME &OldTableName TO &NewTableName")]
    [InlineData("Informix", "Informix", DatabaseType.Odbc, "serial", PBAdoType.INT2, PBDataType.INT, "")]
    [InlineData("DB2", "DB2", DatabaseType.DB2, "varchar", PBAdoType.VARCHAR, PBDataType.VCHAR, "")]
    [InlineData("Access", "Access", DatabaseType.Odbc, "varchar", PBAdoType.VARCHAR, PBDataType.VCHAR, "")]
    public void Flavours_WithoutAServer_GiveTheirHelperConfigAndTypes(string dbms, string flavour, DatabaseType databaseType,
        string typeName, PBAdoType adoType, PBDataType dataType, string renameTable)
    {
        // CreateDbDriver gives no driver for PostgreSQL, yet the connected test above still ends
        // on the Standard flavour for that data source.
        Assert.Null(Flavour("PostgreSQL"));
        var driver = Flavour(dbms);
        // The DBMS name is matched without regard to case: "sql anywhere" still selects
        // SQLAnywhere.
        Assert.Equal($"Pribemex.DB.Odbc.{flavour}.DBDriver", driver.GetType().FullName);
        driver.GetDatabaseType(out int type);
        // Informix and Access report the plain Odbc database type.
        Assert.Equal((int)databaseType, type);

        driver.GetSQLHelper(out var helper);
        // Flavours with no rename syntax give an empty segment.
        Assert.Equal(renameTable, helper.GetRenameTableSegment());
        // Every flavour here delimits identifiers with double quotes.
        Assert.Equal("\"a b\"", helper.DelimitIdentifier("a b"));
        driver.GetDBConfig(out var config);
        // Access is the only flavour here without procedures.
        Assert.Equal(flavour != "Access", config.IsProcedure());
        driver.GetMetadataTypeSchema(out var types);
        Assert.Equal(((int)adoType, (int)dataType), (types.GetPBAdoType(typeName), types.GetPBDataType(typeName)));
        // Only ASE and SQLAnywhere offer their own table manager.
        bool ownManagers = flavour is "ASE" or "SQLAnywhere";
        Assert.Equal(ownManagers, driver.GetTableManager(out _) == DBDriverConstants.SUCCESS);
    }

    [Fact]
    public void ExecuteCommand_ParsesTheCallBeforeTheServer()
    {
        var driver = Flavour("Adaptive Server Enterprise");
        // The parsed name goes into the call; the arguments are matched to the procedure's
        // parameters, which only the server lists.
        var result = driver.ExecuteCommand("dbo.odbc_p 1, 'a', @x = 2.5", 0, out var outArgs, out var ret, out var reader);
        // The call holds the parsed name alone, with no argument placeholders.
        Assert.Equal("{CALL dbo.odbc_p}", result.GetSqlText());
        // The connection was never opened, so the error text mentions it being closed and every
        // output stays null.
        Assert.Contains("closed", result.GetErrorText());
        Assert.True(outArgs == null && ret == null && reader == null);
    }
}
