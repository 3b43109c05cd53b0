/*
 * Loads an ADO.NET provider assembly from the file named by the DriverFile parameter, opens a
 * connection through it and wraps that connection in an inner Standard driver, to which DBDriver
 * forwards almost every interface call. Both public Connect overloads end in the private Connect.
 * It creates the project's DbProviderFactory wrapper, builds the connection string from the
 * provider's own builder keys, opens the connection and only then sets the inner driver. Until
 * that succeeds, forwarding methods report FAILURE or a failed SQL result carrying the
 * no-connection message. The wrapper attaches its assembly resolver only around each reflective
 * step, and when EnableSecurity is true the connection string and its login parts are wiped after
 * use.
 */
using Pribemex.DB.Base;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using IDataReader = Pribemex.DB.Base.IDataReader;

namespace Pribemex.DB.Custom
{
    [DBDriverAttribute(5, "Pribemex.DB.Standard")]
    public class DBDriver : IDBDriver
    {
        /// <summary>
        /// Inner driver that receives the forwarded calls; it is null until the private Connect
        /// finishes, and each successful Connect replaces it. Apart from Connect itself, only
        /// TryGetDBDriver reads it.
        /// </summary>
        private IDBDriver? _dbDriver;
        /// <summary>
        /// Assigned first in every private Connect, even when the connection later fails to open;
        /// GetDBConnectionStringBuilder dereferences it, so it needs a prior Connect.
        /// </summary>
        private DbProviderFactory? _dbProviderFactory;
        /// <summary>
        /// Fallback parameter set that GetDBParam hands out while no inner driver exists; once
        /// connected, the inner driver's set is returned instead.
        /// </summary>
        private readonly IDBParam _dbParm;

        public DBDriver()
        {
            _dbParm = new DBParamBase();
        }

        #region Interface Implementation
        /// <summary>
        /// Pattern shared by the forwarding methods below: out values get defaults first, because
        /// C# requires them assigned on the failure path too. The call then goes to the inner
        /// driver, and its return code passes through unchanged.
        /// </summary>
        public int GetVersion(out string version)
        {
            version = string.Empty;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetVersion(out version);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetCurrentUser(out string strCurrentUser)
        {
            strCurrentUser = string.Empty;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetCurrentUser(out strCurrentUser);
            }

            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// Refer to ‘connection_dbms’ property.
        /// If it succeeds, returns 0. If it fails, returns -1.
        /// </summary>
        public int GetDatabaseType(out int iDatabaseType)
        {
            iDatabaseType = 0;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetDatabaseType(out iDatabaseType);
            }

            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// Parses the secure connect string, keeping only database, DBParm text, login, password
        /// pointer and server. EnableSecurity is written into the caller's dBParam, so it stays set
        /// on that object after this call. Any exception, including one from parsing, becomes
        /// FAILURE with its message in strMessage.
        /// </summary>
        public int Connect(string strSecurityConnect, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            IntPtr ptrStr = IntPtr.Zero;
            strMessage = string.Empty;
            iErrorCode = DBDriverConstants.SUCCESS;
            try
            {
                // The password arrives as an unmanaged pointer rather than a string; the DBParm
                // text is cleared right after use.
                DBDriverBase.GetSecurityConnectPropValue(strSecurityConnect, out _, out var strDatabase, out var strDBParm, out _, out _, out var strLogId, out ptrStr, out var strServer, out _);
                // Marker the 'Connect string in memory is secure code'
                dBParam.SetValue("EnableSecurity", "true");
                strDBParm.Clear();
                // A zero pointer gives a null password, which BuildConnectionString treats like a
                // blank one and leaves out of the connection string.
                var strPassword = Marshal.PtrToStringUni(ptrStr);
                // The private Connect throws on any failure, so reaching the return below means
                // the inner driver is set.
                Connect(strServer.ToString(), strDatabase.ToString(), strLogId.ToString(), strPassword, dBParam);
                return DBDriverConstants.SUCCESS;
            }
            catch (Exception ex)
            {
                strMessage = ex.Message;
                iErrorCode = DBDriverConstants.FAILURE;
            }
            finally
            {
                // Runs on success and failure alike: the unmanaged password buffer is released,
                // and GC.Collect then forces a full blocking collection on every call.
                PointerTypeHelper.FreeHGlobal(ptrStr);
                ptrStr = IntPtr.Zero;
                GC.Collect();
            }
            // Reached only through the catch block.
            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// Same result shape as the secure overload, but EnableSecurity is not set here, so wiping
        /// happens only if the caller's dBParam already enables it.
        /// </summary>
        public int Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam, out string strMessage, out int iErrorCode)
        {
            strMessage = string.Empty;
            iErrorCode = DBDriverConstants.SUCCESS;
            try
            {
                Connect(strServer, strDatabase, strUserid, strPassword, dBParam);
                return DBDriverConstants.SUCCESS;
            }
            catch (Exception ex)
            {
                strMessage = ex.Message;
                iErrorCode = DBDriverConstants.FAILURE;
            }
            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// _dbDriver is left in place after disconnecting, so later calls still go to the inner
        /// driver rather than getting the no-connection failure.
        /// </summary>
        public int DisConnect()
        {
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.DisConnect();
            }
            return DBDriverConstants.FAILURE;
        }


        public ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList? dbOutArgumentList, out IDBValue? objReturn, out IDataReader? dataReader)
        {
            dataReader = null;
            objReturn = null;
            dbOutArgumentList = null;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.ExecuteCommand(strSql, commandBehavior, out dbOutArgumentList, out objReturn, out dataReader);
            }
            // Failed carries the SQL text, so the caller sees which statement found no connection.
            return Failed(strSql);
        }

