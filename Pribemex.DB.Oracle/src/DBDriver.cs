namespace Pribemex.DB.Oracle
{
    using Pribemex.DB.Base;
    using Pribemex.DB.Base.Common;
    using global::Oracle.ManagedDataAccess.Client;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security;
    using System.Text.RegularExpressions;
    using IDataReader = Pribemex.DB.Base.IDataReader;
    using DBConfig = Pribemex.DB.Odbc.Oracle.DBConfig;
    using DataReader = Pribemex.DB.Odbc.Standard.DataReader;

    /// <summary>
    /// Oracle driver implementation providing database connectivity and operations.
    /// Supports Oracle-specific SQL syntax and features including packages, sequences, and PL/SQL procedures.
    /// </summary>
    [DBDriver(DatabaseType.ORA, "Pribemex.DB.Oracle")]
    public class DBDriver : DBDriverBase, IDBDriver
    {
        #region --Fields--
        private readonly IProcedureSchema _procedureSchema;
        private ISQLHelper _sqlHelper;
        private IPBEnvironment _pbEnvironment;
        private readonly MetadataTypeSchema _metadataTypeSchema;
        private readonly string _versionSql = "select VERSION from PRODUCT_COMPONENT_VERSION where PRODUCT like 'Oracle%'";
        private readonly string _currentUserSql = "select user from dual";
        private readonly string _queryPlanSql = @"explain plan for {0}";
        #endregion

        #region --Constructors--
        /// <summary>
        /// Initializes a new instance of the DBDriver class for Oracle database.
        /// </summary>
        public DBDriver()
            : base(new OracleConnection())
        {
            // Order matters: the SQL helper needs the metadata type schema, and the config needs
            // the SQL helper.
            _metadataTypeSchema = new MetadataTypeSchema(this, GetDBTypeEntityCollection());
            _sqlHelper = new SQLHelper(_metadataTypeSchema, _dBParam);
            _dbConfig = new DBConfig(_sqlHelper);
            _pbEnvironment = new PBEnvironment(this);
            _procedureSchema = new ProcedureSchema(this);
        }

        #endregion

        #region --Methods--

        /// <summary>
        /// Gets the database type identifier for Oracle.
        /// </summary>
        protected override DatabaseType DatabaseType => DatabaseType.ORA;

        /// <summary>
        /// Retrieves the version of the Oracle database server.
        /// </summary>
        /// <param name="version">When this method returns, contains the database version string.</param>
        /// <returns></returns>
        public int GetVersion(out string version)
        {
            return DoGetVersion(out version);
        }

        /// <summary>
        /// Retrieves the current database user.
        /// </summary>
        /// <param name="strCurrentUser">When this method returns, contains the current user name.</param>
        /// <returns></returns>
        public int GetCurrentUser(out string strCurrentUser)
        {
            return DoGetCurrentUser(out strCurrentUser);
        }

        /// <summary>
        /// Retrieves the type of database.
        /// </summary>
        /// <param name="iDatabaseType">When this method returns, contains the database type identifier.</param>
        /// <returns></returns>
        public int GetDatabaseType(out int iDatabaseType)
        {
            return DoGetDatabaseType(out iDatabaseType);
        }

        /// <summary>
        /// Establishes a connection to the Oracle database using the specified connection string.
        /// </summary>
        /// <param name="strSecurityConnect">The connection string containing server, database, and authentication information.</param>
        /// <param name="dBParam">The database parameters.</param>
        /// <param name="strMessage">When this method returns, contains any error or status message.</param>
        /// <param name="iErrorCode">When this method returns, contains the error code if connection fails.</param>
        /// <returns></returns>
        public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            // The bool type is removed from the metadata type schema only after a successful
            // connect. A failed connect leaves the schema unchanged.
            var iResult = DoConnect(strSecurityConnect, dBParam, out strMessage, out iErrorCode);
            if (iResult == DBDriverConstants.SUCCESS)
            {
                _metadataTypeSchema.RemoveBoolType();
            }
            return iResult;
        }

        /// <summary>
        /// Establishes a connection to the Oracle database with explicit credentials and connection parameters.
        /// </summary>
        /// <param name="strServer">The server address or connection string.</param>
        /// <param name="strDatabase">The database name or service name.</param>
        /// <param name="strUserid">The username for authentication.</param>
        /// <param name="strPassword">The password for authentication.</param>
        /// <param name="dBParam">The database parameters.</param>
        /// <param name="strMessage">When this method returns, contains any error or status message.</param>
        /// <param name="iErrorCode">When this method returns, contains the error code if connection fails.</param>
        /// <returns></returns>
        public int Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            // This follows the same rule as the other overload: the bool type is removed only on
            // success.
            var iResult = DoConnect(strServer, strDatabase, strUserid, strPassword, dBParam, out strMessage, out iErrorCode);
            if (iResult == DBDriverConstants.SUCCESS)
            {
                _metadataTypeSchema.RemoveBoolType();
            }
            return iResult;
        }

        /// <summary>
        /// Closes the current database connection.
        /// </summary>
        /// <returns></returns>
        public int DisConnect()
        {
            return DoDisConnect(out _);
        }

        /// <summary>
        /// Executes a command and returns information about the result and output parameters.
        /// </summary>
        /// <param name="strSql">The SQL command or stored procedure call to execute.</param>
        /// <param name="commandBehavior">The behavior of the command execution.</param>
        /// <param name="dbOutArgumentList">When this method returns, contains the collection of output parameters.</param>
        /// <param name="objReturn">When this method returns, contains the return value of the command.</param>
        /// <param name="dataReader">When this method returns, contains the data reader if the command returns a result set.</param>
        /// <returns>A SQL result containing information about the command execution status and output parameters.</returns>
        public ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList? dbOutArgumentList, out IDBValue? objReturn, out IDataReader? dataReader)
        {
            return InternalExecuteCommand(strSql, commandBehavior, out dbOutArgumentList, out objReturn, out dataReader);
        }

        /// <summary>
        /// Executes a SQL command that does not return a result set, such as INSERT, UPDATE, or DELETE.
        /// </summary>
        /// <param name="strSql">The SQL command to execute.</param>
        /// <param name="dbInArgumentList">The collection of input parameters for the SQL command.</param>
        /// <returns>A SQL result containing information about the command execution status and affected rows.</returns>
        public ISQLResult ExecuteNonQuery(string strSql, IDBArgumentList dbInArgumentList)
        {
            return DoExecuteNonQuery(strSql, dbInArgumentList);
        }

        /// <summary>
        /// Executes a SQL query that returns a result set.
        /// </summary>
        /// <param name="strSql">The SQL query to execute.</param>
        /// <param name="commandBehavior">The behavior of the query execution.</param>
        /// <param name="dbInArgumentList">The collection of input parameters for the SQL query.</param>
        /// <param name="dataReader">When this method returns, contains the data reader for the query results.</param>
        /// <returns>A SQL result containing information about the query execution status.</returns>
        public ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList dbInArgumentList, out IDataReader? dataReader)
        {
            // "execute"/"call" statements are sent to the procedure path with the original text,
            // not the stripped text, because the procedure parser expects the keyword.
            var (isCommand, sqlText) = IsExecuteCommand(strSql);
            if (isCommand)
            {
                return InternalExecuteCommand(strSql, commandBehavior, out _, out _, out dataReader);
            }
            return DoExecuteQuery(sqlText, GetCommandBehavior(commandBehavior), dbInArgumentList!, out dataReader);
        }

        /// <summary>
        /// Executes a stored procedure and returns information about the result and output parameters.
        /// </summary>
        /// <param name="strProName">The name of the stored procedure to execute.</param>
        /// <param name="commandBehavior">The behavior of the procedure execution.</param>
        /// <param name="dbInArgumentList">The collection of input parameters for the stored procedure.</param>
        /// <param name="dbOutArgumentList">When this method returns, contains the collection of output parameters from the procedure.</param>
        /// <param name="objReturn">When this method returns, contains the return value of the stored procedure.</param>
        /// <param name="dataReader">When this method returns, contains the data reader if the procedure returns a result set.</param>
        /// <returns>A SQL result containing information about the procedure execution status and output parameters.</returns>
        public ISQLResult ExecuteProcedure(string strProName, int commandBehavior, IDBArgumentList dbInArgumentList, out IDBArgumentList? dbOutArgumentList, out IDBValue? objReturn, out IDataReader? dataReader)
        {
            return DoExecuteProcedure(strProName, GetCommandBehavior(commandBehavior), dbInArgumentList, out dbOutArgumentList, out objReturn, out dataReader);
        }

        /// <summary>
        /// Executes a remote procedure call (RPC) with the specified name and arguments.
        /// </summary>
        /// <param name="strName">The name of the RPC to execute.</param>
        /// <param name="dbInArgumentList">The collection of input parameters for the RPC.</param>
        /// <param name="dbOutArgumentList">When this method returns, contains the collection of output parameters from the RPC.</param>
        /// <param name="objReturn">When this method returns, contains the return value of the RPC.</param>
        /// <returns>A SQL result containing information about the RPC execution status and output parameters.</returns>
        public ISQLResult ExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList? dbOutArgumentList, out IDBValue? objReturn)
        {
            return DoExecuteRPC(strName, dbInArgumentList, out dbOutArgumentList, out objReturn);
        }

        /// <summary>
        /// Begins a database transaction.
        /// </summary>
        /// <returns></returns>
        public int BeginTransaction()
        {
            return DoBeginTransaction(out _);
        }

        /// <summary>
        /// Commits the current database transaction.
        /// </summary>
        /// <returns></returns>
        public int Commit()
        {
            return DoCommit(out _);
        }

        /// <summary>
        /// Rolls back the current database transaction.
        /// </summary>
        /// <returns></returns>
        public int Rollback()
        {
            return DoRollback(out _);
        }

        /// <summary>
        /// Retrieves the user schema for the Oracle database.
        /// </summary>
        /// <param name="userSchema">When this method returns, contains the user schema interface.</param>
        /// <returns></returns>
        public int GetUserSchema(out IUserSchema? userSchema)
        {
            // The constructor never returns null, so this always reports success. The same holds
            // for the other getters that construct a new schema or manager object.
            userSchema = new UserSchema(this);
            if (userSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the group schema for the Oracle database.
        /// </summary>
        /// <param name="groupSchema">When this method returns, contains the group schema interface.</param>
        /// <returns></returns>
        public int GetGroupSchema(out IGroupSchema? groupSchema)
        {
            // This always returns failure with a null schema, and GetEventSchema, GetUserManager
            // and GetGroupManager behave the same way.
            groupSchema = null;
            if (groupSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the event schema for the Oracle database.
        /// </summary>
        /// <param name="eventSchema">When this method returns, contains the event schema interface.</param>
        /// <returns></returns>
        public int GetEventSchema(out IEventSchema? eventSchema)
        {
            eventSchema = null;
            if (eventSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the view schema for the Oracle database.
        /// </summary>
        /// <param name="viewSchema">When this method returns, contains the view schema interface.</param>
        /// <returns></returns>
        public int GetViewSchema(out IViewSchema? viewSchema)
        {
            viewSchema = new ViewSchema(this);
            if (viewSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the table schema for the Oracle database.
        /// </summary>
        /// <param name="tableSchema">When this method returns, contains the table schema interface.</param>
        /// <returns></returns>
        public int GetTableSchema(out ITableSchema? tableSchema)
        {
            tableSchema = new TableSchema(this);
            if (tableSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the synonyms schema for the Oracle database.
        /// </summary>
        /// <param name="synonymsSchema">When this method returns, contains the synonyms schema interface.</param>
        /// <returns></returns>
        public int GetSynonymsSchema(out ISynonymsSchema? synonymsSchema)
        {
            synonymsSchema = new SynonymsSchema(this);
            if (synonymsSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the procedure schema for the Oracle database.
        /// </summary>
        /// <param name="procedureSchema">When this method returns, contains the procedure schema interface.</param>
        /// <returns></returns>
        public int GetProcedureSchema(out IProcedureSchema? procedureSchema)
        {
            procedureSchema = new ProcedureSchema(this);
            if (procedureSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the metadata type schema for the Oracle database.
        /// </summary>
        /// <param name="metadataTypeSchema">When this method returns, contains the metadata type schema interface.</param>
        /// <returns></returns>
        public int GetMetadataTypeSchema(out IMetadataTypeSchema? metadataTypeSchema)
        {
            // The shared instance is returned, so changes such as RemoveBoolType on connect are
            // visible through this reference.
            metadataTypeSchema = _metadataTypeSchema;
            if (metadataTypeSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the database configuration for the Oracle driver.
        /// </summary>
        /// <param name="configuration">When this method returns, contains the database configuration interface.</param>
        /// <returns></returns>
        public int GetDBConfig(out IDBConfig? configuration)
        {
            configuration = _dbConfig;
            if (configuration == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the SQL helper for the Oracle driver.
        /// </summary>
        /// <param name="dBHelper">When this method returns, contains the SQL helper interface.</param>
        /// <returns></returns>
        public int GetSQLHelper(out ISQLHelper? dBHelper)
        {
            dBHelper = _sqlHelper;
            if (dBHelper == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the PB environment for the Oracle driver.
        /// </summary>
        /// <param name="pBEnvironment">When this method returns, contains the PB environment interface.</param>
        /// <returns></returns>
        public int GetPBEnvironment(out IPBEnvironment? pBEnvironment)
        {
            pBEnvironment = _pbEnvironment;
            if (pBEnvironment == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the table manager for the Oracle driver.
        /// </summary>
        /// <param name="tableManager">When this method returns, contains the table manager interface.</param>
        /// <returns></returns>
        public int GetTableManager(out ITableManager? tableManager)
        {
            tableManager = new TableManager(this);
            if (tableManager == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the view manager for the Oracle driver.
        /// </summary>
        /// <param name="viewManager">When this method returns, contains the view manager interface.</param>
        /// <returns></returns>
        public int GetViewManager(out IViewManager? viewManager)
        {
            viewManager = new ViewManager(this);
            if (viewManager == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the user manager for the Oracle driver.
        /// </summary>
        /// <param name="userManager">When this method returns, contains the user manager interface.</param>
        /// <returns></returns>
        public int GetUserManager(out IUserManager? userManager)
        {
            userManager = null;
            if (userManager == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the group manager for the Oracle driver.
        /// </summary>
        /// <param name="groupManager">When this method returns, contains the group manager interface.</param>
        /// <returns></returns>
        public int GetGroupManager(out IGroupManager? groupManager)
        {
            groupManager = null;
            if (groupManager == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the database parameters.
        /// </summary>
        /// <param name="dBParam">When this method returns, contains the connection parameters.</param>
        /// <returns></returns>
        public int GetDBParam(out IDBParam? dBParam)
        {
            return DoGetDBParam(out dBParam);
        }

        /// <summary>
        /// Retrieves the database connection string builder for the Oracle driver.
        /// </summary>
        /// <param name="dbConnectionStringBuilder">When this method returns, contains the connection string builder.</param>
        /// <returns></returns>
        public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder? dbConnectionStringBuilder)
        {
            // A new, empty builder is returned on every call. It does not reflect the current
            // connection.
            dbConnectionStringBuilder = new OracleConnectionStringBuilder();
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Retrieves the data pipeline for transferring data between databases.
        /// </summary>
        /// <param name="sourceDriver">The source database driver.</param>
        /// <param name="dataPipeline">When this method returns, contains the data pipeline interface.</param>
        /// <returns></returns>
        public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline? dataPipeline)
        {
            // This always fails with no pipeline.
            dataPipeline = null;
            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// Retrieves the connection proxy for the Oracle driver.
        /// </summary>
        /// <param name="connectionProxy">When this method returns, contains the connection proxy.</param>
        /// <returns></returns>
        public int GetConnectionProxy(out object? connectionProxy)
        {
            return DoGetConnectionProxy(out connectionProxy);
        }

        /// <summary>
        /// Sets the database connection.
        /// </summary>
        /// <param name="connectionProxy">The connection instance to use.</param>
        /// <returns></returns>
        public int SetConnectionProxy(object connectionProxy)
        {
            return DoSetConnectionProxy(connectionProxy);
        }

        /// <summary>
        /// Prepares a command for execution; no preparation is performed.
        /// </summary>
        /// <param name="strCommand">The SQL command to prepare.</param>
        /// <returns>A successful SQL result for the given command.</returns>
        public ISQLResult PrepareCommand(string strCommand)
        {
            // Nothing is sent to the server, so errors in the command text show up only when it is
            // executed.
            return new SQLResultBase(DBDriverConstants.SUCCESS, 0, strCommand, string.Empty);
        }
        #endregion

        #region --Protected methods--

        /// <summary>
        /// Creates a data reader for Oracle database operations with proper type handling and error suppression.
        /// </summary>
        /// <param name="command">The database command associated with the data reader.</param>
        /// <param name="dataReader">The underlying data reader from the database connection.</param>
        /// <returns>A configured Oracle data reader wrapped in the common IDataReader interface.</returns>
        protected override IDataReader CreateDataReader(IDbCommand command, System.Data.IDataReader dataReader)
        {
            // SuppressGetDecimalInvalidCastException keeps reading decimals from failing when a
            // NUMBER value exceeds .NET decimal range.
            if (dataReader is OracleDataReader oraDataReader)
            {
                // PowerBuilder DataStore rewrite rely on this property.
                oraDataReader.SuppressGetDecimalInvalidCastException = true;
            }
            return new DataReader(command, dataReader, _sqlHelper);
        }

        /// <summary>
        /// Extracts the Oracle-specific error code from an exception.
        /// </summary>
        /// <param name="ex">The exception to extract the error code from.</param>
        /// <returns>The Oracle error number if it's an OracleException; otherwise, -1.</returns>
        protected override int GetSqlDbCode(Exception ex)
        {
            // Non-Oracle exceptions map to -1, so callers can tell a provider error number from
            // any other failure.
            if (ex is OracleException exception)
            {
                return exception.Number;
            }
            return -1;
        }

        /// <summary>
        /// Gets the Oracle procedure schema interface for procedure metadata operations.
        /// </summary>
        /// <returns>The IProcedureSchema interface for Oracle procedure operations.</returns>
        protected override IProcedureSchema GetProcedureSchema()
        {
            return _procedureSchema;
        }

        /// <summary>
        /// Constructs an Oracle-specific connection string from the provided parameters.
        /// </summary>
        /// <param name="strServer">The server name or connection string.</param>
        /// <param name="strDatabase">The database/service name.</param>
        /// <param name="strUserid">The user ID for authentication.</param>
        /// <param name="strPassword">The password for authentication.</param>
        /// <param name="dbParam">The database parameters containing additional connection settings.</param>
        /// <returns>A complete Oracle connection string ready for use with OracleConnection.</returns>
        protected override string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParam)
        {
            // A "datasource" entry in dbParam takes precedence over the server argument.
            if(dbParam.TryGetValue<string>("datasource",out var dataSource))
            {
                strServer = dataSource;
            }

            // Pooling is always off so each connection is a real session. Session state such as
            // transactions and package variables is not shared through a pool.
            var connectionString = "pooling=false";//For DataStore and Custom Visual, be Session-Based.

            if (dbParam.TryGetValue<string>("providerstring", out var providerstring))
            {
                // Extra provider options are appended after "pooling=false". A "pooling" key in
                // the provider string overrides it, since the builder keeps the last value.
                connectionString += ";" + providerstring;
            }

            var result = new OracleConnectionStringBuilder(connectionString);

            // The "TimeOut" key is case-sensitive as written here and is applied as the connection
            // timeout in seconds.
            if (dbParam.TryGetValue<int>("TimeOut", out var connectionTimeout))
            {
                result.ConnectionTimeout = connectionTimeout;
            }

            // When security strings are enabled, credentials are left out of the connection
            // string. They are supplied separately through SetUserAndPassword.
            if (!EnableSecurityString(dbParam))
            {
                result.UserID = strUserid;
                result.Password = strPassword;
            }
            // DataSource is assigned last, so it replaces any data source given in the provider
            // string.
            result.DataSource = strServer;

            return result.ConnectionString;
        }

        /// <summary>
        /// Sets the user ID and password for an Oracle database connection.
        /// </summary>
        /// <param name="dbConnection">The database connection to configure with authentication credentials.</param>
        /// <param name="lpszPassword">A pointer to the password string; can be IntPtr.Zero for no password.</param>
        protected override unsafe void SetUserAndPassword(IDbConnection dbConnection, string userId, nint lpszPassword)
        {
            // A non-empty password is handed over as a read-only SecureString through
            // OracleCredential, so it never enters the connection string text.
            if (dbConnection is OracleConnection connection && lpszPassword != IntPtr.Zero)
            {
                char* pPassword = (char*)lpszPassword;
                // The length is measured from the pointer. A zero-length password falls through to
                // the connection-string branch below.
                var length = PointerTypeHelper.GetLength(pPassword);
                if (length > 0)
                {
                    var passwordString = new SecureString(pPassword, length);
                    passwordString.MakeReadOnly();
                    connection.Credential = new OracleCredential(userId, passwordString);
                    return;
                }
            }
            // With no password, or a connection that is not an OracleConnection, the user ID is
            // appended to the connection string with an empty Password value.
            dbConnection.ConnectionString = dbConnection.ConnectionString + ";User ID=" + userId + ";Password=";
        }

        /// <summary>
        /// Retrieves the Oracle database server version information.
        /// </summary>
        /// <returns>The Oracle version string, or an empty string if version cannot be determined.</returns>
        protected override string GetVersion()
        {
            var version = string.Empty;

            // The reader is closed only if the query succeeded. If no row comes back, the version
            // stays empty.
            if (DoExecuteQuery(_versionSql, CommandBehavior.Default, null, out var reader).GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    if (reader.Read(out var hasRows) == DBDriverConstants.SUCCESS && hasRows)
                    {
                        reader.GetString(0, out version);
                    }
                }
                finally
                {
                    reader.Close();
                }
            }
            return version;
        }

        /// <summary>
        /// Retrieves the current database user from the Oracle connection.
        /// </summary>
        /// <returns>The current database username, or an empty string if the user cannot be determined.</returns>
        protected override string GetCurrentUser()
        {
            var currentUser = string.Empty;

            // This works like GetVersion: if the query fails or returns no row, the result is an
            // empty string.
            if (DoExecuteQuery(_currentUserSql, CommandBehavior.Default, null, out var reader).GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    if (reader.Read(out var hasRows) == DBDriverConstants.SUCCESS && hasRows)
                    {
                        reader.GetString(0, out currentUser);
                    }
                }
                finally
                {
                    reader.Close();
                }
            }

            return currentUser;
        }

        /// <summary>
        /// Configures Oracle-specific command properties to optimize large object fetching and parameter binding.
        /// </summary>
        /// <param name="command">The command object to configure with Oracle-specific settings.</param>
        protected override void SetCommandSpecialProperty(IDbCommand command)
        {
            if (command is OracleCommand oracleCommand)
            {
                // A fetch size of -1 makes the provider fetch whole LOB and LONG values with the
                // row, so readers get complete values without extra round trips.
                oracleCommand.InitialLOBFetchSize = -1;
                oracleCommand.InitialLONGFetchSize = -1;
                // Parameters are matched by name rather than position. CreateExecuteCommand
                // appends output parameters in an order that need not match the placeholder order.
                oracleCommand.BindByName = true;
            }
        }

        /// <summary>
        /// Creates a parameter reader for accessing Oracle-specific parameter metadata and values.
        /// </summary>
        /// <param name="parameter">The database parameter to create a reader for.</param>
        /// <returns>An Oracle-specific parameter reader implementation.</returns>
        protected override IParameterReader CreateParameterReader(IDataParameter parameter)
        {
            return new ParameterReader(parameter);
        }

        /// <summary>
        /// Creates and configures an Oracle-specific database type entity collection.
        /// </summary>
        /// <returns>An OraDBTypeEntityCollection configured with Oracle database connection parameters.</returns>
        protected override DBTypeEntityCollection CreateEntityCollection()
        {
            // The type collection is built from the current connection parameters, so it reflects
            // whatever dbParam holds when this is first called.
            this.GetDBParam(out var dbParam);
            return new OraDBTypeEntityCollection(dbParam!);
        }

        /// <summary>
        /// Executes a database command and returns information about the result and output parameters.
        /// </summary>
        /// <param name="sqlText">The SQL text to execute.</param>
        /// <param name="commandBehavior">Driver-independent constants that specify the behavior of the executed command.</param>
        /// <param name="dbOutArgumentList">Output parameters returned from the execution.</param>
        /// <param name="objReturn">The function return value.</param>
        /// <param name="dataReader">An interface for reading the result set of the command.</param>
        /// <returns>Information about the command execution status and output parameters.</returns>
        private ISQLResult InternalExecuteCommand(string sqlText, int commandBehavior, out IDBArgumentList? dbOutArgumentList, out IDBValue? objReturn, out IDataReader? dataReader)
        {
            objReturn = null;
            dataReader = null;
            dbOutArgumentList = null;
            try
            {
                var parser = new OraProcedureSyntaxParser(_sqlHelper, GetDBTypeEntityCollection());
                var procedureInfo = parser.Parse(sqlText, null);
                // Calls with raw (textual) parameter values are run as a PL/SQL block built here.
                // All other calls are handed to ExecuteProcedure with the parsed argument list.
                if (procedureInfo.HasRawParameter)
                {
                    var procedureInfos = this.GetProcedureInfo(procedureInfo.SqlText, procedureInfo.NameSegment);
                    // Passing null as the argument list means overload matching uses only the
                    // names from the schema query, not any supplied values.
                    var procedure = this.GetMatchProcedureWithArgument(procedureInfos, null);
                    var command = CreateExecuteCommand(procedureInfo, procedure.Parameters);
                    // The reader is created before the return value and outputs are read, so those
                    // values come from the parameters right after ExecuteReader. Any exception,
                    // including a failed schema lookup, becomes a Failed result carrying the
                    // original text.
                    var dr = command.ExecuteReader(GetCommandBehavior(commandBehavior));
                    dataReader = CreateDataReader(command, dr);
                    objReturn = CreateReturnValue(command.Parameters);
                    dbOutArgumentList = CreateOutputParameter(command.Parameters);
                    return Succeed(0, command.CommandText);
                }
                // The behavior is passed as 0 here rather than the caller's commandBehavior.
                return ExecuteProcedure(procedureInfo.NameSegment, 0, procedureInfo.DBArgumentList!, out dbOutArgumentList, out objReturn, out dataReader);
            }
            catch (Exception ex)
            {
                return Failed(ex, sqlText);
            }
        }

        /// <summary>
        /// Creates a database command for executing Oracle procedures with parameter support.
        /// </summary>
        /// <param name="procedureInfo">The parsed procedure syntax information.</param>
        /// <param name="parameters">The collection of procedure parameters.</param>
        /// <returns>An Oracle database command configured for procedure execution.</returns>
        private IDbCommand CreateExecuteCommand(ProcedureSyntaxInfo procedureInfo, IReadOnlyList<IParameterSchema> parameters)
        {
            // The command starts as Text and is rewritten below into an anonymous PL/SQL block, so
            // output parameters the caller did not name can still be bound.
            var command = this.CreateDbCommand(procedureInfo.NameSegment, CommandType.Text);
            var staticParameterSegment = procedureInfo.StaticParameterSegment;
            // Only pure Output parameters that the parsed call does not already name are appended.
            // InputOutput and Input parameters must already appear in the static segment.
            foreach (var parm in parameters)
            {
                if (parm.GetDirection() == (int)ParameterDirection.Output)
                {
                    // The name match ignores case, so a caller's "P_OUT" suppresses the schema's
                    // "p_out" and no duplicate binding is added.
                    if (!procedureInfo.Parameters.Any(m => parm.GetName().Equals(m.GetName(), StringComparison.OrdinalIgnoreCase)))
                    {
                        var dbType = this.GetDBTypeEntityCollection().Find(parm.GetTypeName());
                        // A parameter whose type name is not in the type collection, or for which
                        // no parameter object can be built, is left out of both the bindings and
                        // the call text, so the two stay in step.
                        if (dbType != null)
                        {
                            var outputParm = dbType.CreateProcedureParameter(command, null, parm);
                            if (outputParm != null)
                            {
                                outputParm.ParameterName = parm.GetName();
                                command.Parameters.Add(outputParm);

                                // Each appended output uses named notation, "name => :name". For
                                // example, an empty segment plus P_OUT gives "P_OUT => :P_OUT",
                                // and a segment "a => 1" gives "a => 1, P_OUT => :P_OUT".
                                if(string.IsNullOrWhiteSpace(staticParameterSegment))
                                {
                                    staticParameterSegment = $"{parm.GetName()} => :{parm.GetName()}";
                                }
                                else
                                {
                                    staticParameterSegment = $"{staticParameterSegment}, {parm.GetName()} => :{parm.GetName()}";
                                }
                            }
                        }
                    }
                }
            }
            // For example, NameSegment "pkg.proc" with segment "a => 1, P_OUT => :P_OUT" gives
            // "begin pkg.proc(a => 1, P_OUT => :P_OUT); end;". The binding relies on BindByName,
            // which SetCommandSpecialProperty sets.
            command.CommandText = $"begin {procedureInfo.NameSegment}({staticParameterSegment}); end;";
            return command;
        }

        /// <summary>
        /// Determines whether the specified SQL text is a command execution statement and removes the "execute" prefix if present.
        /// </summary>
        /// <param name="sqlText">The SQL text to analyze.</param>
        /// <returns>
        /// A tuple containing a boolean indicating whether the statement is a command execution
        /// and the SQL text with the "execute" prefix removed (if applicable).
        /// </returns>
        private (bool, string) IsExecuteCommand(string sqlText)
        {
            // A statement starting with "execute " or "call " goes through the procedure path,
            // except that "execute select ..." loses its "execute" prefix and runs as a plain
            // query. The result is trimmed, so "execute  select x from t" becomes " select x from
            // t" with a leading space.
            if (sqlText.Trim().StartsWith("execute ", StringComparison.OrdinalIgnoreCase) ||
                sqlText.Trim().StartsWith("call ", StringComparison.OrdinalIgnoreCase))
            {
                // The regex runs on the trimmed, lower-cased text, so leading whitespace
                // before "execute" does not keep this from matching.
                if (Regex.IsMatch(sqlText.Trim().ToLower(), @"^execute\s+select\s+"))
                {
                    // The prefix is cut from the trimmed text, so the slice offset lines up with
                    // the first character of "execute".
                    sqlText = sqlText.Trim()["execute".Length..];
                    return (false, sqlText);
                }
                return (true, sqlText);
            }
            return (false, sqlText);
        }

        #region --Static methods--

        /// <summary>
        /// Determines whether the specified owner name belongs to an Oracle system schema.
        /// </summary>
        /// <param name="strOwner">The owner name to check.</param>
        /// <returns>True if the owner is an Oracle system schema; otherwise, false.</returns>
        public static bool IsSystemOwner(string strOwner)
        {
            // The check is exact and case-sensitive, so "sys" or " SYS" is not treated as a system
            // owner. Null and empty owners return false.
            if (!string.IsNullOrEmpty(strOwner))
            {
                if (strOwner.Equals("CTXSYS") || strOwner.Equals("DMSYS") || strOwner.Equals("EXFSYS") || strOwner.Equals("MDSYS") ||
                    strOwner.Equals("OLAPSYS") || strOwner.Equals("ORDPLUGINS") || strOwner.Equals("ORDSYS") || strOwner.Equals("SYS") ||
                    strOwner.Equals("WKSYS") || strOwner.Equals("WMSYS") || strOwner.Equals("XDB"))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
        #endregion
    }
}
