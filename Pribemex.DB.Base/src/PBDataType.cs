using System;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// PB数据类型
    /// </summary>
    public enum PBDataType
    {
        /// <summary>
        /// Numbers are not contiguous. 10, 12, 13 and 39 are unused, and ARRAY sits apart at 999. A
        /// new member must take a free number, and code must not assume the values run in sequence.
        /// </summary>
        UNSUPPORTED = 0
        // Aliases under the names the provider-neutral driver (Pribemex.DB.Custom) uses.
        , PBTYPE_UNKNOWN_TYPE = UNSUPPORTED
        , PBTYPE_CHAR_TYPE = CHAR
        , PBTYPE_VARCHAR_TYPE = VCHAR
        , PBTYPE_BOOL_TYPE = BOOL
        , PBTYPE_INT_TYPE = INT
        , PBTYPE_UINT_TYPE = UINT
        , PBTYPE_LONG_TYPE = LONG
        , PBTYPE_ULONG_TYPE = ULONG
        , PBTYPE_LONGLONG_TYPE = INT64
        , PBTYPE_REAL_TYPE = FLOAT4
        , PBTYPE_DOUBLE_TYPE = FLOAT
        , PBTYPE_DECIMAL_TYPE = DECIMAL
        , PBTYPE_DATE_TYPE = DATE
        , PBTYPE_TIME_TYPE = TIME
        , PBTYPE_DATETIME_TYPE = DATETIME
        , PBTYPE_BLOB_TYPE = BLOB
        //2019-02-21 通用
        , CHAR = 1
        , VCHAR = 2
        //2019-02-21 通用
        , FLOAT = 3
        , DtDouble = FLOAT
        , DECIMAL = 4
        //2019-02-21 通用
        , INT = 5 //(4ByteS)(Long,ULong,Integer,INT64)INT，UINT，LONG，ULONG,INT64; SQLAnywhere INTEGER
        , SINT = 6//(TINYINT,SMALLINT,DEC,NUMERIC,BIT) SINT,DEC,Numeric;(Dec)
        , DATE = 7
        , TIME = 8
        , DATETIME = 9 //DateTime,SmallDateTime,TIMESTAMP,TIMESTAMP WITH LOCAL TIME ZONE
        , DtDateTime = DATETIME
        //2019-02-21 通用
        , TINYINT = 11 //(SMALLINT,BIT,SBYTE) TINYINT; Byte? ; BIT?
        , STRINGLONG = 14
        , BLOB = 15
        , DtBlob = BLOB
        , BIT = 16
        //2019-02-21 通用
        , MONEY = 17
        , TIMESTAMP = 18
        , DtTimeStamp = TIMESTAMP
        //2019-02-21新增 Int(UInt32)
        , UINT = 19
        //2019-02-21新增 Bigint/Long(UInt64)
        , ULONG = 20
        //2019-02-21新增 Real/(Single/Float)
        , FLOAT4 = 21
        , LONG = 22 //2019-02-26 Integer
        , INT64 = 23//2019-05-13 SQLAnywhere 在数据窗口创建面板批量更新/删除时，INT访问超长，所以用长整型转换。
        , BINARYHEX =24
        , UINT64 = 25
        , NCHAR = 26
        , NVCHAR = 27
        , NSTRINGLONG = 28 //BINARYDOUBLE,,SMALLTINYINT1,INT2,BIGINT1,NUMERIC1,
        , XML = 29
        , SDATETIME = 30
        , SMONEY = 31
        , BINARY = 32 //多库支持BINARY
        , VARBINARY = 33
        , LONGVARBINARY = 34
        , UNIQUEIDENTIFIER = 35
        , DBTIMESTAMP = 36
        , INTERVAL_DS = 37
        , INTERVAL_YM = 38
        // Oracle driver (Pribemex.DB.Oracle) names for existing members.
        , STRING = VCHAR
        , DOUBLE = FLOAT
        , REAL = FLOAT4
        , BOOLEAN = BOOL
        , CLOB = 40
        , NCLOB = 41
        , UNICHAR = 42 //unichar(n)
        , UNIVARCHAR = 43 //univarchar(n)
        , BOOL = 44
        , ANY = 45 //a column with no host type of its own
        ,ARRAY = 999
        // Names the PostgreSQL driver's type map uses; DArray is a flag bit OR'd with the element type.
        , DSmallint = SINT
        , DInt = INT
        , DBigint = INT64
        , DLongLong = INT64
        , DReal = FLOAT4
        , DDouble = FLOAT
        , DDecimal = DECIMAL
        , DDatetime = DATETIME
        , DString = VCHAR
        , DDate = DATE
        , DTime = TIME
        , DUInt = UINT
        , DULongLong = UINT64
        , DTimestamp = TIMESTAMP
        , DBlob = BLOB
        , DBit = BIT
        , DArray = 0x10000
    }
}
