namespace Pribemex.DB.Base;

/// <summary>
/// Holds column metadata as read-only values set once in the constructor and exposes them only
/// through the DoGet accessor methods.
/// </summary>
public abstract class ColumnSchemaBase
{
    /// <summary>
    /// Values are stored as given with no validation, so null names or negative lengths are kept
    /// unchanged.
    /// </summary>
    public ColumnSchemaBase(int iNumber, string strName, string strTable, string strDataType, int iLength,
        bool bNullable, string strComments, object objDefaultValue, int precision, int scale,
        bool isIdentity, string fullDataTypeName)
    {
        Name = strName;
        Table = strTable;
        Scale = scale;
        Number = iNumber;
        Length = iLength;
        Nullable = bNullable;
        DataType = strDataType;
        Comments = strComments;
        Precision = precision;
        Identity = isIdentity;
        DefaultValue = objDefaultValue;
        FullDataTypeName = fullDataTypeName;
    }

    /// <summary>
    /// Number
    /// </summary>
    private int Number { get; }

    /// <summary>
    /// Length
    /// </summary>
    private int Length { get; }

    /// <summary>
    /// Scale
    /// </summary>
    private int Scale { get; }

    /// <summary>
    /// Precision
    /// </summary>
    private int Precision { get; }

    /// <summary>
    /// Nullable
    /// </summary>
    private bool Nullable { get; }

    /// <summary>
    /// Identity
    /// </summary>
    private bool Identity { get; }

    /// <summary>
    /// Name
    /// </summary>
    private string Name { get; }

    /// <summary>
    /// Table
    /// </summary>
    private string Table { get; }

    /// <summary>
    /// DataType
    /// </summary>
    private string DataType { get; }

    /// <summary>
    /// FullDataTypeName
    /// </summary>
    private string FullDataTypeName { get; }

    /// <summary>
    /// Comments
    /// </summary>
    private string Comments { get; }

    /// <summary>
    /// DefaultValue
    /// </summary>
    private object DefaultValue { get; }


    /// <summary>
    /// DoGetComments
    /// </summary>
    /// <returns></returns>
    public string DoGetComments()
    {
        return Comments;
    }

    /// <summary>
    /// DoGetDataType
    /// </summary>
    /// <returns></returns>
    public string DoGetDataType()
    {
        return DataType;
    }

    /// <summary>
    /// DoGetFullDataTypeName
    /// </summary>
    /// <returns></returns>
    public string DoGetFullDataTypeName()
    {
        return FullDataTypeName;
    }

    /// <summary>
    /// DoGetDefaultValue
    /// </summary>
    /// <returns></returns>
    public object DoGetDefaultValue()
    {
        return DefaultValue;
    }

    /// <summary>
    /// DoGetLength
    /// </summary>
    /// <returns></returns>
    public int DoGetLength()
    {
        return Length;
    }

    /// <summary>
    /// DoGetName
    /// </summary>
    /// <returns></returns>
    public string DoGetName()
    {
        return Name;
    }

    /// <summary>
    /// DoGetNullable
    /// </summary>
    /// <returns></returns>
    public bool DoGetNullable()
    {
        return Nullable;
    }

    /// <summary>
    /// DoGetNumber
    /// </summary>
    /// <returns></returns>
    public int DoGetNumber()
    {
        return Number;
    }

    /// <summary>
    /// DoGetTable
    /// </summary>
    /// <returns></returns>
    public string DoGetTable()
    {
        return Table;
    }

    /// <summary>
    /// DoGetScale
    /// </summary>
    /// <returns></returns>
    public int DoGetScale()
    {
        return Scale;
    }

    /// <summary>
    /// DoGetPrecision
    /// </summary>
    /// <returns></returns>
    public int DoGetPrecision()
    {
        return Precision;
    }

    /// <summary>
    /// DoIsIdentity
    /// </summary>
    /// <returns></returns>
    public bool DoIsIdentity()
    {
        return Identity;
    }

    /// <summary>
    /// DoIsNotInWhere
    /// </summary>
    /// <returns></returns>
    public bool DoIsNotInWhere()
    {
        // Always returns false in this base, so no column is ever left out of a WHERE clause
        // unless a subclass changes that.
        return false;
    }
}
