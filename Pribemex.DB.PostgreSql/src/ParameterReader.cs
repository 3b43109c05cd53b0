/*
 * Reads a command parameter back through ParameterReaderBase. The untyped GetValue has one
 * exception: for an Npgsql parameter whose data type name begins with "bit", the value is turned
 * into a bit string by DataReader.ToBitString.
 */
using System;
using System.Data;
using System.Data.Common;
using Npgsql;
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql;

internal class ParameterReader : IParameterReader
{
    public ParameterReader(IDataParameter parameter)
    {
        _parameter = parameter;
        _parameterReader = new ParameterReaderBase(parameter);
    }

    public string GetName()
    {
        return _parameterReader.GetName();
    }

    public object? GetValue()
    {
        if (_parameter is NpgsqlParameter npParameter)
        {
            string dataTypeName = npParameter.DataTypeName;
            // The prefix test also matches "bit varying". The typed GetValue overload skips this
            // conversion entirely.
            if (!string.IsNullOrWhiteSpace(dataTypeName) && dataTypeName.StartsWith("bit", StringComparison.OrdinalIgnoreCase))
            {
                return DataReader.ToBitString(npParameter.Value);
            }
        }
        return _parameterReader.GetValue();
    }

    public TValue? GetValue<TValue>()
    {
        return _parameterReader.GetValue<TValue>();
    }

    public Type? GetValueType()
    {
        return _parameterReader.GetValueType();
    }

    private readonly IDataParameter _parameter;

    private readonly ParameterReaderBase _parameterReader;
}
