/*
 * Holds the database driver for user-managing subclasses; it has no behavior of its own.
 */
namespace Pribemex.DB.Base
{
    public abstract class UserManagerBase
    {
        protected readonly IDBDriver _dbDriver;
        public UserManagerBase(IDBDriver dbDriver)
        {
            _dbDriver = dbDriver;
        }
    }
}
