/*
 * Exposes three AutoCAD LISP functions for catalog work, and a null result reaches LISP as nil.
 * AEValidateDB checks the configured catalog database through a short-lived WindowedHost.
 * AECatLkup closes the palette, reconnects the shared catalog store held by CatalogGridViewModel,
 * and shows a lookup dialog whose selected row is returned. AECatLkupFindItem skips the dialog and
 * reads the first matching row from a store it opens and closes itself. Both lookups parse the
 * LISP arguments into a CatLkupData through LispUtil.processCatLookupInput and build their reply
 * through LispUtil.createLookupReturnBuf.
 */
using System;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl.Resources;
using Autodesk.Electrical.SharedControl;
using Autodesk.Electrical.AceDataStore.Common;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    class LookupDlg
    {
        /// <summary>
        /// Returns nil when called with no arguments or when the shared catalog store cannot
        /// connect. Otherwise it returns a one-item buffer: the text "1" if the database validates,
        /// or nil if not. The WindowedHost exists only to run the check, and its catalog control,
        /// if any, is closed afterwards whatever the result.
        /// </summary>
        [LispFunction("AEValidateDB")]
        public static ResultBuffer LispValidateDB(ResultBuffer args)
        {
            if (args == null)
            {
                return null;
            }

            // A connection failure is reported to LISP only as a nil result. No popup is shown on
            // this path.
            if (!CatalogGridViewModel.GetInstance().ConnectToCatalogStore(out AceDataAccessException exception))
            {
                return null;
            }

            ResultBuffer returnBuf = new ResultBuffer();
            WindowedHost lookupDlg = new WindowedHost();
            bool success = ValidateCatalogDatabase(lookupDlg);
            if (success)
            {
                returnBuf.Add(new TypedValue((int)LispDataType.Text, "1"));
            }
            else
            {
                returnBuf.Add(new TypedValue((int)LispDataType.Nil));
            }

            if (lookupDlg.GetCatalogControl() != null)
            {
                lookupDlg.GetCatalogControl().OnClosing();
            }

            return returnBuf;
        }

        /// <summary>
        /// Starts from false, so an AceDataAccessException leaves the result invalid after the
        /// connection-error popup. A plain false from ValidateDatabase shows the invalid-catalog
        /// task dialog instead. Other exception types are not caught here.
        /// </summary>
        private static bool ValidateCatalogDatabase(WindowedHost lookupDlg)
        {
            bool isValid = false;
            try
            {
                isValid = lookupDlg.ValidateDatabase();
                if (!isValid)
                {
                    string str = SharedStringResource.taskDlgInvalidCatDbHeader + "അ" + SharedStringResource.taskDlgInvalidCatDbMessage + "\n\n" + SharedStringResource.taskDlgACEHelpMessage;
                    TaskDialogHost.Popup(IntPtr.Zero, str, TaskDialogHost.TaskDialogType.acesbExclamation);
                }
            }
            catch (AceDataAccessException ex)
            {
                CatalogGrid.DatabaseConnectionErrorPopup(ex);
            }

            return isValid;
        }

        /// <summary>
        /// Returns nil if the shared view model or its store is missing, if reconnecting fails, if
        /// the dialog rejects the input data, or if the user does not confirm a selection.
        /// </summary>
        [LispFunction("AECatLkup")]
        public static ResultBuffer CatLkup(ResultBuffer args)
        {
            CatalogGridViewModel activeCatStore = CatalogGridViewModel.GetInstance();

            if (activeCatStore == null ||
                activeCatStore.CatalogStore == null ||
                activeCatStore.CatalogStore.DbStore == null)
            {
                return null;
            }

            // if the PaletteHost control has been created and it is connected to the catalog database
            // then reinitialize or reconnect ... for START user mode
            PaletteHost.CloseCatalogBrowserPalette();

            //disconnect the Common Catalog database connection
            activeCatStore.CatalogStore.DbStore.disconnect();

            //connect to the active catalog store
            if (!activeCatStore.ConnectToCatalogStore(out AceDataAccessException exception))
            {
                // fail to connect to the catalog data base
                return null;
            }

            CatLkupData catLkupData = new CatLkupData();
            LispUtil.processCatLookupInput(args, catLkupData);

            // Dialog-output mode is used here, unlike the full mode of the palette's control. The
            // selected row is read back after the dialog closes.
            WindowedHost lookupDlg = new WindowedHost(SharedControl.Mode.acmDialogOutput);
            ResultBuffer outputBuf = null;

            if (lookupDlg != null && lookupDlg.SetCatalogData(catLkupData))
            {
                // Pass in catalogData here
                var dlgRet = lookupDlg.ShowDialog();
                // ShowDialog returns a nullable bool. A closed or cancelled dialog gives null or
                // false, and only true with a selected row produces output.
                if (dlgRet.HasValue)
                {
                    if (dlgRet.Value == true)
                    {
                        RowInfo row = lookupDlg.GetSelectedCatalogItem();
                        if (row != null && catLkupData != null)
                        {
                            // The connection context is written into catLkupData before the return
                            // buffer is built from it.
                            catLkupData.DBFileName = activeCatStore.CatalogStore.DbStore.ConnectionContext;
                            Util.sendCatalogContentWaypoint(row.CatalogNum, row.Mfg);
                            // Get LISP return buffer
                            outputBuf = LispUtil.createLookupReturnBuf(catLkupData, row);
                        }
                    }
                }

            }

            return outputBuf;
        }

        /// <summary>
        /// Looks up an item by manufacturer, catalog number and assembly code without showing any
        /// UI. An empty path, a failed connect, or no matching rows all return nil.
        /// </summary>
        [LispFunction("AECatLkupFindItem")]
        public static ResultBuffer CatLkupFindItem(ResultBuffer args)
        {
            ResultBuffer outputBuf = null;
            try
            {
                CatLkupData catLkupData = new CatLkupData();
                LispUtil.processCatLookupInput(args, catLkupData);

                var dbPath = CatalogGridViewModel.GetInstance().GetDatabasePath(!CatalogGridViewModel.GetInstance().SearchSecDb);
                if (!string.IsNullOrEmpty(dbPath))
                {
                    // A new store is created from the factory here, so the view model's own
                    // CatalogStore connection is left untouched.
                    var catStore = CatalogStoreFactory.Instance.CreateCatalogStore(dbPath);

                    if (catStore.DbStore.connect())
                    {
                        //find the specified item in the database
                        CatalogItemID itemId = new CatalogItemID(catLkupData.Mfg, catLkupData.CatalogNum, catLkupData.AssemblyCode);
                        var table = catStore.getCatalogEntry(catLkupData.TableName, itemId);
                        // Only the first returned row is used. For example, two rows for the same
                        // item ID still yield one result built from Rows[0].
                        if (table != null && table.Rows.Count > 0)
                        {
                            var row = table.Rows[0];
                            var rowInfo = CatalogGrid.GetRowInfo(catLkupData.TableName, row);
                            outputBuf = LispUtil.createLookupReturnBuf(catLkupData, rowInfo);
                        }

                        catStore.DbStore.disconnect();
                    }
                }

            }
            catch (AceDataAccessException ex)
            {
                // Only AceDataAccessException is reported with a popup, and the result stays nil.
                CatalogGrid.DatabaseConnectionErrorPopup(ex);
            }

            return outputBuf;
        }
    }
}
