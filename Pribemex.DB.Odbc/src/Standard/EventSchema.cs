using Pribemex.DB.Base;

namespace Pribemex.DB.Odbc.Standard;

/// <summary>
/// Represents information about events in the Odbc database.
/// </summary>
internal class EventSchema(IDBDriver dbDriver) : EventSchemaBase(dbDriver), IEventSchema
{
    /// <summary>
    /// Gets the number of events for the database.
    /// </summary>
    /// <returns>A integer value indicating the result of the operation.</returns>
    public new int GetCount()
    {
        return DoGetCount();
    }

    /// <summary>
    /// Gets the event name at the specified index in the Events collection.
    /// </summary>
    /// <param name="iIndex">The index of the event in the collecton.</param>
    /// <returns>
    /// The name of the event at the specified index.
    /// An empty string if an error occurred.
    /// </returns>
    public new string GetName(int iIndex)
    {
        return DoGetName(iIndex);
    }

    /// <summary>
    /// Gets the owner of the event at the specified index
    /// in the Events collection.
    /// </summary>
    /// <param name="iIndex">The index of the event in the collection.</param>
    /// <returns>
    /// The owner of the event at the specified index in the
    /// Events collection.An empty string if an error occurred.
    /// </returns>
    public new string GetOwner(int iIndex)
    {
        return DoGetOwner(iIndex);
    }

    /// <summary>
    /// Gets the definition of an event.
    /// </summary>
    /// <param name="iIndex">The index of the event in the collection.</param>
    /// <returns>
    /// The job creation statement used to define the event.
    /// An empty string if an error occurred.
    /// </returns>
    public new string GetDefinition(int iIndex)
    {
        // Event definitions are not available through this driver and are always empty.
        return string.Empty;
    }

    /// <summary>
    /// The event list is always empty, so the count is zero and every index lookup falls into the
    /// base class error path.
    /// </summary>
    protected override IList<DBObject> GetEvents()
    {
        return [];
    }
}
