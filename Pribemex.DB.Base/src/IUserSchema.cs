/*
 * Lists users by index with name, password, default and system privileges; the last two can also
 * be looked up by user name.
 */
namespace Pribemex.DB.Base {
	public interface IUserSchema {
		int GetCount();
		string GetName(int iUserIndex);
		string GetPassword(int iUserIndex);
		string GetDefault(string strUserName);
		string GetDefault(int iUserIndex);
		int GetSystemPrivileges(int iUserIndex);
		int GetSystemPrivileges(string strUserName);
	}
}
