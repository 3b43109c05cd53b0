/*
 * Describes one index: table, owner, ordered columns, and whether it is unique, ascending,
 * clustered or a primary key.
 */
namespace Pribemex.DB.Base {
	public interface IIndexSchema {
		string GetName();
		string GetTable();
		string GetOwner();
		int GetColumnCount();
		string GetColumnName(int iColumnIndex);
		int GetColumnSequence(int iColumnIndex);
		bool GetUnique();
		bool GetAscending();
		bool GetClustered();
		bool IsPrimaryKeyEntry();
	}
}
