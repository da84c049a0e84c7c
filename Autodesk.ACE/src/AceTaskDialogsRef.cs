/////////////////////////////////////////////////////////////////////////////////////////////////////
/// AceTaskDialogsRef.Cs: 
///     Static class providing access to the TaskDialogs resource file. This is
///     an indirect way to refer to the Task Dialog templates.
/////////////////////////////////////////////////////////////////////////////////////////////////////


using System;
using System.Resources;

namespace Autodesk.ACE
{
    public class AceTaskDialogsRef
    {
        /// <summary>
        /// The path to the content of the Task Dialogs resource file
        /// </summary>
        protected const string AceTaskDialogs_Source =
            "/AceTaskDialogsRes;component/TaskDialogs.xaml";

        /// <summary>
        /// Indirect access to the Task Dialog templates.
        /// </summary>
        private static Uri SourceUri = new Uri(AceTaskDialogs_Source,
                                                UriKind.Relative);

        /// <summary>
        /// Get the path to the Task Dialogs resource file.
        /// </summary>
        public static Uri Source() { return SourceUri; }

        #region TerminalStripEditorResources

        /// <summary>
        /// Terminal Strip Editor task dialog for notifying that table was not updated.
        /// </summary>
        public const string TerminalStripEditorTableObjectUpdated =
            "AceTerminalStripEditor.TableObjUpdated";

        #endregion // TerminalStripEditorResources

        #region MigrationUtilityResources

        /// <summary>
        /// Migration tool for cancelling migration for other tables.
        /// </summary>
        public const string MigrationUtilCancelMigration =
            "AceMigrationUtil.CancelMigration";

        /// <summary>
        /// Task dialog for invalid input.
        /// </summary>
        public const string MigrationUtilInvalidOption =
            "AceMigrationUtil.InvalidOption";

        /// <summary>
        /// Task dialog for invalid Destintion
        /// </summary>
        public const string MigrationUtilInvalidDestination =
            "AceMigrationUtil.InvalidDestination";

        /// <summary>
        /// Task dialog for invalid Source File
        /// </summary>
        public const string MigrationUtilInvalidFile =
            "AceMigrationUtil.InvalidFileType";

        /// <summary>
        /// Task dialog for invalid Source file
        /// </summary>
        public const string MigrationUtilInvalidFileType =
            "AceMigrationUtil.InvalidFileType2";

        /// <summary>
        /// Task dialog for invalid Source and Destination Databases.
        /// </summary>
        public const string MigrationUtilInvalidSourceDestination =
            "AceMigrationUtil.InvalidSourceDestination";

        /// <summary>
        /// Task dialog for Migrate from Local Xml File
        /// </summary>
        public const string MigrationUtilMigrateFromExternalFile =
            "AceMigrationUtil.MigrateFromExternalFile";

        /// <summary>
        /// Task dialog Remove Files from the Migration List
        /// </summary>
        public const string MigrationUtilRemoveFiles =
            "AceMigrationUtil.RemoveFiles";

        /// <summary>
        /// Task dialog ask for Confirmation to move to Restart Vault.
        /// </summary>
        public const string MigrationUtilWDENVMigrationChanged =
            "AceMigrationUtil.WDENVMigrationChanged";
        /// <summary>
        /// Migration Utility MigrateFrom change task Dialog.
        /// </summary>
        public const string MigrationUtilMigrateFromChange =
            "AceMigrationUtil.MigrateFromChange";

        /// <summary>
        /// Key for the dialog shown when the migration tool is cancelled. It has no summary like
        /// its neighbours, and its text must still match a template name in the resource file
        /// exactly.
        /// </summary>
        public const string MigrationUtilCancel =
            "AceMigrationUtil.Cancel";

        /// <summary>
        /// Migration Utility invalid destination file type Task Dialog.
        /// </summary>
        public const string MigrationUtilInvalidDestinationFileType =
            "AceMigrationUtil.InvalidDestinationFileType";

        /// <summary>
        /// Migration Utility Invalid Source file type Task Dialog.
        /// </summary>
        public const string MigrationUtilInvalidSourceFileType =
            "AceMigrationUtil.InvalidSourceFileType";

        /// <summary>
        /// Migration Utility duplicated Destination Database Task Dialog.
        /// </summary>
        public const string MigrationUtilDuplicatedDestination =
            "AceMigrationUtil.DuplicatedDestination";

