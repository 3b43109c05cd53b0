namespace Pribemex.DB.Base {
	/// <summary>
	/// 视图管理(创建/修改/删除)功能
	/// </summary>
	public interface IViewManager {
		/// <summary>
		/// 创建视图
		/// </summary>
		/// <param name="iDataWindow"></param>
		/// <param name="arrSqlErrMsg"></param>
		/// <returns></returns>
		/// <see cref="IDataWindow"/>
		ISQLResult Create(IDataWindow iDataWindow, out object arrSqlErrMsg);

		/// <summary>
		/// 修改视图
		/// </summary>
		/// <param name="viewName"></param>
		/// <param name="iDataWindow"></param>
		/// <returns></returns>
		/// <see cref="IDataWindow"/>
		ISQLResult Modify(string viewName, IDataWindow iDataWindow);

		/// <summary>
		/// 移除视图
		/// </summary>
		/// <param name="viewName"></param>
		/// <returns></returns>
		ISQLResult Remove(string viewName);
	}
}
