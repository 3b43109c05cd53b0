/*
 * Builds the per-connection catalog of database types that the ODBC provider uses to translate
 * between type names, CLR types and DbType values. The constructor starts from a fixed set of
 * entity fields and reads the driver's DataTypes schema through GetDataTypes. It merges that
 * schema into the list with UpdateTypeEntites, and only then builds a case-insensitive name index
 * and a CLR-type index from the merged list. The two Find overloads read those indexes and fall
 * back to varchar, or to binary for byte[], when nothing matches. Both indexes are built once and
 * never updated, so the merge must finish before they are created.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Pribemex.DB.Odbc.Standard
{
    internal class OdbcDBTypeEntityCollection : DBTypeEntityCollection
    {
        public OdbcDBTypeEntityCollection(IDbConnection dbConnection)
        {

            // Order matters: when several entries share a CLR type, the first one in this list
            // wins the reverse lookup built by CreateClrTypeMappings, so string maps to char,
            // DateTime to datetime, and byte[] lookups fall through.
            List<OdbcDBTypeEntity> dbTypeEntries = [_bigInt, _binary, _bit, _char,
            _dateTime, _date, _decimal, _double, _float, _int, _longBinary, _longVarchar,
            _money, _nchar, _numeric, _nvarchar, _real, _smallInt, _smallMoney, _time,
            _timestamp, _tinyInt, _uniqueidentifier, _unsignedBigint, _unsignedInt,
            _unsignedSmallint, _varbinary, _varchar, _xml];
            // The cast sits outside the try in GetDataTypes, so a connection that is not a
            // DbConnection throws here. A closed connection or a failing schema read instead
            // yields an empty or partial map and leaves the fixed list as it is.
            var dataTypes = GetDataTypes((DbConnection)dbConnection);

            // Runs before either index is built, so both indexes see added and replaced entries. A
            // replaced entry moves to the end of the list, which costs it precedence in the CLR
            // lookup.
            UpdateTypeEntites(dataTypes, dbTypeEntries);

            DBTypeEntrys = dbTypeEntries;

            // Names stay unique because the merge only adds a name when no case-insensitive match
            // exists, so ToDictionary meets no duplicate key.
            _dbTypeMappings = DBTypeEntrys.ToDictionary(m => m.Name, m => m, StringComparer.OrdinalIgnoreCase);
            _clrTypeMappings = CreateClrTypeMappings(dbTypeEntries);
        }

        private readonly IDictionary<Type, DBTypeEntity> _clrTypeMappings;

        private readonly IDictionary<string, DBTypeEntity> _dbTypeMappings;

        /// <summary>
        /// Field initializers run before the constructor body, so every entity below already exists
        /// when the constructor builds its list from them.
        /// </summary>
        private readonly OdbcDBTypeEntity _bigInt = new OdbcDBTypeEntity("bigint", typeof(long), -1, -1, 0, 80, DbType.Int64);
        private readonly OdbcDBTypeEntity _decimal = new OdbcDBTypeEntity("decimal", typeof(decimal), 18, 127, 5, 80, DbType.Decimal);
        private readonly OdbcDBTypeEntity _double = new OdbcDBTypeEntity("double", typeof(double), -1, -1, 0, 80, DbType.Double);
        private readonly OdbcDBTypeEntity _float = new OdbcDBTypeEntity("float", typeof(float), -1, -1, 0, 80, DbType.Double);
        private readonly OdbcDBTypeEntity _int = new OdbcDBTypeEntity("integer", typeof(int), -1, -1, 0, 80, DbType.Int32);
        private readonly OdbcDBTypeEntity _money = new OdbcDBTypeEntity("money", typeof(decimal), -1, -1, 0, 80, DbType.Decimal);
        private readonly OdbcDBTypeEntity _real = new OdbcDBTypeEntity("real", typeof(float), -1, -1, 0, 80, DbType.Decimal);
        private readonly OdbcDBTypeEntity _smallInt = new OdbcDBTypeEntity("smallint", typeof(short), -1, -1, 0, 80, DbType.Int16);
        private readonly OdbcDBTypeEntity _smallMoney = new OdbcDBTypeEntity("smallmoney", typeof(decimal), -1, -1, 0, 80, DbType.Decimal);
        private readonly OdbcDBTypeEntity _tinyInt = new OdbcDBTypeEntity("tinyint", typeof(byte), -1, -1, 0, 80, DbType.Byte);
        private readonly OdbcDBTypeEntity _numeric = new OdbcDBTypeEntity("numeric", typeof(decimal), 18, 127, 5, 80, DbType.Decimal);
        private readonly OdbcDBTypeEntity _unsignedBigint = new OdbcDBTypeEntity("unsigned bigint", typeof(ulong), -1, -1, 0, 80, DbType.UInt64);
        private readonly OdbcDBTypeEntity _unsignedInt = new OdbcDBTypeEntity("unsigned int", typeof(uint), -1, -1, 0, 80, DbType.UInt32);
        private readonly OdbcDBTypeEntity _unsignedSmallint = new OdbcDBTypeEntity("unsigned smallint", typeof(ushort), -1, -1, 0, 80, DbType.UInt16);
        private readonly OdbcDBTypeEntity _char = new OdbcDBTypeEntity("char", typeof(string), -1, 32767, 10, 0, DbType.String);
        private readonly OdbcDBTypeEntity _nchar = new OdbcDBTypeEntity("nchar", typeof(string), -1, 32767, 10, 0, DbType.String);
        private readonly OdbcDBTypeEntity _longVarchar = new OdbcDBTypeEntity("long varchar", typeof(string), -1, -1, 0, 0, DbType.String);
        private readonly OdbcDBTypeEntity _nvarchar = new OdbcDBTypeEntity("nvarchar", typeof(string), -1, 32767, 10, 0, DbType.String);
        private readonly OdbcDBTypeEntity _varchar = new OdbcDBTypeEntity("varchar", typeof(string), -1, 32767, 10, 0, DbType.String);
        private readonly OdbcDBTypeEntity _xml = new OdbcDBTypeEntity("xml", typeof(string), -1, -1, 0, 0, DbType.String);
        private readonly OdbcDBTypeEntity _varbinary = new OdbcDBTypeEntity("varbinary", typeof(byte[]), -1, 32767, 50, 0, DbType.Binary);
        private readonly OdbcDBTypeEntity _binary = new OdbcDBTypeEntity("binary", typeof(byte[]), -1, 32767, 50, 0, DbType.Binary);
        private readonly OdbcDBTypeEntity _longBinary = new OdbcDBTypeEntity("long binary", typeof(byte[]), -1, -1, 0, 0, DbType.Binary);
        private readonly OdbcDBTypeEntity _date = new OdbcDBTypeEntity("date", typeof(DateTime), -1, -1, 0, 80, DbType.Date);
        private readonly OdbcDBTypeEntity _dateTime = new OdbcDBTypeEntity("datetime", typeof(DateTime), -1, -1, 0, 80, DbType.DateTime);
        private readonly OdbcDBTypeEntity _time = new OdbcDBTypeEntity("time", typeof(TimeSpan), 18, -1, 0, 80, DbType.Time);
        private readonly OdbcDBTypeEntity _timestamp = new OdbcDBTypeEntity("timestamp", typeof(DateTime), -1, -1, 0, 64, DbType.DateTime);
        private readonly OdbcDBTypeEntity _bit = new OdbcDBTypeEntity("bit", typeof(bool), -1, -1, 0, 80, DbType.Boolean);
        private readonly OdbcDBTypeEntity _uniqueidentifier = new OdbcDBTypeEntity("uniqueidentifier", typeof(Guid), -1, -1, 0, 78, DbType.Guid);

        /// <summary>
        /// Holds the merged list: the fixed entries in their original order, followed by any that
        /// the driver schema added or replaced.
        /// </summary>
        public override IReadOnlyList<DBTypeEntity> DBTypeEntrys { get; }

        /// <summary>
        /// Lookup ignores case, so "BIGINT" returns the bigint entry. Null, blank and unknown names
        /// such as "text" resolve to varchar, unless the driver reported that name.
        /// </summary>
        public override DBTypeEntity Find(string typeName)
        {
            if (!string.IsNullOrWhiteSpace(typeName) && _dbTypeMappings.TryGetValue(typeName, out var mapped))
            {
                return mapped;
            }
            return _varchar;
        }

        /// <summary>
        /// Only the CLR types listed in CreateClrTypeMappings can hit the index. Anything else,
        /// such as ulong or null, gets varchar. The exception is byte[], which is never indexed and
        /// so always takes the binary branch.
        /// </summary>
        public override DBTypeEntity Find(Type clrType)
        {
            if (clrType != null && _clrTypeMappings.TryGetValue(clrType, out var mapped))
            {
                return mapped;
            }
            if (clrType == typeof(byte[]))
            {
                return _binary;
            }
            return _varchar;
        }



        /// <summary>
        /// For each driver type, looks for an entry with the same name, ignoring case. A match with
        /// the same CLR type is kept with its sizes and DbType. A match with a different CLR type
        /// is removed, and a bare entity with the driver's name, CLR type, zero sizes and no DbType
        /// is appended. With no match, Remove gets null and does nothing, so the bare entity is
        /// just appended. Example: if the driver reports char as another type, char moves to the
        /// end and string then resolves to long varchar, the next string entry.
        /// </summary>
        private void UpdateTypeEntites(IDictionary<string, Type> dataTypes, IList<OdbcDBTypeEntity> typeEntites)
        {
            foreach (var dataType in dataTypes)
            {
                OdbcDBTypeEntity tempTypeEntity = typeEntites.FirstOrDefault(t => t.Name.Equals(dataType.Key, StringComparison.OrdinalIgnoreCase));
                if (tempTypeEntity == null || tempTypeEntity.ClrType != dataType.Value)
                {
                    typeEntites.Remove(tempTypeEntity);
                    typeEntites.Add(new OdbcDBTypeEntity(dataType.Key, dataType.Value, 0, 0, 0, 0, null));
                }


            }
        }

        /// <summary>
        /// Indexes a fixed set of fourteen CLR types, taking for each the first entry in list order
        /// whose ClrType equals it. Types without an entry are left out, so DateTimeOffset and char
        /// are indexed only when the driver schema adds such a type. For decimal the candidates are
        /// decimal, money, numeric and smallmoney, and the decimal entry wins because it comes
        /// first.
        /// </summary>
        private IDictionary<Type, DBTypeEntity> CreateClrTypeMappings(IList<OdbcDBTypeEntity> typeEntites)
        {
            var clrTypeMappings = new Dictionary<Type, DBTypeEntity>();

            var item = GetDbTypeEntity<int>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(int), item);
            }

            item = GetDbTypeEntity<long>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(long), item);
            }

            item = GetDbTypeEntity<DateTime>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(DateTime), item);
            }

            item = GetDbTypeEntity<Guid>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(Guid), item);
            }

            item = GetDbTypeEntity<bool>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(bool), item);
            }

            item = GetDbTypeEntity<byte>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(byte), item);
            }

            item = GetDbTypeEntity<double>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(double), item);
            }

            item = GetDbTypeEntity<DateTimeOffset>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(DateTimeOffset), item);
            }

            item = GetDbTypeEntity<float>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(float), item);
            }

            item = GetDbTypeEntity<short>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(short), item);
            }

            item = GetDbTypeEntity<decimal>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(decimal), item);
            }

            item = GetDbTypeEntity<TimeSpan>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(TimeSpan), item);
            }

            item = GetDbTypeEntity<char>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(char), item);
            }

            item = GetDbTypeEntity<string>(typeEntites);
            if (item != null)
            {
                clrTypeMappings.Add(typeof(string), item);
            }

            return clrTypeMappings;
        }

        /// <summary>
        /// Uses exact type equality, so no base type or nullable counterpart matches. Returns null
        /// when no entry has that CLR type.
        /// </summary>
        private DBTypeEntity GetDbTypeEntity<TType>(IList<OdbcDBTypeEntity> typeEntites)
        {
            return typeEntites.FirstOrDefault(m => m.ClrType == typeof(TType));
        }

        /// <summary>
        /// Returns driver type names mapped to CLR types, with the names compared ignoring case.
        /// </summary>
        private Dictionary<string, Type> GetDataTypes(DbConnection dbConnection)
        {
            var dataTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            try
            {
                // The connection is not opened here; the empty map leaves the fixed list
                // unchanged.
                if (dbConnection.State != ConnectionState.Open)
                {
                    return dataTypes;
                }

                DataTable dt = dbConnection.GetSchema(DataTypeSchemaInfo.SCHEMANAME);

                foreach (var item in dt.Rows)
                {
                    if (item is DataRow dr)
                    {
                        var name = DataTableExtensions.GetCellValue<string>(dt, dr, DataTypeSchemaInfo.TYPENAME);
                        var type = DataTableExtensions.GetCellValue<string>(dt, dr, DataTypeSchemaInfo.CLRTYPENAME);
                        // Rows without a CLR type name are skipped. Type.GetType returns null for
                        // names it cannot load, and the check below drops those rows.
                        if (string.IsNullOrWhiteSpace(type))
                        {
                            continue;
                        }
                        var clrType = Type.GetType(type);

                        // When the driver lists a name twice, the first row wins.
                        if (!dataTypes.ContainsKey(name) && clrType != null)
                        {
                            dataTypes.Add(name, clrType);
                        }
                    }
                }

            }
            catch
            {
                //noop
            }

            // Also reached after a swallowed exception, so the map may hold only the rows read
            // before the failure.
            return dataTypes;
        }

        /// <summary>
        /// Holds the name of the schema collection and of the two columns read from it: the type
        /// name and the CLR type name.
        /// </summary>
        private class DataTypeSchemaInfo
        {
            public const string SCHEMANAME = "DataTypes";
            public const string TYPENAME = "TYPENAME";
            public const string CLRTYPENAME = "DATATYPE";
        }
    }
}
