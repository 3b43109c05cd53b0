namespace Sybase.PowerBuilder
{
    /// <summary>
    /// Row and item statuses in the grid. 0 is "not modified"; the handler sets a status to 1
    /// (Modified) and then 0 to make a row unmodified.
    /// </summary>
    public enum RowStatus
    {
        Modified = 1,
        New = 2,
        NewAndModified = 3
    }
}
