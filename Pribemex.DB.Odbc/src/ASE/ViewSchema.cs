/*
 * Answers view metadata questions by running catalog queries through ExecuteSql and reading each
 * result row inside an Action<IDataReader> callback. The index-based members forward to DoGet*
 * methods of ViewSchemaBase. This class supplies the overrides GetViews and GetViewColumns, which
 * build DBObject and ColumnSchema lists from dbo.sysobjects and sp_columns. Name-based lookups
 * join owner and name, double any single quotes and format the result into fixed query text.
 * System status comes from _sqlHelper.IsSystemOwner applied to the owner name.
 */
using Pribemex.DB.Base;
using System;
using System.Collections.Generic;
using System.Text;

namespace Pribemex.DB.Odbc.ASE
{
    /// <summary>
    /// _sqlHelper and ExecuteSql are not declared in this class, so they come from ViewSchemaBase.
    /// </summary>
    internal class ViewSchema:ViewSchemaBase,IViewSchema
    {
        #region constructor

        public ViewSchema(IDBDriver dbDriver) : base(dbDriver) { }
        #endregion
        #region const values
        /// <summary>
        /// Lists every view ('V') in dbo.sysobjects. Whether a view is a system view is decided
        /// from its owner, not from its type.
        /// </summary>
        private readonly string _viewSqlText = "select id, user_name(uid) as username, name from dbo.sysobjects where type = 'V'";
        /// <summary>
        /// sp_columns takes the view name first and the owner second. GetViewColumns formats it in
        /// that order.
        /// </summary>
        private readonly string _viewColumnSqlText = "sp_columns @table_name = '{0}', @table_owner = '{1}'";
        /// <summary>
        /// A view's text can span several syscomments rows. The rows are appended without separators.
        /// </summary>
        private readonly string _viewDefinitionSqlText = "select text from syscomments where id=object_id('{0}') order by number, colid2, colid";
        /// <summary>
        /// Turns an owner.name string into an object id, and object_id yields NULL when no such
        /// object exists.
        /// </summary>
        private readonly string _viewIdSqlText = "select object_id('{0}')";
        #endregion

        #region inner class

        /// <summary>
        /// Ordinals that match the select list of _viewSqlText: id, then username, then name.
        /// </summary>
        private class ViewInfoIndex
        {
            public const int OBJECTID_INDEX=0;
            public const int OWNER_INDEX=1;
            public const int NAME_INDEX=2;
        }
        /// <summary>
        /// Ordinals into the result rows of sp_columns, not a select list defined here.
        /// </summary>
        private static class ColumnInfoIndex
        {
            public const int DEFINITION_INDEX = 0;
            public const int TABLE_INDEX = 2;
            public const int NAME_INDEX=3;
            /// <summary>
            /// Read as a position that starts at 1, and GetViewColumns subtracts 1 from it.
            /// </summary>
            public const int NUMBER_INDEX = 13;
            public const int DATATYPE_INDEX = 5;
            /// <summary>
            /// The same length value is also used as the precision argument in GetViewColumns.
            /// </summary>
            public const int LENGTH_INDEX = 7;
            public const int SCALE_INDEX = 8;
            /// <summary>
            /// Read as a string and compared with "YES", ignoring case.
            /// </summary>
            public const int NULLABLE_INDEX = 19;
            public const int COMMENT_INDEX = 11;
            public const int DEFAULTVALUE_INDEX = 14;
        }
        #endregion
        #region IViewSchema members
        /// <summary>
        /// Every member in this region either forwards to a ViewSchemaBase DoGet* method or builds
        /// a query here.
        /// </summary>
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

        /// <summary>
        /// Always empty; this schema keeps no view comments to look up by name.
        /// </summary>
        public string GetComments(string strOwner, string strView)
        {
            return string.Empty;
        }

        public string GetDefinition(int viewIndex)
        {
            // Resolves the name and owner by index first, then runs the same syscomments query as
            // the name-based overload.
            string name = this.GetName(viewIndex);
            string owner = this.GetOwner(viewIndex);
            return this.InternalGetDefinition(name, owner);
        }

        public string GetDefinition(string strOwner, string strView)
        {
            // InternalGetDefinition takes the name first and the owner second, which is the
            // reverse of this overload's parameters.
            return this.InternalGetDefinition(strView, strOwner);
        }

        public int GetObjectId(int viewIndex)
        {
            return DoGetObjectId(viewIndex);
        }

        public int GetObjectId(string strOwner, string strView)
        {            
            // Owner and view are joined with a dot before quotes are doubled. For example, owner
            // dbo and view o'v produce select object_id('dbo.o''v'). DoGetObjectId receives the
            // whole formatted SQL, not a name.
            return DoGetObjectId(String.Format(_viewIdSqlText, EscapeSqlLiteral(strOwner + "." + strView)));
        }

        public bool IsSystem(int viewIndex)
        {
            return DoGetIsSystem(viewIndex);
        }

