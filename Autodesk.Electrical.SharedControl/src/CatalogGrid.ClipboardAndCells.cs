using Autodesk.Electrical.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Interaction logic for CatalogGrid.xaml
    /// </summary>
    public partial class CatalogGrid : Grid, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Clears or deletes the cells selected in GridView. A row whose container is fully
        /// selected is queued and deleted as a whole, and so is every touched row when isDeleteRow
        /// is true; any other selected cell has its DataTable value set to null. Returns true
        /// without changes when the view model is not in edit mode, and false while the current
        /// cell is being edited or when any exception is thrown.
        /// </summary>
        private bool delete(bool isDeleteRow = false)
        {
            try
            {
                if (!_catalog_view_model.EditMode)
                {
                    return true;
                }
                if (GetCell(this.GridView.CurrentCell).IsEditing)
                {
                    return false;
                }
                // When only clearing cells in category "W0", the EditStandard extended column
                // keeps its value; row deletion ignores this rule.
                bool isCableCategoryCellClear = isDeleteRow == false && "W0" == CurCategory;

                DataView view = this.GridView.ItemsSource as DataView;
                List<DataRowView> deleteList = new List<DataRowView>();
                int lastRowIndex = -1;
                DataRow lastDataRow = null;
                DataRowView lastDataRowView = null;

                // Cells in the new-item placeholder row and at display index 18 are never cleared
                // and never cause a row to be queued.
                foreach (DataGridCellInfo dataGridCellInfo in this.GridView.SelectedCells)
                {
                    if (dataGridCellInfo.Item != CollectionView.NewItemPlaceholder && dataGridCellInfo.Column.DisplayIndex != 18)
                    {
                        lastDataRowView = dataGridCellInfo.Item as DataRowView;
                        if (lastDataRowView != null)
                        {
                            lastDataRow = lastDataRowView.Row;
                            // lastRowIndex is the row's position in the DataTable, not in the
                            // grid, so it indexes Table.Rows directly even when the view is sorted
                            // or filtered.
                            lastRowIndex = view.Table.Rows.IndexOf(lastDataRow);
                            // A row already queued for deletion needs no more work, so its other
                            // selected cells are skipped.
                            if (deleteList.Contains(lastDataRowView))
                            {
                                continue;
                            }
                            DataGridCell cell = GetCell(dataGridCellInfo);
                            int row = this.GetRowIndex(cell);
                            // GetRow creates the container if the row is virtualized. IsSelected
                            // is true only when the whole grid row is selected, which turns a cell
                            // clear into a row delete.
                            if (this.GetRow(row).IsSelected || isDeleteRow)
                            {
                                deleteList.Add(lastDataRowView);
                            }
                            else
                            {
                                // The column's position in GridView.Columns is used directly as
                                // the DataTable column index below.
                                int column = this.GridView.Columns.IndexOf(dataGridCellInfo.Column);
                                if (column != 18)
                                {
                                    if (isCableCategoryCellClear && column == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditStandard))
                                    {
                                        continue;
                                    }
                                    DataView viewForGlblAttrs = lastDataRowView.DataView;
                                    // The bounds check keeps a column beyond the table, or a row
                                    // index past its end, from throwing and ending the whole
                                    // clear.
                                    if (column < viewForGlblAttrs.Table.Columns.Count && lastRowIndex < viewForGlblAttrs.Table.Rows.Count)
                                    {
                                        viewForGlblAttrs.Table.Rows[lastRowIndex][column] = null;
                                    }
                                }
                            }
                        }
                    }
                }

                // Rows are deleted only after the loop, so the selection and the table row indexes
                // read above do not shift while SelectedCells is still being enumerated.
                foreach (DataRowView item in deleteList)
                {
                    item.Delete();
                }
            }
            catch (System.Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies the selection to the clipboard as text, with cells separated by tabs, rows by
        /// "\r\n", and a closing "\r\n". If the first entry written is a whole row, the text starts
        /// with "\v", which Paste uses to recognize a row copy. The loop removes cells from the
        /// selection as it builds the text, and the selection is then rebuilt from the cells
        /// visited. Returns false while a cell is being edited, when the selection is not a
        /// rectangle, or on any exception.
        /// </summary>
        private bool copy(bool isCopyRow = false)
        {
            try
            {
                if (GetCell(this.GridView.CurrentCell).IsEditing)
                {
                    return false;
                }

                // checkValidCopy rejects a selection that is not a rectangle before anything
                // reaches the clipboard.
                if (!checkValidCopy())
                {
                    TaskDialogHost.Popup(IntPtr.Zero, string.Empty, TaskDialogHost.TaskDialogType.InvalidCopyCommand);
                    return false;
                }
                string raw_data = string.Empty;
                DataTable view_table = ((DataView)this.GridView.ItemsSource).Table;
                List<int> processedRows = new List<int>();
                int lastDataIndex = -1;
                DataGridRow lastDataRow = null;
                int colCount = 0;
                List<DataGridCellInfo> cells_untouched = new List<DataGridCellInfo>();
                DataGridCellInfo posCell = new DataGridCellInfo();
                // The first selected cell is kept so the view can scroll back to it if no cell is
                // recorded for reselection.
                if (this.GridView.SelectedCells.Count > 0)
                {
                    posCell = this.GridView.SelectedCells[0];
                }
                int selectedCellsCnt = 0;
                // Each pass takes the first remaining selected cell and removes at least that
                // cell, so the loop ends when the selection is empty. Example: whole rows with
                // visible values A1,A2 and B1,B2 give "\vA1\tA2\t\r\nB1\tB2\t\r\n", and a 2×2
                // block of single cells visited row by row gives "a\tb\r\nc\td\r\n".
                while (this.GridView.SelectedCells.Count > 0)
                {
                    DataGridCellInfo dataGridCellInfo = this.GridView.SelectedCells[0];
                    var rowData = dataGridCellInfo.Item as DataRowView;
                    // Items that are not a DataRowView, such as the new-item placeholder, are
                    // dropped from the selection and add no text.
                    if (rowData == null)
                    {
                        this.GridView.SelectedCells.Remove(dataGridCellInfo);
                        continue;
                    }
                    // dataIndex is the DataTable position used to read values, while row below is
                    // the position in GridView.Items used to find containers.
                    int dataIndex = view_table.Rows.IndexOf(rowData.Row);
                    DataGridCell cell = GetCell(dataGridCellInfo);

                    if (cell == null)
                    {
                        this.GridView.SelectedCells.Remove(dataGridCellInfo);
                        continue;
                    }
                    int row = this.GetRowIndex(cell);

                    this.GetRow(row);
                    if (!processedRows.Contains(row))
                    {
                        if (lastDataIndex != row)
                        {
                            lastDataRow = this.GetRow(row);
                        }
                        // The whole-row branch is taken for every row when isCopyRow is true, and
                        // otherwise only when the row container itself is selected.
                        if (isCopyRow || (lastDataRow != null && lastDataRow.IsSelected))
                        {
                            if (selectedCellsCnt > 0)
                            {
                                raw_data += "\r\n";
                            }
                            else
                            {
                                raw_data += "\v";
                            }
                            processedRows.Add(row);
                            // Every data column is walked, but only values of visible grid columns
                            // are written, each followed by a tab. All of the row's cells are
                            // removed from the selection so they are not processed again.
                            colCount = view_table.Rows[dataIndex].ItemArray.Count();
                            for (int i = 0; i < colCount; i++)
                            {
                                // Grid column i is paired with ItemArray[i], so grid columns and
                                // data columns are matched by position.
                                var rowCell = new DataGridCellInfo(this.GridView.Items[row], this.GridView.Columns[i]);
                                if (rowCell.Column.Visibility == Visibility.Visible)
                                {
                                    raw_data += view_table.Rows[dataIndex].ItemArray[i] + "\t";
                                    cells_untouched.Add(rowCell);
                                }
                                if (this.GridView.SelectedCells.Count > 0)
                                {
                                    this.GridView.SelectedCells.Remove(rowCell);
                                }
                            }
                        }
                        else if (!processedRows.Contains(row)) // Case Entire Row not selected
                        {
                            // Single-cell branch: the separator is "\r\n" when the grid row
                            // changed since the previous cell and a tab otherwise, and the value
                            // is read by the column's DisplayIndex. A hidden column adds no text
                            // but is still recorded for reselection.
                            if (dataGridCellInfo.Column.Visibility == Visibility.Visible)
                            {
                                if (selectedCellsCnt > 0)
                                {
                                    raw_data += row != lastDataIndex ? "\r\n" : "\t";
                                }
                                raw_data += rowData.Row[dataGridCellInfo.Column.DisplayIndex]?.ToString();
                            }
                            cells_untouched.Add(dataGridCellInfo);
                            this.GridView.SelectedCells.Remove(dataGridCellInfo);
                        }

                        // lastDataIndex holds the grid row of the previous cell for the separator
                        // choice, and selectedCellsCnt decides whether a separator or the "\v"
                        // marker comes first.
                        lastDataIndex = row;
                        selectedCellsCnt++;
                    }
                    else
                    {
                        this.GridView.SelectedCells.Remove(dataGridCellInfo);
                    }
                }

                if (!string.IsNullOrEmpty(raw_data))
                {
                    raw_data += "\r\n";
                }
                // Clearing first removes any other formats on the clipboard, so only the text set
                // here remains.
                Clipboard.Clear();
                Clipboard.SetText(raw_data);

                // The loop emptied SelectedCells, so the visited cells are selected again,
                // skipping duplicates. The first of them becomes the current cell and is scrolled
                // into view.
                if (cells_untouched.Count > 0)
                {
                    this.GridView.SelectedCells.Clear();
                    foreach (DataGridCellInfo cell in cells_untouched)
                    {
                        if (!this.GridView.SelectedCells.Contains(cell))
                        {
                            this.GridView.SelectedCells.Add(cell);
                        }
                    }

                    this.GridView.CurrentCell = this.GridView.SelectedCells[0];
                    this.GridView.ScrollIntoView(this.GridView.CurrentCell.Item, this.GridView.SelectedCells[0].Column);
                }
                else if (posCell.Item != null)
                {
                    this.GridView.ScrollIntoView(posCell.Item, posCell.Column);
                }
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks that the selected cells form a full rectangle in grid coordinates: the bounding
        /// box of row indexes and display indexes must hold exactly as many cells as are selected.
        /// Cells at display index 18 are left out of the box. Example: cells at (row 0, col 1), (0,
        /// 2) and (1, 1) give a 2×2 box of 4 cells against 3 selected, so the copy is refused.
        /// </summary>
        private bool checkValidCopy()
        {
            int min_col_idx = Int32.MaxValue, min_row_idx = Int32.MaxValue;
            int max_col_idx = -1, max_row_idx = -1;
            int last_row_idx = -1, last_col_idx = -1;
            foreach (DataGridCellInfo dataGridCellInfo in this.GridView.SelectedCells)
            {
                last_col_idx = dataGridCellInfo.Column.DisplayIndex;
                // GetCell may scroll the cell into view to create it; GetRowIndex then gives its
                // position in GridView.Items.
                last_row_idx = this.GetRowIndex(this.GetCell(dataGridCellInfo));
                if(last_col_idx != 18)
                {
                    min_col_idx = Math.Min(min_col_idx, last_col_idx);
                    min_row_idx = Math.Min(min_row_idx, last_row_idx);
                    max_col_idx = Math.Max(max_col_idx, last_col_idx);
                    max_row_idx = Math.Max(max_row_idx, last_row_idx);
                }
            }
            // Math.Abs and +1 turn the min and max extents into a row count and a column count.
            int rows = Math.Abs(max_row_idx - min_row_idx) + 1; 
            int cols = Math.Abs(max_col_idx - min_col_idx) + 1;

            if (rows * cols != this.GridView.SelectedCells.Count())
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Pastes clipboard text at the first selected cell, or as new rows when insertRow is true.
        /// It strips the closing "\r\n" and the leading "\v" row marker, parses the text into rows
        /// of cells, and measures the selection relative to its first cell. It then tiles the block
        /// over the selection, or expands a single row or column to fill it, and passes the result
        /// to pasteOperation. Returns true with no change when there is no text, or for an insert
        /// when the text is not a row copy. Returns false when nothing is selected, a cell is being
        /// edited, or an exception occurs.
        /// </summary>
        private bool Paste(bool insertRow = false)
        {
            try
            {
                if (this.GridView.SelectedCells.Count < 1)
                {
                    return false;
                }
                if (GetCell(this.GridView.CurrentCell).IsEditing)
                {
                    return false;
                }
                if (!Clipboard.ContainsText())
                {
                    return true;
                }
                string pasteStr = Clipboard.GetText(TextDataFormat.UnicodeText);
                // Only one closing "\r\n" is removed, matching the one copy appends; without this,
                // the split would yield an extra empty row.
                if (pasteStr.Length > 2 && pasteStr.Substring(pasteStr.Length - 2, 2) == "\r\n")
                {
                    pasteStr = pasteStr.Substring(0, pasteStr.Length - 2);
                }

                // Text without the "\v" marker came from a cell copy, so an insert stops here with
                // nothing written; for a normal paste the marker is simply removed.
                if (string.Compare(pasteStr.Substring(0, 1), "\v", StringComparison.Ordinal) != 0)
                {
                    if (insertRow)
                    {
                        return true;
                    }
                }
                else
                {
                    pasteStr = pasteStr.Substring(1);
                }

                List<string[]> rowsData = ParseClipboardData(pasteStr);

                if (rowsData == null)
                {
                    return true;
                }

                DataView view = this.GridView.ItemsSource as DataView;
                DataTable table = view.Table;

                // Inserted rows are always filled from column 0; otherwise the paste starts at the
                // first selected cell's display column.
                int firstCellColIndex = insertRow ? 0 : this.GridView.SelectedCells[0].Column.DisplayIndex; // Column of first selected Cell

                int firstCellRowIndex = this.GetRowIndex(this.GetCell(this.GridView.SelectedCells[0])); // Cell row
                int gridRowIndex = -1; /// Iterator index on grid row

                int rowsToPasteCnt = rowsData.Count();
                int colsToPasteCnt = rowsData[0].Count();
                int maxItemColIdx = -1;
                int maxItemRowIdx = -1;
                bool containsExtendedCol = false;
                bool fitDimensions = false;
                // gridRowIndex is where row-by-row pasting starts: the first selected row, the row
                // after it for an insert, or view.Count (one past the last row) when the new-item
                // placeholder is selected.
                if (this.GridView.SelectedCells[0].Item != CollectionView.NewItemPlaceholder)
                {
                    DataRow dataRow = ((DataRowView)this.GridView.SelectedCells[0].Item).Row;
                    // A selected row that is no longer in the DataTable stops the paste.
                    if (table.Rows.IndexOf(dataRow) < 0)
                    {
                        return false;
                    }
                    DataGridCell cell = this.GetCell(this.GridView.SelectedCells[0]);
                    gridRowIndex = this.GetRowIndex(cell);
                    if (insertRow)
                    {
                        gridRowIndex++;
                    }
                }
                else
                {
                    gridRowIndex = view.Count;
                }

                // The loop iterates a copy because cells at display index 18 are removed from the
                // live selection here, so pasteOperation never sees them. For every other cell it
                // records the largest column and row distance from the first selected cell.
                foreach (DataGridCellInfo cell in this.GridView.SelectedCells.ToList())
                {
                    if (cell.Column.DisplayIndex == 18)
                    {
                        containsExtendedCol = true;
                        this.GridView.SelectedCells.Remove(cell);
                        continue;
                    }
                    // A cell whose row index can't be resolved (-1) is treated as row 0.
                    int cellRow = this.GetRowIndex(this.GetCell(cell)) < 0 ? 0 : this.GetRowIndex(this.GetCell(cell));
                    int cellCol = Math.Abs(firstCellColIndex - cell.Column.DisplayIndex);
                    int cellRowDiff = Math.Abs(firstCellRowIndex - cellRow);

                    maxItemColIdx = maxItemColIdx < cellCol ? cellCol : maxItemColIdx;
                    maxItemRowIdx = maxItemRowIdx < cellRowDiff ? cellRowDiff : maxItemRowIdx;
                }
                // When column 18 was selected, the column span is reduced by one so the gap it
                // leaves is not counted as a target.
                if (containsExtendedCol) // Count Extended Column on Paste.
                {
                    maxItemColIdx--;
                }
                // Distances become counts. Example: with the first cell at row 3, column 2 and a
                // selection reaching row 4, column 5, the maximum distances 1 and 3 become 2 rows
                // and 4 columns.
                maxItemColIdx = maxItemColIdx + 1;
                maxItemRowIdx = maxItemRowIdx + 1;
                // When the selection is an exact multiple of the clipboard block, the counts
                // become repeat factors. Example: a 1×2 block over a 2×4 selection gives 2 row
                // repeats and 2 column repeats, filling 8 cells.
                if (maxItemRowIdx % rowsToPasteCnt == 0 && maxItemColIdx % colsToPasteCnt == 0) // Check if each Row Col selected is a multiplier of pasteStr
                {
                    fitDimensions = true;
                    maxItemColIdx = maxItemColIdx / colsToPasteCnt;
                    maxItemRowIdx = maxItemRowIdx / rowsToPasteCnt;
                }
                else
                {
                    // A single clipboard column pasted over one selected row that spans several
                    // columns: each clipboard row is widened by copying its one value into every
                    // selected column.
                    if (colsToPasteCnt == 1 && maxItemRowIdx == 1 && maxItemColIdx != 1) // Expand Column Wise
                    {
                        for (int i = 0; i < rowsData.Count(); i++)
                        {
                            string[] cols = new string[maxItemColIdx];
                            for (int j = 0; j < cols.Count(); j++)
                            {
                                cols[j] = rowsData[i][0];
                            }
                            rowsData.RemoveAt(i);
                            rowsData.Insert(i, cols);
                        }
                    }
                    else if (rowsToPasteCnt == 1 && maxItemColIdx == 1 && maxItemRowIdx != 1) // Expand Row wise
                    {
                        // A single clipboard row over one selected column that spans several rows
                        // is copied until there is one clipboard row per selected row.
                        for (int i = 0; i < maxItemRowIdx - 1; i++)
                        {
                            rowsData.Add(rowsData[0]);
                        }
                    }
                }
                // Where the block does not fit, the counts passed on are the selection extents,
                // not repeat factors; pasteOperation uses them only when fitDimensions is true.
                return pasteOperation(insertRow, rowsData, gridRowIndex, fitDimensions, maxItemRowIdx, maxItemColIdx);
            }
            catch (System.Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes parsed clipboard rows into the DataTable behind GridView. When the block fits the
        /// selection and rows are not being inserted, values are tiled into a flat array and
        /// assigned to the selected cells one by one. Otherwise rows are written in sequence from
        /// gridRowIndex, adding table rows as needed. Each target cell is checked with
        /// isCellAbleToBePasted, and empty strings are written as null. Returns false on the first
        /// exception, leaving earlier writes in place.
        /// </summary>
        private bool pasteOperation(bool insertRow, List<string[]> rowsData, int gridRowIndex, bool fitDimensions, int repeatRowsCnt, int repeatColsCnt)
        {
            DataView view = this.GridView.ItemsSource as DataView;
            DataTable table = view.Table;

            int firstCellColIndex = insertRow ? 0 : this.GridView.SelectedCells[0].Column.DisplayIndex; // Column of first selected Cell

            List<DataGridCellInfo> CellsIdxToBeSelected = new List<DataGridCellInfo>();
            bool newRowAppended = false;
            if (fitDimensions && !insertRow)
            {
                // Run Each Cell individually.
                string[] pasteCells = new string[GridView.SelectedCells.Count()];
                // pasteCells is filled one row repeat at a time, with each clipboard row repeated
                // across the column repeats. For [[a,b]] with 2 row and 2 column repeats, the
                // order is a,b,a,b,a,b,a,b. Values are then matched to SelectedCells by position,
                // so the result follows the order in which the selection is enumerated.
                int idx = 0;
                for (int r = 0; r < repeatRowsCnt; r++)
                {
                    foreach (string[] row in rowsData)
                    {
                        for (int c = 0; c < repeatColsCnt; c++)
                        {
                            foreach (string cell in row)
                            {
                                pasteCells[idx++] = cell;
                            }
                        }
                    }
                }

                for (int i = 0; i < pasteCells.Count(); i++)
                {
                    try
                    {
                        DataGridCellInfo currentCell = GridView.SelectedCells[i];
                        var cellRowIdx = this.GetRowIndex(this.GetCell(currentCell));
                        if (newRowAppended)
                        {
                            cellRowIdx--; // Correct GridRow IDX
                        }
                        // The grid row index is mapped through the view to a DataTable index; for
                        // a row beyond the view, a new table row is inserted at that index.
                        int dataRowIdx = cellRowIdx < view.Count ? table.Rows.IndexOf(view[cellRowIdx].Row) : -1;
                        if (cellRowIdx >= view.Count)
                        {
                            DataRow newRow = table.NewRow();
                            table.Rows.InsertAt(newRow, cellRowIdx);
                            newRowAppended = true;
                            dataRowIdx = table.Rows.IndexOf(newRow);
                        }

                        // The cell's display index is also used as the DataTable column index.
                        if (isCellAbleToBePasted(currentCell, dataRowIdx, currentCell.Column.DisplayIndex, insertRow, false, firstCellColIndex, table))
                        {
                            table.Rows[dataRowIdx][currentCell.Column.DisplayIndex] = pasteCells[i] == string.Empty ? null : (object)pasteCells[i];
                            CellsIdxToBeSelected.Add(currentCell);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        return false;
                    }
                }
            }
            else
            {
                DataRowView rowData = null;
                int dataIndex = -1;
                foreach (string[] row in rowsData)
                {
                    // An existing view row is overwritten when this is not an insert and the view
                    // still has rows there. Otherwise a new table row is inserted at position
                    // view.Count, and gridRowIndex moves to that position.
                    if (gridRowIndex < view.Count && !insertRow)
                    {
                        rowData = view[gridRowIndex];
                        dataIndex = table.Rows.IndexOf(rowData.Row);
                    }
                    else
                    {
                        dataIndex = gridRowIndex = view.Count;
                        DataRow newRow = table.NewRow();
                        table.Rows.InsertAt(newRow, dataIndex);
                        rowData = view[gridRowIndex];
                    }

                    // This is decided per clipboard row: it is true when the row has one value for
                    // every visible grid column, which lets columns 7 and 8 both be pasted.
                    bool wholeRowSelected = isWholeRowSelected(row, gridRowIndex, this.GridView);
                    int colOffset = 0;
                    int actIdx = 0;
                    int colIdx = 0;
                    DataGridCellInfo currentCell = new DataGridCellInfo();
                    // Columns are walked from firstCellColIndex, and a clipboard value is used up
                    // only on a visible column, so hidden columns are skipped just as copy skipped
                    // them. Walking stops when the values run out or the table has no more
                    // columns.
                    while (actIdx < row.Length && firstCellColIndex + colOffset < table.Columns.Count)
                    {
                        string value = row[actIdx];
                        try
                        {
                            colIdx = firstCellColIndex + colOffset;
                            // currentCell pairs the grid item with the grid column at the same
                            // index as the table column being written.
                            currentCell = new DataGridCellInfo(this.GridView.Items[gridRowIndex], this.GridView.Columns[colIdx]);
                            if (isCellAbleToBePasted(currentCell, dataIndex, colIdx, insertRow, wholeRowSelected, firstCellColIndex, table))
                            {
                                table.Rows[dataIndex][colIdx] = value == string.Empty ? null : (object)value;
                                CellsIdxToBeSelected.Add(currentCell);
                            }
                        }
                        catch (System.Exception ex)
                        {
                            return false;
                        }
                        colOffset++;
                        if (currentCell.Column.Visibility == Visibility.Visible)
                        {
                            actIdx++;
                        }
                    }
                    gridRowIndex++;
                }

                // The selection is replaced by the cells that were written, skipping duplicates.
                if (CellsIdxToBeSelected.Count > 0)
                {
                    this.GridView.SelectedCells.Clear();
                    foreach (DataGridCellInfo cell in CellsIdxToBeSelected)
                    {
                        if (!this.GridView.SelectedCells.Contains(cell))
                        {
                            this.GridView.SelectedCells.Add(cell);
                        }
                    }
                }
            }

            // SelectedCells[0] comes from either the rebuilt selection or, in the tiled branch,
            // the original one. That cell becomes current and is scrolled into view.
            this.GridView.CurrentCell = this.GridView.SelectedCells[0];
            // Scroll to focused Cell
            this.GridView.ScrollIntoView(this.GridView.CurrentCell.Item, this.GridView.SelectedCells[0].Column);
            return true;
        }

        /// <summary>
        /// The result depends only on widths: it is true when the clipboard row has exactly as many
        /// values as GridView has visible columns. Example: 12 visible columns and a row of 12
        /// values give true. The item at gridRowIndex must exist in Items, because it is used to
        /// build each DataGridCellInfo.
        /// </summary>
        private bool isWholeRowSelected(string[] rowData, int gridRowIndex, DataGrid GridView)
        {
            // Count Visible Cells in Row
            int visCellCount = 0;
            for (int i = 0; i < GridView.Columns.Count; i++)
            {
                var cell = new DataGridCellInfo(GridView.Items[gridRowIndex], GridView.Columns[i]);
                if (cell.Column.Visibility == Visibility.Visible)
                {
                    visCellCount++;
                }
            }

            return visCellCount == rowData.Length;
        }

        /// <summary>
        /// Decides whether a paste may write one cell. Hidden columns are refused except display
        /// indexes 7 and 8, inserts accept every remaining cell, and in category "W0" the
        /// EditStandard column is refused. Columns 7 and 8 act as a pair: both are accepted when a
        /// full row is pasted from column 0; otherwise a value is written only while the opposite
        /// column of that data row is empty.
        /// </summary>
        private bool isCellAbleToBePasted(DataGridCellInfo cellInfo, int dataRowIndex, int columnIndex, bool insertRow, bool wholeRowSelected, int startColumnIdx, DataTable editTable)
        {
            if (cellInfo.Column.Visibility != Visibility.Visible && columnIndex != 7 && columnIndex != 8)
            {
                return false;
            }
            if (insertRow)
            {
                return true;
            }
            if ("W0" == CurCategory &&
                            columnIndex == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditStandard))
            {
                return false;
            }
            if (columnIndex == 7 || columnIndex == 8)
            {
                if (wholeRowSelected && startColumnIdx == 0)
                {
                    return true;
                }
                int oppositeColumn;
                if (columnIndex == 7)
                {
                    oppositeColumn = 8;
                }
                else
                {
                    oppositeColumn = 7;
                }
                // ToString turns DBNull into an empty string, so a null or an empty opposite value
                // both allow the paste. Example: pasting into column 7 is refused when column 8 of
                // the same row holds any text.
                if (!string.IsNullOrEmpty(editTable.Rows[dataRowIndex][oppositeColumn].ToString()))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Splits clipboard text into rows at each "\r\n", then each row into cells with
        /// ParseTextFormat. String.Split always returns at least one element, so an empty string
        /// gives one row with one empty cell. Rows can differ in length; Paste takes the width from
        /// the first row.
        /// </summary>
        public static List<string[]> ParseClipboardData(string rawDataStr)
        {
            List<string[]> ret = null;
            string[] rowData = rawDataStr.Split(new string[] { "\r\n" }, StringSplitOptions.None);
            if (rowData != null && rowData.Length > 0)
            {
                ret = new List<string[]>();
                foreach (string row in rowData)
                {
                    ret.Add(ParseTextFormat(row));
                }
            }
            return ret;
        }

        /// <summary>
        /// Splits one line at tab characters. row always equals i at the start of each step, so
        /// each field is value[col..i). A final tab produces no empty last field: "A1\tA2\t" gives
        /// ["A1","A2"], which drops the tab copy writes after every whole-row value, while "a\t\tb"
        /// gives ["a","","b"]. An empty line gives [""].
        /// </summary>
        public static string[] ParseTextFormat(string value)
        {
            List<string> retValue = new List<string>();
            char sepTab = '\t';
            int col = 0;
            int row = 0;
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == sepTab)
                {
                    retValue.Add(value.Substring(col, row - col));
                    col = row + 1;
                    row = col;
                }
                else
                {
                    if (i + 1 == value.Length)
                    {
                        retValue.Add(value.Substring(col));
                        break;
                    }
                    row++;
                }
            }
            if (retValue.Count == 0)
            {
                retValue.Add("");
            }
            return retValue.ToArray();
        }

        /// <summary>
        /// Returns the DataGridCell at a grid row and column position, or null when no row
        /// container can be obtained. A virtualized cell has no container, so the column is
        /// scrolled into view and the lookup is tried once more.
        /// </summary>
        public DataGridCell GetCell(int columnIndex, int rowIndex)
        {
            var row = this.GetRow(rowIndex);
            if (row != null)
            {
                var presenter = Util.FindVisualChild<DataGridCellsPresenter>(row); // Get Cells presenter child in row

                DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex); // Get cell at column position.
                if (cell == null)
                {
                    GridView.ScrollIntoView(row, GridView.Columns[columnIndex]);
                    cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
                }
                return cell;
            }
            return null;
        }

        /// <summary>
        /// Finds a DataGridCellInfo's cell by taking the Parent of the column's generated content,
        /// scrolling once to create that content if needed. Returns null for an invalid info or
        /// when the content is still missing.
        /// </summary>
        public DataGridCell GetCell(DataGridCellInfo dataGridCellInfo)
        {
            if (!dataGridCellInfo.IsValid)
            {
                return null;
            }
            var contentPresenter = (FrameworkElement)dataGridCellInfo.Column.GetCellContent(dataGridCellInfo.Item); // Get Cell content

            if (contentPresenter == null)
            {
                GridView.ScrollIntoView(dataGridCellInfo.Item, dataGridCellInfo.Column);
                contentPresenter = (FrameworkElement)dataGridCellInfo.Column.GetCellContent(dataGridCellInfo.Item);
            }
            if (contentPresenter != null)
            {
                return (DataGridCell)contentPresenter.Parent;
            }
            return null;
        }

        /// <summary>
        /// Refreshes _selected_RowInfo from the selected item: it is set through GetRowInfo when
        /// the item is a DataRowView and is left null otherwise.
        /// </summary>
        public void getSelectedRowInfo()
        {
            _selected_RowInfo = null;
            DataRowView rowView = this.GridView.SelectedItem as DataRowView;

            if (rowView != null)
            {
                _selected_RowInfo = this.GetRowInfo(rowView);
            }
        }

        /// <summary>
        /// Returns the position of the cell's data item in the owning DataGrid's Items, which
        /// follows view order, or -1 for a null cell or an item not found. The item is read from
        /// the non-public RowDataItem property by reflection. Callers convert this index to a
        /// DataTable index through the view before writing.
        /// </summary>
        public int GetRowIndex(DataGridCell dataGridCell)
        {
            if (dataGridCell == null)
            {
                return -1;
            }

            var propInfo = dataGridCell.GetType().GetProperty("RowDataItem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

            var datagrid = GetDataGridFromChild(dataGridCell);

            return datagrid.Items.IndexOf(propInfo.GetValue(dataGridCell, null));
        }

        /// <summary>
        /// Returns the row container at a GridView.Items position. A null container means the row
        /// has not been generated, so layout is updated and the item scrolled into view before one
        /// retry. The result can still be null, and an out-of-range index throws at the retry.
        /// </summary>
        public DataGridRow GetRow(int rowIndex)
        {
            var row = (DataGridRow)this.GridView.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            if (row == null) // Null when not already loaded.
            {
                this.GridView.UpdateLayout();
                GridView.ScrollIntoView(GridView.Items[rowIndex]);
                row = (DataGridRow)this.GridView.ItemContainerGenerator.ContainerFromIndex(rowIndex);
            }
            return row;
        }

        /// <summary>
        /// Walks up the visual tree until the parent is a DataGrid, and throws
        /// NullReferenceException on reaching the root without finding one.
        /// </summary>
        public DataGrid GetDataGridFromChild(DependencyObject dataGridPart)
        {
            if (VisualTreeHelper.GetParent(dataGridPart) == null)
            {
                throw new NullReferenceException("Control is null.");
            }

            if (VisualTreeHelper.GetParent(dataGridPart) is DataGrid)
            {
                return (DataGrid)VisualTreeHelper.GetParent(dataGridPart);
            }

            return this.GetDataGridFromChild(VisualTreeHelper.GetParent(dataGridPart));
        }

        /// <summary>
        /// Builds a read-only display template with a TextBlock bound to the column name; the
        /// doubled braces in the format string become single braces in the XAML.
        /// </summary>
        private DataTemplate GetCellDataTemplate(string colName, int colIdx)
        {
            String templateXaml = String.Format("<DataTemplate><TextBlock Text='{{Binding {0}}}'/></DataTemplate>", colName);
            DataTemplate cellDataTemplate = null;
            if (!String.IsNullOrEmpty(templateXaml))
            {
                cellDataTemplate = LoadDataTemplate(templateXaml);
            }

            return cellDataTemplate;
        }

        /// <summary>
        /// Chooses the edit template for a column. Columns 16, 17 and the listed extended
        /// attributes get a DockPanel with a 20-wide "..." button named AdvancedEdit on the right,
        /// next to a read-only TextBlock for EditStandard in category "W0" and a TextBox otherwise.
        /// Columns 7 and 8 get combo boxes, and all other columns get a plain TextBox. TextBoxes
        /// update the source on LostFocus and show null as an empty string.
        /// </summary>
        private DataTemplate GetEditCellDataTemplate(string colName, int colIdx, string counterPartName = null)
        {
            DataTemplate cellDataTemplate = null;
            String templateXaml = null;
            String cellEditDataTemplateStr = null;
            // Branches are tested in order, so a column matching this list never reaches the
            // combo-box case for 7 or 8.
            if (colIdx == 16 || colIdx == 17 ||
                colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.AttribColCoilPin1) ||
                colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.AttribColPinSeq1) ||
                colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.AttribColCoilPin2) ||
                colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.AttribColPinSeq2) ||
                colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditStandard) ||
                colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.CondSize) ||
                colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditMaxAtAmbient) ||
                colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditMaxFuseOverLoad) ||
                colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditHalf) ||
                colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditInternalJumpers))
            {
                if (this._catalog_view_model.GenConfig.CurrentCategory == "W0" &&
                colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditStandard))
                {
                    templateXaml = "<DataTemplate><DockPanel HorizontalAlignment='Stretch'><Button x:Name='AdvancedEdit' DockPanel.Dock='Right' Width='20'>...</Button><TextBlock Text='{{Binding {0}}}'/></DockPanel></DataTemplate>";
                }
                else
                {
                    templateXaml = "<DataTemplate><DockPanel HorizontalAlignment='Stretch'><Button x:Name='AdvancedEdit' DockPanel.Dock='Right' Width='20'>...</Button><TextBox BorderBrush='{{x:Null}}' BorderThickness='0' Margin='0,0,0,0' Text='{{Binding {0}, UpdateSourceTrigger=LostFocus, TargetNullValue={{x:Static sys:String.Empty}}}}'/></DockPanel></DataTemplate>";
                }
                // string.Format inserts the column name and turns the doubled braces into single
                // ones, giving markup such as Text='{Binding Name, ...}'.
                cellEditDataTemplateStr = string.Format(templateXaml, colName);
            }
            else if (colIdx == 7 || colIdx == 8)
            {
                // Column 7 takes its items from kAssemblyCode and column 8 from kAssemblyList; the
                // combo template is returned directly, without XAML parsing.
                String source = kAssemblyCode;
                if (colIdx == 7)
                {
                    source = kAssemblyCode;
                }
                else if (colIdx == 8)
                {
                    source = kAssemblyList;
                }
                cellDataTemplate = createComboBoxDataTemplate(colName, counterPartName, source);
                return cellDataTemplate;
            }
            else
            {
                templateXaml = "<DataTemplate><TextBox BorderBrush='{{x:Null}}' BorderThickness='0' Margin='0,0,0,0' Text='{{Binding {0}, UpdateSourceTrigger=LostFocus, TargetNullValue={{x:Static sys:String.Empty}}}}'/></DataTemplate>";
                cellEditDataTemplateStr = string.Format(templateXaml, colName);
            }
            if (!String.IsNullOrEmpty(cellEditDataTemplateStr))
            {
                cellDataTemplate = LoadDataTemplate(cellEditDataTemplateStr);
            }

            return cellDataTemplate;
        }

        /// <summary>
        /// Builds an editable combo box with text search in code. Its Text is bound two-way to
        /// colName with null shown as empty, and IsEnabled is bound to counterPartName through
        /// ReverseStringToBooleanConverter, so whether it can be edited follows the paired column's
        /// value.
        /// </summary>
        private DataTemplate createComboBoxDataTemplate(string colName, string counterPartName, string source)
        {
            DataTemplate template = new DataTemplate();

            FrameworkElementFactory comboBox = new FrameworkElementFactory(typeof(ComboBox));
            comboBox.SetValue(ComboBox.BorderBrushProperty, null);
            comboBox.SetValue(ComboBox.MarginProperty, new Thickness(0, 0, 0, 0));
            comboBox.SetValue(ComboBox.IsTextSearchEnabledProperty, true);
            comboBox.SetValue(ComboBox.IsEditableProperty, true);

            Binding textBinding = new Binding(colName);
            textBinding.Mode = BindingMode.TwoWay;
            textBinding.TargetNullValue = string.Empty;
            comboBox.SetBinding(ComboBox.TextProperty, textBinding);

            Binding isEnabledBinding = new Binding(counterPartName);
            isEnabledBinding.Converter = new ReverseStringToBooleanConverter();
            comboBox.SetBinding(ComboBox.IsEnabledProperty, isEnabledBinding);

            // Items come from the control's Resources: kAssemblyList when source matches it
            // exactly (ordinal), and the kAssemblyCode resource for any other value.
            if (String.Compare(source, kAssemblyList, StringComparison.Ordinal) == 0)
            {
                comboBox.SetValue(ComboBox.ItemsSourceProperty, Resources[kAssemblyList]);
            }
            else
            {
                comboBox.SetValue(ComboBox.ItemsSourceProperty, Resources[kAssemblyCode]);
            }

            template.VisualTree = comboBox;
            return template;
        }

        /// <summary>
        /// Parses a XAML string into a DataTemplate. The text is encoded as UTF-16 and parsed with
        /// the WPF presentation namespace as the default, plus x for XAML keywords and sys for
        /// System in mscorlib, which the x:Static sys:String.Empty in the edit templates needs.
        /// Malformed markup makes XamlReader.Load throw.
        /// </summary>
        private DataTemplate LoadDataTemplate(String templateXaml)
        {
            MemoryStream readerStream = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(templateXaml));

            ParserContext context = new ParserContext();
            context.XmlnsDictionary.Add("", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
            context.XmlnsDictionary.Add("x", "http://schemas.microsoft.com/winfx/2006/xaml");
            context.XmlnsDictionary.Add("sys", "clr-namespace:System;assembly=mscorlib");

            DataTemplate dataTemplate = (DataTemplate)XamlReader.Load(readerStream, context);
            return dataTemplate;
        }

        /// <summary>
        /// Maps a column to a routed command name and looks that name up in Resources. The columns
        /// handled are the same ones that get the "..." button in GetEditCellDataTemplate. Branches
        /// are tested in order, so the first matching index wins. EditStandard maps to
        /// DoEditTerminalCommand in category "TRMS" and to DoEditConductorListCommand otherwise.
        /// Returns null when no branch matches or the resource is not a RoutedCommand.
        /// </summary>
        private RoutedCommand GetCommand(int colIdx)
        {
            String command = "";
            if (colIdx == 16 || colIdx == 17)
            {
                command = "DoEditSymbolCommand";
            }
            else if (colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.AttribColPinSeq1) ||
                     colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.AttribColPinSeq2))
            {
                command = "DoEditPinListCommand";
            }
            else if (colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditStandard))
            {
                if ("TRMS" == CurCategory)
                    command = "DoEditTerminalCommand";
                else
                    command = "DoEditConductorListCommand";
            }
            else if (colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.CondSize) || 
                     colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditMaxAtAmbient) ||
                     colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditMaxFuseOverLoad) ||
                     colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditHalf))
            {
                command = "DoEditTerminalCommand";
            }
            else if (colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.AttribColCoilPin1) ||
                     colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.AttribColCoilPin2))
            {
                command = "DoEditCoilPinCommand";
            }
            else if (colIdx == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.EditInternalJumpers))
            {
                command = "DoEditInternalJumpersCommand";
            }

            if (!String.IsNullOrEmpty(command))
            {
                return Resources[command] as RoutedCommand;
            }
            return null;
        }
    }
}
