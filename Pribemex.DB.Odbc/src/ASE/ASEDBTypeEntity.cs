using System;
using System.Data;
using System.Data.Odbc;
using System.Globalization;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.ASE
{
	/// <summary>
	/// Type description for one server column type that also carries the OdbcType to force on
	/// parameters bound with it; a null DbType leaves the provider's inferred type unchanged.
	/// </summary>
	internal class ASEDBTypeEntity : DBTypeEntity
	{
		public ASEDBTypeEntity(string name, Type clrType, int maxScale, int maxLength, int defaultLength, int bindLength, OdbcType? dbType)
			: base(name, clrType, maxScale, maxLength, defaultLength, bindLength)
		{
			DbType = dbType;
		}

		public OdbcType? DbType { get; set; }

		/// <summary>
		/// The new accessors only re-expose base members; they do not change what the base class
		/// computes.
		/// </summary>
		public new string Name => base.Name;

		public new Type ClrType => base.ClrType;

		public new int MaxScale => base.MaxScale;

		public new int MaxLength => base.MaxLength;

		public new int DefaultLength => base.DefaultLength;

		public bool IsLengthValid => base.IsLengthValid;

		public bool IsScaleValid => base.IsScaleValid;

		public override IDbDataParameter CreateParameter(IDbCommand command, IDBValue dbValue)
		{
			var parameter = base.CreateParameter(command, dbValue);

			ConfigParameter(parameter);

			return parameter;
		}

		public override IDbDataParameter CreateProcedureParameter(IDbCommand command, IDBValue? dbValue, IParameterSchema procedureParameter)
		{
			var parameter = base.CreateProcedureParameter(command, dbValue, procedureParameter);
			// A TimeSpan is sent as fixed-format text, e.g. 1h 2m 3.5s becomes "01:02:03.500000",
			// so ConfigParameter is skipped and its OdbcType and "@" prefix are not applied.
			if (parameter.Value is TimeSpan timeValue)
			{
				parameter.Value = timeValue.ToString("hh\\:mm\\:ss\\.ffffff", CultureInfo.InvariantCulture);
				// Set as string to match earlier behavior
				parameter.DbType = System.Data.DbType.AnsiString;
			}
			else
			{
				ConfigParameter(parameter);
			}
			// An in/out parameter with no input value is sent as output only.
			if (parameter.Direction == ParameterDirection.InputOutput && dbValue == null)
			{
				// Set as output to match earlier behavior
				parameter.Direction = ParameterDirection.Output;
			}
			// Output directions need a buffer size, taken from the procedure parameter's
			// length.
			if (parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Output)
			{
				parameter.Size = procedureParameter.GetLength();
			}
			return parameter;
		}

		private void ConfigParameter(IDataParameter parameter)
		{
			if (parameter is OdbcParameter odbcParameter)
			{
				if (DbType != null)
				{
					odbcParameter.OdbcType = DbType.Value;
				}
			}
			// Named parameter are required (by ADO.NET Provider for SAP Sybase ASE) to be prefixed at the bind variable markers.
			if (!parameter.ParameterName.StartsWith("@"))
			{
				parameter.ParameterName = "@" + parameter.ParameterName;
			}
		}
	}
}
