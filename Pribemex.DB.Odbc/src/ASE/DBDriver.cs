/*
 * Implements IDBDriver for ODBC on top of DBDriverBase. The constructor builds a fixed chain: type
 * schema, then SQL helper, then config, along with an environment object and a procedure schema.
 * Connect only merges parameters into the inherited _dBParam. Plain queries and non-queries go
 * through base helpers. Procedure, RPC and raw-command calls build a stored-procedure command
 * whose parameters are matched against procedure metadata. The command text is then rewritten into
 * ODBC call-escape form. Results pass through Succeed or Failed, and error codes come from
 * GetSqlDbCode. Several schema and manager getters report FAILURE with a null result.
 */
namespace Pribemex.DB.Odbc.ASE
{
    using Pribemex.DB.Base;
    using Pribemex.DB.Base.Common;
    using Pribemex.DB.Odbc.Standard;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.Odbc;
    using System.Linq;
    using IDataReader = Pribemex.DB.Base.IDataReader;

    class DBDriver : DBDriverBase, IDBDriver
    {
        private readonly ISQLHelper _sqlHelper;
        private readonly IPBEnvironment _pbEnvironment;
        private readonly IProcedureSchema _procedureSchema;
        private readonly IMetadataTypeSchema _metadataTypeSchema;
        /// <summary>
        /// Read by GetCurrentUser, which takes the first column of the first row returned.
        /// </summary>
        private readonly string _currentUserSql = "select user_name()";
        private readonly string _queryPlanSql  = "\r\nset showplan on\r\nset noexec on\r\n{0}\r\nset showplan off\r\nset noexec off";

        /// <summary>
        /// Order matters. The SQL helper needs the metadata type schema, and DBConfig reads the
        /// helper, so each must exist before the next. The helper receives the inherited _dBParam,
        /// the same field Connect later calls Update on rather than replacing.
        /// </summary>
        public DBDriver(IDbConnection dbConnection) : base(dbConnection)
        {

            _metadataTypeSchema = new MetadataTypeSchema(this, GetDBTypeEntityCollection());
            _sqlHelper = new SQLHelper(_metadataTypeSchema, _dBParam);
            _dbConfig = new DBConfig(_sqlHelper);
            _pbEnvironment = new PBEnvironment(this);
            _procedureSchema = new ProcedureSchema(this);

        }

        /// <summary>
        /// Tells the base class which database type this driver reports.
        /// </summary>
        protected override DatabaseType DatabaseType => DatabaseType.OdbcAse;
        #region Connect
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
        /// Opens nothing and builds no connection string; the security string is ignored. It only
        /// merges dBParam into _dBParam and always returns SUCCESS with an empty message and a zero
        /// error code.
        /// </summary>
        public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            iErrorCode = 0;
            strMessage = string.Empty;
            _dBParam.Update(dBParam);

            return DBDriverConstants.SUCCESS;

        }

        /// <summary>
        /// Server, database, user and password are ignored here, just as BuildConnectionString
        /// returns an empty string. Only dBParam is merged.
        /// </summary>
        public int Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            iErrorCode = 0;
            strMessage = string.Empty;

            _dBParam.Update(dBParam);
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// The message from DoDisConnect is discarded; only its status code is returned.
        /// </summary>
        public int DisConnect()
        {
            return DoDisConnect(out _);
        }


        #endregion

