/*
 * Builds the PostgreSQL type catalogue used to resolve both column types and parameter types; each
 * known type is a PGSqlDBTypeEntity that pairs a type name, a CLR type and an NpgsqlDbType. The
 * constructor first fills two case-insensitive name dictionaries through GetDbEntities, one for
 * base types and one for extension types, adding a "name[]" array entity for each entry that
 * allows one. It then builds a CLR-type dictionary from the same field instances. Find by name
 * searches the base dictionary before the extension one and falls back to an entity typed
 * NpgsqlDbType.Unknown, while Find by CLR type unwraps Nullable<T> and falls back to a plain
 * varchar entity. IsNotInWhere compares against the same name constants that name the matching
 * entities.
 */
using System.Collections;
using System.Net;
using System.Net.NetworkInformation;
using Pribemex.DB.Base;
using NpgsqlTypes;

namespace Pribemex.DB.PostgreSql;

internal class PGSqlDBTypeEntityCollection : DBTypeEntityCollection
{
    public static readonly string VoidTypeName = "void";
    /// <summary>
    /// Serves as the name of _money and as one of the names IsNotInWhere matches, so both always
    /// use the same spelling.
    /// </summary>
    public static readonly string MoneyTypeName = "money";
    /// <summary>
    /// These four private names have the same double role as MoneyTypeName: each names an entity
    /// below and is also tested in IsNotInWhere. Renaming one changes both places at once.
    /// </summary>
    private static readonly string _xmlName = "xml";
    private static readonly string _realName = "real";
    private static readonly string _timeWithTzName = "time with time zone";
    private static readonly string _timestampWithTzName = "timestamp with time zone";
    private readonly IDBParam _dBParm;

