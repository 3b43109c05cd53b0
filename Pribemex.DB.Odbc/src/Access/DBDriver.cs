/*
 * Runs statements and stored procedures over an ODBC connection passed in at construction and
 * hands out schema and helper objects for it. Connect only records parameters and never opens
 * anything. A procedure call looks up the procedure's metadata, builds command parameters from it
 * matched to the caller's arguments, and rewrites the command text into the ODBC call escape, such
 * as "{? = CALL p (?,?)}". It then executes the command and reads the return value and output
 * arguments back from the parameters. The constructor creates the type schema, then the SQL helper
 * from it, then the config from the helper, and that chain must keep its order. Accessors return
 * instances made in the constructor, a new object on each call, or null with FAILURE.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using Pribemex.DB.Base;
using Pribemex.DB.Base.Common;
using Pribemex.DB.Odbc.Standard;
using IDataReader = Pribemex.DB.Base.IDataReader;
using PBEnvironment = Pribemex.DB.Custom.Standard.PBEnvironment;
using ProcedureSchema = Pribemex.DB.Custom.Standard.ProcedureSchema;

namespace Pribemex.DB.Odbc.Access
{
    internal partial class DBDriver : DBDriverBase, IDBDriver
    {
        /// <summary>
        /// Created once in the constructor and shared for the driver's lifetime; _dbConfig and
        /// _dBParam used alongside them are declared outside this class.
        /// </summary>
        private readonly ISQLHelper _sqlHelper;
        private readonly IPBEnvironment _pbEnvironment;
        private readonly IProcedureSchema _procedureSchema;
        private readonly IMetadataTypeSchema _metadataTypeSchema;

        /// <summary>
        /// Order matters: the metadata schema needs the type collection, the SQL helper needs that
        /// schema and _dBParam, and DBConfig needs the helper; reordering would pass null into a
        /// constructor.
        /// </summary>
        public DBDriver(IDbConnection dbConnection) : base(dbConnection)
        {
            _metadataTypeSchema = new Standard.MetadataTypeSchema(this, GetDBTypeEntityCollection());
            _sqlHelper = new SQLHelper(_metadataTypeSchema, _dBParam);
            _dbConfig = new DBConfig(_sqlHelper);
            _pbEnvironment = new PBEnvironment(dbConnection, this);
            _procedureSchema = new ProcedureSchema(dbConnection, this);
        }

        protected override DatabaseType DatabaseType => DatabaseType.Odbc;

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

        /// <summary>
        /// Does not open or check any connection and ignores strSecurityConnect; it only merges
        /// dBParam into the stored parameters and always reports SUCCESS with error code 0 and an
        /// empty message.
        /// </summary>
        public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            iErrorCode = 0;
            strMessage = string.Empty;
            _dBParam.Update(dBParam);
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Server, database, user and password are ignored, consistent with BuildConnectionString
        /// returning an empty string; only dBParam is merged.
        /// </summary>
        public int Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            iErrorCode = 0;
            strMessage = string.Empty;
            _dBParam.Update(dBParam);
            return DBDriverConstants.SUCCESS;
        }

        public int DisConnect()
        {
            return DoDisConnect(out _);
        }

        /// <summary>
        /// Parses strSql as procedure-call syntax into a name segment and parameters, then runs it
        /// via the private overload. Any exception from parsing or execution becomes a failed
        /// result carrying the original text, with all outputs left null.
        /// </summary>
        public ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;

            try
            {
                var syntaxInfo = new OdbcProcedureSyntaxParser(_sqlHelper, GetDBTypeEntityCollection()).Parse(strSql, null);
                return ExecuteCommand(syntaxInfo, commandBehavior, out dbOutArgumentList, out objReturn, out dataReader);
            }
            catch (Exception ex)
            {
                return Failed(ex, strSql);
            }
        }

        public ISQLResult ExecuteNonQuery(string strSql, IDBArgumentList dbInArgumentList)
        {
            return DoExecuteNonQuery(strSql, dbInArgumentList);
        }

        /// <summary>
        /// The integer behaviour is converted to CommandBehavior by the base class before the base
        /// query routine runs.
        /// </summary>
        public ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList dbInArgumentList, out IDataReader dataReader)
        {
            return DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), dbInArgumentList, out dataReader);
        }

        /// <summary>
        /// sqlText starts as the bare name so that a failure while the command is being built
        /// reports the name; once the command exists, failures report the rewritten CALL text.
        /// </summary>
        public ISQLResult ExecuteProcedure(string strProName, int commandBehavior, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;
            string sqlText = strProName;

            try
            {
                var command = CreateProcedureCommand(strProName, dbInArgumentList);
                sqlText = command.CommandText;

                // Return and output values are collected right after ExecuteReader, while the
                // reader is still open and being handed to the caller.
                var dr = command.ExecuteReader(GetCommandBehavior(commandBehavior));
                dataReader = CreateDataReader(command, dr);
                objReturn = CreateReturnValue(command.Parameters);
                dbOutArgumentList = CreateOutputParameter(command.Parameters);
                // Reader-based paths report 0 as the count; only ExecuteRPC reports the
                // ExecuteNonQuery result.
                return Succeed(0, sqlText);
            }
            catch (Exception ex)
            {
                return Failed(ex, sqlText);
            }
        }

        /// <summary>
        /// Same parameter building as ExecuteProcedure, but executed with ExecuteNonQuery, so no
        /// reader is returned and the affected-row count is passed to Succeed.
        /// </summary>
        public ISQLResult ExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn)
        {
            objReturn = null;
            dbOutArgumentList = null;
            string sqlText = strName;

            try
            {
                var command = CreateProcedureCommand(strName, dbInArgumentList);
                sqlText = command.CommandText;

                int result = command.ExecuteNonQuery();
                objReturn = CreateReturnValue(command.Parameters);
                dbOutArgumentList = CreateOutputParameter(command.Parameters);
                return Succeed(result, sqlText);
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

        /// <summary>
        /// A new schema object is created on each call, so separate callers never share one
        /// instance; the group, event, view, table and synonym accessors work the same way.
        /// </summary>
        public int GetUserSchema(out IUserSchema userSchema)
        {
            userSchema = new Standard.UserSchema(this);

            if (userSchema is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        public int GetGroupSchema(out IGroupSchema groupSchema)
        {
            groupSchema = new Standard.GroupSchema(this);

            if (groupSchema is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }



        public int GetEventSchema(out IEventSchema eventSchema)
        {
            eventSchema = new Standard.EventSchema(this);

            if (eventSchema is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        public int GetViewSchema(out IViewSchema viewSchema)
        {
            viewSchema = new Standard.ViewSchema(DbConnection, this);

            if (viewSchema is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        public int GetTableSchema(out ITableSchema tableSchema)
        {
            tableSchema = new Standard.TableSchema(DbConnection, this);

            if (tableSchema is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        public int GetSynonymsSchema(out ISynonymsSchema synonymsSchema)
        {
            synonymsSchema = new Standard.SynonymsSchema(this);

            if (synonymsSchema is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Returns a fresh ProcedureSchema each time, whereas the protected GetProcedureSchema
        /// override returns the one built in the constructor.
        /// </summary>
        public int GetProcedureSchema(out IProcedureSchema procedureSchema)
        {
            procedureSchema = new ProcedureSchema(DbConnection, this);

            if (procedureSchema is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Returns the instance shared with the SQL helper; FAILURE only if the constructor left it
        /// null. The config, helper and environment accessors follow the same pattern.
        /// </summary>
        public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
        {
            metadataTypeSchema = _metadataTypeSchema;

            if (metadataTypeSchema is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        public int GetDBConfig(out IDBConfig configuration)
        {
            configuration = _dbConfig;

            if (configuration is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        public int GetSQLHelper(out ISQLHelper dBHelper)
        {
            dBHelper = _sqlHelper;

            if (dBHelper is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        public int GetPBEnvironment(out IPBEnvironment pBEnvironment)
        {
            pBEnvironment = _pbEnvironment;

            if (pBEnvironment is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// No table manager is provided: the out value is always null and the result is always
        /// FAILURE, as with the user and group managers.
        /// </summary>
        public int GetTableManager(out ITableManager tableManager)
        {
            tableManager = null;

            if (tableManager is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        public int GetViewManager(out IViewManager viewManager)
        {
            // Unlike the other managers, a view manager is created, which matches DBConfig
            // reporting IsCreateView as true.
            viewManager = new Standard.ViewManager(this);

            if (viewManager is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        public int GetUserManager(out IUserManager userManager)
        {
            userManager = null;

            if (userManager is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        public int GetGroupManager(out IGroupManager groupManager)
        {
            groupManager = null;

            if (groupManager is null)
                return DBDriverConstants.FAILURE;

            return DBDriverConstants.SUCCESS;
        }

        public int GetDBParam(out IDBParam dBParam)
        {
            return DoGetDBParam(out dBParam);
        }

        public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder)
        {
            // A new, empty builder on each call; nothing from the current connection or parameters
            // is copied into it.
            dbConnectionStringBuilder = new OdbcConnectionStringBuilder();

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Data pipelines are not offered by this driver: always null and FAILURE regardless of the
        /// source driver.
        /// </summary>
        public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline)
        {
            dataPipeline = null;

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

        public ISQLResult PrepareCommand(string strCommand)
        {
            return DoPrepareCommand(strCommand);
        }

        protected override IDataReader CreateDataReader(IDbCommand command, System.Data.IDataReader dataReader)
        {
            return new Standard.DataReader(command, dataReader, _sqlHelper);
        }

        protected override int GetSqlDbCode(Exception ex)
        {
            // Returns the provider's native error, else its ErrorCode, for database exceptions;
            // every other exception maps to the generic FAILURE code.
            if (Pribemex.DB.Odbc.DBDriver.TryGetNativeError(ex, out int nativeError))
                return nativeError;
            // Reached only when the shared ODBC native-error lookup finds nothing, so a native
            // code always wins over ErrorCode.
            if (ex is DbException dbEx)
                return dbEx.ErrorCode;

            return DBDriverConstants.FAILURE;
        }

        protected override IProcedureSchema GetProcedureSchema()
        {
            return _procedureSchema;
        }

        /// <summary>
        /// Empty because the connection comes ready-made from the constructor and Connect never
        /// builds one.
        /// </summary>
        protected override string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParam)
        {
            return string.Empty;
        }

        /// <summary>
        /// Reads DataSourceProductVersion from the first row of the DataSourceInformation schema
        /// collection. It returns an empty string when the connection is closed, is not a
        /// DbConnection, has no rows, or throws, because every exception is swallowed.
        /// </summary>
        protected override string GetVersion()
        {
            string version = string.Empty;

            try
            {
                if (DbConnection.State == ConnectionState.Open)
                {
                    if (DbConnection is DbConnection dbConnection)
                    {
                        var schema = dbConnection.GetSchema("DataSourceInformation");

                        // The rows are enumerated as object and the loop breaks after the first
                        // DataRow, so only one row is ever read.
                        foreach (object row in schema.Rows)
                        {
                            if (row is DataRow dataRow)
                            {
                                version = schema.GetCellValue<string>(dataRow, "DataSourceProductVersion");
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
        /// No user lookup is performed; the current user is always reported as empty.
        /// </summary>
        protected override string GetCurrentUser()
        {
            return string.Empty;
        }

        /// <summary>
        /// The type collection is built from the live connection and backs every type lookup and
        /// parameter creation in this class.
        /// </summary>
        protected override DBTypeEntityCollection CreateEntityCollection()
        {
            return new OdbcDBTypeEntityCollection(DbConnection);
        }

        /// <summary>
        /// Parameters must be added before the text is rebuilt, since the number of "?"
        /// placeholders is counted from command.Parameters.
        /// </summary>
        private IDbCommand CreateProcedureCommand(string strSqlText, IDBArgumentList argumentList)
        {
            var command = CreateDbCommand(strSqlText, CommandType.StoredProcedure);
            CreateProcedureParameter(command, strSqlText, argumentList);

            command.CommandText = RebuildProcedureCommandText(strSqlText, command.Parameters);

            return command;
        }

        /// <summary>
        /// Builds parameters in the order the procedure's metadata lists them, choosing the
        /// overload that matches the caller's arguments. Return-value entries are removed from the
        /// list once handled, so the index given to FindDBValue counts only real arguments. For
        /// example, with [RETURN, a, b], RETURN is handled at i=0 and removed, then a is looked up
        /// with index 0 and b with index 1.
        /// </summary>
        private void CreateProcedureParameter(IDbCommand command, string strProcedureName, IDBArgumentList argumentList)
        {
            var commandValueList = new List<IDBValue>();
            var argumentValueList = ToDBValueList(argumentList);

            var procedureInfos = GetProcedureInfo(strProcedureName, strProcedureName);
            var procedureInfo = GetMatchProcedureWithArgument(procedureInfos, argumentList);
            var parameterInfos = procedureInfo.Parameters.ToList();
            for (int i = 0; i < parameterInfos.Count; i++) //Use for to support remove item in it.
            {
                var dbType = GetDBTypeEntityCollection().Find(parameterInfos[i].GetTypeName());
                IDbDataParameter parameter = null;

                if (parameterInfos[i].GetDirection() == (int)ParameterDirection.ReturnValue)
                {
                    parameter = dbType.CreateProcedureParameter(command, null, parameterInfos[i]);

                    parameterInfos.Remove(parameterInfos[i]);
                    i--;
                }
                else
                {
                    // The Contains check stops one argument value from being bound to two
                    // parameters; a repeat falls through to CreateMissedParameter.
                    var dbValue = FindDBValue(argumentValueList, parameterInfos[i], i);
                    if (dbValue != null && !commandValueList.Contains(dbValue))
                    {
                        commandValueList.Add(dbValue);
                        parameter = dbType.CreateProcedureParameter(command, dbValue, parameterInfos[i]);
                    }
                }

                if (parameter is null)
                {
                    // Parameters with no usable argument are delegated; when this also yields null
                    // nothing is added, which shortens the placeholder list accordingly.
                    parameter = CreateMissedParameter(command, procedureInfo.IsProcedure, parameterInfos[i], dbType, argumentValueList);
                }

                if (parameter != null)
                    command.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Create and execute command from parsed procedure syntax.
        /// </summary>
        private ISQLResult ExecuteCommand(ProcedureSyntaxInfo syntaxInfo, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;
            // Metadata lookup and parameter merging sit outside the try, so their exceptions reach
            // the public ExecuteCommand's catch, which reports the original strSql.
            var procedureInfos = GetProcedureInfo(syntaxInfo.SqlText, syntaxInfo.NameSegment);
            // Matching is done without caller arguments, since parsed statement parameters are
            // merged with the schema in the next step.
            var procedureInfo = GetMatchProcedureWithArgument(procedureInfos, null);
            var parameters = RebuildExecuteCommandParameter(syntaxInfo.Parameters, procedureInfo.Parameters);

            string sqlText = syntaxInfo.SqlText;

            try
            {
                var command = CreateExecuteCommand(syntaxInfo.NameSegment, parameters);
                sqlText = command.CommandText;

                var dr = command.ExecuteReader(GetCommandBehavior(commandBehavior));
                dataReader = CreateDataReader(command, dr);
                objReturn = CreateReturnValue(command.Parameters);
                dbOutArgumentList = CreateOutputParameter(command.Parameters);
                return Succeed(0, sqlText);
            }
            catch (Exception ex)
            {
                return Failed(ex, sqlText);
            }
        }

        private IDbCommand CreateExecuteCommand(string strSqlText, IReadOnlyList<IParameterSchema> parameters)
        {
            var command = CreateDbCommand(strSqlText, CommandType.StoredProcedure);
            CreateExecuteCommandParameter(command, parameters);

            command.CommandText = RebuildProcedureCommandText(strSqlText, command.Parameters);

            return command;
        }

        /// <summary>
        /// Every schema parameter becomes a command parameter, including return values, carrying
        /// the schema's default value, name and direction. The integer direction is cast straight
        /// to ParameterDirection, so it must use that enum's values (Input 1, Output 2, InputOutput
        /// 3, ReturnValue 6).
        /// </summary>
        private void CreateExecuteCommandParameter(IDbCommand command, IReadOnlyList<IParameterSchema> parameters)
        {
            foreach (var parameter in parameters)
            {
                var dbType = GetDBTypeEntityCollection().Find(parameter.GetTypeName());
                var commandParameter = dbType.CreateProcedureParameter(command, null, parameter);
                commandParameter.Value = parameter.GetDefaultValue();
                commandParameter.ParameterName = parameter.GetName();
                commandParameter.Direction = (ParameterDirection)parameter.GetDirection();

                command.Parameters.Add(commandParameter);
            }
        }

        /// <summary>
        /// Make sql statement compatible with ODBC driver.
        /// </summary>
        private string RebuildProcedureCommandText(string sqlText, IDataParameterCollection parameters)
        {
            // Worked example for procedure p with [ReturnValue, Input, Output]: "CALL p" becomes
            // "? = CALL p", then "? = CALL p (?,?)", and finally "{? = CALL p (?,?)}". With no
            // parameters the result is "{CALL p}".
            string sqlStatement = "CALL " + sqlText;
            var placeHolders = new List<string>();
            foreach (var parameter in parameters)
            {
                // Entries that are not IDbDataParameter get no placeholder at all.
                if (parameter is IDbDataParameter dataParameter)
                {
                    if (dataParameter.Direction == ParameterDirection.ReturnValue)
                    {
                        // Each return-value parameter prepends its own "? = " marker, while all
                        // other directions add one "?" inside the argument list.
                        sqlStatement = "? = " + sqlStatement;
                    }
                    else
                    {
                        placeHolders.Add("?");
                    }
                }
            }

            if (placeHolders.Count > 0)
                sqlStatement += " (" + string.Join(',', placeHolders) + ")";

            return "{" + sqlStatement + "}";
        }
    }
}
