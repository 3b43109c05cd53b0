/*
 * Adapts the shared type-metadata base to the Oracle ODBC target. Each public accessor forwards to
 * a protected Do* method of MetadataTypeSchemaBase. On the way out, PBAdoType and PBDataType
 * results are converted to int; on the way in, ints are cast back to those enums. Lookups come in
 * pairs, one by position in the type list and one by type name. The only Oracle-specific logic is
 * CreatePBTypeMap, which extends the base name-to-type map with Oracle column types.
 */
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Oracle
{
    internal class MetadataTypeSchema : MetadataTypeSchemaBase, IMetadataTypeSchema
    {
        /// <summary>
        /// Both arguments go straight to the base constructor; nothing is stored in this class.
        /// </summary>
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
        /// Casts the enum to its underlying integer, so callers see the numeric value of the
        /// PBAdoType member rather than the enum.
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

        /// <summary>
        /// The int is cast to PBAdoType with no range check, as C# enum casts allow, so any integer
        /// reaches the base lookup unchanged.
        /// </summary>
        public string GetTypeNameByPBAdoType(int iPBAdoType)
        {
            return DoGetTypeNameByPBAdoType((PBAdoType)iPBAdoType);
        }

        public string GetTypeNameByPBDataType(int iPBDataType)
        {
            return DoGetTypeNameByPBDataType((PBDataType)iPBDataType);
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

        protected override IDictionary<string, KeyValuePair<PBAdoType, PBDataType>> CreatePBTypeMap()
        {
            // Starts from the base map and then assigns by indexer, which adds a new key or
            // replaces a base entry of the same name. Because of that order, the Oracle pairs
            // below take precedence over anything the base defined.
            var map = base.CreatePBTypeMap();

            // populate additional Oracle-specific types
            map["NVARCHAR2"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.NVARCHAR, PBDataType.ANY);
            // The binary-valued types LONG RAW, RAW, BLOB and BFILE all map to PBDataType.BLOB,
            // each keeping its own PBAdoType.
            map["LONG RAW"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ORA_LONGRAW, PBDataType.BLOB);
            map["RAW"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.RAW, PBDataType.BLOB);
            map["BLOB"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.BLOB, PBDataType.BLOB);
            // ROWID, like NVARCHAR2 above and both INTERVAL types below, gets PBDataType.ANY
            // alongside a dedicated PBAdoType.
            map["ROWID"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ORA_ROWID, PBDataType.ANY);
            // The character large types LONG, CLOB and NCLOB map to STRING, as does XMLType
            // further down.
            map["LONG"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ORA_LONG, PBDataType.STRING);
            map["CLOB"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.CLOB, PBDataType.STRING);
            map["NCLOB"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.NCLOB, PBDataType.STRING);
            map["BFILE"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ORA_BFILE, PBDataType.BLOB);
            map["INTERVAL YEAR TO MONTH"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.INTERVAL_YM, PBDataType.ANY);
            map["INTERVAL DAY TO SECOND"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.INTERVAL_DS, PBDataType.ANY);
            // The binary floating types map to DOUBLE and REAL respectively, matching their
            // precision.
            map["BINARY_DOUBLE"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.BINARYDOUBLE, PBDataType.DOUBLE);
            map["BINARY_FLOAT"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.BINARYFLOAT, PBDataType.REAL);
            map["XMLType"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.XML, PBDataType.STRING);

            return map;
        }
    }
}
