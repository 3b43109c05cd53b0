using System;
using System.Data;

using Sybase.PowerBuilder;

namespace Pribemex.PowerBuilder.NETInterop
{
    /// <summary>
    /// Keeps a DataView and a grid in step for BindAdoDataTable. Grid row n shows view row n - 1
    /// and grid column n shows table column n - 1; once bound, the grid is loaded again whenever
    /// the view's rows or their order change. The column check, the loading of a row into the
    /// grid and the conversion of grid values go through a DataTableHandler over the view's table;
    /// that handler is never registered, so Update does not apply to a bound grid.
    /// </summary>
    internal class DataViewHandler
    {
        private DataView m_DataView;
        private int m_pDW;
        private Pribemex.PowerBuilder.Win32.Interop.IDataWindowFunctions SF;
        // Created by Bind.
        private DataTableHandler m_TableHandler;

        public DataViewHandler(DataView view, Int32 given_DW, Pribemex.PowerBuilder.Win32.Interop.IDataWindowFunctions dwFuncs)
        {
            m_DataView = view;
            m_pDW = given_DW;
            this.SF = dwFuncs;
        }

        //Reads the grid and table columns; a column mismatch throws here, as it does for Retrieve.
        //From here the grid follows the view, whose event also keeps this handler alive.
        public void Bind()
        {
            m_TableHandler = new DataTableHandler(m_DataView.Table, m_pDW, SF);
            m_DataView.ListChanged += OnDataViewListChanged;
        }

        //Stops following the view, once another handler takes the grid.
        public void Unbind()
        {
            m_DataView.ListChanged -= OnDataViewListChanged;
        }

        private void OnDataViewListChanged(object sender, System.ComponentModel.ListChangedEventArgs e)
        {
            Retrieve();
        }

        //Loads the view's rows into the grid, in the view's order and with its filter applied.
        public void Retrieve()
        {
            this.SF.Reset(m_pDW);
            this.SF.NotifyBeginRetrieve(m_pDW);
            for (int iRow = 1; iRow <= m_DataView.Count; iRow++)
            {
                m_TableHandler.AddDWRow(m_DataView[iRow - 1].Row, true);
                this.SF.NotifyRowRetrieved(m_pDW, iRow);
            }
            this.SF.NotifyEndRetrieve(m_pDW);
        }

        //The grid's focus leaves currentRow: the edits made in that row are committed to the table.
        public void OnDataWindowRowFocusChanging(int currentRow, int newRow)
        {
            // Row 0 means no row had the focus.
            if (currentRow > 0)
                m_DataView[currentRow - 1].Row.EndEdit();
        }

        //An item was edited in the grid: its value goes into the view's row as a pending edit,
        //which OnDataWindowRowFocusChanging commits.
        public void OnItemValueChanged(int row, short column)
        {
            DataRow oDataRow = m_DataView[row - 1].Row;
            object theValue = m_TableHandler.GetItemValue(m_pDW, row, column, DataBuffer.Primary, false);
            oDataRow.BeginEdit();
            m_TableHandler.SetDataTableValue(oDataRow, column - 1, theValue, null, false);
        }
    }
}
