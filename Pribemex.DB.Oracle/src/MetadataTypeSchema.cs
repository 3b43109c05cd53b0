/*
 * Adapts the shared type-schema base to Oracle. Each public query forwards to a protected Do*
 * method of the base, by index or by type name, and the PB type lookups cast their enum results to
 * int for callers. The two reverse lookups return type names in upper case. RemoveBoolType changes
 * the shared _dBTypes collection by asking the driver for the server version. CreatePBTypeMap
 * extends the base name-to-type map with Oracle type names.
 */
using Pribemex.DB.Base;
using System.Collections.Generic;
using System.Linq;

namespace Pribemex.DB.Oracle;

/// <summary>
/// Holds no state of its own; it uses the driver and type collection that the base constructor
/// receives.
/// </summary>
internal class MetadataTypeSchema : MetadataTypeSchemaBase, IMetadataTypeSchema
{
    public MetadataTypeSchema(IDBDriver dbDriver, DBTypeEntityCollection dBTypeEntityCollection)
     : base(dbDriver, dBTypeEntityCollection)
    {
    }
    public int GetCount()
    {
        return DoGetCount();
    }

    public int GetDefaultLength(int index)
    {
        return DoGetDefaultLength(index);
    }

    public int GetDefaultLength(string strName)
    {
        return DoGetDefaultLength(strName);
    }

    public int GetMaxLength(int index)
    {
        return DoGetMaxLength(index);
    }

    public int GetMaxLength(string strName)
    {
        return DoGetMaxLength(strName);
    }

    public int GetMaxScale(int index)
    {
        return DoGetMaxScale(index);
    }

    public int GetMaxScale(string strName)
    {
        return DoGetMaxScale(strName);
    }

    public string GetName(int index)
    {
        return DoGetName(index);
    }

    /// <summary>
    /// The int result is the numeric value of the PBAdoType enum; GetTypeNameByPBAdoType casts it
    /// back the same way.
    /// </summary>
    public int GetPBAdoType(int iIndex)
    {
        return (int)DoGetPBAdoType(iIndex);
    }

    public int GetPBAdoType(string strName)
    {
        return (int)DoGetPBAdoType(strName);
    }

    public int GetPBDataType(int iIndex)
    {
        return (int)DoGetPBDataType(iIndex);
    }

    public int GetPBDataType(string strName)
    {
        return (int)DoGetPBDataType(strName);
    }

    public int GetBindLength(int iIndex)
    {
        return DoGetBindLength(iIndex);
    }

    public int GetBindLength(string strName)
    {
        return DoGetBindLength(strName);
    }

    public string GetTypeNameByPBAdoType(int iPBAdoType)
    {
        // A null, empty or whitespace name becomes string.Empty, so callers never receive null.
        // Any other name is upper-cased; for example "nvarchar2" becomes "NVARCHAR2".
        var result = DoGetTypeNameByPBAdoType((PBAdoType)iPBAdoType);
        // Oracle return string must be ALL CAPITALIZE
        return string.IsNullOrWhiteSpace(result) ? string.Empty : result.ToUpper();
    }

    public string GetTypeNameByPBDataType(int iPBDataType)
    {
        var result = DoGetTypeNameByPBDataType((PBDataType)iPBDataType);
        // Oracle return string must be ALL CAPITALIZE
        return string.IsNullOrWhiteSpace(result) ? string.Empty : result.ToUpper();
    }

    public bool IsLengthValid(int index)
    {
        return DoGetIsLengthValid(index);
    }

    public bool IsLengthValid(string strName)
    {
        return DoGetIsLengthValid(strName);
    }

    public bool IsScaleValid(int index)
    {
        return DoGetIsScaleValid(index);
    }

    public bool IsScaleValid(string strName)
    {
        return DoGetIsScaleValid(strName);
    }

    public DBTypeEntityCollection GetDBTypeEntityCollection()
    {
        return DoGetDBTypeEntityCollection();
    }

    public void RemoveBoolType()
    {
        // The out version is read only when the call returns SUCCESS, because the &&
        // short-circuits first.
        var result = _dbDriver.GetVersion(out string version);
        // BOOLEAN is dropped when the version call fails or when the version does not start with
        // "23.". For example, "19.3.0" removes it, while "23.4.0" keeps it.
        if (!(result == DBDriverConstants.SUCCESS && version.StartsWith("23.")))
        {
            // 23.0以下版本仅支持存储但不显式支持类型BOOLEAN
            var boolTypeAttr = _dBTypes.FirstOrDefault(m => "BOOLEAN".Equals(m.Name));
            // Equals is an ordinal, case-sensitive match against the exact name "BOOLEAN", and
            // FirstOrDefault finds only the first such entry. A second duplicate, or an entry
            // named "BOOL", stays in the collection.
            if (boolTypeAttr is not null)
            {
                _dBTypes.Remove(boolTypeAttr);
            }
        }
    }

