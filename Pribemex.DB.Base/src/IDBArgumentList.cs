namespace Pribemex.DB.Base {
	/// <summary>
	/// 数据驱动类参数存储类, 用于存储输出参数
	/// </summary>
	public interface IDBArgumentList {
		/// <summary>
		/// 添加参数
		/// </summary>
		/// <param name="csValue"></param>
		void AddArgument(IDBValue csValue);
		/// <summary>
		/// 获取参数总数
		/// </summary>
		/// <returns></returns>
		int GetCount();
		/// <summary>
		/// 获取指定下标的参数值
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		IDBValue GetArgument(int index);
		/// <summary>
		/// 清空参数值
		/// </summary>
		void Reset();
		/// <summary>
		/// 转换为数据
		/// </summary>
		/// <returns></returns>
		object[] ToArray();
		/// <summary>
		/// 添加对象数组
		/// </summary>
		/// <param name="arrParam"></param>
		/// <param name="arrType"></param>
		void AddArray(object[] arrParam, System.Type[] arrType);
	}
}
