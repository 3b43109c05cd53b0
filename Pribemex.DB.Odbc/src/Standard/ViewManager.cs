/*
 * Creates and drops views by sending SQL text to the inherited driver's ExecuteNonQuery and
 * returning its ISQLResult. Renaming runs nothing and returns a result built from -1, 0 and two
 * empty strings.
 */
using System;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Standard
{
    internal class ViewManager : ViewManagerBase, IViewManager
    {
        /// <summary>
        /// A format string whose single placeholder receives the owner-qualified view name.
        /// </summary>
        private readonly string _dropTableSql = "DROP VIEW {0}";

        public ViewManager(IDBDriver dbDriver) : base(dbDriver)
        {

        }

        public ISQLResult CreateView(string sqlText)
        {
            // The text is executed as given, so the caller supplies the complete CREATE VIEW
            // statement.
            return _dbDriver.ExecuteNonQuery(sqlText);
        }

        public ISQLResult RenameView(string strOwner, string strName, string strNewName)
        {
            // Runs no SQL for any input, so the view keeps its name.
            return new SQLResultBase(-1, 0, string.Empty, string.Empty);
        }

        public ISQLResult DropView(string strOwner, string strName)
        {
            var script = GetDropViewScript(strOwner, strName);
            return _dbDriver.ExecuteNonQuery(script);
        }

        public string GetDropViewScript(string strOwner, string strName)
        {
            // Joins owner and name with a dot, with no quoting. For example, owner dbo and name V1
            // give DROP VIEW dbo.V1, and an empty owner gives DROP VIEW .V1.
            return String.Format(_dropTableSql, strOwner + "." + strName);
        }

    }  
}
