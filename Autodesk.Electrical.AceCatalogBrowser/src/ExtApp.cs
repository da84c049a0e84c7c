/*
 * Extension-application entry point that AutoCAD calls when the add-in loads and unloads. On load
 * it subscribes to system-variable changes, caches whether TILEMODE is 1, creates the task, file
 * and symbol-association dialog hosts, and applies the active project's catalog settings. On
 * unload it clears AppModule state and releases those hosts. Changes to CLEANSCREENSTATE are
 * forwarded to PaletteHost so the palette can hide or return with clean-screen mode.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.SharedControl;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AcEd = Autodesk.AutoCAD.EditorInput;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    public class ExtApp : IExtensionApplication
    {
        bool bTilemode = true;

        public void Initialize()
        {
            AcApp.SystemVariableChanged += new Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventHandler(this.sysvarChanged);
            try
            {
                // TILEMODE is read as text and parsed, so only a value of exactly 1 sets the flag.
                // If AutoCAD raises an error while reading it, the default of true is kept.
                bTilemode = (int.Parse(AcApp.GetSystemVariable("TILEMODE").ToString()) == 1);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }

            //register the .NET dialog methods (static initialization)
            new TaskDialogAceHost();
            // These constructors are called only for their side effect of registering the hosts.
            // The resulting objects are not kept here.
            new FileDialogAceHost();
            new AssociateSymbolAceHost();

            // The project is active when the add-in loads: the lookup, associate and validate
            // functions find its catalog and footprint databases through the shared grid model.
            PaletteHost.ApplyActiveProjectSettings();
        }

        public void Terminate()
        {
            //Terminate any static member state
            AppModule.Terminate();
            // Releases the hosts created in Initialize.
            AssociateSymbolHost.ReleaseInstance();
            FileDialogHost.ReleaseInstance();
            TaskDialogHost.ReleaseInstance();
        }

        void sysvarChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            // Notifications that report no actual change are ignored.
            if (!e.Changed)
            {
                return;
            }

            switch (e.Name)
            {
                case "CLEANSCREENSTATE":
                    PaletteHost.SendCleanScreen();
                    break;
                case "TILEMODE":
                    {
                        bTilemode = (int.Parse(AcApp.GetSystemVariable("TILEMODE").ToString()) == 1);
                        break;
                    }

            }
        }
    }
}
