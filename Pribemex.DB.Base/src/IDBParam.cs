using System.Collections.Generic;

namespace Pribemex.DB.Base {
	/// <summary>
	/// 数据源参数类, 保存打开数据源需要输入的参数信息
	/// </summary>
	public interface IDBParam {
		/// <summary>
		/// 获取键总数
		/// </summary>
		int GetCount();
		/// <summary>
		/// 获取所有键
		/// </summary>
		/// <returns></returns>
		IEnumerable<string> GetKeys();
		/// <summary>
		/// 设置指定键对应的值
		/// </summary>
		/// <param name="strKey"></param>
		/// <param name="strValue"></param>
		void SetValue(string strKey, string strValue);
		/// <summary>
		/// 获取指定键对应的值
		/// </summary>
		/// <param name="strKey"></param>
		/// <param name="strValue"></param>
		/// <returns></returns>
		bool GetValue(string strKey, out string strValue);
		/// <summary>
		/// 获取指定类型的对应的键的值
		/// </summary>
		/// <typeparam name="TValue"></typeparam>
		/// <param name="strKey"></param>
		/// <param name="value"></param>
		/// <returns></returns>
		bool TryGetValue<TValue>(string strKey, out TValue value);
		/// <summary>
		/// 更新参数列表
		/// </summary>
		/// <param name="dBParam"></param>
		void Update(IDBParam dBParam);
	}
}
