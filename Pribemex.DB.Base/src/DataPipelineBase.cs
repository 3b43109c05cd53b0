/*
 * Translates source column type names into destination type names for a pipeline that holds an
 * IDBDriver for the destination database. A derived class supplies the name lookup through
 * CreateTypeMapper, which the base constructor calls once and keeps for the life of the instance.
 * DoGetMappingTypeName strips the first parenthesized size or precision group from a name, looks
 * up what remains, and reports the outcome as a DBDriverConstants status code, with the mapped
 * name returned through an out parameter. The nested classes hold the type-name spellings of
 * Sybase ASE, SAP SQL Anywhere and PostgreSQL, for derived classes to use as keys or values when
 * they build that lookup.
 */
using System.Collections.Generic;

namespace Pribemex.DB.Base;

/// <summary>
/// Derived classes must implement CreateTypeMapper; the destination driver is stored here but only
/// derived classes read it.
/// </summary>
public abstract class DataPipelineBase
{
    /// <summary>
    /// Handle to the destination database, assigned once in the constructor and kept for derived
    /// classes.
    /// </summary>
    protected readonly IDBDriver _destinationDriver;
    /// <summary>
    /// Source-to-destination type name lookup, created once by CreateTypeMapper and never replaced,
    /// so every DoGetMappingTypeName call on an instance sees the same table. Keys are compared
    /// with whatever comparer the returned dictionary uses, so whether matching ignores case is
    /// decided by the override.
    /// </summary>
    private readonly IReadOnlyDictionary<string, string> _typeMapper;

    /// <summary>
    /// Returns the lookup whose keys are source type names without a parenthesized suffix
    /// ("varchar", not "varchar(50)"), because lookups strip that suffix first, and whose values
    /// are the destination names to emit. It runs inside the base constructor, before the derived
    /// constructor body, so an override can rely on static data and field initializers but not on
    /// fields its own constructor assigns.
    /// </summary>
    protected abstract IReadOnlyDictionary<string, string> CreateTypeMapper();

    public DataPipelineBase(IDBDriver destinationDriver)
    {
        _destinationDriver = destinationDriver;
        // The driver is assigned before the mapper is built, so an override of CreateTypeMapper
        // can already read _destinationDriver.
        _typeMapper = CreateTypeMapper();
    }

    /// <summary>
    /// 获取转换的目标数据库类型
    /// </summary>
    /// <param name="typeName">原数据类型名称</param>
    /// <param name="mappingTypeName">转换的目标数据库类型</param>
    /// <returns>操作成功正确返回整数 100，错误返回 -1.</returns>
    protected int DoGetMappingTypeName(string typeName, out string mappingTypeName)
    {
        // An out parameter must be set on every return path; on failure callers get an empty
        // string.
        mappingTypeName = string.Empty;
        // Sized types collapse to one key: "numeric(10,2)" becomes "numeric" and "timestamp(6)
        // with time zone" becomes "timestamp with time zone".
        string typeStr = RemoveBrackets(typeName);
        // After stripping, the key must match exactly under the dictionary's comparer; a space
        // before the bracket survives, so "varchar (50)" is looked up as "varchar " and misses a
        // plain "varchar" key.
        if (_typeMapper.TryGetValue(typeStr, out var mapTypeName))
        {
             mappingTypeName = mapTypeName;
             // Success and failure use the shared DBDriverConstants codes, so callers compare
             // against those constants rather than a bool.
             return DBDriverConstants.SUCCESS;
        }
        
        return DBDriverConstants.FAILURE;
    }
    
