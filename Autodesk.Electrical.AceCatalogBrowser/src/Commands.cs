/*
 * Defines the AutoCAD commands in the "AceCatalogCommands" group, each a thin forwarder to a
 * static entry point on PaletteHost or ElectroMechanicalDlg. The palette commands open, close or
 * configure the catalog browser palette that PaletteHost keeps as a single shared instance. All
 * commands are Modal and Transparent, so they can also be invoked while another command is
 * running. The three icon-menu commands also carry NoHistory, so they do not become the command
 * that AutoCAD repeats on Enter.
 */
using System;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.Electrical.SharedControl;
using Autodesk.Electrical.SharedControl.Common;
using Autodesk.Electrical.SharedControl.TreeView;
using Exception = Autodesk.AutoCAD.Runtime.Exception;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    /// AutoCAD commands definition class
    public class Commands
    {
        private static bool firstInvoke_ = true;

        /// <summary>
        /// Opens the catalog browser palette, creating and validating it on first use through
        /// PaletteHost.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AceCatalogCommands", "AECATALOGOPEN", "AECATALOGOPEN", Autodesk.AutoCAD.Runtime.CommandFlags.Modal |
                                                        Autodesk.AutoCAD.Runtime.CommandFlags.Transparent)]
        public void CatalogOpen()
        {
            // Any exception raised while opening is caught and discarded, so the command ends
            // quietly instead of reporting the error at the command line.
            try
            {
                if (firstInvoke_)
                {
                    firstInvoke_ = false;
                }

                PaletteHost.CatalogBrowserOpen();
            }
            catch
            {
            }
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("AceCatalogCommands", "AECATALOGCLOSE", "AECATALOGCLOSE", Autodesk.AutoCAD.Runtime.CommandFlags.Modal |
                                                         Autodesk.AutoCAD.Runtime.CommandFlags.Transparent)]
        public void CatalogClose()
        {
            PaletteHost.CatalogBrowserClose();
        }

        /// <summary>
        /// Runs the settings dialog. PaletteHost reopens the palette if the database settings
        /// change.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AceCatalogCommands", "AECATALOGCONFIG", "AECATALOGCONFIG", Autodesk.AutoCAD.Runtime.CommandFlags.Modal |
                                                             Autodesk.AutoCAD.Runtime.CommandFlags.Transparent)]
        public void CatalogBrowserConnect()
        {
            PaletteHost.CatalogBrowserConfig();

        }

        /// <summary>
        /// These only act once the palette's catalog control exists. Before the palette has been
        /// opened, PaletteHost returns without doing anything.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AceCatalogCommands", "AECATALOGICONMENU", "AECATALOGICONMENU", Autodesk.AutoCAD.Runtime.CommandFlags.Modal |
                                                             Autodesk.AutoCAD.Runtime.CommandFlags.Transparent  |
                                                             Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public void CatalogIconMenu()
        {
            PaletteHost.CatalogIconMenu();
        }

        [Autodesk.AutoCAD.Runtime.CommandMethod("AceCatalogCommands", "AECATALOGBROWSEICONMENU", "AECATALOGBROWSEICONMENU", Autodesk.AutoCAD.Runtime.CommandFlags.Modal |
                                                             Autodesk.AutoCAD.Runtime.CommandFlags.Transparent  |
                                                             Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]

        public void CatalogBrowseIconMenu()
        {
            PaletteHost.CatalogBrowseIconMenu();
        }

        /// <summary>
        /// Forwards to the electromechanical dialog instead of the palette, so it works without the
        /// catalog browser palette.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.CommandMethod("AceCatalogCommands", "AEEMXCATALOGICONMENU", "AEEMXCATALOGICONMENU", Autodesk.AutoCAD.Runtime.CommandFlags.Modal |
                                                                                                              Autodesk.AutoCAD.Runtime.CommandFlags.Transparent  |
                                                                                                              Autodesk.AutoCAD.Runtime.CommandFlags.NoHistory)]
        public void EMXCatalogIconMenu()
        {
            ElectroMechanicalDlg.CatalogIconMenu();
        }
    }
}
