/*
 * Describes one PostgreSQL data type (name, CLR type, length and scale limits, optional
 * NpgsqlDbType) and adjusts the base type-entity behaviour for it. It covers three jobs: preparing
 * command and procedure parameters, building full type names such as "numeric(10, 2)", and
 * converting values. A shared private step sets the Npgsql type, turns bool-style values into
 * BitArray for bit columns, and prefixes parameter names. PGSqlArrayDBTypeEntity wraps an element
 * entity: it combines the element's NpgsqlDbType with the Array flag, and reads the element's
 * re-exposed properties to build names such as "integer[]".
 */
using System;
using System.Collections;
using System.Data;
using System.Text.RegularExpressions;
using Pribemex.DB.Base;
using Npgsql;
using NpgsqlTypes;

namespace Pribemex.DB.PostgreSql;

internal class PGSqlDBTypeEntity : DBTypeEntity
{
    public PGSqlDBTypeEntity(string name, Type? clrType, int maxScale, int maxLength, int defaultLength, int bindLength, NpgsqlDbType? sqlDbType)
            : base(name, clrType, maxScale, maxLength, defaultLength, bindLength)
    {
        DbType = sqlDbType;
    }

    /// <summary>
    /// Null when the entity has no Npgsql type. In that case parameters are left untyped for Npgsql
    /// to infer, and values fall back to the base conversion.
    /// </summary>
    public NpgsqlDbType? DbType { get; }
    /// <summary>
    /// These `new` declarations re-expose base members as public properties; the array entity reads
    /// them from its element entity.
    /// </summary>
    public new string Name => base.Name;
    public new Type? ClrType => base.ClrType;
    public new int MaxScale => base.MaxScale;
    public new int MaxLength => base.MaxLength;
    public new int DefaultLength => base.DefaultLength;
    public new int  BindLength => base.BindLength;
    public new bool IsLengthValid => base.IsLengthValid;
    public new bool IsScaleValid => base.IsScaleValid;

    /// <summary>
    /// A null or DBNull value is normalized to DBNull.Value. A non-null value whose PB type is date
    /// is given DbType.Date after configuration, so it travels as a date rather than a timestamp.
    /// </summary>
    public override IDbDataParameter CreateParameter(IDbCommand command, IDBValue? dbValue)
    {
        IDbDataParameter nativeParameter = base.CreateParameter(command, dbValue);
        ConfigParameter(nativeParameter, false);

        if (nativeParameter.Value is null or DBNull)
        {
            nativeParameter.Value = DBNull.Value;
        }
        else if (dbValue != null && dbValue.GetPBType() == EnumPBValueType.eDATE_TYPE)
        {
            nativeParameter.DbType = System.Data.DbType.Date;
        }
        return nativeParameter;
    }

    /// <summary>
    /// Output and InputOutput parameters take their size from the schema; if the schema length is 0
    /// and MaxLength is positive, MaxLength is used instead (length 0 with MaxLength 255 gives Size
    /// 255). Precision only grows, and scale is updated only when precision is raised. A DateTime
    /// bound to timestamptz is converted with ToUniversalTime, which treats Unspecified kinds as
    /// local time.
    /// </summary>
    public override IDbDataParameter CreateProcedureParameter(IDbCommand command, IDBValue? dbValue, IParameterSchema procedureParameter)
    {
        IDbDataParameter parameter = base.CreateProcedureParameter(command, dbValue, procedureParameter);
        ConfigParameter(parameter, true);

        if (parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Output)
        {
            int size = procedureParameter.GetLength();
            if (size == 0 && MaxLength > 0)
            {
                parameter.Size = MaxLength;
            }
            else
            {
                parameter.Size = size;
            }
        }

        int precision = procedureParameter.GetPrecision();
        if (precision > parameter.Precision)
        {
            parameter.Precision = (byte)precision;
            SetScale(parameter, procedureParameter);
        }

        if (parameter.Value == null)
        {
            parameter.Value = DBNull.Value;
        }
        else if (DbType == NpgsqlDbType.TimestampTz && parameter.Value is DateTime parameterValue)
        {
            parameter.Value = parameterValue.ToUniversalTime();
        }
        return parameter;
    }

    /// <summary>
    /// A positive scale inserts a fractional-seconds precision: "time without time zone" with scale
    /// 3 becomes "time(3) without time zone". Varying bit and character types take the length, as
    /// in "character varying(20)". Plain "bit" with length 0 stays "bit". Numeric gives
    /// "numeric(10, 2)" when precision or scale is positive and "numeric" otherwise. Any other name
    /// is handled by the base.
    /// </summary>
    public override string GenerateFullDataTypeName(int length, int precision, int scale)
    {
        if (scale > 0)
        {
            if (Name.StartsWith("time ", StringComparison.OrdinalIgnoreCase))
            {
                return Regex.Replace(Name, "^time ", $"time({scale}) ");
            }
            else if (Name.StartsWith("timestamp ", StringComparison.OrdinalIgnoreCase))
            {
                return Regex.Replace(Name, "^timestamp ", $"timestamp({scale}) ");
            }
        }
        if ((BitVaryingN.Equals(Name)))
        {
            return $"bit varying({length})";
        }
        else if ((CharVaryingN.Equals(Name)))
        {
            return $"character varying({length})";
        }
        else if (("bit".Equals(Name)) && (length == 0))
        {
            return Name;
        }
        else if (Name.StartsWith("numeric", StringComparison.OrdinalIgnoreCase))
        {
            if (precision > 0 || scale > 0)
            {
                return $"numeric({precision}, {scale})";
            }
            return "numeric";
        }
        return base.GenerateFullDataTypeName(length, precision, scale);
    }

