/*
 * Drives DataTableHandler and DataViewHandler directly against a real DataTable of five typed
 * columns and a StandInGrid whose columns mirror them, using one grid handle and the primary
 * buffer throughout. Table builds three accepted rows with nulls spread over name, price and born;
 * Grid can keep fewer columns to trip the column-count check. The tests cover loading the table
 * into the grid, writing grid edits back with Update, table changes reaching the grid, and the
 * bound-view path, where OnItemValueChanged stages an edit and OnDataWindowRowFocusChanging
 * commits it.
 */
using System.Data;
using System.Globalization;
using GridStandIn;
using Pribemex.PowerBuilder.NETInterop;
using Pribemex.PowerBuilder.Win32.Interop;
using Sybase.PowerBuilder;

namespace Pribemex.DB.Tests;

// DataTableFunctions' public methods take the host's raw COM pointers (Windows only); these tests
// start at the handlers it creates, over a real DataTable and the grid stand-in in stubs/.
public class NetInteropTests
{
    const int DW = 7;
    /// <summary>
    /// The buffer as a short, the form every grid item method takes.
    /// </summary>
    const short P = (short)DataBuffer.Primary;
    static readonly DateTime Day = new DateTime(2024, 5, 6, 7, 8, 9);

    static DataTable Table()
    {
        var t = new DataTable("grid_t1");
        t.Columns.Add("id", typeof(int));
        t.Columns.Add("name", typeof(string));
        t.Columns.Add("price", typeof(decimal));
        t.Columns.Add("born", typeof(DateTime));
        t.Columns.Add("active", typeof(bool));
        // The key lets Rows.Find look rows up by id.
        t.PrimaryKey = new[] { t.Columns["id"] };
        t.Rows.Add(1, "ann", 12.5m, Day, true);
        t.Rows.Add(2, DBNull.Value, 3m, DBNull.Value, false);
        t.Rows.Add(3, "cy", DBNull.Value, Day.AddDays(1), true);
        // AcceptChanges leaves all three rows Unchanged, so later RowState checks see only what
        // the test itself changed.
        t.AcceptChanges();
        return t;
    }

    /// <summary>
    /// Grid columns follow the table's order; the boolean column is typed Number, so its values
    /// read back as 1.0 or 0.0. A smaller count keeps only the leading columns.
    /// </summary>
    static StandInGrid Grid(int columns = 5) => new StandInGrid(new[] {
        ("id", DWDataType.Long), ("name", DWDataType.String), ("price", DWDataType.Decimal),
        ("born", DWDataType.DateTime), ("active", DWDataType.Number) }.Take(columns).ToArray());

    /// <summary>
    /// Reads grid columns 1 to 5 of one row through the handler's own conversion to table types.
    /// </summary>
    static object[] GridRow(DataTableHandler h, int row) =>
        Enumerable.Range(1, 5).Select(c => h.GetItemValue(DW, row, (short)c, DataBuffer.Primary, false)).ToArray();

    static DataViewHandler Bound(DataTable t, StandInGrid grid, string sort)
    {
        // The sort is set before the handler exists, so Retrieve loads the rows in sorted order;
        // Bind must come before Retrieve, since Retrieve uses the table handler that Bind creates.
        t.DefaultView.Sort = sort;
        var h = new DataViewHandler(t.DefaultView, DW, grid);
        h.Bind();
        h.Retrieve();
        return h;
    }

