/*
 * Runs table DDL: create, alter, delete, long string type changes and trigger text, each returning
 * an ISQLResult.
 */
namespace Pribemex.DB.Base {
	public interface ITableManager {
		ISQLResult CreateTable(string strCreateTable);
		ISQLResult AlterTable(string strAlterTable);
		ISQLResult DeleteTable(string strTableName, string strOwner);
		ISQLResult ModifyLongStringType(ModifyArgument arg);
		ISQLResult ModifyTrigger(string strTriggerText);
	}
}
