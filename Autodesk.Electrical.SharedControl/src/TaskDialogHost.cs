using System;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Shows the library's messages through the dialog host the application registers (the host
    /// constructs its subclass once). The message carries its parts joined by 'അ'; the host
    /// splits them for the dialog type. Without a registered host nothing is shown and 0 is
    /// returned.
    /// </summary>
    public abstract class TaskDialogHost
    {
        /// <summary>
        /// The dialogs. The first names are the ones a host handles; the later names are the
        /// callers' names for the same dialogs and have the same values.
        /// </summary>
        public enum TaskDialogType
        {
            None,
            RecDuplEntry,
            RecMissingFields,
            RecActionFailed,
            ConfirmAssociate,
            SymbolNotInSearchPath,
            CommandStillRunning,
            DatabaseConnectionFailure,
            DatabaseCorrupted,
            UnableToSendWebLink,
            RecEntryExceedsCharLimit,
            InvalidDuplEntry,
            RecInvalidEntry,
            RecInvalidPinlistEntry,
            RecInvalidLevelEntry,
            RecInvalidTermWP,
            UnSupportedCmd,
            ProjCatalogCopy,
            AuthenticationError,
            InvalidDatabase,
            DbInaccessible,
            ConnectionFailed,
            ConnectionSqlPermissionDenied,
            ConnectionSqlGenericError,

            DuplicatedEntry = RecDuplEntry,
            MissingFields = RecMissingFields,
            InvalidEntry = RecActionFailed,
            FileNotInLibraryPath = SymbolNotInSearchPath,
            CommandInProgress = CommandStillRunning,
            DatabaseAccessError = DatabaseConnectionFailure,
            acesbExclamation = DatabaseConnectionFailure,
            DatabaseCorruptError = DatabaseCorrupted,
            Error = DatabaseCorrupted,
            UnableToOpenWeblink = UnableToSendWebLink,
            CellExceededMaxLength = RecEntryExceedsCharLimit,
            EditDlgDuplicatedEntry = InvalidDuplEntry,
            DataGridInvalidChar = RecInvalidEntry,
            DataGridInvalidPinList = RecInvalidPinlistEntry,
            DataGridInvalidTermLevel = RecInvalidLevelEntry,
            DataGridInvalidTermWPC = RecInvalidTermWP,
            CommandNotSupported = UnSupportedCmd,
            InvalidCopyCommand = ProjCatalogCopy,
            InvalidAuthentication = AuthenticationError,
            DatabaseInvalidSchemaError = InvalidDatabase,
            DatabaseInaccessibleError = DbInaccessible,
            DatabaseConnectionError = ConnectionFailed,
            DatabasePermissionDenied = ConnectionSqlPermissionDenied,
            DatabaseGenericError = ConnectionSqlGenericError
        }

        private static TaskDialogHost _instance = null;

        /// <summary>
        /// The most recently constructed host shows every dialog.
        /// </summary>
        protected TaskDialogHost()
        {
            _instance = this;
        }

        public static void ReleaseInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// Returns the id of the button the user chose.
        /// </summary>
        public static int Popup(IntPtr hWndParent, string message, TaskDialogType type)
        {
            if (_instance == null)
            {
                return 0;
            }
            return _instance.PopupInternal(hWndParent, message, type);
        }

        public static int Popup(int hWndParent, string message, TaskDialogType type)
        {
            return Popup(new IntPtr(hWndParent), message, type);
        }

        protected abstract int PopupInternal(IntPtr hWndParent, string message, TaskDialogType type);
    }
}
