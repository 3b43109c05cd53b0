/*
 * Creates, renames and drops SQL Server views by sending statement text to the driver's
 * ExecuteNonQuery and returning its result unchanged.
 */
using Pribemex.DB.Base;
using System;

namespace Pribemex.DB.SQLServer
{
    internal class ViewManager : ViewManagerBase, IViewManager
    {

        private readonly String _renameTableSql = "EXEC dbo.sp_rename '{0}', '{1}'";

        private readonly String _dropTableSql = "DROP VIEW {0}";

        public ViewManager(IDBDriver dbDriver):base(dbDriver)
        {
            
        }

        public ISQLResult CreateView(String sqlText)
        {
            // The caller's statement is sent as given, with no parameters.
            return _dbDriver.ExecuteNonQuery(sqlText, null); 
        }

        public ISQLResult RenameView(String strOwner, String strName, String strNewName)
        {
            // sp_rename takes the old name as an owner-qualified literal and the new name without
            // an owner. Quotes are doubled in both values so they fit inside the '...' literals.
            String sqlText = String.Format(_renameTableSql, EscapeLiteral(strOwner + "." + strName), EscapeLiteral(strNewName));

            return _dbDriver.ExecuteNonQuery(sqlText, null);
        }

        public ISQLResult DropView(String strOwner, String strName)
        {
            String sqlText = GetDropViewScript(strOwner, strName);
            return _dbDriver.ExecuteNonQuery(sqlText, null);
        }

        public String GetDropViewScript(String strOwner, String strName)
        {
            // Unlike the rename, this uses delimited identifiers rather than string literals,
            // giving a form like [owner].[name].
            return String.Format(_dropTableSql, DelimitIdentifier(strOwner) + "." + DelimitIdentifier(strName));
        }

        private static String EscapeLiteral(String value)
        {
            return value?.Replace("'", "''");
        }
    }
}