    /// <summary>
    /// Holds the base types keyed by name, case-insensitively. DBTypeEntrys lists only this
    /// dictionary, so aliases such as int4 or float8 are not listed even though Find resolves them.
    /// </summary>
    private readonly IDictionary<string, DBTypeEntity> _dbTypeMappings; // 一些基础类型
    /// <summary>
    /// Holds the extension types plus every array entity. Every entry in GetDbEntities that
    /// supports arrays also sets ArrayIsExType, so names such as "integer[]" only ever land here.
    /// </summary>
    private readonly IDictionary<string, DBTypeEntity> _exDbTypeMappings; // 拓展类型
    /// <summary>
    /// Built in the constructor with one entity per CLR type; it is used only by Find(Type).
    /// </summary>
    private readonly IDictionary<Type, DBTypeEntity> _clrTypeMappings;
    /// <summary>
    /// Each entry passes a type name, the CLR type it maps to, four integer settings and the
    /// NpgsqlDbType used when sending values. Entries that share a CLR type differ only in name;
    /// smallint, smallserial and int2, for example, are otherwise identical.
    /// </summary>
    private readonly DBTypeEntity _smallint = new PGSqlDBTypeEntity("smallint", typeof(short), -1, -1, 0, 80, NpgsqlDbType.Smallint);
    private readonly DBTypeEntity _smallSerial = new PGSqlDBTypeEntity("smallserial", typeof(short), -1, -1, 0, 80, NpgsqlDbType.Smallint);
    private readonly DBTypeEntity _int2 = new PGSqlDBTypeEntity("int2", typeof(short), -1, -1, 0, 80, NpgsqlDbType.Smallint);
    /// <summary>
    /// Has the same name as _int2 and is kept out of the name dictionaries, where a second "int2"
    /// key would make Add throw. It is reached only through the CLR mapping for byte.
    /// </summary>
    private readonly DBTypeEntity _int2byte = new PGSqlDBTypeEntity("int2", typeof(byte), -1, -1, 0, 80, NpgsqlDbType.Smallint);
    private readonly DBTypeEntity _integer = new PGSqlDBTypeEntity("integer", typeof(int), -1, -1, 0, 80, NpgsqlDbType.Integer);
    private readonly DBTypeEntity _int = new PGSqlDBTypeEntity("int", typeof(int), -1, -1, 0, 80, NpgsqlDbType.Integer);
    private readonly DBTypeEntity _serial = new PGSqlDBTypeEntity("serial", typeof(int), -1, -1, 0, 80, NpgsqlDbType.Integer);
    private readonly DBTypeEntity _int4 = new PGSqlDBTypeEntity("int4", typeof(int), -1, -1, 0, 80, NpgsqlDbType.Integer);
    private readonly DBTypeEntity _bigint = new PGSqlDBTypeEntity("bigint", typeof(long), -1, -1, 0, 80, NpgsqlDbType.Bigint);
    private readonly DBTypeEntity _bigSerial = new PGSqlDBTypeEntity("bigserial", typeof(long), -1, -1, 0, 80, NpgsqlDbType.Bigint);
    private readonly DBTypeEntity _int8 = new PGSqlDBTypeEntity("int8", typeof(long), -1, -1, 0, 80, NpgsqlDbType.Bigint);
    private readonly DBTypeEntity _real = new PGSqlDBTypeEntity(_realName, typeof(float), -1, -1, 0, 80, NpgsqlDbType.Real);
    private readonly DBTypeEntity _float4 = new PGSqlDBTypeEntity("float4", typeof(float), -1, -1, 0, 80, NpgsqlDbType.Real);
    private readonly DBTypeEntity _doubleprecision = new PGSqlDBTypeEntity("double precision", typeof(double), -1, -1, 0, 80, NpgsqlDbType.Double);
    private readonly DBTypeEntity _float8 = new PGSqlDBTypeEntity("float8", typeof(double), -1, -1, 0, 80, NpgsqlDbType.Double);
    private readonly DBTypeEntity _numeric = new PGSqlDBTypeEntity("numeric", typeof(decimal), 1000, 1000, 5, 5, NpgsqlDbType.Numeric);
    private readonly DBTypeEntity _decimal = new PGSqlDBTypeEntity("decimal", typeof(decimal), 1000, 1000, 5, 5, NpgsqlDbType.Numeric);
    private readonly DBTypeEntity _money = new PGSqlDBTypeEntity(MoneyTypeName, typeof(decimal), -1, -1, 0, 80, NpgsqlDbType.Money);
    /// <summary>
    /// The three identity entries are registered without array variants (SupportArray is false in
    /// GetDbEntities).
    /// </summary>
    private readonly DBTypeEntity _smallIntIdentity = new PGSqlDBTypeEntity("smallint identity", typeof(short), -1, -1, 0, 80, NpgsqlDbType.Bigint);
    private readonly DBTypeEntity _intIdentity = new PGSqlDBTypeEntity("integer identity", typeof(int), -1, -1, 0, 80, NpgsqlDbType.Bigint);
    private readonly DBTypeEntity _bigintIdentity = new PGSqlDBTypeEntity("bigint identity", typeof(long), -1, -1, 0, 80, NpgsqlDbType.Bigint);
    private readonly DBTypeEntity _text = new PGSqlDBTypeEntity("text", typeof(string), -1, -1, 0, 0, NpgsqlDbType.Text);
    private readonly DBTypeEntity _jsonb = new PGSqlDBTypeEntity("jsonb", typeof(string), -1, -1, 0, 0, NpgsqlDbType.Jsonb);
    private readonly DBTypeEntity _json = new PGSqlDBTypeEntity("json", typeof(string), -1, -1, 0, 0, NpgsqlDbType.Json);
    private readonly DBTypeEntity _xml = new PGSqlDBTypeEntity(_xmlName, typeof(string), -1, -1, 0, 0, NpgsqlDbType.Xml);
    private readonly DBTypeEntity _citext = new PGSqlDBTypeEntity("citext", typeof(string), -1, -1, 0, 0, NpgsqlDbType.Citext);
    /// <summary>
    /// character, varchar and char carry the extra integer setting 10485760; character varying
    /// leaves it at -1, while the "(n)" form sets it.
    /// </summary>
    private readonly DBTypeEntity _character = new PGSqlDBTypeEntity("character", typeof(string), -1, 10485760, 10, 80, NpgsqlDbType.Varchar);
    private readonly DBTypeEntity _charvarying = new PGSqlDBTypeEntity("character varying", typeof(string), -1, -1, 10, 80, NpgsqlDbType.Varchar);
    private readonly DBTypeEntity _charvaryingN = new PGSqlDBTypeEntity("character varying(n)", typeof(string), -1, 10485760, 10, 80, NpgsqlDbType.Varchar);
    private readonly DBTypeEntity _varchar = new PGSqlDBTypeEntity("varchar", typeof(string), -1, 10485760, 10, 80, NpgsqlDbType.Varchar);
    private readonly DBTypeEntity _char = new PGSqlDBTypeEntity("char", typeof(char), -1, 10485760, 10, 80, NpgsqlDbType.Char);
    private readonly DBTypeEntity _internalChar = new PGSqlDBTypeEntity("\"char\"", typeof(char), -1, -1, 10, 80, NpgsqlDbType.InternalChar);
    private readonly DBTypeEntity _name = new PGSqlDBTypeEntity("name", typeof(string), -1, -1, 0, 0, NpgsqlDbType.Name);
    /// <summary>
    /// Has the name "varchar" like _varchar but sends NpgsqlDbType.Unknown. It is not registered by
    /// name; Find returns it for string CLR types and for names that match no entry.
    /// </summary>
    private readonly DBTypeEntity _unknownType = new PGSqlDBTypeEntity("varchar", typeof(string), -1, 10485760, 10, 80, NpgsqlDbType.Unknown);
    private readonly DBTypeEntity _timestamp = new PGSqlDBTypeEntity("timestamp without time zone", typeof(DateTime), 6, -1, 0, 80, NpgsqlDbType.Timestamp);
    private readonly DBTypeEntity _timestamptz = new PGSqlDBTypeEntity(_timestampWithTzName, typeof(DateTime), 6, -1, 0, 80, NpgsqlDbType.TimestampTz);
    /// <summary>
    /// interval is sent with NpgsqlDbType.Interval, like the other date and time types use their own types.
    /// </summary>
    private readonly DBTypeEntity _interval = new PGSqlDBTypeEntity("interval", typeof(TimeSpan), -1, -1, 0, 80, NpgsqlDbType.Interval);
    /// <summary>
    /// Also returned by Find(IDBValue) for eDATE_TYPE values, in addition to being mapped from
    /// DateOnly.
    /// </summary>
    private readonly DBTypeEntity _date = new PGSqlDBTypeEntity("date", typeof(DateOnly), -1, -1, 0, 80, NpgsqlDbType.Date);
    private readonly DBTypeEntity _time = new PGSqlDBTypeEntity("time without time zone", typeof(TimeSpan), 6, -1, 0, 80, NpgsqlDbType.Time);
    private readonly DBTypeEntity _timetz = new PGSqlDBTypeEntity(_timeWithTzName, typeof(DateTimeOffset), 6, -1, 0, 80, NpgsqlDbType.TimeTz);
    private readonly DBTypeEntity _macaddr = new PGSqlDBTypeEntity("macaddr", typeof(PhysicalAddress), -1, -1, 0, 0, NpgsqlDbType.MacAddr);
    private readonly DBTypeEntity _macaddr8 = new PGSqlDBTypeEntity("macaddr8", typeof(PhysicalAddress), -1, -1, 0, 0, NpgsqlDbType.MacAddr8);
    private readonly DBTypeEntity _inet = new PGSqlDBTypeEntity("inet", typeof(IPAddress), -1, -1, 0, 0, NpgsqlDbType.Inet);
    private readonly DBTypeEntity _cidr = new PGSqlDBTypeEntity("cidr", typeof((IPAddress, int)), -1, -1, 0, 0, NpgsqlDbType.Cidr);
    private readonly DBTypeEntity _point = new PGSqlDBTypeEntity("point", typeof(NpgsqlPoint), -1, -1, 0, 0, NpgsqlDbType.Point);
    private readonly DBTypeEntity _box = new PGSqlDBTypeEntity("box", typeof(NpgsqlBox), -1, -1, 0, 0, NpgsqlDbType.Box);
    private readonly DBTypeEntity _line = new PGSqlDBTypeEntity("line", typeof(NpgsqlLine), -1, -1, 0, 0, NpgsqlDbType.Line);
    private readonly DBTypeEntity _lseg = new PGSqlDBTypeEntity("lseg", typeof(NpgsqlLSeg), -1, -1, 0, 0, NpgsqlDbType.LSeg);
    private readonly DBTypeEntity _path = new PGSqlDBTypeEntity("path", typeof(NpgsqlPath), -1, -1, 0, 0, NpgsqlDbType.Path);
    private readonly DBTypeEntity _polygon = new PGSqlDBTypeEntity("polygon", typeof(NpgsqlPolygon), -1, -1, 0, 0, NpgsqlDbType.Polygon);
    private readonly DBTypeEntity _circle = new PGSqlDBTypeEntity("circle", typeof(NpgsqlCircle), -1, -1, 0, 0, NpgsqlDbType.Circle);
    private readonly DBTypeEntity _xid = new PGSqlDBTypeEntity("xid", typeof(uint), -1, -1, 0, 0, NpgsqlDbType.Xid);
    private readonly DBTypeEntity _xid8 = new PGSqlDBTypeEntity("xid8", typeof(ulong), -1, -1, 0, 0, NpgsqlDbType.Xid8);
    private readonly DBTypeEntity _oid = new PGSqlDBTypeEntity("oid", typeof(uint), -1, -1, 0, 0, NpgsqlDbType.Oid);
    private readonly DBTypeEntity _cid = new PGSqlDBTypeEntity("cid", typeof(uint), -1, -1, 0, 0, NpgsqlDbType.Cid);
    private readonly DBTypeEntity _regtype = new PGSqlDBTypeEntity("regtype", typeof(uint), -1, -1, 0, 0, NpgsqlDbType.Regtype);
    private readonly DBTypeEntity _tid = new PGSqlDBTypeEntity("tid", typeof(NpgsqlTid), -1, -1, 0, 0, NpgsqlDbType.Tid);
    private readonly DBTypeEntity _oidvector = new PGSqlDBTypeEntity("oidvector", typeof(uint[]), -1, -1, 0, 0, NpgsqlDbType.Oidvector);
    /// <summary>
    /// Range and multirange kinds are sent as the Range or Multirange flag combined with the
    /// element type, so int4range becomes Range | Integer.
    /// </summary>
    private readonly DBTypeEntity _int4range = new PGSqlDBTypeEntity("int4range", typeof(NpgsqlRange<int>), -1, -1, 0, 0, NpgsqlDbType.Range | NpgsqlDbType.Integer);
    private readonly DBTypeEntity _int4multirange = new PGSqlDBTypeEntity("int4multirange", typeof(NpgsqlRange<int>[]), -1, -1, 0, 0, NpgsqlDbType.Multirange | NpgsqlDbType.Integer);
    private readonly DBTypeEntity _int8range = new PGSqlDBTypeEntity("int8range", typeof(NpgsqlRange<long>), -1, -1, 0, 0, NpgsqlDbType.Range | NpgsqlDbType.Bigint);
    private readonly DBTypeEntity _int8multirange = new PGSqlDBTypeEntity("int8multirange", typeof(NpgsqlRange<long>[]), -1, -1, 0, 0, NpgsqlDbType.Multirange | NpgsqlDbType.Bigint);
    private readonly DBTypeEntity _numrange = new PGSqlDBTypeEntity("numrange", typeof(NpgsqlRange<decimal>), -1, -1, 0, 0, NpgsqlDbType.Range | NpgsqlDbType.Numeric);
    private readonly DBTypeEntity _nummultirange = new PGSqlDBTypeEntity("nummultirange", typeof(NpgsqlRange<decimal>[]), -1, -1, 0, 0, NpgsqlDbType.Multirange | NpgsqlDbType.Numeric);
    private readonly DBTypeEntity _tsrange = new PGSqlDBTypeEntity("tsrange", typeof(NpgsqlRange<DateTime>), -1, -1, 0, 0, NpgsqlDbType.Range | NpgsqlDbType.Timestamp);
    private readonly DBTypeEntity _tstzrange = new PGSqlDBTypeEntity("tstzrange", typeof(NpgsqlRange<DateTime>), -1, -1, 0, 0, NpgsqlDbType.Range | NpgsqlDbType.TimestampTz);
    private readonly DBTypeEntity _daterange = new PGSqlDBTypeEntity("daterange", typeof(NpgsqlRange<DateTime>), -1, -1, 0, 0, NpgsqlDbType.Range | NpgsqlDbType.Date);
    private readonly DBTypeEntity _tsmultirange = new PGSqlDBTypeEntity("tsmultirange", typeof(NpgsqlRange<DateTime>[]), -1, -1, 0, 0, NpgsqlDbType.Multirange | NpgsqlDbType.Timestamp);
    private readonly DBTypeEntity _tstzmultirange = new PGSqlDBTypeEntity("tstzmultirange", typeof(NpgsqlRange<DateTime>[]), -1, -1, 0, 0, NpgsqlDbType.Multirange | NpgsqlDbType.TimestampTz);
    private readonly DBTypeEntity _datemultirange = new PGSqlDBTypeEntity("datemultirange", typeof(NpgsqlRange<DateTime>[]), -1, -1, 0, 0, NpgsqlDbType.Multirange | NpgsqlDbType.Date);
    private readonly DBTypeEntity _int2vectory = new PGSqlDBTypeEntity("int2vector", typeof(short[]), -1, -1, 0, 0, NpgsqlDbType.Int2Vector);
    private readonly DBTypeEntity _tsquery = new PGSqlDBTypeEntity("tsquery", typeof(object), -1, -1, 0, 0, NpgsqlDbType.TsQuery);
    private readonly DBTypeEntity _tsvector = new PGSqlDBTypeEntity("tsvector", typeof(NpgsqlTsVector), -1, -1, 0, 0, NpgsqlDbType.TsVector);
    private readonly DBTypeEntity _regconfig = new PGSqlDBTypeEntity("regconfig", typeof(object), -1, -1, 0, 0, NpgsqlDbType.Regconfig);
    private readonly DBTypeEntity _1tree = new PGSqlDBTypeEntity("ltree", typeof(object), -1, -1, 0, 0, NpgsqlDbType.LTree);
    private readonly DBTypeEntity _lquery = new PGSqlDBTypeEntity("lquery", typeof(object), -1, -1, 0, 0, NpgsqlDbType.LQuery);
    private readonly DBTypeEntity _ltxtquery = new PGSqlDBTypeEntity("ltxtquery", typeof(object), -1, -1, 0, 0, NpgsqlDbType.LTxtQuery);
    private readonly DBTypeEntity _uuid = new PGSqlDBTypeEntity("uuid", typeof(Guid), -1, -1, 0, 0, NpgsqlDbType.Uuid);
    private readonly DBTypeEntity _boolean = new PGSqlDBTypeEntity("boolean", typeof(bool), -1, -1, 0, 0, NpgsqlDbType.Boolean);
    private readonly DBTypeEntity _bool = new PGSqlDBTypeEntity("bool", typeof(bool), -1, -1, 0, 0, NpgsqlDbType.Boolean);
    private readonly DBTypeEntity _bytea = new PGSqlDBTypeEntity("bytea", typeof(byte[]), -1, -1, 0, 0, NpgsqlDbType.Bytea);
    private readonly DBTypeEntity _bit = new PGSqlDBTypeEntity("bit", typeof(byte), -1, 83886080, 1, 0, NpgsqlDbType.Bit);
    private readonly DBTypeEntity _bitvarying = new PGSqlDBTypeEntity("bit varying", typeof(BitArray), -1, -1, 1, 0, NpgsqlDbType.Varbit);
    private readonly DBTypeEntity _bitvaryingN = new PGSqlDBTypeEntity("bit varying(n)", typeof(BitArray), -1, 83886080, 1, 0, NpgsqlDbType.Varbit);
    /// <summary>
    /// Both bit varying and this alias map to BitArray, but only "bit varying" is in the base
    /// dictionary; "varbit" is an extension name.
    /// </summary>
    private readonly DBTypeEntity _varbit = new PGSqlDBTypeEntity("varbit", typeof(BitArray), -1, -1, 0, 0, NpgsqlDbType.Varbit);//类型名require bit varying, 类型别名 varbit
    private readonly DBTypeEntity _hstore = new PGSqlDBTypeEntity("hstore", typeof(Dictionary<string, string>), -1, -1, 0, 0, NpgsqlDbType.Hstore);
    private readonly DBTypeEntity _gtsrector = new PGSqlDBTypeEntity("gtsvector", typeof(object), -1, -1, 0, 0, NpgsqlDbType.TsVector);
    private readonly DBTypeEntity _refcursor = new PGSqlDBTypeEntity("refcursor", typeof(object), -1, -1, 0, 0, NpgsqlDbType.Refcursor);
    private readonly DBTypeEntity _regdictionary = new PGSqlDBTypeEntity("regdictionary", typeof(object), -1, -1, 0, 0, NpgsqlDbType.Regconfig);

