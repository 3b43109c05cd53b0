/*
 * Exposes SQLite table metadata through ITableSchema. Table names come from sqlite_master, and
 * column schemas come from a schema-only query against each table. Foreign keys, indexes, primary
 * keys and dependent tables come back as empty lists. The public ITableSchema methods forward to
 * DoGet* members inherited from TableSchemaBase, and the class supplies its data through the
 * protected overrides GetTables, GetColumns and the other Get* methods. The name-based overloads
 * of GetComments, GetObjectId and IsSystem return fixed values instead of running a query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Sqlite;

internal class TableSchema : TableSchemaBase, ITableSchema
{
    #region Define static variable

    /// <summary>
    /// Result-column positions for _tableSqlText, whose select list is the literal 0, a null, then
    /// name; GetTables reads by these positions, so they must change together with that query.
    /// </summary>
    private static class TableInfoIndex
    {
        public const int OBJECTID_INDEX = 0;
        public const int OWNER_INDEX = 1;
        public const int NAME_INDEX = 2;
    }

    #endregion
    /// <summary>
    /// Returns one row per sqlite_master entry of type 'table', with a literal 0 as the object id
    /// and null as the owner, so every table gets object id 0 and a null owner.
    /// </summary>
    private readonly string _tableSqlText = "select 0, null, name from sqlite_master where type = 'table'";
    /// <summary>
    /// GetColumns fills {0} with the table name as a double-quoted identifier, with embedded double
    /// quotes doubled.
    /// </summary>
    private readonly string _tableColumnSqlText = "select * from {0}";

    /// <summary>
    /// The driver is handed to TableSchemaBase; GetColumns later uses it through _dbDriver.
    /// </summary>
    public TableSchema(IDBDriver dbDriver) : base(dbDriver)
    {

    }

    #region ITableSchema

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
    /// This name-based overload does no lookup and returns an empty string for any owner and table.
    /// </summary>
    public string GetComments(string strOwner, string strTable)
    {
        return string.Empty;
    }

    public int GetObjectId(int tableIndex)
    {
        return DoGetObjectId(tableIndex);
    }

    /// <summary>
    /// Returns 0 for any owner and table without running a query.
    /// </summary>
    public int GetObjectId(string strOwner, string strTable)
    {
        return 0;
    }

    /// <summary>
    /// Both IsSystem overloads return false, so this class flags no table as a system table.
    /// </summary>
    public bool IsSystem(int tableIndex)
    {
        return false;
    }

    public bool IsSystem(string strOwner, string strTable)
    {
        return false;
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
        return DoGetColumn(tableIndex, columnIndex);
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

    public string GetForeignKeyName(int tableIndex, int foreignKeyIndex)
    {
        return DoGetForeignKeyName(tableIndex, foreignKeyIndex);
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
        return DoGetDependentTableSequence(iTableIndex, iDependentTableIndex);
    }

    public int GetDependentTableSequence(string strOwner, string strName, int iDependentTableIndex)
    {
        return DoGetDependentTableSequence(strOwner, strName, iDependentTableIndex);
    }

    public string GetDependentTableName(int iTableIndex, int iDependentTableIndex)
    {
        return DoGetDependentTableName(iTableIndex, iDependentTableIndex);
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
    #endregion

    #region Abstract method

    /// <summary>
    /// Builds one DBObject per row that ExecuteSql hands to the handler, passing name twice, the
    /// owner read from column 1, then null and false. For a table named orders, the entry gets
    /// object id 0, the name orders and a null owner, because the query selects a literal 0 and a
    /// null.
    /// </summary>
    protected override IList<DBObject> GetTables()
    {
        var tables = new List<DBObject>();

        Action<IDataReader> readerHandler = reader =>
        {
            reader.GetInt(TableInfoIndex.OBJECTID_INDEX, out int objectId);
            reader.GetString(TableInfoIndex.OWNER_INDEX, out string owner);
            reader.GetString(TableInfoIndex.NAME_INDEX, out string name);
            tables.Add(new DBObject(objectId, name, name, owner, null, false));       
        };
        ExecuteSql(_tableSqlText, readerHandler);

        return tables;    
    }

    protected override IList<IColumnSchema> GetColumns(string strOwner, string strName)
    {
        // Wraps the name in double quotes and doubles any embedded double quote, so it is read as
        // one identifier: a"b becomes "a""b", giving select * from "a""b".
        var sql = string.Format(_tableColumnSqlText, "\"" + strName?.Replace("\"", "\"\"") + "\"");
        var columns = new List<IColumnSchema>();

        // Runs with SCHEMAOOLY behavior and reads only the reader's column metadata, adding one
        // IColumnSchema per result column in order. If the result code is not SUCCESS, the reader
        // is not touched and an empty list is returned.
        var result = _dbDriver.ExecuteQuery(sql, DBDriverCommandBehavior.SCHEMAOOLY, null, out IDataReader reader);
        if (result.GetDBCode() == DBDriverConstants.SUCCESS)
        {
            try
            {
                reader.GetColumnCount(out int colCount);
                for (var i = 0; i < colCount; i++)
                {
                    reader.GetColumnSchema(i, out IColumnSchema columnSchema);
                    columns.Add(columnSchema);
                }
            }
            finally
            {
                // The finally block closes the reader even when GetColumnCount or GetColumnSchema
                // throws.
                reader.Close();
            }
        }

        return columns;
    }

    /// <summary>
    /// Builds an empty ForeignKeySchemaBase list and converts it with LINQ ToList to the interface
    /// element type, so a new empty list comes back on every call; GetIndex and GetPrimaryKey
    /// follow the same pattern.
    /// </summary>
    protected override IList<IForeignKeySchema> GetForeignKey(string strOwner, string strName)
    { 
        var foreignKeys = new List<ForeignKeySchemaBase>();
        return foreignKeys.ToList<IForeignKeySchema>();
    }

    protected override IList<IIndexSchema> GetIndex(string strOwner, string strName)
    {
        var indexs = new List<IndexSchemaBase>();
        return indexs.ToList<IIndexSchema>();
    }

    protected override IList<IPrimaryKeySchema> GetPrimaryKey(string strOwner, string strName)
    { 
        var primaryKeys = new List<PrimaryKeySchemaBase>();
        return primaryKeys.ToList<IPrimaryKeySchema>();
    }

    /// <summary>
    /// Returns a new empty list, so no dependent tables are reported for any owner and name.
    /// </summary>
    protected override IList<DBObject> GetDependentTable(string strOwner, string strName)
    {
        return new List<DBObject>();
    }
    
    #endregion


}
