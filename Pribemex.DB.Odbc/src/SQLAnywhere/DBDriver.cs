//////////////////////////////////////////////////////////////////////
//	The Sybase SQL Anywhere engine class that implements the IDBDriver interface.
//////////////////////////////////////////////////////////////////////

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

namespace Pribemex.DB.Odbc.SQLAnywhere
{
	/// <summary>
	/// Driver for SQL Anywhere over ODBC. It builds the SQL helper, config and schema objects. It
	/// turns procedure calls into ODBC call-escape text and reads the server version and current
	/// user with plain queries.
	/// </summary>
	internal class DBDriver : DBDriverBase, IDBDriver
	{
		/// <summary>
		/// These are created once in the constructor and returned by the getters, so every caller
		/// shares the same instances. Schema and manager objects, by contrast, are built anew on
		/// each call.
		/// </summary>
		private readonly ISQLHelper _sqlHelper;
		private readonly IPBEnvironment _pbEnvironment;
		private readonly IMetadataTypeSchema _metadataTypeSchema;
		private readonly IProcedureSchema _procedureSchema;

		/// <summary>
		/// Used by GetVersion and GetCurrentUser, which each read only the first column of the
		/// first row.
		/// </summary>
		private readonly string _versionSql = "select @@version";
		private readonly string _currentUserSql = "select current_user";
		/// <summary>
		/// The {0} slot receives a statement whose single quotes were already doubled by
		/// PrepareCommand, so the statement stays one string literal.
		/// </summary>
		private readonly string _queryPlanSql = "select explanation('{0}')";

		/// <summary>
		/// Order matters: the SQL helper needs the metadata type schema, and DBConfig needs the SQL
		/// helper. _dBParam and _dbConfig are fields of the base class.
		/// </summary>
		public DBDriver(IDbConnection dbConnection) : base(dbConnection)
		{
			_metadataTypeSchema = new MetadataTypeSchema(this, GetDBTypeEntityCollection());
			_sqlHelper = new SQLHelper(_metadataTypeSchema, _dBParam);
			_dbConfig = new DBConfig(_sqlHelper);
			_pbEnvironment = new PBEnvironment(this);
			_procedureSchema = new ProcedureSchema(this);
		}

		protected override DatabaseType DatabaseType => DatabaseType.SQLAnywhere;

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
		/// Neither Connect overload opens anything. Each only merges the passed parameters into
		/// _dBParam and reports SUCCESS with error code 0 and an empty message; server, database,
		/// user and password are not used.
		/// </summary>
		public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
		{
			iErrorCode = 0;
			strMessage = string.Empty;

			_dBParam.Update(dBParam);
			return DBDriverConstants.SUCCESS;
		}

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

		public ISQLResult ExecuteCommand(string strSql,
										 int commandBehavior,
										 out IDBArgumentList dbOutArgumentList,
										 out IDBValue objReturn,
										 out IDataReader dataReader)
		{
			dataReader = null;
			objReturn = null;
			dbOutArgumentList = null;

			try
			{
				// The text is parsed first. If it has a raw parameter, it runs unchanged as a
				// query; otherwise it is resolved as a procedure call and rebuilt by the private
				// ExecuteCommand. Any exception, parsing included, becomes a failed result
				// carrying the original text.
				var syntaxParser = new OdbcProcedureSyntaxParser(_sqlHelper, GetDBTypeEntityCollection());
				var procedureInfo = syntaxParser.Parse(strSql, null);
				return procedureInfo.HasRawParameter
						 ? ExecuteQuery(strSql, commandBehavior, null, out dataReader)
						 : ExecuteCommand(procedureInfo, commandBehavior, out dbOutArgumentList, out objReturn, out dataReader);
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
			return DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), dbInArgumentList, out dataReader);
		}

		public ISQLResult ExecuteProcedure(string strProName,
											int commandBehavior,
											IDBArgumentList dbInArgumentList,
											out IDBArgumentList dbOutArgumentList,
											out IDBValue objReturn,
											out IDataReader dataReader)
		{
			dataReader = null;
			objReturn = null;
			dbOutArgumentList = null;

			// sql starts as the bare name, so a failure while the command is built reports that
			// name. Once the command exists, the rebuilt call text is reported instead.
			var sql = strProName;
			try
			{
				var command = CreateProcedureCommand(strProName, dbInArgumentList);
				sql = command.CommandText;
				// The return value and output arguments are taken from the command parameters
				// after the reader is created. The affected-row count reported is 0.
				var reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));
				dataReader = CreateDataReader(command, reader);
				objReturn = CreateReturnValue(command.Parameters);
				dbOutArgumentList = CreateOutputParameter(command.Parameters);

