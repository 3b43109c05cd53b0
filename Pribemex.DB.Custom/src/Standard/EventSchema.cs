/*
 * Events are never read from the database: GetEvents returns a new empty list, the count and name
 * getters delegate to base-class helpers, and GetDefinition returns an empty string for any index.
 */
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Custom.Standard
{
    internal class EventSchema : EventSchemaBase, IEventSchema
    {
        public EventSchema(IDBDriver dbDriver) : base(dbDriver) { }

        public int GetCount()
        {
            return DoGetCount();
        }

        public string GetName(int iIndex)
        {
            return DoGetName(iIndex);
        }

        public string GetOwner(int iIndex)
        {
            return DoGetOwner(iIndex);
        }

        public string GetDefinition(int iIndex)
        {
            return string.Empty;
        }

        protected override IList<DBObject> GetEvents()
        {
            return new List<DBObject>();
        }
    }
}
