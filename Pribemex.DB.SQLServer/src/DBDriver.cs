/*
 * Adapts the shared driver base to SQL Server. A SqlConnection is handed to the base, and most
 * public calls forward to the base's Do* methods. This class supplies the SQL Server pieces the
 * base asks for through overrides: connection-string building, error numbers, reader wrapping,
 * version and user queries, and command-behavior mapping. The constructor wires its helpers in a
 * fixed order: the metadata type schema comes from the base's type entity collection, the SQL
 * helper from that schema, and the config from the helper. Command text runs either as a
 * stored-procedure call, built from a parse of the text plus the server's procedure metadata, or
 * as an ordinary query.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Pribemex.DB.Base.Common;
using Pribemex.DB.SQLServer;
using Microsoft.Data.SqlClient;
using IDataReader = Pribemex.DB.Base.IDataReader;

namespace Pribemex.DB.SQLServer
{
    /// <summary>
    /// Registers this class as the driver for DatabaseType.SQLServer under the name string given to
    /// the attribute.
    /// </summary>
    [DBDriver(DatabaseType.SQLServer, "Pribemex.DB.SqlServer")]
    public class DBDriver : DBDriverBase, IDBDriver
    {
        /// <summary>
        /// Built once in the constructor and handed to the base through the protected
        /// GetProcedureSchema override. The public GetProcedureSchema creates a new instance on
        /// every call instead of returning this one.
        /// </summary>
        private readonly IProcedureSchema _procedureSchema;
        private ISQLHelper _sqlHelper;
        private IPBEnvironment _pbEnvironment;
        private readonly IMetadataTypeSchema _metadataTypeSchema;

        /// <summary>
        /// SERVERPROPERTY('productversion') yields one row with one string column, which the
        /// GetVersion override reads at ordinal 0.
        /// </summary>
        private readonly string _versionSql = "select SERVERPROPERTY('productversion')";
        private readonly string _currentUserSql = "select current_user";

        /// <summary>
        /// {0} receives the statement text. With NOEXEC ON, SQL Server compiles the batch without
        /// running it, so PrepareCommand can surface syntax and name errors without changing data.
        /// The trailing NOEXEC OFF puts the session back into normal execution.
        /// </summary>
        private readonly string _queryPlanSql = "SET NOEXEC ON; {0}; SET NOEXEC OFF;";

        /// <summary>
        /// The order of these steps matters because each helper takes the one built before it:
        /// metadata schema, then SQL helper, then config. The SQL helper also reads the base's
        /// _dBParam field at this point.
        /// </summary>
        public DBDriver() : base(new SqlConnection())
        {
            _metadataTypeSchema = new MetadataTypeSchema(this, base.GetDBTypeEntityCollection());
            _sqlHelper = new SQLHelper(_metadataTypeSchema, _dBParam);
            _dbConfig = new DBConfig(_sqlHelper);
            _pbEnvironment = new PBEnvironment(this);

            _procedureSchema = new ProcedureSchema(this);
        }

        protected override DatabaseType DatabaseType => DatabaseType.SQLServer;

        public int GetVersion(out string version)
        {
            return base.DoGetVersion(out version);
        }

        public int GetCurrentUser(out string strCurrentUser)
        {
            return base.DoGetCurrentUser(out strCurrentUser);
        }

        public int GetDatabaseType(out int iDatabaseType)
        {
            return base.DoGetDatabaseType(out iDatabaseType);
        }

        public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            return base.DoConnect(strSecurityConnect, dBParam, out strMessage, out iErrorCode);
        }

        public int Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            return base.DoConnect(strServer, strDatabase, strUserid, strPassword, dBParam, out strMessage, out iErrorCode);
        }

        /// <summary>
        /// The base's message is discarded here and in the transaction methods below; callers only
        /// see the integer status code.
        /// </summary>
        public int DisConnect()
        {
            string strMessage;
            return base.DoDisConnect(out strMessage);
        }

        /// <summary>
        /// Tries to run the text as a stored-procedure call; if parsing or procedure lookup
        /// throws, the same text is run as a plain query instead. Server errors are not retried.
        /// </summary>
        public ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            // The out values are cleared first. This way the query fallback, which fills only
            // dataReader, leaves the output argument list and return value null.
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;
            try
            {
                // Parsing and procedure lookup happen inside the try. Any non-SQL failure there,
                // such as text that is not a procedure call or a procedure with no matching
                // overload, sends the text down the plain-query path.
                var syntaxInfo = new MSProcedureSyntaxParser(_sqlHelper, base.GetDBTypeEntityCollection()).Parse(strSql, null);
                return ExecuteCommand(syntaxInfo, commandBehavior, out dbOutArgumentList, out objReturn, out dataReader);
            }
            catch (Exception ex) when (!(ex is SqlException))
            {
                // The fallback receives no input arguments and reports its result through
                // dataReader alone.
                return ExecuteQuery(strSql, commandBehavior, null, out dataReader);
            }
        }

        public ISQLResult ExecuteNonQuery(string strSql, IDBArgumentList dbInArgumentList)
        {
            return base.DoExecuteNonQuery(strSql, dbInArgumentList);
        }

        public ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList dbInArgumentList, out IDataReader dataReader)
        {
            // Only text that starts with "execute " after trimming is inspected, compared
            // case-insensitively. "exec " or "execute" followed by a tab does not match, so such
            // text runs unchanged.
            if (IsExecuteCommand(strSql).Item1)
            {
                var syntaxInfo = new MSProcedureSyntaxParser(_sqlHelper, base.GetDBTypeEntityCollection()).Parse(strSql, null);
                // When the parse reports a return-value segment, the text is rebuilt from only the
                // name and static-parameter segments. The return-value part is therefore dropped
                // before the plain query runs. Without a return-value segment, the original text
                // is kept.
                if (!string.IsNullOrWhiteSpace(syntaxInfo.ReturnValueSegment))
                {
                    strSql = syntaxInfo.NameSegment + " " + syntaxInfo.StaticParameterSegment;
                }
            }

            // The integer behavior goes through the override below, so a KeyInfo request also gets
            // SchemaOnly here.
            return base.DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), dbInArgumentList, out dataReader);
        }

        public ISQLResult ExecuteProcedure(string strProName, int commandBehavior, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            // Procedure calls by name use the same behavior mapping as queries. ExecuteRPC below
            // passes no behavior at all.
            return base.DoExecuteProcedure(strProName, GetCommandBehavior(commandBehavior), dbInArgumentList, out dbOutArgumentList, out objReturn, out dataReader);
        }

        public ISQLResult ExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn)
        {
            return base.DoExecuteRPC(strName, dbInArgumentList, out dbOutArgumentList, out objReturn);
        }

        public int BeginTransaction()
        {
            return base.DoBeginTransaction(out string strMessage);
        }

        public int Commit()
        {
            return base.DoCommit(out string strMessage);
        }

        public int Rollback()
        {
            return base.DoRollback(out string strMessage);
        }

        public int GetUserSchema(out IUserSchema userSchema)
        {
            // Each call creates a new UserSchema bound to this driver; the view, table, synonym
            // and procedure accessors follow the same pattern.
            userSchema = new UserSchema(this);
            if (userSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        public int GetGroupSchema(out IGroupSchema groupSchema)
        {
            groupSchema = null;
            if (groupSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }


        public int GetEventSchema(out IEventSchema eventSchema)
        {
            eventSchema = null;
            if (eventSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        public int GetViewSchema(out IViewSchema viewSchema)
        {
            viewSchema = new ViewSchema(this);
            if (viewSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        public int GetTableSchema(out ITableSchema tableSchema)
        {
            tableSchema = new TableSchema(this);
            if (tableSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        public int GetSynonymsSchema(out ISynonymsSchema synonymsSchema)
        {
            synonymsSchema = new SynonymsSchema(this);
            if (synonymsSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        public int GetProcedureSchema(out IProcedureSchema procedureSchema)
        {
            procedureSchema = new ProcedureSchema(this);
            if (procedureSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
        {
            // Unlike the schema accessors, this one and the config, helper and environment
            // accessors return the single instances built in the constructor.
            metadataTypeSchema = _metadataTypeSchema;
            if (metadataTypeSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        public int GetDBConfig(out IDBConfig configuration)
        {
            configuration = _dbConfig;
            if (configuration == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        public int GetSQLHelper(out ISQLHelper dBHelper)
        {
            dBHelper = _sqlHelper;
            if (dBHelper == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        public int GetPBEnvironment(out IPBEnvironment pBEnvironment)
        {
            pBEnvironment = _pbEnvironment;
            if (pBEnvironment == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        public int GetTableManager(out ITableManager tableManager)
        {

            // Managers are created per call and hold this driver, so they use whatever connection
            // it has at the time they run.
            tableManager = new TableManager(this);
            if (tableManager == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        public int GetViewManager(out IViewManager viewManager)
        {
            viewManager = new ViewManager(this);
            if (viewManager == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        public int GetUserManager(out IUserManager userManager)
        {

            userManager = null;
            if (userManager == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }

        public int GetGroupManager(out IGroupManager groupManager)
        {
            groupManager = null;
            if (groupManager == null)
            {
                return DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.SUCCESS;
        }


        public int GetDBParam(out IDBParam dBParam)
        {
            return base.DoGetDBParam(out dBParam);
        }

        public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder)
        {
            // Returns a new, empty builder on every call; it is not filled from the current
            // connection.
            dbConnectionStringBuilder = new SqlConnectionStringBuilder();
            return DBDriverConstants.SUCCESS;
        }


        public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline)
        {
            dataPipeline = null;
            return DBDriverConstants.FAILURE;
        }

        public int GetConnectionProxy(out object connectionProxy)
        {
            return base.DoGetConnectionProxy(out connectionProxy);
        }

        public int SetConnectionProxy(object connectionProxy)
        {
            return base.DoSetConnectionProxy(connectionProxy);
        }

        public ISQLResult PrepareCommand(string strCommand)
        {
            // Only statements the base classifies as CRUD are compiled under NOEXEC. Everything
            // else goes to the base's own prepare logic.
            if (base.IsCRUDCommand(strCommand))
            {
                string prepareCommand = string.Format(_queryPlanSql, strCommand);
                ISQLResult result = ExecuteNonQuery(prepareCommand, null);
                // When the compile fails, the error can stop the batch before its own NOEXEC OFF
                // runs. Without this separate OFF, the session would stay in no-execute mode, and
                // every later statement would quietly do nothing. The original failing result is
                // still returned.
                if (result.GetDBCode() != DBDriverConstants.SUCCESS)
                {
                    ExecuteNonQuery("SET NOEXEC OFF;", null);
                }
                return result;
            }
            return base.DoPrepareCommand(strCommand);
        }

        protected override IDataReader CreateDataReader(IDbCommand command, System.Data.IDataReader dataReader)
        {
            // Wraps the provider reader so values come back through the shared SQL helper's type
            // conversions.
            return new DataReader(command, dataReader, _sqlHelper);
        }

        protected override int GetSqlDbCode(Exception ex)
        {
            if (ex is SqlException sqlEx)
            {
                // SqlException.Number is the server's error number. Any other exception type is
                // reported as -1.
                return sqlEx.Number;
            }
            return -1;
        }

        protected override IProcedureSchema GetProcedureSchema()
        {
            return _procedureSchema;
        }

        protected override string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParam)
        {
            // A "datasource" parameter always replaces the server argument. "database" only fills
            // in when the database argument is blank. For example, server "a" with datasource "b"
            // connects to "b".
            if (dbParam.TryGetValue("datasource", out string dataSource))
            {
                strServer = dataSource;
            }
            if (string.IsNullOrWhiteSpace(strDatabase) && dbParam.TryGetValue("database", out string database))
            {
                strDatabase = database;
            }

            // These defaults turn on multiple active result sets and turn off encryption and
            // pooling. The provider string is appended after them, and the builder keeps the last
            // value for a repeated key, so the provider string can override them. DataSource and
            // InitialCatalog are assigned last and win over either.
            var connectionString = "Multiple Active Result Sets=true;encrypt=false;pooling=false";
            if (dbParam.TryGetValue("providerstring", out string providerstring))
            {
                connectionString = connectionString + ";" + providerstring;
            }

            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);

            // Credentials go into the string only when the security-string mode is off and a user
            // id was given. Otherwise the connection relies on other settings or on
            // SetUserAndPassword.
            if (!base.EnableSecurityString(dbParam) && !string.IsNullOrWhiteSpace(strUserid))
            {
                connectionStringBuilder.UserID = strUserid;
                connectionStringBuilder.Password = strPassword;
            }

            // The "TimeOut" value sets the connect timeout in seconds, not a per-command timeout.
            if (dbParam.TryGetValue("TimeOut", out int commandTimeout))
            {
                connectionStringBuilder.ConnectTimeout = commandTimeout;
            }

            connectionStringBuilder.DataSource = strServer;
            connectionStringBuilder.InitialCatalog = strDatabase;
            return connectionStringBuilder.ConnectionString;
        }

        protected override void SetUserAndPassword(IDbConnection dbConnection, string userId, IntPtr lpszPassword)
        {
            // The password arrives as a raw character pointer, and its length comes from
            // PointerTypeHelper.GetLength. A positive length copies that many characters into a
            // read-only SecureString for a SqlCredential, which keeps the password out of the
            // connection string. SqlConnection rejects a Credential when the string already holds
            // User ID or Password, so this path needs those keys absent.
            if (dbConnection is SqlConnection sqlConnection && lpszPassword != IntPtr.Zero)
            {
                unsafe
                {
                    char* safeString = (char*)lpszPassword;
                    var length = PointerTypeHelper.GetLength(safeString);
                    if (length > 0)
                    {
                        var securityString = new System.Security.SecureString(safeString, length);
                        securityString.MakeReadOnly();	
                        sqlConnection.Credential = new SqlCredential(userId, securityString);
                        return;
                    }
                }
            }

            // Reached for a non-SqlConnection, a null pointer or a zero length. The user id is
            // appended with an empty Password value.
            dbConnection.ConnectionString += ";User ID=" + userId + ";Password=";
        }

        protected override string GetVersion()
        {
            string version = string.Empty;
            // The method returns an empty string when the query fails or returns no row. The
            // reader is closed in the finally block only when the query succeeded and produced
            // one.
            if (base.DoExecuteQuery(_versionSql, CommandBehavior.Default, null, out IDataReader dataReader).GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {

                    if (dataReader.Read(out bool flag) == DBDriverConstants.SUCCESS && flag)
                    {
                        dataReader.GetString(0, out version);
                    }
                }
                finally
                {
                    dataReader.Close();
                }
            }
            return version;
        }

        protected override string GetCurrentUser()
        {
            string currentUser = string.Empty;

            if (base.DoExecuteQuery(_currentUserSql, CommandBehavior.Default, null, out IDataReader dataReader).GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    if (dataReader.Read(out bool flag) == DBDriverConstants.SUCCESS && flag)
                    {
                        dataReader.GetString(0, out currentUser);
                    }
                }
                finally
                {
                    dataReader.Close();
                }
            }
            return currentUser;
        }

        /// <summary>
        /// Builds the SQL Server type collection from the driver's current parameter set, as
        /// returned by GetDBParam.
        /// </summary>
        protected override DBTypeEntityCollection CreateEntityCollection()
        {
            GetDBParam(out IDBParam dbParam);
            return new MSDBTypeEntityCollection(dbParam);
        }


        protected override CommandBehavior GetCommandBehavior(int commandBehive)
        {
            // Only an exact KeyInfo result gets SchemaOnly added, which returns key and column
            // metadata without reading rows. A combined value that merely contains KeyInfo passes
            // through unchanged, because the check is equality, not a flag test.
            CommandBehavior result = base.GetCommandBehavior(commandBehive);
            if (result == CommandBehavior.KeyInfo)
            {
                return result | CommandBehavior.SchemaOnly;
            }
            return result;
        }

        private ISQLResult ExecuteCommand(ProcedureSyntaxInfo syntaxInfo, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            // Overloads are looked up by the parsed name, and then one is chosen by matching it
            // against the parsed argument list. The rebuilt parameter list merges the parsed
            // values with that procedure's declared parameters.
            var procedures = base.GetProcedureInfo(syntaxInfo.SqlText, syntaxInfo.NameSegment);
            var procedure = base.GetMatchProcedureWithArgument(procedures, syntaxInfo.DBArgumentList);
            var inArugumentParameters = base.RebuildExecuteCommandParameter(syntaxInfo.Parameters, procedure.Parameters);
            var command = CreateExecuteCommand(syntaxInfo.NameSegment, inArugumentParameters);
            // The command runs as CommandType.StoredProcedure with the bare name. The reader,
            // return value and output list are all taken from this one execution. The affected
            // count is reported as 0.
            var reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));
            dataReader = CreateDataReader(command, reader);
            objReturn = base.CreateReturnValue(command.Parameters);
            dbOutArgumentList = base.CreateOutputParameter(command.Parameters);
            return base.Succeed(iEffectedCount: 0, sqlText: command.CommandText);
        }

        private IDbCommand CreateExecuteCommand(string strSqlText, IReadOnlyList<IParameterSchema> parameters)
        {

            var command = base.CreateDbCommand(strSqlText, CommandType.StoredProcedure);
            CreateExecuteCommandParameter(command, parameters);
            return command;
        }


        private void CreateExecuteCommandParameter(IDbCommand command, IReadOnlyList<IParameterSchema> parameters)
        {

            // Each schema parameter is resolved to its type entity by type name. The value, name
            // and direction are then assigned after CreateProcedureParameter returns, so they take
            // effect over what it set.
            foreach (var parameter in parameters)
            {
                var entity = base.GetDBTypeEntityCollection().Find(parameter.GetTypeName());
                var dbParameter = entity.CreateProcedureParameter(command, null, parameter);
                dbParameter.Value = parameter.GetDefaultValue();
                dbParameter.ParameterName = parameter.GetName();
                // The direction is a plain numeric cast, so the schema's direction codes must
                // match the ParameterDirection values.
                dbParameter.Direction = (ParameterDirection)parameter.GetDirection();
                command.Parameters.Add(dbParameter);
            }
        }

        private (bool, string) IsExecuteCommand(string sqlText)
        {
            // Only Item1 is read by callers; Item2 is always the untouched input text.
            if (sqlText.Trim().StartsWith("execute ", StringComparison.OrdinalIgnoreCase))
            {
                return (true, sqlText);
            }
            return (false, sqlText);
        }
    }
}
