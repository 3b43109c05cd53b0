using System.Data;
using System.Data.Common;
using Pribemex.DB.Base;
using Pribemex.DB.Custom.Standard;

namespace Pribemex.DB.Custom.MySql;

/// <summary>
/// Reads schema through the ADO.NET GetSchema collections of a MySQL connection, so results depend
/// on the collection and column names the provider reports; each getter delegates to the base
/// class, which builds its lists from the overrides below.
/// </summary>
internal class TableSchema : TableSchemaBase, ITableSchema
{
    #region Private Fields

    /// <summary>
    /// Held as DbConnection because GetSchema is defined there and not on IDbConnection.
    /// </summary>
    private readonly DbConnection _dbConnection;

    #endregion

    #region Constructors

    public TableSchema(IDbConnection connection, IDBDriver dbDriver) : base(dbDriver)
    {
        // The cast throws InvalidCastException when the connection does not derive from
        // DbConnection, so only DbConnection-based providers can be passed in.
        _dbConnection = (DbConnection)connection;
    }

    #endregion

    /// <summary>
    ///  Get the number of tables in the connected database
    /// </summary>
    /// <returns></returns>
    public int GetCount()
    {
        return DoGetCount();
    }

    /// <summary>
    ///  Get the name of the table with specified index
    /// </summary>
    /// <param name="tableIndex">The index of table whose name will be returned</param>
    /// <returns></returns>
    public string GetName(int tableIndex)
    {
        return DoGetName(tableIndex);
    }

    /// <summary>
    /// Returns the owner of a specific table
    /// </summary>
    /// <param name="tableIndex"></param>
    /// <returns></returns>
    public string GetOwner(int tableIndex)
    {
        return DoGetOwner(tableIndex);
    }

    /// <summary>
    /// Returns the comments of a specific table
    /// </summary>
    /// <param name="tableIndex">The index of a specific table</param>
    /// <returns></returns>
    public string GetComments(int tableIndex)
    {
        return DoGetComments(tableIndex);
    }

    /// <summary>
    /// Returns the comments of a specific table
    /// </summary>
    /// <param name="strOwner">The owner of the table whose comments will be returned</param>
    /// <param name="strTable">The name of the table whose comments will be returned</param>
    /// <returns></returns>
    public string GetComments(string strOwner, string strTable)
    {
        // Lookup by owner and name is not backed by schema data here; it always returns an empty
        // string whatever table is named.
        return string.Empty;
    }

    public int GetObjectId(int tableIndex)
    {
        return DoGetObjectId(tableIndex);
    }

    public int GetObjectId(string strOwner, string strTable)
    {
        // Always returns zero for lookup by owner and name, since no object id is read from the
        // schema.
        return 0;
    }

    /// <summary>
    /// Returns whether the specific table is a system table
    /// </summary>
    /// <param name="tableIndex">The index of the table</param>
    /// <returns></returns>
    public bool IsSystem(int tableIndex)
    {
        return DoGetIsSystem(tableIndex);
    }

    /// <summary>
    /// Returns whether the specific table is a system table
    /// </summary>
    /// <param name="strOwner">The owner of the table</param>
    /// <param name="strTable">The name of the table</param>
    /// <returns></returns>
    public bool IsSystem(string strOwner, string strTable)
    {
        return DoGetIsSystem(strOwner, strTable);
    }

    /// <summary>
    /// Get the number of the columns in the specific table
    /// </summary>
    /// <param name="tableIndex"></param>
    /// <returns></returns>
    public int GetColumnCount(int tableIndex)
    {
        return DoGetColumnCount(tableIndex);
    }

    /// <summary>
    /// Get the number of the columns in the specific table
    /// </summary>
    /// <param name="strOwner">The owner of the table whose columns count  will be returned</param>
    /// <param name="strTable">The name of the table whose columns count  will be returned</param>
    /// <returns></returns>
    public int GetColumnCount(string strOwner, string strTable)
    {
        return DoGetColumnCount(strOwner, strTable);
    }

    /// <summary>
    /// Returns the name of the column of the specific table  with the specified index of the column
    /// </summary>
    /// <param name="tableIndex">The index of the specific table</param>
    /// <param name="columnIndex">The index of the specific column</param>
    /// <returns></returns>
    public string GetColumnName(int tableIndex, int columnIndex)
    {
        return DoGetColumnName(tableIndex, columnIndex);
    }

