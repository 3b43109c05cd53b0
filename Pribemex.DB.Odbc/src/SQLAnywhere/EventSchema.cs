/*
 * Lists SQL Anywhere events by querying the system event table and turning each row into a
 * DBObject with its id, name and owner. The owner is checked with the SQL helper taken from the
 * driver, and that check marks system events. Count, name and owner lookups are passed to the base
 * class. GetDefinition always returns an empty string, so no event text is read.
 */
using System;
using System.Collections.Generic;
using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.SQLAnywhere
{
    internal class EventSchema : EventSchemaBase, IEventSchema
    {
        private readonly ISQLHelper _sqlHelper;

        private readonly string _eventSqlText = "select object_id, user_name(creator), event_name from sys.SYSEVENT";

        public EventSchema(IDBDriver dbDriver) : base(dbDriver)
        {
            _dbDriver.GetSQLHelper(out _sqlHelper);
        }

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
            var events = new List<DBObject>();

            Action<IDataReader> executeHandle = (reader) =>
            {
                reader.GetInt(EventInfoIndex.OBJECTID_INDEX, out var objectId);
                reader.GetString(EventInfoIndex.OWNER_INDEX, out var owner);
                reader.GetString(EventInfoIndex.NAME_INDEX, out var name);

                var isSystem = _sqlHelper.IsSystemOwner(owner);
                // The event name is passed in both name slots of the DBObject.
                events.Add(new DBObject(objectId, name, name, owner, string.Empty, isSystem));
            };

            ExecuteSql(_eventSqlText, executeHandle);

            return events;
        }

        #region Define SQL query index

        /// <summary>
        /// These are column positions in the SELECT list of _eventSqlText. If that column order
        /// changes, these constants must change with it.
        /// </summary>
        private class EventInfoIndex
        {
            public const int OBJECTID_INDEX = 0;
            public const int OWNER_INDEX = 1;
            public const int NAME_INDEX = 2;
        }

        #endregion
    }
}