    /// <summary>
    /// Field initializers have already run when this body starts, so GetDbEntities can read every
    /// entity field. Any duplicate name in its list makes Add throw here, which means the
    /// collection is never built.
    /// </summary>
    public PGSqlDBTypeEntityCollection(IDBParam dBParam)
    {
        _dBParm = dBParam;
        (_dbTypeMappings, _exDbTypeMappings) = GetDbEntities();
        // Picks one entity per CLR type where several share it. For example, TimeSpan maps to time
        // rather than interval, DateTimeOffset maps to timestamptz rather than timetz, and string
        // maps to the Unknown-typed varchar.
        _clrTypeMappings = new Dictionary<Type, DBTypeEntity>
        {
            { typeof(int), _int },
            { typeof(long), _bigint },
            { typeof(DateTime), _timestamp },
            { typeof(Guid), _uuid },
            { typeof(bool), _bool },
            { typeof(byte), _int2byte },
            { typeof(double), _float8 },
            { typeof(DateTimeOffset), _timestamptz },
            { typeof(short), _int2 },
            { typeof(float), _float4 },
            { typeof(decimal), _decimal },
            { typeof(TimeSpan), _time },
            { typeof(char), _char },
            { typeof(string), _unknownType },
            { typeof(byte[]), _bytea },
            { typeof(BitArray), _bitvarying },
            { typeof(DateOnly), _date }
        };
    }

