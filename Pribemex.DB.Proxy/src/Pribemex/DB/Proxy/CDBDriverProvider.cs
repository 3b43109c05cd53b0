/*
 * Maps a driver type number to a driver assembly in this program's directory, loads that assembly
 * once per number, and creates its DBDriver type as an IDBDriver. The static constructor hooks the
 * application domain's assembly-resolve event and sets the program directory and the per-user
 * package directory. Every DriverInfo built later combines those two directories into file paths.
 * When the runtime cannot find an assembly a driver needs, the resolve handler matches the
 * requested simple name against the five data provider names and loads that provider from the
 * program directory or its versioned package folder. Names that match no provider go to an
 * already-loaded assembly or a same-named file in the program directory. The shared state is the
 * two directory strings and a thread-safe cache of loaded driver assemblies.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Pribemex.DB.Base;

namespace Pribemex.DB.Proxy
{
    public partial class CDBDriverProvider
    {
        /// <summary>
        /// The resolve hook must be attached before any driver assembly loads, and the directories
        /// must be set before any DriverInfo paths are built from them.
        /// </summary>
        static CDBDriverProvider()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CDBDriverProvider.AssemblyResolve;
            // Static field initializers have already run when this body starts, so the folder name
            // constant read by InitWorkDirectory is already set.
            CDBDriverProvider.InitWorkDirectory();
        }

        /// <summary>
        /// Selects driver metadata by type number: 1 SQL Server, 2 ODBC, 3 Oracle, 4 PostgreSQL, 5
        /// custom. Any other value throws NotSupportedException.
        /// </summary>
        public static IDBDriver CreateDriver(int iDriverType)
        {
            Assembly assembly;
            DriverInfo driverInfo;
            // The number is checked before the cache is read, so an unsupported number throws on
            // every call, not only the first.
            switch (iDriverType)
            {
                case 1:
                    driverInfo = CDBDriverProvider.GetSqlServerDriverInfo();
                    break;
                case 2:
                    driverInfo = CDBDriverProvider.GetOdbcDriverInfo();
                    break;
                case 3:
                    driverInfo = CDBDriverProvider.GetOracleDriverInfo();
                    break;
                case 4:
                    driverInfo = CDBDriverProvider.GetPostgreSqlDriverInfo();
                    break;
                case 5:
                    driverInfo = CDBDriverProvider.GetStandardDriverInfo();
                    break;
                default:
                    throw new NotSupportedException();
            }
            // Assemblies are cached per type number. A failed load leaves no entry, so a later
            // call retries it.
            if (!CDBDriverProvider._driverAssemblies.TryGetValue(iDriverType, out assembly))
            {
                // For type 4 this looks for <program directory>\Pribemex.DB.PostgreSql.dll. The
                // data provider file is not loaded here; if the runtime cannot find it when the
                // driver needs it, AssemblyResolve supplies it.
                assembly = CDBDriverProvider.LoadDriverAssembly(driverInfo.DriverName);
                if (assembly != null)
                {
                    // If another thread cached the same number first, TryAdd returns false and
                    // keeps that entry, while this call still uses the assembly it loaded itself.
                    CDBDriverProvider._driverAssemblies.TryAdd(iDriverType, assembly);
                }
            }
            if (assembly != null)
            {
                // The driver type is expected to be named "DBDriver" inside a namespace equal to
                // the driver assembly name, for example "Pribemex.DB.Npgsql.DBDriver" would be
                // wrong, and "Pribemex.DB.PostgreSql.DBDriver" is what is built for type 4.
                string strNamespace = driverInfo.DriverName + ".DBDriver";
                // For type 5 the created type is Pribemex.DB.Custom.DBDriver, taken from
                // Pribemex.DB.Custom.dll.
                return CDBDriverProvider.CreateDriverInstance(assembly, strNamespace);
            }
            // Null means the driver assembly could not be loaded; unknown type numbers throw
            // instead.
            return null;
        }

        private static void InitWorkDirectory()
        {
            // Driver and data provider files are looked up in the directory of this assembly, not
            // the current working directory.
            CDBDriverProvider._workDir = new FileInfo(typeof(CDBDriverProvider).Assembly.Location).Directory.FullName;
            // The package root is the .netdbdrives folder under the current user's profile; each
            // data provider then has its own subfolder with a version folder inside it.
            CDBDriverProvider._nugetPackageDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), CDBDriverProvider.NUGETPACKAGE_FOLDERNAME);
        }

        private static IDBDriver CreateDriverInstance(Assembly assembly, string strNamespace)
        {
            if (assembly == null)
            {
                return null;
            }
            // CreateInstance returns null when the type is not found, and the cast throws if the
            // type does not implement IDBDriver.
            return (IDBDriver)assembly.CreateInstance(strNamespace);
        }

        private static Assembly AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly result;
            try
            {
                // The handler detaches itself while running so that any load it triggers that
                // fails to resolve cannot re-enter it recursively; the finally block always
                // reattaches it, even on exceptions.
                AppDomain.CurrentDomain.AssemblyResolve -= CDBDriverProvider.AssemblyResolve;
                Assembly assembly = null;
                string text = args.Name.Split(new char[]
                {
                    ','
                })[0];
                DriverInfo dataProviderInfo = null;
                // The DriverInfo for each type number is rebuilt on every resolve. The comparison
                // ignores case, so "npgsql" also selects type 4, while a name that matches no
                // provider leaves dataProviderInfo null.
                for (int iType = CDBDriverProvider.SQLSERVER_TYPE; iType <= CDBDriverProvider.STANDARD_TYPE; iType++)
                {
                    DriverInfo info = CDBDriverProvider.GetDriverInfo(iType);
                    if (text.Equals(info.DataProviderName, StringComparison.OrdinalIgnoreCase))
                    {
                        dataProviderInfo = info;
                        break;
                    }
                }
                if (dataProviderInfo != null)
                {
                    assembly = CDBDriverProvider.LoadDataProviderAssembly(dataProviderInfo);
                }
                else
                {
                    // Names that are not one of the five data providers go to the general lookup
                    // over loaded assemblies and the program directory.
                    assembly = CDBDriverProvider.LoadOtherDependencyAssembly(text);
                }
                result = assembly;
            }
            catch (Exception)
            {
                // Any failure, such as a BadImageFormatException from LoadFrom, becomes null,
                // which tells the runtime the name could not be resolved, so the original load
                // error surfaces to the caller.
                result = null;
            }
            finally
            {
                AppDomain.CurrentDomain.AssemblyResolve += CDBDriverProvider.AssemblyResolve;
            }
            return result;
        }

        private static Assembly LoadDataProviderAssembly(DriverInfo driverInfo)
        {
            // The copy beside the program takes precedence over the package folder copy; null is
            // returned when neither file exists.
            if (File.Exists(driverInfo.Path))
            {
                return Assembly.LoadFrom(driverInfo.Path);
            }
            // For Npgsql this tries <program directory>\Npgsql.dll first and then
            // <profile>\.netdbdrives\postgresql\8.0.5\Npgsql.dll.
            if (File.Exists(driverInfo.NugetPath))
            {
                return Assembly.LoadFrom(driverInfo.NugetPath);
            }
            return null;
        }

        private static Assembly LoadOtherDependencyAssembly(string assemblyName)
        {
            // Assemblies already loaded in any load context are checked first, so a dependency
            // that is already in memory is reused instead of being loaded again from disk.
            foreach (AssemblyLoadContext assemblyLoadContext in AssemblyLoadContext.All)
            {
                using (IEnumerator<Assembly> enumerator = assemblyLoadContext.Assemblies.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Assembly assembly = enumerator.Current;
                        // This is an exact match on the simple name, and the first hit across all
                        // load contexts wins.
                        if (string.Equals(assembly.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase))
                        {
                            return assembly;
                        }
                    }
                }
            }
            // If nothing is loaded yet, it falls back to "<name>.dll" in the program's own
            // directory only; the per-user package folder is not searched for these dependencies.
            assemblyName = string.Format(CDBDriverProvider.ASSEMBLYNAME_FORMAT, assemblyName);
            // For example the name "Foo" becomes <program directory>\Foo.dll.
            string path = Path.Combine(CDBDriverProvider._workDir, assemblyName);
            if (File.Exists(path))
            {
                return Assembly.LoadFrom(path);
            }
            return null;
        }

        /// <summary>
        /// Only the resolve handler calls this, and only with numbers 1 to 5, so the default branch
        /// is not reached from there.
        /// </summary>
        private static DriverInfo GetDriverInfo(int type)
        {
            switch (type)
            {
                case 1:
                    return CDBDriverProvider.GetSqlServerDriverInfo();
                case 2:
                    return CDBDriverProvider.GetOdbcDriverInfo();
                case 3:
                    return CDBDriverProvider.GetOracleDriverInfo();
                case 4:
                    return CDBDriverProvider.GetPostgreSqlDriverInfo();
                case 5:
                    return CDBDriverProvider.GetStandardDriverInfo();
                default:
                    throw new NotSupportedException();
            }
        }

        private static DriverInfo GetSqlServerDriverInfo()
        {
            // GetAssemblyName turns the provider name into its file name, here
            // Microsoft.Data.SqlClient.dll, which is used for both the package path and the
            // program-directory path.
            string providerFileName = CDBDriverProvider.GetAssemblyName(CDBDriverProvider.SQLSERVER_DATAPROVIDER_NAME);
            // The package path is <user
            // profile>\.netdbdrives\sqlserver\5.2.1\Microsoft.Data.SqlClient.dll.
            string nugetPath = Path.Combine(CDBDriverProvider._nugetPackageDir, CDBDriverProvider.SQLSERVER_DATAPROVIDER_FOLDERNAME, CDBDriverProvider.SQLSERVER_DATAPROVIDER_VERSION, providerFileName);
            string driverPath = Path.Combine(CDBDriverProvider._workDir, providerFileName);
            return new DriverInfo(CDBDriverProvider.SQLSERVER_TYPE, CDBDriverProvider.SQLSERVER_DRIVERNAME, CDBDriverProvider.SQLSERVER_DATAPROVIDER_NAME, CDBDriverProvider.SQLSERVER_DATAPROVIDER_VERSION, nugetPath, driverPath);
        }

        private static DriverInfo GetOdbcDriverInfo()
        {
            string providerFileName = CDBDriverProvider.GetAssemblyName(CDBDriverProvider.ODBC_DATAPROVIDER_NAME);
            // This gives <profile>\.netdbdrives\odbc\8.0.0\System.Data.Odbc.dll.
            string nugetPath = Path.Combine(CDBDriverProvider._nugetPackageDir, CDBDriverProvider.ODBC_DATAPROVIDER_FOLDERNAME, CDBDriverProvider.ODBC_DATAPROVIDER_VERSION, providerFileName);
            string driverPath = Path.Combine(CDBDriverProvider._workDir, providerFileName);
            return new DriverInfo(CDBDriverProvider.ODBC_TYPE, CDBDriverProvider.ODBC_DRIVERNAME, CDBDriverProvider.ODBC_DATAPROVIDER_NAME, CDBDriverProvider.ODBC_DATAPROVIDER_VERSION, nugetPath, driverPath);
        }

        private static DriverInfo GetOracleDriverInfo()
        {
            // The Oracle version is a literal here and is not one of the class's version fields.
            string providerVersion = "23.26.100";
            string providerFileName = CDBDriverProvider.GetAssemblyName(CDBDriverProvider.ORACLE_DATAPROVIDER_NAME);
            // This gives <profile>\.netdbdrives\oracle\23.26.100\Oracle.ManagedDataAccess.dll, and
            // the same literal is passed as the DriverInfo version, so the path and the version
            // agree.
            string nugetPath = Path.Combine(CDBDriverProvider._nugetPackageDir, CDBDriverProvider.ORACLE_DATAPROVIDER_FOLDERNAME, providerVersion, providerFileName);
            string driverPath = Path.Combine(CDBDriverProvider._workDir, providerFileName);
            return new DriverInfo(CDBDriverProvider.ORACLE_TYPE, CDBDriverProvider.ORACLE_DRIVERNAME, CDBDriverProvider.ORACLE_DATAPROVIDER_NAME, providerVersion, nugetPath, driverPath);
        }

        /// <summary>
        /// Appends the extension through ASSEMBLYNAME_FORMAT, so "Npgsql" gives "Npgsql.dll";
        /// LoadOtherDependencyAssembly uses the same format for its fallback file.
        /// </summary>
        private static string GetAssemblyName(string assemblyName)
        {
            return string.Format(CDBDriverProvider.ASSEMBLYNAME_FORMAT, assemblyName);
        }

        private static Assembly LoadDriverAssembly(string driverName)
        {
            // Unlike data providers, driver assemblies are looked up only in the program directory
            // and never in the package folder.
            string path = Path.Combine(CDBDriverProvider._workDir, CDBDriverProvider.GetAssemblyName(driverName));
            if (File.Exists(path))
            {
                return Assembly.LoadFrom(path);
            }
            // Null makes CreateDriver return null and store nothing in the cache, so the next call
            // looks for the file again.
            return null;
        }

        private static DriverInfo GetPostgreSqlDriverInfo()
        {
            string providerFileName = CDBDriverProvider.GetAssemblyName(CDBDriverProvider.POSTGRESQL_DATAPROVIDER_NAME);
            string nugetPath = Path.Combine(CDBDriverProvider._nugetPackageDir, CDBDriverProvider.POSTGRESQL_DATAPROVIDER_FOLDERNAME, CDBDriverProvider.POSTGRESQL_DATAPROVIDER_VERSION, providerFileName);
            string driverPath = Path.Combine(CDBDriverProvider._workDir, providerFileName);
            return new DriverInfo(CDBDriverProvider.POSTGRESQL_TYPE, CDBDriverProvider.POSTGRESQL_DRIVERNAME, CDBDriverProvider.POSTGRESQL_DATAPROVIDER_NAME, CDBDriverProvider.POSTGRESQL_DATAPROVIDER_VERSION, nugetPath, driverPath);
        }

        private static DriverInfo GetStandardDriverInfo()
        {
            // The custom type follows the same layout with the provider file Custom.dll, so its
            // package path is <profile>\.netdbdrives\Custom\1.0.0\Custom.dll.
            string providerFileName = CDBDriverProvider.GetAssemblyName(CDBDriverProvider.STANDARD_DATAPROVIDER_NAME);
            string nugetPath = Path.Combine(CDBDriverProvider._nugetPackageDir, CDBDriverProvider.STANDARD_DATAPROVIDER_FOLDERNAME, CDBDriverProvider.STANDARD_DATAPROVIDER_VERSION, providerFileName);
            string driverPath = Path.Combine(CDBDriverProvider._workDir, providerFileName);
            return new DriverInfo(CDBDriverProvider.STANDARD_TYPE, CDBDriverProvider.STANDARD_DRIVERNAME, CDBDriverProvider.STANDARD_DATAPROVIDER_NAME, CDBDriverProvider.STANDARD_DATAPROVIDER_VERSION, nugetPath, driverPath);
        }

        /// <summary>
        /// These numbers match the switch cases in CreateDriver and GetDriverInfo, and the resolve
        /// loop counts from SQLSERVER_TYPE up to STANDARD_TYPE, so the five values must stay
        /// contiguous from 1 to 5.
        /// </summary>
        private static int STANDARD_TYPE = 5;

        private static int POSTGRESQL_TYPE = 4;

        private static int ORACLE_TYPE = 3;

        private static int ODBC_TYPE = 2;

        private static int SQLSERVER_TYPE = 1;

        /// <summary>
        /// Used to turn both driver names and data provider names into file names by appending
        /// .dll.
        /// </summary>
        private static string ASSEMBLYNAME_FORMAT = "{0}.dll";

        private static string NUGETPACKAGE_FOLDERNAME = ".netdbdrives";

        private static string SQLSERVER_DRIVERNAME = "Pribemex.DB.SQLServer";

        private static string SQLSERVER_DATAPROVIDER_NAME = "Microsoft.Data.SqlClient";

        private static string SQLSERVER_DATAPROVIDER_VERSION = "5.2.1";

        private static string SQLSERVER_DATAPROVIDER_FOLDERNAME = "sqlserver";

        private static string ODBC_DRIVERNAME = "Pribemex.DB.Odbc";

        private static string ODBC_DATAPROVIDER_NAME = "System.Data.Odbc";

        private static string ODBC_DATAPROVIDER_VERSION = "8.0.0";

        private static string ODBC_DATAPROVIDER_FOLDERNAME = "odbc";

        private static string ORACLE_DRIVERNAME = "Pribemex.DB.Oracle";

        private static string ORACLE_DATAPROVIDER_NAME = "Oracle.ManagedDataAccess";

        private static string ORACLE_DATAPROVIDER_FOLDERNAME = "oracle";

        private static string POSTGRESQL_DRIVERNAME = "Pribemex.DB.PostgreSql";

        private static string POSTGRESQL_DATAPROVIDER_NAME = "Npgsql";

        private static string POSTGRESQL_DATAPROVIDER_VERSION = "8.0.5";

        private static string POSTGRESQL_DATAPROVIDER_FOLDERNAME = "postgresql";

        private static string STANDARD_DRIVERNAME = "Pribemex.DB.Custom";

        private static string STANDARD_DATAPROVIDER_NAME = "Custom";

        private static string STANDARD_DATAPROVIDER_VERSION = "1.0.0";

        private static string STANDARD_DATAPROVIDER_FOLDERNAME = "Custom";

        /// <summary>
        /// Stays empty until the static constructor runs InitWorkDirectory, and every
        /// program-directory path is combined from it.
        /// </summary>
        private static string _workDir = string.Empty;

        /// <summary>
        /// Set together with _workDir in InitWorkDirectory; every package path under a provider's
        /// folder and version starts from it.
        /// </summary>
        private static string _nugetPackageDir = string.Empty;

        /// <summary>
        /// Keyed by driver type number, it holds only assemblies that loaded successfully, so a
        /// missing file is looked for again on the next call.
        /// </summary>
        private static ConcurrentDictionary<int, Assembly> _driverAssemblies = new ConcurrentDictionary<int, Assembly>();
    }
}
