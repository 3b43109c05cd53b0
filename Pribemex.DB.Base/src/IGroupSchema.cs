/*
 * Lists groups by index; member counts and names can be looked up by group index or by a name
 * string.
 */
namespace Pribemex.DB.Base {
	public interface IGroupSchema {
		int GetCount();
		string GetName(int iGroupIndex);
		int GetMemberCount(int iGroupIndex);
		int GetMemberCount(string strMemberName);
		string GetMemberName(int iGroupIndex, int iMemberIndex);
		string GetMemberName(string strMemberName, int iMemberIndex);
	}
}
