using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using System.Windows.Threading;
using AcAp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using ACW = Autodesk.AutoCAD.Windows;
using SCUI = Autodesk.Electrical.SharedControl;
using SharedControl = Autodesk.Electrical.SharedControl;
using SharedControlResource = Autodesk.Electrical.SharedControl.Resources;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    /// <summary>
    /// Interaction logic for WindowedHost.xaml
    /// </summary>
    public partial class WindowedHost : System.Windows.Window, SharedControl.ICatalogControlHost
    {
        /// <summary>
        /// Static, so the most recently built window's control is the one every instance uses.
        /// </summary>
        private static CatalogControl m_lookupBrowser = null;
        private System.Windows.Threading.DispatcherTimer _timer;
        const int setMinWidth = 680;
        const int setMinHeight = 300;
        const int DefaultWidth = 700;
        const int DefaultHeight = 370;

        #region WIN32 code


        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int value);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        const int GWL_STYLE = -16;
        /// <summary>
        /// The values 0x10000 and 0x20000 are the style bits cleared in Lookup_Loaded to remove the
        /// maximize and minimize buttons.
        /// </summary>
        const uint WS_MAXIMIZEBOX = 0x10000; //Maximize button disable
        const uint WS_MINIMIZEBOX = 0x20000; //minimize button disable

        #endregion

        public WindowedHost()
            : this(SharedControl.Mode.Normal)
        {

        }

        /// <summary>
        /// Always false for this host.
        /// </summary>
        public bool DbInitInvalid
        {
            get { return false; }
        }

        public WindowedHost(SharedControl.Mode modeType)
        {
            this.InitializeComponent();

            this.MinHeight = setMinHeight;
            this.MinWidth = setMinWidth;
            this.Height = DefaultHeight;
            this.Width = DefaultWidth;

            // The WinForms catalog control gets the same starting size as the window and is hosted
            // through WindowsFormsHost.
            m_lookupBrowser = new CatalogControl(this, modeType);
            m_lookupBrowser.Height = DefaultHeight;
            m_lookupBrowser.Width = DefaultWidth;

            WindowsFormsHost winFormsHost = new WindowsFormsHost();
            winFormsHost.Child = m_lookupBrowser;

            Grid.SetRow(winFormsHost, 0);
            Grid.SetColumn(winFormsHost, 0);

            grid_WindowedHost.Children.Add(winFormsHost);

            // Parenting the window to the main application window keeps it above that window and
            // tied to it.
            ACW.Window awin = AcAp.MainWindow;
            WindowInteropHelper owner = new WindowInteropHelper(this);
            owner.Owner = awin.Handle;

            this.Loaded += new RoutedEventHandler(Lookup_Loaded);
        }

        /// <summary>
        /// Get the current selected Catalog item record.
        /// </summary>
        /// <returns>RowInfo (row level entry)</returns>
        public SharedControl.RowInfo GetSelectedCatalogItem()
        {
            return m_lookupBrowser.GetSelectedCatalogItem();
        }

        /// <summary>
        /// Test is the database is valid for usage.
        /// This does not throw.
        /// </summary>
        /// <returns>True or False</returns>
        public bool ValidateDatabase()
        {
            if (m_lookupBrowser != null)
            {
                return m_lookupBrowser.ValidateDatabase();
            }
            else
            {
                return false;
            }
        }

        public CatalogControl GetCatalogControl()
        {
            if (m_lookupBrowser != null)
            {
                return m_lookupBrowser;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// This will set the selected tab and the active filter to the catalog and subcategory.
        /// It will do nothing if the catalog is invalid
        /// It does not throw.
        /// </summary>
        /// <param name="catalogData">The Catalog and subcategory that will become active. Overridden by UserTab_NAME, if it is set. </param>
        public bool SetCatalogData(SCUI.CatLkupData catalogData)
        {
            // We don't open an invalid database, so don't show the lookup browser either.
            if (!ValidateCatalogDatabase())
            {
                return false;
            }

            m_lookupBrowser.SetCatalogData(catalogData);
            return true;
        }

        private void Lookup_Loaded(object sender, RoutedEventArgs e)
        {
            // The window handle exists only once the window is loaded, so the style change is made
            // here and not in the constructor.
            IntPtr hWnd = new WindowInteropHelper(this).Handle;

            uint temWindowStyle = (uint)GetWindowLong(hWnd, GWL_STYLE);
            // 1. unset the maximize button
            temWindowStyle &= ~WS_MAXIMIZEBOX;
            temWindowStyle &= ~WS_MINIMIZEBOX;
            // disable minimize also because we dont want the table to be minimized.
            SetWindowLong(hWnd, GWL_STYLE, (int)temWindowStyle);

            // A one-shot 30 ms timer starts the automatic search after loading, so the window can
            // draw before the search runs; the tick stops the timer, so it runs once.
            _timer = new System.Windows.Threading.DispatcherTimer();
            _timer.Interval = new TimeSpan(0, 0, 0, 0, 30);
            _timer.Tick += OnTimedEvent;
            _timer.Start();
        }

        private void OnTimedEvent(object sender, EventArgs e)
        {
            _timer.Stop();
            m_lookupBrowser.executeAutoSearch();
        }

        public void CloseWindow(bool bCancel)
        {
            // Setting DialogResult on a modal window also ends the modal loop; cancel maps to
            // false.
            DialogResult = !bCancel;
            Close();
        }

        public void UpdateTitle(bool bEditMode)
        {
            // Set the title. If in Edit mode, append "Edit Mode" to the notmal Title.
            if (bEditMode)
            {
                Title = string.Format(SharedControlResource.SharedStringResource.catalogBrowserTitleEditFmt,
                                      SharedControlResource.SharedStringResource.catalogBrowserTitle,
                                      SharedControlResource.SharedStringResource.catalogBrowserTitleEditModeSuffix);
            }
            else
            {
                Title = SharedControlResource.SharedStringResource.catalogBrowserTitle;
            }
        }

        /// <summary>
        /// Shows a connection-failure dialog for an invalid database and reports data-access
        /// exceptions; returns false in both cases and never throws those.
        /// </summary>
        private bool ValidateCatalogDatabase()
        {
            bool bIsValid = false;
            try
            {
                bIsValid = ValidateDatabase();
                if (!bIsValid)
                {
                    // Header and message are joined with the separator that the
                    // DatabaseConnectionFailure case splits on.
                    string tskMgrMsg = SharedControlResource.SharedStringResource.taskDlgInvalidCatDbHeader 
                        + "അ" 
                        + SharedControlResource.SharedStringResource.taskDlgInvalidCatDbMessage 
                        + "\n\n"
                        + SharedControlResource.SharedStringResource.taskDlgACEHelpMessage;
                    SharedControl.TaskDialogHost.Popup(IntPtr.Zero, tskMgrMsg, SharedControl.TaskDialogHost.TaskDialogType.DatabaseConnectionFailure);
                }
            }
            catch (AceDataStore.Common.AceDataAccessException e)
            {
                SCUI.CatalogGrid.DatabaseConnectionErrorPopup(e, null, Database.AceDbType.CatalogBrowser);
            }
            return bIsValid;
        }


        /// <summary>
        /// Open the dialog for modal operation, and synchronously request the catalog lookup for the selected CatLkupData.
        /// </summary>
        public new bool? ShowDialog()
        {
            // To display, it must be initialized with the catalog browser's catalog. NOTE: It doesn't have to be an Init that opened it.
            if ((m_lookupBrowser != null) && m_lookupBrowser.GetInitializationStatus())
            {
                // tell the ViewModel to build the whole thing from scratch...

                SCUI.CatalogGridViewModel.GetInstance(true).CachingComplete = false;

                // These need to be set before launching the dialog..
                SCUI.CatalogGridViewModel.GetInstance(true).EditMode = false;
                // The view model is a shared instance; the cache and modes are reset on every open
                // so an earlier session's state does not carry over.
                SCUI.CatalogGridViewModel.GetInstance(true).FavoriteMode = false;

                bool? dlgResult = AcAp.ShowModalWindow(this);

                // Runs after the modal window closes, whatever the result.
                m_lookupBrowser.OnClosing();

                return dlgResult;
            }
            else
            {
                // Shown when the control is missing or not initialized; the caller then gets
                // false, as it would for a cancel.
                string tskMgrMsg = SharedControlResource.SharedStringResource.taskDlgMissingDBCatDbHeader 
                    + "അ" 
                    + SharedControlResource.SharedStringResource.taskDlgMissingDBCatDbMessage
                    + "\n\n"
                    + SharedControlResource.SharedStringResource.taskDlgACEHelpMessage;
                SharedControl.TaskDialogHost.Popup(IntPtr.Zero, tskMgrMsg, SharedControl.TaskDialogHost.TaskDialogType.DatabaseConnectionFailure);
                return false;
            }
        }

    }
}
