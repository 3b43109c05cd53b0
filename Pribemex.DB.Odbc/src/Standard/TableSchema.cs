/*
 * Reads table, column and index metadata from an ODBC connection's schema collections and supplies
 * it to TableSchemaBase through the protected overrides. The public members forward to the base
 * Do-methods, which draw on what those overrides return. Foreign keys, primary keys and dependent
 * tables come back as empty lists. The owner-and-name comment and object-id lookups return fixed
 * values. Each loader returns an empty list when the connection is not open and swallows any
 * exception, returning only what it had collected before the failure.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Odbc;
using System.Linq;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Standard
{
    internal class TableSchema : TableSchemaBase, ITableSchema
    {
        /// <summary>
        /// Held as DbConnection because GetSchema, which every loader uses, is defined on
        /// DbConnection rather than on IDbConnection.
        /// </summary>
        private readonly DbConnection _dbConnection;

        public TableSchema(IDbConnection connection, IDBDriver dbDriver) : base(dbDriver)
        {
            // A direct cast, so an IDbConnection that is not a DbConnection throws
            // InvalidCastException here. A null connection passes the cast, but reading State
            // inside each loader's try then throws, and the loader returns an empty list.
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
            // Returns an empty string for every owner and table. Only the index overload consults
            // the base class.
            return string.Empty;
        }

        public int GetObjectId(int tableIndex)
        {
            return DoGetObjectId(tableIndex);
        }

        public int GetObjectId(string strOwner, string strTable)
        {
            // Returns 0 for every owner and table. GetTables also passes 0 as the first DBObject
            // argument for each table.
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

        protected override IList<DBObject> GetTables()
        {
            var dbObjects = new List<DBObject>();
            try
            {
                // Returns the empty list without querying when the connection is closed,
                // connecting or broken. Nothing here opens the connection.
                if (_dbConnection.State != ConnectionState.Open)
                {
                    return dbObjects;
                }

                // Uses no restrictions, so every table the ODBC driver lists is returned, across
                // all owners.
                var dbTablesSchema = _dbConnection.GetSchema("Tables");
                foreach (var item in dbTablesSchema.Rows)
                {
                    // Rows that do not cast to DataRow are skipped.
                    var dataRow = item as DataRow;
                    if (dataRow != null)
                    {
                        var owner = dbTablesSchema.GetCellValue<string>(dataRow, "TABLE_SCHEM");
                        var tableName = dbTablesSchema.GetCellValue<string>(dataRow, "TABLE_NAME");
                        var remarks = dbTablesSchema.GetCellValue<string>(dataRow, "REMARKS");
                        // The first argument is 0 and the last is false for every row, and the
                        // table name fills both the second and third positions.
                        var dBObject = new DBObject(0, tableName, tableName, owner, remarks, false);
                        dbObjects.Add(dBObject);
                    }
                }
            }
            catch
            {
                // ignored
            }

            // After an exception, this list still holds every table added before the failure, so a
            // partial list is possible.
            return dbObjects;
        }

        protected override IList<IColumnSchema> GetColumns(string strOwner, string strName)
        {
            var dbColumns = new List<IColumnSchema>();
            try
            {
                if (_dbConnection.State != ConnectionState.Open)
                {
                    return dbColumns;
                }

                // The ODBC Columns collection takes restrictions in the order catalog, owner,
                // table, column. A null leaves a position unfiltered, so this returns all columns
                // of the named table in any catalog.
                var dbColumnSchema = _dbConnection.GetSchema("Columns", new[] { null, strOwner, strName, null });
                foreach (var item in dbColumnSchema.Rows)
                {
                    var dataRow = item as DataRow;
                    if (dataRow != null)
                    {
                        var ordinal = dbColumnSchema.GetCellValue<int>(dataRow, "ORDINAL_POSITION");
                        var columnName = dbColumnSchema.GetCellValue<string>(dataRow, "COLUMN_NAME");
                        var tableName = dbColumnSchema.GetCellValue<string>(dataRow, "TABLE_NAME");
                        var typeName = dbColumnSchema.GetCellValue<string>(dataRow, "TYPE_NAME");
                        // ODBC reports NULLABLE as 0 for no nulls, 1 for nullable and 2 for
                        // unknown. Because of the later test against 1, an unknown column is
                        // recorded as not nullable.
                        var nullable = dbColumnSchema.GetCellValue<int>(dataRow, "NULLABLE");
                        var scale = dbColumnSchema.GetCellValue<int>(dataRow, "SCALE");
                        var precision = dbColumnSchema.GetCellValue<int>(dataRow, "PRECISION");
                        var length = dbColumnSchema.GetCellValue<int>(dataRow, "LENGTH");
                        var defaultValue = dbColumnSchema.GetCellValue<object>(dataRow, "COLUMN_DEF");
                        // _sqlHelper is not declared in this class. The combined type name is
                        // built from the four values just read, so a wrong LENGTH, PRECISION or
                        // SCALE value also changes this name.
                        var fullDataTypeName =
                            _sqlHelper.GetFullDataTypeName(typeName, length, precision, scale);
                        // ORDINAL_POSITION starts at 1, so the first column, with ordinal 1, is
                        // stored as number 0. Comments are always null and the identity flag is
                        // always false here.
                        dbColumns.Add(new ColumnSchema(ordinal - 1, columnName, tableName, typeName, length,
                            nullable == 1, null, defaultValue, precision, scale, false, fullDataTypeName));
                    }
                }
            }
            catch
            {
                // ignored
            }

            // As with tables, an exception partway through leaves the columns read so far in the
            // returned list.
            return dbColumns;
        }

        protected override IList<IForeignKeySchema> GetForeignKey(string strOwner, string strName)
        {
            // No foreign keys are read, so every table reports an empty list.
            return new List<IForeignKeySchema>();
        }

        protected override IList<IIndexSchema> GetIndex(string strOwner, string strName)
        {
            // Built as IndexSchemaBase so Columns can be appended while rows are grouped. The list
            // is converted to IIndexSchema only when it is returned.
            var dbIndex = new List<IndexSchemaBase>();
            try
            {
                if (_dbConnection.State != ConnectionState.Open)
                {
                    return dbIndex.ToList<IIndexSchema>();
                }

                // Uses the same catalog, owner, table, column restriction order as the Columns
                // query. Each returned row describes one column of one index.
                var dbIndexSchema = _dbConnection.GetSchema("Indexes", new[] { null, strOwner, strName, null });
                foreach (var item in dbIndexSchema.Rows)
                {
                    var dataRow = item as DataRow;
                    if (dataRow != null)
                    {
                        var indexName = dbIndexSchema.GetCellValue<string>(dataRow, "INDEX_NAME");
                        var nonUnique = dbIndexSchema.GetCellValue<int>(dataRow, "NON_UNIQUE");
                        var columnName = dbIndexSchema.GetCellValue<string>(dataRow, "COLUMN_NAME");
                        // Rows are grouped by exact, case-sensitive name match with a linear
                        // search. For rows (IX_A,c1), (IX_A,c2), (IX_B,c3), this yields IX_A with
                        // columns 1:c1 and 2:c2, and IX_B with 1:c3.
                        var indexSchemaBase = dbIndex.FirstOrDefault(m => m.GetName().Equals(indexName));
                        if (indexSchemaBase != null)
                        {
                            // The key is the column's 1-based position in row arrival order, not a
                            // position read from the schema.
                            indexSchemaBase.Columns.Add(new KeyValuePair<int, string>(indexSchemaBase.Columns.Count + 1,
                                columnName));
                        }
                        else
                        {
                            // Uniqueness comes from NON_UNIQUE equal to 0 on the first row seen
                            // for that index, and later rows of the same index do not change it.
                            // The other two flags are always false.
                            indexSchemaBase = new IndexSchemaBase(indexName, strName, strOwner, nonUnique == 0, false, false);
                            indexSchemaBase.Columns.Add(new KeyValuePair<int, string>(1, columnName));
                            dbIndex.Add(indexSchemaBase);
                        }
                    }
                }
            }
            catch
            {
                // ignored
            }

            // Indexes appear in the order their first row arrived. After an exception, the list
            // keeps whatever was grouped before the failure.
            return dbIndex.ToList<IIndexSchema>();
        }

        protected override IList<IPrimaryKeySchema> GetPrimaryKey(string strOwner, string strName)
        {
            // No primary keys are read, so this is always empty.
            return new List<IPrimaryKeySchema>();
        }

        protected override IList<DBObject> GetDependentTable(string strOwner, string strName)
        {
            // No dependent tables are read, so this is always empty.
            return new List<DBObject>();
        }

        /// <summary>
        /// The collection and column names hold the same strings the loaders above pass as
        /// literals, so changing one of them does not change what the loaders query.
        /// </summary>
        private class TableSchemaInfo
        {
            public const string SCHEMANAME = "Tables";
            public const string NAME = "TABLE_NAME";
            public const string OWNER = "TABLE_SCHEM";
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
        /// Column names of the ODBC Columns collection, covering the fields GetColumns reads plus
        /// ISAUTOINCREMENT.
        /// </summary>
        private class ColumnSchemaInfo
        {
            public const string SCHEMANAME = "Columns";
            public const string NAME = "COLUMN_NAME";
            public const string LENGTH = "LENGTH";
            public const string TABLE = "TABLE_NAME";
            public const string ORDINAL = "ORDINAL_POSITION";
            public const string TYPENAME = "TYPE_NAME";
            public const string ALLOWDBNULL = "NULLABLE";
            public const string PRECISION = "PRECISION";
            public const string SCALE = "SCALE";
            public const string ISIDENTITY = "ISAUTOINCREMENT";
            public const string DEFAULTVALUE = "COLUMN_DEF";
        }
    }
}
