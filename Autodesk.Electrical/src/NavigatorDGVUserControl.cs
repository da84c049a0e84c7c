using System;
using System.Windows.Forms;
using System.Data;
using System.Drawing;
using System.ComponentModel;

namespace Autodesk.Electrical
{
    /// <summary>
    /// Common DataGridView with Navigator and buttons.
    /// Use it if you need an editable table with the following requirements:
    /// 1. Shows data and allows to modify them
    /// 2. Allows to add rows
    /// 3. Allows to remove rows
    /// 4. Allows to add columns
    /// 5. Allows to remove columns
    /// </summary>
    public class NavigatorDGVUserControl : UserControl
    {
        int m_DGVhorizontalScrollingOffset;
        BindingSource m_bindingSource;
        HScrollBar m_hScrollBar;
        bool modified;
        bool ascending;
        bool useDefaultRowMenu;
        bool useDefaultColumnMenu;
        string tableName;

        string[] clipboardDelimiter;

        /// <summary>
        /// Event Handler for after editing a column name
        /// </summary>
        public event AfterEditColumnNameEventHandler AfterEditColumnName;
        /// <summary>
        /// Event Handler for when a user is deleting a column
        /// </summary>
        public event UserDeletingColumnEventHandler UserDeletingColumn;
        /// <summary>
        /// Event Handler when a user is adding a column to a datatable
        /// </summary>
        public event EventHandler UserAddingColumn;
        /// <summary>
        /// Event Handler for when a user is copying a column in a datatable
        /// </summary>
        public event UserCopyingColumnEventHandler UserCopyingColumn;

        /// <summary>
        /// Constructor
        /// </summary>
        public NavigatorDGVUserControl()
        {
            // The binding source exists before InitializeComponent so SetDataSource can hand the
            // same instance to both the navigator and the grid.
            m_bindingSource = new BindingSource();
            InitializeComponent();
            // initVar must run after InitializeComponent because it touches
            // pasteToolStripMenuItem2, which InitializeComponent creates.
            initVar();
        }

        /// <summary>
        /// Initialize variables used throughout the class
        /// </summary>
        private void initVar()
        {
            modified = false;
            ascending = true;
            useDefaultColumnMenu = true;
            useDefaultRowMenu = true;
            pasteToolStripMenuItem2.Enabled = false;
            // An array is kept because String.Split only takes a multi-character separator through
            // the string[] overload.
            clipboardDelimiter = new string[1];
            clipboardDelimiter[0] = "::";
        }

        /// <summary>
        /// When setting this to true it sets a flag indiciating that the DGV has a table
        /// that was modified by the user
        /// </summary>
        public bool Modified
        {
            get
            {
                return modified;
            }
            set
            {
                modified = value;
            }
        }

        /// <summary>
        /// Gets/Sets a flag to indicate wether to use the default
        /// column menu options located in the columnMenu
        /// </summary>
        public bool UseDefaultColumnMenu
        {
            get
            {
                return useDefaultColumnMenu;
            }
            set
            {
                useDefaultColumnMenu = value;
            }
        }

        /// <summary>
        /// Gets/Sets a flag to indicate wether to use the default
        /// row menu options located in the rowMenu
        /// </summary>
        public bool UseDefaultRowMenu
        {
            get
            {
                return useDefaultRowMenu;
            }
            set
            {
                useDefaultRowMenu = value;
            }
        }

        /// <summary>
        /// Gets the DataGridView object
        /// </summary>
        public DataGridView DGV
        {
            get
            {
                return dataGridView;
            }
        }

        /// <summary>
        /// The name of the table bound to the DataGridView
        /// used for copy/pasting between DGVs only.
        /// Set after the SetDataSource method has been called
        /// </summary>
        public string TableName
        {
            get
            {
                return tableName;
            }
        }

        /// <summary>
        /// Sets the source of the table
        /// </summary>
        /// <param name="table">the source datatable the DataGridView will display</param>
        public void SetDataSource(DataTable table)
        {
            // Mono's grid fails to rebind, and to remove a column while binding, once its new-row
            // placeholder is there, so that row comes back only after binding. It also keeps its
            // columns while its source stays the same, so a null table unbinds it.
            bool addRows = dataGridView.AllowUserToAddRows;
            dataGridView.AllowUserToAddRows = false;
            m_bindingSource.DataSource = table;
            // Navigator and grid share one BindingSource, so the navigator position and the grid's
            // current row follow each other.
            bindingNavigator.BindingSource = m_bindingSource;
            dataGridView.DataSource = table == null ? null : m_bindingSource;
            dataGridView.AllowUserToAddRows = addRows;
            // A null table leaves TableName at its previous value.
            if (table != null)
            {
                tableName = table.TableName;
            }

            // New columns change the total width, so the outer scroll bar range is recomputed
            // after binding.
            ReSetHorizontalScrollBar();
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            Autodesk.Windows.Forms.ContainerExtensions.OnScaleControl(this, factor);

            // The factor is rounded up to a whole number, so 1.25 or 1.5 doubles the height (17
            // becomes 34), while 1.0 or any factor below 1 leaves it unchanged.
            hScrollBar.Height = (int)(hScrollBar.Height * Math.Ceiling(factor.Height));
        }

