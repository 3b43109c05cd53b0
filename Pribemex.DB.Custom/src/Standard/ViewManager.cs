/*
 * Creates and drops views by passing SQL text to the shared driver's ExecuteNonQuery. Creation
 * runs the caller's statement unchanged, and dropping builds a DROP VIEW statement from owner and
 * name.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard
{
    internal class ViewManager : ViewManagerBase, IViewManager
    {
        private readonly string _dropTableSql = "DROP VIEW {0}";

        public ViewManager(IDBDriver dbDriver)
            : base(dbDriver)
        {
        }

        public ISQLResult CreateView(string sqlText)
        {
            // The statement is executed exactly as given, with null as the second argument, so the
            // caller supplies the complete CREATE VIEW text.
            return _dbDriver.ExecuteNonQuery(sqlText, null);
        }

        public ISQLResult RenameView(string strOwner, string strName, string strNewName)
        {
            return new SQLResultBase(-1,0,string.Empty,string.Empty);
        }

        public ISQLResult DropView(string strOwner, string strName)
        {
             string sqlText = GetDropViewScript(strOwner, strName);
             return _dbDriver.ExecuteNonQuery(sqlText, null);
        }

        public string GetDropViewScript(string strOwner, string strName)
        {
            // Owner and name are joined with a dot and inserted without quoting. For example,
            // owner "dbo" and name "V1" give "DROP VIEW dbo.V1", and a null owner gives "DROP VIEW
            // .V1".
            return string.Format(_dropTableSql, strOwner + "." + strName);
        }
    }
}
