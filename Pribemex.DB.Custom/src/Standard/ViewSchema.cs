/*
 * Reads view and view-column metadata from an open ADO.NET connection with DbConnection.GetSchema,
 * turning "Views" rows into DBObjects and "Columns" rows into ColumnSchema objects. The public
 * members forward to the base class's Do* methods, while GetViews and GetViewColumns supply it
 * with the lists of views and their columns. Both overrides return an empty list when the
 * connection is not open, and the items gathered so far if a call throws.
 */
using Pribemex.DB.Base;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Pribemex.DB.Custom.Standard
{
    internal class ViewSchema : ViewSchemaBase, IViewSchema
    {
        /// <summary>
        /// Views and their columns are both read from this connection. It must already be open,
        /// because the overrides only check its state and never open it.
        /// </summary>
        private readonly DbConnection _dbConnection;

        /// <summary>
        /// Column names in the "Views" collection. OWNER and VIEW_NAME are the fallbacks when
        /// TABLE_SCHEMA or TABLE_NAME give no value.
        /// </summary>
        private class ViewSchemaInfo
        {
            public const string SCHEMANAME = "Views";
            public const string VIEWOWNER = "OWNER";
            public const string VIEWNAME = "VIEW_NAME";
            public const string NAME = "TABLE_NAME";
            public const string OWNER = "TABLE_SCHEMA";
            public const string COMMENT = "REMARKS";
        }

        /// <summary>
        /// Column names in the "Columns" collection. Unlike the table reader, this has no
        /// alternates, so type name and length come only from TYPE_NAME and LENGTH.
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


        /// <summary>
        /// Throws InvalidCastException for a connection that does not derive from DbConnection,
        /// which GetSchema requires.
        /// </summary>
        public ViewSchema(IDbConnection connection, IDBDriver dbDriver)
            : base(dbDriver)
        {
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
            return string.Empty;
        }

        public string GetDefinition(int viewIndex)
        {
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

        /// <summary>
        /// Builds one DBObject per "Views" row. The view name is passed twice, the id is 0, and the
        /// system flag is false for every view.
        /// </summary>
        protected override IList<DBObject> GetViews()
        {
            var dbObjects = new List<DBObject>();
            try
            {
                if (_dbConnection.State != ConnectionState.Open)
                {
                    return dbObjects;
                }

                var dtView = _dbConnection.GetSchema(ViewSchemaInfo.SCHEMANAME);
                foreach (var itemRow in dtView.Rows)
                {
                    var dataRow = itemRow as DataRow;
                    if (dataRow != null)
                    {
                        var strOwner = DataTableExtensions.GetCellValue<string>(dtView, dataRow, ViewSchemaInfo.OWNER);
                        // A null or empty TABLE_SCHEMA falls back to OWNER. A whitespace-only
                        // value is kept here, whereas the table reader also treats whitespace as
                        // missing.
                        if (string.IsNullOrEmpty(strOwner))
                        {
                            strOwner = DataTableExtensions.GetCellValue<string>(dtView, dataRow, ViewSchemaInfo.VIEWOWNER);
                        }
                        var viewName = DataTableExtensions.GetCellValue<string>(dtView, dataRow, ViewSchemaInfo.NAME);
                        // The view name falls back to VIEW_NAME when TABLE_NAME is null, empty or
                        // whitespace.
                        if(string.IsNullOrWhiteSpace(viewName))
                        {
                            viewName = DataTableExtensions.GetCellValue<string>(dtView, dataRow, ViewSchemaInfo.VIEWNAME);
                        }
                        var comment = DataTableExtensions.GetCellValue<string>(dtView, dataRow, ViewSchemaInfo.COMMENT);
                        dbObjects.Add(new DBObject(
                            0, viewName, viewName, strOwner, comment, false));
                    }
                }
            }
            catch
            {
            }
            return dbObjects;
        }

        /// <summary>
        /// Lists the columns of one view from the "Columns" collection, in the order the provider
        /// returns them.
        /// </summary>
        protected override IList<IColumnSchema> GetViewColumns(string strOwner, string strName)
        {
            var columns = new List<IColumnSchema>();
            try
            {
                if (_dbConnection.State != ConnectionState.Open)
                {
                    return columns;
                }

                // Always uses the 4-slot layout, owner at [1] and view name at [2], without the
                // restriction-count probe the table reader performs. A provider whose "Columns"
                // collection takes fewer restrictions makes GetSchema throw, and the catch then
                // yields no columns.
                string[] restrictions = new string[4];
                restrictions[1] = strOwner;
                restrictions[2] = strName;
                var dtColumn = _dbConnection.GetSchema(ColumnSchemaInfo.SCHEMANAME, restrictions);
                foreach (var itemRow in dtColumn.Rows)
                {
                    var dataRow = itemRow as DataRow;
                    if (dataRow != null)
                    {
                        // The 1-based ORDINAL_POSITION is stored 0-based, so ordinal 1 becomes
                        // position 0.
                        var iOrdinal = DataTableExtensions.GetCellValue<int>(dtColumn, dataRow, ColumnSchemaInfo.ORDINAL);
                        var columnName = DataTableExtensions.GetCellValue<string>(dtColumn, dataRow, ColumnSchemaInfo.NAME);
                        var iTable = DataTableExtensions.GetCellValue<string>(dtColumn, dataRow, ColumnSchemaInfo.TABLE);

                        var typeName = DataTableExtensions.GetCellValue<string>(dtColumn, dataRow, ColumnSchemaInfo.TYPENAME);
                        // A column is nullable only when NULLABLE reads exactly 1. Any other
                        // value, including 0, counts as not nullable.
                        var allowNull = DataTableExtensions.GetCellValue<int>(dtColumn, dataRow, ColumnSchemaInfo.ALLOWDBNULL) == 1;
                        var iScale = DataTableExtensions.GetCellValue<int>(dtColumn, dataRow, ColumnSchemaInfo.SCALE);
                        var iPrecision = DataTableExtensions.GetCellValue<int>(dtColumn, dataRow, ColumnSchemaInfo.PRECISION);
                        var defaultValue = DataTableExtensions.GetCellValue<object>(dtColumn, dataRow, ColumnSchemaInfo.DEFAULTVALUE);
                        var iLength = DataTableExtensions.GetCellValue<int>(dtColumn, dataRow, ColumnSchemaInfo.LENGTH);
                        // Combines the raw type name with the length, precision and scale into the
                        // full type text passed as the last ColumnSchema argument.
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
    }
}