        public ISQLResult ExecuteNonQuery(string strSql, IDBArgumentList? dbInArgumentList)
        {
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.ExecuteNonQuery(strSql, dbInArgumentList);
            }
            return Failed(strSql);
        }


        public ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList? dbInArgumentList, out IDataReader dataReader)
        {
            dataReader = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.ExecuteQuery(strSql, commandBehavior, dbInArgumentList, out dataReader);
            }
            return Failed(strSql);
        }

        public ISQLResult ExecuteProcedure(string strProName, int commandBehavior, IDBArgumentList? dbInArgumentList, out IDBArgumentList? dbOutArgumentList, out IDBValue? objReturn, out IDataReader? dataReader)
        {
            objReturn = null;
            dataReader = null!;
            dbOutArgumentList = null;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.ExecuteProcedure(strProName, commandBehavior, dbInArgumentList, out dbOutArgumentList, out objReturn, out dataReader);
            }
            return Failed(strProName);
        }

        public ISQLResult ExecuteRPC(string strName, IDBArgumentList? dbInArgumentList, out IDBArgumentList? dbOutArgumentList, out IDBValue? objReturn)
        {
            objReturn = null;
            dbOutArgumentList = null;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.ExecuteRPC(strName, dbInArgumentList, out dbOutArgumentList, out objReturn);
            }
            return Failed(strName);
        }

        public int BeginTransaction()
        {
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.BeginTransaction();
            }
            return DBDriverConstants.FAILURE;
        }

        public int Commit()
        {
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.Commit();
            }
            return DBDriverConstants.FAILURE;
        }

        public int Rollback()
        {
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.Rollback();
            }
            return DBDriverConstants.FAILURE;
        }


        public int GetUserSchema(out IUserSchema userSchema)
        {
            userSchema = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetUserSchema(out userSchema);
            }
            return DBDriverConstants.FAILURE;
        }


        public int GetGroupSchema(out IGroupSchema groupSchema)
        {
            groupSchema = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetGroupSchema(out groupSchema);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetEventSchema(out IEventSchema eventSchema)
        {
            eventSchema = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetEventSchema(out eventSchema);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetViewSchema(out IViewSchema viewSchema)
        {
            viewSchema = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetViewSchema(out viewSchema);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetTableSchema(out ITableSchema tableSchema)
        {
            tableSchema = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetTableSchema(out tableSchema);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetSynonymsSchema(out ISynonymsSchema synonymsSchema)
        {
            synonymsSchema = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetSynonymsSchema(out synonymsSchema);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetProcedureSchema(out IProcedureSchema procedureSchema)
        {
            procedureSchema = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetProcedureSchema(out procedureSchema);
            }
            return DBDriverConstants.FAILURE;
        }


        public int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema)
        {
            metadataTypeSchema = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetMetadataTypeSchema(out metadataTypeSchema);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetDBConfig(out IDBConfig configuration)
        {
            configuration = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetDBConfig(out configuration);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetSQLHelper(out ISQLHelper dBHelper)
        {
            dBHelper = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetSQLHelper(out dBHelper);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetPBEnvironment(out IPBEnvironment pBEnvironment)
        {
            pBEnvironment = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetPBEnvironment(out pBEnvironment);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetTableManager(out ITableManager tableManager)
        {
            tableManager = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetTableManager(out tableManager);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetViewManager(out IViewManager viewManager)
        {
            viewManager = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetViewManager(out viewManager);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetUserManager(out IUserManager userManager)
        {
            userManager = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetUserManager(out userManager);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetGroupManager(out IGroupManager groupManager)
        {
            groupManager = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetGroupManager(out groupManager);
            }
            return DBDriverConstants.FAILURE;
        }

        /// <summary>
        /// The only forwarding method that succeeds without a connection: it returns SUCCESS with
        /// the local _dbParm.
        /// </summary>
        public int GetDBParam(out IDBParam dBParam)
        {
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetDBParam(out dBParam);
            }

            dBParam = _dbParm;
            return DBDriverConstants.SUCCESS;
        }

        /// <summary>
        /// Goes to the wrapper directly rather than the inner driver; the wrapper returns null on
        /// any builder failure, and that becomes FAILURE here.
        /// </summary>
        public int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder)
        {
            dbConnectionStringBuilder = _dbProviderFactory!.CreateConnectionStringBuilder()!;
            if (dbConnectionStringBuilder == null)
            {
                return DBDriverConstants.FAILURE;
            }

            return DBDriverConstants.SUCCESS;
        }

        public int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline)
        {
            dataPipeline = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetDataPipeLine(sourceDriver, out dataPipeline);
            }
            return DBDriverConstants.FAILURE;
        }

        public int GetConnectionProxy(out object connectionProxy)
        {
            connectionProxy = null!;
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.GetConnectionProxy(out connectionProxy);
            }
            return DBDriverConstants.FAILURE;
        }

        public int SetConnectionProxy(object connectionProxy)
        {
            if (TryGetDBDriver(out var dbDriver))
            {
                return dbDriver.SetConnectionProxy(connectionProxy);
            }
            return DBDriverConstants.FAILURE;
        }
        #endregion

        #region StoppingUnimplementedInterfaces
        /// <summary>
        /// Returns a success result with 0 and empty texts whether or not a connection exists; the
        /// inner driver is not consulted.
        /// </summary>
        public ISQLResult PrepareCommand(string strCommand)
        {
            return new SQLResultBase(DBDriverConstants.SUCCESS, 0, string.Empty, string.Empty);
        }
        #endregion StoppingUnimplementedInterfaces

        #region Private
        /// <summary>
        /// The order matters. The wrapper must exist before BuildConnectionString, which asks its
        /// builder for key names. The connection must be open before CreateDBDriver, and the inner
        /// driver must exist before the caller's parameters are copied into its set. Failures are
        /// rethrown with a combined message, not returned.
        /// </summary>
        private void Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParam)
        {
            string? connectionString = string.Empty;
            try
            {
                // create db provider factory
                _dbProviderFactory = new(dBParam);

                // create connection string
                connectionString = BuildConnectionString(strServer, strDatabase, strUserid, strPassword, dBParam);

                // open connection
                var db = _dbProviderFactory.Connect(connectionString);

                // create dbdriver
                _dbDriver = CreateDBDriver(db);

                // update dbparm
                _dbDriver.GetDBParam(out var dbParam);
                // GetDBParam's return code is ignored; the caller's dBParam is passed to Update on
                // the inner driver's own parameter set.
                dbParam!.Update(dBParam);
            }
            catch (Exception ex)
            {
                // Adds at most one nested message, and with two levels of inner exceptions the
                // innermost one is used. E.g. outer "Open failed", inner "Provider error" and
                // innermost "Login denied" give "Open failed", a newline, then "Login denied"; the
                // middle text is dropped and deeper levels are never read.
                var message = ex.Message;
                if (ex.InnerException != null)
                {
                    if (ex.InnerException.InnerException != null)
                    {
                        message += Environment.NewLine + ex.InnerException.InnerException.Message;
                    }
                    else
                    {
                        message += Environment.NewLine + ex.InnerException.Message;
                    }
                }
                // The original exception stays as InnerException; the public Connect overloads
                // turn this into FAILURE and report only the combined message.
                throw new Exception(message, ex);
            }
            finally
            {
                // Runs whether or not the connection opened, but only when EnableSecurity is true
                // in the caller's dBParam.
                if (EnableSecurityConnection(dBParam))
                {
                    // clear connectionString
                    PointerTypeHelper.ClearData(connectionString);
                    connectionString = default;
                }
            }
        }

        /// <summary>
        /// The inner driver gets the same wrapper instance, so both share the loaded provider
        /// assembly and its factory.
        /// </summary>
        private IDBDriver CreateDBDriver(IDbConnection dbConnection)
        {
            return new global::Pribemex.DB.Custom.Standard.DBDriver(_dbProviderFactory!, dbConnection);
        }

        /// <summary>
        /// The null-forgiving assignment hands out null when unconnected; callers use the out value
        /// only after a true result.
        /// </summary>
        private bool TryGetDBDriver(out IDBDriver dbDriver)
        {
            dbDriver = _dbDriver!;
            return dbDriver != null;
        }

        /// <summary>
        /// Failure result for SQL-style calls: FAILURE, -1, the statement or procedure name, and
        /// the localized no-connection text.
        /// </summary>
        private ISQLResult Failed(string sqlText)
        {
            return new SQLResultBase(DBDriverConstants.FAILURE, -1, sqlText, Resources.GetText("MESSAGE_ERROR_NOCONNECTION"));
        }

        /// <summary>
        /// Login key names come from the provider's own builder, so the string matches what that
        /// provider parses. The order is user, password, then the raw provider string, joined with
        /// ';'. If no builder can be made, login parts are left out and only the provider string is
        /// used.
        /// </summary>
        private string BuildConnectionString(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dbParam)
        {
            List<string> connections = [];
            var dbBuilder = _dbProviderFactory!.CreateConnectionStringBuilder();
            if (dbBuilder != null)
            {
                if (!string.IsNullOrWhiteSpace(strUserid))
                {
                    // ContainsKey asks the builder whether it knows the key; a bare
                    // DbConnectionStringBuilder knows none, so it falls through to "user id" and
                    // "password". E.g. user "app" and password "a;b" then give: user
                    // id=app;password="a;b".
                    if (dbBuilder.ContainsKey("username"))
                    {
                        connections.Add(KeyValue("username", strUserid));
                    }
                    else if (dbBuilder.ContainsKey("uid"))
                    {
                        connections.Add(KeyValue("uid", strUserid));
                    }
                    else
                    {
                        connections.Add(KeyValue("user id", strUserid));
                    }
                }

                if (!string.IsNullOrWhiteSpace(strPassword))
                {
                    if (dbBuilder.ContainsKey("pwd"))
                    {
                        connections.Add(KeyValue("pwd", strPassword));
                    }
                    else
                    {
                        connections.Add(KeyValue("password", strPassword));
                    }
                }
            }

            // The provider string is appended as it is, with no quoting, so its own key=value
            // pairs stay separate entries; a missing key adds nothing.
            if (dbParam.TryGetValue<string>("providerstring", out var providerstring))
            {
                connections.Add(providerstring!);
            }

            // A copy: string.Join hands a sole part back as it is, and the connection string is wiped after use.
            var connectionString = new string(string.Join(';', connections));
            if (EnableSecurityConnection(dbParam))
            {
                // Only the login parts built here are wiped, not the caller's provider string.
                foreach (var connection in connections)
                {
                    if (!ReferenceEquals(connection, providerstring))
                    {
                        PointerTypeHelper.ClearData(connection);
                    }
                }
                connections.Clear();
            }

            return connectionString;
        }

        /// <summary>
        /// Quotes a value that holds ';', '=', quotes or outer spaces, so it stays one value.
        /// </summary>
        private static string KeyValue(string key, string value)
        {
            var keyValue = new System.Text.StringBuilder();
            DbConnectionStringBuilder.AppendKeyValuePair(keyValue, key, value);
            return keyValue.ToString();
        }

        /// <summary>
        /// Only a present, true value enables wiping; a missing key or false keeps connection
        /// strings as built.
        /// </summary>
        private bool EnableSecurityConnection(IDBParam dbParm)
        {
            return dbParm.TryGetValue<bool>("EnableSecurity", out var enableSecurityConnection) && enableSecurityConnection;
        }
        #endregion
    }

    /// <summary>
    /// Each check matches the connection's concrete type by its assembly full name. The simple name
    /// must start it and the public key token must end it, ignoring case, so any version or culture
    /// passes. A null connection or a blank name returns false.
    /// </summary>
    internal static class DBDriverHelper
    {
        internal static bool IsMsSqliteDriver(IDbConnection? dbConnection)
        {
            if (dbConnection != null)
            {
                var fullName = dbConnection.GetType().Assembly.FullName;
                if (!string.IsNullOrWhiteSpace(fullName))
                {
                    return fullName.StartsWith("Microsoft.Data.Sqlite", StringComparison.OrdinalIgnoreCase)
                        && fullName.EndsWith("PublicKeyToken=adb9793829ddae60", StringComparison.OrdinalIgnoreCase);
                }
            }

            return false;
        }

        internal static bool IsMySqlDataDriver(IDbConnection? dbConnection)
        {
            if (dbConnection != null)
            {
                var fullName = dbConnection.GetType().Assembly.FullName;
                if (!string.IsNullOrWhiteSpace(fullName))
                {
                    return fullName.StartsWith("MySql.Data", StringComparison.OrdinalIgnoreCase)
                        && fullName.EndsWith("PublicKeyToken=c5687fc88969c44d", StringComparison.OrdinalIgnoreCase);
                }
            }

            return false;
        }

        internal static bool IsTeradataDriver(IDbConnection? dbConnection)
        {
            if (dbConnection != null)
            {
                var fullName = dbConnection.GetType().Assembly.FullName;
                if (!string.IsNullOrWhiteSpace(fullName))
                {
                    return fullName.StartsWith("Teradata.Client.Provider", StringComparison.OrdinalIgnoreCase)
                        && fullName.EndsWith("PublicKeyToken=76b417ee2e04956c", StringComparison.OrdinalIgnoreCase);
                }
            }

            return false;
        }
    }

    /// <summary>
    /// The project's own wrapper, which hides System.Data.Common.DbProviderFactory by name inside
    /// this namespace, so the framework type is written fully qualified here.
    /// </summary>
    internal class DbProviderFactory
    {
        private readonly string _workDir;
        private readonly IDBParam _dbParam;
        private readonly System.Reflection.Assembly _driverAssembly;
        private readonly System.Data.Common.DbProviderFactory? _dbProviderFactory;

        /// <summary>
        /// Each step needs the one before it: the checked path gives the directory the resolver
        /// searches, and the loaded assembly is searched for the factory. Missing or unloadable
        /// files throw from here, while a missing factory only leaves _dbProviderFactory null.
        /// </summary>
        public DbProviderFactory(IDBParam dbParam)
        {
            _dbParam = dbParam;
            var driverFile = GetDriverFile(dbParam);
            _workDir = Path.GetDirectoryName(driverFile)!;
            _driverAssembly = LoadDriverFile(driverFile);
            _dbProviderFactory = CreateDbProviderFactory();
        }

        /// <summary>
        /// The resolver is attached while the connection is created and opened, since the provider
        /// can load further dependencies during Open. It is detached in finally even when Open
        /// throws.
        /// </summary>
        public DbConnection Connect(string connectionString)
        {
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += DriverAssemblyResove;
                DbConnection db = CreateDbConnection();
                db.ConnectionString = connectionString;
                db.Open();
                return db;
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= DriverAssemblyResove;
            }
        }

        /// <summary>
        /// Prefers the provider factory's builder, else creates the first exported builder type by
        /// reflection; any exception, or a null from either path, gives null.
        /// </summary>
        public DbConnectionStringBuilder? CreateConnectionStringBuilder()
        {
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += DriverAssemblyResove;
                if (_dbProviderFactory != null)
                {
                    return _dbProviderFactory.CreateConnectionStringBuilder();
                }
                else
                {
                    return CreateDbConnectionStringBuilder();
                }
            }
            catch
            { }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= DriverAssemblyResove;
            }

            return null;
        }

        private System.Data.Common.DbProviderFactory? CreateDbProviderFactory()
        {
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += DriverAssemblyResove;
                var providerFactoryType = _driverAssembly.ExportedTypes.FirstOrDefault(type => typeof(System.Data.Common.DbProviderFactory).IsAssignableFrom(type));
                if (providerFactoryType == null)
                {
                    // Caught by the empty catch below, so the constructor gets null here, just as
                    // when Instance is not a factory.
                    throw new Exception(Resources.GetText("MESSAGE_ERROR_DRIVERFILE_INVALID"));
                }

                // Reads the public static Instance field, the usual way ADO.NET providers publish
                // their factory; GetField binding does not match a property of that name.
                if (providerFactoryType.InvokeMember("Instance", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetField, null, null, null)
                    is System.Data.Common.DbProviderFactory dbProviderFactory)
                {
                    return dbProviderFactory;
                }
            }
            catch
            { }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= DriverAssemblyResove;
            }

            return null;
        }

        /// <summary>
        /// Choice order: a ConnectionClassName parameter wins, matched exactly against type full
        /// names, even when a factory exists. Otherwise the factory creates the connection, and
        /// failing that the one exported DbConnection subclass is used. E.g. no parameter, no
        /// factory and two exported connection types give the ambiguous error; none gives the
        /// not-found error.
        /// </summary>
        private DbConnection CreateDbConnection()
        {
            var error = Resources.GetText("MESSAGE_ERROR_CONNTYPE_NOTFOUND");
            IEnumerable<Type> connectionTypes;
            if (_dbParam.TryGetValue<string>("ConnectionClassName", out var connectionClassName))
            {
                connectionTypes = _driverAssembly.ExportedTypes.Where(m => connectionClassName!.Equals(m.FullName));
                // With a class name given, the not-found message names it instead of using the
                // generic text.
                error = string.Format(Resources.GetText("MESSAGE_ERROR_CONNTYPE_NOTFOUND1"), connectionClassName);
            }
            else
            {
                // If driver is based on standard DbProviderFactory.
                if (_dbProviderFactory != null)
                {
                    return _dbProviderFactory.CreateConnection()!;
                }

                // If driver is not based on standard DbProviderFactory.
                connectionTypes = _driverAssembly.ExportedTypes.Where(type => typeof(DbConnection).IsAssignableFrom(type));
            }

            if (connectionTypes.Count() > 1)
            {
                throw new Exception(Resources.GetText("MESSAGE_ERROR_CONNTYPE_AMBIGUOUS"));
            }

            var connectionType = connectionTypes.FirstOrDefault();
            if (connectionType != null)
            {
                // Activator needs a public parameterless constructor; its exceptions propagate to
                // Connect unchanged.
                var db = Activator.CreateInstance(connectionType) as DbConnection;
                if (db != null)
                {
                    return db;
                }
                else
                {
                    throw new Exception(Resources.GetText("MESSAGE_ERROR_CREATEDBCONN_FAILED"));
                }
            }
            else
            {
                throw new Exception(error);
            }
        }

        /// <summary>
        /// Used only when no factory was found; exceptions from Activator reach the catch in
        /// CreateConnectionStringBuilder, which turns them into null.
        /// </summary>
        private DbConnectionStringBuilder? CreateDbConnectionStringBuilder()
        {
            var type = _driverAssembly.ExportedTypes.FirstOrDefault(type => typeof(DbConnectionStringBuilder).IsAssignableFrom(type));
            if (type != null)
            {
                if (Activator.CreateInstance(type) is DbConnectionStringBuilder builder)
                {
                    return builder;
                }
            }

            return null;
        }

        /// <summary>
        /// LoadFile loads from the exact path and throws on an invalid file, so errors surface from
        /// the constructor; the resolver stays attached for the duration of the load.
        /// </summary>
        private System.Reflection.Assembly LoadDriverFile(string driverFile)
        {
            try
            {
                AppDomain.CurrentDomain.AssemblyResolve += DriverAssemblyResove;
                var assembly = System.Reflection.Assembly.LoadFile(driverFile);
                if (assembly == null)
                {
                    throw new Exception(Resources.GetText("MESSAGE_ERROR_DRIVERFILE_LOADFAILED"));
                }
                return assembly;
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve -= DriverAssemblyResove;
            }
        }

        private System.Reflection.Assembly? DriverAssemblyResove(object? sender, ResolveEventArgs args)
        {
            var fullName = args.Name.Split(',')[0];

            // try to find in memory
            foreach (var loadContext in System.Runtime.Loader.AssemblyLoadContext.All)
            {
                foreach (var assembly in loadContext.Assemblies)
                {
                    if (assembly.FullName!.StartsWith(fullName, StringComparison.OrdinalIgnoreCase))
                    {
                        return assembly;
                    }
                }
            }

            // find .dll
            fullName += ".dll";
            var relatedAssemblyFile = Path.Combine(_workDir, fullName);
            if (File.Exists(relatedAssemblyFile))
            {
                return System.Reflection.Assembly.LoadFrom(relatedAssemblyFile);
            }
            return null;
        }

        /// <summary>
        /// DriverFile is required; Path.Exists also accepts a directory, which then fails in
        /// LoadFile.
        /// </summary>
        private string GetDriverFile(IDBParam dbParam)
        {
            if (!dbParam.TryGetValue<string>("DriverFile", out string driverFile))
            {
                throw new Exception(Resources.GetText("MESSAGE_ERROR_DRIVERFILE_NOTSPECIFIED"));
            }
            if (!Path.Exists(driverFile))
            {
                throw new Exception(string.Format(Resources.GetText("MESSAGE_ERROR_DRIVERFILE_NOTEXISTS"), driverFile));
            }

            return driverFile;
        }
    }
}
