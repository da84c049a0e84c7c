using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using Autodesk.Windows;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Controls.Primitives;
using System.Data;
using System.Collections.Generic;
using System.Windows.Interop;
using System.Windows.Shapes;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.AceDataStore.Common;
using Microsoft.Data.SqlClient;
using Autodesk.Electrical.SharedControl.Resources;
using System.Data.Common;
using static Autodesk.Electrical.SharedControl.TaskDialogHost;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Catalog Grid WPF control.
    /// </summary>
    public partial class CatalogGrid : Grid, INotifyPropertyChanged
    {
        #region Fields

        #endregion

        #region Events

        /// <summary>
        /// Event handler for notfication of Popup window Accept button click.
        /// </summary>
        public delegate void PopupWnd_AcceptBtnClickHandler();

        /// <summary>
        /// Event handler for notfication of Popup window Browse button click.
        /// </summary>
        public delegate void PopupWnd_BrowseBtnClickHandler(BrowseCmdData data, RowInfo CatalogItemInfo);

        /// <summary>
        /// Event handler for notfication of Popup window Insert Footprint button click.
        /// </summary>
        public delegate void PopupWnd_InsertFootprintBtnClickHandler(RowInfo CatalogItemInfo);

        /// <summary>
        /// Event handler for notfication of Popup window Assembly Details button click.
        /// </summary>
        public delegate void PopupWnd_AssemblyDetailsBtnClickHandler(string category, RowInfo CatalogItemInfo);
        public delegate void PopupWnd_SymbolBtnClickHandler(SymbolData data, RowInfo CatalogItemInfo);

        #endregion

        #region Helper Method

        /// <summary>
        /// Gets the number of assembly levels shown in the current row.
        /// </summary>
        /// <returns>The number of levels, or 0 if it is not set.</returns>
        int GetNumberOfLevel()
        {
            string value = "";

            int columnIndex = _catalog_view_model.CatalogStore.getExtendedAttributeIndex(ExtendedEditAttrib.ASSEMBLY_LEVELS);
            // Reads the assembly-levels value from the visual cell of the current row, so
            // GridView.CurrentCell must be set and the cell realized; an editing cell holds a
            // TextBox, a display cell a TextBlock.
            DataGridCell cell = GetCell(columnIndex, GridView.Items.IndexOf(GridView.CurrentCell.Item));
            TextBox textbox = Util.FindVisualChild<TextBox>(cell);
            if (textbox != null)
            {
                value = textbox.Text;
            }
            else
            {
                TextBlock textblock = Util.FindVisualChild<TextBlock>(cell);
                if (textblock != null)
                {
                    value = textblock.Text;
                }
            }
            // An empty or non-numeric cell leaves number at 0, because TryParse writes 0 on
            // failure.
            int number = 0;
            if (!string.IsNullOrEmpty(value))
            {
                int.TryParse(value, out number);
            }
            return number;
        }


        /// <summary>
        /// Select the specified category for use.
        /// </summary>
        /// <param name="curCat"></param>
        /// <param name="collView"></param>
        private void selectCategory(string curCat, ICollectionView collView)
        {
            List<string> tabNames = new List<string>(50);

            foreach (KeyValuePair<string, string> kvp in collView)
            {
                string tabname = kvp.Key;
                tabNames.Add(tabname);
            }

            // if no current category 
            // OR the member of the categories set is 
            // non-zero and does not include the current category
            if (string.IsNullOrEmpty(curCat))
            {
                // An empty tab list makes this index throw; the current category is only taken
                // from the first tab when the view holds at least one entry.
                curCat = tabNames[0];
            }
            else if (!tabNames.Contains(curCat) && tabNames.Count > 0)
            {
                sendCategoryNotFoundMsg(curCat);
                // select adjacent category
                string adjCat = Util.selectAdjacentCategory(curCat, tabNames);
                curCat = adjCat == null ? tabNames[0] : adjCat;

            }
            // The search history is refreshed before the categories view and current category
            // change, so it reflects the state from before the switch.
            updateSearchHistoryList();
            _catalog_view_model.CategoriesView = collView;
            if (curCat != null)
            {
                _catalog_view_model.GenConfig.CurrentCategory = curCat;
            }

            // Always initiate search on selecting category. 
            // This will facilitate symbol ptr resolution.
            // But ignore this if it is first time startup.
            if (!_isCatLookupFirstTime)
            {
                DoPreSearch();
            }
        }

        #endregion

        #region Public/Internal Methods

        /// <summary>
        /// Handling database Exception.
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="hWnd"></param>
        /// <param name="dbType"></param>
        /// <returns></returns>
        private static bool DatabaseExceptionHandling(AceDataAccessException ex, object hWnd, AceDbType dbType)
        {
            bool isHandled = true;
            IntPtr handle = GetIntPtrHandleFromWindow(hWnd);
            // Order matters: the specific exception types are tested before AceDbSqlException, so
            // if any of them derive from it, moving that branch up would hide their dedicated
            // dialogs.
            if (ex is AceDbSqlAuthenticationException)
            {
                TaskDialogHost.Popup(handle,
                    String.Empty,
                    TaskDialogHost.TaskDialogType.InvalidAuthentication);
            }
            else if (ex is AceDbSqlConnectionException)
            {
                TaskDialogHost.Popup(handle,
                    String.Empty,
                    TaskDialogHost.TaskDialogType.DatabaseConnectionError);
            }
            else if (ex is AceDbSqlDbInaccessibleException)
            {
                string infoMessage = ex.Message;
                TaskDialogHost.Popup(handle,
                    infoMessage,
                    TaskDialogHost.TaskDialogType.DatabaseInaccessibleError);
            }
            else if (ex is AceDbValidationException)
            {
                string headerMessage = string.Empty;
                // Only catalog and footprint databases get a schema-error text; any other type
                // shows the dialog with an empty header.
                switch (dbType)
                {
                    case AceDbType.Catalog:
                        // The header and body are joined by this separator character;
                        // TaskDialogHost splits on it, so the same separator must be kept in every
                        // message built for the dialog.
                        headerMessage = SharedStringResource.taskDlgInvalidCatDbHeader + "അ" + SharedStringResource.taskDlgInvalidCatDbMessage + "\n\n" + SharedStringResource.taskDlgACEHelpMessage;
                        break;
                    case AceDbType.FootPrint:
                        headerMessage = SharedStringResource.taskDlgInvalidFootprintDbHeader + "അ" + SharedStringResource.taskDlgInvalidFootprintDbMessage + "\n\n" + SharedStringResource.taskDlgACEHelpMessage;
                        break;
                    default:
                        break;
                }

                TaskDialogHost.Popup(handle,
                    headerMessage,
                    TaskDialogHost.TaskDialogType.DatabaseInvalidSchemaError);
            }
            else if (ex is AceDbSqlPermissionDeniedException)
            {
                TaskDialogHost.Popup(handle,
                    String.Empty,
                    TaskDialogHost.TaskDialogType.DatabasePermissionDenied);
            }
            else if (ex is AceDbSqlException)
            {
                AceDbSqlException aceSqlEx = ex as AceDbSqlException;
                string catDbErrorMsg = SharedStringResource.taskDlgSqlGenericErrorHeader + "അ" + aceSqlEx.Message + "\n\n" + string.Format(SharedStringResource.taskDlgSqlGenericErrorMessage, aceSqlEx.ErrorCode.ToString());
                TaskDialogHost.Popup(handle,
                    catDbErrorMsg,
                    TaskDialogHost.TaskDialogType.DatabaseGenericError);
            }
            else
            {
                // An unrecognized data-access exception returns false so the caller falls back to
                // the generic access-error dialog.
                isHandled = false;
            }
            return isHandled;
        }

        /// <summary>
        /// Return System.IntPtr object from hWnd object.
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns>System.IntPtr object</returns>
        public static IntPtr GetIntPtrHandleFromWindow(object hWnd)
        {
            IntPtr handle = IntPtr.Zero;
            // Only a WPF Window yields a handle; any other object, or null, gives IntPtr.Zero, so
            // the dialog is shown without an owner.
            if (hWnd != null && hWnd is Window)
            {
                WindowInteropHelper helper = new WindowInteropHelper(hWnd as Window);
                        // WindowInteropHelper.Handle is zero while the window has not yet been
                        // shown, so an owner handle is only obtained for an open window.
                        handle = helper.Handle;
            }
            return handle;
        }


        public static void DatabaseConnectionErrorPopup(
            Exception ex,
            object hWnd = null,
            AceDbType dbType = AceDbType.Catalog)
        {
            bool isHandled = false;

            // Gererate Task Dialog
            if (ex is AceDataAccessException)
            {
                isHandled = DatabaseExceptionHandling(ex as AceDataAccessException, hWnd, dbType);
            }

            // Any exception that is not a data-access type, or one the handler did not recognize,
            // ends up in this generic dialog.
            if (!isHandled)
            {
                // show generic message for all DB Access Error
                string errorDetail = ex == null ? string.Empty : ex.InnerException == null ? ex.Message : ex.InnerException.Message;
                string dbAccessHeader = string.Empty;
                if (dbType == AceDbType.FootPrint)
                {
                    dbAccessHeader = SharedStringResource.taskDlgFPDatabaseAccessErrorHeader;
                }
                else
                {
                    dbAccessHeader = SharedStringResource.taskDlgDatabaseAccessErrorHeader;
                }
                string message = dbAccessHeader + "അ" + errorDetail;

                TaskDialogHost.Popup(GetIntPtrHandleFromWindow(hWnd),
                    message,
                    TaskDialogHost.TaskDialogType.DatabaseAccessError);
            }
        }

        /// <summary>
        /// Builds the catalog item info of the specified category from a data row.
        /// </summary>
        /// <param name="category">Category (family) name.</param>
        /// <param name="row">Catalog data row.</param>
        /// <returns>Catalog item info.</returns>
        public static RowInfo GetRowInfo(string category, DataRow row)
        {
            string ColumnText(int index)
            {
                // Any non-string cell, including DBNull, yields null from "as string" and so comes
                // back as an empty string; no RowInfo text field is ever null.
                string text = row[index] as string;
                return string.IsNullOrEmpty(text) ? string.Empty : text;
            }

            RowInfo info = new RowInfo();
            info.FamilyName = category;
            // Column positions are fixed: 0 catalog number, 1 manufacturer, 2 description, 7 and 8
            // assembly code and list, 13 text value, 14 web link, 15 block names, 16 and 17 2D and
            // 3D symbol names, 18 record number. A table with fewer than 19 columns throws here.
            info.BlkNames = ColumnText(15);
            info.CatalogNum = ColumnText(0);
            info.AssemblyCode = ColumnText(7);
            info.AssemblyList = ColumnText(8);
            info.Mfg = ColumnText(1);
            info.TextVal = ColumnText(13);
            info.Desc = ColumnText(2);
            info.Weblink = ColumnText(14);
            // The record number goes through ToString instead of "as string" because this column
            // may hold a non-string value; a DBNull becomes an empty string rather than null.
            string recNum = row[18].ToString();
            info.RecNum = string.IsNullOrEmpty(recNum) ? string.Empty : recNum;
            info.Symbol2DNames = ColumnText(16);
            info.Symbol3DNames = ColumnText(17);

            // the rating column is optional
            int ratingIndex = row.Table.Columns.IndexOf("RATING");
            info.Rating = ratingIndex >= 0 ? ColumnText(ratingIndex) : string.Empty;
            return info;
        }

        public delegate void OnChangeDatabaseHandler(bool primary, string dbFile);

        #endregion

        #region Events Handlers

        public delegate void EndDialogHandler(bool bCancel);

        #endregion

        public delegate void DataGrid_SingleClickHandler();

        public delegate void OnEditBtnClickHandler(bool bEditMode);

        public delegate void editDataPopulatedDelegate(object s, RunWorkerCompletedEventArgs args);
        public delegate void populateEditDataDelegate(object bgWorker, DoWorkEventArgs we);
        public delegate void editDataProgressChangedDelegate(object s, ProgressChangedEventArgs args);

        public class EditDataParams
        {
            public string CurCat { get; set; }
            public string SubAssmbQuery { get; set; }
            public int sortedColIndex { get; set; }
            public ListSortDirection? sortDirection { get; set; }
            public DataView SearchView { get; set; }
            public DataTable FavTable { get; set; }
        }


        /// <summary>
        /// Positions 0, 1, 3 and 4 are the catalog columns treated as required, not nullable.
        /// </summary>
        private readonly static IList<int> NotNullColumnIndexes = new List<int>() { 0, 1, 3, 4 };


        internal PopupWindow GetPopupWindow()
        {
            return _popupWnd;
        }

        internal void DoLeftMouseSingleClickOnCurSelection()
        {
            // A single click updates the popup state without the double-click flag; a double click
            // passes true.
            UpdatePopupOpenState(datagrid_catalog, false);
        }

        internal void DoLeftMouseDoubleClickOnCurSelection()
        {
            UpdatePopupOpenState(datagrid_catalog, true);
        }


    /// <summary>
    /// Method to be called post catalog browser loading to support application integration.
    /// </summary>
    /// <param name="visibleCols">visibleCols</param>
        internal void SetColumnVisibility(Collection<int> visibleCols)
        {
            if(visibleCols == null)
                return;
            ObservableCollection<ColumnSetting> colSetings = _catalog_view_model.GenConfig.ColumnSettings;
            if (colSetings == null)
                return;
            // means visibleCols was set
            _suppressMenuItemsUpdate = true;
            for (int i = 0; i < colSetings.Count; i++)
            {
                // Index i is the column's position in ColumnSettings; columns not listed become
                // Hidden, which keeps their layout space, not Collapsed.
                colSetings[i].Visibility = visibleCols.Contains(i) ? Visibility.Visible : Visibility.Hidden;
            }
            _suppressMenuItemsUpdate = false;
            UpdateMenuItemState();
        }



    }

    /// <summary>
    /// Catalog Symbol Popup screen View Model. Stores popup view data.
    /// </summary>
    class PopupSelectSymData : ObservableObjectBase
    {
        #region Fields

        private PopupWindow.Mode _displaymode;

        /// <summary>
        /// Symbol collection in the footprint.
        /// </summary>
        private ObservableCollection<SymbolData> _symbols_forselect;
        private bool _addedtofavorites;
        private RowInfo _catalogItemInfo;
        private int _max_columns;
        #endregion

        #region Public Properties

        public PopupWindow.Mode DisplayMode
        {
            get { return _displaymode; }
            set
            {
                _displaymode = value;
                Notify("DisplayMode");
            }
        }

        bool _isInventorMode = false;

        /// <summary>
        /// Symbol collection in the footprint.
        /// </summary>
        public ObservableCollection<SymbolData> Symbols
        {
            get { return _symbols_forselect; }
            set
            {
                _symbols_forselect = value;
                Notify("Symbols");
            }
        }

        public bool AddedToFavorites
        {
            get { return _addedtofavorites; }
            set
            {
                _addedtofavorites = value;
                Notify("AddedToFavorites");
            }
        }
        public bool IsInventorMode
        {
            get { return _isInventorMode; }
            set
            {
                _isInventorMode = value;
                Notify("IsInventorMode");
            }
        }

        public int MaxColumns
        {
            get { return _max_columns; }
            set
            {
                _max_columns = value;
                Notify("MaxColumns");
            }
        }

        public RowInfo CatalogItemInfo
        {
            get { return _catalogItemInfo; }
            set
            {
                _catalogItemInfo = value;
                Notify("CatalogItemInfo");
            }
        }
        #endregion

    }


