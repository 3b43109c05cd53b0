/*
 * Builds a case-insensitive catalogue of database type entities for one connection and resolves
 * lookups by type name or by CLR type. The constructor starts from a fixed list of built-in
 * entities. When the connection is open, it reads the provider's "DataTypes" schema and replaces
 * any entity whose CLR type the schema reports differently. From the final list it builds a name
 * map, a separate alias map and a CLR-type map. Both Find overloads fall back to the varchar
 * entity when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard;

internal class CustomDBTypeEntityCollection : DBTypeEntityCollection
{
    /// <summary>
    /// Only the fourteen CLR types probed in CreateClrTypeMappings can be keys. Each maps to the
    /// first entity in list order with that exact CLR type.
    /// </summary>
    private readonly IDictionary<Type, DBTypeEntity> _clrTypeMappings;
    /// <summary>
    /// Built from the final list, so entity names must stay unique ignoring case, or ToDictionary
    /// throws.
    /// </summary>
    private readonly IDictionary<string, DBTypeEntity> _dbTypeMappings;

    #region DataTypes

    /// <summary>
    /// Several names share a CLR type (decimal, money, smallmoney and numeric all use decimal), so
    /// the order of the constructor's list decides which one a CLR lookup returns.
    /// </summary>
    private readonly CustomDBTypeEntity _bigInt = new("bigint", typeof(long), -1, -1, 0, 80, DbType.Int64);
    private readonly CustomDBTypeEntity _decimal = new("decimal", typeof(decimal), 18, 127, 5, 80, DbType.Decimal);
    private readonly CustomDBTypeEntity _double = new("double", typeof(double), -1, -1, 0, 80, DbType.Double);
    private readonly CustomDBTypeEntity _float = new("float", typeof(float), -1, -1, 0, 80, DbType.Double);
    private readonly CustomDBTypeEntity _int = new("int", typeof(int), -1, -1, 0, 80, DbType.Int32);
    private readonly CustomDBTypeEntity _money = new("money", typeof(decimal), -1, -1, 0, 80, DbType.Decimal);
    private readonly CustomDBTypeEntity _real = new("real", typeof(float), -1, -1, 0, 80, DbType.Decimal);
    private readonly CustomDBTypeEntity _smallInt = new("smallint", typeof(short), -1, -1, 0, 80, DbType.Int16);
    private readonly CustomDBTypeEntity _smallMoney = new("smallmoney", typeof(decimal), -1, -1, 0, 80, DbType.Decimal);
    private readonly CustomDBTypeEntity _tinyInt = new("tinyint", typeof(byte), -1, -1, 0, 80, DbType.Byte);
    private readonly CustomDBTypeEntity _numeric = new("numeric", typeof(decimal), 18, 127, 5, 80, DbType.Decimal);
    private readonly CustomDBTypeEntity _unsignedBigint = new("unsigned bigint", typeof(ulong), -1, -1, 0, 80, DbType.UInt64);
    private readonly CustomDBTypeEntity _unsignedInt = new("unsigned int", typeof(uint), -1, -1, 0, 80, DbType.UInt32);
    private readonly CustomDBTypeEntity _unsignedSmallint = new("unsigned smallint", typeof(ushort), -1, -1, 0, 80, DbType.UInt16);
    private readonly CustomDBTypeEntity _char = new("char", typeof(string), -1, 32767, 10, 0, DbType.String);
    private readonly CustomDBTypeEntity _nchar = new("nchar", typeof(string), -1, 32767, 10, 0, DbType.String);
    private readonly CustomDBTypeEntity _longVarchar = new("long varchar", typeof(string), -1, -1, 0, 0, DbType.String);
    private readonly CustomDBTypeEntity _nvarchar = new("nvarchar", typeof(string), -1, 32767, 10, 0, DbType.String);
    private readonly CustomDBTypeEntity _varchar = new("varchar", typeof(string), -1, 32767, 10, 0, DbType.String);
    private readonly CustomDBTypeEntity _xml = new("xml", typeof(string), -1, -1, 0, 0, DbType.String);
    private readonly CustomDBTypeEntity _varbinary = new("varbinary", typeof(byte[]), -1, 32767, 50, 0, DbType.Binary);
    private readonly CustomDBTypeEntity _binary = new("binary", typeof(byte[]), -1, 32767, 50, 0, DbType.Binary);
    private readonly CustomDBTypeEntity _longBinary = new("long binary", typeof(byte[]), -1, -1, 0, 0, DbType.Binary);
    private readonly CustomDBTypeEntity _date = new("date", typeof(DateTime), -1, -1, 0, 80, DbType.Date);
    private readonly CustomDBTypeEntity _dateTime = new("datetime", typeof(DateTime), -1, -1, 0, 80, DbType.DateTime);
    private readonly CustomDBTypeEntity _time = new("time", typeof(TimeSpan), 18, -1, 0, 80, DbType.Time);
    private readonly CustomDBTypeEntity _timestamp = new("timestamp", typeof(DateTime), -1, -1, 0, 64, DbType.DateTime);
    private readonly CustomDBTypeEntity _bit = new("bit", typeof(bool), -1, -1, 0, 80, DbType.Boolean);
    private readonly CustomDBTypeEntity _uniqueidentifier = new("uniqueidentifier", typeof(Guid), -1, -1, 0, 78, DbType.Guid);

    #endregion DataTypes

    /// <summary>
    ///     Initializes a new instance of the DBTypeEntityCollection
    /// </summary>
    public CustomDBTypeEntityCollection(IDbConnection dbConnection)
    {
        // Order matters for the CLR map, where the first match wins. For example, typeof(decimal)
        // resolves to "decimal" and typeof(string) to "char", since each comes before its other
        // same-typed entries here.
        var datypeTypeEntites = new List<CustomDBTypeEntity>
        {
            _bigInt, _binary, _bit, _char, _date, _dateTime, _decimal, _double, _float, _int, _longBinary,
            _longVarchar, _money, _nchar, _numeric, _nvarchar, _real, _smallInt, _smallMoney, _time, _timestamp,
            _tinyInt, _uniqueidentifier, _unsignedBigint, _unsignedInt, _unsignedSmallint, _varbinary, _varchar, _xml
        };
        // A null connection throws inside GetDataTypes's try block and yields an empty result, as
        // a closed one does, so the built-ins stay as listed.
        var dataTypes = GetDataTypes((DbConnection)dbConnection);
        // Must run before the maps below are built, because it edits the list they are built from.
        UpdateTypeEntites(dataTypes, datypeTypeEntites);

        DBTypeEntrys = datypeTypeEntites;
        _dbTypeMappings = datypeTypeEntites.ToDictionary(m => m.Name, m => m as DBTypeEntity
            , StringComparer.OrdinalIgnoreCase);
        // These aliases are consulted only after the main name map, so a schema-reported type with
        // the same name takes precedence over its alias.
        ExDBTypeEntities = CreateExDbTypeMapping();
        _clrTypeMappings = CreateClrTypeMappings(datypeTypeEntites);
    }

    /// <summary>
    ///     Gets all DBTypeEntry's.
    /// </summary>
    public override IReadOnlyList<DBTypeEntity> DBTypeEntrys { get; }

    internal IReadOnlyDictionary<string, DBTypeEntity> ExDBTypeEntities { get; }

    /// <summary>
    ///     Gets the specified DBTypeEntry.
    /// </summary>
    /// <param name="typeName">The type name</param>
    /// <returns> An instance of the DBTypeEntry</returns>
    public override DBTypeEntity Find(string typeName)
    {
        // Null or whitespace names and unknown names both end at the varchar fallback, never at
        // null.
        if (!string.IsNullOrWhiteSpace(typeName) &&
            (_dbTypeMappings.TryGetValue(typeName, out var dbTypeEntity) ||
             ExDBTypeEntities.TryGetValue(typeName, out dbTypeEntity)))
        {
            return dbTypeEntity;
        }

        return _varchar;
    }

    /// <summary>
    ///     Gets the specified DBTypeEntry.
    /// </summary>
    /// <param name="clrType">The CLR type</param>
    /// <returns>An instance of the DBTypeEntry</returns>
    public override DBTypeEntity Find(Type clrType)
    {
        // byte[] is not among the mapped CLR types, so it always reaches the next check. That
        // check returns the _binary field itself, not whatever entity the list now holds under
        // "binary".
        if (clrType != null && _clrTypeMappings.TryGetValue(clrType, out var dbTypeEntity))
        {
            return dbTypeEntity;
        }

        if (clrType == typeof(byte[]))
        {
            return _binary;
        }

        // Null and unmapped types such as ulong or uint land here, even though "unsigned bigint"
        // and "unsigned int" entities exist.
        return _varchar;
    }

    #region Private methods

    /// <summary>
    /// Runs on the still-unindexed list. A replacement is appended at the end, so it comes after
    /// every remaining built-in in CLR-lookup order.
    /// </summary>
    private void UpdateTypeEntites(IDictionary<string, Type> dataTypes, IList<CustomDBTypeEntity> typeEntites)
    {
        foreach (var dataType in dataTypes)
        {
            var typeEntity = typeEntites.FirstOrDefault(t => t.Name.Equals(dataType.Key, StringComparison.OrdinalIgnoreCase));

            // A built-in is kept only when both its name and its CLR type agree with the schema. A
            // new name or a differing CLR type produces a fresh entity.
            if (typeEntity is null || typeEntity.ClrType != dataType.Value)
            {
                // For a name not in the list, typeEntity is null and the removal finds nothing, so
                // the entry is simply added.
                typeEntites.Remove(typeEntity);

                // String gets precision -1 and scale 0. Boolean and the numeric type codes SByte
                // through Decimal get precision 0 and scale -1. Other types (DateTime, Guid,
                // byte[], char) get 0 and 0. For example, schema "int" reported as System.Int64
                // becomes ("int", long, 0, -1, 0, 0, null).
                var precision = dataType.Value == typeof(string) ? -1 : 0;
                var scale = 0;
                var typeCode = Type.GetTypeCode(dataType.Value);
                if (typeCode == TypeCode.Boolean ||
                    typeCode >= TypeCode.SByte && typeCode <= TypeCode.Decimal)
                {
                    scale = -1;
                }

                // The replacement carries no DbType and zeros for the last two numbers, unlike the
                // built-in it replaces.
                typeEntites.Add(new CustomDBTypeEntity(dataType.Key,
                    dataType.Value, precision, scale, 0, 0, null));
            }
        }        
    }

    /// <summary>
    /// Each CLR type is probed once, so Add never sees a duplicate key. A type with no matching
    /// entity is left out, and Find(Type) then falls back.
    /// </summary>
    private IDictionary<Type, DBTypeEntity> CreateClrTypeMappings(IList<CustomDBTypeEntity> typeEntites)
    {
        Dictionary<Type, DBTypeEntity> typeMappings = new();

        var customDbTypeEntity = GetDbTypeEntity<int>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(int), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<long>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(long), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<DateTime>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(DateTime), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<Guid>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(Guid), customDbTypeEntity);
        }        

        customDbTypeEntity = GetDbTypeEntity<bool>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(bool), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<byte>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(byte), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<double>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(double), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<DateTimeOffset>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(DateTimeOffset), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<float>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(float), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<short>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(short), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<decimal>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(decimal), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<TimeSpan>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(TimeSpan), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<char>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(char), customDbTypeEntity);
        }

        customDbTypeEntity = GetDbTypeEntity<string>(typeEntites);
        if (customDbTypeEntity != null)
        {
            typeMappings.Add(typeof(string), customDbTypeEntity);
        }

        return typeMappings;
    }

    /// <summary>
    /// Uses exact Type equality, so a nullable or derived type does not match. Returns null when no
    /// entity has that CLR type.
    /// </summary>
    private DBTypeEntity GetDbTypeEntity<TType>(IList<CustomDBTypeEntity> typeEntites)
    {
        return typeEntites.FirstOrDefault(m => m.ClrType == typeof(TType));
    }

    /// <summary>
    /// Returns an empty map for a closed connection and does not open it. Any exception is
    /// swallowed and keeps the rows gathered so far, so the result may be partial.
    /// </summary>
    private Dictionary<string, Type> GetDataTypes(DbConnection dbConnection)
    {
        Dictionary<string, Type> types = new(StringComparer.OrdinalIgnoreCase);

        try
        {
            if (dbConnection.State != ConnectionState.Open)
            {
                return types;
            }

            DataTable dataTable = dbConnection.GetSchema(
DataTypeSchemaInfo.SCHEMANAME);
            foreach (var obj in dataTable.Rows)
            {
                if (obj is DataRow row)
                {
                    // GetCellValue returns null when the column is missing or the cell is DBNull.
                    var typeName = dataTable.GetCellValue<string>(row,
                        DataTypeSchemaInfo.TYPENAME);
                    var clrTypeName = dataTable.GetCellValue<string>(row,
                        DataTypeSchemaInfo.CLRTYPENAME);

                    if (string.IsNullOrWhiteSpace(clrTypeName))
                    {
                        continue;
                    }

                    // Type.GetType returns null for a name it cannot resolve, and such rows are
                    // skipped below.
                    Type? clrType = Type.GetType(clrTypeName);
                    // The first row per name wins, ignoring case. A null type name makes
                    // ContainsKey throw, which ends the loop through the catch.
                    if (types.ContainsKey(typeName) || clrType is null)
                    {
                        continue;
                    }

                    // Arrays are kept only as byte[]. For example, a type reported as
                    // System.Char[] is skipped.
                    if (clrType.IsArray && clrType != typeof(byte[]))
                    {
                        continue;
                    }

                    // Lowercasing does not change lookups, because the dictionary already compares
                    // names ignoring case.
                    types.Add(typeName.ToLowerInvariant(), clrType);
                }
            }
        }
        catch
        {
            // Ignore exception
        }

        return types;
    }

    /// <summary>
    /// Extended column types, mapped to the corresponding type entities.
    /// </summary>
    private Dictionary<string, DBTypeEntity> CreateExDbTypeMapping()
    {
        // These entities are neither in DBTypeEntrys nor in the CLR map, so they are reachable
        // only through Find(string). A new instance is created on every call.
        return new Dictionary<string, DBTypeEntity>(StringComparer.OrdinalIgnoreCase)
        {
            {"integer", new CustomDBTypeEntity("integer", typeof(int), -1, -1, 0, 80, DbType.Int32)},
            {"bool", new CustomDBTypeEntity("bool", typeof(bool), -1, -1, 0, 0, DbType.Boolean)},
            {"boolean", new CustomDBTypeEntity("boolean", typeof(bool), -1, -1, 0, 0, DbType.Boolean)},
            {"blob", new CustomDBTypeEntity("blob", typeof(byte[]), -1, -1, 0, 0, DbType.Binary)},
            {"guid", new CustomDBTypeEntity("guid", typeof(string), -1, -1, 0, 0, DbType.String)},
            {"wvarchar", new CustomDBTypeEntity("wvarchar", typeof(string), -1, -1, 0, 0, DbType.String)},
            {"wnvarchar", new CustomDBTypeEntity("wnvarchar", typeof(string), -1, -1, 0, 0, DbType.String)},
            {"double precision", new CustomDBTypeEntity("double precision", typeof(double), -1, -1, 0, 0, DbType.Double)},
        };
    }
    #endregion

    /// <summary>
    /// Names the schema collection to request and the two columns read from each row: the provider
    /// type name and the CLR type name.
    /// </summary>
    private class DataTypeSchemaInfo
    {
        public const string SCHEMANAME = "DataTypes";
        public const string TYPENAME = "TYPENAME";
        public const string CLRTYPENAME = "DATATYPE";
    }
}
