using Pribemex.DB.Sharing;

namespace Pribemex.DB.Base
{
    /// <summary>
    /// 创建/删除某一类用户组。
    /// 复杂的组/许可管理动作 请使用原生 SQL 方式进行管理。
    /// </summary>
    public abstract class GroupManagerBase
    {
        /// <summary>
        /// Driver shared with subclasses, which perform the create and drop statements.
        /// </summary>
        protected readonly IDBDriver _dbDriver;

        public GroupManagerBase(IDBDriver dbDriver)
        {
            _dbDriver = dbDriver;
        }
    }
}