    /// <summary>
    /// Returns the name of the column of the specific table  with the specified index of the column
    /// </summary>
    /// <param name="strOwner">The owner of the specific table</param>
    /// <param name="strTable">The name of the specific table</param>
    /// <param name="iColumnIndex">The index of the specific column</param>
    /// <returns></returns>
    public string GetColumnName(string strOwner, string strTable, int iColumnIndex)
    {
        return DoGetColumnName(strOwner, strTable, iColumnIndex);
    }

    /// <summary>
    /// Returns the schema of the column of the specific table  with the specified index of the column
    /// </summary>
    /// <param name="tableIndex">The index of the specific table</param>
    /// <param name="columnIndex">The index of the specific column</param>
    /// <returns></returns>
    public IColumnSchema GetColumnInfo(int tableIndex, int columnIndex)
    {
        return DoGetColumn(tableIndex, columnIndex);
    }

    /// <summary>
    /// Returns the schema of the column of the specific table  with the specified index of the column
    /// </summary>
    /// <param name="strOwner">The owner of the specific table</param>
    /// <param name="strTable">The name of the specific table</param>
    /// <param name="iColumnIndex">The index of the specific column</param>
    /// <returns></returns>
    public IColumnSchema GetColumnInfo(string strOwner, string strTable, int iColumnIndex)
    {
        return DoGetColumn(strOwner, strTable, iColumnIndex);
    }

    /// <summary>
    /// Returns the number of foreign-key of the specific table
    /// </summary>
    /// <param name="tableIndex">The index of the specific table</param>
    /// <returns></returns>
    public int GetForeignKeyCount(int tableIndex)
    {
        return DoGetForeignKeyCount(tableIndex);
    }

    /// <summary>
    /// Returns the number of foreign-key of the specific table
    /// </summary>
    /// <param name="strOwner">The owner of the specific table</param>
    /// <param name="strTable">The name of the specific table</param>
    /// <returns></returns>
    public int GetForeignKeyCount(string strOwner, string strTable)
    {
        return DoGetForeignKeyCount(strOwner, strTable);
    }

    /// <summary>
    /// Returns the name of the foreign-key with the specified index of the specific table
    /// </summary>
    /// <param name="tableIndex">The index of the specific table</param>
    /// <param name="foreignKeyIndex">The index of the foreign key</param>
    /// <returns></returns>
    public string GetForeignKeyName(int tableIndex, int foreignKeyIndex)
    {
        return DoGetForeignKeyName(tableIndex, foreignKeyIndex);
    }

    /// <summary>
    /// Returns the name of the foreign-key with the specified index of the specific table
    /// </summary>
    /// <param name="strOwner">The owner of the specific table</param>
    /// <param name="strTable">The name of the specific table</param>
    /// <param name="iForeignKeyIndex">The index of the foreign key</param>
    /// <returns></returns>
    public string GetForeignKeyName(string strOwner, string strTable, int iForeignKeyIndex)
    {
        return DoGetForeignKeyName(strOwner, strTable, iForeignKeyIndex);
    }

    /// <summary>
    /// Returns the schema of the foreign-key with the specified index of the specific table
    /// </summary>
    /// <param name="tableIndex">The index of the specific table</param>
    /// <param name="foreignKeyIndex">The index of the foreign key</param>
    /// <returns></returns>
    public IForeignKeySchema GetForeignKeyInfo(int tableIndex, int foreignKeyIndex)
    {
        return DoGetForeignKeyInfo(tableIndex, foreignKeyIndex);
    }

    /// <summary>
    /// Returns the schema of the foreign-key with the specified index of the specific table
    /// </summary>
    /// <param name="strOwner">The owner of the specific table</param>
    /// <param name="strTable">The name of the specific table</param>
    /// <param name="iForeignKeyIndex">The index of the foreign key</param>
    /// <returns></returns>
    public IForeignKeySchema GetForeignKeyInfo(string strOwner, string strTable, int iForeignKeyIndex)
    {
        return DoGetForeignKeyInfo(strOwner, strTable, iForeignKeyIndex);
    }

