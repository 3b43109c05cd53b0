/*
 * Key names for common driver parameters: the connection target, credentials, timeouts, binding
 * switches and security settings.
 */
namespace Pribemex.DB.Base {
	/// <summary>
	/// 驱动通用参数名键值
	/// </summary>
	public static class DBParamKeys {
		public const string DATABASE = "database";
		public const string DATASOURCE = "datasource";
		public const string UID = "uid";
		public const string PWD = "pwd";
		public const string DSN = "dsn";
		public const string DISABLEBIND = "disablebind";
		public const string PROVIDERSTRING = "providerstring";
		public const string STATICBIND = "staticbind";
		public const string BINDSPINPUT = "BindSPInput";
		/// <summary>
		/// The connection timeout and the command timeout use different keys, "TimeOut" and
		/// "CommandTimeOut"; keys mix lowercase and mixed case, so a case-sensitive lookup must
		/// give the exact text.
		/// </summary>
		public const string CONNECTIONTIMOUT = "TimeOut";
		public const string COMMANDTIMOUT = "CommandTimeOut";
		public const string SPCACHE = "SPCache";
		public const string DELIMITIDENTIFIER = "DelimitIdentifier";
		public const string NCHARBIND = "NCharBind";
		public const string ISOLATION = "Isolation";
		public const string HOST = "host";
		public const string PORT = "port";
		public const string IDENTITY = "identity";
		public const string DRIVERFILE = "DriverFile";
		public const string DRIVERCONNECTIONCLASSNAME = "ConnectionClassName";
		public const string PBCATALOGOWNER = "PBCatalogOwner";
		public const string ENABLESECURITY = "EnableSecurity";
	}
}
