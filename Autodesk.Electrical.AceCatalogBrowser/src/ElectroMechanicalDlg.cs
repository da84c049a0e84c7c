/*
 * Shows the catalog browser in electromechanical mode as a modal dialog and reports the drawing
 * objects that an insertion adds or changes. ShowDialog closes the catalog browser palette, opens
 * a WindowedHost, and hooks three control events; it reopens the palette afterwards. Inserting a
 * symbol closes the window and starts a DatabaseMonitor on the active document. Completion stops
 * the monitor, keeps valid, unerased ids, tears down the dialog, and raises OnInsertionComplete.
 * Cancelling a browse tears down the dialog and opens a new one.
 */
using System.Collections.ObjectModel;
using System.Linq;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;


using Autodesk.Electrical.SharedControl;
using Autodesk.Electrical.SharedControl.Resources;
using Autodesk.Electrical.Database;
using Windows=System.Windows;
using WinTaskDialog = Autodesk.Windows.TaskDialog;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    public class ElectroMechanicalDlg
    {
        #region public fields

        /// <summary>
        /// Receives the filtered ids when insertion completes; the collection is empty when no
        /// monitor ran.
        /// </summary>
        public ElectroMechanicalEventhandler OnInsertionComplete;
        #endregion

        #region private fields
        /// <summary>
        /// Static, so CatalogIconMenu acts on the most recently created dialog from any instance.
        /// </summary>
        private static WindowedHost m_emxDlg;
        private DatabaseMonitor m_monitor = new DatabaseMonitor();
        private CatLkupData m_catalogData;

        #endregion

        #region constructors

        /// <summary>
        /// The catalog data goes to SetCatalogData, and the window is shown only if that call
        /// returns true.
        /// </summary>
        public ElectroMechanicalDlg(CatLkupData catalogData = null)
        {
            m_catalogData = catalogData;
        }
        #endregion

        #region public method
        /// <summary>
        /// Show the electromechanical dialog.
        /// </summary>
        public bool? ShowDialog()
        {
            PaletteHost.CloseCatalogBrowserPalette(); // only one can be open

            m_emxDlg = new WindowedHost(Mode.ElectroMech);
            RegisterEvents();
            bool? retResult = false;
            if (m_emxDlg.SetCatalogData(m_catalogData))
            {
                retResult = m_emxDlg.ShowDialog();
            }
            // Teardown here runs only on an explicit false, which includes SetCatalogData failing;
            // a true or null result leaves the events registered.
            if (retResult == false)
            {
                OnClosing();
            }
            PaletteHost.OpenCatalogBrowserPalette();
            return retResult;
        }

        public void OnClosing()
        {
            if (m_emxDlg.GetCatalogControl() != null)
            {
                // window can be destroyed without control!
                // unregister this instance from Host's active instances
                m_emxDlg.GetCatalogControl().OnClosing();
            }

            UnregisterEvents();
        }
        #endregion

        #region private methods

        private void UnregisterEvents()
        {
            if (m_emxDlg.GetCatalogControl() != null)
            {
                m_emxDlg.GetCatalogControl().OnCatalogCtrl_InsertSymbol -= new CatalogGridHostControl.CatalogCtrlHandler(OnInsertSymbol);
                m_emxDlg.GetCatalogControl().OnCatalogCtrl_InsertSymbolComplete -= new CatalogGridHostControl.CatalogCtrlHandler(OnInsertSymbolComplete);
                m_emxDlg.GetCatalogControl().OnCatalogCtrl_BrowseSymbolCancel -= new CatalogGridHostControl.CatalogCtrlHandler(OnBrowseSymbolCancel);

            }
        }
        /// <summary>
        /// Appcomponents menu for Icon Menu
        /// </summary>
        internal static void CatalogIconMenu()
        {
            if (m_emxDlg.GetCatalogControl() != null)
            {
                m_emxDlg.GetCatalogControl().BrowseInsertSymbol();
            }
        }
   
        private void RegisterEvents()
        {
            if (m_emxDlg.GetCatalogControl() != null)
            {
                m_emxDlg.GetCatalogControl().OnCatalogCtrl_InsertSymbol += new CatalogGridHostControl.CatalogCtrlHandler(OnInsertSymbol);
                m_emxDlg.GetCatalogControl().OnCatalogCtrl_InsertSymbolComplete += new CatalogGridHostControl.CatalogCtrlHandler(OnInsertSymbolComplete);
                m_emxDlg.GetCatalogControl().OnCatalogCtrl_BrowseSymbolCancel += new CatalogGridHostControl.CatalogCtrlHandler(OnBrowseSymbolCancel);
            }
        }

        /// <summary>
        /// The new dialog replaces the static m_emxDlg, so later event removal targets the new
        /// control.
        /// </summary>
        private void OnBrowseSymbolCancel()
        {
            // destroy current
            OnClosing();
            // create new
            ShowDialog();
        }

        private void OnInsertSymbol()
        {
            // The window closes before monitoring starts, and insertion then happens in the
            // drawing.
            m_emxDlg.CloseWindow(false);

            if ( AcApp.DocumentManager.MdiActiveDocument != null)
            {
                // monitor the database so we can return list of entities inserted
                m_monitor = new DatabaseMonitor();
                m_monitor.BeginMonitoring(AcApp.DocumentManager.MdiActiveDocument.Database);
            }
        }

        private void OnInsertSymbolComplete()
        {
            // return the list of entities which were inserted

            Collection<ObjectId> objIds = new Collection<ObjectId>();
            if (m_monitor != null)
            {
                m_monitor.EndMonitoring();

                // filter out the list of valid object Ids
                foreach (ObjectId objId in m_monitor.DirtyEntitIds)
                {
                    // An object appended and then erased during insertion shows up in the dirty
                    // ids but is dropped here.
                    if (objId.IsValid && !objId.IsErased)
                    {
                        objIds.Add(objId);
                    }
                }
                // Cleared so a later completion without a new insertion reports an empty list.
                m_monitor = null;
            }

            // Unload the catalog grid/model
            OnClosing();
            if (OnInsertionComplete != null)
            {
                OnInsertionComplete(objIds);
            }
        }
        #endregion

        public delegate void ElectroMechanicalEventhandler(Collection<ObjectId> insertedSymbolIds);
    }
}
