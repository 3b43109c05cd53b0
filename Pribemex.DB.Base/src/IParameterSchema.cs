namespace Pribemex.DB.Base
{
    /// <summary>
    /// 存储过程参数信息的接口
    /// </summary>
    public interface IParameterSchema {

		/// <summary>
		/// 获取参数名
		/// </summary>
		string GetName();

		/// <summary>
		/// 参数类型
		/// </summary>
		string GetTypeName();

		/// <summary>
		/// 获取参数的小数位
		/// </summary>
		int GetScale();

		/// <summary>
		/// 获取精度
		/// </summary>
		int GetPrecision();

		/// <summary>
		/// 参数大小
		/// </summary>
		int GetLength();

		/// <summary>
		/// 序号
		/// </summary>
		/// <returns>0：返回值参数，非0：一般参数</returns>
		int GetPosition();

		/// <summary>
		/// 默认值
		/// </summary>
		object GetDefaultValue();

		/// <summary>
		/// 参数模式
		/// </summary>
		/// <returns>1：IN, 2：In/OUT, 4 OUT, 8 RETURN VALUE</returns>
		int GetDirection();

		/// <summary>
		/// 是否实参向形参传递时指定参数名传递
		/// </summary>
		/// <returns>指定参数名向形参传传递实参，格式为:参数名=实参</returns>
		bool DefinedName();
	}
}
