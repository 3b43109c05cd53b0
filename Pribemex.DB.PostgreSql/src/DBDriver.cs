/*
 * Implements the PostgreSQL back end of the driver interface on top of Npgsql, mostly by
 * forwarding public calls to Do* helpers of the shared base class and overriding its hooks for
 * connection strings, passwords, error codes and procedure calls. The constructor wires up one
 * metadata type schema, SQL helper, configuration and environment that the whole instance shares.
 * Text starting with "execute" is parsed into a procedure call and run either as a stored
 * procedure command or, for functions, as "select * from name(...)". Schema and manager objects
 * are handed out through getter methods that return SUCCESS or FAILURE codes. Parameter matching
 * overrides let functions be called with fewer arguments than their declared parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Pribemex.DB.Base;
using Pribemex.DB.Base.Common;
using Npgsql;
using IDataReader = Pribemex.DB.Base.IDataReader;

namespace Pribemex.DB.PostgreSql
{
    [DBDriver(4, "Pribemex.DB.PostgreSql")]
    public class DBDriver : DBDriverBase, IDBDriver
    {
        /// <summary>
        /// Created once in the constructor and returned by the protected GetProcedureSchema
        /// override, so the base class always works against the same instance.
        /// </summary>
        private readonly IProcedureSchema _procedureSchema;
        private ISQLHelper _sqlHelper;
        private IPBEnvironment _pbEnvironment;
        private readonly IMetadataTypeSchema _metadataTypeSchema;
        private readonly string _versionSql = "select version()";
        /// <summary>
        /// Despite the field name this asks for the session's current schema, so GetCurrentUser
        /// reports a schema name.
        /// </summary>
        private readonly string _currentUserSql = "select current_schema";
        /// <summary>
        /// Wrapped around a statement by PrepareCommand, so PostgreSQL plans the statement and
        /// reports errors without running it.
        /// </summary>
        private readonly string _queryPlanSql = "explain {0}";


        /// <summary>
        /// Order matters: the SQL helper needs the metadata type schema and the base class's
        /// parameter set, and the configuration needs the helper, so each object is built after the
        /// ones it takes.
        /// </summary>
        public DBDriver() : base(new NpgsqlConnection()) 
        {
            _metadataTypeSchema = new MetadataTypeSchema(this, GetDBTypeEntityCollection());
            _sqlHelper = new SQLHelper(_metadataTypeSchema, _dBParam);
            _dbConfig = new DBConfig(_sqlHelper);
            _pbEnvironment = new PBEnvironment(this);
            _procedureSchema = new ProcedureSchema(this);
        }

        protected override bool ThrowExceptionIfMisParameter => true;

        protected override DatabaseType DatabaseType => DatabaseType.PostgreSql;

        public int GetVersion(out string version)
        {
            return DoGetVersion(out version);
        }

        public int GetCurrentUser(out string strCurrentUser)
        {
            return DoGetCurrentUser(out strCurrentUser);
        }

        public int GetDatabaseType(out int iDatabaseType)
        {
            return DoGetDatabaseType(out iDatabaseType);
        }

        public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            return DoConnect(strSecurityConnect, dBParam, out strMessage, out iErrorCode);
        }

        public int Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            return DoConnect(strServer, strDatabase, strUserid, strPassword, dBParam, out strMessage, out iErrorCode);
        }

        public int DisConnect()
        {
            return DoDisConnect(out _);
        }

        /// <summary>
        /// All three out values start as null so callers see null rather than stale data if parsing
        /// or execution throws.
        /// </summary>
        public ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;
            try
            {
                // Parsing the text into a procedure call can throw for text it does not
                // understand; that lands in the catch below.
                var syntaxInfo = new PGSqlProcedureSyntaxParser(_sqlHelper, GetDBTypeEntityCollection()).Parse(strSql, null);
                return ExecuteCommand(syntaxInfo, commandBehavior, out dbOutArgumentList, out objReturn, out dataReader);
            }
            catch (Exception ex)
            {
                // Fallback: the original text is sent to the server as a plain query; if that
                // works its result is returned and the parse or execution error is dropped,
                // otherwise the failure reports the first exception.
                var command = DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), null, out dataReader);
                if (command.GetDBCode() == DBDriverConstants.SUCCESS) return command;
                return Failed(ex, strSql);
            }
        }

        public ISQLResult ExecuteNonQuery(string strSql, IDBArgumentList dbInArgumentList)
        {
            return DoExecuteNonQuery(strSql, dbInArgumentList);
        }

        public ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList dbInArgumentList, out IDataReader dataReader)
        {
            // Only text that begins with "execute " after trimming, in any letter case, is treated
            // as a procedure call; everything else runs as an ordinary query with the supplied
            // arguments.
            if (IsExecuteCommand(strSql).Item1)
            {
                return ExecuteCommand(strSql, commandBehavior, out _, out _, out dataReader);
            }
            return DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), dbInArgumentList, out dataReader);
        }


        public ISQLResult ExecuteProcedure(string strProName, int commandBehavior, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            return DoExecuteProcedure(strProName, GetCommandBehavior(commandBehavior), dbInArgumentList, out dbOutArgumentList, out objReturn, out dataReader);
        }

        public ISQLResult ExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn)
        {
            objReturn = null;
            dbOutArgumentList = null;
            System.Data.IDataReader dataReader = null;
            try
            {
                // Runs the name as a stored procedure with the given input arguments; any error
                // while building, executing or reading goes to the catch and becomes a failed
                // result.
                var command = (IDbCommand)CreateCommand(strName, CommandType.StoredProcedure, dbInArgumentList);

                dataReader = command.ExecuteReader();
                // The return value comes from the command's parameters if possible, otherwise from
                // the first column of the first row of the reader.
                objReturn = CreateReturnValue(dataReader, command.Parameters);
                dbOutArgumentList = CreateOutputParameter(command.Parameters);
                // RecordsAffected is -1 for statements such as a SELECT, and then the call is
                // reported as succeeding with a count of 1 instead.
                if (dataReader.RecordsAffected < 0) return Succeed(1, strName);
                return Succeed(dataReader.RecordsAffected, strName);
            }
            catch (Exception ex)
            {
                return Failed(ex, strName);
            }
            finally
            {
                // The reader is always closed here, so the out values are built before leaving the
                // try block and no reader escapes this method.
                dataReader?.Close();
            }
        }

        public int BeginTransaction()
        {
            return DoBeginTransaction(out _);
        }

        public int Commit()
        {
            return DoCommit(out _);
        }

        public int Rollback()
        {
            return DoRollback(out _);
        }

        public int GetUserSchema(out IUserSchema userSchema)
        {
            userSchema = new UserSchema(this);
            if (userSchema == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetGroupSchema(out IGroupSchema groupSchema)
        {
            groupSchema = null;
            if (groupSchema == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetEventSchema(out IEventSchema eventSchema)
        {
            eventSchema = null;
            if (eventSchema == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }


        public int GetViewSchema(out IViewSchema viewSchema)
        {
            viewSchema = new ViewSchema(this);
            if (viewSchema == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetTableSchema(out ITableSchema tableSchema)
        {
            tableSchema = new TableSchema(this);
            if (tableSchema == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetSynonymsSchema(out ISynonymsSchema synonymsSchema)
        {
            synonymsSchema = null;
            if (synonymsSchema == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetProcedureSchema(out IProcedureSchema procedureSchema)
        {
            procedureSchema = new ProcedureSchema(this);
            if (procedureSchema == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
        {
            metadataTypeSchema = _metadataTypeSchema;
            if (metadataTypeSchema == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetDBConfig(out IDBConfig configuration)
        {
            configuration = _dbConfig;
            if (configuration == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetSQLHelper(out ISQLHelper dBHelper)
        {
            dBHelper = _sqlHelper;
            if (dBHelper == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetPBEnvironment(out IPBEnvironment pBEnvironment)
        {
            pBEnvironment = _pbEnvironment;
            if (pBEnvironment == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetTableManager(out ITableManager tableManager)
        {
            tableManager = new TableManager(this);
            if (tableManager == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetViewManager(out IViewManager viewManager)
        {
            viewManager = new ViewManager(this);
            if (viewManager == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetUserManager(out IUserManager userManager)
        {
            userManager = null;
            if (userManager == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetGroupManager(out IGroupManager groupManager)
        {
            groupManager = null;
            if (groupManager == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetDBParam(out IDBParam dBParam)
        {
            return DoGetDBParam(out dBParam);
        }

        public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder)
        {
            // A fresh, empty Npgsql builder each call; nothing from the current connection is
            // copied into it.
            dbConnectionStringBuilder = new NpgsqlConnectionStringBuilder();
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// A null source driver gets the generic non-ADO pipeline; otherwise the source's database
        /// type code picks one of three dedicated pipeline classes (codes 9, 4 and 5), and any
        /// other code or a failed type lookup leaves the pipeline null and returns FAILURE.
        /// </summary>
        public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline)
        {
            dataPipeline = null;
            if (sourceDriver != null)
            {
                if (sourceDriver.GetDatabaseType(out int databaseType) == DBDriverConstants.SUCCESS)
                {
                    if (databaseType == 9) dataPipeline = new PostgreSqlToPostgreSqlDataPipeline(sourceDriver);
                    else if (databaseType == 4)
                        dataPipeline = new SqlAnywhereToPostgreSqlDataPipeline(sourceDriver);
                    else if (databaseType == 5)
                        dataPipeline = new AseToPostgreSqlDataPipeline(sourceDriver);
                }
            }
            else
            {
                dataPipeline = new NonAdoDriverToPostgreSqlDataPipeline(sourceDriver);
            }
            if (dataPipeline == null) return DBDriverConstants.FAILURE;
            return DBDriverConstants.SUCCESS;
        }

        public int GetConnectionProxy(out object connectionProxy)
        {
            return DoGetConnectionProxy(out connectionProxy);
        }

        public int SetConnectionProxy(object connectionProxy)
        {
            return DoSetConnectionProxy(connectionProxy);
        }

        public ISQLResult PrepareCommand(string strCommand)
        {
            // Only CRUD statements are checked by asking the server to explain them; any other
            // text succeeds with a count of 0 and no round trip.
            if (IsCRUDCommand(strCommand))
            {
                var preparePlanCommand = string.Format(_queryPlanSql, strCommand);
                return ExecuteNonQuery(preparePlanCommand, null);
            }
            return Succeed(0, string.Empty);
        }

        #region Protect Section


        protected override IDataReader CreateDataReader(IDbCommand command, System.Data.IDataReader dataReader)
        {
            return new DataReader(command, dataReader, _sqlHelper);
        }

        /// <summary>
        /// Npgsql exceptions give their ErrorCode; any other exception type maps to -1.
        /// </summary>
        protected override int GetSqlDbCode(Exception ex)
        {
            if(ex is NpgsqlException sqlException)
            {
                return sqlException.ErrorCode;
            }
            return -1;
        }

        protected override IProcedureSchema GetProcedureSchema()
        {
            return _procedureSchema;
        }

        /// <summary>
        /// A "host" entry in the parameters always overrides strServer, while a "database" entry is
        /// used only when strDatabase is blank.
        /// </summary>
        protected override string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParam)
        {
            if (dbParam.TryGetValue<string>("host", out string host)) strServer = host;
            if (string.IsNullOrWhiteSpace(strDatabase) && dbParam.TryGetValue<string>("database", out string database)) strDatabase = database;
            // Pooling is always switched off first; a "providerstring" entry is appended after it,
            // so for example providerstring "Timeout=30" gives "pooling=false;Timeout=30", and the
            // user, port, host and database set later on the builder take precedence over the same
            // keys in that string.
            string connectionString = "pooling=false";
            if (dbParam.TryGetValue<string>("providerstring", out string providerstring))
            {
                connectionString += ";" + providerstring;
            }
            var builder = new NpgsqlConnectionStringBuilder(connectionString);
            if (!string.IsNullOrWhiteSpace(strUserid))
            {
                builder.Username = strUserid;
                // When the security string is enabled the password is left out of the connection
                // string; it is instead supplied at open time through the callback set in
                // SetUserAndPassword.
                if (!EnableSecurityString(dbParam)) builder.Password = strPassword;
            }
            // Port is set only if present as an int; otherwise the value from the provider string
            // or the Npgsql default is kept.
            if (dbParam.TryGetValue<int>("port", out int port)) builder.Port = port;
            builder.Host = strServer;
            builder.Database = strDatabase;
            return builder.ConnectionString;
        }

        /// <summary>
        /// Only Npgsql connections get the callback; any other connection type is left untouched.
        /// </summary>
        protected override void SetUserAndPassword(IDbConnection dbConnection, string userid, IntPtr lpszPassword)
        {
            if (dbConnection is NpgsqlConnection connection)
            {
                connection.ProvidePasswordCallback = (host, port, database, user) =>
                {
                    // The password is read from unmanaged memory as a UTF-16 string each time
                    // Npgsql asks for it, so that memory must still hold the password when the
                    // connection opens; a zero pointer gives an empty password.
                    return lpszPassword == IntPtr.Zero ? string.Empty : Marshal.PtrToStringUni(lpszPassword);
                };
            }
        }

        protected override string GetVersion()
        {
            var result = string.Empty;
            // On failure the reader is not touched and an empty string is returned.
            var sqlResult = DoExecuteQuery(_versionSql, CommandBehavior.Default, null, out IDataReader dataReader);
            if (sqlResult.GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    if (dataReader.Read(out bool read) == DBDriverConstants.SUCCESS && read)
                    {
                        dataReader.GetString(0, out result);
                    }
                }
                finally
                {
                    dataReader.Close();
                }
            }
            // PostgreSQL's version() text is comma separated, so only the part before the first
            // comma is kept, e.g. "PostgreSQL X on platform, compiled by ..." becomes "PostgreSQL
            // X on platform"; an empty or blank result is returned as is.
            if (!string.IsNullOrWhiteSpace(result))
            {
                string[] strArray = result.Split(',');
                if (strArray.Length != 0) return strArray[0];
            }
            return result;
        }

        /// <summary>
        /// Same read-first-cell pattern as GetVersion, closing the reader in finally; returns an
        /// empty string when the query fails or yields no row.
        /// </summary>
        protected override string GetCurrentUser()
        {
            var strCurrentUser = string.Empty;
            var sqlResult = DoExecuteQuery(_currentUserSql, CommandBehavior.Default, null, out IDataReader dataReader);
            if (sqlResult.GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    if (dataReader.Read(out bool read) == DBDriverConstants.SUCCESS && read)
                    {
                        dataReader.GetString(0, out strCurrentUser);
                    }
                }
                finally
                {
                    dataReader.Close();
                }
            }
            return strCurrentUser;
        }

        protected override DBTypeEntityCollection CreateEntityCollection()
        {
            // The type collection is built from the driver's current parameter set, so it reflects
            // the parameters that are in place when the collection is first created.
            GetDBParam(out var dbParam);
            return new PGSqlDBTypeEntityCollection(dbParam);
        }

        protected override void ConfigProcedureCommand(IDbCommand dbCommand, ProcedureInfo procedureInfo)
        {
            // Stored procedures keep their command type; functions are rewritten as a text query
            // selecting from the function call.
            if (!procedureInfo.IsProcedure)
            {
                dbCommand.CommandType = CommandType.Text;
                var sql = new StringBuilder("select * from ");
                sql.Append(dbCommand.CommandText);
                sql.Append("(");
                var isFirst = true;
                foreach (var item in dbCommand.Parameters)
                {
                    // Output parameters are skipped because a function call in a select lists only
                    // the values passed in.
                    if (item is DbParameter parameter && parameter.Direction != ParameterDirection.Output)
                    {
                        var realName = parameter.ParameterName;
                        //to remove the parameter identifier prefix
                        if (realName.StartsWith(_sqlHelper.GetParameterIdentifier())) realName = realName.Substring(1);

                        if (!isFirst) sql.Append(", ");
                        // A parameter with no name apart from the prefix gets a generated name and
                        // is passed by position.
                        if (string.IsNullOrWhiteSpace(realName))
                        {
                            parameter.ParameterName = GenerateParameterName(dbCommand.Parameters, parameter);
                            sql.Append(parameter.ParameterName);
                        }
                        else
                        {
                            var procedureParameter = procedureInfo.Parameters.FirstOrDefault(m => realName.Equals(m.GetName()));
                            // A parameter whose schema entry does not report a defined name is
                            // passed by position; a named one, or one with no matching schema
                            // entry, uses PostgreSQL's named notation, e.g. with prefix ":"
                            // parameters ":a" and an unnamed one give "select * from fn(a=>:a,
                            // :p1)".
                            if (procedureParameter != null && !procedureParameter.DefinedName()) sql.Append(parameter.ParameterName);
                            else sql.Append(realName).Append("=>").Append(parameter.ParameterName);
                        }
                        isFirst = false;
                    }
                }
                sql.Append(")");
                dbCommand.CommandText = sql.ToString();
            }
        }

        /// <summary>
        /// PostgreSQL needs both flags together for schema reads, so KeyInfo alone or SchemaOnly
        /// alone becomes SchemaOnly | KeyInfo; other behaviors pass through.
        /// </summary>
        protected override CommandBehavior GetCommandBehavior(int commandBehive)
        {
            var behavior = base.GetCommandBehavior(commandBehive);
            if (behavior == CommandBehavior.KeyInfo || behavior == CommandBehavior.SchemaOnly) return CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo;
            return behavior;
        }

        /// <summary>
        /// For a function called with a different number of arguments than declared parameters,
        /// those with direction code 2 (the code that maps to ParameterDirection.Output) are
        /// dropped, e.g. two inputs and one output called with two arguments leaves only the two
        /// inputs.
        /// </summary>
        protected override void CreateProcedureParameter(IDbCommand command, bool isFunction, IDBArgumentList argumentList, IReadOnlyList<IParameterSchema> parameters)
        {
            var procedureParameter = parameters;
            if (isFunction && argumentList.GetCount() != parameters.Count)
            {
                procedureParameter = parameters.Where(m => m.GetDirection() != 2).ToList();
            }
            base.CreateProcedureParameter(command, isFunction, argumentList, procedureParameter);
        }

        /// <summary>
        /// When the base class creates nothing for a missing argument and the procedure parameter
        /// has a default, a parameter is built from the schema with no value supplied.
        /// </summary>
        protected override IDbDataParameter CreateMissedParameter(IDbCommand dbCommand, bool isProcedure, IParameterSchema parameter, DBTypeEntity dBType, IList<IDBValue> dbValues)
        {
            var dbParameter = base.CreateMissedParameter(dbCommand, isProcedure, parameter, dBType, dbValues);
            {
                if (dbParameter == null && isProcedure && parameter.GetDefaultValue() != null)
                {
                    dbParameter = dBType.CreateProcedureParameter(dbCommand, null, parameter);
                }
            }
            return dbParameter;
        }

        /// <summary>
        /// Starts from the parameter's position in the collection, or 0 if it is not found, and
        /// counts up until the name is free; e.g. the second parameter tries "p1" and moves to "p2"
        /// if "p1" is already taken, each with the helper's prefix.
        /// </summary>
        private string GenerateParameterName(IDataParameterCollection parameters, DbParameter currentParameter)
        {
            var index = parameters.IndexOf(currentParameter);
            if (index < 0) index = 0;

            var name = $"{_sqlHelper.GetParameterIdentifier()}p{index}";
            while (parameters.Contains(name))
            {
                index++;
                name = $"{_sqlHelper.GetParameterIdentifier()}p{index}";
            }
            return name;
        }

        protected override bool IgnoreParameter(IParameterSchema parameter)
        {
            return false;
        }

        /// <summary>
        /// When the base lookup finds nothing, the value at the same position is used only if it
        /// has no name; a named value there belongs to another parameter, so null is returned and
        /// the parameter counts as missing.
        /// </summary>
        protected override IDBValue FindDBValue(IList<IDBValue> dbValues, IParameterSchema dbParameter, int dbParameterIndex)
        {
            var dbValue = base.FindDBValue(dbValues, dbParameter, dbParameterIndex);
            if (dbValue == null && dbParameterIndex < dbValues.Count)
            {
                dbValue = dbValues[dbParameterIndex];
                if (!string.IsNullOrWhiteSpace(dbValue.GetName())) return null;        //must be a absence value
            }
            return dbValue;
        }

        protected override IParameterReader CreateParameterReader(IDataParameter parameter)
        {
            return new Pribemex.DB.PostgreSql.ParameterReader(parameter);
        }

        #endregion


        #region Private Section


        /// <summary>
        /// The reader is handed to the caller open and is not closed here; the result always
        /// reports a count of 0 along with the final command text.
        /// </summary>
        private ISQLResult ExecuteCommand(ProcedureSyntaxInfo syntaxInfo, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            var command = CreateExecuteCommand(syntaxInfo);
            var reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));
            dataReader = CreateDataReader(command, reader);
            objReturn = CreateReturnValue(command.Parameters);
            dbOutArgumentList = CreateOutputParameter(command.Parameters);
            return Succeed(0, command.CommandText);
        }

        /// <summary>
        /// Create a execute command.
        /// A function is executed as 'select * from name(...)', a procedure as a stored procedure command.
        /// </summary>
        /// <param name="syntaxInfo"></param>
        /// <returns></returns>
        private IDbCommand CreateExecuteCommand(ProcedureSyntaxInfo syntaxInfo)
        {
            // Overloads are resolved by the name and the parsed argument list, so the chosen entry
            // decides both the command type and the parameter list.
            var procedureInfos = GetProcedureInfo(syntaxInfo.SqlText, syntaxInfo.NameSegment);
            var procedureInfo = GetMatchProcedureWithArgument(procedureInfos, syntaxInfo.DBArgumentList);

            var parameters = procedureInfo.Parameters;
            // Same rule as CreateProcedureParameter: for a function whose declared parameter count
            // differs from the call's, output parameters are dropped before matching.
            if (!procedureInfo.IsProcedure && parameters.Count != syntaxInfo.Parameters.Count)
            {
                parameters = procedureInfo.Parameters.Where(m => m.GetDirection() != 2).ToList();
            }
            var executeParameters = RebuildExecuteCommandParameter(syntaxInfo.Parameters, parameters);

            var commandType = procedureInfo.IsProcedure ? CommandType.StoredProcedure : CommandType.Text;
            var commandObject = CreateDbCommand(syntaxInfo.NameSegment, commandType);
            CreateExecuteCommandParameter(commandObject, executeParameters, parameters);
            // Function text is built only from non-output parameter names in collection order,
            // e.g. name "fn" with inputs ":a" and ":b" gives "select * from fn(:a,:b)", and with
            // no parameters "select * from fn()".
            if (!procedureInfo.IsProcedure)
            {
                if (commandObject.Parameters.Count > 0)
                {
                    var pams = new List<string>();
                    foreach (DbParameter item in commandObject.Parameters)
                    {
                        if (item.Direction != ParameterDirection.Output) pams.Add(item.ParameterName);
                    }
                    commandObject.CommandText = $"select * from {syntaxInfo.NameSegment}({string.Join<string>(',', pams)})";
                }
                else
                {
                    commandObject.CommandText = "select * from " + syntaxInfo.NameSegment + "()";
                }
            }
            return commandObject;
        }

        private void CreateExecuteCommandParameter(IDbCommand command, IReadOnlyList<IParameterSchema> parameters, IReadOnlyList<IParameterSchema> dbParameters)
        {
            // Works on a copy of the schema list; each entry is replaced by the call-side
            // parameter with the same name (compared exactly, case included) so its value is used,
            // and unmatched entries keep the schema default.
            var executeParamters = dbParameters.ToList();
            for (int i = 0; i < executeParamters.Count; i++)
            {
                var parameter = parameters.FirstOrDefault(m => m.GetName().Equals(executeParamters[i].GetName()));
                if (parameter != null) executeParamters[i] = parameter;
            }

            foreach (IParameterSchema schema in executeParamters)
            {
                // The value for each parameter is its entry's default value, named after the
                // parameter, and the direction code is cast straight to ParameterDirection.
                var dbtype = GetDBTypeEntityCollection().Find(schema.GetTypeName());
                var value = new DBValue();
                value.SetValue(schema.GetDefaultValue());
                value.InitName(schema.GetName());
                var parameter = dbtype.CreateProcedureParameter(command, value, schema);
                parameter.Direction = (ParameterDirection)(int)schema.GetDirection();
                command.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Only "execute " with a trailing space counts, so "executeproc" or a bare "execute" does
        /// not match; the text is returned unchanged in both cases.
        /// </summary>
        private (bool, string) IsExecuteCommand(string sqlText)
        {
            if (sqlText.Trim().StartsWith("execute ", StringComparison.OrdinalIgnoreCase))
            {
                return (true, sqlText);
            }
            return (false, sqlText);
        }

        private IDBValue CreateReturnValue(System.Data.IDataReader reader, IDataParameterCollection parameters)
        {
            var returnValue = CreateReturnValue(parameters);
            // If the parameters hold no return value, the first column of the first row becomes
            // the return value; this reads the reader forward one row.
            if(returnValue == null && reader.FieldCount > 0 && reader.Read())
            {
                returnValue = new DBValue();
                returnValue.SetValue(reader.GetValue(0));
            }
            return returnValue;
        }

        #endregion
    }
}
