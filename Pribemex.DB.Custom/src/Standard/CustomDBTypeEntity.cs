using System.Data;
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard;

/// <summary>
/// Provides an extensible context for storing and processing custom data types.
/// </summary>
internal class CustomDBTypeEntity(string name, Type clrType, int maxScale, int maxLength, int defaultLength, int bindLength, DbType? dbType) : DBTypeEntity(name, clrType, maxScale, maxLength, defaultLength, bindLength)
{
    /// <summary>
    /// DbType indicates the mapping type of the data type and .net CLR type
    /// if set null, it will be mapped according to type name set  in the type map
    /// </summary>
    public DbType? DbType { get; set; } = dbType;

    /// <summary>
    /// Gets the name of the data type
    /// </summary>
    public new string Name => base.Name;

    /// <summary>
    /// Gets clr type of the data type
    /// </summary>
    public new Type ClrType => base.ClrType;

    /// <summary>
    ///  Gets the max value of scale of the data type
    /// </summary>
    public new int MaxScale => base.MaxScale;

    /// <summary>
    /// Gets the max value of length of the data type
    /// </summary>
    public new int MaxLength => base.MaxLength;

    /// <summary>
    /// Gets the default value of length of the data type
    /// </summary>
    public new int DefaultLength => base.DefaultLength;

    /// <summary>
    /// Gets whether the length of the data type is valid
    /// </summary>
    public new bool IsLengthValid => base.IsLengthValid;

    /// <summary>
    /// Gets whether the scale of the data type is valid
    /// </summary>
    public new bool IsScaleValid => base.IsScaleValid;

    /// <summary>
    /// Returns an actual IDbDataParameter that will be used by ADO.NET.
    /// </summary>
    /// <param name="command"></param>
    /// <param name="dbValue"></param>
    /// <returns></returns>
    public override IDbDataParameter CreateParameter(IDbCommand command, IDBValue dbValue)
    {
        var dbParameter = base.CreateParameter(command, dbValue);
        ConfigParameter(dbParameter);

        return dbParameter;
    }

    /// <summary>
    /// Returns an actual IDbDataParameter that will be used by ADO.NET.
    /// </summary>
    /// <param name="command"></param>
    /// <param name="dbValue"></param>
    /// <param name="procedureParameter"></param>
    /// <returns></returns>
    public override IDbDataParameter CreateProcedureParameter(IDbCommand command, IDBValue? dbValue, IParameterSchema procedureParameter)
    {
        var dbParameter = base.CreateProcedureParameter(command, dbValue, procedureParameter);
        ConfigParameter(dbParameter);

        // An in-out parameter with no value is changed to output only, so no input value is sent.
        if (dbParameter.Direction == ParameterDirection.InputOutput && dbValue is null)
        {
            dbParameter.Direction = ParameterDirection.Output;
        }

        // Output and in-out parameters need a size for the provider to return variable-length
        // values, so the size comes from the procedure parameter length.
        if (dbParameter.Direction is ParameterDirection.InputOutput or ParameterDirection.Output)
        {
            dbParameter.Size = procedureParameter.GetLength();
        }

        return dbParameter;
    }

    /// <summary>
    /// Ensures every parameter name carries one "@" prefix; a name that already starts with it is
    /// left as is, so it is never doubled.
    /// </summary>
    private void ConfigParameter(IDataParameter parameter)
    {
        if (!parameter.ParameterName.StartsWith('@'))
        {
            parameter.ParameterName = "@" + parameter.ParameterName;
        }

        if (DbType.HasValue)
        {
            parameter.DbType = DbType.Value;
        }
    }
}
