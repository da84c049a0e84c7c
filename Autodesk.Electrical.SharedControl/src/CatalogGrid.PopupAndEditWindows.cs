/*
 * Drives the catalog grid's symbol popup and its modal cell editors. A mouse-up on a grid cell
 * selects the row, records a desktop position and starts a double-click timer. A second click
 * within the system double-click time sets a suppression flag and runs the default action at once;
 * otherwise the timer fires on a thread-pool thread and marshals back to the UI thread to open the
 * popup. The popup is one owned, topmost window bound to shared popup data, and its symbol list is
 * built by probing library folders for the row's 2D or 3D symbol files. Cell editors for symbols,
 * terminals, conductor lists, pins and coil pins share one modal edit window kept in a field,
 * parse the cell's value into a structure, and write the serialized result back to the cell's edit
 * box or to the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;

using Autodesk.Electrical.Database;
using Autodesk.Electrical.ConfigUtil;
using Autodesk.Electrical.SharedControl.Resources;
using Autodesk.Electrical.AceDataStore.Common;
using Application = System.Windows.Application;
using ListBox = System.Windows.Controls.ListBox;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Interaction logic for CatalogGrid.xaml
    /// </summary>
    public partial class CatalogGrid : Grid, INotifyPropertyChanged
    {
        #region Popup_window_methods

        /// <summary>
        /// Creates and shows the single symbol popup; if one already exists it returns at once, so
        /// a new selection reaches it only through the bound popup data. The window gets a native
        /// owner handle when the grid is hosted in an HwndSource, or else a WPF owner found by
        /// walking up the visual tree; with neither it stays unowned.
        /// </summary>
        private void LaunchPopupWindow()
        {
            if (_popupWnd != null)
            {
                return;
            }

            _popupWnd = new PopupWindow();

            //Attibutes for rendering data in bitmap
            _popup_data.IsInventorMode = _catalog_view_model.IsInventorMode;

            {
                // PresentationSource.FromVisual gives null when the grid isn't connected to a
                // presentation source, and the else branch handles that case.
                var source = ((HwndSource)PresentationSource.FromVisual(this));
                if (source != null)
                {
                    new WindowInteropHelper(_popupWnd).Owner = source.Handle;
                }
                else
                {
                    // When called after we open the light bubble editor from Inventor.
                    Window winOwner = Util.FindVisualParent<Window>(this);
                    if (winOwner != null)
                    {
                        _popupWnd.Owner = winOwner;
                    }
                }
            }

            // Kept off the taskbar and above other windows, so the popup behaves as a transient
            // tool window over its owner.
            _popupWnd.ShowInTaskbar = false;
            _popupWnd.Topmost = true;
            // These bindings use relative paths, so DisplayMode, Symbols, AddedToFavorites and
            // MaxColumns are read from whatever DataContext is assigned below.
            _popupWnd.SetBinding(PopupWindow.DisplayModeProperty, new Binding("DisplayMode"));
            _popupWnd.SetBinding(PopupWindow.SymbolsProperty, new Binding("Symbols"));
            _popupWnd.SetBinding(PopupWindow.AddedToFavoritesProperty, new Binding("AddedToFavorites"));
            _popupWnd.SetBinding(PopupWindow.MaxColumnsProperty, new Binding("MaxColumns"));

            //Provide the delegate to the external code
            _popupWnd.BrowseBtnClick += new PopupWindow.BrowseBtnClickHandler(_popupWnd_BrowseBtnClick);
            _popupWnd.SymbolBtnClick += new PopupWindow.SymbolBtnClickHandler(_popupWnd_SymbolBtnClick);
            _popupWnd.EscapeKeyInput += new PopupWindow.EscapeKeyInputHandler(_popupWnd_EscapeKeyInput);
            _popupWnd.AcceptBtnClick += new PopupWindow.AcceptBtnClickHandler(_popupWnd_AcceptBtnClick);
            _popupWnd.AddFavBtnClick += new PopupWindow.AddFavBtnClickHandler(AddFavoriteBtnClick);
            _popupWnd.RemoveFavBtnClick += new PopupWindow.RemoveFavBtnClickHandler(RemoveFavoriteBtnClick);
            _popupWnd.GotoWeblinkClick += new PopupWindow.GotoWeblinkHandler(_popupWnd_GotoWebLinkClick);
            _popupWnd.AssemblyDetailsBtnClick += new PopupWindow.AssemblyDetailsBtnClickHandler(_popupWnd_AssemblyDetailsBtnClick);
            _popupWnd.InsertFootprintBtnClick += new PopupWindow.InsertFootprintBtnClickHandler(_popupWnd_InsertFootprintBtnClick);
            // DestroyPopupWindow only calls Close and leaves _popupWnd set, while the guard at the
            // top of this method tests that field.
            _popupWnd.Closing += new System.ComponentModel.CancelEventHandler(_popupWnd_Closing);
            // The DataContext is _popup_data, which UpdatePopupOpenState fills before calling
            // here, so the bindings above read from it.
            _popupWnd.DataContext = _popup_data;          

            //Get bool value from file.
            if (_catalog_view_model.CatalogEnvironment != null)
            {
                // Six columns when 2D symbols are displayed, three otherwise; without an
                // environment, the earlier MaxColumns value is kept.
                _popup_data.MaxColumns = _catalog_view_model.CatalogEnvironment.IsDisplay2DSymbols ? 6 : 3;
            }

            // _popupPosition holds the desktop point recorded on the last cell mouse-up.
            _popupWnd.Position = _popupPosition;
            _popupWnd.LoadImagesWithTimer = false;
            _popupWnd.ShowWindow();
        }

        //Don't open the popup window when we receive a double click, Start a timer to validate this
        private void DataGrid_StartDblClickTimer(Object sender)
        {
            // First click: no timer exists yet, so the suppression flag is cleared and a one-shot
            // System.Threading.Timer is armed for the system double-click interval, with the grid
            // as its state (the Timeout.Infinite period means it fires once). Second click before
            // it fires: the timer is still set, so the pending single click is marked as
            // suppressed and the default action runs now.
            if (_datagrid_dblclicktimer == null)
            {
                _suppressSymSelectWnd = false;
                _datagrid_dblclicktimer = new Timer(new TimerCallback(DataGrid_DelayedSingleClick), sender, System.Windows.Forms.SystemInformation.DoubleClickTime, System.Threading.Timeout.Infinite);
            }
            else
            {
                // The timer isn't destroyed here; it still fires, but its callback sees this flag
                // and does nothing, and that callback disposes the timer.
                _suppressSymSelectWnd = true;
                DataGrid grid = sender as DataGrid;
                UpdatePopupOpenState(grid, true /*Add default item*/);                
            }
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread after the double-click interval. It disposes
        /// the timer first so the next click starts a fresh one. It then invokes synchronously onto
        /// the UI thread, because UpdatePopupOpenState touches WPF objects.
        /// </summary>
        private void DataGrid_DelayedSingleClick(Object statInfo)
        {
            DataGrid_DestroyDblClickTimer();

            //Action should be done in the UI thread
            Dispatcher.Invoke(DispatcherPriority.Normal, (DataGrid_SingleClickHandler)delegate()
            {
                // Read inside the dispatched delegate on the UI thread, which is also where the
                // second click writes it.
                if (!_suppressSymSelectWnd)
                {
                    //If no valid selection, statInfo will be null
                    DataGrid grid = statInfo as DataGrid;
                    UpdatePopupOpenState(grid, false /*Add default item*/);
                }
            });
        }

        /// <summary>
        /// Disposing the timer and nulling the field returns the click logic to its first-click
        /// state.
        /// </summary>
        private void DataGrid_DestroyDblClickTimer()
        {
            if (_datagrid_dblclicktimer != null)
            {
                _datagrid_dblclicktimer.Dispose();
                _datagrid_dblclicktimer = null;
            }
        }

        //This is to fix all the events being recieved when loading the control. 
        //Specifically an AceDatabaseException is thrown because the database is queried before it has been initalized
        //To solve this, the timer will delay the loading of the database until the control is rendered.
        private void CBLoaded(Object sender, RoutedEventArgs args)
        {
            // Each Loaded event creates a new five-second DispatcherTimer and stores it in the
            // field; its Tick runs on the UI thread.
            _catalogBrowser_loadedtimer = new DispatcherTimer();
            _catalogBrowser_loadedtimer.Interval = new TimeSpan(days: 0, hours: 0, minutes: 0, seconds: 5, milliseconds: 0);
            _catalogBrowser_loadedtimer.Tick += OnTimedEvent;
            _catalogBrowser_loadedtimer.Start();
        }

        private void OnTimedEvent(Object sender, EventArgs e)
        {
            // Stopping on the first tick makes the timer one-shot before the loaded flag is
            // raised.
            _catalogBrowser_loadedtimer.Stop();

            // Time has elapsed so now the load data routine can be performed.     
            _isCBLoaded = true;
            return;
        }

        /// <summary>
        /// True when a favorites table was retrieved and either favorite mode is already on or the
        /// table has rows. A null table gives false even in favorite mode. Example: a table with 0
        /// rows and FavoriteMode false gives false; the same table with FavoriteMode true gives
        /// true.
        /// </summary>
        private Boolean GetIsFavoriteModeEnabled(DataTable favTable)
        {
            if (favTable != null)
            {
                //When FavoriteMode is set to true programmatically, the FavTable might not be updated to contain data.
                //Allow the client to set the favoriteMode to true when it's initialized to true.
                //When FavoriteMode is directly reset, the Button should be correctly enabled when favTable.Rows.Count  > 0, even though the the _catalog_view_model.FavoriteMode might still be false. 
                if ((_catalog_view_model.FavoriteMode) || (favTable.Rows.Count > 0))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the store's rows for the current favorites in CurCategory. It returns null when
        /// there is no store, the connection fails, the favorites list is null or empty, or any
        /// exception is thrown. Callers treat null as no favorites.
        /// </summary>
        private DataTable GetCurrentFavoriteDataTable()
        {
            try
            {
                if ((_catalog_view_model.CatalogStore != null) && (_catalog_view_model.ConnectToCatalogStore(out AceDataAccessException ade)))
                {
                    if ((CurrentFavorites != null) && (CurrentFavorites.Count > 0))
                    {
                        return _catalog_view_model.CatalogStore.getCatalogEntries(CurCategory, CurrentFavorites.ToArray<CatalogItemID>());
                    }
                }
            }
            catch
            {
                //Eat the exception
            }
            return null;
        }

        /// <summary>
        /// Refreshes the favorite-related view-model state from the store. In favorite mode the
        /// grid switches to the favorites table, and favorite mode is turned off when that table is
        /// null or empty. IsSearchSecDbAvailable and IsFavoriteModeEnabled are computed after that
        /// possible switch, so they reflect the final mode.
        /// </summary>
        private void UpdateFavoriteState()
        {
            DataTable favTable = GetCurrentFavoriteDataTable();
          
            if (_catalog_view_model.FavoriteMode)
            {
                DoFavoriteModeGridView(favTable);
                //When user hits the ADD/REMOVE button (which internally calls this function), he might end up removing the last element in favorite list.
                //In this case, we revert back the GridView to show all symbols
                if (favTable == null || favTable.Rows.Count <= 0)
                {
                    _catalog_view_model.FavoriteMode = false;
                }
            }

            //If we're in favorite mode, we want to search only in favorite record, work like an isolation mode. 
            _catalog_view_model.IsSearchSecDbAvailable = !_catalog_view_model.FavoriteMode && !string.IsNullOrEmpty(_catalog_view_model.GetDatabasePath(false));
            //Update the favorite button state
            _catalog_view_model.IsFavoriteModeEnabled = GetIsFavoriteModeEnabled(favTable);
        }

        /// <summary>
        /// Mouse-up handler for grid cells. It selects the row and sets the current cell, records
        /// where the popup should appear in desktop coordinates, and hands the grid to the
        /// double-click timer logic. Nothing happens in edit mode or when the sender isn't a cell
        /// inside a row and a grid.
        /// </summary>
        private void HandleMouseButtonUpOnDataGridCell(object sender, MouseButtonEventArgs e)
        {
            //Don't launch the popup when in Edit mode
            if (_catalog_view_model.EditMode)
            {
                return;
            }

            datagrid_catalog.Focus();

            /*Must select the row before updating popup content, don't wait for cell being selected*/
            DataGridCell cellClicked = sender as DataGridCell;
            if (cellClicked != null)
            {
                DataGridRow curRow = Util.FindVisualParent<DataGridRow>(cellClicked);
                DataGrid curDataGrid = Util.FindVisualParent<DataGrid>(cellClicked);
                if ((curRow != null) && (curDataGrid != null))
                {
                    // Selecting now, before the timer fires, gives UpdatePopupOpenState a valid
                    // SelectedIndex and CurrentItem to read.
                    curRow.IsSelected = true; //Select the whole row
                    curDataGrid.CurrentCell = new DataGridCellInfo(cellClicked); //Focus on the cell                 
                    
                    //Calculate the popped up window position
                    Point? winPoint = Util.PointToDesktop(this, e.GetPosition(this));
                    // If the point can't be mapped, the earlier _popupPosition is kept.
                    if (winPoint.HasValue)
                    {
                        _popupPosition = winPoint.Value;
                    }

                    DataGrid_StartDblClickTimer(curDataGrid);
                }
            }
        }

        /// <summary>
        /// Opens the popup for the current row or, when bInsertDefault is set, runs a default
        /// action instead. It exits early with no grid, no selection (SelectedIndex -1), edit mode
        /// or an invalid current cell. _selected_RowInfo is built from the row only when it is
        /// null, so an already cached value is reused as it is.
        /// </summary>
        private void UpdatePopupOpenState(DataGrid grid, bool bInsertDefault = false)
        {
            if ((grid == null) || (grid.SelectedIndex < 0))
            {
                return;
            }

            //Don't launch the popup when in Edit mode
            if (_catalog_view_model.EditMode)
            {
                return;
            }

            //Get the CatalogItemID out of the selected row.
            if (grid.CurrentCell.IsValid)
            {
                DataRowView drv = grid.CurrentItem as DataRowView;
                if (drv != null)
                {
                    if (_selected_RowInfo == null)
                    {
                        RowInfo rw = GetRowInfo(drv);
                        _selected_RowInfo = rw;
                    }
                    _popup_data.CatalogItemInfo = _selected_RowInfo;

                    // In lookup mode a single click stops here, before the favorites state and the
                    // popup. Other modes rebuild SymbolsForSelection, then choose Symbols display
                    // when at least one symbol exists and Browse otherwise.
                    if (this._catalog_view_model.ModeType == Mode.LOOKUP)
                    {
                        //In lookup mode there is nothing to do unless the default action is requested
                        if (!bInsertDefault)
                        {
                            return;
                        }
                    }
                    else
                    {
                        PopulateSymbolsInPopupWnd(_selected_RowInfo);
                        if ((SymbolsForSelection != null) && (SymbolsForSelection.Count > 0))
                            PopupWindowDisplayMode = PopupWindow.Mode.Symbols;
                        else
                            PopupWindowDisplayMode = PopupWindow.Mode.Browse;
                    }

                    // In favorite mode the grid shows the favorites table, so the flag is set
                    // without a check; otherwise membership of _selected_CatItem in
                    // CurrentFavorites decides.
                    if (_catalog_view_model.FavoriteMode)
                    {
                        _popup_data.AddedToFavorites = true;
                    }
                    else
                    {
                        _popup_data.AddedToFavorites = (CurrentFavorites.Contains(_selected_CatItem) == true) ? true : false;
                    }
                }

                // Default action (double click): in lookup mode it calls OnEndDialog(false) when a
                // handler exists; elsewhere it passes the first symbol and the row info to
                // OnPopupWnd_SymbolBtnClick. If the matching handler is null, nothing more
                // happens. When bInsertDefault is set outside lookup mode but there are no
                // symbols, the final else opens the popup instead.
                if (bInsertDefault /*Insert the default selection*/ && (_catalog_view_model.ModeType == Mode.LOOKUP))
                {
                    if (OnEndDialog != null)
                    {
                        OnEndDialog(false);/* Simulate the cancel command*/
                        return;
                    }
                }
                else if (bInsertDefault && (SymbolsForSelection != null) && (SymbolsForSelection.Count > 0))
                {
                    if (OnPopupWnd_SymbolBtnClick != null)
                    {
                        SymbolData sdata = SymbolsForSelection[0];
                        OnPopupWnd_SymbolBtnClick(sdata, _popup_data.CatalogItemInfo); /*Simulate the accept button being clicked*/
                        return;
                    }
                }
                else
                {
                    //Display PopupWnd
                    LaunchPopupWindow();
                }
            }
        }

        //Destroy Popup if opened
        private void DestroyPopupWindow()
        {
            // Only closes the window; the _popupWnd field itself is not changed here.
            if (_popupWnd != null)
            {
                _popupWnd.Close();
            }
        }

        /// <summary>
        /// Builds SymbolsForSelection from the row's parsed symbol blocks, always replacing it with
        /// a new collection, even an empty one. Blocks with neither an image path nor a command are
        /// dropped. A command block is named from its command; a file block is named from its path,
        /// without the extension for 2D data and with it otherwise. Example: lib\ABC.dwg gives ABC
        /// for 2D and ABC.dwg for 3D.
        /// </summary>
        private void PopulateSymbolsInPopupWnd(RowInfo rowData)
        {
            ObservableCollection<SymbolData> symDataCollection = new ObservableCollection<SymbolData>();

            SymbolBlockData[] SymBlocks = null;
            {
                populateWDBlockData(rowData, ref SymBlocks);

                if ((SymBlocks != null) && (SymBlocks.Length > 0))
                {
                    for (int i = 0; i < SymBlocks.Length; i++)
                    {
                        //Create SymbolData for each symBlock
                        if (!String.IsNullOrEmpty(SymBlocks[i].ImagePath) || !String.IsNullOrEmpty(SymBlocks[i].Command))
                        {
                            SymbolData sdata = null;
                            if (!String.IsNullOrEmpty(SymBlocks[i].Command))
                            {
                                sdata = new SymbolData(SymBlocks[i].Command, "C");
                            }
                            else
                            {
                                sdata = new SymbolData(((SymBlocks[i].Is2DData) ? System.IO.Path.GetFileNameWithoutExtension(SymBlocks[i].ImagePath) :
                                                         System.IO.Path.GetFileName(SymBlocks[i].ImagePath)),
                                                       null);
                            }

                            sdata.ImagePath = SymBlocks[i].ImagePath;
                            sdata.UserComment = SymBlocks[i].UserComment;
                            // The block format is a label followed by a {0} placeholder, chosen
                            // from the file type of the image path.
                            sdata.BlockFormat = GetTTBlockFormat(sdata.ImagePath);
                            symDataCollection.Add(sdata);
                        }
                    }
                }
            }
            SymbolsForSelection = symDataCollection;
        }

        /// <summary>
        /// Returns the label plus ": {0}". The label is the part text for a supported file flagged
        /// as DWG, the assembly text for other supported files, and the block-name text for empty
        /// or unsupported names.
        /// </summary>
        private string GetTTBlockFormat(string fileName)
        {
            string str = string.Empty;
            bool isDwg = false;
            if (!string.IsNullOrEmpty(fileName) && Util.IsSupportedInventorFileType(fileName, ref isDwg))
            {
                if (isDwg)
                {
                    str = StringResource.sswPart;
                }
                else
                {
                    str = StringResource.sswAssembly;
                }
            }
            else
            {
                str = StringResource.sswBlockName;
            }
            str = str + ": {0}";
            return str;
        }

        private void populateWDBlockData(RowInfo rowData, ref SymbolBlockData[] blkDataArray)
        {
            // Parses the row's 2D or 3D symbol string, chosen by the environment's display flag,
            // into an ordered key-to-comment dictionary, and fills blkDataArray in the same order.
            // If the dictionary is null or empty, blkDataArray is left as the caller passed it
            // (null from PopulateSymbolsInPopupWnd). CatalogEnvironment is dereferenced without a
            // check.
            OrderedDictionary dict = CatalogStringBuilder.ParseSymbolString((this._catalog_view_model.CatalogEnvironment.IsDisplay2DSymbols) ? rowData.Symbol2DNames : rowData.Symbol3DNames);
            if ((dict != null) && (dict.Count > 0))
            {
                blkDataArray = new SymbolBlockData[dict.Count];
                int i = 0;
                foreach (DictionaryEntry entry in dict)
                {
                    SymbolBlockData blkData = new SymbolBlockData();
                    // Work around for the behavior observed in Panel manager, where 3D Part/Block
                    // columns get swapped after saving and reopening the project. But the light bubble
                    // editor correctly show the columns in the correct places.
                    blkData.Is2DData = (this._catalog_view_model.CatalogEnvironment.IsDisplay2DSymbols) ? true : false;
                    string blockName = entry.Key as string;
                    blkData.BlockName = blockName;
                    blkData.UserComment = entry.Value as string;

                    // Command stays empty for plain block names, and PopulateSymbolsInPopupWnd
                    // uses that to choose file-based naming.
                    blkData.Command = string.Empty;

                    // Check if it's a command
                    SymbolData symData = new SymbolData(blkData.BlockName, null);
                    // The key is run through SymbolData to detect a command entry; when it is one,
                    // both Command and the block name come from that parse.
                    if (symData.IsCommand)
                    {
                        blkData.Command = symData.Command;
                        blkData.BlockName = symData.BlockName;
                    }

                    string name = string.Empty;

                    // 2D names get .dwg appended before the search, while 3D names are used as
                    // given. Example: block ABC is searched as ABC.dwg in 2D.
                    if (blkData.Is2DData)
                    {
                        name = getDwgFileName("", blkData.BlockName);
                    }
                    else
                    {
                        name = blkData.BlockName;
                    }
                    // ImagePath is empty when no library file is found, so such a block survives
                    // filtering only if it is a command.
                    blkData.ImagePath = getDwgFilePath(rowData, name);
                    blkDataArray[i] = blkData;
                    i++;
                }
            }
        }

        private string getDwgFilePath(RowInfo rowData, string fileName)
        {
            // Dispatches on the environment's search mode; any mode other than Simple and
            // SubFoldersByCatalogInfo returns an empty path.
            if (CatalogGridEnv.FileSearchMode.Simple == _catalog_view_model.CatalogEnvironment.DwgFileSearchMode)
            {
                return searchDwgInSimpleMode(fileName);
            }
            else if (CatalogGridEnv.FileSearchMode.SubFoldersByCatalogInfo == _catalog_view_model.CatalogEnvironment.DwgFileSearchMode)
            {
                return searchDwgInSubFoldersCatInfoMode(rowData, fileName);
            }
            return "";
        }

        private string searchDwgInSimpleMode(string fileName)
        {
            // Returns the first entry, in collection order, where lib + fileName exists. The path
            // and name are joined without a separator, so this works only if each library path
            // already ends with one. Returns empty when the list is null or nothing matches.
            ICollection<string> LibPaths = _catalog_view_model.CatalogEnvironment.LibraryFullPaths;
            if (LibPaths != null)
            {
                foreach (string lib in LibPaths)
                {
                    string dwgFullName = (lib + fileName);
                    if (File.Exists(dwgFullName))
                    {
                        return dwgFullName;
                    }
                }
            }

            return String.Empty;
        }

        private string searchDwgInSubFoldersCatInfoMode(RowInfo rowData, string fileName)
        {
            // For each library, it first tries lib + the name with forward slashes turned into
            // backslashes, then lib + a folder structure derived from the row + the name as given.
            // The first file that exists wins, so an earlier library's derived path beats a later
            // library's direct path.
            Collection<string> LibPaths = _catalog_view_model.CatalogEnvironment.LibraryFullPaths;
            if (LibPaths != null)
            {
                string normalizedFileName = fileName.Replace('/', '\\');
                string dwgFullName, filePathComplexRule;
                foreach (string lib in LibPaths)
                {
                    dwgFullName = (lib + normalizedFileName);
                    if (File.Exists(dwgFullName))
                    {
                        return dwgFullName;
                    }

                    filePathComplexRule = lib;

                    // use arbitrary rule to generate folder structure
                    filePathComplexRule += Util.GetDwgLibFolderStructure(rowData);
                    filePathComplexRule += fileName;

                    if (File.Exists(filePathComplexRule))
                    {
                        return filePathComplexRule;
                    }
                }
            }

            return string.Empty;
        }

        private string getDwgFileName(string type, string blkName)
        {
            // Joins the prefix, the block name and the extension; callers here pass an empty
            // prefix. Example: ("", "ABC") gives ABC.dwg.
            return type + blkName + ".dwg";
        }

        private bool LaunchEditPopupWindow(EditCatalogData.Type cellEditType, RowInfo curRowInfo, Object value, int maxCellLength, out Object editedValue)
        {
            // A new window is created, and the static EditCatalogDataProvider is loaded with the
            // type, raw value, a fixed 99-row limit, the length limit and the mode, only when no
            // window is kept. Otherwise the kept window is shown again with IsPreventClose reset,
            // and the provider keeps its earlier data.
            if (_editPopupWnd == null)
            {
                EditCatalogDataProvider.DataType = cellEditType;
                EditCatalogDataProvider.RawData = value;
                EditCatalogDataProvider.MaximumRowCount = 99;
                EditCatalogDataProvider.MaxCellLength = maxCellLength;
                EditCatalogDataProvider.IsInventorMode = _catalog_view_model.IsInventorMode;

                _editPopupWnd = new EditCatalogPopupWindow();
                _editPopupWnd.IsDisplay2DSymbols = _catalog_view_model.CatalogEnvironment.IsDisplay2DSymbols;
                _editPopupWnd.ModeType = _catalog_view_model.ModeType;
                _editPopupWnd.LibraryFullPaths = _catalog_view_model.CatalogEnvironment.LibraryFullPaths;

                _editPopupWnd.CatalogRowInfo = curRowInfo;

            }
            else
            {
                _editPopupWnd.IsPreventClose = false;
            }

            // Ownership and the taskbar setting are applied on every show, including reuse of a
            // kept window.
            SetWindowOwner(_editPopupWnd);
            _editPopupWnd.ShowInTaskbar = false;

            //Starting the secondary dialog
            bool? bret = _editPopupWnd.ShowDialog();
            // ShowDialog returns null or false when cancelled; only an explicit true counts as
            // acceptance, and the result is read back from EditCatalogDataProvider.RawData.
            if (bret.HasValue && bret.GetValueOrDefault() /*User has accepted the configuration*/)
            {
                editedValue = EditCatalogDataProvider.RawData;
                _editPopupWnd = null; //Must be called otherwise the edit dialog will behave abnormally when it's invoked next time.

                return true;
            }

            editedValue = null;

            // On cancel, editedValue is null and the window is kept for the next call only if it
            // set IsPreventClose.
            if (_editPopupWnd.IsPreventClose == false)
            {
                //Must be called otherwise the edit dialog will behave abnormally when it's invoked next time.
                _editPopupWnd = null;
            }

            return false;
        }

        private void DoEditSymbolCell(Boolean Is2D)
        {
            // Edits the current 2D or 3D symbol cell through the modal editor. The text comes from
            // the cell's edit box rather than the row, so unsaved typing is included, and the
            // result goes back to that box for the grid to commit. Row info is passed only for 3D.
            DataGridCellInfo curCellInfo = this.GridView.CurrentCell;
            DataRowView drv = curCellInfo.Item as DataRowView;
            if (drv != null)
            {
                //Get the cell length
                int cellMaxLen = ((DataView)this.GridView.ItemsSource).Table.Columns[curCellInfo.Column.DisplayIndex].MaxLength;
                // The length limit above is the DataTable column's MaxLength, which is -1 when the
                // column sets no limit.
                DataGridCell curCell = GetCell(curCellInfo);

                Object curSymbol = CatalogStringBuilder.ParseSymbolString(GetEditTextBoxValue(curCell));
                Object editedSymbol = null;
                string strCaption = String.Empty;
                EditCatalogData.Type symType;
                RowInfo curRowInfo = null;
                if (Is2D)
                {
                    symType = EditCatalogData.Type.SYMBOL2D;
                    strCaption = "2D Blocks";
                }
                else
                {
                    curRowInfo = GetRowInfo(drv);
                    symType = EditCatalogData.Type.SYMBOL3D;
                    strCaption = "3D Part";
                }

                // When the parse gives null, a duplicated-entry dialog with the caption is shown
                // instead of the editor.
                if (curSymbol != null)
                {
                    if (LaunchEditPopupWindow(symType, curRowInfo, curSymbol, cellMaxLen, out editedSymbol))
                    {
                        // A null or non-dictionary result, or an empty generated string, writes
                        // null into the edit box.
                        string newSymbol = null;
                        OrderedDictionary symDict = editedSymbol as OrderedDictionary;
                        if (symDict != null)
                        {
                            newSymbol = CatalogStringBuilder.GenerateSymbolString(symDict);
                            if (String.IsNullOrEmpty(newSymbol))
                            {
                                //Pass null if the final string is empty
                                newSymbol = null;
                            }
                        }
                        //Update the display value
                        UpdateEditTextBox(curCell, newSymbol);
                    }
                }
                else
                {
                        TaskDialogHost.Popup(IntPtr.Zero , strCaption, TaskDialogHost.TaskDialogType.EditDlgDuplicatedEntry);
                }
            }
        }

        /// <summary>
        /// Writes text straight into a cell's Content by column and row index; a cell that GetCell
        /// can't find is skipped.
        /// </summary>
        private void SetTermCellContent(int cellColIndex, string cellStr,int cellRowIndex)
        {
            DataGridCell cell = GetCell(cellColIndex, cellRowIndex);
            if (cell != null)
            {                 
               cell.Content = cellStr;                 
            }
        }

        private void DoEditTerminalCell()
        {
            // Edits five linked terminal columns together: terminal, function tag, function
            // target, side A and side B, whose indexes come from the store's extended attributes.
            // On acceptance with a non-null result, all five row values are overwritten, empty
            // strings become null, and a non-dictionary result sets all five to null.
            DataGridCellInfo curCellInfo = this.GridView.CurrentCell;
            DataRowView drv = curCellInfo.Item as DataRowView;
            if (drv == null)
            {
                return;
            }

            // Hard coded maximum allowed number of characters for the terminal fields
            int cellMaxLen = 255;
            DataGridCell curCell = GetCell(curCellInfo);

            int curColIndex = curCellInfo.Column.DisplayIndex;

            int      termColIndex   = _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.TERMINAL);
            int        functionTagCol = _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.FUNCTIONTAG);
            int          functionTargetCol = _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.FUNCTIONTARGET);
            int           sideACole = _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.SIDEA);
            int           sideBCole = _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.SIDEB);
            // The as String casts turn DBNull into null, so missing values reach the parser as
            // null.
            string terminalStr = drv.Row[termColIndex] as String;
            string functionTagStr   = drv.Row[functionTagCol] as String;
            string functionTargetStr     = drv.Row[functionTargetCol] as String;
            string cSideA      = drv.Row[sideACole] as String;
            string cSideB      = drv.Row[sideBCole] as String;


            // While the terminal cell is being edited, use the text of its edit box
            if (curColIndex == termColIndex && curCell != null)
            {                
                // Only the terminal text is taken from the edit box; the other four always come
                // from the stored row.
                terminalStr = this.GetEditTextBoxValue(curCell);
            }


            object rawTermData = CatalogStringBuilder.ParseTermStrings(terminalStr, functionTagStr, functionTargetStr, cSideA, cSideB);
            object editedTermData = null;
  
            if (LaunchEditPopupWindow(EditCatalogData.Type.TERMINAL, null, rawTermData, cellMaxLen, out editedTermData) && (editedTermData != null))
            {
                string editedTerminalStr  = null;
                string editedFunctionTagStr = null;
                string editedFunctionTargetStr = null;
                string editedSideAStr = null;
                string editedSideBStr = null;
                OrderedDictionary dict = editedTermData as OrderedDictionary;
                if (dict != null)
                {
                    CatalogStringBuilder.GenerateTermStrings(dict, ref editedTerminalStr, ref editedFunctionTagStr, ref editedFunctionTargetStr, ref editedSideAStr, ref editedSideBStr);
                    if (String.IsNullOrEmpty(editedTerminalStr))
                    {
                        editedTerminalStr = null;
                    }
                    if (String.IsNullOrEmpty(editedFunctionTagStr))
                    {
                        editedFunctionTagStr = null;
                    }
                    if (String.IsNullOrEmpty(editedFunctionTargetStr))
                    {
                        editedFunctionTargetStr = null;
                    }
                    if (String.IsNullOrEmpty(editedSideAStr))
                    {
                        editedSideAStr = null;
                    }
                    if (String.IsNullOrEmpty(editedSideBStr))
                    {
                        editedSideBStr = null;
                    }
                }
                drv.Row[termColIndex]        = editedTerminalStr;
                drv.Row[functionTagCol]        = editedFunctionTagStr;
                drv.Row[functionTargetCol]          = editedFunctionTargetStr;
                drv.Row[sideACole]           = editedSideAStr;
                drv.Row[sideBCole]           = editedSideBStr; 
                // Update the display value
                if (curCell != null)
                { 
                    // Display update: the cell being edited gets its new value through its edit
                    // box, and every other terminal cell gets its Content set directly. Example:
                    // when side A is being edited, editedSideAStr goes into the edit box and the
                    // other four cells have their Content replaced.
                    int curRowIndex = GetRowIndex(curCell);
                    //checkRow is to check index of datarows
                    if ((curRowIndex >= 0) && (curColIndex >= 0))
                    {
                        string tempStr = string.Empty;
                        if (curColIndex == termColIndex)
                        {
                            tempStr = editedTerminalStr;
                        }
                        else
                        {
                            SetTermCellContent(termColIndex, editedTerminalStr, curRowIndex);
                        }
                        if (curColIndex == functionTagCol)
                        {
                            tempStr = editedFunctionTagStr;
                        }
                        else
                        {
                            SetTermCellContent(functionTagCol, editedFunctionTagStr, curRowIndex);
                        }
                        if (curColIndex == functionTargetCol)
                        {
                            tempStr = editedFunctionTargetStr;
                        } 
                        else
                        { 
                            SetTermCellContent(functionTargetCol, editedFunctionTargetStr, curRowIndex);
                        }
                        if (curColIndex == sideACole)
                        {
                            tempStr = editedSideAStr;
                        }
                        else
                        {
                            SetTermCellContent(sideACole, editedSideAStr, curRowIndex);
                        }
                        if (curColIndex == sideBCole)
                        {
                            tempStr = editedSideBStr;
                        }
                        else
                        {
                            SetTermCellContent(sideBCole, editedSideBStr, curRowIndex);
                        }
                        UpdateEditTextBox(curCell, tempStr);                        
                    }
                }
            }
        }

        private void DoEditConductorListCell()
        {
            // Conductor lists go straight through the store: getConductorList reads the list from
            // the row, and setConductorList writes it back, without touching the cell's edit box.
            DataGridCellInfo curCellInfo = this.GridView.CurrentCell;
            DataRowView drv = curCellInfo.Item as DataRowView;
            if (drv != null)
            {
                // Hard coded maximum allowed number of characters for the conductor list fields
                int cellMaxLen = 24;

                //Get the conductor list stored in the database
                OrderedDictionary originalData;
                _catalog_view_model.CatalogStore.getConductorList(drv.Row, out originalData);

                object editedCLData = null;
                if (LaunchEditPopupWindow(EditCatalogData.Type.CONDUCTORLIST, null, originalData, cellMaxLen, out editedCLData))
                {
                    OrderedDictionary dict = editedCLData as OrderedDictionary;
                    // A null result is replaced with an empty dictionary, so accepting an empty
                    // edit clears the list instead of skipping the write.
                    if (dict == null)
                    {
                        //Clear the conductor list aggreegation string
                        dict = new OrderedDictionary();
                    }
                    _catalog_view_model.CatalogStore.setConductorList(drv.Row, dict);
                }
            }
        }

        private void DoEditPinListCell()
        {
            // Edits a pin list cell; the editor runs as PEERPINLIST when the current column's
            // position in the grid equals the store's pin-names attribute index. A null parse
            // shows the duplicated-entry dialog, and the editor's result is read as a list of
            // key/value string pairs.
            DataGridCellInfo curCellInfo = this.GridView.CurrentCell;
            DataRowView drv = curCellInfo.Item as DataRowView;
            if (drv != null)
            {
                // Maximum allowed number of characters for the pin list fields. Apply the
                // same limitation as popup editor for symbols.
                int cellMaxLen = ((DataView)this.GridView.ItemsSource).Table.Columns[curCellInfo.Column.DisplayIndex].MaxLength;

                // Determine if it's the pin list or pin names field
                EditCatalogData.Type plType = EditCatalogData.Type.PINLIST;
                DataGridCell curCell = GetCell(curCellInfo);
                object originalData = CatalogStringBuilder.ParsePinlistString(GetEditTextBoxValue(curCell));
                object editedPLData = null;
                if (this.GridView.Columns.IndexOf(this.GridView.CurrentCell.Column) == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.PINNAMES))
                {
                    plType = EditCatalogData.Type.PEERPINLIST;
                }

                if (originalData != null)
                {
                    if (LaunchEditPopupWindow(plType, null, originalData, cellMaxLen, out editedPLData))
                    {

                        string newPinList = null;
                        var dict = editedPLData as List<KeyValuePair<string, string>>;
                        if (dict != null)
                        {
                            newPinList = CatalogStringBuilder.GeneratePinlistString(dict);
                            if (String.IsNullOrEmpty(newPinList))
                            {
                                //Pass null if the final string is empty
                                newPinList = null;
                            }
                        }

                        //Update the display value
                        UpdateEditTextBox(curCell, newPinList);
                    }
                }
                else
                {
                    // Show dialog box 
                    TaskDialogHost.Popup(IntPtr.Zero, "Pins", TaskDialogHost.TaskDialogType.EditDlgDuplicatedEntry);
                }
            }
        }

        private void DoEditCoilPinCell()
        {
            // Follows the pin list flow for coil pins, with PEERCOILPINS chosen by the peer coil
            // pin attribute index. Here the editor opens even when the parse gives null, and the
            // result is read as a list of strings.
            DataGridCellInfo curCellInfo = this.GridView.CurrentCell;
            DataRowView drv = curCellInfo.Item as DataRowView;
            if (drv != null)
            {
                // Maximum allowed number of characters for the coil pin fields. Apply the
                // same limitation as popup editor for symbols.
                int cellMaxLen = ((DataView)this.GridView.ItemsSource).Table.Columns[curCellInfo.Column.DisplayIndex].MaxLength;

                // Determine if it's the Coil Pins or Peer Coil Pins field
                EditCatalogData.Type cpType = EditCatalogData.Type.COILPINS;
                DataGridCell curCell = GetCell(curCellInfo);
                object originalData = CatalogStringBuilder.ParseCoilPinslistString(GetEditTextBoxValue(curCell));
                object editedCPData = null;
                if (this.GridView.Columns.IndexOf(this.GridView.CurrentCell.Column) == _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.PEERCOILPINS))
                {
                    cpType = EditCatalogData.Type.PEERCOILPINS;
                }

                if (LaunchEditPopupWindow(cpType, null, originalData, cellMaxLen, out editedCPData))
                {

                    string newCoilPins = null;
                    var dict = editedCPData as List<string>;
                    if (dict != null)
                    {
                        newCoilPins = CatalogStringBuilder.GenerateCoilPinslistString(dict);
                        if (String.IsNullOrEmpty(newCoilPins))
                        {
                            //Pass null if the final string is empty
                            newCoilPins = null;
                        }
                    }

                    //Update the display value
                    UpdateEditTextBox(curCell, newCoilPins);
                }
            }
        }

        private void UpdateEditTextBox(DataGridCell cell, string value)
        {
            if (cell != null)
            {
                // Writes into the first TextBox found under the cell; with a null cell or no
                // TextBox, the value is dropped.
                TextBox cellEditBox = Util.FindVisualChild<TextBox>(cell);
                if (cellEditBox != null)
                {
                    cellEditBox.Text = value;
                }
            }
        }

        private string GetEditTextBoxValue(DataGridCell cell)
        {
            // Returns String.Empty for a null cell or a cell without a TextBox, and that is what
            // the parsers then receive.
            string value = String.Empty;
            if (cell != null)
            {
                TextBox cellEditBox = Util.FindVisualChild<TextBox>(cell);
                if (cellEditBox != null)
                {
                    value = cellEditBox.Text;
                }
            }
            return value;
        }

        //This is a very dirty code. Trying to resolve all the assoication issue by dynamically setup the owner.
        //Better use prism framework
        private void SetWindowOwner(Window win)
        {
            {
                //Can be dispaly by itself not as a dialog
                var source = ((HwndSource)PresentationSource.FromVisual(this));
                // Same owner rule as the popup: a native owner handle when the grid has an
                // HwndSource, otherwise the nearest WPF Window ancestor, which may be null.
                if (source != null)
                {
                    new WindowInteropHelper(win).Owner = source.Handle;
                }
                else
                {
                    // When called after we open the light bubble editor from Inventor.
                    Window winOwner = Util.FindVisualParent<Window>(this);
                    if (win != null)
                    {
                        win.Owner = winOwner;
                    }
                }
            }
        }

        #endregion Popup_window_methods

        private CategoryBasedConfiguration GetCategoryBasedConfigObject(string category, bool createIfNull = false)
        {
            // Returns the view model's configuration for a category, creating it when createIfNull
            // is set. On every call ResetPropertyChangedSubscribers runs before
            // OnCategoryBasedConfigPropertyChanged is added to PropertyChanged.
            if (_catalog_view_model == null)
            {
                return null;
            }
            CategoryBasedConfiguration cfg = _catalog_view_model.GetCategoryBasedConfigObject(category, createIfNull);
            if (cfg != null)
            {
                cfg.ResetPropertyChangedSubscribers();
                cfg.PropertyChanged += new PropertyChangedEventHandler(OnCategoryBasedConfigPropertyChanged);
            }

            return cfg;
        }

        private bool ResetFilterCategory(object category)
        {
            return true;
        }

        private bool FilterCategory(object category)
        {
            // Category filter predicate; the item must be a KeyValuePair<string, string> or the
            // cast throws. In favorite mode only categories with at least one favorite pass, and
            // the lookup also re-subscribes the config handler as a side effect. Otherwise the
            // always-misc mode passes only keys containing kMiscCatStr after upper-casing,
            // Augmented mode hides those keys, and any other mode passes all of them.
            KeyValuePair<string, string> catEntry = (KeyValuePair<string, string>)category;

            /* Refer to DataTable_Legacy FilterCatalogInCategory for FavoriteMode Filter */
            if (_catalog_view_model.FavoriteMode)
            {
                CategoryBasedConfiguration cfg = GetCategoryBasedConfigObject(catEntry.Key, false);
                if ((cfg == null) || (cfg.Favorites == null) || (cfg.Favorites.Count == 0))
                {
                    return false;
                }
            }
            else if (_catalog_view_model.IsMiscCatModeAlways)
            {
                if (!catEntry.Key.ToUpperInvariant().Contains(CatalogGrid.kMiscCatStr))
                {
                    return false;
                }
            }
            else if (_catalog_view_model.MiscCatMode == CatalogGridEnv.MiscCatMode.Augmented)
            {
                if (catEntry.Key.ToUpperInvariant().Contains(CatalogGrid.kMiscCatStr))
                {
                    return false;
                }
            }

            return true;
        }

        //This is called only when a category which has been selected is updated.
        //CategoryBasedConfigurationSharedSingleton.InitializeCategoryConfiguration will call CatalogStore.initializeCategory and there might be 
        //unexpected exception occur in web mode, such as "Catalog does not exsit".
        private void ProcessCurrentCategoryChanged()
        {
            // The order is search history, then favorite state (which may turn favorite mode off),
            // then the non-favorite reload, so the FavoriteMode test below sees the updated value.
            // Outside favorite mode, the sorting bindings and the current view are cleared, and a
            // pre-search runs unless this is the first lookup opening. Only AceDataAccessException
            // is caught and shown; other exceptions propagate.
            try
            {
                //Retrieve searched history list from configuration
                updateSearchHistoryList();

                //Retrieve favorite entries in the current catetogy and update the favorite table.
                UpdateFavoriteState();

                if (!_catalog_view_model.FavoriteMode)
                {
                    ClearSortingDataBinding();
                    _catalog_view_model.CurCatalogView = null;

                    // Do prefet if it was not just opened
                    if (!_isCatLookupFirstTime)
                    {
                        DoPreSearch();
                    }
                }

                // Lookup and EMX modes also rebuild the lookup table after the category change.
                if (this._catalog_view_model.ModeType == Mode.LOOKUP || this._catalog_view_model.ModeType == Mode.EMX)
                {
                    changeCatalogLookupTable();
                }
            }
            catch (AceDataAccessException ade)
            {
                DatabaseConnectionErrorPopup(ade, null, AceDbType.CATALOG);
            }
        }

        /// <summary>
        /// The catalog key of the row behind rowView.
        /// </summary>
        /// <param name="rowView"></param>
        /// <returns></returns>
        private CatalogItemID GetCatalogItem(DataRowView rowView, bool bUseOriginal = false, bool bUseEmptyString = false)
        {
            return GetCatalogItem(rowView.Row, bUseOriginal, bUseEmptyString);
        }

        /// <summary>
        /// The catalog key read from the row's fixed column positions.
        /// </summary>
        /// <param name="row"></param>
        /// <returns></returns>
        private CatalogItemID GetCatalogItem(DataRow row, bool bUseOriginal = false, bool bUseEmptyString = false)
        {
            // Original reads the values as loaded or last accepted, so a key can be built for a
            // row whose key columns were edited; Default gives the current values. Columns 0, 1,
            // 7, 3 and 4 fill catalog number, manufacturer, assembly code, type and style, and
            // non-string values such as DBNull become null.
            DataRowVersion drv = bUseOriginal ? DataRowVersion.Original : DataRowVersion.Default;

            CatalogItemID item = new CatalogItemID();
            item.CatalogNumber = row[0, drv] as string;
            item.Manufacturer = row[1, drv] as string;
            item.AssemblyCode = row[7, drv] as string;
            item.Type = row[3, drv] as string;
            item.Style = row[4, drv] as string;

            if (bUseEmptyString)
            {
                // when building CatalogItemID to use as a pattern for a search,
                // empty string is to be considered as a wildcard
                if (String.IsNullOrEmpty(item.CatalogNumber))
                {
                    item.CatalogNumber = String.Empty;
                }
                if (String.IsNullOrEmpty(item.Manufacturer))
                {
                    item.Manufacturer = String.Empty;
                }
                if (String.IsNullOrEmpty(item.AssemblyCode))
                {
                    item.AssemblyCode = String.Empty;
                }
                if (String.IsNullOrEmpty(item.Type))
                {
                    item.Type = String.Empty;
                }
                if (String.IsNullOrEmpty(item.Style))
                {
                    item.Style = String.Empty;
                }
            }

            return item;
        }
        /// <summary>
        /// Get the current rowInfo by rowView.row
        /// </summary>
        /// <param name="rowView"></param>
        /// <returns></returns>
        private RowInfo GetRowInfo(DataRowView rowView)
        {
            // Uses CurCategory, so the result depends on which category is selected at the time of
            // the call.
            return GetRowInfo(CurCategory, rowView.Row);
        }

        private void DoPreSearch()
        {
            if (_catalog_view_model == null)
            {
                return;
            }

            // DatabaseConnectionErrorPopup is passed as the error callback; when PreSearch reports
            // failure, the cached catalog data is cleared.
            if (!(this._catalog_view_model.PreSearch(DatabaseConnectionErrorPopup, false)))
            {
                ClearCatalogCache();
            }
        }

        private void DoFavoriteModeGridView(DataTable favTable)
        {
            DataView data_view = null;
            if (favTable != null)
            {
                data_view = favTable.DefaultView;
            }
            ClearSortingDataBinding();
            GridView.AutoGenerateColumns = true;
            _catalog_view_model.CurCatalogView = data_view;
        }
    }
}
