/*
 * Runs the PostgreSQL driver, created as the host creates it through
 * CDBDriverProvider.CreateDriver(4), against a live server whose host, port, database, user and
 * password come from environment variables or loopback defaults. Open connects with optional
 * DBParm name/value pairs, WithTable rebuilds the two-row table pg_t1, and Exec and Query fail the
 * test with the driver's own error text, while Rows turns each row into one pipe-joined string.
 * All tests work in the server's public schema, so each test that creates objects drops them first
 * and never relies on what another test left behind.
 */
using Npgsql;
using Pribemex.DB.Base;
using Pribemex.DB.Proxy;
using static Pribemex.DB.Tests.DriverValues;

namespace Pribemex.DB.Tests;

// Every job runs from the host's start, CDBDriverProvider.CreateDriver(4), against the test server.
public class PostgreSqlTests
{
    /// <summary>
    /// Short aliases for the driver's status codes; checks that only need "not a success" compare
    /// against OK rather than FAIL.
    /// </summary>
    static readonly int OK = DBDriverConstants.SUCCESS, FAIL = DBDriverConstants.FAILURE;

    /// <summary>
    /// Creates a fresh driver and fills the DBParam object the driver itself hands out, then
    /// connects. A null password means the environment's password. On failure it returns null, so a
    /// caller can still inspect the message and code that Connect wrote.
    /// </summary>
    static IDBDriver Open(string password, out string message, out int code, params string[] dbParm)
    {
        var driver = CDBDriverProvider.CreateDriver(4);
        driver.GetDBParam(out var dbParam);
        dbParam.SetValue("port", Env("PG_PORT", "5432"));
        // Extra arguments are read as name, value pairs: ("DelimitIdentifier", "Yes") makes one
        // SetValue call. A trailing unpaired name is skipped, because i + 1 < Length is then
        // false.
        for (int i = 0; i + 1 < dbParm.Length; i += 2) dbParam.SetValue(dbParm[i], dbParm[i + 1]);
        var rc = driver.Connect(Env("PG_HOST", "127.0.0.1"), Env("PG_DATABASE", "pbtest"), Env("PG_USER", "pbtest"),
            password ?? Env("PG_PASSWORD", "pbtest"), dbParam, out message, out code);
        // A driver comes back only after a successful connect. The other overload relies on this
        // null to fail the test.
        return rc == OK ? driver : null;
    }

    /// <summary>
    /// Shorthand for a connect that must succeed: Assert.IsAssignableFrom fails on a null driver
    /// and otherwise returns it as IDBDriver.
    /// </summary>
    static IDBDriver Open(params string[] dbParm) => Assert.IsAssignableFrom<IDBDriver>(Open(null, out _, out _, dbParm));

    /// <summary>
    /// The assertion message is the driver's error text, so a failing statement shows the server's
    /// reason in the test output.
    /// </summary>
    static void Exec(IDBDriver driver, string sql, IDBArgumentList args = null)
    {
        var result = driver.ExecuteNonQuery(sql, args);
        Assert.True(result.GetDBCode() == OK, result.GetErrorText());
    }

    /// <summary>
    /// Every cell goes through Convert.ToString and the cells are joined with "|". A null or DBNull
    /// cell becomes an empty string, which is why a row can end in "|", as in "pg_e1|Y|86|2|1|0|"
    /// below.
    /// </summary>
    static List<string> Rows(IDataReader reader) => ReadAll(reader).ConvertAll(row => string.Join("|", row.Select(Convert.ToString)));

    /// <summary>
    /// Runs a query with no arguments and returns its rows as strings. ReadAll closes the reader
    /// once it has read every row.
    /// </summary>
    static List<string> Query(IDBDriver driver, string sql)
    {
        var result = driver.ExecuteQuery(sql, DBDriverCommandBehavior.DEFAULT, null, out var reader);
        Assert.True(result.GetDBCode() == OK, result.GetErrorText());
        return Rows(reader);
    }

