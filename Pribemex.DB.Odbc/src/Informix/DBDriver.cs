/*
 * Runs database work over an existing ODBC connection for an Informix target, through the driver
 * interface. The constructor builds the metadata type schema first, then the SQL helper from that
 * schema and the shared parameter object, and then the configuration, environment and procedure
 * schema. Procedure calls build a command from the procedure's looked-up parameters, add the
 * matching command parameters, and then rewrite the command text into an ODBC call escape with one
 * placeholder per parameter. Each call hands back a wrapped data reader, a return value and an
 * output argument list built from the command's parameters, and any exception becomes a failed
 * result that carries the SQL text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using Pribemex.DB.Base;
using Pribemex.DB.Base.Common;
using Pribemex.DB.Odbc;
using Pribemex.DB.Odbc.Standard;
using System.Text.RegularExpressions;
using IDataReader = Pribemex.DB.Base.IDataReader;
using PBEnvironment = Pribemex.DB.Custom.Standard.PBEnvironment;
using ProcedureSchema = Pribemex.DB.Custom.Standard.ProcedureSchema;

namespace Pribemex.DB.Odbc.Informix
{
	/// <summary>
	/// Connection, transaction, plain query and non-query work is passed to the base class Do*
	/// methods; this class adds procedure handling and type lookup for Informix.
	/// </summary>
	internal class DBDriver : DBDriverBase, IDBDriver
	{
		private readonly ISQLHelper _sqlHelper;
		private readonly IPBEnvironment _pbEnvironment;
		private readonly IProcedureSchema _procedureSchema;
		private readonly IMetadataTypeSchema _metadataTypeSchema;

		public DBDriver(IDbConnection dbConnection) : base(dbConnection)
		{
			// Order matters here: SQLHelper takes the metadata schema, and DBConfig takes the SQL
			// helper, so moving these lines would hand them fields that are still null.
			_metadataTypeSchema = new MetadataTypeSchema(this, GetDBTypeEntityCollection());
			_sqlHelper = new SQLHelper(_metadataTypeSchema, _dBParam);
			_dbConfig = new DBConfig(_sqlHelper);
			_pbEnvironment = new PBEnvironment(dbConnection, this);
			// This instance is what the protected GetProcedureSchema override returns; the public
			// GetProcedureSchema(out) builds a fresh one on each call instead.
			_procedureSchema = new ProcedureSchema(dbConnection, this);
		}

		protected override DatabaseType DatabaseType => DatabaseType.Odbc;

		public int GetVersion(out string strVersion)
		{
			return DoGetVersion(out strVersion);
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
		/// Opens nothing, because the connection was supplied to the constructor; the security
		/// string is ignored and only the parameters are copied into the shared _dBParam, which the
		/// SQL helper also holds.
		/// </summary>
		public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
		{
			iErrorCode = 0;
			strMessage = string.Empty;
			_dBParam.Update(dBParam);
			return DBDriverConstants.SUCCESS;
		}

		/// <summary>
		/// Server, database, user and password are ignored, just as BuildConnectionString returns
		/// an empty string; only the parameters are merged.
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
			return DoDisConnect(out string strMessage);
		}

		public ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
		{
			objReturn = null;
			dataReader = null;
			dbOutArgumentList = null;
			try
			{
				// Parses the statement into a procedure name and its parameters with no input
				// arguments; a parse error is caught below and reported with the original text.
				ProcedureSyntaxInfo syntaxInfo = new OdbcProcedureSyntaxParser(_sqlHelper, GetDBTypeEntityCollection()).Parse(strSql, null);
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
			// Statements that begin with "execute" are rewritten into call form before they run;
			// all other text runs unchanged.
			strSql = BuildSqlText(strSql, dbInArgumentList);
			return DoExecuteQuery(strSql, GetCommandBehavior(commandBehavior), dbInArgumentList, out dataReader);
		}

		public ISQLResult ExecuteProcedure(string strProName, int commandBehavior, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
		{
			dataReader = null;
			objReturn = null;
			dbOutArgumentList = null;
			// Starts as the bare name, so a failure while building the command reports the name,
			// and a later failure reports the rebuilt call text.
			string sqlText = strProName;
			try
			{
				IDbCommand command = CreateProcedureCommand(strProName, dbInArgumentList);
				sqlText = command.CommandText;
				// The reader is left open for the caller, and the return value and output
				// arguments are taken from the command's parameters after it starts.
				System.Data.IDataReader reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));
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
		/// Builds the command the same way as ExecuteProcedure but runs it with ExecuteNonQuery,
		/// and reports the affected-row count instead of a reader.
		/// </summary>
		public ISQLResult ExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn)
		{
			objReturn = null;
			dbOutArgumentList = null;
			string sqlText = strName;
			try
			{
				IDbCommand command = CreateProcedureCommand(strName, dbInArgumentList);
				sqlText = command.CommandText;

				int affectedRow = command.ExecuteNonQuery();

				objReturn = CreateReturnValue(command.Parameters);
				dbOutArgumentList = CreateOutputParameter(command.Parameters);
				return Succeed(affectedRow, sqlText);
			}
			catch (Exception ex)
			{
				return Failed(ex, sqlText);
			}
		}

		public int BeginTransaction()
		{
			return DoBeginTransaction(out string strMessage);
		}

		public int Commit()
		{
			return DoCommit(out string strMessage);
		}

		public int Rollback()
		{
			return DoRollback(out string strMessage);
		}

		/// <summary>
		/// Each schema getter builds a new object on every call; the view, table and procedure
		/// schemas also receive the connection.
		/// </summary>
		public int GetUserSchema(out IUserSchema userSchema)
		{
			userSchema = new UserSchema(this);
			if (userSchema == null) { return DBDriverConstants.FAILURE; }
			return DBDriverConstants.SUCCESS;
		}

		public int GetGroupSchema(out IGroupSchema groupSchema)
		{
			groupSchema = new GroupSchema(this);
			if (groupSchema == null) { return DBDriverConstants.FAILURE; }
			return DBDriverConstants.SUCCESS;
		}

		public int GetEventSchema(out IEventSchema eventSchema)
		{
			eventSchema = new EventSchema(this);
			if (eventSchema == null) { return DBDriverConstants.FAILURE; }
			return DBDriverConstants.SUCCESS;
		}

		public int GetViewSchema(out IViewSchema viewSchema)
		{
			viewSchema = new ViewSchema(DbConnection, this);
			if (viewSchema == null) { return DBDriverConstants.FAILURE; }
			return DBDriverConstants.SUCCESS;
		}

		public int GetTableSchema(out ITableSchema tableSchema)
		{
			tableSchema = new TableSchema(DbConnection, this);
			if (tableSchema == null) { return DBDriverConstants.FAILURE; }
			return DBDriverConstants.SUCCESS;
		}

		public int GetSynonymsSchema(out ISynonymsSchema synonymsSchema)
		{
			synonymsSchema = new SynonymsSchema(this);
			if (synonymsSchema == null) { return DBDriverConstants.FAILURE; }

			return DBDriverConstants.SUCCESS;
		}

		public int GetProcedureSchema(out IProcedureSchema procedureSchema)
		{
			procedureSchema = new ProcedureSchema(DbConnection, this);
			if (procedureSchema == null) { return DBDriverConstants.FAILURE; }

			return DBDriverConstants.SUCCESS;
		}

		/// <summary>
		/// Hands out the instance built in the constructor, so every caller shares the same object.
		/// </summary>
		public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
		{
			metadataTypeSchema = _metadataTypeSchema;
			if (metadataTypeSchema == null) { return DBDriverConstants.FAILURE; }

			return DBDriverConstants.SUCCESS;
		}

		public int GetDBConfig(out IDBConfig configuration)
		{
			configuration = _dbConfig;
			if (configuration == null) { return DBDriverConstants.FAILURE; }

			return DBDriverConstants.SUCCESS;
		}

		/// <summary>
		/// Summary :Get the instance for SQLHelper from plugin.
		/// </summary> 
		public int GetSQLHelper(out ISQLHelper dBHelper)
		{
			dBHelper = _sqlHelper;
			if (dBHelper == null) { return DBDriverConstants.FAILURE; }

			return DBDriverConstants.SUCCESS;
		}

		/// <summary>
		/// Summary :Get the instance for PBEnvironment from plugin.
		/// </summary> 
		public int GetPBEnvironment(out IPBEnvironment pBEnvironment)
		{
			pBEnvironment = _pbEnvironment;
			if (pBEnvironment == null) { return DBDriverConstants.FAILURE; }

			return DBDriverConstants.SUCCESS;
		}

		/// <summary>
		/// Always returns FAILURE with a null table manager; the user and group manager getters
		/// below behave the same way.
		/// </summary>
		public int GetTableManager(out ITableManager tableManager)
		{
			tableManager = null;
			if (tableManager == null) { return DBDriverConstants.FAILURE; }

			return DBDriverConstants.SUCCESS;
		}

		public int GetViewManager(out IViewManager viewManager)
		{
			viewManager = new ViewManager(this);
			if (viewManager == null) { return DBDriverConstants.FAILURE; }

			return DBDriverConstants.SUCCESS;
		}

		public int GetUserManager(out IUserManager userManager)
		{
			userManager = null;
			if (userManager == null) { return DBDriverConstants.FAILURE; }

			return DBDriverConstants.SUCCESS;
		}

		public int GetGroupManager(out IGroupManager groupManager)
		{
			groupManager = null;
			if (groupManager == null) { return DBDriverConstants.FAILURE; }

			return DBDriverConstants.SUCCESS;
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

		/// <summary>
		/// No data pipeline is offered for any source driver; this always returns FAILURE.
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

		/// <summary>
		/// Prefers the ODBC native error number, then DbException.ErrorCode, and falls back to the
		/// FAILURE constant for any other exception.
		/// </summary>
		protected override int GetSqlDbCode(Exception ex)
		{
			if (Pribemex.DB.Odbc.DBDriver.TryGetNativeError(ex, out int nativeError))
				return nativeError;
			if (ex is DbException dbException)
				return dbException.ErrorCode;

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
		/// Reads DataSourceProductVersion from the first DataRow of the DataSourceInformation
		/// schema; a closed connection or any exception leaves the result empty.
		/// </summary>
		protected override string GetVersion()
		{
			string version = string.Empty;

			try
			{
				if (DbConnection.State == ConnectionState.Open)
				{
					if (DbConnection is DbConnection conn)
					{
						DataTable schema = conn.GetSchema("DataSourceInformation");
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
			{ }

			return version;
		}

		protected override string GetCurrentUser()
		{
			return string.Empty;
		}

		/// <summary>
		/// The collection built here is what GetDBTypeEntityCollection uses to turn a parameter's
		/// type name into an entity that creates ODBC parameters.
		/// </summary>
		protected override DBTypeEntityCollection CreateEntityCollection()
		{
			return new OdbcDBTypeEntityCollection(DbConnection);
		}

		private IDbCommand CreateProcedureCommand(string strSqlText, IDBArgumentList argumentList)
		{
			var command = CreateDbCommand(strSqlText, CommandType.StoredProcedure);
			// The parameters must be in place before the text is rebuilt, because the rebuild
			// emits one placeholder per parameter.
			CreateProcedureParameter(command, strSqlText, argumentList);

			command.CommandText = RebuildProcedureCommandText(strSqlText, command.Parameters);
			return command;
		}

		/// <summary>
		/// Looks up the procedure by name (the name fills both arguments), picks the overload that
		/// fits the arguments, and creates one command parameter per schema parameter in schema
		/// order.
		/// </summary>
		private void CreateProcedureParameter(IDbCommand command, string strProcedureName, IDBArgumentList argumentList)
		{
			// Records argument values already bound, so that one value is never attached to two
			// parameters.
			List<IDBValue> flags = new List<IDBValue>();
			var values = ToDBValueList(argumentList);
			var procedures = GetProcedureInfo(strProcedureName, strProcedureName);
			var procedure = GetMatchProcedureWithArgument(procedures, argumentList);
			var parameters = procedure.Parameters.ToList();

			for (var i = 0; i < parameters.Count; i++)
			{
				var entity = GetDBTypeEntityCollection().Find(parameters[i].GetTypeName());
				IDbDataParameter dbDataParameter = null;

				if (parameters[i].GetDirection() == (int)ParameterDirection.ReturnValue)
				{
					// The return-value parameter gets no value and is removed from the local list,
					// and i steps back so the next parameter takes its index. For parameters [ret,
					// a, b], ret is handled at i=0, i becomes -1, and a is then matched at index
					// 0, which keeps the positions aligned with the argument list.
					dbDataParameter = entity.CreateProcedureParameter(command, null, parameters[i]);

					parameters.Remove(parameters[i]);
					i--;
				}
				else
				{
					var dBValue = FindDBValue(values, parameters[i], i);

					// A value that is null or already used falls through to CreateMissedParameter,
					// which decides from the procedure or function kind whether a parameter is
					// still added.
					if (dBValue != null && !flags.Contains(dBValue))
					{
						flags.Add(dBValue);
						dbDataParameter = entity.CreateProcedureParameter(command, dBValue, parameters[i]);
					}
				}

				if (dbDataParameter == null)
				{
					dbDataParameter = CreateMissedParameter(command, procedure.IsProcedure, parameters[i], entity, values);
				}

				if (dbDataParameter != null)
				{
					command.Parameters.Add(dbDataParameter);
				}
			}
		}

		/// <summary>
		/// Overloads are matched without an argument list, and the parsed parameters are merged
		/// with the schema parameters before the command is built.
		/// </summary>
		private ISQLResult ExecuteCommand(ProcedureSyntaxInfo syntaxInfo, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
		{
			dataReader = null;
			objReturn = null;
			dbOutArgumentList = null;
			string sqlText = syntaxInfo.SqlText;
			try
			{
				IReadOnlyList<ProcedureInfo> procedures = GetProcedureInfo(syntaxInfo.SqlText, syntaxInfo.NameSegment);
				ProcedureInfo procedure = GetMatchProcedureWithArgument(procedures, null);
				IReadOnlyList<IParameterSchema> parameters = RebuildExecuteCommandParameter(syntaxInfo.Parameters, procedure.Parameters);

				IDbCommand command = CreateExecuteCommand(syntaxInfo.NameSegment, parameters);
				sqlText = command.CommandText;
				System.Data.IDataReader reader = command.ExecuteReader(GetCommandBehavior(commandBehavior));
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

		private IDbCommand CreateExecuteCommand(string strSqlText, IReadOnlyList<IParameterSchema> parameters)
		{
			var command = CreateDbCommand(strSqlText, CommandType.StoredProcedure);
			CreateExecuteCommandParameter(command, parameters);
			command.CommandText = RebuildProcedureCommandText(strSqlText, command.Parameters);
			return command;
		}

		/// <summary>
		/// Creates IDataParameter instance and added into IDbCommand instance as parameter.
		/// </summary>
		/// <param name="command">The IDbCommand instance.</param>
		private void CreateExecuteCommandParameter(IDbCommand command, IReadOnlyList<IParameterSchema> parameters)
		{
			// Values and names come from the schema entries built by
			// RebuildExecuteCommandParameter. The direction cast takes the ParameterDirection value
			// that GetDirection returns as an int.
			foreach (var parameter in parameters)
			{
				var entity = GetDBTypeEntityCollection().Find(parameter.GetTypeName());
				var _dataParameter = entity.CreateProcedureParameter(command, null, parameter);

				_dataParameter.Value = parameter.GetDefaultValue();
				_dataParameter.ParameterName = parameter.GetName();
				_dataParameter.Direction = (ParameterDirection)parameter.GetDirection();

				command.Parameters.Add(_dataParameter);
			}
		}

		/// <summary>
		/// Builds the ODBC escape. For procedure p with a return value and two other parameters,
		/// the text "CALL p" becomes "? = CALL p", two "?" are collected, and the result is "{? =
		/// CALL p (?,?)}". With no parameters it becomes "{CALL p ()}".
		/// </summary>
		private string RebuildProcedureCommandText(string sqlText, IDataParameterCollection parameters)
		{
			string tmpSql = "CALL " + sqlText;
			List<string> procedureParameter = new List<string>();
			foreach (object parameter in parameters)
			{
				var sqlParameter = parameter as IDbDataParameter;
				if (sqlParameter != null)
				{
					// The return placeholder is always put in front, wherever the parameter sits
					// in the collection; the other placeholders are positional, so the collection
					// order must match the procedure's parameter order.
					if (sqlParameter.Direction == ParameterDirection.ReturnValue)
					{
						tmpSql = "? = " + tmpSql;
					}
					else
					{
						procedureParameter.Add("?");
					}
				}
			}

			tmpSql = tmpSql + " (" + string.Join(',', procedureParameter) + ")";

			return "{" + tmpSql + "}";
		}

		private string BuildSqlText(string sqlText, IDBArgumentList dbInArgumentList)
		{
			string matchingFunction = "execute";
			string regexText = "^" + matchingFunction + @"\s+";
			// Only the match uses lowercase, so "EXECUTE p" and "execute p" both match, but text
			// with leading whitespace does not.
			bool isFunctionStyle = Regex.IsMatch(sqlText.ToLower(), regexText);

			if (isFunctionStyle)
			{
				var syntaxInfo = new OdbcProcedureSyntaxParser(_sqlHelper, GetDBTypeEntityCollection()).Parse(sqlText, dbInArgumentList);
				// The static parameter segment comes from the parser, which receives the input
				// arguments; for example "execute p ..." becomes "call p (<segment>)".
				return $"call {syntaxInfo.NameSegment} ({syntaxInfo.StaticParameterSegment})";
			}

			return sqlText;
		}
	}
}
