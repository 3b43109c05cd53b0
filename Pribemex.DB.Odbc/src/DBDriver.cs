/*
 * Opens an ODBC connection from a DSN-based connection string, picks a database-specific IDBDriver
 * for it, and forwards nearly every later call to that inner driver. The connection, the chosen
 * driver, a cached parameter set and a connection proxy are kept in fields and reused across
 * calls. A Connect overload, or SetConnectionProxy with a proxy holding an OdbcConnection, has to
 * run first. Until then _dbDriver is null and the plain forwarding members throw
 * NullReferenceException. GetDBParam, GetDBConnectionStringBuilder and GetConnectionProxy still
 * work without a driver, and GetDataPipeLine reports FAILURE.
 */
using System;
using System.Text;
using System.Data.Common;
using System.Data.Odbc;
using System.Runtime.InteropServices;
using Pribemex.DB.Base;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Odbc
{
    [DBDriver(2, "Pribemex.DB.Odbc")]
    public class DBDriver : IDBDriver
    {
        /// <summary>
        /// Flavour-specific driver that does the real work. It stays null until a Connect succeeds
        /// in opening the connection, or until SetConnectionProxy supplies an OdbcConnection.
        /// </summary>
        private IDBDriver _dbDriver = null;
        /// <summary>
        /// Parameter set handed out by GetDBParam. It is refreshed from the inner driver when one
        /// exists, otherwise it is created once as a DBParamBase and kept.
        /// </summary>
        private IDBParam _dBParam = null;
        /// <summary>
        /// Created once and then reused by both Connect overloads and GetConnectionProxy. Each
        /// Connect overwrites its connection string before opening.
        /// </summary>
        private OdbcConnection _dbConnection = null;
        /// <summary>
        /// Proxy shared with the inner driver. GetConnectionProxy creates it lazily, and
        /// SetConnectionProxy replaces it.
        /// </summary>
        private IAdoConnectionProxy _connectionProxy = null;

        /// <summary>
        /// Like the other one-line members below, this passes straight through to _dbDriver and
        /// returns its result unchanged.
        /// </summary>
        public int GetVersion(out string strVersion)
        {
            return _dbDriver.GetVersion(out strVersion);
        }

        public int GetCurrentUser(out string strCurrentUser)
        {
            return _dbDriver.GetCurrentUser(out strCurrentUser);
        }

        public int GetDatabaseType(out int iDatabaseType)
        {
            return _dbDriver.GetDatabaseType(out iDatabaseType);
        }

        public int BeginTransaction()
        {
            return _dbDriver.BeginTransaction();
        }

        public int Commit()
        {
            return _dbDriver.Commit();
        }

        /// <summary>
        /// Secure connect. The password arrives as unmanaged memory and is read out with
        /// Marshal.PtrToStringUni. The userid passed to BuildConnectionString is the LogId.
        /// </summary>
        public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            // Only the LogId and the unmanaged password pointer are used here; the other parsed
            // parts are ignored, and the inner driver parses the same string again itself.
            DBDriverBase.GetSecurityConnectPropValue(strSecurityConnect, out StringBuilder strDBMS, out StringBuilder strDatabase, out StringBuilder strDBParm, out StringBuilder strDBPass, out StringBuilder strLock, out StringBuilder strLogId, out IntPtr hPassword, out _, out _);
            // A zero pointer yields a null string, which BuildConnectionString then treats as a
            // blank password and leaves out.
            string strPassword = Marshal.PtrToStringUni(hPassword);

            // This writes into the caller's parameter set. It makes BuildConnectionString clear
            // its local password copy once the connection string is built.
            dBParam.SetValue("EnableSecurity", "true");
            string strConnectionString = BuildConnectionString(strLogId.ToString(), strPassword, dBParam);

            if (_dbConnection == null)
            {
                _dbConnection = new OdbcConnection();
            }
            _dbConnection.ConnectionString = strConnectionString;
            try
            {
                _dbConnection.Open();

                // The flavour is chosen only after Open, because detection reads connection.Driver
                // and the DataSourceInformation schema from the live connection.
                _dbDriver = CreateDbDriver(_dbConnection);
                // The inner driver receives the original security string. Its return code, message
                // and error code are passed back as they are.
                return _dbDriver.Connect(strSecurityConnect, dBParam, out strMessage, out iErrorCode);
            }
            catch (Exception ex)
            {
                // A DbException reports its own ErrorCode. Any other exception, including one
                // thrown by the inner driver's Connect, maps to FAILURE. In both cases the message
                // comes from the exception.
                if (ex is DbException dbe)
                {
                    iErrorCode = dbe.ErrorCode;
                }
                else
                {
                    iErrorCode = DBDriverConstants.FAILURE;
                }

                strMessage = ex.Message;
            }
            finally
            {
                // This runs whether the open succeeded, failed or returned from inside the try. It
                // handles the connection string, which holds the password in plain text, and the
                // unmanaged password buffer.
                PointerTypeHelper.ClearData(strConnectionString);
                strConnectionString = null!;
                PointerTypeHelper.FreeHGlobal(hPassword);
                hPassword = IntPtr.Zero;

                GC.Collect();
            }

            // Reached only after the catch block has filled strMessage and iErrorCode.
            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// strServer and strDatabase do not go into the connection string; only they, the user and
        /// the password are passed on to the inner driver. Unlike the security overload, nothing is
        /// cleared afterwards.
        /// </summary>
        public int Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            string strConnectionString = BuildConnectionString(strUserid, strPassword, dBParam);

            if (_dbConnection == null)
            {
                _dbConnection = new OdbcConnection();
            }
            _dbConnection.ConnectionString = strConnectionString;
            try
            {
                _dbConnection.Open();

                _dbDriver = CreateDbDriver(_dbConnection);
                return _dbDriver.Connect(strServer, strDatabase, strUserid, strPassword, dBParam, out strMessage, out iErrorCode);
            }
            catch (Exception ex)
            {
                if (ex is DbException dbe)
                {
                    iErrorCode = dbe.ErrorCode;
                }
                else
                {
                    iErrorCode = DBDriverConstants.FAILURE;
                }

                strMessage = ex.Message;
            }

            return DBDriverConstants.FAILURE;
        }

        public int DisConnect()
        {
            return _dbDriver.DisConnect();
        }

        public ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList dbOutArgumentList,
            out IDBValue objReturn, out IDataReader dataReader)
        {
            return _dbDriver.ExecuteCommand(strSql, commandBehavior, out dbOutArgumentList, out objReturn, out dataReader);
        }

        public ISQLResult ExecuteNonQuery(string strSql, IDBArgumentList dbInArgumentList)
        {
            return _dbDriver.ExecuteNonQuery(strSql, dbInArgumentList);
        }

        public ISQLResult ExecuteProcedure(string strProName, int commandBehavior, IDBArgumentList dbInArgumentList,
            out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader)
        {
            return _dbDriver.ExecuteProcedure(strProName, commandBehavior, dbInArgumentList, out dbOutArgumentList, out objReturn, out dataReader);
        }

        public ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList dbInArgumentList,
            out IDataReader dataReader)
        {
            return _dbDriver.ExecuteQuery(strSql, commandBehavior, dbInArgumentList, out dataReader);
        }

        public ISQLResult ExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn)
        {
            return _dbDriver.ExecuteRPC(strName, dbInArgumentList, out dbOutArgumentList, out objReturn);
        }

        public int GetDBConfig(out IDBConfig configuration)
        {
            return _dbDriver.GetDBConfig(out configuration);
        }

        public int GetEventSchema(out IEventSchema eventSchema)
        {
            return _dbDriver.GetEventSchema(out eventSchema);
        }

        public int GetGroupSchema(out IGroupSchema groupSchema)
        {
            return _dbDriver.GetGroupSchema(out groupSchema);
        }

        public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
        {
            return _dbDriver.GetMetadataTypeSchema(out metadataTypeSchema);
        }

        public int GetPBEnvironment(out IPBEnvironment pBEnvironment)
        {
            return _dbDriver.GetPBEnvironment(out pBEnvironment);
        }

        public int GetProcedureSchema(out IProcedureSchema procedureSchema)
        {
            return _dbDriver.GetProcedureSchema(out procedureSchema);
        }

        public int GetSQLHelper(out ISQLHelper dBHelper)
        {
            return _dbDriver.GetSQLHelper(out dBHelper);
        }

        public int GetSynonymsSchema(out ISynonymsSchema synonymsSchema)
        {
            return _dbDriver.GetSynonymsSchema(out synonymsSchema);
        }

        public int GetTableSchema(out ITableSchema tableSchema)
        {
            return _dbDriver.GetTableSchema(out tableSchema);
        }

        public int GetUserSchema(out IUserSchema userSchema)
        {
            return _dbDriver.GetUserSchema(out userSchema);
        }

        public int GetViewSchema(out IViewSchema viewSchema)
        {
            return _dbDriver.GetViewSchema(out viewSchema);
        }

        public int Rollback()
        {
            return _dbDriver.Rollback();
        }

        public int GetTableManager(out ITableManager tableManager)
        {
            return _dbDriver.GetTableManager(out tableManager);
        }

        public int GetViewManager(out IViewManager viewManager)
        {
            return _dbDriver.GetViewManager(out viewManager);
        }

        public int GetUserManager(out IUserManager userManager)
        {
            return _dbDriver.GetUserManager(out userManager);
        }

        public int GetGroupManager(out IGroupManager groupManager)
        {
            return _dbDriver.GetGroupManager(out groupManager);
        }

        public int GetDBParam(out IDBParam dBParam)
        {
            int returnValue = DBDriverConstants.SUCCESS;
            if (_dbDriver != null)
            {
                // The inner driver's parameters replace the cached set, so a set created earlier
                // without a driver is dropped at this point.
                returnValue = _dbDriver.GetDBParam(out _dBParam);
            }
            else if (_dBParam == null)
            {
                _dBParam = new DBParamBase();
            }
            dBParam = _dBParam;

            return returnValue;
        }

        public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder)
        {
            // A fresh, empty builder is returned on every call, independent of any connection
            // state.
            dbConnectionStringBuilder = new OdbcConnectionStringBuilder();
            return DBDriverConstants.SUCCESS;
        }

        public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline)
        {
            // Without an inner driver the pipeline stays null and FAILURE is returned.
            dataPipeline = null!;
            if (_dbDriver != null)
            {
                return _dbDriver.GetDataPipeLine(sourceDriver, out dataPipeline);
            }

            return DBDriverConstants.FAILURE;
        }

        public int GetConnectionProxy(out object connectionProxy)
        {
            // The proxy is built only once. It wraps the existing connection, or a new unopened
            // one if none exists yet.
            if (_connectionProxy == null)
            {
                _dbConnection ??= new OdbcConnection();
                _connectionProxy = new AdoConnectionProxy
                {
                    Connection = _dbConnection
                };
            }
            if (_dbDriver != null)
            {
                // The proxy is pushed to the inner driver on every call, so a driver chosen after
                // the first call still gets it.
                _dbDriver.SetConnectionProxy(_connectionProxy);
            }
            connectionProxy = _connectionProxy;

            return DBDriverConstants.SUCCESS;
        }

        public int SetConnectionProxy(object connectionProxy)
        {
            // An object that is not an IAdoConnectionProxy is stored as null here.
            _connectionProxy = connectionProxy as IAdoConnectionProxy;
            if (_dbDriver == null)
            {
                // When no driver exists yet, a shared OdbcConnection stands in for Connect, and
                // the flavour is detected from it. _dbConnection itself is left unchanged.
                if (_connectionProxy.Connection is OdbcConnection odbcConnection)
                {
                    _dbDriver = CreateDbDriver(odbcConnection);
                }
            }
            if (_dbDriver != null)
            {
                // The object the caller passed is forwarded, not the cast field.
                _dbDriver.SetConnectionProxy(connectionProxy);
            }

            return DBDriverConstants.SUCCESS;
        }

        public ISQLResult PrepareCommand(string strCommand)
        {
            return _dbDriver.PrepareCommand(strCommand);
        }

        /// <summary>
        /// Detection order is the ODBC driver name first, then DataSourceProductName from the
        /// DataSourceInformation schema. Any exception during detection, or no match, yields the
        /// standard generic driver.
        /// </summary>
        /// <summary>
        /// The server's own error number from the first ODBC error record, which every flavour's
        /// GetSqlDbCode reports. A 0 (a driver manager error) or any other exception gives false.
        /// </summary>
        internal static bool TryGetNativeError(Exception ex, out int nativeError)
        {
            // For example, an OdbcException whose first record has NativeError 1205 gives true
            // with 1205. An OdbcException with an empty Errors collection gives 0 and false.
            nativeError = ex is OdbcException odbcEx && odbcEx.Errors.Count > 0 ? odbcEx.Errors[0].NativeError : 0;
            return nativeError != 0;
        }

        private IDBDriver CreateDbDriver(OdbcConnection connection)
        {
            try
            {
                // connection.Driver is tried first against the fixed names. A match there skips
                // the schema query entirely.
                IDBDriver createDriver = CreateDbDriver(connection.Driver, connection);
                if (createDriver == null)
                {
                    var dt = connection.GetSchema("DataSourceInformation");
                    var column = dt.Columns["DataSourceProductName"];
                    if (dt.Rows.Count > 0 && column != null)
                    {
                        // Only the first row is read. A DBNull cell becomes an empty string
                        // through ToString, which the name overload treats as no match.
                        string? driverName = dt.Rows[0][column.Ordinal]?.ToString();
                        createDriver = CreateDbDriver(driverName, connection);
                    }
                }

                if (createDriver != null)
                {
                    return createDriver;
                }
            }
            catch { }

            return new Pribemex.DB.Odbc.Standard.DBDriver(connection);
        }

        private string BuildConnectionString(string strUserid, string strPassword, IDBParam dbParam)
        {
            // Precedence runs as follows. When "datasource" is set, it alone is used and any "uid"
            // and "pwd" parameters are ignored. "dsn" is used only when "datasource" is absent,
            // and then "uid" and "pwd" override the arguments. With neither set, the string starts
            // with an empty "DSN=".
            string dsn = string.Empty;
            string uid = strUserid;
            string pwd = strPassword;
            if (dbParam.TryGetValue<string>("datasource", out string? ds))
            {
                dsn = ds!;
            }
            else
            {
                if (dbParam.TryGetValue("dsn", out string? dtDsn))
                {
                    dsn = dtDsn!;
                    if (dbParam.TryGetValue("uid", out string? userId))
                    {
                        uid = userId!;
                    }
                    if (dbParam.TryGetValue("pwd", out string? passWord))
                    {
                        pwd = passWord!;
                    }
                }
            }
            // Example: dsn "Sales", uid "dba", pwd "x" gives "DSN=Sales;UID=dba;PWD=x". A blank
            // uid or pwd is left out entirely; one holding ';' or '=' is put in braces.
            var strConnectionString = new StringBuilder("DSN=" + dsn);
            if (!string.IsNullOrWhiteSpace(uid))
            {
                // The final true selects ODBC quoting rules for the appended value.
                DbConnectionStringBuilder.AppendKeyValuePair(strConnectionString, "UID", uid, true);
            }
            if (!string.IsNullOrWhiteSpace(pwd))
            {
                DbConnectionStringBuilder.AppendKeyValuePair(strConnectionString, "PWD", pwd, true);
            }

            // Only the local copy is affected. The password is already in the returned string,
            // which the security Connect clears in its finally block.
            if (dbParam.TryGetValue<bool>("EnableSecurity", out bool bSecurity) && bSecurity && !string.IsNullOrWhiteSpace(pwd))
            {
                PointerTypeHelper.ClearData(pwd);
                pwd = null!;
            }
            return strConnectionString.ToString();
        }

        private IDBDriver? CreateDbDriver(string? driverName, OdbcConnection connection)
        {
            // Matching is against the whole string, ignoring case. For example, "oracle" selects
            // the Oracle driver, but "Oracle 19" matches nothing and returns null. A null or blank
            // name also returns null, so the caller moves on to its next source or to the Standard
            // driver.
            if (!string.IsNullOrWhiteSpace(driverName))
            {
                if ("SQL Anywhere".Equals(driverName, StringComparison.OrdinalIgnoreCase))
                {
                    return new Pribemex.DB.Odbc.SQLAnywhere.DBDriver(connection);
                }
                if ("Oracle".Equals(driverName, StringComparison.OrdinalIgnoreCase))
                {
                    return new Pribemex.DB.Odbc.Oracle.DBDriver(connection);
                }
                if ("Adaptive Server Enterprise".Equals(driverName, StringComparison.OrdinalIgnoreCase))
                {
                    return new Pribemex.DB.Odbc.ASE.DBDriver(connection);
                }
                if ("DB2".Equals(driverName, StringComparison.OrdinalIgnoreCase))
                {
                    return new Pribemex.DB.Odbc.DB2.DBDriver(connection);
                }
                if ("Informix".Equals(driverName, StringComparison.OrdinalIgnoreCase))
                {
                    return new Pribemex.DB.Odbc.Informix.DBDriver(connection);
                }
                if ("Access".Equals(driverName, StringComparison.OrdinalIgnoreCase))
                {
                    return new Pribemex.DB.Odbc.Access.DBDriver(connection);
                }
            }

            return null;
        }
    }
}
