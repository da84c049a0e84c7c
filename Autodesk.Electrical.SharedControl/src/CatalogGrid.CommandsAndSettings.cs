/*
 * Handles the catalog grid's column-header menu commands, the database settings dialog and its
 * command-line counterpart, and the routing of edit, clipboard, favourite and popup commands to
 * helper methods. Most state lives in _catalog_view_model: GenConfig holds persisted settings,
 * EditMode and DbSettingChanged are flags, and _old_datagrid_context, _popup_data and _searchSecDb
 * hold grid-side state. When settings are accepted, the values are copied into GenConfig first.
 * SetCatalogGridEnv(null) then runs only if something relevant changed, and
 * SaveDatabaseConfiguration runs last. Property-change handlers react to view model and
 * configuration changes by refreshing the grid, the category list or favourites state. Each popup
 * button handler destroys the popup before it raises its outward event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Data;
using System.Windows.Documents;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl.Resources;
using Microsoft.Data.SqlClient;


namespace Autodesk.Electrical.SharedControl
{
    public partial class CatalogGrid
    {
        #region Private Methods

        /// <summary>
        /// Toggles frozen columns from the header menu. If the clicked column is not frozen and no
        /// columns are frozen, every column up to and including it is frozen; otherwise all columns
        /// are unfrozen. The menu item's label is switched to match, and the count is copied into
        /// GenConfig so it is persisted.
        /// </summary>
        private void FreezeOrUnfreezeColumns(object sender, RoutedEventArgs e)
        {
            var mi = FindResource("ColumnHeaderMenu") as ContextMenu;
            if (null == mi)
            {
                return;
            }
            var le = mi.ItemsSource as List<IMenuItemData>;
            // The freeze item is found by position (Count - 2, i.e. 9), so the handler does
            // nothing unless the menu list has exactly 11 entries.
            if ((null == le) || (11u != le.Count))
            {
                return;
            }
            // The click may come from an element inside the header rather than the header itself,
            // so the visual tree is walked up to find the enclosing DataGridColumnHeader.
            var columnHeader = e.OriginalSource as DataGridColumnHeader;
            if (null == columnHeader)
            {
                columnHeader = Util.FindVisualParent<DataGridColumnHeader>(e.OriginalSource as DependencyObject);
            }
            if (null == columnHeader)
            {
                return;
            }
            var index = le.Count - 2; // menu item index for freeze/unfreeze
            // While any columns are frozen, a click on any header unfreezes everything; the frozen
            // boundary is never moved directly to another column.
            if (!columnHeader.Column.IsFrozen /* header is not frozen */ &&
                0u == GridView.FrozenColumnCount /* columns are not frozen in grid */)
            {
                // DisplayIndex is zero-based, so clicking the column shown third (DisplayIndex 2)
                // sets FrozenColumnCount to 3.
                GridView.FrozenColumnCount = columnHeader.DisplayIndex + 1;
                le[index].Header = StringResource.menuItemUnfreezeColumn;
            }
            else
            {
                GridView.FrozenColumnCount = 0;
                le[index].Header = StringResource.menuItemFreezeColumn;
            }
            _catalog_view_model.GenConfig.FrozenColumnCount = GridView.FrozenColumnCount;
        }
        /// <summary>
        /// Resets every column setting to its default order, visibility, width and sort, then
        /// unfreezes the grid. The menu is checked before any column is touched, so a missing or
        /// differently sized menu leaves the columns unchanged.
        /// </summary>
        private void RestoreColumnsDefaults(object sender, RoutedEventArgs e)
        {
            var columnSettings = _catalog_view_model.GenConfig.ColumnSettings;

            // restore columns
            var mi = FindResource("ColumnHeaderMenu") as ContextMenu;
            if (null == mi)
            {
                return;
            }
            var le = mi.ItemsSource as List<IMenuItemData>;
            if ((null == le) || (11u != le.Count))
            {
                return;
            }
            foreach (var column in columnSettings)
            {
                // Columns with Index 0 through 7 become visible and all later ones are hidden; for
                // example, Index 8 is hidden and Index 7 is shown.
                if (7 < column.Index)
                {
                    column.Visibility = Visibility.Hidden;
                }
                else
                {
                    column.Visibility = Visibility.Visible;
                }
                // Setting DisplayIndex to Index undoes any reordering by the user.
                column.DisplayIndex = column.Index;
                column.Width = new DataGridLength(0, DataGridLengthUnitType.Auto);
                column.SortDirection = null;
            }

            // Both the grid and the saved configuration are set to zero frozen columns, and the
            // menu label goes back to the freeze text.
            _catalog_view_model.GenConfig.FrozenColumnCount = GridView.FrozenColumnCount = 0;
            var index = le.Count - 2; // menu item index for freeze/unfreeze
            le[index].Header = StringResource.menuItemFreezeColumn;
        }
        /// <summary>
        /// Applies database settings without a dialog. Only "AccessMode" or "SqlServerMode" change
        /// the mode; any other value keeps the current mode. Connection details are taken from
        /// svrConnstr only in SQL Server mode, and Access mode ignores the string and both database
        /// names. Returns false when GenConfig is null; otherwise returns the result of
        /// SaveDatabaseConfiguration.
        /// </summary>
        public bool EditSettingsCommandLine(string dbMode, string svrConnstr, string catDbName, string footprintDbName)
        {
            bool saved = false;
            var generalConfig = _catalog_view_model.GenConfig;
            if (null != generalConfig)
            {
                switch (dbMode)
                {
                    case "AccessMode":
                        generalConfig.DbConfig.DbMode = DbStoreMode.Access;
                        break;
                    case "SqlServerMode":
                        generalConfig.DbConfig.DbMode = DbStoreMode.SqlServer;
                        break;
                }
                if (DbStoreMode.SqlServer == generalConfig.DbConfig.DbMode)
                {
                    // SqlConnectionStringBuilder parses the keyword/value connection string, so
                    // server, credentials and timeout come from its DataSource, UserID, Password
                    // and ConnectTimeout properties.
                    SqlConnectionStringBuilder stringBuilder = new SqlConnectionStringBuilder(svrConnstr);
                    generalConfig.DbConfig.SQLServerConfig.ServerPath = stringBuilder.DataSource;
                    // Without integrated security, SQL Server authentication is chosen and the
                    // user name and password come from the string. The password is stored as a
                    // SecureString.
                    if (false == stringBuilder.IntegratedSecurity)
                    {
                        generalConfig.DbConfig.SQLServerConfig.AuthMode = SQLServerAuthMode.SqlServerAuth;
                        generalConfig.DbConfig.SQLServerConfig.AuthUsername = stringBuilder.UserID;
                        generalConfig.DbConfig.SQLServerConfig.AuthPassword = Util.StringToSecureString(stringBuilder.Password);
                    }
                    else
                    {
                        generalConfig.DbConfig.SQLServerConfig.AuthMode = SQLServerAuthMode.WindowsAuth;
                    }
                    // On this path the credentials are always marked as remembered.
                    generalConfig.DbConfig.SQLServerConfig.IsAuthRemembered = true;
                    generalConfig.DbConfig.SQLServerConfig.CatalogDbName = catDbName;
                    generalConfig.DbConfig.SQLServerConfig.FootprintDbName = footprintDbName;
                    generalConfig.DbConfig.SQLServerConfig.Timeout = stringBuilder.ConnectTimeout;
                }
                // The environment is rebuilt from the updated configuration before it is saved.
                SetCatalogGridEnv(null);
                saved = _catalog_view_model.SaveDatabaseConfiguration();
            }
            return saved;
        }
        /// <summary>
        /// Shows the modal database settings dialog, seeded from the catalog environment and
        /// GenConfig. On OK, each changed value is copied back into GenConfig, the grid environment
        /// is rebuilt if anything relevant changed, and the configuration is saved. Cancel leaves
        /// GenConfig untouched.
        /// </summary>
        public void EditSettings(object sender, RoutedEventArgs e)
        {
             // Stays true throughout, so each "refreshCatalogGrid |= dbSettingChanged" below marks
             // a refresh whenever its comparison found a difference.
             bool dbSettingChanged = true;
            CatalogSettingsWindow settingsWnd = new CatalogSettingsWindow();
            // When the control's Tag holds a WinForms panel, the panel's parent window handle
            // becomes the dialog's owner, so the dialog is parented to the hosting window.
            System.Windows.Forms.Panel pnl = this.Tag as System.Windows.Forms.Panel;
            if (pnl is not null)
            {
                var wih = new System.Windows.Interop.WindowInteropHelper(settingsWnd);
                wih.Owner = pnl.Parent.Handle;
            }

            GeneralConfiguration generalConfig = _catalog_view_model.GenConfig;
            if (null != generalConfig)
            {
                settingsWnd.DbConfig.IsInventorMode = _catalog_view_model.CatalogEnvironment.IsInventorMode;
                settingsWnd.DbConfig.DbMode = generalConfig.DbConfig.DbMode;

                // Order of precedence for the primary path shown in the dialog: the environment's
                // primary database if it exists, otherwise the default database. Both are then
                // overridden by GenConfig's stored primary path if that file exists. Example: if
                // the primary file is missing, the default file exists and the configured path
                // exists, the configured path is shown.
                if (File.Exists(_catalog_view_model.CatalogEnvironment.PrimaryDbFullPath))
                {
                    settingsWnd.DbConfig.AccessConfig.AceCatalogDbPath = _catalog_view_model.CatalogEnvironment.PrimaryDbFullPath;
                    settingsWnd.DbConfig.AccessConfig.PrimaryDbPath = _catalog_view_model.CatalogEnvironment.PrimaryDbFullPath;
                }
                else if (File.Exists(_catalog_view_model.CatalogEnvironment.DefaultDbFullPath))
                {
                    settingsWnd.DbConfig.AccessConfig.PrimaryDbPath = _catalog_view_model.CatalogEnvironment.DefaultDbFullPath;
                }
                if (File.Exists(_catalog_view_model.CatalogEnvironment.FootprintDbFullPath))
                {
                    settingsWnd.DbConfig.AccessConfig.AceFootprintDbPath = _catalog_view_model.CatalogEnvironment.FootprintDbFullPath;
                }
                if (File.Exists(generalConfig.DbConfig.AccessConfig.PrimaryDbPath))
                {
                    settingsWnd.DbConfig.AccessConfig.PrimaryDbPath = generalConfig.DbConfig.AccessConfig.PrimaryDbPath;
                }
                // The secondary path and the SQL Server values below are copied as they are, with
                // no existence checks.
                settingsWnd.DbConfig.AccessConfig.SecondaryDbPath = generalConfig.DbConfig.AccessConfig.SecondaryDbPath;
                settingsWnd.DbConfig.SQLServerConfig.ServerPath = generalConfig.DbConfig.SQLServerConfig.ServerPath;

                settingsWnd.DbConfig.RecentServers = generalConfig.RecentServers;
                settingsWnd.DbConfig.SQLServerConfig.AuthMode = generalConfig.DbConfig.SQLServerConfig.AuthMode;
                settingsWnd.DbConfig.SQLServerConfig.IsAuthRemembered = generalConfig.DbConfig.SQLServerConfig.IsAuthRemembered;
                settingsWnd.DbConfig.SQLServerConfig.AuthUsername = generalConfig.DbConfig.SQLServerConfig.AuthUsername;
                settingsWnd.DbConfig.SQLServerConfig.AuthPassword = generalConfig.DbConfig.SQLServerConfig.AuthPassword;
                settingsWnd.DbConfig.SQLServerConfig.CatalogDbName = generalConfig.DbConfig.SQLServerConfig.CatalogDbName;
                settingsWnd.DbConfig.SQLServerConfig.FootprintDbName = generalConfig.DbConfig.SQLServerConfig.FootprintDbName;
                settingsWnd.DbConfig.SQLServerConfig.DbCollection = generalConfig.DbConfig.SQLServerConfig.DbCollection;
                settingsWnd.DbConfig.SQLServerConfig.IsFirstConnectionPending = generalConfig.DbConfig.SQLServerConfig.IsFirstConnectionPending;
                settingsWnd.DbConfig.SQLServerConfig.Timeout = generalConfig.DbConfig.SQLServerConfig.Timeout;
                // The handlers are attached only while the dialog is shown and are detached again
                // after it closes.
                settingsWnd.OnHelp += new EventHandler(settingsWnd_OnHelp);
                settingsWnd.OnEditOKClick += new CatalogSettingsWindow.OnEditOKClickHandler(settingsWnd_OnEditOKClick);

                // Cleared here and set to true only after an accepted dialog has been applied.
                // IsDbSettingChanged therefore reports whether the last dialog was accepted, even
                // when no value actually differed.
                _catalog_view_model.DbSettingChanged = false;
                try
                {
                    // The connection status is refreshed before showing the dialog only outside
                    // Inventor mode and only when the initial database was not flagged invalid.
                    if (!settingsWnd.DbConfig.IsInventorMode && !IsInitDbInvalid)
                    {
                        settingsWnd.UpdateConnectionStatus();                        
                        var wih = new System.Windows.Interop.WindowInteropHelper(settingsWnd);
                        if (pnl is not null)
                        {
                            wih.Owner = pnl.Parent.Handle;
                        }
                    }

                    bool? result = settingsWnd.ShowDialog();
                    // ShowDialog returns false or null on cancel, and nothing is copied back in
                    // that case.
                    if (result.HasValue && result.Value)
                    {
                        try
                        {
                            bool refreshCatalogGrid = false;
                            // A change of storage mode always requires the grid environment to be
                            // rebuilt.
                            if (generalConfig.DbConfig.DbMode != settingsWnd.DbConfig.DbMode)
                            {
                                refreshCatalogGrid |= dbSettingChanged;
                                generalConfig.DbConfig.DbMode = settingsWnd.DbConfig.DbMode;
                            }

                            if (settingsWnd.DbConfig.DbMode == DbStoreMode.Access)
                            {
                                // Access paths are compared and copied back only in Inventor mode.
                                if (_catalog_view_model.CatalogEnvironment.IsInventorMode)
                                {
                                    // The new primary path is accepted only if it is non-blank and
                                    // the file exists. The secondary path may be blank, which
                                    // clears it, and its file is not checked.
                                    refreshCatalogGrid |= HasConfigChanged(settingsWnd.DbConfig.AccessConfig.PrimaryDbPath,
                                       () => { return generalConfig.DbConfig.AccessConfig.PrimaryDbPath; },
                                       (string value) => { generalConfig.DbConfig.AccessConfig.PrimaryDbPath = value; },
                                       checkFileExists: true);
                                    refreshCatalogGrid |= HasConfigChanged(settingsWnd.DbConfig.AccessConfig.SecondaryDbPath,
                                        () => { return generalConfig.DbConfig.AccessConfig.SecondaryDbPath; },
                                        (string value) => { generalConfig.DbConfig.AccessConfig.SecondaryDbPath = value; },
                                        checkFileExists: false, blockEmptyString: false);
                                }
                            }
                            else if (settingsWnd.DbConfig.DbMode == DbStoreMode.SqlServer)
                            {
                                // The server is added to the recent-server list before the
                                // comparison, whether or not it changed.
                                generalConfig.AddToRecentServerList(settingsWnd.DbConfig.SQLServerConfig.ServerPath);
                                refreshCatalogGrid |= HasConfigChanged(settingsWnd.DbConfig.SQLServerConfig.ServerPath,
                                    () => { return generalConfig.DbConfig.SQLServerConfig.ServerPath; },
                                    (string value) => { generalConfig.DbConfig.SQLServerConfig.ServerPath = value; });
                                if (generalConfig.DbConfig.SQLServerConfig.AuthMode != settingsWnd.DbConfig.SQLServerConfig.AuthMode)
                                {
                                    refreshCatalogGrid |= dbSettingChanged;
                                    generalConfig.DbConfig.SQLServerConfig.AuthMode = settingsWnd.DbConfig.SQLServerConfig.AuthMode;
                                }
                                if (generalConfig.DbConfig.SQLServerConfig.IsAuthRemembered != settingsWnd.DbConfig.SQLServerConfig.IsAuthRemembered)
                                {
                                    refreshCatalogGrid |= dbSettingChanged;
                                    generalConfig.DbConfig.SQLServerConfig.IsAuthRemembered = settingsWnd.DbConfig.SQLServerConfig.IsAuthRemembered;
                                }
                                refreshCatalogGrid |= HasConfigChanged(settingsWnd.DbConfig.SQLServerConfig.AuthUsername,
                                    () => { return generalConfig.DbConfig.SQLServerConfig.AuthUsername; },
                                    (string value) => { generalConfig.DbConfig.SQLServerConfig.AuthUsername = value; });
                                if (generalConfig.DbConfig.SQLServerConfig.AuthPassword != settingsWnd.DbConfig.SQLServerConfig.AuthPassword)
                                {
                                    refreshCatalogGrid |= dbSettingChanged;
                                    generalConfig.DbConfig.SQLServerConfig.AuthPassword = settingsWnd.DbConfig.SQLServerConfig.AuthPassword;
                                }
                                refreshCatalogGrid |= HasConfigChanged(settingsWnd.DbConfig.SQLServerConfig.CatalogDbName,
                                    () => { return generalConfig.DbConfig.SQLServerConfig.CatalogDbName; },
                                    (string value) => { generalConfig.DbConfig.SQLServerConfig.CatalogDbName = value; });
                                refreshCatalogGrid |= HasConfigChanged(settingsWnd.DbConfig.SQLServerConfig.FootprintDbName,
                                    () => { return generalConfig.DbConfig.SQLServerConfig.FootprintDbName; },
                                    (string value) => { generalConfig.DbConfig.SQLServerConfig.FootprintDbName = value; });
                                // These two values are copied unconditionally and never trigger a
                                // grid refresh.
                                generalConfig.DbConfig.SQLServerConfig.DbCollection = settingsWnd.DbConfig.SQLServerConfig.DbCollection;
                                generalConfig.DbConfig.SQLServerConfig.IsFirstConnectionPending = settingsWnd.DbConfig.SQLServerConfig.IsFirstConnectionPending;
                            }
                            
                            // Saving happens whether or not a refresh was needed; only the
                            // environment rebuild is conditional.
                            if (refreshCatalogGrid)
                            {
                                SetCatalogGridEnv(null);
                            }
                            _catalog_view_model.DbSettingChanged = true;

                            _catalog_view_model.SaveDatabaseConfiguration();
                        }
                        catch (Exception expIn)
                        {
                            // Exceptions raised while applying the settings are reported in a
                            // database-access error dialog that includes the exception message and
                            // stack trace.
                            var errMsg = expIn.Message + "അ" +
                                              expIn.Message + expIn.StackTrace.ToString();

                            TaskDialogHost.Popup(0, errMsg, TaskDialogHost.TaskDialogType.DatabaseAccessError);
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Detaching here matches the attachment above, so the closed dialog no longer
                // calls into this control.
                settingsWnd.OnHelp -= new EventHandler(settingsWnd_OnHelp);
                settingsWnd.OnEditOKClick -= new CatalogSettingsWindow.OnEditOKClickHandler(settingsWnd_OnEditOKClick);

            }
        }

        /// <summary>
        /// Reports the flag set by EditSettings: true after an accepted dialog, false after a
        /// cancel.
        /// </summary>
        public bool IsDbSettingChanged() { return _catalog_view_model.DbSettingChanged; }

        /// <summary>
        /// Copies a dialog value into GenConfig through updateGenConfig and returns true only when
        /// the value differs from genConfigValue() ignoring case and passes the checks. Example:
        /// "C:\a.mdb" against "c:\A.MDB" is treated as unchanged. With the defaults, a blank new
        /// value such as "" is rejected; when blockEmptyString is false, it is written and true is
        /// returned.
        /// </summary>
        bool HasConfigChanged(string settingsWndValue, Func<string> genConfigValue, Action<string> updateGenConfig, bool checkFileExists = false, bool blockEmptyString = true)
        {
            if (string.Compare(genConfigValue(), settingsWndValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return false;
            }
            // Values that are null, empty or only whitespace count as blank; only non-blank values
            // are checked against the file system.
            if ((string.IsNullOrEmpty(settingsWndValue) == false) &&
                (string.IsNullOrWhiteSpace(settingsWndValue.Trim()) == false))
            {
                // With checkFileExists set, a path to a missing file is rejected and the old value
                // is kept.
                if ((checkFileExists == true) && (File.Exists(settingsWndValue) == false))
                {
                    return false;
                }
            }
            else if (blockEmptyString == true)
            {
                return false;
            }

            updateGenConfig(settingsWndValue);
            return true;
        }

        /// <summary>
        /// OnEndDialog receives false for OK; EndDialogCancel passes true.
        /// </summary>
        private void EndDialogOK(object sender, RoutedEventArgs e)
        {
            if (null != OnEndDialog)
                OnEndDialog(false);
        }

        private void EndDialogCancel(object sender, RoutedEventArgs e)
        {
            if (null != OnEndDialog)
                OnEndDialog(true);
        }

        /// <summary>
        /// Shows the wait cursor while committing. Edit mode ends only if validation passes and
        /// DoEdit succeeds; DoEdit is not called at all when validation fails. The previous cursor
        /// is restored in either case.
        /// </summary>
        private void CommitEdit(object sender, RoutedEventArgs e)
        {
            var cursor = Cursor;
            Cursor = Cursors.Wait;
            if (ValidateRowEntry() && DoEdit(false, true))
            {
                _catalog_view_model.EditMode = false;
            }
            Cursor = cursor;
        }
        /// <summary>
        /// Does nothing outside edit mode. EditMode is cleared first, which also notifies
        /// OnViewModelPropertyChanged, and then DoEdit(false, false) runs.
        /// </summary>
        private void CancelEdit(object sender, RoutedEventArgs e)
        {
            if (!_catalog_view_model.EditMode)
                return;
            _catalog_view_model.EditMode = false;
            DoEdit(false, false);
        }

        /// <summary>
        /// The copy runs before the delete so the cell contents reach the clipboard before they are
        /// removed.
        /// </summary>
        private void CutCell(object sender, RoutedEventArgs e)
        {
            copy(false);
            delete(false);
        }
        private void CopyCell(object sender, RoutedEventArgs e)
        {
            copy(false);
        }
        private void PasteCell(object sender, RoutedEventArgs e)
        {
            Paste(false);
        }
        /// <summary>
        /// The row commands pass true where the cell commands pass false; inserting a row is done
        /// by pasting with that flag.
        /// </summary>
        private void CopyRow(object sender, RoutedEventArgs e)
        {
            copy(true);
        }
        private void InsertRow(object sender, RoutedEventArgs e)
        {
            Paste(true);
        }
        private void DeleteRow(object sender, RoutedEventArgs e)
        {
            delete(true);
        }
        private void AddFavorite(object sender, RoutedEventArgs e)
        {
            AddFavoriteBtnClick();
        }
        private void RemoveFavorite(object sender, RoutedEventArgs e)
        {
            RemoveFavoriteBtnClick();
        }

        #region Additional Data Edit Methods

        /// <summary>
        /// Passes whether the current column sits at position 16 in GridView.Columns. This is its
        /// position in the collection, not its DisplayIndex, so reordering columns does not change
        /// the result.
        /// </summary>
        private void DoEditSymbol(object sender, RoutedEventArgs e)
        {
            DoEditSymbolCell(16 == GridView.Columns.IndexOf(GridView.CurrentCell.Column));
        }
        private void DoEditPinList(object sender, RoutedEventArgs e)
        {
            DoEditPinListCell();
        }
        private void DoEditTerminal(object sender, RoutedEventArgs e)
        {
            DoEditTerminalCell();
        }
        private void DoEditConductorList(object sender, RoutedEventArgs e)
        {
            DoEditConductorListCell();
        }
        private void DoEditCoilPin(object sender, RoutedEventArgs e)
        {
            DoEditCoilPinCell();
        }
        private void DoEditInternalJumpers(object sender, RoutedEventArgs e)
        {
            EditInternalJumpers();
        }

        /// <summary>
        /// Terminal editing is enabled when GetNumberOfLevel returns 1 or more.
        /// </summary>
        private void CanExecute_DoEditTerminal(object sender, CanExecuteRoutedEventArgs e)
        {
            if (0 < GetNumberOfLevel())
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        /// <summary>
        /// Internal jumper editing needs at least 2; a result of 1 enables terminal editing but not
        /// jumper editing.
        /// </summary>
        private void CanExecute_DoEditInternalJumpers(object sender, CanExecuteRoutedEventArgs e)
        {
            if (1 < GetNumberOfLevel())
                e.CanExecute = true;
            else
                e.CanExecute = false;
        }

        #endregion // #region Additional Data Edit Methods

        #endregion // #region Private Methods

        #region Public Method

        public DataGrid GridView
        {
            get { return datagrid_catalog; }
        }

        /// <summary>
        /// Reads and writes GenConfig's search string. The getter returns null and the setter
        /// silently does nothing when GenConfig is null.
        /// </summary>
        public string CurrentSearchString
        {
            get
            {
                var config = _catalog_view_model.GenConfig;
                if (null != config)
                {
                    return config.CurrentSearchString;
                }
                return null;
            }
            set
            {
                var config = _catalog_view_model.GenConfig;
                if (null != config)
                {
                    config.CurrentSearchString = value;
                }
            }
        }

        public string CurCategory
        {
            get
            {
                var config = _catalog_view_model.GenConfig;
                if (null != config)
                {
                    return config.CurrentCategory;
                }
                return null;
            }
            set
            {
                var config = _catalog_view_model.GenConfig;
                if (null != config)
                {
                    config.CurrentCategory = value;
                }
            }
        }

        /// <summary>
        /// Favourites of the current category's configuration object, fetched with false when
        /// reading and true when writing. The getter returns null when no object is returned.
        /// </summary>
        public ObservableCollection<CatalogItemID> CurrentFavorites
        {
            get
            {
                var config = GetCategoryBasedConfigObject(CurCategory, false);
                if (null != config)
                {
                    return config.Favorites;
                }
                return null;
            }
            set
            {
                var config = GetCategoryBasedConfigObject(CurCategory, true);
                if (null != config)
                {
                    config.Favorites = value;
                }
            }
        }

        public PopupWindow.Mode PopupWindowDisplayMode
        {
            get { return _popup_data.DisplayMode; }
            set
            {
                _popup_data.DisplayMode = value;
            }
        }

        public ObservableCollection<SymbolData> SymbolsForSelection
        {
            get { return _popup_data.Symbols; }
            set
            {
                _popup_data.Symbols = value;
            }
        }

        		/// <summary>
        		/// In edit mode, returns true only when a cell is selected and the current cell has
        		/// keyboard focus or is being edited. Outside edit mode, returns true when the
        		/// popup is visible or the search box has keyboard focus. The popup and search box
        		/// are not considered in edit mode.
        		/// </summary>
        		public bool KeepFocus
		{
			get
			{
				if (true == _catalog_view_model.EditMode)
				{
                    if (0 < GridView.SelectedCells.Count)
                    {
                        var dataGridCell = GetCell(GridView.CurrentCell);
                        if (null != dataGridCell)
                        {
                            if (true == dataGridCell.IsKeyboardFocused || true == dataGridCell.IsEditing)
                            {
                                return true;
                            }
                        }
                    }
				}
				else if ((null != _popupWnd && true == _popupWnd.IsVisible) ||
					(null != textbox_search && true == textbox_search.IsKeyboardFocused))
				{
					return true;
				}
				return false;
			}
		}

        /// <summary>
        /// Returns the row info captured by the last click handled in getClickedCatalogInfo, or
        /// null if that click did not resolve to a row.
        /// </summary>
        public RowInfo GetSelectedCatalogItem()
        {
            if (null != _selected_RowInfo)
            {
                return _selected_RowInfo;
            }
            return null;
        }

        /// <summary>
        /// A non-empty file is first passed to the edit popup, and symbol-cell editing is reopened
        /// with true whether or not a file was given.
        /// </summary>
        public void Update2DSymRowData(string file)
        {
            if (false == string.IsNullOrEmpty(file))
            {
                _editPopupWnd.Update2DSymRowData(file);
            }
            DoEditSymbolCell(true);
        }

        /// <summary>
        /// Returns the view saved when favourites mode was entered; after leaving favourites mode
        /// it is null.
        /// </summary>
        public DataView GetOldDataGridContext()
        {
            return _old_datagrid_context.Value;
        }

        public bool IsThemed { get { return _isThemed; } }

        public bool IsInventorMode
        {
            get
            {
                return _catalog_view_model.IsInventorMode;
            }
        }

        /// <summary>
        /// Set by callers; when true, EditSettings skips refreshing the connection status before
        /// showing the dialog.
        /// </summary>
        public bool IsInitDbInvalid { get; set; }

        /// <summary>
        /// Ignores assignments of the current value. Enabling the search in Access mode switches
        /// the store to GetDatabasePath(false) and validates it. On failure, the connection is
        /// rebuilt from the view model's unchanged SearchSecDb and the field is reverted.
        /// Disabling, or any assignment in SQL Server mode, skips validation.
        /// </summary>
        public bool SearchSecDb
        {
            get { return _searchSecDb; }

            set
            {
                var origin = _searchSecDb;
                if (_searchSecDb == value)
                {
                    return;
                }
                _searchSecDb = value;
                if (value && DbStoreMode.Access == CatalogStoreFactory.Instance.DbMode)
                {
                    _catalog_view_model.CatalogStore.DbStore.ConnectionContext = _catalog_view_model.GetDatabasePath(!value);
                    if (false == ValidateCatalogDatabase())
                    {
                        if (DbStoreMode.Access == CatalogStoreFactory.Instance.DbMode)
                        {
                            _catalog_view_model.CatalogStore.DbStore.ConnectionContext = _catalog_view_model.GetDatabasePath(!_catalog_view_model.SearchSecDb);
                        }
                        // The revert and its PropertyChanged notification are queued at
                        // ContextIdle, so they run after this setter has returned.
                        Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() => { _searchSecDb = origin;  OnPropertyChanged("SearchSecDb"); }));
                        return;
                    }
                }
                _searchSecDb = value;
                // Updating the view model raises its SearchSecDb change, and
                // OnViewModelPropertyChanged then persists it and activates the secondary
                // database.
                _catalog_view_model.SearchSecDb = value;
                OnPropertyChanged("SearchSecDb");
            }
        }

        /// <summary>
        /// Wraps ValidateDatabase. On failure it shows a database-access error with a help text
        /// chosen by Inventor mode. Any exception yields false, because rt is still false whenever
        /// ValidateDatabase or the popup throws.
        /// </summary>
        private bool ValidateCatalogDatabase()
        {
            bool rt = false;
            try
            {
                rt = this.ValidateDatabase();
                if (!rt)
                {
                    string errMsg = SharedStringResource.taskDlgInvalidCatDbHeader + "അ" + SharedStringResource.taskDlgInvalidCatDbMessage;
                    if (_catalog_view_model.IsInventorMode)
                    {
                        errMsg +=  "\n\n" + SharedStringResource.taskDlgINVHelpMessage;
                    } 
                    else
                    {
                        errMsg += "\n\n" + SharedStringResource.taskDlgACEHelpMessage;
                    }
                    TaskDialogHost.Popup(0, errMsg, TaskDialogHost.TaskDialogType.DatabaseAccessError);
                }
                return rt;
            }
            catch (Exception) { }
            return rt;
        }

        #endregion

        #region Private Event Handler

        /// <summary>
        /// A CurrentCategory change always reloads the category. A FilterByWDBLKNAME change reruns
        /// the search only in LOOKUP mode, and every other property is ignored.
        /// </summary>
        private void OnGeneralConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var config = sender as GeneralConfiguration;
            if (null == config)
            {
                return;
            }

            // global properties, the datagrid will always refresh
            if ("CurrentCategory" == e.PropertyName)
            {
                ProcessCurrentCategoryChanged();
            }
            // filter properties, the datagrid will refresh if Mode is LOOKUP
            else if ("FilterByWDBLKNAME" == e.PropertyName && Mode.LOOKUP == _catalog_view_model.ModeType)
            {
                executeAutoSearch();
            }
        }
        /// <summary>
        /// Reacts only to Favorites changes on the configuration object of the current category, so
        /// changes in other categories' objects do not alter the favourite state shown.
        /// </summary>
        private void OnCategoryBasedConfigPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var cbConfig = GetCategoryBasedConfigObject(CurCategory, false);
            if (null != cbConfig)
            {
                var config = sender as CategoryBasedConfiguration;
                if (null == config)
                {
                    return;
                }
                if (config == cbConfig)
                {
                    if ("Favorites" == e.PropertyName)
                    {
                        UpdateFavoriteState();
                    }
                }
            }
        }

        /// <summary>
        /// Handles view model changes. The FavoriteMode branch saves or restores the grid view,
        /// EditMode starts editing and notifies subscribers, SearchSecDb persists and activates the
        /// database, and IsMiscCatModeAlways reapplies the miscellaneous-category preference.
        /// </summary>
        private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var viewModel = sender as CatalogGridViewModel;
            if (null == viewModel)
            {
                return;
            }

            if ("FavoriteMode" == e.PropertyName)
            {
                string backupCat = _catalog_view_model.GenConfig.CurrentCategory;
                // Entering favourites mode saves the category and its current view so they can be
                // restored when the mode is left.
                if (true == _catalog_view_model.FavoriteMode)
                {
                    _old_datagrid_context = new KeyValuePair<string, DataView>(backupCat, _catalog_view_model.CurCatalogView);
                    GetCategoryBasedConfigObject(backupCat, true);
                    UpdateFavoriteState();
                }
                else
                {
                    // On leaving, the saved view is reused only if the category is still the one
                    // saved. Example: entering in category X and leaving in X restores the saved
                    // view, but leaving after switching to Y reloads through
                    // ProcessCurrentCategoryChanged.
                    if (backupCat == _old_datagrid_context.Key)
                    {
                        ClearSortingDataBinding();
                        _catalog_view_model.CurCatalogView = _old_datagrid_context.Value;
                        UpdateFavoriteState();
                    }
                    else
                    {
                        ProcessCurrentCategoryChanged();
                    }

                    // The saved pair is reset so GetOldDataGridContext returns null outside
                    // favourites mode.
                    _old_datagrid_context = new KeyValuePair<string, DataView>("", null);
                }
                _catalog_view_model.CategoriesView.Refresh();
            }
            else if ("EditMode" == e.PropertyName)
            {
                // Editing is started only when entering edit mode, but OnEditBtnClick is raised on
                // both entry and exit.
                if (true == _catalog_view_model.EditMode)
                {
                    DoEdit(true, false);
                }
                if (null != OnEditBtnClick)
                {
                    OnEditBtnClick(_catalog_view_model.EditMode);
                }
            }
            else if ("SearchSecDb" == e.PropertyName)
            {
				_catalog_view_model.GenConfig.SearchSecDb = viewModel.SearchSecDb;
				DoActivateSecondaryDB(viewModel.SearchSecDb);                
			}
            else if ("IsMiscCatModeAlways" == e.PropertyName && null != _catalog_view_model.CategoriesView)
            {
                _catalog_view_model.MiscCatMode = _catalog_view_model.CatalogEnvironment.MiscCatPreference;
                // The reset filter is applied while the preference is processed, and
                // FilterCategory is restored afterwards, so the category list is filtered again
                // once the change is applied.
                _catalog_view_model.CategoriesView.Filter = ResetFilterCategory;
                _catalog_view_model.CategoriesView.Refresh();

                if (CatalogGridEnv.MiscCatMode.Always == _catalog_view_model.CatalogEnvironment.MiscCatPreference)
                {
                    // Always mode forces the miscellaneous category.
                    CurCategory = kMiscCatStr;
                }
                else if (CatalogGridEnv.MiscCatMode.Augmented == _catalog_view_model.CatalogEnvironment.MiscCatPreference)
                {
                    if (kMiscCatStr == CurCategory)
                    {
                        // 50 is only the list's initial capacity; more categories are accepted.
                        List<string> allCat = new List<string>(50);
                        foreach (KeyValuePair<string, string> cat in _catalog_view_model.CategoriesView)
                        {
                            allCat.Add(cat.Key);
                        }
                        // select an adjacent category to the MISC_CAT
                        string newCat = Util.selectAdjacentCategory(kMiscCatStr, allCat);
                        // In Augmented mode, a selected miscellaneous category is replaced by an
                        // adjacent one, or by kDefaultUnusedCatStr when none is found.
                        CurCategory = (null == newCat) ? kDefaultUnusedCatStr : newCat;
                    }
                }
                else if (CatalogGridEnv.MiscCatMode.Exclusive == _catalog_view_model.CatalogEnvironment.MiscCatPreference)
                {
                    // In Exclusive mode the switch happens only after the combo box has loaded and
                    // the change flag is set. Clearing the flag makes it a one-time switch.
                    if (true == _isCBLoaded && true == _catalog_view_model.CatalogEnvironment.MiscCatChanged)
                    {
                        CurCategory = kMiscCatStr;
                        _catalog_view_model.CatalogEnvironment.MiscCatChanged = false;
                    }
                }

                _catalog_view_model.CategoriesView.Filter = FilterCategory;
                _catalog_view_model.CategoriesView.Refresh();
            }
        }

        /// <summary>
        /// Left clicks are acted on only when the cell resolves to a catalog row.
        /// </summary>
        private void DataGridCell_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (getClickedCatalogInfo(sender))
            {
                HandleMouseButtonUpOnDataGridCell(sender, e);
            }
        }
        /// <summary>
        /// A right click on a resolved row shows the edit menu in edit mode (clearing the
        /// row-header flag) or the lookup menu in LOOKUP mode; otherwise it is handled like a left
        /// click. If no row resolves, the edit menu is updated with true.
        /// </summary>
        private void DataGridCell_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (getClickedCatalogInfo(sender))
            {
                if (true == _catalog_view_model.EditMode)
                {
                    updateEditGridCxtMenu(false);
                    _isRightClickRowHeader = false;
                }
                else if (Mode.LOOKUP == _catalog_view_model.ModeType)
                {
                    updateLookupGridCxtMenu();
                }
                else
                {
                    HandleMouseButtonUpOnDataGridCell(sender, e);
                }
            }
            else
            {
                updateEditGridCxtMenu(true);
            }
        }
        #region popup window events
        /// <summary>
        /// Clears both selection fields first, so a click that does not resolve leaves them null.
        /// For a cell, the row is taken from GridView.Items at the cell's row index; for a row
        /// header, it is the header's DataContext. Any other sender returns false.
        /// </summary>
        private bool getClickedCatalogInfo(object sender)
        {
            _selected_CatItem = null;
            _selected_RowInfo = null;
            DataRowView view = null;

            if (sender is DataGridCell)
            {
                DataGridCell dg_cell = sender as DataGridCell;
                if (null == dg_cell)
                {
                    return false;
                }

                int rowIdx = GetRowIndex(dg_cell);
                view = GridView.Items[rowIdx] as DataRowView;
            }
            else if (sender is DataGridRowHeader)
            {
                DataGridRowHeader hd_cell = sender as DataGridRowHeader;
                if (null == hd_cell)
                {
                    return false;
                }
                view = hd_cell.DataContext as DataRowView;
            }
            
            if (null != view)
            {
                _selected_CatItem = GetCatalogItem(view, false, true);
                _selected_RowInfo = GetRowInfo(view);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each popup handler destroys the popup first and then forwards the action. The browse and
        /// symbol events also carry _popup_data.CatalogItemInfo and are raised only if subscribed.
        /// </summary>
        private void _popupWnd_BrowseBtnClick(BrowseCmdData data)
        {
            DestroyPopupWindow();
            if (null != OnPopupWnd_BrowseBtnClick)
            {
                OnPopupWnd_BrowseBtnClick(data, _popup_data.CatalogItemInfo);
            }
        }

        private void _popupWnd_SymbolBtnClick(SymbolData data)
        {
            DestroyPopupWindow();
            if (null != OnPopupWnd_SymbolBtnClick)
            {
                OnPopupWnd_SymbolBtnClick(data, _popup_data.CatalogItemInfo);
            }
        }

        /// <summary>
        /// The web-link command is reissued with a null sender after the popup is closed.
        /// </summary>
        private void _popupWnd_GotoWebLinkClick(ExecutedRoutedEventArgs e)
        {
            DestroyPopupWindow();
            GotoWebLink(null, e);
        }

        private void _popupWnd_AssemblyDetailsBtnClick()
        {
            DestroyPopupWindow();
            OpenAssemblyDetails(null, null);
        }

        private void _popupWnd_InsertFootprintBtnClick()
        {
            DestroyPopupWindow();
            InsertFootprint(null, null);
        }

        /// <summary>
        /// Closes the popup and then raises the accept event if anything is subscribed.
        /// </summary>
        private void _popupWnd_AcceptBtnClick()
        {
            DestroyPopupWindow();
            if (null != OnPopupWnd_AcceptBtnClick)
            {
                OnPopupWnd_AcceptBtnClick();
            }
        }
        #endregion
        #endregion
    }
}
