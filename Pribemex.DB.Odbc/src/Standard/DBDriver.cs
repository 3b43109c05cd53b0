using Pribemex.DB.Base;
using Pribemex.DB.Base.Common;
using System.Data;
using System.Data.Common;
using IDataReader = Pribemex.DB.Base.IDataReader;
using PBEnvironment = Pribemex.DB.Custom.Standard.PBEnvironment;
using ProcedureSchema = Pribemex.DB.Custom.Standard.ProcedureSchema;
using SQLHelper = Pribemex.DB.Custom.Standard.SQLHelper;

namespace Pribemex.DB.Odbc.Standard;

/// <summary>
/// Represents a database driver for Odbc.
/// </summary>
internal class DBDriver : DBDriverBase, IDBDriver
{
    private readonly ISQLHelper _sqlHelper;
    private readonly IPBEnvironment _pbEnvironment;

    private readonly IProcedureSchema _procedureSchema;
    private readonly IMetadataTypeSchema _metadataTypeSchema;

    /// <summary>
    /// Initializes a new instance of the ODBC database driver.
    /// </summary>
    /// <param name="dbConnection">The database connection.</param>
    public DBDriver(IDbConnection dbConnection) : base(dbConnection)
    {
        // The type schema is created first because the SQL helper and configuration below depend
        // on it.
        _metadataTypeSchema = new MetadataTypeSchema(this, GetDBTypeEntityCollection());
        _sqlHelper = new SQLHelper(_metadataTypeSchema, _dBParam);
        _dbConfig = new DBConfig(_sqlHelper);

        _pbEnvironment = new PBEnvironment(dbConnection, this);
        _procedureSchema = new ProcedureSchema(dbConnection, this);
    }


    /// <summary>
    /// Gets the database type.
    /// </summary>
    protected override DatabaseType DatabaseType => DatabaseType.Odbc;

    /// <summary>
    /// Retrieves the database version.
    /// </summary>
    /// <param name="version">The name of the database version.</param>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public int GetVersion(out string version)
    {
        return DoGetVersion(out version);
    }

    /// <summary>
    /// Gets the username of the current account.
    /// </summary>
    /// <param name="strCurrentUser">The name of the current account.</param>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public int GetCurrentUser(out string strCurrentUser)
    {
        return DoGetCurrentUser(out strCurrentUser);
    }

    /// <summary>
    /// Gets the database type.
    /// </summary>
    /// <param name="iDatabaseType">
    /// The database type, returns -1 if error.
    /// </param>
    /// <returns>
    /// Returns the result. See the Pribemex.DB.Base.DBDriverConstants
    /// class for available values.
    /// </returns>
    public int GetDatabaseType(out int iDatabaseType)
    {
        return DoGetDatabaseType(out iDatabaseType);
    }

    /// <summary>
    /// Connects to the database server with a connection string.
    /// </summary>
    /// <param name="strSecurityConnect">
    /// The connection string.
    /// </param>
    /// <param name="dBParam"><inheritdoc/></param>
    /// <param name="strMessage">The error message, if any.</param>
    /// <param name="iErrorCode">The error code, if any.</param>
    /// <remarks>This function is synchronized, meaning it will block until the connection attempt completes or fails.</remarks>
    /// <returns>
    /// Returns the result. See the Pribemex.DB.Base.DBDriverConstants
    /// class for available values.
    /// </returns>
    public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
    {
        iErrorCode = 0;
        strMessage = string.Empty;
        // Only the parameters are stored here; the connection string is not opened, and success is
        // always returned.
        _dBParam.Update(dBParam);
        return DBDriverConstants.SUCCESS;
    }

