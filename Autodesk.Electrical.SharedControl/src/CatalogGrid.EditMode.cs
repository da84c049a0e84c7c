/*
 * Implements the grid's edit mode for catalog data. DoEdit checks that the store is writeable,
 * then does one of two things. To start editing, it builds an editable DataView from the current
 * category, search, sort and favorites: on a BackgroundWorker with a progress dialog when the view
 * has more than 2000 rows, inline otherwise. To stop editing, it rejects or accepts the store's
 * changes and refills the grid. The worker path runs populateEditData, reports through
 * editDataProgressChanged and finishes in editDataPopulated, while the dialog's cancel event
 * reaches the worker through cancelEditDataPoupulation. The key and row-edit handlers drive copy,
 * cut, paste, delete and cell editing. The check methods validate changed rows and net added
 * against deleted identities to find duplicates, selecting the offending row when one is found.
 */
namespace Autodesk.Electrical.SharedControl
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using System.Diagnostics.CodeAnalysis;

    using Autodesk.Electrical.AceDataStore.Common;
    using Autodesk.Electrical.Database;
    using Autodesk.Electrical.SharedControl.Resources;
    using System.Windows.Interop;

    /// <summary>
    /// Interaction logic for CatalogGrid.xaml
    /// </summary>
    public partial class CatalogGrid : Grid, INotifyPropertyChanged
    {
        /// <summary>
        /// Switches the catalog store between its two databases; bActivate is passed negated both
        /// to GetDatabasePath and to OnChangeDatabase. Sort bindings and the current view are
        /// dropped before the connection changes.
        /// </summary>
        private void DoActivateSecondaryDB(bool bActivate)
        {
            ClearSortingDataBinding();
            _catalog_view_model.CurCatalogView = null;

            // Only MDB mode changes the connection here. An empty or missing path returns early,
            // which also skips the OnChangeDatabase notification, the category reload and the
            // favorites refresh.
            if (CatalogStoreFactory.Instance.DbMode == DbStoreMode.MDB)
            {
                string dbPath = _catalog_view_model.GetDatabasePath(!bActivate);
                if (String.IsNullOrEmpty(dbPath) || !File.Exists(dbPath))
                    return;

                try
                {
                    _catalog_view_model.CatalogStore.DbStore.ConnectionContext = dbPath;
                    CatalogStoreFactory.Instance.PrimaryDbConnString = dbPath;
                }
                catch (Exception)
                {
                    // A failed switch shows the corrupted-database dialog unless IsInventorMode is
                    // set. Execution then continues to the notification and refresh steps below.
                    if (!_catalog_view_model.IsInventorMode)
                    {
                        // Header and message are passed to Popup as one string joined by a fixed
                        // character, the same form the other dialogs in this file use.
                        string corruptedMsg = SharedStringResource.taskDlgAccessDbCorruptedHeader +'അ'+
                            SharedStringResource.taskDlgAccessDbCorruptedMessage;

                        TaskDialogHost.Popup(IntPtr.Zero, corruptedMsg, TaskDialogHost.TaskDialogType.DatabaseCorruptError);
                    }
                }

            }

            // Listeners receive the negated flag and whatever ConnectionContext the store now
            // holds. Categories and favorite state are then reloaded against that store.
            if (OnChangeDatabase != null)
                OnChangeDatabase(!bActivate, _catalog_view_model.CatalogStore.DbStore.ConnectionContext);

            fillCategoryList();
            UpdateFavoriteState();
        }

        /// <summary>
        /// DoWork handler for the large-view path, running on the worker thread. It reads the
        /// EditDataParams that DoEdit passed to RunWorkerAsync and hands the built view back
        /// through we.Result. The worker and event args are passed on to createEditView together
        /// with the parameters.
        /// </summary>
        public void populateEditData(object bgWorker, DoWorkEventArgs we)
        {
			EditDataParams EditParams = we.Argument as EditDataParams;
            DataView editView = _catalog_view_model.CatalogStore.createEditView(bgWorker as BackgroundWorker, we, EditParams.CurCat, EditParams.SearchView, EditParams.sortedColIndex,
                                                            EditParams.sortDirection, EditParams.FavTable, EditParams.SubAssmbQuery);
            we.Result = editView;
        }

        /// <summary>
        /// RunWorkerCompleted handler. On cancellation it calls CancelEdit; otherwise it installs
        /// the built view. In both cases it closes the progress dialog and clears mBgWorker, after
        /// which cancelEditDataPoupulation does nothing.
        /// </summary>
        public void editDataPopulated(object bgWorker, RunWorkerCompletedEventArgs we)
        {
            if (we.Cancelled)
            {
                //process cancel data
                CancelEdit(bgWorker as BackgroundWorker, null);
            }
            else
            {
                // Assigning null before the new view makes two distinct assignments, so any change
                // handling on CurCatalogView runs even when the new value equals the old one. The
                // same pattern recurs throughout this file.
                _catalog_view_model.CurCatalogView = null;
                _catalog_view_model.CurCatalogView = we.Result as DataView;
            }

            if (mEditProgDlg != null)
            {
                mEditProgDlg.Close();
                mEditProgDlg = null;
            }

            mBgWorker = null;
        }

        public void editDataProgressChanged(object bgWorker, ProgressChangedEventArgs pce)
        {
            // BackgroundWorker raises ProgressChanged on the thread that called RunWorkerAsync, so
            // the dialog can be updated directly here.
            mEditProgDlg.ProgressValue = pce.ProgressPercentage;
        }

        /// <summary>
        /// Attached to the dialog's CancelEditDataInit event, this only requests cancellation. The
        /// worker has to observe CancellationPending, and editDataPopulated then sees Cancelled and
        /// calls CancelEdit.
        /// </summary>
        private void cancelEditDataPoupulation(object sender , EventArgs e)
        {
            if (mBgWorker != null)
            {
                mBgWorker.CancelAsync();
            }
        }


        /// <summary>
        /// Starts editing when bStartEdit is true; otherwise ends it, committing when
        /// bCommitChanges is true and rolling back when it is false. It returns false when a start
        /// or commit finds the store not writeable, or when no category is selected, and true
        /// otherwise.
        /// </summary>
        private bool DoEdit(bool bStartEdit, bool bCommitChanges)
        {
            //fail edit if db not writeable
            AceDataAccessException excep;
            // Cancelling (both flags false) skips the writeable check, so the grid can leave edit
            // mode even when the store is read-only.
            if ((bStartEdit || bCommitChanges) && !_catalog_view_model.IsCatalogStoreWriteable(out excep))
            {
                // With no exception the read-only message is shown; otherwise the exception goes
                // to DatabaseConnectionErrorPopup for the catalog database.
                if (excep == null)
                {
                    string readonlyMsg = SharedStringResource.taskDlgReadOnlyCatDbHeader + 'അ' +
                        SharedStringResource.taskDlgReadOnlyCatDbMessage;
                    TaskDialogHost.Popup(IntPtr.Zero, readonlyMsg, TaskDialogHost.TaskDialogType.DatabaseAccessError);
                }
                else
                    DatabaseConnectionErrorPopup(excep, null, AceDbType.CatalogDatabase);

                // A failed start also switches EditMode back off so the grid does not stay in a
                // half-entered state.
                if (bStartEdit)
                {
                    _catalog_view_model.EditMode = false;
                    return false;
                }
                else
                {
                    bCommitChanges = false;
                    return false;
                }
            }

            string curCategory = this.CurCategory;
            if (String.IsNullOrEmpty(curCategory))
                return false;

            // The sort state is read from the column headers before ClearSortingDataBinding runs;
            // -1 and null mean no column is sorted.
            int sortedColIndex = -1;
            ListSortDirection? sortDirection = null;
            GetSortDetails(ref sortedColIndex, ref sortDirection);
			
            if (bStartEdit)
            {
				// The index and row are captured before the view is replaced so the selection can
				// be restored afterwards.
				int selectedIndex = GridView.SelectedIndex;
				DataRowView origSelectedRow = GridView.SelectedItem as DataRowView;
                ClearSortingDataBinding();

                // Indexes on the category, pin-list and cable-property data are built before the
                // edit view is created.
                _catalog_view_model.CatalogStore.createIndexOnComponentCategory(curCategory, false);
                _catalog_view_model.CatalogStore.indexPinlistCategories(false);
                _catalog_view_model.CatalogStore.createIndexOnCablePropsCategory(false);
                UpdateAssemblyInfo();

                DataView dv = _catalog_view_model.CurCatalogView;
                // The pre-edit view is kept so that cancelling can restore it. On commit, whether
                // it is null decides whether the last search is replayed.
                _old_edit_datagrid_context = dv;

                bool isSortedAlready = dv != null ? !String.IsNullOrEmpty(dv.Sort) : false;
                DataTable favTable = null;
                // In favorites mode the current view's table is passed as the favorites set;
                // otherwise FavTable stays null.
                if (_catalog_view_model.FavoriteMode)
                    favTable = dv.Table;

                string subAssmbQuery = null;
                // The last search query for the active block is passed only when a view existed
                // and favorites mode is off.
                if ((_old_edit_datagrid_context != null) && (!_catalog_view_model.FavoriteMode))
                {
                    subAssmbQuery = _catalog_view_model.CatalogSearch.getLastSearchQuery(_catalog_view_model.ActiveBlockName, true);
                }

                int catalogViewCount = (dv == null) ? 0 : dv.Count;
                EditDataParams p = new EditDataParams();
                p.CurCat = curCategory;
                p.SubAssmbQuery = subAssmbQuery;
                p.sortedColIndex = sortedColIndex;
                p.sortDirection = sortDirection;
                p.FavTable = favTable;
                p.SearchView = dv;

				// Views with more than 2000 rows are built on the worker while a modal progress
				// dialog blocks here. For example, 2500 rows take this path and exactly 2000 take
				// the inline one. All handlers are attached before RunWorkerAsync, and ShowDialog
				// comes last.
				if (catalogViewCount > 2000)
				{
                    mEditProgDlg = new EditProgressDialog(catalogViewCount);
                    mEditProgDlg.CancelEditDataInit += cancelEditDataPoupulation;
                    mBgWorker = new BackgroundWorker();
                    mBgWorker.WorkerSupportsCancellation = true;
                    mBgWorker.WorkerReportsProgress = true;
                    mBgWorker.DoWork += new DoWorkEventHandler(populateEditData);
                    mBgWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(editDataPopulated);
                    mBgWorker.ProgressChanged += new ProgressChangedEventHandler(editDataProgressChanged);
                    mBgWorker.RunWorkerAsync(p);
                    mEditProgDlg.ShowDialog();
                }
                else
                {
                    // Small views are built synchronously under a wait cursor, passing null worker
                    // and args to createEditView. The old cursor is restored afterwards.
                    Cursor oldCursor = this.Cursor;
                    this.Cursor = Cursors.Wait;
                    DataView editView = _catalog_view_model.CatalogStore.createEditView(null, null, p.CurCat, p.SearchView, sortedColIndex, sortDirection,
                                                                     p.FavTable, p.SubAssmbQuery);
                    _catalog_view_model.CurCatalogView = null;
                    _catalog_view_model.CurCatalogView = editView;
                    this.Cursor = oldCursor;
                }

                // Select same Row as before editing
                if (selectedIndex >= 0 && !_catalog_view_model.CatalogEnvironment.AutoSelectRowInEditMode)
                {
                    // Restoring the selection is queued at Background priority so it runs after
                    // the grid has processed the new view. It is skipped when there was no
                    // selection or when the environment auto-selects rows in edit mode.
                    Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                    {
                        // The old row is looked up by catalog identity because its position in the
                        // edit view may differ. If no match is found, the old index is used
                        // unchanged.
                        if (origSelectedRow != null)
                        {
                            for (int index = 0; index < _catalog_view_model.CurCatalogView.Count; index++)
                            {
                                if (CompareDataRowView(origSelectedRow, _catalog_view_model.CurCatalogView[index]))
                                {
                                    selectedIndex = index;
                                    break;
                                }
                            }
                        }

                        // An index at or past the end, for example because the view shrank, leaves
                        // the selection untouched.
                        if (selectedIndex >= GridView.Items.Count)
                            return;

                        GridView.SelectedIndex = selectedIndex;
                        // Focus goes to the first column's cell when its container is realised,
                        // otherwise to the grid itself.
                        GridView.CurrentCell = new DataGridCellInfo(GridView.Items[selectedIndex], GridView.Columns[0]);
                        var firstColCell = GetCell(GridView.CurrentCell);
                        if (firstColCell != null)
                            firstColCell.Focus();
                        else
                            GridView.Focus();
                    }), DispatcherPriority.Background);
                }
            }
            else
            {

                if (!bCommitChanges)
                {
                    // Cancel path: favorites are reloaded through UpdateFavoriteState, any other
                    // view gets the pre-edit view back, and then the store discards its pending
                    // edits.
                    if (_catalog_view_model.FavoriteMode)
                    {
                        UpdateFavoriteState();
                    }
                    else
                    {
                        _catalog_view_model.CurCatalogView = null;
                        _catalog_view_model.CurCatalogView = _old_edit_datagrid_context;
                    }

                    _catalog_view_model.CatalogStore.rejectEditChanges();
                }
                else
                {
                    // Favorite identities are read from GridView.ItemsSource, so they must be
                    // captured before the view is cleared and the changes are accepted. Outside
                    // favorites mode the list is empty.
                    ObservableCollection<CatalogItemID> favItems = getFavItems();

                    _catalog_view_model.CurCatalogView = null;
                    _catalog_view_model.CatalogStore.acceptEditChanges();
                    _catalog_view_model.CatalogStore.DbStore.getErrorLog();

                    _catalog_view_model.EditMode = false;

                    // After a commit the grid is refilled. Favorites are reset from the captured
                    // list; a previous search is replayed with its last query string, or an empty
                    // string if there was none; with no previous view only DoPreSearch runs.
                    if (_catalog_view_model.FavoriteMode)
                    {
                        CurrentFavorites = favItems;

                        if (!_catalog_view_model.FavoriteMode)
                        {
                            if (String.IsNullOrEmpty(_catalog_view_model.CatalogSearch.LastSearch))
                                CurrentSearchString = String.Empty;
                            else
                                CurrentSearchString = _catalog_view_model.CatalogSearch.LastSearch;
                            DoPreSearch();
                            DoSearch(null, null);
                        }
                        else
                        {
                            DoPreSearch();
                        }
                    }
                    else if (_old_edit_datagrid_context != null)
                    {
                        if (String.IsNullOrEmpty(_catalog_view_model.CatalogSearch.LastSearch))
                            CurrentSearchString = String.Empty;
                        else
                            CurrentSearchString = _catalog_view_model.CatalogSearch.LastSearch;
                        DoPreSearch();
                        DoSearch(null, null);
                    }
                    else
                    {
                        DoPreSearch();
                    }

                    // After a commit the cached search context is reset to an empty key and a null
                    // view.
                    _old_datagrid_context = new KeyValuePair<string, DataView>("", null);
                }

                // Both the cancel and the commit paths drop the saved pre-edit view.
                _old_edit_datagrid_context = null;

            }

            return true;

        }

        /// <summary>
        /// Scans the columns in order and reports the first one with a sort direction, returning
        /// true. If no column is sorted it leaves -1 and null and returns false.
        /// </summary>
        private bool GetSortDetails(ref int colIndex, ref ListSortDirection? dir)
        {
            colIndex = -1;
            dir = null;

            int colCount = GridView.Columns.Count;

            for (int i = 0; i < colCount; i++)
            {
                DataGridColumn col = GridView.Columns[i];
                if (col.SortDirection != null)
                {
                    colIndex = i;
                    dir = col.SortDirection;
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Rows match when their CatalogItemID values are equal, not when they are the same row
        /// object. This is what lets a row be found again in a rebuilt view.
        /// </summary>
        private bool CompareDataRowView(DataRowView drv1, DataRowView drv2)
        {
            var drv1_catItem = GetCatalogItem(drv1, false, false);
            var drv2_catItem = GetCatalogItem(drv2, false, false);
            return drv1_catItem.Equals(drv2_catItem);
        }

        /// <summary>
        /// Applies a single-column sort to the grid's default collection view. The header text is
        /// mapped through getAttrGlobalName to the sort property, and every other column's
        /// SortDirection is cleared. A null direction or an out-of-range index does nothing.
        /// </summary>
        internal void SortColumnInEditMode(int colIndex, ListSortDirection? sortDir = ListSortDirection.Ascending)
        {
            if (sortDir != null)
            {
                ObservableCollection<DataGridColumn> columns = GridView.Columns;
                if (columns != null && colIndex >=0 && colIndex < columns.Count)
                {
                    string propName = columns[colIndex].Header as string;
                    propName = Util.getAttrGlobalName(propName);

                    ICollectionView CatalogGridCView = CollectionViewSource.GetDefaultView(GridView.ItemsSource);
                    CatalogGridCView.SortDescriptions.Clear();
                    CatalogGridCView.SortDescriptions.Add(new SortDescription(propName, sortDir.Value));

                    for (int i = 0; i < columns.Count; i++)
                    {
                        if (i == colIndex)
                        {
                            columns[i].SortDirection = sortDir;
                            continue;
                        }

                        columns[i].SortDirection = null;
                    }

                    CatalogGridCView.Refresh();

                }
            }
        }


        /// <summary>
        /// Handles edit-mode keys before the DataGrid sees them. Ctrl+C, Ctrl+X, Ctrl+V and Delete
        /// go to the copy, delete and Paste helpers, while F2 and plain letters or digits start
        /// editing the current cell.
        /// </summary>
        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            
            // Nothing is handled outside edit mode or with no selected cells.
            if (!_catalog_view_model.EditMode || GridView.SelectedCells.Count == 0)
                return;

            DataGridCellInfo dgCellInfo = GridView.CurrentCell;
            DataGridCell cell = null;

            // get the cell object of the current cell
            cell = GetCell(dgCellInfo);

            // check the focus..
            if (null != cell && !cell.IsKeyboardFocused)
                return;

            if (e.Key == Key.C && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = copy(false);
                return;
            }
            else if (e.Key == Key.X && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Cut is handled only when the cell is not editing; otherwise the key is left
                // unhandled for the editor.
                if (cell != null && !cell.IsEditing)
                {
                    copy(false);
                    delete(false);
                    e.Handled = true;
                    return;
                }
            }
            else if (e.Key == Key.V && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                e.Handled = Paste(false);
                return;
            }
            else if (e.Key == Key.Delete)
            {
                e.Handled = delete(false);
                return;
            }
            else if (e.Key == Key.F2)
            {
                // F2 begins editing and selects the cell's text box content if a text box is
                // found.
                GridView.BeginEdit();
                if (cell != null)
                {
					var cellTextBox = Util.FindVisualChild<TextBox>(cell);
                    if (cellTextBox != null)
                    { 
					    cellTextBox.Focus();
                        cellTextBox.SelectAll();
                    }
                }
                return;
            }
            else if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control && cell != null)
            {
                // Num Lock state is read through Windows Forms; keypad digits count as numbers
                // only while Num Lock is on.
                bool isNumLockOn = System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.NumLock);

                bool isNumber = (e.Key >= Key.D0 && e.Key <= Key.D9) || (isNumLockOn && e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9);
                bool isAlphabet = (e.Key >= Key.A && e.Key <= Key.Z);
                // A plain letter or digit starts editing and selects the existing text. e.Handled
                // stays false, so the key is not swallowed.
                if (isNumber || isAlphabet)
                {
                    GridView.BeginEdit();
                    if (cell != null)
                    { 
					    var cellTextBox = Util.FindVisualChild<TextBox>(cell);
                        if (cellTextBox != null)
                        {
                            cellTextBox.Focus();
                            cellTextBox.SelectAll();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// _isRightClickRowHeader is true only during the updateEditGridCxtMenu call. That call
        /// runs only in edit mode.
        /// </summary>
        private void DataGridRowHeader_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            _isRightClickRowHeader = true;
            if (_catalog_view_model.EditMode)
                updateEditGridCxtMenu(false);
            _isRightClickRowHeader = false;
        }

        private void DataGrid_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Only rows that are new DataRowViews are considered.
            DataGridCellsPresenter presenter = Util.FindVisualChild<DataGridCellsPresenter>(e.Row);
            DataRowView newRow = presenter.Item as DataRowView;

            if (newRow == null || (!newRow.IsNew))
                return;

            // The empty-row check is queued at Background priority because RowEditEnding fires
            // before the row edit is committed.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                DeleteRowIfEmpty(newRow);
            }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Deletes a new row when every column value is null, empty or not a string; one non-empty
        /// string keeps the row. Fields 0 to Columns.Count-1 are read, so five grid columns check
        /// fields 0 through 4.
        /// </summary>
        private void DeleteRowIfEmpty(DataRowView newRow)
        {
            //if everything is empty delete the row
            int columns = GridView.Columns.Count - 1;
            for (int i = 0; i <= columns; i++)
            {
                string text = newRow[i] as string;
                if (!string.IsNullOrEmpty(text))
                    return;
            }
            newRow.Delete();
        }

        /// <summary>
        /// Collects the identity of every row in the grid's DataView in favorites mode. Outside
        /// favorites mode, or when the source is not a DataView, it returns an empty collection.
        /// </summary>
        private ObservableCollection<CatalogItemID> getFavItems()
        {
            ObservableCollection<CatalogItemID> favItems = new ObservableCollection<CatalogItemID>();
            if (_catalog_view_model.FavoriteMode && GridView != null)
            {
                DataView dv = GridView.ItemsSource as DataView;
                if (dv != null)
                {
                    foreach (DataRowView drv in dv)
                    {
                        if (drv == null)
                            continue;

                        CatalogItemID catItem = GetCatalogItem(drv, false, false);
                        favItems.Add(catItem);
                    }
                }
            }
            return favItems;
        }
        
        /// <summary>
        /// Connects to the store, reads category names with their descriptions and passes a
        /// name-to-display-name map to populateCategories. A failed or throwing connection, or a
        /// failed name query, leaves the category list as it was.
        /// </summary>
        private void fillCategoryList()
        {
            try
            {
                AceDataAccessException accessDbException;
                if (!_catalog_view_model.ConnectToCatalogStore(out accessDbException))
                    return;
            }
            catch (AceDataAccessException)
            {
                return;
            }

            Dictionary<string, string> catDescs = new Dictionary<string, string>();
            Dictionary<string, string> catList = null;
            if (!_catalog_view_model.CatalogStore.getComponentCategoryNames(ref catList))
                return;

            string[] catItems = getCatDisplayNames(catList);
            int index = 0;

            // Display names are paired with keys by position. Both loops enumerate the same
            // unmodified dictionary, so they follow the same key order.
            foreach (string cat in catList.Keys)
                catDescs[cat] = catItems[index++];

            populateCategories(catDescs);            
        }

        /// <summary>
        /// Builds "name (description)" for each category, or just the name when the description is
        /// empty. For example, key MOTOR with description Motors gives "MOTOR (Motors)".
        /// </summary>
        private string[] getCatDisplayNames(Dictionary<string, string> catDescs)
        {
            string[] catDispNames = new string[catDescs.Count];
            int nCat = 0;

            foreach (string name in catDescs.Keys)
            {
                string dispName = name;
                if (catDescs[name].Length > 0)
                    dispName = String.Format("{0} ({1})", name, catDescs[name]);
                catDispNames[nCat++] = dispName;
            }

            return catDispNames;
        }
        
        /// <summary>
        /// Keeps at least one column visible. With more than one visible column, every visibility
        /// item among the first _def_vis_col_count entries is enabled. With one or none visible,
        /// checked items are disabled and unchecked ones enabled; for example, the single visible
        /// column's item is disabled so it cannot be unchecked.
        /// </summary>
        private void UpdateMenuItemState(List<IMenuItemData> listMenuItems)
        {
            int cnt = Util.GetVisibleColumnCount(_catalog_view_model.GenConfig.ColumnSettings);

            for (int i = 0; i < _def_vis_col_count; i++)
            {
                ColumnVisibilityMenuItemData colMenu = listMenuItems[i] as ColumnVisibilityMenuItemData;
                if (colMenu != null)
                {
                    if (cnt > 1)
                    {
                        if (!colMenu.IsEnabled)
                            colMenu.IsEnabled = true;
                    }
                    else if (!colMenu.IsChecked)
                    {
                        colMenu.IsEnabled = true;
                    }
                    else if (colMenu.IsEnabled)
                    {
                        colMenu.IsEnabled = false;
                    }
                }
            }
        }

        private void UpdateMenuItemState()
        {
            // Skipped while _suppressMenuItemsUpdate is set, and also when the ColumnHeaderMenu
            // resource or its List<IMenuItemData> source is missing.
            if (_suppressMenuItemsUpdate)
                return;

            ContextMenu headerColCtxMenu = FindResource("ColumnHeaderMenu") as ContextMenu;
            if (headerColCtxMenu == null)
                return;

            List<IMenuItemData> listMenuItems = headerColCtxMenu.ItemsSource as List<IMenuItemData>;
            if (listMenuItems == null)
                return;

            UpdateMenuItemState(listMenuItems);
        }        
        
        /// <summary>
        /// Reapplies a saved column sort to the default collection view and to the column's
        /// SortDirection. A setting with no direction leaves the current sort untouched.
        /// </summary>
        private void RestoreSorting(ColumnSetting colSetting)
        {
            //explicitly set sorting direction
            if (colSetting.SortDirection == null)
                return;

            ICollectionView CatalogGridCView = CollectionViewSource.GetDefaultView(GridView.ItemsSource);
            CatalogGridCView.SortDescriptions.Clear();

            // Any direction other than Ascending is applied as Descending.
            ListSortDirection sortDir = (colSetting.SortDirection == ListSortDirection.Ascending) ? ListSortDirection.Ascending : ListSortDirection.Descending;

            string propName = Util.getAttrGlobalName(colSetting.Name);
            CatalogGridCView.SortDescriptions.Add(new SortDescription(propName, sortDir));
            GridView.Columns[colSetting.Index].SortDirection = sortDir;
            CatalogGridCView.Refresh();
        }

        /// <summary>
        /// Removes the binding on each column's SortDirection, so only locally set values remain.
        /// DoEdit and DoActivateSecondaryDB call it before replacing the grid's view.
        /// </summary>
        private void ClearSortingDataBinding()
        {
            foreach (DataGridColumn col in GridView.Columns)
            {
                BindingOperations.ClearBinding(col, DataGridColumn.SortDirectionProperty);
            }
        }

        /// <summary>
        /// Fills the search box with the default search string for the current category and closes
        /// the history popup. It does nothing before the first lookup has run or in global search
        /// mode.
        /// </summary>
        private void changeCatalogLookupTable()
        {
            if (_isCatLookupFirstTime || _catalog_view_model.IsGlobalSearchMode)
                return;

            CatLkupData catLkupData = new CatLkupData();
            catLkupData.FamilyName = _catalog_view_model.GenConfig.CurrentCategory;

            string query = string.Empty;
            query = _catalog_view_model.getListDefSearchString(catLkupData, true, true);

            // A blank or whitespace-only query becomes an empty string.
            if (String.IsNullOrWhiteSpace(query))
                query = string.Empty;

            CurrentSearchString = query;
            history_list_popup.IsOpen = false;
        }

        public void executeAutoSearch()
        {
            // When _doLookupEmptyAutoSearch is set, DoPreSearch runs first and the first-lookup
            // flag clears, which lets changeCatalogLookupTable act afterwards.
            if (_doLookupEmptyAutoSearch)
            {
                DoPreSearch();
                _isCatLookupFirstTime = false;
            }
            history_list_popup.IsOpen = false; //hide popup if visible
            // The search runs through the DoSearchCommand resource with the search button as the
            // target.
            var cmd = TryFindResource("DoSearchCommand") as RoutedCommand;
            cmd.Execute(null, button_search);

            // If the environment holds lookup data whose manufacturer, catalog and assembly code
            // form a valid identity, that item is selected after the search.
            CatLkupData catInfo = _catalog_view_model.CatalogEnvironment.CatalogLookupData;
            if (catInfo == null)
                return;

            CatalogItemID catItem = new CatalogItemID(catInfo.Mfg, catInfo.CatalogNum, catInfo.AssemblyCode);
            if (catItem.IsValid)
                selectCatalogItem(catItem);
        }

        /// <summary>
        /// Finds the first grid item whose CATALOG, MANUFACTURER and assembly-code columns match
        /// catItem, selects it through selectSingleFullRow and returns true, or returns false when
        /// none matches.
        /// </summary>
        private bool selectCatalogItem(CatalogItemID catItem, bool skipOriginal = false)
        {
            int index = -1;
            bool exists = false;
            DataRowView drView = null;
            string originalValue, originalStyle;
            originalValue = originalStyle = string.Empty;

            foreach (object obj in GridView.ItemsSource)
            {
                index++;

                // With skipOriginal false, catItem.Type and Style must equal empty strings. With
                // it true, they are compared with row columns 3 and 4.
                if (skipOriginal)
                {
                    originalValue = ((DataRowView)obj).Row[3].ToString();
                    originalStyle = ((DataRowView)obj).Row[4].ToString();
                }
                else
                {
                    originalValue = originalStyle = string.Empty;
                }

                //should be as unique as possible, type, style and ASSEMBLYCODE are also checked
                DataRowView dataRow = obj as DataRowView;
                if (dataRow != null &&
                      catItem.CatalogNumber.Equals(dataRow.Row["CATALOG"].ToString()) &&
                      catItem.Manufacturer.Equals(dataRow.Row["MANUFACTURER"].ToString()) &&
                      catItem.AssemblyCode.Equals(dataRow.Row[kAssemblyCode].ToString()) &&
                      catItem.Type.Equals(originalValue) &&
                      catItem.Style.Equals(originalStyle)
                    )
                {
                    // With skipOriginal true, unchanged rows are passed over, so only added or
                    // modified rows are selected; the validation methods below call it this way.
                    if (!skipOriginal || ((DataRowView)obj).Row.RowState != DataRowState.Unchanged)
                    {
                        exists = true;
                        drView = (DataRowView)obj;
                        break;
                    }
                }
            }

            if (!exists || drView == null)
                return false;

            selectSingleFullRow(index);

            return true;
        }

        private void changeHistoryTextBoxColor(bool isHint)
        {
            // Hint text uses the dark grey text colour and real text the normal one. FindResource
            // throws if a key is missing.
            var color = (Color)Application.Current.FindResource("Zallanex.Color.Text.DarkGrey");
            if (!isHint)
                color = (Color)Application.Current.FindResource("Zallanex.Color.Text.Normal_WCAG21");

            searchHistoryTextBox.Foreground = new System.Windows.Media.SolidColorBrush(color);
        }

        /// <summary>
        /// Selects exactly one row, scrolls it into view and makes it the current row.
        /// </summary>
        internal void selectSingleFullRow(int rowIndex)
        {
            GridView.Focus();
            GridView.UnselectAllCells();
            GridView.SelectedIndex = rowIndex;
            // UpdateLayout and ScrollIntoView run before ContainerFromIndex so the row container
            // can exist. Focus and the current cell are set only when it does.
            GridView.UpdateLayout();
            GridView.ScrollIntoView(GridView.Items[rowIndex]);
            var row = GridView.ItemContainerGenerator.ContainerFromIndex(rowIndex) as DataGridRow;
            if (row != null)
            {
                row.Focus();
                GridView.CurrentCell = new DataGridCellInfo(GridView.Items[rowIndex], GridView.Columns[0]);
            }
            // getSelectedRowInfo runs after the new selection is in place.
            getSelectedRowInfo();
        }

        /// <summary>
        /// Nets the table's changes into addedItems and deletedItems: a delete cancels an earlier
        /// add of the same identity, and an add cancels an earlier delete. It then fails on any
        /// identity added twice or deleted twice. Null arguments also return false.
        /// </summary>
        private bool checkDuplicateInModifiedTable(DataTable modifiedTable, Collection<CatalogItemID> addedItems, Collection<CatalogItemID> deletedItems)
        {
            if (modifiedTable == null || addedItems == null || deletedItems == null)
                return false;

            foreach (DataRow row in modifiedTable.Rows)
            {
                // For deleted rows the second argument is true, since a deleted DataRow has no
                // current version to read.
                CatalogItemID addItem = GetCatalogItem(row, row.RowState == DataRowState.Deleted, true);

                switch (row.RowState)
                {
                    case DataRowState.Deleted:
                        if (addedItems.Contains(addItem))
                        {
                            addedItems.Remove(addItem);
                        }
                        else
                        {
                            deletedItems.Add(addItem);
                        }
                        break;
                    case DataRowState.Added:
                        if (deletedItems.Contains(addItem))
                        {
                            deletedItems.Remove(addItem);
                        }
                        else
                        {
                            addedItems.Add(addItem);
                        }
                        break;
                    // A modification counts as deleting the old identity and adding the new one.
                    // For example, if one row changes from A to B and another row is added as A, B
                    // ends up added and nothing is deleted.
                    case DataRowState.Modified:
                        CatalogItemID delItem = GetCatalogItem(row, true, true);
                        if (addedItems.Contains(delItem))
                        {
                            addedItems.Remove(delItem);
                        }
                        else
                        {
                            deletedItems.Add(delItem);
                        }

                        if (deletedItems.Contains(addItem))
                        {
                            deletedItems.Remove(addItem);
                        }
                        else
                        {
                            addedItems.Add(addItem);
                        }                        
                        break;
                }
            }

            foreach (CatalogItemID aItem in addedItems)
            {
                // For example, two rows that both end up as catalog 100 from the same manufacturer
                // give a count of 2. The dialog is shown and the added or modified row with that
                // identity is selected.
                if (addedItems.Count(p => p.Equals(aItem)) > 1)
                {
                    string DupMsg = string.Format("{0}{1}{2}", aItem.CatalogNumber, 'അ', aItem.Manufacturer);
                    if (!String.IsNullOrEmpty(aItem.AssemblyCode))
                        DupMsg += string.Format("{0}{1}", 'അ', aItem.AssemblyCode);

                    TaskDialogHost.Popup(IntPtr.Zero, DupMsg, TaskDialogHost.TaskDialogType.DuplicatedEntry);
                    selectCatalogItem(aItem, true);

                    return false;
                }
            }

            // Distinct uses CatalogItemID equality. Fewer distinct entries than the count means an
            // identity is deleted twice, which fails without showing a dialog.
            if (deletedItems.Distinct().ToArray().Length < deletedItems.Count)
                return false;

            return true;
        }

        /// <summary>
        /// Issues one store query per valid item in the current category and fails on the first
        /// item the store already holds with an equal identity. It then shows the duplicate dialog
        /// and selects the grid row. Invalid items are skipped, and an empty collection returns
        /// true.
        /// </summary>
        private bool checkDuplicatesInAddedItems(Collection<CatalogItemID> catItemsToBeAdded)
        {
            foreach (CatalogItemID aItem in catItemsToBeAdded)
            {
                if (!aItem.IsValid)
                    continue;

                CatalogItemID[] verify = { aItem };
                DataTable dupTable = _catalog_view_model.CatalogStore.getCatalogEntries(CurCategory, verify);
                if (dupTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in dupTable.Rows)
                    {
                        CatalogItemID dupItem = GetCatalogItem(dr, false, true);
                        // Only returned rows whose identity equals aItem count as duplicates.
                        if (aItem.Equals(dupItem))
                        {
                            string DupMsg = string.Format("{0}{1}{2}", aItem.CatalogNumber, 'അ', aItem.Manufacturer);
                            if (!String.IsNullOrEmpty(aItem.AssemblyCode))
                                DupMsg += string.Format("{0}{1}", 'അ', aItem.AssemblyCode);

                            TaskDialogHost.Popup(IntPtr.Zero, DupMsg, TaskDialogHost.TaskDialogType.DuplicatedEntry);
                            selectCatalogItem(aItem, true);

                            return false;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Validates added or modified rows only; deleted and unchanged rows pass. On the first
        /// failure it shows a dialog, selects the row and returns false.
        /// </summary>
        private bool checkInvalidRow(DataRow row)
        {
            if (row.RowState == DataRowState.Added || row.RowState == DataRowState.Modified)
            {
                // Column 1 is checked against the query builder's unsupported table-name
                // characters, and the dialog lists those characters.
                string tableName = row[1].ToString();
                if (!string.IsNullOrEmpty(tableName) && _catalog_view_model.CatalogStore.getQueryBuilder().hasTableNameUnsupportedCharacter(tableName))
                {
                    string invalidEntryMsg = SharedStringResource.taskDlgEditPopupInvalidEntryTitle + 'അ' +
                        string.Format(SharedStringResource.taskDlgSpecialCharNotAllowedInManufacturerMessage, new string(_catalog_view_model.CatalogStore.getQueryBuilder().TableNameUnsupportedCharacters));
                    TaskDialogHost.Popup(IntPtr.Zero, invalidEntryMsg, TaskDialogHost.TaskDialogType.InvalidEntry);

                    CatalogItemID invalidItem = GetCatalogItem(row, false, true);
                    selectCatalogItem(invalidItem, true);
                    return false;
                }

                // Empty required columns are listed by local attribute name, one per line; two
                // empty required columns give two lines in one dialog.
                string missingFields = string.Empty;
                foreach (int index in NotNullColumnIndexes)
                {
                    if (string.IsNullOrEmpty(row[index].ToString()))
                        missingFields += Util.getAttrLocalName(row.Table.Columns[index].ColumnName) + "\n";
                }
                if (missingFields.Length > 0)
                {
                    TaskDialogHost.Popup(IntPtr.Zero, missingFields, TaskDialogHost.TaskDialogType.MissingFields);
                    
                    CatalogItemID invalidItem = GetCatalogItem(row, false, true);
                    selectCatalogItem(invalidItem, true);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Stops at the first invalid row, so only one dialog appears. A null table counts as
        /// invalid.
        /// </summary>
        private bool checkInvalidRows(DataTable modifiedTable)
        {
            if (modifiedTable == null)
                return false;

            foreach (DataRow row in modifiedTable.Rows)
            {
                if (!checkInvalidRow(row)) return false;
            }
            return true;
        }
    }
}
