/*
 * Reads view and view-column metadata from an ODBC connection's Views and Columns schema
 * collections and supplies it to ViewSchemaBase through two overrides. The public members forward
 * to the base Do-methods. View definitions are always empty strings, and the owner-and-name
 * comment and object-id lookups return fixed values. Both loaders return an empty list when the
 * connection is not open and swallow exceptions, returning what was gathered before any failure.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Standard
{
    internal class ViewSchema : ViewSchemaBase, IViewSchema
    {
        private readonly DbConnection _dbConnection;

        public ViewSchema(IDbConnection connection, IDBDriver dbDriver) : base(dbDriver)
        {
            // A direct cast, so a connection that is not a DbConnection throws
            // InvalidCastException here. A null connection fails later, inside the loaders' try
            // blocks, which then return empty lists.
            _dbConnection = (DbConnection)connection;
        }

        public int GetCount()
        {
            return DoGetCount();
        }

        public string GetName(int viewIndex)
        {
            return DoGetName(viewIndex);
        }

        public string GetOwner(int viewIndex)
        {
            return DoGetOwner(viewIndex);
        }

        public string GetComments(int viewIndex)
        {
            return DoGetComments(viewIndex);
        }

        public string GetComments(string strOwner, string strView)
        {
            // Returns an empty string for every owner and view, whereas the index overload asks
            // the base class.
            return string.Empty;
        }

        public string GetDefinition(int viewIndex)
        {
            // Returns empty for every index, because no view text is read from the database.
            return string.Empty;
        }

        public string GetDefinition(string strOwner, string strView)
        {
            return string.Empty;
        }

        public int GetObjectId(int viewIndex)
        {
            return DoGetObjectId(viewIndex);
        }

        public int GetObjectId(string strOwner, string strView)
        {
            // Returns 0 for every owner and view. GetViews also passes 0 as the first DBObject
            // argument for each view.
            return 0;
        }

        public bool IsSystem(int viewIndex)
        {
            return DoGetIsSystem(viewIndex);
        }

        public bool IsSystem(string strOwner, string strView)
        {
            return DoGetIsSystem(strOwner, strView);
        }

        public int GetColumnCount(int viewIndex)
        {
            return DoGetColumnCount(viewIndex);
        }

        public int GetColumnCount(string strOwner, string strView)
        {
            return DoGetColumnCount(strOwner, strView);
        }

        public IColumnSchema GetColumnInfo(int viewIndex, int columnIndex)
        {
            return DoGetColumnInfo(viewIndex, columnIndex);
        }

        public IColumnSchema GetColumnInfo(string strOwner, string strView, int iColumnIndex)
        {
            return DoGetColumnInfo(strOwner, strView, iColumnIndex);
        }
        
        protected override IList<DBObject> GetViews()
        {
            var dbObjects = new List<DBObject>();
            try
            {
                if (_dbConnection.State != ConnectionState.Open)
                {
                    // No query is made unless the connection is already open, and nothing here
                    // opens it.
                    return dbObjects;
                }
                // Uses no restrictions, so every view the driver lists is returned. The rows use
                // the same TABLE_SCHEM, TABLE_NAME and REMARKS columns as the Tables collection.
                var dbViewsSchema = _dbConnection.GetSchema("Views");
                foreach (var item in dbViewsSchema.Rows)
                {
                    var dataRow = item as DataRow;
                    if (dataRow != null)
                    {
                        var owner = dbViewsSchema.GetCellValue<string>(dataRow, "TABLE_SCHEM");
                        var viewName = dbViewsSchema.GetCellValue<string>(dataRow, "TABLE_NAME");
                        var remarks = dbViewsSchema.GetCellValue<string>(dataRow, "REMARKS");
                        // Every view gets 0 as the first argument and false as the last, and its
                        // name fills both the second and third positions.
                        var dBObject = new DBObject(0, viewName, viewName, owner, remarks, false);
                        dbObjects.Add(dBObject);
                    }
                }
            }
            catch
            {
                // ignored
            }
            // After an exception, this list still holds the views added before the failure.
            return dbObjects;
        }

        protected override IList<IColumnSchema> GetViewColumns(string strOwner, string strName)
        {
            var dbColumns = new List<IColumnSchema>();
            try
            {
                if (_dbConnection.State != ConnectionState.Open)
                {
                    return dbColumns;
                }
                // Views are looked up in the Columns collection by passing the view name in the
                // table-name restriction, with the owner in the schema position and catalog and
                // column left unfiltered.
                var dbColumnSchema = _dbConnection.GetSchema("Columns", new []{ null, strOwner, strName, null });
                foreach (var item in dbColumnSchema.Rows)
                {
                    var dataRow = item as DataRow;
                    if (dataRow != null)
                    {
                        var ordinal = dbColumnSchema.GetCellValue<int>(dataRow, "ORDINAL_POSITION");
                        var columnName = dbColumnSchema.GetCellValue<string>(dataRow, "COLUMN_NAME");
                        var viewName = dbColumnSchema.GetCellValue<string>(dataRow, "TABLE_NAME");
                        var typeName = dbColumnSchema.GetCellValue<string>(dataRow, "TYPE_NAME");
                        // Only a NULLABLE value of 1 counts as nullable, so a column the driver
                        // marks unknown (2) is recorded as not nullable.
                        var nullable = dbColumnSchema.GetCellValue<int>(dataRow, "NULLABLE");
                        var scale = dbColumnSchema.GetCellValue<int>(dataRow, "SCALE");
                        var precision = dbColumnSchema.GetCellValue<int>(dataRow, "PRECISION");
                        var defaultValue = dbColumnSchema.GetCellValue<object>(dataRow, "COLUMN_DEF");
                        var length = dbColumnSchema.GetCellValue<int>(dataRow, "LENGTH");
                        // The combined type name is built from the same four values read above,
                        // using the helper also used for table columns.
                        var fullDataTypeName =
                            _sqlHelper.GetFullDataTypeName(typeName, length, precision, scale);
                        // Ordinal 1 becomes column number 0. Comments are always null and the
                        // identity flag is always false.
                        dbColumns.Add(new ColumnSchema(ordinal - 1, columnName, viewName, typeName, length,
                            nullable == 1, null, defaultValue, precision, scale, false, fullDataTypeName));
                    }
                }
            }
            catch
            {
                // ignored
            }
            // Holds every column read before any exception, so the result can be a partial list.
            return dbColumns;
        }

        /// <summary>
        /// The collection and column names hold the same strings the loaders pass as literals, so
        /// changing one does not change what the loaders query.
        /// </summary>
        private class ViewSchemaInfo
        {
            public const string SCHEMANAME = "Views";
            public const string NAME = "TABLE_NAME";
            public const string OWNER = "TABLE_SCHEM";
            public const string COMMENT = "REMARKS";
        }

        /// <summary>
        /// Names of the Columns collection fields used for view columns, plus ISAUTOINCREMENT.
        /// </summary>
        private class ColumnSchemaInfo
        {
            public const string SCHEMANAME = "Columns";
            public const string NAME = "COLUMN_NAME";
            public const string TABLE = "TABLE_NAME";
            public const string ORDINAL = "ORDINAL_POSITION";
            public const string TYPENAME = "TYPE_NAME";
            public const string ALLOWDBNULL = "NULLABLE";
            public const string PRECISION = "PRECISION";
            public const string SCALE = "SCALE";
            public const string LENGTH = "LENGTH";
            public const string ISIDENTITY = "ISAUTOINCREMENT";
            public const string DEFAULTVALUE = "COLUMN_DEF";
        }
    }
}
