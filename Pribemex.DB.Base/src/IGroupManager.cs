/*
 * Creates and deletes groups and adds or removes members; each call returns an ISQLResult.
 */
namespace Pribemex.DB.Base {
	public interface IGroupManager {
		ISQLResult CreateGroup(string strGroup);
		ISQLResult AddMemeber(string strGroup, string strMember);
		ISQLResult RemoveMemeber(string strGroup, string strMember);
		ISQLResult DeleteGroup(string strGroup);
	}
}