        /// <summary>
        /// Migration Utility same Source and Destination Database Task Dialog.
        /// </summary>
        public const string MigrationUtilSameSourceDestinationDatabases =
            "AceMigrationUtil.SameSourceDestinationDatabases";

        /// <summary>
        /// Migration Utility on preview for rows with invalid tablename.
        /// </summary>
        public const string MigrationUtilPreviewOnInvalidRowData =
            "AceMigrationUtil.PreviewOnInvalidRowData";

        #endregion // MigrationUtilityResources

        #region CatalogBasedDatabaseEditorResources

        /// <summary>
        /// CatalogBasedDatabaseEditor Lookup Dialog for updated table
        /// </summary>
        public const string CBDBEditorTableUpdate =
            "AceDBEditor.TableUpdate";

        /// <summary>
        /// CatalogBasedDatabaseEditor Lookup Dialog for Deleting a Table
        /// </summary>
        public const string CBDBEditorDeleteTable =
            "AceDBEditor.DeleteTable";

        /// <summary>
        /// CatalogBasedDatabaseEditor Lookup Dialog for Insufficient Memory
        /// </summary>
        public const string CBDBEditorOutOfMemory =
            "AceDBEditor.OutOfMemory";

        /// <summary>
        /// CatalogBasedDatabaseEditor Lookup Dialog for Reference Not Found
        /// </summary>
        public const string CBDBEditorRefNotFound =
            "AceDBEditor.RefNotFound";

        /// <summary>
        /// CatalogBasedDatabaseEditor Lookup Dialog for Data Error
        /// </summary>
        public const string CBDBEditorDataError =
            "AceDBEditor.DataError";

        /// <summary>
        /// CatalogBasedDatabaseEditor Lookup Dialog for ColNameExist
        /// </summary>
        public const string CBDBEditorColNameExist =
            "AceDBEditor.ColNameExist";

        /// <summary>
        /// CatalogBasedDatabaseEditor Lookup Dialog for Delete Column
        /// </summary>
        public const string CBDBEditorDeleteColumn =
            "AceDBEditor.DeleteColumn";

        /// <summary>
        /// CatalogBasedDatabaseEditor Lookup Dialog for Delete Fixed Column
        /// </summary>
        public const string CBDBEditorDeleteFixedColumn =
            "AceDBEditor.DeleteFixedColumn";

        /// <summary>
        /// CatalogBasedDatabaseEditor Lookup Dialog for Copy Table
        /// </summary>
        public const string CBDBEditorCopyTable =
            "AceDBEditor.CopyTable";

        /// <summary>
        /// CatalogBasedDatabaseEditor Lookup Dialog for Save Tables
        /// </summary>
        public const string CBDBEditorSaveTables =
            "AceDBEditor.SaveTables";

        /// <summary>
        /// CatalogBasedDatabaseEditor Lookup Dialog for Operation Failed
        /// </summary>
        public const string CBDBEditorOperationFailed =
            "AceDBEditor.OperationFailed";

        #endregion // CatalogBasedDatabaseEditorResources

        #region CatalogLookupResources

        /// <summary>
        /// CatalogLookup Dialog for clear filters
        /// </summary>
        public const string CatLkupClearFilters =
            "CatalogLookup.ClearFilters";

        /// <summary>
        /// CatalogLookup Dialog for duplicated record.
        /// </summary>
        public const string CatLkupDuplicateEntry =
            "CatalogLookup.DuplicateEntry";

        /// <summary>
        /// Task dialog - no records found in catalog search result
        /// </summary>
        public const string STDSearchNoResult =
            "Standard.SearchNoResult";

        /// <summary>
        /// Task dialog - connection failed
        /// </summary>
        public const string STDConnectionError =
            "Standard.DBConnectionError";

        /// <summary>
        /// Task dialog - database not writable
        /// </summary>
        public const string STDCatalogDBReadOnly =
            "Standard.CatalogDBReadOnly";

        /// <summary>
        /// Task dialog - database directory not writable
        /// </summary>
        public const string STDCatalogDBDirReadOnly =
            "Standard.CatalogDBDirReadOnly";

        /// <summary>
        /// Task dialog - warning to delete records
        /// </summary>
        public const string STDCatalogDeleteRecord =
            "Standard.DeleteCatalogRecord";

        /// <summary>
        /// Task dialog - catalog has no sec file
        /// </summary>
        public const string STDCatalogNoSecFile =
            "Standard.NoSecCatFile";

