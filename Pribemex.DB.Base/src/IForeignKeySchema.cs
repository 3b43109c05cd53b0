/*
 * Describes one foreign key: its table, the referenced primary key table, the delete rule and the
 * ordered columns.
 */
namespace Pribemex.DB.Base {
	public interface IForeignKeySchema {
		string GetName();
		string GetTable();
		string GetOwner();
		string GetPkTableName();
		string GetPkTableOwner();
		int GetDeleteRule();
		int GetColumnCount();
		string GetColumnName(int iColumnIndex);
		int GetColumnSequence(int iColumnIndex);
	}
}