        /// <summary>
        /// Decided only by the owner name, without querying the database.
        /// </summary>
        public bool IsSystem(string strOwner, string strView)
        {
            return _sqlHelper.IsSystemOwner(strOwner);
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
        #endregion
        #region ViewSchemaBase abstract methods
        protected override IList<DBObject> GetViews()
        {
            IList<DBObject> views = new List<DBObject>();
            Action<IDataReader> action = delegate(IDataReader reader)
            {                
                string owner;
                reader.GetString(ViewInfoIndex.OWNER_INDEX, out owner);
                string name;
                reader.GetString(ViewInfoIndex.NAME_INDEX, out name);
                int objectId;
                reader.GetInt(ViewInfoIndex.OBJECTID_INDEX, out objectId);
                // Worked out per row from the owner alone, the same rule that IsSystem(owner,
                // view) uses.
                bool isSystem = this._sqlHelper.IsSystemOwner(owner);
                // The name fills both name arguments and the comment argument is empty.
                views.Add(new DBObject(objectId, name, name, owner, string.Empty, isSystem));
            };
            // views is filled only inside the action, so when no row reaches it an empty list is
            // returned.
            ExecuteSql(_viewSqlText, action); 
            return views;
        }

        /// <summary>
        /// Reads sp_columns output into ColumnSchema. Scale stays -1 when it is DB null, and the
        /// default is kept as a raw object. Views never report identity columns.
        /// </summary>
        protected override IList<IColumnSchema> GetViewColumns(string strOwner, string strName)
        {
            IList<IColumnSchema> columns = new List<IColumnSchema>();
            Action<IDataReader> action = delegate(IDataReader reader)
            {
                string tableName;
                reader.GetString(ColumnInfoIndex.TABLE_INDEX, out tableName);
                string columnName;
                reader.GetString(ColumnInfoIndex.NAME_INDEX, out columnName);
                int number;
                reader.GetInt(ColumnInfoIndex.NUMBER_INDEX, out number);
                int length;
                reader.GetInt(ColumnInfoIndex.LENGTH_INDEX, out length);
                string nullable;
                reader.GetString(ColumnInfoIndex.NULLABLE_INDEX, out nullable);
                string dataType;
                reader.GetString(ColumnInfoIndex.DATATYPE_INDEX, out dataType);
                string comment=null;
                bool isDBNull;
                // The condition needs both a SUCCESS status and a non-null value, so a failed
                // IsDBNull call also leaves comment at null. The same holds for the default (null)
                // and the scale (-1) below.
                if (reader.IsDBNull(ColumnInfoIndex.COMMENT_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetString(ColumnInfoIndex.COMMENT_INDEX, out comment);
                }
                object defaultValue=null;
                if (reader.IsDBNull(ColumnInfoIndex.DEFAULTVALUE_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetValue(ColumnInfoIndex.DEFAULTVALUE_INDEX, out defaultValue);
                }
                int scale = -1;
                if (reader.IsDBNull(ColumnInfoIndex.SCALE_INDEX, out isDBNull) == DBDriverConstants.SUCCESS && !isDBNull)
                {
                    reader.GetInt(ColumnInfoIndex.SCALE_INDEX, out scale);
                }

                // Any other value counts as not nullable, including a null string left by a failed
                // read.
                bool bNullable = "YES".Equals(nullable, StringComparison.OrdinalIgnoreCase);
                // length goes into both the second and third arguments. For example, type numeric
                // with length 10 and scale 2 becomes GetFullDataTypeName("numeric", 10, 10, 2).
                string fullDataType = this._sqlHelper.GetFullDataTypeName(dataType, length, length, scale);
                // The NUMBER_INDEX value is treated as starting at 1 and shifted to a position
                // starting at 0.
                columns.Add(new ColumnSchema(number - 1, columnName, tableName, dataType, length, bNullable, comment, defaultValue, length, scale, false,fullDataType));
            };
            // Both values are escaped because they sit inside quoted literals. The name fills {0}
            // and the owner fills {1}, which is the order sp_columns expects.
            ExecuteSql(string.Format(_viewColumnSqlText, EscapeSqlLiteral(strName), EscapeSqlLiteral(strOwner)), action);  
            return columns;
        }
        #endregion
        #region helper method
        /// <summary>
        /// The definition rows are joined without separators. A view that does not exist returns
        /// an empty string.
        /// </summary>
        private string InternalGetDefinition(string name, string owner)
        {
            StringBuilder definition = new StringBuilder();
            Action<IDataReader> action = delegate(IDataReader reader)
            {
                string comment;
                // Only the text column is selected, so ordinal 0 is the whole row.
                reader.GetString(0, out comment);
                definition.Append(comment);
            };
            // Passing owner.name to object_id means a view with the same name under a different
            // owner is not picked up.
            ExecuteSql(string.Format(_viewDefinitionSqlText, EscapeSqlLiteral(owner + "." + name)), action);
            return definition.ToString();
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles every single quote so the value cannot end the '...' literal early. A null
            // value stays null, and string.Format then inserts it as an empty string.
            return value?.Replace("'", "''");
        }
        #endregion
    }
}
