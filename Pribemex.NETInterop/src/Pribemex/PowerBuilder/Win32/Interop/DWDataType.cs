namespace Pribemex.PowerBuilder.Win32.Interop
{
    /// <summary>
    /// The type of a grid column, as GetColumnType reports it.
    /// </summary>
    public enum DWDataType
    {
        Long,
        ULong,
        Decimal,
        Number,
        Real,
        String,
        StringA,
        Date,
        DateTime,
        Time,
        Blob
    }
}
