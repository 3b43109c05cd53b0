namespace Pribemex.DB.Base
{
	/// <summary>
	/// 描述SQL执行结果的接口
	/// </summary>
	public interface ISQLResult
	{
		/// <summary>
		/// DataAccess操作中的DBMS返回的错误码
		/// </summary>
		int GetDBCode();

		/// <summary>
		/// DataAccess操作中被影响的数据行的數量
		/// </summary>
		int GetAffectedRow();

		/// <summary>
		/// SQL stetement返回的字符串
		/// </summary>
		string GetSqlText();

		/// <summary>
		/// 发生异常时返回异常信息
		/// </summary>
		string GetErrorText();
	}
}
