/*
 * Hosts the catalog browser as an AutoCAD palette set, with one shared PaletteHost and one shared
 * CatalogControl held in static fields. Showing the palette creates the host on demand, checks the
 * configuration and both the catalog and footprint databases, and on failure closes it and opens
 * the settings dialog. Event handlers track whether the palette is meant to be open, so it can be
 * hidden and later restored. This covers LISP lookups (CloseCatalogBrowserPalette followed by
 * OpenCatalogBrowserPalette through a lock-mode handler), closing the last drawing, and
 * clean-screen mode. The static flags are shared by every path, so the order of close, open and
 * state events decides what is restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using AcColor = Autodesk.AutoCAD.Colors;
using AcCmColor = Autodesk.AutoCAD.Colors.Color;
using AcDb = Autodesk.AutoCAD.DatabaseServices;
using AcEd = Autodesk.AutoCAD.EditorInput;
using AcPl = Autodesk.AutoCAD.PlottingServices;
using AcAp = Autodesk.AutoCAD.ApplicationServices;
using AcWnd = Autodesk.AutoCAD.Windows;
using AcGe = Autodesk.AutoCAD.Geometry;

using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Electrical;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl;
using Autodesk.Electrical.SharedControl.Resources;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    public class PaletteHost : AcWnd.PaletteSet, SharedControl.ICatalogControlHost
    {
        /// Event handler to provide notification that Esw is opening for the first time
        public static event EventHandler FirstRunESW; 

        /// <summary>
        /// Compared against DockEnabled when deciding whether the palette can stay in place or must
        /// be closed. The number itself is not interpreted here.
        /// </summary>
        private const int UndockedValue = 61440;

        public bool DbInitInvalid { get { return m_DbInitInvalid; } }

        //local variable for PaletteSetDocGui
        private static List<string> m_suppressPaletteCmds = new List<string>() { "(C:AECOMPONENT", "(C:WD_REACT_EDPSYM", "(C:WD_REACT_EDSYM2", "(C:AECABLEMARKER", "(C:AEFOOTPRINT",
                                                                                "(C:AETSE", "(C:AEPLC", "(C:AECIRCBUILDER", "(C:AEEDITCOMPONENT", "(C:AEJUMPER", "(wd_inscat_main",
                                                                                "(C:WD_INSCAT_MAIN_WRAPPER", "(C:AEMULTICABLE", "(C:AEHYDRAULIC", "(C:AEPNEUMATIC", "(C:AEPID",
                                                                                "(c:wd_insym2", "(C:AECONDUITMARKER", "(C:AEMULTI", "(C:AELIMITSWITCHMENU", "(C:AEPILOTLIGHTSMENU",
                                                                                "(C:AEPUSHBUTTONSMENU", "(C:AERELAYMENU", "(C:AESELECTORSWITCHMENU", "(ace_accept_single_component_diffs"};

        private static PaletteHost m_host = null;

        /// <summary>
        /// Set by each PaletteHost constructor. It stays set even after a failed initialization
        /// clears m_host, which lets CatalogBrowserConfig show settings without a palette.
        /// </summary>
        private static CatalogControl m_catalogBrowser = null;

        /// <summary>
        /// _lastStateOpen records that the palette was open when CloseCatalogBrowserPalette ran.
        /// _currentStateOpen follows the Show and Hide state events. _isPaletteDocked records that
        /// the close only disabled the control rather than hiding it.
        /// </summary>
        private static bool _lastStateOpen = false;
        private static bool _currentStateOpen = false;
        private static bool _isPaletteDocked = false;

        /// <summary>
        /// Set when configuration or database validation fails. While set,
        /// ApplyActiveProjectSettings does nothing.
        /// </summary>
        private static bool m_DbInitInvalid = false; // is the catalog database invalid

        private AcAp.Document _active_doc = null;

        private const int setMinWidth = 600; // this should mimic the MinForm
        private const int setMinHeight = 300;

        private const int DefaultWidth = 700; // matches Cab Num Dlg in ACE 2011
        private const int DefaultHeight = 370;

        /// <summary>
        /// Whether the palette was showing when clean-screen mode turned on, so it is reopened only
        /// in that case.
        /// </summary>
        private static bool bVisibleBeforeCleanScreenOn = false;

        internal static void CatalogBrowserOpen()
        {
            ShowModeless(true);
        }

        internal static void CatalogBrowserClose()
        {
            ShowModeless(false);
        }

        /// <summary>
        /// Creates the palette if needed so the control exists, then shows settings and saves them.
        /// After a failed initialization, m_host is null but the control is kept, so the settings
        /// dialog can still run. A change to database settings reopens the palette, which
        /// revalidates the databases.
        /// </summary>
        internal static void CatalogBrowserConfig()
        {
            // Initialize if not already
            if (m_catalogBrowser == null)
            {
                InitializeCatalogBrowserPalette();
            }

            if (m_catalogBrowser != null)
            {
                //Call Catalog browser control to 
                // Show the settings
                m_catalogBrowser.EditSettings(m_DbInitInvalid);
                //Save the configuration setting
                m_catalogBrowser.SaveConfigurations();

                // Reopen the palette if database mode or database path has changed
                if (m_catalogBrowser.IsDbSettingsChanged())
                {
                    CatalogBrowserOpen();
                }

            }
        }

        /// <summary>
        /// Applies settings passed from the command line instead of the dialog and saves them
        /// whatever the outcome. The return value is the control's own success result, or false if
        /// no control could be created.
        /// </summary>
        internal static bool CatalogBrowserConfigCommandLine(String dbMode, String svrConnString, String catDbName, String footprintDbName)
        {
            bool success = false;

            // Initialize if not already
            if (m_catalogBrowser == null)
            {
                InitializeCatalogBrowserPalette();
            }

            if (m_catalogBrowser != null)
            {
                //Call Catalog browser control to Save the configuration setting
                success = m_catalogBrowser.EditSettingsCommandLine(dbMode, svrConnString, catDbName, footprintDbName);
                m_catalogBrowser.SaveConfigurations();
            }

            return success;
        }

        internal static void CatalogIconMenu()
        {
            if (m_catalogBrowser != null)
            {
                m_catalogBrowser.BrowseInsertSymbol();
            }
        }

        internal static void CatalogBrowseIconMenu()
        {
            if (m_catalogBrowser != null)
            {
                m_catalogBrowser.BrowseSelectSymbol();
            }
        }

        /// <summary>
        /// Used around LISP lookups. If the palette is open, it remembers that state and either
        /// closes it, when DockEnabled equals UndockedValue or is 8192 with no dock side (while not
        /// both anchored and auto-rolling-up), or keeps it in place with the control disabled.
        /// Settings are saved and the control is told it is hidden in every case. Each call adds
        /// one more lock-mode subscription, and the handler removes one when it fires.
        /// </summary>
        public static void CloseCatalogBrowserPalette()
        {

            _isPaletteDocked = false;

            if (_currentStateOpen)
            {
                _lastStateOpen = _currentStateOpen;

                bool paletteClosed = false;

                if (!m_host.Anchored || !m_host.AutoRollUp)
                {
                    if (((int)m_host.DockEnabled == UndockedValue) ||
                        (((int)m_host.DockEnabled == 8192) && (m_host.Dock == AcWnd.DockSides.None)))
                    {
                        // if the palette is undocked (floating) and auto-hide (auto-rollup) is off
                        // the palette cannot be hidden using show window, 
                        // thus we have to close it
                        ShowModeless(false);
                        paletteClosed = true;
                    }
                }

                if (!paletteClosed)
                {
                    _isPaletteDocked = true;
                    // In order to ensure that the clipboard still works in the menu,
                    //  set the CatalogBrowser to be disabled.  
                    //  Since the menu prevents user input, there is no reason to
                    //  mask the commands here, since they all would have failed in any case.
                    m_catalogBrowser.Enabled = false;
                }
            }

            if (m_catalogBrowser != null)
            {
                m_catalogBrowser.SaveConfigurations();
                m_catalogBrowser.OnHide();
            }

            AcAp.Core.Application.DocumentManager.DocumentLockModeChanged += new AcAp.DocumentLockModeChangedEventHandler(OnDocumentLockModeChanged);
        }

        /// <summary>
        /// Undoes CloseCatalogBrowserPalette only if that call found the palette open. The flag is
        /// cleared first, so a second call does not reopen. A palette that was only disabled is
        /// re-enabled, and a closed one is shown again.
        /// </summary>
        public static void OpenCatalogBrowserPalette()
        {
            if (_lastStateOpen)
            {
                _lastStateOpen = false;

                if (_isPaletteDocked)
                {
                    // Reenable the CatalogBrowser Control (CloseCatalogBrowserPalette() was called
                    // when the menu was displayed and we disabled.)
                    m_catalogBrowser.Enabled = true;
                }
                else
                {
                    ShowModeless(true);
                }
            }

            if (m_catalogBrowser != null)
            {
                m_catalogBrowser.OnShow();
            }
        }

        /// ShowModeless() function is intended to be shared across different methods 
        ///  (ie called from Command, close palette, menu item call from DwgDieselModalDlg, refresh from setting call)
        ///      ==> if the visibility/DockEnabled flag is already in the desired state, there is nothing more to do
        ///      ==> if there is no palette (host) instance then create (ie startup/first time)

        private static void ShowModeless(bool bShow)
        {
            bool isPaletteFirstInitialized = false;

            // Every show request runs initialization and raises FirstRunESW, with m_host as the
            // sender. That sender is null when validation has just failed.
            if (bShow == true)
            {
                InitializeCatalogBrowserPalette();
                if (FirstRunESW != null)
                {
                    FirstRunESW(m_host, new EventArgs());
                }
                
                isPaletteFirstInitialized = true;
            }

            // host is null when close palette was called before it is opened
            if (m_host == null)
            {
                // Also reached after a failed initialization, so a show request then ends here.
                return;
            }

            m_host.Visible = bShow;

            // The flag is true on every show, so the title is reset to the default each time the
            // palette is shown.
            if (bShow && isPaletteFirstInitialized)
            {
                
                //Update Form title to default title after initialization of Catalog browser (CATLKUP/ASBOMITEM)
                m_host.Name = SharedStringResource.catalogBrowserTitle;
            }
        }

        private static void InitializeCatalogBrowserPalette()
        {
            // Does nothing once a host exists, so validation runs only when a new host is built.
            if (m_host == null)
            {

                bool failedConnection = false;

                // get a palette host object 
                m_host = new PaletteHost();

                // check initialization status of CommonCatalog db config
                if (m_host.GetInitializationStatus() == false)
                {
                    m_DbInitInvalid = true;
                    // popup to tell user to configure for catalog lookup
                    string str = SharedStringResource.taskDlgMissingDBCatDbHeader + "അ" + SharedStringResource.taskDlgMissingDBCatDbMessage + "\n\n" + SharedStringResource.taskDlgACEHelpMessage;
                    TaskDialogHost.Popup(IntPtr.Zero, str, TaskDialogHost.TaskDialogType.acesbExclamation);
                    failedConnection = true;
                }

                // check initialization status of Catalog and Footprint db
                if (!failedConnection)
                {
                    // check catalog database is valid
                    m_DbInitInvalid = !ValidateCatalogDatabase();

                    // check footprint database is valid
                    m_DbInitInvalid = !m_DbInitInvalid ? !ValidateFootprintDatabase() : m_DbInitInvalid;

                    // close catalog browser if invalid
                    failedConnection = m_DbInitInvalid;
                }

                // close palette
                if (failedConnection)
                {
                    // The failed host is discarded so the next show builds and validates a new
                    // one. CatalogBrowserConfig then finds the constructor's control and shows
                    // settings without re-entering here. If the settings change, it calls
                    // CatalogBrowserOpen, which runs this method again.
                    m_host.Close();
                    m_host = null;

                    if (m_DbInitInvalid)
                    {
                        CatalogBrowserConfig();
                    }

                    return;
                }
            }
        }

        private static bool ValidateCatalogDatabase()
        {
            // Starts from true, but the host returns false when no control exists, and any
            // exception also gives false after the connection-error popup.
            bool isValid = true;
            try
            {
                isValid = m_host.ValidateDatabase();
                if (!isValid)
                {
                    string str = SharedStringResource.taskDlgInvalidCatDbHeader + "അ" + SharedStringResource.taskDlgInvalidCatDbMessage + "\n\n" + SharedStringResource.taskDlgACEHelpMessage;
                    TaskDialogHost.Popup(IntPtr.Zero, str, TaskDialogHost.TaskDialogType.acesbExclamation);
                }
            }
            catch (Exception exception)
            {
                isValid = false;
                CatalogGrid.DatabaseConnectionErrorPopup(exception);
            }

            return isValid;
        }

        private static bool ValidateFootprintDatabase()
        {
            // Follows the same pattern as ValidateCatalogDatabase, but reports errors against the
            // footprint database type.
            bool isValid = true;
            try
            {
                isValid = m_host.ValidateDatabaseFootprint();
                if (!isValid)
                {
                    string str = SharedStringResource.taskDlgInvalidFootprintDbHeader + "അ" + SharedStringResource.taskDlgInvalidFootprintDbMessage + "\n\n" + SharedStringResource.taskDlgACEHelpMessage;
                    TaskDialogHost.Popup(IntPtr.Zero, str, TaskDialogHost.TaskDialogType.acesbExclamation);
                }
            }
            catch (Exception exception)
            {
                isValid = false;
                CatalogGrid.DatabaseConnectionErrorPopup(exception, null, AceDbType.FootprintDatabase);
            }

            return isValid;
        }

        /// <summary>
        /// Skipped entirely while the databases are marked invalid. Once the control reports it is
        /// initialized, settings go to it. Otherwise, for example before the palette is ever
        /// opened, they go to AssociateSymbolHost.
        /// </summary>
        public static void ApplyActiveProjectSettings()
        {
            if (!m_DbInitInvalid)
            {
                if ((m_catalogBrowser != null) && (m_catalogBrowser.GetInitializationStatus()))
                {
                    m_catalogBrowser.ApplyActiveProjectSettings();
                }
                else
                {
                    AssociateSymbolHost.ApplyActiveProjectSettings();
                }
            }
        }

        private bool GetInitializationStatus()
        {
            return (m_catalogBrowser != null) && (m_catalogBrowser.GetInitializationStatus());
        }

        private bool ValidateDatabase()
        {
            return (m_catalogBrowser != null) && (m_catalogBrowser.ValidateDatabase());
        }

        private bool ValidateDatabaseFootprint()
        {
            return (m_catalogBrowser != null) && (m_catalogBrowser.ValidateFootprintDatabase());
        }

        // callback from AutoCAD when paletteset is destroyed 
        private void OnDestroy(object sender, System.EventArgs e)
        {
            // Unsubscribes the same handlers the constructor added, so a destroyed host no longer
            // reacts to document events.
            if (m_catalogBrowser != null)
            {
                m_catalogBrowser.OnClosing();
            }

            this.StateChanged -= OnStateChange;
            this.PaletteSetDestroy -= OnDestroy;
            AcAp.Core.Application.DocumentManager.DocumentToBeDestroyed -= new AcAp.DocumentCollectionEventHandler(OnDocumentToBeDestroyed);
            AcAp.Core.Application.DocumentManager.DocumentActivated -= new AcAp.DocumentCollectionEventHandler(OnDocumentActivated);

        }

        private void OnStateChange(object sender, AcWnd.PaletteSetStateEventArgs e)
        {
            // Before the first active document is captured, or while no document is active, state
            // events are ignored and _currentStateOpen keeps its value.
            if (null == _active_doc)
            {
                if (null != AcAp.Core.Application.DocumentManager.MdiActiveDocument)
                {
                    _active_doc = AcAp.Core.Application.DocumentManager.MdiActiveDocument;
                }
                else
                {
                    return;
                }
            }

            if (e.NewState == AcWnd.StateEventIndex.Show)
            {
                _currentStateOpen = true;
            }
            else if (e.NewState == AcWnd.StateEventIndex.Hide)
            {
                _currentStateOpen = false;
            }
            else if (e.NewState == AcWnd.StateEventIndex.ThemeChange)
            {
                m_catalogBrowser.OnThemeChange();
            }
        }

        private static void OnDocumentLockModeChanged(object sender, AcAp.DocumentLockModeChangedEventArgs e)
        {
            // The index comes from the predicate that Util.ByCommandName builds from the command
            // name, and -1 means no listed command matched.
            int index = m_suppressPaletteCmds.FindIndex(Util.ByCommandName(e.GlobalCommandName));

            if (-1 != index)
            {
                // The handler removes itself before reopening, which balances one subscription
                // added by CloseCatalogBrowserPalette.
                AcAp.Core.Application.DocumentManager.DocumentLockModeChanged -= new AcAp.DocumentLockModeChangedEventHandler(OnDocumentLockModeChanged);

                OpenCatalogBrowserPalette();
            }
        }

        private void OnDocumentToBeDestroyed(object sender, AcAp.DocumentCollectionEventArgs e)
        {
            // Runs only when the last open document is closing. Hiding can clear _currentStateOpen
            // through the Hide state event, so the saved value is restored and OnDocumentActivated
            // can show the palette again when a drawing opens.
            if (this.Visible == true && 1 >= AcAp.Core.Application.DocumentManager.Count)
            {
                bool lastStateOpen = _currentStateOpen;
                ShowModeless(false);
                _currentStateOpen = lastStateOpen;
            }
        }

        private void OnDocumentActivated(object sender, AcAp.DocumentCollectionEventArgs e)
        {
            // With no document, _active_doc becomes null. The Hide event raised by the close below
            // then returns early in OnStateChange unless AutoCAD reports an active document, so
            // the true set here survives.
            _active_doc = e.Document;

            if ((null == e.Document) && this.Visible == true)
            {
                _currentStateOpen = true;
                ShowModeless(false);
            }
            else if ((null != e.Document) && this.Visible == false && _currentStateOpen)
            {
                ShowModeless(true);
            }
        }

        /// Send to the CataloBrowser ECat tab if exists a notification 
        /// for Clean Screen value from AutoCAD
        internal static void SendCleanScreen()
        {
            if (null != m_host)
            {
                // Example: turning clean screen on while the palette is showing closes it and sets
                // the flag. Turning it off later reopens the palette only if it is still hidden.
                // If it was already hidden at the start, it stays hidden.
                if (int.Parse(AcAp.Core.Application.GetSystemVariable("CLEANSCREENSTATE").ToString()) == 1)
                {
                    bVisibleBeforeCleanScreenOn = m_host.Visible;
                    if (m_host.Visible == true)
                    {
                        CatalogBrowserClose();
                        bVisibleBeforeCleanScreenOn = true;
                    }
                }
                else
                {
                    if (bVisibleBeforeCleanScreenOn == true)
                    {
                        bVisibleBeforeCleanScreenOn = false;
                        if (m_host.Visible == false)
                        {
                            CatalogBrowserOpen();
                        }
                    }
                }
            }
        }

        public void CloseWindow(bool bCancel)
        {
            //Used by controller events
        }

        /// <summary>
        /// In edit mode the title is built from the format resource, the base title and the edit
        /// suffix. Otherwise it goes back to the base title.
        /// </summary>
        public void UpdateTitle(bool bEditMode)
        {
            //Form editing mode title
            if (bEditMode)
            {
                //Build form title
                Name= string.Format(SharedStringResource.catalogBrowserTitleEditFmt,
                                                 SharedStringResource.catalogBrowserTitle,
                                                 SharedStringResource.catalogBrowserTitleEditModeSuffix);
            }
            else
            {
                //Reset form title
                Name = SharedStringResource.catalogBrowserTitle;
            }
        }

        public override bool KeepFocus
        {
            get
            {
                // Returns false until a control exists.
                return (m_catalogBrowser != null) ? m_catalogBrowser.KeepFocus : false;
            }
        }

        /// <summary>
        /// The command name and fixed GUID passed to the base constructor identify this palette set
        /// to AutoCAD. Each construction also replaces the shared m_catalogBrowser with a new
        /// full-mode control and subscribes this instance to state and document events.
        /// </summary>
        public PaletteHost() :
            base("AECATALOGOPEN",
                 new Guid("6BBD4F40-16AE-4718-B269-E4DDB68871E8"))
        {
            Name = SharedStringResource.catalogBrowserTitle;
            Style = AcWnd.PaletteSetStyles.ShowAutoHideButton | AcWnd.PaletteSetStyles.ShowCloseButton | AcWnd.PaletteSetStyles.ShowPropertiesMenu;
            MinimumSize = new Size(setMinWidth, setMinHeight);

            // Create the controller object
            m_catalogBrowser = new CatalogControl(this, SharedControl.Mode.acmFull);

            // add the user control to the paletteset
            this.Add(SharedStringResource.catalogBrowserTitle, m_catalogBrowser);

            this.StateChanged += OnStateChange;
            this.PaletteSetDestroy += OnDestroy;
            AcAp.Core.Application.DocumentManager.DocumentToBeDestroyed += new AcAp.DocumentCollectionEventHandler(OnDocumentToBeDestroyed);
            AcAp.Core.Application.DocumentManager.DocumentActivated += new AcAp.DocumentCollectionEventHandler(OnDocumentActivated);
        }
    }
}
