/*
 * Runs SQL text, stored procedures and RPC calls over an ADO.NET IDbConnection, and hands out
 * schema, configuration and helper objects for it. The constructor builds these in dependency
 * order: type schema, then SQL helper, then configuration. Procedure calls follow one path. They
 * look up procedure metadata, pick the overload that matches the arguments, and create one
 * provider parameter per schema parameter. They then rewrite CommandText into the ODBC call
 * escape, for example "{? = CALL P (?,?)}", and execute. Finally they collect the reader, return
 * value and output arguments. Exceptions are turned into Failed results instead of being thrown.
 * The Connect overloads only merge parameters, and several manager getters report FAILURE.
 */
using System.Data;
using System.Data.Common;
using Pribemex.DB.Base;
using Pribemex.DB.Base.Common;
using Pribemex.DB.Odbc.Standard;
using IDataReader = Pribemex.DB.Base.IDataReader;
using PBEnvironment = Pribemex.DB.Custom.Standard.PBEnvironment;
using ProcedureSchema = Pribemex.DB.Custom.Standard.ProcedureSchema;

namespace Pribemex.DB.Odbc.Oracle;

class DBDriver : DBDriverBase, IDBDriver
{
    /// <summary>
    /// These four are built once in the constructor and shared by every later call. _dbConfig and
    /// _dBParam are not declared here and come from the base.
    /// </summary>
    private readonly ISQLHelper _sqlHelper;
    private readonly IPBEnvironment _pbEnvironment;
    private readonly IProcedureSchema _procedureSchema;
    private readonly IMetadataTypeSchema _metadataTypeSchema;

    public DBDriver(IDbConnection dbConnection) : base(dbConnection)
    {
        // Built first because the SQL helper needs it. It is filled from the base's type entity
        // collection, which comes from CreateEntityCollection.
        _metadataTypeSchema = new MetadataTypeSchema(this, base.GetDBTypeEntityCollection());
        _sqlHelper = new SQLHelper(_metadataTypeSchema, _dBParam);
        // The configuration takes the helper just built, so its clustered-index flags read this
        // driver's segment text.
        _dbConfig = new DBConfig(_sqlHelper);
        _pbEnvironment = new PBEnvironment(dbConnection, this);
        _procedureSchema = new ProcedureSchema(dbConnection, this);
    }

    protected override DatabaseType DatabaseType => DatabaseType.Oracle;

    public int GetVersion(out string strVersion) => DoGetVersion(out strVersion);

    public int GetCurrentUser(out string strCurrentUser) => DoGetCurrentUser(out strCurrentUser);

    public int GetDatabaseType(out int iDatabaseType) => DoGetDatabaseType(out iDatabaseType);

    /// <summary>
    /// Merges dBParam into the existing _dBParam through Update and reports SUCCESS with an empty
    /// message and error code 0. No connection call is made here.
    /// </summary>
    public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
    {
        iErrorCode = 0;
        strMessage = string.Empty;
        _dBParam.Update(dBParam);

        return DBDriverConstants.SUCCESS;
    }