    /// <summary>
    /// Rebuilds pg_t1 with two rows, the second with a null amount. The first statement drops the
    /// view and pg_t2 along with pg_t1 because both depend on it, and other tests create them. One
    /// ExecuteNonQuery call can carry several statements separated by semicolons.
    /// </summary>
    static IDBDriver WithTable()
    {
        var driver = Open();
        Exec(driver, "drop view if exists pg_v1; drop table if exists pg_t2, pg_t1");
        Exec(driver, "create table pg_t1(id int primary key, name varchar(20) not null, amount numeric(10,2), at timestamp, flag boolean)");
        // Named @ parameters are bound from the argument list. a2 is null so later tests can check
        // IsDBNull and null arithmetic.
        Exec(driver, "insert into pg_t1 values (@id1, @n1, @a1, @at1, @f1), (@id2, @n2, @a2, @at2, @f2)",
            DriverValues.Arguments(("id1", 1), ("n1", "one"), ("a1", 1.5m), ("at1", new DateTime(2024, 1, 2, 3, 4, 5)), ("f1", true),
                 ("id2", 2), ("n2", "two"), ("a2", null), ("at2", new DateTime(2024, 6, 7)), ("f2", false)));
        return driver;
    }

    [Fact]
    public void Connect_Disconnect_WrongPasswordGivesServerError()
    {
        // Connects through the happy path and checks the server identifies itself as PostgreSQL.
        var driver = Open();
        Assert.Equal(OK, driver.GetVersion(out var version));
        Assert.StartsWith("PostgreSQL ", version);
        driver.GetCurrentUser(out var owner);
        Assert.Equal("public", owner); // the driver answers with the current schema
        // After DisConnect the driver has no usable connection, so any further statement must
        // fail.
        Assert.Equal(OK, driver.DisConnect());
        Assert.NotEqual(OK, driver.ExecuteNonQuery("select 1", null).GetDBCode());

        // A bad password makes Open return null while still filling message and code with the
        // server's rejection, which carries SQLSTATE 28P01.
        Assert.Null(Open("wrong-password", out var message, out var code));
        Assert.Contains("28P01", message);
        Assert.Contains("password authentication failed", message);
        // The expected code is not written out: it is the ErrorCode that Npgsql's
        // PostgresException derives from the same SQLSTATE, so the driver must pass on the
        // provider's number unchanged.
        Assert.Equal(new PostgresException("", "", "", "28P01").ErrorCode, code);
    }

