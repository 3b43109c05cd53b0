/*
 * Reads view metadata by index or by owner and name: name, owner, comments, definition, object id,
 * system flag and columns. ViewSchemaBase offers Do-prefixed methods with matching signatures for
 * every member except GetDefinition, and GetObjectId(string) takes SQL text.
 */
namespace Pribemex.DB.Base {
	public interface IViewSchema {
		int GetCount();
		string GetName(int iViewIndex);
		string GetOwner(int iViewIndex);
		string GetComments(int iViewIndex);
		string GetDefinition(int iViewIndex);
		int GetObjectId(int iViewIndex);
		int GetObjectId(string sqlText);
		bool GetIsSystem(int iViewIndex);
		bool GetIsSystem(string strOwner, string strView);
		int GetColumnCount(int iViewIndex);
		int GetColumnCount(string strOwner, string strView);
		IColumnSchema GetColumnInfo(int iViewIndex, int iColumnIndex);
		IColumnSchema GetColumnInfo(string strOwner, string strView, int iColumnIndex);
	}
}
