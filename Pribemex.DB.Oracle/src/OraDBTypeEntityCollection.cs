/*
 * Maps Oracle type names and .NET types to OraDBTypeEntity descriptors. The constructor builds
 * three lookup tables from the readonly entity fields: a case-insensitive primary name table, a
 * case-insensitive alias table for extra names, and an exact-match CLR type table. Find(string)
 * checks the primary table first and then the alias table. Find(Type) checks the CLR table, and
 * for strings it follows the NCharBind setting of the injected IDBParam. Neither lookup ever
 * returns null: both fall back to the VARCHAR2 entity, and DBTypeEntrys lists only the primary
 * table.
 */
using Pribemex.DB.Base;
using Oracle.ManagedDataAccess.Client;
using System.Diagnostics.CodeAnalysis;

namespace Pribemex.DB.Oracle
{
    internal class OraDBTypeEntityCollection : DBTypeEntityCollection
    {
        /// <summary>
        /// The _bool entity takes its name from this constant, so Find(BoolTypeName) returns _bool.
        /// </summary>
        public const string BoolTypeName = "BOOLEAN";

        /// <summary>
        /// Read only by Find(Type), to look up the NCharBind flag.
        /// </summary>
        private readonly IDBParam _dBParam;
        /// <summary>
        /// Keyed by each entity's Name and compared ignoring case, so "number" finds _number. Its
        /// values are exactly what DBTypeEntrys returns.
        /// </summary>
        private readonly IDictionary<string, DBTypeEntity> _dbTypeMappings;
        /// <summary>
        /// Consulted only after _dbTypeMappings misses, so a key present in both tables always
        /// resolves to the primary entry.
        /// </summary>
        private readonly IDictionary<string, DBTypeEntity> _exDbTypeMappings;
        /// <summary>
        /// Keys are matched by exact Type equality, so typeof(int?) or a derived type is not found
        /// here and ends at the VARCHAR2 fallback.
        /// </summary>
        private readonly IDictionary<Type, DBTypeEntity> _clrTypeMappings;

        /// <summary>
        /// Each field is one shared descriptor instance that several tables reference. For example,
        /// "TIMESTAMPTZ" and "TIMESTAMP WITH TIME ZONE" return the same object.
        /// </summary>
        private readonly DBTypeEntity _bfile = new OraDBTypeEntity(
                "BFILE", typeof(byte[]),
                -1, -1, 0, -1,
                OracleDbType.BFile);

        private readonly DBTypeEntity _blob = new OraDBTypeEntity(
                "BLOB", typeof(byte[]),
                -1, -1, 0, -1,
                OracleDbType.Blob);

        private readonly DBTypeEntity _binaryDouble = new OraDBTypeEntity(
                "BINARY_DOUBLE", typeof(byte[]),
                -1, -1, 0, -1,
                OracleDbType.BinaryDouble);

        private readonly DBTypeEntity _binaryFloat = new OraDBTypeEntity(
                "BINARY_FLOAT", typeof(byte[]),
                -1, -1, 0, -1,
                OracleDbType.BinaryFloat);

        private readonly DBTypeEntity _raw = new OraDBTypeEntity(
                "RAW", typeof(byte[]),
                -1, 2000, 20, 0,
                OracleDbType.Raw);

        private readonly DBTypeEntity _intervalDS = new OraDBTypeEntity(
                "INTERVAL DAY TO SECOND", typeof(TimeSpan),
                -1, -1, 0, 0,
                OracleDbType.IntervalDS);

        private readonly DBTypeEntity _intervalYM = new OraDBTypeEntity(
                "INTERVAL YEAR TO MONTH", typeof(long),
                -1, -1, 0, 0,
                OracleDbType.IntervalYM);

        private readonly DBTypeEntity _float = new OraDBTypeEntity(
                "FLOAT", typeof(float),
                -1, -1, 0, 0,
                OracleDbType.Single);

        private readonly DBTypeEntity _longRaw = new OraDBTypeEntity(
                "LONG RAW", typeof(byte[]),
                -1, -1, 0, 0,
                OracleDbType.LongRaw);

        private readonly DBTypeEntity _int = new OraDBTypeEntity(
                "INTEGER", typeof(int),
                -1, -1, 0, 0,
                OracleDbType.Int32);

        /// <summary>
        /// INT64 is not in either name table, so Find("INT64") returns VARCHAR2. This entity is
        /// reached only through typeof(long) or typeof(uint), and _short (INT16) works the same way
        /// with typeof(short).
        /// </summary>
        private readonly DBTypeEntity _longNum = new OraDBTypeEntity(
                "INT64", typeof(long),
                -1, -1, 0, 0,
                OracleDbType.Int64);

        private readonly DBTypeEntity _short = new OraDBTypeEntity(
                "INT16", typeof(short),
                -1, -1, 0, 0,
                OracleDbType.Int16);

