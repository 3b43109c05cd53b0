/*
 * Answers type-metadata questions for one database. Lengths, scale and bind length come from the
 * DBTypeEntity list given at construction, while the PBAdoType and PBDataType of a type name come
 * from a separate map built by CreatePBTypeMap. Most queries come in two forms, by zero-based
 * index into the entity list or by type name. Out-of-range indexes and unknown names give 0,
 * false, null or UNSUPPORTED instead of throwing. The two sources are joined only by name, so a
 * type present in one and absent from the other gets real values from one set of methods and
 * defaults from the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pribemex.DB.Sharing;

namespace Pribemex.DB.Base
{
    public abstract class MetadataTypeSchemaBase
    {
        protected readonly IDBDriver _dbDriver;
        /// <summary>
        /// Built by ToList from the collection's entries, so derived classes can add or remove
        /// entries here without changing the collection itself, though the entity objects are
        /// shared.
        /// </summary>
        protected readonly IList<DBTypeEntity> _dBTypes;
        /// <summary>
        /// Keys compare without regard to case. Each value pairs the PBAdoType and the PBDataType
        /// for that type name.
        /// </summary>
        private readonly IDictionary<string, KeyValuePair<PBAdoType, PBDataType>> _pbTypeMap;
        private readonly DBTypeEntityCollection _dBTypeEntityCollection;

        public MetadataTypeSchemaBase(IDBDriver dbDriver, DBTypeEntityCollection dBTypeEntityCollection)
        {
            _dBTypeEntityCollection = dBTypeEntityCollection;
            _dBTypes = _dBTypeEntityCollection.DBTypeEntrys.ToList();
            _dbDriver = dbDriver;
            // CreatePBTypeMap is virtual and called from this constructor, so an override runs
            // before the derived class's constructor body and must not rely on fields that body
            // sets; _dBTypes and _dbDriver are already assigned by then.
            _pbTypeMap = CreatePBTypeMap();
        }

        /// <summary>
        /// 获取数据类型总数
        /// </summary>
        /// <returns>type总数</returns>
        public int DoGetCount()
        {
            // Counts only the entity list; the type map can hold names that are not in this list,
            // and the reverse.
            return _dBTypes.Count;
        }

        /// <summary>
        /// 获取数据类型中某个数据类型的默认的长度
        /// </summary>
        /// <param name="iIndex">type序列，由调用者传进来（从0开始计数）</param>
        /// <returns>iIndex指定的数据类型的默认长度，如果该数据类型没有长度属性，则为0</returns>
        public int DoGetDefaultLength(int iIndex)
        {
            // Both bounds are checked, so -1 or Count return 0 rather than throwing; 0 is also
            // what a type without a length reports.
            if (_dBTypes.Count > iIndex && iIndex >= 0)
                return _dBTypes[iIndex].DefaultLength;
            return 0;
        }

        /// <summary>
        /// 获取数据类型名相同的数据类型中某个数据类型的默认的长度
        /// </summary>
        /// <param name="strName">要获取长度的数据类型的名称</param>
        /// <returns>strName指定的数据类型的默认长度，如果该数据类型没有长度属性，则为0</returns>
        public int DoGetDefaultLength(string strName)
        {
            // Name lookups use == (ordinal, case-sensitive) and take the first match, unlike the
            // case-insensitive type map. With an entry named "varchar",
            // DoGetDefaultLength("VARCHAR") returns 0 while DoGetPBAdoType("VARCHAR") returns
            // PBAdoType.VARCHAR.
            var dBType = _dBTypes.FirstOrDefault(m => m.Name == strName);
            if (dBType != null)
                return dBType.DefaultLength;
            return 0;
        }

        /// <summary>
        /// 获取数据类型中某个数据类型的最大的长度
        /// </summary>
        /// <param name="iIndex">type序列，由调用者传进来（从0开始计数）</param>
        /// <returns>iIndex指定的数据类型的最大长度</returns>
        public int DoGetMaxLength(int iIndex)
        {
            if (iIndex >= 0 && _dBTypes.Count > iIndex)
                return _dBTypes[iIndex].MaxLength;
            return 0;
        }


        /// <summary>
        /// 获取数据类型名相同的数据类型中某个数据类型的最大的长度
        /// </summary>
        /// <param name="strName">要获取长度的数据类型的名称</param>
        /// <returns>strName指定的数据类型的最大长度</returns>
        public int DoGetMaxLength(string strName)
        {
            // Same first-match, case-sensitive search as DoGetDefaultLength(string); a null name
            // matches only an entry whose Name is null.
            var dBType = _dBTypes.FirstOrDefault(m => m.Name == strName);
            if (dBType != null)
                return dBType.MaxLength;
            return 0;
        }

        /// <summary>
        /// 获取数据类型中某个数据类型的最大的小数点位数
        /// </summary>
        /// <param name="iIndex">type序列，由调用者传进来（从0开始计数）</param>
        /// <returns>iIndex指定的数据类型的最大小数点位数</returns>
        public int DoGetMaxScale(int iIndex)
        {
            if (iIndex >= 0 && _dBTypes.Count > iIndex)
                return _dBTypes[iIndex].MaxScale;
            return 0;
        }


        /// <summary>
        /// 获取数据类型名相同的数据类型中某个数据类型的最大的小数点位数
        /// </summary>
        /// <param name="strName">要获取小数点位数的数据类型的名称</param>
        /// <returns>strName指定的数据类型的最大小数点位数</returns>
        public int DoGetMaxScale(string strName)
        {
            // An unknown name returns 0, the same value a type without scale would report.
            var dBType = _dBTypes.FirstOrDefault(m => m.Name == strName);
            if (dBType != null)
                return dBType.MaxScale;
            return 0;
        }

        /// <summary>
        /// 获取数据类型名称
        /// </summary>
        /// <param name="iIndex">type序列，由调用者传进来（从0开始计数）</param>
        /// <returns>iIndex指定的数据类型的名称</returns>
        public string DoGetName(int iIndex)
        {
            // Unlike the numeric getters, an out-of-range index gives null here, not 0 or an empty
            // string.
            if (iIndex >= 0 && _dBTypes.Count > iIndex)
                return _dBTypes[iIndex].Name;
            return null;
        }

        /// <summary>
        /// 获取数据类型中某个数据类型是否可调整小数点位数
        /// </summary>
        /// <param name="iIndex">type序列，由调用者传进来（从0开始计数）</param>
        /// <returns>iIndex指定的数据类型是否可调整小数点位数</returns>
        public bool DoGetIsScaleValid(int iIndex)
        {
            // The && chain checks bounds before indexing, so any invalid index is false rather
            // than an exception.
            return iIndex >= 0 && _dBTypes.Count > iIndex && _dBTypes[iIndex].IsScaleValid;
        }

        /// <summary>
        /// 获取数据类型名相同的数据类型中某个数据类型是否可调整小数点位数
        /// </summary>
        /// <param name="strName">要获取是否可调整小数点位数的数据类型的名称</param>
        /// <returns>strName指定的数据类型是否可调整小数点位数</returns>
        public bool DoGetIsScaleValid(string strName)
        {
            // An unknown name reads as false, the same as a type whose scale cannot be set.
            var dBType = _dBTypes.FirstOrDefault(m => m.Name == strName);
            if (dBType != null)
                return dBType.IsScaleValid;
            return false;
        }

        /// <summary>
        /// 获取数据类型中某个数据类型是否可调整长度
        /// </summary>
        /// <param name="iIndex">type序列，由调用者传进来（从0开始计数）</param>
        /// <returns>iIndex指定的数据类型是否可调整长度</returns>
        public bool DoGetIsLengthValid(int iIndex)
        {
            return iIndex >= 0 && _dBTypes.Count > iIndex && _dBTypes[iIndex].IsLengthValid;
        }

        /// <summary>
        /// 获取数据类型名相同的数据类型中某个数据类型否可调整长度
        /// </summary>
        /// <param name="strName">要获取是否可调整长度的数据类型的名称</param>
        /// <returns>strName指定的数据类型是否可调整长度</returns>
        public bool DoGetIsLengthValid(string strName)
        {
            var dBType = _dBTypes.FirstOrDefault(m => m.Name == strName);
            if (dBType != null)
                return dBType.IsLengthValid;
            return false;
        }

        /// <summary>
        /// 获取数据类型中某个数据类型Appeon要求的ADO类型
        /// </summary>
        /// <param name="iIndex">type序列，由调用者传进来（从0开始计数）</param>
        /// <returns>iIndex指定的数据类型Appeon要求的ADO类型</returns>
        public PBAdoType DoGetPBAdoType(int iIndex)
        {
            // Resolves through the entry's Name into _pbTypeMap, so a valid index whose name is
            // not a map key, such as an entry named "nvarchar2", still yields UNSUPPORTED.
            if (_dBTypes.Count > iIndex && iIndex >= 0)
                return DoGetPBAdoType(_dBTypes[iIndex].Name);
            return PBAdoType.UNSUPPORTED;
        }

        /// <summary>
        /// 获取数据类型名相同的数据类型中某个数据类型Appeon要求的ADO类型
        /// </summary>
        /// <param name="strName">要获取Appeon要求的ADO类型类型的名称</param>
        /// <returns>strName指定的数据类型Appeon要求的ADO类型</returns>
        public PBAdoType DoGetPBAdoType(string strName)
        {
            // TryGetValue on the case-insensitive map, so "INT" and "int" both give PBAdoType.INT.
            // A null name throws ArgumentNullException from the dictionary rather than returning
            // UNSUPPORTED.
            if (_pbTypeMap.TryGetValue(strName, out var kv))
            {
                // kv.Key is the PBAdoType half of the pair, not the dictionary key.
                return kv.Key;
            }

            return PBAdoType.UNSUPPORTED;
        }

        /// <summary>
        /// 获取数据类型中某个数据类型Appeon要求的数据类型
        /// </summary>
        /// <param name="iIndex">type序列，由调用者传进来（从0开始计数）</param>
        /// <returns>iIndex指定的数据类型Appeon要求的数据类型</returns>
        public PBDataType DoGetPBDataType(int iIndex)
        {
            // Same name-based path as DoGetPBAdoType(int). For example, an entry named "datetime2"
            // gives PBDataType.DATETIME, which the map shares among several date types.
            if (_dBTypes.Count > iIndex && iIndex >= 0)
                return DoGetPBDataType(_dBTypes[iIndex].Name);
            return PBDataType.UNSUPPORTED;
        }

        /// <summary>
        /// 获取数据类型名相同的数据类型中某个数据类型Appeon要求的数据类型
        /// </summary>
        /// <param name="strName">要获取Appeon要求的数据类型类型的名称</param>
        /// <returns>strName指定的数据类型Appeon要求的数据类型</returns>
        public PBDataType DoGetPBDataType(string strName)
        {
            // kv.Value is the second half of the pair; for example "nvarchar" gives
            // PBDataType.VCHAR and "ntext" gives STRINGLONG.
            if (_pbTypeMap.TryGetValue(strName, out var kv))
            {
                return kv.Value;
            }

            return PBDataType.UNSUPPORTED;
        }

        /// <summary>
        /// 功能描述: 根据PBAdoType获得数据库中确切的数据类型名称
        /// 参数说明: PBAdoType
        /// 通过基类中创建的数据类型映射实现
        /// </summary>
        public string DoGetTypeNameByPBAdoType(PBAdoType pbAdoType)
        {
            // Reverse search over the map; when nothing matches, FirstOrDefault yields a default
            // KeyValuePair whose Key is null. In the default map each PBAdoType member name
            // appears under a single key, so the match there is unique unless an override repeats
            // one.
            return _pbTypeMap.FirstOrDefault(m => m.Value.Key == pbAdoType).Key;
        }

        /// <summary>
        /// 功能描述: 根据PBDataType获得数据库中确切的数据类型名称
        /// 参数说明: PBDataType
        /// 通过基类中创建的数据类型映射实现
        /// </summary>
        public string DoGetTypeNameByPBDataType(PBDataType pbDataType)
        {
            // Many names share a PBDataType (PBDataType.INT comes from "int", "integer" and "int
            // identity"), so only the first match is returned, and which one that is depends on
            // the dictionary's enumeration order.
            return _pbTypeMap.FirstOrDefault(m => m.Value.Value == pbDataType).Key;
        }

        /// <summary>
        /// 获取数据类型中某个数据类型的绑定长度
        /// </summary>
        /// <param name="iIndex">type序列，由调用者传进来（从0开始计数）</param>
        /// <returns>iIndex指定的数据类型的绑定长度</returns>
        public int DoGetBindLength(int iIndex)
        {
            if (iIndex >= 0 && _dBTypes.Count > iIndex)
                return _dBTypes[iIndex].BindLength;
            return 0;
        }

        /// <summary>
        /// 获取数据类型中某个数据类型的绑定长度
        /// </summary>
        /// <param name="strName">要获取绑定长度的数据类型的名称</param>
        /// <returns>strName指定的数据类型的绑定长度</returns>
        public int DoGetBindLength(string strName)
        {
            // First case-sensitive name match, as in the other name getters; 0 when there is none.
            var dBType = _dBTypes.FirstOrDefault(m => m.Name == strName);
            if (dBType != null)
                return dBType.BindLength;
            return 0;
        }

        /// <summary>
        /// 功能描述: 获取描述数据类型信息的实体集合
        /// 参数说明:
        /// 通过初始化传入的实体集合实现
        /// </summary>
        public DBTypeEntityCollection DoGetDBTypeEntityCollection()
        {
            // Returns the collection passed to the constructor, not _dBTypes, so edits a derived
            // class makes to _dBTypes do not show here.
            return _dBTypeEntityCollection;
        }

        /// <summary>
        /// Derived classes can override this to supply their own names. The collection initializer
        /// calls Add on a case-insensitive dictionary, so two keys that differ only in case, such
        /// as "INT" next to "int", throw ArgumentException while the map is built, that is, during
        /// construction.
        /// </summary>
        protected virtual IDictionary<string, KeyValuePair<PBAdoType, PBDataType>> CreatePBTypeMap()
        {
            // Keys include composite spellings such as "varchar(max)", "decimal() identity" and
            // "long varchar", and each is matched as a whole string (case aside). So "varchar(50)"
            // is not found and maps to UNSUPPORTED.
            return new Dictionary<string, KeyValuePair<PBAdoType, PBDataType>>(StringComparer.OrdinalIgnoreCase)
            {
                { "smallint", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.SMALLINT, PBDataType.SINT) },
                { "unsigned smallint", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.UNSIGNEDSMALLINT, PBDataType.UINT) },
                { "int", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.INT, PBDataType.INT) },
                { "integer", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.INT1, PBDataType.INT) },
                { "unsigned int", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.UNSIGNEDINT, PBDataType.ULONG) },
                { "real", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.REAL, PBDataType.FLOAT4) },
                { "double", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.DOUBLE, PBDataType.FLOAT) },
                { "money", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.MONEY, PBDataType.MONEY) },
                { "bit", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.BOOL, PBDataType.BIT) },
                { "uniqueidentifier", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.GUID, PBDataType.VCHAR) },
                { "tinyint", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.UNSIGNEDTINYINT1, PBDataType.TINYINT) },
                { "unsigned tinyint", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.UNSIGNEDTINYINT, PBDataType.TINYINT) },
                { "bigint", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.BIGINT, PBDataType.INT64) },
                { "unsigned bigint", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.UNSIGNEDBIGINT, PBDataType.UINT64) },
                { "sql_variant", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.VARIANT, PBDataType.CHAR) },
                { "binary", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.BINARY, PBDataType.BLOB) },
                { "char", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.CHAR, PBDataType.CHAR) },
                { "nchar", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.NCHAR, PBDataType.CHAR) },
                { "decimal", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.DECIMAL, PBDataType.DECIMAL) },
                { "numeric", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.NUMERIC, PBDataType.DECIMAL) },
                { "number", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.DOUBLE3, PBDataType.FLOAT) },
                { "datetime", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.DATETIME, PBDataType.DATETIME) },
                { "date", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.DATE, PBDataType.DATE) },
                { "time", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.TIME, PBDataType.TIME) },
                { "timestamp", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.TIMESTAMP, PBDataType.DATETIME) },
                { "datetime2", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.DATETIME2, PBDataType.DATETIME) },
                { "varchar", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.VARCHAR, PBDataType.VCHAR) },
                { "varchar2", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.VARCHAR2, PBDataType.VCHAR) },
                { "nvarchar", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.NVARCHAR, PBDataType.VCHAR) },
                { "long varchar", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.LONGVARCHAR, PBDataType.STRINGLONG) },
                { "long nvarchar", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.LONGNVARCHAR, PBDataType.STRINGLONG) },
                { "varbinary", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.VARBINARY, PBDataType.BLOB) },
                { "image", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.IMAGE, PBDataType.BLOB) },
                { "sysname", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.SYSNAME, PBDataType.VCHAR) },
                { "xml",new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.XML, PBDataType.STRINGLONG) },
                { "text",new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.TEXT, PBDataType.STRINGLONG) },
                { "ntext",new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.NTEXT, PBDataType.STRINGLONG) },
                { "varchar(max)",new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.VARCHARMAX, PBDataType.STRINGLONG) },
                { "nvarchar(max)",new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.NVARCHARMAX, PBDataType.STRINGLONG) },
                { "varbinary(max)",new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.VARBINARYMAX, PBDataType.BLOB) },
                { "smallmoney", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.SMALLMONEY, PBDataType.MONEY) },
                { "smalldatetime", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.SMALLDATETIME, PBDataType.DATETIME) },
                { "float", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.FLOAT, PBDataType.FLOAT) },
                { "datetimeoffset", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.DATETIMEOFFSET, PBDataType.DATETIME) },
                { "tinyint identity", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.UNSIGNEDTINYINTIDENTITY, PBDataType.TINYINT) },
                { "smallint identity", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.SMALLINTIDENTITY, PBDataType.SINT) },
                { "int identity", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.INTIDENTITY, PBDataType.INT) },
                { "bigint identity", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.BIGINTIDENTITY, PBDataType.INT64) },
                { "decimal() identity", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.DECIMALIDENTITY, PBDataType.DECIMAL) },
                { "numeric() identity", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.NUMERICIDENTITY, PBDataType.DECIMAL) },
                { "long binary",new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.LONGBINARY, PBDataType.BLOB) }
            };
        }
    }
}
