/*
 * Describes one ODBC column or parameter type and shapes the parameters built from it. Every
 * parameter it creates passes through ConfigParameter, which applies the optional DbType override
 * and an "@" name prefix. Procedure parameters also get their direction adjusted and, for outputs,
 * a size taken from the parameter schema.
 */
using Pribemex.DB.Base;
using System.Data;
using System.Data.Odbc;

namespace Pribemex.DB.Odbc.Standard;

internal class OdbcDBTypeEntity : DBTypeEntity
{
    public OdbcDBTypeEntity(string name, Type clrType, int maxScale, int maxLength, int defaultLength, int bindLength, DbType? dbType) : base(name, clrType, maxScale, maxLength, defaultLength, bindLength)
    {
        DbType = dbType;
    }

    /// <summary>
    /// When null, ConfigParameter leaves the DbType the base class assigned.
    /// </summary>
    public DbType? DbType { get; set; }

    public new string Name => base.Name;

    public new Type ClrType => base.ClrType;

    public new int MaxScale => base.MaxScale;

    public new int MaxLength => base.MaxLength;

    public new int DefaultLength => base.DefaultLength;

    public new bool IsLengthValid => base.IsLengthValid;

    public new bool IsScaleValid => base.IsScaleValid;

    public override IDbDataParameter CreateParameter(IDbCommand command, IDBValue dbValue)
    {
        var parameter = base.CreateParameter(command, dbValue);
        ConfigParameter(parameter);
        return parameter;
    }

    public override IDbDataParameter CreateProcedureParameter(IDbCommand command, IDBValue? dbValue, IParameterSchema procedureParameter)
    {
        var parameter = base.CreateProcedureParameter(command, dbValue, procedureParameter);
        ConfigParameter(parameter);

        // An InputOutput parameter with no supplied value becomes Output, so no input value is
        // sent.
        if (parameter.Direction == ParameterDirection.InputOutput && dbValue is null)
        {
            parameter.Direction = ParameterDirection.Output;
        }

        // Output and InputOutput parameters take their Size from the schema length, which bounds
        // the returned value.
        if (parameter.Direction == ParameterDirection.InputOutput || parameter.Direction == ParameterDirection.Output)
        {
            parameter.Size = procedureParameter.GetLength();
        }
        return parameter;
    }

    private void ConfigParameter(IDataParameter parameter)
    {
        if (parameter is OdbcParameter p)
        {
            if (DbType.HasValue)
            {
                p.DbType = DbType.Value;
            }
        }
        // Prefixes the name only once: "id" becomes "@id", while "@id" is unchanged.
        if (parameter.ParameterName.StartsWith('@') is false)
        {
            parameter.ParameterName = "@" + parameter.ParameterName;
        }
    }
}
