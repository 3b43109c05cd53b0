/*
 * Translates PostgreSQL type names into two integer codes, one from PBAdoType and one from
 * PBDataType, and answers length, scale, bind-length and name queries against a type catalogue.
 * Every public method ends in a call to a Do* method of MetadataTypeSchemaBase, which receives the
 * driver and catalogue from the constructor. Queries come in two forms, a catalogue index or a
 * type name. The name form of the two code lookups first reduces a dotted name to its last
 * segment. Enums are widened to int on the way out and ints narrowed back to enums on the way in,
 * because IMetadataTypeSchema deals only in plain integers.
 */
using System;
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    /// <summary>
    /// PostgreSQL-specific type schema. It converts between server type names and the host's
    /// numeric ADO and data type codes, and it reads lengths and scales from the shared catalogue.
    /// </summary>
    internal class MetadataTypeSchema : MetadataTypeSchemaBase, IMetadataTypeSchema
    {
        /// <summary>
        /// All lookups are delegated to the base class, which owns the shared type catalogue. This
        /// class only supplies the name-to-code map and the schema stripping.
        /// </summary>
        public MetadataTypeSchema(IDBDriver dbDriver, DBTypeEntityCollection dBTypeEntityCollection) : base(dbDriver, dBTypeEntityCollection) { }

        /// <summary>
        /// Nothing is computed or cached here. The value is whatever DoGetCount reports at the time
        /// of the call, so it need not equal the number of entries built in CreatePBTypeMap.
        /// </summary>
        public int GetCount() => DoGetCount();
        /// <summary>
        /// Index form of the default length lookup. No bounds check is done in this class, so
        /// DoGetDefaultLength decides what happens for a negative index or one past the end.
        /// </summary>
        public int GetDefaultLength(int index) => DoGetDefaultLength(index);
        /// <summary>
        /// The name is used exactly as given. No schema prefix is removed, unlike the GetPBAdoType
        /// and GetPBDataType string overloads.
        /// </summary>
        public int GetDefaultLength(string strName) => DoGetDefaultLength(strName);
        /// <summary>
        /// Same pattern for the maximum length. The index goes straight to the base class without
        /// validation, and its result is returned unchanged.
        /// </summary>
        public int GetMaxLength(int index) => DoGetMaxLength(index);
        /// <summary>
        /// Name form of the maximum length lookup. The name does not pass through ParseName, so
        /// "public.varchar" and "varchar" arrive at DoGetMaxLength as two different strings, while
        /// GetPBAdoType(string) would reduce both to "varchar".
        /// </summary>
        public int GetMaxLength(string strName) => DoGetMaxLength(strName);
        /// <summary>
        /// Maximum scale by catalogue index, forwarded as is with no range check in this class.
        /// </summary>
        public int GetMaxScale(int index) => DoGetMaxScale(index);
        /// <summary>
        /// Name form of the maximum scale. As with the other length and scale name overloads,
        /// letter case and any schema prefix reach DoGetMaxScale exactly as the caller wrote them.
        /// </summary>
        public int GetMaxScale(string strName) => DoGetMaxScale(strName);
        /// <summary>
        /// Returns the name stored for a catalogue index. Passing a dot-free result to any string
        /// overload here looks up the same spelling, because none of them change a name that
        /// contains no dot.
        /// </summary>
        public string GetName(int index) => DoGetName(index);
        /// <summary>
        /// The enum result is cast to int because the interface exposes plain integers. Callers
        /// compare against the numeric values of PBAdoType, so renumbering that enum changes what
        /// they receive.
        /// </summary>
        public int GetPBAdoType(int iIndex) => (int)DoGetPBAdoType(iIndex);
        /// <summary>
        /// Worked case: for "pg_catalog.int4", ParseName returns "int4", so the base lookup sees
        /// the same string as it would for a bare "int4". A name with several dots keeps only its
        /// final segment, so "db.public.int4" also arrives as "int4".
        /// </summary>
        public int GetPBAdoType(string strName)
        {
            // Only the two string overloads that return codes strip a schema prefix. The length,
            // scale and bind overloads pass the name through unchanged, so a schema-qualified name
            // is looked up there with its prefix still attached.
            strName = ParseName(strName);
            // The cast to int keeps flag combinations intact. A result of ADArray | ADInt4 comes
            // back as the bitwise OR of the two members' numeric values, so a caller can detect
            // arrays by masking the ADArray bit instead of comparing with ADArray alone.
            return (int)DoGetPBAdoType(strName);
        }
        /// <summary>
        /// The index overload has nothing to strip, since it takes no name. It returns the integer
        /// value of whatever PBDataType DoGetPBDataType yields for that index.
        /// </summary>
        public int GetPBDataType(int iIndex) => (int)DoGetPBDataType(iIndex);
        /// <summary>
        /// Applies the same last-segment rule as GetPBAdoType(string), so for one input both code
        /// lookups pass an identical name to the base class.
        /// </summary>
        public int GetPBDataType(string strName)
        {
            // Strips the schema for the same reason as GetPBAdoType(string), so both code lookups
            // resolve "pg_catalog.text" and "text" the same way.
            strName = ParseName(strName);
            // In the map from CreatePBTypeMap, array entries do not share one shape on the data
            // type side. "bigint[]" pairs with DArray | DBigint, while "int4[]" pairs with DArray
            // alone. The integer returned for an array type may therefore carry an element code or
            // not, so a test on the DArray bit is the check that covers both.
            return (int)DoGetPBDataType(strName);
        }
        /// <summary>
        /// Resolves by catalogue index, so the index follows the catalogue's order, not the order
        /// of the map entries below.
        /// </summary>
        public int GetBindLength(int iIndex) => DoGetBindLength(iIndex);
        /// <summary>
        /// Name form of the bind length. It keeps the no-stripping behaviour of the length and
        /// scale name overloads. A caller that uses this and GetPBAdoType(string) on the same
        /// dotted input therefore has the two methods look up different strings.
        /// </summary>
        public int GetBindLength(string strName) => DoGetBindLength(strName);
        /// <summary>
        /// Casting an int to the enum does not check it, so a number with no matching member still
        /// reaches DoGetTypeNameByPBAdoType. An array code such as ADArray | ADInt4 arrives as the
        /// combined value.
        /// </summary>
        public string GetTypeNameByPBAdoType(int iPBAdoType) => DoGetTypeNameByPBAdoType((PBAdoType)iPBAdoType);
        /// <summary>
        /// Same unchecked cast as above, this time for PBDataType, including combined values such
        /// as DArray | DDatetime.
        /// </summary>
        public string GetTypeNameByPBDataType(int iPBDataType) => DoGetTypeNameByPBDataType((PBDataType)iPBDataType);
        /// <summary>
        /// Boolean counterpart of the length getters, answered by DoGetIsLengthValid for the given
        /// index. No range check is made here.
        /// </summary>
        public bool IsLengthValid(int index) => DoGetIsLengthValid(index);
        /// <summary>
        /// Name form. The string reaches DoGetIsLengthValid with its schema prefix and casing
        /// untouched.
        /// </summary>
        public bool IsLengthValid(string strName) => DoGetIsLengthValid(strName);
        /// <summary>
        /// Index form of the scale check, forwarded to DoGetIsScaleValid with no range check in
        /// this class.
        /// </summary>
        public bool IsScaleValid(int index) => DoGetIsScaleValid(index);
        /// <summary>
        /// Name form of the scale check. Like the other name overloads that do not return codes, it
        /// skips ParseName.
        /// </summary>
        public bool IsScaleValid(string strName) => DoGetIsScaleValid(strName);

        /// <summary>
        /// Exposes the catalogue this instance was built with, so callers read the same entries the
        /// index-based methods use.
        /// </summary>
        public DBTypeEntityCollection GetDBTypeEntityCollection() => DoGetDBTypeEntityCollection();
        /// <summary>
        /// The comparer is ordinal and case-insensitive, so "INT4" and "int4" reach one entry and
        /// culture settings do not affect matching. The collection initializer calls Add, so two
        /// keys differing only in case would throw ArgumentException when the map is built. Each
        /// call returns a new dictionary. Keys are literal spellings: "character varying(n)"
        /// matches only that text, not "character varying(20)", and "\"char\"" includes its quotes,
        /// so it differs from "char". Most array keys OR ADArray into the element's ADO code. The
        /// identity entries, the "(n)" entries, "\"char\"", gtsvector, regdictionary and refcursor
        /// have no "[]" key.
        /// </summary>
        protected override IDictionary<string, KeyValuePair<PBAdoType, PBDataType>> CreatePBTypeMap() => new Dictionary<string, KeyValuePair<PBAdoType, PBDataType>>(StringComparer.OrdinalIgnoreCase)
        {
            { "smallint", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADSmallint, PBDataType.DSmallint)},
            { "smallint identity", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADSmallintIdentity, PBDataType.DSmallint)},
            { "smallint[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADSmallint, PBDataType.DArray)},
            { "int2", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInt2, PBDataType.DSmallint)},
            { "int2[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInt2, PBDataType.DArray)},
            { "integer", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInteger, PBDataType.DInt)},
            { "integer[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInteger, PBDataType.DArray)},
            { "int", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInt, PBDataType.DInt)},
            { "integer identity", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADIntegerIdentity, PBDataType.DInt)},
            { "int[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInt, PBDataType.DArray)},
            { "int4", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInt4, PBDataType.DInt)},
            { "int4[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInt4, PBDataType.DArray)},
            { "bigint", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADBigint, PBDataType.DBigint)},
            { "bigint identity", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADBigintIdentity, PBDataType.DBigint)},
            { "bigint[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADBigint, PBDataType.DArray | PBDataType.DBigint)},
            { "int8", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInt8, PBDataType.DLongLong)},
            { "int8[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInt8, PBDataType.DArray)},
            { "real", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADSingle, PBDataType.DReal)},
            { "real[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADSingle, PBDataType.DArray | PBDataType.DReal)},
            { "float4", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADFloat4, PBDataType.DReal)},
            { "float4[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADFloat4, PBDataType.DArray | PBDataType.DReal)},
            { "double precision", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADDouble, PBDataType.DDouble)},
            { "double precision[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADDouble, PBDataType.DArray)},
            { "float8", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADFloat8, PBDataType.DDouble)},
            { "float8[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADFloat8, PBDataType.DArray)},
            { "numeric", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADNumeric, PBDataType.DDecimal)},
            { "numeric[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADNumeric, PBDataType.DArray | PBDataType.DDecimal)},
            { "decimal", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADDecimal, PBDataType.DDecimal)},
            { "decimal[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADDecimal, PBDataType.DArray)},
            { "money", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADCurrency, PBDataType.DDecimal)},
            { "money[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADCurrency, PBDataType.DArray)},
            { "text", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADLongVarChar, PBDataType.DString)},
            { "text[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADLongVarChar, PBDataType.DArray)},
            { "jsonb", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADJSONB, PBDataType.DString)},
            { "jsonb[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADJSONB, PBDataType.DArray)},
            { "json", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADJson, PBDataType.DString)},
            { "json[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADJson, PBDataType.DArray)},
            { "xml", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADXml, PBDataType.DString)},
            { "xml[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADXml, PBDataType.DArray)},
            { "citext", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADCitext, PBDataType.DString)},
            { "citext[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADCitext, PBDataType.DArray)},
            { "character", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADCharacter, PBDataType.DString)},
            { "character[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADCharacter, PBDataType.DArray)},
            { "character varying", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADChar, PBDataType.DString)},
            { "character varying(n)", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADCharacterVaryingN, PBDataType.DString)},
            { "character varying[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADChar, PBDataType.DArray)},
            { "varchar", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADVarChar, PBDataType.DString)},
            { "varchar[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADVarChar, PBDataType.DArray)},
            { "char", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADBpChar, PBDataType.DString)},
            { "char[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADBpChar, PBDataType.DArray)},
            { "\"char\"", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInternalChar, PBDataType.DString)},
            { "name", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADName, PBDataType.DString)},
            { "name[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADName, PBDataType.DArray)},
            { "timestamp without time zone", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTimestamp, PBDataType.DDatetime)},
            { "timestamp without time zone[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADTimestamp, PBDataType.DArray | PBDataType.DDatetime)},
            { "timestamp with time zone", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTimestampTZ, PBDataType.DDatetime)},
            { "timestamp with time zone[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADTimestampTZ, PBDataType.DArray | PBDataType.DDatetime)},
            { "interval", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInterval, PBDataType.DString)},
            { "interval[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInterval, PBDataType.DArray)},
            { "date", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADDate, PBDataType.DDate)},
            { "date[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADDate, PBDataType.DArray)},
            { "time without time zone", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTime, PBDataType.DTime)},
            { "time without time zone[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADTime, PBDataType.DArray | PBDataType.DTime)},
            { "time with time zone", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTimeTZ, PBDataType.DTime)},
            { "time with time zone[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADTimeTZ, PBDataType.DArray | PBDataType.DTime)},
            { "macaddr", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADMacAddr, PBDataType.DString)},
            { "macaddr[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADMacAddr, PBDataType.DArray)},
            { "macaddr8", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADMacAddr8, PBDataType.DString)},
            { "macaddr8[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADMacAddr8, PBDataType.DArray)},
            { "inet", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInet, PBDataType.DString)},
            { "inet[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInet, PBDataType.DArray)},
            { "cidr", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADCidr, PBDataType.DString)},
            { "cidr[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADCidr, PBDataType.DArray)},
            { "point", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADPoint, PBDataType.DString)},
            { "point[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADPoint, PBDataType.DArray)},
            { "box", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADBox, PBDataType.DString)},
            { "box[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADBox, PBDataType.DArray)},
            { "line", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADLine, PBDataType.DString)},
            { "line[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADLine, PBDataType.DArray)},
            { "lseg", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADLseg, PBDataType.DString)},
            { "lseg[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADLseg, PBDataType.DArray)},
            { "path", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADPath, PBDataType.DString)},
            { "path[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADPath, PBDataType.DArray)},
            { "polygon", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADPolygon, PBDataType.DString)},
            { "polygon[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADPolygon, PBDataType.DArray)},
            { "circle", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADCircle, PBDataType.DString)},
            { "circle[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADCircle, PBDataType.DArray)},
            { "xid", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADXid, PBDataType.DUInt)},
            { "xid[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADXid, PBDataType.DArray | PBDataType.DUInt)},
            { "xid8", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADXid8, PBDataType.DULongLong)},
            { "xid8[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADXid8, PBDataType.DArray | PBDataType.DUInt)},
            { "oid", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADOid, PBDataType.DUInt)},
            { "oid[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADOid, PBDataType.DArray | PBDataType.DUInt)},
            { "cid", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADCid, PBDataType.DUInt)},
            { "cid[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADCid, PBDataType.DArray | PBDataType.DUInt)},
            { "regtype", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADRegType, PBDataType.DUInt)},
            { "regtype[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADRegType, PBDataType.DArray | PBDataType.DUInt)},
            { "tid", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTid, PBDataType.DUInt)},
            { "tid[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTid, PBDataType.DUInt)},
            { "oidvector", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADOidVector, PBDataType.DUInt)},
            { "oidvector[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADOidVector, PBDataType.DArray | PBDataType.DUInt)},
            { "int4range", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInt4Range, PBDataType.DInt)},
            { "int4range[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInt4Range, PBDataType.DArray)},
            { "int4multirange", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInt4MultiRange, PBDataType.DInt)},
            { "int4multirange[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInt4MultiRange, PBDataType.DArray)},
            { "int8range", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInt8Range, PBDataType.DLongLong)},
            { "int8range[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInt8Range, PBDataType.DArray | PBDataType.DLongLong)},
            { "int8multirange", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInt8MultiRange, PBDataType.DLongLong)},
            { "int8multirange[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInt8MultiRange, PBDataType.DArray | PBDataType.DLongLong)},
            { "numrange", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADNumRange, PBDataType.DDecimal)},
            { "numrange[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADNumRange, PBDataType.DArray)},
            { "nummultirange", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADNumMultiRange, PBDataType.DDecimal)},
            { "nummultirange[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADNumMultiRange, PBDataType.DArray)},
            { "tsrange", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTsRange, PBDataType.DTimestamp)},
            { "tsrange[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADTsRange, PBDataType.DArray | PBDataType.DTimestamp)},
            { "tstzrange", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTsTzRange, PBDataType.DTimestamp)},
            { "tstzrange[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADTsTzRange, PBDataType.DArray | PBDataType.DTimestamp)},
            { "daterange", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADDateRange, PBDataType.DDate)},
            { "daterange[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADDateRange, PBDataType.DArray)},
            { "tsmultirange", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTsMultiRange, PBDataType.DTimestamp)},
            { "tsmultirange[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADTsMultiRange, PBDataType.DArray | PBDataType.DTimestamp)},
            { "tstzmultirange", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTsTzMultiRange, PBDataType.DTimestamp)},
            { "tstzmultirange[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADTsTzMultiRange, PBDataType.DArray | PBDataType.DTimestamp)},
            { "datemultirange", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADDateMultiRange, PBDataType.DDate)},
            { "datemultirange[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADDateMultiRange, PBDataType.DArray)},
            { "int2vector", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADInt2Vector, PBDataType.DSmallint)},
            { "int2vector[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADInt2Vector, PBDataType.DArray)},
            { "tsquery", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTsQuery, PBDataType.DString)},
            { "tsquery[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADTsQuery, PBDataType.DArray)},
            { "tsvector", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADTsVector, PBDataType.DString)},
            { "tsvector[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADTsVector, PBDataType.DArray)},
            { "regconfig", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADRegConfig, PBDataType.DString)},
            { "regconfig[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADRegConfig, PBDataType.DArray)},
            { "ltree", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADLTree, PBDataType.DString)},
            { "ltree[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADLTree, PBDataType.DArray)},
            { "lquery", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADLQuery, PBDataType.DString)},
            { "lquery[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADLQuery, PBDataType.DArray)},
            { "ltxtquery", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADLTxtQuery, PBDataType.DString)},
            { "ltxtquery[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADLTxtQuery, PBDataType.DArray)},
            { "uuid", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADUUID, PBDataType.DString)},
            { "uuid[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADUUID, PBDataType.DArray)},
            { "boolean", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADBoolean, PBDataType.DString)},
            { "boolean[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADBoolean, PBDataType.DArray)},
            { "bool", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADBool, PBDataType.DString)},
            { "bool[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADBool, PBDataType.DArray)},
            { "bytea", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADBinary, PBDataType.DBlob)},
            { "bytea[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADBinary, PBDataType.DArray | PBDataType.DBlob)},
            { "bit", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADBit, PBDataType.DString)},
            { "bit[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADBit, PBDataType.DArray)},
            { "bit varying", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADBitVarying, PBDataType.DString)},
            { "bit varying(n)", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADBitVaryingN, PBDataType.DString)},
            { "bit varying[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADBitVarying, PBDataType.DArray)},
            { "varbit", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADVarBit, PBDataType.DBit)},
            { "varbit[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADVarBit, PBDataType.DArray | PBDataType.DBit)},
            { "hstore", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADHstore, PBDataType.DString)},
            { "hstore[]", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADArray | PBAdoType.ADHstore, PBDataType.DArray)},
            { "gtsvector", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADGtsVector, PBDataType.DString)},
            { "regdictionary", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADRegDictionary, PBDataType.DString)},
            { "refcursor", new KeyValuePair<PBAdoType, PBDataType>(PBAdoType.ADRefCursor, PBDataType.DString)},
        };

        /// <summary>
        /// To get type name, in type name has schema, so prase out real type name which not has schema.
        /// </summary>
        /// <param name="typeName">datatype with shcema</param>
        /// <returns>datatype without schema</returns>
        private string ParseName(string typeName)
        {
            // Splits on every dot and keeps only the last segment, so "public.int4" becomes "int4"
            // and "db.public.int4" also becomes "int4". A null name throws here, before any map
            // lookup.
            var p = typeName.Split('.');
            // A name without a dot gives a single segment and is returned as it was passed in.
            if(p.Length > 1)
            {
                // Worked case: "db.public.int4[]" splits into "db", "public" and "int4[]", so
                // p.Length is 3 and p[2] is "int4[]". The "[]" suffix survives and still has the
                // spelling of an array key in the map. Because every dot splits, only the text
                // after the last dot is kept.
                return p[p.Length - 1];
            }

            // Casing and surrounding spaces are kept, since nothing here trims or lowercases the
            // name. Case differences are left to the comparer of the dictionary built in
            // CreatePBTypeMap.
            return typeName;
        }
    }
}