        private readonly DBTypeEntity _floatIdentity = new OraDBTypeEntity(
                "FLOAT IDENTITY", typeof(float),
                -1, -1, 0, 0,
                OracleDbType.Single);

        private readonly DBTypeEntity _numberIdentity = new OraDBTypeEntity(
                "NUMBER IDENTITY", typeof(decimal),
                127, 38, 5, 5,
                OracleDbType.Decimal);

        private readonly DBTypeEntity _number = new OraDBTypeEntity(
                "NUMBER", typeof(decimal),
                127, 38, 5, 5,
                OracleDbType.Decimal);

        /// <summary>
        /// DECIMAL is registered only as an alias, so Find("decimal") returns it but DBTypeEntrys
        /// does not list it.
        /// </summary>
        private readonly DBTypeEntity _decimal = new OraDBTypeEntity(
                "DECIMAL", typeof(decimal),
                127, 38, 5, 5,
                OracleDbType.Decimal);

        private readonly DBTypeEntity _date = new OraDBTypeEntity(
                "DATE", typeof(DateTime),
                -1, -1, 0, 0,
                OracleDbType.Date);

        private readonly DBTypeEntity _timestamp = new OraDBTypeEntity(
                "TIMESTAMP", typeof(DateTime),
                18, -1, 0, 0,
                OracleDbType.TimeStamp);

        private readonly DBTypeEntity _timestampTimezone = new OraDBTypeEntity(
                "TIMESTAMP WITH TIME ZONE", typeof(DateTime),
                18, -1, 0, 0,
                OracleDbType.TimeStampTZ);

        private readonly DBTypeEntity _timestampLTimezone = new OraDBTypeEntity(
                "TIMESTAMP WITH LOCAL TIME ZONE", typeof(DateTime),
                18, -1, 0, 0,
                OracleDbType.TimeStampLTZ);

        private readonly DBTypeEntity _nclob = new OraDBTypeEntity(
                "NCLOB", typeof(string),
                -1, -1, 0, 0,
                OracleDbType.NClob);

        private readonly DBTypeEntity _nvarchar2 = new OraDBTypeEntity(
                "NVARCHAR2", typeof(string),
                -1, 4000, 10, 10,
                OracleDbType.NVarchar2);

        private readonly DBTypeEntity _clob = new OraDBTypeEntity(
                "CLOB", typeof(string),
                -1, -1, 0, 0,
                OracleDbType.Clob);

        private readonly DBTypeEntity _nchar = new OraDBTypeEntity(
                "NCHAR", typeof(string),
                -1, 2000, 10, 10,
                OracleDbType.NChar);

        private readonly DBTypeEntity _char = new OraDBTypeEntity(
                "CHAR", typeof(string),
                -1, 2000, 10, 10,
                OracleDbType.Char);

        private readonly DBTypeEntity _long = new OraDBTypeEntity(
                "LONG", typeof(string),
                -1, -1, 0, 0,
                OracleDbType.Long);

        private readonly DBTypeEntity _varchar2 = new OraDBTypeEntity(
                "VARCHAR2", typeof(string),
                -1, 4000, 10, 10,
                OracleDbType.Varchar2);

        private readonly DBTypeEntity _xmlType = new OraDBTypeEntity(
                "XMLTYPE", typeof(string),
                -1, -1, 0, 0,
                OracleDbType.XmlType);

        /// <summary>
        /// Alias-only entry that binds with the same OracleDbType.XmlType as _xmlType.
        /// </summary>
        private readonly DBTypeEntity _xmlType2 = new OraDBTypeEntity(
                "OPAQUE/XMLTYPE", typeof(string),
                -1, -1, 0, 0,
                OracleDbType.XmlType);

        /// <summary>
        /// ROWID and UROWID are both bound with the NVarchar2 provider type.
        /// </summary>
        private readonly DBTypeEntity _rowId = new OraDBTypeEntity(
                "ROWID", typeof(string),
                -1, -1, 0, 0,
                OracleDbType.NVarchar2);

        private readonly DBTypeEntity _urowId = new OraDBTypeEntity(
                "UROWID", typeof(string),
                -1, -1, 0, 0,
                OracleDbType.NVarchar2);

        /// <summary>
        /// Found by name only; Find(typeof(bool)) returns the INTEGER entity instead.
        /// </summary>
        private readonly DBTypeEntity _bool = new OraDBTypeEntity(
                BoolTypeName, typeof(bool),
                -1, -1, 0, -1,
                OracleDbType.Boolean);

        private readonly DBTypeEntity _cursor = new OraDBTypeEntity(
                "REF CURSOR", typeof(object),
                -1, -1, -1, -1,
                OracleDbType.RefCursor);

