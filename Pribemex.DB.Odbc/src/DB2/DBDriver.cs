using Pribemex.DB.Base;
using Pribemex.DB.Base.Common;
using Pribemex.DB.Odbc.Standard;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using System.Text.RegularExpressions;
using IDataReader = Pribemex.DB.Base.IDataReader;
using PBEnvironment = Pribemex.DB.Custom.Standard.PBEnvironment;
using ProcedureSchema = Pribemex.DB.Custom.Standard.ProcedureSchema;

namespace Pribemex.DB.Odbc.DB2
{
    /// <summary>
    /// ODBC driver implementation for IBM DB2 database operations.
    /// </summary>
    /// <remarks>
    /// This class provides implementation of the ODBC driver interface for DB2.
    /// </remarks>
    internal class DBDriver : DBDriverBase, IDBDriver
    {
        private readonly ISQLHelper _sqlHelper;
        private readonly IPBEnvironment _pbEnvironment;
        private readonly IProcedureSchema _procedureSchema;
        private readonly IMetadataTypeSchema _metadataTypeSchema;

        /// <summary>
        /// Initializes a new instance of the <see cref="DBDriver"/> class.
        /// </summary>
        /// <param name="dbConnection">The database connection instance.</param>
        public DBDriver(IDbConnection dbConnection) : base(dbConnection)
        {
            // The metadata type schema is built first because the SQL helper depends on it, and
            // the config depends on the helper; reordering these lines would pass null into those
            // constructors.
            _metadataTypeSchema = new MetadataTypeSchema(this, GetDBTypeEntityCollection());
            _sqlHelper = new SQLHelper(_metadataTypeSchema, _dBParam);
            _dbConfig = new DBConfig(_sqlHelper);
            // PBEnvironment and ProcedureSchema get the connection and this driver; the procedure
            // schema created here is the one GetProcedureSchema() returns to the base class for
            // procedure lookups.
            _pbEnvironment = new PBEnvironment(dbConnection, this);
            _procedureSchema = new ProcedureSchema(dbConnection, this);
        }

        /// <summary>
        /// Identifies this driver to the base class as the ODBC DB2 flavour.
        /// </summary>
        protected override DatabaseType DatabaseType
        {
            get { return Base.Common.DatabaseType.ODB2; }
        }

        /// <summary>
        /// Gets the ODBC driver and database version.
        /// </summary>
        /// <param name="version">Returns the driver version.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetVersion(out string version)
        {
            return DoGetVersion(out version);
        }

        /// <summary>
        /// Gets the current user of the database server.
        /// </summary>
        /// <param name="strCurrentUser">Returns the current user name.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetCurrentUser(out string strCurrentUser)
        {
            return DoGetCurrentUser(out strCurrentUser);
        }

        /// <summary>
        /// Gets the database type.
        /// </summary>
        /// <param name="iDatabaseType">Returns the database type.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetDatabaseType(out int iDatabaseType)
        {
            return DoGetDatabaseType(out iDatabaseType);
        }

        /// <summary>
        /// Initializes a connection with a database.
        /// </summary>
        /// <param name="strSecurityConnect">Extended database connection parameters.</param>
        /// <param name="dBParam">The database parameters.</param>
        /// <param name="strMessage">Returns the detailed error message if connection fails.</param>
        /// <param name="iErrorCode">Returns the detailed database error code if connection fails.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            // This overload does not open a connection or build a connection string; it only
            // merges the supplied parameters into the driver's own, so it always reports success
            // with no message or error code.
            iErrorCode = 0;
            strMessage = string.Empty;

            // Updating the shared parameter object rather than replacing it keeps the SQL helper,
            // which received the same instance in the constructor, in step with the new settings.
            _dBParam.Update(dBParam);
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Initializes a connection with a database.
        /// </summary>
        /// <param name="strServer">The name of the database server computer.</param>
        /// <param name="strDatabase">The name of the database to which you connect.</param>
        /// <param name="strUserid">The user ID of the database owner (or creator) on the server.</param>
        /// <param name="strPassword">The database password.</param>
        /// <param name="dBParam">The database parameters.</param>
        /// <param name="strMessage">Returns the detailed error message if connection fails.</param>
        /// <param name="iErrorCode">Returns the detailed database error code if connection fails.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            // Like the other overload, the server, database, user and password arguments are
            // ignored here; only the parameters are merged and success is always returned.
            iErrorCode = 0;
            strMessage = string.Empty;

