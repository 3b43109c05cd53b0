/*
 * Reads view metadata in the same way as table metadata. A view is chosen either by its index in
 * the view list or by owner and view name. That view's columns are then read by column index.
 */
namespace Pribemex.DB.Base
{
	/// <summary>
	/// Summary description for IViewSchema.
	/// </summary>
	public interface IViewSchema
	{
		int GetCount();

		int GetColumnCount(int iViewIndex);

		int GetColumnCount(string strOwner,string strView);

		string GetName(int iViewIndex);

		string GetOwner(int iViewIndex);

		string GetComments(int iViewIndex);

		string GetComments(string strOwner,string strView);

		string GetDefinition(int iViewIndex);

		string GetDefinition(string strOwner,string strView);

		int GetObjectId(int iViewIndex);

		int GetObjectId(string strOwner,string strView);

		bool IsSystem(int iViewIndex);

		bool IsSystem(string strOwner, string strView);

		/// <summary>
		/// iColumnIndex counts within the chosen view, so bound it by GetColumnCount for the same
		/// view.
		/// </summary>
		IColumnSchema GetColumnInfo(int iViewIndex,int iColumnIndex);

		IColumnSchema GetColumnInfo(string strOwner,string strView,int iColumnIndex);
	}
}
