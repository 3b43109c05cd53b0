/*
 * Runs the provider-neutral driver against SQLite, loaded from a provider assembly in the test
 * output folder. CustomDrivers creates and connects drivers as the host does, and it also holds a
 * catalog round trip shared by provider tests. Each CustomSqliteTests instance connects in its
 * constructor to a database file in its own temporary folder. Dispose disconnects and deletes that
 * folder, so tables created in one test are not seen by another.
 */
using Pribemex.DB.Base;
using Pribemex.DB.Proxy;

namespace Pribemex.DB.Tests;

/// <summary>Starts the provider-neutral driver (type 5) the way the host does, on a provider file of the test's output folder.</summary>
internal static class CustomDrivers
{
    /// <summary>
    /// Provider assemblies are looked up beside the test assembly, e.g. "Microsoft.Data.Sqlite"
    /// gives BaseDirectory/Microsoft.Data.Sqlite.dll.
    /// </summary>
    public static string ProviderFile(string assemblyName) => Path.Combine(AppContext.BaseDirectory, assemblyName + ".dll");

    /// <summary>
    /// Server and database go in empty because the provider string names the target. The driver
    /// comes back even when Connect fails, so callers must check code. A null driverFile leaves
    /// DriverFile unset.
    /// </summary>
    public static IDBDriver Connect(string driverFile, string providerString, string user, string password, out int code, out string message)
    {
        var driver = CDBDriverProvider.CreateDriver(DBDriverConstants.STANDARD_TYPE);
        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetDBParam(out var dbParam));
        if (driverFile != null)
        {
            dbParam.SetValue("DriverFile", driverFile);
        }
        dbParam.SetValue("providerstring", providerString);
        code = driver.Connect(string.Empty, string.Empty, user, password, dbParam, out message, out _);
        return driver;
    }

    /// <summary>The five catalog tables through GetPBEnvironment: create, insert, exist, update, read, scripts, delete.</summary>
    public static void CatalogRoundTrip(IDBDriver driver, string owner)
    {
        // The catalog tables are dropped first so the init calls start from no tables; the drop
        // results are not checked.
        foreach (var table in new[] { "pb_cat_col", "pb_cat_edt", "pb_cat_fmt", "pb_cat_tbl", "pb_cat_vld" })
        {
            driver.ExecuteNonQuery("drop table if exists " + table);
        }
        Assert.Equal(DBDriverConstants.SUCCESS, driver.GetPBEnvironment(out var env));
        var inits = new Func<ISQLResult>[] { env.InitPBCatColTable, env.InitPBCatEdtTable, env.InitPBCatFmtTable, env.InitPBCatTblTable, env.InitPBCatVldTable };
        // Each init runs twice, so an init must also succeed when its table already exists.
        foreach (var init in inits.Concat(inits))
        {
            var result = init();
            Assert.True(result.GetDBCode() == DBDriverConstants.SUCCESS, result.GetErrorText());
        }
        Assert.Equal(1, env.InsertPBCatEdtTableData("cu_edt", "x", 85, 1, 1, 0, null).GetAffectedRow());
        // The same name with sequence 2 makes a second row, and the update then finds exactly that
        // row.
        Assert.Equal(1, env.InsertPBCatEdtTableData("cu_edt", "y", 85, 1, 2, 0, null).GetAffectedRow()); // one row per sequence
        Assert.Equal(1, env.UpdatePBCatEdtTableData("cu_edt", "z", 85, 1, 2, 0, null).GetAffectedRow());
        Assert.Equal(1, env.InsertPBCatFmtTableData("cu_fmt", "#,##0", 81, 0).GetAffectedRow());
        Assert.Equal(1, env.InsertPBCatVldTableData("cu_vld", "len(@col) > 0", 81, 0, "It's empty").GetAffectedRow());
        Assert.Equal(1, env.InsertPBCatTblTableData("cu_t9", owner, -12, 400, "N", "N", 0, 34, "Arial", -10, 400, "N", "N", 0, 34, "Arial", -10, 400, "N", "N", 0, 34, "Arial", "table").GetAffectedRow());
        Assert.Equal(1, env.InsertPBCatColTableData("cu_t9", owner, "id", 1, "Id:", 23, "Id", 25, 0, null, 0, 0, 0, null, "N", null, "the key", null, null).GetAffectedRow());
        Assert.Equal(DBDriverConstants.SUCCESS, env.ExistPBCatTblTableData(owner, "cu_t9", out var exist).GetDBCode());
        Assert.True(exist);
        env.ExistPBCatColTableData(owner, "cu_t9", "other", out exist);
        Assert.False(exist);
        Assert.Equal(1, env.UpdatePBCatVldTableData("cu_vld", "len(@col) > 1", 81, 0, "Too short").GetAffectedRow());
        env.GetPBCatVldTableData(out var reader);
        // The fifth column of the validation row holds the message set by the update.
        Assert.Equal("Too short", DriverValues.ReadAll(reader).Single()[4]);
        env.GetPBCatColTableData("cu_t9", owner, out reader);
        // The eighteenth column of the column row holds the comment given on insert.
        Assert.Equal("the key", DriverValues.ReadAll(reader).Single()[17]);
        // The script writes the single quote doubled, as SQL text literals need.
        Assert.Contains("'It''s empty'", env.GetInsertPBCatVldTableDataScript("cu_vld", "x", 81, 0, "It's empty"));
        Assert.Contains("'cu_t9'", env.GetDeletePBCatTblTableDataScript(owner, "cu_t9"));
        Assert.Equal(1, env.DeletePBCatColTableData(owner, "cu_t9").GetAffectedRow());
        Assert.Equal(1, env.DeletePBCatTblTableData(owner, "cu_t9").GetAffectedRow());
        // Deleting by name removes both edit rows, one per sequence.
        Assert.Equal(2, env.DeletePBCatEdtTableDataByName("cu_edt").GetAffectedRow());
        env.GetPBCatEdtTableData(out reader);
        Assert.Empty(DriverValues.ReadAll(reader));
    }
}