            _dBParam.Update(dBParam);
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Disconnects from the database.
        /// </summary>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int DisConnect()
        {
            return DoDisConnect(out var _);
        }

        /// <summary>
        /// Synchronously executes a SQL statement.
        /// </summary>
        /// <param name="strSql">The SQL statement to execute.</param>
        /// <param name="dbOutArgumentList">Returns output parameters returned by the CALL statement.</param>
        /// <param name="objReturn">Returns return values from user-defined functions.</param>
        /// <param name="dataReader">Returns a DataReader object containing the query results.</param>
        /// <returns>Returns an ISQLResult object containing execution status and result information.</returns>
        public ISQLResult ExecuteCommand(string strSql, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            // Passes 0 as the command behaviour, which the callers treat as the default behaviour.
            return ExecuteCommand(strSql, 0, out dbOutArgumentList, out objReturn, out dataReader);
        }

        /// <summary>
        /// Synchronously executes a SQL statement.
        /// </summary>
        /// <param name="strSql">The SQL statement to execute.</param>
        /// <param name="commandBehavior">Defines execution behavior and result processing. Values are CommandBehavior enum members, default is 0.</param>
        /// <param name="dbOutArgumentList">Returns output parameters returned by the CALL statement.</param>
        /// <param name="objReturn">Returns return values from user-defined functions.</param>
        /// <param name="dataReader">Returns a DataReader object containing the query results.</param>
        /// <returns>Returns an ISQLResult object containing execution status and result information.</returns>
        public ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            // Out values are cleared first so a caller sees nulls, not stale values, when parsing
            // or execution fails.
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;

            try
            {
                // The text is parsed into a procedure name and parameter list so it can be run as
                // an ODBC CALL; any parse error is caught below and reported against the original
                // text.
                var parser = new OdbcProcedureSyntaxParser(_sqlHelper, GetDBTypeEntityCollection());

                // No input arguments are supplied, so parameter values come only from the text
                // itself and the procedure's declared defaults.
                var syntaxInfo = parser.Parse(strSql, null);
                return ExecuteCommand(syntaxInfo, commandBehavior, out dbOutArgumentList, out objReturn, out dataReader);
            }
            catch (Exception ex)
            {
                return Failed(ex, strSql);
            }
        }

        /// <summary>
        /// Executes an action query in the database.
        /// </summary>
        /// <param name="strSql">The SQL script to execute.</param>
        /// <param name="dbInArgumentList">Input parameters of the action query.</param>
        /// <returns>Returns an ISQLResult object containing execution status and result information.</returns>
        public ISQLResult ExecuteNonQuery(string strSql, IDBArgumentList dbInArgumentList)
        {
            return DoExecuteNonQuery(strSql, dbInArgumentList);
        }

