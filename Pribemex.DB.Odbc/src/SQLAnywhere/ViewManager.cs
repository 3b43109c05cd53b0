/*
 * Runs view DDL through the driver. CreateView executes the caller's text unchanged, DropView runs
 * the script from GetDropViewScript, and RenameView returns a SQLResultBase built with -1 without
 * running any SQL.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere;

internal class ViewManager : ViewManagerBase, IViewManager
{
    private readonly string _dropTableSql = "DROP VIEW {0}";

    public ViewManager(IDBDriver dbDriver) : base(dbDriver)
    {
    }

    public ISQLResult CreateView(string sqlText)
    {
        return _dbDriver.ExecuteNonQuery(sqlText);
    }

    public ISQLResult RenameView(string strOwner, string strName, string strNewName)
    {
        return new SQLResultBase(-1, 0, string.Empty, string.Empty);
    }

    public ISQLResult DropView(string strOwner, string strName)
    {
        var sqlString = GetDropViewScript(strOwner, strName);

        return _dbDriver.ExecuteNonQuery(sqlString);
    }

    /// <summary>
    /// Owner and name are delimited separately and joined by a dot, giving DROP VIEW
    /// &lt;owner&gt;.&lt;name&gt;.
    /// </summary>
    public string GetDropViewScript(string strOwner, string strName)
    {
        return string.Format(_dropTableSql,
            DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strName));
    }
}
