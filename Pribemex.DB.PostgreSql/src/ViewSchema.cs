/*
 * Reads PostgreSQL view metadata from information_schema and pg_catalog and exposes it through
 * lookups by view index or by schema and view name. The index-based public methods hand off to
 * ViewSchemaBase, which gets its data from the two overrides: GetViews lists every view with its
 * oid, schema, name and system flag, and GetViewColumns turns each column row into a ColumnSchema.
 * Name-based lookups put the schema and view name into SQL templates after doubling single quotes,
 * then run the text through ExecuteSql with a callback that reads each row.
 */
using System;
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    class ViewSchema : ViewSchemaBase, IViewSchema
    {

        /// <summary>
        /// The correlated subquery finds the pg_class row whose name and namespace match the view,
        /// so each view's oid comes back as an int in column 0, beside schema and name.
        /// </summary>
        private readonly string _viewSqlText = @"select (select t_c.oid::int from pg_class t_c inner join pg_namespace t_n on t_c.relnamespace=t_n.oid where t_c.relname=t_v.table_name and t_n.nspname=t_v.table_schema) as viewid,
         table_schema, 
	     table_name 
    from information_schema.views t_v";
        /// <summary>
        /// Columns 0 to 12 of this query are the positions that GetViewColumns reads. The
        /// pg_attribute join resolves "schema"."view" through regclass, so format_type can give the
        /// full declared type, such as numeric(10,2), joined on attnum equal to the 1-based
        /// ordinal_position.
        /// </summary>
        private readonly string _viewColumnSqlText = @"
select ordinal_position, 
       column_name, 
       data_type, 
       udt_name, 
	   format_type(atttypid, atttypmod) full_type,
       character_maximum_length, 
       numeric_precision, 
       numeric_scale, 
   	   is_nullable, 
   	   null as comments, 
       column_default, 
       is_identity,
       datetime_precision
  from information_schema.columns
  left join pg_attribute att
    on att.attrelid='""{0}"".""{1}""'::regclass 
   and att.attnum=ordinal_position
 where table_schema= '{0}' and table_name = '{1}'";
        private readonly string _viewDefinitionSqlText = "select view_definition from information_schema.views where table_schema='{0}' and table_name='{1}'";
        /// <summary>
        /// The regclass cast resolves the quoted, case-sensitive schema-qualified name to its oid,
        /// then narrows it to int.
        /// </summary>
        private readonly string _viewIdSqlText = "select '\"{0}\".\"{1}\"'::regclass::oid::int;";

        public ViewSchema(IDBDriver dbDriver)
            : base(dbDriver)
        {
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

        /// <summary>
        /// Takes the name and owner from the view list that the base class builds, then queries the
        /// definition by name.
        /// </summary>
        public string GetDefinition(int viewIndex)
        {
            string viewName = GetName(viewIndex);
            string viewOwner = GetOwner(viewIndex);
            return InternalGetDefinition(viewName, viewOwner);
        }

        public string GetDefinition(string strOwner, string strView)
        {
            return InternalGetDefinition(strView, strOwner);
        }

        public int GetObjectId(int viewIndex)
        {
            return DoGetObjectId(viewIndex);
        }

        /// <summary>
        /// The formatted query is handed to the base class, which runs it to get the id, rather
        /// than looking the view up in the list by index.
        /// </summary>
        public int GetObjectId(string strOwner, string strView)
        {
            return DoGetObjectId(string.Format(_viewIdSqlText, EscapeLiteral(strOwner), EscapeLiteral(strView)));
        }

        public bool IsSystem(int viewIndex)
        {
            return DoGetIsSystem(viewIndex);
        }

        /// <summary>
        /// Decides by schema alone, so the view name does not affect the result.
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

        protected override IList<DBObject> GetViews()
        {
            var views = new List<DBObject>();
            Action<IDataReader> readAction = (reader) =>
            {
                // Column order follows _viewSqlText: 0 is oid, 1 is schema (used as owner), 2 is
                // view name.
                reader.GetString(1, out var owner);
                reader.GetString(2, out var name);
                reader.GetInt(0, out var objId);
                var isSystem = _sqlHelper.IsSystemOwner(owner);
                views.Add(new DBObject(objId, name, name, owner, string.Empty, isSystem));
            };

            ExecuteSql(_viewSqlText, readAction);

            return views;
        }

        protected override IList<IColumnSchema> GetViewColumns(string strOwner, string strName)
        {
            var list = new List<IColumnSchema>();
            Action<IDataReader> readAction = (reader) =>
            {
                reader.GetString(1, out var name);
                // ordinal_position is 1-based; it is turned into a 0-based index when the
                // ColumnSchema is built below.
                reader.GetInt(0, out var columnId);
                reader.GetString(8, out var nullable);
                reader.GetString(2, out var datatype);
                datatype = DataTypeHelper.TrimEscapeCharacter(datatype);
                reader.GetString(3, out var udataType);
                udataType = DataTypeHelper.TrimEscapeCharacter(udataType);
                reader.GetString(4, out var fullType);
                fullType = DataTypeHelper.TrimEscapeCharacter(fullType);
                reader.GetString(11, out var identity);
                string defaultValue = null;
                if (reader.IsDBNull(9, out var isnull) == DBDriverConstants.SUCCESS && !isnull)
                {
                    reader.GetString(9, out defaultValue);
                }

                object comments = null;
                if (reader.IsDBNull(10, out isnull) == DBDriverConstants.SUCCESS && !isnull)
                {
                    reader.GetValue(10, out comments);
                }

                // Precision, length and scale stay 0 when their columns are NULL, as they are for
                // text or date columns.
                byte precision = 0;
                if (reader.IsDBNull(6, out isnull) == DBDriverConstants.SUCCESS && !isnull)
                {
                    reader.GetByte(6, out precision);
                }

                int length = 0;
                if (reader.IsDBNull(5, out isnull) == DBDriverConstants.SUCCESS && !isnull)
                {
                    reader.GetInt(5, out length);
                }

                byte scale = 0;
                if (reader.IsDBNull(7, out isnull) == DBDriverConstants.SUCCESS && !isnull)
                {
                    reader.GetByte(7, out scale);
                }
                else if (precision == 0 && reader.IsDBNull(12, out isnull) == DBDriverConstants.SUCCESS && !isnull)
                {
                    reader.GetByte(12, out scale);
                }

                // For nvarchar or nchar the stored length is halved, so 20 becomes 10. A length of
                // 0 or 1 is left unchanged.
                if (length > 1)
                {
                    if (datatype.Equals("nvarchar", StringComparison.OrdinalIgnoreCase)
                        || datatype.Equals("nchar", StringComparison.OrdinalIgnoreCase))
                    {
                        length = (short)(length / 2);
                    }
                }

                // For array types, the type name, scale and precision are taken by parsing the
                // format_type text. The parsed precision overwrites both length and precision.
                if (DataTypeHelper.IsArray(datatype))
                {
                    var arrayInfo = DataTypeHelper.ParseArrayType(fullType);
                    datatype = arrayInfo.TypeName;
                    scale = (byte)arrayInfo.Scale;
                    length = arrayInfo.Precision;
                    precision = (byte)arrayInfo.Precision;
                }

                // Any is_nullable or is_identity value other than "NO" (case-insensitive) counts
                // as true, and that includes NULL.
                list.Add(ColumnSchema.Create(columnId - 1, name, strName, datatype, length, !"NO".Equals(nullable, StringComparison.OrdinalIgnoreCase),
                    defaultValue, comments, precision, scale, !"NO".Equals(identity, StringComparison.OrdinalIgnoreCase), fullType));
            };

            ExecuteSql(string.Format(_viewColumnSqlText, EscapeLiteral(strOwner), EscapeLiteral(strName)), readAction);

            return list;
        }

        /// <summary>
        /// Returns an empty string when no row matches. If more than one row were read, the last
        /// one read would be the result.
        /// </summary>
        private string InternalGetDefinition(string name, string owner)
        {
            string definition = string.Empty;
            Action<IDataReader> readAction = (reader) =>
            {
                reader.GetString(0, out definition);
            };

            ExecuteSql(string.Format(_viewDefinitionSqlText, EscapeLiteral(owner), EscapeLiteral(name)), readAction);

            return definition;
        }

        /// <summary>
        /// Doubles single quotes so a name such as O'Neil becomes O''Neil inside a quoted SQL
        /// literal. A null value stays null.
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// These positions match the columns of _viewSqlText. DEFINITION_INDEX is column 0 of
        /// _viewDefinitionSqlText.
        /// </summary>
        class ViewInfoIndex
        {
            public const int OBJECTID_INDEX = 0;
            public const int OWNER_INDEX = 1;
            public const int NAME_INDEX = 2;

            public const int DEFINITION_INDEX = 0;
            public ViewInfoIndex()
            {

            }
        }

        /// <summary>
        /// These positions name the columns of _viewColumnSqlText in select order.
        /// </summary>
        static class ColumnInfoIndex
        {
            public const int NUMBER_INDEX = 0;
            public const int NAME_INDEX = 1;
            public const int DATATYPE_INDEX = 2;
            public const int UDATATYPE_INDEX = 3;
            public const int FULLTYPE_INDEX = 4;
            public const int LENGTH_INDEX = 5;
            public const int PRECISION_INDEX = 6;
            public const int SCALE_INDEX = 7;
            public const int NULLABLE_INDEX = 8;
            public const int COMMENT_INDEX = 9;
            public const int DEFAULTVALUE_INDEX = 10;
            public const int IDENTITY_INDEX = 11;
            public const int DATETIME_PRECISION_INDEX = 12;
        }
    }
}
