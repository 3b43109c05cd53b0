/*
 * Reads Oracle view metadata from the data dictionary: the list of views, their columns,
 * definition text, object id and system flag. The index-based getters hand off to the base class,
 * which draws on the GetViews and GetViewColumns overrides. Most name-based overloads query
 * directly. Queries are built with string.Format after owner and view names pass through
 * EscapeLiteral, and rows are read by per-row delegates handed to ExecuteSql.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Pribemex.DB.Base;
using ColumnSchema = Pribemex.DB.Odbc.Standard.ColumnSchema;

namespace Pribemex.DB.Oracle;

internal class ViewSchema : ViewSchemaBase, IViewSchema
{
    /// <summary>
    /// Lists views owned by the user in {0} plus every Oracle-maintained view, whatever its owner;
    /// GetViews reads the four columns in this order.
    /// </summary>
    private readonly string _viewSqlText = @"
select OWNER, object_name, OBJECT_ID, ORACLE_MAINTAINED 
  from sys.ALL_objects 
 where object_type = 'VIEW' 
   and (OWNER = '{0}' or ORACLE_MAINTAINED = 'Y')";
    /// <summary>
    /// Filled with view name then owner, the reverse of the other templates; ordering by COLUMN_ID
    /// keeps rows in declared column order.
    /// </summary>
    private readonly string _viewColumnSqlText = "SELECT TABLE_NAME, COLUMN_NAME, DATA_TYPE, DATA_PRECISION, DATA_LENGTH, DATA_SCALE, NULLABLE, DATA_DEFAULT, " +
        " COLUMN_ID, DATA_TYPE_OWNER, CHAR_COL_DECL_LENGTH " +
        " FROM SYS.ALL_TAB_COLUMNS WHERE TABLE_NAME = '{0}' AND OWNER = '{1}' ORDER BY COLUMN_ID";
    private readonly string _viewDefinitionSqlText = "SELECT TEXT_VC FROM SYS.ALL_VIEWS " +
        "  WHERE OWNER='{0}' AND VIEW_NAME = '{1}'";
    private readonly string _viewIdSqlText = "select object_id from sys.ALL_objects where owner='{0}' and object_name='{1}'";
    private readonly string _isSystemSqlText = "SELECT ORACLE_MAINTAINED FROM SYS.ALL_OBJECTS where owner='{0}' and object_name='{1}'";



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
        // No comment source is queried for the name-based overload, so it returns an empty string
        // for any input.
        return string.Empty;
    }

    public string GetDefinition(int viewIndex)
    {
        // Looks up the name and owner for the index, then runs the same definition query as the
        // name-based overload.
        string name = GetName(viewIndex);
        string owner = GetOwner(viewIndex);
        return InternalGetDefinition(owner, name);
    }

    public string GetDefinition(string strOwner, string strView)
    {
        return InternalGetDefinition(strOwner, strView);
    }

    public int GetObjectId(int viewIndex)
    {
        return DoGetObjectId(viewIndex);
    }

    public int GetObjectId(string strOwner, string strView)
    {
        string sql = string.Format(_viewIdSqlText, EscapeLiteral(strOwner), EscapeLiteral(strView));
        return DoGetObjectId(sql);
    }

    public bool IsSystem(int viewIndex)
    {
        return DoGetIsSystem(viewIndex);
    }

    public bool IsSystem(string strOwner, string strView)
    {
        // Starts as N so that a view with no matching row reports false; Y is matched after
        // trimming and ignoring case, so " y" also counts.
        string isSystem = "N";
        Action<IDataReader> rowAction = (reader)
            => reader.GetString(0, out isSystem);
        ExecuteSql(string.Format(_isSystemSqlText, EscapeLiteral(strOwner), EscapeLiteral(strView)), rowAction);
        return ("Y").Equals(isSystem?.Trim(), StringComparison.OrdinalIgnoreCase);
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
        List<DBObject> views = new List<DBObject>();
        Action<IDataReader> rowAction = (reader) =>
        {
            reader.GetString(0, out string owner);
            reader.GetString(1, out string name);
            reader.GetInt(2, out int objectId);
            reader.GetString(3, out string oracle_maintained);
            // The name is passed twice and comments as empty; the system flag needs an exact
            // uppercase Y, unlike the case-insensitive test in IsSystem.
            var obj = new DBObject(objectId, name, name, owner, string.Empty, oracle_maintained != null && oracle_maintained.Equals("Y"));
            views.Add(obj);
        };
        // The current user's name picks which owner's views are listed besides the
        // Oracle-maintained ones.
        _dbDriver.GetCurrentUser(out string user);
        ExecuteSql(string.Format(_viewSqlText, EscapeLiteral(user)), rowAction);
        return views;
    }

    protected override IList<IColumnSchema> GetViewColumns(string strOwner, string strName)
    {
        List<IColumnSchema> columns = new List<IColumnSchema>();
        Action<IDataReader> rowAction = (reader) =>
        {
            reader.GetString(1, out var colName);
            reader.GetString(0, out var owner);
            reader.GetInt(8, out var num);
            // Index 4 is DATA_LENGTH in the select list; it is passed as the int argument after
            // the type name, both to the type-name helper and to ColumnSchema.
            reader.GetInt(4, out var intype);
            reader.GetString(6, out var isNullable);
            reader.GetString(2, out var typeName);

            string comments = default;
            bool isNull = false;
            object defaultObj = null;
            // -1 stands for a NULL precision or scale; each value is read only when the driver
            // reports success and a non-null field.
            int precision = -1;
            int scale = -1;
            if (reader.IsDBNull(7, out isNull) == DBDriverConstants.SUCCESS && !isNull)
                reader.GetValue(7, out defaultObj);
            if (reader.IsDBNull(3, out isNull) == DBDriverConstants.SUCCESS && !isNull)
                reader.GetInt(3, out precision);
            if (reader.IsDBNull(5, out isNull) == DBDriverConstants.SUCCESS && !isNull)
                reader.GetInt(5, out scale);
            var fullTypeName = _sqlHelper.GetFullDataTypeName(typeName, intype, precision, scale);
            // COLUMN_ID is 1-based, so num - 1 gives a 0-based ordinal: the first column,
            // COLUMN_ID 1, becomes 0. Comments stay null because the query selects none.
            columns.Add(new ColumnSchema(num - 1, colName, owner, typeName, intype, ("Y").Equals(isNullable?.Trim(), StringComparison.OrdinalIgnoreCase), comments, defaultObj, precision,
                scale, false, fullTypeName));
        };
        // The escaped name fills {0} and the escaped owner {1}, matching the TABLE_NAME and OWNER
        // filters.
        ExecuteSql(string.Format(_viewColumnSqlText, EscapeLiteral(strName), EscapeLiteral(strOwner)), rowAction);
        return columns;
    }

    private string InternalGetDefinition(string owner, string name)
    {
        StringBuilder defBuilder = new StringBuilder();
        // Every returned TEXT_VC row is appended in order; with no matching view the result is an
        // empty string.
        Action<IDataReader> rowAction = (reader) =>
        {
            reader.GetString(0, out var viewDef);
            defBuilder.Append(viewDef);
        };
        ExecuteSql(string.Format(_viewDefinitionSqlText, EscapeLiteral(owner), EscapeLiteral(name)), rowAction);
        return defBuilder.ToString();
    }

    private static string EscapeLiteral(string value)
    {
        // Doubles each single quote so a'b becomes a''b inside the quoted SQL literal; null stays
        // null, which string.Format renders as an empty string.
        return value?.Replace("'", "''");
    }

    /// <summary>
    /// Column positions matching the select list of _viewSqlText.
    /// </summary>
    private class ViewInfoIndex
    {
        public const int OWNER_INDEX = 0;
        public const int NAME_INDEX = 1;
        public const int OBJECTID_INDEX = 2;
        public const int ORACLE_MAINTAINED_INDEX = 3;
    }
    private class ColumnInfoIndex
    {
        public const int TABLE_INDEX = 0;
        public const int NAME_INDEX = 1;
        public const int DATATYPE_INDEX = 2;
        public const int PRECISION_INDEX = 3;
        public const int LENGTH_INDEX = 4;
        public const int SCALE_INDEX = 5;
        public const int NULLABLE_INDEX = 6;
        public const int COMMENT_INDEX = 7;
        public const int DEFAULTVALUE_INDEX = 7;
        public const int NUMBER_INDEX = 8;
        public const int DEFINITION_INDEX = 0;
    }
}