public class CustomSqliteTests : IDisposable
{
    /// <summary>
    /// Each test gets its own instance, so each gets a fresh folder and database file.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("custom_sqlite").FullName;
    private readonly IDBDriver _driver;

    public CustomSqliteTests()
    {
        // With pooling off, no pooled connection keeps the database file open after DisConnect,
        // before Dispose deletes the folder.
        _driver = CustomDrivers.Connect(CustomDrivers.ProviderFile("Microsoft.Data.Sqlite"), $"Data Source={Path.Combine(_folder, "cs.db")};Pooling=False", null, null, out var code, out var message);
        Assert.True(code == DBDriverConstants.SUCCESS, message);
    }

    public void Dispose()
    {
        _driver.DisConnect();
        Directory.Delete(_folder, true);
    }

    [Fact]
    public void Connect_ReportsAMissingOrUnknownDriverFile()
    {
        // Type 5 gives the driver class of the Pribemex.DB.Custom namespace.
        Assert.Equal("Pribemex.DB.Custom.DBDriver", _driver.GetType().FullName);
        var missing = CustomDrivers.Connect(null, "Data Source=x.db", null, null, out var code, out var message);
        // A driver whose Connect failed is still returned, and it reports code and message exactly
        // as compared here.
        Assert.Equal((DBDriverConstants.FAILURE, "No DriverFile are specified for connection."), (code, message));
        var file = Path.Combine(_folder, "none.dll");
        CustomDrivers.Connect(file, "Data Source=x.db", null, null, out code, out message);
        Assert.Equal((DBDriverConstants.FAILURE, $"The specified DriverFile '{file}' are not exists.."), (code, message));
        // Without a connection every call reports the no-connection text.
        Assert.Equal("Failed to connect to the database,need to reconnect  to the database.", missing.ExecuteNonQuery("select 1").GetErrorText());
        // After DisConnect the connected driver also fails its calls; Dispose then calls
        // DisConnect again.
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.DisConnect());
        Assert.NotEqual(DBDriverConstants.SUCCESS, _driver.ExecuteNonQuery("select 1").GetDBCode());
    }

    [Fact]
    public void Sql_NonQueryWithArgumentsThenQueryReadsRows()
    {
        Assert.Equal(0, _driver.ExecuteNonQuery("create table cs_t1 (id integer primary key, name text, amount real)").GetDBCode());
        var insert = "insert into cs_t1 (id, name, amount) values (@id, @name, @amount)";
        // Arguments bind by name to @id, @name and @amount. The null amount is stored as NULL and
        // read back as DBNull.Value.
        Assert.Equal(1, _driver.ExecuteNonQuery(insert, DriverValues.Arguments(("id", 1), ("name", "one"), ("amount", 1.5))).GetAffectedRow());
        Assert.Equal(1, _driver.ExecuteNonQuery(insert, DriverValues.Arguments(("id", 2), ("name", "two"), ("amount", null))).GetAffectedRow());
        var result = _driver.ExecuteQuery("select id, name, amount from cs_t1 where id >= @id order by id", 0, DriverValues.Arguments(("id", 1)), out var reader);
        Assert.Equal(DBDriverConstants.SUCCESS, result.GetDBCode());
        reader.GetName(1, out var column);
        Assert.Equal("name", column);
        // The first row is read with typed getters, and ReadAll then returns only the row left, so
        // it continues from the reader's position.
        Assert.Equal(DBDriverConstants.SUCCESS, reader.Read(out var canRead));
        reader.GetInt(0, out var id);
        reader.GetString(1, out var name);
        reader.GetDouble(2, out var amount);
        Assert.Equal((1, "one", 1.5), (id, name, amount));
        var rest = DriverValues.ReadAll(reader);
        Assert.Single(rest);
        Assert.Equal(("two", DBNull.Value), (rest[0][1], rest[0][2]));
        var bad = _driver.ExecuteNonQuery("insert into cs_nowhere values (1)");
        Assert.NotEqual(DBDriverConstants.SUCCESS, bad.GetDBCode());
        // The error text carries SQLite's own message.
        Assert.Contains("no such table", bad.GetErrorText());
    }

    [Fact]
    public void Transactions_RollBackCommitAndShareTheConnection()
    {
        _driver.ExecuteNonQuery("create table cs_t2 (id integer)");
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.BeginTransaction());
        _driver.ExecuteNonQuery("insert into cs_t2 values (1)");
        // After the rollback the table holds no row, which the final read confirms.
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.Rollback());
        // A second driver on the same file runs inside the first one's transaction once it takes its proxy.
        var second = CustomDrivers.Connect(CustomDrivers.ProviderFile("Microsoft.Data.Sqlite"), $"Data Source={Path.Combine(_folder, "cs.db")};Pooling=False", null, null, out _, out _);
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.BeginTransaction());
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetConnectionProxy(out var proxy));
        Assert.Equal(DBDriverConstants.SUCCESS, second.SetConnectionProxy(proxy));
        Assert.Equal(DBDriverConstants.SUCCESS, second.ExecuteNonQuery("insert into cs_t2 values (2)").GetDBCode());
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.Commit());
        _driver.ExecuteQuery("select id from cs_t2", 0, null, out var reader);
        // Only row 2 exists, since row 1 was rolled back, and SQLite returns the integer as a
        // long.
        Assert.Equal(new object[] { 2L }, DriverValues.ReadAll(reader).Select(r => r[0]));
    }

    [Fact]
    public void Schema_SqliteTablesAndViewsComeFromTheCatalog()
    {
        _driver.ExecuteNonQuery("create table cs_t3 (id integer primary key, name varchar(20) not null)");
        _driver.ExecuteNonQuery("create view cs_v3 as select name from cs_t3");
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetTableSchema(out var tables));
        Assert.Equal("Pribemex.DB.Custom.Sqlite.TableSchema", tables.GetType().FullName);
        // The table is found by name, not position, among the tables the catalog lists.
        var index = Enumerable.Range(0, tables.GetCount()).Single(i => tables.GetName(i) == "cs_t3");
        Assert.Equal(2, tables.GetColumnCount(index));
        Assert.Equal("name", tables.GetColumnName(index, 1));
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetViewSchema(out var views));
        Assert.Equal("Pribemex.DB.Custom.Sqlite.ViewSchema", views.GetType().FullName);
        Assert.Equal(1, views.GetCount());
        Assert.Equal("cs_v3", views.GetName(0));
        Assert.Equal(1, views.GetColumnCount(0));
        // The definition is the create text SQLite keeps, compared ignoring case.
        Assert.Equal("create view cs_v3 as select name from cs_t3", views.GetDefinition(0), ignoreCase: true);
    }

    [Fact]
    public void Managers_CreateRenameAndDropTablesAndViews()
    {
        _driver.GetTableManager(out var tableManager);
        var info = tableManager.NewTableInfo();
        info.SetName("cs_t4");
        info.AddColumn("id", "integer", 0, 0, false, false, null);
        info.AddColumn("name", "varchar(10)", 0, 0, false, true, null);
        Assert.Equal(DBDriverConstants.SUCCESS, tableManager.CreateTable(info).GetDBCode());
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.ExecuteNonQuery("insert into cs_t4 (id, name) values (1, 'a')").GetDBCode());
        // Renaming is not offered: the script is empty and the table keeps its name.
        Assert.Equal(string.Empty, tableManager.GetRenameTableScript(null, "cs_t4", "cs_t5"));
        tableManager.RenameTable(null, "cs_t4", "cs_t5");
        // The update through the old name changes one row, which shows the rename left the table
        // as it was.
        Assert.Equal(1, _driver.ExecuteNonQuery("update cs_t4 set name = 'b'").GetAffectedRow());
        _driver.GetViewManager(out var viewManager);
        Assert.Equal(DBDriverConstants.SUCCESS, viewManager.CreateView("create view cs_v4 as select id from cs_t4").GetDBCode());
        // Renaming a view fails with code -1.
        Assert.Equal(-1, viewManager.RenameView("main", "cs_v4", "cs_v5").GetDBCode());
        // The drop script qualifies the view with the schema given.
        Assert.Equal("DROP VIEW main.cs_v4", viewManager.GetDropViewScript("main", "cs_v4"));
        Assert.Equal(DBDriverConstants.SUCCESS, viewManager.DropView("main", "cs_v4").GetDBCode());
        Assert.Equal(DBDriverConstants.SUCCESS, tableManager.DropTable(null, "cs_t4").GetDBCode());
        // Once dropped, the table can no longer be queried.
        Assert.NotEqual(DBDriverConstants.SUCCESS, _driver.ExecuteNonQuery("select * from cs_t4").GetDBCode());
    }

    [Fact]
    public void Config_SqliteHasNoProceduresAndParamsFollowTheConnection()
    {
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetDBConfig(out var config));
        Assert.Equal("Pribemex.DB.Custom.Sqlite.DBConfig", config.GetType().FullName);
        Assert.False(config.IsProcedure());
        Assert.False(config.IsReturnValue());
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetDBParam(out var dbParam));
        // DriverFile set before Connect can be read back through the connected driver's
        // parameters.
        Assert.True(dbParam.GetValue("DriverFile", out var driverFile));
        Assert.Equal(CustomDrivers.ProviderFile("Microsoft.Data.Sqlite"), driverFile);
        Assert.Equal(DBDriverConstants.SUCCESS, _driver.GetDBConnectionStringBuilder(out var builder));
        // The builder is the provider's own connection string builder.
        Assert.Equal("SqliteConnectionStringBuilder", builder.GetType().Name);
        // Before Connect the driver hands out its own empty parameter set.
        Assert.Equal(DBDriverConstants.SUCCESS, CDBDriverProvider.CreateDriver(DBDriverConstants.STANDARD_TYPE).GetDBParam(out var fresh));
        Assert.Equal(0, fresh.GetCount());
    }

    [Fact]
    public void Catalog_TablesRoundTripOnSqlite() => CustomDrivers.CatalogRoundTrip(_driver, "main");
}