    /// <summary>
    /// Builds a new list from the base dictionary on each access, so extension names and array
    /// types are never included.
    /// </summary>
    public override IReadOnlyList<DBTypeEntity> DBTypeEntrys => _dbTypeMappings.Values.ToList();

    /// <summary>
    /// Matches names case-insensitively, exactly as written, with no trimming. Find("INT4") returns
    /// _int4 from the base dictionary, Find("int4[]") falls through to the extension dictionary,
    /// and null, blank or unknown names such as "foo" all return _unknownType.
    /// </summary>
    public override DBTypeEntity Find(string typeName)
    {
        if (!string.IsNullOrWhiteSpace(typeName))
        {
            if (_dbTypeMappings.TryGetValue(typeName, out var entity) || _exDbTypeMappings.TryGetValue(typeName, out entity))//两边以相关类型保持一致性，e.key为typeName的Name属性
                return entity;
        }
        return _unknownType;
    }

    /// <summary>
    /// Unwraps Nullable&lt;T&gt; before the lookup, so int? resolves to _int. A null type, or one
    /// that is not mapped such as uint, returns _varchar, which is sent as NpgsqlDbType.Varchar
    /// rather than Unknown.
    /// </summary>
    public override DBTypeEntity Find(Type clrType)
    {
        if (clrType != null)
        {
            clrType = Nullable.GetUnderlyingType(clrType) ?? clrType; // 获取可空类型的基础类型

            // A string therefore gets the entity typed NpgsqlDbType.Unknown, the same one that the
            // _clrTypeMappings entry for string holds.
            if (clrType == typeof(string))
                return _unknownType;

            if (_clrTypeMappings.TryGetValue(clrType, out var entity))
                return entity;
        }
        return _varchar;
    }

