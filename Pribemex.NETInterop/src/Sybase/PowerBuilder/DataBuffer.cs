namespace Sybase.PowerBuilder
{
    /// <summary>
    /// The grid's three row buffers: shown rows, rows hidden by a filter, and deleted rows kept
    /// until the update.
    /// </summary>
    public enum DataBuffer
    {
        Primary = 0,
        Filter = 1,
        Delete = 2
    }
}
