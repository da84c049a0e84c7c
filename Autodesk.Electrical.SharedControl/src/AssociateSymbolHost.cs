/*
 * Provides a process-wide hook through which a symbol picked while browsing the catalog can be
 * associated with the catalog item it was chosen for. The most recently constructed subclass
 * instance is stored statically. The static Associate and ApplyActiveProjectSettings calls return
 * false while no instance is registered. Associate connects to the catalog store, asks the
 * subclass for candidate names and for the names already associated, keeps only the new ones, and
 * decides by dialog or by batch flag. It then writes through AddSymbolNames and refreshes the
 * cached grid data. Subclasses supply dialog-choice decoding, storage access and cache upkeep.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.AceDataStore.Common;
using Autodesk.Electrical.SharedControl.Resources;
using System.Collections.Specialized;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Base class for any symbol association.
    /// </summary>
    public abstract class AssociateSymbolHost
    {
        #region Static member functions
        
        /// <summary>
        /// Shared by all static entry points. Every constructor sets it, so the last subclass
        /// created wins, and only ReleaseInstance clears it.
        /// </summary>
        private static AssociateSymbolHost _instance = null;
        public AssociateSymbolHost()
        {
            _instance = this;
        }

        public static void ReleaseInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// Associate symbol if one of the plugins. Nothing to do if from insert symbol.
        /// </summary>
        public static bool Associate(RowInfo catalogItemInfo, SymbolData symbolInfo, BrowseCmdData data, DataView dataGridContext = null,
                                     bool associateBothOrientation = false)
        {
            if (_instance == null)
                return false;//done already, not in an plugin dialog

            if (_instance.SkipAssociation(catalogItemInfo))
                return true;

            //Make sure catalog store is connected
            var gridViewModel = CatalogGridViewModel.GetInstance(true);
            AceDataAccessException dbException;

            // On a failed connection the subclass's cached view is cleared and false is returned.
            // A popup is shown only if an exception came back.
            if (!gridViewModel.ConnectToCatalogStore(out dbException))
            {
                if (dbException != null) //the connection is not yet estabished, so this can happen.
                    CatalogGrid.DatabaseConnectionErrorPopup(dbException, null, AceDbType.Catalog);

                _instance.ClearCachedDataView();
                return false;
            }

            IList<string> symbolNames = _instance.GetSymbolNames(catalogItemInfo, symbolInfo, associateBothOrientation);

            // To check if symbol is already associated with catalog item
            OrderedDictionary associatedSymbolNames;
            // A false result aborts with false, while a null dictionary counts as nothing to do
            // and returns true.
            if (!_instance.GetAssociatedSymbolNames(catalogItemInfo, out associatedSymbolNames))
                return false;
            if (associatedSymbolNames == null)
                return true;

            //Pick up symbols that were not already associated...
            IList<string> sfN = new List<string>();
            // Matching ignores case: with "SYM1" already associated, "sym1" is dropped and only an
            // unmatched name such as "sym2" reaches sfN. Duplicates within symbolNames are kept.
            foreach (String symFN in symbolNames)
            {
                bool alreadyAssociated = false;
                foreach (String compSymFN in associatedSymbolNames.Keys)
                {
                    if (String.Compare(symFN, compSymFN, System.StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        alreadyAssociated = true;
                        break;
                    }
                }
                if (!alreadyAssociated)
                    sfN.Add(symFN);
            }

            if (sfN.Count == 0)
                return true; //Nothing new to associate...
            
            // When batch data is supplied, no dialogs are shown and the caller's AssociateSymbol
            // flag decides the outcome.
            bool silentMode = false, doAssociate = false;
            // Without batch data, doAssociate stays false until the confirmation dialog sets it.
            if (data != null)
            {
                silentMode = true;
                doAssociate = data.AssociateSymbol;
            }
            
            // Need to check the symbol file is located in CatAce plugin folder
            var catEnv = gridViewModel.CatalogEnvironment;
            // Command symbols skip the library-path check. Any other symbol whose file is outside
            // the catalog library is not associated, and the warning appears only in interactive
            // mode.
            if (!symbolInfo.IsCommand && !Util.pathIsInLibrary(catEnv, symbolInfo.GetFullFilePath()))
            {
                doAssociate = false;
                if (!silentMode)
                {
                    TaskDialogHost.Popup(System.IntPtr.Zero, null,
                        TaskDialogHost.TaskDialogType.FileNotInLibraryPath);
                }
            }
            else if (!silentMode) //popup to ask user to associate or not
            {
                // The subclass decides whether the dialog result means yes. IsNo and IsCancel are
                // not consulted here.
                int choice = TaskDialogHost.Popup(System.IntPtr.Zero, null,
                    TaskDialogHost.TaskDialogType.ConfirmAssociate);
                doAssociate = _instance.IsYes(choice);
            }

            if (doAssociate == true)//user selects YES
            { 
                // Writes happen only when the store is writeable. A failure without an exception
                // is treated as a read-only database, and any other failure as a lost connection.
                // Every path from here returns true, whether or not anything was written.
                if (gridViewModel.IsCatalogStoreWriteable(out dbException))
                {
                    _instance.AddSymbolNames(catalogItemInfo, sfN);
                    _instance.UpdateCachedData(catalogItemInfo, sfN, dataGridContext);
                }
                else if (dbException == null) //read-only database.
                {
                    string dlgMsg = SharedStringResource.taskDlgReadOnlyCatDbHeader + AceConstants.MESSAGE_LINE_BREAK +
                                                 SharedStringResource.taskDlgReadOnlyCatDbMessage;
                    TaskDialogHost.Popup(System.IntPtr.Zero, dlgMsg, TaskDialogHost.TaskDialogType.DatabaseAccessError);
                }
                else //connection lost.
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(dbException, null, AceDbType.Catalog);
                }
            }

            return true;
        }
        #endregion

        #region member functions

        /// <summary>
        /// Merges the new names into the cached symbol list of one catalog item and passes the
        /// rebuilt string to the subclass's cached view. Names are upper-cased and stored as keys
        /// with null values, so a matching upper-case key is overwritten rather than duplicated.
        /// For example, existing {"SYM1"} plus "sym2" gives {"SYM1", "SYM2"} in insertion order.
        /// </summary>
        protected void UpdateCachedData(RowInfo catalogItemInfo, IList<string> symbolNames, DataView viewForUpdate)
        {
            if (symbolNames.Count == 0)
                return;//nothing to update

            var gridContext = CatalogGridViewModel.GetInstance(true);
            if (viewForUpdate == gridContext.CurCatalogView)
                return;//this update has been used for binding, don't update again.
            
            CatalogItemID catId = new CatalogItemID(catalogItemInfo.Mfg, catalogItemInfo.CatalogNum, catalogItemInfo.AssemblyCode);
            OrderedDictionary symDict = GetSymbolsDict(catalogItemInfo.FamilyName, catId);
            if (symDict == null)
                symDict = new OrderedDictionary(symbolNames.Count);
            foreach (var symName in symbolNames)
                symDict[symName.ToUpper()] = null;
            UpdateCachedDataView(catalogItemInfo.FamilyName, catId,
                                 CatalogStringBuilder.GenerateSymbolString(symDict), viewForUpdate);
        }

        /// <summary>
        /// Hook for subclasses: returning true makes Associate report success without touching the
        /// store.
        /// </summary>
        protected virtual bool SkipAssociation(RowInfo catalogItemInfo)
        {
            return false;
        }

        /// <summary>
        /// The default yields a single name, formatted by the symbol for this item.
        /// associateBothOrientation is ignored here and is left for overrides.
        /// </summary>
        protected virtual IList<string> GetSymbolNames(RowInfo catalogItemInfo, SymbolData symbolInfo,
                                                       bool associateBothOrientation)
        {
            var result = new List<string>();
            string fullSymPath = symbolInfo.FormatSymbolName(catalogItemInfo);
            result.Add(fullSymPath);

            return result;
        }

        /// <summary>
        /// Forwards to the registered host's hook and returns false when no host is registered. The
        /// base hook does nothing.
        /// </summary>
        public static bool ApplyActiveProjectSettings()
        {
            if (_instance == null)
                return false;//done already, not in an plugin dialog

            _instance.ApplyActiveProjectSettingsInternal();
            return true;
        }

        protected virtual void ApplyActiveProjectSettingsInternal()
        {

        }
        #endregion

        #region abstract member functions

        protected abstract bool IsCancel(int choice);
        protected abstract bool IsYes(int choice);
        protected abstract bool IsNo(int choice);
        protected abstract void AddSymbolNames(RowInfo catalogItemInfo, IList<string> symbolNames);
        protected abstract OrderedDictionary GetSymbolsDict(string catName, CatalogItemID catId);
        protected abstract void UpdateCachedDataView(string catName, CatalogItemID catId, string blockName, DataView viewForUpdate);
        protected abstract void ClearCachedDataView();

        /// <summary>
        /// Associate treats a false result as failure and a null dictionary as nothing to
        /// associate.
        /// </summary>
        protected abstract bool GetAssociatedSymbolNames(RowInfo catalogItemInfo, out OrderedDictionary symbolNames);
        #endregion
        
        #region properties

        protected static AssociateSymbolHost Instance
        {
            get { return _instance; }
        }
        #endregion
    }
}