        /// <summary>
        /// Task dialog - catalog has no default file
        /// </summary>
        public const string STDCatalogNoDefaultFile =
            "Standard.STDCatalogNoDefaultFile";

        /// <summary>
        /// Task dialog - invalid file name
        /// </summary>
        public const string STDInvalidFileName =
            "Standard.InvalidFileName";

        /// <summary>
        /// Task dialog - invalid folder name
        /// </summary>
        public const string STDInvalidFolderName =
            "Standard.InvalidFolderName";

        /// <summary>
        /// Task dialog - missing fields in edit catalog window
        /// </summary>
        public const string CatLkupMissingFields =
            "CatalogLookup.EditCatMissingFields";

        #endregion // CatalogLookupResources

        #region CatalogBrowserResources

        /// <summary>
        /// Dialog indicating no catalog was selected, but symbol was dropped.
        /// </summary>
        public const string CatBroBlankOkDialog =
            "CatalogBrowser.BlankOkDialog";

        /// <summary>
        /// Dialog indicating no catalog was selected upon attempt to close App.
        /// </summary>
        public const string CatBroBlankCloseDialog =
            "CatalogBrowser.BlankCloseDialog";

        /// <summary>
        /// Dialog confirming association between a catalog and end point.
        /// </summary>
        public const string CatBroConfirmAssociate =
            "CatalogBrowser.ConfirmAssociate";

        /// <summary>
        /// Dialog indicating dropped symbol is not in the symbol library search path.
        /// </summary>
        public const string CatBroSymNotInPath =
            "CatalogBrowser.SymbolNotInSearchPath";

        /// <summary>
        /// Dialog indicating that command selected is still running on end point.
        /// </summary>
        public const string CatCmdStillRunning =
            "CatalogBrowser.CommandStillRunning";

        /// <summary>
        /// Dialog indicating end point does not support the selected command.
        /// </summary>
        public const string CatBroUnsupportedCommand =
            "CatalogBrowser.UnsupportedCommand";

        #endregion // CatalogBrowserResources

        #region MechatronicsResources

        /// <summary>
        /// Task dialog - Mechatronics file not created
        /// </summary>
        public const string MtLinkFileNotCreated =
            "AceMt.MechatronicsLinkFileNotCreated";

        /// <summary>
        /// Task dialog -  Mechatronics Link Failed
        /// </summary>
        public const string MtLinkFailed =
            "AceMt.MechatronicsLinkFailed";

        /// <summary>
        /// Task dialog -  Mechatronics Link Failed
        /// </summary>
        public const string MtLinkFailed_FileAlreadyLinked =
            "AceMt.MechatronicsLinkFailed_FileAlreadyLinked";

        /// <summary>
        /// Task dialog -  Mechatronics Unlink Failed
        /// </summary>
        public const string MtUnlinkFailed =
            "AceMt.MechatronicsUnlinkFailed";

        /// <summary>
        /// Task dialog - Link file
        /// </summary>
        public const string MtLinkFileCreateSucceed =
            "AceMt.MechatronicsLinkFileCreateSucceed";

        /// <summary>
        /// Task dialog - Invalid Link file
        /// </summary>
        public const string MtInvalidLinkFile =
            "AceMt.InvalidLinkFile";

        /// <summary>
        /// Task dialog - Mechatronics Unlink Succeeded
        /// </summary>
        public const string MtUnlinkSucceed =
            "AceMt.MechatronicsUnlinkSucceed";

        /// <summary>
        /// Task dialog - Mechatronics Unlink Warning
        /// </summary>
        public const string MtUnlinkWarning =
            "AceMt.MechatronicsUnlinkWarning";

        /// <summary>
        /// Task dialog - Mechatronics Relink Failed
        /// </summary>
        public const string MtRelinkFailed =
            "AceMt.MechatronicsRelinkFailed";

        /// <summary>
        /// Task dialog - Save Before Linking project Component
        /// </summary>
        public const string MtSaveBeforeLinkingComp =
            "AceMt.SaveBeforeLinkingComp";

        /// <summary>
        /// Task dialog - Mechatronics Component Already Linked
        /// </summary>
        public const string MtCompAlreadyLinked =
            "AceMt.MechatronicsComponentAlreadyLinked";

        /// <summary>
        /// Task dialog - Mechatronics Category Mismatch
        /// </summary>
        public const string MtCompCategoryMismatch =
            "AceMt.MechatronicsComponentCategoryMismatch";