    /// <summary>
    /// Widens the base check by one case only: a TimeSpan is also accepted for timetz.
    /// </summary>
    public override bool IsTypeCompatiable(Type type)
    {
        bool compatible = base.IsTypeCompatiable(type);
        if (!compatible)
        {
            if (DbType == NpgsqlDbType.TimeTz && type == typeof(TimeSpan))
            {
                compatible = true;
            }
        }
        return compatible;
    }

    /// <summary>
    /// Bit-typed values are converted to BitArray, values of the Unknown type pass through
    /// untouched, and everything else, including entities with no DbType, goes to the base
    /// conversion.
    /// </summary>
    public override object ChangeValueType(object value)
    {
        if (DbType != null && DbType.Value == NpgsqlDbType.Bit)
        {
            return ValueConvert.Convert<System.Collections.BitArray>(value);
        }
        else if (DbType == NpgsqlDbType.Unknown)
        {
            return value;
        }
        return base.ChangeValueType(value);
    }

    /// <summary>
    /// For procedure parameters the Npgsql type is always set. For command parameters it is set
    /// only when a value is present, so null values stay untyped. For bit, a bool becomes a one-bit
    /// BitArray, byte 1 becomes true and any other byte false, and a bool[] keeps its length. The
    /// name prefix is added only when it is missing, so a repeated call leaves the name as it is.
    /// </summary>
    private void ConfigParameter(IDataParameter parameter, bool isRoutine)
    {
        if (DbType != null)
        {
            if (parameter is NpgsqlParameter npgsqlParameter)
            {
                if (isRoutine || parameter.Value is not (null or DBNull))
                {
                    npgsqlParameter.NpgsqlDbType = DbType.Value;
                }

                if (DbType.Value == NpgsqlDbType.Bit)
                {
                    if (parameter.Value is bool boolValue)
                    {
                        parameter.Value = new BitArray(new[] { boolValue });
                    }
                    else if (parameter.Value is byte byteValue)
                    {
                        parameter.Value = new BitArray(new[] { byteValue == 1 });
                    }
                    else if (parameter.Value is bool[] bools)
                    {
                        parameter.Value = new BitArray(bools);
                    }
                }
            }
        }

        if (!parameter.ParameterName.StartsWith(SQLHelper.PARAMETERIDENTIFIER))
        {
            parameter.ParameterName = $"{SQLHelper.PARAMETERIDENTIFIER}{parameter.ParameterName}";
        }
    }

    /// <summary>
    /// When the schema scale is 0 but the parameter carries a scale, whole-valued decimals and
    /// doubles are replaced by their rounded form (12.00m becomes 12), while 12.5 is left
    /// unchanged. The schema scale is then applied in every case, cast to byte.
    /// </summary>
    private void SetScale(IDbDataParameter dbParametr, IParameterSchema procedureParameter)
    {
        byte scale = (byte)procedureParameter.GetScale();
        if (scale == 0 && dbParametr.Scale > 0) {
            if (dbParametr.Value is decimal decimalValue)
            {
                decimal parameterValue = Math.Round(decimalValue);
                if (parameterValue == decimalValue)
                {
                    dbParametr.Value = parameterValue;
                }
            }
            else if (dbParametr.Value is double doubleValue)
            {
                double parameterValue = Math.Round(doubleValue);
                if (parameterValue == doubleValue)
                {
                    dbParametr.Value = parameterValue;
                }
            }
        }
        dbParametr.Scale = scale;
    }

    /// <summary>
    /// Placeholder type names matched by exact string in both entity classes to substitute the
    /// actual length.
    /// </summary>
    internal const string BitVaryingN = "bit varying(n)";
    internal const string CharVaryingN = "character varying(n)";
    internal const string InternalDateTime = "internaldatetime_";
}

/// <summary>
/// An array column type whose limits are copied from its element type at construction.
/// </summary>
internal class PGSqlArrayDBTypeEntity : DBTypeEntity
{
    public PGSqlArrayDBTypeEntity(string name, PGSqlDBTypeEntity elementTypeEnity)
            : base(name, typeof(Array), elementTypeEnity.MaxScale, elementTypeEnity.MaxLength, elementTypeEnity.DefaultLength, elementTypeEnity.BindLength)
    {
        // Npgsql marks array types by OR-ing the Array flag with the element type. An element with
        // no Npgsql type leaves plain Array.
        DbType = elementTypeEnity.DbType.HasValue ? NpgsqlDbType.Array | elementTypeEnity.DbType.Value : NpgsqlDbType.Array;
        ElementTypeEnity = elementTypeEnity;
    }

    public NpgsqlDbType DbType { get; }

    private PGSqlDBTypeEntity ElementTypeEnity { get; }

    /// <summary>
    /// When the element has both length and scale it gives "numeric(10,2)[]", with no space, unlike
    /// the scalar form. Varying element types reuse their own naming, as in "character
    /// varying(20)[]". With length alone it gives name(length)[], and with neither it gives name[],
    /// as in "integer[]".
    /// </summary>
    public override string GenerateFullDataTypeName(int length, int precision, int scale)
    {
        if (ElementTypeEnity.IsLengthValid)
        {
            if (ElementTypeEnity.IsScaleValid)
            {
                return $"{ElementTypeEnity.Name}({precision},{scale})[]";
            }
            else
            {
                if (PGSqlDBTypeEntity.BitVaryingN.Equals(ElementTypeEnity.Name) || PGSqlDBTypeEntity.CharVaryingN.Equals(ElementTypeEnity.Name))
                {
                    return ElementTypeEnity.GenerateFullDataTypeName(length, precision, scale) + "[]";
                }
                return $"{ElementTypeEnity.Name}({length})[]";
            }
        }
        return ElementTypeEnity.Name + "[]";
    }
}