        private void hScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            m_hScrollBar = GetHScrollbarDGV();
            if (m_hScrollBar != null)
            {
                // The grid's own horizontal bar is kept in step with the outer bar, whose value is
                // also written to HorizontalScrollingOffset.
                m_hScrollBar.Value = e.NewValue;
                //do not change the horizontal scroll bar offset,  
                //if the dgv have nothing out of the presentation zone  
                if (hScrollBar.Maximum != 0)
                {
                    m_DGVhorizontalScrollingOffset = e.NewValue;
                    dataGridView.HorizontalScrollingOffset = m_DGVhorizontalScrollingOffset;
                }
            }
        }

        /// <summary>
        /// Find and return the vertical scroll bar of the datagridview control
        /// In some cases we need this VScrollBar to adjust the position of the
        /// horizontal scrollbar.
        /// </summary>
        /// <returns></returns>
        private VScrollBar GetVScrollbarDGV()
        {
            foreach (Control child in dataGridView.Controls)
            {
                if (child is VScrollBar && child.Visible)
                {
                    return child as VScrollBar;
                }
            }
            return null;
        }

        /// <summary>
        /// Unlike GetVScrollbarDGV this returns the bar even when it is hidden, because the grid's
        /// own horizontal bar is driven from the outer one.
        /// </summary>
        private HScrollBar GetHScrollbarDGV()
        {
            foreach (Control child in dataGridView.Controls)
            {
                if (child is HScrollBar)
                {
                    return child as HScrollBar;
                }
            }
            return null;
        }

        /// <summary>
        /// Only visible columns count, plus the row header, so the total matches what the grid
        /// actually paints.
        /// </summary>
        private int GetDGVAllWidth()
        {
            return dataGridView.Columns.GetColumnsWidth(DataGridViewElementStates.Visible) + dataGridView.RowHeadersWidth;
        }

        /// <summary>
        /// when the datagridview size changes the Maximum for the
        /// horizontal scrollbar needs to be reset to reflect change.
        /// button clicks, and column add/remove operations are passed as event to this method
        /// </summary>
        private void ReSetHorizontalScrollBar()
        {
            // Worked example: columns of 860 plus row headers of 40 make 900, and a grid 600 wide
            // leaves 300 to scroll. A visible vertical bar of 17 raises Maximum to 317,
            // SmallChange to 15 and LargeChange to 31, and the final Maximum of 348 lets the thumb
            // reach 318.
            int DGVWidth = GetDGVAllWidth();
            int panelWidth = dataGridView.Size.Width;
            int lengthHScrollbar = DGVWidth - panelWidth;

            // When everything fits, Maximum and Minimum are both 0, which hScrollBar_Scroll reads
            // as "do not move the grid".
            if (lengthHScrollbar > 0)
            {
                hScrollBar.Minimum = 0;
                hScrollBar.Maximum = lengthHScrollbar;
                VScrollBar vscrollbar = GetVScrollbarDGV();
                if (vscrollbar != null && vscrollbar.Visible)
                {
                    hScrollBar.Maximum += vscrollbar.Width;
                }
                //These calculations are need to get the scroll bar to move
                //when undocking and re-docking windows
                hScrollBar.SmallChange = hScrollBar.Maximum / 20;
                hScrollBar.LargeChange = hScrollBar.Maximum / 10;
                //Work around because the scroll bar will never reach the farthest
                //to the right because the large change is always added to the maximum
                hScrollBar.Maximum += hScrollBar.LargeChange;
            }
            else
            {
                hScrollBar.Maximum = 0;
                hScrollBar.Minimum = 0;
            }
        }


        private void NavigatorDGVUserControl_SizeChanged(object sender, EventArgs e)
        {
            // Layout is suspended so the scroll bar range is set in one pass before the control
            // lays out again.
            SuspendLayout();
            ReSetHorizontalScrollBar();
            ResumeLayout(true);
        }