    public override DBTypeEntity Find(IDBValue dbValue)
    {
        // eDATE_TYPE values map to the date column type here and never reach the base lookup.
        if (dbValue.GetPBType() == EnumPBValueType.eDATE_TYPE)
            return _date; // 特殊处理 DateOnly 类型
        // Every other value type is resolved by the base class lookup.
        return base.Find(dbValue);
    }

    #region private method

    /// <summary>
    /// Returns (base, extension) dictionaries built from one list of EntityInfo entries. The flags
    /// on each entry choose which dictionary gets the type and whether a "name[]" array entity is
    /// made, and a further flag chooses where that array goes.
    /// </summary>
    private (IDictionary<string, DBTypeEntity>, IDictionary<string, DBTypeEntity>) GetDbEntities()
    {
        // The EntityInfo arguments, in order, are the entity, whether it is an extension type,
        // whether it gets an array variant, and whether that array is an extension type. For
        // example, (_smallint, false, true, true) puts "smallint" in base and "smallint[]" in
        // extension. The list is sorted by entity name before insertion.
        var tempEntities = new List<EntityInfo>
        {
            new(_smallint, false, true, true),
            new(_int2, true, true, true),
            new(_integer, false, true, true),
            new(_int, true, true, true),
            new(_int4, true, true, true),
            new(_bigint, false, true, true),
            new(_bigintIdentity, false, false, true),
            new(_int8, true, true, true),
            new(_real, false, true, true),
            new(_float4, true, true, true),
            new(_doubleprecision, false, true, true),
            new(_float8, true, true, true),
            new(_numeric, false, true, true),
            new(_decimal, true, true, true),
            new(_money, false, true, true),
            new(_smallSerial, false, false, false),
            new(_serial, false, false, false),
            new(_bigSerial, false, false, false),
            new(_smallIntIdentity, false, false, true),
            new(_intIdentity, false, false, true),
            new(_text, false, true, true),
            new(_jsonb, true, true, true),
            new(_json, true, true, true),
            new(_xml, false, true, true),
            new(_citext, false, true, true),
            new(_charvarying, false, true, true),
            new(_character, false, true, true),
            new(_varchar, false, true, true),
            new(_char, true, true, true),
            new(_name, false, true, true),
            new(_internalChar, false, true, true),
            new(_timestamp, false, true, true),
            new(_timestamptz, false, true, true),
            new(_interval, false, true, true),
            new(_date, false, true, true),
            new(_time, false, true, true),
            new(_timetz, false, true, true),
            new(_macaddr, true, true, true),
            new(_macaddr8, true, true, true),
            new(_inet, true, true, true),
            new(_cidr, true, true, true),
            new(_point, true, true, true),
            new(_box, true, true, true),
            new(_line, true, true, true),
            new(_lseg, true, true, true),
            new(_path, true, true, true),
            new(_polygon, true, true, true),
            new(_circle, true, true, true),
            new(_xid, true, true, true),
            new(_xid8, true, true, true),
            new(_oid, true, true, true),
            new(_cid, true, true, true),
            new(_regtype, true, true, true),
            new(_tid, true, true, true),
            new(_oidvector, true, true, true),
            new(_int4range, true, true, true),
            new(_int4multirange, true, true, true),
            new(_int8range, true, true, true),
            new(_int8multirange, true, true, true),
            new(_numrange, true, true, true),
            new(_nummultirange, true, true, true),
            new(_tsrange, true, true, true),
            new(_tstzrange, true, true, true),
            new(_daterange, true, true, true),
            new(_tsmultirange, true, true, true),
            new(_tstzmultirange, true, true, true),
            new(_datemultirange, true, true, true),
            new(_int2vectory, true, true, true),
            new(_tsquery, true, true, true),
            new(_tsvector, true, true, true),
            new(_regconfig, true, true, true),
            new(_1tree, true, true, true),
            new(_lquery, true, true, true),
            new(_ltxtquery, true, true, true),
            new(_uuid, false, true, true),
            new(_boolean, false, true, true),
            new(_bool, true, true, true),
            new(_bytea, false, true, true),
            new(_bit, false, true, true),
            new(_bitvarying, false, true, true),
            new(_varbit, true, true, true),
            new(_hstore, true, true, true),
            new(_gtsrector, true, true, true),
            new(_regdictionary, true, true, true),
            new(_refcursor, true, true, true),
            new(_charvaryingN, false, false, false),
            new(_bitvaryingN, false, false, false),//最后，不影响两边的一致性查询
        }.OrderBy(m => m.DBTypeEntity.Name);
        // Both dictionaries ignore case using ordinal comparison, so "Integer" and "INTEGER" hit
        // the same key. By the same rule, two entries whose names differ only in case would make
        // Add throw.
        var dbEntities = new Dictionary<string, DBTypeEntity>(StringComparer.OrdinalIgnoreCase);
        var exDbEntities = new Dictionary<string, DBTypeEntity>(StringComparer.OrdinalIgnoreCase); // 拓展类型
        // Throws on a duplicate name within the chosen dictionary, so each name, including each
        // generated "[]" name, must be unique within it.
        void AddEntiry(bool exType, DBTypeEntity entity)
        {
            if (exType)
                exDbEntities.Add(entity.Name, entity);
            else
                dbEntities.Add(entity.Name, entity);
        }
        foreach (var entry in tempEntities)
        {
            // The scalar entry is added before its array, and ArrayIsExType is read only when
            // SupportArray is true; the identity entries set it without any effect.
            AddEntiry(entry.ExDbType, entry.DBTypeEntity);
            if (entry.SupportArray)
            {
                // The cast holds because every entity in the list was created as a
                // PGSqlDBTypeEntity. The array name is the element name plus "[]", so "double
                // precision" yields "double precision[]".
                var entity = new PGSqlArrayDBTypeEntity(entry.DBTypeEntity.Name + "[]", (PGSqlDBTypeEntity)entry.DBTypeEntity);
                AddEntiry(entry.ArrayIsExType, entity);
            }
        }
        return (dbEntities, exDbEntities);
    }

