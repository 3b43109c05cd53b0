/*
 * Implements an abstract ADO.NET database driver whose public Do methods report results as integer
 * status codes or ISQLResult objects, turning exceptions into messages and driver-specific error
 * codes instead of letting them escape. Subclasses supply the database-specific parts: version,
 * current user, error-code extraction, value type entities, reader wrapping, connection string and
 * procedure schema lookup. The execute methods build commands through CreateCommand.
 * CreateDbCommand first attaches the current transaction, the timeout and any subclass settings.
 * Text commands then bind the argument list in order, while a stored procedure is looked up in a
 * per-instance cache, an overload is chosen against the arguments, and each parameter is bound by
 * name or by position. Connection and transaction live in fields until a connection proxy is set;
 * after that, every read and write of them goes through the proxy, so DoConnect must open the
 * connection before transactions or commands are used.
 */
using Pribemex.DB.Base.Common;
using Pribemex.DB.Sharing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// Each instance owns one connection, at most one current transaction, the DB parameter set
    /// that each DoConnect merges into, and a procedure metadata cache keyed by command text.
    /// </summary>
    public abstract class DBDriverBase
    {
        #region Constructor and Deplxcure Mehtods of DBDriverBase 
        /// <summary>
        /// CreateEntityCollection is an abstract call made from the base constructor, so a subclass
        /// override runs before the subclass constructor body and cannot rely on fields that body
        /// assigns.
        /// </summary>
        public DBDriverBase(IDbConnection dbConnection)
        {
            _dBParam = new DBParamBase();
            _dbConnection = dbConnection;
            _dbTypeEntries = CreateEntityCollection();
            _procParms = new Dictionary<string, ProcedureInfo>(StringComparer.OrdinalIgnoreCase);
        }
        #endregion

        #region Abstract method 
        /// <summary>
        /// A method to get relational database version. 
        /// It will be called when the "DoGetVersion" method is called.
        /// </summary>
        /// <returns> The version of the relational database. </returns>
        protected abstract string GetVersion();

        /// <summary>
        /// A method to get the current user. 
        /// It will be called when the "DoGetCurrentUser" method is called.
        /// </summary>
        /// <returns> The current user of the relational database. </returns>
        protected abstract string GetCurrentUser();

        /// <summary>
        /// Get the error code from the exception 
        /// </summary>
        /// <param name="ex"></param>
        /// <returns>The error code</returns>
        protected abstract int GetSqlDbCode(Exception ex);

        /// <summary>
        /// Get the stored procedure extensions object.
        /// </summary>
        /// <returns>The procedure extensions object.</returns>
        protected abstract IProcedureSchema GetProcedureSchema();

        /// <summary>
        /// Create the TypeEntity for the concrete database.
        /// </summary>
        /// <returns>The collection of database value type.</returns>
        protected abstract DBTypeEntityCollection CreateEntityCollection();

        /// <summary>
        /// Create concrete DataReader
        /// </summary>
        /// <param name="command"></param>
        /// <param name="dataReader"></param>
        /// <returns></returns>
        protected abstract IDataReader CreateDataReader(IDbCommand command, System.Data.IDataReader dataReader);

        /// <summary>
        /// Create the connection string for concrete database reference.
        /// </summary>
        /// <param name="strServer"></param>
        /// <param name="strDatabase"></param>
        /// <param name="strUserid"></param>
        /// <param name="strPassword"></param>
        /// <param name="dbParm"></param>
        /// <returns>Return the string of the connection information.</returns>
        protected abstract string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParm);

        /// <summary>
        /// Get the database type.
        /// </summary>
        protected abstract DatabaseType DatabaseType { get; }

        #endregion

        #region External methods used
        /// <summary>
        /// Splits a security connect string into its parts, writing them into caller-allocated
        /// buffers; the log password goes into unmanaged memory behind a raw pointer instead of a
        /// managed string.
        /// </summary>
        [DllImport("PBSHR.DLL")]
        private extern static long DBI_GetSecurityConnectPropValue([MarshalAs(UnmanagedType.LPWStr)] string strSecurityConnect,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder strDBMS,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder strDatabase,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder strDBParm,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder strDBPass,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder strLock,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder strLogId,
            IntPtr lpszLogPass,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder strServer,
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder strUserId);
        #endregion

        protected IDBConfig _dbConfig;

        /// <summary>
        /// Cached result of GetVersion, fetched again on each call while it is still null, empty or
        /// whitespace.
        /// </summary>
        private string _version;

        private string _currentUser;

        /// <summary>
        /// Created once in the constructor and merged with the caller's parameters on every
        /// DoConnect; it is read later for Isolation, SPCache, CommandTimeOut and EnableSecurity.
        /// </summary>
        protected readonly IDBParam _dBParam;

        /// <summary>
        /// Used only while no connection proxy is set; writes made while a proxy is active go to
        /// the proxy and leave this field unchanged.
        /// </summary>
        private IDbTransaction _dbTransaction;

        /// <summary>
        /// When non-null, the proxy's connection and transaction replace _dbConnection and
        /// _dbTransaction in the DbConnection and DbTransaction properties.
        /// </summary>
        private IAdoConnectionProxy _dbConnectionProxy;

        private readonly IDbConnection _dbConnection;

        private readonly string _pbParamPrefix = "@";

        /// <summary>
        /// An argument with this name is treated like an unnamed one, so FindDBValue may still bind
        /// it by position.
        /// </summary>
        private readonly string _paramPlaceholder = "?";

        private readonly DBTypeEntityCollection _dbTypeEntries;

        /// <summary>
        /// Holds procedure metadata keyed by command text, compared case-insensitively; only names
        /// with exactly one overload are stored, and the size is bounded by the SPCache setting.
        /// </summary>
        private readonly IDictionary<string, ProcedureInfo> _procParms;

        /// <summary>
        /// 是否在参数值列表中列出的参数与存储过程的参数数量不匹配时抛出异常。
        /// </summary>
        protected virtual bool ThrowExceptionIfMisParameter => false;

        #region Properties of DBDriverBase

        /// <summary>
        /// With a proxy, the proxy's Connection is cast with "as", so an object that is not an
        /// IDbConnection comes back as null.
        /// </summary>
        protected IDbConnection DbConnection
        {
            get => _dbConnectionProxy == null ? _dbConnection : _dbConnectionProxy.Connection as IDbConnection;
        }

        /// <summary>
        /// Every method that begins, ends or attaches a transaction goes through this property, so
        /// all of them see the proxy's transaction whenever a proxy is set.
        /// </summary>
        private IDbTransaction DbTransaction
        {
            get => _dbConnectionProxy == null ? _dbTransaction : _dbConnectionProxy.Transaction as IDbTransaction;
            // Routes the write to the same place the getter reads from, so after a proxy is set,
            // clearing the transaction clears it on the proxy.
            set
            {
                if (_dbConnectionProxy == null)
                {
                    _dbTransaction = value;
                }
                else
                {
                    _dbConnectionProxy.Transaction = value;
                }
            }
        }
        #endregion

        #region Database configuration methods
        /// <summary>
        /// Casts the subclass's DatabaseType enum to int and always reports success.
        /// </summary>
        public int DoGetDatabaseType(out int databaseType)
        {
            databaseType = (int)DatabaseType;
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Lazily calls GetVersion and caches the result; if it returns null or whitespace nothing
        /// is kept, FAILURE is returned, and the next call asks the database again.
        /// </summary>
        public int DoGetVersion(out string strVersion)
        {
            if (string.IsNullOrWhiteSpace(_version))
            {
                _version = GetVersion();
            }
            strVersion = _version;
            if (!string.IsNullOrWhiteSpace(strVersion))
            {
                return DBDriverConstants.SUCCESS;
            }
            else
            {
                return DBDriverConstants.FAILURE;
            }
        }

        /// <summary>
        /// Follows the same lazy pattern as DoGetVersion: a blank user name is not cached and
        /// yields FAILURE, so a later call retries GetCurrentUser.
        /// </summary>
        public int DoGetCurrentUser(out string strCurrentUser)
        {
            if (string.IsNullOrWhiteSpace(_currentUser))
            {
                _currentUser = GetCurrentUser();
            }
            strCurrentUser = _currentUser;
            if (!string.IsNullOrWhiteSpace(strCurrentUser))
            {
                return DBDriverConstants.SUCCESS;
            }
            else
            {
                return DBDriverConstants.FAILURE;
            }

        }
        #endregion

        #region Connection methods
        /// <summary>
        /// Connects from a security connect string: the string is split into parts natively, the
        /// connection string is built with an empty password, and the password reaches the
        /// connection only through SetUserAndPassword as an unmanaged pointer. Exceptions become
        /// strMessage and a code from GetSqlDbCode, and FAILURE is returned.
        /// </summary>
        public int DoConnect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            iErrorCode = 0;
            strMessage = string.Empty;
            // Starts at zero so the finally block has a defined value to pass on if an exception
            // is thrown before the out argument is assigned.
            IntPtr lpszLogPass = IntPtr.Zero;
            try
            {
                GetSecurityConnectPropValue(strSecurityConnect, out var strDBMS, out var strDatabase,
                    out var strDBParm, out var strDBPass, out var strLock, out var strLogId, out lpszLogPass, out var strServer, out var strUserId);

                // The caller's parameters are merged first and EnableSecurity is written
                // afterwards, so any EnableSecurity value the caller supplied is replaced by
                // "true" for this connection.
                _dBParam.Update(dBParam);
                _dBParam.SetValue("EnableSecurity", "true");
                // The password is deliberately left empty here; it is supplied separately through
                // the pointer in the next step.
                DbConnection.ConnectionString = BuildConnectionString(strServer.ToString(), strDatabase.ToString(), strUserId.ToString(), string.Empty, _dBParam);
                // Must run after the connection string is assigned and before Open, because the
                // subclass hook works on the connection that is about to be opened.
                SetUserAndPassword(DbConnection, strUserId.ToString(), lpszLogPass);
                DbConnection.Open();

                return DBDriverConstants.SUCCESS;
            }
            catch (Exception ex)
            {
                strMessage = ex.Message;
                iErrorCode = GetSqlDbCode(ex);
            }
            finally
            {
                // The unmanaged password buffer is released on both success and failure, after
                // Open has already used it.
                PointerTypeHelper.FreeHGlobal(lpszLogPass);
                lpszLogPass = IntPtr.Zero;
                GC.Collect();
            }

            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// Plain connect: merges the caller's parameters into the instance set, builds the
        /// connection string with the subclass builder and opens it; any exception becomes
        /// strMessage, an error code and FAILURE.
        /// </summary>
        public int DoConnect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam,
            out string strMessage, out int iErrorCode)
        {
            iErrorCode = 0;
            strMessage = string.Empty;

            try
            {
                _dBParam.Update(dBParam);
                DbConnection.ConnectionString = BuildConnectionString(strServer, strDatabase, strUserid, strPassword, _dBParam);
                DbConnection.Open();

                return DBDriverConstants.SUCCESS;
            }
            catch (Exception ex)
            {
                strMessage = ex.Message;
                iErrorCode = GetSqlDbCode(ex);
            }

            return DBDriverConstants.FAILURE;
        }


        /// <summary>
        /// Closes the connection and drops the transaction reference, on the proxy when one is set,
        /// so a later DoCommit or DoRollback finds nothing to act on and reports success.
        /// </summary>
        public int DoDisConnect(out string strMessage)
        {
            strMessage = string.Empty;

            try
            {
                DbConnection.Close();
                DbTransaction = null;
                return DBDriverConstants.SUCCESS;
            }
            catch (Exception ex)
            {
                strMessage = ex.Message;
            }

            return DBDriverConstants.FAILURE;
        }
        #endregion

        #region Data operation methods

        /// <summary>
        /// Runs a text command with the arguments bound in order; the result carries the provider's
        /// affected-row count, and exceptions are converted into a failed ISQLResult.
        /// </summary>
        public ISQLResult DoExecuteNonQuery(string strSql, IDBArgumentList dbInArgumentList)
        {

            try
            {
                var dbCommand = CreateCommand(strSql, CommandType.Text, dbInArgumentList);
                var iEffectedCount = dbCommand.ExecuteNonQuery();

                return Succeed(iEffectedCount, strSql);
            }
            catch (Exception ex)
            {
                return Failed(ex, strSql);
            }
        }

        /// <summary>
        /// The raw reader is wrapped by the subclass together with its command; the result's
        /// affected count is always 0 because no count is available before the rows are read.
        /// </summary>
        public ISQLResult DoExecuteQuery(string strSql, CommandBehavior commandBehive, IDBArgumentList dbInArgumentList, out IDataReader dataReader)
        {
            dataReader = null;

            try
            {
                var dbCommand = CreateCommand(strSql, CommandType.Text, dbInArgumentList);
                var reader = dbCommand.ExecuteReader(commandBehive);

                dataReader = CreateDataReader(dbCommand, reader);
                return Succeed(0, strSql);
            }
            catch (Exception ex)
            {
                return Failed(ex, strSql);
            }
        }

        /// <summary>
        /// Executes a stored procedure that returns rows; CreateCommand resolves the overload and
        /// binds parameters. The return value and output list are built from the command's
        /// parameter collection right after ExecuteReader, through CreateParameterReader.
        /// </summary>
        public ISQLResult DoExecuteProcedure(string strProName, CommandBehavior commandBehive, IDBArgumentList dbInArgumentList,
            out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            objReturn = null;
            dataReader = null;
            dbOutArgumentList = null;

            try
            {
                var dbCommand = CreateCommand(strProName, CommandType.StoredProcedure, dbInArgumentList);
                var reader = dbCommand.ExecuteReader(commandBehive);

                dataReader = CreateDataReader(dbCommand, reader);
                objReturn = CreateReturnValue(dbCommand.Parameters);
                dbOutArgumentList = CreateOutputParameter(dbCommand.Parameters);
                return Succeed(0, strProName);
            }
            catch (Exception ex)
            {
                return Failed(ex, strProName);
            }
        }

        /// <summary>
        /// Calls a stored procedure with ExecuteNonQuery, for procedures whose results come back
        /// only through the return value and output parameters, and reports the affected count.
        /// </summary>
        public ISQLResult DoExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn)
        {
            objReturn = null;
            dbOutArgumentList = null;

            try
            {
                var dbCommand = CreateCommand(strName, CommandType.StoredProcedure, dbInArgumentList);

                var effectedCount = dbCommand.ExecuteNonQuery();

                objReturn = CreateReturnValue(dbCommand.Parameters);
                dbOutArgumentList = CreateOutputParameter(dbCommand.Parameters);

                return Succeed(effectedCount, strName);
            }
            catch (Exception ex)
            {
                return Failed(ex, strName);
            }
        }
        #endregion

        #region Database cursor data operation methods

        /// <summary>
        /// Takes the isolation level from the Isolation parameter; only when that key is absent
        /// does it fall back to ReadCommitted. An unrecognised value still counts as present and
        /// yields Unspecified.
        /// </summary>
        public int DoBeginTransaction(out string strMessage)
        {
            strMessage = string.Empty;

            try
            {
                if (!TryGetIsolationLevel(out var level))
                {
                    level = IsolationLevel.ReadCommitted;
                }
                DbTransaction = DbConnection.BeginTransaction(level);

                return DBDriverConstants.SUCCESS;
            }
            catch (Exception ex)
            {
                strMessage = ex.Message;
                return DBDriverConstants.FAILURE;
            }
        }

        /// <summary>
        /// Reports success when there is no current transaction. The finally block clears the
        /// transaction even when Commit throws, so a failed commit cannot be retried on the same
        /// transaction object.
        /// </summary>
        public int DoCommit(out string strMessage)
        {
            strMessage = string.Empty;

            if (DbTransaction != null)
            {
                try
                {
                    DbTransaction.Commit();
                }
                catch (Exception ex)
                {
                    strMessage = ex.Message;
                    return DBDriverConstants.FAILURE;
                }
                finally
                {
                    DbTransaction = null;
                }
            }

            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Mirrors DoCommit: with no transaction it reports success, and the transaction reference
        /// is cleared whether Rollback succeeds or fails.
        /// </summary>
        public int DoRollback(out string strMessage)
        {
            strMessage = string.Empty;

            if (DbTransaction != null)
            {
                try
                {
                    DbTransaction.Rollback();
                }
                catch (Exception ex)
                {

                    strMessage = ex.Message;
                    return DBDriverConstants.FAILURE;
                }
                finally
                {
                    DbTransaction = null;
                }
            }

            return DBDriverConstants.SUCCESS;
        }


        /// <summary>
        /// Hands out the instance's own parameter object, so changes the caller makes to it affect
        /// later commands of this driver.
        /// </summary>
        public int DoGetDBParam(out IDBParam dBParam)
        {
            dBParam = _dBParam;
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Creates the proxy lazily from the current connection and transaction field. From then on
        /// DbConnection and DbTransaction read and write through the proxy, which lets another
        /// driver that receives it share the same connection and transaction.
        /// </summary>
        public int DoGetConnectionProxy(out object connectionProxy)
        {
            if (_dbConnectionProxy == null)
            {
                _dbConnectionProxy = new AdoConnectionProxy
                {
                    Connection = _dbConnection,
                    Transaction = _dbTransaction
                };
            }

            connectionProxy = _dbConnectionProxy;
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Any object that is not an IAdoConnectionProxy, including null, clears the proxy. The
        /// driver then falls back to its own connection and to whatever _dbTransaction held before
        /// the proxy was set.
        /// </summary>
        public int DoSetConnectionProxy(object connectionProxy)
        {
            _dbConnectionProxy = connectionProxy as IAdoConnectionProxy;
            return DBDriverConstants.SUCCESS;
        }

        #endregion

        #region Standard api
        /// <summary>
        /// Prepares and then cancels a text command to check its syntax with the server without
        /// executing it; no parameters are bound, and the result reports 0 affected rows.
        /// </summary>
        public ISQLResult DoPrepareCommand(string strCommand)
        {
            var dbCommand = CreateDbCommand(strCommand, CommandType.Text);
            try
            {
                dbCommand.Prepare();
                dbCommand.Cancel();
                return Succeed(0, strCommand);
            }
            catch (Exception ex)
            {
                Failed(ex, strCommand);
                return Failed(ex, strCommand);
            }
        }
        #endregion

        #region Generate methods

        /// <summary>
        /// Gives subclasses the type entity collection built by CreateEntityCollection in the
        /// constructor.
        /// </summary>
        protected DBTypeEntityCollection GetDBTypeEntityCollection() => _dbTypeEntries;

        /// <summary>
        /// Last step of CreateDbCommand, so an override can change or replace the timeout and
        /// transaction that were set just before.
        /// </summary>
        protected virtual void SetCommandSpecialProperty(IDbCommand command) { }

        /// <summary>
        /// Called for a schema parameter that got no argument. Output and InputOutput parameters
        /// are still created, with a null value, so their results can be read back. An unmatched
        /// Input parameter returns null and is left off the command, leaving the database to apply
        /// its default.
        /// </summary>
        protected virtual IDbDataParameter CreateMissedParameter(IDbCommand dbCommand, bool isProcedure,
            IParameterSchema parameter, DBTypeEntity dBType, IList<IDBValue> dbValues)
        {
            if (parameter.GetDirection() == (int)ParameterDirection.Output || parameter.GetDirection() == (int)ParameterDirection.InputOutput)
            {
                return dBType.CreateProcedureParameter(dbCommand, null, parameter);
            }
            return null;
        }

        protected virtual IParameterReader CreateParameterReader(IDataParameter parameter)
        {
            return new ParameterReaderBase(parameter);
        }

        /// <summary>
        /// Maps the integer codes 0 to 6 to single CommandBehavior flags; for example 4 gives
        /// SingleRow, and any other number, including negatives, gives Default.
        /// </summary>
        protected virtual CommandBehavior GetCommandBehavior(int commandBehive)
        {
            switch (commandBehive)
            {
                case 0:
                    return CommandBehavior.Default;
                case 1:
                    return CommandBehavior.SingleResult;
                case 2:
                    return CommandBehavior.SchemaOnly;
                case 3:
                    return CommandBehavior.KeyInfo;
                case 4:
                    return CommandBehavior.SingleRow;
                case 5:
                    return CommandBehavior.SequentialAccess;
                case 6:
                    return CommandBehavior.CloseConnection;
                default:
                    return CommandBehavior.Default;
            }
        }

        /// <summary>
        /// First tries a name match in three ways: exact, with "@" removed from the argument name,
        /// or with "@" added to it. If nothing matches, it falls back to the argument at the
        /// parameter's index. That argument is used only when its by-reference flag agrees with the
        /// parameter direction and it is unnamed or named "?"; a named argument that failed the
        /// name match is never bound by position.
        /// </summary>
        protected virtual IDBValue FindDBValue(IList<IDBValue> dbValues, IParameterSchema dbParameter, int dbParameterIndex)
        {
            var value = dbValues.FirstOrDefault(m =>
            {
                var dbValueName = m.GetName();
                if (!string.IsNullOrWhiteSpace(dbValueName))
                {
                    bool equals = dbValueName.Equals(dbParameter.GetName(), StringComparison.OrdinalIgnoreCase);
                    if (!equals && dbValueName.StartsWith(_pbParamPrefix))
                    {
                        equals = dbValueName.Substring(1).Equals(dbParameter.GetName(), StringComparison.OrdinalIgnoreCase);
                    }
                    if (!equals && !dbValueName.StartsWith(_pbParamPrefix))
                    {
                        equals = (_pbParamPrefix + dbValueName).Equals(dbParameter.GetName(), StringComparison.OrdinalIgnoreCase);
                    }
                    return equals;
                }
                return false;
            });
            if (value == null && dbParameterIndex < dbValues.Count)
            {
                // A ref argument pairs only with a non-Input parameter and a plain argument only
                // with an Input parameter; for example a plain value at index 1 is not bound to an
                // Output parameter at index 1.
                if ((dbValues[dbParameterIndex].IsRef() && dbParameter.GetDirection() != (int)ParameterDirection.Input) ||
                    (!dbValues[dbParameterIndex].IsRef() && dbParameter.GetDirection() == (int)ParameterDirection.Input))
                {
                    value = dbValues[dbParameterIndex];
                    var dbValueName = value.GetName();
                    if (!string.IsNullOrWhiteSpace(dbValueName) && !_paramPlaceholder.Equals(dbValueName))
                    {
                        return null;
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Returns true whenever the Isolation key is present, even if the text is not recognised,
        /// in which case the level stays Unspecified. Matching is case-insensitive through ToUpper,
        /// so "rr" and "Repeatable Read" both give RepeatableRead.
        /// </summary>
        protected virtual bool TryGetIsolationLevel(out IsolationLevel isolationLevel)
        {
            isolationLevel = IsolationLevel.Unspecified;

            DoGetDBParam(out var dbParam);
            if (dbParam != null && dbParam.TryGetValue("Isolation", out string isolation))
            {
                switch (isolation.ToUpper())
                {
                    case "TC":
                        isolationLevel = IsolationLevel.Chaos;
                        break;
                    case "CHAOS":
                        isolationLevel = IsolationLevel.Chaos;
                        break;
                    case "NONE SPECIFIED":
                        isolationLevel = IsolationLevel.Unspecified;
                        break;
                    case "RC":
                        isolationLevel = IsolationLevel.ReadCommitted;
                        break;

                    case "READ COMMITTED":
                        isolationLevel = IsolationLevel.ReadCommitted;
                        break;

                    case "RU":
                        isolationLevel = IsolationLevel.ReadUncommitted;
                        break;
                    case "READ UNCOMMITTED":
                        isolationLevel = IsolationLevel.ReadUncommitted;
                        break;
                    case "RR":
                        isolationLevel = IsolationLevel.RepeatableRead;
                        break;
                    case "REPEATABLE READ":
                        isolationLevel = IsolationLevel.RepeatableRead;
                        break;
                    case "TS":
                        isolationLevel = IsolationLevel.Serializable;
                        break;
                    case "SERIALIZABLE TRANSACTIONS":
                        isolationLevel = IsolationLevel.Serializable;
                        break;
                    case "SNAPSHOT":
                        isolationLevel = IsolationLevel.Snapshot;
                        break;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hook run after procedure parameters are added, receiving the chosen overload so a
        /// subclass can adjust the command for it.
        /// </summary>
        protected virtual void ConfigProcedureCommand(IDbCommand dbCommand, ProcedureInfo procedureInfo) { }

        /// <summary>
        /// Wraps the first ReturnValue parameter found in collection order; returns null when the
        /// command has none.
        /// </summary>
        protected IDBValue CreateReturnValue(IDataParameterCollection cmdParms)
        {
            foreach (var item in cmdParms)
            {
                var parameter = item as IDataParameter;
                if (parameter != null && (parameter.Direction == ParameterDirection.ReturnValue))
                {
                    var dbValue = new DBValue();
                    var parameterReader = CreateParameterReader(parameter);
                    dbValue.SetParameterReader(parameterReader);
                    return dbValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Collects Output and InputOutput parameters in collection order; when there are none, the
        /// result is an empty list rather than null.
        /// </summary>
        protected IDBArgumentList CreateOutputParameter(IDataParameterCollection parameters)
        {
            var dbArgumentList = new DBArgumentList();
            foreach (var item in parameters)
            {
                var parameter = item as IDataParameter;
                if (parameter != null)
                {
                    if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.InputOutput)
                    {
                        var dbValue = new DBValue();
                        var reader = CreateParameterReader(parameter);
                        dbValue.SetParameterReader(reader);
                        dbArgumentList.AddArgument(dbValue);
                    }
                }
            }

            return dbArgumentList;
        }

        /// <summary>
        /// Chooses one overload for the arguments, checking in order. No candidates gives Empty.
        /// Exactly one candidate is returned without checking the arguments. With no arguments, it
        /// prefers an overload with no parameters, then one with no Input or InputOutput
        /// parameters, then one whose Input parameters all have defaults. With arguments, it tries
        /// a positional type match, then a name match, then an equal count of non-return
        /// parameters, then input-parameter names, and finally takes the first candidate.
        /// </summary>
        protected ProcedureInfo GetMatchProcedureWithArgument(IReadOnlyList<ProcedureInfo> procedures, IDBArgumentList argumentList)
        {
            if (procedures == null || procedures.Count < 1)
            {
                return ProcedureInfo.Empty();
            }
            if (procedures.Count == 1)
            {
                return procedures.FirstOrDefault();
            }

            // With nothing to bind, only overloads callable without inputs are considered, and
            // Empty is returned if none qualifies.
            if (argumentList == null || argumentList.GetCount() == 0) 
            {
                
                var oper = procedures.FirstOrDefault(m => m.Parameters.Count == 0);
                if (oper == null)
                {
                    oper = procedures.FirstOrDefault(m => !m.Parameters.Any(p => p.GetDirection() == (int)ParameterDirection.Input ||
                         p.GetDirection() == (int)ParameterDirection.InputOutput));
                }

                if (oper == null)
                {
                    oper = procedures.FirstOrDefault(m => !m.Parameters.Any(p => p.GetDefaultValue() == null && p.GetDirection() == (int)ParameterDirection.Input));
                }

                return oper == null ? ProcedureInfo.Empty() : oper;
            }

            // Match the parameter name, direction, and type, and the order of the parameter
            foreach (var procedure in procedures)
            {
                // Only named, non-return parameters count, so an overload with a return value and
                // two named parameters matches a two-argument list.
                var parameters = procedure.Parameters.Where(p =>
                   !string.IsNullOrWhiteSpace(p.GetName()) && (p.GetDirection() != (int)ParameterDirection.ReturnValue)).ToList();
                if (parameters.Count == argumentList.GetCount())
                {
                    if (IsProcedureMatch(parameters, argumentList))
                    {
                        return procedure;
                    }
                }
            }

            // Match the parameter name, direction
            ProcedureInfo targetProcedure = GetMatchProcedureWithParameterName(procedures, argumentList);
            // Name matching failed, so a plain count of non-return parameters is tried next, this
            // time including unnamed ones.
            if (targetProcedure == null)
            {
                // Match the number of input parameter
                targetProcedure = procedures.FirstOrDefault(m => m.Parameters.Where(p => p.GetDirection() != (int)ParameterDirection.ReturnValue).Count()
                    == argumentList.GetCount());
                if (targetProcedure == null)
                {
                    // Match the input parameter name
                    targetProcedure = GetMatchProcedureWithInputParameter(procedures, argumentList);
                    if (targetProcedure == null)
                    {
                        targetProcedure = procedures.FirstOrDefault();
                    }
                }
            }
            return targetProcedure;
        }

        /// <summary>
        /// On a cache hit it returns a one-item list. On a miss it asks the subclass schema: a
        /// single result is cached and returned, while several overloads are returned without
        /// caching, so each call repeats the lookup. It throws when nothing is found, including
        /// when GetProcedureSchema returns null.
        /// </summary>
        protected IReadOnlyList<ProcedureInfo> GetProcedureInfo(string sqlText, string procName)
        {
            if (!_procParms.TryGetValue(sqlText, out var procedureInfo))
            {
                var procedureExtensions = GetProcedureSchema();
                if (procedureExtensions != null)
                {
                    var procedureInfos = procedureExtensions.GetProcedureInfo(procName);
                    if (procedureInfos.Count == 1)
                    {
                        procedureInfo = procedureInfos.FirstOrDefault();
                        // SPCache sets the cache bound; when it is absent, 50 is used.
                        if (!_dBParam.TryGetValue<int>("SPCache", out var spCacheSize))
                        {
                            spCacheSize = 50;
                        }
                        // Count is checked before the insert, so with the default 50 the first
                        // removal happens when 51 entries already exist. The entry removed is
                        // whichever one enumeration yields first.
                        if (_procParms.Count > spCacheSize)
                        {
                            var firstItem = _procParms.FirstOrDefault();
                            _procParms.Remove(firstItem);
                        }
                        _procParms[sqlText] = procedureInfo;
                    }
                    else if (procedureInfos.Count > 1)
                    {
                        return procedureInfos;
                    }
                }
            }

            if (procedureInfo == null)
            {
                throw new Exception(string.Format(Resources.GetText("MESSAGE_ERROR_PROCEDURE_NOTEXISTS"), procName));
            }

            return new List<ProcedureInfo> { procedureInfo };
        }

        /// <summary>
        /// 生成需要执行的命令的参数。
        /// </summary>
        /// <param name="parameters">参数值列表中的参数</param>
        /// <param name="dbParameters">数据库返回的参数</param>
        /// <returns></returns>
        protected IReadOnlyList<IParameterSchema> RebuildExecuteCommandParameter(IReadOnlyList<IParameterSchema> parameters, IReadOnlyList<IParameterSchema> dbParameters)
        {
            var matchedParms = new List<IParameterSchema>();
            var result = new List<IParameterSchema>();
            // If the caller described no return value, the database's return-value parameter is
            // removed, so positional matching below is not shifted by it.
            if (!parameters.Any(m => m.GetDirection() == (int)ParameterDirection.ReturnValue))
            {
                dbParameters = dbParameters.Where(m => m.GetDirection() != (int)ParameterDirection.ReturnValue).ToList();
            }
            for (int i = 0; i < parameters.Count; i++)
            {
                IParameterSchema procParameter = null;
                var parameterName = parameters[i].GetName();
                if (parameters[i].GetDirection() == (int)ParameterDirection.ReturnValue)
                {
                    // The return value parameter no use the parameter name. so use the direction directly first.
                    procParameter = dbParameters.FirstOrDefault(m => m.GetDirection() == (int)ParameterDirection.ReturnValue);
                }
                else if (!string.IsNullOrWhiteSpace(parameterName))
                {
                    procParameter = dbParameters.FirstOrDefault(m => parameterName.Equals(m.GetName(), StringComparison.OrdinalIgnoreCase));
                    // Retries without the leading "@", so a caller name "@qty" matches a database
                    // parameter named "qty"; a lone "@" is not tried.
                    if (procParameter == null && parameterName.StartsWith(_pbParamPrefix) && parameterName.Length > 1)
                    {
                        procParameter = dbParameters.FirstOrDefault(m => parameterName.Substring(1).Equals(m.GetName(), StringComparison.OrdinalIgnoreCase));
                    }
                }
                else if (i < dbParameters.Count)
                {
                    // When the counts are equal, positions correspond one to one; otherwise the
                    // first unused database parameter of the same direction or InputOutput is
                    // taken, falling back to the one at the same index.
                    if (dbParameters.Count == parameters.Count)
                    {
                        procParameter = dbParameters[i];
                    }
                    else
                    {
                        // Gets the unused parameter with the same direction
                        procParameter = dbParameters.FirstOrDefault(m => (m.GetDirection() == parameters[i].GetDirection() || m.GetDirection() == (int)ParameterDirection.InputOutput) && !matchedParms.Contains(m))
                            ?? dbParameters[i];
                    }
                }

                if (procParameter != null)
                {
                    var defaultValue = _dbTypeEntries.Find(procParameter.GetTypeName()).ChangeValueType(parameters[i].GetDefaultValue());
                    var newParameter = new ParamaterSchemaBase(i, procParameter.GetName(), (ParameterDirection)procParameter.GetDirection(), procParameter.GetTypeName(),
                        procParameter.GetPrecision(), procParameter.GetScale(), procParameter.GetLength(), defaultValue);
                    result.Add(newParameter);
                    // Recording the match stops the same database parameter from being chosen
                    // again by the direction-based search for later unnamed parameters.
                    matchedParms.Add(procParameter);
                }
            }
            return result;
        }
        /// <summary>
        /// 判断是否使用当前的参数
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected virtual bool IgnoreParameter(IParameterSchema parameter) => false;

        #endregion

        #region Tools methods

        /// <summary>
        /// Builds a failed result whose code comes from the subclass's GetSqlDbCode and whose
        /// affected count is 0.
        /// </summary>
        protected ISQLResult Failed(Exception exception, string sqlText)
        {
            return new SQLResultBase(GetSqlDbCode(exception), 0, sqlText, exception.Message);
        }

        protected ISQLResult Succeed(int iEffectedCount, string sqlText)
        {
            return new SQLResultBase(DBDriverConstants.SUCCESS, iEffectedCount, sqlText, string.Empty);
        }

        /// <summary>
        /// Copies the arguments into a list in index order; a null argument list gives an empty
        /// list.
        /// </summary>
        protected IList<IDBValue> ToDBValueList(IDBArgumentList dBArgumentList)
        {
            var dbValues = new List<IDBValue>();
            if (dBArgumentList == null)
            {
                return dbValues;
            }
            var count = dBArgumentList.GetCount();
            for (int i = 0; i < count; i++)
            {
                dbValues.Add(dBArgumentList.GetArgument(i));
            }
            return dbValues;
        }

        /// <summary>
        /// Attaches the current transaction so the command runs inside it, and applies
        /// CommandTimeOut only when that parameter is set, otherwise keeping the provider default.
        /// </summary>
        protected IDbCommand CreateDbCommand(string sqlText, CommandType commandType)
        {
            var dbCommand = DbConnection.CreateCommand();
            dbCommand.CommandText = sqlText;
            dbCommand.CommandType = commandType;
            if (DbTransaction != null)
            {
                dbCommand.Transaction = DbTransaction;
            }
            if (_dBParam.TryGetValue<int>("CommandTimeOut", out var timeout))
            {
                dbCommand.CommandTimeout = timeout;
            }

            SetCommandSpecialProperty(dbCommand);
            return dbCommand;
        }

        /// <summary>
        /// Trims surrounding whitespace and requires the keyword to be followed by a space; for
        /// example "  Select * from t" returns true, while "selectx" returns false.
        /// </summary>
        protected bool IsCRUDCommand(string sqlText)
        {
            if (!string.IsNullOrWhiteSpace(sqlText))
            {
                var trimText = sqlText.Trim();
                if (trimText.StartsWith("select ", StringComparison.OrdinalIgnoreCase) ||
                    trimText.StartsWith("update ", StringComparison.OrdinalIgnoreCase) ||
                    trimText.StartsWith("insert ", StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Text commands bind the arguments in order. For a procedure, the command text is used
        /// both as the cache key and as the procedure name, and the chosen overload drives
        /// parameter creation and the subclass configuration hook.
        /// </summary>
        protected IDbCommand CreateCommand(string strSqlText, CommandType commandType, IDBArgumentList argumentList)
        {
            var dbCommand = CreateDbCommand(strSqlText, commandType);

            if (commandType == CommandType.Text)
            {
                CreateParameter(dbCommand, argumentList);
            }
            else
            {
                var procParams = GetProcedureInfo(strSqlText, strSqlText);
                var procParam = GetMatchProcedureWithArgument(procParams, argumentList);
                // Passes !IsProcedure as isFunction, and CreateProcedureParameter passes
                // !isFunction on to CreateMissedParameter, so that hook receives the original
                // IsProcedure value.
                CreateProcedureParameter(dbCommand, !procParam.IsProcedure, argumentList, procParam.Parameters);
                ConfigProcedureCommand(dbCommand, procParam);
            }

            return dbCommand;
        }

        /// <summary>
        /// Walks the overload's parameters in schema order and binds each one to the argument
        /// FindDBValue picks for it, using each argument at most once. A parameter without an
        /// argument goes to CreateMissedParameter. If ThrowExceptionIfMisParameter is on, it throws
        /// when not every argument was used.
        /// </summary>
        protected virtual void CreateProcedureParameter(IDbCommand command, bool isFunction, IDBArgumentList argumentList, IReadOnlyList<IParameterSchema> parameters)
        {
            var matchedInputsVals = new List<IDBValue>();
            var inputsVals = ToDBValueList(argumentList);
            var parms = parameters.ToList();
            for (int i = 0; i < parms.Count; i++)
            {
                var dbType = _dbTypeEntries.Find(parms[i].GetTypeName());
                IDbDataParameter parameter = null;
                if (IgnoreParameter(parms[i]))
                {
                    continue;
                }

                // A return-value parameter never takes an argument, so it is created without a
                // value.
                if (parms[i].GetDirection() == (int)ParameterDirection.ReturnValue)
                {
                    parameter = dbType.CreateProcedureParameter(command, null, parms[i]);
                    // Removing it and stepping i back means the next schema parameter lands on
                    // index 0. For schema [return, @a, @b] and arguments [x, y], @a is then paired
                    // with x by position.
                    parms.Remove(parms[i]);
                    i--;
                }
                else
                {
                    var inputVal = FindDBValue(inputsVals, parms[i], i);
                    // Skips an argument that was already bound, so one value cannot fill two
                    // parameters through name and position matching.
                    if (inputVal != null && !matchedInputsVals.Contains(inputVal))
                    {
                        matchedInputsVals.Add(inputVal);
                        parameter = dbType.CreateProcedureParameter(command, inputVal, parms[i]);
                    }
                }

                if (parameter == null)
                {
                    parameter = CreateMissedParameter(command, !isFunction, parms[i], dbType, inputsVals);
                }
                if (parameter != null)
                {
                    command.Parameters.Add(parameter);
                }
            }
            // In the base class this is false, so surplus or unused arguments are ignored unless a
            // subclass turns the check on.
            if (ThrowExceptionIfMisParameter && matchedInputsVals.Count != inputsVals.Count)
            {
                throw new ArgumentException(string.Format(Resources.GetText("MESSAGE_ERROR_PARARAMETER_MISMATCH"), command.CommandText));
            }
        }

        /// <summary>
        /// Receives a pointer to the unmanaged password buffer, which DoConnect frees after Open
        /// returns, so an override must not keep the pointer beyond the call.
        /// </summary>
        protected virtual void SetUserAndPassword(IDbConnection dbConnection, string userid, IntPtr lpszPassword) { }

        /// <summary>
        /// Adds one parameter per argument in order, choosing the type entity from the value itself
        /// because text commands have no schema; a null list adds nothing.
        /// </summary>
        protected void CreateParameter(IDbCommand command, IDBArgumentList argumentList)
        {
            var count = argumentList == null ? 0 : argumentList.GetCount();
            for (int i = 0; i < count; i++)
            {
                var dbValue = argumentList.GetArgument(i);
                var parameter = _dbTypeEntries.Find(dbValue).CreateParameter(command, dbValue);
                command.Parameters.Add(parameter);
            }
        }

        /// <summary>
        /// Callers guarantee equal counts; parameters and arguments are compared pair by pair by
        /// position, and the first mismatch ends the check.
        /// </summary>
        private bool IsProcedureMatch(IList<IParameterSchema> parameters, IDBArgumentList argumentList)
        {
            bool match = true;
            for (int i = 0; i < parameters.Count; i++)
            {
                if (!IsParameterMatch(parameters[i], argumentList.GetArgument(i)))
                {
                    match = false;
                    break;
                }
            }
            return match;
        }

        /// <summary>
        /// Takes the type from the actual value, or from the declared CLR type when the value is
        /// null. If neither exists, the argument matches only when it is unnamed or has the same
        /// name. A database type with no known entity is treated as compatible.
        /// </summary>
        private bool IsParameterMatch(IParameterSchema parameter, IDBValue dbValue)
        {
            var parameterValue = dbValue.GetValue();
            var valueType = parameterValue != null ? parameterValue.GetType() : dbValue.GetCSType();
            if (valueType == null)
            {
                var dbValueName = dbValue.GetName();
                return string.IsNullOrWhiteSpace(dbValueName) || dbValueName.Equals(parameter.GetName(), StringComparison.OrdinalIgnoreCase);
            }
            var parameterType = parameter.GetTypeName();
            var dbType = _dbTypeEntries.Find(parameterType);
            if (dbType == null)
            {
                return true;
            }
            return dbType.IsTypeCompatiable(valueType);
        }

        /// <summary>
        /// Returns the first overload whose named, non-return parameters equal the argument count
        /// and whose names match position by position; null when none does.
        /// </summary>
        protected ProcedureInfo GetMatchProcedureWithParameterName(IReadOnlyList<ProcedureInfo> procedures, IDBArgumentList argumentList)
        {
            foreach (var procedure in procedures)
            {
                var parameters = procedure.Parameters.Where(p =>
                   !string.IsNullOrWhiteSpace(p.GetName()) && (p.GetDirection() != (int)ParameterDirection.ReturnValue)).ToList();
                if (parameters.Count == argumentList.GetCount())
                {
                    if (IsParameterNameMatch(parameters, argumentList))
                    {
                        return procedure;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Like the name match, but compares only Input and InputOutput parameters, so Output
        /// parameters are ignored when counting.
        /// </summary>
        protected ProcedureInfo GetMatchProcedureWithInputParameter(IReadOnlyList<ProcedureInfo> procedures, IDBArgumentList argumentList)
        {
            foreach (var procedure in procedures)
            {
                var parameters = procedure.Parameters.Where(p =>
                   p.GetDirection() == (int)ParameterDirection.Input || p.GetDirection() == (int)ParameterDirection.InputOutput).ToList();
                if (parameters.Count == argumentList.GetCount())
                {
                    if (IsParameterNameMatch(parameters, argumentList))
                    {
                        return procedure;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false when EnableSecurity cannot be read as a bool, so a driver builds a normal
        /// connection string unless the secure DoConnect path has set it.
        /// </summary>
        protected bool EnableSecurityString(IDBParam dbparam)
        {
            if (dbparam.TryGetValue<bool>("EnableSecurity", out var enableSecurity))
            {
                return enableSecurity;
            }
            return false;
        }

        private bool IsParameterNameMatch(IList<IParameterSchema> parameters, IDBArgumentList argumentList)
        {
            for (int i = 0; i < parameters.Count; i++)
            {
                var parameterName = parameters[i].GetName();
                var dbValue = argumentList.GetArgument(i);
                if (string.IsNullOrWhiteSpace(parameterName) || !parameterName.Equals(dbValue.GetName(), StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Allocates fixed-capacity buffers, 256 characters each except 7680 for the DB parameter
        /// text, plus 256 bytes of unmanaged memory for the password. The caller owns that pointer
        /// and must free it, as DoConnect does in its finally block.
        /// </summary>
        public static void GetSecurityConnectPropValue(string secutiryString, out StringBuilder strDBMS,
            out StringBuilder strDatabase, out StringBuilder strDBParm, out StringBuilder strDBPass, out StringBuilder strLock,
            out StringBuilder strLogId, out System.IntPtr lpszLogPass, out StringBuilder strServer, out StringBuilder strUserId)
        {
            strDBMS = new StringBuilder(256);
            strDatabase = new StringBuilder(256);
            strDBParm = new StringBuilder(7680);
            strDBPass = new StringBuilder(256);
            strLock = new StringBuilder(256);
            strServer = new StringBuilder(256);
            strUserId = new StringBuilder(256);
            strLogId = new StringBuilder(256);
            lpszLogPass = Marshal.AllocHGlobal(256);

            DBI_GetSecurityConnectPropValue(secutiryString, strDBMS, strDatabase, strDBParm, strDBPass, strLock, strLogId, lpszLogPass, strServer, strUserId);
        }
        #endregion
    }
}