        /// <summary>
        /// dBParam is stored without a runtime null check, since [NotNull] is only an annotation,
        /// and Find(Type) dereferences it for every string type.
        /// </summary>
        public OraDBTypeEntityCollection([NotNull] IDBParam dBParam)
        {
            _dBParam = dBParam;
            // Collection initializers call Add, so two entries whose names match ignoring case
            // throw ArgumentException when the object is constructed.
            _dbTypeMappings = new Dictionary<string, DBTypeEntity>(StringComparer.OrdinalIgnoreCase)
            {
                { _bfile.Name, _bfile },
                { _binaryDouble.Name, _binaryDouble },
                { _binaryFloat.Name, _binaryFloat },
                { _blob.Name, _blob },
                { _bool.Name, _bool },
                { _char.Name, _char },
                { _clob.Name, _clob },
                { _date.Name, _date },
                { _float.Name, _float },
                { _floatIdentity.Name, _floatIdentity },
                { _intervalDS.Name, _intervalDS },
                { _intervalYM.Name, _intervalYM },
                { _long.Name, _long },
                { _longRaw.Name, _longRaw },
                { _int.Name, _int },
                { _nchar.Name, _nchar },
                { _nclob.Name, _nclob },
                { _number.Name, _number },
                { _numberIdentity.Name, _numberIdentity },
                { _nvarchar2.Name, _nvarchar2 },
                { _raw.Name, _raw },
                { _rowId.Name, _rowId },
                { _urowId.Name, _urowId },
                { _timestamp.Name, _timestamp },
                { _timestampTimezone.Name, _timestampTimezone },
                { _timestampLTimezone.Name, _timestampLTimezone },
                { _varchar2.Name, _varchar2 },
                { _xmlType.Name, _xmlType },
            };

            // Created per collection with no OracleDbType and a reference to this collection, and
            // registered only as an alias.
            var exType = new OraDBTypeEntity(
                "PL/SQL TABLE", typeof(object),
                -1, -1, -1, -1,
                null, this);

            _exDbTypeMappings = new Dictionary<string, DBTypeEntity>(StringComparer.OrdinalIgnoreCase)
            {
                { exType.Name, exType },
                { _cursor.Name, _cursor },
                { "timestampltz", _timestampLTimezone },
                { "timestamptz", _timestampTimezone },
                { _xmlType2.Name, _xmlType2 },
                { _decimal.Name, _decimal },
            };

            // Several CLR types share entities. bool maps to INTEGER, double to FLOAT (Single),
            // DateTimeOffset to TIMESTAMP, ulong to NUMBER, uint to INT64, and ushort to INTEGER.
            // The string entry is never reached through Find(Type), because strings return
            // earlier.
            _clrTypeMappings = new Dictionary<Type, DBTypeEntity>()
            {
                {typeof(int),_int },
                {typeof(long),_longNum },
                {typeof(DateTime),_timestamp },
                {typeof(bool),_int },
                {typeof(double),_float },
                {typeof(DateTimeOffset),_timestamp },
                {typeof(short),_short },
                {typeof(decimal),_number },
                {typeof(char),_char },
                {typeof(string),_varchar2 },
                {typeof(byte[]),_blob },
                {typeof(ulong),_number },
                {typeof(uint),_longNum },
                {typeof(ushort),_int }
            };
        }

        /// <summary>
        /// Builds a new list on every access from the dictionary values, in the dictionary's
        /// enumeration order.
        /// </summary>
        public override IReadOnlyList<DBTypeEntity> DBTypeEntrys => _dbTypeMappings.Values.ToList();

        /// <summary>
        /// A null, empty or whitespace name skips both lookups. For example, Find("timestamptz")
        /// misses the primary table, hits the alias table and returns _timestampTimezone, while
        /// Find("FOO") returns _varchar2.
        /// </summary>
        public override DBTypeEntity Find(string typeName)
        {
            if (!string.IsNullOrWhiteSpace(typeName))
            {
                if (_dbTypeMappings.TryGetValue(typeName, out DBTypeEntity? val) ||
                        _exDbTypeMappings.TryGetValue(typeName, out val))
                {
                    return val;
                }
            }
            return _varchar2;
        }

        public override DBTypeEntity Find(Type clrType)
        {
            if (clrType == typeof(string))
            {
                // NCharBind must be present and true to select NVARCHAR2; if it is missing or
                // false, the result is VARCHAR2.
                if (_dBParam.TryGetValue("NCharBind", out bool result) && result)
                    return _nvarchar2;

                return _varchar2;
            }

            // A null clrType skips the lookup and falls through to VARCHAR2.
            if (clrType != null && _clrTypeMappings.TryGetValue(clrType, out DBTypeEntity? val))
                return val;

            if (clrType == typeof(byte[]))
                return _blob;

            return _varchar2;
        }
    }
}
