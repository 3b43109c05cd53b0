// Stand-in for the host's grid, which can't be had here: IDataWindowFunctions over rows held in
// memory, with the three buffers (primary, filter, delete), row and item statuses and original
// values. It serves one grid, so the grid handle arguments are not looked at. Built into the tests.
using System.Globalization;
using Pribemex.PowerBuilder.Win32.Interop;
using Sybase.PowerBuilder;

namespace GridStandIn
{
    public class StandInGrid : IDataWindowFunctions
    {
        class Row
        {
            public object[] Values, Originals;
            public int[] Statuses;   // [0] is the row's status, [n] that of column n
        }

        readonly (string Name, DWDataType Type)[] m_Columns;
        readonly List<Row>[] m_Buffers = { new List<Row>(), new List<Row>(), new List<Row>() };
        // The notices the bridge sent, in order, e.g. "EndUpdate 1 1 1".
        public readonly List<string> Notices = new List<string>();

        public StandInGrid(params (string Name, DWDataType Type)[] columns) { m_Columns = columns; }

        Row At(int row, short buffer) => m_Buffers[buffer][row - 1];
        object Item(int row, short column, short buffer, bool original)
        {
            Row r = At(row, buffer);
            return original ? r.Originals[column] : r.Values[column];
        }
        void SetItem(int row, short column, short buffer, object value)
        {
            Row r = At(row, buffer);
            r.Values[column] = value;
            SetItemStatus(0, row, column, buffer, (int)RowStatus.Modified);
        }

        public int RowCount(int dw) => m_Buffers[(int)DataBuffer.Primary].Count;
        public int FilteredCount(int dw) => m_Buffers[(int)DataBuffer.Filter].Count;
        public int DeletedCount(int dw) => m_Buffers[(int)DataBuffer.Delete].Count;

        public int GetColumnCount(int dw) => m_Columns.Length;
        public short GetColumnNumber(int dw, string columnName) =>
            (short)(Array.FindIndex(m_Columns, c => string.Equals(c.Name, columnName, StringComparison.OrdinalIgnoreCase)) + 1);
        public DWDataType GetColumnType(int dw, short column) => m_Columns[column - 1].Type;

        public string GetItemString(int dw, int row, short column, short buffer, bool originalValue) =>
            Convert.ToString(Item(row, column, buffer, originalValue), CultureInfo.InvariantCulture);
        public double GetItemDouble(int dw, int row, short column, short buffer, bool originalValue) =>
            Convert.ToDouble(Item(row, column, buffer, originalValue), CultureInfo.InvariantCulture);
        public string GetItemDecimal(int dw, int row, short column, short buffer, bool originalValue) =>
            Convert.ToDecimal(Item(row, column, buffer, originalValue), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
        public DateTime GetItemDateTime(int dw, int row, short column, short buffer, bool originalValue) =>
            (DateTime)Item(row, column, buffer, originalValue);
        public bool IsItemNull(int dw, int row, short column, short buffer, bool originalValue) =>
            Item(row, column, buffer, originalValue) == null;

        public int GetItemStatus(int dw, int row, short column, short buffer) => At(row, buffer).Statuses[column];

        // Status 0 makes the current values the original ones; a modified item makes its row
        // modified (a new row becomes new-and-modified).
        public void SetItemStatus(int dw, int row, short column, short buffer, int status)
        {
            Row r = At(row, buffer);
            r.Statuses[column] = status;
            if (column == 0 && status == 0)
            {
                Array.Copy(r.Values, r.Originals, r.Values.Length);
                Array.Clear(r.Statuses);
            }
            else if (status == 0)
                r.Originals[column] = r.Values[column];
            else if (column > 0)
                r.Statuses[0] = r.Statuses[0] == (int)RowStatus.New ? (int)RowStatus.NewAndModified
                    : r.Statuses[0] == 0 ? (int)RowStatus.Modified : r.Statuses[0];
        }

        public void SetItemString(int dw, int row, short column, short buffer, string value) => SetItem(row, column, buffer, value);
        public void SetItemDouble(int dw, int row, short column, short buffer, double value) => SetItem(row, column, buffer, value);
        public void SetItemDecimal(int dw, int row, short column, short buffer, string value) =>
            SetItem(row, column, buffer, decimal.Parse(value, CultureInfo.InvariantCulture));
        public void SetItemDateTime(int dw, int row, short column, short buffer, DateTime value) => SetItem(row, column, buffer, value);
        public void SetItemNull(int dw, int row, short column, short buffer) => SetItem(row, column, buffer, null);

        public int InsertRow(int dw, int row, short buffer)
        {
            int n = m_Columns.Length + 1;
            Row r = new Row { Values = new object[n], Originals = new object[n], Statuses = new int[n] };
            r.Statuses[0] = (int)RowStatus.New;
            List<Row> rows = m_Buffers[buffer];
            if (row == 0) row = rows.Count + 1;
            rows.Insert(row - 1, r);
            return row;
        }

        // A deleted row goes to the delete buffer, unless it was never saved (new).
        public void DeleteRow(int dw, int row, short buffer)
        {
            Row r = At(row, buffer);
            m_Buffers[buffer].RemoveAt(row - 1);
            if (r.Statuses[0] != (int)RowStatus.New && r.Statuses[0] != (int)RowStatus.NewAndModified)
                m_Buffers[(int)DataBuffer.Delete].Add(r);
        }

        public void Reset(int dw) { foreach (List<Row> rows in m_Buffers) rows.Clear(); }

        public void NotifyBeginRetrieve(int dw) => Notices.Add("BeginRetrieve");
        public void NotifyRowRetrieved(int dw, int row) => Notices.Add("RowRetrieved " + row);
        public void NotifyEndRetrieve(int dw) => Notices.Add("EndRetrieve");
        public void NotifyBeginUpdate(int dw, ref bool cancel) => Notices.Add("BeginUpdate");

        // Once the update is done, the deleted rows are gone for good.
        public void NotifyEndUpdate(int dw, int inserted, int modified, int deleted)
        {
            m_Buffers[(int)DataBuffer.Delete].Clear();
            Notices.Add($"EndUpdate {inserted} {modified} {deleted}");
        }
    }
}