    /// <summary>
    /// 移除类型名称的中括号
    /// </summary>
    /// <param name="typeName">类型名称</param>
    /// <returns></returns>
    private string RemoveBrackets(string typeName)
    {
        // Null, empty or blank names are returned unchanged and passed to the lookup as they are.
        if (!string.IsNullOrWhiteSpace(typeName))
        {
            //先找第1位出现的(
            var firstIndex = typeName.IndexOf('(');
            //再向右找到第1个)
            var secondIndex = typeName.IndexOf(')');
            // firstIndex > 0 leaves a name that starts with '(' untouched, and secondIndex is the
            // first ')' anywhere in the name, so a ')' before the '(' also stops stripping. Only
            // the first group is handled: "a(1) b(2)" becomes "a b(2)".
            if (firstIndex > 0 && secondIndex > firstIndex)
            {
                // The length covers both brackets: for "decimal(10,2)", firstIndex 7 and
                // secondIndex 12 give 6, selecting "(10,2)". Replace then removes every occurrence
                // of that exact substring, not only the first.
                var readLength = (secondIndex - firstIndex) + 1;
                //获取需要替换的子字符串
                var str = typeName.Substring(firstIndex, readLength);
                //移除(数字)
                return typeName.Replace(str, "");
            }
        }

        // Reached by blank names and by names with no qualifying bracket pair, such as "int".
        return typeName;
    }

    /// <summary>
    /// Sybase ASE 支持的数据类型整理
    /// </summary>
    protected class AseDataType
    {
        /// <summary>
        /// 精确数值数据类型
        /// </summary>
        //1.1 精确数值数据
        public static readonly string BigIntType = "bigint";

        /// <summary>
        /// Sybase ASE spellings in lower case, with spaces where the type name has them ("double
        /// precision"). These are static readonly strings rather than constants, so they work as
        /// dictionary keys or values in a CreateTypeMapper override but cannot be used as switch
        /// case labels.
        /// </summary>
        public static readonly string DecimalType = "decimal";
        public static readonly string FloatType = "float";
        public static readonly string DoubleType = "double precision";
        public static readonly string InteGerType = "integer";
        public static readonly string IntType = "int";
        public static readonly string MonetyType = "money";
        public static readonly string RealType = "real";
        public static readonly string SmallIntType = "smallint";
        public static readonly string SmallMoneyType = "smallmoney";
        public static readonly string TinyIntType = "tinyint";
        public static readonly string NumericType = "numeric";
        /// <summary>
        /// 近似数值数据类型
        /// </summary>
        //1.2 近似数值数据
        //数据范围
        public static readonly string UBigIntType = "unsigned bigint";
        public static readonly string UIntType = "unsigned int";
        public static readonly string USmallIntType = "unsigned smallint";

        //存储内存
        public static readonly string UBigIntType1 = "ubigint";
        /// <summary>
        /// Short spellings of the three unsigned types listed just above, so a lookup can key on
        /// either form of each.
        /// </summary>
        public static readonly string UIntType1 = "uint";
        public static readonly string USmallIntType1 = "usmallint";

        /// <summary>
        /// 字符数据类型
        /// </summary>
        //2.1 单字节数据类型
        public static readonly string CharType = "char";

        public static readonly string UnicharType = "unichar";
        public static readonly string NCharType = "nchar";
        public static readonly string LongVarcharType = "long varchar";
        public static readonly string NVarcharType = "nvarchar";
        public static readonly string VarcharType = "varchar";
        public static readonly string LongNVarcharType = "long nvarchar";
        public static readonly string UnivarcharType = "univarchar";

        //2.2 多字节数据类型
        public static readonly string TextType = "text";
        public static readonly string UnitextType = "unitext";

        /// <summary>
        /// 二进制数据类型
        /// </summary>
        public static readonly string VarbinaryType = "varbinary";
        public static readonly string BinaryType = "binary";
        public static readonly string LongBinaryType = "long binary";
        public static readonly string ImageType = "image";

        /// <summary>
        /// 日期时间数据类型
        /// </summary>
        public static readonly string BigDataTimeType = "bigdatetime";
        public static readonly string DateType = "date";
        public static readonly string DateTimeType = "datetime";
        public static readonly string TimeType = "time";
        public static readonly string BigTimeType = "bigtime";
        public static readonly string TimeStampType = "timestamp";
        public static readonly string SmallDateTimeType = "smalldatetime";
        public static readonly string DateTimeOffsetType = "datetimeoffset";

