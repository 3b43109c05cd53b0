/*
 * Reads table, column and index metadata from an open ADO.NET connection with
 * DbConnection.GetSchema and turns each schema row into a DBObject, ColumnSchema or
 * IndexSchemaBase. The public Get* members pass straight to the base class's Do* methods. The
 * protected overrides GetTables, GetColumns and GetIndex supply the base class with its lists of
 * tables, columns and indexes. Providers name their schema columns differently, so the private
 * constant classes hold the names to try, and several reads fall back from one name to the next.
 * Each override returns an empty list when the connection is not already open, and whatever it has
 * gathered so far if any call inside it throws.
 */
using Pribemex.DB.Base;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;

namespace Pribemex.DB.Custom.Standard
{
    internal class TableSchema : TableSchemaBase, ITableSchema
    {
        /// <summary>
        /// Every GetSchema call runs on this connection. Nothing here opens or closes it, so
        /// callers must open it before any lookup, or the overrides produce empty lists.
        /// </summary>
        private readonly DbConnection _dbConnection;

        /// <summary>
        /// Column names in the GetSchema "Tables" collection. OWNER1 is the second column tried for
        /// the owner when TABLE_SCHEMA is blank.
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

        /// <summary>
        /// Column names in the "Indexes" collection. GetIndex treats each row as one column of the
        /// index named in INDEX_NAME, so a multi-column index arrives as several rows.
        /// </summary>
        private class IndexSchemaInfo
        {
            public const string SCHEMANAME = "Indexes";
            public const string NAME = "INDEX_NAME";
            public const string COLUMN = "COLUMN_NAME";
            public const string NONUNIQUE = "NON_UNIQUE";
        }

        /// <summary>
        /// Column names in the "Columns" collection, with alternates for the type name (TYPE_NAME,
        /// then DATA_TYPE, then DATATYPE) and for the length (LENGTH, then
        /// CHARACTER_MAXIMUM_LENGTH). NumberOfRestrictions is not a "Columns" column: it belongs to
        /// the metadata-collections table returned by GetSchema() with no arguments.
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


            public const string PRECISION = "PRECISION";

            public const string SCALE = "SCALE";

            public const string ISIDENTITY = "ISAUTOINCREMENT";
            public const string DEFAULTVALUE = "COLUMN_DEF";

            public const string CMAXLENGHT = "CHARACTER_MAXIMUM_LENGTH";

            public const string NUBEROFRESTRICTiONS = "NumberOfRestrictions";
        }

