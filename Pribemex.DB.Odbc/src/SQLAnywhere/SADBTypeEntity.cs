/*
 * Adds an optional ODBC type to the base type entity and adjusts the parameters the base creates
 * for SQL Anywhere. CreateParameter and CreateProcedureParameter both start from the base's
 * parameter, then force the stored OdbcType through ConfigParameter and, where needed, rewrite
 * DateTime values as text with fractional seconds.
 */
using Pribemex.DB.Base;
using System;
using System.Data;
using System.Globalization;
using System.Data.Odbc;

namespace Pribemex.DB.Odbc.SQLAnywhere
{
    internal class SADBTypeEntity : DBTypeEntity
    {
        public SADBTypeEntity(string name, Type clrType, int maxScale, int maxLength, int defaultLength, int bindLength, OdbcType? odbcType)
            : base(name, clrType, maxScale, maxLength, defaultLength, bindLength)
        {
            this.OdbcType = odbcType;
        }

        /// <summary>
        /// Null leaves the ODBC type the base chose untouched, see ConfigParameter.
        /// </summary>
        public OdbcType? OdbcType { get; set; }

        /// <summary>
        /// Read-only pass-throughs to the values held by the base entity.
        /// </summary>
        public string Name { get { return base.Name; } }

        public Type ClrType { get { return base.ClrType; } }

        public int MaxScale { get { return base.MaxScale; } }

        public int MaxLength { get { return base.MaxLength; } }

        public int DefaultLength { get { return base.DefaultLength; } }

        public bool IsLengthValid { get { return base.IsLengthValid; } }

        public bool IsScaleValid { get { return base.IsScaleValid; } }

        public override IDbDataParameter CreateParameter(IDbCommand command, IDBValue dbValue)
        {
            IDbDataParameter parameter = base.CreateParameter(command, dbValue);

            //SQLAnywhere时间类型bcp导入必须带上毫秒。
            if (ClrType == typeof(TimeSpan) || ClrType == typeof(DateTime) || ClrType == typeof(DateTimeOffset))
            {
                // Only DateTime values are rewritten; TimeSpan and DateTimeOffset values keep what
                // the base set, and none of these time types get the OdbcType override.
                var value = parameter.Value;
                if (value is DateTime)
                {
                    var time = (DateTime)value;
                    // The text holds a '.' only when TotalMilliseconds has a fraction, that is
                    // sub-millisecond ticks: 10:15:30.1234567 gives 36930123.4567 and is sent as
                    // '... 10:15:30.123456' (FFFFFF truncates and drops trailing zeros), while
                    // 10:15:30.5 gives 36930500 and stays a DateTime.
                    if (Convert.ToString(time.TimeOfDay.TotalMilliseconds, CultureInfo.InvariantCulture).IndexOf(".") > 0)
                    {
                        parameter.Value = time.ToString("yyyy-MM-dd HH:mm:ss.FFFFFF", CultureInfo.InvariantCulture);
                    }
                }
            }
            else
            {
                ConfigParameter(parameter);
            }

            if (parameter.Value == null)
            {
                // Null is replaced with DBNull.Value, which ADO.NET uses to send SQL NULL.
                parameter.Value = DBNull.Value;
            }

            return parameter;
        }

        public override IDbDataParameter CreateProcedureParameter(IDbCommand command, IDBValue dbValue, IParameterSchema procedureParameter)
        {
            IDbDataParameter parameter = base.CreateProcedureParameter(command, dbValue, procedureParameter);
            // Unlike CreateParameter, the OdbcType is forced here for every type, date-times
            // included.
            ConfigParameter(parameter);

            // Sizes and direction are adjusted only for parameters that are not plain inputs.
            if (parameter.Direction != ParameterDirection.Input)
            {
                bool isDateTime = IsDateTime();

                if (isDateTime)
                {
                    var value = parameter.Value;
                    if (value is DateTime)
                    {
                        var time = (DateTime)value;
                        var timeText = time.ToString("yyyy-MM-dd HH:mm:ss.FFFFFF", CultureInfo.InvariantCulture);

                        // The DateTime goes out as text with up to six fractional digits, sized to
                        // that text and typed as a string.
                        parameter.Value = timeText;
                        parameter.Size = timeText.Length;
                        parameter.DbType = DbType.String;
                    }
                    else
                    {
                        var textValue = parameter.Value as string;
                        if (textValue != null)
                        {
                            parameter.Size = textValue.Length;
                        }
                    }
                }
                else if (!IsScaleValid)
                {
                    // Types without a valid scale take their size from the length the catalog
                    // reports for this parameter.
                    parameter.Size = procedureParameter.GetLength();
                }

                if (parameter.Direction != ParameterDirection.ReturnValue)
                {
                    // Output parameters are sent as InputOutput so their current value is passed
                    // in too; ReturnValue keeps its direction.
                    parameter.Direction = ParameterDirection.InputOutput;
                }
            }


            var precision = procedureParameter.GetPrecision();

            // Precision and scale only grow toward the catalog values: catalog precision 10 and
            // scale 2 on a parameter at 0/0 give 10/2, while a scale larger than the resulting
            // precision is left as it was.
            if (precision > parameter.Precision)
            {
                parameter.Precision = (byte)precision;
            }

            var scale = procedureParameter.GetScale();
            if (scale > parameter.Scale && scale <= parameter.Precision)
            {
                parameter.Scale = (byte)scale;
            }

            return parameter;
        }

        private void ConfigParameter(IDbDataParameter parameter)
        {
            var odbcParameter = parameter as OdbcParameter;

            if (OdbcType != null && odbcParameter != null)
            {
                odbcParameter.OdbcType = OdbcType.Value;
            }
        }

        private bool IsDateTime()
        {
            // Exact, case-sensitive comparison of the entity name against three type names.
            if (
                "timestamp with time zone".Equals(Name) ||
                "timestamp".Equals(Name) ||
                "datetime".Equals(Name)
                )
            {
                return true;
            }

            return false;
        }
    }
}
