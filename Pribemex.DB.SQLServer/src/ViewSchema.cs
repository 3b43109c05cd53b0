/*
 * Reads SQL Server view metadata for the shared view-schema base class. The list of views comes
 * from sys.all_objects, the columns of a view from sp_columns, and the definition text from
 * sys.syscomments. The index-based public methods forward to inherited Do* helpers, and the two
 * protected overrides supply those helpers with the view list and the column list. Every query
 * goes through ExecuteSql with a per-row callback that builds up a local list or string. Names are
 * put into the SQL text only after EscapeLiteral doubles their single quotes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Pribemex.DB.Base;

namespace Pribemex.DB.SQLServer
{
    /// <summary>
    /// Provides methods to get views information
    /// </summary>
    internal class ViewSchema : ViewSchemaBase, IViewSchema
    {
        #region Private methods and Fields
        /// <summary>
        /// Ordinals match the select list of _viewSqlText: object_id is 0, schemaname is 1 and name
        /// is 2.
        /// </summary>
        private class ViewInfoIndex
        {
            public const int OBJECTID_INDEX = 0;
            public const int OWNER_INDEX = 1;
            public const int NAME_INDEX = 2;
            
        }

        /// <summary>
        /// Zero-based ordinals into the sp_columns result, so each is one less than its number in
        /// the list below. For example, NAME_INDEX 3 is item 4, COLUMN_NAME, and DATATYPE_INDEX 5
        /// reads TYPE_NAME (item 6), not the numeric DATA_TYPE.
        /// </summary>
        private class ColumnInfoIndex
        {
            public const int TABLE_INDEX = 2;
            public const int NAME_INDEX = 3;
            public const int DATATYPE_INDEX = 5;
            public const int PRECISION_INDEX = 6;
            public const int LENGTH_INDEX = 7;
            public const int SCALE_INDEX = 8;
            public const int NULLABLE_INDEX = 10;
            public const int COMMENT_INDEX = 11;
            public const int DEFAULTVALUE_INDEX = 12;
            public const int NUMBER_INDEX = 16;
            public const int DEFINITION_INDEX = 0;
        }
        /// <summary>
        /// Rows come back sorted by schema name and then by view name, and GetViews keeps that
        /// order when it builds its list.
        /// </summary>
        private readonly String _viewSqlText =
            "select object_id, SCHEMA_NAME(schema_id) as schemaname, name " +
            "from sys.all_objects where type = 'V' order by schemaname, name";

        /// <summary>
        /// sp_columns takes the object name first and the owner second, and GetViewColumns fills
        /// the placeholders in that order.
        /// </summary>
        private readonly String _viewColumnSqlText =
                "execute sp_columns '{0}', '{1}'";

        /// <summary>
        /// syscomments can hold one definition in several rows, so ordering by colid keeps the
        /// pieces in sequence for concatenation.
        /// </summary>
        private readonly String _viewDefinitionSqlText =
            "select text from sys.syscomments where id = OBJECT_ID('{0}.{1}') order by colid";

        private readonly String _viewIdSqlText = "select OBJECT_ID('{0}')";

        /// <summary>
        /// Doubles every single quote so the value fits inside a quoted SQL literal, e.g. a'b
        /// becomes a''b. A null value is returned as null.
        /// </summary>
        private static String EscapeLiteral(String value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #endregion

        #region Constructor
        public ViewSchema(IDBDriver dbDriver) : base(dbDriver) { }
        #endregion

        #region Interface Implementation

        public int GetCount()
        {
            return DoGetCount();
        }

        public String GetName(int viewIndex)
        {
            return DoGetName(viewIndex);
        }

        public String GetOwner(int viewIndex)
        {
            return DoGetOwner(viewIndex);
        }

        public String GetComments(int viewIndex)
        {
            return DoGetComments(viewIndex);
        }

        public String GetComments(String strOwner, String strView)
        {
            // No comment information, return empty string
            return String.Empty;
        }

        /// <summary>
        /// Looks up the name and owner of the listed view at this index, then runs the same
        /// definition query as the named overload.
        /// </summary>
        public String GetDefinition(int viewIndex)
        {
            String strName = GetName(viewIndex);
            String strOwner = GetOwner(viewIndex);

            return InternalGetDefinition(strName, strOwner);
        }

        public String GetDefinition(String strOwner, String strView)
        {
            // InternalGetDefinition takes the name before the owner, so the two arguments swap
            // places here.
            return InternalGetDefinition(strView, strOwner);
        }

        public int GetObjectId(int viewIndex)
        {
            return DoGetObjectId(viewIndex);
        }

        public int GetObjectId(String strOwner, String strView)
        {
            // Owner and view are joined with a dot before escaping, so "dbo" and "v1" give
            // OBJECT_ID('dbo.v1'). A dot inside either part gets no special handling.
            var viewId = DoGetObjectId(String.Format(_viewIdSqlText, EscapeLiteral(strOwner + "." + strView)));
            return viewId;
        }

        public bool IsSystem(int viewIndex)
        {
            return DoGetIsSystem(viewIndex);
        }

        public bool IsSystem(String strOwner, String strView)
        {
            // Get the View Id, if it's less then 0, means it's a system view
            return GetObjectId(strOwner, strView) < 0;
        }

        public int GetColumnCount(int viewIndex)
        {
            return DoGetColumnCount(viewIndex);
        }

        public int GetColumnCount(String strOwner, String strView)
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

        /// <summary>
        /// Builds one DBObject per result row. The view name fills both name slots, the comment is
        /// empty, and the system flag is set when object_id is negative, the same rule that
        /// IsSystem(owner, view) uses.
        /// </summary>
        protected override IList<DBObject> GetViews()
        {
            List<DBObject> views = new List<DBObject>();
            Action<IDataReader> callback = delegate(IDataReader reader)
            {
                String strOwner;
                reader.GetString(ViewInfoIndex.OWNER_INDEX, out strOwner);

                String strViewName;
                reader.GetString(ViewInfoIndex.NAME_INDEX, out strViewName);

                int iObjectId;
                reader.GetInt(ViewInfoIndex.OBJECTID_INDEX, out iObjectId);

                views.Add(
                    new DBObject(
                       iObjectId,
                       strViewName,
                       strViewName,
                       strOwner,
                       String.Empty,
                       iObjectId < 0
                   )
                );
            };

            ExecuteSql(_viewSqlText, callback);

            return views;
        }

        /// <summary>
        /// Returns the columns in the order sp_columns yields them. Each ColumnSchema position is
        /// ORDINAL_POSITION minus one, so column 1 becomes position 0.
        /// </summary>
        protected override IList<IColumnSchema> GetViewColumns(String strOwner, String strName)
        {
            List<IColumnSchema> columns = new List<IColumnSchema>();
            /*
            stored procedure result have 19 columns
             1. TABLE_QUALIFIER         
             2. TABLE_OWNER             
             3. TABLE_NAME              
             4. COLUMN_NAME             
             5. DATA_TYPE               
             6. TYPE_NAME               
             7. PRECISION               
             8. LENGTH                  
             9. SCALE                   
            10. RADIX                   
            11. NULLABLE                
            12. REMARKS                 
            13. COLUMN_DEF              
            14. SQL_DATA_TYPE           
            15. SQL_DATETIME_SUB        
            16. CHAR_OCTET_LENGTH       
            17. ORDINAL_POSITION        
            18. IS_NULLABLE             
            19. SS_DATA_TYPE            
            */
            Action<IDataReader> callback = delegate(IDataReader reader)
            {
                String strColumnName, strTableName;
                // Name, table, ordinal, length, nullability and type name are read with no null
                // check. Only the four fields below are checked first.
                reader.GetString(ColumnInfoIndex.NAME_INDEX, out strColumnName);
                reader.GetString(ColumnInfoIndex.TABLE_INDEX, out strTableName);

                int iNumber;
                reader.GetInt(ColumnInfoIndex.NUMBER_INDEX, out iNumber);

                int iLength;
                reader.GetInt(ColumnInfoIndex.LENGTH_INDEX, out iLength);

                short siNullable;
                reader.GetShort(ColumnInfoIndex.NULLABLE_INDEX, out siNullable);

                String strTypeName;
                reader.GetString(ColumnInfoIndex.DATATYPE_INDEX, out strTypeName);

                // Remarks are read only when the IsDBNull call returns SUCCESS and reports a
                // non-null value. If the call fails or the value is null, strComments stays null.
                String strComments = null;
                Boolean bIsNull;
                if (reader.IsDBNull(ColumnInfoIndex.COMMENT_INDEX, out bIsNull) == DBDriverConstants.SUCCESS && !bIsNull)
                {
                    reader.GetString(ColumnInfoIndex.COMMENT_INDEX, out strComments);
                }

                // The default value follows the same check and is read as a plain object, so its
                // runtime type depends on what the reader returns.
                Object oDefaultValue = null;
                if (reader.IsDBNull(ColumnInfoIndex.DEFAULTVALUE_INDEX, out bIsNull) == DBDriverConstants.SUCCESS && !bIsNull)
                {
                    reader.GetValue(ColumnInfoIndex.DEFAULTVALUE_INDEX, out oDefaultValue);
                }

                // Precision and scale start at -1 and keep that value when the field is null or
                // the null check fails. That -1 is what GetFullDataTypeName and ColumnSchema
                // receive.
                int iLong = -1;
                if (reader.IsDBNull(ColumnInfoIndex.PRECISION_INDEX, out bIsNull) == DBDriverConstants.SUCCESS && !bIsNull)
                {
                    reader.GetInt(ColumnInfoIndex.PRECISION_INDEX, out iLong);
                }

                int iScale = -1;
                if (reader.IsDBNull(ColumnInfoIndex.SCALE_INDEX, out bIsNull) == DBDriverConstants.SUCCESS && !bIsNull)
                {
                    reader.GetInt(ColumnInfoIndex.SCALE_INDEX, out iScale);
                }

                // Combines the type name with length, precision and scale into a single type
                // string through the inherited _sqlHelper.
                var fullName = _sqlHelper.GetFullDataTypeName(strTypeName, iLength, iLong, iScale);
                // sp_columns reports NULLABLE as 1 for a column that allows nulls and 0 for one
                // that does not, so any nonzero value maps to true.
                columns.Add(new ColumnSchema(
                        iNumber - 1,
                        strColumnName,
                        strTableName,
                        strTypeName,
                        iLength,
                        siNullable != 0,
                        strComments,
                        oDefaultValue,
                        iLong,
                        iScale,
                        false,
                        fullName
                    ));
            };

            // The name is passed before the owner to match the parameter order of sp_columns, and
            // each is escaped separately.
            ExecuteSql(String.Format(_viewColumnSqlText, EscapeLiteral(strName), EscapeLiteral(strOwner)), callback);

            return columns;
        }

        /// <summary>
        /// Returns an empty string when no row matches. If several rows come back, their text
        /// is joined in row order.
        /// </summary>
        private String InternalGetDefinition(String name, String owner)
        {
            String definition = String.Empty;
            Action<IDataReader> callback = delegate(IDataReader reader)
            {
                String chunk;
                reader.GetString(0, out chunk);
                // Each row's text is appended as it arrives, which is colid order, so a definition
                // split across rows is rebuilt in sequence.
                definition += chunk;
            };

            ExecuteSql(String.Format(_viewDefinitionSqlText, EscapeLiteral(owner), EscapeLiteral(name)), callback);
            return definition;
        }
    }
}