        /// <summary>
        /// The cast throws InvalidCastException for any IDbConnection that is not a DbConnection.
        /// It is needed because GetSchema is defined on DbConnection and not on the interface.
        /// </summary>
        public TableSchema(IDbConnection connection, IDBDriver dbDriver)
            : base(dbDriver)
        {
            _dbConnection = (DbConnection)connection;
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

        public string GetComments(string strOwner, string strTable)
        {
            return string.Empty;
        }

        public int GetObjectId(int tableIndex)
        {
            return DoGetObjectId(tableIndex);
        }

        public int GetObjectId(string strOwner, string strTable)
        {
            return 0;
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

        /// <summary>
        /// Builds one DBObject per row of the "Tables" collection. The owner comes from
        /// TABLE_SCHEMA, or from OWNER when that is null or whitespace. A table counts as system
        /// only when the provider supplies TABLE_TYPE and its value matches "System Table" ignoring
        /// case.
        /// </summary>
        protected override IList<DBObject> GetTables()
        {
            var dbObjects = new List<DBObject>();
            try
            {
                // The state is checked rather than the connection opened, so a closed or broken
                // connection yields an empty list instead of an exception.
                if (_dbConnection.State != ConnectionState.Open)
                {
                    return dbObjects;
                }

                // No restrictions are passed, so every table the provider reports is listed,
                // including system tables where the provider returns them.
                var dtTable = _dbConnection.GetSchema(TableSchemaInfo.SCHEMANAME);
                foreach (var itemRow in dtTable.Rows)
                {
                    var dataRow = itemRow as DataRow;
                    if (dataRow != null)
                    {
                        var strOwner = DataTableExtensions.GetCellValue<string>(dtTable, dataRow, TableSchemaInfo.OWNER);
                        if (string.IsNullOrWhiteSpace(strOwner))
                        {
                            strOwner = DataTableExtensions.GetCellValue<string>(dtTable, dataRow, TableSchemaInfo.OWNER1);
                        }

                        var tableName = DataTableExtensions.GetCellValue<string>(dtTable, dataRow, TableSchemaInfo.NAME);
                        var comment = DataTableExtensions.GetCellValue<string>(dtTable, dataRow, TableSchemaInfo.COMMENT);
                        bool sys = false;
                        // Providers without a TABLE_TYPE column leave sys false, so all their
                        // tables count as user tables.
                        if (dtTable.Columns.Contains(TableSchemaInfo.TYPE))
                        {
                            sys = "System Table".Equals(DataTableExtensions.GetCellValue<string>(dtTable, dataRow, TableSchemaInfo.TYPE),
                                System.StringComparison.OrdinalIgnoreCase);
                        }

                        // The table name is passed twice, and the leading 0 fills the object id,
                        // because the "Tables" collection read here carries no id.
                        dbObjects.Add(new DBObject(
                            0, tableName, tableName, strOwner, comment, sys));
                    }
                }
            }
            catch
            {
            }
            return dbObjects;
        }

        /// <summary>
        /// Turns the rows returned by GetColumnsSchema into ColumnSchema objects for one table, in
        /// the order the provider returns them.
        /// </summary>
        protected override IList<IColumnSchema> GetColumns(string strOwner, string strName)
        {
            var columns = new List<IColumnSchema>();
            try
            {
                if (_dbConnection.State != ConnectionState.Open)
                {
                    return columns;
                }

                // GetColumnsSchema decides between a 3-slot and a 4-slot restriction array, so
                // this filtering to one owner and table works on providers with either layout.
                var dtColumn = GetColumnsSchema(strOwner, strName);
                foreach (var itemRow in dtColumn.Rows)
                {
                    var dataRow = itemRow as DataRow;
                    if (dataRow != null)
                    {
                        // ORDINAL_POSITION is taken as 1-based and stored 0-based (iOrdinal - 1
                        // below). For example, a provider ordinal of 3 becomes position 2.
                        var iOrdinal = DataTableExtensions.GetCellValue<int>(dtColumn, dataRow, ColumnSchemaInfo.ORDINAL);
                        var columnName = DataTableExtensions.GetCellValue<string>(dtColumn, dataRow, ColumnSchemaInfo.NAME);
                        var iTable = DataTableExtensions.GetCellValue<string>(dtColumn, dataRow, ColumnSchemaInfo.TABLE);

                        // The type name comes from the first of TYPE_NAME, DATA_TYPE and DATATYPE
                        // that exists as a column. If none exists it stays the empty string.
                        string typeName = string.Empty;
                        if (dtColumn.Columns.Contains(ColumnSchemaInfo.TYPENAME))
                        {
                            typeName = DataTableExtensions.GetCellValue<string>(dtColumn, dataRow, ColumnSchemaInfo.TYPENAME);
                        }
                        else if (dtColumn.Columns.Contains(ColumnSchemaInfo.DATATYPE))
                        {
                            typeName = DataTableExtensions.GetCellValue<string>(dtColumn, dataRow, ColumnSchemaInfo.DATATYPE);
                        }
                        else if(dtColumn.Columns.Contains(ColumnSchemaInfo.DATATYPE1))
                        {
                            typeName = DataTableExtensions.GetCellValue<string>(dtColumn, dataRow, ColumnSchemaInfo.DATATYPE1);
                        }
                        bool allowNull = true;
                        var iScale = DataTableExtensions.GetCellValue<int>(dtColumn, dataRow, ColumnSchemaInfo.SCALE);
                        var iPrecision = DataTableExtensions.GetCellValue<int>(dtColumn, dataRow, ColumnSchemaInfo.PRECISION);
                        // The length comes from LENGTH if that column exists, otherwise from
                        // CHARACTER_MAXIMUM_LENGTH. It stays 0 when neither exists.
                        var iLength = 0;
                        if (dtColumn.Columns.Contains(ColumnSchemaInfo.LENGTH))
                        {
                            iLength=DataTableExtensions.GetCellValue<int>(dtColumn, dataRow, ColumnSchemaInfo.LENGTH);
                        }
                        else if (dtColumn.Columns.Contains(ColumnSchemaInfo.CMAXLENGHT))
                        {
                            iLength = DataTableExtensions.GetCellValue<int>(dtColumn, dataRow, ColumnSchemaInfo.CMAXLENGHT);
                        }
                        var defaultValue = DataTableExtensions.GetCellValue<object>(dtColumn, dataRow, ColumnSchemaInfo.DEFAULTVALUE);
                        // Combines the raw type name with the length, precision and scale read
                        // above into the full type text stored as the column's last constructor
                        // argument.
                        var dataType = _sqlHelper.GetFullDataTypeName(typeName, iLength, iPrecision, iScale);
                        columns.Add(new ColumnSchema(iOrdinal - 1, columnName, iTable, typeName, iLength, allowNull, null, defaultValue, iPrecision, iScale, false, dataType));
                    }
                }
            }
            catch
            {
            }
            return columns;
        }

        protected override IList<IForeignKeySchema> GetForeignKey(string strOwner, string strName)
        {
            return new List<IForeignKeySchema>();
        }

        /// <summary>
        /// Collects the indexes of one table, merging rows that share an INDEX_NAME into a single
        /// IndexSchemaBase whose Columns list keeps the row order.
        /// </summary>
        protected override IList<IIndexSchema> GetIndex(string strOwner, string strName)
        {
            var indexs = new List<IndexSchemaBase>();
            try
            {
                if (_dbConnection.State != ConnectionState.Open)
                {
                    return indexs.ToList<IIndexSchema>();
                }
                // In the 4-slot restriction array, slot 1 holds the owner and slot 2 the table
                // name. Slots 0 and 3 stay null, so they do not filter.
                string[] restrictions = new string[4];
                restrictions[1] = strOwner;
                restrictions[2] = strName;
                var dtIndex = _dbConnection.GetSchema(IndexSchemaInfo.SCHEMANAME, restrictions);
                foreach (var itemRow in dtIndex.Rows)
                {
                    var dataRow = itemRow as DataRow;
                    if (dataRow != null)
                    {
                        var name = DataTableExtensions.GetCellValue<string>(dtIndex, dataRow, IndexSchemaInfo.NAME);
                        var iUnique = DataTableExtensions.GetCellValue<int>(dtIndex, dataRow, IndexSchemaInfo.NONUNIQUE);
                        var column = DataTableExtensions.GetCellValue<string>(dtIndex, dataRow, IndexSchemaInfo.COLUMN);

                        // Index names are matched with case-sensitive string Equals by a linear
                        // scan of the indexes found so far. For example, rows (IX_A, c1), (IX_A,
                        // c2), (IX_B, c3) yield IX_A with {1:c1, 2:c2} and IX_B with {1:c3}.
                        var index = indexs.FirstOrDefault(m => m.GetName().Equals(name));
                        if (index != null)
                        {
                            // A later row of a known index appends its column at the next
                            // position, Count + 1, so positions run 1, 2, 3 in row order.
                            index.Columns.Add(new KeyValuePair<int, string>(index.Columns.Count + 1, column));
                        }
                        else
                        {
                            // Uniqueness is fixed by the first row seen for the index: NON_UNIQUE
                            // equal to 0 makes it unique, and any other value makes it non-unique.
                            // Later rows of the same index do not change it.
                            index = new IndexSchemaBase(name, strName, strOwner, iUnique == 0, false, false);
                            index.Columns.Add(new KeyValuePair<int, string>(1, column));
                            indexs.Add(index);
                        }
                    }
                }
            }
            catch
            {
            }
            return indexs.ToList<IIndexSchema>();
        }

        protected override IList<IPrimaryKeySchema> GetPrimaryKey(string strOwner, string strName)
        {
            return new List<IPrimaryKeySchema>();
        }

        protected override IList<DBObject> GetDependentTable(string strOwner, string strName)
        {
            return new List<DBObject>();
        }

        /// <summary>
        /// Chooses the restriction layout for the "Columns" collection. The default is four slots
        /// with owner at [1] and table at [2]. If the provider's metadata says "Columns" accepts at
        /// most three restrictions, it switches to three slots with owner at [0] and table at [1].
        /// </summary>
        private DataTable GetColumnsSchema(string strOwner, string strName)
        {
            string[] restrictions = new string[4];
            restrictions[1] = strOwner;
            restrictions[2] = strName;
            // GetSchema() with no collection name returns the metadata-collections table, one row
            // per collection, including how many restrictions each accepts.
            var dtType = _dbConnection.GetSchema();
            // If the provider's metadata table lacks NumberOfRestrictions, the loop is skipped and
            // the 4-slot default is used.
            if (dtType.Columns.Contains(ColumnSchemaInfo.NUBEROFRESTRICTiONS))
            {
                foreach (var itemRow in dtType.Rows)
                {
                    var dataRow = itemRow as DataRow;
                    if (dataRow != null)
                    {
                        var name = DataTableExtensions.GetCellValue<string>(dtType, dataRow, "COLLECTIONNAME");
                        // The collection name is compared case-sensitively with "Columns". A
                        // provider that reports a differently cased name keeps the 4-slot default.
                        if ("Columns".Equals(name))
                        {
                            if (DataTableExtensions.GetCellValue<int>(dtType, dataRow, ColumnSchemaInfo.NUBEROFRESTRICTiONS)<=3)
                            {
                                // For example, a provider reporting 3 restrictions gets {owner,
                                // table, null}. One reporting 4 keeps {null, owner, table, null}.
                                restrictions = new string[3];
                                restrictions[0] = strOwner;
                                restrictions[1] = strName; 
                                break;
                            }
                        }
                    }
                }
            }
           // Whichever layout was chosen goes to GetSchema unchanged. If the provider rejects it,
           // the exception reaches GetColumns, which catches it and returns no columns.
           return _dbConnection.GetSchema(ColumnSchemaInfo.SCHEMANAME, restrictions);
        }
    }
}
