/*
 * Associates schematic symbols with catalog items on the AutoCAD Electrical side and keeps the
 * catalog store in step with those associations. The LISP function AEAssociateSymbol checks five
 * text arguments, builds a RowInfo and a SymbolData from them, and passes both to
 * AssociateSymbolHost.Associate. The overrides send symbol-name reads, writes and cache refreshes
 * to the catalog store of the CatalogGridViewModel obtained through GetInstance(true). The
 * active-command item is stored on the instance but read and written through the static Instance,
 * and SkipAssociation compares incoming items against it. ApplyActiveProjectSettingsInternal
 * builds a grid environment from project settings and, in Access mode, points the store at the
 * database file.
 */
using System;
using Exception = System.Exception;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Linq;

using Autodesk.AutoCAD;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using dbg = Autodesk.AutoCAD.DatabaseServices;
using acad = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.Windows;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Colors;

using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl;
using Autodesk.Electrical.SharedControl.Resources;
using Autodesk.Electrical.AceDataStore.Common;

using AceMgdUtils;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    class AssociateSymbolAceHost : AssociateSymbolHost
    {

        /// <summary>
        /// Positions of the five LISP arguments in the order callers pass them; the member values
        /// double as array indexes, so reordering members changes the argument order
        /// AEAssociateSymbol accepts.
        /// </summary>
        private enum ArgsIndex
        {
            Family,
            Manufacturer,
            CatalogNumber,
            AssemblyCode,
            SymbolPath,
        }
        #region Properties

        /// <summary>
        /// Reads null and drops writes whenever Instance is not an AssociateSymbolAceHost, so
        /// callers must not rely on a set value sticking in that case.
        /// </summary>
        public static RowInfo ActiveCommandCatalogInfo
        {
            get
            {
                return (Instance is AssociateSymbolAceHost) ? ((AssociateSymbolAceHost)Instance).m_activeCommandCatalogInfo : null;
            }
            set
            {
                if (Instance is AssociateSymbolAceHost)
                {
                    ((AssociateSymbolAceHost)Instance).m_activeCommandCatalogInfo = value;
                }
            }
        }

        /// <summary>
        /// Catalog item of the command currently running; SkipAssociation compares incoming items
        /// against it.
        /// </summary>
        RowInfo m_activeCommandCatalogInfo;

        #endregion

        /// <summary>
        /// Returns a null buffer (nil to LISP) when args is null, does not hold exactly five
        /// values, or holds any value that is not text; otherwise associates and returns T.
        /// </summary>
        [Autodesk.AutoCAD.Runtime.LispFunction("AEAssociateSymbol")]
        public static ResultBuffer AssociateSymbol(ResultBuffer args)
        {
            ResultBuffer res = null;
            if (args == null) return res;
            TypedValue[] tabValues = args.AsArray();
            if (tabValues == null)  return res;
            // validate args
            if (tabValues.Length == 5
                && tabValues[(int)ArgsIndex.Family].TypeCode == ((int)LispDataType.Text)
                && tabValues[(int)ArgsIndex.Manufacturer].TypeCode == ((int)LispDataType.Text)
                && tabValues[(int)ArgsIndex.CatalogNumber].TypeCode == ((int)LispDataType.Text)
                && tabValues[(int)ArgsIndex.AssemblyCode].TypeCode == ((int)LispDataType.Text)
                && tabValues[(int)ArgsIndex.SymbolPath].TypeCode == ((int)LispDataType.Text))
            {
                RowInfo itemInfo = new RowInfo();
                itemInfo.FamilyName = tabValues[(int) ArgsIndex.Family].Value as string;
                itemInfo.Mfg = tabValues[(int) ArgsIndex.Manufacturer].Value as string;
                itemInfo.CatalogNum = tabValues[(int) ArgsIndex.CatalogNumber].Value as string;
                itemInfo.AssemblyCode = tabValues[(int) ArgsIndex.AssemblyCode].Value as string;
                // The SymbolData gets only the symbol path from the fifth argument; its second
                // constructor argument is passed as null.
                SymbolData symbolInfo = new SymbolData(tabValues[(int) ArgsIndex.SymbolPath].Value as string, null);

                // Associate symbol to the catalog item.
                AssociateSymbolHost.Associate(itemInfo, symbolInfo, null, null, false);
                
                
                // Return the result to the LISP caller.
                res = new ResultBuffer();
                // T means the arguments passed validation and Associate returned without throwing;
                // no other outcome of the association reaches the LISP caller.
                res.Add(new TypedValue((int)LispDataType.T_atom));
            }
           
            return res;
        }

        protected override bool IsCancel(int choice)
        {
            return choice == 2;
        }
        protected override bool IsYes(int choice)
        {
            return choice == 1001;
        }

        protected override bool IsNo(int choice)
        {
            return choice == 1002;
        }

        /// <summary>
        /// The store receives the family name plus an id built from Mfg, CatalogNum and
        /// AssemblyCode, scoped to the grid's current catalog view.
        /// </summary>
        protected override void AddSymbolNames(RowInfo catalogItemInfo, IList<string> symbolNames)
        {
           
            CatalogGridViewModel gridView = CatalogGridViewModel.GetInstance(true);
            ICatalogStore catStore = gridView.CatalogStore;
            catStore.add2dBlockNames(catalogItemInfo.FamilyName,
                new CatalogItemID(catalogItemInfo.Mfg,
                    catalogItemInfo.CatalogNum, catalogItemInfo.AssemblyCode), symbolNames, null,
                    gridView.CurCatalogView);
            
        }

        protected override OrderedDictionary GetSymbolsDict(string catName, CatalogItemID catId)
        {
            CatalogGridViewModel gridView = CatalogGridViewModel.GetInstance(true);
            ICatalogStore catStore = gridView.CatalogStore;

            OrderedDictionary symbolNamesDict = null;
            // Whatever get2dBlockNames assigns to the out parameter is returned; its boolean
            // result is not used here.
            catStore.get2dBlockNames(catName, catId, out symbolNamesDict);
            return symbolNamesDict;
        }
        protected override void ClearCachedDataView()
        {
            CatalogGridViewModel gridView = CatalogGridViewModel.GetInstance(true);
            gridView.ClearCatalogCache();
        }

        /// <summary>
        /// Writes the block name into cached symbol data for one item. A supplied view is updated
        /// first; if it wraps the store's cached table, the cache is already current, otherwise a
        /// new view over the cached table is updated too. Example: a view over some other table
        /// plus a non-null cache gives two updates, while a null view and a null cache give none.
        /// </summary>
        protected override void UpdateCachedDataView(string catName, CatalogItemID catId, string blockName, DataView viewForUpdate)
        {
            CatalogGridViewModel gridView = CatalogGridViewModel.GetInstance(true);
            ICatalogStore catStore = gridView.CatalogStore;

            bool cachedViewUpdated = false;
            DataTable dt = catStore.getCachedTable();
            if (viewForUpdate != null)
            {
                catStore.updateCachedSymbolNames(catName, catId, true, blockName, viewForUpdate);

                cachedViewUpdated = viewForUpdate.Table == dt;
            }

            // Above updates the cached view if there is an existing grid control.
            // Below updates the cached data if the no grid control
            if (dt != null && !cachedViewUpdated)
            {
                catStore.updateCachedSymbolNames(catName, catId, true, blockName, dt.AsDataView());
            }
        }

        /// <summary>
        /// symbolNames stays null and the result is false when the grid model or store is missing
        /// or the connection fails; only a successful connection reaches the store lookup, whose
        /// result is returned.
        /// </summary>
        protected override bool GetAssociatedSymbolNames(RowInfo catalogItemInfo, out OrderedDictionary symbolNames)
        {
            symbolNames = null;
            CatalogGridViewModel gridView = CatalogGridViewModel.GetInstance(true);
            if (gridView == null) return false;
            ICatalogStore catStore = gridView.CatalogStore;
            if(catStore == null)  return false;
            AceDataAccessException aceEx;
            if (gridView.ConnectToCatalogStore(out aceEx))
            {
                return catStore.get2dBlockNames(catalogItemInfo.FamilyName,
                    new CatalogItemID(catalogItemInfo.Mfg,
                        catalogItemInfo.CatalogNum, catalogItemInfo.AssemblyCode),
                        out symbolNames);

                
            }
            else
            {
                // Notify DB exception and return
                if (aceEx != null  )
                {
                    // The popup appears only when a connection exception was reported; a failed
                    // connection with no exception returns false silently.
                    CatalogGrid.DatabaseConnectionErrorPopup(aceEx, null, AceDbType.Catalog);
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// FamilyName is not compared, so two items with the same Mfg, CatalogNum and AssemblyCode
        /// under different families still match; the comparison ignores case using the current
        /// culture.
        /// </summary>
        protected override bool SkipAssociation(RowInfo catalogItemInfo)
        {
            return ((m_activeCommandCatalogInfo != null)
                && m_activeCommandCatalogInfo.Mfg.Equals(catalogItemInfo.Mfg, StringComparison.CurrentCultureIgnoreCase)
                && m_activeCommandCatalogInfo.CatalogNum.Equals(catalogItemInfo.CatalogNum, StringComparison.CurrentCultureIgnoreCase)
                && m_activeCommandCatalogInfo.AssemblyCode.Equals(catalogItemInfo.AssemblyCode, StringComparison.CurrentCultureIgnoreCase));
        }

        /// <summary>
        /// Adds the opposite orientation only when the base returns exactly one name, the symbol is
        /// not a command, and both orientations are asked for. Example: "HPB11" adds "VPB11", "vx1"
        /// adds "Hx1", and a name starting with any other letter adds nothing.
        /// </summary>
        protected override IList<string> GetSymbolNames(RowInfo catalogItemInfo, SymbolData symbolInfo, bool associateBothOrientation)
        {
            IList<string> blkNames = base.GetSymbolNames(catalogItemInfo, symbolInfo, associateBothOrientation);

            // if this is not M&T command we have to explicitly add the opposite orientation
            if (blkNames.Count == 1 && !symbolInfo.IsCommand && associateBothOrientation)
            {
                string blkName = blkNames[0];
                string additionalBlkName = null;
                switch (blkName.ToUpper()[0])
                {
                    case 'H':
                        // Only the first character is swapped; the rest of the name keeps its
                        // original case.
                        additionalBlkName = "V" + blkName.Substring(1);
                        break;
                    case 'V':
                        additionalBlkName = "H" + blkName.Substring(1);
                        break;
                    default:
                        break;
                }
                // if we get a valid block name add it to the existing list
                if (!string.IsNullOrEmpty(additionalBlkName))
                {
                    blkNames.Add(additionalBlkName);
                }
            }
           
            return blkNames;
        }

        protected override void ApplyActiveProjectSettingsInternal()
        {
            CatalogGridEnv gridEnv = GetCatalogGridEnv();
            CatalogGridViewModel catGrdMdl = CatalogGridViewModel.GetInstance(true);
            // The SQL Server connection strings are copied only in SQLServer mode, so in other
            // modes gridEnv keeps whatever values its constructor gives.
            gridEnv.DbMode = catGrdMdl.GenConfig.DbConfig.DbMode;
            if (gridEnv.DbMode == DbStoreMode.SQLServer)
            {
                gridEnv.DbConnectionString = catGrdMdl.GenConfig.DbConfig.SQLServerConfig.CatalogConnectionString;
                gridEnv.FootprintDbConnectionString = catGrdMdl.GenConfig.DbConfig.SQLServerConfig.FootprintConnectionString;
            }

            // The environment is assigned before CatalogStore is read, so the store fetched next
            // is the one used under the new settings.
            catGrdMdl.CatalogEnvironment = gridEnv;
            ICatalogStore catStore = catGrdMdl.CatalogStore;
            
            #region Setting the database Connectionstring
                // This checks the factory's DbMode, not the gridEnv.DbMode set above. The
                // connection is set only for a non-empty path to an existing file; if assigning
                // ConnectionContext throws, PrimaryDbConnString is not updated and the exception
                // is swallowed.
                if (CatalogStoreFactory.Instance.DbMode == DbStoreMode.Access)
                {
                    string path = catGrdMdl.GetDatabasePath(true);
                    if (!String.IsNullOrEmpty(path) && System.IO.File.Exists(path))
                    {
                        try
                        {
                            catStore.DbStore.ConnectionContext = path;

                            CatalogStoreFactory.Instance.PrimaryDbConnString = path;
                        }
                        catch (Exception)
                        {
                            
                            if (!catGrdMdl.IsInventorMode)
                            {
                                // Ignore exception from Inventor and Display icon mode
                                string taskDialogMessage = SharedStringResource.taskDlgAccessDbCorruptedHeader +
                                                   "അ" + SharedStringResource.taskDlgAccessDbCorruptedMessage;
                                TaskDialogHost.Popup(IntPtr.Zero, taskDialogMessage, TaskDialogHost.TaskDialogType.Error);
                            }
                        }
                    }
                }
            #endregion
        }

        /// <summary>
        /// Collects project settings into a fresh standard-mode environment with 2D symbol display
        /// and full file search; the primary catalog and footprint paths come from LispUtil and are
        /// not checked here.
        /// </summary>
        private CatalogGridEnv GetCatalogGridEnv()
        {
            
            CatalogGridEnv gridEnv = new CatalogGridEnv();
            gridEnv.ModeType = Mode.Standard;

            // Library path
            string libPaths = "";
            ProjectUtil.GetProjectSetting((int)ProjectInfoSettings.EACLIBPATH,
                ref libPaths);

            int mode = 0;
            // Stays empty unless the catalog mode read from the project is CrossRef.
            string secondaryCatFile = "";
            ProjectUtil.GetProjectSetting((int)ProjectInfoSettings.EACOMPUSECAT,
                    ref mode);

            // Set the secondary catalog database only if cross-reference
            // mode is specified.
            if (mode == (int)ProjectSettings.CrossRef )
            {
                ProjectUtil.GetProjectSetting((int)ProjectInfoSettings.CATSECDBPATH,
                         ref secondaryCatFile);
            }

            // Set the miscellaneous catalog preference
            int miscMode = 0;
            ProjectUtil.GetProjectSetting((int)ProjectInfoSettings.EAMISCCAT,
                         ref miscMode);

            // Set primary database.  Don't check its validity here since
            // adding the catalog control on the dialog will force the checking.

            string primaryCatFile = LispUtil.getCatalogFile();
            gridEnv.PrimaryDbFullPath = primaryCatFile;
            gridEnv.SecondaryDbFullPath = secondaryCatFile;
            // The integer setting is cast straight to MiscCatMode without a range check.
            gridEnv.MiscCatPreference = (CatalogGridEnv.MiscCatMode)miscMode;
            // The single library-path setting string is split into a list by Util.ParseLibPaths.
            gridEnv.LibraryFullPaths = Util.ParseLibPaths(libPaths);
            gridEnv.IsInventorMode = false;
            gridEnv.IsDisplay2DSymbols = true;
            gridEnv.DwgFileSearchMode = CatalogGridEnv.FileSearchMode.SearchAll;
            gridEnv.CatalogLookupData = null;
            gridEnv.TemplateDbFullPath = null;

            // Set footprint file
            string footprintFile = LispUtil.getFootprintFile();
            gridEnv.FootprintDbFullPath = footprintFile;

            return gridEnv;
        }
    }

}