    [Fact]
    public void NonQueryWithArguments_QueryReadThroughTypedGettersAndColumnSchema()
    {
        var driver = WithTable();
        // Both rows match id >= 1, so two rows are affected. Row 1 goes from 1.5 to 2.5, while row
        // 2 stays null because null + 1 is null.
        var update = driver.ExecuteNonQuery("update pg_t1 set amount = amount + @d where id >= @id", DriverValues.Arguments(("d", 1m), ("id", 1)));
        Assert.Equal(OK, update.GetDBCode());
        Assert.Equal(2, update.GetAffectedRow());

        // The query takes a named argument just as the non-query does.
        Assert.Equal(OK, driver.ExecuteQuery("select id, name, amount, at, flag from pg_t1 where id > @id order by id",
            DBDriverCommandBehavior.DEFAULT, DriverValues.Arguments(("id", 0)), out var reader).GetDBCode());
        reader.GetColumnCount(out var count);
        Assert.Equal(5, count);
        // Column indexes are zero-based, so 1 is name. The schema reports PostgreSQL's own type
        // name and the not-null rule from the table definition.
        Assert.Equal(OK, reader.GetColumnSchema(1, out var name));
        Assert.Equal(("name", "character varying", false), (name.GetName(), name.GetDataType(), name.GetNullable()));
        reader.GetColumnSchema(2, out var amount);
        // Precision and scale come from numeric(10,2) in the table definition.
        Assert.Equal((10, 2), (amount.GetPrecision(), amount.GetScale()));
        // GetOrdinal resolves a column name to its zero-based index: flag is the fifth column,
        // index 4.
        reader.GetOrdinal("flag", out var flagIndex);
        Assert.Equal(4, flagIndex);

        // Read returns its status code separately from the canRead flag that says whether a row
        // was loaded.
        Assert.Equal(OK, reader.Read(out var canRead));
        Assert.True(canRead);
        reader.GetInt(0, out var id);
        reader.GetString(1, out var text);
        // amount is 2.5 because the update above added 1 to the inserted 1.5.
        reader.GetDecimal(2, out var money);
        reader.GetDateTime(3, out var at);
        reader.GetBool(4, out var flag);
        Assert.Equal((1, "one", 2.5m, new DateTime(2024, 1, 2, 3, 4, 5), true), (id, text, money, at, flag));
        Assert.Equal(FAIL, reader.GetInt(1, out _)); // text is not an int: the getter reports the failure
        reader.Read(out canRead);
        // The second row's amount was inserted as null and stayed null after the update.
        reader.IsDBNull(2, out var isNull);
        Assert.True(canRead && isNull);
        // A third Read still succeeds as a call but reports no row, which ends the reading loop in
        // ReadAll.
        reader.Read(out canRead);
        Assert.False(canRead);
        reader.Close();

        // A query on a missing table fails, and the error text carries SQLSTATE 42P01.
        var bad = driver.ExecuteQuery("select * from pg_nosuch", DBDriverCommandBehavior.DEFAULT, null, out _);
        Assert.NotEqual(OK, bad.GetDBCode());
        Assert.Contains("42P01", bad.GetErrorText());

        // A host date value is bound as a date, a host datetime as a timestamp.
        var day = DriverValues.Arguments(("day", null), ("moment", new DateTime(2024, 1, 2)));
        // The day argument is created with a null value and is then turned into a host date by
        // InitWithDate.
        day.GetArgument(0).InitWithDate(new DateTime(2024, 1, 2), false);
        Assert.Equal(OK, driver.ExecuteQuery("select @day::text, @moment::text", 0, day, out reader).GetDBCode());
        // The ::text casts expose the bound types: the date prints as 2024-01-02 and the timestamp
        // as 2024-01-02 00:00:00.
        Assert.Equal(new[] { "2024-01-02|2024-01-02 00:00:00" }, Rows(reader));
    }

    [Fact]
    public void ExecuteCommand_FunctionCallGivesOutValuesAndResultRow()
    {
        var driver = Open();
        // pg_f1 has one input, one inout and one out parameter. For the call below, b becomes 2 +
        // 3 = 5 and c becomes 'x' || 2 = 'x2'.
        Exec(driver, "drop function if exists pg_f1; create function pg_f1(a int, inout b int, out c text) as $$ begin b := a + b; c := 'x' || a; end $$ language plpgsql");
        // The "execute name args" form is parsed into a routine call with positional arguments 2
        // and 3.
        var result = driver.ExecuteCommand("execute pg_f1 2, 3", DBDriverCommandBehavior.DEFAULT, out var outs, out _, out var reader);
        Assert.True(result.GetDBCode() == OK, result.GetErrorText());
        // Only the inout parameter b comes back as an out argument, named "@b". The out-only c
        // appears just in the result row.
        Assert.Equal(1, outs.GetCount());
        Assert.Equal(("@b", (object)5), (outs.GetArgument(0).GetName(), outs.GetArgument(0).GetValue()));
        // The result row carries both output columns: b = 5 and c = x2.
        Assert.Equal(new[] { "5|x2" }, Rows(reader));

        // Text that is no routine call falls back to a plain query.
        Assert.Equal(OK, driver.ExecuteCommand("select 7 union all select 8", 0, out _, out _, out reader).GetDBCode());
        // Both rows of the union reach the reader, in order.
        Assert.Equal(new[] { "7", "8" }, Rows(reader));
    }

