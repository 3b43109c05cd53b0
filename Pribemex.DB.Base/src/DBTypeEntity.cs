/*
 * Abstract description of one database data type: its name, the CLR type it maps to, and its
 * length, scale and binding sizes. Drivers derive from it to build ADO.NET parameters from
 * IDBValue inputs, render values as SQL literals and format full type names with length or
 * precision and scale. It also tests CLR types for compatibility and coerces values toward ClrType
 * through ValueConvert, keeping the original value when a conversion fails.
 */
using System;
using System.Data;

namespace Pribemex.DB.Base
{
    public abstract class DBTypeEntity
    {
        public DBTypeEntity(string name, Type clrType, int maxScale, int maxLength, int defaultLength, int bindLength)
        {
            this.Name = name;
            this.ClrType = clrType;
            this.MaxScale = maxScale;
            this.MaxLength = maxLength;
            this.BindLength = bindLength;
            this.DefaultLength = defaultLength;
        }

        public string Name { get; }

        public Type ClrType { get; }

        public int MaxScale { get; }

        public int MaxLength { get; }
        
        public int DefaultLength { get; }

        public int BindLength { get; }

        /// <summary>
        /// A negative MaxLength or MaxScale means the type takes no length or scale, and
        /// GenerateFullDataTypeName branches on these two flags.
        /// </summary>
        public bool IsLengthValid { get { return MaxLength >= 0; } }

        public bool IsScaleValid { get { return MaxScale >= 0; } }

        public virtual IDbDataParameter CreateParameter(IDbCommand command, IDBValue dbValue)
        {
            IDbDataParameter parameter = command.CreateParameter();
            // A null value is sent as DBNull.Value, and no conversion to ClrType happens on this
            // path.
            parameter.Value = dbValue.GetValue() ?? DBNull.Value;
            parameter.ParameterName = dbValue.GetName();
            return parameter;
        }
        public virtual IDbDataParameter CreateProcedureParameter(IDbCommand command,IDBValue dbValue, IParameterSchema parameter)
        {
            IDbDataParameter result = command.CreateParameter();
            result.ParameterName = parameter.GetName();
            // A null dbValue means no argument was given, so the schema default is used only when
            // it converts to ClrType; otherwise Value is not assigned at all.
            if (dbValue != null)
            {
                if (dbValue.IsNull())
                {
                    result.Value = DBNull.Value;
                }
                else
                {
                   result.Value= GetValue(dbValue);
                }
            }
            else
            {
                if (ValueConvert.TryConvert(parameter.GetDefaultValue(),ClrType,out var t))
                {
                    result.Value = t;
                }
            }
            // The schema direction is an int cast straight to ParameterDirection, so it must
            // follow that enum's numbering.
            result.Direction = (ParameterDirection)parameter.GetDirection();
            return result;
        }
        public virtual string GenerateSqlLiteral(object? value)
        {
            if (value == null || value== DBNull.Value) { 
                return "NULL"; 
            }
            else if (value is string)
            {
                // Embedded single quotes are doubled, so O'Brien becomes 'O''Brien'; values that
                // are not strings use plain ToString.
                return $"'{value.ToString()!.Replace("'", "''")}'";
            }
            else
            {
                return value.ToString()!;
            }
        }
        
        /// <summary>
        /// Scale validity takes priority: with MaxLength 38 and MaxScale 18, (0, 10, 2) gives
        /// Name(10,2); with a negative MaxScale, (50, 0, 0) gives Name(50); with a negative
        /// MaxLength only the bare name comes back.
        /// </summary>
        public virtual string GenerateFullDataTypeName(int length,int precision,int scale)
        {
            if (IsLengthValid)
            {
                if (IsScaleValid)
                {
                    return $"{this.Name}({precision},{scale})";
                }
                else
                {
                    return $"{this.Name}({length})";
                }
            }
            return this.Name;
        }

        public virtual bool IsTypeCompatiable(Type type) {
            var nullable = Nullable.GetUnderlyingType(this.ClrType)??this.ClrType;
            var srcNullable = Nullable.GetUnderlyingType(type)??type;
            if (nullable == srcNullable)
            {
                return true;
            }
            // When the types differ, the target must be numeric (TypeCode SByte through Decimal)
            // and the source code no higher: int into decimal passes (Int32 9 against Decimal 15),
            // but long into int fails (Int64 11 against Int32 9). Any source other than Object
            // whose code is below the target's also passes.
            var C1=Type.GetTypeCode(nullable);
            var C2=Type.GetTypeCode(srcNullable);
            if (C1 >= TypeCode.SByte && C1 <= TypeCode.Decimal
                && C2 <= C1 && C2!=TypeCode.Object)
            {
                return true;
            }
            return false;
        }

        //To prevent the errors of adonet provider,we should try to convert the value as target type;
        public virtual object? ChangeValueType(object? value)
        {
            try
            {
                // Any exception from the conversion is swallowed, and the input is returned
                // unchanged.
                return ValueConvert.Convert(value, this.ClrType);
            }
            catch {
                return value;
            }
        }

        #region 内部方法...
        private object? GetValue(IDBValue dbValue)
        {
            var value = dbValue.GetValue();
            if (this.ClrType != typeof(string) && value != null && "".Equals(value)) {
                //PowerBuilder does not differentiate between empty string and null,meanwhile,only string type is an exception;
                value = null;
            }
            else if (!dbValue.IsArray()&&this.ClrType != null && CanConvertValue(value))
            {
                value = ChangeValueType(value);
            }
            return value;
        }

        private bool CanConvertValue(object? value)
        {
            if (this.ClrType == typeof(decimal)) {
                if (value!.GetType() == typeof(double)|| value.GetType() == typeof(float))
                {
                    return false;
                }
            }
            return true;
        }
        #endregion
    }
}
