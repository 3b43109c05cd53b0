/*
 * Reads the wrapped IDataParameter on each call, so values written to the parameter after
 * construction, such as output values, are seen.
 */
using System;
using System.Data;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Base
{
    public class ParameterReaderBase: IParameterReader
    {
        private readonly IDataParameter _parameter;

        public ParameterReaderBase(IDataParameter parameter)
        {
            _parameter = parameter;
        }

        public string GetName()
        {
            return _parameter.ParameterName;
        }

        public object GetValue()
        {
            return _parameter.Value;
        }

        public TValue GetValue<TValue>()
        {
            // A failed ValueConvert.TryConvert yields default(TValue), for example 0 for int, with
            // no error signalled.
            if (ValueConvert.TryConvert<TValue>(_parameter.Value, out var val))
                return val;
            return default;
        }

        public Type GetValueType()
        {
            // Null when Value is null; a DBNull.Value gives typeof(DBNull).
            return _parameter.Value?.GetType();
        }
    }
}
