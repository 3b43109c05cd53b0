/*
 * Gives view-handling subclasses the database driver and an identifier-delimiting helper that goes
 * through the driver's SQL helper.
 */
namespace Pribemex.DB.Base
{
    public abstract class ViewManagerBase
    {
        protected readonly IDBDriver _dbDriver;
        private readonly ISQLHelper _sqlHelper;

        public ViewManagerBase(IDBDriver dbDriver)
        {
            _dbDriver = dbDriver;
            _dbDriver.GetSQLHelper(out _sqlHelper);
        }

        protected string DelimitIdentifier(string strName)
        {
            return _sqlHelper.DelimitIdentifierAccordingDBParam(strName);
        }
    }
}