    /// <summary>
    /// Returns the number of indexes of the specific table
    /// </summary>
    /// <param name="tableIndex">The index of the specific table</param>
    /// <returns></returns>
    public int GetIndexCount(int tableIndex)
    {
        return DoGetIndexCount(tableIndex);
    }

    /// <summary>
    /// Returns the number of indexes of the specific table
    /// </summary>
    /// <param name="strOwner">The owner of the specific table</param>
    /// <param name="strTable">The name of the specific table</param>
    /// <returns></returns>
    public int GetIndexCount(string strOwner, string strTable)
    {
        return DoGetIndexCount(strOwner, strTable);
    }

    /// <summary>
    /// Returns the name of the index with the specified index of the specific table
    /// </summary>
    /// <param name="tableIndex">The index of the specific table</param>
    /// <param name="indexIndex">The index of the specific index of the specific table</param>
    /// <returns></returns>
    public string GetIndexName(int tableIndex, int indexIndex)
    {
        return DoGetIndexName(tableIndex, indexIndex);
    }

    /// <summary>
    /// Returns the name of the index with the specified index of the specific table
    /// </summary>
    /// <param name="strOwner">The owner of the specific table</param>
    /// <param name="strTable">The name of the specific table</param>
    /// <param name="iIndexIndex">The index of the specific index of the specific table</param>
    /// <returns></returns>
    public string GetIndexName(string strOwner, string strTable, int iIndexIndex)
    {
        return DoGetIndexName(strOwner, strTable, iIndexIndex);
    }

    /// <summary>
    /// Returns the schema of the index with the specified index of the specific table
    /// </summary>
    /// <param name="tableIndex">The index of the specific table</param>
    /// <param name="indexIndex">The index of the specific index of the specific table</param>
    /// <returns></returns>
    public IIndexSchema GetIndexInfo(int tableIndex, int indexIndex)
    {
        return DoGetIndexInfo(tableIndex, indexIndex);
    }

    /// <summary>
    /// Returns the schema of the index with the specified index of the specific table
    /// </summary>
    /// <param name="strOwner">The owner of the specific table</param>
    /// <param name="strTable">The name of the specific table</param>
    /// <param name="iIndexIndex">The index of the specific index of the specific table</param>
    /// <returns></returns>
    public IIndexSchema GetIndexInfo(string strOwner, string strTable, int iIndexIndex)
    {
        return DoGetIndexInfo(strOwner, strTable, iIndexIndex);
    }

    /// <summary>
    /// Returns the number of primary-keys of the specific table
    /// </summary>
    /// <param name="tableIndex">The index of the specific table</param>
    /// <returns></returns>
    public int GetPrimaryKeyCount(int tableIndex)
    {
        return DoGetPrimaryKeyCount(tableIndex);
    }

    /// <summary>
    /// Returns the number of primary-keys of the specific table
    /// </summary>
    /// <param name="strOwner">The owner of the specific table</param>
    /// <param name="strTable">The name of the specific table</param>
    /// <returns></returns>
    public int GetPrimaryKeyCount(string strOwner, string strTable)
    {
        return DoGetPrimaryKeyCount(strOwner, strTable);
    }

    /// <summary>
    /// Returns the name of the primary key with the specified index of the specific table
    /// </summary>
    /// <param name="tableIndex">The index of the specific table</param>
    /// <param name="primaryKeyIndex">The index of the specific primary key of the specific table</param>
    /// <returns></returns>
    public string GetPrimaryKeyName(int tableIndex, int primaryKeyIndex)
    {
        return DoGetPrimaryKeyName(tableIndex, primaryKeyIndex);
    }

    /// <summary>
    /// Returns the name of the primary key with the specified index of the specific table
    /// </summary>
    /// <param name="strOwner">The owner of the specific table</param>
    /// <param name="strTable">The name of the specific table</param>
    /// <param name="iPrimaryKeyIndex">The index of the specific primary key of the specific table</param>
    /// <returns></returns>
    public string GetPrimaryKeyName(string strOwner, string strTable, int iPrimaryKeyIndex)
    {
        return DoGetPrimaryKeyName(strOwner, strTable, iPrimaryKeyIndex);
    }

    /// <summary>
    /// Returns the schema of the primary-key with the specified index of the specific table
    /// </summary>
    /// <param name="tableIndex">The index of the specific table</param>
    /// <param name="primaryKeyIndex">The index of the specific primary key of the specific table</param>
    /// <returns></returns>
    public IPrimaryKeySchema GetPrimaryKeyInfo(int tableIndex, int primaryKeyIndex)
    {
        return DoGetPrimaryKeyInfo(tableIndex, primaryKeyIndex);
    }