    [Fact]
    public void ExecuteProcedureAndRPC_BindArgumentsByRoutineSchema()
    {
        var driver = Open();
        // pg_p1 computes b := a * 10 + b, so the arguments (4, 5) give 45 and (1, 2) give 12.
        Exec(driver, "drop procedure if exists pg_p1; create procedure pg_p1(a int, inout b int) as $$ begin b := a * 10 + b; end $$ language plpgsql");
        Exec(driver, "drop function if exists pg_f2; create function pg_f2(a int, b int) returns int as $$ select a * b $$ language sql");

        // Arguments have no names. The driver binds them by position, following the parameter list
        // it reads from the routine schema.
        var result = driver.ExecuteProcedure("pg_p1", 0, DriverValues.Arguments((null, 4), (null, 5)), out var outs, out _, out var reader);
        Assert.True(result.GetDBCode() == OK, result.GetErrorText());
        Assert.Equal(45, outs.GetArgument(0).GetValue());
        // The reader from ExecuteProcedure is closed before the next call uses the same
        // connection.
        reader.Close();

        // For a function, ExecuteRPC puts the result in the return value: 6 * 7 = 42.
        Assert.Equal(OK, driver.ExecuteRPC("pg_f2", DriverValues.Arguments((null, 6), (null, 7)), out _, out var ret).GetDBCode());
        Assert.Equal(42, ret.GetValue());
        // For a procedure, ExecuteRPC returns the inout value through the out arguments: 1 * 10 +
        // 2 = 12.
        Assert.Equal(OK, driver.ExecuteRPC("pg_p1", DriverValues.Arguments((null, 1), (null, 2)), out outs, out _).GetDBCode());
        Assert.Equal(12, outs.GetArgument(0).GetValue());
        // A routine the server does not have yields no parameter list to bind against, and the
        // call fails.
        Assert.NotEqual(OK, driver.ExecuteRPC("pg_nosuch_routine", DriverValues.Arguments((null, 1)), out _, out _).GetDBCode());
    }

    [Fact]
    public void PrepareCommand_PlansCrudTextOnly()
    {
        var driver = WithTable();
        // A valid select is planned on the server without being run.
        Assert.Equal(OK, driver.PrepareCommand("select name from pg_t1 where id = 1").GetDBCode());
        var bad = driver.PrepareCommand("select nosuch from pg_t1");
        Assert.NotEqual(OK, bad.GetDBCode());
        // Planning finds the unknown column and reports SQLSTATE 42703 without running anything.
        Assert.Contains("42703", bad.GetErrorText());
        Assert.Equal(OK, driver.PrepareCommand("delete from pg_t1").GetDBCode()); // not planned, not run
        // Both rows are still present, which proves the prepared delete never ran.
        Assert.Equal(2, Query(driver, "select id from pg_t1").Count);
    }

    [Fact]
    public void Transactions_RollbackAndCommit_SharedThroughConnectionProxy()
    {
        var driver = WithTable();
        Assert.Equal(OK, driver.BeginTransaction());
        // This insert is inside the transaction and disappears with the Rollback that follows.
        Exec(driver, "insert into pg_t1(id, name) values (3, 'gone')");
        Assert.Equal(OK, driver.Rollback());
        Assert.Equal(OK, driver.BeginTransaction());
        Exec(driver, "insert into pg_t1(id, name) values (4, 'kept')");
        Assert.Equal(FAIL, driver.BeginTransaction()); // no nested transaction; the open one goes on

        // The second driver never connects on its own. SetConnectionProxy gives it the first
        // driver's connection, and with it the open transaction.
        var second = CDBDriverProvider.CreateDriver(4);
        Assert.Equal(OK, driver.GetConnectionProxy(out var proxy));
        Assert.Equal(OK, second.SetConnectionProxy(proxy));
        // Through the shared connection the uncommitted row 4 is visible.
        Assert.Equal(new[] { "1", "2", "4" }, Query(second, "select id from pg_t1 order by id"));
        // A separately opened connection does not see the uncommitted row 4.
        Assert.Equal(new[] { "1", "2" }, Query(Open(), "select id from pg_t1 order by id"));

        // Commit on the second driver ends the transaction that the first driver began, because
        // both use one connection. Afterwards a new connection sees row 4.
        Assert.Equal(OK, second.Commit());
        Assert.Equal(new[] { "1", "2", "4" }, Query(Open(), "select id from pg_t1 order by id"));
    }

