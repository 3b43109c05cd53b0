/*
 * Group queries delegate to base-class helpers fed by GetGroups and GetMembers. Both return new
 * empty lists, so no group or member data is read from the connection.
 */
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard
{
    internal class GroupSchema : GroupSchemaBase, IGroupSchema
    {
        public GroupSchema(IDBDriver dbDriver) : base(dbDriver) { }

        public int GetCount()
        {
            return DoGetCount();
        }

        public string GetName(int iGroupIndex)
        {
            return DoGetName(iGroupIndex);
        }

        public int GetMemberCount(int iGroupIndex)
        {
            return DoGetMemberCount(iGroupIndex);
        }

        public int GetMemberCount(string strGroupName)
        {
            return DoGetMemberCount(strGroupName);
        }

        public string GetMemberName(int iGroupIndex, int iMemberIndex)
        {
            return DoGetMemberName(iGroupIndex, iMemberIndex);
        }

        public string GetMemberName(string strGroupName, int iMemberIndex)
        {
            return DoGetMemberName(strGroupName, iMemberIndex);
        }

        protected override IList<string> GetGroups()
        {
            return new List<string>();
        }

        /// <summary>
        /// The group name is ignored, so every group reports no members.
        /// </summary>
        protected override IList<string> GetMembers(string strGroup)
        {
            return new List<string>();
        }
    }
}
