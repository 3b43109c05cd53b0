/*
 * Exposes a table of database type descriptions through IMetadataTypeSchema by forwarding every
 * public query to a protected Do* method of MetadataTypeSchemaBase, which holds the
 * DBTypeEntityCollection given to the constructor. Most queries come in two forms, one taking a
 * position in the collection and one taking a type name. The methods returning PBAdoType or
 * PBDataType values hand them back as plain ints. The only behaviour added here is the
 * CreatePBTypeMap override, which takes the base mapping from type name to an (ado type, data
 * type) pair and sets fifteen named entries on it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.ASE
{
    class MetadataTypeSchema : MetadataTypeSchemaBase, IMetadataTypeSchema
    {
        /// <summary>
        /// Both arguments go straight to the base constructor, and this class keeps no state of its
        /// own.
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
        /// The enum result is cast to its numeric value, so callers compare against the numbers
        /// behind PBAdoType. The string overload and the GetPBDataType pair do the same.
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
        /// The int is cast straight to PBAdoType with no range check. C# allows a value that names
        /// no enum member, and the base lookup decides what such a value returns.
        /// </summary>
        public string GetTypeNameByPBAdoType(int iPBAdoType)
        {
            return DoGetTypeNameByPBAdoType((PBAdoType)iPBAdoType);
        }

        /// <summary>
        /// Same cast as above, into PBDataType.
        /// </summary>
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

        /// <summary>
        /// The base map is built first, so the assignments below can add names to it or replace
        /// what the base already set for them.
        /// </summary>
        protected override IDictionary<string, KeyValuePair<PBAdoType, PBDataType>> CreatePBTypeMap()
        {
            var map = base.CreatePBTypeMap();
            // Indexer assignment adds a key or replaces the base value for it. A name already
            // present in the base map therefore causes no duplicate-key error, as Add would.
            map["image"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.BLOB, PBDataType.BLOB);
            map["timestamp"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.VARBINARY, PBDataType.TIMESTAMP);
            map["text"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.LONGVARCHAR, PBDataType.STRINGLONG);
            // The name float is paired with the NUMERIC ado type but the DOUBLE data type, so the
            // two halves of a pair need not match.
            map["float"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.NUMERIC, PBDataType.DOUBLE);
            map["datetime"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.TIMESTAMP, PBDataType.DATETIME);
            map["unichar"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.NCHAR, PBDataType.CHAR);
            map["univarchar"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.NVARCHAR, PBDataType.VCHAR);
            map["unitext"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.LONGNVARCHAR, PBDataType.STRINGLONG);
            // uint and usmallint both map to PBDataType.UINT and differ only in their ado type,
            // INT versus SMALLINT.
            map["uint"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.INT, PBDataType.UINT);
            map["ubigint"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.BIGINT, PBDataType.UINT64);
            map["usmallint"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.SMALLINT, PBDataType.UINT);
            map["bigdatetime"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.BIGDATETIME, PBDataType.DATETIME);
            map["bigtime"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.TIME, PBDataType.TIME);
            // Keys are matched as written. This key contains a space, so it must be looked up as
            // the full two-word name.
            map["double precision"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.DOUBLE, PBDataType.DOUBLE);
            // The key is the full dotted name and maps to the STRINGLONG data type.
            map["java.lang.Object"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.JAVALANGOBJECT, PBDataType.STRINGLONG);
            return map;
        }
    }
}
