using System;

namespace Pribemex.DB.Base {
    /// <summary>
    /// 用于读取存储过程参数值的接口
    /// </summary>
    public interface IParameterReader {

        /// <summary>
        /// 返回参数名
        /// </summary>
        string GetName();

        /// <summary>
        /// 返回参数值
        /// </summary>
        object GetValue();

        /// <summary>
        /// 返回参数值的类型
        /// </summary>
        Type GetValueType();

        /// <summary>
        /// 将参数值转换成指定的类型并返回
        /// </summary>
        /// <typeparam name="TValue">返回的值的类型（.Net类型）</typeparam>
        TValue GetValue<TValue>();
    }
}
