using Pribemex.DB.Base;
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;

namespace Pribemex.DB.Oracle;

internal class OraDBTypeEntity : DBTypeEntity
{
    private readonly OraDBTypeEntityCollection? _entities = null;

    public OraDBTypeEntity(string name, Type clrType, int maxScale, int maxLength, int defaultLength, int bindLength, OracleDbType? oraDbType, OraDBTypeEntityCollection? entities = null)
        : base(name, clrType, maxScale, maxLength, defaultLength, bindLength)
    {
        this._entities = entities;
        this.OracleDbType = oraDbType; 
    }

    public OracleDbType? OracleDbType { get; set; }

    public new Type ClrType => base.ClrType;

    public new string Name => base.Name;

    public new int MaxScale => base.MaxScale;

    public new int MaxLength => base.MaxLength;

    public new int DefaultLength => base.DefaultLength;

    public new int BindLength => base.BindLength;

    public new bool IsLengthValid => base.IsLengthValid;

    public new bool IsScaleValid => base.IsScaleValid;

    /// <summary>
    /// Only the "PL/SQL TABLE" type, matched without regard to case, is bound as an associative
    /// array. All other types bind as scalars.
    /// </summary>
    private bool IsArray => "PL/SQL TABLE".Equals(this.Name, StringComparison.OrdinalIgnoreCase);

    public override IDbDataParameter CreateParameter(IDbCommand command, IDBValue dbValue)
    {
        IDbDataParameter parameter = base.CreateParameter(command, dbValue);
        this.ConfigParameter(parameter, dbValue);
        return parameter;
    }

    public override IDbDataParameter CreateProcedureParameter(IDbCommand command, IDBValue dbValue, IParameterSchema procedureParameter)
    {
        var parameter = base.CreateProcedureParameter(command, dbValue, procedureParameter);
        this.ConfigParameter(parameter, dbValue);
        // An in/out parameter with no value object is sent as output only, so nothing is bound on
        // input.
        if (parameter.Direction == ParameterDirection.InputOutput && dbValue is null)
            parameter.Direction = ParameterDirection.Output;

        // Arrays get their buffers in ConfigArrayParameter, and pure inputs take their size from
        // the value, so only non-input scalars are sized here.
        if (!this.IsArray && parameter.Direction != ParameterDirection.Input)
        {
            int length = procedureParameter.GetLength();
            // A positive length declared on the procedure parameter takes priority over the type's
            // maximum length.
            if (length > 0)
            {
                parameter.Size = length;
            }
            else if (this.MaxLength > 0)
            {
                if (parameter.Direction == ParameterDirection.Output || parameter.Direction == ParameterDirection.ReturnValue)
                {
                    parameter.Size = this.MaxLength;
                }
                else
                {
                    // Oracle will return error "ORA-06502: PL/SQL: numeric or value error: string buffer too small" if not set size of string
                    // It can work properly when -300, 300, 2000, SQLErrText is NULL. But must leave 200 size for default setting to avoid chinese error.
                    if (parameter.Value is string valueString)
                    {
                        // An empty string reserves 200. A string of up to 200 characters also
                        // reserves 200, for example "ABCDEFGHIJKL". Longer strings
                        // reserve MaxLength, and non-string values keep the provider default.
                        if (valueString.Length <= 0)
                            parameter.Size = 200;
                        else if (valueString.Length <= 200)
                            parameter.Size = 200;
                        else
                            parameter.Size = MaxLength;
                    }
                }
            }
        }

        return parameter;
    }

    private void ConfigParameter(IDataParameter parameter, IDBValue dBValue)
    {
        if (parameter is OracleParameter oraParameter)
        {
            if (this.OracleDbType.HasValue)
            {
                oraParameter.OracleDbType = this.OracleDbType.Value;
            }

            if (this.IsArray)
            {
                this.ConfigArrayParameter(oraParameter, dBValue);
            }
        }

        // The leading colon is stripped so the name matches the bare parameter name. The type is
        // set first because CreateProcedureParameter reads Direction after this call.
        if (parameter.ParameterName.StartsWith(":"))
            parameter.ParameterName = parameter.ParameterName.Substring(1);
    }



    public override string GenerateFullDataTypeName(int length, int precision, int scale)
    {
        var fullTypeName = this.Name;
        if (this.Name.StartsWith("TIMESTAMP", StringComparison.OrdinalIgnoreCase))
        {
            // Fractional-second precision goes right after the TIMESTAMP keyword. For example,
            // scale 6 on "TIMESTAMP WITH TIME ZONE" gives "TIMESTAMP(6) WITH TIME ZONE". A scale
            // of 0 or less leaves the name unchanged.
            fullTypeName = (scale > 0) ? this.Name.Replace("TIMESTAMP", $"TIMESTAMP({scale})") : this.Name;
        }
        else if (this.IsScaleValid && precision > 0 && scale >= 0)
        {
            fullTypeName = $"{this.Name}({precision},{scale})";
        }
        else if (this.IsLengthValid && length > 0)
        {
            fullTypeName = $"{this.Name}({length})";
        }

        return fullTypeName;
    }

    private void ConfigArrayParameter(OracleParameter parameter, IDBValue dBValue)
    {
        parameter.CollectionType = OracleCollectionType.PLSQLAssociativeArray;
        OracleDbType? oracleDbType = null;
        var type = dBValue?.GetCSType();
        // Array types are reduced to their element type, so the entity lookup uses the element,
        // for example string rather than string[]. Non-array types are kept as they are.
        type = type?.GetElementType() ?? type;

        // Null array value
        if (this._entities is not null && dBValue?.GetValue() is null && type is not null)
        {
            if (this._entities.Find(type) is OraDBTypeEntity entity && entity.OracleDbType is not null)
            {
                oracleDbType = entity.OracleDbType;
            }
        }

        // Some Oracle test code will provoke
        // ORA-06502: PL/SQL: numeric or value error: string buffer too small 
        // when receiving arrays
        // This can be fixed by adding:
        // oraParameter.ArrayBindSize = new [] { N, N, ... } 
        // One N for each element in the array (100 in this case)
        if (parameter.Direction == ParameterDirection.Output)
        {
            if (type == typeof(string))
            {
                // Output string arrays get 20 slots of 100 characters each. This length must stay
                // equal to the Size of 20 set below.
                parameter.ArrayBindSize = new[] { 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100, 100 };
            }
            else
            {
                if (oracleDbType is not null)
                {
                    parameter.OracleDbType = oracleDbType.Value;
                }
            }

            parameter.Size = 20;
        }
        else
        {
            // Assing a default value based on array type, and type, for null value array.
            if (oracleDbType is not null)
            {
                parameter.OracleDbType = oracleDbType.Value;
                // A null input array is sent as a single null element of the looked-up type,
                // rather than as a missing value.
                parameter.Value = new object[1];
            }
        }
    }
}