    /// <summary>
    /// Returns the schema of the primary-key with the specified index of the specific table
    /// </summary>
    /// <param name="strOwner">The owner of the specific table</param>
    /// <param name="strTable">The name of the specific table</param>
    /// <param name="iPrimaryKeyIndex">The index of the specific primary key of the specific table</param>
    /// <returns></returns>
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

    /// <summary>
    /// Gets the information of tables
    /// </summary>
    /// <returns></returns>
    protected override IList<DBObject> GetTables()
    {
        List<DBObject> tables = new();
        try
        {
            if (_dbConnection.State != ConnectionState.Open)
            {
                // A closed or broken connection yields an empty list rather than an exception, so
                // callers see zero tables.
                return tables;
            }
            // The Tables collection is requested without restrictions, so every table the provider
            // reports is returned.
            var tableDt = _dbConnection.GetSchema(TableSchemaInfo.SCHEMANAME);
            foreach (var row in tableDt.Rows)
            {
                var tableRow = (DataRow)row;
                if (tableRow != null)
                {
                    // support table schema
                    var owner = tableDt.GetCellValue<string>(tableRow, TableSchemaInfo.OWNER);
                    // Providers name the owner column differently; the schema column is tried
                    // first, then the OWNER column when the first is blank or absent.
                    if (string.IsNullOrWhiteSpace(owner))
                    {
                        owner = tableDt.GetCellValue<string>(tableRow, TableSchemaInfo.OWNER1);
                    }

                    var tableName = tableDt.GetCellValue<string>(tableRow, TableSchemaInfo.NAME);
                    var comments = tableDt.GetCellValue<string>(tableRow, TableSchemaInfo.COMMENT);
                    var issys = false;
                    // Providers that report no table type column leave every table flagged as not
                    // a system table.
                    if (tableDt.Columns.Contains(TableSchemaInfo.TYPE))
                    {
                        issys = "System Table".Equals(tableDt.GetCellValue<string>(tableRow, TableSchemaInfo.TYPE), StringComparison.OrdinalIgnoreCase);
                    }

                    // The object id is always zero here, and the table name fills both name slots.
                    tables.Add(new(0, tableName, tableName, owner, comments, issys));
                }
            }
        }
        catch
        {
        }

        // Any failure while reading rows is swallowed, so a partial list of the tables read before
        // the failure is returned.
        return tables;
    }

