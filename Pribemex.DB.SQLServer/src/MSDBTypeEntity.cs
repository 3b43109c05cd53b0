/*
 * Describes one SQL Server data type for parameter binding and for type text, carrying an optional
 * SqlDbType beside the base type facts. Both parameter factories run ConfigParameter, then replace
 * a null value with DBNull. ConfigParameter forces the provider type, maps image to varbinary,
 * leaves text and ntext to the provider, formats values of the internal datetime type as invariant
 * strings, and adds the '@' prefix. Procedure parameters also get an output size and a precision
 * and scale taken from the procedure schema. GenerateFullDataTypeName writes names such as
 * datetime2(3) or nvarchar(max).
 */
using Pribemex.DB.Base;
using System;
using System.Data;
using System.Data.Common;
using Microsoft.Data.SqlClient;

namespace Pribemex.DB.SQLServer
{
    internal class MSDBTypeEntity : DBTypeEntity
    {
        /// <summary>
        /// Compared with case-sensitive ordinal equality against Name.
        /// </summary>
        internal const string InternalDateTime = "internaldatetime_";
        public MSDBTypeEntity(string name, Type clrType, int maxScale, int maxLength, int defaultLength, int bindLength, SqlDbType? sqlDbType) : base(name, clrType, maxScale, maxLength, defaultLength, bindLength)
        {
            SqlDbType = sqlDbType;
        }

        /// <summary>
        /// When null, ConfigParameter leaves the provider's inferred type in place.
        /// </summary>
        public SqlDbType? SqlDbType { get; set; }

        public new string Name => base.Name;

        public new Type ClrType => base.ClrType;

        public new int MaxScale => base.MaxScale;

        public new int MaxLength => base.MaxLength;

        public new int DefaultLength => base.DefaultLength;

        public new int BindLength => base.BindLength;

        public new bool IsLengthValid => base.IsLengthValid;

        public new bool IsScaleValid => base.IsScaleValid;

        public override IDbDataParameter CreateParameter(IDbCommand command, IDBValue dbValue)
        {
            var parameter = base.CreateParameter(command, dbValue);
            ConfigParameter(parameter);
            // SqlClient treats a parameter with a null Value as not supplied, whereas DBNull sends
            // SQL NULL.
            if (parameter.Value == null)
            {
                parameter.Value = DBNull.Value;
            }
            return parameter;
        }

        public override IDbDataParameter CreateProcedureParameter(IDbCommand command, IDBValue dbValue, IParameterSchema procedureParameter)
        {
            var parameter = base.CreateProcedureParameter(command, dbValue, procedureParameter);
            ConfigParameter(parameter);
            // An input-output parameter with no input value is bound as output only.
            if (parameter.Direction == ParameterDirection.InputOutput && dbValue == null)
            {
                parameter.Direction = ParameterDirection.Output;
            }

            if (parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Output)
            {
                var schemaSize = procedureParameter.GetLength();
                // The output size comes from the schema length. When that length is 0 and the type
                // has a positive MaxLength, the size is MaxLength instead; for example, length 0
                // with MaxLength 8000 gives 8000. With a MaxLength of 0 or less, the size stays 0.
                if (schemaSize == 0 && MaxLength > 0)
                {
                    parameter.Size = MaxLength;
                }
                else
                {
                    parameter.Size = schemaSize;
                }
            }

            var precision = procedureParameter.GetPrecision();
            // Precision is only ever raised, and scale is applied only when it is. For example,
            // schema precision 18 against a parameter precision of 10 sets 18 and then copies the
            // schema scale.
            if (precision > parameter.Precision)
            {
                parameter.Precision = (byte)precision;
                SetScale(parameter, procedureParameter);
            }

            if (parameter.Value == null)
            {
                parameter.Value = DBNull.Value;
            }

            return parameter;
        }

        public override string GenerateFullDataTypeName(int length, int precision, int scale)
        {
            if ("time".Equals(Name, StringComparison.OrdinalIgnoreCase)
                || "datetime2".Equals(Name, StringComparison.OrdinalIgnoreCase)
                || "datetimeoffset".Equals(Name, StringComparison.OrdinalIgnoreCase))
            {
                // For these types, scale is the number of fractional-second digits. Scale 3 gives
                // "datetime2(3)", while 0 or less gives the bare name, which leaves the server
                // default.
                if (scale <= 0)
                {
                    return Name;
                }

                return $"{Name}({scale})";
            }

            // A length of 0 or less, or int.MaxValue, means unbounded and yields the (max) form.
            // Other lengths fall through to the base.
            if ("varchar".Equals(Name, StringComparison.OrdinalIgnoreCase)) { if (length <= 0 || length == Int32.MaxValue) { return "varchar(max)"; } }
            if ("nvarchar".Equals(Name, StringComparison.OrdinalIgnoreCase)) { if (length <= 0 || length == int.MaxValue) { return "nvarchar(max)"; } }
            if ("varbinary".Equals(Name, StringComparison.OrdinalIgnoreCase)) { if (length <= 0 || length == int.MaxValue) { return "varbinary(max)"; } }


            return base.GenerateFullDataTypeName(length, precision, scale);
        }


        private void ConfigParameter(IDataParameter parameter)
        {
            if (parameter is SqlParameter sqlParameter)
            {
                if (SqlDbType.HasValue)
                {
                    if (SqlDbType.Value == System.Data.SqlDbType.Image)
                    {
                        sqlParameter.SqlDbType = System.Data.SqlDbType.VarBinary;
                    }
                    else if (InternalDateTime.Equals(Name))
                    {
                        if (sqlParameter.Value != null && sqlParameter.Value != DBNull.Value)
                        {
                            // The value is written with up to seven fractional-second digits, and
                            // trailing zero digits are dropped. It is formatted with the invariant
                            // culture, so the text does not depend on the machine's locale.
                            sqlParameter.Value = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.FFFFFFF}", sqlParameter.Value);
                        }
                    }
                    else if (SqlDbType.Value != System.Data.SqlDbType.NText && SqlDbType.Value != System.Data.SqlDbType.Text)
                    {
                        sqlParameter.SqlDbType = SqlDbType.Value;
                    }
                }
            }

            // SqlClient parameter names carry '@', so it is added only when it is missing, and an
            // existing prefix is never doubled.
            if (!parameter.ParameterName.StartsWith("@"))
            {
                parameter.ParameterName = "@" + parameter.ParameterName;
            }
        }

        private void SetScale(IDbDataParameter dbParametr, IParameterSchema procedureParameter)
        {
            var scale = (byte)procedureParameter.GetScale();
            // Only when the schema scale is 0 and the parameter already has a scale are integral
            // values rewritten. For example, 5.00m becomes the rounded 5, while 5.25m is left as
            // it is. Doubles get the same treatment.
            if (scale == 0 && dbParametr.Scale > 0)
            {
                decimal decValue;
                var dbValue = dbParametr.Value;
                if (dbValue is decimal)
                {
                    decValue = (decimal)dbValue;
                    decimal rounded = Math.Round(decValue);
                    if (rounded == decValue)
                    {
                        dbParametr.Value = rounded;
                    }
                }
                else
                {
                    dbValue = dbParametr.Value;
                    if (dbValue is double)
                    {
                        double doubleValue = (double)dbValue;
                        double rounded = Math.Round(doubleValue);
                        if (rounded == doubleValue)
                        {
                            dbParametr.Value = rounded;
                        }
                    }

                }
            }

            // The schema scale is applied in every case, after any value rewrite.
            dbParametr.Scale = scale;

        }
    }

}
