/*
 * Exposes SQLite view metadata through IViewSchema. View names come from sqlite_master, column
 * schemas come from a schema-only query against the view, and definitions come from the sql column
 * of the view's sqlite_master row. Public methods forward to ViewSchemaBase's DoGet* members or to
 * InternalGetDefinition. The class feeds data in through the GetViews and GetViewColumns
 * overrides.
 */
using System;
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Sqlite;

internal class ViewSchema : ViewSchemaBase, IViewSchema
{
    #region Define static variable

    /// <summary>
    /// Positions in _viewSqlText's select list, which is 0, null, then name; GetViews reads by
    /// position, so the order of the reads inside its handler does not matter.
    /// </summary>
    private static class ViewInfoIndex
    {
        public const int OBJECTID_INDEX = 0;
        public const int OWNER_INDEX = 1;
        public const int NAME_INDEX = 2;
    }

    /// <summary>
    /// InternalGetDefinition reads DEFINITION_INDEX, position 0, which is the only column selected
    /// by _viewDefinitionSqlText.
    /// </summary>
    private static class ColumnInfoIndex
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

    #endregion

    private readonly string _viewSqlText = "select 0, null, name from sqlite_master where type = 'view'";
    /// <summary>
    /// The view name is inserted as a quoted identifier. GetViewColumns doubles double quotes first,
    /// so names with spaces, reserved words or quotes still resolve.
    /// </summary>
    private readonly string _viewColumnSqlText = "select * from \"{0}\"";
    /// <summary>
    /// The view name goes inside single quotes as a string literal, and InternalGetDefinition
    /// doubles single quotes first, so it's becomes 'it''s'. The owner is not part of this query.
    /// </summary>
    private readonly string _viewDefinitionSqlText = @"select sql from sqlite_master where type = 'view' and name = '{0}'";

    public ViewSchema(IDBDriver dbDriver) : base(dbDriver)
    {
    }

    #region IViewSchema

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
    /// Resolves the view's name and owner by index first, then looks up the definition by name.
    /// </summary>
    public string GetDefinition(int viewIndex)
    {
        var name = GetName(viewIndex);
        var owner = GetOwner(viewIndex);

        return InternalGetDefinition(name, owner);
    }

    public string GetDefinition(string strOwner, string strView)
    {
        // The arguments are passed in swapped order to match InternalGetDefinition(name, owner).
        return InternalGetDefinition(strView, strOwner);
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

    /// <summary>
    /// GetObjectId returns 0 for any name, and 0 &lt; 0 is false, so this overload returns false.
    /// </summary>
    public bool IsSystem(string strOwner, string strView)
    {
        return GetObjectId(strOwner, strView) < 0;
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

    #region Abstract method

    /// <summary>
    /// Each row becomes a DBObject with object id 0, the name passed twice, the owner read from
    /// column 1 (null in the query), string.Empty as the fifth argument, and false.
    /// </summary>
    protected override IList<DBObject> GetViews()
    {
        var views = new List<DBObject>();

        Action<IDataReader> readerHandler = reader =>
        {
            reader.GetString(ViewInfoIndex.OWNER_INDEX, out string owner);
            reader.GetString(ViewInfoIndex.NAME_INDEX, out string name);
            reader.GetInt(ViewInfoIndex.OBJECTID_INDEX, out int objectId);
            views.Add(new DBObject(objectId, name, name, owner, string.Empty, false));       
        };
        ExecuteSql(_viewSqlText, readerHandler);

        return views;
    }

    protected override IList<IColumnSchema> GetViewColumns(string strOwner, string strName)
    {
        // Only doubles embedded double quotes, because the surrounding quotes come from
        // _viewColumnSqlText; a view named a"b yields select * from "a""b".
        var sql = string.Format(_viewColumnSqlText, strName?.Replace("\"", "\"\""));
        var columns = new List<IColumnSchema>();

        // Uses the same schema-only read as for tables: an unsuccessful result returns an empty
        // list, and on success the finally block closes the reader even if reading a column schema
        // throws.
        var result = _dbDriver.ExecuteQuery(sql, DBDriverCommandBehavior.SCHEMAOOLY, null, out IDataReader reader);
        if (result.GetDBCode() == DBDriverConstants.SUCCESS)
        {
            try
            {
                reader.GetColumnCount(out int colCount);
                for (var i = 0; i < colCount; i++)
                {
                    reader.GetColumnSchema(i, out IColumnSchema columnSchema);
                    columns.Add(columnSchema);
                }
            }
            finally
            {
                reader.Close();
            }
        }

        return columns;
    }
    #endregion

    private string InternalGetDefinition(string name, string owner)
    {
        var definition = string.Empty;

        // definition stays string.Empty unless the handler runs; if the handler runs for more than
        // one row, the last row read wins.
        Action<IDataReader> readerHandler = reader =>
        {
            reader.GetString(ColumnInfoIndex.DEFINITION_INDEX, out definition);    
        };
        ExecuteSql(string.Format(_viewDefinitionSqlText, name?.Replace("'", "''")), readerHandler);

        return definition;
    }
}