    /// <summary>
    /// Starts from the base map, so indexer assignment replaces any base entry with the same key
    /// and adds the rest. Base types not listed here keep their base mapping.
    /// </summary>
    protected override IDictionary<string, KeyValuePair<PBAdoType, PBDataType>> CreatePBTypeMap()
    {
        // Oracle 21c: https://docs.oracle.com/en/database/oracle/oracle-database/21/lnpls/plsql-predefined-datatypes.html
        // 19c: https://docs.oracle.com/en/database/oracle/oracle-database/19/lnpls/plsql-predefined-datatypes.html
        // 18c: https://docs.oracle.com/en/database/oracle/oracle-database/18/lnpls/plsql-predefined-datatypes.html
        // 12c: https://docs.oracle.com/database/121/LNPLS/predefined.htm#LNPLS009
        var map = base.CreatePBTypeMap();
        // 如果属性值是 pbxx, 那么其类型字符串值以全大写为准。
        map["NVARCHAR2"] = new(PBAdoType.__PB_TYPE_NVARCHAR2, PBDataType.STRING); // Nchar[2000], NcharVarying[4000]
        map["LONG RAW"] = new(PBAdoType.REFERENCE_LONGVARBINARY, PBDataType.BLOB);
        // Several types are registered under both a spaced and an unspaced spelling. Examples are
        // LONG RAW and LONGRAW, INTERVAL YEAR TO MONTH and INTERVALYM, and the TIMESTAMP pairs.
        // Each spelling resolves to the same pair.
        map["LONGRAW"] = new(PBAdoType.REFERENCE_LONGVARBINARY, PBDataType.BLOB);
        map["RAW"] = new(PBAdoType.REFERENCE_VARBINARY, PBDataType.BLOB);
        map["BLOB"] = new(PBAdoType.__PB_TYPE_BLOB, PBDataType.BLOB);
        map["ROWID"] = new(PBAdoType.__PB_TYPE_ROWID, PBDataType.STRING); //Urowiid[4000]
        map["UROWID"] = new(PBAdoType.__PB_TYPE_UROWID, PBDataType.STRING);
        map["LONG"] = new(PBAdoType.REFERENCE_LONGVARCHAR, PBDataType.CLOB);
        map["CLOB"] = new(PBAdoType.__PB_TYPE_CLOB, PBDataType.CLOB); //CharacterLargeObject
        map["NCLOB"] = new(PBAdoType.__PB_TYPE_NCLOB, PBDataType.CLOB); //NCharLargeObject
        map["BFILE"] = new(PBAdoType.REFERENCE_BFILE, PBDataType.BLOB);
        map["DATE"] = new(PBAdoType.__PB_TYPE_DATE, PBDataType.DATETIME);
        map["INTERVAL YEAR TO MONTH"] = new(PBAdoType.__PB_TYPE_INTERVAL_YM, PBDataType.STRING);
        map["INTERVALYM"] = new(PBAdoType.__PB_TYPE_INTERVAL_YM, PBDataType.STRING);
        map["INTERVAL DAY TO SECOND"] = new(PBAdoType.__PB_TYPE_INTERVAL_DS, PBDataType.STRING);
        map["INTERVALDS"] = new(PBAdoType.__PB_TYPE_INTERVAL_DS, PBDataType.STRING);
        map["BINARY_DOUBLE"] = new(PBAdoType.__PB_TYPE_BINARY_DOUBLE, PBDataType.DOUBLE);
        map["BINARY_FLOAT"] = new(PBAdoType.__PB_TYPE_BINARY_FLOAT, PBDataType.REAL);
        map["XMLType"] = new(PBAdoType.__PB_TYPE_XMLTYPE, PBDataType.CLOB);
        map["BINARYDOUBLE"] = new(PBAdoType.__PB_TYPE_BINARYDOUBLE, PBDataType.DOUBLE);
        map["BINARYFLOAT"] = new(PBAdoType.__PB_TYPE_BINARYFLOAT, PBDataType.REAL);
        map["SINGLE"] = new(PBAdoType.__PB_TYPE_SINGLE, PBDataType.DOUBLE);
        // Integer names map by width: INT16 maps to PB INT, INT32 to PB LONG and INT64 to PB
        // INT64.
        map["INT16"] = new(PBAdoType.__PB_TYPE_INT16, PBDataType.INT);
        map["INT32"] = new(PBAdoType.__PB_TYPE_INT32, PBDataType.LONG);
        map["INT64"] = new(PBAdoType.__PB_TYPE_INT64, PBDataType.INT64);
        map["TIMESTAMP WITH TIME ZONE"] = new(PBAdoType.__PB_TYPE_TIMESTAMP_TZ, PBDataType.DATETIME);
        map["TIMESTAMPTZ"] = new(PBAdoType.__PB_TYPE_TIMESTAMP_TZ, PBDataType.DATETIME);
        map["TIMESTAMP WITH LOCAL TIME ZONE"] = new(PBAdoType.__PB_TYPE_TIMESTAMP_LTZ, PBDataType.DATETIME);
        map["TIMESTAMPLTZ"] = new(PBAdoType.__PB_TYPE_TIMESTAMP_LTZ, PBDataType.DATETIME);
        map["number"] = new(PBAdoType.__PB_TYPE_NUMBER, PBDataType.DECIMAL); // NUM_OTHER
        map["NUMBER IDENTITY"] = new(PBAdoType.__PB_TYPE_NUMBER_IDENTITY, PBDataType.DECIMAL);
        map["FLOAT IDENTITY"] = new(PBAdoType.__PB_TYPE_FLOAT_IDENTITY, PBDataType.DECIMAL);
        map["BOOL"] = new(PBAdoType.__PB_TYPE_BOOL, PBDataType.BOOLEAN);
        // BOOL and BOOLEAN share one pair. RemoveBoolType removes only the entry in the type
        // collection, so these map entries stay in place.
        map["BOOLEAN"] = new(PBAdoType.__PB_TYPE_BOOL, PBDataType.BOOLEAN);
        return map;
    }

}
