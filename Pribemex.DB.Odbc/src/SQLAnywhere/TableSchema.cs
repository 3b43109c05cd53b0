/*
 * Reads table metadata from the SQL Anywhere system catalog: tables, columns, foreign keys,
 * indexes, primary keys and the tables that reference a given table. Each public member forwards
 * to a Do* helper of TableSchemaBase. One overload takes a table position and the other takes an
 * owner and a table name. Each protected override formats one catalog query, putting owner and
 * name inside quoted literals after EscapeLiteral. It runs the query through ExecuteSql and turns
 * each row into a schema object in a local list. Row values are read by position through the small
 * constant classes, whose values must follow the select list of the matching query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere;

internal class TableSchema : TableSchemaBase, ITableSchema
{
    /// <summary>
    /// Lists every catalog table except views, with its object id, its creator's user name and its
    /// remarks, in the column order of TableInfoIndex. The left join keeps a table even when no
    /// user row matches its creator.
    /// </summary>
    private readonly string _tableSqlText =
        @"
select tab.object_id, usr.user_name, tab.table_name, tab.remarks 
  from sys.SYSTABLE tab 
  left join sys.SYSUSER usr on tab.creator = usr.user_id
 where tab.table_type <> 'VIEW' ";

    /// <summary>
    /// Placeholder {0} is the table name and {1} the owner, the reverse of the other owner/table
    /// queries. Rows come sorted by colno, and syslength is the value later read as the scale.
    /// </summary>
    private readonly string _tableColumnSqlText =
        "select tname, cname, colno, coltype, length, syslength, nulls, remarks, default_value from SYS.SYSCOLUMNS where tname = '{0}' and creator = '{1}' order by colno";

    /// <summary>
    /// Joins each foreign-key index to its SYSFOREIGNKEYS row on creator, table and role name to
    /// get the referenced table and its owner. The delete rule is always the constant 1. {0} is the
    /// owner and {1} the table.
    /// </summary>
    private readonly string _foreignKeySqlText =
        @"
select indx.iname, indx.creator, indx.tname, fks.primary_tname, indx.colnames, 1 as deleterule, fks.primary_creator 
  from sys.SYSINDEXES indx 
  left join sys.SYSFOREIGNKEYS fks 
    on indx.creator=fks.foreign_creator and indx.tname=fks.foreign_tname and indx.iname=fks.role
 where indx.indextype='Foreign Key' and indx.creator='{0}' and indx.tname='{1}'";

    /// <summary>
    /// Returns the table's indexes other than primary and foreign keys. isunique is 1 when the
    /// upper-cased type is 'UNIQUE' or 'UNIQUE CONSTRAINT', and 0 otherwise.
    /// </summary>
    private readonly string _indexSqlText =
        @"
select iname, colnames, case upper(indextype) when 'UNIQUE CONSTRAINT' then 1 when 'UNIQUE' then 1 else 0 end as isunique
  from sys.SYSINDEXES 
 where indextype != 'Primary Key' and indextype != 'Foreign Key' and creator='{0}' and tname = '{1}'";

    /// <summary>
    /// Primary-key indexes of one table. colnames holds all key columns in one comma-separated
    /// string, which ParseColumns splits.
    /// </summary>
    private readonly string _primaryKeySqlText =
        "select iname, colnames from sys.SYSINDEXES where indextype='Primary Key' and creator='{0}' and tname='{1}'";

    private readonly string _indexColumnSqlText =
        "execute sp_statistics @table_name='{0}', @table_owner='{1}', @index_name='{2}'";

    /// <summary>
    /// Lists the tables whose foreign keys point at the given owner and table. There is one row per
    /// foreign key, so a table with two such keys appears twice, and seq is always 1.
    /// </summary>
    private readonly string _dependentTableSqlText =
        "select foreign_creator, foreign_tname, 1 as seq from sys.SYSFOREIGNKEYS where primary_creator = '{0}' and primary_tname = '{1}' ";

    /// <summary>
    /// object_id receives the single string 'owner.table', which GetObjectId builds and escapes as
    /// a whole.
    /// </summary>
    private readonly string _tableIdSqlText = "select object_id('{0}')";

    private readonly string _tableCommentSqlText =
        "select remarks from sys.SYSTABLE where object_id=object_id('{0}')";

    public TableSchema(IDBDriver dbDriver) : base(dbDriver)
    {
    }

    /// <summary>
    /// Positions in the select list of _tableSqlText.
    /// </summary>
    private static class TableInfoIndex
    {
        public const int OBJECTID_INDEX = 0;
        public const int OWNER_INDEX = 1;
        public const int NAME_INDEX = 2;
        public const int COMMENT_INDEX = 3;
    }

    /// <summary>
    /// Positions in the column query's select list, from tname at 0 to default_value at 8.
    /// </summary>
    private static class ColumnInfoIndex
    {
        public const int TABLE_INDEX = 0;
        public const int NAME_INDEX = 1;
        public const int NUMBER_INDEX = 2;
        public const int DATATYPE_INDEX = 3;
        public const int LENGTH_INDEX = 4;
        public const int SCALE_INDEX = 5;
        public const int NULLABLE_INDEX = 6;
        public const int COMMENT_INDEX = 7;
        public const int DEFAULTVALUE_INDEX = 8;
    }

    /// <summary>
    /// Positions in the foreign-key query. PKTABLEOWNER_INDEX is last because primary_creator is
    /// the seventh selected column.
    /// </summary>
    private static class ForeignKeyIndex
    {
        public const int NAME_INDEX = 0;
        public const int OWNER_INDEX = 1;
        public const int TABLE_INDEX = 2;
        public const int PKTABLENAME_INDEX = 3;
        public const int COLUMNNAME_INDEX = 4;
        public const int DELETERULE_INDEX = 5;
        public const int PKTABLEOWNER_INDEX = 6;
    }

    /// <summary>
    /// Positions of iname, colnames and isunique in _indexSqlText.
    /// </summary>
    private static class IndexInfoIndex
    {
        public const int NAME_INDEX = 0;
        public const int COLUMNNAME_INDEX = 1;
        public const int UNIQUE_INDEX = 2;
    }

    /// <summary>
    /// Positions of iname and colnames in _primaryKeySqlText.
    /// </summary>
    private static class PrimaryInfoIndex
    {
        public const int NAME_INDEX = 0;
        public const int COLUMN_INDEX = 1;
    }

    /// <summary>
    /// Positions of foreign_creator, foreign_tname and seq in _dependentTableSqlText.
    /// </summary>
    private static class DependentTaleIndex
    {
        public const int FKTABLEOWNER_INDEX = 0;
        public const int FKTABLENAME_INDEX = 1;
        public const int KEYSEQ_INDEX = 2;
    }


    public int GetCount()
    {
        return DoGetCount();
    }

    public string GetName(int tableIndex)
    {
        return DoGetName(tableIndex);
    }

    public string GetOwner(int tableIndex)
    {
        return DoGetOwner(tableIndex);
    }

    public string GetComments(int tableIndex)
    {
        return DoGetComments(tableIndex);
    }

    /// <summary>
    /// Owner and table are joined with a dot before escaping, so a quote in either part is doubled
    /// once inside the single object_id literal. For example, owner o'x and table t give
    /// object_id('o''x.t').
    /// </summary>
    public string GetComments(string strOwner, string strTable)
    {
        return DoGetComments(string.Format(_tableCommentSqlText, EscapeLiteral(strOwner + "." + strTable)));
    }

    public int GetObjectId(int tableIndex)
    {
        return DoGetObjectId(tableIndex);
    }

    /// <summary>
    /// Uses the same owner.table literal as GetComments, here resolved to the object id alone.
    /// </summary>
    public int GetObjectId(string strOwner, string strTable)
    {
        return DoGetObjectId(string.Format(_tableIdSqlText, EscapeLiteral(strOwner + "." + strTable)));
    }

    public bool IsSystem(int tableIndex)
    {
        return DoGetIsSystem(tableIndex);
    }

    public bool IsSystem(string strOwner, string strTable)
    {
        return DoGetIsSystem(strOwner, strTable);
    }

    public int GetColumnCount(int tableIndex)
    {
        return DoGetColumnCount(tableIndex);
    }

    public int GetColumnCount(string strOwner, string strTable)
    {
        return DoGetColumnCount(strOwner, strTable);
    }

    public string GetColumnName(int tableIndex, int columnIndex)
    {
        return DoGetColumnName(tableIndex, columnIndex);
    }

    public string GetColumnName(string strOwner, string strTable, int iColumnIndex)
    {
        return DoGetColumnName(strOwner, strTable, iColumnIndex);
    }

    public IColumnSchema GetColumnInfo(int tableIndex, int columnIndex)
    {
        return DoGetColumn(tableIndex,columnIndex);
    }

    public IColumnSchema GetColumnInfo(string strOwner, string strTable, int iColumnIndex)
    {
        return DoGetColumn(strOwner,strTable,iColumnIndex);
    }

    public int GetForeignKeyCount(int tableIndex)
    {
        return DoGetForeignKeyCount(tableIndex);
    }

    public int GetForeignKeyCount(string strOwner, string strTable)
    {
        return DoGetForeignKeyCount(strOwner, strTable);
    }

    public string GetForeignKeyName(int tableIndex, int foreignKeyIndex)
    {
        return DoGetForeignKeyName(tableIndex,foreignKeyIndex);
    }

    public string GetForeignKeyName(string strOwner, string strTable, int iForeignKeyIndex)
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

    public string GetIndexName(int tableIndex, int indexIndex)
    {
        return DoGetIndexName(tableIndex, indexIndex);
    }

    public string GetIndexName(string strOwner, string strTable, int iIndexIndex)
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

    public string GetPrimaryKeyName(int tableIndex, int primaryKeyIndex)
    {
        return DoGetPrimaryKeyName(tableIndex, primaryKeyIndex);
    }

    public string GetPrimaryKeyName(string strOwner, string strTable, int iPrimaryKeyIndex)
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

    public int GetDependentTableCount(string strOwner, string strName)
    {
        return DoGetDependentTableCount(strOwner, strName);
    }

    public int GetDependentTableSequence(int iTableIndex, int iDependentTableIndex)
    {
        return DoGetDependentTableSequence(iTableIndex,iDependentTableIndex);
    }

    public int GetDependentTableSequence(string strOwner, string strName, int iDependentTableIndex)
    {
        return DoGetDependentTableSequence(strOwner, strName, iDependentTableIndex);
    }

    public string GetDependentTableName(int iTableIndex, int iDependentTableIndex)
    {
        return DoGetDependentTableName(iTableIndex,iDependentTableIndex);
    }

    public string GetDependentTableName(string strOwner, string strName, int iDependentTableIndex)
    {
        return DoGetDependentTableName(strOwner, strName, iDependentTableIndex);
    }

    public string GetDependentTableOwner(int iTableIndex, int iDependentTableIndex)
    {
        return DoGetDependentTableOwner(iTableIndex, iDependentTableIndex);
    }

    public string GetDependentTableOwner(string strOwner, string strName, int iDependentTableIndex)
    {
        return DoGetDependentTableOwner(strOwner, strName, iDependentTableIndex);
    }

    /// <summary>
    /// Runs the table query once. Each row becomes a DBObject, with the table name passed for both
    /// name arguments.
    /// </summary>
    protected override IList<DBObject> GetTables()
    {
        List<DBObject> tables = new List<DBObject>();

        Action<IDataReader> func = reader =>
        {
            reader.GetInt(TableInfoIndex.OBJECTID_INDEX, out var id);
            reader.GetString(TableInfoIndex.OWNER_INDEX, out var owner);
            reader.GetString(TableInfoIndex.NAME_INDEX, out var name);
            // Remarks are read as a raw value, so a NULL comment stays null after the ?.
            // conversion. Whether the table counts as a system table is decided from the owner
            // name alone.
            reader.GetValue(TableInfoIndex.COMMENT_INDEX, out var comment);

            var isSystem = _sqlHelper.IsSystemOwner(owner);
            tables.Add(new DBObject(id,name,name,owner,comment?.ToString(),isSystem));
        };

        ExecuteSql(_tableSqlText, func);
        return tables;
    }

    /// <summary>
    /// Builds one ColumnSchema per catalog row of the given table, in colno order.
    /// </summary>
    protected override IList<IColumnSchema> GetColumns(string strOwner, string strName)
    {
        List<IColumnSchema> columns = new List<IColumnSchema>();
        Action<IDataReader> func = reader =>
        {
            reader.GetString(ColumnInfoIndex.NAME_INDEX, out var name);
            reader.GetString(ColumnInfoIndex.TABLE_INDEX, out var tableName);
            reader.GetInt(ColumnInfoIndex.NUMBER_INDEX, out var number);
            reader.GetInt(ColumnInfoIndex.LENGTH_INDEX, out var length);
            reader.GetString(ColumnInfoIndex.NULLABLE_INDEX, out var nullable);
            reader.GetString(ColumnInfoIndex.DATATYPE_INDEX, out var dataType);

            // Comment, default and scale keep their fallbacks (null, null, -1) when the value is
            // NULL or when the IsDBNull check itself does not return SUCCESS.
            string? comment = null;
            if (reader.IsDBNull(ColumnInfoIndex.COMMENT_INDEX, out var isNull) == DBDriverConstants.SUCCESS && !isNull)
            {
                reader.GetString(ColumnInfoIndex.COMMENT_INDEX, out comment);
            }

            object? dbDefaultValue = null;
            if (reader.IsDBNull(ColumnInfoIndex.DEFAULTVALUE_INDEX, out isNull) == DBDriverConstants.SUCCESS && !isNull)
            {
                reader.GetValue(ColumnInfoIndex.DEFAULTVALUE_INDEX, out dbDefaultValue);
            }

            short scale = -1;
            if (reader.IsDBNull(ColumnInfoIndex.SCALE_INDEX, out isNull) == DBDriverConstants.SUCCESS && !isNull)
            {
                reader.GetShort(ColumnInfoIndex.SCALE_INDEX, out scale);
            }

            // Only 'Y', in any case, marks the column nullable. Any other value, including null,
            // means not nullable.
            var isNullable = "Y".Equals(nullable, StringComparison.OrdinalIgnoreCase);
            // The single length value serves as both length and precision when the full type name
            // is built. For example, a row with type char, length 10 and syslength 0 is passed as
            // (char, 10, 10, 0).
            var columnType = _sqlHelper.GetFullDataTypeName(dataType, length, length, scale);
            // colno is 1-based in the catalog and becomes a 0-based position here, so colno 1
            // becomes 0.
            columns.Add(new ColumnSchema(number-1, name, tableName, dataType, length, isNullable, comment, dbDefaultValue, length, scale, false, columnType));
        };

        // Name goes first and owner second to match the placeholders of the column query.
        var sqlString = string.Format(_tableColumnSqlText, EscapeLiteral(strName), EscapeLiteral(strOwner));
        ExecuteSql(sqlString, func);
        return columns;
    }

    /// <summary>
    /// Groups catalog rows by foreign-key name. The first row for a name creates the key, and later
    /// rows with the same name only add a column.
    /// </summary>
    protected override IList<IForeignKeySchema> GetForeignKey(string strOwner, string strName)
    {
        List<ForeignKeySchemaBase> foreignKeys = new List<ForeignKeySchemaBase>();
        Action<IDataReader> func = reader =>
        {
            reader.GetString(ForeignKeyIndex.NAME_INDEX, out var name);
            reader.GetString(ForeignKeyIndex.COLUMNNAME_INDEX, out var columns);

            // The match is by name only, using ordinal case-sensitive comparison, over the keys
            // already built for this table.
            var foreignKey = foreignKeys.FirstOrDefault(m => m.GetName().Equals(name));
            // Only the first column parsed from the row's colnames is kept, with its trailing word
            // stripped, so 'cust_id ASC' gives cust_id.
            var column = ParseColumns(columns).FirstOrDefault();
            columns = column.Value;
            if (foreignKey != null)
            {
                // Positions continue after the first column, which was added as 1: a key that
                // already holds one column gets position 2 next.
                foreignKey.Columns.Add(new KeyValuePair<int, string>(foreignKey.Columns.Count + 1, columns));
                return;
            }

            // Owner, table, referenced table and owner, and delete rule are read only from the
            // first row of each key.
            reader.GetString(ForeignKeyIndex.OWNER_INDEX, out var owner);
            reader.GetString(ForeignKeyIndex.TABLE_INDEX, out var tableName);
            reader.GetString(ForeignKeyIndex.PKTABLENAME_INDEX, out var pkTablename);
            reader.GetString(ForeignKeyIndex.PKTABLEOWNER_INDEX, out var pkOwner);
            reader.GetShort(ForeignKeyIndex.DELETERULE_INDEX, out var deleteRule);
            var newForeignKey = new ForeignKeySchemaBase(
                name, tableName, owner, pkTablename, pkOwner, deleteRule);
            newForeignKey.Columns.Add(new KeyValuePair<int, string>(1, columns));
            foreignKeys.Add(newForeignKey);
        };
        // Append table name in sqlText.
        var sqlSting = string.Format(_foreignKeySqlText, EscapeLiteral(strOwner), EscapeLiteral(strName));

        ExecuteSql(sqlSting, func);
        return foreignKeys.ToList<IForeignKeySchema>();
    }

    /// <summary>
    /// Each index row gives one IndexSchemaBase holding all of its parsed columns. The table name
    /// and owner come from the arguments, not from the row.
    /// </summary>
    protected override IList<IIndexSchema> GetIndex(string strOwner, string strName)
    {
        List<IndexSchemaBase> indexes = new List<IndexSchemaBase>();

        Action<IDataReader> func = reader =>
        {
            // A row whose first column, the index name, is NULL is skipped.
            var isNull = reader.IsDBNull(0, out var nIsNull);
            if (nIsNull)
            {
                return;
            }

            reader.GetString(IndexInfoIndex.NAME_INDEX, out var name);
            reader.GetInt(IndexInfoIndex.UNIQUE_INDEX, out var unique);
            reader.GetString(IndexInfoIndex.COLUMNNAME_INDEX, out var columnNames);

            // Only an isunique value of exactly 1 marks the index unique.
            IndexSchemaBase dIndexSchemaBase = new IndexSchemaBase(name, strName, strOwner, unique == 1, false, false);
            var parseColumns = ParseColumns(columnNames);
            foreach (var column in parseColumns)
            {
                dIndexSchemaBase.Columns.Add(column);
            }
            indexes.Add(dIndexSchemaBase);

        };
        var sqlText = string.Format(_indexSqlText, EscapeLiteral(strOwner), EscapeLiteral(strName));
        ExecuteSql(sqlText, func);
        return indexes.ToList<IIndexSchema>();
    }

    /// <summary>
    /// Builds one PrimaryKeySchemaBase per primary-key index row, with columns numbered from 1 in
    /// the order they appear in colnames.
    /// </summary>
    protected override IList<IPrimaryKeySchema> GetPrimaryKey(string strOwner, string strName)
    {
        List<PrimaryKeySchemaBase> primaryKeys = new List<PrimaryKeySchemaBase>();

        Action<IDataReader> func = reader =>
        {
            reader.GetString(PrimaryInfoIndex.NAME_INDEX, out var name);
            reader.GetString(PrimaryInfoIndex.COLUMN_INDEX, out var column);
            PrimaryKeySchemaBase dPrimaryKeySchemaBase = new PrimaryKeySchemaBase(name, strName, strOwner, false);
            var parseColumns = ParseColumns(column);
            foreach (var column1 in parseColumns)
            {
                dPrimaryKeySchemaBase.Columns.Add(column1);
            }
            primaryKeys.Add(dPrimaryKeySchemaBase);
        };

        var sqlString = string.Format(_primaryKeySqlText, EscapeLiteral(strOwner), EscapeLiteral(strName));
        ExecuteSql(sqlString, func);
        return primaryKeys.ToList<IPrimaryKeySchema>();
    }

    /// <summary>
    /// Collects the tables that reference this one, keeping the first row for each owner and name
    /// pair. The seq value from the query becomes the object's Number.
    /// </summary>
    protected override IList<DBObject> GetDependentTable(string strOwner, string strName)
    {
        List<DBObject> tables = new List<DBObject>();

        Action<IDataReader> func = reader =>
        {
            reader.GetString(DependentTaleIndex.FKTABLEOWNER_INDEX, out var owner);
            reader.GetString(DependentTaleIndex.FKTABLENAME_INDEX, out var name);
            reader.GetShort(DependentTaleIndex.KEYSEQ_INDEX, out var seq);

            // A table with several foreign keys to this one yields several rows, and this check
            // keeps it once. Both name and owner are compared ordinally and case-sensitively.
            var isExists = tables.Any(m => m.Name.Equals(name) && m.Owner.Equals(owner));
            if (!isExists)
            {
                // No object id, comment or system flag is looked up for dependent tables, so 0, an
                // empty string and false are stored.
                tables.Add(new DBObject(0, name, name, owner,string.Empty,false) { Number = seq});
            }
        };

        var sqlString = string.Format(_dependentTableSqlText, EscapeLiteral(strOwner), EscapeLiteral(strName));
        ExecuteSql(sqlString, func);
        return tables;
    }

    /// <summary>
    /// Splits a comma-separated colnames value into columns keyed 1, 2, 3 in order, dropping the
    /// word after each entry's last space. For example, 'id ASC,name DESC' gives {1: id, 2: name}.
    /// </summary>
    private IDictionary<int, string> ParseColumns(string column)
    {
        int num = 1;
        var dictionary = new Dictionary<int, string>();
        var columns = column.Split(',');
        foreach (var colu in columns)
        {
            var col = colu;
            // Text is cut at the last space only when that space is past index 0. An entry with no
            // space is kept as it is.
            var i = col.LastIndexOf(' ');
            if (i > 0)
            {
                col = col[..i];
            }
            dictionary.Add(num, col);
            num++;
        }

        return dictionary;
    }

    /// <summary>
    /// Makes a value fit inside a single-quoted SQL literal by doubling backslashes and single
    /// quotes, so o'x becomes o''x. A null value gives null.
    /// </summary>
    private static string? EscapeLiteral(string? value)
    {
        return value?.Replace("\\", "\\\\").Replace("'", "''");
    }
}
