/*
 * Maps SQL Server column type names and CLR types to MSDBTypeEntity descriptors. Each supported
 * type is one readonly entity field. The constructor indexes those fields twice: by entity name in
 * _dbTypeMappings and by CLR type in _clrTypeMappings. The two Find overloads read from these
 * dictionaries. Both lookups fall back to the varchar entity instead of returning null or
 * throwing, so callers always receive an entity. The instance uses its IDBParam only to choose how
 * strings bind, and the static IsNotInWhere needs no instance at all.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Pribemex.DB.SQLServer
{
    internal class MSDBTypeEntityCollection : DBTypeEntityCollection
	{
		/// <summary>
		/// The entity fields below and the static IsNotInWhere share these names, so the
		/// where-clause check matches exactly the strings registered as entity names.
		/// </summary>
		private static readonly string _xmlName = "xml";
		private static readonly string _textName = "text";
		private static readonly string _ntextName = "ntext";
		/// <summary>
		/// Find(Type) reads these parameter settings on each string lookup, and the "NCharBind"
		/// value picks varchar or nvarchar.
		/// </summary>
		private readonly IDBParam _dBParm;
		/// <summary>
		/// Keyed by entity name with the default case-sensitive string comparer, so "int" is found
		/// but "INT" is not.
		/// </summary>
		private readonly IDictionary<string, DBTypeEntity> _dbTypeMappings;
		/// <summary>
		/// Keyed by CLR type after Find(Type) has unwrapped Nullable, so Nullable&lt;T&gt; never
		/// needs its own entry.
		/// </summary>
		private readonly IDictionary<Type, DBTypeEntity> _clrTypeMappings;

		/// <summary>
		/// Each entity is created once per collection instance. Both dictionaries hold the same
		/// objects, so a name lookup and a type lookup can return the identical instance.
		/// </summary>
		private readonly DBTypeEntity _bigInt = new MSDBTypeEntity("bigint", typeof(long), -1, -1, 0, 80, SqlDbType.BigInt);
		private readonly DBTypeEntity _decimal = new MSDBTypeEntity("decimal", typeof(decimal), 38, 38, 5, 80, SqlDbType.Decimal);
		private readonly DBTypeEntity _decimalIdentity = new MSDBTypeEntity("decimal() identity", typeof(decimal), -1, 38, 5, 80, SqlDbType.Decimal);
		private readonly DBTypeEntity _float = new MSDBTypeEntity("float", typeof(double), -1, -1, 0, 80, SqlDbType.Float);
		private readonly DBTypeEntity _int = new MSDBTypeEntity("int", typeof(int), -1, -1, 0, 80, SqlDbType.Int);
		private readonly DBTypeEntity _intIdentity = new MSDBTypeEntity("int identity", typeof(uint), -1, -1, 0, 80, SqlDbType.Int);
		private readonly DBTypeEntity _money = new MSDBTypeEntity("money", typeof(decimal), -1, -1, 0, 80, SqlDbType.Money);
		private readonly DBTypeEntity _numeric = new MSDBTypeEntity("numeric", typeof(decimal), 38, 38, 5, 80, SqlDbType.Decimal);
		private readonly DBTypeEntity _numericIdentity = new MSDBTypeEntity("numeric() identity", typeof(decimal), -1, 38, 5, 80, SqlDbType.Decimal);
		private readonly DBTypeEntity _smallInt = new MSDBTypeEntity("smallint", typeof(short), -1, -1, 0, 80, SqlDbType.SmallInt);
		private readonly DBTypeEntity _smallIntIdentity = new MSDBTypeEntity("smallint identity", typeof(ushort), -1, -1, 0, 80, SqlDbType.SmallInt);
		private readonly DBTypeEntity _smallMoney = new MSDBTypeEntity("smallmoney", typeof(decimal), -1, -1, 0, 80, SqlDbType.SmallMoney);
		private readonly DBTypeEntity _bigIntIdentity = new MSDBTypeEntity("bigint identity", typeof(ulong), -1, -1, 0, 80, SqlDbType.BigInt);
		private readonly DBTypeEntity _real = new MSDBTypeEntity("real", typeof(float), -1, -1, 0, 80, SqlDbType.Real);
		private readonly DBTypeEntity _tinyInt = new MSDBTypeEntity("tinyint", typeof(byte), -1, -1, 0, 80, SqlDbType.TinyInt);
		private readonly DBTypeEntity _tinyIntIdentity = new MSDBTypeEntity("tinyint identity", typeof(byte), -1, -1, 0, 80, SqlDbType.TinyInt);
		private readonly DBTypeEntity _date = new MSDBTypeEntity("date", typeof(DateTime), -1, -1, 0, 80, SqlDbType.Date);
		private readonly DBTypeEntity _datetime = new MSDBTypeEntity("datetime", typeof(DateTime), -1, -1, 0, 80, SqlDbType.DateTime);
		private readonly DBTypeEntity _datetime2 = new MSDBTypeEntity("datetime2", typeof(DateTime), 7, -1, 0, 80, SqlDbType.DateTime2);
		private readonly DBTypeEntity _smallDatetime = new MSDBTypeEntity("smalldatetime", typeof(DateTime), -1, -1, 0, 80, SqlDbType.SmallDateTime);
		private readonly DBTypeEntity _time = new MSDBTypeEntity("time", typeof(TimeSpan), 7, -1, 0, 80, SqlDbType.Time);
		private readonly DBTypeEntity _timestamp = new MSDBTypeEntity("timestamp", typeof(DateTime), -1, -1, 0, 64, SqlDbType.Timestamp);
		private readonly DBTypeEntity _timeoffset = new MSDBTypeEntity("datetimeoffset", typeof(DateTimeOffset), 7, -1, 0, 64, SqlDbType.DateTimeOffset);
		/// <summary>
		/// Only the DateTime key in _clrTypeMappings reaches this entity. It is not registered by
		/// name, so Find(string) cannot return it and DBTypeEntrys does not list it.
		/// </summary>
		private readonly DBTypeEntity _internalDatettime = new MSDBTypeEntity("internaldatetime_", typeof(DateTime), -1, -1, 0, 64, SqlDbType.Timestamp);
		private readonly DBTypeEntity _char = new MSDBTypeEntity("char", typeof(string), -1, 8000, 10, 0, SqlDbType.Char);
		private readonly DBTypeEntity _nchar = new MSDBTypeEntity("nchar", typeof(string), -1, 4000, 10, 0, SqlDbType.NChar);
		private readonly DBTypeEntity _ntext = new MSDBTypeEntity(_ntextName, typeof(string), -1, -1, 0, 0, SqlDbType.NText);
		private readonly DBTypeEntity _nvarchar = new MSDBTypeEntity("nvarchar", typeof(string), -1, 4000, 10, 0, SqlDbType.NVarChar);
		private readonly DBTypeEntity _nvarcharMax = new MSDBTypeEntity("nvarchar(max)", typeof(string), -1, -1, 0, 0, SqlDbType.NVarChar);
		private readonly DBTypeEntity _text = new MSDBTypeEntity(_textName, typeof(string), -1, -1, 0, 0, SqlDbType.Text);
		private readonly DBTypeEntity _sysName = new MSDBTypeEntity("sysname", typeof(string), -1, -1, 0, 0, SqlDbType.VarChar);
		private readonly DBTypeEntity _varchar = new MSDBTypeEntity("varchar", typeof(string), -1, 8000, 10, 0, SqlDbType.VarChar);
		private readonly DBTypeEntity _varcharMax = new MSDBTypeEntity("varchar(max)", typeof(string), -1, -1, 0, 0, SqlDbType.VarChar);
		private readonly DBTypeEntity _xml = new MSDBTypeEntity(_xmlName, typeof(string), -1, -1, 0, 0, SqlDbType.Xml);

		private readonly DBTypeEntity _binary = new MSDBTypeEntity("binary", typeof(byte[]), -1, 8000, 20, 0, SqlDbType.Binary);
		private readonly DBTypeEntity _geography = new MSDBTypeEntity("geography", typeof(byte[]), -1, -1, 0, 0, SqlDbType.Binary);
		private readonly DBTypeEntity _geometry = new MSDBTypeEntity("geometry", typeof(byte[]), -1, -1, 0, 0, SqlDbType.Binary);
		private readonly DBTypeEntity _hierachyid = new MSDBTypeEntity("hierarchyid", typeof(byte[]), -1, -1, 0, 0, SqlDbType.Binary);
		private readonly DBTypeEntity _image = new MSDBTypeEntity("image", typeof(byte[]), -1, -1, 0, 0, SqlDbType.Image);
		private readonly DBTypeEntity _varbinary = new MSDBTypeEntity("varbinary", typeof(byte[]), -1, 8000, 20, 0, SqlDbType.VarBinary);
		private readonly DBTypeEntity _varbinaryMax = new MSDBTypeEntity("varbinary(max)", typeof(byte[]), -1, -1, 0, 0, SqlDbType.VarBinary);

		private readonly DBTypeEntity _bit = new MSDBTypeEntity("bit", typeof(bool), -1, -1, 0, 80, SqlDbType.Bit);
		private readonly DBTypeEntity _sqlVariant = new MSDBTypeEntity("sql_variant", typeof(object), -1, -1, 0, 0, SqlDbType.Variant);
		private readonly DBTypeEntity _uniqueidentifier = new MSDBTypeEntity("uniqueidentifier", typeof(Guid), -1, -1, 0, 78, SqlDbType.UniqueIdentifier);
		
		/// <summary>
		/// Builds a new list from the name dictionary on every read. Callers cannot change the
		/// mappings through it, but each access allocates.
		/// </summary>
		public override IReadOnlyList<DBTypeEntity> DBTypeEntrys =>_dbTypeMappings.Values.ToList();
		public MSDBTypeEntityCollection(IDBParam dBParam)
		{
			_dBParm = dBParam;
			// Every name must be distinct, because the collection initializer calls Add, which
			// throws ArgumentException on a repeated key.
			_dbTypeMappings = new Dictionary<string, DBTypeEntity>() { 
				{ _bigInt.Name, _bigInt } ,
				{ _bigIntIdentity.Name, _bigIntIdentity} ,
				{ _binary.Name, _binary} ,
				{ _bit.Name, _bit} ,
				{ _char.Name, _char} ,
				{ _date.Name, _date} ,
				{ _datetime.Name, _datetime} ,
				{ _datetime2.Name, _datetime2} ,
				{ _timeoffset.Name, _timeoffset} ,
				{ _decimal.Name, _decimal} ,
				{ _decimalIdentity.Name, _decimalIdentity} ,
				{ _float.Name, _float} ,
				{ _geography.Name, _geography} ,
				{ _geometry.Name, _geometry} ,
				{ _hierachyid.Name, _hierachyid} ,
				{ _image.Name, _image} ,
				{ _int.Name, _int} ,
				{ _intIdentity.Name, _intIdentity} ,
				{ _money.Name, _money} ,
				{ _nchar.Name, _nchar} ,
				{ _numeric.Name, _numeric} ,
				{ _numericIdentity.Name, _numericIdentity} ,
				{ _ntext.Name, _ntext} ,
				{ _nvarchar.Name, _nvarchar} ,
				{ _nvarcharMax.Name, _nvarcharMax} ,
				{ _real.Name, _real} ,
				{ _smallDatetime.Name, _smallDatetime} ,
				{ _smallInt.Name, _smallInt} ,
				{ _smallIntIdentity.Name, _smallIntIdentity} ,
				{ _smallMoney.Name, _smallMoney} ,
				{ _sysName.Name, _sysName} ,
				{ _sqlVariant.Name, _sqlVariant} ,
				{ _text.Name, _text} ,
				{ _time.Name, _time} ,
				{ _timestamp.Name, _timestamp} ,
				{ _tinyInt.Name, _tinyInt} ,
				{ _tinyIntIdentity.Name, _tinyIntIdentity} ,
				{ _uniqueidentifier.Name, _uniqueidentifier} ,
				{ _varbinary.Name, _varbinary} ,
				{ _varbinaryMax.Name, _varbinaryMax} ,
				{ _varchar.Name, _varchar} ,
				{ _varcharMax.Name, _varcharMax} ,
				{ _xml.Name, _xml} ,
			};
			// DateTimeOffset maps to the datetimeoffset entry. string is
			// listed here, but Find(Type) handles string earlier, so this mapping is never reached
			// for it.
			_clrTypeMappings = new Dictionary<Type, DBTypeEntity>()
			{
				{typeof(int),_int},
				{typeof(long),_bigInt},
				{typeof(DateTime),_internalDatettime},
				{typeof(Guid),_uniqueidentifier},
				{typeof(bool),_bit},
				{typeof(byte),_tinyInt},
				{typeof(double),_float},
				{typeof(DateTimeOffset),_timeoffset},
				{typeof(short), _smallInt},
				{typeof(float),_real},
				{typeof(decimal), _decimal},
				{typeof(TimeSpan), _time},
				{typeof(char),_char},
				{typeof(object),_sqlVariant},
				{typeof(string),_char},
				{typeof(ulong), _bigIntIdentity},
				{typeof(uint), _intIdentity},
				{typeof(ushort), _smallIntIdentity},
			};
		}

		public override DBTypeEntity Find(string typeName)
		{
			// A qualified name is reduced to its last dot-separated part, so "sys.nvarchar"
			// becomes "nvarchar". A null name leaves names null and skips this trimming.
			var names= typeName?.Split('.');
			if (names != null && names.Length > 1)
			{
				typeName = names[names.Length-1];
			}
			// The match is exact, so a name with a length suffix such as "varchar(50)" is not
			// found. The literal keys "varchar(max)" and "nvarchar(max)" are found.
			if(!string.IsNullOrWhiteSpace(typeName) && _dbTypeMappings.TryGetValue(typeName, out var entity))
			{
				return entity;
			}
			// Unknown, blank or null names fall back to varchar rather than failing.
			return _varchar;
		}

		/// <summary>
		/// For example, typeof(int?) unwraps to int and returns the int entity, and typeof(ulong)
		/// returns the bigint identity entity.
		/// </summary>
		public override DBTypeEntity Find(Type clrType)
		{
			// A null type skips every branch and gets the varchar fallback.
			if(clrType!=null)
			{
				//取类型的本质类型，比如Nullable<Object> 类型，返回 Object 类型
				clrType=Nullable.GetUnderlyingType(clrType)??clrType;

				// Only an explicit false for "NCharBind" gives varchar. A missing setting or true
				// gives nvarchar.
				if (clrType==typeof(string))
				{
					//判断参数绑定类型，如果参数绑定需要非 Unicode 类型，则返回 varchar
					if (_dBParm.TryGetValue("NCharBind", out bool isNcharBind) && !isNcharBind)
					{
						return _varchar;
					}
					else
					{
						return _nvarchar;	
					}
				}
				else if(_clrTypeMappings.TryGetValue(clrType,out var entry))
				{
					return entry;
				}else if(clrType==typeof(byte[]))
				{
					return _varbinaryMax;
				}
			}
			// Reached for null and for any type with no entry, such as sbyte or char[].
			return _varchar;
		}

		/// <summary>
		/// 判断类型是否不能出现在 where 子句中
		/// 规则如下（暂时实现是不含部分类似的自定义类型）
		/// 数据源 字段类型是xml、text、ntext 不能作为where条件字段
		/// </summary>
		public static bool IsNotInWhere(string dataType)
		{
			// The comparison ignores case, unlike the name lookup in Find(string), so "XML" or
			// "Text" also return true. A null dataType returns false.
			return _xmlName.Equals(dataType, StringComparison.OrdinalIgnoreCase)
				||
				_textName.Equals(dataType,StringComparison.OrdinalIgnoreCase)
				||
				_ntextName.Equals(dataType,StringComparison.OrdinalIgnoreCase);
		}
	}
}