        /// <summary>
        /// Executes a query in the database.
        /// </summary>
        /// <param name="strSql">The SQL script to execute.</param>
        /// <param name="commandBehavior">Defines execution behavior and result processing. Values are CommandBehavior enum members, default is 0.</param>
        /// <param name="dbInArgumentList">Input parameters of the query.</param>
        /// <param name="dataReader">Returns a DataReader object containing the results of the syntax-based query.</param>
        /// <returns>Returns an ISQLResult object containing execution status and result information.</returns>
        public ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList dbInArgumentList, out IDataReader dataReader)
        {
            // Text starting with "execute" followed by whitespace is rewritten to a CALL before it
            // is run; other text passes through unchanged.
            strSql = BuildSqlText(strSql, dbInArgumentList);
            return DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), dbInArgumentList, out dataReader);
        }

        /// <summary>
        /// Executes a stored procedure.
        /// </summary>
        /// <param name="strProName">The stored procedure name.</param>
        /// <param name="commandBehavior">Defines execution behavior and result processing. Values are CommandBehavior enum members, default is 0.</param>
        /// <param name="dbInArgumentList">Input parameters of the stored procedure.</param>
        /// <param name="dbOutArgumentList">Output parameters returned by the stored procedure.</param>
        /// <param name="objReturn">The return value of the stored procedure.</param>
        /// <param name="dataReader">Returns a DataReader object containing the results of the syntax-based query.</param>
        /// <returns>Returns an ISQLResult object containing execution status and result information.</returns>
        public ISQLResult ExecuteProcedure(string strProName, int commandBehavior, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            // Cleared up front so every out value is defined even when the lookup or execution
            // throws.
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;

            // Starts as the bare name so a failure while building the command is still reported
            // with something meaningful; after building it holds the full ODBC call text.
            var strSql = strProName;
            try
            {
                var command = CreateProcedureCommand(strProName, dbInArgumentList);
                strSql = command.CommandText;
                var sqlDataReader = command.ExecuteReader(GetCommandBehavior(commandBehavior));
                dataReader = CreateDataReader(command, sqlDataReader);

                // Return value and output parameters are read from the command's parameter
                // collection after execution, where the provider has written them back.
                objReturn = CreateReturnValue(command.Parameters);
                dbOutArgumentList = CreateOutputParameter(command.Parameters);

                // The affected-row count is reported as 0 here because a reader is returned
                // instead of a row count.
                return Succeed(0, strSql);
            }
            catch (Exception ex)
            {
                return Failed(ex, strSql);
            }
        }

        /// <summary>
        /// Executes a remote procedure call.
        /// </summary>
        /// <param name="strName">The RPC name.</param>
        /// <param name="dbInArgumentList">Input parameters of the RPC.</param>
        /// <param name="dbOutArgumentList">Output parameters returned by the RPC.</param>
        /// <param name="objReturn">The return value of the RPC.</param>
        /// <returns>Returns an ISQLResult object containing execution status and result information.</returns>
        public ISQLResult ExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn)
        {
            objReturn = null;
            dbOutArgumentList = null;

            var strSql = strName;
            try
            {
                var command = CreateProcedureCommand(strName, dbInArgumentList);
                strSql = command.CommandText;
                // An RPC returns no reader, so it runs as a non-query and the provider's
                // affected-row count is passed back in the result.
                int iRowsAffected = command.ExecuteNonQuery();

                objReturn = CreateReturnValue(command.Parameters);
                dbOutArgumentList = CreateOutputParameter(command.Parameters);

                return Succeed(iRowsAffected, strSql);
            }
            catch (Exception ex)
            {
                return Failed(ex, strSql);
            }
        }

        /// <summary>
        /// Starts a database transaction within the connection.
        /// </summary>
        /// <remarks>If a transaction is started by the BeginTransaction method, then commit or rollback is needed.</remarks>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int BeginTransaction()
        {
            return DoBeginTransaction(out var _);
        }

        /// <summary>
        /// Commits a database transaction within the connection.
        /// </summary>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int Commit()
        {
            return DoCommit(out var _);
        }

        /// <summary>
        /// Rolls back a database transaction within the connection.
        /// </summary>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int Rollback()
        {
            return DoRollback(out var _);
        }

        /// <summary>
        /// Gets user information from the database.
        /// </summary>
        /// <param name="userSchema">Returns an instance of the IUserSchema interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetUserSchema(out IUserSchema userSchema)
        {
            // Each schema getter builds a new object per call, so callers do not share state
            // between calls; the null checks after a constructor call cannot fail.
            userSchema = new UserSchema(this);
            if (userSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets group information from the database.
        /// </summary>
        /// <param name="groupSchema">Returns an instance of the IGroupSchema interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetGroupSchema(out IGroupSchema groupSchema)
        {
            groupSchema = new GroupSchema(this);
            if (groupSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets event information from the database.
        /// </summary>
        /// <param name="eventSchema">Returns an instance of the IEventSchema interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetEventSchema(out IEventSchema eventSchema)
        {
            eventSchema = new EventSchema(this);
            if (eventSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets view information from the database.
        /// </summary>
        /// <param name="viewSchema">Returns an instance of the IViewSchema interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetViewSchema(out IViewSchema viewSchema)
        {
            viewSchema = new ViewSchema(DbConnection, this);
            if (viewSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets table information from the database.
        /// </summary>
        /// <param name="tableSchema">Returns an instance of the ITableSchema interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetTableSchema(out ITableSchema tableSchema)
        {
            tableSchema = new TableSchema(DbConnection, this);
            if (tableSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets synonym information from the database.
        /// </summary>
        /// <param name="synonymsSchema">Returns an instance of the ISynonymsSchema interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetSynonymsSchema(out ISynonymsSchema synonymsSchema)
        {
            synonymsSchema = new SynonymsSchema(this);
            if (synonymsSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets stored procedure information from the database.
        /// </summary>
        /// <param name="procedureSchema">Returns an instance of the IProcedureSchema interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetProcedureSchema(out IProcedureSchema procedureSchema)
        {
            procedureSchema = new ProcedureSchema(DbConnection, this);
            if (procedureSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets meta data type information from the database.
        /// </summary>
        /// <param name="metadataTypeSchema">Returns an instance of the IMetadataTypeSchema interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
        {
            // Unlike the schema getters above, this returns the single instance built in the
            // constructor, shared with the SQL helper.
            metadataTypeSchema = _metadataTypeSchema;
            if (metadataTypeSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets the database configuration.
        /// </summary>
        /// <param name="configuration">Returns an instance of the IDBConfig interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetDBConfig(out IDBConfig configuration)
        {
            configuration = _dbConfig;
            if (configuration == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets the interface helper from the database.
        /// </summary>
        /// <param name="dBHelper">Returns an instance of the ISQLHelper interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetSQLHelper(out ISQLHelper dBHelper)
        {
            dBHelper = _sqlHelper;
            if (dBHelper == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets the interface used to get PowerBuilder system object data.
        /// </summary>
        /// <param name="pBEnvironment">Returns an instance of the IPBEnvironment interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetPBEnvironment(out IPBEnvironment pBEnvironment)
        {
            pBEnvironment = _pbEnvironment;
            if (pBEnvironment == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets the interface used to create, alter, and delete database tables.
        /// </summary>
        /// <param name="tableManager">Returns an instance of the ITableManager interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetTableManager(out ITableManager tableManager)
        {
            // Table management is not offered by this driver: the out value is always null and the
            // call always reports failure.
            tableManager = null;
            if (tableManager == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets the interface used to create, alter, and delete database views.
        /// </summary>
        /// <param name="viewManager">Returns an instance of the IViewManager interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetViewManager(out IViewManager viewManager)
        {
            viewManager = new ViewManager(this);
            if (viewManager == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets the interface used to auto create a default database administrator.
        /// </summary>
        /// <param name="userManager">Returns an instance of the IUserManager interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetUserManager(out IUserManager userManager)
        {
            // User management is not offered: always returns null and failure.
            userManager = null;
            if (userManager == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets the interface used to auto create a default database admin group.
        /// </summary>
        /// <param name="groupManager">Returns an instance of the IGroupManager interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetGroupManager(out IGroupManager groupManager)
        {
            // Group management is not offered: always returns null and failure.
            groupManager = null;
            if (groupManager == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets the database parameters.
        /// </summary>
        /// <param name="dBParam">Returns an instance of the IDBParam interface.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetDBParam(out IDBParam dBParam)
        {
            return DoGetDBParam(out dBParam);
        }

        /// <summary>
        /// Gets the database connection string builder.
        /// </summary>
        /// <param name="dbConnectionStringBuilder">Returns an instance of the DbConnectionStringBuilder class.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder)
        {
            // A fresh, empty ODBC builder is returned on every call.
            dbConnectionStringBuilder = new OdbcConnectionStringBuilder();
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Gets the data pipeline.
        /// </summary>
        /// <param name="sourceDriver">The data source driver.</param>
        /// <param name="dataPipeline">Returns the data pipeline.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline)
        {
            // Data pipelines are not offered for this driver; callers always get null and failure.
            dataPipeline = null;
            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// Gets the connection proxy object.
        /// </summary>
        /// <param name="connectionProxy">Returns the connection proxy object.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int GetConnectionProxy(out object connectionProxy)
        {
            return DoGetConnectionProxy(out connectionProxy);
        }

        /// <summary>
        /// Sets the connection proxy object.
        /// </summary>
        /// <param name="connectionProxy">The connection proxy object.</param>
        /// <returns>0 indicates success, -1 indicates failure.</returns>
        public int SetConnectionProxy(object connectionProxy)
        {
            return DoSetConnectionProxy(connectionProxy);
        }

        /// <summary>
        /// Prepares a command for execution.
        /// </summary>
        /// <param name="strCommand">The command to execute.</param>
        /// <returns>Returns an ISQLResult object containing execution status and result information.</returns>
        public ISQLResult PrepareCommand(string strCommand)
        {
            return DoPrepareCommand(strCommand);
        }

        protected override IDataReader CreateDataReader(IDbCommand command, System.Data.IDataReader dataReader)
        {
            return new DataReader(command, dataReader, _sqlHelper);
        }

        /// <summary>
        /// Provider errors report the provider's native error code; any other exception maps to the
        /// generic failure value.
        /// </summary>
        protected override int GetSqlDbCode(Exception ex)
        {
            if (Pribemex.DB.Odbc.DBDriver.TryGetNativeError(ex, out int nativeError))
            {
                return nativeError;
            }
            if (ex is DbException dbEx)
            {
                return dbEx.ErrorCode;
            }
            return DBDriverConstants.FAILURE;
        }

        protected override IProcedureSchema GetProcedureSchema()
        {
            return _procedureSchema;
        }

        /// <summary>
        /// Builds a database-specific connection string based on the provided connection parameters.
        /// </summary>
        /// <param name="strServer">Name of the database server computer.</param>
        /// <param name="strDatabase">Name of the database to connect to.</param>
        /// <param name="strUserid">User ID of the database owner (or creator) on the server.</param>
        /// <param name="strPassword">Database password.</param>
        /// <param name="dbParam">Database parameters.</param>
        /// <returns>Always an empty string.</returns>
        protected override string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParam)
        {
            // Returns empty because the connection passed to the constructor is used as is and no
            // connection string is built here.
            return string.Empty;
        }

        /// <summary>
        /// Gets the DB2 data source product version.
        /// </summary>
        /// <returns>Database version string, or empty string if it failed to get the version.</returns>
        protected override string GetVersion()
        {
            string version = string.Empty;

            try
            {
                // The schema query needs an open connection; when it is closed, or the call
                // throws, an empty version is returned instead of an error.
                if (DbConnection.State == ConnectionState.Open)
                {
                    if (DbConnection is DbConnection connection)
                    {
                        DataTable dataTable = connection.GetSchema("DataSourceInformation");
                        // Only the first data row holds the data source information, so the loop
                        // stops after reading it.
                        foreach (object rowObject in dataTable.Rows)
                        {
                            if (rowObject is DataRow row)
                            {
                                version = dataTable.GetCellValue<string>(row, "DataSourceProductVersion");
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

        /// <summary>
        /// Gets the current username from the database.
        /// </summary>
        /// <returns>Always an empty string.</returns>
        protected override string GetCurrentUser()
        {
            // Always empty, so GetCurrentUser(out) reports no user name for this driver.
            return string.Empty;
        }

        protected override DBTypeEntityCollection CreateEntityCollection()
        {
            return new OdbcDBTypeEntityCollection(DbConnection);
        }

        /// <summary>
        /// The procedure parameters must be added before the text is rebuilt, because the CALL text
        /// gets one placeholder per parameter in collection order.
        /// </summary>
        private IDbCommand CreateProcedureCommand(string strSqlText, IDBArgumentList argumentList)
        {
            var command = CreateDbCommand(strSqlText, CommandType.StoredProcedure);
            CreateProcedureParameter(command, strSqlText, argumentList);

            command.CommandText = RebuildProcedureCommandText(strSqlText, command.Parameters);

            return command;
        }

        private void CreateProcedureParameter(IDbCommand command, string strProcedureName, IDBArgumentList argumentList)
        {
            // Tracks argument values already bound so the same value is never attached to two
            // procedure parameters.
            var usedDBValues = new List<IDBValue>();
            var allDBValues = ToDBValueList(argumentList);
            // The name is passed as both the text and the name segment when looking up overloads
            // of the procedure.
            var allProcedures = GetProcedureInfo(strProcedureName, strProcedureName);
            // When several overloads share a name, the one matching the supplied arguments is
            // chosen.
            var procedureInfo = GetMatchProcedureWithArgument(allProcedures, argumentList);
            var parameters = procedureInfo.Parameters.ToList();
            for (int i = 0; i < parameters.Count; i++)
            {
                var dbTypeEntity = GetDBTypeEntityCollection().Find(parameters[i].GetTypeName());
                IDbDataParameter? paramObject = null;
                // The return-value parameter gets no input value and is removed from the list,
                // with the index stepped back so the next parameter is not skipped; later argument
                // matching by position then ignores the return slot.
                if (parameters[i].GetDirection() == (int)ParameterDirection.ReturnValue)
                {
                    paramObject = dbTypeEntity.CreateProcedureParameter(command, null, parameters[i]);
                    parameters.Remove(parameters[i]);
                    i--;
                }
                else
                {
                    // The position passed here is the index after any return-value parameter has
                    // been removed, so it lines up with the caller's argument order.
                    var dbvalue = FindDBValue(allDBValues, parameters[i], i);
                    if (dbvalue != null && !usedDBValues.Contains(dbvalue))
                    {
                        usedDBValues.Add(dbvalue);
                        paramObject = dbTypeEntity.CreateProcedureParameter(command, dbvalue, parameters[i]);
                    }
                }

                // Any parameter left without a value, either because none was found or because its
                // value was already used, is filled with a substitute; when that substitute is
                // null the parameter is left out.
                paramObject ??= CreateMissedParameter(command, procedureInfo.IsProcedure, parameters[i], dbTypeEntity, allDBValues);

                if (paramObject != null)
                {
                    command.Parameters.Add(paramObject);
                }
            }
        }

        private ISQLResult ExecuteCommand(ProcedureSyntaxInfo syntaxInfo, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;

            // The arguments are unknown here, so the overload is chosen with no argument list.
            var procedures = GetProcedureInfo(syntaxInfo.SqlText, syntaxInfo.NameSegment);
            var procedureInfo = GetMatchProcedureWithArgument(procedures, null);

            // Parameters parsed from the text are merged with the declared parameters before the
            // command is built.
            var parameters = RebuildExecuteCommandParameter(syntaxInfo.Parameters, procedureInfo.Parameters);

            var strSql = syntaxInfo.SqlText;
            try
            {
                var command = CreateExecuteCommand(syntaxInfo.NameSegment, parameters);
                strSql = command.CommandText;
                var sqlDataReader = command.ExecuteReader(GetCommandBehavior(commandBehavior));
                dataReader = CreateDataReader(command, sqlDataReader);

                objReturn = CreateReturnValue(command.Parameters);
                dbOutArgumentList = CreateOutputParameter(command.Parameters);

                return Succeed(0, strSql);
            }
            catch (Exception ex)
            {
                return Failed(ex, strSql);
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
            foreach (var currentParameter in parameters)
            {
                var dbTypeEntity = GetDBTypeEntityCollection().Find(currentParameter.GetTypeName());
                var parameter = dbTypeEntity.CreateProcedureParameter(command, null, currentParameter);
                // The parsed default value, name and direction overwrite what the type entity set,
                // so the parsed text takes precedence.
                parameter.Value = currentParameter.GetDefaultValue();
                parameter.ParameterName = currentParameter.GetName();
                parameter.Direction = (ParameterDirection)currentParameter.GetDirection();
                command.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Produces ODBC call escape syntax. For example, a return value plus two other parameters
        /// on P gives "{? = CALL P (?,?)}", and no parameters give "{CALL P}".
        /// </summary>
        private string RebuildProcedureCommandText(string sqlText, IDataParameterCollection parameters)
        {
            string newSqlText = "CALL " + sqlText;

            var questionMarks = new List<string>();
            foreach (var parameter in parameters)
            {
                if (parameter is IDbDataParameter typedParameter)
                {
                    if (typedParameter.Direction == ParameterDirection.ReturnValue)
                    {
                        // The return placeholder is prefixed no matter where the return parameter
                        // sits in the collection, so at most one return parameter is expected.
                        newSqlText = "? = " + newSqlText;
                    }
                    else
                    {
                        questionMarks.Add("?");
                    }
                }
            }

            if (questionMarks.Count > 0)
            {
                newSqlText += " (" + string.Join(',', questionMarks) + ")";
            }

            return "{" + newSqlText + "}";
        }

        private string BuildSqlText(string sqlText, IDBArgumentList dbInArgumentList)
        {
            const string executeSyntax = "execute";
            // Matching is done on a lower-cased copy, so "EXECUTE" and "Execute" also match; the
            // keyword must be followed by whitespace, so "executed" alone does not.
            if (Regex.IsMatch(sqlText.ToLower(), $"^{executeSyntax}\\s+"))
            {
                var parser = new OdbcProcedureSyntaxParser(_sqlHelper, GetDBTypeEntityCollection());
                var syntaxInfo = parser.Parse(sqlText, dbInArgumentList);
                // Uses the parsed name together with the static parameter text, so input arguments
                // are given to the parser when it builds that text.
                return $"call {syntaxInfo.NameSegment} ({syntaxInfo.StaticParameterSegment})";
            }
            return sqlText;
        }
    }
}