/// <summary>
    /// Class to store the catalog grid settings
    /// in the context of an AutoCAD session.
    /// </summary>
    public class CatalogGridEnv
    {

        /// <summary>
        /// File Search mode for library, load from *.ini and remains valid for scope of CatalogGrid.
        /// </summary>
        public enum FileSearchMode
        {
            /// <summary>
            /// Simple, find device footprint directly under the root.
            /// </summary>
            Simple,
            /// <summary>
            /// Use MFr/PN hints, which can be derived from the record and find footprint in sub folders. 
            /// </summary>
            SubFoldersByCatalogInfo,
            /// <summary>
            /// The hosts' names for the mode that looks in the root and then in the sub folders.
            /// </summary>
            AllFiles = SubFoldersByCatalogInfo,
            SearchAll = SubFoldersByCatalogInfo
        }
        public enum MiscCatMode
        {
            /// <summary>
            /// Not yet set by user, default will be MCMODE_UNUSED
            /// </summary>
            Unset = -1,
            /// <summary>
            /// Miscellaneous components not added to special category
            /// </summary>
            Unused = 0,
            /// <summary>
            /// Miscellaneous category displayed along with regular component categories
            /// </summary>
            Always = 1,
            /// <summary>
            /// Only miscellaneous components displayed
            /// </summary>
            Exclusive = 2,
            /// <summary>
            /// Miscellaneous components augment the regular categories, so MISC_CAT is hidden
            /// </summary>
            Augmented = Unused
        }

        #region Properties

        /// <summary>
        /// Miscellaneous Catalog mode status toggle.
        /// </summary>
        public Boolean MiscCatChanged { get; set; }
        public FileSearchMode DwgFileSearchMode { get; set; }

        public MiscCatMode MiscCatPreference
        {
            get
            {
                return mMiscCatMode;
            }
            set
            {
                // Only the stored mode is changed here; MiscCatChanged is not set, so callers must
                // set it themselves.
                if (value != mMiscCatMode)
                {
                    mMiscCatMode = value;
                }
            }
        }

        private bool mAutoSelectRow;
        private MiscCatMode mMiscCatMode;

        public bool IsInventorMode { get; set; }

        /// <summary>
        /// Full path of the primary catalog database.
        /// </summary>
        public string PrimaryDbFullPath { get; set; }

        /// <summary>
        /// Full path of the secondary catalog database.
        /// </summary>
        public string SecondaryDbFullPath { get; set; }

        /// <summary>
        /// Connection String for Catalog Db
        /// </summary>
        public string DbConnectionString { get; set; }

        public string FootprintDbFullPath { get; set; }

        /// <summary>
        /// Connection String for Footprint Db
        /// </summary>
        public string FootprintDbConnectionString { get; set; }

        /// <summary>
        /// Database store usage mode.
        /// </summary>
        private DbStoreMode _dbMode;

        public DbStoreMode DbMode
        {
            get { return _dbMode; }
            set { _dbMode = value; }
        }

        public string TemplateDbFullPath { get; set; }

        public string DefaultDbFullPath { get; set; }

        /// <summary>
        /// Path to each additional device footprint library location(s).
        /// </summary>
        public Collection<string> LibraryFullPaths
        {
            get { return mLibraryFullPaths; }
            set
            {
                // The setter replaces the whole list and normalizes each entry to use the platform
                // separator and end with one; for example "C:/lib" becomes "C:\lib\". Assigning
                // null leaves the list empty.
                mLibraryFullPaths.Clear();
                if (value != null)
                {
                    foreach (var lib in value)
                    {
                        string localStr = lib.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
                        // An empty entry makes Last() throw, so every library path must be
                        // non-empty.
                        if (localStr.Last() != System.IO.Path.DirectorySeparatorChar)
                        {
                            localStr += System.IO.Path.DirectorySeparatorChar;
                        }
                        mLibraryFullPaths.Add(localStr);
                    }
                }
            }
        }

        public bool AutoSelectRowInEditMode
        {
            get { return mAutoSelectRow; }
            set { mAutoSelectRow = value; }
        }

        #endregion

        private Collection<string> mLibraryFullPaths = new Collection<string>();

        /// <summary>
        /// Currently selected AceCommand policy.
        /// </summary>
        public Mode ModeType { get; set; }

        /// <summary>
        /// Flag whether 2D symbols are being displayed or not.
        /// </summary>
        public bool IsDisplay2DSymbols { get; set; }

        /// <summary>
        /// Catalog lookup data.
        /// </summary>
        public CatLkupData CatalogLookupData { get; set; }
    }
}