        private void dataGridView_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            // Changes to header cells, with row index -1, do not count as edits.
            if (e.RowIndex >= 0)
            {
                modified = true;
            }
        }


        #region "Context Menu Set-Up"

        /// <summary>
        /// Right Click menu available for rows.
        /// Works for rows, single select or multi-select
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView_CellMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (useDefaultRowMenu)
            {
                //required to check if something has been clicked
                if (e.RowIndex >= 0
                    && dataGridView.Rows[e.RowIndex].Selected == true
                    && e.Button == MouseButtons.Right)
                {
                    rowMenu.Show(Control.MousePosition);
                }
            }
        }

        /// <summary>
        /// Detects is the user has right clicked the row headers, for single select
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            if (e.Button == MouseButtons.Right && useDefaultRowMenu)
            {
                rowMenu.Show(Control.MousePosition);
            }

            //required to change rows when the row is selected
            if (!dgv.Rows[e.RowIndex].Selected)
            {
                dgv.CurrentCell = dataGridView.Rows[e.RowIndex].Cells[0];
                dgv.Rows[e.RowIndex].Selected = true;
            }
        }

        /// <summary>
        /// Gets raised when the user wants to remove a row
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView_UserDeletedRow(object sender, DataGridViewRowEventArgs e)
        {
            modified = true;
        }

        /// <summary>
        /// Sets and formats the rows to be copied in string format, including a title for the source table
        /// to prevent unforseen errors with other DataGridViews.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void copyToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            Clipboard.SetDataObject(CopySelectedRecords());
        }

        /// <summary>
        /// Copies selected rows to the clipboard, separates rows by newline,
        /// separates cells by tabs, delimits the records by table name
        /// so we know that another datagridview is attempting to paste records and can
        /// check against what rows in being added
        /// </summary>
        /// <returns></returns>
        private string CopySelectedRecords()
        {
            // The table name goes first so IsCurrentTableCopied can refuse a paste from a grid
            // bound to another table. Two rows (A, null, 3) and (B, 2, 4) of table "Wires" give
            // "Wires::A\t\t3\nB\t2\t4".
            string str = tableName + clipboardDelimiter[0];
            foreach (DataGridViewRow dr in dataGridView.SelectedRows)
            {
                if (!dr.IsNewRow)
                {
                    str += GetRowString(dr) + "\n";
                }
            }
            str = str.TrimEnd('\n');
            return str;
        }

        /// <summary>
        /// Takes the row passed in and copies the cells into the string.
        /// </summary>
        /// <param name="dr"> the row to take the data from</param>
        /// <returns> a string of the row </returns>
        private string GetRowString(DataGridViewRow dr)
        {
            string retString = "";
            for (int i = 0; i < dr.Cells.Count; i++)
            {
                retString += dr.Cells[i].Value == null ? null + "\t"
                    : dr.Cells[i].Value.ToString() + "\t";
            }

            // Trailing empty cells are dropped here, so (A, 3, null) becomes "A\t3"; pasteString
            // pads the missing cells back with DBNull.
            retString = retString.TrimEnd('\t');
            return retString;
        }

        /// <summary>
        /// Takes the data in the clipboard and pastes it into the DGV
        /// Pasting into another datagridview will only paste the source rows if the
        /// source tablename matches the table that the current datagridview is a part of
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pasteToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            if (!dataGridView.ReadOnly)
            {
                string records = Clipboard.GetText();
                string[] pasteArray;
                // Clipboard text is "TableName::row\nrow", so text[0] is the source table and
                // text[1] the rows. The format has no escaping, so the table name and cell values
                // are expected to hold no "::", tab or newline.
                string[] text = records.Split(clipboardDelimiter, StringSplitOptions.None);
                dataGridView.CurrentCell = dataGridView.Rows[0].Cells[0]; //doesn't matter what cell, just needs one

                if(text[1] != null && !text[1].Equals("")) {
                    pasteArray = text[1].Split('\n');
                    int arrLen = pasteArray.Length;
                    int i = 0;
                    // NewRowIndex is read before AddNew, so after AddNew that index holds the
                    // added record and the placeholder row moves one down; the loop step re-reads
                    // NewRowIndex for the next record. With 5 records the placeholder is at 5, the
                    // first pasted row lands at 5 and the next at 6.
                    int row = dataGridView.NewRowIndex;
                    for (i = 0; i < arrLen; i++, row = dataGridView.NewRowIndex)
                    {
                        m_bindingSource.AddNew();
                        // Moving CurrentCell makes the added row CurrentRow, which is the row
                        // pasteString writes into.
                        dataGridView.CurrentCell = dataGridView.Rows[row].Cells[0];
                        pasteString(pasteArray[i], dataGridView.CurrentRow);
                    }
                    modified = true;
                }
            }
        }

        /// <summary>
        /// Writes the tab separated values of one copied row into the cells of the given row
        /// </summary>
        /// <param name="rs"></param>
        /// <param name="row"></param>
        private void pasteString(string rs, DataGridViewRow row)
        {
            rs = rs.TrimEnd('\t');
            // Strips a carriage return left over when the text came through with CRLF line ends.
            rs = rs.Trim('\r');
            string[] cs = rs.Split('\t');

            int rsLen = cs.Length;
            int rowCount = row.Cells.Count;
            int j = 0; //represents the row for source of which we are reading from

            // With fewer source values than cells, empty values and all the cells past the last
            // value become DBNull. With more values than cells, only the first Cells.Count values
            // are written and the rest are dropped.
            if (rsLen <= rowCount)
            {
                foreach (string str in cs)
                {
                    if (str != null && !str.Equals(""))
                    {
                        row.Cells[j].Value = str;
                    }
                    else
                    {
                        row.Cells[j].Value = DBNull.Value;
                    }
                    j++;
                }

                for (; j < rowCount; j++)
                {
                    row.Cells[j].Value = DBNull.Value;
                }
            }
            else
            {//newly add
                foreach (DataGridViewCell c in row.Cells)
                {
                    c.Value = cs[j++];
                }
            }
        }

        /// <summary>
        /// The ctrl key + "n" is already mapped to this event with the AllowUserToAddRows property.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void addNewRecordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Redirect the active cell to the last of the row
            dataGridView.CurrentCell = dataGridView.Rows[dataGridView.Rows.Count - 1].Cells[0];
        }

        /// <summary>
        /// This will only delete the rows that have been selected and pressed the ctrl key+"delete" or
        /// right clicked and chosen the delete rows option.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void deleteRecordToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (dataGridView.AllowUserToDeleteRows)
            {
                foreach (DataGridViewRow dr in dataGridView.SelectedRows)
                {
                    //need compare because deleting new row will throw an exception
                    if (dr != dataGridView.Rows[dataGridView.Rows.Count - 1])
                    {
                        // Removing the bound item does not raise UserDeletedRow, so the modified
                        // flag is set here as well. Mono's grid does not pass Rows.Remove on to the
                        // bound table.
                        m_bindingSource.Remove(dr.DataBoundItem);
                        modified = true;
                    }
                }
            }
        }

        private void cutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Copy must run first, while the rows are still selected and not yet removed.
            copyToolStripMenuItem2_Click(sender, e);
            deleteRecordToolStripMenuItem_Click(sender, e);
        }

        /// <summary>
        /// Right Click menu available for columns.
        /// Works for columns, single select or multi-select
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            if (e.Button == MouseButtons.Right && useDefaultColumnMenu)
            {
                columnMenu.Show(Control.MousePosition);
            }

            //required to change columns when the column is selected
            if (!dgv.Columns[e.ColumnIndex].Selected)
            {
                dgv.CurrentCell = dataGridView.Rows[0].Cells[e.ColumnIndex];
                dgv.Columns[e.ColumnIndex].Selected = true;
            }
        }

        #endregion

        #region "Sorting Code"
        private void dataGridView_ColumnHeaderMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
            // One flag serves all columns, so each header double-click flips the direction
            // whatever column it is on. Sort mode is Programmatic, so single header clicks never
            // sort.
            if (ascending)
            {
                dgv.Sort(dgv.Columns[e.ColumnIndex], System.ComponentModel.ListSortDirection.Ascending);
                ascending = false;
            }
            else
            {
                dgv.Sort(dgv.Columns[e.ColumnIndex], System.ComponentModel.ListSortDirection.Descending);
                ascending = true;
            }
        }
        #endregion

        #region "Column Control Code"

        /// <summary>
        /// Adding a column to the DataTable isn't a part of the DataTable, it's actually done from the 
        /// panel in Wire Type Database.  So a custom event is raised when the user tries to add a column.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void insertColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UserAddingColumn(this, new EventArgs());
        }

        /// <summary>
        /// This allows renaming of columns by showing a textbox over the header of the
        /// selected column.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void renameColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DataGridViewColumn dc = dataGridView.SelectedColumns[0];
            TextBox tbox = new TextBox();
            int x = 0;
            // The box's left edge is the row header width plus the widths of the columns before
            // this one, minus the scroll offset. A row header of 40, earlier columns of 100 and 80
            // and an offset of 50 give 170; y = 0 puts it over the header row.
            for (int i = 0; i < dc.Index; i++)
            {
                x = x + dataGridView.Columns[i].Width;
            }

            x += dataGridView.RowHeadersWidth;

            tbox.Multiline = true;
            tbox.Size = dc.HeaderCell.Size;
            int xLoc = x - dataGridView.HorizontalScrollingOffset;

            int yLoc = 0;
            tbox.Location = new Point(xLoc, yLoc);
            tbox.Text = dc.HeaderText;
            tbox.SelectAll();

            // The box is a child of this control, not of the grid, and BringToFront keeps it above
            // the grid.
            this.Controls.Add(tbox);
            tbox.BringToFront();
            tbox.Focus();
            tbox.BackColor = this.BackColor;
            // The rename is committed only on LostFocus; Enter hides the box and gives the focus
            // back to the grid, which triggers the same path.
            tbox.LostFocus += new EventHandler(renameTextBox_LoseFocus);
            tbox.KeyDown += new KeyEventHandler(renameText_KeyDown);
        }

        /// <summary>
        /// When the user presses enter they are trying to hit the "OK" button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void renameText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                TextBox tb = (TextBox)sender;
                tb.Visible = false;
                // Mono takes no focus from a box it hides.
                dataGridView.Focus();
            }
        }

        /// <summary>
        /// This method sets the header name for the selected column to whatever is in the
        /// textbox that it is created at the position of the selected column but only when
        /// the textbox loses focus.
        /// </summary>
        /// <param name="sender">the textbox</param>
        /// <param name="e"></param>
        private void renameTextBox_LoseFocus(object sender, EventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Names and index are read before the box is disposed and before the host handler
            // runs, which may change the grid.
            string oldName = (string)dataGridView.SelectedColumns[0].HeaderText.Clone();
            string newName = (string)tb.Text.Clone();
            int index = dataGridView.SelectedColumns[0].Index;
            tb.Visible = false;
            // Dispose also removes the box from this control's Controls.
            tb.Dispose(); //removes otherwise erases the column header text box

            ColumnRenameEventArgs args = new ColumnRenameEventArgs(index, oldName, newName);
            AfterEditColumnName(this, args);

            // The host sets Cancel to refuse the name; the header is changed only after the
            // handler has returned, by index, as a renamed data column leaves no column selected.
            if (!(args.Cancel))
            {
                dataGridView.Columns[index].HeaderText = newName;
            }
        }

        private void deleteColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The live SelectedColumns collection is passed on, so the handler sees the selection
            // as it stands when it reads it.
            UserDeletingColumn(this, new UserRemovingColumnEventArgs(dataGridView.SelectedColumns));
        }

        private void copyColumnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            UserCopyingColumn(this, new UserCopyingColumnEventArgs(dataGridView.SelectedColumns));
        }

        #endregion


        /// <summary>
        /// This fixes a bug that if we dock a panel to the side of the form with the datagridview
        /// the horizontal scroll won't work.  To fix, the ReSetHorizontalScrollBar method is also
        /// called on ColumnWidthChanged event since the horizontal scroll will adjust as needed when
        /// moving/resizing/or docking the panel
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            // Column width changes also follow docking and resizing of the host panel, so the
            // scroll range is refreshed here too.
            ReSetHorizontalScrollBar();
            Refresh();
        }

        /// <summary>
        /// So the DGV can use the ctrl key + "v" to paste records
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+V does not open the menu, so Opening never runs; paste is enabled from the
            // clipboard contents here before the click handler is called.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.V)
            {
                pasteToolStripMenuItem2.Enabled = IsCurrentTableCopied();
                if (pasteToolStripMenuItem2.Enabled)
                {
                    pasteToolStripMenuItem2_Click(sender, new EventArgs());
                }
            }

            // The grid's built-in clipboard copy is disabled in the designer, so Ctrl+C puts only
            // this table-tagged format on the clipboard.
            if (e.Modifiers == Keys.Control && e.KeyCode == Keys.C)
            {
                copyToolStripMenuItem2_Click(sender, new EventArgs());
            }
        }

        /// <summary>
        /// So the DGV can have it's rows pasted using just the right-click contex menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rowMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            pasteToolStripMenuItem2.Enabled = IsCurrentTableCopied();
        }

        /// <summary>
        /// Helper function that determines if the rows in the clipboard are from the same table
        /// as the datagridview
        /// </summary>
        /// <returns></returns>
        private bool IsCurrentTableCopied()
        {
            string records = Clipboard.GetText();
            // Only the part before the first "::" is compared, ignoring case under the current
            // culture. Text with no delimiter is compared whole and so only matches when it equals
            // the table name.
            string[] clipboardRecords = records.Split(clipboardDelimiter, StringSplitOptions.None);
            if (clipboardRecords[0] != null && 
                clipboardRecords[0].Equals(tableName, StringComparison.CurrentCultureIgnoreCase))
                return true;
            else
                return false;

        }
        
        /// <summary>
        /// When double clicking to edit a cell within the datagridview
        /// the cell content is automatically selected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void dataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            dataGridView.BeginEdit(true);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private CustomDataGridView dataGridView;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.HScrollBar hScrollBar;
        private System.Windows.Forms.Panel panelBottomLeft;
        private System.Windows.Forms.BindingNavigator bindingNavigator;
        private System.Windows.Forms.ToolStripLabel bindingNavigatorCountItem;
        private System.Windows.Forms.ToolStripButton bindingNavigatorMoveFirstItem;
        private System.Windows.Forms.ToolStripButton bindingNavigatorMovePreviousItem;
        private System.Windows.Forms.ToolStripSeparator bindingNavigatorSeparator;
        private System.Windows.Forms.ToolStripTextBox bindingNavigatorPositionItem;
        private System.Windows.Forms.ToolStripSeparator bindingNavigatorSeparator1;
        private System.Windows.Forms.ToolStripButton bindingNavigatorMoveNextItem;
        private System.Windows.Forms.ToolStripButton bindingNavigatorMoveLastItem;
        private System.Windows.Forms.ContextMenuStrip rowMenu;
        private System.Windows.Forms.ToolStripMenuItem cutToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyToolStripMenuItem2;
        private System.Windows.Forms.ToolStripMenuItem pasteToolStripMenuItem2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem addNewRecordToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteRecordToolStripMenuItem;
        private System.Windows.Forms.ContextMenuStrip columnMenu;
        private System.Windows.Forms.ToolStripMenuItem insertColumnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem deleteColumnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem renameColumnToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyColumnToolStripMenuItem;

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NavigatorDGVUserControl));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.hScrollBar = new System.Windows.Forms.HScrollBar();
            this.panelBottomLeft = new System.Windows.Forms.Panel();
            this.bindingNavigator = new System.Windows.Forms.BindingNavigator(this.components);
            this.bindingNavigatorCountItem = new System.Windows.Forms.ToolStripLabel();
            this.bindingNavigatorMoveFirstItem = new System.Windows.Forms.ToolStripButton();
            this.bindingNavigatorMovePreviousItem = new System.Windows.Forms.ToolStripButton();
            this.bindingNavigatorSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.bindingNavigatorPositionItem = new System.Windows.Forms.ToolStripTextBox();
            this.bindingNavigatorSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.bindingNavigatorMoveNextItem = new System.Windows.Forms.ToolStripButton();
            this.bindingNavigatorMoveLastItem = new System.Windows.Forms.ToolStripButton();
            this.rowMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteToolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.addNewRecordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteRecordToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.columnMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.insertColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.deleteColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.renameColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.copyColumnToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.dataGridView = new CustomDataGridView();
            this.panelBottom.SuspendLayout();
            this.panelBottomLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bindingNavigator)).BeginInit();
            this.bindingNavigator.SuspendLayout();
            this.rowMenu.SuspendLayout();
            this.columnMenu.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // panelBottom
            // 
            this.panelBottom.AccessibleDescription = null;
            this.panelBottom.AccessibleName = null;
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.BackgroundImage = null;
            this.panelBottom.Controls.Add(this.hScrollBar);
            this.panelBottom.Controls.Add(this.panelBottomLeft);
            this.panelBottom.Font = null;
            this.panelBottom.Name = "panelBottom";
            // 
            // hScrollBar
            // 
            this.hScrollBar.AccessibleDescription = null;
            this.hScrollBar.AccessibleName = null;
            resources.ApplyResources(this.hScrollBar, "hScrollBar");
            this.hScrollBar.BackgroundImage = null;
            this.hScrollBar.Font = null;
            this.hScrollBar.Name = "hScrollBar";
            this.hScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.hScrollBar_Scroll);
            // 
            // panelBottomLeft
            // 
            this.panelBottomLeft.AccessibleDescription = null;
            this.panelBottomLeft.AccessibleName = null;
            resources.ApplyResources(this.panelBottomLeft, "panelBottomLeft");
            this.panelBottomLeft.BackgroundImage = null;
            this.panelBottomLeft.Controls.Add(this.bindingNavigator);
            this.panelBottomLeft.Font = null;
            this.panelBottomLeft.Name = "panelBottomLeft";
            // 
            // bindingNavigator
            // 
            this.bindingNavigator.AccessibleDescription = null;
            this.bindingNavigator.AccessibleName = null;
            this.bindingNavigator.AddNewItem = null;
            resources.ApplyResources(this.bindingNavigator, "bindingNavigator");
            this.bindingNavigator.BackgroundImage = null;
            this.bindingNavigator.CountItem = this.bindingNavigatorCountItem;
            this.bindingNavigator.DeleteItem = null;
            this.bindingNavigator.Font = null;
            this.bindingNavigator.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.bindingNavigator.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.bindingNavigatorMoveFirstItem,
            this.bindingNavigatorMovePreviousItem,
            this.bindingNavigatorSeparator,
            this.bindingNavigatorPositionItem,
            this.bindingNavigatorCountItem,
            this.bindingNavigatorSeparator1,
            this.bindingNavigatorMoveNextItem,
            this.bindingNavigatorMoveLastItem});
            this.bindingNavigator.MoveFirstItem = this.bindingNavigatorMoveFirstItem;
            this.bindingNavigator.MoveLastItem = this.bindingNavigatorMoveLastItem;
            this.bindingNavigator.MoveNextItem = this.bindingNavigatorMoveNextItem;
            this.bindingNavigator.MovePreviousItem = this.bindingNavigatorMovePreviousItem;
            this.bindingNavigator.Name = "bindingNavigator";
            this.bindingNavigator.PositionItem = this.bindingNavigatorPositionItem;
            // 
            // bindingNavigatorCountItem
            // 
            this.bindingNavigatorCountItem.AccessibleDescription = null;
            this.bindingNavigatorCountItem.AccessibleName = null;
            resources.ApplyResources(this.bindingNavigatorCountItem, "bindingNavigatorCountItem");
            this.bindingNavigatorCountItem.BackgroundImage = null;
            this.bindingNavigatorCountItem.Name = "bindingNavigatorCountItem";
            // 
            // bindingNavigatorMoveFirstItem
            // 
            this.bindingNavigatorMoveFirstItem.AccessibleDescription = null;
            this.bindingNavigatorMoveFirstItem.AccessibleName = null;
            resources.ApplyResources(this.bindingNavigatorMoveFirstItem, "bindingNavigatorMoveFirstItem");
            this.bindingNavigatorMoveFirstItem.BackgroundImage = null;
            this.bindingNavigatorMoveFirstItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorMoveFirstItem.Name = "bindingNavigatorMoveFirstItem";
            // 
            // bindingNavigatorMovePreviousItem
            // 
            this.bindingNavigatorMovePreviousItem.AccessibleDescription = null;
            this.bindingNavigatorMovePreviousItem.AccessibleName = null;
            resources.ApplyResources(this.bindingNavigatorMovePreviousItem, "bindingNavigatorMovePreviousItem");
            this.bindingNavigatorMovePreviousItem.BackgroundImage = null;
            this.bindingNavigatorMovePreviousItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorMovePreviousItem.Name = "bindingNavigatorMovePreviousItem";
            // 
            // bindingNavigatorSeparator
            // 
            this.bindingNavigatorSeparator.AccessibleDescription = null;
            this.bindingNavigatorSeparator.AccessibleName = null;
            resources.ApplyResources(this.bindingNavigatorSeparator, "bindingNavigatorSeparator");
            this.bindingNavigatorSeparator.Name = "bindingNavigatorSeparator";
            // 
            // bindingNavigatorPositionItem
            // 
            this.bindingNavigatorPositionItem.AccessibleDescription = null;
            resources.ApplyResources(this.bindingNavigatorPositionItem, "bindingNavigatorPositionItem");
            this.bindingNavigatorPositionItem.Name = "bindingNavigatorPositionItem";
            // 
            // bindingNavigatorSeparator1
            // 
            this.bindingNavigatorSeparator1.AccessibleDescription = null;
            this.bindingNavigatorSeparator1.AccessibleName = null;
            resources.ApplyResources(this.bindingNavigatorSeparator1, "bindingNavigatorSeparator1");
            this.bindingNavigatorSeparator1.Name = "bindingNavigatorSeparator1";
            // 
            // bindingNavigatorMoveNextItem
            // 
            this.bindingNavigatorMoveNextItem.AccessibleDescription = null;
            this.bindingNavigatorMoveNextItem.AccessibleName = null;
            resources.ApplyResources(this.bindingNavigatorMoveNextItem, "bindingNavigatorMoveNextItem");
            this.bindingNavigatorMoveNextItem.BackgroundImage = null;
            this.bindingNavigatorMoveNextItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorMoveNextItem.Name = "bindingNavigatorMoveNextItem";
            // 
            // bindingNavigatorMoveLastItem
            // 
            this.bindingNavigatorMoveLastItem.AccessibleDescription = null;
            this.bindingNavigatorMoveLastItem.AccessibleName = null;
            resources.ApplyResources(this.bindingNavigatorMoveLastItem, "bindingNavigatorMoveLastItem");
            this.bindingNavigatorMoveLastItem.BackgroundImage = null;
            this.bindingNavigatorMoveLastItem.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.bindingNavigatorMoveLastItem.Name = "bindingNavigatorMoveLastItem";
            // 
            // rowMenu
            // 
            this.rowMenu.AccessibleDescription = null;
            this.rowMenu.AccessibleName = null;
            resources.ApplyResources(this.rowMenu, "rowMenu");
            this.rowMenu.BackgroundImage = null;
            this.rowMenu.Font = null;
            this.rowMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutToolStripMenuItem,
            this.copyToolStripMenuItem2,
            this.pasteToolStripMenuItem2,
            this.toolStripSeparator3,
            this.addNewRecordToolStripMenuItem,
            this.deleteRecordToolStripMenuItem});
            this.rowMenu.Name = "rowMenu";
            this.rowMenu.Opening += new System.ComponentModel.CancelEventHandler(this.rowMenu_Opening);
            // 
            // cutToolStripMenuItem
            // 
            this.cutToolStripMenuItem.AccessibleDescription = null;
            this.cutToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.cutToolStripMenuItem, "cutToolStripMenuItem");
            this.cutToolStripMenuItem.BackgroundImage = null;
            this.cutToolStripMenuItem.Name = "cutToolStripMenuItem";
            this.cutToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.cutToolStripMenuItem.Click += new System.EventHandler(this.cutToolStripMenuItem_Click);
            // 
            // copyToolStripMenuItem2
            // 
            this.copyToolStripMenuItem2.AccessibleDescription = null;
            this.copyToolStripMenuItem2.AccessibleName = null;
            resources.ApplyResources(this.copyToolStripMenuItem2, "copyToolStripMenuItem2");
            this.copyToolStripMenuItem2.BackgroundImage = null;
            this.copyToolStripMenuItem2.Name = "copyToolStripMenuItem2";
            this.copyToolStripMenuItem2.ShortcutKeyDisplayString = null;
            this.copyToolStripMenuItem2.Click += new System.EventHandler(this.copyToolStripMenuItem2_Click);
            // 
            // pasteToolStripMenuItem2
            // 
            this.pasteToolStripMenuItem2.AccessibleDescription = null;
            this.pasteToolStripMenuItem2.AccessibleName = null;
            resources.ApplyResources(this.pasteToolStripMenuItem2, "pasteToolStripMenuItem2");
            this.pasteToolStripMenuItem2.BackgroundImage = null;
            this.pasteToolStripMenuItem2.Name = "pasteToolStripMenuItem2";
            this.pasteToolStripMenuItem2.ShortcutKeyDisplayString = null;
            this.pasteToolStripMenuItem2.Click += new System.EventHandler(this.pasteToolStripMenuItem2_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.AccessibleDescription = null;
            this.toolStripSeparator3.AccessibleName = null;
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            // 
            // addNewRecordToolStripMenuItem
            // 
            this.addNewRecordToolStripMenuItem.AccessibleDescription = null;
            this.addNewRecordToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.addNewRecordToolStripMenuItem, "addNewRecordToolStripMenuItem");
            this.addNewRecordToolStripMenuItem.BackgroundImage = null;
            this.addNewRecordToolStripMenuItem.Name = "addNewRecordToolStripMenuItem";
            this.addNewRecordToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.addNewRecordToolStripMenuItem.Click += new System.EventHandler(this.addNewRecordToolStripMenuItem_Click);
            // 
            // deleteRecordToolStripMenuItem
            // 
            this.deleteRecordToolStripMenuItem.AccessibleDescription = null;
            this.deleteRecordToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.deleteRecordToolStripMenuItem, "deleteRecordToolStripMenuItem");
            this.deleteRecordToolStripMenuItem.BackgroundImage = null;
            this.deleteRecordToolStripMenuItem.Name = "deleteRecordToolStripMenuItem";
            this.deleteRecordToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.deleteRecordToolStripMenuItem.Click += new System.EventHandler(this.deleteRecordToolStripMenuItem_Click);
            // 
            // columnMenu
            // 
            this.columnMenu.AccessibleDescription = null;
            this.columnMenu.AccessibleName = null;
            resources.ApplyResources(this.columnMenu, "columnMenu");
            this.columnMenu.BackgroundImage = null;
            this.columnMenu.Font = null;
            this.columnMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertColumnToolStripMenuItem,
            this.deleteColumnToolStripMenuItem,
            this.renameColumnToolStripMenuItem,
            this.copyColumnToolStripMenuItem});
            this.columnMenu.Name = "columnMenu";
            // 
            // insertColumnToolStripMenuItem
            // 
            this.insertColumnToolStripMenuItem.AccessibleDescription = null;
            this.insertColumnToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.insertColumnToolStripMenuItem, "insertColumnToolStripMenuItem");
            this.insertColumnToolStripMenuItem.BackgroundImage = null;
            this.insertColumnToolStripMenuItem.Name = "insertColumnToolStripMenuItem";
            this.insertColumnToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.insertColumnToolStripMenuItem.Click += new System.EventHandler(this.insertColumnToolStripMenuItem_Click);
            // 
            // deleteColumnToolStripMenuItem
            // 
            this.deleteColumnToolStripMenuItem.AccessibleDescription = null;
            this.deleteColumnToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.deleteColumnToolStripMenuItem, "deleteColumnToolStripMenuItem");
            this.deleteColumnToolStripMenuItem.BackgroundImage = null;
            this.deleteColumnToolStripMenuItem.Name = "deleteColumnToolStripMenuItem";
            this.deleteColumnToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.deleteColumnToolStripMenuItem.Click += new System.EventHandler(this.deleteColumnToolStripMenuItem_Click);
            // 
            // renameColumnToolStripMenuItem
            // 
            this.renameColumnToolStripMenuItem.AccessibleDescription = null;
            this.renameColumnToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.renameColumnToolStripMenuItem, "renameColumnToolStripMenuItem");
            this.renameColumnToolStripMenuItem.BackgroundImage = null;
            this.renameColumnToolStripMenuItem.Name = "renameColumnToolStripMenuItem";
            this.renameColumnToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.renameColumnToolStripMenuItem.Click += new System.EventHandler(this.renameColumnToolStripMenuItem_Click);
            // 
            // copyColumnToolStripMenuItem
            // 
            this.copyColumnToolStripMenuItem.AccessibleDescription = null;
            this.copyColumnToolStripMenuItem.AccessibleName = null;
            resources.ApplyResources(this.copyColumnToolStripMenuItem, "copyColumnToolStripMenuItem");
            this.copyColumnToolStripMenuItem.BackgroundImage = null;
            this.copyColumnToolStripMenuItem.Name = "copyColumnToolStripMenuItem";
            this.copyColumnToolStripMenuItem.ShortcutKeyDisplayString = null;
            this.copyColumnToolStripMenuItem.Click += new System.EventHandler(this.copyColumnToolStripMenuItem_Click);
            // 
            // dataGridView
            // 
            this.dataGridView.AccessibleDescription = null;
            this.dataGridView.AccessibleName = null;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(238)))), ((int)(((byte)(250)))));
            this.dataGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dataGridView.BackgroundImage = null;
            this.dataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.dataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.dataGridView.DefaultColumnSortMode = System.Windows.Forms.DataGridViewColumnSortMode.Programmatic;
            this.dataGridView.Font = null;
            this.dataGridView.GridColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(238)))), ((int)(((byte)(255)))));
            this.dataGridView.HasConfirmed = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView_CellValueChanged);
            this.dataGridView.ColumnHeaderMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_ColumnHeaderMouseDoubleClick);
            this.dataGridView.CellMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseClick);
            this.dataGridView.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_ColumnHeaderMouseClick);
            this.dataGridView.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridView_UserDeletedRow);
            this.dataGridView.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_CellMouseDoubleClick);
            this.dataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView_KeyDown);
            this.dataGridView.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridView_RowHeaderMouseClick);
            this.dataGridView.ColumnWidthChanged += new System.Windows.Forms.DataGridViewColumnEventHandler(this.dataGridView_ColumnWidthChanged);
            // 
            // NavigatorDGVUserControl
            // 
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.dataGridView);
            this.Font = null;
            this.Name = "NavigatorDGVUserControl";
            this.SizeChanged += new System.EventHandler(this.NavigatorDGVUserControl_SizeChanged);
            this.panelBottom.ResumeLayout(false);
            this.panelBottomLeft.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.bindingNavigator)).EndInit();
            this.bindingNavigator.ResumeLayout(false);
            this.bindingNavigator.PerformLayout();
            this.rowMenu.ResumeLayout(false);
            this.columnMenu.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }    
}
