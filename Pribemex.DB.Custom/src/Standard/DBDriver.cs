/*
 * Implements the driver interface for a generic ADO.NET provider. Most calls delegate to
 * base-class Do* methods, and schema objects are chosen per provider (Teradata, SQLite, MySQL) by
 * inspecting the connection. The constructor wires shared state in a fixed order: the metadata
 * type schema is built from the type entity collection, the SQL helper from that schema, the
 * config from the helper, and then the environment and the cached procedure schema. Text starting
 * with "execute " is parsed and run as a stored procedure, with a plain query as the fallback.
 * ExecuteCommand, ExecuteProcedure and ExecuteRPC catch exceptions and report them through Failed.
 */
using System;
using System.Collections.Generic;
using Pribemex.DB.Base;
using Pribemex.DB.Base.Common;
using System.Data;
using System.Data.Common;
using System.Linq;
using IDataReader = Pribemex.DB.Base.IDataReader;
// ReSharper disable ConvertIfStatementToReturnStatement

namespace Pribemex.DB.Custom.Standard
{
    internal class DBDriver : DBDriverBase, IDBDriver
    {
        /// <summary>
        /// Only used to create connection string builders in GetDBConnectionStringBuilder.
        /// </summary>
        private readonly DbProviderFactory _dbProviderFactory;
        private readonly ISQLHelper _sqlHelper;
        private readonly IPBEnvironment _pbEnvironment;
        /// <summary>
        /// Cached procedure schema returned by the protected GetProcedureSchema override; the
        /// public GetProcedureSchema creates a separate instance instead.
        /// </summary>
        private readonly IProcedureSchema _procedureSchema;
        private readonly IMetadataTypeSchema _metadataTypeSchema;

        public DBDriver(DbProviderFactory dbProviderFactory, IDbConnection connection) : base(connection)
        {
            _dbProviderFactory = dbProviderFactory;

            // Built first, because the SQL helper on the next line takes this schema.
            _metadataTypeSchema = new MetadataTypeSchema(this, GetDBTypeEntityCollection());
            // Can not change the order of the statement.
            _sqlHelper = new SQLHelper(_metadataTypeSchema, _dBParam);
            // CreateDBConfig receives _sqlHelper, so the helper must already be assigned. It also
            // inspects DbConnection to choose the SQLite config.
            _dbConfig = CreateDBConfig(_sqlHelper);
            _pbEnvironment = new PBEnvironment(DbConnection, this);
            _procedureSchema = new ProcedureSchema(DbConnection, this);
        }

        protected override DatabaseType DatabaseType => DatabaseType.Standard;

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
            // The message produced by the base class is discarded, and only its status code is
            // returned.
            return DoDisConnect(out _);
        }

