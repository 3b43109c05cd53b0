using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using Sybase.PowerBuilder;
using System.Data;

namespace Pribemex.PowerBuilder.NETInterop
{
    public class DataTableFunctions:
        Pribemex.PowerBuilder.Win32.Interop.IDataTableFunctions
    {
        #region 实例变量
        /// <summary>
        /// Handlers are keyed by the grid handle and held weakly; what keeps a handler alive is its
        /// table's (or view's) events, for as long as the table lives.
        /// </summary>
        Dictionary<int, WeakReference> m_Handlers;
        #endregion

        #region 构造方法
        public DataTableFunctions()
        {
            this.m_Handlers = new Dictionary<int, WeakReference>();
        }
        #endregion

        #region 实例方法
        #region Private方法
        private object GetHandler(int givenDW) 
        { 
            if (!this.m_Handlers.ContainsKey(givenDW)) 
                return null; 
            WeakReference wr = this.m_Handlers[givenDW]; 
            // A collected handler reads as absent, the same as a grid that was never registered.
            return wr.IsAlive ? wr.Target : null; 
        }
        private void SetHandler(Int32 givenDW, Object Handler) 
        { 
            // A later Retrieve or bind for the same grid replaces the earlier handler rather than
            // adding a second one; the earlier one stops taking the table's changes.
            object earlier = this.GetHandler(givenDW);
            if (earlier is DataTableHandler) ((DataTableHandler)earlier).PushDataTableChanges(false);
            if (earlier is DataViewHandler) ((DataViewHandler)earlier).Unbind();
            m_Handlers[givenDW] = new WeakReference(Handler, false); 
        }
        #endregion

        #region Public方法
        public void Retrieve(int dataWindowFunctions, int given_DW, int dataTable)
        {
            // The handler reads the column counts, types and primary key when it is constructed,
            // so a column mismatch throws here, before anything is loaded or registered.
            DataTableHandler handler = CreateDataTableHandler(dataWindowFunctions, given_DW, dataTable);
            handler.Retrieve();
            // The handler is registered only after a successful load, so a failed Retrieve leaves
            // any earlier handler for this grid in place.
            this.SetHandler(given_DW, handler);
        }

        public void Update(int dataWindowFunctions, int given_DW)
        {
            // The cast gives null when no handler is registered, when it has been collected, or
            // when the grid was bound through BindAdoDataTable.
            DataTableHandler handler = this.GetHandler(given_DW) as DataTableHandler;
            handler.Update();
        }

        private static DataTableHandler CreateDataTableHandler(int dataWindowFunctions, Int32 given_DW, Int32 dataTable)
        {   
            DataTable oDataTable;
            Pribemex.PowerBuilder.Win32.Interop.IDataWindowFunctions dwFuncs;
            GetCreateParams(dataWindowFunctions, dataTable, out oDataTable, out dwFuncs);

            return new DataTableHandler(oDataTable, given_DW, dwFuncs);
        }

        private static void GetCreateParams(Int32 dataWindowFunctions, Int32 dataTable, out DataTable oDataTable, out Pribemex.PowerBuilder.Win32.Interop.IDataWindowFunctions dwFuncs)
        {
            // Both integers are raw COM interface pointers from the host; they are wrapped as
            // IntPtr and turned back into managed objects.
            IntPtr oDataTablePtr = new IntPtr(dataTable);
            // The "as" casts give null rather than throwing when a pointer does not yield the
            // expected interface.
            oDataTable = Marshal.GetObjectForIUnknown(oDataTablePtr) as DataTable;

            IntPtr dataWindowFunctionsPtr = new IntPtr(dataWindowFunctions);            
            dwFuncs = Marshal.GetObjectForIUnknown(dataWindowFunctionsPtr) as Pribemex.PowerBuilder.Win32.Interop.IDataWindowFunctions;
        }

        private static DataViewHandler CreateDataViewHandler(Int32 dataWindowFunctions, Int32 given_DW, Int32 dataTable)
        {
            DataTable oDataTable;
            Pribemex.PowerBuilder.Win32.Interop.IDataWindowFunctions dwFuncs;
            GetCreateParams(dataWindowFunctions, dataTable, out oDataTable, out dwFuncs);

            // The view handler works on the table's default view, so the view's sort and filter
            // settings apply to it.
            return new DataViewHandler(oDataTable.DefaultView, given_DW, dwFuncs);
        }

        public void BindAdoDataTable(int dataWindowFunctions, int given_DW, int dataTable)
        {
            DataViewHandler handler = CreateDataViewHandler(dataWindowFunctions, given_DW, dataTable);
            handler.Bind();
            handler.Retrieve();
            // Registered last, so the row focus and value notifications below reach this handler
            // only after binding and the initial load have both completed.
            this.SetHandler(given_DW, handler);
        }

        public void NotifyRowChanging(int given_DW, int CurrentRow, int NewRow)
        {
            DataViewHandler handler = this.GetHandler(given_DW) as DataViewHandler;
            // Notifications for a grid with no live view handler are ignored without error.
            if (handler != null) handler.OnDataWindowRowFocusChanging(CurrentRow, NewRow);
        }

        public void NotifyItemValueChange(int given_DW, int Row, short Column)
        {
            DataViewHandler handler = this.GetHandler(given_DW) as DataViewHandler;
            // As with focus changes, a missing or collected handler makes this a no-op.
            if (handler != null) handler.OnItemValueChanged(Row, Column);
        }
        #endregion
		#endregion
    }

    /// <summary>
    /// Keeps one DataTable and one grid in step. Grid rows and columns are 1-based and table
    /// columns are 0-based; grid column n pairs with table column n - 1, so both sides must list
    /// their columns in the same order.
    /// </summary>
    internal class DataTableHandler 
    {		
		#region Fields

