namespace Pribemex.DB.Base
{
	/// <summary>
	/// Summary description for IUserManager.
	/// </summary>
	public interface IUserManager
	{
		/// <summary>
		/// The password is passed as plain string text, as is the user name.
		/// </summary>
		ISQLResult CreateUser(string strUser,string strPassword);
		ISQLResult ChangePassword(string strUser,string strPassword);
		/// <summary>
		/// Takes no owner; the user is identified by name alone.
		/// </summary>
		ISQLResult DeleteUser(string strUser);
	}
}
