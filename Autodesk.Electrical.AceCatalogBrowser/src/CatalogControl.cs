/*
 * Hosts the catalog browser grid inside AutoCAD and turns a chosen catalog row and symbol into a
 * Lisp-driven insertion command. Insert requests arrive through the overridden OnInsertSymbol and
 * OnBrowseInsertSymbol hooks and pass to insertSymbol. insertSymbol picks the command-symbol or
 * block-symbol path and ends in SendLegacyInsertionCommand or SendInsertSymbolCommand. Both of
 * those pack a nested ResultBuffer list into a Lisp global with acedPutSym, queue a command
 * string, and subscribe to lock-mode changes to learn when insertion finishes. The icon-menu
 * browse path is asynchronous: BrowseInsertSymbol leaves its pick in m_iconMenuSymbolData, and
 * OnDocCmdEnded consumes that pick and the m_browse fields once the icon-menu command ends. The
 * class also fills the grid environment from project settings, builds and caches 44x44 JPEG
 * previews for drawing symbols, and mirrors database switches into Lisp globals.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.SharedControl;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using System.Reflection;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Autodesk.Electrical.AceDataStore.Common;
using Autodesk.Electrical.Database;

using Acad = Autodesk.AutoCAD.ApplicationServices.Core.Application;

using System.Runtime.InteropServices;
using System.Data;
using Autodesk.ACE.LispUtil;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System.Security.Cryptography;
using AceMgdUtils;
using AceSym = AceCommonWrapper.Symbology;
using AceCmn = AceCommonWrapper.Common;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    /// <summary>
    /// AutoCAD Electrical host for the catalog grid: the base class supplies the grid and the
    /// virtual hooks this class overrides.
    /// </summary>
    public class CatalogControl : CatalogGridHostControl
    {
        // Import from unmanaged APIs.
        [DllImport("accore.dll", EntryPoint = "_acedPutSym", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int acedPutSymx86(string args, IntPtr result);
        [DllImport("accore.dll", EntryPoint = "acedPutSym", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int acedPutSymx64(string args, IntPtr result);
        [DllImport("accore.dll", EntryPoint = "_acedGetSym", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int acedGetSymx86(string args, out IntPtr result);
        [DllImport("accore.dll", EntryPoint = "acedGetSym", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        private static extern int acedGetSymx64(string args, out IntPtr result);
        /// <summary>
        /// Chooses the import by pointer size: IntPtr.Size is 4 in a 32-bit process, where the
        /// cdecl export carries a leading underscore, and 8 in a 64-bit process, where it does not.
        /// </summary>
        static int acedPutSym(string args, IntPtr result)
        {
            if (IntPtr.Size == 4)
            {
                return acedPutSymx86(args, result);
            }
            else
            {
                return acedPutSymx64(args, result);
            }
        }
        /// <summary>
        /// Same pointer-size dispatch as acedPutSym; result receives an unmanaged result-buffer
        /// pointer that callers wrap with ResultBuffer.Create.
        /// </summary>
        static int acedGetSym(string args, out IntPtr result)
        {
            if (IntPtr.Size == 4)
            {
                return acedGetSymx86(args, out result);
            }
            else
            {
                return acedGetSymx64(args, out result);
            }
        }

        // Internal Declares
        private const string REGISTRY_PUBLICFOLD = "PublicAeFolder";
        /// <summary>
        /// Manifest resource names of the fixed icons for non-drawing symbols; OnGetDwgIconPath
        /// picks one by symbol type.
        /// </summary>
        private const string TWOPOLEIMAGE    = "Autodesk.Electrical.AceCatalogBrowser.Resources.Images.catalog2PoleIns.jpg";
        private const string THREEPOLEIMAGE  = "Autodesk.Electrical.AceCatalogBrowser.Resources.Images.catalog3PoleIns.jpg";
        private const string PLCIMAGE        = "Autodesk.Electrical.AceCatalogBrowser.Resources.Images.catalogPLCIns.jpg";
        private const string CUSTOMIMAGE     = "Autodesk.Electrical.AceCatalogBrowser.Resources.Images.catalogCustomIns.jpg";
        /// <summary>
        /// Misc catalog mode seen on the previous GetCatalogGridEnv call. It starts at 0, so a
        /// first read of any nonzero mode counts as a change.
        /// </summary>
        private int prevMiscModeState = 0;

        /// <summary>
        /// Command names watched by OnDocumentLockModeChanged to detect the end of an insertion,
        /// matched through Util.ByCommandName.
        /// </summary>
        private static List<string> m_symbolInsertionCmds = new List<string> { "(C:WD_INSCAT_MAIN_WRAPPER" };
        /// <summary>
        /// The numeric value is sent to Lisp as the SCALE argument; Default is sent as nil instead
        /// of 0.
        /// </summary>
        protected enum SymbolScale { Default = 0, Global = 1, Drawing = 2 };
        private static readonly string TempFileNameString = "temp.tmp";
        /// <summary>
        /// Icon menu commands queued by execIconMenuCommand; OnDocCmdEnded matches either name to
        /// resume a browse insert.
        /// </summary>
        private const string ICON_MENU_CMD_NAME = "AECATALOGICONMENU";
        private const string EMX_ICON_MENU_CMD_NAME = "AEEMXCATALOGICONMENU";

        /// <summary>
        /// Hand-off state for the asynchronous icon-menu browse: written by OnBrowseInsertSymbol
        /// and BrowseInsertSymbol, then read and cleared by OnDocCmdEnded.
        /// </summary>
        private SymbolData m_iconMenuSymbolData;
        private BrowseCmdData m_browseCmdData;
        private RowInfo m_browseRowInfo;

        /// <summary>
        /// Single-letter orientation prefixes compared with a Lisp global in BrowseSymbolInfo to
        /// swap a block name's leading letter.
        /// </summary>
        private const string HORIZONTAL_SYMBOL_PREFIX = "H";
        private const string VERTICAL_SYMBOL_PREFIX = "V";

        #region Constructors

        /// <summary>
        /// Performs no setup: no project settings are applied and OnChangeDatabase is not
        /// subscribed.
        /// </summary>
        public CatalogControl()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="parent">The parent CatalogControlHost</param>
        public CatalogControl(ICatalogControlHost parent, Mode modeType = Mode.Default)
            : base(parent, modeType)
        {
            // If base initialisation failed, project settings and the database-change subscription
            // are both skipped.
            if (!GetInitializationStatus())
            {
                return;
            }

            // Project settings are applied when there is no host, or when the host reports a valid
            // database initialisation.
            if (parent == null || !parent.DbInitInvalid)
            {
                ApplyActiveProjectSettings();
            }

            CatalogGrid cg = GetCatalogGridCtrl();
            // Keeps the Lisp catalog globals in step whenever the grid switches databases.
            cg.OnChangeDatabase += OnChangeDatabase;
        }

        #endregion



        #region Override methods

        /// <summary>
        /// On Help 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void OnHelp(object sender, EventArgs e)
        {
            // Each help override opens the same help file at a different topic.
            Acad.InvokeHelp(AceCmn.ACE_HELPFILENAME, "CatalogBrowserDialog");
        }

        protected override void OnEditHelp(object sender, EventArgs e)
        {
            Acad.InvokeHelp(AceCmn.ACE_HELPFILENAME, "CatalogBrowserEditModeDialog");
        }

        protected override void OnOptionsHelp(object sender, EventArgs e)
        {
            Acad.InvokeHelp(AceCmn.ACE_HELPFILENAME, "ConfigureDatabaseDialog");
        }

        protected override void OnGlobalSearchHelp(object sender, EventArgs e)
        {
            Acad.InvokeHelp(AceCmn.ACE_HELPFILENAME, "CatalogGlobalSearchDialog");
        }


        protected override void GetCatalogGridEnv(CatalogGridEnv cgEnv)
        {
            // A null environment is ignored before any base setup runs.
            if (cgEnv == null)
            {
                return;
            }

            base.GetCatalogGridEnv(cgEnv);

            string libPath = "";
            // LibraryFiles holds all library paths as one string, which Util.ParseLibPaths splits
            // below.
            ProjectUtil.GetProjectSetting(ProjectUtil.ProjectSetting.LibraryFiles, ref libPath);
            int altDbInUse = 0;
            string altDb = "";
            ProjectUtil.GetProjectSetting(ProjectUtil.ProjectSetting.AlternateDB, ref altDbInUse);
            // The alternate database path is read only when the AlternateDB flag equals 1;
            // otherwise SecondaryDbFullPath is set to an empty string.
            if (altDbInUse == 1)
            {
                ProjectUtil.GetProjectSetting(ProjectUtil.ProjectSetting.AlternateDBPath, ref altDb);
            }
            // get Misc_Cat_Mode
            int miscCatMode = 0;
            ProjectUtil.GetProjectSetting(ProjectUtil.ProjectSetting.MiscCatMode, ref miscCatMode);
            // Compares against the mode stored on the previous call. For example, 0 then 2 sets
            // MiscCatChanged, while 2 then 2 leaves the flag as the caller set it.
            if (prevMiscModeState.CompareTo(miscCatMode) != 0)
            {
                cgEnv.MiscCatChanged = true;
            }
            prevMiscModeState = miscCatMode;

            // Primary and footprint paths come from Lisp. The remaining settings are fixed for
            // this host: 2D symbols shown, non-Inventor mode and all files searched.
            cgEnv.PrimaryDbFullPath = LispUtil.getCatalogFile();
            cgEnv.SecondaryDbFullPath = altDb;
            cgEnv.MiscCatPreference = (CatalogGridEnv.MiscCatMode)miscCatMode;
            cgEnv.LibraryFullPaths = Util.ParseLibPaths(libPath);
            cgEnv.IsInventorMode = false;
            cgEnv.IsDisplay2DSymbols = true;
            cgEnv.DwgFileSearchMode = CatalogGridEnv.FileSearchMode.AllFiles;
            cgEnv.TemplateDbFullPath = GetTemplateDbFullPath();
            cgEnv.FootprintDbFullPath = LispUtil.getFootprintFile();
        }

        /// <summary>
        /// On Insert Symbol 
        /// </summary>
        /// <param name="button">Button for which Click is registered</param>
        protected override void OnInsertSymbol(SymbolData button, RowInfo catalogItemInfo)
        {
            // Direct inserts use Drawing scale, whereas the icon-menu path in OnDocCmdEnded uses
            // Global.
            RaiseInsertEvent();

            Util.sendCatalogContentWaypoint(catalogItemInfo.CatalogNum, catalogItemInfo.Mfg);

            insertSymbol(button, catalogItemInfo, SymbolScale.Drawing);
        }

        protected override void OnBrowseInsertSymbol(BrowseCmdData data, RowInfo catalogItemInfo)
        {
            // Refuses to start while any command is active, since the insertion itself is queued
            // onto the command line.
            if (anyCmdRunning())
            {
                TaskDialogHost.Popup(IntPtr.Zero, null, TaskDialogHost.TaskDialogType.CommandInProgress);
                return;
            }
            
            RaiseInsertEvent();
            
            //before we need to send command to set the global sym as default. 
            //This ensures that the stretch happens only when the dialog is present
            string cmd = "(wd_sym_bypass_INSUNITS) ";
            //Add an empty space to flush the command pipe. Without this the SymPickFilterFunc lisp behaves strangely under AutoCAD Electrical
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            // Queued ahead of the insert so it runs first; BrowseInsertSymbol later queues the
            // matching restore call.
            doc.SendStringToExecute(cmd, true, false, false);

            // With no browse data, the icon menu runs as a command and the work continues in
            // OnDocCmdEnded, so the row is parked in the fields for that handler.
            if (data == null)
            {
                m_browseCmdData = data;
                m_browseRowInfo = catalogItemInfo;

                Util.sendCatalogContentWaypoint(catalogItemInfo.CatalogNum, catalogItemInfo.Mfg);
                execIconMenuCommand();
            }
            else
            {
                // With browse data, the icon menu is run synchronously through BrowseSymbolInfo; a
                // cancelled pick returns null and ends here.
                SymbolData browsedSymData = BrowseSymbolInfo();
                if (browsedSymData == null)
                {
                    return;
                }
                insertSymbol(browsedSymData, catalogItemInfo, SymbolScale.Drawing, true, data);
            }
        }
        
        protected override void OnGetDwgIconPath(ref object icoPath, SymbolData symbol)
        {
            // Non-drawing symbols get a fixed embedded image chosen by type. Drawing symbols get a
            // cached JPEG path, which is regenerated when it is missing or older than the drawing.
            if (symbol.Type != SymbolData.SymbolType.DwgSymbol)
            {
                string imgResPath = string.Empty;
                switch (symbol.Type)
                {
                    case SymbolData.SymbolType.TwoPoleCmdSymbol:
                        {
                            imgResPath = TWOPOLEIMAGE;
                            break;
                        }
                    case SymbolData.SymbolType.ThreePoleCmdSymbol:
                        {
                            imgResPath = THREEPOLEIMAGE;
                            break;
                        }
                    case SymbolData.SymbolType.PLCCmdSymbol:
                        {
                            imgResPath = PLCIMAGE;
                            break;
                        }
                    default:
                        {
                            imgResPath = CUSTOMIMAGE;
                            break;
                        }
                }

                // Get the image stream from the embedded resources
                Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(imgResPath);
                // OnLoad caching makes EndInit read the whole stream, so closing it right after
                // EndInit leaves the bitmap usable.
                BitmapImage bmpImage = new BitmapImage();
                bmpImage.BeginInit();
                // The stream is closed right after EndInit. CacheOption.OnLoad makes
                // BitmapImage read the stream fully during EndInit.
                bmpImage.CacheOption = BitmapCacheOption.OnLoad;
                bmpImage.StreamSource = stream;
                bmpImage.EndInit();
                stream.Close();
                icoPath = bmpImage;
            } else
            {
                if (string.IsNullOrEmpty(symbol.ImagePath))
                {
                    return;
                }
                FileInfo fileInfo = new FileInfo(symbol.ImagePath);
                FileInfo cacheFileInfo = null;
                if (fileInfo.Exists)
                {
                    // Lookup order for a drawing X.dwg in folder D: first D\Images\X.jpg, then
                    // X.jpg in the public image folder kept for D.
                    cacheFileInfo = new FileInfo(fileInfo.DirectoryName + "\\Images\\" + Path.GetFileNameWithoutExtension(fileInfo.Name) + ".jpg");
                    if (cacheFileInfo.Exists)
                    {
                        icoPath = cacheFileInfo.FullName;
                    } else
                    {
                        cacheFileInfo = new FileInfo(getPublicImageFolder(symbol.ImagePath) + Path.GetFileNameWithoutExtension(fileInfo.Name) + ".jpg");
                        if (cacheFileInfo.Exists)
                        {
                            icoPath = cacheFileInfo.FullName;
                        }
                    }

                }
                
                // cacheFileInfo is set whenever the drawing exists, even if neither JPEG exists. A
                // missing file reports an early default write time, so it counts as stale too, and
                // a stale cache blanks icoPath so the preview is rebuilt below.
                if (cacheFileInfo != null)
                {
                    DateTime cacheDt = cacheFileInfo.LastWriteTime;
                    DateTime dwgDt = fileInfo.LastWriteTime;
                    if (dwgDt > cacheDt)
                    {
                        icoPath = string.Empty;
                    }
                }

                // Because icoPath is an object, the "as string" cast yields null for a bitmap,
                // which also counts as empty. The preview is written beside the drawing if that
                // folder is writable, else into the public folder; if neither is writable, icoPath
                // stays empty.
                if (string.IsNullOrEmpty(icoPath as string))
                {
                    if (hasWriteAccessToFolder(symbol.ImagePath))
                    {
                        FileInfo cacheImageInfo = new FileInfo(fileInfo.DirectoryName + "\\Images\\" + Path.GetFileNameWithoutExtension(fileInfo.Name) + ".jpg");
                        if (!cacheImageInfo.Directory.Exists)
                        {
                            System.IO.Directory.CreateDirectory(cacheImageInfo.DirectoryName);
                        }
                        // Renders a 44x44 JPEG on an opaque white background, the same size and
                        // colour OnGeneratePreviewImage uses.
                        PreviewUtils.SavePreviewImage(symbol.ImagePath, cacheImageInfo.FullName, new System.Drawing.Size(44, 44), ImageFormatType.Jpeg, Color.FromArgb(255, 255, 255, 255));
                        icoPath = cacheImageInfo.FullName;
                    }
                    else if (hasWriteAccessToFolder(getPublicImageFolder(symbol.ImagePath)))
                    {
                        FileInfo cacheImageInfo = new FileInfo(getPublicImageFolder(symbol.ImagePath) + Path.GetFileNameWithoutExtension(fileInfo.Name) + ".jpg");
                        PreviewUtils.SavePreviewImage(symbol.ImagePath, cacheImageInfo.FullName, new System.Drawing.Size(44, 44), ImageFormatType.Jpeg, Color.FromArgb(255, 255, 255, 255));
                        icoPath = cacheImageInfo.FullName;
                    }
                }
            }
        }

        protected override void OnAssemblyDetails(string category, RowInfo catalogItemInfo)
        {
            ResultBuffer rbList = new ResultBuffer();
            if (rbList == null)
            {
                return;
            }

            // Builds a Lisp call in which the first text item names the function. The arguments
            // follow in order: manufacturer, catalog number, the assembly code (or the assembly
            // list when the code is empty), nil, category, nil, nil.
            rbList.Add(new TypedValue((int)LispDataType.Text, "wd_bomr_do_q_bom"));
            rbList.Add(new TypedValue((int)LispDataType.Text, catalogItemInfo.Mfg));
            rbList.Add(new TypedValue((int)LispDataType.Text, catalogItemInfo.CatalogNum));
            rbList.Add(new TypedValue((int)LispDataType.Text, (string.IsNullOrEmpty(catalogItemInfo.AssemblyCode) ? catalogItemInfo.AssemblyList : catalogItemInfo.AssemblyCode)));
            rbList.Add(new TypedValue((int)LispDataType.Nil));
            rbList.Add(new TypedValue((int)LispDataType.Text, category));
            rbList.Add(new TypedValue((int)LispDataType.Nil));
            rbList.Add(new TypedValue((int)LispDataType.Nil));
            // AutoCAD runtime exceptions from the call are swallowed; other exception types still
            // propagate to the caller.
            try
            {
                Acad.Invoke(rbList);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {

            }

        }

        protected override void OnInsertFootprint(RowInfo catalogItemInfo)
        {
            System.Windows.Forms.MessageBox.Show("Insert Footprint: Feature will work when Lisp API work is completed");
        }

        protected override void OnGeneratePreviewImage(ref object imageSource, string imageFile)
        {
            // Returns an in-memory 44x44 bitmap source on white, without writing any cache file.
            imageSource = PreviewUtils.GetPreviewBitmapSource(imageFile, new System.Drawing.Size(44, 44), Color.FromArgb(255, 255, 255, 255));
        }

        #endregion

        #region themeInfo

        public override bool IsThemed { get { return true; } }

        #endregion


        #region Event Handlers

        /// <summary>
        /// Triggered when a command has ended
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e">Command event args</param>
        public void OnDocCmdEnded(object sender, CommandEventArgs e)
        {
            // Fires for every ended command while subscribed. Only the two icon menu names act,
            // and the handler then unsubscribes itself, so it runs once per browse.
            if (e.GlobalCommandName.CompareTo(ICON_MENU_CMD_NAME) == 0 || e.GlobalCommandName.CompareTo(EMX_ICON_MENU_CMD_NAME) == 0)
            {
                Document doc = Acad.DocumentManager.MdiActiveDocument;
                doc.CommandEnded -= OnDocCmdEnded;

                // Copies the hand-off fields into locals before insertSymbol runs.
                SymbolData iconMenuData = m_iconMenuSymbolData;
                BrowseCmdData nextData = m_browseCmdData;
                RowInfo catalogRowInfo = m_browseRowInfo;
                // On cancel the method returns before the clearing at the end runs.
                if (iconMenuData == null)
                {
                    //iconMenuData will be null, indicating the user clicked cancel.
                    RaiseBrowseSymbolCancelEvent();
                    return;
                }

                // Global scale here, unlike the Drawing scale used by direct inserts.
                insertSymbol(iconMenuData, catalogRowInfo, SymbolScale.Global, true, nextData);

                m_iconMenuSymbolData = null;
                m_browseCmdData = null;
                m_browseRowInfo = null;
            }
        }

        #endregion Event Handlers

        #region Internal methods
     
        private void insertSymbol(SymbolData symData, RowInfo catalogItemInfo, SymbolScale scale, bool browse = false, BrowseCmdData browsedData = null)
        {
            // Checked again here because OnInsertSymbol and OnDocCmdEnded reach this method
            // without the check made in OnBrowseInsertSymbol.
            if (anyCmdRunning())
            {
                TaskDialogHost.Popup(IntPtr.Zero, null, TaskDialogHost.TaskDialogType.CommandInProgress);
                return;
            }
            
            if (catalogItemInfo == null || symData == null) return;

            // Command symbols go through SendLegacyInsertionCommand; block symbols get a resolved
            // file path and go through the S-type insert call.
            if (symData.IsCommand)
            {
                if (string.IsNullOrEmpty(symData.Command)) return;

                if (browse)
                {
                    DataView oldDataGridContext = GetCatalogGridCtrl().GetOldDataGridContext();
                    // Associate receives false for a command symbol and true in the block branch;
                    // a false result aborts the insert.
                    if (!AssociateSymbolHost.Associate(catalogItemInfo, symData, browsedData, oldDataGridContext, false))
                    {
                        return;
                    }
                }

                SendLegacyInsertionCommand(symData, catalogItemInfo, scale);
            }
            else
            {
                if (browse)
                {
                    // Resolves the block to the first library folder holding the .dwg file. For
                    // example, block ABC with folders A then B becomes A\ABC.dwg if that file
                    // exists, else B\ABC.dwg; if no folder has it, BlockName keeps its original
                    // value.
                    ICollection<string> libPaths = CatalogGridViewModel.GetInstance(true).CatalogEnvironment.LibraryFullPaths;
                    string fileName = symData.BlockName.EndsWith(".dwg") ? symData.BlockName : symData.BlockName + ".dwg";
                    foreach (string libDir in libPaths)
                    {
                        string filePath = System.IO.Path.Combine(libDir, fileName);
                        if (System.IO.File.Exists(filePath))
                        {
                            // Append the directory path for the block name
                            // replace "\" with AutoCAD reserved "\\" instead.
                            filePath = filePath.Replace("\\", "\\\\");
                            symData.BlockName = filePath;
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(symData.BlockName)) return;

                    //Before we send this to the lisp, we convert the blockname back to single backslash
                    symData.BlockName = symData.BlockName.Replace("\\\\", "\\");

                    DataView oldDataGridContext = GetCatalogGridCtrl().GetOldDataGridContext();
                    if (!AssociateSymbolHost.Associate(catalogItemInfo, symData, browsedData, oldDataGridContext, true))
                    {
                        return;
                    }
                }

                // Positional CHOICES list for SendInsertSymbolCommand: description, block, two
                // fixed letters, catalog number, manufacturer, assembly code, text value, then a
                // null that becomes nil.
                Collection<string> insertSymList = new Collection<string>();
                insertSymList.Add(catalogItemInfo.Desc);
                insertSymList.Add(symData.BlockName);
                insertSymList.Add("S");
                insertSymList.Add("N");
                insertSymList.Add(catalogItemInfo.CatalogNum);
                insertSymList.Add(catalogItemInfo.Mfg);
                insertSymList.Add(catalogItemInfo.AssemblyCode);
                insertSymList.Add(catalogItemInfo.TextVal);
                insertSymList.Add(null);

                // Sends symbol type S with the first dialog off and the edit dialog on.
                SendInsertSymbolCommand("S", false, true, scale, insertSymList, symData, catalogItemInfo);
            }
        }

        private void OnBeginSymbolInsertionCommand(RowInfo catalogItemInfo)
        {
            // Exposes the row being inserted to the association host while the command runs; it is
            // cleared once the insertion command is seen in OnDocumentLockModeChanged.
            AssociateSymbolAceHost.ActiveCommandCatalogInfo = catalogItemInfo;
            Acad.DocumentManager.DocumentLockModeChanged += OnDocumentLockModeChanged;
        }

        private void OnDocumentLockModeChanged(object sender, DocumentLockModeChangedEventArgs e)
        {
            // Lock mode changes for every command; only a watched insertion command name finishes
            // the cycle and unsubscribes.
            if (m_symbolInsertionCmds.FindIndex(Util.ByCommandName(e.GlobalCommandName)) != -1)
            {
                RaiseInsertionCompleteEvent();
                Acad.DocumentManager.DocumentLockModeChanged -= OnDocumentLockModeChanged;
                AssociateSymbolAceHost.ActiveCommandCatalogInfo = null;
                
                // isSymCommandSupported reads the result global left behind by the wrapper
                // command.
                if (! isSymCommandSupported())
                {
                    TaskDialogHost.Popup(IntPtr.Zero, null, TaskDialogHost.TaskDialogType.CommandNotSupported);
                }
            }
        }

        public void BrowseInsertSymbol()
        {
            // Runs the icon menu synchronously, then queues the restore call and subscribes
            // OnDocCmdEnded, which picks up m_iconMenuSymbolData when the icon menu command ends.
            m_iconMenuSymbolData = BrowseSymbolInfo();
            //Restore the sym unit back to what the user had set.
            string cmd = "(wd_sym_restore_INSUNITS) ";
            //Add an empty space to flush the command pipe. Without this the SymPickFilterFunc lisp behaves strangely under AutoCAD Electrical
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute(cmd, true, false, false);
            doc.CommandEnded += OnDocCmdEnded;
        }

        /// <summary>
        /// Edit Settings 
        /// </summary>
        /// <param name="initDbInvalid"></param>
        public void EditSettings(bool initDbInvalid)
        {
            CatalogGrid cg = GetCatalogGridCtrl();
            cg.IsInitDbInvalid = initDbInvalid;
            cg.EditSettings(cg, null);
        }

        /// <summary>
        /// Pass-through to the grid's command-line settings editor; returns the grid's success
        /// flag.
        /// </summary>
        public bool EditSettingsCommandLine(string dbMode, string svrConnString, string catDbName, string footprintDbName)
        {
            CatalogGrid cg = GetCatalogGridCtrl();
            return cg.EditSettingsCommandLine(dbMode, svrConnString, catDbName, footprintDbName);
        }

        public bool IsDbSettingsChanged()
        {
            CatalogGrid cg = GetCatalogGridCtrl();
            return cg.IsDbSettingChanged();
        }

        #endregion Internal methods

        #region Lisp ready methods

        /// <summary>
        /// Prepare a command to send a pick event to AEC Lisp 
        /// </summary>
        /// <param name="symbolType"></param>
        /// <param name="showDlg"></param>
        /// <param name="showEditDlg"></param>
        /// <param name="insertSymList"></param>
        protected virtual void SendInsertSymbolCommand(string symbolType, bool showDlg, bool showEditDlg, SymbolScale scale, System.Collections.ObjectModel.Collection<string> insertSymList, SymbolData symData, RowInfo catalogItemInfo)
        {
            // The list written to the Lisp global holds "1", the type, SHOW-DLG, SHOW-EDIT-DLG,
            // SCALE and an unused nil. A CHOICES sublist and the prepopulated component fields
            // follow.
            ResultBuffer callBuf = new ResultBuffer();
            callBuf.Add(new TypedValue((int)LispDataType.ListBegin));
            callBuf.Add(new TypedValue((int)LispDataType.Text, "1"));

            // MAIN - Type of symbol to run
            callBuf.Add(new TypedValue((int)LispDataType.Text, symbolType ?? ""));

            // SHOW-DLG - 1 or nil
            if (showDlg)
            {
                callBuf.Add(new TypedValue((int)LispDataType.Text, "1")); 
            }
            else
            {
                callBuf.Add(new TypedValue((int)LispDataType.Nil));
            }

            // SHOW-EDIT-DLG - nil or 1
            if (showEditDlg)
            {
                callBuf.Add(new TypedValue((int)LispDataType.Text, "1"));
            }
            else
            {
                callBuf.Add(new TypedValue((int)LispDataType.Nil));
            }

            // SCALE - set the scale to nil or use the global sym. 
            if (scale == SymbolScale.Default)
            {
                // Default sends nil; Global and Drawing send their enum values 1 and 2 as 16-bit
                // integers.
                callBuf.Add(new TypedValue((int)LispDataType.Nil));
            }
            else
            {
                // NOTE: Use the global's value on lisp side, since
                // the IconMenu might've changed it from what we see
                // on the catalog side when the insert is done.
                callBuf.Add(new TypedValue((int)LispDataType.Int16, (int)scale));
            }

            // AUTO-INSERT - NO Longer used.
            callBuf.Add(new TypedValue((int)LispDataType.Nil));

            // CHOICES   
            callBuf.Add(new TypedValue((int)LispDataType.ListBegin));
            // Each null entry becomes nil and each string becomes a text item.
            foreach (string s in insertSymList)
            {
                prepareCommandParam(ref callBuf, s);
            }
            callBuf.Add(new TypedValue((int)LispDataType.ListEnd));         

            // Ensure the db we are sharing is open on the lisp side else an error "Circular reference error flagged" 
            // may be encountered while running LspApp.dll command
            if (!TestCatalogDbConnection())
            {
                // The list is dropped before the global is written, so a failed connection queues
                // no command.
                return;
            }

            preparePrepopulatedData(symData, catalogItemInfo, ref callBuf);

            // end the list
            callBuf.Add(new TypedValue((int)LispDataType.ListEnd));

            // The global is written before the command string is queued, so it already holds these
            // parameters when the command runs.
            acedPutSym("GBL_inscat_main_wrapper_params", callBuf.UnmanagedObject);

            string cmdLine = "wd_inscat_main_wrapper ";

            // Send the final string and post (true, false, false) to the AutoCAD command line
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute(cmdLine, true, false, false);

            // Subscribes for completion only after the command has been queued.
            OnBeginSymbolInsertionCommand(catalogItemInfo);
        }

        protected void preparePrepopulatedData(SymbolData symData, RowInfo catalogItemInfo, ref ResultBuffer callBuf)
        {
            // Nothing is appended when either input is null, so the caller's list is closed
            // without component fields.
            if (symData == null || catalogItemInfo == null)
            {
                return;
            }

            CatLkupData catData = null;
            string textVal = catalogItemInfo.TextVal;

            // In EMX mode, the catalog data supplies the text value when the row has none, and
            // later supplies the installation, location and description fields.
            if (ModeType == Mode.EMX)
            {
                catData = GetCatalogData();
                if (catData != null && String.IsNullOrEmpty(textVal))
                {
                    textVal = catData.TextVal;
                }
            }

            // Is this a schematic command?
            string symTypeCat = string.Empty;
            // When the block name does not contain the family name, ignoring case, the category is
            // H plus the family. For example, block X with family PB gives HPB, while block HPB1
            // with family PB gives an empty category.
            if (!symData.BlockName.ToUpperInvariant().Contains(catalogItemInfo.FamilyName.ToUpperInvariant()))
            {
                symTypeCat = "H" + catalogItemInfo.FamilyName.ToUpperInvariant();
            }

            EditComponentData data = new EditComponentData();
            data.CatalogNumber = catalogItemInfo.CatalogNum;
            data.Manufacturer = catalogItemInfo.Mfg;
            data.AssemblyCode = catalogItemInfo.AssemblyCode;
            data.TextValue = textVal;
            data.Category = symTypeCat;
            data.WebLink = catalogItemInfo.Weblink;
            // The pin list comes from a separate Lisp lookup; see getPinListInfo.
            data.PinList = getPinListInfo(catalogItemInfo.Mfg, catalogItemInfo.CatalogNum, catalogItemInfo.AssemblyCode);
            //Send the data from the additional NotePad as well.
            if (catData != null)
            {
                data.Installation = catData.Installation;
                data.Location = catData.Location;
                data.Description1 = catData.Description1;
                data.Description2 = catData.Description2;
                data.Description3 = catData.Description3;
            }

            // Appends after the existing items, so it must run before the caller closes the outer
            // list.
            data.AddToResultBuffer(callBuf);
        }

        private void prepareCommandParam(ref ResultBuffer rb, string param)
        {
            // A null entry maps to nil, so Lisp sees a missing value rather than empty text.
            if (param == null)
            {
                rb.Add(new TypedValue((int)LispDataType.Nil));
                return;
            }
            rb.Add(new TypedValue((int)LispDataType.Text, param ?? ""));

        }

        #endregion Lisp ready methods

        protected void OnChangeDatabase(bool primary, string dbFile)
        {
            ResultBuffer resbuf = new ResultBuffer();

            // The database file name is stored as a one-element list.
            resbuf.Add(new TypedValue((int)LispDataType.ListBegin, -1));
            resbuf.Add(new TypedValue((int)LispDataType.Text, dbFile));
            resbuf.Add(new TypedValue((int)LispDataType.ListEnd, -1));

            acedPutSym("GBL_wd_last_get_cat_lukup_fnam", resbuf.UnmanagedObject);

            resbuf = new ResultBuffer();
            // nil marks the primary database and T the alternate.
            if (primary)
            {
                // set to nil
                resbuf.Add(new TypedValue((int)LispDataType.Nil, -1));
            }
            else
            {
                // set to t
                resbuf.Add(new TypedValue((int)LispDataType.T_atom, -1));
            }
            acedPutSym("GBL_wd_use_alt_catmdb", resbuf.UnmanagedObject);
        }

        public void BrowseSelectSymbol()
        {
            // Runs the icon menu and stores the chosen symbol name in the grid row without
            // inserting; a cancelled pick passes null. The pick is also left in
            // m_iconMenuSymbolData.
            m_iconMenuSymbolData = BrowseSymbolInfo();
            string senderSymbolToSave = null;
            if (null != m_iconMenuSymbolData)
            {
                senderSymbolToSave = m_iconMenuSymbolData.FormatSymbolName(null);
            }
            GetCatalogGridCtrl().Update2DSymRowData(senderSymbolToSave);
        }

        private void execIconMenuCommand()
        {
            string cmd = string.Empty;
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            // The trailing space ends the command name on the command line the way Enter would.
            if (ModeType == Mode.EMX)
            {
                cmd = EMX_ICON_MENU_CMD_NAME + " ";
            } else
            {
                cmd = ICON_MENU_CMD_NAME + " ";
            }
            doc.SendStringToExecute(cmd, true, false, false);
        }

        protected bool TestCatalogDbConnection()
        {
            CatalogGridViewModel cgvModel = CatalogGridViewModel.GetInstance(true);
            AceDataAccessException dae;

            // The connection error popup appears only when an exception object came back; either
            // way the method returns false.
            if (!cgvModel.ConnectToCatalogStore(out dae))
            {
                if (dae != null)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(dae, null, AceDbType.AceDbCatalog);
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the first text item in the Lisp variable. It returns empty when the read fails,
        /// when no text item exists, or when anything throws.
        /// </summary>
        private static string GetLispGlobal(string varName)
        {
            bool isFaulted = false;
            string returnVal = string.Empty;

            try
            {
                IntPtr symValuePtr = IntPtr.Zero;

                int errorResult = acedGetSym(varName, out symValuePtr);
                if (errorResult == (int)LispReturnCode.Success && symValuePtr != IntPtr.Zero)
                {
                    // Passing true gives the managed wrapper ownership of the unmanaged buffer
                    // returned by acedGetSym.
                    ResultBuffer symbolValue = ResultBuffer.Create(symValuePtr, true);
                    ResultBufferEnumerator rbe = symbolValue.GetEnumerator();
                    while (rbe.MoveNext())
                    {
                        if (rbe.Current.TypeCode == (int)LispDataType.Text)
                        {
                            returnVal = rbe.Current.Value.ToString();
                            break;
                        }
                    }
                }
            }
            catch (System.Exception)
            {
                isFaulted = true;
            }
            finally
            {
                if (isFaulted == true)
                {
                    // nulling TB # so comparison revision fails and is not checked
                    returnVal = string.Empty;
                }
            }

            return returnVal;
        }

        /// <summary>
        /// Reads the first item of the wrapper's result global, where text "1" means unsupported.
        /// An exception also yields false, while an unset variable leaves symValue empty and yields
        /// true.
        /// </summary>
        private bool isSymCommandSupported()
        {
            string symValue = string.Empty;

            try
            {
                IntPtr symValuePtr = IntPtr.Zero;

                int errorResult = acedGetSym("GBL_main_wrapper_ret", out symValuePtr);
                if (errorResult == (int)LispReturnCode.Success && symValuePtr != IntPtr.Zero)
                {
                    ResultBuffer symbolValue = ResultBuffer.Create(symValuePtr, true);
                    ResultBufferEnumerator rbe = symbolValue.GetEnumerator();
                    rbe.MoveNext();
                    symValue = rbe.Current.Value.ToString();
                }
            }
            catch (System.Exception)
            {
                return false;
            }

            if (symValue == "1")
            {
                return false;
            }

            return true;
        }

        private bool anyCmdRunning()
        {
            // CMDNAMES lists the active commands, so any non-empty value counts as a command
            // running.
            string cmdNames = (string)Acad.GetSystemVariable("CMDNAMES");
            if (string.IsNullOrEmpty(cmdNames))
            {
                return false;
            }

            return true;
        }


        private bool hasWriteAccessToFolder(string folderPath)
        {
            // Takes the directory of the given path. A file path yields its folder, and a folder
            // path ending in a backslash yields that folder itself.
            var dir = Path.GetDirectoryName(folderPath);
            if (System.IO.Directory.Exists(dir))
            {
                try
                {
                    // Probes by creating a randomly named file that is deleted on close; any
                    // exception means no write access.
                    using (File.Create(Path.Combine(dir, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose)) { }
                    return true;
                }
                catch { }
            }
            return false;
        }

        private string getPublicImageFolder(string imageFile)
        {
            // Each symbol folder gets its own subfolder under the public Images folder, named by
            // the hex MD5 of the folder path and created on first use.
            string dwsPath = Path.GetDirectoryName(imageFile);
            string hash = calculateHash(dwsPath);
            string path = getPublicFolder() + "Images\\" + hash + "\\";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            return path;
        }

        private string calculateHash(string input)
        {
            MD5 md5Hash = MD5.Create();
            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.ASCII.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();
            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // Two lowercase hex digits per byte, so the 16-byte digest becomes a 32-character
                // name.
                sBuilder.Append(data[i].ToString("x2"));
            }
            return sBuilder.ToString();
        }

        private string getPublicFolder()
        {
            string publicFolder = string.Empty;
            RegistryKey localKey = Registry.LocalMachine;
            string userRootKey = HostApplicationServices.Current.MachineRegistryProductRootKey;
            userRootKey = userRootKey.Substring(0, userRootKey.LastIndexOf(':'));

            if (localKey == null)
            {
                return "";
            }

            try
            {
                RegistryKey userKey = null;
                if ((userKey = localKey.OpenSubKey(userRootKey, false)) != null)
                {
                    // The value is read from the product root key under HKLM, opened read-only;
                    // any registry error leaves the result empty.
                    object folderValue = userKey.GetValue(REGISTRY_PUBLICFOLD);
                    if(folderValue != null)
                    {
                        publicFolder = folderValue.ToString();
                        userKey.Close();
                    }
                    
                }
            }
            catch (System.Exception)
            {

            }
            localKey.Close();
            return publicFolder;
        }

        private Collection<string> getPinListInfo(string mfg, string catalogNum, string assemblyCode)
        {
            // Parses the printed form of the Lisp result: parentheses act as separators, and only
            // items that begin with the Text type code and a comma are kept.
            char[] delimiterChars = { '(',')' };
            string textItemPrefix = ((int)LispDataType.Text).ToString() + ",";

            Collection<string> result = new Collection<string>();

            ResultBuffer colLisp = new ResultBuffer();
            colLisp.Add(new TypedValue((int)LispDataType.Text, "wd_pins_luk4_pinlist"));
            colLisp.Add(new TypedValue((int)LispDataType.Text, mfg ?? ""));   // mfg
            colLisp.Add(new TypedValue((int)LispDataType.Text, catalogNum ?? "")); // catalog 
            colLisp.Add(new TypedValue((int)LispDataType.Text, assemblyCode ?? "")); // assembly code

            // The Lisp call's printed result is parsed as text; a null or empty result returns an
            // empty collection.
            string pinList = Acad.Invoke(colLisp)?.ToString();
            if (string.IsNullOrEmpty(pinList))
            {
                return result;
            }

            // is not nil
            if (!pinList.Contains(((int)LispDataType.Nil).ToString()))
            {
                pinList = pinList.Trim(delimiterChars);
                string[] lines = pinList.Split(delimiterChars);
                if (lines != null && lines.Length > 0)
                {
                    for (int ctr = 0; ctr < lines.Length; ctr++)
                    {
                        string line = lines[ctr];
                        line = line.Trim();
                        if (!string.IsNullOrEmpty(line) && line.StartsWith(textItemPrefix))
                        {
                            line = line.Substring(textItemPrefix.Length);
                            line = line.Trim();
                            result.Add(line);
                        }
                    }
                }
            }
            return result;
        }

        private static string GetTemplateDbFullPath()
        {
            // Builds the template path from the host executable's folder and the current language
            // code.
            string lang = AceMgdUtils.General.GetCurrentLanguage();
            string fullFilePath = Process.GetCurrentProcess().MainModule.FileName;
            int idx = fullFilePath.LastIndexOf('\\');
            string basePath = fullFilePath.Substring(0, idx + 1);
            // {ACEINSTALL}\Acade\<ln>\DB\default_cat.mdb.
            return basePath + "Acade\\" + lang + "\\DB\\default_cat.mdb";
        }

        #region CATALOG SPECIFIC CODE

        protected virtual SymbolData BrowseSymbolInfo()
        {
            ResultBuffer rb = new ResultBuffer();

            // Calling the icon menu function returns the pick: one text item for a block symbol,
            // two text items for a command symbol.
            rb.Add(new TypedValue((int)LispDataType.Text, "c:AEICONMENU"));
            
            // run the dialog to select the symbol
            ResultBuffer result = Acad.Invoke(rb);

            SymbolData symData = null;

            TypedValue[] results = result == null ? new TypedValue[0] : result.AsArray();

            if (results.Length >= 1 && results[0].TypeCode == (int)LispDataType.Text)
            {
                string blockName = (string)results[0].Value;

                if (results.Length >= 2 && results[1].TypeCode == (int)LispDataType.Text)
                {
                    // this is a command symbol i.e. ( "wd_sym_2p_avergeloop" "symbol_type" )
                    symData = new SymbolData(blockName, (string)results[1].Value);
                }
                else
                {
                    // When the global and the block's first letter disagree, the first letter is
                    // swapped. For example, global H with block VPB1 gives HPB1; any other global
                    // value leaves the name unchanged.
                    string symbolHorV = GetLispGlobal("GBL_wd_symdef");

                    if (symbolHorV.Equals(HORIZONTAL_SYMBOL_PREFIX) && blockName.ToUpper().StartsWith(VERTICAL_SYMBOL_PREFIX))
                    {
                        blockName = HORIZONTAL_SYMBOL_PREFIX + blockName.Substring(1, blockName.Length - 1);
                    }
                    else if (symbolHorV.Equals(VERTICAL_SYMBOL_PREFIX) && blockName.ToUpper().StartsWith(HORIZONTAL_SYMBOL_PREFIX))
                    {
                        blockName = VERTICAL_SYMBOL_PREFIX + blockName.Substring(1, blockName.Length - 1);
                    }

                    // this is a regular symbol ( "name_of_icon" ) or ( "ac_p_ddc-simple" nil ). 
                    // nil is added if emx+ is running on catalog mode.
                    symData = new SymbolData(blockName, null);
                }
            }

            // release lisp r.b memory
            result.Dispose();
            return symData;
        }

        private void SendLegacyInsertionCommand(SymbolData symData, RowInfo catalogItemInfo, SymbolScale scale)
        {
            // The TRMS family gets one block name, and every other family gets the other.
            string blockname = catalogItemInfo.FamilyName == "TRMS" ? "FPT" : "FP";
            string mfg = GetLispGlobal("GBL_WD_M");

            System.Collections.ObjectModel.Collection<string> insertSymList = new System.Collections.ObjectModel.Collection<string>();

            // Backslashes in the command are doubled before it is sent to Lisp.
            insertSymList.Add(symData.Command.Replace("\\", "\\\\") ?? "");   // Command
            insertSymList.Add(symData.Flag ?? "");  // Flag

            ResultBuffer rb = new ResultBuffer();
            // The list holds "2", the block name, a sublist of command and flag, SCALE, the
            // manufacturer from a Lisp global rather than the row, the text value, the web link,
            // then the prepopulated fields.
            rb.Add(new TypedValue((int)LispDataType.ListBegin));
            rb.Add(new TypedValue((int)LispDataType.Text, "2"));        // hard coded and is required
            rb.Add(new TypedValue((int)LispDataType.Text, blockname ?? ""));  // blockname
            rb.Add(new TypedValue((int)LispDataType.ListBegin));

            foreach (string s in insertSymList)
            {
                rb.Add(new TypedValue((int)LispDataType.Text, s ?? ""));
            }

            rb.Add(new TypedValue((int)LispDataType.ListEnd));

            // SCALE - set the scale to nil or use the global sym. 
            if (scale == SymbolScale.Default)
            {
                rb.Add(new TypedValue((int)LispDataType.Nil));
            }
            else
            {
                // NOTE: Use the global's value on lisp side, since
                // the IconMenu might've changed it from what we see
                // on the catalog side when the insert is done.
                rb.Add(new TypedValue((int)LispDataType.Int16, (int)scale));
            }

            rb.Add(new TypedValue((int)LispDataType.Text, mfg ?? ""));  // manufacturer
            rb.Add(new TypedValue((int)LispDataType.Text, catalogItemInfo.TextVal ?? "")); // tagref
            rb.Add(new TypedValue((int)LispDataType.Text, catalogItemInfo.Weblink ?? "")); // weblink

            // Add additional symbol details 
            preparePrepopulatedData(symData, catalogItemInfo, ref rb);

            rb.Add(new TypedValue((int)LispDataType.ListEnd));

            // As in SendInsertSymbolCommand, the global is filled before the wrapper command is
            // queued, and completion is watched only after queuing.
            acedPutSym("GBL_inscat_main_wrapper_params", rb.UnmanagedObject);

            string cmdLine = "wd_inscat_main_wrapper ";

            // Send the final string and post (true, false, false) to the AutoCAD command line
            Document doc = Acad.DocumentManager.MdiActiveDocument;
            doc.SendStringToExecute(cmdLine, true, false, false);

            OnBeginSymbolInsertionCommand(catalogItemInfo);
        }

        #endregion CATALOG SPECIFIC CODE
    }
}
