/*
 * Reads PostgreSQL schemas from pg_namespace and treats them as the users that UserSchemaBase
 * exposes. The public methods forward to base Do* methods, and the two overrides below run the
 * actual queries.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Pribemex.DB.Base;

namespace Pribemex.DB.PostgreSql
{
    internal class UserSchema : UserSchemaBase, IUserSchema
    {
        #region "SQL"
        /// <summary>
        /// current_schema returns the first schema in the search path that exists.
        /// </summary>
        private readonly string _currUserSqlText = "select current_schema";
        private readonly string _userSqlText = " select nspname from pg_namespace";
        #endregion

        #region 构造函数和属性
        public UserSchema(IDBDriver dbDriver) : base(dbDriver)
        {

        }
        #endregion

        #region 公开方法

        /// <summary>
        /// 获取用户数量
        /// </summary>
        /// <returns></returns>
        public int GetCount()
        {
            return this.DoGetCount();
        }

        /// <summary>
        /// 获取当前用户名称
        /// </summary>
        /// <returns></returns>
        public string GetCurrentName()
        {
            return this.DoGetCurrentName();
        }

        /// <summary>
        /// 获取用户名称
        /// </summary>
        /// <param name="iIndex">用户顺序</param>
        /// <returns></returns>
        public string GetName(int iIndex)
        {
            return this.DoGetName(iIndex);
        }

        #endregion

        #region 索引

        private class UserInfoIndex
        {
            public const int NAME_INDEX = 0;
        }

        #endregion


        #region 重写基类方法

        protected override string GetCurrentUser()
        {
            string currentUser = string.Empty;

            // The handler overwrites currentUser on every row; if the query returns no row,
            // currentUser stays the empty string.
            Action<IDataReader> handle = reader =>
            {
                reader.GetString(UserInfoIndex.NAME_INDEX, out currentUser);
            };

            ExecuteSql(_currUserSqlText, handle);

            return currentUser;
        }

        /// <summary>
        /// Returns every namespace, system ones such as pg_catalog included, because the query has
        /// no filter; the names come back in the order the server returns them, with no sorting.
        /// </summary>
        protected override IList<string> GetUsers()
        {
            List<string> users = new List<string>();

            Action<IDataReader> handle = reader =>
            {
                string name;
                reader.GetString(UserInfoIndex.NAME_INDEX, out name);

                users.Add(name);
            };

            ExecuteSql(_userSqlText, handle);

            return users;
        }


        #endregion
    }
}
