/*
 * Creates, alters and deletes users, and grants or revokes system privileges given as an int code.
 */
namespace Pribemex.DB.Base {
	public interface IUserManager {
		ISQLResult CreateUser(string strUser, string strPassword);
		ISQLResult AlterUser(string strUser, string strNewPassword);
		ISQLResult DeleteUser(string strUser);
		ISQLResult Grant(int iSystemPriv, string strUser);
		ISQLResult Revoke(int iSystemPriv, string strUser);
	}
}
