/*
 * Integer codes and names that identify each database driver, plus integer result codes and
 * command-behaviour codes that are passed around as plain numbers.
 */
namespace Pribemex.DB.Base
{
    public static class DBDriverConstants
    {
        public const int SQLSERVER_TYPE = 1;
        public const string SQLSERVER_DRIVERNAME = "Pribemex.DB.SqlServer";
        public const int ODBC_TYPE = 2;
        public const string ODBC_DRIVERNAME = "Pribemex.DB.Odbc";
        public const int ORACLE_TYPE = 3;
        public const string ORACLE_DRIVERNAME = "Pribemex.DB.Oracle";
        public const int POSTGRESQL_TYPE = 4;
        public const string POSTGRESQL_DRIVERNAME = "Pribemex.DB.PostgreSql";
        public const int STANDARD_TYPE = 5;
        public const string STANDARD_DRIVERNAME = "Pribemex.DB.Standard";
        public static int SUCCESS = 0;//Success
        public static int FAILURE = -1;//Other error
        public static int READPENDING = 999;//ReadPendingError
    }

    /// <summary>
    /// Sequential codes 0 to 6 that name the same options as ADO.NET CommandBehavior but not its
    /// flag values, KEYINFO being 3 here and 4 there, so they must be mapped before use with that
    /// enum.
    /// </summary>
    public static class DBDriverCommandBehavior
    {
        public static int DEFAULT = 0;
        public static int SINGLERESULT = 1;
        public static int SCHEMAOOLY = 2;		
        public static int KEYINFO = 3;
        public static int SINGLEROW = 4;
        public static int SEQUENTIALACCESS = 5;
        public static int CLOSECONNECTION = 6;
    }

}
