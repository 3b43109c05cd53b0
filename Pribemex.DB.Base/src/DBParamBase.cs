/*
 * Holds string parameters keyed without regard to case and exposes them through IDBParam. SetValue
 * stores raw strings and GetValue returns them as stored. TryGetValue<TValue> converts the text on
 * read and has its own rule for bool. Update replaces the whole set with a copy of another
 * IDBParam's entries.
 */
using System;
using System.Collections.Generic;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// 网络参数内容
    /// </summary>
    public class DBParamBase : IDBParam
    {
        private readonly IDictionary<string, string> _dBparams;

        public DBParamBase()
        {
            // OrdinalIgnoreCase makes "Host" and "HOST" one key, so SetValue with either spelling
            // overwrites the same entry and lookups match both.
            _dBparams = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// 获取网络参数个数
        /// </summary>
        /// <returns>网络参数个数</returns>
        public int GetCount()
        {
            return _dBparams.Count;
        }

        public IEnumerable<string> GetKeys()
        {
            return _dBparams.Keys;
        }

        /// <summary>
        /// 获取具体网络参数
        /// </summary>
        /// <param name="strKey">网络参数关键字</param>
        /// <param name="strValue">网络参数值</param>
        /// <returns>具体的参数名和参数值</returns>
        public bool GetValue(string strKey, out string strValue)
        {
            return _dBparams.TryGetValue(strKey, out strValue);
        }

        /// <summary>
        /// 设置网络参数
        /// </summary>
        /// <param name="strKey">参数名</param>
        /// <param name="strValue">参数值</param>
        public void SetValue(string strKey, string strValue)
        {
            _dBparams[strKey] = strValue;
        }

        public bool TryGetValue<TValue>(string key, out TValue value)
        {
            // A key that exists with a null, empty or blank value still returns true and leaves
            // value at default(TValue); for example " " read as int gives true and 0.
            value = default;
            if (_dBparams.TryGetValue(key, out var val))
            {
                if (!string.IsNullOrWhiteSpace(val))
                {
                    // For bool, only "1", "true" or "yes" (the last two in any case) give true;
                    // any other non-blank text, such as "0", "no" or "on", gives false rather than
                    // failing.
                    if (typeof(TValue) == typeof(bool))
                    {
                        // 定制处理将各种正常情况下的代表 `True` 的值转为 `true`。
                        var retVal = val.Equals("1") || val.Equals("true", StringComparison.OrdinalIgnoreCase) || val.Equals("yes", StringComparison.OrdinalIgnoreCase);
                        value = (TValue)(object)retVal;
                    }
                    else
                    {
                        value = ValueConvert.Convert<TValue>(val);
                    }
                }

                return true;
            }

            return false;
        }

        public void Update(IDBParam dBParam)
        {
            // Clear runs before the copy, so keys missing from the source are dropped. The self
            // check stops Clear from emptying this set before its own keys are read.
            if (dBParam != this)
            {
                Clear();
                var keys = dBParam.GetKeys();
                foreach (var key in keys)
                    if (dBParam.GetValue(key, out var val))
                        SetValue(key, val);
            }
        }

        /// <summary>
        /// 清除所有网络参数
        /// </summary>
        private void Clear()
        {
            _dBparams.Clear();
        }
    }
}
