/*
 * Lists views and their columns from the "Tables" and "Columns" schema collections of an ADO.NET
 * connection, keeping only rows whose TABLE_TYPE is "VIEW". The public accessors forward to
 * base-class Do* methods, while GetViews and GetViewColumns build the raw lists. Both readers
 * return an empty list on a connection that is not open, and they catch any exception while
 * keeping the rows already read. View definitions, owner-and-name comments and owner-and-name
 * object ids come back as fixed empty or zero values.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Pribemex.DB.Base;
using Pribemex.DB.Custom.Standard;

namespace Pribemex.DB.Custom.Teradata
{
    internal class ViewSchema : ViewSchemaBase, IViewSchema
    {
        /// <summary>
        /// Held as DbConnection because GetSchema is defined there and not on IDbConnection. A
        /// non-DbConnection argument makes the cast in the constructor throw.
        /// </summary>
        private readonly DbConnection _dbConnection;

        public ViewSchema(IDbConnection connection, IDBDriver dbDriver) : base(dbDriver)
        {
            this._dbConnection = (DbConnection)connection;
        }

        public int GetCount()
        {
            return this.DoGetCount();
        }

        public string GetName(int viewIndex)
        {
            return this.DoGetName(viewIndex);
        }

        public string GetOwner(int viewIndex)
        {
            return this.DoGetOwner(viewIndex);
        }

        public string GetComments(int viewIndex)
        {
            return this.DoGetComments(viewIndex);
        }

        /// <summary>
        /// Always an empty string for an owner-and-name lookup, regardless of the loaded views.
        /// </summary>
        public string GetComments(string strOwner, string strView)
        {
            return string.Empty;
        }

        /// <summary>
        /// View text is never read, so both GetDefinition overloads return an empty string.
        /// </summary>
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
            return this.DoGetObjectId(viewIndex);
        }

        /// <summary>
        /// Always 0 for an owner-and-name lookup.
        /// </summary>
        public int GetObjectId(string strOwner, string strView)
        {
            return 0;
        }

        public bool IsSystem(int viewIndex)
        {
            return this.DoGetIsSystem(viewIndex);
        }

        public bool IsSystem(string strOwner, string strView)
        {
            return this.DoGetIsSystem(strOwner, strView);
        }

        public int GetColumnCount(int viewIndex)
        {
            return this.DoGetColumnCount(viewIndex);
        }

        public int GetColumnCount(string strOwner, string strView)
        {
            return this.DoGetColumnCount(strOwner, strView);
        }

        public IColumnSchema GetColumnInfo(int viewIndex, int columnIndex)
        {
            return this.DoGetColumnInfo(viewIndex, columnIndex);
        }

        public IColumnSchema GetColumnInfo(string strOwner, string strView, int iColumnIndex)
        {
            return this.DoGetColumnInfo(strOwner, strView, iColumnIndex);
        }

        /// <summary>
        /// Reads views from the "Tables" collection rather than a separate views collection, and
        /// skips rows that are not DataRow.
        /// </summary>
        protected override IList<DBObject> GetViews()
        {
            var ret = new List<DBObject>();
            try
            {
                if (this._dbConnection.State != ConnectionState.Open)
                {
                    return ret;
                }
                var tbl = this._dbConnection.GetSchema(ViewSchemaInfo.SCHEMANAME);
                foreach (var obj in tbl.Rows)
                {
                    if (obj is not DataRow dr) continue;
                    string owner = tbl.GetCellValue<string>(dr, ViewSchemaInfo.OWNER);
                    if (string.IsNullOrWhiteSpace(owner))
                    {
                        owner = tbl.GetCellValue<string>(dr, ViewSchemaInfo.OWNER1);
                    }
                    string tableName = tbl.GetCellValue<string>(dr, ViewSchemaInfo.NAME);
                    string comment = tbl.GetCellValue<string>(dr, ViewSchemaInfo.COMMENT);
                    // A row is kept only when a TABLE_TYPE column exists and holds "VIEW" in any
                    // letter case. If the provider returns no TABLE_TYPE column, the list stays
                    // empty; a row typed "TABLE" is skipped.
                    if (tbl.Columns.Contains(ViewSchemaInfo.TYPE) && "VIEW".Equals(tbl.GetCellValue<string>(dr, ViewSchemaInfo.TYPE), System.StringComparison.OrdinalIgnoreCase))
                    {
                        // Every view is recorded with the system flag set to false.
                        ret.Add(new DBObject(0, tableName, tableName, owner, comment, false));
                    }
                }
            }
            catch
            {
                // ignored
            }

            return ret;
        }

        /// <summary>
        /// Maps column rows the same way the table reader does. Ordinals are shifted down by one,
        /// so position 1 becomes index 0, and only "Y" in any case counts as nullable.
        /// </summary>
        protected override IList<IColumnSchema> GetViewColumns(string strOwner, string strName)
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
                    string fullDataTypeName = _sqlHelper.GetFullDataTypeName(dataTypeName, len, precision, scale);
                    bool nullable = "Y".Equals(isNullable, System.StringComparison.OrdinalIgnoreCase);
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
        /// Chooses the "Columns" restriction layout. It uses [owner, view, null] when the
        /// provider's metadata reports three or fewer restrictions for that collection, and [null,
        /// owner, view, null] otherwise or when no NumberOfRestrictions column exists.
        /// </summary>
        private DataTable GetColumnsSchema(string strOwner, string strName)
        {
            string[] restrictions = { null, strOwner, strName, null};
            var schema = this._dbConnection.GetSchema();
            if (schema.Columns.Contains("NumberOfRestrictions"))
            {
                foreach (var obj in schema.Rows)
                {
                    if (obj is not DataRow dr) continue;
                    string collName = schema.GetCellValue<string>(dr, "COLLECTIONNAME");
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
        /// Views share the "Tables" collection with tables and are told apart only by TABLE_TYPE.
        /// </summary>
        private class ViewSchemaInfo
        {
            public const string SCHEMANAME = "Tables";
            public const string NAME = "TABLE_NAME"; 
            public const string TYPE = "TABLE_TYPE";
            public const string OWNER = "TABLE_SCHEMA";
            public const string OWNER1 = "OWNER";
            public const string COMMENT = "REMARKS";
        }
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