				return Succeed(0, sql);
			}
			catch (Exception ex)
			{
				return Failed(ex, sql);
			}
		}

		public ISQLResult ExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn)
		{
			objReturn = null;
			dbOutArgumentList = null;
			var sql = strName;

			try
			{
				var command = CreateProcedureCommand(strName, dbInArgumentList);
				sql = command.CommandText;

				// Unlike ExecuteProcedure, no reader is produced here, and the row count from
				// ExecuteNonQuery is reported.
				var rowsAffected = command.ExecuteNonQuery();
				objReturn = CreateReturnValue(command.Parameters);
				dbOutArgumentList = CreateOutputParameter(command.Parameters);

				return Succeed(rowsAffected, sql);
			}
			catch (Exception ex)
			{
				return Failed(ex, sql);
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
			// This getter and the other schema and manager getters create a new object bound to
			// this driver on every call.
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
			viewSchema = new ViewSchema(this);
			return viewSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
		}

		public int GetTableSchema(out ITableSchema tableSchema)
		{
			tableSchema = new TableSchema(this);
			return tableSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
		}

		public int GetSynonymsSchema(out ISynonymsSchema synonymsSchema)
		{
			synonymsSchema = new SynonymsSchema(this);
			return synonymsSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
		}

		public int GetProcedureSchema(out IProcedureSchema procedureSchema)
		{
			procedureSchema = new ProcedureSchema(this);
			return procedureSchema == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
		}

		public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
		{
			// This getter and the next three return the instances built in the constructor, not
			// new objects.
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
			tableManager = new TableManager(this);
			return tableManager == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
		}

		public int GetViewManager(out IViewManager viewManager)
		{
			viewManager = new ViewManager(this);
			return viewManager == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
		}

		public int GetUserManager(out IUserManager userManager)
		{
			userManager = new UserManager(this);
			return userManager == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
		}

		public int GetGroupManager(out IGroupManager groupManager)
		{
			groupManager = new GroupManager(this);
			return groupManager == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
		}

		public int GetDBParam(out IDBParam dBParam)
		{
			return DoGetDBParam(out dBParam);
		}

		public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder)
		{
			dbConnectionStringBuilder = new OdbcConnectionStringBuilder();

			return DBDriverConstants.SUCCESS;
		}

		public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline)
		{
			// No pipeline is created for any source driver, so this reports FAILURE with a null
			// pipeline.
			dataPipeline = null;

			return dataPipeline == null ? DBDriverConstants.FAILURE : DBDriverConstants.SUCCESS;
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
			// A CRUD statement has its single quotes doubled and is wrapped in explanation(), so
			// the server plans the statement instead of running it. Example: update t set a='x'
			// becomes select explanation('update t set a=''x'''). Other commands go to the base
			// preparation.
			if (IsCRUDCommand(strCommand))
			{
				strCommand = strCommand.Replace("'", "''");
				strCommand = string.Format(_queryPlanSql, strCommand);
				return ExecuteNonQuery(strCommand, null);
			}

			return DoPrepareCommand(strCommand);
		}

		protected override IDataReader CreateDataReader(IDbCommand command, System.Data.IDataReader dataReader)
		{
			// The raw reader is wrapped first in the Standard reader, which also receives the SQL
			// helper, and then in this engine's DataReader.
			return new DataReader(new Standard.DataReader(command, dataReader, _sqlHelper));
		}

		protected override int GetSqlDbCode(Exception ex)
		{
			// For any DbException the driver's native error, else its ErrorCode, is passed
			// through. Every other exception is mapped to the generic FAILURE code.
			if (Pribemex.DB.Odbc.DBDriver.TryGetNativeError(ex, out int nativeError))
				return nativeError;
			return ex is DbException odbcError ? odbcError.ErrorCode : DBDriverConstants.FAILURE;
		}

		protected override IProcedureSchema GetProcedureSchema()
		{
			// Returns the instance cached in the constructor, whereas the public
			// GetProcedureSchema builds a new one on each call.
			return _procedureSchema;
		}

		protected override string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParam)
		{
			// Returns an empty string for any input.
			return string.Empty;
		}

		protected override string GetVersion()
		{
			// Stays empty when the query fails or returns no row. If the query succeeds, the
			// reader is closed whether or not reading throws.
			var version = string.Empty;
			if(DoExecuteQuery(_versionSql, CommandBehavior.Default, null, out var dataReader).GetDBCode() == DBDriverConstants.SUCCESS)
			{
				try
				{
					if (dataReader.Read(out var hasData) == DBDriverConstants.SUCCESS && hasData)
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
			// Follows the same pattern as GetVersion: empty on failure or when no row comes back,
			// and the reader is closed after a successful query.
			var currentUser = string.Empty;
			if (DoExecuteQuery(_currentUserSql, CommandBehavior.Default, null, out var dataReader).GetDBCode() == DBDriverConstants.SUCCESS)
			{
				try
				{
					if (dataReader.Read(out var hasData) == DBDriverConstants.SUCCESS && hasData)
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

		protected override IDbDataParameter CreateMissedParameter(IDbCommand dbCommand, bool isProcedure, IParameterSchema parameter, DBTypeEntity dBType, IList<IDBValue> dbValues)
		{
			// The base lookup runs first. An input parameter is built here only when that lookup
			// returned null and no argument has a blank name.
			var parameterResult = base.CreateMissedParameter(dbCommand, isProcedure, parameter, dBType, dbValues);

			// Odbc driver do not support name argument, do not check valued parameter in dbValues.
			// fix PB2617
			var hasName = dbValues.Any(m => string.IsNullOrWhiteSpace(m.GetName()));

			if (parameterResult == null && parameter.GetDirection() == (int)ParameterDirection.Input && !hasName)
			{
				parameterResult = dBType.CreateProcedureParameter(dbCommand, null, parameter);

				// default value from the text sql from database such as 'val'
				var val = parameter.GetDefaultValue();
				if (val != null)
				{
					// Surrounding single quotes are trimmed from the stored default text, so 'abc'
					// becomes abc. If the text is null, or cannot convert to the type's CLR type,
					// the parameter value stays unset.
					var valStr = val.ToString().Trim('\'');
					if (!"null".Equals(valStr) && ValueConvert.TryConvert(valStr, dBType.ClrType, out var value))
					{
						parameterResult.Value = value;
					}
				}
			}

			return parameterResult;
		}

		protected override IDBValue FindDBValue(IList<IDBValue> dbValues, IParameterSchema dbParameter, int dbParameterIndex)
		{
			// If the base lookup finds nothing, the code falls back to position. This applies when
			// no argument is by reference, when either no argument has a name or every name is
			// "?", and when the index is within range.
			var dbvalue = base.FindDBValue(dbValues, dbParameter, dbParameterIndex);
			// fix Case bind name argument into odbc procedure: #PB341567
			if (dbvalue == null)
			{
				// Odbc driver can't support name argument, but the procedure still may contain name.
				var hasRef = dbValues.Any(m => m.IsRef());
				var hasName = dbValues.Any(m => !string.IsNullOrWhiteSpace(m.GetName()));
				var hasArbitrary = dbValues.Any(m => !"?".Equals(m.GetName()));
				// Example: with three values all named "?" and dbParameterIndex 1, the second
				// value is returned; with index 3 the base result, null, is kept.
				if (!hasRef && (!hasName || !hasArbitrary) && (dbParameterIndex < dbValues.Count))
				{
					return dbValues[dbParameterIndex];
				}
			}
			return dbvalue;
		}

		protected override DBTypeEntityCollection CreateEntityCollection()
		{
			// Supplies the SQL Anywhere type entity collection to the base class.
			return new SADBTypeEntityCollection();
		}

		private IDbCommand CreateProcedureCommand(string strSqlText, IDBArgumentList argumentList)
		{
			// The text is replaced after binding, because the ODBC call form needs one marker per
			// bound parameter.
			var dbCommand = CreateDbCommand(strSqlText, CommandType.StoredProcedure);
			CreateProcedureParameter(dbCommand, strSqlText, argumentList);

			// Rebuild sql text.
			dbCommand.CommandText = RebuildProcedureCommandText(strSqlText, dbCommand.Parameters);

			return dbCommand;
		}

		private void CreateProcedureParameter(IDbCommand command, string strProcedureName, IDBArgumentList argumentList)
		{
			var usedDBValues = new List<IDBValue>();
			var dBValues = ToDBValueList(argumentList);
			// The procedure name is passed as both lookup arguments. Among the returned overloads,
			// the one that matches the argument list is used.
			var procedureInfos = GetProcedureInfo(strProcedureName, strProcedureName);
			var procedure = GetMatchProcedureWithArgument(procedureInfos, argumentList);
			var parameters = procedure.Parameters.ToList();

			for (var i = 0; i < parameters.Count; i++)
			{
				var entity = GetDBTypeEntityCollection().Find(parameters[i].GetTypeName());
				IDbDataParameter dbDataParameter = null;

				if (parameters[i].GetDirection() == (int)ParameterDirection.ReturnValue)
				{
					// A return-value parameter is bound without a value and removed from the
					// working list. Stepping i back keeps the next parameter at this index, so the
					// positions given to FindDBValue count only non-return parameters. The created
					// parameter is still added below.
					dbDataParameter = entity.CreateProcedureParameter(command, null, parameters[i]);
					parameters.Remove(parameters[i]);
					i--;
				}
				else
				{
					#region Find dbvalue in 'dbValues'
					var dbValue = FindDBValue(dBValues, parameters[i], i);
					#endregion

					// An argument already bound to an earlier parameter is not bound again. That
					// parameter then goes to CreateMissedParameter, which may return null and
					// leave it out.
					if (dbValue is not null && !usedDBValues.Contains(dbValue))
					{
						usedDBValues.Add(dbValue);
						dbDataParameter = entity.CreateProcedureParameter(command, dbValue, parameters[i]);
					}
				}

				if (dbDataParameter is null)
				{
					dbDataParameter = CreateMissedParameter(command, procedure.IsProcedure, parameters[i], entity, dBValues);
				}
				if (dbDataParameter is not null)
				{
					command.Parameters.Add(dbDataParameter);
				}
			}
		}

		private ISQLResult ExecuteCommand(ProcedureSyntaxInfo syntaxInfo,
										  int commandBehavior,
										  out IDBArgumentList dbOutArgumentList,
										  out IDBValue objReturn,
										  out IDataReader dataReader)
		{
			dataReader = null;
			objReturn = null;
			dbOutArgumentList = null;
			var sql = syntaxInfo.SqlText;

			try
			{
				// The parsed call is matched against the procedure catalog with no argument list.
				// Its parsed parameters are merged with the catalog ones before the reader runs.
				var procedures = GetProcedureInfo(syntaxInfo.SqlText, syntaxInfo.NameSegment);
				var procedure = GetMatchProcedureWithArgument(procedures, null);
				var parameters = RebuildExecuteCommandParameter(syntaxInfo.Parameters, procedure.Parameters);
				var command = CreateExecuteCommand(syntaxInfo.NameSegment, parameters);

				sql = command.CommandText;
				var reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));
				dataReader = CreateDataReader(command, reader);
				objReturn = CreateReturnValue(command.Parameters);
				dbOutArgumentList = CreateOutputParameter(command.Parameters);

				return Succeed(0, sql);
			}
			catch (Exception ex)
			{
				return Failed(ex, sql);
			}
		}

		private IDbCommand CreateExecuteCommand(string strSqlText, IReadOnlyList<IParameterSchema> parameters)
		{
			var dbCommand = CreateDbCommand(strSqlText, CommandType.StoredProcedure);
			CreateExecuteCommandParameter(dbCommand, parameters);

			// Rebuild sql text.
			dbCommand.CommandText = RebuildProcedureCommandText(strSqlText, dbCommand.Parameters);

			return dbCommand;
		}

		private void CreateExecuteCommandParameter(IDbCommand command, IReadOnlyList<IParameterSchema> parameters)
		{
			foreach (var item in parameters)
			{
				// Each schema entry becomes a parameter whose value is the entry's default. Its
				// name is copied, and its direction integer is cast directly to
				// ParameterDirection.
				var entity = GetDBTypeEntityCollection().Find(item.GetTypeName());
				var parameter = entity.CreateProcedureParameter(command, null, item);
				parameter.Value = item.GetDefaultValue();
				parameter.ParameterName = item.GetName();
				parameter.Direction = (ParameterDirection)item.GetDirection();
				command.Parameters.Add(parameter);
			}
		}

		//Rebuild procedure call command for ODBC special implement.
		private string RebuildProcedureCommandText(string sqlText, IDataParameterCollection parameters)
		{
			// Builds ODBC call-escape text. A return-value parameter adds the "? = " prefix, and
			// each other parameter adds one "?" marker in collection order. Example: proc1 with a
			// return value and two inputs gives {? = CALL proc1 (?,?)}; with no parameters it
			// gives {CALL proc1}.
			var cmdText = "CALL " + sqlText;
			var sqlparameters = new List<string>();
			foreach (var param in parameters)
			{
				// Entries that are not IDbDataParameter add no marker.
				if (param is IDbDataParameter parameter)
				{
					if (parameter.Direction == ParameterDirection.ReturnValue)
					{
						cmdText = "? = " + cmdText;
					}
					else
					{
						sqlparameters.Add("?");
					}
				}
			}
			if (sqlparameters.Count > 0)
			{
				cmdText = cmdText + " (" + string.Join(',', sqlparameters) + ")";
			}
			return '{' + cmdText + '}';
		}
	}
}
