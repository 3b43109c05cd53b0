/*
 * Holds the SQL Anywhere type entities and resolves them by database type name or by CLR type.
 * Each entity is built once as a field and placed in one or more of three dictionaries:
 * _dbTypeMappings lists the published types, _exDbTypeMappings holds name entries checked first,
 * and _clrTypeMappings picks the default database type for a .NET type. Every lookup that finds
 * nothing falls back to varchar.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.Odbc;

namespace Pribemex.DB.Odbc.SQLAnywhere
{
    internal class SADBTypeEntityCollection : DBTypeEntityCollection
    {
        /// <summary>
        /// Arguments follow the SADBTypeEntity constructor: name, CLR type, max scale, max length,
        /// default length, bind length and ODBC type.
        /// </summary>
        private readonly SADBTypeEntity _bigInt = new SADBTypeEntity("bigint", typeof(long), -1, -1, 0, 80, OdbcType.BigInt);
        private readonly SADBTypeEntity _binary = new SADBTypeEntity("binary", typeof(byte[]), -1, 32767, 50, 0, OdbcType.Binary);
        private readonly SADBTypeEntity _bit = new SADBTypeEntity("bit", typeof(bool), -1, -1, 0, 80, OdbcType.Bit);
        private readonly SADBTypeEntity _char = new SADBTypeEntity("char", typeof(string), -1, 32767, 10, 0, OdbcType.Char);
        private readonly SADBTypeEntity _date = new SADBTypeEntity("date", typeof(DateTime), -1, -1, 0, 80, OdbcType.Date);
        private readonly SADBTypeEntity _decimal = new SADBTypeEntity("decimal", typeof(decimal), 18, 127, 5, 80, OdbcType.Decimal);
        private readonly SADBTypeEntity _double = new SADBTypeEntity("double", typeof(double), -1, -1, 0, 80, OdbcType.Double);
        /// <summary>
        /// Named float with CLR float, yet bound as OdbcType.Double; it is also the entity chosen
        /// for CLR double.
        /// </summary>
        private readonly SADBTypeEntity _float = new SADBTypeEntity("float", typeof(float), -1, -1, 0, 80, OdbcType.Double);
        private readonly SADBTypeEntity _int = new SADBTypeEntity("int", typeof(int), -1, -1, 0, 80, OdbcType.Int);
        private readonly SADBTypeEntity _integer = new SADBTypeEntity("integer", typeof(int), -1, -1, 0, 80, OdbcType.Int);
        private readonly SADBTypeEntity _longBinary = new SADBTypeEntity("long binary", typeof(byte[]), -1, -1, 0, 0, OdbcType.VarBinary);
        private readonly SADBTypeEntity _longVarchar = new SADBTypeEntity("long varchar", typeof(string), -1, -1, 0, 0, OdbcType.VarChar);
        private readonly SADBTypeEntity _longNvarchar = new SADBTypeEntity("long nvarchar", typeof(string), -1, -1, 0, 0, OdbcType.NVarChar);
        private readonly SADBTypeEntity _varbit = new SADBTypeEntity("varbit", typeof(string), -1, 32767, 10, 0, OdbcType.NVarChar);
        private readonly SADBTypeEntity _longvarbit = new SADBTypeEntity("long varbit", typeof(string), -1, -1, 0, 0, OdbcType.NVarChar);
        private readonly SADBTypeEntity _money = new SADBTypeEntity("money", typeof(decimal), -1, -1, 0, 80, OdbcType.Decimal);
        private readonly SADBTypeEntity _nchar = new SADBTypeEntity("nchar", typeof(string), -1, 32767, 10, 0, OdbcType.NChar);
        private readonly SADBTypeEntity _numeric = new SADBTypeEntity("numeric", typeof(decimal), 18, 127, 5, 80, OdbcType.Decimal);
        private readonly SADBTypeEntity _nvarchar = new SADBTypeEntity("nvarchar", typeof(string), -1, 32767, 10, 0, OdbcType.NVarChar);
        private readonly SADBTypeEntity _real = new SADBTypeEntity("real", typeof(float), -1, -1, 0, 80, OdbcType.Real);
        private readonly SADBTypeEntity _smallInt = new SADBTypeEntity("smallint", typeof(short), -1, -1, 0, 80, OdbcType.SmallInt);
        private readonly SADBTypeEntity _smallMoney = new SADBTypeEntity("smallmoney", typeof(decimal), -1, -1, 0, 80, OdbcType.Decimal);
        /// <summary>
        /// Reachable through TimeSpan and DBTypeEntrys, but a name lookup of 'time' returns _char
        /// instead, because _exDbTypeMappings is checked first.
        /// </summary>
        private readonly SADBTypeEntity _time = new SADBTypeEntity("time", typeof(TimeSpan), -1, -1, 0, 80, OdbcType.Time);
        /// <summary>
        /// _timestamp and _datetime share their settings; only _timestamp is listed in
        /// DBTypeEntrys, while _datetime is found by name through _exDbTypeMappings.
        /// </summary>
        private readonly SADBTypeEntity _timestamp = new SADBTypeEntity("timestamp", typeof(DateTime), -1, -1, 0, 64, OdbcType.DateTime);
        private readonly SADBTypeEntity _datetime = new SADBTypeEntity("datetime", typeof(DateTime), -1, -1, 0, 64, OdbcType.DateTime);
        /// <summary>
        /// Carried as CLR string and bound as VarChar rather than as a date-time type.
        /// </summary>
        private readonly SADBTypeEntity _timestampwithtz = new SADBTypeEntity("timestamp with time zone", typeof(string), -1, -1, 10, 0, OdbcType.VarChar);
        private readonly SADBTypeEntity _tinyInt = new SADBTypeEntity("tinyint", typeof(byte), -1, -1, 0, 80, OdbcType.TinyInt);
        private readonly SADBTypeEntity _uniqueidentifier = new SADBTypeEntity("uniqueidentifier", typeof(Guid), -1, -1, 0, 78, OdbcType.UniqueIdentifier);
        /// <summary>
        /// Each unsigned type binds to a wider signed ODBC type: unsigned smallint as Int, unsigned
        /// int as BigInt (4294967295 fits a long), and unsigned bigint as Decimal, since the ulong
        /// maximum exceeds the long maximum.
        /// </summary>
        private readonly SADBTypeEntity _unsignedBigint = new SADBTypeEntity("unsigned bigint", typeof(ulong), -1, -1, 0, 80, OdbcType.Decimal);
        private readonly SADBTypeEntity _unsignedInt = new SADBTypeEntity("unsigned int", typeof(uint), -1, -1, 0, 80, OdbcType.BigInt);
        private readonly SADBTypeEntity _unsignedSmallint = new SADBTypeEntity("unsigned smallint", typeof(ushort), -1, -1, 0, 80, OdbcType.Int);
        private readonly SADBTypeEntity _varbinary = new SADBTypeEntity("varbinary", typeof(byte[]), -1, 32767, 50, 0, OdbcType.VarBinary);
        private readonly SADBTypeEntity _varchar = new SADBTypeEntity("varchar", typeof(string), -1, 32767, 10, 0, OdbcType.VarChar);
        private readonly SADBTypeEntity _xml = new SADBTypeEntity("xml", typeof(string), -1, -1, 0, 0, OdbcType.VarChar);
        /// <summary>
        /// No ODBC type, so ConfigParameter leaves parameters of this type as the base created
        /// them.
        /// </summary>
        private readonly SADBTypeEntity _stgeometry = new SADBTypeEntity("st_geometry", typeof(Object), -1, -1, 0, 0, null);

        private readonly IDictionary<string, DBTypeEntity> _dbTypeMappings;
        private readonly IDictionary<string, DBTypeEntity> _exDbTypeMappings;
        private readonly IDictionary<Type, DBTypeEntity> _clrTypeMappings;

        public SADBTypeEntityCollection()
        {
            // Keyed by each entity's Name; a repeated name would make the collection initializer
            // throw ArgumentException at construction. _int and _datetime are absent, so
            // DBTypeEntrys never returns them; the 33 entries here are exactly what it lists.
            _dbTypeMappings = new Dictionary<string, DBTypeEntity>
            {
                {_bigInt.Name, _bigInt},
                {_binary.Name, _binary},
                {_bit.Name, _bit},
                {_char.Name, _char},
                {_date.Name, _date},
                {_decimal.Name, _decimal},
                {_double.Name, _double},
                {_float.Name, _float},
                {_integer.Name, _integer},
                {_longBinary.Name, _longBinary},
                {_longNvarchar.Name, _longNvarchar},
                {_longvarbit.Name, _longvarbit},
                {_longVarchar.Name, _longVarchar},
                {_money.Name, _money},
                {_nchar.Name, _nchar},
                {_numeric.Name, _numeric},
                {_nvarchar.Name, _nvarchar},
                {_real.Name, _real},
                {_smallInt.Name, _smallInt},
                {_smallMoney.Name, _smallMoney},
                {_stgeometry.Name, _stgeometry},
                {_time.Name, _time},
                {_timestamp.Name, _timestamp},
                {_timestampwithtz.Name, _timestampwithtz},
                {_tinyInt.Name, _tinyInt},
                {_uniqueidentifier.Name, _uniqueidentifier},
                {_unsignedBigint.Name, _unsignedBigint},
                {_unsignedInt.Name, _unsignedInt},
                {_unsignedSmallint.Name, _unsignedSmallint},
                {_varbinary.Name, _varbinary},
                {_varbit.Name, _varbit},
                {_varchar.Name, _varchar},
                {_xml.Name, _xml}
            };


            // Checked before _dbTypeMappings in Find(string): 'time' resolves to the char entity,
            // while 'int' and 'datetime' add names the main table lacks.
            _exDbTypeMappings = new Dictionary<string, DBTypeEntity>
            {
                { _time.Name, _char },
                { _int.Name, _int },
                { _datetime.Name,_datetime}
            };


            // Default database type per CLR type: char and string both map to char, double to the
            // 'float' entity, and both DateTime and DateTimeOffset to timestamp. byte[] is handled
            // separately in Find(Type).
            _clrTypeMappings = new Dictionary<Type, DBTypeEntity>
            {
                {typeof(int), _integer},
                {typeof(long), _bigInt},
                {typeof(DateTime), _timestamp},
                {typeof(Guid), _uniqueidentifier},
                {typeof(bool), _bit},
                {typeof(byte), _tinyInt},
                {typeof(double), _float},
                {typeof(DateTimeOffset), _timestamp},
                {typeof(short), _smallInt},
                {typeof(float), _real},
                {typeof(decimal), _decimal},
                {typeof(TimeSpan), _time},
                {typeof(char), _char},
                {typeof(string), _char},
                {typeof(ulong), _unsignedBigint},
                {typeof(uint), _unsignedInt},
                {typeof(ushort), _unsignedSmallint}
            };
        }

        public override IReadOnlyList<DBTypeEntity> DBTypeEntrys
        {
            get
            {
                // A new list is built on each call, so callers cannot change the dictionaries
                // through it.
                return _dbTypeMappings.Values.ToList();
            }
        }

        public override DBTypeEntity Find(string typeName)
        {
            // Null, empty or whitespace names skip the lookups and get varchar.
            if (!string.IsNullOrWhiteSpace(typeName))
            {
                DBTypeEntity entity;
                // Keys use the default case-sensitive string comparison: 'int' finds _int, but
                // 'INT' or 'Integer' falls through to varchar.
                if (_exDbTypeMappings.TryGetValue(typeName, out entity) || _dbTypeMappings.TryGetValue(typeName, out entity))
                {
                    return entity;
                }
            }

            return _varchar;
        }

        public override DBTypeEntity Find(Type clrType)
        {
            DBTypeEntity entity;
            // A null type skips the dictionary, since TryGetValue throws on a null key.
            if (clrType != null && _clrTypeMappings.TryGetValue(clrType, out entity))
            {
                return entity;
            }

            // byte[] is not in _clrTypeMappings and maps to binary here; any other unmapped type,
            // such as sbyte or object, gets varchar.
            if (clrType == typeof(byte[]))
            {
                return _binary;
            }

            return _varchar;
        }
    }
}
