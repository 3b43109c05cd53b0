/*
 * Reads a name and value back from an Oracle provider parameter, unwrapping Oracle provider value
 * types into plain .NET values. GetValue, GetValue<TValue> and GetValueType all go through
 * InternalGetValue, so null, DBNull and provider nulls all come back as null. The typed variant
 * then converts with ValueConvert.
 */
using Pribemex.DB.Base;
using System.Reflection;
using System.Data;
using Oracle.ManagedDataAccess.Client;
using Oracle.ManagedDataAccess.Types;

namespace Pribemex.DB.Oracle;

internal class ParameterReader : IParameterReader
{
    readonly OracleParameter _parameter;

    public ParameterReader(IDataParameter parameter)
    {
        // If the argument is not an OracleParameter, the field is null and every later call throws
        // NullReferenceException.
        _parameter = (parameter as OracleParameter)!;
    }

    public string GetName() => _parameter.ParameterName;

    public object? GetValue() => InternalGetValue();

    public TValue? GetValue<TValue>()
    {
        // When conversion fails, the result is default: null for reference types, 0 for int.
        if (ValueConvert.TryConvert<TValue?>(InternalGetValue(), out var converted)) return converted;
        return default;
    }

    public Type? GetValueType()
    {
        object? v = InternalGetValue();
        return v?.GetType();
    }

    private object? InternalGetValue()
    {
        if (_parameter.Value is null || _parameter.Value == DBNull.Value) return null;

        object? value;
        try
        {
            value = _parameter.Value;
            // Each branch maps the provider's IsNull to null and otherwise returns the unwrapped
            // CLR value; for example, OracleDecimal 12.5 becomes decimal 12.5.
            if (value is OracleBinary binary)
            {
                value = binary.IsNull ? null : binary.Value;
                return value;
            }
            if (_parameter.Value is OracleBlob oracleBlob)
            {
                value = oracleBlob.IsNull ? null : oracleBlob.Value;
                return value;
            }
            if (_parameter.Value is OracleBoolean oracleBoolean)
            {
                value = oracleBoolean.IsNull ? null : oracleBoolean.Value;
                return value;
            }
            if (_parameter.Value is OracleDate oracleDate)
            {
                value = oracleDate.IsNull ? null : oracleDate.Value;
                return value;
            }

            if (_parameter.Value is OracleDecimal oracleDecimal)
            {
                value = oracleDecimal.IsNull ? null : oracleDecimal.Value;
                return value;
            }

            if (_parameter.Value is OracleIntervalDS oracleIntervalDS)
            {
                value = oracleIntervalDS.IsNull ? null : oracleIntervalDS.Value;
                return value;
            }

            if (_parameter.Value is OracleIntervalYM oracleIntervalYM)
            {
                value = oracleIntervalYM.IsNull ? null : oracleIntervalYM.Value;
                return value;
            }

            if (_parameter.Value is OracleString oracleString)
            {
                value = oracleString.IsNull ? null : oracleString.Value;
                return value;
            }

            if (_parameter.Value is OracleTimeStamp oracleTimeStamp)
            {
                value = oracleTimeStamp.IsNull ? null : oracleTimeStamp.Value;
                return value;
            }

            if (_parameter.Value is OracleTimeStampLTZ oracleTimeStampLTZ)
            {
                value = oracleTimeStampLTZ.IsNull ? null : oracleTimeStampLTZ.Value;
                return value;
            }

            if (_parameter.Value is OracleTimeStampTZ oracleTimeStampTZ)
            {
                value = oracleTimeStampTZ.IsNull ? null : oracleTimeStampTZ.Value;
                return value;
            }

            // Other types that expose a public Value property are unwrapped by reflection; types
            // without one are returned unchanged.
            var propInfo = _parameter.Value.GetType().GetProperty("Value");
            if (propInfo is not null)
            {
                value = propInfo.GetValue(_parameter.Value);
                return value;
            }

            value = _parameter.Value;
        }
        catch
        {
            // If a getter throws, for example OracleDecimal.Value overflowing decimal, the caller
            // receives the raw value's string form instead.
            value = _parameter.Value.ToString();
        }

        return value;
    }
}
