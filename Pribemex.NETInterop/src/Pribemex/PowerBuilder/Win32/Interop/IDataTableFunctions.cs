namespace Pribemex.PowerBuilder.Win32.Interop
{
    /// <summary>
    /// What the host calls on DataTableFunctions. The integer arguments other than grid handles,
    /// rows and columns are raw COM interface pointers.
    /// </summary>
    public interface IDataTableFunctions
    {
        void Retrieve(int dataWindowFunctions, int given_DW, int dataTable);
        void Update(int dataWindowFunctions, int given_DW);
        void BindAdoDataTable(int dataWindowFunctions, int given_DW, int dataTable);
        void NotifyRowChanging(int given_DW, int CurrentRow, int NewRow);
        void NotifyItemValueChange(int given_DW, int Row, short Column);
    }
}