    /// <summary>
    /// Connects to the database server with a server name, user credentials, and a database name.
    /// </summary>
    /// <param name="strServer">The server to connect to.</param>
    /// <param name="strDatabase">
    /// The database on the server to select as the initial database
    /// after the connection is made.
    /// </param>
    /// <param name="strUserid">The user name to log in as.</param>
    /// <param name="strPassword">The password for the account.</param>
    /// <param name="dBParam"><inheritdoc/></param>
    /// <param name="strMessage">The error message, if any.</param>
    /// <param name="iErrorCode">The error code, if any.</param>
    /// <remarks>This function is synchronized, meaning it will block until the connection attempt completes or fails.</remarks>
    /// <returns>
    /// Returns the result. See the Pribemex.DB.Base.DBDriverConstants
    /// class for available values.
    /// </returns>
    public int Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam, out string strMessage, out int iErrorCode)
    {
        iErrorCode = 0;
        strMessage = string.Empty;
        // The server, database and credential arguments are ignored; only the parameters are
        // stored.
        _dBParam.Update(dBParam);
        return DBDriverConstants.SUCCESS;
    }

    /// <summary>
    /// Disconnects from the database if the connection exists.
    /// </summary>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public int DisConnect()
    {
        return DoDisConnect(out _);
    }

    /// <inheritdoc/>
    public ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
    {
        dataReader = null!;
        objReturn = null!;
        dbOutArgumentList = null!;

        try
        {
            // The text is parsed as a procedure call before execution; any parse or execution
            // error is turned into a failed result instead of being thrown.
            var syntaxInfo = new OdbcProcedureSyntaxParser(_sqlHelper, GetDBTypeEntityCollection()).Parse(strSql, null);
            return (ExecuteCommand(syntaxInfo, commandBehavior, out dbOutArgumentList, out objReturn, out dataReader));
        }
        catch (Exception ex)
        {
            return Failed(ex, strSql);
        }
    }

    /// <summary>
    /// Executes a SQL statement against the database.
    /// </summary>
    /// <param name="strSql">A SQL statement.</param>
    /// <param name="dbInArgumentList">An argument array list to fill a place holder in a SQL statement.</param>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public ISQLResult ExecuteNonQuery(string strSql, IDBArgumentList dbInArgumentList)
    {
        return DoExecuteNonQuery(strSql, dbInArgumentList);
    }

    /// <summary>
    /// Executes a SQL statement against the database.
    /// </summary>
    /// <param name="strSql">An SQL statement.</param>
    /// <param name="commandBehavior">
    /// A command behavior.
    /// </param>
    /// <param name="dbInArgumentList">
    /// A argument array list to fill a place holder in a SQL statement.
    /// </param>
    /// <param name="dataReader">
    /// A DataReader object under this DBDriver.
    /// </param>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList dbInArgumentList, out IDataReader dataReader)
    {
        return DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), dbInArgumentList, out dataReader);
    }

    /// <summary>
    /// Executes a stored procedure against the database.
    /// </summary>
    /// <param name="strProName">A Stored procedure's name.</param>
    /// <param name="commandBehavior"><inheritdoc/></param>
    /// <param name="dbInArgumentList">
    /// A argument array list to fill a place holder in a Stored procedure.
    /// </param>
    /// <param name="dbOutArgumentList">
    /// A argument array list to get output or inout parameters in a Stored procedure.
    /// </param>
    /// <param name="objReturn">A return IDBValue value.</param>
    /// <param name="dataReader">
    /// A DataReader object under this DBDriver.
    /// </param>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public ISQLResult ExecuteProcedure(
        string strProName,
        int commandBehavior,
        IDBArgumentList dbInArgumentList,
        out IDBArgumentList dbOutArgumentList,
        out IDBValue objReturn,
        out IDataReader dataReader)
    {
        dataReader = null!;
        objReturn = null!;
        dbOutArgumentList = null!;
        // Keeps the bare name as the reported text until the command is built, so a failure while
        // building still reports something meaningful.
        string strSqlText = strProName;

        try
        {
            var command = CreateProcedureCommand(strProName, dbInArgumentList);
            strSqlText = command.CommandText;
            // Output parameters and the return value are read right after the reader is created
            // and before it is consumed.
            var reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));

            dataReader = CreateDataReader(command, reader);
            objReturn = CreateReturnValue(command.Parameters);
            dbOutArgumentList = CreateOutputParameter(command.Parameters);
            return Succeed(0, strSqlText);
        }
        catch (Exception ex)
        {
            return Failed(ex, strSqlText);
        }
    }

    /// <summary>
    /// Executes a RPC function against the database.
    /// </summary>
    /// <param name="strName">A RPC function's name.</param>
    /// <param name="dbInArgumentList">
    /// A argument array list to fill a place holder in a RPC function.
    /// </param>
    /// <param name="dbOutArgumentList">
    /// A argument array list to get output or inout parameters in a RPC fucntion.
    /// </param>
    /// <param name="objReturn">A return IDBValue value.</param>
    /// <returns>A instance of SQLResult class.</returns>
    public ISQLResult ExecuteRPC(
        string strName,
        IDBArgumentList dbInArgumentList,
        out IDBArgumentList dbOutArgumentList,
        out IDBValue objReturn)
    {
        objReturn = null!;
        dbOutArgumentList = null!;
        string strSqlText = strName;

        try
        {
            var command = CreateProcedureCommand(strName, dbInArgumentList);
            strSqlText = command.CommandText;
            // This path returns no reader; the affected row count from ExecuteNonQuery becomes the
            // result.
            var rows = command.ExecuteNonQuery();
            objReturn = CreateReturnValue(command.Parameters);
            dbOutArgumentList = CreateOutputParameter(command.Parameters);
            return Succeed(rows, strSqlText);
        }
        catch (Exception ex)
        {
            return Failed(ex, strSqlText);
        }
    }

    /// <summary>
    /// Begins a database transaction.
    /// </summary>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public int BeginTransaction()
    {
        return DoBeginTransaction(out _);
    }

    /// <summary>
    /// Commits the database transaction.
    /// </summary>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public int Commit()
    {
        return DoCommit(out _);
    }

    /// <summary>
    /// Rolls back a transaction from a pending state.
    /// </summary>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public int Rollback()
    {
        return DoRollback(out _);
    }

    public int GetUserSchema(out IUserSchema userSchema)
    {
        userSchema = new UserSchema(this);
        if (userSchema is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }
    public int GetGroupSchema(out IGroupSchema groupSchema)
    {
        groupSchema = new GroupSchema(this);
        if (groupSchema is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }

    /// <summary>
    /// Gets the events schema for the database.
    /// <para><inheritdoc/></para>
    /// </summary>
    /// <param name="eventSchema">
    /// An instance of <see cref="IEventSchema"/>.
    /// </param>
    /// <returns>
    /// Returns the result. See the <see cref="DBDriverConstants"/>
    /// class for available values.
    /// </returns>
    public int GetEventSchema(out IEventSchema eventSchema)
    {
        eventSchema = new EventSchema(this);
        if (eventSchema is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }

    public int GetViewSchema(out IViewSchema viewSchema)
    {
        viewSchema = new ViewSchema(DbConnection, this);
        if (viewSchema is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }

    public int GetTableSchema(out ITableSchema tableSchema)
    {
        tableSchema = new TableSchema(DbConnection, this);
        if (tableSchema is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }
    public int GetSynonymsSchema(out ISynonymsSchema synonymsSchema)
    {
        synonymsSchema = new SynonymsSchema(this);
        if (synonymsSchema is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }
    public int GetProcedureSchema(out IProcedureSchema procedureSchema)
    {
        procedureSchema = new ProcedureSchema(DbConnection, this);
        if (procedureSchema is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }
    public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
    {
        metadataTypeSchema = _metadataTypeSchema;
        if (metadataTypeSchema is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }
    public int GetDBConfig(out IDBConfig configuration)
    {
        configuration = _dbConfig;
        if (configuration is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }
    public int GetSQLHelper(out ISQLHelper dBHelper)
    {
        dBHelper = _sqlHelper;
        if (dBHelper is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }
    public int GetPBEnvironment(out IPBEnvironment pBEnvironment)
    {
        pBEnvironment = _pbEnvironment;
        if (pBEnvironment is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }

    public int GetTableManager(out ITableManager tableManager)
    {
        // No table manager exists for this driver, so this always reports failure with a null out
        // value.
        tableManager = null!;
        if (tableManager is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }

    public int GetViewManager(out IViewManager viewManager)
    {
        viewManager = new ViewManager(this);
        if (viewManager is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }


    public int GetUserManager(out IUserManager userManager)
    {
        // No user manager exists for this driver, so this always reports failure.
        userManager = null!;
        if (userManager is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }
    public int GetGroupManager(out IGroupManager groupManager)
    {
        // No group manager exists for this driver, so this always reports failure.
        groupManager = null!;
        if (groupManager is null)
        {
            return DBDriverConstants.FAILURE;
        }
        return DBDriverConstants.SUCCESS;
    }

    public int GetDBParam(out IDBParam dBParam)
    {
        return DoGetDBParam(out dBParam);
    }

    public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder)
    {
        dbConnectionStringBuilder = new System.Data.Odbc.OdbcConnectionStringBuilder();
        return DBDriverConstants.SUCCESS;
    }

    /// <summary>
    /// Gets the DataPipeLine.
    /// </summary>
    /// <param name="sourceDriver">The source driver instance.</param>
    /// <param name="dataPipeline">The DataPipeline instance.</param>
    public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline)
    {
        // Data pipelines are not supported; this always fails.
        dataPipeline = null!;
        return DBDriverConstants.FAILURE;
    }

    public int GetConnectionProxy(out object connectionProxy)
    {
        return DoGetConnectionProxy(out connectionProxy);
    }
    public int SetConnectionProxy(object connectionProxy)
    {
        return DoSetConnectionProxy(connectionProxy);
    }

    /// <summary>
    /// Prepare the command being executed
    /// </summary>
    /// <returns>A SQLResult.</returns>
    public ISQLResult PrepareCommand(string strCommand)
    {
        return DoPrepareCommand(strCommand);
    }

    protected override IDataReader CreateDataReader(IDbCommand command, System.Data.IDataReader dataReader)
    {
        return new DataReader(command, dataReader, _sqlHelper);
    }

    protected override int GetSqlDbCode(Exception ex)
    {
        // Only DbException carries a provider error code, the native one first; any other
        // exception maps to the generic failure value.
        if (Pribemex.DB.Odbc.DBDriver.TryGetNativeError(ex, out int nativeError))
        {
            return nativeError;
        }
        if(ex is DbException dbException)
        {
            return dbException.ErrorCode;
        }
        return DBDriverConstants.FAILURE;
    }

    protected override IProcedureSchema GetProcedureSchema()
    {
        return _procedureSchema;
    }

    /// <summary>
    /// An empty string is returned, so the connection string is taken as already configured on the
    /// connection.
    /// </summary>
    protected override string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParam)
    {
        return string.Empty;
    }

    protected override string GetVersion()
    {
        var version = string.Empty;
        try
        {
            // The version is read only from an open connection; on a closed connection or any
            // error an empty string is returned.
            if (DbConnection.State == ConnectionState.Open)
            {
                if(DbConnection is DbConnection cnn)
                {
                    var table = cnn.GetSchema("DataSourceInformation");
                    // Only the first row of the data source information is used.
                    foreach(var item in table.Rows)
                    {
                        if(item is DataRow row)
                        {
                            version = table.GetCellValue<string>(row, "DataSourceProductVersion");
                            break;
                        }
                    }
                }
            }
        }
        catch
        {
        }
        return version;
    }

    protected override string GetCurrentUser()
    {
        // The current user is not resolved for ODBC and is always empty.
        return string.Empty;
    }

    protected override DBTypeEntityCollection CreateEntityCollection()
    {
        // The type list is built from the connection, so it reflects what the data source reports.
        return new OdbcDBTypeEntityCollection(DbConnection);
    }

    private IDbCommand CreateProcedureCommand(string strSqlText, IDBArgumentList? argumentList)
    {
        // The command text is set twice: first to the bare name so parameters can be created
        // against it, then replaced by the escape-syntax call built from those parameters.
        var command = CreateDbCommand(strSqlText, CommandType.StoredProcedure);
        CreateProcedureParameter(command, strSqlText, argumentList);
        command.CommandText = RebuildProcedureCommandText(strSqlText, command.Parameters);
        return command;
    }

    private void CreateProcedureParameter(IDbCommand command, string strProcedureName, IDBArgumentList? argumentList)
    {
        List<IDBValue> existDBValue = [];
        var dbValues = ToDBValueList(argumentList);
        var procedureInfoCollection = GetProcedureInfo(strProcedureName, strProcedureName);
        var procedureInfo = GetMatchProcedureWithArgument(procedureInfoCollection, argumentList);

        var parameters = procedureInfo.Parameters.ToList();
        for (int i = 0; i < parameters.Count; i++)
        {
            var dbType = GetDBTypeEntityCollection().Find(parameters[i].GetTypeName());
            IDataParameter? parameter = null;

            if (parameters[i].GetDirection() == (int)ParameterDirection.ReturnValue)
            {
                parameter = dbType.CreateProcedureParameter(command, null!, parameters[i]);
                // The return-value entry is dropped from the local list and the index stepped
                // back, so that later positions passed to FindDBValue count only the non-return
                // parameters.
                parameters.Remove(parameters[i]);
                i--;
            }
            else
            {
                IDBValue? dbValue = FindDBValue(dbValues, parameters[i], i);
                if (dbValue is not null)
                {
                    // A supplied value is bound to at most one procedure parameter; a second match
                    // for the same value falls through to CreateMissedParameter.
                    if (!existDBValue.Contains(dbValue))
                    {
                        existDBValue.Add(dbValue);
                        parameter = dbType.CreateProcedureParameter(command, dbValue, parameters[i]);
                    }
                }
            }

            // Parameters with no matching supplied value, or whose value was already used, are
            // filled by CreateMissedParameter, which may return null; a null result is simply not
            // added.
            if (parameter is null)
            {
                parameter = CreateMissedParameter(command, procedureInfo.IsProcedure, parameters[i], dbType, dbValues);
            }

            if (parameter is not null)
            {
                command.Parameters.Add(parameter);
            }
        }
    }

    private ISQLResult ExecuteCommand(
         ProcedureSyntaxInfo syntaxInfo,
         int commandBehavior,
         out IDBArgumentList dbOutArgumentList,
         out IDBValue objReturn,
         out IDataReader dataReader)
    {
        dataReader = null!;
        objReturn = null!;
        dbOutArgumentList = null!;
        string strSqlText = syntaxInfo.SqlText;

        try
        {
            var procedureInfoCollection = GetProcedureInfo(syntaxInfo.SqlText, syntaxInfo.NameSegment);
            // No argument list is passed here, so the procedure overload is chosen from metadata
            // alone and the parameters come from the parsed call text.
            var procedureInfo = GetMatchProcedureWithArgument(procedureInfoCollection, null);
            var newParameters = RebuildExecuteCommandParameter(syntaxInfo.Parameters, procedureInfo.Parameters);

            var command = CreateExecuteCommand(syntaxInfo.NameSegment, newParameters);
            strSqlText = command.CommandText;
            var reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));

            dataReader = CreateDataReader(command, reader);
            objReturn = CreateReturnValue(command.Parameters);
            dbOutArgumentList = CreateOutputParameter(command.Parameters);
            return Succeed(0, strSqlText);
        }
        catch (Exception ex)
        {
            return Failed(ex, strSqlText);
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
        foreach (var parameterSchema in parameters)
        {
            var entity = GetDBTypeEntityCollection().Find(parameterSchema.GetTypeName());
            var parameter = entity.CreateProcedureParameter(command, null!, parameterSchema);
            // Values come from the parameter schema's default value, not from caller arguments;
            // the direction is cast straight from the schema's integer code.
            parameter.Value = parameterSchema.GetDefaultValue();
            parameter.ParameterName = parameterSchema.GetName();
            parameter.Direction = (ParameterDirection)parameterSchema.GetDirection();
            command.Parameters.Add(parameter);
        }
    }

    private string RebuildProcedureCommandText(string sqlText, IDataParameterCollection parameters)
    {
        // Procedures are called in ODBC escape syntax, for example a return value plus two inputs
        // gives "{? = CALL name (?,?)}", and with no parameters "{CALL name}".
        string text = "CALL " + sqlText;
        List<string> segments = [];

        // Markers are positional, so one "?" is written per non-return parameter in collection
        // order; that order must match the order parameters were added to the command.
        foreach (var item in parameters)
        {
            if (item is IDbDataParameter p)
            {
                if (p.Direction == ParameterDirection.ReturnValue)
                {
                    // A return value moves the "? =" prefix to the front regardless of where that
                    // parameter sits in the collection.
                    text = "? = " + text;
                }
                else
                {
                    segments.Add("?");
                }
            }
        }
        if (segments.Count > 0)
        {
            text += " (" + string.Join(',', segments) + ")";
        }
        return '{' + text + '}';
    }
}
