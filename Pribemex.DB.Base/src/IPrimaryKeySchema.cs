/*
 * Describes one primary key: its name, table, owner and whether it is clustered, with its columns
 * read by position.
 */
namespace Pribemex.DB.Base
{
	/// <summary>
	/// 用于获取主键信息的接口
	/// </summary>
	public interface IPrimaryKeySchema
	{
		string GetName();

		string GetTable();

		string GetOwner();

		int GetColumnCount();

		string GetColumnName(int iColumnIndex);

		int GetColumnSequence(int iColumnIndex);

		bool GetClustered();
	}
}
