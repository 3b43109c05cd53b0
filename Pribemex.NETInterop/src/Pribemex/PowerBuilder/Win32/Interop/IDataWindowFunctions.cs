using System;

namespace Pribemex.PowerBuilder.Win32.Interop
{
    /// <summary>
    /// The host's grid functions. Every member takes the grid handle first; rows and columns are
    /// 1-based, column 0 stands for the whole row in the status members, and buffer is a
    /// DataBuffer value.
    /// </summary>
    public interface IDataWindowFunctions
    {
        int RowCount(int dw);
        int FilteredCount(int dw);
        int DeletedCount(int dw);

        int GetColumnCount(int dw);
        short GetColumnNumber(int dw, string columnName);
        DWDataType GetColumnType(int dw, short column);

        string GetItemString(int dw, int row, short column, short buffer, bool originalValue);
        double GetItemDouble(int dw, int row, short column, short buffer, bool originalValue);
        // Decimals travel as text.
        string GetItemDecimal(int dw, int row, short column, short buffer, bool originalValue);
        DateTime GetItemDateTime(int dw, int row, short column, short buffer, bool originalValue);
        bool IsItemNull(int dw, int row, short column, short buffer, bool originalValue);

        int GetItemStatus(int dw, int row, short column, short buffer);
        void SetItemStatus(int dw, int row, short column, short buffer, int status);

        void SetItemString(int dw, int row, short column, short buffer, string value);
        void SetItemDouble(int dw, int row, short column, short buffer, double value);
        void SetItemDecimal(int dw, int row, short column, short buffer, string value);
        void SetItemDateTime(int dw, int row, short column, short buffer, DateTime value);
        void SetItemNull(int dw, int row, short column, short buffer);

        // Inserts before the given row, or at the end for row 0, and returns the new row's number.
        int InsertRow(int dw, int row, short buffer);
        void DeleteRow(int dw, int row, short buffer);
        void Reset(int dw);

        void NotifyBeginRetrieve(int dw);
        void NotifyRowRetrieved(int dw, int row);
        void NotifyEndRetrieve(int dw);
        void NotifyBeginUpdate(int dw, ref bool cancel);
        void NotifyEndUpdate(int dw, int inserted, int modified, int deleted);
    }
}
