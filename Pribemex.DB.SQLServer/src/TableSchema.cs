/*
 * Reads SQL Server catalog metadata by running catalog queries and system stored procedures
 * through ExecuteSql, and turns each result row into schema objects: tables, columns, foreign
 * keys, indexes, primary keys and referencing tables. The public members are thin overloads that
 * forward to the Do* methods of TableSchemaBase. One overload takes a table's position and the
 * other takes an owner and table name. The protected overrides each fill a list from inside a row
 * callback and return it after ExecuteSql returns. Row values are read by ordinal through the
 * small constant classes, so each constant must match the column order of the query or procedure
 * it is used with.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Pribemex.DB.SQLServer
{
    internal class TableSchema:TableSchemaBase, ITableSchema
    {
        /// <summary>
        /// Selects user tables (type 'U') and system tables (type 'S') with four columns in the
        /// order object id, schema name, name and type; TableInfoIndex reads them by those
        /// positions.
        /// </summary>
        private readonly String _tableSqlText = "select object_id, " +
                "SCHEMA_NAME(schema_id), " +
                "name, type from sys.all_objects " +
                "where type = 'U' or type = 'S'";

        /// <summary>
        /// Lists every table with its remarks column; GetComments() keys these rows by owner and
        /// name so GetTables can attach a comment to each table without one query per table.
        /// </summary>
        private readonly String _tableCommentsSqlText = "execute sp_tables @table_type=\"'TABLE'\"";

        /// <summary>
        /// The two systypes subqueries give the column's declared type name (matched on
        /// user_type_id) and its base type name (matched on system_type_id). Only the first
        /// syscomments row of the default definition is joined, and {0} takes the owner-qualified
        /// table name.
        /// </summary>
        private readonly String _tableColumnSqlText = @"
select cols.column_id, 
       cols.name, 
       (select name from sys.systypes typs where cols.system_type_id = typs.xtype and cols.user_type_id=typs.xusertype) userType, 
       (select name from sys.systypes typs where cols.system_type_id = typs.xtype and cols.system_type_id=typs.xusertype) sysType, 
       max_length, 
       precision, 
       scale, 
       is_nullable, 
       null as comments, 
       defs.text,
       cols.is_identity
  from sys.all_columns cols 
  left join sys.syscomments defs on defs.id = cols.default_object_id and defs.colid = 1
 where cols.object_id = object_id('{0}')";

        /// <summary>
        /// Returns one row per key column for each foreign key declared on the given table; {0} is
        /// the table name and {1} the owner.
        /// </summary>
        private readonly String _foreignKeySqlText = "execute sp_fkeys @fktable_name ='{0}', @fktable_owner='{1}'";

        private readonly String _indexSqlText = "select * from sys.indexes where object_id = OBJECT_ID('{0}.{1}')";

        /// <summary>
        /// Same as the index query but keeps only the primary key row, so GetPrimaryKey reuses the
        /// IndexInfoIndex positions.
        /// </summary>
        private readonly String _primaryKeySqlText = "select * from sys.indexes where object_id = OBJECT_ID('{0}.{1}') and is_primary_key = 1";

        /// <summary>
        /// Returns the key columns of one named index; GetIndexColumns reads them through the
        /// sp_statistics positions in IndexInfoIndex.
        /// </summary>
        private readonly String _indexColumnSqlText = "execute sp_statistics @table_name='{0}', " +
            "@table_owner='{1}', @index_name='{2}'";

        /// <summary>
        /// Filters sp_fkeys on the referenced (primary key) side, so the rows describe tables whose
        /// foreign keys point at the given table.
        /// </summary>
        private readonly String _dependentTableSqlText = "execute sp_fkeys @pktable_name='{0}', " +
            "@pktable_owner='{1}'";

        private readonly String _tableIdSqlText = "select OBJECT_ID('{0}')";

        private readonly String _tableCommentsSqlText1
            = "execute sp_tables @table_type=\"'TABLE'\", @table_owner='{0}', @table_name='{1}'";

        private static class TableInfoIndex
        {
            public const int OBJECTID_INDEX = 0;
            public const int OWNER_INDEX = 1;
            public const int NAME_INDEX = 2;
            public const int TYPE_INDEX = 3;
            public const int COMMENT_INDEX = 4;
        }

        private static class ColumnInfoIndex
        {
            public const int NUMBER_INDEX = 0;
            public const int NAME_INDEX = 1;
            public const int UDATATYPE_INDEX = 2;
            public const int SDATATYPE_INDEX = 3;
            public const int LENGTH_INDEX = 4;
            public const int PRECISION_INDEX = 5;
            public const int SCALE_INDEX = 6;
            public const int NULLABLE_INDEX = 7;
            public const int COMMENT_INDEX = 8;
            public const int DEFAULTVALUE_INDEX = 9;
            public const int IDENTITY_INDEX = 10;
        }

        /// <summary>
        /// Ordinal positions in the sp_fkeys result, which lists primary key owner and table before
        /// foreign key owner, table and column, then the key sequence, delete rule and constraint
        /// name.
        /// </summary>
        private static class ForeignKeyIndex
        {
            public const int OWNER_INDEX = 5;
            public const int TABLE_INDEX = 6;
            public const int COLUMNNAME_INDEX = 7;
            public const int NAME_INDEX = 11;
            public const int PKTABLENAME_INDEX = 2;
            public const int DELETERULE_INDEX = 10;
            public const int PKTABLEOWNER_INDEX = 1;
        }

        /// <summary>
        /// NAME, CLUSTERED, UNIQUE and ISPRIMARYKEY are positions in the sys.indexes rows.
        /// COLUMNSEQ, COLUMNNAME and ASCENDING are positions in the sp_statistics rows, so the
        /// shared value 8 is read against two different result sets.
        /// </summary>
        private static class IndexInfoIndex
        {
            public const int NAME_INDEX = 1;
            public const int CLUSTERED_INDEX = 4;
            public const int UNIQUE_INDEX = 5;
            public const int COLUMNSEQ_INDEX = 7;
            public const int COLUMNNAME_INDEX = 8;
            public const int ASCENDING_INDEX = 9;
            public const int ISPRIMARYKEY_INDEX = 8;

        }
        /// <summary>
        /// Positions in the sp_fkeys rows returned by the dependent table query.
        /// </summary>
        private static class DependentTaleIndex
        {
            public const int FKTABLEOWNER_INDEX = 5;
            public const int FKTABLENAME_INDEX = 6;
            public const int KEYSEQ_INDEX = 8;
        }
        public TableSchema(IDBDriver dbDriver):base(dbDriver)
        {
        }

        /// <summary>
        /// Each overload pair below takes either a table position or an owner and name and forwards
        /// to the matching Do* method of the base class.
        /// </summary>
        public int GetCount()
        {
            return DoGetCount();
        }

        public String GetName(int tableIndex)
        {
            return DoGetName(tableIndex);
        }

        public String GetOwner(int tableIndex)
        {
            return DoGetOwner(tableIndex);
        }

        public String GetComments(int tableIndex)
        {
            return DoGetComments(tableIndex);
        }

        public String GetComments(string strOwner, string strTable)
        {
            // Builds the sp_tables call filtered to one owner and table, with quotes doubled in
            // both values, and leaves running it to DoGetComments.
            return DoGetComments(string.Format(_tableCommentsSqlText1, EscapeLiteral(strOwner), EscapeLiteral(strTable)));
        }
        public int GetObjectId(int tableIndex)
        {
            return DoGetObjectId(tableIndex);
        }

        public int GetObjectId(string strOwner, string strTable)
        {
            // OBJECT_ID is given the owner-qualified name as one literal, so a name like
            // dbo.Order's becomes 'dbo.Order''s'.
            return DoGetObjectId(String.Format(_tableIdSqlText, EscapeLiteral(strOwner + "." + strTable)));
        }
        public bool IsSystem(int tableIndex)
        {
            return DoGetIsSystem(tableIndex);
        }

        public bool IsSystem(string strOwner, string strTable)
        {
            // Treats a negative object id as a system table, since SQL Server gives system objects
            // negative ids.
            return GetObjectId(strOwner, strTable) < 0;
        }
        public int GetColumnCount(int tableIndex)
        {
            return DoGetColumnCount(tableIndex);
        }

        public int GetColumnCount(string strOwner, string strTable)
        {
            return DoGetColumnCount(strOwner, strTable);
        }
        public String GetColumnName(int tableIndex, int columnIndex)
        {
            return DoGetColumnName(tableIndex, columnIndex);
        }

        public String GetColumnName(string strOwner, string strTable, int iColumnIndex)
        {
            return DoGetColumnName(strOwner, strTable, iColumnIndex);
        }

        public IColumnSchema GetColumnInfo(int tableIndex, int columnIndex)
        {
            return DoGetColumn(tableIndex,columnIndex);
        }

        public IColumnSchema GetColumnInfo(string strOwner, string strTable, int iColumnIndex)
        {
            return DoGetColumn(strOwner, strTable, iColumnIndex);
        }

        public int GetForeignKeyCount(int tableIndex)
        {
            return DoGetForeignKeyCount(tableIndex);
        }

        public int GetForeignKeyCount(string strOwner, string strTable)
        {
            return DoGetForeignKeyCount(strOwner, strTable);
        }

        public String GetForeignKeyName(int tableIndex, int foreignKeyIndex)
        {
            return DoGetForeignKeyName(tableIndex, foreignKeyIndex);
        }

        public String GetForeignKeyName(string strOwner, string strTable, int iForeignKeyIndex)
        {
            return DoGetForeignKeyName(strOwner, strTable, iForeignKeyIndex);
        }

        public IForeignKeySchema GetForeignKeyInfo(int tableIndex, int foreignKeyIndex)
        {
            return DoGetForeignKeyInfo(tableIndex, foreignKeyIndex);
        }

        public IForeignKeySchema GetForeignKeyInfo(string strOwner, string strTable, int iForeignKeyIndex)
        {
            return DoGetForeignKeyInfo(strOwner, strTable, iForeignKeyIndex);
        }

        public int GetIndexCount(int tableIndex)
        {
            return DoGetIndexCount(tableIndex);
        }

        public int GetIndexCount(string strOwner, string strTable)
        {
            return DoGetIndexCount(strOwner, strTable);
        }

        public String GetIndexName(int tableIndex, int indexIndex)
        {
            return DoGetIndexName(tableIndex, indexIndex);
        }

        public String GetIndexName(string strOwner, string strTable, int iIndexIndex)
        {
            return DoGetIndexName(strOwner, strTable, iIndexIndex);
        }

        public IIndexSchema GetIndexInfo(int tableIndex, int indexIndex)
        {
            return DoGetIndexInfo(tableIndex, indexIndex);
        }

        public IIndexSchema GetIndexInfo(string strOwner, string strTable, int iIndexIndex)
        {
            return DoGetIndexInfo(strOwner, strTable, iIndexIndex);
        }

        public int GetPrimaryKeyCount(int tableIndex)
        {
            return DoGetPrimaryKeyCount(tableIndex);
        }

        public int GetPrimaryKeyCount(string strOwner, string strTable)
        {
            return DoGetPrimaryKeyCount(strOwner, strTable);
        }

        public String GetPrimaryKeyName(int tableIndex, int primaryKeyIndex)
        {
            return DoGetPrimaryKeyName(tableIndex, primaryKeyIndex);
        }

        public String GetPrimaryKeyName(string strOwner, string strTable, int iPrimaryKeyIndex)
        {
            return DoGetPrimaryKeyName(strOwner, strTable, iPrimaryKeyIndex);
        }

        public IPrimaryKeySchema GetPrimaryKeyInfo(int tableIndex, int primaryKeyIndex)
        {
            return DoGetPrimaryKeyInfo(tableIndex, primaryKeyIndex);
        }

        public IPrimaryKeySchema GetPrimaryKeyInfo(string strOwner, string strTable, int iPrimaryKeyIndex)
        {
            return DoGetPrimaryKeyInfo(strOwner, strTable, iPrimaryKeyIndex);
        }
        public int GetDependentTableCount(int iTableIndex)
        {
            return DoGetDependentTableCount(iTableIndex);
        }

        public int GetDependentTableCount(String strOwner, String strName)
        {
            return DoGetDependentTableCount(strOwner, strName);
        }
        public int GetDependentTableSequence(int iTableIndex, int iDependentTableIndex)
        {
            return DoGetDependentTableSequence(iTableIndex, iDependentTableIndex);
        }

        public int GetDependentTableSequence(String strOwner, String strName, int iDependentTableIndex)
        {
            return DoGetDependentTableSequence(strOwner, strName, iDependentTableIndex);
        }

        public String GetDependentTableName(int iTableIndex, int iDependentTableIndex)
        {
            return DoGetDependentTableName(iTableIndex, iDependentTableIndex);
        }

        public String GetDependentTableName(String strOwner, String strName, int iDependentTableIndex)
        {
            return DoGetDependentTableName(strOwner, strName, iDependentTableIndex);
        }
        public String GetDependentTableOwner(int iTableIndex, int iDependentTableIndex)
        {
            return DoGetDependentTableOwner(iTableIndex, iDependentTableIndex);
        }

        public String GetDependentTableOwner(String strOwner, String strName, int iDependentTableIndex)
        {
            return DoGetDependentTableOwner(strOwner, strName, iDependentTableIndex);
        }

        protected override IList<DBObject> GetTables()
        {
            List<DBObject> tables = new List<DBObject> ();
            // Comments are loaded first so the callback can look each table up by its "owner.name"
            // key. A table missing from the sp_tables result keeps a null comment.
            IReadOnlyDictionary<string, string> comments = GetComments();
            Action<IDataReader> callback = reader =>
            {
                reader.GetInt(TableInfoIndex.OBJECTID_INDEX, out int objectId);
                reader.GetString(TableInfoIndex.OWNER_INDEX, out string owner);
                reader.GetString(TableInfoIndex.NAME_INDEX, out string name);
                reader.GetString(TableInfoIndex.TYPE_INDEX, out string type);

                if (!comments.TryGetValue(owner + "." + name, out string comment))
                    comment = null;

                // The system flag depends only on the schema name, not on the 'U' or 'S' type read
                // above.
                var isSystem = _sqlHelper.IsSystemOwner(owner);

                tables.Add(new DBObject(objectId, name, name, owner, comment, isSystem));
            };

            ExecuteSql(_tableSqlText, callback);   
            return tables;
        }


        protected override IList<IColumnSchema> GetColumns(String strOwner, String strName)
        {
            List<IColumnSchema> columns = new List<IColumnSchema>();
            Action<IDataReader> callback = reader =>
            {                 
                reader.GetString(ColumnInfoIndex.NAME_INDEX, out String columnName); 
                reader.GetInt(ColumnInfoIndex.NUMBER_INDEX, out int columnId);
                reader.GetShort(ColumnInfoIndex.LENGTH_INDEX, out short columnLength);
                reader.GetBool(ColumnInfoIndex.NULLABLE_INDEX, out bool nullable);
                reader.GetString(ColumnInfoIndex.SDATATYPE_INDEX, out string columnSysDataType);
                reader.GetString(ColumnInfoIndex.UDATATYPE_INDEX, out string columnUserDataType);
                reader.GetBool(ColumnInfoIndex.IDENTITY_INDEX, out bool isIdentity);

                // Uses the base type unless it came back empty or the declared type is sysname. A
                // sysname column therefore keeps "sysname" as its type, and a column of another
                // alias type is reported by its base type.
                var columnType = columnSysDataType;
                if (string.IsNullOrWhiteSpace(columnType) || "sysname".Equals(columnUserDataType))
                    columnType = columnUserDataType;

                String comment = null;
                // The query selects null for the comments column, so as it stands every column's
                // comment stays null; a failed IsDBNull call also leaves it null.
                if(reader.IsDBNull(ColumnInfoIndex.COMMENT_INDEX, out var isDbNull) == DBDriverConstants.SUCCESS && !isDbNull)
                    reader.GetString(ColumnInfoIndex.COMMENT_INDEX, out comment);

                object defaultValue = null;
                // When present, the default is the text of the default definition as stored in
                // syscomments, taken as an object; with no default it stays null.
                if (reader.IsDBNull(ColumnInfoIndex.DEFAULTVALUE_INDEX, out isDbNull) == DBDriverConstants.SUCCESS && !isDbNull)
                    reader.GetValue(ColumnInfoIndex.DEFAULTVALUE_INDEX, out defaultValue);

                // Precision and scale fall back to 0 when the catalog value is null or cannot be
                // read.
                byte columnPrecision = 0;
                if (reader.IsDBNull(ColumnInfoIndex.PRECISION_INDEX, out isDbNull) == DBDriverConstants.SUCCESS && !isDbNull)
                    reader.GetByte(ColumnInfoIndex.PRECISION_INDEX, out columnPrecision);

                byte columnScale = 0;
                if (reader.IsDBNull(ColumnInfoIndex.SCALE_INDEX, out isDbNull) == DBDriverConstants.SUCCESS && !isDbNull)
                    reader.GetByte(ColumnInfoIndex.SCALE_INDEX, out columnScale);

                // max_length is in bytes and nvarchar and nchar store two bytes per character, so
                // nvarchar(50) with max_length 100 is reported as 50. The > 1 guard leaves -1,
                // used for MAX types, unchanged. A sysname column keeps its byte length because
                // its type name is not nvarchar.
                if (columnLength > 1)
                {
                    if (columnType.Equals("nvarchar", StringComparison.OrdinalIgnoreCase)
                        || columnType.Equals("nchar", StringComparison.OrdinalIgnoreCase))
                        columnLength /= 2;
                }

                var fullDataType = _sqlHelper.GetFullDataTypeName(columnType, columnLength, columnPrecision, columnScale);
                // column_id starts at 1, so subtracting one gives the zero-based column number the
                // schema objects use.
                columns.Add(new ColumnSchema(columnId-1, columnName, strName, columnType, columnLength,
                    nullable, comment, defaultValue, columnPrecision, columnScale, isIdentity, fullDataType));
            };

            // The whole owner.name is escaped and passed as one literal to object_id().
            ExecuteSql(String.Format(_tableColumnSqlText, EscapeLiteral(strOwner + "." + strName)), callback);
            return columns;
        }

        protected override IList<IForeignKeySchema> GetForeignKey(String strOwner, String strName)
        {
            List<ForeignKeySchemaBase> foreignKeys = new ();

            Action<IDataReader> callback = reader =>
            {

                reader.GetString(ForeignKeyIndex.NAME_INDEX, out string name);
                reader.GetString(ForeignKeyIndex.COLUMNNAME_INDEX, out string columnName);

                // sp_fkeys returns one row per key column. Rows whose constraint name has been
                // seen already only add a column. The first column is numbered 1, and each later
                // one is Count + 1, so the second column gets 2.
                ForeignKeySchemaBase fk = foreignKeys.FirstOrDefault(m => m.GetName().Equals(name));
                if (fk != null)
                {
                    fk.Columns.Add(new(fk.Columns.Count + 1, columnName));
                    return;
                }

                // Table, owner and delete rule are read only from the first row of a constraint,
                // because every row of the same key repeats them.
                reader.GetString(ForeignKeyIndex.OWNER_INDEX, out String fkTableOwner);
                reader.GetString(ForeignKeyIndex.TABLE_INDEX, out String fkTableName);

                reader.GetString(ForeignKeyIndex.PKTABLENAME_INDEX, out String pkTableName);
                reader.GetString(ForeignKeyIndex.PKTABLEOWNER_INDEX, out String pkTableOwner);

                reader.GetShort(ForeignKeyIndex.DELETERULE_INDEX, out short deleteRule);
                ForeignKeySchemaBase foreignKey = new (name, fkTableName, fkTableOwner, pkTableName, pkTableOwner, deleteRule);
                foreignKey.Columns.Add(new(1, columnName));
                foreignKeys.Add(foreignKey);
            };

            // The query runs to completion before the list is converted, so every multi-column key
            // already holds all its columns when returned.
            ExecuteSql(String.Format(_foreignKeySqlText, EscapeLiteral(strName), EscapeLiteral(strOwner)), callback);
            return foreignKeys.ToList<IForeignKeySchema>();
        }

        protected override IList<IIndexSchema> GetIndex(String strOwner, String strName)
        {
            List<IndexSchemaBase> indexes = new ();

            Action<IDataReader> callback = reader =>
            {
                // sys.indexes has a row with no name for a table stored as a heap; skipping it
                // keeps only real indexes.
                reader.IsDBNull(IndexInfoIndex.NAME_INDEX, out bool isDbNull);
                if (isDbNull)
                    return;

                reader.GetString(IndexInfoIndex.NAME_INDEX, out String name);
                reader.GetBool(IndexInfoIndex.UNIQUE_INDEX, out bool unique);

                reader.GetString(IndexInfoIndex.CLUSTERED_INDEX, out String clustered);
                // type_desc is matched exactly, so only "CLUSTERED" counts and values such as
                // "NONCLUSTERED" give false.
                bool isClustered = "CLUSTERED".Equals(clustered);

                reader.GetBool(IndexInfoIndex.ISPRIMARYKEY_INDEX, out bool isPrimaryKey);

                indexes.Add(new (name, strName, strOwner, unique, isClustered, isPrimaryKey));
            };

            ExecuteSql(String.Format(_indexSqlText, EscapeLiteral(strOwner), EscapeLiteral(strName)), callback);
            // Runs one sp_statistics call per index after the index query has finished, so a table
            // with n indexes costs n + 1 round trips. ForEach runs at once inside the loop, so the
            // captured i still points at the index being filled.
            for (int i = 0; i < indexes.Count; i++)
            {
                KeyValuePair<bool, List<KeyValuePair<int, string>>> typedata = GetIndexColumns(strName, strOwner, indexes[i].GetName());
                indexes[i].Ascending = typedata.Key;
                typedata.Value.ForEach(column => indexes[i].Columns.Add(column));
            }
            return indexes.ToList<IIndexSchema>();
        }

        protected override IList<IPrimaryKeySchema> GetPrimaryKey(String strOwner, String strName)
        {
            List<PrimaryKeySchemaBase> primaryKeys = new ();

            Action<IDataReader> callback = reader =>
            {
                reader.IsDBNull(IndexInfoIndex.NAME_INDEX, out bool isDbNull);
                if (isDbNull)
                    return;

                reader.GetString(IndexInfoIndex.NAME_INDEX, out String name);

                reader.GetString(IndexInfoIndex.CLUSTERED_INDEX, out String clustered);
                bool isClustered = "CLUSTERED".Equals(clustered);

                primaryKeys.Add(new (name, strName, strOwner, isClustered));
            };

            ExecuteSql(String.Format(_primaryKeySqlText, EscapeLiteral(strOwner), EscapeLiteral(strName)), callback);
            // Fills each primary key's columns the same way as the index loop. The ascending flag
            // returned by GetIndexColumns is ignored here.
            for (int i = 0; i < primaryKeys.Count; i++)
                GetIndexColumns(strName, strOwner, primaryKeys[i].GetName()).Value.ForEach(column => primaryKeys[i].Columns.Add(column));
            return primaryKeys.ToList<IPrimaryKeySchema>();
        }

        protected override IList<DBObject> GetDependentTable(String strOwner, String strName)
        {
            List<DBObject> tables = new List<DBObject>();
            Action<IDataReader> callback = reader => {
                reader.GetString(DependentTaleIndex.FKTABLEOWNER_INDEX, out String owner);
                reader.GetString(DependentTaleIndex.FKTABLENAME_INDEX, out String name);
                reader.GetShort(DependentTaleIndex.KEYSEQ_INDEX, out short iNumber);

                // sp_fkeys returns one row per key column, so a table referencing this one through
                // a two-column key would appear twice. Only the first row per owner and name is
                // kept, and its key sequence becomes Number. Object id 0, an empty comment and a
                // false system flag are fixed values, not read from the catalog.
                if (!tables.Any(m => m.Name.Equals(name) && m.Owner.Equals(owner)))
                    tables.Add(new DBObject(0, name, name, owner, string.Empty, false) { Number = iNumber });
            };
            ExecuteSql(String.Format(_dependentTableSqlText, EscapeLiteral(strName), EscapeLiteral(strOwner)), callback);
            return tables;
        }

        /// <summary>
        /// Returns the index's direction flag paired with its (sequence, column name) entries in
        /// result order. Rows with no column name are skipped. The flag starts true and each row
        /// overwrites it, so the last column read decides. For columns A then D the result is
        /// false, and an index with no column rows reports true.
        /// </summary>
        private KeyValuePair<bool, List<KeyValuePair<int, string>>> GetIndexColumns(String tableName, String tableOwner, String indexName)
        {
            bool isAsscending = true;
            List<KeyValuePair<int, String>> columns = new List<KeyValuePair<int, String>>();
            Action<IDataReader> callback = reader =>
            {
                reader.IsDBNull(IndexInfoIndex.COLUMNNAME_INDEX, out bool isDbNull);
                if (isDbNull)
                    return;

                reader.GetString(IndexInfoIndex.COLUMNNAME_INDEX, out String columnName);
                reader.GetShort(IndexInfoIndex.COLUMNSEQ_INDEX, out Int16 columnSequence);
                reader.GetString(IndexInfoIndex.ASCENDING_INDEX, out string ascending);
                // "A" marks an ascending column; any other collation value makes the flag false
                // until a later row sets it again.
                isAsscending = "A".Equals(ascending);
                columns.Add(new KeyValuePair<int, String>(columnSequence, columnName));
            };

            ExecuteSql(String.Format(_indexColumnSqlText, EscapeLiteral(tableName), EscapeLiteral(tableOwner), EscapeLiteral(indexName)), callback);
            return new KeyValuePair<bool, List<KeyValuePair<int, String>>>(isAsscending, columns);
        }

        private IReadOnlyDictionary<string, string> GetComments()
        {
            // https://learn.microsoft.com/en-us/sql/relational-databases/stored-procedures/sp-tables-transact-sql?view=sql-server-ver16#results

            Dictionary<string, string> dic = new Dictionary<string, string>();
            Action<IDataReader> callback = reader =>
            {
                // Ordinals 1, 2 and 4 are the owner, name and remarks columns of the sp_tables
                // result.
                reader.GetString(1, out string owner);
                reader.GetString(2, out string tableName);
                reader.GetValue(4, out var comment);
                // A database null remark becomes a C# null so the dictionary never holds
                // DBNull.Value.
                string commentStr = (comment != null && comment != DBNull.Value) ? comment.ToString() : null;
                // Dictionary.Add throws if the same "owner.name" key is added twice.
                dic.Add(owner + "." + tableName, commentStr);
            };

            ExecuteSql(_tableCommentsSqlText, callback);
            
            return dic;
        }

        /// <summary>
        /// Doubles single quotes so the value can sit inside a '...' literal: O'Brien becomes
        /// O''Brien. A null value stays null, and string.Format then writes it as an empty string.
        /// </summary>
        private static String EscapeLiteral(String value)
        {
            return value?.Replace("'", "''");
        }
    }
}
