using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard
{
    /// <summary>
    /// Type-catalog adapter for the generic database. The public members are thin pass-throughs to
    /// the base class. This class adds two things: name normalisation for lookups by type name, and
    /// the mapping from each configured database type to a host ADO type and host data type.
    /// </summary>
    internal class MetadataTypeSchema : MetadataTypeSchemaBase, IMetadataTypeSchema
    {
        public MetadataTypeSchema(IDBDriver dbDriver, DBTypeEntityCollection dBTypeEntityCollection)
            : base(dbDriver, dBTypeEntityCollection)
        {
        }

        #region methods that will be invoked by target driver
        /// <summary>
        /// Get count of data type object.
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            // The count covers the configured type entities that the index-based overloads below
            // address.
            return DoGetCount();
        }

        /// <summary>
        /// Get the default length of the specified data type.
        /// </summary>
        /// <param name="index">The index of the data type.</param>
        /// <returns>The specified type's default length.<br />
        /// The number 0 denotes that it's not a length changable data type.</returns>
        public int GetDefaultLength(int index)
        {
            // The index overloads take the raw index; the base class decides what an out-of-range
            // index yields.
            return DoGetDefaultLength(index);
        }

        /// <summary>
        /// Get the default length of the specified data type.
        /// </summary>
        /// <param name="strName">The name of the data type.</param>
        /// <returns>The specified type's default length.<br />
        /// The number 0 denotes that it's not a length changable data type or there is no type with such name.</returns>
        public int GetDefaultLength(string strName)
        {
            // The name is passed through unchanged here. Unlike GetPBAdoType and GetPBDataType, no
            // "(n)" suffix is removed first.
            return DoGetDefaultLength(strName);
        }

        /// <summary>
        /// Get the maximum length of the specified data type.
        /// </summary>
        /// <param name="index">The index of the data type.</param>
        /// <returns>The specified type's maximum length.<br />
        /// The number 0 denotes that it's not a length changable data type.</returns>
        public int GetMaxLength(int index)
        {
            return DoGetMaxLength(index);
        }

        /// <summary>
        /// Get the maximum length of the specified data type.
        /// </summary>
        /// <param name="strName">The name of the data type.</param>
        /// <returns>The specified type's maximum length.<br />
        /// The number 0 denotes that it's not a length changable data type or there is no type with such name.</returns>
        public int GetMaxLength(string strName)
        {
            return DoGetMaxLength(strName);
        }

        /// <summary>
        /// Get the maximum scale of the specified data type.
        /// </summary>
        /// <param name="index">The index of the data type.</param>
        /// <returns>The specified type's maximum scale.<br />
        /// The number 0 denotes that it's not a scale changable data type.</returns>
        public int GetMaxScale(int index)
        {
            return DoGetMaxScale(index);
        }

        /// <summary>
        /// Get the maximum scale of the specified data type.
        /// </summary>
        /// <param name="strName">The name of the data type.</param>
        /// <returns>The specified type's maximum scale.<br />
        /// The number 0 denotes that it's not a scale changable data type or there is no type with such name.</returns>
        public int GetMaxScale(string strName)
        {
            return DoGetMaxScale(strName);
        }

        /// <summary>
        /// Get the name of the specified data type.
        /// </summary>
        /// <param name="index">The index of the data type.</param>
        /// <returns>The specified type's name.<br />
        /// Empty string when index is out of range.</returns>
        public string GetName(int index)
        {
            // An index from 0 to GetCount() - 1 is expected; the documented result outside that
            // range is an empty string.
            return DoGetName(index);
        }

        /// <summary>
        /// Getting the type map between DBMS and Power Builder for specified data type.
        /// </summary>
        /// <param name="iIndex">The index of the specified data type.</param>
        /// <returns>The PBADO type understand for Power Builder.</returns>
        public int GetPBAdoType(int iIndex)
        {
            // The enum is cast straight to int, so an unknown type comes back as the PBADO_UNKNOWN
            // value with no fallback. The name overload applies a fallback; this one does not.
            return (int)DoGetPBAdoType(iIndex);
        }


        /// <summary>
        /// Getting the type map between DBMS and Power Builder for specified data type.
        /// </summary>
        /// <param name="strName">The name of the specified data type.</param>
        /// <returns>The PBADO type understand for Power Builder.<br />
        /// When no such data type found in the configuration file, return PBADO_COLTYPE_CHAR;
        /// user should revise data type configuration in time.</returns>
        public int GetPBAdoType(string strName)
        {
            // Strip a trailing "(...)" so a declared type such as "varchar(50)" is looked up as
            // "varchar".
            string strDataType = RebuildTypeName(strName);
            PBAdoType pBAdoType = DoGetPBAdoType(strDataType);
            // Unresolved names fall back to CHAR, so callers always get a usable column type
            // instead of UNKNOWN.
            if (pBAdoType == PBAdoType.PBADO_UNKNOWN)
            {
                //Return PBADO_COLTYPE_CHAR.
                pBAdoType = PBAdoType.PBADO_COLTYPE_CHAR;
            }
            return (int)pBAdoType;
        }

        /// <summary>
        /// Getting the type map between DBMS and Power Builder for specified data type.
        /// </summary>
        /// <param name="iIndex">The index of the specified data type.</param>
        /// <returns>The PB data type understand for Power Builder.</returns>
        public int GetPBDataType(int iIndex)
        {
            // As with GetPBAdoType(int), no fallback is applied to the index overload.
            return (int)DoGetPBDataType(iIndex);
        }

        /// <summary>
        /// Getting the type map between DBMS and Power Builder for specified data type.
        /// </summary>
        /// <param name="strName">The name of the specified data type.</param>
        /// <returns>The PB data type understand for Power Builder.<br />
        /// When no such ADO type found in the configuration file, returns CHARACTER!(1),
        /// user should revise data type configuration in time.</returns>
        public int GetPBDataType(string strName)
        {
            // Same normalisation as GetPBAdoType(string); keep the two in step so both halves of a
            // type map resolve the same name.
            string strDataType = RebuildTypeName(strName);
            PBDataType pBDataType = DoGetPBDataType(strDataType);
            // Unresolved names fall back to the character data type, which pairs with the CHAR ADO
            // fallback above.
            if (pBDataType == PBDataType.PBTYPE_UNKNOWN_TYPE)
            {
                //Return PBDATA_TYPE_CHAR.
                pBDataType = PBDataType.PBTYPE_CHAR_TYPE;
            }
            return (int)pBDataType;
        }

        /// <summary>
        /// Get the bind length of the specified data type.
        /// </summary>
        /// <param name="iIndex">The index of the data type.</param>
        /// <returns>The binding length of the specified DBMS type.<br />
        /// </returns>
        public int GetBindLength(int iIndex)
        {
            return DoGetBindLength(iIndex);
        }

        /// <summary>
        /// Get the bind length of the specified data type.
        /// </summary>
        /// <param name="strName">The name of the data type.</param>
        /// <returns>The binding length of the specified DBMS type.<br />
        /// 0 denotes that the type's length is not changable or series of exception, such as no such data type found.</returns>
        public int GetBindLength(string strName)
        {
            return DoGetBindLength(strName);
        }

        /// <summary>
        /// Get the DBMS type name according to passed PBAdoType;
        /// PBAdoType is used by PowerBuilder.
        /// </summary>
        /// <param name="iPBAdoType">The PBAdoType(PowerBuilder ado type).</param>
        /// <returns>DBMS type name.</returns>
        public string GetTypeNameByPBAdoType(int iPBAdoType)
        {
            // The int is cast to the enum without a range check, so any integer reaches the
            // lookup.
            return DoGetTypeNameByPBAdoType((PBAdoType)iPBAdoType);
        }

        /// <summary>
        /// Get the DBMS type name according to passed PBDataType.
        /// </summary>
        /// <param name="iPBDataType">The PBDataType(PowerBuilder data type).</param>
        /// <returns>DBMS type name.</returns>
        public string GetTypeNameByPBDataType(int iPBDataType)
        {
            // As above, the int is cast to the enum without a range check.
            return DoGetTypeNameByPBDataType((PBDataType)iPBDataType);
        }

        /// <summary>
        /// Check whether length of the specified type is valid.<br />
        /// <em>For changable data type, length is the capacity of a column with that type;
        /// otherwise the length is 0.<em />
        /// </summary>
        /// <param name="index">The index of the data type.</param>
        /// <returns>true - length is valid - determine by pribemex.ds.config;<br />
        /// false - length is invalid - determine by pribemex.ds.config.</returns>
        public bool IsLengthValid(int index)
        {
            return DoGetIsLengthValid(index);
        }

        /// <summary>
        /// Check whether length of the specified type is valid.<br />
        /// <em>For changable data type, length is the capacity of a column with that type;
        /// otherwise the length is 0.<em />
        /// </summary>
        /// <param name="strName">The name of the data type.</param>
        /// <returns>true - length is valid - determine by pribemex.ds.config;<br />
        /// false - length is invalid - determine by pribemex.ds.config or the type is not exist.</returns>
        public bool IsLengthValid(string strName)
        {
            return DoGetIsLengthValid(strName);
        }

        /// <summary>
        /// Check whether length of the specified type is valid.<br />
        /// <em>For changable data type, length is the capacity of a column with that type;
        /// otherwise the length is 0.<em />
        /// </summary>
        /// <param name="index">The index of the data type.</param>
        /// <returns>true - length is valid - determine by pribemex.ds.config;<br />
        /// false - length is invalid - determine by pribemex.ds.config.</returns>
        public bool IsScaleValid(int index)
        {
            return DoGetIsScaleValid(index);
        }

        /// <summary>
        /// Check whether length of the specified type is valid.<br />
        /// <em>For changable data type, length is the capacity of a column with that type;
        /// otherwise the length is 0.<em />
        /// </summary>
        /// <param name="strName">The name of the data type.</param>
        /// <returns>true - length is valid - determine by pribemex.ds.config;<br />
        /// false - length is invalid - determine by pribemex.ds.config or the type is not exist.</returns>
        public bool IsScaleValid(string strName)
        {
            return DoGetIsScaleValid(strName);
        }

        /// <summary>
        /// In order to ensure all driver have the ability to know the real type object in another driver..
        /// </summary>
        /// <returns></returns>
        public DBTypeEntityCollection GetDBTypeEntityCollection()
        {
            // This exposes the collection that the type map in CreatePBTypeMap is built from.
            return DoGetDBTypeEntityCollection();
        }

        #endregion

        /// <summary>
        /// Create the PB type map.
        /// </summary>
        protected override IDictionary<string, KeyValuePair<PBAdoType, PBDataType>> CreatePBTypeMap()
        {
            // Keys compare ordinal and ignore case, so "VARCHAR" and "varchar" are one entry. The
            // first entry seen for a name wins.
            IDictionary<string, KeyValuePair<PBAdoType, PBDataType>> map = new Dictionary<string, KeyValuePair<PBAdoType, PBDataType>>(StringComparer.OrdinalIgnoreCase);
            DBTypeEntityCollection entityCollection = DoGetDBTypeEntityCollection();
            // Base entities are added before the extra entities. On a duplicate name the base
            // entity's mapping is kept and the later one is skipped.
            foreach (DBTypeEntity entity in entityCollection.DBTypeEntrys)
            {
                if (map.ContainsKey(entity.Name) == false)
                {
                    // Resolution first tries the type name, then the entity's CLR type.
                    if (TryCreatePbTypeMap(entity, out var type))
                    {
                        map.Add(entity.Name, type);
                    }
                    else
                    {
                        // An entity that neither its name nor its CLR type can resolve is still
                        // mapped, as VARCHAR. Every configured name therefore gets an entry.
                        map.Add(entity.Name, new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_VARCHAR, PBDataType.PBTYPE_VARCHAR_TYPE));
                    }
                }
            }
            /*
             * add ex data type entities
             */
            if (entityCollection is CustomDBTypeEntityCollection customEntityCollection)
            {
                foreach (var exEntity in customEntityCollection.ExDBTypeEntities)
                {
                    // The duplicate check uses the dictionary key of the extra entity, while the
                    // insert uses the entity's Name.
                    if (map.ContainsKey(exEntity.Key) == false)
                    {
                        if (TryCreatePbTypeMap(exEntity.Value, out var type))
                        {
                            map.Add(exEntity.Value.Name, type);
                        }
                        else
                        {
                            // The same VARCHAR fallback as for base entities.
                            map.Add(exEntity.Value.Name, new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_VARCHAR, PBDataType.PBTYPE_VARCHAR_TYPE));
                        }
                    }
                }
            }
            return map;
        }

        /// <summary>
        /// Returns true when a known ADO type was found. When it returns false, dbType holds the
        /// default pair, whose key is PBADO_UNKNOWN.
        /// </summary>
        private bool TryCreatePbTypeMap(DBTypeEntity entity, out KeyValuePair<PBAdoType, PBDataType> dbType)
        {
            // A match by name takes precedence, so "nvarchar" maps to LONGNVARCHAR even though its
            // CLR type is string.
            dbType = CreatePbTypeMap(entity.Name);
            if (dbType.Key == PBAdoType.PBADO_UNKNOWN)
            {
                // The CLR fallback runs only when the name gave no match. For example, an entity
                // named "text" with a CLR type of string becomes LONGVARCHAR/CHAR.
                dbType = CreatePbTypeMap(entity.ClrType);
            }
            // == is left-associative, so this reads (Key == PBADO_UNKNOWN) == false.
            return dbType.Key == PBAdoType.PBADO_UNKNOWN == false;
        }

        /// <summary>
        /// Only a few names are mapped here, compared case-insensitively. Any other name returns
        /// the default pair, which callers treat as unknown.
        /// </summary>
        private KeyValuePair<PBAdoType, PBDataType> CreatePbTypeMap(string typeName)
        {
            if ("varchar".Equals(typeName, StringComparison.OrdinalIgnoreCase)
            || "wvarchar".Equals(typeName, StringComparison.OrdinalIgnoreCase))
            {
                return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_VARCHAR, PBDataType.PBTYPE_VARCHAR_TYPE);
            }
            if ("nvarchar".Equals(typeName, StringComparison.OrdinalIgnoreCase)
                || "wnvarchar".Equals(typeName, StringComparison.OrdinalIgnoreCase))
            {
                return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_LONGNVARCHAR, PBDataType.PBTYPE_VARCHAR_TYPE);
            }
            if ("date".Equals(typeName, StringComparison.OrdinalIgnoreCase))
            {
                return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_DBDATE, PBDataType.PBTYPE_DATE_TYPE);
            }
            // The default KeyValuePair has default enum keys; callers compare its Key with
            // PBADO_UNKNOWN.
            return default(KeyValuePair<PBAdoType, PBDataType>);
        }

        /// <summary>
        /// Maps by TypeCode first. Guid, TimeSpan and byte[] have no TypeCode of their own (they
        /// report Object), so they are matched by identity afterwards.
        /// </summary>
        private KeyValuePair<PBAdoType, PBDataType> CreatePbTypeMap(Type clrType)
        {
            // A null CLR type yields the default pair, that is, unknown.
            if (clrType != null)
            {
                TypeCode typeCode = Type.GetTypeCode(clrType);
                if (typeCode == TypeCode.Boolean)
                {
                    // Boolean maps to BIT on the ADO side but to the VARCHAR data type.
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_BIT, PBDataType.PBTYPE_VARCHAR_TYPE);
                }
                if (typeCode == TypeCode.Char)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_CHAR, PBDataType.PBTYPE_CHAR_TYPE);
                }
                if (typeCode == TypeCode.SByte)
                {
                    // Signed and unsigned bytes both map to the BOOL data type, differing only in
                    // the ADO type.
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_TINYINT, PBDataType.PBTYPE_BOOL_TYPE);
                }
                if (typeCode == TypeCode.Byte)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_UNSIGNEDTINYINT, PBDataType.PBTYPE_BOOL_TYPE);
                }
                if (typeCode == TypeCode.Int16)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_SMALLINT, PBDataType.PBTYPE_INT_TYPE);
                }
                if (typeCode == TypeCode.UInt16)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_UNSIGNEDSMALLINT, PBDataType.PBTYPE_INT_TYPE);
                }
                // Int32 maps to the LONG data type and Int16 to INT, so sizes line up: 16-bit to
                // INT, 32-bit to LONG, 64-bit to LONGLONG.
                if (typeCode == TypeCode.Int32)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_INTEGER, PBDataType.PBTYPE_LONG_TYPE);
                }
                if (typeCode == TypeCode.UInt32)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_UNSIGNEDINTEGER, PBDataType.PBTYPE_UINT_TYPE);
                }
                if (typeCode == TypeCode.Int64)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_BIGINT, PBDataType.PBTYPE_LONGLONG_TYPE);
                }
                if (typeCode == TypeCode.UInt64)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_UNSIGNEDBIGINT, PBDataType.PBTYPE_ULONG_TYPE);
                }
                if (typeCode == TypeCode.Single)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_REAL, PBDataType.PBTYPE_REAL_TYPE);
                }
                if (typeCode == TypeCode.Double)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_DOUBLE, PBDataType.PBTYPE_DOUBLE_TYPE);
                }
                if (typeCode == TypeCode.Decimal)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_DECIMAL, PBDataType.PBTYPE_DECIMAL_TYPE);
                }
                if (typeCode == TypeCode.DateTime)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_DATETIME, PBDataType.PBTYPE_DATETIME_TYPE);
                }
                if (typeCode == TypeCode.String)
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_LONGVARCHAR, PBDataType.PBTYPE_CHAR_TYPE);
                }
                if (clrType == typeof(Guid))
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_GUID, PBDataType.PBTYPE_CHAR_TYPE);
                }
                if (clrType == typeof(TimeSpan))
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_TIME, PBDataType.PBTYPE_TIME_TYPE);
                }
                // Only a byte array matches exactly; other array types fall through to unknown.
                if (clrType == typeof(Byte[]))
                {
                    return new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.PBADO_COLTYPE_BINARY, PBDataType.PBTYPE_BLOB_TYPE);
                }
            }
            return default(KeyValuePair<PBAdoType, PBDataType>);
        }
        /// <summary>
        /// Cuts the text from the last "(" when a ")" follows it. For example, "decimal(10,2)"
        /// gives "decimal" and "char(8)" gives "char". Null, empty or whitespace input is returned
        /// as is.
        /// </summary>
        private string RebuildTypeName(string dataType)
        {
            if (!string.IsNullOrWhiteSpace(dataType))
            {
                int index = dataType.LastIndexOf('(');
                // The ")" must come after the last "(". If it does not, the name is returned
                // whole.
                if (dataType.LastIndexOf(')') > index)
                {
                    return dataType.Substring(0, index);
                }
            }
            return dataType;
        }
    }
}