        /// <summary>
        /// Holds the DataType.FullName of each table column by ordinal, for example "System.Int32";
        /// the type switches below branch on these names.
        /// </summary>
        protected string[] m_DataTableColumnTypes;
        //Number of columns in the DataTable.
        private int m_DataTableColumnCount;

        //The DataTable containing the data. 
        protected DataTable m_DataTable;
        /// <summary>
        /// The grid function interface obtained from the host; every grid read and write goes
        /// through it.
        /// </summary>
        protected Pribemex.PowerBuilder.Win32.Interop.IDataWindowFunctions SF;
        //The DataWindow that will display the data. DataWindow ID
        protected int m_pDW;
        //Number of Columns in the DataWindow.
        private int m_DWColumnCount;

        //Tracks the primary key names of the underlying DataTable.
        private string[] m_PrimaryKeyNames;

		#endregion
	
		#region Validates
        //If the number of columns in the DataWindow and DataTable(view) differ, 
        //raise an InvalidOperationException. 
        private void ValidateColumns()
        {
            // Only the counts are compared. Names and types are not, so two equal-sized but
            // differently ordered column sets still pass.
            if (m_DWColumnCount != m_DataTableColumnCount)
                throw new InvalidOperationException("The number of columns in the DataWindow and the DataTable do not match");
        }
		#endregion
	
		#region Primary key
        //Examines and caches primary key names of the DataTable(view).
        private void GetPrimaryKeyNames()
        {
            DataColumn[] Keys = this.m_DataTable.PrimaryKey;
            // An empty key array is allowed here; Update refuses to run for a table without a
            // primary key.
            m_PrimaryKeyNames = new string[this.m_DataTable.PrimaryKey.Length];

            for (int i = 0; i < this.m_PrimaryKeyNames.Length; i++)
                this.m_PrimaryKeyNames[i] = Keys[i].ColumnName;
        }
		#endregion

		#region Compare DW row and DataTable row
        //Return the DataWindow row number of the row that was passed.  Return 0 if the row is not found.
        //Some people call DataRow as DataSetRow
        private int FindDWRow(DataRow given_Row, DataBuffer dwBuffer)
        {
            bool bAllPKsMatched;
            //The count of Primary/Filtered DataBuffer
            int iDWRows, iDWRow = 0;
            // The Delete buffer is never searched; it counts as zero rows and the method returns
            // 0.
            if (dwBuffer == DataBuffer.Primary)
                iDWRows = this.SF.RowCount(this.m_pDW);
            else if (dwBuffer == DataBuffer.Filter)
                iDWRows = this.SF.FilteredCount(this.m_pDW);
            else 
                iDWRows = 0;//Output nothing for 'Deleted' type of DataBuffer

            // Grid row numbers start at 1, so 0 safely means "not found".
            if (iDWRows == 0) return 0;

            for (int rowIndex = 1; rowIndex <= iDWRows; rowIndex++)
            {
                bAllPKsMatched = true;

                //Compare all primary key values in the DataWindow and the DataTable row.
                //If we find a non-matching set, move to the next DataWindow row.
                for (int count = 0; count < this.m_PrimaryKeyNames.Length; count++)
                {                    
                    // The key column is looked up by name, so key columns may sit anywhere in the
                    // grid.
                    short iDWColumn = this.SF.GetColumnNumber(this.m_pDW, this.m_PrimaryKeyNames[count]);
                    string pk_column_value_in_dw = this.SF.GetItemString(this.m_pDW, rowIndex, iDWColumn, (short)dwBuffer, false);
                    // Keys are compared as text. The table value goes through ToString and the
                    // grid value through GetItemString, so both sides must format a key the same
                    // way. For example, an integer key 42 matches the grid text "42".
                    if (given_Row[this.m_PrimaryKeyNames[count]].ToString() != pk_column_value_in_dw)
                    {
                        bAllPKsMatched = false;
                        break;
                    }
                }//End of for loop - count

                //Found a match, return the DataWindow row number.
                //Each row in DataWindow should have one and only one distinguished primary keys value.
                if (bAllPKsMatched)
                {
                    // The first row whose keys all match wins; later rows with the same keys are
                    // never looked at.
                    iDWRow = rowIndex;
                    break;
                }
            }//End of for loop - rowIndex

            //Return the DataWindow row number
            return iDWRow;
        }

        //Modifies the specified column in the DataWindow with the new value.
        private void ModifyDWColumn(DataRow given_Row, DataColumn given_Column)
        {
            //Primary Data Buffer is default one.
            DataBuffer iDataBuffer = DataBuffer.Primary;
            // The primary buffer is searched first, so a key found in both buffers resolves to the
            // visible row.
            int iDWRow = this.FindDWRow(given_Row, iDataBuffer);
            ///If not found in Primary Data Buffer, maybe it was in Filtered Data Buffer!
            if (iDWRow == 0)
            {
                iDataBuffer = DataBuffer.Filter;
                iDWRow = this.FindDWRow(given_Row, iDataBuffer);
            }
            // Throws rather than silently dropping a change that has no matching grid row.
            if (iDWRow == 0)
                throw new InvalidOperationException("DataWindow row not found for modify.");

            ///Find the column we want update from Data Window Object
            short iDWColumn = this.SF.GetColumnNumber(this.m_pDW, given_Column.ColumnName);
            //A row the grid itself has not changed stays unchanged; one with the grid's own edits keeps them for Update.
            bool rowUnchanged = this.SF.GetItemStatus(this.m_pDW, iDWRow, 0, (short)iDataBuffer) == 0;
            ///Update it here with given new value
            this.SetDataWindowItem(given_Row, iDWRow, iDWColumn, (short)given_Column.Ordinal, iDataBuffer);
            //The table holds the value already, so it is the item's original value, not an edit for Update.
            this.SF.SetItemStatus(this.m_pDW, iDWRow, rowUnchanged ? (short)0 : iDWColumn, (short)iDataBuffer, 0);
        }
        #endregion

