/*
 * Connects the catalog window control to its shared CatalogGridViewModel and handles searching,
 * the history and manufacturer-suggestion popup, and the column-visibility dialog. OnShow fetches
 * the view model, subscribes to its events and sets it as DataContext. OnHide and OnDestroy undo
 * this, and a null DataContext tells OnShow to bind again. DoSearch runs the view model's search,
 * moves the search string to the front of a per-category history and publishes the result view.
 * While the user types, the search text is split into words and quoted runs, trailing words are
 * matched against the category's manufacturers, and completed search strings are listed ahead of
 * history entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Xps.Packaging;
using Autodesk.Electrical.ConfigUtil;
using Autodesk.Electrical.Database;
using System.ComponentModel;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// This control represents the entire catalog window
    /// </summary>
    public partial class CatalogGrid : Grid, INotifyPropertyChanged
    {
        /// <summary>
        /// Creates the control with no catalog environment. InitializeInternal receives null, and
        /// SetCatalogGridEnv can supply an environment afterwards.
        /// </summary>
        public CatalogGrid(bool isThemed = false) {
            _isThemed = isThemed;
            InitializeInternal(null);
        }

        /// <summary>
        /// _isThemed is assigned before InitializeInternal runs, so the theming choice is already
        /// in place for everything that call does.
        /// </summary>
        public CatalogGrid(CatalogGridEnv env, bool isThemed = false)
        {
            _isThemed = isThemed;
            InitializeInternal(env);
        }

        /// <summary>
        /// Forwards to the view model and returns its result. Unlike SetCatalogGridEnv there is no
        /// null check, so the view model must already exist.
        /// </summary>
        public bool SaveConfigurations()
        {
            return _catalog_view_model.SaveConfigurations();
        }

        /// <summary>
        /// Installs a catalog environment on the view model and prepares lookup state, returning at
        /// once when no view model exists. A non-null environment in LOOKUP or EMX mode arms
        /// _isCatLookupFirstTime, which makes the next DoSearch run an empty search. Passing null,
        /// or any other mode, disarms it. The secondary database is then re-activated according to
        /// the view model's SearchSecDb.
        /// </summary>
        public void SetCatalogGridEnv(CatalogGridEnv cgEnv = null)
        {
            if (_catalog_view_model == null)
                return;

            _isCatLookupFirstTime = ((cgEnv != null)
                && ((cgEnv.ModeType == Mode.LOOKUP) || (cgEnv.ModeType == Mode.EMX)));
            _catalog_view_model.CatalogEnvironment = cgEnv;
            DoActivateSecondaryDB(_catalog_view_model.SearchSecDb);

            // The flag is true only when cgEnv is non-null, so this dereference cannot see null.
            // Inside the branch, _doLookupEmptyAutoSearch becomes true only when the current
            // search string is null, empty or whitespace. When the branch is skipped, the field
            // keeps its previous value.
            if (_isCatLookupFirstTime && (cgEnv.CatalogLookupData != null))
            {
                this._doLookupEmptyAutoSearch = string.IsNullOrWhiteSpace(_catalog_view_model.GenConfig.CurrentSearchString);
            }
        }

        /// <summary>
        /// Stores the lookup data on the view model, then selects the category named by its
        /// TableName in the categories view. catalogData must not be null, since TableName is read
        /// directly.
        /// </summary>
        public void SetCatalogData(CatLkupData catalogData)
        {
            _catalog_view_model.CatalogData = catalogData;
            selectCategory(catalogData.TableName, _catalog_view_model.CategoriesView);
        }

        /// <summary>
        /// Final teardown: closes the popup window and detaches every handler this control attached
        /// (general configuration, view model and each column setting). It then returns the view
        /// model and environment to BROWSER mode with the lookup data cleared. Removing with a
        /// freshly created delegate works because delegates compare equal when their target and
        /// method match.
        /// </summary>
        public void OnDestroy()
        {
            DestroyPopupWindow();
            if (_catalog_view_model != null)
            {
                _catalog_view_model.GenConfig.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnGeneralConfigPropertyChanged);
                _catalog_view_model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnViewModelPropertyChanged);
                foreach (ColumnSetting cs in _catalog_view_model.GenConfig.ColumnSettings)
                {
                    cs.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(ColumnSetting_PropertyChanged);
                }

                _catalog_view_model.ModeType = Mode.BROWSER;
                if (_catalog_view_model.CatalogEnvironment != null)
                {
                    _catalog_view_model.CatalogEnvironment.ModeType = Mode.BROWSER;
                    _catalog_view_model.CatalogEnvironment.CatalogLookupData = null;
                }
            }

            // These steps run whether or not a view model was present.
            CancelEdit(null, null);
            ClearSortingDataBinding();
            base.DataContext = null;

            //close history popuop winodw (if it is open)
            history_list_popup.IsOpen = false;
        }

        /// <summary>
        /// Hides without full teardown: a pending edit is cancelled, the configuration and
        /// view-model handlers are detached, and DataContext is cleared so the next OnShow binds
        /// again. Column-setting handlers stay attached, and the view model must not be null here.
        /// </summary>
        public void OnHide()
        {
            if (_catalog_view_model.EditMode)
            {
                CancelEdit(null, null);
            }

            _catalog_view_model.GenConfig.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnGeneralConfigPropertyChanged);
            _catalog_view_model.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(OnViewModelPropertyChanged);
            ClearSortingDataBinding();
            base.DataContext = null;

            //close history popuop winodw (if it is open)
            history_list_popup.IsOpen = false;
        }

        /// <summary>
        /// Binds only when DataContext is null, so repeated calls without an OnHide in between do
        /// not subscribe the same handlers twice. GetInstance(true) supplies the view model, which
        /// replaces any previous _catalog_view_model.
        /// </summary>
        public void OnShow()
        {
            if (base.DataContext == null)
            {
                _catalog_view_model = CatalogGridViewModel.GetInstance(true);
                _catalog_view_model.GenConfig.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnGeneralConfigPropertyChanged);
                _catalog_view_model.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnViewModelPropertyChanged);
                base.DataContext = _catalog_view_model;

                // Copies the view model's secondary-database flag onto this control's SearchSecDb
                // property after binding.
                this.SearchSecDb = _catalog_view_model.SearchSecDb;
            }

            //close history popuop winodw (if it is open)
            history_list_popup.IsOpen = false;
        }

        /// <summary>
        /// Raises PropertyChanged for the named property; with no subscribers nothing happens.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Builds the category list from display names keyed by category name. A MISC_CAT entry is
        /// added to the caller's dictionary when missing, for example the pair MISC_CAT → "MISC_CAT
        /// (Miscellaneous)". The dictionary's default collection view gets the FilterCategory
        /// filter and is stored on the view model. The category saved in the general configuration
        /// is then re-selected. WPF shares one default view per source collection, so the filter
        /// applies to every user of this dictionary's default view.
        /// </summary>
        public void populateCategories(Dictionary<string, string> catDispNames)
        {
            GeneralConfiguration genConfig = _catalog_view_model.GenConfig;
            if (!catDispNames.ContainsKey(kMiscCatStr))
            {
                catDispNames.Add(kMiscCatStr, string.Format("{0} (Miscellaneous)", kMiscCatStr));
            }

            ICollectionView categoriesView = CollectionViewSource.GetDefaultView(catDispNames);
            categoriesView.Filter = new Predicate<object>(FilterCategory);
            _catalog_view_model.CategoriesView = categoriesView;
            string currentCategory = genConfig.CurrentCategory;
            selectCategory(currentCategory, categoriesView);
        }

        /// <summary>
        /// Returns false when there is no view model or no catalog store; otherwise the validator
        /// decides, checking the store as a CATALOG database.
        /// </summary>
        public bool ValidateDatabase()
        {
            return _catalog_view_model != null
                && _catalog_view_model.CatalogStore != null
                && ValidateDatabase(_catalog_view_model.CatalogStore, AceDbType.CATALOG);
        }

        /// <summary>
        /// Validates the factory's active footprint store as a FOOTPRINT database. Returns false
        /// when either the view model or the active footprint store is missing.
        /// </summary>
        public bool ValidateFootprintDatabase()
        {
            if (_catalog_view_model != null)
            {
                IFootprintStore footprintStore = CatalogStoreFactory.Instance.ActiveFootprintStore;
                if (footprintStore != null)
                {
                    return _catalog_view_model.CatalogDbValidator.validate(footprintStore, AceDbType.FOOTPRINT, false);
                }
            }
            return false;
        }
		
		#region Events raised

        /// <summary>
        /// Event raised when Help button is clicked.  Clients are expected to subscribe
        /// to this event and display the usage help in their own way.
        /// </summary>
        public event EventHandler OnHelp;

        /// <summary>
        /// Event raised when Edit mode Help button is clicked.  Clients are expected to subscribe
        /// to this event and display the usage help in their own way.
        /// </summary>
        public event EventHandler OnEditHelp;

        /// <summary>
        /// Event raised when Options Help button is clicked.  Clients are expected to subscribe
        /// to this event and display the usage help in their own way.
        /// </summary>
        public event EventHandler OnOptionsHelp;

        /// <summary>
        /// Event raised when Global Search Help button is clicked.  Clients are expected to subscribe
        /// to this event and display the usage help in their own way.
        /// </summary>
        public event EventHandler OnGlobalSearchHelp;

        public event PopupWnd_BrowseBtnClickHandler OnPopupWnd_BrowseBtnClick;
        public event PopupWnd_SymbolBtnClickHandler OnPopupWnd_SymbolBtnClick;
        public event PopupWnd_AcceptBtnClickHandler OnPopupWnd_AcceptBtnClick;
        public event PopupWnd_AssemblyDetailsBtnClickHandler OnPopupWnd_AssemblyDetailsBtnClick;               
        public event PopupWnd_InsertFootprintBtnClickHandler OnPopupWnd_InsertFootprintBtnClick;

        /// <summary>
        /// Event raised when the catalog browsing is completed. This would
        /// be the signal for the calling code to clean up and possibly
        /// close the window.
        /// </summary>
        public event EndDialogHandler OnEndDialog;

        /// <summary>
        /// Event raised when Edit button is clicked. Clients would handle this
        /// event and display PdT.
        /// </summary>
        public event OnEditBtnClickHandler OnEditBtnClick;

        public event OnChangeDatabaseHandler OnChangeDatabase;

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        // Internal data

        private bool _cellValidation = true;
        /// <summary>
        /// Filter text read by historyFilter: string history entries are shown only when they
        /// contain it. The key-up handler copies the search box text into it, and ListHistory
        /// clears it so the whole history is shown.
        /// </summary>
        private string searchString = "";
        
        /// <summary>
        /// Set by SetCatalogGridEnv when lookup data arrives while the current search string is
        /// blank.
        /// </summary>
        private bool        _doLookupEmptyAutoSearch;

        private bool _isRightClickRowHeader = false;        
        /// <summary>
        /// True after a LOOKUP or EMX environment is installed; the next DoSearch performs an empty
        /// search and clears it.
        /// </summary>
        private bool _isCatLookupFirstTime  = false;        
        /// <summary>
        /// Set by ClearCatalogCache after a failed search; the next DoSearch clears it and runs
        /// DoPreSearch before searching.
        /// </summary>
        private bool _isCacheReset          = false;        
        private bool _isCBLoaded            = false;
        private bool _suppressMenuItemsUpdate = false;
        private bool _suppressSymSelectWnd = false;        
        private bool _isThemed = false;
        private bool _searchSecDb = false;

        /// <summary>
        /// Index of the manufacturer column setting, which ShowMoreColumns removes from the
        /// dialog's copy and steps over when copying visibility back.
        /// </summary>
        private const int _def_vis_col_count    = 8;

        /// <summary>
        /// Category key that populateCategories adds to the category list when absent.
        /// </summary>
        private const string kMiscCatStr		= "MISC_CAT";
        private const string kDefaultUnusedCatStr = "PB";
        /// <summary>
        /// Resource keys under which UpdateAssemblyInfo publishes attribute value lists.
        /// </summary>
        private const string kAssemblyCode      = "ASSEMBLYCODE";
        private const string kAssemblyList      = "ASSEMBLYLIST";

        private DataGridCellInfo _errorcell;
        private CatalogItemID _selected_CatItem;
        private RowInfo _selected_RowInfo;
        
        private CatalogGridViewModel _catalog_view_model;

        private KeyValuePair<string, DataView> _old_datagrid_context;
        private DataView _old_edit_datagrid_context;

        private EditCatalogPopupWindow _editPopupWnd;
        private ICollectionView historyView;
        private Timer _datagrid_dblclicktimer;
        private DispatcherTimer _catalogBrowser_loadedtimer;

        private PopupWindow _popupWnd;
        private PopupSelectSymData _popup_data = new PopupSelectSymData();

        private Point _popupPosition;

        private BackgroundWorker mBgWorker;
        private EditProgressDialog mEditProgDlg;
        #region Cell mouse events

        /// <summary>
        /// Routes the Help command by mode: OnEditHelp while editing, OnHelp otherwise. Nothing is
        /// raised when the chosen event has no subscribers.
        /// </summary>
        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (_catalog_view_model.EditMode)
            {
                if (OnEditHelp != null)
                {
                    OnEditHelp(this, EventArgs.Empty);
                }
            }
            else
            {
                if (OnHelp != null)
                {
                    OnHelp(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Runs a catalog search with the wait cursor shown, running the pre-search step first
        /// after a cache reset. The empty search is requested only for the first search after a
        /// LOOKUP or EMX environment was installed, and only if the environment is still in one of
        /// those modes. The first-time flag is cleared only when that empty search was requested.
        /// The cursor is restored before the result is checked.
        /// </summary>
        private void DoSearch(object sender, ExecutedRoutedEventArgs e)
        {
            Cursor orig_cursor = base.Cursor;
            base.Cursor = Cursors.Wait;

            if (_isCacheReset) {
                _isCacheReset = false;
                DoPreSearch();
            }

            bool doEmptySearch = _isCatLookupFirstTime 
                                 && ((_catalog_view_model.CatalogEnvironment.ModeType == Mode.LOOKUP)
                                     || (_catalog_view_model.CatalogEnvironment.ModeType == Mode.EMX));
            bool search_ok = _catalog_view_model.DoSearch(doEmptySearch, DatabaseConnectionErrorPopup);
            if (doEmptySearch) {
                _isCatLookupFirstTime = false;
            }
            
            base.Cursor = orig_cursor;
            // On failure the cache is cleared and the current catalog view is set to null; the
            // cleared cache also sets _isCacheReset, so the next search repeats DoPreSearch.
            if (!search_ok) {
                ClearCatalogCache();
                return;
            }
            
            // Sorting bindings are cleared only when the grid is bound to something other than the
            // new result view.
            if (GridView.ItemsSource != _catalog_view_model.CatalogSearch.ResultView)
            {
                ClearSortingDataBinding();
            }

            // Moves the search string to the front of the category's history, capped at 20 entries
            // with no duplicates. With 20 entries and a new string, the loop trims the list to 19
            // and the insert brings it back to 20. If the string was already listed, it is removed
            // first, leaving 19, and re-inserted at the front.
            if (CurrentSearchString != null && !string.IsNullOrEmpty(CurrentSearchString))
            {
                ObservableCollection<string> hs = GetCategoryBasedConfigObject(CurCategory, true).SearchStringsHistory;
                if (hs.Contains(CurrentSearchString))
                {
                    hs.Remove(CurrentSearchString);
                }

                while (hs.Count > 19)
                {
                    hs.RemoveAt(hs.Count - 1);
                };
                hs.Insert(0, CurrentSearchString);
            }
            // Column generation is turned on before the view model's current view is replaced by
            // the search results.
            GridView.AutoGenerateColumns = true;
            _catalog_view_model.CurCatalogView = _catalog_view_model.CatalogSearch.ResultView;
        }

        /// <summary>
        /// Opens the modal global search dialog seeded with the store, the current search string,
        /// the MISC mode and the global search settings. If the user confirms a selection, the
        /// chosen manufacturer, catalog number, assembly code and category become new lookup data,
        /// and a search runs for them.
        /// </summary>
        private void DoGlobalSearch(object sender, ExecutedRoutedEventArgs e)
        {
            CatalogGlobalSearchWindow globalSearchWnd = new CatalogGlobalSearchWindow(
                                                            _catalog_view_model.CatalogStore,
                                                            _catalog_view_model.GenConfig.CurrentSearchString,
                                                            _catalog_view_model.MiscCatMode,
															_catalog_view_model.GlobalSearchConfig);
            
            // Adds the delegate currently stored in OnGlobalSearchHelp. Handlers subscribed to it
            // after this point are not forwarded to this dialog, and a null delegate adds nothing.
            globalSearchWnd.OnHelp += OnGlobalSearchHelp;
            
            // When the control sits inside an HwndSource, the dialog is owned through that window
            // handle. Otherwise the nearest WPF parent Window, if any, becomes the owner.
            HwndSource hwndSource = PresentationSource.FromVisual(sender as Visual) as HwndSource;
            if (hwndSource != null)
            {
                new WindowInteropHelper(globalSearchWnd).Owner = hwndSource.Handle;
            }
            else
            {
                Window window = Util.FindVisualParent<Window>(sender as DependencyObject);
                if (window != null)
                {
                    globalSearchWnd.Owner = window;
                }
            }

            bool? showDialogRet = globalSearchWnd.ShowDialog();
            
            // Only a true dialog result with a non-null selection continues. False, null or no
            // selection leave the catalog unchanged.
            if (showDialogRet.HasValue
                && showDialogRet.Value
                && globalSearchWnd.UserSelection != null) {
                // Re-init catalog data for new category
                CatLkupData new_cat_data = new CatLkupData();
                new_cat_data.Mfg = globalSearchWnd.UserSelection.Manufacturer;
                new_cat_data.CatalogNum = globalSearchWnd.UserSelection.CatalogNumber;
                new_cat_data.AssemblyCode = globalSearchWnd.UserSelection.AssemblyCode;
                new_cat_data.TableName = globalSearchWnd.UserSelection.Category;

                // Queued at Background priority, so it runs after this handler returns.
                // IsGlobalSearchMode is true around SetCatalogData and the automatic search, then
                // reset. While it is set, updateSearchHistoryList does not overwrite
                // CurrentSearchString with the newest history entry.
                base.Dispatcher.BeginInvoke(new Action(() =>
                {
                    _catalog_view_model.IsGlobalSearchMode = true;

                    SetCatalogData(new_cat_data);

                    // Execute search, equivalent to clicking the search button
                    executeAutoSearch();

                    // This is a trivial optimization to clean up
                    // some generated views atop corresponding databases.
                    // The cleanup code is still very much done lazily.
                    System.GC.Collect();
                    _catalog_view_model.IsGlobalSearchMode = false;
                }), DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Drops the view model's cached catalog data and current view, and marks the cache as
        /// reset so DoSearch runs DoPreSearch before its next search.
        /// </summary>
        private void ClearCatalogCache()
        {
            _catalog_view_model.ClearCatalogCache();
            _catalog_view_model.CurCatalogView = null;
            _isCacheReset = true;
        }

        #endregion

        #region Actions

        /// <summary>
        /// Opens the history popup with every history entry, since clearing searchString makes
        /// historyFilter pass all strings. Rebinding through updateSearchHistoryList can also
        /// replace CurrentSearchString with the newest entry in browser mode. Focus moves to the
        /// first entry only when the category's history is not empty.
        /// </summary>
        private void ListHistory(object sender, RoutedEventArgs args)
        { //set focus to suggestion list
            searchString = "";
            updateSearchHistoryList();
            historyView.Refresh();
            history_list_popup.IsOpen = true;
            if (GetCategoryBasedConfigObject(CurCategory, true).SearchStringsHistory.Count > 0)
            {
                setFocusToHistoryList(0);
            }
        }

        /// <summary>
        /// Filter for the suggestion list. Manufacturer suggestions always pass. Strings pass when
        /// they contain searchString, ignoring case through upper-casing, so an empty searchString
        /// passes them all. For example, searchString "ab" passes "XABY" but not "XAY".
        /// </summary>
        private bool historyFilter(object item)
        {
            string sitem;

            if (item is SuggestionItem)
            {
                return true;
            }
            else
            {
                sitem = item as string;
            }

            return sitem.ToUpperInvariant().Contains(searchString.ToUpperInvariant());
        }

        /// <summary>
        /// Binds the popup list to the default view of the current category's history with
        /// historyFilter applied; with no category it does nothing. In browser mode outside a
        /// global search, it also sets CurrentSearchString to the first (most recent) history
        /// entry, or to an empty string when the history is empty.
        /// </summary>
        private void updateSearchHistoryList()
        {
            if (string.IsNullOrEmpty(CurCategory))
            {
                return;
            }

            historyView = CollectionViewSource.GetDefaultView(GetCategoryBasedConfigObject(CurCategory, true).SearchStringsHistory);
            if (historyView == null)
            {
                return;
            }

            historyView.Filter = new Predicate<object>(historyFilter);
            
            list_suggestion.ItemsSource = historyView;

            //preserve the first string as current search string in browse mode
            if (_catalog_view_model.ModeType == Mode.BROWSER && !_catalog_view_model.IsGlobalSearchMode)
            {
                // Reset then MoveNext positions the enumerator on the first item of the unfiltered
                // source collection.
                IEnumerator ie = historyView.SourceCollection.GetEnumerator();
                ie.Reset();
                if (ie.MoveNext())
                {
                    CurrentSearchString = ie.Current as string;
                }
                else
                {
                    CurrentSearchString = string.Empty;
                }
            }
        }

        /// <summary>
        /// Rebuilds the popup list from the search box and returns its unfiltered item count, or 0
        /// when no category is selected. Suggestions are built only when the trimmed, upper-cased
        /// text has at least two characters and the category has manufacturers. In that case the
        /// text is split into segments, trailing words are matched to manufacturer names, and up to
        /// five completed search strings are offered. History entries follow, except those
        /// identical to a suggestion.
        /// </summary>
        private int updateSuggestionAndHistoryList()
        {
            bool addCloseDQuote = false;            
            string searchtext = textbox_search.Text.ToUpperInvariant();
            int size = 0;
            ObservableCollection<object> suggestionList = new ObservableCollection<object>();           
            List<string> displayedSuggestionStrings = new List<string>();

            if (string.IsNullOrEmpty(CurCategory))
            {
                return 0;
            }

            ObservableCollection<string> history = GetCategoryBasedConfigObject(CurCategory, true).SearchStringsHistory;
            ObservableCollection<string> mfgs   = GetCategoryBasedConfigObject(CurCategory, true).Manufacturers;
           
            // A straight or right quote at the very end is removed and remembered in
            // addCloseDQuote, so it can be re-appended after the completed manufacturer name.
            if (!string.IsNullOrEmpty(searchtext.Trim()) && (searchtext.Trim().Length >= 2) && (mfgs.Count > 0))
            { 
                searchtext = searchtext.TrimEnd();
                if (searchtext[searchtext.Length-1] == '"' || searchtext[searchtext.Length - 1] == '”')
                {
                    searchtext = searchtext.Substring(0, searchtext.Length - 1);
                    addCloseDQuote = true;
                }

                // Splits the text into segments, each remembering its start index. NORMALCHAR
                // marks a run of ordinary characters; DQUOTES_OPEN or DQUOTES_CLOSE marks a run of
                // quote characters, depending on whether the last quote left a quotation open.
                // Spaces only separate segments and are never stored. For example, RELAY "SQ gives
                // RELAY at 0, an opening quote at 6 and SQ at 7.
                List<StringSegment> segStr = new List<StringSegment>();

                int cur_index = 0;
                int total_len = searchtext.Length;

                StringBuilder stringbuilder = new StringBuilder();
                int start_str_index = 0;
                bool processingDoubleQuotes = false;
                bool processingContinuousString = false;
                bool processingSpaces = false;
                bool isDoubleQuoteOpen = false;
                bool isDoubleQuote = false;

                for (; cur_index < total_len; cur_index++)
                {
                    isDoubleQuote = (searchtext[cur_index] == '"' || searchtext[cur_index] == '“'
                                     || searchtext[cur_index] == '”');

                    // A space or quote ends the current word; a quote also starts the next segment
                    // at its own position.
                    if (isDoubleQuote || searchtext[cur_index] == ' ')
                    {
                        if (processingContinuousString)
                        {
                            StringSegment tmpstr = new StringSegment(stringbuilder.ToString(), start_str_index, StringSegment.StrType.NORMALCHAR);
                            segStr.Add(tmpstr);
                            stringbuilder.Clear();
                            if (isDoubleQuote)
                            {
                                start_str_index = cur_index;
                            }
                            processingContinuousString = false;
                        }

                        if (processingSpaces && isDoubleQuote)
                        {
                            start_str_index = cur_index;
                        }
                    }


                    // Any non-quote character ends a pending quote run, which is stored as open or
                    // closed, and a following non-space character starts the next segment.
                    if (searchtext[cur_index] != '"' && searchtext[cur_index] != '“' && searchtext[cur_index] != '”')
                    {
                        if (processingDoubleQuotes)
                        {
                            StringSegment tmpstr;
                            if (isDoubleQuoteOpen)
                            {
                                tmpstr = new StringSegment(stringbuilder.ToString(), start_str_index, StringSegment.StrType.DQUOTES_OPEN);
                            }
                            else
                            {
                                tmpstr = new StringSegment(stringbuilder.ToString(), start_str_index, StringSegment.StrType.DQUOTES_CLOSE);
                            }
                            segStr.Add(tmpstr);
                            stringbuilder.Clear();
                            if (searchtext[cur_index] != ' ')
                            {
                                start_str_index = cur_index;
                            }
                            processingDoubleQuotes = false;
                        }

                        if (processingSpaces && searchtext[cur_index] != ' ')
                        {
                            start_str_index = cur_index;
                        }
                    }


                    // A straight quote toggles the open state, a left quote always opens and a
                    // right quote always closes.
                    if (isDoubleQuote)
                    {
                        if (searchtext[cur_index] == '"')
                        {
                            isDoubleQuoteOpen = !isDoubleQuoteOpen;
                        }
                        else if (searchtext[cur_index] == '“')
                        {
                            isDoubleQuoteOpen = true;
                        }
                        else
                        {
                            isDoubleQuoteOpen = false;
                        }
                        
                        processingDoubleQuotes = true;
                        processingContinuousString = false;
                        processingSpaces = false;
                    }
                    else if (searchtext[cur_index] == ' ')
                    {
                        processingSpaces = true;
                        processingDoubleQuotes = false;
                        processingContinuousString = false;
                    }
                    else
                    {
                        processingContinuousString = true;
                        processingSpaces = false;
                        processingDoubleQuotes = false;
                    }

                    if (searchtext[cur_index] != ' ')
                    { 
                        stringbuilder.Append(searchtext[cur_index]);
                    }
                }

                // Trailing text that is not spaces is flushed as the final segment; trailing
                // spaces add nothing.
                if (processingSpaces == false)
                {
                    if (processingDoubleQuotes)
                    {
                        // DQUOTES_CLOSE case
                        StringSegment tmpstr;
                        if (isDoubleQuoteOpen)
                        {
                            tmpstr = new StringSegment(stringbuilder.ToString(), start_str_index, StringSegment.StrType.DQUOTES_OPEN);
                        }
                        else
                        {
                            tmpstr = new StringSegment(stringbuilder.ToString(), start_str_index, StringSegment.StrType.DQUOTES_CLOSE);
                        }
                        segStr.Add(tmpstr);
                    }
                    else
                    {
                        // NORMALCHAR case
                        StringSegment tmpstr = new StringSegment(stringbuilder.ToString(), start_str_index, StringSegment.StrType.NORMALCHAR);
                        segStr.Add(tmpstr);
                    }
                }

                // The loop below walks back from the last segment, growing a phrase one segment at
                // a time for at most five segments. It stops at an OR segment, or at a quote
                // segment, which sets inDoubleQuotes and leaves i on that segment. Each phrase of
                // two or more characters is compared with ordinal StartsWith, so only upper-case
                // manufacturer names can match the upper-cased text. index_str_match ends at the
                // earliest segment whose phrase matched: for RELAY SQ with manufacturer SQUARE D,
                // it is the SQ segment.
                int countOfSegStr = segStr.Count;
                int triedStringCount = 0;
                string searchStr = "";
                int index_str_match = -1;
                bool inDoubleQuotes = false;
                int startToAppendIndex = -1;
                bool doubleQuotesOpen = false;
                bool doubleQuotesClose = false;
                int i;

                // search for manufacturer at most 5 strings
                for (i = countOfSegStr - 1; i >= 0 && 
                        triedStringCount < 5 &&
                        string.Compare(segStr[i].mvalue, "OR", StringComparison.OrdinalIgnoreCase) != 0; i--, triedStringCount++ )
                {
                    string srcstr = segStr[i].mvalue;
                    if (srcstr.Contains("\"") || srcstr.Contains("“") || srcstr.Contains("”"))
                    {
                        inDoubleQuotes = true;
                        break;
                    }

                    if (string.IsNullOrEmpty(searchStr))
                    {
                        searchStr = srcstr;
                    }
                    else
                    {
                        searchStr = srcstr + " " + searchStr;
                    }

                    if (searchStr.Length >= 2)
                    {
                        foreach (string mfg in mfgs)
                        {
                            if (mfg.StartsWith(searchStr, StringComparison.Ordinal))
                            {
                                index_str_match = i;
                                break;
                            }
                        }
                    }
                }

                
                // When the matched phrase begins right after an opening quote, the completion
                // replaces that quote. The prefix ends before the quote's last character, and a
                // space is prepended when the character before the quote is not a space. With
                // RELAY "SQ the prefix is "RELAY " and the suggestion becomes RELAY "SQUARE D".
                // Otherwise the prefix ends where the matched phrase starts, and a quote stripped
                // from the end is re-appended.
                if (index_str_match != -1)
                {
                    if (inDoubleQuotes && index_str_match == (i + 1) 
                        && segStr[i].mtype == StringSegment.StrType.DQUOTES_OPEN)
                    {
                        int open_double_res_len = segStr[i].mvalue.Length - 1;
                        startToAppendIndex = segStr[i].midx + open_double_res_len;

                        if (startToAppendIndex > 0 && searchtext[startToAppendIndex - 1] != ' ')
                        {
                            doubleQuotesClose = true;
                        }
                    }
                    else
                    {
                        startToAppendIndex = segStr[index_str_match].midx;
                        if (addCloseDQuote)
                        {
                            doubleQuotesOpen = true;
                        }
                    }
                    // Rejoins the segments from the match to the end with single spaces, giving
                    // the phrase that was matched.
                    string str2Search = "";
                    for (int j = index_str_match; j < countOfSegStr; j++)
                    {
                        if (string.IsNullOrEmpty(str2Search))
                        {
                            str2Search = segStr[j].mvalue;
                        }
                        else
                        {
                            str2Search = str2Search + " " + segStr[j].mvalue;
                        }

                    }
                    
                    // Each manufacturer is quoted when it contains a space, then appended to the
                    // prefix. The upper-cased result is shown as a suggestion and also recorded,
                    // so an identical history entry is not listed again.
                    ObservableCollection<string> result = searchRelatedMfgs(str2Search, mfgs);
                    string restOfSearchStr = searchtext.Substring(0, startToAppendIndex);
                    
                    foreach (string mfg in result)
                    {
                        string mfgtoAppend = mfg;
                        if (mfgtoAppend.Contains(" "))
                        {
                            mfgtoAppend = "\"" + mfgtoAppend + "\"";
                        }

                        if (doubleQuotesOpen)
                        {
                            mfgtoAppend = mfgtoAppend + "\"";
                        }

                        if (doubleQuotesClose)
                        {
                            mfgtoAppend = " " + mfgtoAppend;
                        }


                        string newsearchstring = (restOfSearchStr + mfgtoAppend).ToUpperInvariant();
                        displayedSuggestionStrings.Add(newsearchstring);

                        SuggestionItem item = new SuggestionItem(newsearchstring, true);
                        suggestionList.Add(item);
                    }
                }
            }
            
            foreach (string str in history)
            {
                if (!displayedSuggestionStrings.Contains(str))
                {
                    suggestionList.Add(str);
                }
            }

            // The list's default view gets historyFilter, so history entries are narrowed by
            // searchString while manufacturer suggestions stay visible.
            historyView = CollectionViewSource.GetDefaultView(suggestionList);

            if (historyView == null)
            {
                return size;
            }

            historyView.Filter = new Predicate<object>(historyFilter);

            list_suggestion.ItemsSource = historyView;

            return suggestionList.Count;
        }

        /// <summary>
        /// Returns up to five manufacturers that start with the phrase (ordinal comparison), in
        /// list order, with an exact case-insensitive match moved to the front. The scan stops at
        /// the first non-match after a match, so matches are only found as one contiguous run. For
        /// [AB, ABB, ABC, ALLEN] and AB, the result is [AB, ABB, ABC], and ALLEN ends the scan.
        /// </summary>
        private ObservableCollection<string> searchRelatedMfgs(string str2Search,
                                                               ObservableCollection<string> mfgs)
        {
            ObservableCollection<string> result = new ObservableCollection<string>();
            int mfgCount = mfgs.Count;
            int i;
            int searchedFoundMfgCount = 0;
            bool exactMfgFound = false;

            for (i = 0; i < mfgCount && searchedFoundMfgCount < 5; i++)
            {
                string filterstr = mfgs[i];

                if (filterstr.StartsWith(str2Search, StringComparison.Ordinal))
                {
                    searchedFoundMfgCount++;

                    // exact match found, insert at beginning of result
                    if (!exactMfgFound &&
                        string.Compare(filterstr, str2Search, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        result.Insert(0, filterstr);
                        exactMfgFound = true;
                    }
                    else
                    {
                        result.Add(filterstr);
                    }
                }
                else
                {
                    // mfg should sorted accending in the string mfgs, once match then stop search
                    if (searchedFoundMfgCount > 0)
                    {
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Validates any rows that have new entries
        /// in the database.
        /// </summary>
        private bool ValidateRowEntry()
        {
            // Only pending changes in the grid's DataView table are checked, and no changes means
            // valid; the grid's ItemsSource must be a DataView. Invalid rows are checked first,
            // then duplicates among the modified rows, which also receives the added and deleted
            // collections, and finally duplicates among the added items. The first failing check
            // returns false.
            DataTable chgTable = ((DataView)GridView.ItemsSource).Table.GetChanges();
            if (chgTable == null)
            {
                return true;
            }

            if (!checkInvalidRows(chgTable))
            {
                return false;
            }

            // Check for duplicates among the modified items
            Collection<CatalogItemID> added = new Collection<CatalogItemID>();
            Collection<CatalogItemID> deleted = new Collection<CatalogItemID>();
            if (!checkDuplicateInModifiedTable(chgTable, added, deleted))
                return false;
            
            if (!checkDuplicatesInAddedItems(added))
                return false;

            return true;
        }

        /// <summary>
        /// Loads the current category's values of two columns from the catalog store and publishes
        /// them as resources. The list named categories holds ASSEMBLYCODE column values and goes
        /// under the ASSEMBLYCODE key. The list named assemblies holds category-property values and
        /// goes under ASSEMBLYLIST.
        /// </summary>
        private void UpdateAssemblyInfo()
        {
            List<string> categories = new List<string>();
            List<string> assemblies = new List<string>();
            _catalog_view_model.CatalogStore.getAttribValues(_catalog_view_model.GenConfig.CurrentCategory, LibraryDBConstants.ASSEMBLYCODE_COLUMN,  true, ref categories);
            _catalog_view_model.CatalogStore.getAttribValues(_catalog_view_model.GenConfig.CurrentCategory, LibraryDBConstants.CATEGORYPROPERTIES_COLUMN, true, ref assemblies);
            
            Resources[kAssemblyCode] = categories;
            Resources[kAssemblyList] = assemblies;
        }


        /// <summary>
        /// Private overload used by the public ValidateDatabase; checks the given store with the
        /// view model's validator, defaulting to CATALOG.
        /// </summary>
        private bool ValidateDatabase(ICatalogStore catalogDb, AceDbType type = AceDbType.CATALOG)
        {
            return _catalog_view_model.CatalogDbValidator.validate(catalogDb, type, false);
        }

        #endregion


        #region suggesion and history list handlers

        /// <summary>
        /// Down rebuilds the suggestions, opens the popup, selects the first entry and copies it
        /// into the search box. Escape and Enter only close the popup. Any other key rebuilds the
        /// list from the new text, clears the selection and reopens the popup, so the suggestions
        /// follow each keystroke.
        /// </summary>
        private void textbox_search_KeyUp(object sender, KeyEventArgs args)
        {
            if (args.Key == Key.Down)
            {
                // searchString is updated before Refresh so historyFilter applies the current
                // text.
                searchString = textbox_search.Text;
                updateSuggestionAndHistoryList();
                history_list_popup.IsOpen = true;
                historyView.Refresh();
                if (list_suggestion.Items.Count > 0)
                {
                    setFocusToHistoryList(0);
                    this.textbox_search.Text = list_suggestion.SelectedItem.ToString();
                }
                return;
            }
            else if (args.Key == Key.Escape)
            {
                history_list_popup.IsOpen = false;
                return;
            }
            else if (args.Key == Key.Enter)
            {
                history_list_popup.IsOpen = false;
                return;
            }

            searchString = textbox_search.Text;
            updateSuggestionAndHistoryList();
            list_suggestion.SelectedItem = null;
            history_list_popup.IsOpen = true;

            //ItemsSource has changed, need refresh
            historyView.Refresh();
           
        }

        /// <summary>
        /// Accepts the clicked entry. The list item under the pointer is found from the event
        /// source, its text is copied into the search box, the popup closes and the caret goes to
        /// the end of the text. Clicks outside any item do nothing.
        /// </summary>
        private void list_suggestion_mousedown(object sender, MouseButtonEventArgs args)
        {
            ListBoxItem lbi = ItemsControl.ContainerFromElement(list_suggestion, args.OriginalSource as DependencyObject) as ListBoxItem;
            if (lbi != null)
            {
                SuggestionItem sItem = lbi.Content as SuggestionItem;
                if (sItem != null)
                {
                    this.textbox_search.Text = sItem.ToString();
                }
                else
                {
                    this.textbox_search.Text = (string)lbi.Content;
                }

                history_list_popup.IsOpen = false;
                Keyboard.Focus(this.textbox_search);
                this.textbox_search.Select(this.textbox_search.Text.Length, 0);
            }
        }

        /// <summary>
        /// Enter copies the selected entry, if any, into the search box, closes the popup and
        /// returns focus to the box; Escape only closes the popup. Up and Down stay with the list
        /// for navigation. Any other key sends focus back to the search box with the caret at the
        /// end.
        /// </summary>
        private void list_suggestion_PreviewKeydown(object sender, KeyEventArgs args)
        {
            if (args.Key == Key.Enter)
            {
                if (list_suggestion.SelectedItem != null)
                {
                    this.textbox_search.Text = list_suggestion.SelectedItem.ToString();
                }
                history_list_popup.IsOpen = false;
                Keyboard.Focus(this.textbox_search);
                this.textbox_search.Select(this.textbox_search.Text.Length, 0);
            }
            else if (args.Key == Key.Escape)
            {
                history_list_popup.IsOpen = false;
            }
            else if (args.Key != Key.Down && args.Key != Key.Up)
            {
                Keyboard.Focus(this.textbox_search);
                this.textbox_search.Select(this.textbox_search.Text.Length, 0);
            }
        }

        /// <summary>
        /// Mirrors the entry reached with Up or Down into the search box, so the text follows
        /// keyboard navigation.
        /// </summary>
        private void list_suggestion_KeyUp(object sender, KeyEventArgs args)
        {
            if (args.Key == Key.Down || args.Key == Key.Up)
            {
                this.textbox_search.Text = list_suggestion.SelectedItem.ToString();
            }
        }

        /// <summary>
        /// Hovering focuses the list item under the pointer and scrolls it into view.
        /// </summary>
        private void list_suggestion_mousemove(object sender, MouseEventArgs args)
        {
            ListBoxItem lbi = ItemsControl.ContainerFromElement(list_suggestion, args.OriginalSource as DependencyObject) as ListBoxItem;
            if (lbi != null)
            {
                list_suggestion.ScrollIntoView(lbi);
                lbi.Focus();
            }
        }

        /// <summary>
        /// Selects, scrolls to and focuses the entry at index, ignoring out-of-range indexes. If
        /// the item container has not been generated yet, only selection and scrolling happen.
        /// </summary>
        private void setFocusToHistoryList(int index)
        {
            if (index < 0 || index >= list_suggestion.Items.Count)
            {
                return;
            }

            list_suggestion.SelectedIndex = index;
            list_suggestion.ScrollIntoView(list_suggestion.Items[index]);

            ItemContainerGenerator gen = list_suggestion.ItemContainerGenerator;
            ListBoxItem lbi = (ListBoxItem)gen.ContainerFromIndex(index);
            if (lbi != null)
            {
                lbi.Focus();
            } 
        }

        #endregion

        #region more columns handler
        /// <summary>
        /// Shows the column visibility dialog on a deep copy of the column settings, so the live
        /// settings change only when the dialog is accepted.
        /// </summary>
        private void ShowMoreColumns(object sender, RoutedEventArgs e)
        {
            ObservableCollection<ColumnSetting> currentSetting = _catalog_view_model.GenConfig.ColumnSettings;
            ObservableCollection<ColumnSetting> copiedSetting = Util.DeepCopy(currentSetting) as ObservableCollection<ColumnSetting>;
            
            if (copiedSetting == null)
            {
                return;
            }

            //compare with the number of columns, add/remove columns in current setting correspondingly
            if (currentSetting.Count > GridView.Columns.Count)
            {
                //sync data when change catalog db, currentsetting is reset
                int columnDiff = currentSetting.Count - GridView.Columns.Count;
                // Drops the surplus settings from the end of the copy so it matches the grid's
                // column count. With 12 settings and 10 columns, the last 2 are removed.
                for (int i = 0; i < columnDiff; i++)
                {
                    copiedSetting.Remove(copiedSetting.Last());
                }
            }

            ColumnSettingsDlg settingsDlg = new ColumnSettingsDlg();

            // When the command came from a column header, the dialog opens at the header's
            // top-left corner in desktop coordinates.
            DataGridColumnHeader colHeader = e.OriginalSource as DataGridColumnHeader;
            if (colHeader != null)
            {
                // Position relative to the headeer
                Point? defPos = Util.PointToDesktop(colHeader, new Point(0, 0));
                if (defPos.HasValue)
                {
                    settingsDlg.Top  = defPos.Value.Y;
                    settingsDlg.Left = defPos.Value.X;
                }
            }

            // The owner is chosen as for the global search dialog: the hosting window handle if
            // there is one, else the parent WPF Window.
            HwndSource hwndSource = PresentationSource.FromVisual(sender as Visual) as HwndSource;
            if (hwndSource != null)
            {
                new WindowInteropHelper(settingsDlg).Owner = hwndSource.Handle;
            }
            else
            {
                Window window = Util.FindVisualParent<Window>(sender as DependencyObject);
                if (window != null)
                {
                    settingsDlg.Owner = window;
                }
            }

            //remove manufacturer
            copiedSetting.RemoveAt(_def_vis_col_count);                

            // The dialog edits the copy without the manufacturer entry removed just above; that
            // removal needs the copy to hold more than eight entries.
            settingsDlg.DataContext = copiedSetting;
            bool? result = settingsDlg.ShowDialog();

            // On OK only Visibility is copied back. Copy indexes from 8 upward map one higher to
            // step over the manufacturer setting, so copy index 8 updates setting 9, while index 7
            // updates setting 7. The suppression flag stays raised for the whole write-back, and
            // UpdateMenuItemState runs once afterwards.
            if (result.HasValue && result.Value)
            {
                _suppressMenuItemsUpdate = true;
                for (int i = 0; i < copiedSetting.Count; ++i)
                {
                    int copiedIndex = i;
                    //advance by 1 as we insert manufacturer after description
                    int index = copiedIndex >= _def_vis_col_count
                                    ? copiedIndex + 1
                                    : copiedIndex;

                    currentSetting[index].Visibility = copiedSetting[i].Visibility;
                                                                                
                } 
                            
                _suppressMenuItemsUpdate = false;
                UpdateMenuItemState();
            }
        }
        #endregion
    }
}
