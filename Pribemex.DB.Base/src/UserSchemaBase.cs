/*
 * Caches the list of user names and the current user name, filled lazily from abstract queries a
 * subclass implements or set directly by callers. DoGetCount loads the user list only while it is
 * empty, and DoGetName reads the cached list without loading, so DoGetCount or SetUsers must come
 * first. The current user is queried only while the cached name is null or blank. ExecuteSql
 * drains a driver query through a per-row callback and reports whether the query succeeded.
 */
using System.Collections.Generic;

namespace Pribemex.DB.Base
{
    public abstract class UserSchemaBase
    {
        /// <summary>
        /// Cached current user; null or blank means it has not yet been fetched.
        /// </summary>
        private string _currentUser;
        private readonly List<string> _users;
        protected readonly IDBDriver _dbDriver;

        public UserSchemaBase(IDBDriver dbDriver)
        {
            _dbDriver = dbDriver;
            _users = new List<string>();
        }

        protected abstract IList<string> GetUsers();

        protected abstract string GetCurrentUser();

        /// <summary>
        /// Replaces the cached list outright; passing an empty list makes the next DoGetCount query
        /// again.
        /// </summary>
        public void SetUsers(IList<string> users)
        {
            _users.Clear();
            _users.AddRange(users);
        }

        public void SetCurrentName(string strName)
        {
            _currentUser = strName;
        }

        public int DoGetCount()
        {
            return InternalGetUsers().Count;
        }
        
        public string DoGetName(int iIndex)
        {
            return InternalGetUser(iIndex);
        }

        public string DoGetCurrentName()
        {
            return InternalGetCurrentUser();
        }

        /// <summary>
        /// Returns true when the query succeeded, even if it gave no rows; the callback runs once
        /// per row and the reader is closed in finally.
        /// </summary>
        protected bool ExecuteSql(string sqlText, System.Action<IDataReader> readData)
        {
            var ret = _dbDriver.ExecuteQuery(sqlText, DBDriverCommandBehavior.DEFAULT, null, out var dataReader);
            if (ret.GetDBCode() == DBDriverConstants.SUCCESS)
            {
                try
                {
                    while (dataReader.Read(out var hasData) == DBDriverConstants.SUCCESS && hasData)
                    {
                        readData(dataReader);
                    }
                }
                finally
                {
                    dataReader.Close();
                }
            }

            return ret.GetDBCode() == DBDriverConstants.SUCCESS;
        }
        
        /// <summary>
        /// Loads only while the cache is empty, so an empty query result is not remembered.
        /// </summary>
        private IList<string> InternalGetUsers()
        {
            if (_users.Count < 1)
            {
                var tables = GetUsers();
                _users.AddRange(tables);
            }
            
            return _users; 
        }

        private string InternalGetUser(int index)
        {
            if (index >= 0 && _users.Count > index)
            {
                return _users[index];
            }

            return string.Empty;
        }

        /// <summary>
        /// A blank name from GetCurrentUser is not kept, so the next call asks again; a non-blank
        /// name set through SetCurrentName means no query is made.
        /// </summary>
        private string InternalGetCurrentUser()
        {
            if (string.IsNullOrWhiteSpace(_currentUser))
            {
                _currentUser = GetCurrentUser();
            }
            
            return _currentUser;
        }
    }
}
