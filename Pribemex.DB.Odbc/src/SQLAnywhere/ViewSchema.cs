/*
 * Reads SQL Anywhere view metadata: the view list from sys.SYSVIEWS, view columns from
 * SYS.SYSCOLUMNS and view text from the viewtext column. The public index-based and name-based
 * methods hand off to the base class's Do* methods, while the protected overrides here build the
 * rows those methods read. Each query is made by formatting escaped owner and name values into a
 * SQL template and passing it to ExecuteSql with a callback that reads each returned row.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere;

internal class ViewSchema : ViewSchemaBase, IViewSchema
{
    /// <summary>
    /// object_id is looked up from the owner and view name joined with a dot, which the server
    /// resolves again for each row.
    /// </summary>
    private readonly string _viewSqlText =
        "select object_id(vcreator+'.'+viewname) as object_id, vcreator, viewname from sys.SYSVIEWS";

    /// <summary>
    /// Placeholder {0} is the owner here, the reverse of the table column query. This query has no
    /// ORDER BY, so rows come back in server order, unlike the table column query.
    /// </summary>
    private readonly string _viewColumnSqlText =
        "select tname, cname, colno, coltype, length, syslength, nulls, remarks, default_value from SYS.SYSCOLUMNS where creator = '{0}' and tname = '{1}'";

    /// <summary>
    /// Placeholder {0} is the owner and {1} the view name, filled by InternalGetDefinition.
    /// </summary>
    private readonly string _viewDefinitionSqlText =
        "select viewtext from sys.SYSVIEWS where vcreator = '{0}' and viewname='{1}'";

    /// <summary>
    /// Filled with the already escaped "owner.view" string, so the server resolves the dotted name
    /// itself.
    /// </summary>
    private readonly string _viewIdSqlText = "select object_id('{0}')";

    /// <summary>
    /// The positions follow the select order of _viewSqlText: object_id, vcreator, viewname.
    /// </summary>
    private class ViewInfoIndex
    {
        public const int OBJECTID_INDEX = 0;
        public const int OWNER_INDEX = 1;
        public const int NAME_INDEX = 2;
    }

    /// <summary>
    /// DEFINITION_INDEX and TABLE_INDEX are both 0 because they index different queries: viewtext
    /// and tname.
    /// </summary>
    private static class ColumnInfoIndex
    {
        public const int DEFINITION_INDEX = 0;
        public const int TABLE_INDEX = 0;
        public const int NAME_INDEX = 1;
        public const int NUMBER_INDEX = 2;
        public const int DATATYPE_INDEX = 3;
        public const int LENGTH_INDEX = 4;
        public const int SCALE_INDEX = 5;
        public const int NULLABLE_INDEX = 6;
        public const int COMMENT_INDEX = 7;
        public const int DEFAULTVALUE_INDEX = 8;
    }
    public ViewSchema(IDBDriver dbDriver) : base(dbDriver)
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
        // Views never return a comment, and GetViews also stores an empty comment.
        return string.Empty;
    }

    /// <summary>
    /// The name and owner are looked up by index, and then the text is queried from the server on
    /// each call.
    /// </summary>
    public string GetDefinition(int viewIndex)
    {
        var name = GetName(viewIndex);
        var owner = GetOwner(viewIndex);
        return InternalGetDefinition(name, owner);
    }

    public string GetDefinition(string strOwner, string strView)
    {
        // InternalGetDefinition takes name first and owner second, the reverse of the public
        // methods.
        return InternalGetDefinition(strView, strOwner);
    }

    public int GetObjectId(int viewIndex)
    {
        return DoGetObjectId(viewIndex);
    }

    public int GetObjectId(string strOwner, string strView)
    {
        // For example, owner DBA and view V1 give select object_id('DBA.V1'); escaping is applied
        // to the joined string, not to each part.
        return DoGetObjectId(string.Format(_viewIdSqlText, EscapeLiteral(strOwner + "." + strView)));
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
        return DoGetColumnInfo(viewIndex,columnIndex);
    }

    public IColumnSchema GetColumnInfo(string strOwner, string strView, int iColumnIndex)
    {
        return DoGetColumnInfo(strOwner,strView,iColumnIndex);
    }

    protected override IList<DBObject> GetViews()
    {
        List<DBObject> views = new List<DBObject>();

        // The callback runs for each returned row. The view name fills both name slots of
        // DBObject, and the comment is left empty.
        Action<IDataReader> func = reader =>
        {
            reader.GetString(ViewInfoIndex.OWNER_INDEX, out var owner);
            reader.GetString(ViewInfoIndex.NAME_INDEX, out var name);
            reader.GetInt(ViewInfoIndex.OBJECTID_INDEX, out var id);

            // The system flag depends only on the owner name as judged by the SQL helper.
            var isSystem = _sqlHelper.IsSystemOwner(owner);
            views.Add(new DBObject(id, name, name, owner, string.Empty, isSystem));
        };

        ExecuteSql(_viewSqlText, func);
        return views;
    }

    protected override IList<IColumnSchema> GetViewColumns(string strOwner, string strName)
    {
        List<IColumnSchema> columns = new List<IColumnSchema>();
        Action<IDataReader> func = reader =>
        {
            reader.GetString(ColumnInfoIndex.NAME_INDEX, out var name);
            reader.GetString(ColumnInfoIndex.TABLE_INDEX, out var tableName);
            reader.GetInt(ColumnInfoIndex.NUMBER_INDEX, out var number);
 
            reader.GetInt(ColumnInfoIndex.LENGTH_INDEX, out var length);
            // The nulls column is read as text and later compared with "Y" without regard to case.
            reader.GetString(ColumnInfoIndex.NULLABLE_INDEX, out var nullable);
            reader.GetString(ColumnInfoIndex.DATATYPE_INDEX, out var dataType);

            // Comment, default and scale are read only when IsDBNull succeeds and reports a
            // non-null value; otherwise they keep their initial null or -1.
            string? comment = null;
            if (reader.IsDBNull(ColumnInfoIndex.COMMENT_INDEX, out var isNull) == DBDriverConstants.SUCCESS && !isNull)
            {
                reader.GetString(ColumnInfoIndex.COMMENT_INDEX, out comment);
            }

            object? dbDefaultValue = null;
            if (reader.IsDBNull(ColumnInfoIndex.DEFAULTVALUE_INDEX, out isNull) == DBDriverConstants.SUCCESS && !isNull)
            {
                reader.GetValue(ColumnInfoIndex.DEFAULTVALUE_INDEX, out dbDefaultValue);
            }


            // Scale is read as int here, while TableSchema reads it as short.
            int scale = -1;
            if (reader.IsDBNull(ColumnInfoIndex.SCALE_INDEX, out isNull) == DBDriverConstants.SUCCESS && !isNull)
            {
                reader.GetInt(ColumnInfoIndex.SCALE_INDEX, out scale);
            }

            var isNullable = "Y".Equals(nullable, StringComparison.OrdinalIgnoreCase);
            // Length is passed for both the length and precision arguments; a null scale reaches
            // the helper as -1.
            var columnType = _sqlHelper.GetFullDataTypeName(dataType, length, length, scale);

            // The column number is shifted down by one, so colno 1 becomes index 0.
            columns.Add(new ColumnSchema(number - 1,name,tableName,dataType,length,isNullable,comment,dbDefaultValue,length,scale,false,columnType));
        };

        var sqlString = string.Format(_viewColumnSqlText, EscapeLiteral(strOwner), EscapeLiteral(strName));
        ExecuteSql(sqlString, func);
        return columns;
    }

    private string InternalGetDefinition(string name, string owner)
    {
        // If no row matches, the empty string is returned; if several rows arrive, each overwrites
        // the previous one, so the last row wins.
        var definition = string.Empty;
        Action<IDataReader> func = reader =>
        {
            reader.GetString(ColumnInfoIndex.DEFINITION_INDEX, out definition);
        };

        var sqlString = string.Format(_viewDefinitionSqlText, EscapeLiteral(owner), EscapeLiteral(name));
        ExecuteSql(sqlString, func);

        return definition;
    }

    /// <summary>
    /// Backslashes are doubled and single quotes are doubled, so O'Neil becomes O''Neil inside the
    /// quoted literal; a null input returns null.
    /// </summary>
    private static string? EscapeLiteral(string? value)
    {
        return value?.Replace("\\", "\\\\").Replace("'", "''");
    }
}
