/*
 * Supplies the behaviour behind a WPF catalog grid. It tears down the item popup window, adds and
 * removes favorites, and validates new catalog and footprint database paths from the settings
 * dialog. It also runs the web-link, assembly-details and insert-footprint commands, builds and
 * binds the DataGrid columns, and checks cell edits in edit mode. Most methods read the shared
 * `_catalog_view_model`, which `InitializeInternal` assigns and makes the `DataContext`; until
 * then `ColumnSetting_PropertyChanged` ignores changes. Popup actions and commands rely on
 * `_selected_CatItem` and `_selected_RowInfo` being set by selection code. Cell validation is a
 * two-step hand-off: `DataGrid_CellEditEnding` records a failure in `_cellValidation` and
 * `_errorcell`, and the next `DataGrid_SelectedCellsChanged` moves selection and focus back to
 * that cell.
 */
using Autodesk.Electrical.AceDataStore.Common;
using Autodesk.Electrical.ConfigUtil;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Interaction logic for CatalogGrid.xaml
    /// </summary>
    public partial class CatalogGrid : Grid, INotifyPropertyChanged
    {
        /// <summary>
        /// Detaches the popup's button, key and Closing handlers and drops the `_popupWnd`
        /// reference, so a closed popup keeps no delegates pointing back at this grid. The null
        /// check turns a second call for the same window into a no-op.
        /// </summary>
        private void _popupWnd_Closing(object sender, CancelEventArgs e)
        {
            if (_popupWnd != null)
            {
                _popupWnd.BrowseBtnClick -= new PopupWindow.BrowseBtnClickHandler(_popupWnd_BrowseBtnClick);
                _popupWnd.SymbolBtnClick -= new PopupWindow.SymbolBtnClickHandler(_popupWnd_SymbolBtnClick);
                _popupWnd.EscapeKeyInput -= new PopupWindow.EscapeKeyInputHandler(_popupWnd_EscapeKeyInput);
                _popupWnd.AcceptBtnClick -= new PopupWindow.AcceptBtnClickHandler(_popupWnd_AcceptBtnClick);
                _popupWnd.AddFavBtnClick -= new PopupWindow.AddFavBtnClickHandler(AddFavoriteBtnClick);
                _popupWnd.RemoveFavBtnClick -= new PopupWindow.RemoveFavBtnClickHandler(RemoveFavoriteBtnClick);
                _popupWnd.GotoWeblinkClick -= new PopupWindow.GotoWeblinkHandler(_popupWnd_GotoWebLinkClick);
                _popupWnd.AssemblyDetailsBtnClick -= new PopupWindow.AssemblyDetailsBtnClickHandler(_popupWnd_AssemblyDetailsBtnClick);
                _popupWnd.InsertFootprintBtnClick -= new PopupWindow.InsertFootprintBtnClickHandler(_popupWnd_InsertFootprintBtnClick);
                // The Closing handler itself is removed last, so this method will not run again
                // for this window instance.
                _popupWnd.Closing -= new CancelEventHandler(_popupWnd_Closing);
                _popupWnd = null;
            }
        }

        /// <summary>
        /// Only EMX mode reports a missing category; in every other mode this call does nothing.
        /// The body is built from the title, the header and the formatted message, joined with a
        /// separator character, with curCat inserted into the message's format placeholder.
        /// </summary>
        private void sendCategoryNotFoundMsg(string curCat)
        {
            if (_catalog_view_model.ModeType == Mode.EMX)
            {
                string msg = String.Format(SharedStringResource.taskDlgCategoryNotFoundMessage, curCat);
                string body = SharedStringResource.taskDlgCategoryNotFoundTitle + "അ" + SharedStringResource.taskDlgCategoryNotFoundHeader + "അ" + msg;
                TaskDialogHost.Popup(0, body, TaskDialogHost.TaskDialogType.InvalidEntry);
            }
        }

        /// <summary>
        /// Handle the Add to Favorites Window click event.
        /// </summary>
        private void AddFavoriteBtnClick()
        {
            // The popup is closed before any guard, so it is gone even when the method returns
            // early below.
            DestroyPopupWindow();
            ObservableCollection<CatalogItemID> currentFavs = CurrentFavorites;
            if (currentFavs == null || GridView == null)
                return;

            if (GridView.SelectedItems.Count > 0)
            {
                // An item already held in `_selected_CatItem` is reused as is. Only when it is
                // null is the item derived, from `SelectedItems[0]`, so with several rows selected
                // only the first one counts.
                if(_selected_CatItem == null)
                {
                    DataRowView drv = GridView.SelectedItems[0] as DataRowView;
                    CatalogItemID item = GetCatalogItem(drv, false, false);
                    _selected_CatItem = item;
                }

                // The `Contains` check keeps the favorites free of duplicates, using
                // `CatalogItemID`'s own equality.
                if (!currentFavs.Contains(_selected_CatItem))
                {
                    currentFavs.Add(_selected_CatItem);
                    // The collection was already changed in place. Assigning it back sends the
                    // change through the `CurrentFavorites` setter, which runs only when an item
                    // was actually added.
                    CurrentFavorites = currentFavs;
                }
            }
        }

        /// <summary>
        /// Handle the Remove from Favorites Window click event.
        /// </summary>
        private void RemoveFavoriteBtnClick()
        {
            DestroyPopupWindow();
            ObservableCollection<CatalogItemID> currentFavs = CurrentFavorites;
            // Uses the same guards as `AddFavoriteBtnClick`, folded into one condition; with no
            // favorites, no grid or no selection, only the popup is closed.
            if (currentFavs != null && GridView != null && GridView.SelectedItems.Count > 0)
            {
                if (_selected_CatItem == null)
                {
                    DataRowView drv = GridView.SelectedItems[0] as DataRowView;
                    CatalogItemID item = GetCatalogItem(drv, false, false);
                    _selected_CatItem = item;
                }

                if (currentFavs.Contains(_selected_CatItem))
                {
                    // When the item is not in the favorites, nothing is removed and the setter is
                    // not called.
                    currentFavs.Remove(_selected_CatItem);
                    CurrentFavorites = currentFavs;
                }
            }
        }

        private void _popupWnd_EscapeKeyInput()
        {
            // Close popup
            DestroyPopupWindow();
        }

        /// <summary>
        /// Passes the settings window's help request to `OnOptionsHelp` with the original sender
        /// and arguments. With no subscribers nothing happens.
        /// </summary>
        private void settingsWnd_OnHelp(object sender, System.EventArgs e)
        {
            if (OnOptionsHelp != null)
            {
                OnOptionsHelp.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Decides whether the database paths entered in the settings dialog can be accepted,
        /// returning the verdict in `rtn` and the failing database in `dbInvalidType`. The checks
        /// run in this order: file existence (Access mode only), catalog schema, then footprint
        /// schema outside Inventor mode. The first failure skips the rest. Any exception escaping
        /// the checks sets `rtn` to false and shows a connection error popup.
        /// </summary>
        private void settingsWnd_OnEditOKClick(object hWnd, DbStoreMode dbMode, string dbPath, string dbFpPath, ref bool rtn, out DbInvalidationType dbInvalidType)
        {
            // Both results get defaults before the try, so the out parameter is assigned on every
            // path, including the early returns and the catch.
            rtn = true;
            dbInvalidType = DbInvalidationType.Unknown;
            try
            {
                // File existence is checked only for Access databases; other store modes go
                // straight to schema validation below.
                if (dbMode == DbStoreMode.AccessDatabase)
                {
                    if (!System.IO.File.Exists(dbPath))
                    {
                        string body =
                            SharedStringResource.taskDlgMissingDBCatDbHeader + "അ" +
                            SharedStringResource.taskDlgMissingDBCatDbMessage + "\n\n" +
                            SharedStringResource.taskDlgINVHelpMessage;
                        TaskDialogHost.Popup(GetIntPtrHandleFromWindow(hWnd), body, TaskDialogHost.TaskDialogType.DatabaseAccessError);
                        rtn = false;
                        return;
                    }

                    // The footprint database is checked only outside Inventor mode. A missing
                    // footprint file returns with rtn false and dbInvalidType Unknown.
                    if (!_catalog_view_model.CatalogEnvironment.IsInventorMode)
                    {
                        if (!System.IO.File.Exists(dbFpPath))
                        {
                            string body =
                                SharedStringResource.taskDlgMissingDBFootprintDbHeader + "അ" +
                                SharedStringResource.taskDlgMissingDBFootprintDbMessage + "\n\n" +
                                SharedStringResource.taskDlgINVHelpMessage;
                            TaskDialogHost.Popup(GetIntPtrHandleFromWindow(hWnd), body, TaskDialogHost.TaskDialogType.DatabaseAccessError);
                            rtn = false;
                            return;
                        }
                    }
                }

                // Example: if the catalog schema fails, `rtn` becomes false and the type becomes
                // `CatalogDbInvalid`. The footprint check is then skipped, because the block below
                // requires `rtn` to be true.
                rtn = IsValidCatalogDatabase(dbMode, dbPath, hWnd);
                if (!rtn)
                    dbInvalidType = DbInvalidationType.CatalogDbInvalid;

                if (rtn && !_catalog_view_model.CatalogEnvironment.IsInventorMode)
                {
                    // A footprint failure replaces the type with `FootprintDbInvalid`. In Inventor
                    // mode the footprint database is never validated here.
                    rtn = rtn && IsValidFootprintDatabase(dbMode, dbFpPath, hWnd);
                    if (!rtn)
                        dbInvalidType = DbInvalidationType.FootprintDbInvalid;
                }
            }
            catch (Exception ex)
            {
                rtn = false;
                DatabaseConnectionErrorPopup(ex, null, AceDbType.Product);
            }
        }

        /// <summary>
        /// Opens a store on dbPath and validates its schema as a Product database; `true` comes
        /// back only when the validator accepts it and nothing throws. A schema mismatch shows an
        /// invalid-schema dialog with the INV help text. An `AceDataAccessException` shows the
        /// connection error popup instead, and any other exception shows the invalid-schema dialog
        /// with the ACE help text.
        /// </summary>
        private bool IsValidCatalogDatabase(DbStoreMode dbMode, string dbPath, object hWnd)
        {
            bool IsValid = true;
            ICatalogStore store = null;

            try
            {
                store = CatalogStoreFactory.Instance.CreateCatalogStore(dbMode, dbPath);
                // The validator is built from the template database path obtained from the view
                // model, and the store opened on dbPath is the one checked against it.
                string templDbPath = CatalogGridViewModel.GetInstance(true).GetTemplateDatabasePath();
                if (!CatalogStoreFactory.Instance.CreateAceDatabaseValidator(dbMode, templDbPath).validate(store, AceDbType.Product, false))
                {
                    string body =
                        SharedStringResource.taskDlgInvalidCatDbHeader + "അ" +
                        SharedStringResource.taskDlgInvalidCatDbMessage + "\n\n" +
                        SharedStringResource.taskDlgINVHelpMessage;
                    TaskDialogHost.Popup(GetIntPtrHandleFromWindow(hWnd), body, TaskDialogHost.TaskDialogType.DatabaseInvalidSchemaError);
                    IsValid = false;
                }
            }
            catch (AceDataAccessException exception)
            {
                IsValid = false;
                DatabaseConnectionErrorPopup(exception, hWnd, AceDbType.Product);
            }
            catch
            {
                IsValid = false;
                string body =
                    SharedStringResource.taskDlgInvalidCatDbHeader + "അ" +
                    SharedStringResource.taskDlgInvalidCatDbMessage + "\n\n" +
                    SharedStringResource.taskDlgACEHelpMessage;
                TaskDialogHost.Popup(GetIntPtrHandleFromWindow(hWnd), body, TaskDialogHost.TaskDialogType.DatabaseInvalidSchemaError);
            }
            finally
            {
                // The finally block disconnects the store whether validation passed, failed or
                // threw. If `CreateCatalogStore` itself threw, `store` is still null and there is
                // nothing to disconnect.
                if (store != null)
                    store.DbStore.disconnect();
            }

            return IsValid;
        }

        /// <summary>
        /// Follows the same pattern as `IsValidCatalogDatabase`, but for the Footprint database
        /// type. Here the validator is built from dbFpPath itself rather than from a template path.
        /// </summary>
        private bool IsValidFootprintDatabase(DbStoreMode dbMode, string dbFpPath, object hWnd)
        {
            bool IsValid = true;
            IFootprintStore store = null;

            try
            {
                store = CatalogStoreFactory.Instance.CreateFootprintStore(dbMode, dbFpPath);
                if (!CatalogStoreFactory.Instance.CreateAceDatabaseValidator(dbMode, dbFpPath).validate(store, AceDbType.Footprint, false))
                {
                    string body =
                       SharedStringResource.taskDlgInvalidFootprintDbHeader + "അ" +
                       SharedStringResource.taskDlgInvalidFootprintDbMessage + "\n\n" +
                       SharedStringResource.taskDlgINVHelpMessage;
                    TaskDialogHost.Popup(GetIntPtrHandleFromWindow(hWnd), body, TaskDialogHost.TaskDialogType.DatabaseInvalidSchemaError);
                    IsValid = false;
                }
            }
            catch (AceDataAccessException exception)
            {
                IsValid = false;
                DatabaseConnectionErrorPopup(exception, hWnd, AceDbType.Footprint);
            }
            catch
            {
                IsValid = false;
                string body =
                    SharedStringResource.taskDlgInvalidFootprintDbHeader + "അ" +
                    SharedStringResource.taskDlgInvalidFootprintDbMessage + "\n\n" +
                    SharedStringResource.taskDlgACEHelpMessage;
                TaskDialogHost.Popup(GetIntPtrHandleFromWindow(hWnd), body, TaskDialogHost.TaskDialogType.DatabaseInvalidSchemaError);
            }
            finally
            {
                if (store != null)
                    store.DbStore.disconnect();
            }

            return IsValid;
        }

        /// <summary>
        /// Opens `_selected_RowInfo.Weblink` through the shell. When that raises a
        /// `Win32Exception`, a dialog is shown and `e.Handled` stays false. Other exception types
        /// are not caught here.
        /// </summary>
        private void GotoWebLink(object sender, ExecutedRoutedEventArgs e)
        {
            string url = _selected_RowInfo.Weblink;
            try
            {
                // `UseShellExecute` set to true hands the string to the shell, so a URL opens in
                // its registered handler instead of being launched as an executable path.
                Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
                e.Handled = true;
            }
            catch (Win32Exception)
            {
                // The web link could not be opened, so report it with a TaskDialog
                TaskDialogHost.Popup(IntPtr.Zero, string.Empty, TaskDialogHost.TaskDialogType.UnableToOpenWeblink);
            }
        }

        /// <summary>
        /// Raises `OnPopupWnd_AssemblyDetailsBtnClick` with the current category from `GenConfig`
        /// and the selected row info; with no subscribers the command does nothing.
        /// </summary>
        private void OpenAssemblyDetails(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnPopupWnd_AssemblyDetailsBtnClick != null)
            {
                OnPopupWnd_AssemblyDetailsBtnClick(_catalog_view_model.GenConfig.CurrentCategory, _selected_RowInfo);
            }
        }

        /// <summary>
        /// Raises `OnPopupWnd_InsertFootprintBtnClick` with the selected row info only; with no
        /// subscribers the command does nothing.
        /// </summary>
        private void InsertFootprint(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnPopupWnd_InsertFootprintBtnClick != null)
            {
                OnPopupWnd_InsertFootprintBtnClick(_selected_RowInfo);
            }
        }

        #region Events for DataGrid

        /// <summary>
        /// This is an event triggered in 2 scenarios. 
        /// 1. When there is a refresh, each time a category is displayed, it might have a 
        /// different set of columns. The number of (auto-generated) columns can get changed 
        /// either to a lesser number or a greater number than the current set of columns. 
        /// 2. When the application starts up, this event is triggered once before setting the
        /// data context
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataGrid_OnAutoGeneratedColumns(object sender, EventArgs e)
        {
            // The count covers whatever auto-generation produced for the current view; with no
            // columns there is nothing to localize, bind or configure.
            int cnt = GridView.Columns.Count;
            if (cnt == 0) return;

            for (int idx = 0; idx < cnt; idx++)
            {
                // Headers are localized first, so both the edit-mode branch and the
                // `ColumnSetting.Name` values assigned later see the localized text.
                GridView.Columns[idx].Header = Util.getAttrLocalName(GridView.Columns[idx].Header as string);
            }
            //This condition is in place to avoid a crash that occurs if you 
            //open the Edit dialog before you select a catalog.
            if (_catalog_view_model.EditMode)
            { 
                // In edit mode the column at index 18 is hidden and all others are shown. Freezing
                // is cleared, and the persisted `ColumnSetting` objects are neither touched nor
                // bound to the columns.
                for (int idx = 0; idx < cnt; idx++)
                {
                    GridView.Columns[idx].Visibility = idx == 18 ? Visibility.Hidden : Visibility.Visible;
                }
                GridView.FrozenColumnCount = 0;
                return;
            }

            ObservableCollection<ColumnSetting> columnSettings = _catalog_view_model.GenConfig.ColumnSettings;

            // An empty settings list means no saved layout, so settings are created from the
            // columns below. Otherwise the existing settings are matched to the columns by
            // position.
            bool is_first_time = (columnSettings.Count == 0);
            foreach (ColumnSetting cs in columnSettings)
            {
                // Handlers are detached before the loop below re-attaches them, so each setting
                // keeps exactly one subscription across repeated regenerations.
                cs.PropertyChanged -= ColumnSetting_PropertyChanged;
            }
            if (!is_first_time)
            {
                // When the new view has more columns than saved settings, the extra ones get new
                // settings that start hidden. Example: 20 columns and 15 settings give 5 new
                // settings; `columnSettings.Count` grows on each pass, so they pick columns 15 to
                // 19 in turn. With fewer columns than settings nothing is removed, and the surplus
                // settings are simply not reached by the loop below.
                if (cnt > columnSettings.Count)
                {
                    int new_cnt = cnt - columnSettings.Count;
                    for (int i = 0; i < new_cnt; i++)
                    {
                        DataGridColumn column = GridView.Columns[columnSettings.Count];
                        ColumnSetting colSetting = new ColumnSetting(column, GridView.Columns.IndexOf(column));
                        colSetting.Visibility = Visibility.Hidden;
                        columnSettings.Add(colSetting);
                    }
                }
            }

            // Returning here leaves the columns unbound from their settings and the settings
            // without `PropertyChanged` handlers, because all of that happens in the loop below.
            ContextMenu headerMenu = FindResource("ColumnHeaderMenu") as ContextMenu;
            if (headerMenu == null)
                return;

            // `colCount` starts at -1 and is incremented first, so inside the loop it equals the
            // column's position in `GridView.Columns`.
            int colCount = -1;
            List<IMenuItemData> colVisibilityItems = new List<IMenuItemData>();
            foreach (DataGridColumn column in GridView.Columns)
            {
                colCount++;
                ColumnSetting colSetting;
                if (is_first_time)
                {
                    // The count is read before the `Add` below, so the first `_def_vis_col_count`
                    // columns stay visible and every later column is hidden. Example: with a value
                    // of 10, the eleventh column onward starts hidden.
                    if (columnSettings.Count >= _def_vis_col_count)
                    {
                        column.Visibility = Visibility.Hidden;
                    }
                    colSetting = new ColumnSetting(column, GridView.Columns.IndexOf(column));
                    columnSettings.Add(colSetting);
                }
                else
                {
                    // Each existing setting takes the current column's index and localized header,
                    // so a saved layout follows the columns of the new view by position.
                    columnSettings[colCount].Index = GridView.Columns.IndexOf(column);
                    columnSettings[colCount].Name = column.Header.ToString();
                    colSetting = columnSettings[colCount];
                    // A stored sort direction is re-applied through `RestoreSorting`; settings
                    // with no stored direction are left unsorted.
                    if (colSetting.SortDirection != null)
                        RestoreSorting(colSetting);
                }
                colSetting.PropertyChanged += ColumnSetting_PropertyChanged;

                
                // The four two-way bindings make the `ColumnSetting` the source for visibility,
                // display index, width and sort direction. User changes on a column flow into its
                // setting, and setting changes flow back to the column.
                Binding bind1 = new Binding("Visibility");
                bind1.Source = colSetting;
                bind1.Mode = BindingMode.TwoWay;
                BindingOperations.SetBinding(column, DataGridColumn.VisibilityProperty, bind1);

                Binding bind2 = new Binding("DisplayIndex");
                bind2.Source = colSetting;
                bind2.Mode = BindingMode.TwoWay;
                BindingOperations.SetBinding(column, DataGridColumn.DisplayIndexProperty, bind2);

                Binding bind3 = new Binding("Width");
                bind3.Source = colSetting;
                bind3.Mode = BindingMode.TwoWay;
                BindingOperations.SetBinding(column, DataGridColumn.WidthProperty, bind3);

                Binding bind4 = new Binding("SortDirection");
                bind4.Source = colSetting;
                bind4.Mode = BindingMode.TwoWay;
                BindingOperations.SetBinding(column, DataGridColumn.SortDirectionProperty, bind4);

                // Only the first `_def_vis_col_count` columns get a visibility entry in the header
                // menu; the remaining columns are reached through the More command added after the
                // loop.
                if (colVisibilityItems.Count < _def_vis_col_count)
                {
                    ColumnVisibilityMenuItemData newItem = new ColumnVisibilityMenuItemData(colSetting);
                    colVisibilityItems.Add(newItem);
                }
            }

            // Reload the persisted value
            GridView.FrozenColumnCount = _catalog_view_model.GenConfig.FrozenColumnCount;

            CommandMenuItemData cmdMenuItem = new CommandMenuItemData();
            cmdMenuItem.Header = StringResource.menuItemMore;
            cmdMenuItem.Command = FindResource("MoreColumnsCommand") as RoutedCommand;
            colVisibilityItems.Add(cmdMenuItem);

            cmdMenuItem = new CommandMenuItemData();
            // The header text follows the frozen count just reloaded, so the one command reads as
            // Freeze or Unfreeze depending on the current state.
            cmdMenuItem.Header = GridView.FrozenColumnCount > 0 ? StringResource.menuItemUnfreezeColumn : StringResource.menuItemFreezeColumn;
            cmdMenuItem.Command = FindResource("FreezeOrUnfreezeColumnsCommand") as RoutedCommand;
            colVisibilityItems.Add(cmdMenuItem);

            cmdMenuItem = new CommandMenuItemData();
            cmdMenuItem.Header = StringResource.menuItemRestoreDefaults;
            cmdMenuItem.Command = FindResource("RestoreColumnsDefaultsCommand") as RoutedCommand;
            colVisibilityItems.Add(cmdMenuItem);

            // The menu shows the visibility entries followed by More, Freeze/Unfreeze and Restore
            // Defaults, and `UpdateMenuItemState` is then given that full list.
            headerMenu.ItemsSource = colVisibilityItems;
            UpdateMenuItemState(colVisibilityItems);
        }

        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (_catalog_view_model == null || !_catalog_view_model.EditMode)
            {
                return;
            }

            string srtClmnName = e.PropertyName;
            // The index is looked up in the underlying `DataTable`, not in the grid, and is -1
            // when the name is not found there.
            int strClmIndex = _catalog_view_model.CurCatalogView.Table.Columns.IndexOf(srtClmnName);
            string linkedDrpName = null;
            int linkedIndex = -1;

            if (strClmIndex == 7)
            {
                linkedIndex = 8;
                linkedDrpName = _catalog_view_model.CurCatalogView.Table.Columns[linkedIndex].ColumnName;
            }
            else if (strClmIndex == 8)
            {
                linkedIndex = 7;
                linkedDrpName = _catalog_view_model.CurCatalogView.Table.Columns[linkedIndex].ColumnName;
            }

            DataTemplate cellTemplate = GetCellDataTemplate(srtClmnName, strClmIndex);
            DataTemplate editcellkey = GetEditCellDataTemplate(srtClmnName, strClmIndex, linkedDrpName);

            if (editcellkey == null || cellTemplate == null)
            {
                return;
            }

            DataGridTemplateColumn dataGridTemplateColumn = new DataGridTemplateColumn();
            dataGridTemplateColumn.CanUserSort = false;
            dataGridTemplateColumn.SortMemberPath = srtClmnName;
            // The raw property name set as the header here is replaced by the localized name in
            // `DataGrid_OnAutoGeneratedColumns`.
            dataGridTemplateColumn.Header = srtClmnName;
            dataGridTemplateColumn.CellTemplate = cellTemplate;
            dataGridTemplateColumn.CellEditingTemplate = editcellkey;
            e.Column = dataGridTemplateColumn;
        }

        /// <summary>
        /// Only visibility changes refresh the header menu state. Changes arriving before
        /// `InitializeInternal` sets the `DataContext` are ignored.
        /// </summary>
        private void ColumnSetting_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.DataContext == null)
                return;

            ColumnSetting colSetting = sender as ColumnSetting;
            if (colSetting == null)
                return;

            if (("Visibility" == e.PropertyName))
            {
                UpdateMenuItemState();
            }
        }

        /// <summary>
        /// The new-item placeholder row gets the asterisk header template only if it has none yet.
        /// Any other row has its header template cleared, so a row container that previously showed
        /// the placeholder does not keep the asterisk.
        /// </summary>
        private void DataGrid_LoadingRow(object sender, DataGridRowEventArgs e)
        {
            if (e.Row.DataContext == CollectionView.NewItemPlaceholder)
            {
                if (e.Row.HeaderTemplate == null)
                {
                    e.Row.HeaderTemplate = (DataTemplate)datagrid_catalog.FindResource("AsteriskTemplate");
                }
            }
            else
            {
                e.Row.HeaderTemplate = null;
            }
        }

        /// <summary>
        /// A button in the editing element gets the command chosen for the column's position in
        /// `GridView.Columns`, not its display index. Disabled buttons are left unchanged.
        /// </summary>
        private void DataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            Button button = Util.FindVisualChild<Button>(e.EditingElement);
            if (button != null && button.IsEnabled)
            {
                button.Command = GetCommand(GridView.Columns.IndexOf(e.Column));
            }
        }

        /// <summary>
        /// Resetting `_cellValidation` to true first means only this edit's outcome counts.
        /// Canceled edits skip validation, but the drop-down list additions below happen regardless
        /// of cancellation or validation result.
        /// </summary>
        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            _cellValidation = true;

            Button button = Util.FindVisualChild<Button>(e.EditingElement);

            // Display indexes 7 and 8 are the linked drop-down columns; a typed value not yet in
            // their shared list is appended so later edits offer it. Index 7 feeds the
            // kAssemblyCode list, index 8 the kAssemblyList list.
            if (e.Column.DisplayIndex == 7 || e.Column.DisplayIndex == 8)
            {
                TextBox textBox = Util.FindVisualChild<TextBox>(e.EditingElement);
                if (textBox != null && !string.IsNullOrEmpty(textBox.Text))
                {
                    List<string> newList = null;
                    if (e.Column.DisplayIndex == 7)
                    {
                        newList = Resources[kAssemblyCode] as List<string>;
                    }
                    else
                    {
                        newList = Resources[kAssemblyList] as List<string>;
                    }

                    // `List.Contains` compares case-sensitively, so typing "abc" and then "ABC"
                    // adds both entries.
                    if (!newList.Contains(textBox.Text))
                    {
                        newList.Add(textBox.Text);
                    }
                }
            }

            if(e.EditAction != DataGridEditAction.Cancel)
            {
                if (!validateCell(e.Column.DisplayIndex, e))
                {
                    _cellValidation = false;
                    // The first selected cell is recorded as the failing one, for
                    // `DataGrid_SelectedCellsChanged` to restore selection and focus to.
                    _errorcell = GridView.SelectedCells[0];
                };
            }
        }

        /// <summary>
        /// Returns false after showing a dialog for the first rule the text breaks; empty text, or
        /// no TextBox in the editor, always passes. The max-length check applies to every column
        /// first. After that, one branch is chosen by display index, comparing against fixed
        /// numbers and against extended-attribute indexes reported by the catalog store, and the
        /// earliest matching branch in the chain wins.
        /// </summary>
        private bool validateCell(int displayIndex, DataGridCellEditEndingEventArgs e)
        {
            TextBox textBox = Util.FindVisualChild<TextBox>(e.EditingElement);

            int column_index = e.Column.DisplayIndex;

            if (textBox != null && !string.IsNullOrEmpty(textBox.Text))
            {
                // A non-empty return names the column whose length limit the text exceeds, and
                // that name is shown in the dialog.
                string exceededColumn = _catalog_view_model.CatalogStore.checkEditMaxLength(textBox.Text, column_index);

                if (!string.IsNullOrEmpty(exceededColumn))
                {
                    string body = SharedStringResource.taskDlgExceedCharLengthMessage + "അ" + exceededColumn;
                    TaskDialogHost.Popup(IntPtr.Zero, body, TaskDialogHost.TaskDialogType.CellExceededMaxLength);
                    return false;
                }
                else if (displayIndex == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.Internal_Jumpers))
                {
                    try
                    {
                        // Accepts whole numbers from 1 to 99. "0", "100", "abc" and values too
                        // large for an int all end in the catch and show the same term-level
                        // dialog.
                        int tl = Convert.ToInt32(textBox.Text);
                        if (tl <= 0 || tl >= 100)
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        TaskDialogHost.Popup(IntPtr.Zero, string.Empty, TaskDialogHost.TaskDialogType.DataGridInvalidTermLevel);
                        return false;
                    }
                }
                else if (displayIndex == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.Width))
                {
                    // The text is a comma-separated list of integers with empty parts skipped.
                    // Example: "3,,4" and "3," pass, while "3,a" fails on "a".
                    int witdh = -1;
                    if (!string.IsNullOrEmpty(textBox.Text))
                    {
                        foreach (var w in textBox.Text.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (!int.TryParse(w, out witdh))
                            {
                                TaskDialogHost.Popup(IntPtr.Zero, string.Empty, TaskDialogHost.TaskDialogType.DataGridInvalidTermWPC);
                                return false;
                            }
                        }
                    }
                }
                else if (displayIndex == 16 || displayIndex == 17)
                {
                    // Display index 16 rejects every invalid file-name character; 17 rejects the
                    // same set minus the backslash and forward slash.
                    char[] invalidChars = Path.GetInvalidFileNameChars();
                    if (displayIndex == 17)
                    {
                        //Prevent "/" are replace with '_'. For Autogenerated SchBlock names have to remain same for QuickPaste to work
                        //Conversion to list is done so that the value of InvalidFileChars which is authority can be left unchanged.
                        //And more importantly else the excpetions you will have to catch and engage will increase
                        var invalidCharsList = invalidChars.ToList();
                        invalidCharsList.Remove('\\');
                        invalidCharsList.Remove('/');
                        invalidChars = invalidCharsList.ToArray();
                    }
                    // A null result from the parser is reported as a duplicated entry titled "2D
                    // Blocks" or "3D Part". Keys starting with a parenthesis followed by a double
                    // quote are skipped by the character check.
                    OrderedDictionary od = CatalogStringBuilder.ParseSymbolString(textBox.Text);
                    // Control characters are dropped only from the text shown in the dialog; the
                    // check below still uses the full `invalidChars` set.
                    var strInvalidChars = new string(invalidChars.Where(c => !char.IsControl(c)).ToArray());
                    if (od != null)
                    {
                        foreach (string key in od.Keys)
                        {
                            if (!key.StartsWith("(\"", StringComparison.Ordinal))
                                if (key.IndexOfAny(invalidChars) >= 0)
                                {
                                    string body = SharedStringResource.taskDlgInvalidCharHeader +
                                    "അ" + strInvalidChars;
                                    TaskDialogHost.Popup(IntPtr.Zero, body, TaskDialogHost.TaskDialogType.DataGridInvalidChar);
                                    return false;
                                }
                        }
                    }
                    else
                    {
                        string title = string.Empty;
                        if (displayIndex == 16)
                        {
                            title = "2D Blocks";
                        }
                        else
                        {
                            title = "3D Part";
                        }

                        TaskDialogHost.Popup(IntPtr.Zero, title, TaskDialogHost.TaskDialogType.EditDlgDuplicatedEntry);
                        return false;
                    }
                }
                else if (displayIndex == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.PinList_Input) ||
                    displayIndex == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.PinList_Output))
                {
                    if (!string.IsNullOrEmpty(textBox.Text))
                    {
                        // Each parsed pin pair is rejected if either side contains an asterisk. A
                        // null parse result is reported as a duplicated "Pins" entry.
                        List<KeyValuePair< string, string>> pl = CatalogStringBuilder.ParsePinlistString(textBox.Text);
                        if (pl != null)
                        {
                            foreach (var kvp in pl)
                            {
                                if (kvp.Key.Contains('*') ||
                                    kvp.Value.Contains('*'))
                                {
                                    string body = SharedStringResource.taskDlgInvalidCharHeader +
                                    "അ" + "*";
                                    TaskDialogHost.Popup(IntPtr.Zero, body, TaskDialogHost.TaskDialogType.DataGridInvalidPinList);
                                    return false;
                                }
                            }
                        }
                        else
                        {
                            string title = "Pins";
                            TaskDialogHost.Popup(IntPtr.Zero, title, TaskDialogHost.TaskDialogType.EditDlgDuplicatedEntry);
                            return false;
                        }
                    }
                }
                else if (displayIndex == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.SectionList_Input) ||
                    displayIndex == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.SectionList_Output))
                {
                    if (!string.IsNullOrEmpty(textBox.Text))
                    {
                        // Entries are split on semicolons with empty parts dropped and compared
                        // case-sensitively. Example: "A;B;A" fails, while "A;a" and "A;;B" pass.
                        bool duplicateEntry = false;
                        List<string> tmpList = new List<string>();
                        foreach (var w in textBox.Text.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                        {
                            if (tmpList.Contains(w))
                            {
                                duplicateEntry = true;
                                break;
                            }
                            tmpList.Add(w);
                        }

                        if (duplicateEntry)
                        {
                            string title = "Pins";
                            TaskDialogHost.Popup(IntPtr.Zero, title, TaskDialogHost.TaskDialogType.EditDlgDuplicatedEntry);
                            return false;
                        }
                    }
                }
                else if (
                    displayIndex == 1 &&
                    _catalog_view_model.CatalogStore.getQueryBuilder().hasTableNameUnsupportedCharacter(textBox.Text))
                {
                    string body = SharedStringResource.taskDlgEditPopupInvalidEntryTitle + "അ" +
                                  string.Format(SharedStringResource.taskDlgSpecialCharNotAllowedInManufacturerMessage, new string(_catalog_view_model.CatalogStore.getQueryBuilder().TableNameUnsupportedCharacters));
                    TaskDialogHost.Popup(IntPtr.Zero, body, TaskDialogHost.TaskDialogType.InvalidEntry);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Acts only after a failed validation. The flag is reset before any selection change is
        /// made here, so the changes below cannot re-enter this branch. In full-row selection mode
        /// only the flag is reset.
        /// </summary>
        private void DataGrid_SelectedCellsChanged(object sender, EventArgs e)
        {
            if (!_cellValidation)
            {
                _cellValidation = true;
                if (GridView.SelectionUnit != DataGridSelectionUnit.FullRow)
                {
                    GridView.UnselectAllCells();
                    if (!GridView.SelectedCells.Contains(_errorcell))
                    {
                        GridView.SelectedCells.Add(_errorcell);
                    }
                    GridView.CurrentCell = _errorcell;
                    GridView.Focus();

                    // `GetCell` may return null, for instance when no container exists for the
                    // cell, so keyboard focus then stays on the grid.
                    DataGridCell cell = GetCell(_errorcell);
                    if (cell != null)
                    {
                        cell.Focus();
                    }
                }
            }
        }
        /// <summary>
        /// Opens the jumpers dialog for the current row, in edit mode only. It needs a terminal
        /// count above 1 in the row, reads the current text from the cell's edit box, and writes
        /// the result back only when the dialog returns true and the text differs ignoring case.
        /// </summary>
        private void EditInternalJumpers()
        {
            if (_catalog_view_model == null || !_catalog_view_model.EditMode)
            {
                return;
            }

            DataRowView drv = GridView.CurrentCell.Item as DataRowView;
            int numTermClmnIndex = _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.Internal_Jumpers);
            int jumpersClmIndex = _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.Internal_JumpersExpanded);
            // Reading the value with `as string` means a non-string value is treated like an empty
            // one, and the method returns.
            if (string.IsNullOrEmpty(drv[numTermClmnIndex] as string))
            {
                //No of Terminal = Null, Button disabled
                return;
            }

            // Example: a stored value of "4" gives `nt` equal to 4, and the dialog is opened for
            // four terminals.
            int nt = Convert.ToInt32(drv[numTermClmnIndex]);
            if (1 >= nt)
            {
                //Single terminal does not have internal jumpers
                return;
            }

            string jumpers = GetEditTextBoxValue(GetCell(GridView.CurrentCell));
            EditJumpersWindow wnd = new EditJumpersWindow(nt, jumpers);
            SetWindowOwner(wnd);
            bool? ret = wnd.ShowDialog();
            // `ShowDialog` returns a nullable bool, so both null and false count as a cancel. The
            // case-insensitive comparison means an edit that changes only letter case is not
            // written back.
            if (ret.HasValue && ret.Value && string.Compare(jumpers, wnd.JumpersRawData, StringComparison.OrdinalIgnoreCase) != 0)
            {
                UpdateEditTextBox(GetCell(GridView.CurrentCell), wnd.JumpersRawData);
            }
        }

        #endregion Events for DataGrid

        #region Helper Functions

        /// <summary>
        /// `InitializeComponent` runs before anything that uses named elements or resources. The
        /// view model is fetched before `SetCatalogGridEnv`, which may use it. The handlers are
        /// attached before the `DataContext` is set, so both event sources are observed from the
        /// moment the grid binds.
        /// </summary>
        private void InitializeInternal(CatalogGridEnv env)
        {
            InitializeComponent();
            Util.Initialize();
            _catalog_view_model = CatalogGridViewModel.GetInstance(true);

            //if environment is not passed during constructor, we should not call it here as the call may trigger events
            if (env != null)
            {
                SetCatalogGridEnv(env);
            }

            _catalog_view_model.GenConfig.PropertyChanged += OnGeneralConfigPropertyChanged;
            _catalog_view_model.PropertyChanged += OnViewModelPropertyChanged;
            this.DataContext = _catalog_view_model;
            SearchSecDb = _catalog_view_model.SearchSecDb;
        }
        #endregion Helper Function
    }
}
