/*
 * Changes views. Creation takes a whole SQL statement, while rename and drop name the view by
 * owner and name.
 */
namespace Pribemex.DB.Base
{
	/// <summary>
	/// Summary description for IViewManager.
	/// </summary>
	public interface IViewManager
	{
		ISQLResult CreateView(string sqlText);
		ISQLResult RenameView(string strOwner,string strName,
			string strNewName);
		ISQLResult DropView(string strOwner,string strName);
		/// <summary>
		/// Returns the drop statement as text instead of running it.
		/// </summary>
		string GetDropViewScript(string strOwner,string strName);
	}
}
