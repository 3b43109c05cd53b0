/*
 * Lists the database kinds with values 1 to 11. The last five members are aliases that reuse an
 * earlier value.
 */
namespace Pribemex.DB.Base.Common
{
	/// <summary>
	/// 数据库类型（为了兼容power builder的transobject类型可以有以下几个值）
	/// </summary>
	public enum DatabaseType
	{
		SqlServer = 1,
		Odbc = 2,
		Oracle = 3,
		SqlAnywhere = 4,
		Ase = 5,
		DB2 = 6,
		Informix = 7,
		Access = 8,
		PostgreSql= 9,
		Unknow = 10,
		Standard = 11,
		/// <summary>
		/// Each alias compares equal to its target (SQLServer == SqlServer), so a switch cannot
		/// have case labels for both.
		/// </summary>
		SQLServer = SqlServer,
		ORA = Oracle,
		SQLAnywhere = SqlAnywhere,
		ODB2 = DB2,
		OdbcAse = Ase
	}
}