        #region Bind
        internal void BindDataTable()
        {
            // The counts must be read before GetDataTableColumnTypes, which sizes its array from
            // m_DataTableColumnCount.
            m_DWColumnCount = SF.GetColumnCount(m_pDW);
            m_DataTableColumnCount = m_DataTable.Columns.Count;

            //Get the column types of the data table
            GetDataTableColumnTypes();
            // The column check runs after the types are collected and before the keys are read; a
            // mismatch stops construction.
            ValidateColumns();
            GetPrimaryKeyNames();
        }

        //Constructor - given underlying data table and DataWindow.
        public DataTableHandler(DataTable dataTable, Int32 given_DW, Pribemex.PowerBuilder.Win32.Interop.IDataWindowFunctions dwFuncs)
        {
            m_pDW = given_DW;
            this.SF = dwFuncs;
            m_DataTable = dataTable;
            // Binding runs in the constructor, so a handler never exists without its column types
            // and key names.
            BindDataTable();
        }
        #endregion

        #region Data Operate
        //Retrieves the DataTable and inserts retrieved rows into the DataWindow.
        public void Retrieve()
        {
            // The grid is cleared first, so a repeated Retrieve replaces the rows rather than
            // appending to them.
            this.SF.Reset(m_pDW);
            this.SF.NotifyBeginRetrieve(m_pDW);//Prepare for retrieving
            //Retrieve each row from the DataTable, and insert it into the DataWindow.
            int iNoOfRows = 0;//Row count of inserted in DW
            foreach (DataRow oDataRow in m_DataTable.Rows)
            {
                // The count is incremented before the notification, so the first row is reported
                // as 1, matching the grid's 1-based rows.
                ++iNoOfRows;
                this.AddDWRow(oDataRow, true);
                // Reported once per row, so a table with no rows sends only the begin and end
                // notices.
                this.SF.NotifyRowRetrieved(m_pDW, iNoOfRows);//notify to refresh in DW
            }            
            // The end notice is sent only if every row was added; an exception in AddDWRow skips
            // it.
            this.SF.NotifyEndRetrieve(m_pDW);
            this.PushDataTableChanges(true);
        }

        //Return the DataTable row matching the given DataWindow row.  Return null if the row is not found.
        private DataRow FindDataTableRow(int rowNumber, DataBuffer dwBuffer, bool bOriginalData)
        {
            DataRow dataTableRow = null;

            //Get each column wanted for DataRow.Find() 
            object[] vPkeys = new object[this.m_PrimaryKeyNames.Length];
            for (int colIndex = 0; colIndex < this.m_PrimaryKeyNames.Length; colIndex++)
            {
                //Get primary key column from DataWindow
                short pkColNum = this.SF.GetColumnNumber(this.m_pDW, this.m_PrimaryKeyNames[colIndex]);                
                //Value returned as a string
                vPkeys[colIndex] = this.SF.GetItemString(this.m_pDW, rowNumber, pkColNum, (short)dwBuffer, bOriginalData);
            }

            //Search the DataTable for the matching DataTable row.
            try
            {
                // Rows.Find throws when the table has no primary key or when a key value cannot be
                // converted to the key column type. Those cases are caught and treated as not
                // found, so callers only ever see null.
                dataTableRow = this.m_DataTable.Rows.Find(vPkeys);
            }
            catch (Exception)
            {
                //Treated as not found
            }
            
            //Return the row
            return dataTableRow;
        }
        
        //Find the row to be deleted in the data table and delete it.
        //Return True if the row was found and false otherwise.
        private bool DeleteDataTableRow(int rowNumber)
        {
            //Find the matching data table row
            DataRow dataTableRow = this.FindDataTableRow(rowNumber, DataBuffer.Delete, true);
            if (dataTableRow != null)
            {
                //The row delete occurred in the DataTable.
                dataTableRow.Delete();
                // A DataRow.Delete on a row added since the last AcceptChanges removes it
                // outright; otherwise it only marks the row deleted.
                return true;
            }
            else
                return false;
        }