    #endregion

    /// <summary>
    /// Carries the placement flags for one entity while GetDbEntities builds the dictionaries;
    /// nothing outside that method uses it.
    /// </summary>
    private class EntityInfo(DBTypeEntity dBTypeEntity, bool exDbType, bool supportArray, bool arrayIsExType)
    {
        public bool ExDbType { get; } = exDbType;
        public bool SupportArray { get; } = supportArray;
        public bool ArrayIsExType { get; } = arrayIsExType;
        public DBTypeEntity DBTypeEntity { get; } = dBTypeEntity;
    }

    /// <summary>
    /// 此处方法用于规定某些字段类型不允许出现在where子句中。
    /// </summary>
    public static bool IsNotInWhere(string dataType)
    {
        // Compares the given name against five exact names, ignoring case. For example, "MONEY"
        // and "Time With Time Zone" return true, but aliases such as "float4" or "timestamptz"
        // return false because they are not compared.
        return _realName.Equals(dataType, StringComparison.OrdinalIgnoreCase)
            || MoneyTypeName.Equals(dataType, StringComparison.OrdinalIgnoreCase)
            || _xmlName.Equals(dataType, StringComparison.OrdinalIgnoreCase)
            || _timeWithTzName.Equals(dataType, StringComparison.OrdinalIgnoreCase)
            || _timestampWithTzName.Equals(dataType, StringComparison.OrdinalIgnoreCase);
    }
}