        #region Basic SQL
        /// <summary>
        /// Parses the raw SQL with OdbcProcedureSyntaxParser into a procedure name segment and
        /// parsed parameters, then runs it through the private overload. An exception from parsing,
        /// or from the overload's metadata lookup outside its own try, is turned into a Failed
        /// result that carries the original SQL.
        /// </summary>
        public ISQLResult ExecuteCommand(
            string strSql,
            int commandBehavior,
            out IDBArgumentList dbOutArgumentList,
            out IDBValue objReturn,
            out IDataReader dataReader)
        {
            // The outputs are set to null first so that every failure path returns them as null.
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

        public ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList dbInArgumentList, out IDataReader dataReader)
        {
            // The integer behaviour goes through the override of GetCommandBehavior, so a
            // schema-only request runs as a default one.
            return DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), dbInArgumentList, out dataReader);
        }

        public ISQLResult ExecuteProcedure(
            string strProName,
            int commandBehavior,
            IDBArgumentList dbInArgumentList,
            out IDBArgumentList dbOutArgumentList,
            out IDBValue objReturn,
            out IDataReader dataReader)
        {
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;
            // Starts as the procedure name so a failure while building the command still reports
            // something. Once the command exists, it reports the rewritten call text instead.
            var sqlText = strProName;
            try
            {
                var cmd = CreateProcedureCommand(strProName, dbInArgumentList);
                sqlText = cmd.CommandText;
                var reader = cmd.ExecuteReader(GetCommandBehavior(commandBehavior));

                // The return value and output arguments are read from cmd.Parameters after the
                // reader has been created.
                dataReader = CreateDataReader(cmd, reader);
                objReturn = CreateReturnValue(cmd.Parameters);

                dbOutArgumentList = CreateOutputParameter(cmd.Parameters);

                // The affected-row count is reported as 0 because a reader, not a count, is the
                // result here.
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
            // Unlike ExecuteProcedure, this starts empty, so a failure while building the command
            // reports an empty SQL text.
            var sqlText = string.Empty;
            try
            {
                var cmd = CreateProcedureCommand(strName, dbInArgumentList);
                sqlText = cmd.CommandText;
                var result = cmd.ExecuteNonQuery();

                objReturn = CreateReturnValue(cmd.Parameters);
                dbOutArgumentList = CreateOutputParameter(cmd.Parameters);

                // The count returned by ExecuteNonQuery is passed on as the result count.
                return Succeed(result, sqlText);
            }
            catch (Exception ex)
            {
                return Failed(ex, sqlText);
            }

        }

        #endregion

        #region Transaction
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

        #endregion

        #region Schema
        /// <summary>
        /// Not supported. The out value is set to null, so the check that follows always fails and
        /// FAILURE is returned. The group, event and synonym schemas, the user and group managers,
        /// and GetDataPipeLine work the same way.
        /// </summary>
        public int GetUserSchema(out IUserSchema userSchema)
        {
            userSchema = null;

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

        /// <summary>
        /// A new ViewSchema is built on every call. The null check never fires, so this always
        /// returns SUCCESS; the table schema and the managers below behave alike.
        /// </summary>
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
            synonymsSchema = null;

            if (synonymsSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Returns a fresh ProcedureSchema, not the cached _procedureSchema that the protected
        /// GetProcedureSchema override hands to the base class.
        /// </summary>
        public int GetProcedureSchema(out IProcedureSchema procedureSchema)
        {
            procedureSchema = new ProcedureSchema(this);

            if (procedureSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Returns the single instance built in the constructor, which the SQL helper also uses.
        /// </summary>
        public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
        {
            metadataTypeSchema = _metadataTypeSchema;

            if (metadataTypeSchema == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        #endregion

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

        #region Manager

        public int GetTableManager(out ITableManager tableManager)
        {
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

        #endregion

        public int GetDBParam(out IDBParam dBParam)
        {
            return DoGetDBParam(out dBParam);
        }

        /// <summary>
        /// Returns a new, empty OdbcConnectionStringBuilder each time; it is not filled from
        /// _dBParam.
        /// </summary>
        public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder)
        {
            dbConnectionStringBuilder = new OdbcConnectionStringBuilder();
            return DBDriverConstants.SUCCESS;
        }

        public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline)
        {
            dataPipeline = null;

            if (dataPipeline == null)
            {
                return DBDriverConstants.FAILURE;
            }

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

        /// <summary>
        /// Does not contact the database. It always reports SUCCESS and echoes the command text
        /// back.
        /// </summary>
        public ISQLResult PrepareCommand(string strCommand)
        {
            return new SQLResultBase(DBDriverConstants.SUCCESS, 0, strCommand, string.Empty);
        }

        /// <summary>
        /// Wraps the shared Standard.DataReader, which receives the SQL helper, in this namespace's
        /// DataReader type before returning it to callers.
        /// </summary>
        protected override IDataReader CreateDataReader(IDbCommand command, System.Data.IDataReader dataReader)
        {
            return new DataReader(new Standard.DataReader(command, dataReader, _sqlHelper));
        }

        /// <summary>
        /// Tries the ODBC native error first through Pribemex.DB.Odbc.DBDriver.TryGetNativeError,
        /// then DbException.ErrorCode, and finally falls back to FAILURE for any other exception.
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

        protected override string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParam)
        {
            return string.Empty;
        }

        /// <summary>
        /// Works only on an open connection that is a DbConnection. It reads
        /// DataSourceProductVersion from the first DataRow of the DataSourceInformation schema. Any
        /// exception is swallowed, so the caller gets an empty string instead of an error.
        /// </summary>
        protected override string GetVersion()
        {
            var version = string.Empty;
            try
            {
                if (DbConnection.State == ConnectionState.Open)
                {
                    if (DbConnection is DbConnection dbConnection)
                    {
                        var dataSourceInformation = dbConnection.GetSchema("DataSourceInformation");
                        foreach (var item in dataSourceInformation.Rows)
                        {
                            if (item is DataRow dataRow)
                            {
                                version = dataSourceInformation.GetCellValue<string>(dataRow, "DataSourceProductVersion");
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
            var result = string.Empty;

            // Returns an empty string if the query fails or returns no rows. The reader is closed
            // in finally only when the query succeeded, since only then does a reader exist.
            if (DoExecuteQuery(_currentUserSql, CommandBehavior.Default, null, out var dataReader).GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    if (dataReader.Read(out var hasDataRow) == DBDriverConstants.SUCCESS && hasDataRow)
                    {
                        dataReader.GetString(0, out result);
                    }
                }
                finally
                {
                    dataReader.Close();
                }
            }

            return result;
        }

        protected override DBTypeEntityCollection CreateEntityCollection()
        {
            return new ASEDBTypeEntityCollection();
        }

        /// <summary>
        /// Parameters must be added before the text is rebuilt, because RebuildProcedureCommandText
        /// counts them to place the "?" markers.
        /// </summary>
        private IDbCommand CreateProcedureCommand(string strSqlText, IDBArgumentList argumentList)
        {
            var cmd = CreateDbCommand(strSqlText, CommandType.StoredProcedure);

            CreateProcedureParameter(cmd, strSqlText, argumentList);

            cmd.CommandText = RebuildProcedureCommandText(strSqlText, cmd.Parameters);

            return cmd;
        }

        /// <summary>
        /// Looks up metadata for the procedure name and picks the overload that matches the
        /// caller's arguments. It then walks that overload's parameter schemas in order, binding
        /// each one to a caller value, a return-value slot, or whatever CreateMissedParameter
        /// supplies.
        /// </summary>
        private void CreateProcedureParameter(IDbCommand command, string strProcedureName, IDBArgumentList argumentList)
        {
            var dBValueList = new List<IDBValue>();

            var dbValues = ToDBValueList(argumentList);
            var procedureInfos = GetProcedureInfo(strProcedureName, strProcedureName);
            var procedureInfo = GetMatchProcedureWithArgument(procedureInfos, argumentList);
            var parameterSchemas = procedureInfo.Parameters.ToList();

            for (int i = 0; i < parameterSchemas.Count; i++)
            {
                var dbTypeEntity = GetDBTypeEntityCollection().Find(parameterSchemas[i].GetTypeName());

                IDbDataParameter parameter = null;
                // A return-value schema is bound with no value and then removed from the list. The
                // i-- stops the next schema from being skipped. It also keeps i equal to the
                // argument position: with [RETURN, @a, @b], @a is matched at index 0.
                if (parameterSchemas[i].GetDirection() == (int)ParameterDirection.ReturnValue)
                {
                    parameter = dbTypeEntity.CreateProcedureParameter(command, null, parameterSchemas[i]);
                    parameterSchemas.Remove(parameterSchemas[i]);
                    i--;
                }
                else
                {
                    var dbValue = FindDBValue(dbValues, parameterSchemas[i], i);
                    // A value already bound to an earlier schema is not bound again. In that case
                    // the schema falls through to CreateMissedParameter.
                    if (dbValue != null && !dBValueList.Contains(dbValue))
                    {
                        dBValueList.Add(dbValue);
                        parameter = dbTypeEntity.CreateProcedureParameter(command, dbValue, parameterSchemas[i]);
                    }
                }

                // Handles schemas with no matching caller value. When CreateMissedParameter also
                // returns null, the schema is left out of the command entirely.
                if (parameter is null)
                {
                    parameter = CreateMissedParameter(command, procedureInfo.IsProcedure, parameterSchemas[i], dbTypeEntity, dbValues);
                }

                if (parameter != null)
                {
                    command.Parameters.Add(parameter);
                }
            }


        }

        /// <summary>
        /// The metadata lookup and the parameter merge sit outside the try, so exceptions from them
        /// reach the catch in the public ExecuteCommand. No caller arguments exist here, so
        /// overload matching gets null.
        /// </summary>
        private ISQLResult ExecuteCommand(
             ProcedureSyntaxInfo syntaxInfo,
            int commandBehavior,
            out IDBArgumentList dbOutArgumentList,
            out IDBValue objReturn,
            out IDataReader dataReader
        )
        {
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;

            var procedureInfos = GetProcedureInfo(syntaxInfo.SqlText, syntaxInfo.NameSegment);
            var procedureInfo = GetMatchProcedureWithArgument(procedureInfos, null);

            // Merges the parameters parsed from the SQL text with the metadata parameters; the
            // result drives both the bound parameters and the "?" count.
            var parameterSchemas = RebuildExecuteCommandParameter(syntaxInfo.Parameters, procedureInfo.Parameters);

            var sqlText = syntaxInfo.SqlText;
            try
            {
                var command = CreateExecuteCommand(syntaxInfo.NameSegment, parameterSchemas);
                sqlText = command.CommandText;
                var reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));
                dataReader = CreateDataReader(command, reader);
                objReturn = CreateReturnValue(command.Parameters);
                dbOutArgumentList = CreateOutputParameter(command.Parameters);

                return Succeed(0, sqlText);
            }
            catch (Exception ex)
            {
                return Failed(ex, sqlText);
            }

        }

        /// <summary>
        /// Same build order as CreateProcedureCommand: parameters first, then the call text, which
        /// depends on how many there are.
        /// </summary>
        private IDbCommand CreateExecuteCommand(string strSqlText, IReadOnlyList<IParameterSchema> parameters)
        {
            var cmd = CreateDbCommand(strSqlText, CommandType.StoredProcedure);

            CreateExecuteCommandParameter(cmd, parameters);

            cmd.CommandText = RebuildProcedureCommandText(strSqlText, cmd.Parameters);

            return cmd;
        }

        private void CreateExecuteCommandParameter(
            IDbCommand command, 
            IReadOnlyList<IParameterSchema> parameters)
        {
            // Values here come from each schema's default value, not from caller arguments.
            // Direction is cast straight from GetDirection, which returns a ParameterDirection
            // value as an int.
            foreach (var parameter in parameters)
            {
                // The parameter is created with a null value. Its value, name and direction are
                // then overwritten from the schema, replacing whatever CreateProcedureParameter
                // set for those three.
                IDbDataParameter sqlParameter = GetDBTypeEntityCollection().Find(parameter.GetTypeName()).CreateProcedureParameter(command, null, parameter);

                sqlParameter.Value = parameter.GetDefaultValue();

                sqlParameter.ParameterName = parameter.GetName();

                sqlParameter.Direction = (ParameterDirection)parameter.GetDirection();

                command.Parameters.Add(sqlParameter);
            }
        }

        /// <summary>
        /// Builds an ODBC call escape. A return value puts "? = " in front, and each other
        /// IDbDataParameter adds one "?" in collection order. For example, "sp_x" with a return
        /// value and two inputs gives "{? = CALL sp_x (?,?)}". With no parameters it gives "{CALL
        /// sp_x}".
        /// </summary>
        private string RebuildProcedureCommandText(string sqlText, IDataParameterCollection parameters)
        {
            var commandText = "CALL " + sqlText;

            var paramList = new List<string>();

            for (int i = 0; i < parameters.Count; i++)
            {
                if (parameters[i] is IDbDataParameter dbParameter)
                {
                    if (dbParameter.Direction == ParameterDirection.ReturnValue)
                    {
                        commandText = "? = " + commandText;
                    }
                    else
                    {
                        paramList.Add("?");
                    }
                }
            }

            if (paramList.Count > 0)
            {
                // The markers are joined with a bare comma and no spaces, and the parentheses are
                // added only when at least one non-return parameter exists.
                commandText = commandText + " ("+ string.Join(',', paramList) + ")";
            }

            return "{" + commandText + "}";

        }

        /// <summary>
        /// A SCHEMAOOLY request is replaced by DEFAULT before the base mapping, so such callers get
        /// a normally executed command. All other values pass through unchanged.
        /// </summary>
        protected override CommandBehavior GetCommandBehavior(int commandBehive)
        {
            if (commandBehive == DBDriverCommandBehavior.SCHEMAOOLY)
            {
                commandBehive = DBDriverCommandBehavior.DEFAULT;
            }
            return base.GetCommandBehavior(commandBehive);
        }
    }
}
