/*
 * Reads table, column and index metadata from an ADO.NET connection through DbConnection.GetSchema
 * and turns the schema rows into the lists handed to the base class. The public accessors forward
 * to base-class Do* methods, while the protected overrides build the raw lists from schema
 * collections. Each reader returns an empty list when the connection is not open. Each reader also
 * catches any exception and keeps whatever rows it had gathered. Foreign keys, primary keys and
 * dependent tables always come back empty, owner-and-name lookups for comments and object ids
 * return fixed defaults, and CreatePrimaryKey throws NotSupportedException.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Pribemex.DB.Base;
using Pribemex.DB.Custom.Standard;

namespace Pribemex.DB.Custom.Teradata
{
    internal class TableSchema : TableSchemaBase, ITableSchema
    {
        /// <summary>
        /// Held as DbConnection because GetSchema is defined on that class, not on IDbConnection.
        /// </summary>
        private readonly DbConnection _dbConnection;

        public TableSchema(IDbConnection connection, IDBDriver dbDriver) : base(dbDriver)
        {
            // A connection that is not a DbConnection makes this cast throw InvalidCastException
            // at construction. A null connection is stored as is, and each reader then fails
            // inside its try block and returns an empty list.
            this._dbConnection = (DbConnection)connection;
        }

        public int GetCount()
        {
            return this.DoGetCount();
        }

        public string GetName(int tableIndex)
        {
            return this.DoGetName(tableIndex);
        }

        public string GetOwner(int tableIndex)
        {
            return this.DoGetOwner(tableIndex);
        }

        public string GetComments(int tableIndex)
        {
            return this.DoGetComments(tableIndex);
        }

        /// <summary>
        /// This owner-and-name overload ignores the loaded tables and always returns an empty
        /// string; the index overload above goes through the base class.
        /// </summary>
        public string GetComments(string strOwner, string strTable)
        {
            return string.Empty;
        }

        public int GetObjectId(int tableIndex)
        {
            return this.DoGetObjectId(tableIndex);
        }

        /// <summary>
        /// Always 0 for an owner-and-name lookup, whatever table is named.
        /// </summary>
        public int GetObjectId(string strOwner, string strTable)
        {
            return 0;
        }

        public bool IsSystem(int tableIndex)
        {
            return this.DoGetIsSystem(tableIndex);
        }

        public bool IsSystem(string strOwner, string strTable)
        {
            return this.DoGetIsSystem(strOwner, strTable);
        }

        public int GetColumnCount(int tableIndex)
        {
            return this.DoGetColumnCount(tableIndex);
        }

        public int GetColumnCount(string strOwner, string strTable)
        {
            return this.DoGetColumnCount(strOwner, strTable);
        }

        public string GetColumnName(int tableIndex, int columnIndex)
        {
            return this.DoGetColumnName(tableIndex, columnIndex);
        }

        public string GetColumnName(string strOwner, string strTable, int iColumnIndex)
        {
            return this.DoGetColumnName(strOwner, strTable, iColumnIndex);
        }

        public IColumnSchema GetColumnInfo(int tableIndex, int columnIndex)
        {
            return this.DoGetColumn(tableIndex, columnIndex);
        }

        public IColumnSchema GetColumnInfo(string strOwner, string strTable, int iColumnIndex)
        {
            return this.DoGetColumn(strOwner, strTable, iColumnIndex);
        }

        public int GetForeignKeyCount(int tableIndex)
        {
            return this.DoGetForeignKeyCount(tableIndex);
        }

        public int GetForeignKeyCount(string strOwner, string strTable)
        {
            return this.DoGetForeignKeyCount(strOwner, strTable);
        }

        public string GetForeignKeyName(int tableIndex, int foreignKeyIndex)
        {
            return this.DoGetForeignKeyName(tableIndex, foreignKeyIndex);
        }

        public string GetForeignKeyName(string strOwner, string strTable, int iForeignKeyIndex)
        {
            return this.DoGetForeignKeyName(strOwner, strTable, iForeignKeyIndex);
        }

        public IForeignKeySchema GetForeignKeyInfo(int tableIndex, int foreignKeyIndex)
        {
            return this.DoGetForeignKeyInfo(tableIndex, foreignKeyIndex);
        }

        public IForeignKeySchema GetForeignKeyInfo(string strOwner, string strTable, int iForeignKeyIndex)
        {
            return this.DoGetForeignKeyInfo(strOwner, strTable, iForeignKeyIndex);
        }

        public int GetIndexCount(int tableIndex)
        {
            return this.DoGetIndexCount(tableIndex);
        }

        public int GetIndexCount(string strOwner, string strTable)
        {
            return this.DoGetIndexCount(strOwner, strTable);
        }

        public string GetIndexName(int tableIndex, int indexIndex)
        {
            return this.DoGetIndexName(tableIndex, indexIndex);
        }

        public string GetIndexName(string strOwner, string strTable, int iIndexIndex)
        {
            return this.DoGetIndexName(strOwner, strTable, iIndexIndex);
        }

        public IIndexSchema GetIndexInfo(int tableIndex, int indexIndex)
        {
            return this.DoGetIndexInfo(tableIndex, indexIndex);
        }

        public IIndexSchema GetIndexInfo(string strOwner, string strTable, int iIndexIndex)
        {
            return this.DoGetIndexInfo(strOwner, strTable, iIndexIndex);
        }

        public int GetPrimaryKeyCount(int tableIndex)
        {
            return this.DoGetPrimaryKeyCount(tableIndex);
        }

        public int GetPrimaryKeyCount(string strOwner, string strTable)
        {
            return this.DoGetPrimaryKeyCount(strOwner, strTable);
        }

        public string GetPrimaryKeyName(int tableIndex, int primaryKeyIndex)
        {
            return this.DoGetPrimaryKeyName(tableIndex, primaryKeyIndex);
        }

        public string GetPrimaryKeyName(string strOwner, string strTable, int iPrimaryKeyIndex)
        {
            return this.DoGetPrimaryKeyName(strOwner, strTable, iPrimaryKeyIndex);
        }

        public IPrimaryKeySchema GetPrimaryKeyInfo(int tableIndex, int primaryKeyIndex)
        {
            return this.DoGetPrimaryKeyInfo(tableIndex, primaryKeyIndex);
        }

        public IPrimaryKeySchema GetPrimaryKeyInfo(string strOwner, string strTable, int iPrimaryKeyIndex)
        {
            return this.DoGetPrimaryKeyInfo(strOwner, strTable, iPrimaryKeyIndex);
        }

        /// <summary>
        /// Creating primary keys is not supported; callers get NotSupportedException instead of an
        /// ISQLResult.
        /// </summary>
        public ISQLResult CreatePrimaryKey(string strOwner, string strTable, string strPrimaryKeyName, string[] columns, bool bClustered)
        {
            throw new System.NotSupportedException();
        }

        public int GetDependentTableCount(int iTableIndex)
        {
            return this.DoGetDependentTableCount(iTableIndex);
        }

        public int GetDependentTableCount(string strOwner, string strName)
        {
            return this.DoGetDependentTableCount(strOwner, strName);
        }

        public int GetDependentTableSequence(int iTableIndex, int iDependentTableIndex)
        {
            return this.DoGetDependentTableSequence(iTableIndex, iDependentTableIndex);
        }

        public int GetDependentTableSequence(string strOwner, string strName, int iDependentTableIndex)
        {
            return this.DoGetDependentTableSequence(strOwner, strName, iDependentTableIndex);
        }

        public string GetDependentTableName(int iTableIndex, int iDependentTableIndex)
        {
            return this.DoGetDependentTableName(iTableIndex, iDependentTableIndex);
        }

        public string GetDependentTableName(string strOwner, string strName, int iDependentTableIndex)
        {
            return this.DoGetDependentTableName(strOwner, strName, iDependentTableIndex);
        }

        public string GetDependentTableOwner(int iTableIndex, int iDependentTableIndex)
        {
            return this.DoGetDependentTableOwner(iTableIndex, iDependentTableIndex);
        }

        public string GetDependentTableOwner(string strOwner, string strName, int iDependentTableIndex)
        {
            return this.DoGetDependentTableOwner(strOwner, strName, iDependentTableIndex);
        }

        /// <summary>
        /// Builds the table list from the "Tables" schema collection and skips any row that is not
        /// a DataRow. If an exception occurs partway through the loop, the tables read before it
        /// are still returned.
        /// </summary>
        protected override IList<DBObject> GetTables()
        {
            var ret = new List<DBObject>();
            try
            {
                if (this._dbConnection.State != ConnectionState.Open)
                {
                    return ret;
                }
                var tbl = this._dbConnection.GetSchema(TableSchemaInfo.SCHEMANAME);
                foreach (var obj in tbl.Rows)
                {
                    if (obj is not DataRow dr) continue;
                    string owner = tbl.GetCellValue<string>(dr, TableSchemaInfo.OWNER);
                    // Owner falls back to the OWNER column when TABLE_SCHEMA is null, empty or
                    // whitespace. For example, TABLE_SCHEMA "" with OWNER "SALES" gives owner
                    // "SALES".
                    if (string.IsNullOrWhiteSpace(owner))
                    {
                        owner = tbl.GetCellValue<string>(dr, TableSchemaInfo.OWNER1);
                    }
                    string tableName = tbl.GetCellValue<string>(dr, TableSchemaInfo.NAME);
                    string comment = tbl.GetCellValue<string>(dr, TableSchemaInfo.COMMENT);
                    bool isSystem = false;
                    // isSystem stays false unless the provider returns a TABLE_TYPE column whose
                    // value is "System Table" in any letter case.
                    if (tbl.Columns.Contains(TableSchemaInfo.TYPE))
                    {
                        isSystem = "System Table".Equals(tbl.GetCellValue<string>(dr, TableSchemaInfo.TYPE), System.StringComparison.OrdinalIgnoreCase);
                    }
                    // The table name fills both name arguments of DBObject, and the leading
                    // argument is 0 for every table.
                    ret.Add(new DBObject(0, tableName, tableName, owner, comment, isSystem));
                }
            }
            catch
            {
                // ignored
            }

            return ret;
        }

        /// <summary>
        /// Builds one table's column list from the "Columns" collection, using the restriction
        /// array chosen by GetColumnsSchema.
        /// </summary>
        protected override IList<IColumnSchema> GetColumns(string strOwner, string strName)
        {
            var ret = new List<IColumnSchema>();
            try
            {
                if (this._dbConnection.State != ConnectionState.Open)
                {
                    return ret;
                }
                var tbl = this.GetColumnsSchema(strOwner, strName);
                foreach (var obj in tbl.Rows)
                {
                    if (obj is not DataRow dr) continue;
                    int colNo = tbl.GetCellValue<int>(dr, ColumnSchemaInfo.ORDINAL);
                    string colName = tbl.GetCellValue<string>(dr, ColumnSchemaInfo.NAME);
                    string table = tbl.GetCellValue<string>(dr, ColumnSchemaInfo.TABLE);
                    string dataTypeName = tbl.GetCellValue<string>(dr, ColumnSchemaInfo.TYPENAME);
                    string isNullable = tbl.GetCellValue<string>(dr, ColumnSchemaInfo.ISNULLABLE);
                    int scale = tbl.GetCellValue<int>(dr, ColumnSchemaInfo.SCALE);
                    int precision = tbl.GetCellValue<int>(dr, ColumnSchemaInfo.PRECISION);
                    int len = tbl.GetCellValue<int>(dr, ColumnSchemaInfo.LENGTH);
                    object defaultValue = tbl.GetCellValue<object>(dr, ColumnSchemaInfo.DEFAULTVALUE);
                    // The helper combines the type name with length, precision and scale into the
                    // full type text stored on the column.
                    string fullDataTypeName = _sqlHelper.GetFullDataTypeName(dataTypeName, len, precision, scale);
                    // Only "Y" in any letter case counts as nullable; "YES", "N" or a null value
                    // all give false.
                    bool nullable = "Y".Equals(isNullable, System.StringComparison.OrdinalIgnoreCase);
                    // ORDINAL_POSITION is shifted down by one, so a column reported at position 1
                    // is stored with index 0. The remaining positional arguments are fixed as null
                    // and false for every column.
                    ret.Add(new Standard.ColumnSchema(colNo - 1, colName, table, dataTypeName, len, nullable, null, defaultValue, precision, scale, false, fullDataTypeName));
                }
            }
            catch
            {
                // ignored
            }
            return ret;
        }

        /// <summary>
        /// Foreign keys are not read from the connection; this always returns a new empty list.
        /// </summary>
        protected override IList<IForeignKeySchema> GetForeignKey(string strOwner, string strName)
        {
            return new List<IForeignKeySchema>();
        }

        /// <summary>
        /// Reads the "Indexes" collection restricted to [null, owner, table, null]. Each row
        /// carries one column of one index, so rows are grouped by INDEX_NAME into IndexSchemaBase
        /// objects.
        /// </summary>
        protected override IList<IIndexSchema> GetIndex(string strOwner, string strName)
        {
            // Typed as IndexSchemaBase so that Columns can be appended while grouping. ToList then
            // copies the result into a new IIndexSchema list on every return path.
            var ret = new List<IndexSchemaBase>();
            try
            {
                if (this._dbConnection.State != ConnectionState.Open)
                {
                    return ret.ToList<IIndexSchema>();
                }
                var tbl = this._dbConnection.GetSchema(IndexSchemaInfo.SCHEMANAME, [null, strOwner, strName, null]);
                foreach (var obj in tbl.Rows)
                {
                    if (obj is not DataRow dr) continue;
                    string name = tbl.GetCellValue<string>(dr, IndexSchemaInfo.NAME);
                    int nonUnique = tbl.GetCellValue<int>(dr, IndexSchemaInfo.NONUNIQUE);
                    string colName = tbl.GetCellValue<string>(dr, IndexSchemaInfo.COLUMN);
                    // Finds an existing index by exact, case-sensitive name through a linear
                    // search, so the work grows with the square of the row count.
                    var index = ret.FirstOrDefault(m => m.GetName().Equals(name));
                    if (index != null)
                    {
                        // Columns are numbered in the order their rows arrive. Rows (IX_A, C1),
                        // (IX_A, C2), (IX_B, C3) give IX_A the columns 1:C1 and 2:C2, and give
                        // IX_B the column 1:C3.
                        index.Columns.Add(new KeyValuePair<int, string>(index.Columns.Count + 1, colName));
                    }
                    else
                    {
                        // Uniqueness is taken from the first row seen for each index: NON_UNIQUE
                        // equal to 0 marks it unique. The NON_UNIQUE values on later rows of the
                        // same index are ignored.
                        index = new IndexSchemaBase(name, strName, strOwner, nonUnique == 0, false, false);
                        index.Columns.Add(new KeyValuePair<int, string>(1, colName));
                        ret.Add(index);
                    }
                }
            }
            catch
            {
                // ignored
            }
            return ret.ToList<IIndexSchema>();
        }

        /// <summary>
        /// Primary keys are not read from the connection; this always returns an empty list.
        /// </summary>
        protected override IList<IPrimaryKeySchema> GetPrimaryKey(string strOwner, string strName)
        {
            return new List<IPrimaryKeySchema>();
        }

        /// <summary>
        /// Dependent tables are not read either; this always returns an empty list.
        /// </summary>
        protected override IList<DBObject> GetDependentTable(string strOwner, string strName)
        {
            return new List<DBObject>();
        }

        /// <summary>
        /// Chooses the restriction layout for the "Columns" collection. By default, owner and table
        /// go in the second and third of four slots. If the provider's metadata lists "Columns"
        /// with at most three restrictions, they move to the first two slots. For example,
        /// NumberOfRestrictions 3 gives [owner, table, null], and 4 keeps [null, owner, table,
        /// null].
        /// </summary>
        private DataTable GetColumnsSchema(string strOwner, string strName)
        {
            string[] restrictions = { null, strOwner, strName, null};
            // With no arguments, GetSchema returns the provider's metadata-collections table,
            // which lists each collection and its restriction count.
            var schema = this._dbConnection.GetSchema();
            // When the metadata has no NumberOfRestrictions column, the default four-slot array is
            // used unchanged.
            if (schema.Columns.Contains("NumberOfRestrictions"))
            {
                foreach (var obj in schema.Rows)
                {
                    if (obj is not DataRow dr) continue;
                    string collName = schema.GetCellValue<string>(dr, "COLLECTIONNAME");
                    // The collection-name check is ordinal and case-sensitive. The loop stops at
                    // the first "Columns" row with three or fewer restrictions.
                    if (("Columns".Equals(collName)) && (schema.GetCellValue<int>(dr, "NumberOfRestrictions") <= 3))
                    {
                        restrictions = [strOwner, strName, null];
                        break;
                    }
                }
            }

            return this._dbConnection.GetSchema(ColumnSchemaInfo.SCHEMANAME, restrictions);
        }

        /// <summary>
        /// Column names read from the "Tables" collection. OWNER is only the fallback used when
        /// TABLE_SCHEMA is blank.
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
        /// Column names read from the "Columns" collection; the type name comes from COLUMN_TYPE.
        /// </summary>
        private class ColumnSchemaInfo
        {
            public const string SCHEMANAME = "Columns";
            public const string NAME = "COLUMN_NAME";
            public const string LENGTH = "CHARACTER_MAXIMUM_LENGTH";
            public const string TABLE = "TABLE_NAME";
            public const string ORDINAL = "ORDINAL_POSITION";
            public const string TYPENAME = "COLUMN_TYPE";
            public const string ISNULLABLE = "IS_NULLABLE";
            public const string PRECISION = "NUMERIC_PRECISION";
            public const string SCALE = "NUMERIC_SCALE";
            public const string ISIDENTITY = "ISAUTOINCREMENT";
            public const string DEFAULTVALUE = "COLUMN_DEFAULT";
            public const string NUBEROFRESTRICTiONS = "NumberOfRestrictions";
        }
    }
}
