/*
 * Exposes the SQL Server type catalogue through IMetadataTypeSchema. Each query, whether by index
 * or by type name, is forwarded to the base's Do* methods, and enum results are cast to int. Two
 * parts are specific to SQL Server. The name-based PB type lookups strip any dotted qualifier
 * first. The PB type map adds or replaces entries for SQL Server types such as text, image,
 * timestamp and the spatial types.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;

namespace Pribemex.DB.SQLServer
{
    internal class MetadataTypeSchema : MetadataTypeSchemaBase, IMetadataTypeSchema
    {

        public MetadataTypeSchema(IDBDriver dbDriver, DBTypeEntityCollection dBTypeEntityCollection) : base(dbDriver, dBTypeEntityCollection)
        {
        }

        public int GetCount()
        {
            return base.DoGetCount();
        }

        public int GetDefaultLength(int index)
        {
            return base.DoGetDefaultLength(index);
        }

        public int GetDefaultLength(string strName)
        {
            return base.DoGetDefaultLength(strName);
        }

        public int GetMaxLength(int index)
        {
            return base.DoGetMaxLength(index);
        }

        public int GetMaxLength(string strName)
        {
            return base.DoGetMaxLength(strName);
        }

        public int GetMaxScale(int index)
        {
            return base.DoGetMaxScale(index);
        }

        public int GetMaxScale(string strName)
        {
            return base.DoGetMaxScale(strName);
        }

        public string GetName(int index)
        {
            return base.DoGetName(index);
        }

        public int GetPBAdoType(int iIndex)
        {
            // The enum is cast to int, so callers compare the result against PBAdoType values.
            return (int)base.DoGetPBAdoType(iIndex);
        }

        public int GetPBAdoType(string strName)
        {
            // A qualified name such as "sys.geometry" is reduced to "geometry" before the lookup.
            // Only the two PB type lookups do this; length, scale and bind lookups take the name
            // as given.
            strName = ParseName(strName);
            return (int)base.DoGetPBAdoType(strName);
        }

        public int GetPBDataType(int iIndex)
        {
            return (int)base.DoGetPBDataType(iIndex);
        }

        public int GetPBDataType(string strName)
        {
            strName = ParseName(strName);
            return (int)base.DoGetPBDataType(strName);
        }


        public int GetBindLength(int iIndex)
        {
            return base.DoGetBindLength(iIndex);
        }

        public int GetBindLength(string strName)
        {
            return base.DoGetBindLength(strName);
        }

        public string GetTypeNameByPBAdoType(int iPBAdoType)
        {
            // The int is cast back to the enum without a check, so any value reaches the base
            // lookup.
            return base.DoGetTypeNameByPBAdoType((PBAdoType)iPBAdoType);
        }

        public string GetTypeNameByPBDataType(int iPBDataType)
        {
            return base.DoGetTypeNameByPBDataType((PBDataType)iPBDataType);
        }

        public bool IsLengthValid(int index)
        {
            return base.DoGetIsLengthValid(index);
        }

        public bool IsLengthValid(string strName)
        {
            return base.DoGetIsLengthValid(strName);
        }

        public bool IsScaleValid(int index)
        {
            return base.DoGetIsScaleValid(index);
        }

        public bool IsScaleValid(string strName)
        {
            return base.DoGetIsScaleValid(strName);
        }

        public DBTypeEntityCollection GetDBTypeEntityCollection()
        {
            return base.DoGetDBTypeEntityCollection();
        }

        protected override IDictionary<string, KeyValuePair<PBAdoType, PBDataType>> CreatePBTypeMap()
        {
            // Starts from the base map and overwrites or adds SQL Server entries, so these win
            // over any base entry with the same key.
            IDictionary<string, KeyValuePair<PBAdoType, PBDataType>> dicPBTypeMap = base.CreatePBTypeMap();
            dicPBTypeMap["ntext"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.AdLongVarWChar, PBDataType.DtBlob);
            dicPBTypeMap["image"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.AdLongVarBinary, PBDataType.DtBlob);
            // timestamp is bound as long binary but reported with the PB timestamp data type.
            // datetime uses the ADO DB timestamp type with the PB datetime data type.
            dicPBTypeMap["timestamp"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.AdLongVarBinary, PBDataType.DtTimeStamp);
            dicPBTypeMap["text"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.AdLongVarChar, PBDataType.DtBlob);
            dicPBTypeMap["float"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.AdDouble, PBDataType.DtDouble);
            dicPBTypeMap["datetime"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.AdDbTimeStamp, PBDataType.DtDateTime);
            dicPBTypeMap["hierarchyid"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.AdVarBinary, PBDataType.DtBlob);
            // The spatial types bind as user-defined ADO types and are surfaced as blobs.
            dicPBTypeMap["geometry"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.AdUdt, PBDataType.DtBlob);
            dicPBTypeMap["geography"] = new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.AdUdt, PBDataType.DtBlob);
            return dicPBTypeMap;
        }

        private string ParseName(string typeName)
        {
            // Keeps only the text after the last dot; a name with no dot is returned unchanged.
            var str = typeName.Split('.');
            if (str.Length > 1)
            {
                return str[str.Length - 1];
            }
            return typeName;
        }
    }
}