        /// <summary>
        /// 计数数据类
        /// </summary>
        public static readonly string BitType = "bit";

        /// <summary>
        /// 系统数据类型
        /// </summary>
        public static readonly string UniqueIdentifierType = "uniqueidentifier";
    }

    /// <summary>
    /// SAP SQLAnywhere 支持的数据类型整理
    /// </summary>
    protected class SqlAnywhereDataType
    {
        /// <summary>
        /// 数字类型
        /// </summary>
        public static readonly string BigIntType = "bigint";

        /// <summary>
        /// SQL Anywhere spellings; several equal their ASE counterparts ("bigint", "money"), while
        /// others differ, such as "double" here against "double precision" in AseDataType.
        /// </summary>
        public static readonly string BinaryType = "binary";
        public static readonly string BitType = "bit";
        public static readonly string CharType = "char";
        public static readonly string DateType = "date";
        public static readonly string DecimalType = "decimal";
        public static readonly string DoubleType = "double";
        public static readonly string FloatType = "float";
        public static readonly string IntType = "int";
        public static readonly string IntegerType = "integer";
        public static readonly string NcharType = "nchar";
        public static readonly string LongBinaryType = "long binary";
        public static readonly string LongVarcharType = "long varchar";
        public static readonly string LongNvarcharType = "long nvarchar";
        public static readonly string NvarcharType = "nvarchar";
        public static readonly string VarcharType = "varchar";
        public static readonly string XmlType = "xml";
        public static readonly string VarbitType = "varbit";
        public static readonly string LongVarbitType = "long varbit";
        public static readonly string MoneyType = "money";
        public static readonly string NumericType = "numeric";
        public static readonly string RealType = "real";
        public static readonly string SmallIntType = "smallint";
        public static readonly string SmallMoneyType = "smallmoney";
        public static readonly string UnsignedBigintType = "unsigned bigint";
        public static readonly string UnsignedIntType = "unsigned int";
        public static readonly string UnsignedSmallintType = "unsigned smallint";
        public static readonly string TimeType = "time";
        public static readonly string TimestampType = "timestamp";
        public static readonly string DatetimeType = "datetime";
        /// <summary>
        /// Multi-word name kept with its spaces, so it only matches a source name written out the
        /// same way.
        /// </summary>
        public static readonly string TimestampwithtzType = "timestamp with time zone";
        public static readonly string TinyIntType = "tinyint";
        public static readonly string UniqueidentifierType = "uniqueidentifier";
        public static readonly string VarbinaryType = "varbinary";
        public static readonly string StgeometryType = "st_geometry";
    }

    /// <summary>
    /// PostgreSQL 支持的数据类型整理
    /// </summary>
    protected class PostgreSqlDataType
    {
        /// <summary>
        /// 数字类型
        /// </summary>
        public static readonly string SmallIntType = "smallint";

        /// <summary>
        /// PostgreSQL spellings, including aliases for the same storage (int2/smallint,
        /// int4/integer/int, int8/bigint, float4/real, float8/double precision, bool/boolean); a
        /// lookup must hold each alias it should accept, because the strings themselves are never
        /// treated as equivalent.
        /// </summary>
        public static readonly string SmallSerialType = "smallserial";
        public static readonly string Int2Type = "int2";
        public static readonly string Int4Type = "int4";
        public static readonly string Int8Type = "int8";
        public static readonly string IntegerType = "integer";
        public static readonly string IntType = "int";
        public static readonly string SerialType = "serial";
        public static readonly string BigintType = "bigint";
        public static readonly string BigSerialType = "bigserial";
        public static readonly string RealType = "real";
        public static readonly string Float4Type = "float4";
        public static readonly string Float8Type = "float8";
        public static readonly string DoubleprecisionType = "double precision";
        public static readonly string NumericType = "numeric";
        public static readonly string DecimalType = "decimal";
        public static readonly string MoneyType = "money";

        /// <summary>
        /// 字符类型
        /// </summary>
        public static readonly string TextType = "text";