    /// <summary>
    /// Gets the information of columns
    /// </summary>
    /// <param name="strOwner"></param>
    /// <param name="strName"></param>
    /// <returns></returns>
    protected override IList<IColumnSchema> GetColumns(string strOwner, string strName)
    {
        List<IColumnSchema> columns = new();
        try
        {
            // Same rule as for tables: a connection that is not open gives an empty column list.
            if (_dbConnection.State != ConnectionState.Open)
            {
                return columns;
            }
            var columnDt = GetColumnsSchema(strOwner, strName);
            foreach (var row in columnDt.Rows)
            {
                var columnRow = (DataRow)row;
                if (columnRow != null)
                {
                    var number = columnDt.GetCellValue<int>(columnRow, ColumnSchemaInfo.ORDINAL);
                    var name = columnDt.GetCellValue<string>(columnRow, ColumnSchemaInfo.NAME);
                    var tableName = columnDt.GetCellValue<string>(columnRow, ColumnSchemaInfo.TABLE);
                    var dataType = string.Empty;
                    // The type name is taken from the first of three candidate columns that
                    // exists, in this order; if none exists the data type stays empty.
                    if (columnDt.Columns.Contains(ColumnSchemaInfo.TYPENAME))
                    {
                        dataType = columnDt.GetCellValue<string>(columnRow, ColumnSchemaInfo.TYPENAME);
                    }
                    else if (columnDt.Columns.Contains(ColumnSchemaInfo.DATATYPE))
                    {
                        dataType = columnDt.GetCellValue<string>(columnRow, ColumnSchemaInfo.DATATYPE);
                    }
                    else if (columnDt.Columns.Contains(ColumnSchemaInfo.DATATYPE1))
                    {
                        dataType = columnDt.GetCellValue<string>(columnRow, ColumnSchemaInfo.DATATYPE1);
                    }
                    var dbNull = columnDt.GetCellValue<string>(columnRow,
                                ColumnSchemaInfo.ISNULLABLE);
                    // Numeric scale and precision are read for every column, including non-numeric
                    // ones, where the provider may report nothing.
                    var scale = columnDt.GetCellValue<int>(columnRow,
                                ColumnSchemaInfo.SCALE);
                    var precision = columnDt.GetCellValue<int>(columnRow,
                                ColumnSchemaInfo.PRECISION);
                    int length = 0;
                    // A LENGTH column wins over CHARACTER_MAXIMUM_LENGTH; with neither present the
                    // length stays zero.
                    if (columnDt.Columns.Contains(ColumnSchemaInfo.LENGTH))
                        length = columnDt.GetCellValue<int>(columnRow, ColumnSchemaInfo.LENGTH);
                    else if (columnDt.Columns.Contains(ColumnSchemaInfo.CMAXLENGHT))
                        length = columnDt.GetCellValue<int>(columnRow, ColumnSchemaInfo.CMAXLENGHT);
                    var defaultValue = columnDt.GetCellValue<object>(columnRow, ColumnSchemaInfo.DEFAULTVALUE);
                    var fullDataTypeName = _sqlHelper.GetFullDataTypeName(dataType, length, precision, scale);
                    // Only the text "YES", ignoring case, marks a column nullable; any other
                    // value, including null, means not nullable.
                    bool nullable = "YES".Equals(dbNull, StringComparison.OrdinalIgnoreCase);

                    // The schema ordinal is one-based, so subtracting one gives a zero-based
                    // number: ORDINAL_POSITION 1 becomes column 0. Comments are null and identity
                    // is always false.
                    columns.Add(new ColumnSchema(number - 1, name, tableName, dataType, length, nullable, null, defaultValue, precision, scale, false, fullDataTypeName));
                }
            }
        }
        catch
        {
        }

        return columns;
    }

    /// <summary>
    /// Gets the information of foreign keys
    /// </summary>
    /// <param name="strOwner"></param>
    /// <param name="strName"></param>
    /// <returns></returns>
    protected override IList<IForeignKeySchema> GetForeignKey(string strOwner, string strName)
    {
        // Foreign keys are not read from the schema, so every table reports none.
        return [];
    }

    /// <summary>
    /// Gets the information of indexes
    /// </summary>
    /// <param name="strOwner"></param>
    /// <param name="strName"></param>
    /// <returns></returns>
    protected override IList<IIndexSchema> GetIndex(string strOwner, string strName)
    {
        List<IndexSchemaBase> indexes = [];
        try
        {
            if (_dbConnection.State != ConnectionState.Open)
            {
                return indexes.ToList<IIndexSchema>();
            }
            // Restriction slots follow the Indexes collection order: slot 1 filters by owner, slot
            // 2 by table, and null slots apply no filter.
            var restrictions = new string[4];
            restrictions[1] = strOwner;
            restrictions[2] = strName;
            var indexDt = _dbConnection.GetSchema(IndexSchemaInfo.SCHEMANAME, restrictions);
            foreach (var row in indexDt.Rows)
            {
                var indexRow = (DataRow)row;
                if (indexRow != null)
                {
                    var name = indexDt.GetCellValue<string>(indexRow, IndexSchemaInfo.NAME);
                    var nonunique = indexDt.GetCellValue<int>(indexRow, IndexSchemaInfo.NONUNIQUE);
                    var column = indexDt.GetCellValue<string>(indexRow, IndexSchemaInfo.COLUMN);
                    // The collection returns one row per index column, so rows sharing an index
                    // name are merged into a single index; names are compared case-sensitively.
                    var index = indexes.FirstOrDefault(m => m.GetName().Equals(name));
                    if (index != null)
                    {
                        // Column positions are one-based and follow row order, so a second row for
                        // an index becomes column 2.
                        index.Columns.Add(new(index.Columns.Count + 1, column));
                    }
                    else
                    {
                        // NON_UNIQUE equal to zero marks the index unique; the first row of each
                        // name fixes its uniqueness.
                        index = new(name, strName, strOwner, nonunique == 0, false, false);
                        index.Columns.Add(new(1, column));
                        indexes.Add(index);
                    }
                }
            }
        }
        catch
        {
        }

        return indexes.ToList<IIndexSchema>();
    }