    [Fact]
    public void Schemas_TablesViewsProceduresUsersAndTypes()
    {
        var driver = WithTable();
        // pg_t2 references pg_t1, so it has one foreign key and is dropped by WithTable in later
        // runs.
        Exec(driver, "create table pg_t2(id int, t1_id int references pg_t1(id) on delete cascade, primary key(id))");
        Exec(driver, "create index pg_t2_ix on pg_t2(t1_id); create view pg_v1 as select id, name from pg_t1");
        Exec(driver, "drop function if exists pg_f2; create function pg_f2(a int, b varchar) returns int as $$ select a $$ language sql");

        Assert.Equal(OK, driver.GetTableSchema(out var tables));
        Assert.Equal(5, tables.GetColumnCount("public", "pg_t1"));
        // Columns are addressed by zero-based index: 2 is amount, a nullable numeric(10,2).
        var amount = tables.GetColumnInfo("public", "pg_t1", 2);
        Assert.Equal(("amount", "numeric", 10, 2, true), (amount.GetName(), amount.GetDataType(), amount.GetPrecision(), amount.GetScale(), amount.GetNullable()));
        Assert.False(tables.GetColumnInfo("public", "pg_t1", 1).GetNullable());
        Assert.Equal(1, tables.GetPrimaryKeyCount("public", "pg_t1"));
        Assert.Equal("id", tables.GetPrimaryKeyInfo("public", "pg_t1", 0).GetColumnName(0));
        Assert.Equal(1, tables.GetForeignKeyCount("public", "pg_t2"));
        var fk = tables.GetForeignKeyInfo("public", "pg_t2", 0);
        Assert.Equal(("pg_t1", "t1_id"), (fk.GetPkTableName(), fk.GetColumnName(0)));
        // The named index is searched among all the indexes that GetIndexCount lists for pg_t2, so
        // the test does not depend on their number or order.
        var indexes = Enumerable.Range(0, tables.GetIndexCount("public", "pg_t2")).Select(i => tables.GetIndexInfo("public", "pg_t2", i)).ToList();
        Assert.Contains(indexes, ix => ix.GetName() == "pg_t2_ix" && ix.GetColumnName(0) == "t1_id" && !ix.GetUnique());
        // A table that does not exist gives a column count of 0 instead of an error.
        Assert.Equal(0, tables.GetColumnCount("public", "pg_nosuch"));

        Assert.Equal(OK, driver.GetViewSchema(out var views));
        Assert.Equal(2, views.GetColumnCount("public", "pg_v1"));
        Assert.Contains("pg_t1", views.GetDefinition("public", "pg_v1"));

        Assert.Equal(OK, driver.GetProcedureSchema(out var procedures));
        var specific = procedures.GetSpecificName("public", "pg_f2"); // by-name lookups take the specific name
        Assert.StartsWith("pg_f2_", specific);
        Assert.Equal(2, procedures.GetParameterCount("public", specific));
        var b = procedures.GetParameter("public", specific, 1);
        // The direction is the integer value of System.Data.ParameterDirection.
        Assert.Equal(("b", (int)System.Data.ParameterDirection.Input), (b.GetName(), b.GetDirection()));
        var index = Enumerable.Range(0, procedures.GetCount()).Single(i => procedures.GetName(i) == "pg_f2"); // by index, through the specific name
        Assert.Equal((2, "a"), (procedures.GetParameterCount(index), procedures.GetParameter(index, 0).GetName()));
        // pg_f2 is declared with returns int, so the schema lists a return value for it.
        Assert.NotNull(procedures.GetReturnValue(index));
        Assert.Contains("select a", procedures.GetDefinition(index));

        Assert.Equal(OK, driver.GetUserSchema(out var users));
        var owners = Enumerable.Range(0, users.GetCount()).Select(users.GetName).ToList(); // users are the schemas
        Assert.Contains("public", owners);
        Assert.Contains("pg_catalog", owners);
        Assert.Equal("public", users.GetCurrentName());

        Assert.Equal(OK, driver.GetMetadataTypeSchema(out var types));
        // A type name qualified with its schema resolves like the bare name.
        Assert.Equal((int)PBDataType.DECIMAL, types.GetPBDataType("pg_catalog.numeric"));
        // Array types are the array flag OR-ed with the element's type: int4[] maps to ADArray |
        // ADInt4, and the reverse lookup below rebuilds the name with [].
        Assert.Equal((int)(PBAdoType.ADArray | PBAdoType.ADInt4), types.GetPBAdoType("int4[]"));
        Assert.Equal("timestamp with time zone[]", types.GetTypeNameByPBAdoType((int)(PBAdoType.ADArray | PBAdoType.ADTimestampTZ)));
        Assert.Equal((int)(PBDataType.DArray | PBDataType.DDatetime), types.GetPBDataType("timestamp with time zone[]"));

        // Groups, events, synonyms, and the user and group managers are not offered by this driver
        // and return FAIL.
        Assert.Equal(FAIL, driver.GetGroupSchema(out _));
        Assert.Equal(FAIL, driver.GetEventSchema(out _));
        Assert.Equal(FAIL, driver.GetSynonymsSchema(out _));
        Assert.Equal(FAIL, driver.GetUserManager(out _));
        Assert.Equal(FAIL, driver.GetGroupManager(out _));
    }

