using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Standard;

/// <summary>
/// Represents PB column types and defaults lengths in the Odbc database.
/// </summary>
internal class MetadataTypeSchema(IDBDriver dbDriver, DBTypeEntityCollection dBTypeEntityCollection) : MetadataTypeSchemaBase(dbDriver, dBTypeEntityCollection), IMetadataTypeSchema
{
    /// <summary>
    /// Gets the number of datatypes information available in this class.
    /// </summary>
    public new int GetCount()
    {
        return DoGetCount();
    }

    /// <summary>
    /// Gets the default length for a specified PB type index.
    /// </summary>
    /// <param name="index">The specified PB type index.</param>
    public new int GetDefaultLength(int index)
    {
        return DoGetDefaultLength(index);
    }

    /// <summary>
    /// Gets the default length for a specified SQL type name.
    /// </summary>
    /// <param name="strName">The SQL type name.</param>
    public new int GetDefaultLength(string strName)
    {
        return DoGetDefaultLength(strName);
    }

    /// <summary>
    /// Gets the maximum length for a specified PB type index.
    /// </summary>
    /// <param name="index">The specified PB type index.</param>
    public new int GetMaxLength(int index)
    {
        return DoGetMaxLength(index);
    }

    /// <summary>
    /// Gets the maximum length for a specified SQL type name.
    /// </summary>
    /// <param name="strName">The SQL type name.</param>
    public new int GetMaxLength(string strName)
    {
        return DoGetMaxLength(strName);
    }

    /// <summary>
    /// Gets the maximum scale for a specified PB type index.
    /// </summary>
    /// <param name="index">The specified PB type index.</param>
    public new int GetMaxScale(int index)
    {
        return DoGetMaxScale(index);
    }

    /// <summary>
    /// Gets the maximum scale for a specified SQL type name.
    /// </summary>
    /// <param name="strName">The SQL type name.</param>
    public new int GetMaxScale(string strName)
    {
        return DoGetMaxScale(strName);
    }

    /// <summary>
    /// Gets the name for a specified PB type index.
    /// </summary>
    /// <param name="index">The specified PB type index.</param>
    public new string GetName(int index)
    {
        return DoGetName(index);
    }

    /// <summary>
    /// Gets the default PBADO type for a specified PB type index.
    /// </summary>
    /// <param name="iIndex">The specified PB type index.</param>
    public new int GetPBAdoType(int iIndex)
    {
        // The base enum is cast to int to satisfy the integer-based interface.
        return (int)DoGetPBAdoType(iIndex);
    }

    /// <summary>
    /// Gets the default PBADO type for a specified SQL type name.
    /// </summary>
    /// <param name="strName">The SQL type name.</param>
    public new int GetPBAdoType(string strName)
    {
        return (int)DoGetPBAdoType(strName);
    }

    /// <summary>
    /// Gets the default PB column type for a specified PB type index.
    /// </summary>
    /// <param name="iIndex">The specified PB type index.</param>
    public new int GetPBDataType(int iIndex)
    {
        return (int)DoGetPBDataType(iIndex);
    }

    /// <summary>
    /// Gets the default PB column type for a specified SQL type name.
    /// </summary>
    /// <param name="strName">The SQL type name.</param>
    public new int GetPBDataType(string strName)
    {
        return (int)DoGetPBDataType(strName);
    }

    /// <summary>
    /// Returns the width binding DynamicDescription produced by in dbhandleversion is correct.
    /// </summary>
    /// <param name="iIndex">The specified PB type index.</param>
    public new int GetBindLength(int iIndex)
    {
        return DoGetBindLength(iIndex);
    }

    /// <summary>
    /// Returns the width binding DynamicDescription produced by in dbhandleversion is correct.
    /// </summary>
    /// <param name="strName">The SQL type name.</param>
    public new int GetBindLength(string strName)
    {
        return DoGetBindLength(strName);
    }

    /// <summary>
    /// Gets the SQL type name for a specified PBADO type.
    /// </summary>
    /// <param name="iPBAdoType">The specified PBADO type.</param>
    public new string GetTypeNameByPBAdoType(int iPBAdoType)
    {
        // The integer is cast to the enum unchecked, so an undefined code reaches the base lookup
        // as is.
        return base.DoGetTypeNameByPBAdoType((PBAdoType)iPBAdoType);
    }

    /// <summary>
    /// Gets the SQL type name for a specified PB column type.
    /// </summary>
    /// <param name="iPBDataType">The specified PB column type.</param>
    public new string GetTypeNameByPBDataType(int iPBDataType)
    {
        // The integer is cast to the enum unchecked, so an undefined code reaches the base lookup
        // as is.
        return base.DoGetTypeNameByPBDataType((PBDataType)iPBDataType);
    }

    /// <summary>
    /// Gets whether user can define the length of the type by the index.
    /// </summary>
    /// <param name="index">
    /// The specific index of the type.
    /// </param>
    public new bool IsLengthValid(int index)
    {
        return DoGetIsLengthValid(index);
    }

    /// <summary>
    /// Gets whether user can define the length of the type by the name.
    /// </summary>
    /// <param name="strName">
    /// the specific name of the type.
    /// </param>
    public new bool IsLengthValid(string strName)
    {
        return DoGetIsLengthValid(strName);
    }

    /// <summary>
    /// Gets whether user can define the scale of the type by the index.
    /// </summary>
    /// <param name="index">
    /// The specific index of the type.
    /// </param>
    public new bool IsScaleValid(int index)
    {
        return DoGetIsScaleValid(index);
    }

    /// <summary>
    /// Gets whether user can define the scale of the type by the name.
    /// </summary>
    /// <param name="strName">
    /// The specific name of the type.
    /// </param>
    public new bool IsScaleValid(string strName)
    {
        return DoGetIsScaleValid(strName);
    }

    /// <summary>
    /// Exposes the same type collection the driver passed in at construction.
    /// </summary>
    public new DBTypeEntityCollection GetDBTypeEntityCollection()
    {
        return base.DoGetDBTypeEntityCollection();
    }
}