        //Performs the actual set on the data row with the supplied value.  
        //Returns true if the set succeeds or false otherwise.
        internal bool SetDataTableValue(DataRow row, int columnNumber, 
                                       Object givenValue, Object originalValue, 
                                       bool compareOriginalValue)
        {
            bool success = true;
            object theValue;
            // A null from the grid becomes DBNull, which is how a DataTable stores an empty cell.
            if (givenValue == null)
                theValue = DBNull.Value;
            else
                theValue = givenValue;

            // Indexed by table ordinal, so columnNumber must be the DataColumn ordinal, not a grid
            // column number.
            string strColType = this.m_DataTableColumnTypes[columnNumber];
            // A cell that is null on both sides (DBNull in the table, null as the grid's original
            // value) has nothing to compare, so it is written.
            if (compareOriginalValue && row.IsNull(columnNumber) && originalValue == null)
                compareOriginalValue = false;
            switch (strColType)
            {
                // With compareOriginalValue set, each case writes only when the current table
                // value still equals the grid's original value, and otherwise reports false. This
                // is what rejects an edit that conflicts with an earlier change.
                case "System.Boolean":
                    if (!compareOriginalValue)
                    {
                        // The grid hands booleans over as doubles: 1 becomes true, 0 becomes
                        // false, and any other number leaves the cell unchanged.
                        if (theValue == DBNull.Value) { row[columnNumber] = DBNull.Value; }
                        else if ((double)theValue == 1) { row[columnNumber] = true; }
                        else if ((double)theValue == 0) { row[columnNumber] = false; }
                    }
                    else
                    {
                        if ((row[columnNumber].ToString() == "True" && (double)originalValue == 1) || (row[columnNumber].ToString() == "False" && (double)originalValue == 0))
                        {
                            if (givenValue == null)
                                row[columnNumber] = DBNull.Value;
                            row[columnNumber] = theValue;
                        }
                    }
                    break;
                case "System.Byte":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        // A byte read from the grid is expected as an int here, since the grid has
                        // no byte type.
                        if ((byte)row[columnNumber] == Convert.ToInt32(originalValue))
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.Char":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        if ((char)row[columnNumber] == (char)originalValue)
                        {
                            if (givenValue == null)
                                row[columnNumber] = DBNull.Value;
                            row[columnNumber] = theValue;
                        }
                    }
                    break;
                case "System.DateTime":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        if ((DateTime)row[columnNumber] == (DateTime)originalValue)
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.Decimal":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        if ((decimal)row[columnNumber] == (decimal)originalValue)
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.Double":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        if ((double)row[columnNumber] == Convert.ToDouble(originalValue))
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.Int16":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        if ((Int16)row[columnNumber] == Convert.ToInt16(originalValue))
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.Int32":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        if ((Int32)row[columnNumber] == Convert.ToInt32(originalValue))
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.Int64":
                    if (!compareOriginalValue) 
                        row[columnNumber] = theValue;
                    else
                    {
                        // The original value is expected as a decimal because Int64 columns are
                        // written to the grid as decimal text; for example, 9007199254740993
                        // survives, where a double would round it.
                        long newTheValue = Convert.ToInt64((decimal)originalValue);
                        if ((long)row[columnNumber] == newTheValue)
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.SByte":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        if ((sbyte)row[columnNumber] == Convert.ToInt32(originalValue))
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.Single":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        // The stored float is compared with the grid's value narrowed to float.
                        // For example, 0.1 stored as a float becomes 0.100000001 once widened to
                        // double, but narrowing that double back gives the same float.
                        float newOriginalValue = Convert.ToSingle(originalValue);
                        if ((float)row[columnNumber] == newOriginalValue)
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.String":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        if ((String)row[columnNumber] == (String)originalValue)
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.UInt16":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        if ((UInt16)row[columnNumber] == Convert.ToUInt16(originalValue))
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.UInt32":
                    if (!compareOriginalValue)
                        row[columnNumber] = theValue;
                    else
                    {
                        if ((UInt32)row[columnNumber] == Convert.ToUInt32(originalValue))
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                case "System.UInt64":
                    if (!compareOriginalValue) 
                        row[columnNumber] = theValue;
                    else
                    {
                        // As with Int64, unsigned 64-bit values travel as decimal, so they keep
                        // all their digits.
                        ulong newTheValue = Convert.ToUInt64((decimal)originalValue);
                        if ((UInt64)row[columnNumber] == newTheValue)
                            row[columnNumber] = theValue;
                        else
                            success = false;
                    }
                    break;
                // Column types not listed here, such as Guid or byte[], are never written and
                // report failure.
                default:
                    success = false;
                    break;
            }
            return success;
        }

        #region DataWindow and DataItem Methods
        internal bool IsItemNull(Int32 pDW, int RowNumber, short ColumnNumber, DataBuffer Buffer, bool OriginalValue)
        {
            return SF.IsItemNull(pDW, RowNumber, ColumnNumber, (short)Buffer, OriginalValue);
        }

        internal System.Data.SqlTypes.SqlDouble GetItemDouble(Int32 pDW, int RowNumber, short ColumnNumber, DataBuffer Buffer, bool OriginalValue)
        {
            double value = SF.GetItemDouble(pDW, RowNumber, ColumnNumber, (short)Buffer, OriginalValue);
            return new System.Data.SqlTypes.SqlDouble(value);
        }

        internal System.Data.SqlTypes.SqlDecimal GetItemDecimal(Int32 pDW, int RowNumber, short ColumnNumber, DataBuffer Buffer, bool OriginalValue)
        {
			// The grid returns decimals as text in the invariant culture, the form they are
			// written in.
			return new System.Data.SqlTypes.SqlDecimal(decimal.Parse(SF.GetItemDecimal(pDW, RowNumber, ColumnNumber, (short) Buffer, OriginalValue), System.Globalization.CultureInfo.InvariantCulture));
        }

        internal System.Data.SqlTypes.SqlString GetItemString(Int32 pDW, int RowNumber, short ColumnNumber, DataBuffer Buffer, bool OriginalValue)
        {
            string value = SF.GetItemString(pDW, RowNumber, ColumnNumber, (short)Buffer, OriginalValue);
            return new System.Data.SqlTypes.SqlString(value);
        }

        internal DateTime GetItemDateTime(Int32 pDW, int RowNumber, short ColumnNumber, DataBuffer Buffer, bool OriginalValue)
        {
            DateTime value = SF.GetItemDateTime(pDW, RowNumber, ColumnNumber, (short)Buffer, OriginalValue);
            return value;
        }

        ///Get the value corresponding to the given column type
        internal object GetItemValue(Int32 pDW,
                                     int rowNumber,
                                     short columnNumber,
                                     DataBuffer buffer,
                                     bool orig)
        {
            //special case for null handling
            if (IsItemNull(pDW, rowNumber, columnNumber, buffer, orig))
            {
                return null;
            }

            // This switch is on the grid's column type, whereas SetDataTableValue switches on the
            // table's column type, so each pair of column types must line up.
            Pribemex.PowerBuilder.Win32.Interop.DWDataType colType = this.SF.GetColumnType(pDW, columnNumber);
            object theValue = null;
            switch (colType)
            {
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Long:
                    // Long and ULong arrive as doubles and are cast down to 32-bit integers.
                    Int32 ReturnValueLong = (Int32)GetItemDouble(pDW, rowNumber, columnNumber, buffer, orig).Value;
                    theValue = ReturnValueLong;
                    break;
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.ULong:
                    UInt32 ReturnValueULong = (UInt32)GetItemDouble(pDW, rowNumber, columnNumber, buffer, orig).Value;
                    theValue = ReturnValueULong;
                    break;
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Decimal:
                    decimal ReturnValueDecimal = GetItemDecimal(pDW, rowNumber, columnNumber, buffer, orig).Value;
                    theValue = ReturnValueDecimal;
                    break;
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Number:
                    double ReturnValueNumber = GetItemDouble(pDW, rowNumber, columnNumber, buffer, orig).Value;
                    theValue = ReturnValueNumber;
                    break;
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Real:
                    float ReturnValueReal = (float)GetItemDouble(pDW, rowNumber, columnNumber, buffer, orig).Value;
                    theValue = ReturnValueReal;
                    break;
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.String:
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.StringA:
                    string ReturnValueString = GetItemString(pDW, rowNumber, columnNumber, buffer, orig).Value;
                    theValue = ReturnValueString;
                    break;
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Date:
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.DateTime:
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Time:
                    try
                    {
                        DateTime ReturnValueDateTime = GetItemDateTime(pDW, rowNumber, columnNumber, buffer, orig);
                        theValue = ReturnValueDateTime;                        
                    }
                    catch (System.Data.SqlTypes.SqlNullValueException)
                    {
                        // For date and time columns, a null read as an SQL-null exception becomes
                        // null, which SetDataTableValue then stores as DBNull.
                        theValue = null;//Note: This is very important for nullvalue Date type of columns.
                    }
                    break;
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Blob:
                default:
                    // Blob columns, and any type not listed, throw here, so neither Update nor
                    // AddDataTableRow can handle them.
                    throw new NotSupportedException("Getting value of Column Type:" + colType.ToString() + "is not supported in GetItemValue method.");
            }
            return theValue;
        }
        #endregion

        ///If the rows in the filter or primary buffers are new or modified,
        ///at construction time, they need to be pushed into the underlying DataTable.
        ///Add a new row to the underlying DataTable and insert it's values.
        ///Copying values from the DataWindow to the DataRow (we assume they don't change)
        private void AddDataTableRow(int rowNumber, DataBuffer dwBuffer)
        {
            DataRow newTableRow = this.m_DataTable.NewRow();
            
            foreach (DataColumn drcolumn in m_DataTable.Columns)
            {
                // Columns are matched by name, so the grid's column order does not matter here.
                short dwColumnNumber = this.SF.GetColumnNumber(m_pDW, drcolumn.ColumnName);
                Object theValue = this.GetItemValue(m_pDW, rowNumber, dwColumnNumber, dwBuffer, false);
                // No original value is needed because a new row has nothing to conflict with.
                SetDataTableValue(newTableRow, drcolumn.Ordinal, theValue, null, false);
            }

            // The row is added only after every column is set, so a failure partway leaves the
            // table without a half-filled row.
            m_DataTable.Rows.Add(newTableRow);
        }

        ///Modify the data in a DataTable row, because the data has been modified in the DataWindow.
        private bool ModifyDataTableRow(int rowNumber, DataBuffer dwBuffer)
        {
            // The row is looked up by its current key values, so an edited key column must still
            // match an existing table row.
            DataRow dataTableRow = this.FindDataTableRow(rowNumber, dwBuffer, false);
            
            //Loop thru each column, and modify the corresponding column in the DataTable.
            foreach (DataColumn drcolumn in m_DataTable.Columns)
            {
                short dwColumnNumber = this.SF.GetColumnNumber(m_pDW, drcolumn.ColumnName);

                //move the item if its value has been modified (New and NewAndModified have the same status value)
                if (this.SF.GetItemStatus(m_pDW, rowNumber, dwColumnNumber, (short)dwBuffer) == (short)RowStatus.Modified)
                {
                    Object newValue = this.GetItemValue(m_pDW, rowNumber, dwColumnNumber, dwBuffer, false);
                    Object oldValue = this.GetItemValue(m_pDW, rowNumber, dwColumnNumber, dwBuffer, true);
                    // The first conflicting column stops the loop, but columns already written
                    // keep their new values.
                    if (!this.SetDataTableValue(dataTableRow, drcolumn.Ordinal, newValue, oldValue, true))
                        return false;
                }
            }
            return true;
        }

        //The changes Update makes in the DataTable come from the DataWindow, so they are not pushed back to it.
        public void Update()
        {
            this.PushDataTableChanges(false);
            try { this.UpdateDataTable(); }
            finally { this.PushDataTableChanges(true); }
        }

        //Update the underlying data table with all the changes made in the DataWindow
        //Reports the count of inserted, deleted and modified rows through NotifyEndUpdate.
        private void UpdateDataTable()
        {
            int rowIndex;//For loop index
            int iDeleted = 0;
            int iInserted = 0;
            int iModified = 0;

            // Without a primary key, deletes and edits cannot be matched to table rows.
            if (this.m_PrimaryKeyNames.Length == 0)
                throw new InvalidOperationException("DataTable is not updateable.");

            ///give a chance to allow canceling the update
            bool fCancel = false;
            this.SF.NotifyBeginUpdate(this.m_pDW, ref fCancel);
            // The host can veto the whole update before any row is touched.
            if (fCancel) return;

            //***********************************************************************	        
            //Step 1 - process deleted rows in the DataWindow.
            int deletedRows = this.SF.DeletedCount(this.m_pDW);
            if (deletedRows > 0)
            {
                for (rowIndex = 1; rowIndex <= deletedRows; rowIndex++)
                {
                    //Find the row in the DataTable to be deleted
                    if (!this.DeleteDataTableRow(rowIndex))
                        throw new ApplicationException("UpdateData: Row to be deleted was not found in the DataTable.");
                    iDeleted++;
                }
            }

            //***********************************************************************			
            //Step 2 - process FilteredRows - Each buffer has a Row Count.
            int filteredRowCount = this.SF.FilteredCount(this.m_pDW);
            if (filteredRowCount > 0)
            {
                for (rowIndex = 1; rowIndex <= filteredRowCount; rowIndex++)
                {
                    // Column 0 asks for the status of the whole row rather than a single cell.
                    Int32 rowStatus = this.SF.GetItemStatus(this.m_pDW, rowIndex, 0, (short)DataBuffer.Filter);
                    if (rowStatus == (short)RowStatus.New || rowStatus == (short)RowStatus.NewAndModified)
                    {
                        this.AddDataTableRow(rowIndex, DataBuffer.Filter);
                        //Update the DataWindow status of the row
                        this.SF.SetItemStatus(this.m_pDW, rowIndex, 0, (short)DataBuffer.Filter, (int)RowStatus.Modified);
                        this.SF.SetItemStatus(this.m_pDW, rowIndex, 0, (short)DataBuffer.Filter, 0);
                        iInserted++;
                    }
                    else if (rowStatus == (short)RowStatus.Modified)
                    {
                        if (!ModifyDataTableRow(rowIndex, DataBuffer.Filter))
                            throw new ApplicationException("Update: Column value changed between retrieval and update.");

                        //Update the DataWindow status of the row
                        this.SF.SetItemStatus(this.m_pDW, rowIndex, 0, (short)DataBuffer.Filter, 0);
                        iModified++;
                    }
                }
            }

            //***********************************************************************				
            //Step 3 - process primary buffer rows - Filter buffer plus Primary buffer
            int rows = this.SF.RowCount(this.m_pDW);
            if (rows > 0)
            {
                for (rowIndex = 1; rowIndex <= rows; rowIndex++)
                {
                    RowStatus rowStatus = (RowStatus)this.SF.GetItemStatus(this.m_pDW, rowIndex, 0, (short)DataBuffer.Primary);
                    if (rowStatus == RowStatus.New || rowStatus == RowStatus.NewAndModified)
                    {
                        this.AddDataTableRow(rowIndex, DataBuffer.Primary);
                        //Update the DataWindow status of the row
                        this.SF.SetItemStatus(this.m_pDW, rowIndex, 0, (short)DataBuffer.Primary, (int)RowStatus.Modified);
                        // The same two-step status reset as for filtered rows, so a later Update
                        // skips this row.
                        this.SF.SetItemStatus(this.m_pDW, rowIndex, 0, (short)DataBuffer.Primary, 0);
                        iInserted++;
                    }
                    else if (rowStatus == RowStatus.Modified)
                    {
                        // A conflict throws here; earlier rows in this pass have already been
                        // written to the table and had their status reset.
                        if (!ModifyDataTableRow(rowIndex, DataBuffer.Primary))
                            throw new ApplicationException("Update: Column value changed between retrieval and update.");
                        //Update the DataWindow status of the row
                        this.SF.SetItemStatus(this.m_pDW, rowIndex, 0, (short)DataBuffer.Primary, 0);
                        iModified++;
                    }
                }
            }

            //***********************************************************************					
            //Step 4 - notify update complete.
            this.SF.NotifyEndUpdate(m_pDW, iInserted, iModified, iDeleted);
        }
        #endregion
        
        #region DataSet Push Notification
        //Starts (or stops) pushing the rows added, changed and deleted in the DataTable to the DataWindow.
        internal void PushDataTableChanges(bool push)
        {
            this.m_DataTable.ColumnChanged -= this.OnDataTableColumnChanged;
            this.m_DataTable.RowDeleting -= this.OnDataTableRowDeleting;
            this.m_DataTable.RowChanged -= this.OnDataTableRowChanged;
            if (!push) return;
            this.m_DataTable.ColumnChanged += this.OnDataTableColumnChanged;
            this.m_DataTable.RowDeleting += this.OnDataTableRowDeleting;
            this.m_DataTable.RowChanged += this.OnDataTableRowChanged;
        }

        private void OnDataTableColumnChanged(object sender, DataColumnChangeEventArgs e)
        {
            //A row not yet added to the DataTable has no DataWindow row.
            if (e.Row.RowState != DataRowState.Detached)
                this.ModifyDWColumn(e.Row, e.Column);
        }

        private void OnDataTableRowDeleting(object sender, DataRowChangeEventArgs e)
        {
            this.DeleteDWRow(e.Row);
        }

        private void OnDataTableRowChanged(object sender, DataRowChangeEventArgs e)
        {
            if (e.Action == DataRowAction.Add)
                this.AddDWRow(e.Row, false);
        }

        //Deletes the row associated with the given DataSetRow in the DataWindow.  It doesn't notify the DataSet about the delete.
        private void DeleteDWRow(DataRow given_Row)
        {            
            //Find the DataWindow Row that Corresponds to the DataRow.
            //Look first in the primary buffer.
            //Default is primary buffer.
            DataBuffer buffer = DataBuffer.Primary;
            // Rows are searched in the primary buffer first and then in the filter buffer, the
            // same order as ModifyDWColumn.
            int rn = this.FindDWRow(given_Row, buffer);
            //Look in the filter buffer.
            if (rn == 0)
            {
                buffer = DataBuffer.Filter;
                rn = this.FindDWRow(given_Row, buffer);
            }
            if (rn == 0)
            {
                throw new InvalidOperationException("DataWindow row not found for delete.");
            }
                
            //The table row is gone already: as a new row, the DataWindow row is not kept for Update.
            this.SF.SetItemStatus(this.m_pDW, rn, 0, (short)buffer, (int)RowStatus.New);
            //Delete in DataWindow                
            this.SF.DeleteRow(this.m_pDW, rn, (short)buffer);
        }

        //Insert the DataRow in the given DataWindow row, and values in it.
        protected internal void AddDWRow(DataRow given_Row, bool resetStatus)
        {
            //Add a new row to the DataWindow.
            int dwRow = this.SF.InsertRow(this.m_pDW, 0, (short)DataBuffer.Primary);
            // The resetStatus argument is ignored here; a retrieved row is always marked as not
            // modified.
            SetDWRowValues(given_Row, dwRow, true);
        }

        //Performs the actual set of the values of the DataWindow row given a corresponding DataRow.
        protected void SetDWRowValues(DataRow given_Row, int dwRow, bool resetStatus)
        {
            //Is the DataWindow column number equal to the value of
            //the DataRow column number plus 1?
            short iDWColumn = 1;//Column Index of Data Window Object is 1-starting
            short iDataRowColumn = 0;//Column Index of DataRow is 0-starting
            while (iDWColumn <= this.m_DWColumnCount)
            {
                SetDataWindowItem(given_Row, dwRow, iDWColumn, iDataRowColumn, DataBuffer.Primary);
                //Reset the item status
                this.SF.SetItemStatus(this.m_pDW, dwRow, iDWColumn, (short)DataBuffer.Primary, 0);
                iDWColumn++;
                iDataRowColumn++;
            }

            if (resetStatus)
            {
                // The two-step 1-then-0 reset turns an inserted row into an unmodified one, so
                // Update does not insert it back into the table.
                this.SF.SetItemStatus(this.m_pDW, dwRow, 0, (short)DataBuffer.Primary, (int)RowStatus.Modified);
                this.SF.SetItemStatus(this.m_pDW, dwRow, 0, (short)DataBuffer.Primary, 0);
            }
        }

        protected void SetDataWindowItem(int rowNumber,
                                                short columnNumber,
                                                DataBuffer buffer,
                                                string newValue)
        {
            //Get the column type in the DataWindow and use it to determine which set method to call
            Pribemex.PowerBuilder.Win32.Interop.DWDataType columnType = this.SF.GetColumnType(this.m_pDW, columnNumber);
            // Only String, numeric, Decimal and Date columns are written; any other column type is
            // silently left as it was.
            switch (columnType)
            {
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.String:
                    System.Data.SqlTypes.SqlString strValue = new System.Data.SqlTypes.SqlString(newValue);
                    SF.SetItemString(m_pDW, rowNumber, columnNumber, (short)buffer, strValue.Value);
                    break;
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Number:
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Real:
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.ULong:
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Long:
                    // The number is parsed in the current culture, so the text must use that
                    // culture's decimal separator.
                    double dblValue = double.Parse(newValue);
                    System.Data.SqlTypes.SqlDouble oDoubleValue = new System.Data.SqlTypes.SqlDouble(dblValue);
                    SF.SetItemDouble(m_pDW, rowNumber, columnNumber, (short)buffer, oDoubleValue.Value);
                    break;
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Decimal:
                    decimal decValue = decimal.Parse(newValue);
                    System.Data.SqlTypes.SqlDecimal oDecValue = new System.Data.SqlTypes.SqlDecimal(decValue);
                    SF.SetItemDecimal(this.m_pDW, rowNumber, columnNumber, (short)buffer, oDecValue.ToString());
                    break;
                case Pribemex.PowerBuilder.Win32.Interop.DWDataType.Date:
                    DateTime dtValue = DateTime.Parse(newValue);
                    System.Data.SqlTypes.SqlDateTime oDateTimeValue = new System.Data.SqlTypes.SqlDateTime(dtValue);
                    SF.SetItemDateTime(this.m_pDW, rowNumber, columnNumber, (short)buffer, oDateTimeValue.Value);
                    break;
            }
        }

        //Sets the value of a DataWindow item given a value from the DataTable.
        protected void SetDataWindowItem(DataRow row, int dwRow,
                                                short dwColumnNumber,
                                                short dataRowColumnNumber,
                                                DataBuffer buffer)
        {
            // A DBNull in the table becomes a grid null, whatever the column type.
            if (row.IsNull(dataRowColumnNumber))
            {
                this.SF.SetItemNull(this.m_pDW, dwRow, dwColumnNumber, (short)buffer);
                return;
            }

            // This is keyed by table column type, so a table type not listed, such as Guid, leaves
            // the grid cell unset.
            string colType = this.m_DataTableColumnTypes[dataRowColumnNumber];
            switch (colType)
            {
                case "System.Boolean":
                    System.Data.SqlTypes.SqlDouble aBoolean;
                    // Booleans go to the grid as 1 or 0, which is the form SetDataTableValue reads
                    // back.
                    if ((bool)row[dataRowColumnNumber])
                        aBoolean = new System.Data.SqlTypes.SqlDouble(1);
                    else
                        aBoolean = new System.Data.SqlTypes.SqlDouble(0);
                    SF.SetItemDouble(this.m_pDW, dwRow, dwColumnNumber, (short)buffer, aBoolean.Value);
                    break;
                case "System.Byte":
                    System.Data.SqlTypes.SqlDouble value = (System.Data.SqlTypes.SqlDouble)new System.Data.SqlTypes.SqlByte((byte)row[dataRowColumnNumber]);
                    SF.SetItemDouble(this.m_pDW, dwRow, dwColumnNumber, (short)buffer, value.Value);
                    break;
                case "System.DateTime":
                    System.Data.SqlTypes.SqlDateTime aDateTime = new System.Data.SqlTypes.SqlDateTime((DateTime)row[dataRowColumnNumber]);
                    SF.SetItemDateTime(this.m_pDW, dwRow, dwColumnNumber, (short)buffer, aDateTime.Value);
                    break;
                case "System.Decimal":
                    System.Data.SqlTypes.SqlDecimal aDecimal = new System.Data.SqlTypes.SqlDecimal((decimal)row[dataRowColumnNumber]);
                    // Decimals are sent as invariant-culture text, so the separator is always a
                    // period.
                    SF.SetItemDecimal(m_pDW, dwRow, dwColumnNumber, (short)buffer, aDecimal.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "System.Double":
                    System.Data.SqlTypes.SqlDouble aDouble = new System.Data.SqlTypes.SqlDouble((double)row[dataRowColumnNumber]);
                    SF.SetItemDouble(m_pDW, dwRow, dwColumnNumber, (short)buffer, aDouble.Value);
                    break;
                case "System.Int16":
                    System.Data.SqlTypes.SqlDouble aInt16 = new System.Data.SqlTypes.SqlDouble((Int16)row[dataRowColumnNumber]);
                    SF.SetItemDouble(m_pDW, dwRow, dwColumnNumber, (short)buffer, aInt16.Value);
                    break;
                case "System.Int32":
                    System.Data.SqlTypes.SqlDouble aInt32 = new System.Data.SqlTypes.SqlDouble((int)row[dataRowColumnNumber]);
                    SF.SetItemDouble(m_pDW, dwRow, dwColumnNumber, (short)buffer, aInt32.Value);
                    break;
                case "System.Int64":
                    // 64-bit integers are sent as decimal text so that values above 2^53 are not
                    // rounded the way a double would round them.
                    decimal adecimal2 = System.Convert.ToDecimal((long)row[dataRowColumnNumber]);
                    System.Data.SqlTypes.SqlDecimal aint64 = new System.Data.SqlTypes.SqlDecimal(adecimal2);
                    SF.SetItemDecimal(m_pDW, dwRow, dwColumnNumber, (short)buffer, aint64.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "System.SByte":
                    System.Data.SqlTypes.SqlDouble aSByte = new System.Data.SqlTypes.SqlDouble((sbyte)row[dataRowColumnNumber]);
                    SF.SetItemDouble(m_pDW, dwRow, dwColumnNumber, (short)buffer, aSByte.Value);
                    break;
                case "System.Single":
                    System.Data.SqlTypes.SqlDouble aSingle = new System.Data.SqlTypes.SqlDouble((float)row[dataRowColumnNumber]);
                    SF.SetItemDouble(m_pDW, dwRow, dwColumnNumber, (short)buffer, aSingle.Value);
                    break;
                case "System.Char":
                case "System.String":
                    // Char is sent as a one-character string.
                    System.Data.SqlTypes.SqlString aString = new System.Data.SqlTypes.SqlString(row[dataRowColumnNumber].ToString());
                    SF.SetItemString(m_pDW, dwRow, dwColumnNumber, (short)buffer, aString.Value);
                    break;
                case "System.UInt16":
                    System.Data.SqlTypes.SqlDouble aUInt16 = new System.Data.SqlTypes.SqlDouble((UInt16)row[dataRowColumnNumber]);
                    SF.SetItemDouble(m_pDW, dwRow, dwColumnNumber, (short)buffer, aUInt16.Value);
                    break;
                case "System.UInt32":
                    System.Data.SqlTypes.SqlDouble aUInt32 = new System.Data.SqlTypes.SqlDouble((UInt32)row[dataRowColumnNumber]);
                    SF.SetItemDouble(m_pDW, dwRow, dwColumnNumber, (short)buffer, aUInt32.Value);
                    break;
                case "System.UInt64":
                    decimal adecimal = System.Convert.ToDecimal((UInt64)row[dataRowColumnNumber]);
                    System.Data.SqlTypes.SqlDecimal auint64 = new System.Data.SqlTypes.SqlDecimal(adecimal);
                    SF.SetItemDecimal(m_pDW, dwRow, dwColumnNumber, (short)buffer, auint64.Value.ToString(System.Globalization.CultureInfo.InvariantCulture));
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Gather columns type of underlying Data Table as array.
        /// </summary>
        private void GetDataTableColumnTypes()
        {
            // The array is sized from the count taken in BindDataTable, which must therefore be
            // set first.
            this.m_DataTableColumnTypes = new string[m_DataTableColumnCount];
            int iColIndex = 0;
            foreach (DataColumn drc in this.m_DataTable.Columns)
            {
                // The full type name is stored, for example "System.Decimal", and the type
                // switches compare against exactly these names.
                this.m_DataTableColumnTypes[iColIndex] = drc.DataType.FullName;
                iColIndex++;
            }
        }
    } //End of class
}
