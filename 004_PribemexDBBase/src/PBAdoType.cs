namespace Pribemex.DB.Base
{
    /// <summary>
    /// ADO数据类型，只为兼容PB中datawindow的类型
    /// </summary>
    public enum PBAdoType
    {
        /// <summary>
        /// Numbers are not contiguous. 23, 80 to 107, 157 to 199 and 228 are unassigned, and ARRAY
        /// sits apart at 9999. A new member must take a free number and never reuse one in use.
        /// Members with numeric suffixes, such as INT1 and INT2, are distinct values and not
        /// aliases.
        /// </summary>
        UNSUPPORTED = 0,
        // Aliases under the names the provider-neutral driver (008) uses; PBADO_UNKNOWN is 0.
        PBADO_UNKNOWN = UNSUPPORTED,
        PBADO_COLTYPE_CHAR = CHAR,
        PBADO_COLTYPE_VARCHAR = VARCHAR,
        PBADO_COLTYPE_LONGVARCHAR = LONGVARCHAR,
        PBADO_COLTYPE_LONGNVARCHAR = LONGNVARCHAR,
        PBADO_COLTYPE_DBDATE = DATE,
        PBADO_COLTYPE_TIME = TIME,
        PBADO_COLTYPE_DATETIME = DATETIME,
        PBADO_COLTYPE_BIT = BIT,
        PBADO_COLTYPE_TINYINT = TINYINT,
        PBADO_COLTYPE_UNSIGNEDTINYINT = UNSIGNEDTINYINT,
        PBADO_COLTYPE_SMALLINT = SMALLINT,
        PBADO_COLTYPE_UNSIGNEDSMALLINT = UNSIGNEDSMALLINT,
        PBADO_COLTYPE_INTEGER = INT,
        PBADO_COLTYPE_UNSIGNEDINTEGER = UNSIGNEDINT,
        PBADO_COLTYPE_BIGINT = BIGINT,
        PBADO_COLTYPE_UNSIGNEDBIGINT = UNSIGNEDBIGINT,
        PBADO_COLTYPE_REAL = REAL,
        PBADO_COLTYPE_DOUBLE = DOUBLE,
        PBADO_COLTYPE_DECIMAL = DECIMAL,
        PBADO_COLTYPE_GUID = GUID,
        PBADO_COLTYPE_BINARY = BINARY,
        /// <summary>
        /// Several names come in numbered variants; each keeps its own value, so mapping code must
        /// list every variant it handles.
        /// </summary>
        VARCHAR = 1,
        CHAR = 2,
        NCHAR = 3,
        NVARCHAR = 4,
        BOOL = 5,//BOOLEAN
        LONGVARCHAR = 6,
        AdLongVarChar = LONGVARCHAR,
        LONGNVARCHAR = 7,
        AdLongVarWChar = LONGNVARCHAR,
        DECIMAL = 8,//NUMBER
        MONEY = 9,
        NUMERIC = 10,
        VARNUMERIC = 11,
        REAL = 12,
        DOUBLE = 13,//FLOAT
        AdDouble = DOUBLE,
        INT = 14,//INTEGER
        UNSIGNEDINT = 15,
        SMALLINT = 16,
        UNSIGNEDSMALLINT = 17,
        TINYINT = 18,
        UNSIGNEDTINYINT = 19,
        BIGINT = 20,
        UNSIGNEDBIGINT = 21,
        DATE = 22,
        TIME = 24,
        TIMESTAMP = 25,
        AdDbTimeStamp = TIMESTAMP,
        BINARY = 26,
        VARBINARY = 27,
        AdVarBinary = VARBINARY,
        LONGVARBINARY = 28,
        AdLongVarBinary = LONGVARBINARY,
        GUID = 29,
        VARIANT = 30,
        XML = 31,
        VARCHARMAX = 32,
        NVARCHARMAX = 33,
        VARBINARYMAX = 34,
        DATETIME2 = 35,
        BIT = 36,
        DATETIME = 37,
        GEOGRAPHY = 38,
        GEOMETRY = 39,
        HIERARCHYID = 40,
        IMAGE = 41,
        NTEXT = 42,
        SQLVARIENT = 43,
        TEXT = 44,
        LONGBINARY = 45,
        INT1 = 46,
        DOUBLE3 = 47,
        UNSIGNEDTINYINT1 = 48,
        VARCHAR2 = 49,
        LONGVARCHAR1 = 50,
        DOUBLE1 = 51,
        TIMESTAMP1 = 52,
        LONGNVARCHAR1 = 53,
        LONGVARCHAR2 = 54,
        DOUBLE2 = 55,
        VARCHAR2_1 = 56,
        DATE1 = 57
		, XML1 = 58
		, BINARYDOUBLE1 = 59
		, BINARYFLOAT1 = 60
		, FLOAT1 = 61
		, SMALLINT1 = 62// 1/10,13,21
		, INT2 = 63// 3/11,17,18
		, BIGINT1 = 64 //2/19
		, NUMERIC1 = 65 //14,15
		, VARCHAR1 = 66
		, TIMESTAMP2 = 67
		, VARBIT = 68
		, LONGVARBIT = 69
		, BIGDATETIME = 70 // 2/7
		, BIGTIME = 71
		, JAVALANGOBJECT = 72// 20/22
		, NUMBERIDENTITY = 73//2/5,6,14,15
		, FLOATIDENTITY = 74//2/12,13
		, STGEOMETRY = 75
		, BOOL2 = 76//1/23

		, UNSIGNEDTINYINTIDENTITY = 77// 2/8
		, SMALLINTIDENTITY = 78// 2/9
		, INTIDENTITY = 79// 2/10
		, BIGINTIDENTITY = 109// 2/11

		, DECIMALIDENTITY = 108 //2/17

		, NUMERICIDENTITY = 110// 2/18

		, JSON = 111
        , JSONB = 112
        , CITEXT = 113
        , CHAR1 = 114
        , INTERVAL = 115
        , TIMETZ = 116
        , MACADDR = 117
        , MACADDR8 = 118
        , INET = 119
        , CIDR = 120
        , POINT = 121
        , BOX = 122
        , LINE = 123
        , LSEG = 124
        , PATH = 125
        , POLYGON = 126
        , CIRCLE = 127
        , XID = 128
        , XID8 = 129
        , OID = 130
        , CID = 131
        , REGTYPE = 132
        , TID = 133
        , OIDVECTOR = 134
        , INT4RANGE = 135
        , INT4MULTIRANGE = 136
        , INT8RANGE = 137
        , INT8MULTIRANGE = 138
        , NUMRANGE = 139
        , NUMMULTIRANGE = 140
        , TSRANGE = 141
        , TSMULTIRANGE = 142
        , TSTZRANGE = 143
        , TSTZMULTIRANGE = 144
        , DATERANGE = 145
        , DATEMULTIRANGE = 146
        , INT2VECTOR = 147
        , TSQUERY = 148
        , TSVECTOR = 149
        , RECONFIG = 150
        , LTREE = 151
        , LQUERY = 152
        , LTXTQUERY = 153
        , BIT2 = 154
        , HSTORE = 155
        , CHAR2 = 156

        , SMALLMONEY = 200//MONEY
		, SMALLDATETIME = 201
		, SQLTIMESTAMP = 202//TIMESTAMP
		, SYSNAME = 203
		, LONGSYSNAME = 204
		, UNICHAR = 205
		, UNIVARCHAR = 206
		, FLOAT = 207//DECIMAL
		, ORA_BFILE = 208
		, ORA_LONG = 209//LONGCHAR
		, ORA_LONGRAW = 210//BLOB
		, ORA_CURSOR = 211//CURSOR
		, ORA_ROWID = 212//ROWID
		, INT8 = 213//INTEGER
		, LVARCHAR = 214
		, INTERVAL_YM = 215//INTERVAL
		, INTERVAL_DS = 216//INTERVAL
		, BLOB = 217
		, CLOB = 218
		, DATETIMEOFFSET = 219//DATETIME
		, RAW = 220
		, NCLOB = 221
		, BINARYDOUBLE = 222// DOUBLE
		, BINARYFLOAT = 223// real?
		, TIMESTAMPTZ = 224//TIMESTAMP WITH TIME ZONE
		, TIMESTAMPTZ1 = 225//ORACLE2
		, TIMESTAMPLTZ = 226// TIMESTAMP WITH LOCAL TIME ZONE
		, UROWID = 227

		, GTSVECTORY = 229

		, REFCURSOR = 230
        , REGDICTIONARY = 231
        , CHAR3 = 232
        , CHARVARYING = 233
        , BITVARYING = 234
        , AdUdt = 235// SQL Server user-defined CLR types (geometry, geography)
        , ARRAY = 9999
        // Names the PostgreSQL driver's type map uses: each stands for the member it names, and
        // ADArray is a flag bit above every other value, OR'd with the element type.
        , ADSmallint = SMALLINT, ADSmallintIdentity = SMALLINTIDENTITY, ADInt2 = INT2, ADInteger = INT1, ADInt = INT
        , ADIntegerIdentity = INTIDENTITY, ADInt4 = INT, ADBigint = BIGINT, ADBigintIdentity = BIGINTIDENTITY, ADInt8 = INT8
        , ADSingle = REAL, ADFloat4 = REAL, ADDouble = DOUBLE, ADFloat8 = DOUBLE, ADNumeric = NUMERIC, ADDecimal = DECIMAL
        , ADCurrency = MONEY, ADLongVarChar = LONGVARCHAR, ADJSONB = JSONB, ADJson = JSON, ADXml = XML, ADCitext = CITEXT
        , ADCharacter = CHAR1, ADChar = CHARVARYING, ADCharacterVaryingN = CHARVARYING, ADVarChar = VARCHAR, ADBpChar = CHAR2
        , ADInternalChar = CHAR3, ADName = SYSNAME, ADTimestamp = TIMESTAMP, ADTimestampTZ = TIMESTAMPTZ, ADInterval = INTERVAL
        , ADDate = DATE, ADTime = TIME, ADTimeTZ = TIMETZ, ADMacAddr = MACADDR, ADMacAddr8 = MACADDR8, ADInet = INET, ADCidr = CIDR
        , ADPoint = POINT, ADBox = BOX, ADLine = LINE, ADLseg = LSEG, ADPath = PATH, ADPolygon = POLYGON, ADCircle = CIRCLE
        , ADXid = XID, ADXid8 = XID8, ADOid = OID, ADCid = CID, ADRegType = REGTYPE, ADTid = TID, ADOidVector = OIDVECTOR
        , ADInt4Range = INT4RANGE, ADInt4MultiRange = INT4MULTIRANGE, ADInt8Range = INT8RANGE, ADInt8MultiRange = INT8MULTIRANGE
        , ADNumRange = NUMRANGE, ADNumMultiRange = NUMMULTIRANGE, ADTsRange = TSRANGE, ADTsMultiRange = TSMULTIRANGE
        , ADTsTzRange = TSTZRANGE, ADTsTzMultiRange = TSTZMULTIRANGE, ADDateRange = DATERANGE, ADDateMultiRange = DATEMULTIRANGE
        , ADInt2Vector = INT2VECTOR, ADTsQuery = TSQUERY, ADTsVector = TSVECTOR, ADRegConfig = RECONFIG, ADLTree = LTREE
        , ADLQuery = LQUERY, ADLTxtQuery = LTXTQUERY, ADUUID = GUID, ADBoolean = BOOL, ADBool = BOOL, ADBinary = BINARY
        , ADBit = BIT2, ADBitVarying = BITVARYING, ADBitVaryingN = BITVARYING, ADVarBit = VARBIT, ADHstore = HSTORE
        , ADGtsVector = GTSVECTORY, ADRegDictionary = REGDICTIONARY, ADRefCursor = REFCURSOR, ADArray = 0x10000
	}
}
