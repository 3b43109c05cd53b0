/*
 * Creates, renames and drops PostgreSQL views by formatting DDL text and running it through the
 * inherited _dbDriver.
 */
using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    internal class ViewManager : ViewManagerBase, IViewManager
    {
        #region SQL
        /// <summary>
        /// RENAME TO takes a bare name, so the renamed view stays in its original schema.
        /// </summary>
        private readonly string _renameTableSql = "alter view {0}.{1} rename to {2}";
        private readonly string _dropTableSql = "DROP VIEW {0}.{1}";
        #endregion

        #region 构造函数和属性
        public ViewManager(IDBDriver dbDriver) : base(dbDriver)
        {

        }
        #endregion

        #region IViewManagerImp 成员
        public ISQLResult CreateView(string sqlText)
        {
            // The caller's SQL is run exactly as given, with no parameters added.
            return _dbDriver.ExecuteNonQuery(sqlText, null);
        }

        public ISQLResult RenameView(string strOwner, string strName, string strNewName)
        {
            string cmdText = string.Format(
                _renameTableSql,
                DelimitIdentifier(strOwner),
                DelimitIdentifier(strName),
                DelimitIdentifier(strNewName)
                );

            return _dbDriver.ExecuteNonQuery(cmdText, null);
        }

        public ISQLResult DropView(string strOwner, string strName)
        {
            // DropView runs exactly the script that GetDropViewScript returns, so the previewed
            // script and the executed one cannot differ.
            string cmdText = this.GetDropViewScript(strOwner, strName);

            return _dbDriver.ExecuteNonQuery(cmdText, null);
        }

        public string GetDropViewScript(string strOwner, string strName)
        {
            return string.Format(_dropTableSql, DelimitIdentifier(strOwner), DelimitIdentifier(strName));
        }
        #endregion
    }
}