        public static readonly string JsonbType = "jsonb";
        public static readonly string JsonType = "json";
        public static readonly string XmlType = "xml";
        public static readonly string CitextType = "citext";
        public static readonly string CharacterType = "character";
        public static readonly string CharvaryingType = "character varying";
        public static readonly string VarcharType = "varchar";
        public static readonly string CharType = "char";
        /// <summary>
        /// The quoted form is PostgreSQL's internal single-byte "char" type, distinct from char(n);
        /// the quote marks are part of the string, so a key built from it only matches a name that
        /// includes them.
        /// </summary>
        public static readonly string CharType1 = "\"char\"";
        public static readonly string NameType = "name";
        
        /// <summary>
        /// 日期型
        /// </summary>
        public static readonly string TimestampType = "timestamp without time zone";
        /// <summary>
        /// Timestamp and time types use the long "without/with time zone" spelling, so a bare
        /// "timestamp" or "timestamptz" does not equal any of these strings.
        /// </summary>
        public static readonly string TimestamptzType = "timestamp with time zone";
        public static readonly string IntervalType = "interval";
        public static readonly string DateType = "date";
        public static readonly string TimeType = "time without time zone";
        public static readonly string TimetzType = "time with time zone";

        /// <summary>
        /// 网络类型
        /// </summary>
        public static readonly string MacaddrType = "macaddr";

        public static readonly string Macaddr8Type = "macaddr8";
        public static readonly string InetType = "inet";
        public static readonly string CidrType = "cidr";

        /// <summary>
        /// 几何类型
        /// </summary>
        public static readonly string PointType = "point";

        public static readonly string BoxType = "box";
        public static readonly string LineType = "line";
        public static readonly string LsegType = "lseg";
        public static readonly string PathType = "path";
        public static readonly string PolygonType = "polygon";
        public static readonly string CircleType = "circle";

        /// <summary>
        /// 标识符类型
        /// </summary>
        public static readonly string XidType = "xid";

        public static readonly string Xid8Type = "xid8";
        public static readonly string OidType = "oid";
        public static readonly string CidType = "cid";
        public static readonly string RegtypeType = "regtype";
        public static readonly string TidType = "tid";
        public static readonly string OidvectorType = "oidvector";

        /// <summary>
        /// 范围类型
        /// </summary>
        public static readonly string Int4rangeType = "int4range";

        public static readonly string Int4multirangeType = "int4multirange";
        public static readonly string Int8rangeType = "int8range";
        public static readonly string Int8multirangeType = "int8multirange";
        public static readonly string NumrangeType = "numrange";
        public static readonly string NummultirangeType = "nummultirange";
        public static readonly string TsrangeType = "tsrange";
        public static readonly string TstzrangeType = "tstzrange";
        public static readonly string DaterangeType = "daterange";
        public static readonly string TsmultirangeType = "tsmultirange";
        public static readonly string TstzmultirangeType = "tstzmultirange";
        public static readonly string DatemultirangeType = "datemultirange";
        public static readonly string Int2vectoryType = "int2vector";

        /// <summary>
        /// 全文搜索类型
        /// </summary>
        public static readonly string TsqueryType = "tsquery";

        public static readonly string TsvectorType = "tsvector";
        public static readonly string RegconfigType = "regconfig";

        /// <summary>
        /// 插件提供类型
        /// </summary>
        public static readonly string LtreeType = "ltree";

        public static readonly string lqueryType = "lquery";
        public static readonly string LtxtqueryType = "ltxtquery";

        /// <summary>
        /// 通用数据类型
        /// </summary>
        public static readonly string UuidType = "uuid";

        public static readonly string BooleanType = "boolean";
        public static readonly string BoolType = "bool";
        public static readonly string ByteaType = "bytea";
        public static readonly string BitType = "bit";
        public static readonly string BitvaryingType = "bit varying";
        public static readonly string VarbitType = "varbit";
        public static readonly string HstoreType = "hstore";
        public static readonly string GtsrectorType = "gtsvector";
        public static readonly string RefcursorType = "refcursor";
        public static readonly string RegdictionaryType = "regdictionary";
    }
}