    [Fact]
    public void Retrieve_FillsTheGridWithValuesNullsAndTypes()
    {
        var grid = Grid();
        var h = new DataTableHandler(Table(), DW, grid);
        h.Retrieve();
        Assert.Equal(3, grid.RowCount(DW));
        var culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE"); // decimal text stays invariant under a comma culture
        try
        {
            Assert.Equal(new object[] { 1, "ann", 12.5m, Day, 1.0 }, GridRow(h, 1));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
        // Null table values read back as null, and false as 0.0.
        Assert.Equal(new object[] { 2, null, 3m, null, 0.0 }, GridRow(h, 2));
        Assert.Equal(new object[] { 3, "cy", null, Day.AddDays(1), 1.0 }, GridRow(h, 3));
        // Column 0 asks for the status of the whole row; 0 means a freshly loaded row is not
        // modified.
        Assert.Equal(0, grid.GetItemStatus(DW, 1, 0, P));
        Assert.Equal("EndRetrieve", grid.Notices.Last());
    }

    [Fact]
    public void Update_WritesInsertedModifiedAndDeletedRowsBack()
    {
        var t = Table();
        DataRow two = t.Rows.Find(2);
        var grid = Grid();
        var h = new DataTableHandler(t, DW, grid);
        h.Retrieve();
        // Row 1 modified, row 2 deleted and two rows inserted give the 2 inserted, 1 modified and
        // 1 deleted of the EndUpdate notice, in the order NotifyEndUpdate takes them.
        grid.SetItemString(DW, 1, 2, P, "anna");
        grid.DeleteRow(DW, 2, P);
        int r = grid.InsertRow(DW, 0, P);
        // The id is set as a double because the grid holds Long columns as numbers; Update turns
        // it back into the table's int.
        grid.SetItemDouble(DW, r, 1, P, 4);
        grid.SetItemString(DW, r, 2, P, "dee");
        grid.SetItemDecimal(DW, r, 3, P, "7.25");
        grid.SetItemNull(DW, r, 4, P);
        // 0 in the Number column becomes false in the boolean column.
        grid.SetItemDouble(DW, r, 5, P, 0);
        grid.SetItemDouble(DW, grid.InsertRow(DW, 0, P), 1, P, 5); // the other items, a boolean too, stay null
        h.Update();
        Assert.Equal("EndUpdate 2 1 1", grid.Notices.Last());
        Assert.Equal("anna", t.Rows.Find(1)["name"]);
        Assert.Equal(DataRowState.Modified, t.Rows.Find(1).RowState);
        Assert.Equal(DataRowState.Deleted, two.RowState);
        Assert.Equal(new object[] { 4, "dee", 7.25m, DBNull.Value, false }, t.Rows.Find(4).ItemArray);
        Assert.Equal(new object[] { 5, DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value }, t.Rows.Find(5).ItemArray);
        // After Update the inserted row's status is back to 0, not modified.
        Assert.Equal(0, grid.GetItemStatus(DW, r, 0, P));
    }

    [Fact]
    public void TableChanges_ReachTheGrid_AndUpdateSendsNoneBack()
    {
        var t = Table();
        var grid = Grid();
        var h = new DataTableHandler(t, DW, grid);
        h.Retrieve();
        DataRow four = t.NewRow();
        four["id"] = 4;
        four["active"] = false;
        // These table-side changes reach the grid without another Retrieve: the added row becomes
        // grid row 3 and the deleted row leaves the grid.
        t.Rows.Add(four);
        DataRow one = t.Rows.Find(1);
        one["price"] = 13m;
        one["born"] = Day.AddDays(2);
        one["active"] = DBNull.Value;
        t.Rows.Find(2).Delete();
        Assert.Equal(3, grid.RowCount(DW));
        // Setting active to DBNull shows as null in the Number column.
        Assert.Equal(new object[] { 1, "ann", 13m, Day.AddDays(2), null }, GridRow(h, 1));
        Assert.Equal(new object[] { 4, null, null, null, 0.0 }, GridRow(h, 3));
        // Grid row 2 is now id 3 and grid row 3 is id 4, since id 2 left the grid.
        grid.SetItemString(DW, 2, 2, P, "cyd");
        t.Rows.Find(3)["born"] = Day;
        grid.DeleteRow(DW, 3, P);
        int r = grid.InsertRow(DW, 0, P);
        grid.SetItemDouble(DW, r, 1, P, 5);
        grid.SetItemDouble(DW, r, 5, P, 1);
        h.Update();
        // Only the grid's own edits are counted: one new row, one changed name, one deleted row,
        // while the table-side edit of born adds nothing.
        Assert.Equal("EndUpdate 1 1 1", grid.Notices.Last());
        Assert.Equal(3, grid.RowCount(DW));
        // Select leaves deleted rows out, so ids 1, 3 and 5 remain: id 2 was deleted in the table
        // and id 4 in the grid.
        Assert.Equal(new[] { 1, 3, 5 }, t.Select().Select(x => (int)x["id"]));
        Assert.Equal("cyd", t.Rows.Find(3)["name"]);
    }

    [Fact]
    public void BindAdoDataTable_EditReachesTheViewRowAndFocusChangeCommitsIt()
    {
        var t = Table();
        var grid = Grid();
        var h = Bound(t, grid, "id DESC");
        // With id descending, grid row 1 is view row 0, the row with id 3.
        Assert.Equal("3", grid.GetItemString(DW, 1, 1, P, false));
        grid.SetItemString(DW, 1, 2, P, "cyd");
        // OnItemValueChanged reads the grid's current value and writes it into view row 0 as a
        // pending edit.
        h.OnItemValueChanged(1, 2);
        grid.SetItemDouble(DW, 1, 5, P, 0);
        h.OnItemValueChanged(1, 5);
        DataRow three = t.Rows.Find(3);
        Assert.Equal("cyd", t.DefaultView[0]["name"]);
        // The view already shows the proposed name while the row stays Unchanged until the edit
        // ends.
        Assert.Equal(DataRowState.Unchanged, three.RowState);
        // Leaving grid row 1 ends the edit on view row 0: the row turns Modified and its proposed
        // version is gone.
        h.OnDataWindowRowFocusChanging(1, 2);
        Assert.Equal(DataRowState.Modified, three.RowState);
        Assert.Equal(new object[] { "cyd", false }, new[] { three["name"], three["active"] });
        Assert.False(three.HasVersion(DataRowVersion.Proposed));
    }

    [Fact]
    public void BindAdoDataTable_GridFollowsTheViewOnceAnEditReSortsIt()
    {
        var t = Table();
        var grid = Grid();
        // Sorted by price descending, grid rows hold ids 1, 2, 3 (12.5, 3, then the null price
        // last).
        var h = Bound(t, grid, "price DESC");
        // A price of 1 drops id 1 below id 2 once the edit is committed.
        grid.SetItemDecimal(DW, 1, 3, P, "1");
        h.OnItemValueChanged(1, 3);
        // The commit fires the view's ListChanged and the handler reloads the grid, now in the
        // order 2, 1, 3.
        h.OnDataWindowRowFocusChanging(1, 2);
        Assert.Equal(new[] { "2", "1", "3" }, new[] { 1, 2, 3 }.Select(r => grid.GetItemString(DW, r, 1, P, false)));
        grid.SetItemString(DW, 1, 2, P, "bo");
        // Grid row 1 now maps to view row 0, which is id 2, so the edit lands on that row.
        h.OnItemValueChanged(1, 2);
        Assert.Equal("bo", t.Rows.Find(2)["name"]);
    }

    [Fact]
    public void Update_WritesAValueIntoACellThatWasNull()
    {
        var t = Table();
        var grid = Grid();
        var h = new DataTableHandler(t, DW, grid);
        h.Retrieve();
        // Grid row 2's name and grid row 3's price were null; a value written into either must
        // reach the table.
        grid.SetItemString(DW, 2, 2, P, "bo");
        grid.SetItemDecimal(DW, 3, 3, P, "4.5");
        h.Update();
        Assert.Equal(new object[] { "bo", 4.5m }, new[] { t.Rows.Find(2)["name"], t.Rows.Find(3)["price"] });
    }

    [Fact]
    public void ColumnMismatch_IsReportedByTheHandlers()
    {
        // A four-column grid against the five-column table.
        var grid = Grid(4);
        // DataTableHandler checks the column counts in its constructor.
        var e = Assert.Throws<InvalidOperationException>(() => new DataTableHandler(Table(), DW, grid));
        Assert.Equal("The number of columns in the DataWindow and the DataTable do not match", e.Message);
        // DataViewHandler's constructor takes no reads; the check happens in Bind, when it creates
        // its table handler.
        Assert.Throws<InvalidOperationException>(() => new DataViewHandler(Table().DefaultView, DW, grid).Bind());
        // Neither failed check left a notice on the grid.
        Assert.Empty(grid.Notices);
    }
}
