/*
 * Builds Oracle DDL for creating, renaming and dropping views and passes each statement straight
 * to the driver as a non-query with no parameters.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Oracle;

internal class ViewManager : ViewManagerBase, IViewManager
{
    private readonly string _dropTableSql = "DROP VIEW {0}";
    private readonly string _renameTableSql = "rename {0} to {1}";
    public ViewManager(IDBDriver dbDriver): base(dbDriver)
    {

    }

    public ISQLResult CreateView(string sqlText)
    {
        // The caller's full statement is executed as given, with nothing quoted or checked here.
        return _dbDriver.ExecuteNonQuery(sqlText, null);
    }

    public ISQLResult RenameView(string strOwner, string strName, string strNewName)
    {
        // strOwner is not part of the statement; only the two delimited names fill the {0} and {1}
        // slots.
        string sql = string.Format(_renameTableSql, DelimitIdentifier(strName), DelimitIdentifier(strNewName));
        return _dbDriver.ExecuteNonQuery(sql, null);
    }

    public ISQLResult DropView(string strOwner, string strName)
    {
        string sql = GetDropViewScript(strOwner, strName);
        return _dbDriver.ExecuteNonQuery(sql, null);
    }

    public string GetDropViewScript(string strOwner, string strName)
    {
        // When an owner is given, the view name is qualified with it; otherwise the current schema's view is dropped.
        string viewName = string.IsNullOrEmpty(strOwner)
            ? DelimitIdentifier(strName)
            : DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strName);
        string script = string.Format(_dropTableSql, viewName);
        return script;
    }
}
