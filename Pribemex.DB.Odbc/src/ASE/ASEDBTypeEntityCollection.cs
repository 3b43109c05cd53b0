/*
 * Maps Sybase ASE type names and CLR types to type entities that carry length and scale limits and
 * the OdbcType used when binding. The constructor builds three lookup tables from the entity
 * fields. The first is a case-insensitive name table whose values become DBTypeEntrys. The second
 * is keyed by CLR type. The third is another case-insensitive name table for extra names that
 * resolve but are not listed. Both Find overloads consult these tables and fall back to the
 * varchar entity when nothing matches, so callers always get an entity rather than null.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.ASE
{
	/// <summary>
	/// Entities are instance fields, so each collection builds and holds its own objects; no static
	/// state is shared between collections.
	/// </summary>
	internal class ASEDBTypeEntityCollection : DBTypeEntityCollection
	{

		/// <summary>
		/// Keyed by exact Type, so a nullable type such as int? does not match typeof(int) and
		/// falls through to the later checks in Find(Type).
		/// </summary>
		private readonly IDictionary<Type, DBTypeEntity> _clrTypeMappings;

		private readonly IDictionary<string, DBTypeEntity> _dbTypeMappings;

		/// <summary>
		/// Names here resolve through Find(string) but are kept out of DBTypeEntrys, which is built
		/// only from _dbTypeMappings.
		/// </summary>
		private readonly IDictionary<string, DBTypeEntity> _exDbTypeMappings;

		/// <summary>
		/// Constructor arguments in order are name, CLR type, max scale, max length, default
		/// length, bind length and OdbcType; most numeric and date entries pass -1 for both max
		/// scale and max length, and 80 as bind length.
		/// </summary>
		private readonly ASEDBTypeEntity _bigInt = new ASEDBTypeEntity("bigint", typeof(long), -1, -1, 0, 80, OdbcType.BigInt);
		private readonly ASEDBTypeEntity _bigintIdentity = new ASEDBTypeEntity("bigint identity", typeof(long), -1, -1, 0, 80, OdbcType.BigInt);
		/// <summary>
		/// Smallmoney binds as OdbcType.Double even though its CLR type is decimal; decimal,
		/// numeric and money bind as OdbcType.Decimal.
		/// </summary>
		private readonly ASEDBTypeEntity _decimal = new ASEDBTypeEntity("decimal", typeof(decimal), 38, 38, 18, 80, OdbcType.Decimal);
		/// <summary>
		/// Both float and real use CLR float yet set the parameter's OdbcType to Double rather than
		/// Real.
		/// </summary>
		private readonly ASEDBTypeEntity _float = new ASEDBTypeEntity("float", typeof(float), -1, -1, 0, 80, OdbcType.Double);
		private readonly ASEDBTypeEntity _doublePrecision = new ASEDBTypeEntity("double precision", typeof(double), -1, -1, 0, 80, OdbcType.Double);
		private readonly ASEDBTypeEntity _integer = new ASEDBTypeEntity("integer", typeof(int), -1, -1, 0, 80, OdbcType.Int);
		private readonly ASEDBTypeEntity _int = new ASEDBTypeEntity("int", typeof(int), -1, -1, 0, 80, OdbcType.Int);
		private readonly ASEDBTypeEntity _intIdentity = new ASEDBTypeEntity("int identity", typeof(int), -1, -1, 0, 80, OdbcType.Int);
		private readonly ASEDBTypeEntity _money = new ASEDBTypeEntity("money", typeof(decimal), -1, -1, 0, 80, OdbcType.Decimal);
		private readonly ASEDBTypeEntity _real = new ASEDBTypeEntity("real", typeof(float), -1, -1, 0, 80, OdbcType.Double);
		private readonly ASEDBTypeEntity _smallInt = new ASEDBTypeEntity("smallint", typeof(short), -1, -1, 0, 80, OdbcType.SmallInt);
		private readonly ASEDBTypeEntity _smallIntIdentity = new ASEDBTypeEntity("smallint identity", typeof(short), -1, -1, 0, 80, OdbcType.SmallInt);
		private readonly ASEDBTypeEntity _smallmoney = new ASEDBTypeEntity("smallmoney", typeof(decimal), -1, -1, 0, 80, OdbcType.Double);
		private readonly ASEDBTypeEntity _tinyInt = new ASEDBTypeEntity("tinyint", typeof(byte), -1, -1, 0, 80, OdbcType.TinyInt);
		private readonly ASEDBTypeEntity _tinyIntIdentity = new ASEDBTypeEntity("tinyint identity", typeof(byte), -1, -1, 0, 80, OdbcType.TinyInt);
		private readonly ASEDBTypeEntity _numeric = new ASEDBTypeEntity("numeric", typeof(decimal), 38, 38, 18, 80, OdbcType.Decimal);
		/// <summary>
		/// Unlike numeric, the identity variant passes -1 as max scale while keeping 38 as max
		/// length and 18 as default length; its name includes the parentheses, and that exact text,
		/// ignoring case, is the key Find(string) expects.
		/// </summary>
		private readonly ASEDBTypeEntity _numericIdentity = new ASEDBTypeEntity("numeric() identity", typeof(decimal), -1, 38, 18, 80, OdbcType.Decimal);
		private readonly ASEDBTypeEntity _unsignedBigint = new ASEDBTypeEntity("unsigned bigint", typeof(ulong), -1, -1, 0, 80, OdbcType.BigInt);
		/// <summary>
		/// CLR uint binds as OdbcType.BigInt rather than Int, the signed type wide enough for every
		/// uint value.
		/// </summary>
		private readonly ASEDBTypeEntity _unsignedInt = new ASEDBTypeEntity("unsigned int", typeof(uint), -1, -1, 0, 80, OdbcType.BigInt);
		/// <summary>
		/// Both unsigned smallint entries use CLR type ushort but bind as OdbcType.Int.
		/// </summary>
		private readonly ASEDBTypeEntity _unsignedSmallint = new ASEDBTypeEntity("unsigned smallint", typeof(ushort), -1, -1, 0, 80, OdbcType.Int);

		//no described but return value:Ubigint,Uint,Usmallint
		private readonly ASEDBTypeEntity _ubigint = new ASEDBTypeEntity("ubigint", typeof(ulong), -1, -1, 0, 80, OdbcType.BigInt);
		private readonly ASEDBTypeEntity _uint = new ASEDBTypeEntity("uint", typeof(uint), -1, -1, 0, 80, OdbcType.BigInt);
		private readonly ASEDBTypeEntity _usmallint = new ASEDBTypeEntity("usmallint", typeof(ushort), -1, -1, 0, 80, OdbcType.Int);

		/// <summary>
		/// Character and binary entries pass 0 as bind length; the bounded ones take 16294 as max
		/// length and 10 as default length, while text, unitext, image, long varchar and long
		/// binary pass -1 and 0, and long nvarchar keeps the bounded values.
		/// </summary>
		private readonly ASEDBTypeEntity _char = new ASEDBTypeEntity("char", typeof(string), -1, 16294, 10, 0, OdbcType.Char);
		private readonly ASEDBTypeEntity _unichar = new ASEDBTypeEntity("unichar", typeof(string), -1, 16294, 10, 0, OdbcType.NChar);
		private readonly ASEDBTypeEntity _nchar = new ASEDBTypeEntity("nchar", typeof(string), -1, 16294, 10, 0, OdbcType.NChar);
		private readonly ASEDBTypeEntity _longVarchar = new ASEDBTypeEntity("long varchar", typeof(string), -1, -1, 0, 0, OdbcType.VarChar);
		private readonly ASEDBTypeEntity _nvarchar = new ASEDBTypeEntity("nvarchar", typeof(string), -1, 16294, 10, 0, OdbcType.NVarChar);
		private readonly ASEDBTypeEntity _varchar = new ASEDBTypeEntity("varchar", typeof(string), -1, 16294, 10, 0, OdbcType.VarChar);
		private readonly ASEDBTypeEntity _longnvarchar = new ASEDBTypeEntity("long nvarchar", typeof(string), -1, 16294, 10, 0, OdbcType.NVarChar);
		private readonly ASEDBTypeEntity _univarchar = new ASEDBTypeEntity("univarchar", typeof(string), -1, 16294, 10, 0, OdbcType.NVarChar);
		private readonly ASEDBTypeEntity _text = new ASEDBTypeEntity("text", typeof(string), -1, -1, 0, 0, OdbcType.Text);
		private readonly ASEDBTypeEntity _unitext = new ASEDBTypeEntity("unitext", typeof(string), -1, -1, 0, 0, OdbcType.NText);
		private readonly ASEDBTypeEntity _varbinary = new ASEDBTypeEntity("varbinary", typeof(byte[]), -1, 16294, 10, 0, OdbcType.Binary);
		private readonly ASEDBTypeEntity _binary = new ASEDBTypeEntity("binary", typeof(byte[]), -1, 16294, 10, 0, OdbcType.Binary);
		private readonly ASEDBTypeEntity _longBinary = new ASEDBTypeEntity("long binary", typeof(byte[]), -1, -1, 0, 0, OdbcType.Binary);
		private readonly ASEDBTypeEntity _image = new ASEDBTypeEntity("image", typeof(byte[]), -1, -1, 0, 0, OdbcType.Binary);
		/// <summary>
		/// bigdatetime has bind length 0 like the character types, whereas the other date and time
		/// entries use 80 and timestamp uses 64.
		/// </summary>
		private readonly ASEDBTypeEntity _bigDatetime = new ASEDBTypeEntity("bigdatetime", typeof(DateTime), -1, -1, 0, 0, OdbcType.DateTime);
		private readonly ASEDBTypeEntity _date = new ASEDBTypeEntity("date", typeof(DateTime), -1, -1, 0, 80, OdbcType.Date);
		private readonly ASEDBTypeEntity _dateTime = new ASEDBTypeEntity("datetime", typeof(DateTime), -1, -1, 0, 80, OdbcType.DateTime);
		private readonly ASEDBTypeEntity _time = new ASEDBTypeEntity("time", typeof(TimeSpan), -1, -1, 0, 80, OdbcType.Time);
		private readonly ASEDBTypeEntity _bigTime = new ASEDBTypeEntity("bigtime", typeof(TimeSpan), -1, -1, 0, 80, OdbcType.Time);
		private readonly ASEDBTypeEntity _timestamp = new ASEDBTypeEntity("timestamp", typeof(DateTime), -1, -1, 0, 64, OdbcType.DateTime);
		private readonly ASEDBTypeEntity _smallDateTime = new ASEDBTypeEntity("smalldatetime", typeof(DateTime), -1, -1, 0, 80, OdbcType.DateTime);
		/// <summary>
		/// datetimeoffset and uniqueidentifier are absent from _dbTypeMappings, so they never
		/// appear in DBTypeEntrys; they are reached through Find(Type) with DateTimeOffset or Guid,
		/// or by name through _exDbTypeMappings.
		/// </summary>
		private readonly ASEDBTypeEntity _datetimeoffset = new ASEDBTypeEntity("datetimeoffset", typeof(DateTimeOffset), -1, -1, 0, 80, OdbcType.DateTime);
		private readonly ASEDBTypeEntity _bit = new ASEDBTypeEntity("bit", typeof(bool), -1, -1, 0, 80, OdbcType.Bit);
		private readonly ASEDBTypeEntity _uniqueidentifier = new ASEDBTypeEntity("uniqueidentifier", typeof(Guid), -1, -1, 0, 78, OdbcType.UniqueIdentifier);

		public ASEDBTypeEntityCollection()
		{
			// Collection initializers call Add, so two entries whose names match ignoring case
			// would throw ArgumentException and fail construction.
			_dbTypeMappings = new Dictionary<string, DBTypeEntity>(StringComparer.OrdinalIgnoreCase)
			{
				{_bigDatetime.Name,_bigDatetime},
				{_bigInt.Name,_bigInt},
				{_bigintIdentity.Name,_bigintIdentity},
				{_bigTime.Name,_bigTime},
				{_binary.Name,_binary},
				{_bit.Name,_bit},
				{_char.Name,_char},
				{_date.Name,_date},
				{_dateTime.Name,_dateTime},
				{_decimal.Name,_decimal},
				{_doublePrecision.Name,_doublePrecision},
				{_float.Name,_float},
				{_image.Name,_image},
				{_int.Name,_int},
				{_intIdentity.Name,_intIdentity},
				{_money.Name,_money},
				{_nchar.Name,_nchar},
				{_numeric.Name,_numeric},
				{_numericIdentity.Name,_numericIdentity},
				{_nvarchar.Name,_nvarchar},
				{_real.Name,_real},
				{_smallDateTime.Name,_smallDateTime},
				{_smallInt.Name,_smallInt},
				{_smallIntIdentity.Name,_smallIntIdentity},
				{_smallmoney.Name,_smallmoney},
				{_text.Name,_text},
				{_time.Name,_time},
				{_timestamp.Name,_timestamp},
				{_tinyInt.Name,_tinyInt},
				{_tinyIntIdentity.Name,_tinyIntIdentity},
				{_unichar.Name,_unichar},
				{_unitext.Name,_unitext},
				{_univarchar.Name,_univarchar},
				{_unsignedBigint.Name,_unsignedBigint},
				{_unsignedInt.Name,_unsignedInt},
				{_unsignedSmallint.Name,_unsignedSmallint},
				{_varbinary.Name,_varbinary},
				{_varchar.Name,_varchar}
			};

			// Only one entity per CLR type can be chosen here: int picks int over integer and int
			// identity, decimal picks decimal over numeric, money and smallmoney, and TimeSpan
			// picks time over bigtime. string and byte[] are not keys; Find(Type) handles them
			// after the lookup.
			_clrTypeMappings = new Dictionary<Type, DBTypeEntity>
			{
				{typeof(int),_int},
				{typeof(long),_bigInt},
				{typeof(DateTime),_dateTime},
				{typeof(Guid),_uniqueidentifier},
				{typeof(bool),_bit},
				{typeof(byte),_tinyInt},
				{typeof(double),_doublePrecision},
				{typeof(float),_float},
				{typeof(DateTimeOffset),_datetimeoffset},
				{typeof(short),_smallInt},
				{typeof(decimal),_decimal},
				{typeof(TimeSpan),_time},
				{typeof(char),_char},
				{typeof(ulong),_unsignedBigint},
				{typeof(uint),_unsignedInt},
				{typeof(ushort),_unsignedSmallint},
			};
			_exDbTypeMappings = new Dictionary<string, DBTypeEntity>(StringComparer.OrdinalIgnoreCase)
			{
				{_integer.Name,_integer},
				{_longVarchar.Name,_longVarchar},
				{_uniqueidentifier.Name,_uniqueidentifier},
				{_longnvarchar.Name,_longnvarchar},
				{_datetimeoffset.Name,_datetimeoffset},
				{_longBinary.Name,_longBinary},

				{_ubigint.Name,_ubigint},
				{_uint.Name,_uint},
				{_usmallint.Name,_usmallint},
			};
			// DBTypeEntrys is a copy taken once, after all tables are filled, holding the 38
			// entities of _dbTypeMappings.
			DBTypeEntrys = new List<DBTypeEntity>(_dbTypeMappings.Values);
		}

		public override IReadOnlyList<DBTypeEntity> DBTypeEntrys { get; }

		/// <summary>
		/// Blank or whitespace names skip the lookups. Any other name is tried against
		/// _dbTypeMappings and then _exDbTypeMappings, ignoring case but without trimming, so "Int"
		/// finds int while " int" or "varchar(20)" falls through to the varchar entity.
		/// </summary>
		public override DBTypeEntity Find(string typeName)
		{
			if (!string.IsNullOrWhiteSpace(typeName)
			&& (_dbTypeMappings.TryGetValue(typeName, out var found)
			|| _exDbTypeMappings.TryGetValue(typeName, out found)))
			{
				return found;
			}

			return _varchar;
		}

		/// <summary>
		/// Example: typeof(ulong) returns unsigned bigint from the table, typeof(byte[]) misses the
		/// table and returns binary, and typeof(string), typeof(int?) or null all return varchar.
		/// </summary>
		public override DBTypeEntity Find(Type clrType)
		{
			if (clrType != null && _clrTypeMappings.TryGetValue(clrType, out var found))
			{
				return found;
			}
			if (clrType == typeof(byte[]))
			{
				return _binary;
			}

			return _varchar;
		}
	}
}