    /// <summary>
    /// Gets the information of primary keys
    /// </summary>
    /// <param name="strOwner"></param>
    /// <param name="strName"></param>
    /// <returns></returns>
    protected override IList<IPrimaryKeySchema> GetPrimaryKey(string strOwner, string strName)
    {
        // Primary keys are not read from the schema, so every table reports none.
        return [];
    }

    protected override IList<DBObject> GetDependentTable(string strOwner, string strName)
    {
        // Dependent tables are not read from the schema, so every table reports none.
        return [];
    }

    /// <summary>
    /// Gets the information of columns
    /// </summary>
    /// <param name="strOwner"></param>
    /// <param name="strName"></param>
    /// <returns></returns>
    private DataTable GetColumnsSchema(string strOwner, string strName)
    {
        // The default layout uses four restrictions with owner in slot 1 and table in slot 2.
        var restrictions = new string[4];
        restrictions[1] = strOwner;
        restrictions[2] = strName;
        // The metadata collection is read first to learn how many restrictions the Columns
        // collection accepts.
        var dt = _dbConnection.GetSchema();
        if (dt.Columns.Contains(ColumnSchemaInfo.NUBEROFRESTRICTiONS))
        {
            foreach (var row in dt.Rows)
            {
                var dr = (DataRow)row;
                if (dr != null)
                {
                    var col = dt.GetCellValue<string>(dr, "COLLECTIONNAME");
                    // When Columns takes three or fewer restrictions, a three-slot array is used
                    // instead, with owner in slot 0 and table in slot 1; the collection name match
                    // is case-sensitive.
                    if ("Columns".Equals(col) && dt.GetCellValue<int>(dr, ColumnSchemaInfo.NUBEROFRESTRICTiONS) <= 3)
                    {
                        restrictions = new string[3];
                        restrictions[0] = strOwner;
                        restrictions[1] = strName;
                        break;
                    }
                }
            }
        }
        // Passing more restriction values than the collection accepts makes GetSchema throw, which
        // is why the slot layout must match what the provider reports.
        return _dbConnection.GetSchema(ColumnSchemaInfo.SCHEMANAME, restrictions);
    }

    /// <summary>
    /// Names of the Tables collection and its columns; OWNER and OWNER1 are alternatives for
    /// providers that report different column names.
    /// </summary>
    private class TableSchemaInfo
    {
        public const string SCHEMANAME = "Tables";
        public const string NAME = "TABLE_NAME";
        public const string TYPE = "TABLE_TYPE";
        public const string OWNER = "TABLE_SCHEMA";
        public const string OWNER1 = "OWNER";
        public const string COMMENT = "REMARKS";
    }

    private class IndexSchemaInfo
    {
        public const string SCHEMANAME = "Indexes";
        public const string NAME = "INDEX_NAME";
        public const string COLUMN = "COLUMN_NAME";
        public const string NONUNIQUE = "NON_UNIQUE";
    }

    /// <summary>
    /// Column names read from the Columns collection; several pairs are alternatives because
    /// providers report different columns.
    /// </summary>
    private class ColumnSchemaInfo
    {
        public const string SCHEMANAME = "Columns";
        public const string NAME = "COLUMN_NAME";
        public const string LENGTH = "LENGTH";
        public const string TABLE = "TABLE_NAME";
        public const string ORDINAL = "ORDINAL_POSITION";
        public const string TYPENAME = "TYPE_NAME";
        public const string DATATYPE = "DATA_TYPE";
        public const string DATATYPE1 = "DATATYPE";
        public const string ALLOWDBNULL = "NULLABLE";
        public const string ISNULLABLE = "IS_NULLABLE";
        public const string PRECISION = "NUMERIC_PRECISION";
        public const string SCALE = "NUMERIC_SCALE";
        public const string ISIDENTITY = "ISAUTOINCREMENT";
        public const string DEFAULTVALUE = "COLUMN_DEF";
        public const string CMAXLENGHT = "CHARACTER_MAXIMUM_LENGTH";
        public const string NUBEROFRESTRICTiONS = "NumberOfRestrictions";
    }
}
