/*
 * Creates and drops views for the ASE driver by sending SQL through the base class's driver with
 * no parameters. CreateView sends the caller's statement unchanged, while DropView builds its
 * statement with GetDropViewScript first.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.ASE
{
    /// <summary>
    /// Description: implementation of IViewManager.Use to create or drop View .
    /// </summary>
    internal class ViewManager : ViewManagerBase,IViewManager
    {

        #region constructor

        public ViewManager(IDBDriver dbDriver) : base(dbDriver) { }

        #endregion

        #region const values
        private readonly string _dropTableSql = "DROP VIEW {0}";
        #endregion

        #region IViewManager members
        public ISQLResult CreateView(string sqlText)
        {
            return _dbDriver.ExecuteNonQuery(sqlText, null);            
        }

        public ISQLResult RenameView(string strOwner, string strName, string strNewName)
        {
            return new SQLResultBase(-1, 0, string.Empty, string.Empty);
        }

        public ISQLResult DropView(string strOwner, string strName)
        {
            string scriptText = GetDropViewScript(strOwner, strName);
            return _dbDriver.ExecuteNonQuery(scriptText, null);
        }

        public string GetDropViewScript(string strOwner, string strName)
        {
            // Passes each part through DelimitIdentifier before joining them, giving DROP VIEW
            // owner.name with both parts delimited by the base class's rules.
            return string.Format(_dropTableSql, DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strName));
        }
        #endregion

    }
}