    [Fact]
    public void Managers_CreateRenameDropTableAndView()
    {
        var driver = Open();
        Exec(driver, "drop view if exists pg_v2, pg_v3; drop table if exists pg_m1, pg_m2");
        Assert.Equal(OK, driver.GetTableManager(out var manager));
        var info = manager.NewTableInfo();
        info.SetOwner("public");
        info.SetName("pg_m1");
        // AddColumn takes name, type, length, scale, then the identity and nullable flags and a
        // default, as the Oracle and SQL Server scripts show.
        info.AddColumn("id", "integer", 0, 0, false, false, null);
        info.AddColumn("label", "varchar", 30, 0, false, true, null);
        var created = manager.CreateTable(info);
        Assert.True(created.GetDBCode() == OK, created.GetErrorText());
        Assert.Equal(OK, manager.ExistTable("public", "pg_m1", out var exists).GetDBCode());
        Assert.True(exists);
        var script = manager.GetTableScript("public", "pg_m1");
        Assert.Contains("pg_m1", script);
        // The table script may spell the type as character varying, so the check normalizes that
        // spelling before looking for the length.
        Assert.Contains("varchar(30)", script.Replace("character varying", "varchar"));
        Assert.Equal(OK, manager.RenameTable("public", "pg_m1", "pg_m2").GetDBCode());
        manager.ExistTable("public", "pg_m1", out exists);
        Assert.False(exists);
        // The old name no longer exists after the rename, so renaming it again fails.
        Assert.NotEqual(OK, manager.RenameTable("public", "pg_m1", "pg_m3").GetDBCode());

        Assert.Equal(OK, driver.GetViewManager(out var views));
        Assert.Equal(OK, views.CreateView("create view pg_v2 as select id from pg_m2").GetDBCode());
        Assert.Equal(OK, views.RenameView("public", "pg_v2", "pg_v3").GetDBCode());
        // The view is built on the empty pg_m2, so the query returns no rows.
        Assert.Equal(new string[0], Query(driver, "select * from pg_v3"));
        Assert.Equal(OK, views.DropView("public", "pg_v3").GetDBCode());
        // The view is dropped first because it depends on the table.
        Assert.Equal(OK, manager.DropTable("public", "pg_m2").GetDBCode());
        manager.ExistTable("public", "pg_m2", out exists);
        Assert.False(exists);
    }

    [Fact]
    public void SqlHelperConfigDBParmAndConnectionStringBuilder()
    {
        // The DBParm pair asks the helper to delimit identifiers. A second driver opened without
        // it serves as the contrast below.
        var driver = Open("DelimitIdentifier", "Yes");
        Assert.Equal(OK, driver.GetSQLHelper(out var helper));
        Assert.Equal("\"pg_t1\"", helper.DelimitIdentifierAccordingDBParam("pg_t1"));
        Assert.Equal("pg_t1", Assert.IsAssignableFrom<IDBDriver>(Open()).GetSQLHelper(out var plain) == OK ? plain.DelimitIdentifierAccordingDBParam("pg_t1") : null);
        Assert.Equal("public", helper.GetCatalogOwner());
        Assert.True(helper.IsSystemOwner("pg_catalog"));
        // The length argument 0 plays no part here: precision and scale alone give numeric(12, 3),
        // with a space after the comma.
        Assert.Equal("numeric(12, 3)", helper.GetFullDataTypeName("numeric", 0, 12, 3));
        Assert.Equal(OK, driver.GetDBConfig(out var config));
        Assert.True(config.IsCreatePrimaryKey());
        Assert.Equal(OK, driver.GetDBParam(out var dbParam));
        // The key is stored as "DelimitIdentifier" but read back in lower case, and "Yes" comes
        // back as a bool true.
        Assert.True(dbParam.TryGetValue<bool>("delimitidentifier", out var delimit) && delimit);
        Assert.Equal(OK, driver.GetDBConnectionStringBuilder(out var builder));
        builder.ConnectionString = "Host=127.0.0.1;Port=5432";
        // The builder returns Port as a typed int, so a string "5432" would fail this comparison.
        Assert.Equal(5432, builder["Port"]);
    }

