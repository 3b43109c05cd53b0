/*
 * Lists synonyms by index with their owner, local name, and target table and owner.
 */
namespace Pribemex.DB.Base {
	public interface ISynonymsSchema {
		int GetCount();
		string GetName(int iIndex);
		string GetOwner(int iIndex);
		string GetLocalName(int iIndex);
		string GetTableOwner(int iIndex);
		string GetTableName(int iIndex);
	}
}