        /// <summary>
        /// Task dialog - Mechatronics Invalid Component (to Link).
        /// </summary>
        public const string MtCompInvalidToLink =
            "AceMt.MechatronicsComponentInvalidToLink";

        /// <summary>
        /// Task dialog - Mechatronics Link Component with invalid seleciton.
        /// </summary>
        public const string MtCompLinkInvalidSelection =
            "AceMt.MechatronicsComponentLinkInvalidSelection";

        /// <summary>
        /// Task dialog - Mechatronics Sync Failed
        /// </summary>
        public const string MtSyncFailed =
            "AceMt.MechatronicsSyncFailed";

        /// <summary>
        /// Task dialog - Native Project Refresh Failed
        /// </summary>
        public const string MtLocalRefreshFailed =
            "AceMt.MechatronicsLocalRefreshFailed";

        /// <summary>
        /// Task dialog - Mechatronics File Open Fail
        /// </summary>
        public const string MtFileOpenFailWarning =
            "AceMt.MechatronicsFileOpenFailWarning";

        /// <summary>
        /// Task dialog - Mechatronics Accept changes Fail
        /// </summary>
        public const string MtAcceptFailWarning =
            "AceMt.MechatronicsAcceptFail";

        /// <summary>
        /// Task dialog - Mechatronics Accept changes multiple Bom Warning
        /// </summary>
        public const string MtAcceptMultiBomWarning =
            "AceMt.MechatronicsAcceptMultiBomWarning";

        /// <summary>
        /// Task dialog - Mechatronics Data Update Fail
        /// </summary>
        public const string MtDataUpdateFailWarning =
            "AceMt.MechatronicsDataUpdateFail";

        /// <summary>
        /// Task dialog - Mechatronics Sync In Progress
        /// </summary>
        public const string MtSyncInProgressWarning =
            "AceMt.MechatronicsSyncInProgress";

        /// <summary>
        /// Task dialog - Mechatronics Refresh In Progress
        /// </summary>
        public const string MtRefreshInProgressWarning =
            "AceMt.MechatronicsRefreshInProgress";

        /// <summary>
        /// Task dialog - Copy or Move Project Warning
        /// </summary>
        public const string MtCopyorMoveProjectWarning =
            "AceMt.MechatronicsCopyorMoveProjectWarning";

        /// <summary>
        /// Task dialog - Vault sync before checkin - warn user to sync Vault and checkin again
        /// </summary>
        public const string MtVaultSyncBeforeCheckin =
            "AceMt.MechatronicsVaultSyncBeforeCheckin";

        /// <summary>
        /// Task dialog - Vault Sync Failed - tell user it failed due to files being checked out
        /// </summary>
        public const string MtVaultSyncFailedDueToCheckout =
            "AceMt.MechatronicsVaultSyncFailedDueToCheckout";

        /// <summary>
        /// Task dialog - Vault Sync Failed - with unknown error type
        /// </summary>
        public const string MtVaultSyncErrorUnknown =
            "AceMt.MechatronicsVaultSyncErrorUnknown";

        /// <summary>
        /// Task dialog - Vault Working Copy - Trying to vault non-active/cloaked project
        /// </summary>
        public const string MtVaultingNonActiveProject =
            "AceMt.MechatronicsVaultingNonActiveProject";

        /// <summary>
        /// Task dialog - Checkin aborted, Continue checkin Vault DWG with strip projects
        /// </summary>
        public const string MechatronicsVaultSyncFailedContinueDwgCheckin =
            "AceMt.MechatronicsVaultSyncFailedContinueDwgCheckin";

        /// <summary>
        /// Task dialog - Vault Working Copy - Write Access to Wdp is denied 
        /// </summary>
        public const string MtVaultWdpWriteAccessDenied =
            "AceMt.MechatronicsWdpWriteAccessDenied";

        /// <summary>
        /// Task dialog - Sync failed as you have old project server version
        /// </summary>
        public const string MtSynFailedDueToVersionMismatch =
            "AceMt.MechatronicsSynFailedDueToVersionMismatch";

        #endregion // MechatronicsResources

        #region ItemResequencingResources

        /// <summary>
        /// Task dialog - Invalid Item Number Setting.
        /// </summary>
        public const string InvalidItemReseqSetting =
            "AceItemResequencing.InvalidItemNumberSetting";

        #endregion // ItemResequencingResources
    }

}
/////////////////////////////////////////////////////////////////////////////////////////////////////
/// AceTaskDialogsRef.cs
/////////////////////////////////////////////////////////////////////////////////////////////////////
