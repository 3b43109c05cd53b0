/*
 * Contract for a database driver: connecting, running SQL, procedures and transactions, and
 * handing out schema readers, managers and helpers. Most members return an int status and pass
 * their real result through out parameters, while statement execution returns an ISQLResult
 * carrying codes and error text. ViewSchemaBase shows one use: its constructor asks for the SQL
 * helper, table schema and metadata type schema, and it runs queries through ExecuteQuery with
 * DBDriverCommandBehavior.DEFAULT, checking GetDBCode against DBDriverConstants.SUCCESS before it
 * reads.
 */
using System.Data.Common;

namespace Pribemex.DB.Base {
	public interface IDBDriver {
		int GetVersion(out string strVersion);
		int GetCurrentUser(out string strCurrentUser);
		int GetDatabaseType(out int iDatabaseType);
		/// <summary>
		/// Overload that takes a single secure connect string; the next one takes server, database
		/// and credentials separately, and both report failure through strMessage and iErrorCode.
		/// </summary>
		int Connect(string strSecurityConnect, IDBParam dBParm, out string strMessage, out int iErrorCode);
		int Connect(string strServer, string strDatabase, string strUserid, string strPassword, IDBParam dBParm, out string strMessage, out int iErrorCode);
		int DisConnect();
		ISQLResult ExecuteCommand(string strSql, int commandBehavior, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader);
		ISQLResult ExecuteNonQuery(string strSql, IDBArgumentList dbInArgumentList);
		/// <summary>
		/// Default body that forwards with a null argument list, so an implementer only has to
		/// write the two-argument overload.
		/// </summary>
		ISQLResult ExecuteNonQuery(string strSql) => ExecuteNonQuery(strSql, null);
		ISQLResult ExecuteQuery(string strSql, int commandBehavior, IDBArgumentList dbInArgumentList, out IDataReader dataReader);
		ISQLResult ExecuteProcedure(string strProName, int commandBehavior, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn, out IDataReader dataReader);
		ISQLResult ExecuteRPC(string strName, IDBArgumentList dbInArgumentList, out IDBArgumentList dbOutArgumentList, out IDBValue objReturn);
		ISQLResult PrepareCommand(string strCommand);
		int BeginTransaction();
		int Commit();
		int Rollback();
		int GetViewSchema(out IViewSchema viewSchema);
		int GetTableSchema(out ITableSchema tableSchema);
		int GetUserSchema(out IUserSchema userSchema);
		int GetGroupSchema(out IGroupSchema groupSchema);
		int GetEventSchema(out IEventSchema eventSchema);
		int GetSynonymsSchema(out ISynonymsSchema synonymsSchema);
		int GetProcedureSchema(out IProcedureSchema procedureSchema);
		int GetMetadataTypeSchema(out IMetadataTypeSchema metadataTypeSchema);
		int GetTableManager(out ITableManager tableManager);
		int GetViewManager(out IViewManager viewManager);
		int GetUserManager(out IUserManager userManager);
		int GetGroupManager(out IGroupManager groupManager);
		int GetSQLHelper(out ISQLHelper dBHelper);
		int GetDBConfig(out IDBConfig configuration);
		int GetPBEnvironment(out IPBEnvironment pBEnvironment);
		int GetDBParam(out IDBParam dBParam);
		int GetDBConnectionStringBuilder(out DbConnectionStringBuilder dbConnectionStringBuilder);
		int GetDataPipeLine(IDBDriver sourceDriver, out IDataPipeline dataPipeline);
		int GetConnectionProxy(out object connectionProxy);
		int SetConnectionProxy(object connectionProxy);
	}
}
