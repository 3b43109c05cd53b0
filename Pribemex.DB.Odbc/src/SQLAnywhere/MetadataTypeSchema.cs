/*
 * Exposes SQL Anywhere column type metadata through IMetadataTypeSchema by passing each lookup, by
 * index or by type name, to the matching Do* method of MetadataTypeSchemaBase. The PB ADO and PB
 * data type getters cast the base enum result to int on the way out, and the two reverse lookups
 * cast the incoming int back to the enum. The only SQL Anywhere behaviour added here is
 * CreatePBTypeMap, which extends the base type map with four more type names.
 */
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere
{
    internal class MetadataTypeSchema : MetadataTypeSchemaBase, IMetadataTypeSchema
    {
        /// <summary>
        /// Both arguments go to the base unchanged, and this class keeps no state of its own.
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
        /// The base returns a PBAdoType, so callers get its numeric value, not the enum.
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
        /// The int is cast to PBAdoType before the lookup, and C# lets any int through this cast.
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
            // Starts from the base map and assigns by key, so an entry the base already holds
            // under one of these names is replaced rather than duplicated.
            var pbTypeMap = base.CreatePBTypeMap();
            // Each of the four types keeps its own PBAdoType but maps to VCHAR as its PB data
            // type, so a long varbit column reports LONGVARBIT and VCHAR.
            pbTypeMap["varbit"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.VARBIT, PBDataType.VCHAR);
            pbTypeMap["long varbit"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.LONGVARBIT, PBDataType.VCHAR);
            pbTypeMap["timestamp with time zone"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.TIMESTAMPTZ, PBDataType.VCHAR);
            pbTypeMap["st_geometry"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.STGEOMETRY, PBDataType.VCHAR);

            return pbTypeMap;
        }
    }
}
