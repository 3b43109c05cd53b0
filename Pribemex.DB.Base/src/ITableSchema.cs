/*
 * Reads table metadata: names, owners, comments, columns, primary keys, foreign keys and parents,
 * indexes, triggers, constraints, tablespaces and system flags. Most lookups come twice, once by
 * table index and once by owner and table name. ViewSchemaBase relies on the named GetColumnCount
 * and GetColumnInfo pair to read a view's columns: it asks for the count first, then for each
 * column from 0 to count minus 1.
 */
namespace Pribemex.DB.Base {
	public interface ITableSchema {
		int GetCount();
		int GetCount(string strOwner);
		int GetCommentsState();
		int GetSecurityState();
		/// <summary>
		/// These three state queries return an int and pass their value through a ref parameter,
		/// unlike GetCommentsState and GetSecurityState, which return only an int.
		/// </summary>
		int GetIdentityState(ref bool bState);
		int GetIndexState(ref int iState);
		int GetTableSpaceState(ref int iState);
		int GetParentCount();
		int GetForeignKeyCount();
		int GetIndexCount();
		int GetTriggerCount();
		int GetConstraintCount();
		int GetCheckConstraintState();
		int GetCheckConstraintCount();
		string GetName(int iTableIndex);
		string GetOwner(int iTableIndex);
		string GetComment(int iTableIndex);
		int GetObjectState(int iTableIndex);
		int GetColumnCount(int iTableIndex);
		int GetColumnCount(string strOwner, string strTable);
		int GetPrimaryKeyCount(int iTableIndex);
		int GetPrimaryKeyCount(string strOwner, string strTable);
		IColumnSchema GetColumnInfo(int iTableIndex, int iColumnIndex);
		IColumnSchema GetColumnInfo(string strOwner, string strTable, int iColumnIndex);
		string GetPrimaryKeyName(int iTableIndex, int iPrimaryKeyIndex);
		string GetPrimaryKeyName(string strOwner, string strTable, int iPrimaryKeyIndex);
		/// <summary>
		/// The single-index overloads of GetParent, GetForeignKey, GetIndex and the trigger members
		/// name no table, just as GetParentCount and the other bare counts take none.
		/// </summary>
		IForeignKeySchema GetParent(int iParentIndex);
		IForeignKeySchema GetParent(string strOwner, string strTable, int iParentIndex);
		/// <summary>
		/// A parent can also be found by naming the referenced table and its owner instead of an
		/// index.
		/// </summary>
		IForeignKeySchema GetParent(string strOwner, string strTable, string strPKTable, string strPKOwner);
		IForeignKeySchema GetForeignKey(int iForeignIndex);
		IForeignKeySchema GetForeignKey(string strOwner, string strTable, int iForeignIndex);
		IForeignKeySchema GetForeignKey(string strOwner, string strTable, string strFKTable, string strFKOwner);
		IIndexSchema GetIndex(int iIndexIndex);
		IIndexSchema GetIndex(string strOwner, string strTable, int index);
		string GetTriggerName(int iTriggerIndex);
		string GetTriggerName(string strOwner, string strTable, int iTriggerIndex);
		string GetTriggerEvent(int iTriggerIndex);
		string GetTriggerEvent(string strOwner, string strTable, int iTriggerIndex);
		TriggerType GetTriggerType(int iTriggerIndex);
		TriggerType GetTriggerType(string strOwner, string strTable, int iTriggerIndex);
		int GetConstraintType(int iTableIndex);
		int GetConstraintType(string strOwner, string strTable);
		string GetCheckConstraint(int iCheckIndex);
		string GetCheckConstraint(string strOwner, string strTable, int iCheckIndex);
		bool IsSystemTable(int iTableIndex);
		bool IsSystemTable(string strOwner, string strTable);
		string GetTableSpace(int iTableIndex);
		string GetTableSpace(string strOwner, string strTable);
	}
}