        public ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            // Outputs are cleared before the try block, so callers see nulls whenever the parse or
            // the execution fails.
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;
            try
            {
                // Splits the text into a name segment and parsed parameters. The null second
                // argument means no caller-supplied argument list is used.
                var syntaxInfo = new CustomProcedureSyntaxParser(_sqlHelper, GetDBTypeEntityCollection()).Parse(strSql, null);
                return ExecuteCommand(syntaxInfo, commandBehavior, out dbOutArgumentList, out objReturn, out dataReader);
            }
            catch (Exception ex)
            {
                // Any exception from parsing or executing becomes a failed result that carries the
                // original SQL text.
                return Failed(ex, strSql);
            }
        }

        public ISQLResult ExecuteNonQuery(string strSql, IDBArgumentList dbInArgumentList)
        {
            return DoExecuteNonQuery(strSql, dbInArgumentList);
        }

        public ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList dbInArgumentList, out IDataReader dataReader)
        {
            // Only text that, after trimming, starts with lowercase "execute " takes the procedure
            // path; all other text goes straight to the plain query at the end.
            if (IsExecuteCommand(strSql))
            {
                // Output arguments and the return value are discarded here; only the reader is
                // kept.
                var executeCommandResult = ExecuteCommand(strSql, commandBehavior, out _, out _, out dataReader);
                if (executeCommandResult.GetDBCode() != DBDriverConstants.SUCCESS)
                {
                    // When the procedure-style attempt fails, the same text is run as an ordinary
                    // query, and dataReader is overwritten by this attempt.
                    var visitProcedureCommandResult = DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), dbInArgumentList, out dataReader);
                    // If the fallback also fails, the first failure is returned instead of the
                    // second. For example, two failures report the parse or procedure error, while
                    // a fallback success returns the fallback's result.
                    return visitProcedureCommandResult.GetDBCode() != DBDriverConstants.SUCCESS ? executeCommandResult : visitProcedureCommandResult;
                }
                return executeCommandResult;
            }

            return DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), dbInArgumentList, out dataReader);
        }

        public ISQLResult ExecuteProcedure(string strProName, int commandBehavior, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;
            // Starts as the bare name, so a failure while building the command still names the
            // procedure. After creation it becomes the command text, which RebuildCommand may have
            // rewritten.
            var sqlText = strProName;
            try
            {
                var dbCommand = CreateProcedureCommand(strProName, dbInArgumentList);
                sqlText = dbCommand.CommandText;
                var reader = dbCommand.ExecuteReader(GetCommandBehavior(commandBehavior));
                dataReader = CreateDataReader(dbCommand, reader);
                // The return value and output arguments are read from the command's parameters
                // after execution.
                objReturn = CreateReturnValue(dbCommand.Parameters);
                dbOutArgumentList = CreateOutputParameter(dbCommand.Parameters);
                // Reader-based calls report 0 affected rows.
                return Succeed(0, sqlText);
            }
            catch (Exception ex)
            {
                return Failed(ex, sqlText);
            }
        }

        public ISQLResult ExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn)
        {
            objReturn = null;
            dbOutArgumentList = null;
            var sqlText = strName;
            try
            {
                var dbCommand = CreateProcedureCommand(strName, dbInArgumentList);
                sqlText = dbCommand.CommandText;

                // Unlike ExecuteProcedure, no reader is produced, and the affected-row count is
                // passed into the result.
                var executedRows = dbCommand.ExecuteNonQuery();
                objReturn = CreateReturnValue(dbCommand.Parameters);
                dbOutArgumentList = CreateOutputParameter(dbCommand.Parameters);
                return Succeed(executedRows, sqlText);
            }
            catch (Exception ex)
            {
                return Failed(ex, sqlText);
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
            // A new instance is created on each call, so this check always yields SUCCESS; the
            // same holds for the other schema and manager factories that use new.
            userSchema = new UserSchema(this);
            return userSchema != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetGroupSchema(out IGroupSchema groupSchema)
        {
            groupSchema = new GroupSchema(this);
            return groupSchema != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;

        }

        public int GetEventSchema(out IEventSchema eventSchema)
        {
            eventSchema = new EventSchema(this);
            return eventSchema != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetViewSchema(out IViewSchema viewSchema)
        {
            // Teradata is tested before SQLite. Any other provider gets the generic view schema.
            if (DBDriverHelper.IsTeradataDriver(DbConnection))
                viewSchema = new Teradata.ViewSchema(DbConnection, this);
            else if (DBDriverHelper.IsMsSqliteDriver(DbConnection))
                viewSchema = new Sqlite.ViewSchema(this);
            else
                viewSchema = new ViewSchema(DbConnection, this);

            return viewSchema != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetTableSchema(out ITableSchema tableSchema)
        {
            // Tests run SQLite, then Teradata, then MySQL; the first match wins, and anything else
            // gets the generic table schema.
            if (DBDriverHelper.IsMsSqliteDriver(DbConnection))
                tableSchema = new Sqlite.TableSchema(this);
            else if (DBDriverHelper.IsTeradataDriver(DbConnection))
                tableSchema = new Teradata.TableSchema(DbConnection, this);
            else if (DBDriverHelper.IsMySqlDataDriver(DbConnection))
                tableSchema = new MySql.TableSchema(DbConnection, this);
            else
                tableSchema = new TableSchema(DbConnection, this);
            return tableSchema != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetSynonymsSchema(out ISynonymsSchema synonymsSchema)
        {
            synonymsSchema = new SynonymsSchema(this);
            return synonymsSchema != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetProcedureSchema(out IProcedureSchema procedureSchema)
        {
            // Creates a new schema object on each call rather than returning the one cached in the
            // constructor.
            procedureSchema = new ProcedureSchema(DbConnection, this);
            return procedureSchema != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
        {
            // Returns the same instance the SQL helper was built with, so callers and the helper
            // share type metadata.
            metadataTypeSchema = _metadataTypeSchema;
            return metadataTypeSchema != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetDBConfig(out IDBConfig configuration)
        {
            configuration = _dbConfig;
            return configuration != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetSQLHelper(out ISQLHelper dBHelper)
        {
            dBHelper = _sqlHelper;
            return dBHelper != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetPBEnvironment(out IPBEnvironment pBEnvironment)
        {
            pBEnvironment = _pbEnvironment;
            return pBEnvironment != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetTableManager(out ITableManager tableManager)
        {
            tableManager = new TableManager(this);
            return tableManager != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetViewManager(out IViewManager viewManager)
        {
            viewManager = new ViewManager(this);
            return viewManager != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetUserManager(out IUserManager userManager)
        {
            // No user manager is provided: the out value is null, so FAILURE is always returned.
            // The group manager and the data pipeline below behave the same way.
            userManager = null;
            return userManager != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetGroupManager(out IGroupManager groupManager)
        {
            groupManager = null;
            return groupManager != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetDBParam(out IDBParam dBParam)
        {
            return DoGetDBParam(out dBParam);
        }

        public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder)
        {
            // The base DbProviderFactory returns null here unless the provider overrides it, and a
            // null result is reported as FAILURE.
            dbConnectionStringBuilder = _dbProviderFactory.CreateConnectionStringBuilder();
            return dbConnectionStringBuilder != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
        }

        public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline)
        {
            dataPipeline = null;
            return dataPipeline != null ? DBDriverConstants.SUCCESS : DBDriverConstants.FAILURE;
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
            return DoPrepareCommand(strCommand);
        }

        protected override IDataReader CreateDataReader(IDbCommand command, System.Data.IDataReader dataReader)
        {
            // Wraps the provider reader together with the SQL helper.
            return new DataReader(command, dataReader, _sqlHelper);
        }

        protected override int GetSqlDbCode(Exception ex)
        {
            // Provider database exceptions contribute their own ErrorCode; any other exception
            // maps to FAILURE.
            return ex is DbException dbEx ? dbEx.ErrorCode : DBDriverConstants.FAILURE;
        }

        protected override IProcedureSchema GetProcedureSchema()
        {
            return _procedureSchema;
        }

        protected override string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParam)
        {
            // Server, database, user and password are ignored, and an empty string is returned.
            return string.Empty;
        }

        protected override string GetVersion()
        {
            var version = string.Empty;
            try
            {
                // A closed connection, or one that is not a DbConnection, leaves the version
                // empty.
                if (DbConnection.State == ConnectionState.Open)
                {
                    var dbConnection = DbConnection as System.Data.Common.DbConnection;
                    if (dbConnection != null)
                    {
                        // Reads the standard DataSourceInformation metadata collection and takes
                        // DataSourceProductVersion from its first DataRow.
                        var table = dbConnection.GetSchema("DataSourceInformation");
                        foreach (Object row in table.Rows)
                        {
                            var databaseRow = row as DataRow;
                            if (databaseRow != null)
                            {
                                version = table.GetCellValue<string>(databaseRow, "DataSourceProductVersion");
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }

            // The result is empty when the schema query throws or the collection has no rows,
            // because the catch swallows errors.
            return version;
        }

        protected override string GetCurrentUser()
        {
            // The current user is always reported as an empty string.
            return string.Empty;
        }

        protected override DBTypeEntityCollection CreateEntityCollection()
        {
            // The type entity collection is built from the live connection.
            return new CustomDBTypeEntityCollection(DbConnection);
        }

        /// <summary>
        /// Create procedure command.
        /// </summary>
        private IDbCommand CreateProcedureCommand(string strSqlText, IDBArgumentList argumentList)
        {
            // The command is created as a stored-procedure call. When metadata is found, typed
            // parameters are added in metadata order and functions are rewritten; otherwise
            // parameters are built directly from the argument list.
            var command = CreateDbCommand(strSqlText, CommandType.StoredProcedure);
            if (TryGetProcedureInfo(strSqlText, argumentList, out var procedureInfo))
            {
                CreateProcedureParameter(command, procedureInfo, argumentList);
                RebuildCommand(command, procedureInfo);
            }
            else CreateParameter(command, argumentList);
            return command;
        }

        /// <summary>
        /// Some database like MySQL Can not execute the stored procedure as the statement like call procedure(). and we need to rebuild it.
        /// </summary>
        private void RebuildCommand(IDbCommand command, ProcedureInfo procedureInfo)
        {
            // Only functions are rewritten, and procedures keep CommandType.StoredProcedure. For
            // example, function f with two parameters becomes "execute f (?,?)", and with none it
            // becomes "execute f".
            if (procedureInfo.RoutineType == DBObjectType.Function)
            {
                var parameterMarkers = new List<string>();
                command.CommandType = CommandType.Text;
                for (var i = 0; i < command.Parameters.Count; i++)
                {
                    parameterMarkers.Add("?");
                }

                if (command.Parameters.Count > 0)
                    command.CommandText = $"execute {command.CommandText} ({string.Join(',', parameterMarkers)})";
                else
                    command.CommandText = $"execute " + command.CommandText;
            }
        }

        private bool TryGetProcedureInfo(string strProcedureName, IDBArgumentList argumentList, out ProcedureInfo procedureInfo)
        {
            procedureInfo = null;
            try
            {
                // The name is passed as both arguments.
                var procedureInfoCollection = GetProcedureInfo(strProcedureName, strProcedureName);
                procedureInfo = GetMatchProcedureWithArgument(procedureInfoCollection, argumentList);
                // A match counts only if it has a non-blank name. A lookup that throws returns
                // false, so the caller falls back to binding the arguments as given.
                return procedureInfo != null && !string.IsNullOrWhiteSpace(procedureInfo.Name);
            }
            catch
            {
                //ignored
            }

            return false;
        }

        private void CreateProcedureParameter(IDbCommand command, ProcedureInfo procedureInfo, IDBArgumentList argumentList)
        {
            // Tracks bound values, so that one argument is never attached to two parameters.
            var usedValues = new List<IDBValue>();
            var temporaryArgumentList = ToDBValueList(argumentList);
            // A copy, so removing the return-value entry does not alter procedureInfo.Parameters.
            var temporaryParameterSchemas = procedureInfo.Parameters.ToList();
            for (var index = 0; index < temporaryParameterSchemas.Count; index++)
            {
                var entity = GetDBTypeEntityCollection().Find(temporaryParameterSchemas[index].GetTypeName());
                IDbDataParameter dbParameter = null;
                // The return-value slot gets no value, is removed from the copy, and index steps
                // back, so later parameters are matched by position without counting it. For
                // schema [ret, a, b], a is looked up at index 0 and b at index 1.
                if (temporaryParameterSchemas[index].GetDirection() == (int)System.Data.ParameterDirection.ReturnValue)
                {
                    dbParameter = entity.CreateProcedureParameter(command, null, temporaryParameterSchemas[index]);
                    temporaryParameterSchemas.Remove(temporaryParameterSchemas[index]);
                    index--;
                }
                else
                {
                    //Find the corresponding DBValue from the DBValueList by the correct order.
                    var findDBValue = FindDBValue(temporaryArgumentList, temporaryParameterSchemas[index], index);
                    if (findDBValue != null && !usedValues.Contains(findDBValue))
                    {
                        usedValues.Add(findDBValue);
                        dbParameter = entity.CreateProcedureParameter(command, findDBValue, temporaryParameterSchemas[index]);
                    }
                }

                // When no value was bound, CreateMissedParameter decides what to add; a null
                // result leaves the parameter off the command.
                dbParameter = dbParameter ?? CreateMissedParameter(command, procedureInfo.IsProcedure, temporaryParameterSchemas[index], entity, temporaryArgumentList);
                if (dbParameter != null)
                    command.Parameters.Add(dbParameter);
            }
        }

        private ISQLResult ExecuteCommand(ProcedureSyntaxInfo syntaxInfo, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            var procedureInfoCollection = GetProcedureInfo(syntaxInfo.SqlText, syntaxInfo.NameSegment);
            // A null argument list is used for matching, because the parameters come from the
            // parsed text, not from the caller.
            var procedureInfo = GetMatchProcedureWithArgument(procedureInfoCollection, null);
            // Combines the parameters parsed from the text with the procedure's metadata
            // parameters.
            var parameters = RebuildExecuteCommandParameter(syntaxInfo.Parameters, procedureInfo.Parameters);
            var command = CreateExecuteCommand(syntaxInfo.NameSegment, parameters);
            var reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));
            dataReader = CreateDataReader(command, reader);
            objReturn = CreateReturnValue(command.Parameters);
            dbOutArgumentList = CreateOutputParameter(command.Parameters);
            return Succeed(0, command.CommandText);
        }

        private IDbCommand CreateExecuteCommand(string strSqlText, IReadOnlyList<IParameterSchema> parameters)
        {
            var command = CreateDbCommand(strSqlText, CommandType.StoredProcedure);
            CreateExecuteCommandParameter(command, parameters);
            return command;
        }

        private void CreateExecuteCommandParameter(IDbCommand command, IReadOnlyList<IParameterSchema> parameters)
        {
            foreach (var parameter in parameters)
            {
                var entity = GetDBTypeEntityCollection().Find(parameter.GetTypeName());
                var dbParameter = entity.CreateProcedureParameter(command, null, parameter);
                // Value, name and direction are assigned after the entity creates the parameter,
                // so they take precedence over whatever the entity set.
                dbParameter.Value = parameter.GetDefaultValue();
                dbParameter.ParameterName = parameter.GetName();
                dbParameter.Direction = (System.Data.ParameterDirection)parameter.GetDirection();
                command.Parameters.Add(dbParameter);
            }
        }

        private bool IsExecuteCommand(string sqlText)
        {
            // The test is case-sensitive after trimming: "execute p" matches, while "EXECUTE p"
            // and "exec p" do not.
            return !string.IsNullOrWhiteSpace(sqlText) && sqlText.Trim().StartsWith("execute ");
        }

        /// <summary>
        /// Create IDBConfig
        /// </summary>
        /// <returns>
        /// IDBConfig
        /// </returns>
        private IDBConfig CreateDBConfig(ISQLHelper sqlHelper)
        {
            // SQLite connections get their own config; every other provider uses the standard one.
            if (DBDriverHelper.IsMsSqliteDriver(DbConnection))
                return new Sqlite.DBConfig(sqlHelper);
            return new DBConfig(sqlHelper);
        }
    }
}