    /// <summary>
    /// Behaves exactly like the other Connect overload: server, database and credentials go no
    /// further than this method, and only dBParam is merged.
    /// </summary>
    public int Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam, out string strMessage, out int iErrorCode)
    {
        iErrorCode = 0;
        strMessage = string.Empty;
        _dBParam.Update(dBParam);

        return DBDriverConstants.SUCCESS;
    }

    public int DisConnect() => DoDisConnect(out _);

    /// <summary>
    /// Parses strSql with OdbcProcedureSyntaxParser, passing null as the second argument, and hands
    /// the result to the private overload. A parse exception is reported through Failed with the
    /// unparsed text.
    /// </summary>
    public new ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList dbOutArgumentList,
        out IDBValue objReturn, out IDataReader dataReader)
    {
        dataReader = null;
        objReturn = null;
        dbOutArgumentList = null;
        try
        {
            var syntaxInfo = new OdbcProcedureSyntaxParser(_sqlHelper, base.GetDBTypeEntityCollection()).Parse(strSql, null);
            
            return ExecuteCommand(syntaxInfo, commandBehavior, out dbOutArgumentList, out objReturn, out dataReader);

        }
        catch (Exception exception)
        {
            return Failed(exception, strSql);
        }
    }

    public ISQLResult ExecuteNonQuery(string strSql, IDBArgumentList dbInArgumentList) => DoExecuteNonQuery(strSql, dbInArgumentList);

    /// <summary>
    /// The integer behavior flag is converted by GetCommandBehavior before the base query runs.
    /// </summary>
    public ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList dbInArgumentList, out IDataReader dataReader) =>
        DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), dbInArgumentList, out dataReader);

    public ISQLResult ExecuteProcedure(string strProName, int commandBehavior, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList,
        out IDBValue objReturn, out IDataReader dataReader)
    {
        dataReader = null;
        objReturn = null;
        dbOutArgumentList = null;
        // Starts as the bare name so that a failure while building the command reports the name.
        // Once the command exists, errors report the rewritten call text instead.
        var sqlText = strProName;
        try
        {
            var command = CreateProcedureCommand(strProName, dbInArgumentList);
            sqlText = command.CommandText;

            // The reader is opened before the return value and output parameters are read from
            // command.Parameters. The result passes 0 as its first value whatever the procedure
            // did.
            var reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));

            dataReader = CreateDataReader(command, reader);
            objReturn = CreateReturnValue(command.Parameters);
            dbOutArgumentList = CreateOutputParameter(command.Parameters);

            return Succeed(0, sqlText);
        }
        catch (Exception exception)
        {
            return Failed(exception, sqlText);
        }
    }

    /// <summary>
    /// Uses the same command construction as ExecuteProcedure but runs ExecuteNonQuery. The
    /// provider's affected-row count is passed to Succeed, and no reader is produced.
    /// </summary>
    public ISQLResult ExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn)
    {
        objReturn = null;
        dbOutArgumentList = null;
        var sqlText = strName;
        try
        {
            var command = CreateProcedureCommand(strName, dbInArgumentList);
            sqlText = command.CommandText;
        
            var affectedRows = command.ExecuteNonQuery();

            objReturn = CreateReturnValue(command.Parameters);
            dbOutArgumentList = CreateOutputParameter(command.Parameters);

            return Succeed(affectedRows, sqlText);
        }
        catch (Exception exception)
        {
            return Failed(exception, sqlText);
        }
    }

    public int BeginTransaction() => DoBeginTransaction(out _);

    public int Commit() => DoCommit(out _);

    public int Rollback() => DoRollback(out _);

    public int GetUserSchema(out IUserSchema userSchema)
    {
        // Each call constructs a new schema object, so callers do not share state through it. A
        // new object is never null, so SUCCESS is returned.
        userSchema = new UserSchema(this);
        return userSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetGroupSchema(out IGroupSchema groupSchema)
    {
        groupSchema = new GroupSchema(this);
        return groupSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetEventSchema(out IEventSchema eventSchema)
    {
        eventSchema = new EventSchema(this);
        return eventSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetViewSchema(out IViewSchema viewSchema)
    {
        // View, table and procedure schemas also get the connection taken from the base, while the
        // others get only the driver.
        viewSchema = new ViewSchema(base.DbConnection, this);
        return viewSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetTableSchema(out ITableSchema tableSchema)
    {
        tableSchema = new TableSchema(base.DbConnection, this);
        return tableSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetSynonymsSchema(out ISynonymsSchema synonymsSchema)
    {
        synonymsSchema = new SynonymsSchema(this);
        return synonymsSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetProcedureSchema(out IProcedureSchema procedureSchema)
    {
        // Unlike the protected GetProcedureSchema below, this builds a fresh instance rather than
        // returning the one cached in _procedureSchema.
        procedureSchema = new ProcedureSchema(base.DbConnection, this);
        return procedureSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
    {
        // The metadata schema, configuration, helper and environment getters return the
        // constructor's instances, so every caller sees the same objects.
        metadataTypeSchema = _metadataTypeSchema;
        return metadataTypeSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetDBConfig(out IDBConfig configuration)
    {
        configuration = _dbConfig;
        return configuration == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetSQLHelper(out ISQLHelper dBHelper)
    {
        dBHelper = _sqlHelper;
        return dBHelper == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetPBEnvironment(out IPBEnvironment pBEnvironment)
    {
        pBEnvironment = _pbEnvironment;
        return pBEnvironment == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetTableManager(out ITableManager tableManager)
    {
        // No table manager is provided: the result is null and FAILURE. The user and group manager
        // getters below behave the same way.
        tableManager = null;
        return tableManager == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetViewManager(out IViewManager viewManager)
    {
        viewManager = new ViewManager(this);
        return viewManager == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetUserManager(out IUserManager userManager)
    {
        userManager = null;
        return userManager == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetGroupManager(out IGroupManager groupManager)
    {
        groupManager = null;
        return groupManager == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
    }

    public int GetDBParam(out IDBParam dBParam) => DoGetDBParam(out dBParam);

    public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder)
    {
        // Returns a new, empty ODBC connection string builder on every call.
        dbConnectionStringBuilder = new System.Data.Odbc.OdbcConnectionStringBuilder();
        return DBDriverConstants.SUCCESS;
    }

    public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline)
    {
        // Data pipelines are not offered for any source driver; the result is always FAILURE with
        // null.
        dataPipeline = null;
        return DBDriverConstants.FAILURE;
    }

    public int GetConnectionProxy(out object connectionProxy) => DoGetConnectionProxy(out connectionProxy);

    public int SetConnectionProxy(object connectionProxy) => DoSetConnectionProxy(connectionProxy);

    public new ISQLResult PrepareCommand(string strCommand) => DoPrepareCommand(strCommand);

    protected override IDataReader CreateDataReader(IDbCommand command, System.Data.IDataReader dataReader)
    {
        // Provider readers are wrapped together with their command and the SQL helper, so value
        // conversion can use the helper.
        return new Pribemex.DB.Odbc.Standard.DataReader(command, dataReader, _sqlHelper);
    }

    /// <summary>
    /// Chooses an error code in priority order. It first tries the native ODBC error through the
    /// static helper on Pribemex.DB.Odbc.DBDriver. Failing that, it uses DbException.ErrorCode, and
    /// otherwise returns the FAILURE constant.
    /// </summary>
    protected override int GetSqlDbCode(Exception ex)
    {
        if (Pribemex.DB.Odbc.DBDriver.TryGetNativeError(ex, out int nativeError))
            return nativeError;
        if (ex is DbException sqlException)
            return sqlException.ErrorCode;

        return DBDriverConstants.FAILURE;
    }

    protected override IProcedureSchema GetProcedureSchema() => _procedureSchema;

    /// <summary>
    /// Returns an empty connection string.
    /// </summary>
    protected override string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParam) => string.Empty;

    /// <summary>
    /// Returns an empty string when the connection is closed or is not a DbConnection. Otherwise it
    /// reads the DataSourceInformation schema table and takes DataSourceProductVersion from the
    /// first row that is a DataRow. Any exception is swallowed, so failures also give an empty
    /// string.
    /// </summary>
    protected override string GetVersion()
    {
        string version = string.Empty;
        try
        {
            if (DbConnection.State == ConnectionState.Open)
            {
                if (DbConnection is System.Data.Common.DbConnection dbConn)
                {
                    var dtDataSource = dbConn.GetSchema("DataSourceInformation");

                    foreach (object row in dtDataSource.Rows)
                    {
                        if (row is DataRow row1)
                        {
                            version = dtDataSource.GetCellValue<string>(row1, "DataSourceProductVersion");
                            break;
                        }
                    }
                }
            }
        }
        catch { }

        return version;
    }

    /// <summary>
    /// The current user is reported as an empty string.
    /// </summary>
    protected override string GetCurrentUser() => string.Empty;

    /// <summary>
    /// Type entities are created from the ODBC connection itself; Find calls below look up
    /// parameter types in them.
    /// </summary>
    protected override DBTypeEntityCollection CreateEntityCollection() => new OdbcDBTypeEntityCollection(DbConnection);

    /// <summary>
    /// {CALL [proc_name] ([param1], [param2], ...)}
    /// </summary>
    private IDbCommand CreateProcedureCommand(string strSqlText, IDBArgumentList argumentList)
    {
        // The text is rebuilt only after the parameters are added, because
        // RebuildProcedureCommandText counts command.Parameters to emit one "?" per parameter. For
        // procedure P with a return value and two inputs, CommandText ends as "{? = CALL P
        // (?,?)}".
        var command = CreateDbCommand(strSqlText, CommandType.StoredProcedure);

        CreateProcedureParameter(command, strSqlText, argumentList);

        command.CommandText = RebuildProcedureCommandText(strSqlText, command.Parameters);

        return command;
    }

    private void CreateProcedureParameter(IDbCommand command, string strProcedureName, IDBArgumentList argumentList)
    {
        // Records argument values already bound, so one value can satisfy at most one parameter.
        var usedValues = new List<IDBValue>();
        var orginDBValues = ToDBValueList(argumentList);

        // The procedure name is passed as both the SQL text and the name segment. The matching
        // overload is then chosen from the caller's arguments.
        var procedures = GetProcedureInfo(strProcedureName, strProcedureName);
        var matched = GetMatchProcedureWithArgument(procedures, argumentList);

        var parameters = matched.Parameters.ToList();
        for (int number = 0; number < parameters.Count; number++)
        {
            var entity = GetDBTypeEntityCollection().Find(parameters[number].GetTypeName());
            var parameter = parameters[number];

            IDbDataParameter dbParameter = null;

            //Process the return value
            if (parameters[number].GetDirection() == (int)ParameterDirection.ReturnValue)
            {
                dbParameter = entity.CreateProcedureParameter(command, null, parameters[number]);

                // The return parameter is dropped from the list and number is stepped back, so the
                // index passed to FindDBValue counts only non-return parameters. With schema [RET,
                // a, b], RET is at 0 and is removed; number goes to -1 and then to 0, so a is
                // looked up at index 0 and b at 1.
                parameters.Remove(parameters[number]);
                number--;
            }
            else
            {
                var dbValue = FindDBValue(orginDBValues, parameters[number], number);
                // A null value, or one already used for an earlier parameter, falls through to
                // CreateMissedParameter below.
                if (dbValue != null && !usedValues.Contains(dbValue))
                {
                    usedValues.Add(dbValue);
                    
                    // We need keep out parameter in procedure.
                    dbParameter = entity.CreateProcedureParameter(command, dbValue, parameters[number]);
                }
            }

            // The local variable parameter was captured before any removal, so it still refers to
            // this iteration's schema entry. When CreateMissedParameter returns null, the
            // parameter is left out of the command and no "?" is produced for it.
            dbParameter ??= CreateMissedParameter(command, matched.IsProcedure, parameter, entity, orginDBValues);
            if (dbParameter != null)
                command.Parameters.Add(dbParameter);
        }
    }

    private ISQLResult ExecuteCommand(ProcedureSyntaxInfo syntaxInfo, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
    {
        dataReader = null;
        objReturn = null;
        dbOutArgumentList = null;

        var sqlText = syntaxInfo.SqlText;
        try
        {
            var procedures = GetProcedureInfo(syntaxInfo.SqlText, syntaxInfo.NameSegment);
            // Matching uses null arguments here, unlike CreateProcedureParameter.
            // RebuildExecuteCommandParameter then combines the parsed parameters with the chosen
            // overload's schema.
            var matched = GetMatchProcedureWithArgument(procedures, null);

            var parameters = RebuildExecuteCommandParameter(syntaxInfo.Parameters, matched.Parameters);

            // Only the parsed name segment becomes the call target, and the full text is not used.
            // Errors after this point report the rebuilt call text.
            var command = CreateExecuteCommand(syntaxInfo.NameSegment, parameters);
            sqlText = command.CommandText;

            var reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));

            dataReader = CreateDataReader(command, reader);
            objReturn = CreateReturnValue(command.Parameters);
            dbOutArgumentList = CreateOutputParameter(command.Parameters);

            return Succeed(0, sqlText);
        }
        catch (Exception exception)
        {
            return Failed(exception, sqlText);
        }
    }

    private IDbCommand CreateExecuteCommand(string strSqlText, IReadOnlyList<IParameterSchema> parameters)
    {
        var command = CreateDbCommand(strSqlText, CommandType.StoredProcedure);
        CreateExecuteCommandParameter(command, parameters);

        command.CommandText = RebuildProcedureCommandText(strSqlText, command.Parameters);

        return command;
    }

    private void CreateExecuteCommandParameter(IDbCommand command, IReadOnlyList<IParameterSchema> parameters)
    {
        // Parameters are added in list order. ODBC binds by position against the "?" marks, so
        // this order must match the procedure's parameter order.
        foreach (var parameterSchema in parameters)
        {
            var entity = GetDBTypeEntityCollection().Find(parameterSchema.GetTypeName());
            // The entity gets a null value here; the value, name and direction are then
            // overwritten from the schema. The direction cast takes the ParameterDirection value
            // that GetDirection returns as an int.
            var dbParameter = entity.CreateProcedureParameter(command, null!, parameterSchema);
            dbParameter.Value = parameterSchema.GetDefaultValue();
            dbParameter.ParameterName = parameterSchema.GetName();
            dbParameter.Direction = (ParameterDirection)parameterSchema.GetDirection();

            command.Parameters.Add(dbParameter);
        }
    }

    /// <summary>
    /// Worked example: sqlText "P" with parameters [ReturnValue, Input, Output] becomes "CALL P",
    /// then "? = CALL P". Two marks then give "{? = CALL P (?,?)}". With no parameters the result
    /// is "{CALL P}". Marks are joined with a bare comma, and each return-value parameter adds its
    /// own "? = " prefix.
    /// </summary>
    private string RebuildProcedureCommandText(string sqlText, IDataParameterCollection parameters)
    {
        var storeProcedureString = "CALL " + sqlText;

        var parameterMarks = new List<string>();
        foreach (var paravirt in parameters)
        {
            if (paravirt is IDbDataParameter parameter)
            {
                if (parameter.Direction == ParameterDirection.ReturnValue)
                    storeProcedureString = "? = " + storeProcedureString;
                else
                    parameterMarks.Add("?");
            }
        }

        // Parentheses appear only when at least one non-return parameter exists, so a call with
        // only a return value gives "{? = CALL P}".
        if (parameterMarks.Count > 0)
            storeProcedureString += " (" + string.Join(',', parameterMarks) + ")";

        return "{" + storeProcedureString + "}";
    }
}