    [Fact]
    public void DataPipeline_MapsSourceColumnTypes()
    {
        var driver = Open();
        // With another PostgreSQL driver as the partner, type names pass through unchanged, length
        // included.
        Assert.Equal(OK, driver.GetDataPipeLine(Open(), out var same));
        Assert.Equal(OK, same.GetMappingTypeName("character varying(20)", out var mapped));
        Assert.Equal("character varying(20)", mapped);
        // With a null partner, names are translated to PostgreSQL names: int becomes integer, and
        // decimal(10,2) becomes numeric, without precision and scale.
        Assert.Equal(OK, driver.GetDataPipeLine(null, out var other));
        Assert.Equal(OK, other.GetMappingTypeName("int", out mapped));
        Assert.Equal("integer", mapped);
        Assert.Equal(OK, other.GetMappingTypeName("decimal(10,2)", out mapped));
        Assert.Equal("numeric", mapped);
        // An unknown type fails and leaves an empty name rather than null.
        Assert.Equal(FAIL, other.GetMappingTypeName("pg_no_such_type", out mapped));
        Assert.Equal("", mapped);
    }

    [Fact]
    public void CatalogTables_CreateInsertReadUpdateDeleteAndScripts()
    {
        var driver = WithTable();
        Assert.Equal(OK, driver.GetPBEnvironment(out var env));
        // Each catalog table is created once; a repeated call must also succeed, so the tests can
        // run against a server that already has them.
        foreach (var init in new Func<ISQLResult>[] { env.InitPBCatTblTable, env.InitPBCatColTable, env.InitPBCatEdtTable, env.InitPBCatFmtTable, env.InitPBCatVldTable })
        {
            var result = init();
            Assert.True(result.GetDBCode() == OK, result.GetErrorText());
            Assert.Equal(OK, init().GetDBCode()); // a second call finds the table and leaves it
        }
        // Rows left by earlier runs are deleted first, so the inserts below do not collide with
        // the unique name index.
        env.DeletePBCatTblTableData("public", "pg_t1");
        env.DeletePBCatColTableData("public", "pg_t1");
        foreach (var name in new[] { "pg_e1", "pg_e2" }) { env.DeletePBCatEdtTableDataByName(name); env.DeletePBCatFmtTableDataByName(name); env.DeletePBCatVldTableDataByName(name); }

        Assert.Equal(OK, env.InsertPBCatEdtTableData("pg_e1", "Yes", 85, 1, 1, 0, null).GetDBCode());
        Assert.Equal(OK, env.InsertPBCatEdtTableData("pg_e2", "No", 85, 1, 1, 0, "w").GetDBCode());
        Assert.Equal(OK, env.UpdatePBCatEdtTableData("pg_e1", "Y", 86, 2, 1, 0, null).GetDBCode());
        Assert.Equal(OK, env.InsertPBCatFmtTableData("pg_e1", "#,##0.00", 81, 0).GetDBCode());
        Assert.Equal(OK, env.UpdatePBCatFmtTableData("pg_e1", "0.0", 81, 1).GetDBCode());
        Assert.Equal(OK, env.InsertPBCatVldTableData("pg_e1", "gettext() <> ''", 80, 0, "it's empty").GetDBCode());
        Assert.Equal(OK, env.UpdatePBCatVldTableData("pg_e1", "len(gettext()) > 1", 80, 1, "too short").GetDBCode());
        Assert.NotEqual(OK, env.InsertPBCatFmtTableData("pg_e1", "dup", 81, 0).GetDBCode()); // the unique index holds

        env.GetPBCatEdtTableData(out var reader);
        // The last column is null after the update, hence the trailing "|" in the expected row.
        Assert.Contains("pg_e1|Y|86|2|1|0|", Rows(reader));
        env.GetPBCatFmtTableData(out reader);
        Assert.Contains("pg_e1|0.0|81|1", Rows(reader));
        env.GetPBCatVldTableData(out reader);
        Assert.Contains("pg_e1|len(gettext()) > 1|80|1|too short", Rows(reader));
        Assert.Equal(OK, env.DeletePBCatEdtTableDataByName("pg_e2").GetDBCode());
        env.GetPBCatEdtTableData(out reader);
        Assert.DoesNotContain(Rows(reader), row => row.StartsWith("pg_e2|"));
        // The script doubles the single quote in the name: pg_e'1 becomes 'pg_e''1'. The table
        // name is qualified with the public schema.
        Assert.Equal("DELETE FROM public.pb_cat_fmt WHERE pbf_name = 'pg_e''1'", env.GetDeletePBCatFmtTableDataByNameScript("pg_e'1"));

        var tblResult = env.InsertPBCatTblTableData("pg_t1", "public", -10, 400, "N", "N", 0, 34, "Arial", -10, 400, "N", "N", 0, 34, "Arial", -10, 400, "N", "N", 0, 34, "Arial", "two rows");
        Assert.True(tblResult.GetDBCode() == OK, tblResult.GetErrorText());
        // A pb_cat_tbl row for pg_t1 already exists, and this adds one column entry, which the
        // update on the next line relabels from "Name:" to "Label:".
        Assert.Equal(OK, env.InsertPBCatColTableData("pg_t1", "public", "name", 2, "Name:", 23, "Name", 25, 0, null, 0, 0, 0, "N", null, null, "col", null, null).GetDBCode());
        Assert.Equal(OK, env.UpdatePBCatColTableData("pg_t1", "public", "name", 2, "Label:", 23, "Name", 25, 0, null, 0, 0, 0, "N", null, null, "col", null, null).GetDBCode());
        Assert.Equal(OK, env.ExistPBCatTblTableData("public", "pg_t1", out var exist).GetDBCode());
        Assert.True(exist);
        // Only the name column was inserted, so no entry exists for id.
        env.ExistPBCatColTableData("public", "pg_t1", "id", out exist);
        Assert.False(exist);
        env.GetPBCatTblTableData("pg_t1", "public", out reader);
        var tblRow = Assert.Single(Rows(reader));
        // The second field of the pb_cat_tbl row is the table's object id, which must match the
        // one that GetTableSchema reports for pg_t1.
        Assert.StartsWith($"pg_t1|{tables(driver).GetObjectId("public", "pg_t1")}|public|-10|400|N|N|", tblRow);
        env.GetPBCatColTableData("pg_t1", "public", out reader);
        Assert.Contains("|name|2|Label:|", Assert.Single(Rows(reader)));
        var script = env.GetPBCatColInsertScript("public", "pg_t1");
        // The generated insert script looks up the object id on the server through a regclass cast
        // instead of embedding the number.
        Assert.Contains("'public.pg_t1'::regclass::oid::int", script);
        Assert.Contains("'Label:'", script);
        Assert.True(env.IsPbSystemTable("public", "pb_cat_col"));
        Assert.False(env.IsPbSystemTable("public", "pg_t1"));

        Assert.Equal(OK, env.DeletePBCatColTableData("public", "pg_t1", "name").GetDBCode());
        Assert.Equal(OK, env.DeletePBCatTblTableData("public", "pg_t1").GetDBCode());
        env.ExistPBCatTblTableData("public", "pg_t1", out exist);
        Assert.False(exist);

        // Local helper that fetches the table schema for the object-id check above.
        static ITableSchema tables(IDBDriver d) { d.GetTableSchema(out var t); return t; }
    }
}
