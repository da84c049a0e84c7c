/*
 * Turns a dialog type and a message string into a shown task dialog and returns its result.
 * PopupInternal first picks a dialog definition name and fills a dictionary with title, header and
 * message text. That text comes from shared string resources or from pieces of the message split
 * on a separator character. It then picks the owner window, falling back to the AutoCAD main
 * window when none is given, builds the dialog from the definition source with that data, and
 * returns what Show returns. Only for DatabaseCorrupted is a callback attached, which echoes a
 * clicked hyperlink to the active editor and opens it with Process.Start.
 */
using System.Collections.Generic;
using Autodesk.ACE;
using Autodesk.Windows;
using System;
using System.Diagnostics;

namespace Autodesk.Electrical.AceCatalogBrowser
{
    /// <summary>
    /// Supplies the AutoCAD-side PopupInternal for SharedControl.TaskDialogHost; it keeps no state
    /// apart from the constant dictionary keys below.
    /// </summary>
    internal class TaskDialogAceHost : SharedControl.TaskDialogHost
    {
        /// <summary>
        /// Keys of the data dictionary passed to TaskDialog.CreateFromFile; each case adds each key
        /// at most once, because Dictionary.Add throws when a key is already present.
        /// </summary>
        const string TaskDialogTitle = "window_title";
        const string TaskDialogHeader = "main_instruction";
        const string TaskDialogMessage = "content_text";
        const string TaskDialogAccept = "accept_option";
        const string TaskDialogReject = "reject_option";

        protected override int PopupInternal(IntPtr hWndParent, string message, TaskDialogType type)
        {
            // Filled by the switch below; cases that add nothing leave it empty, so their dialog
            // shows only what its definition holds.
            Dictionary<string, string> taskDlgData = new Dictionary<string, string>();
            string fileName = string.Empty;

            switch (type)
            {
                case TaskDialogType.RecDuplEntry:
                    fileName = "CatalogBrowser.BlankOkDialog";
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgDuplicatedEntryTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgDuplicatedEntryHeader);

                    // The message packs its parts with the separator: parts 0 and 1 fill
                    // Message1's two placeholders and must both be present, and part 2 is optional
                    // and appended through Message2. Message3 is appended in every case, so "A" +
                    // separator + "B" gives Message1 filled with A and B, followed by Message3.
                    string[] details = message.Split('അ');
                    string detMessage = string.Format(SharedControl.Resources.SharedStringResource.taskDlgDuplicatedEntryMessage1, details[0], details[1]);
                    if (details.Length > 2)
                    {
                        detMessage += string.Format(SharedControl.Resources.SharedStringResource.taskDlgDuplicatedEntryMessage2, details[2]);
                    }
                    detMessage += SharedControl.Resources.SharedStringResource.taskDlgDuplicatedEntryMessage3;
                    taskDlgData.Add(TaskDialogMessage, detMessage);
                    break;

                case TaskDialogType.RecMissingFields:
                    fileName = "CatalogBrowser.BlankOkDialog";
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgMissingFieldsTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgMissingFieldsHeader);
                    // The caller's message is shown verbatim as the body; only the title and
                    // header come from resources.
                    taskDlgData.Add(TaskDialogMessage, message);
                    break;

                case TaskDialogType.RecActionFailed:
                    // Here the caller supplies all the text: part 0 is the title, part 1 the
                    // header and part 2 the body. When only two parts are given, the body falls
                    // back to an empty string, so at least one separator is required.
                    string[] result = message.Split('അ');
                    fileName = "CatalogBrowser.BlankOkDialog";
                    taskDlgData.Add(TaskDialogTitle, result[0]);
                    taskDlgData.Add(TaskDialogHeader, result[1]);
                    if (result.Length > 2)
                        taskDlgData.Add(TaskDialogMessage, result[2]);
                    else
                        taskDlgData.Add(TaskDialogMessage, "");
                    break;

                // No entries are added, so this dialog and the SymbolNotInSearchPath and
                // UnSupportedCmd dialogs take all their text from their definitions.
                case TaskDialogType.ConfirmAssociate:
                    fileName = "CatalogBrowser.ConfirmAssociate";
                    break;

                case TaskDialogType.SymbolNotInSearchPath:
                    fileName = "CatalogBrowser.SymbolNotInSearchPath";
                    break;

                case TaskDialogType.CommandStillRunning:
                    fileName = "CatalogBrowser.CommandStillRunning";
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgCommandStillRunningTitle);
                    // The header is added as an empty string rather than left out, so all three
                    // keys are still present.
                    taskDlgData.Add(TaskDialogHeader, string.Empty);
                    taskDlgData.Add(TaskDialogMessage, SharedControl.Resources.SharedStringResource.taskDlgCommandStillRunning);
                    break;

                case TaskDialogType.DatabaseConnectionFailure:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    // Expects header + separator + body. ValidateCatalogDatabase and ShowDialog in
                    // WindowedHost build their messages this way, with the body already ending in
                    // the help text after a blank line.
                    string[] msg = message.Split('അ');
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgDBAccessErrCatDbTitle);
                    taskDlgData.Add(TaskDialogHeader, msg[0]);
                    taskDlgData.Add(TaskDialogMessage, msg[1]);
                    break;

                case TaskDialogType.DatabaseCorrupted:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    // Same header/body layout as DatabaseConnectionFailure; this type alone also
                    // gets the hyperlink callback attached after the dialog is created.
                    string[] messages = message.Split('അ');
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgAccessDbCorruptedTitle);
                    taskDlgData.Add(TaskDialogHeader, messages[0]);
                    taskDlgData.Add(TaskDialogMessage, messages[1]);
                    break;

                case TaskDialogType.UnableToSendWebLink:
                    fileName = "CatalogBrowser.BlankOkDialog";
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgUnableToOpenWeblinkTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgUnableToOpenWeblinkHeader);
                    taskDlgData.Add(TaskDialogMessage, SharedControl.Resources.SharedStringResource.taskDlgUnableToOpenWeblinkMessage);
                    break;

                case TaskDialogType.RecEntryExceedsCharLimit:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    // Part 0 is itself a format string and part 1 its argument, e.g. "Limit is {0}
                    // characters" + separator + "32" gives "Limit is 32 characters".
                    string[] exceedCharDetails = message.Split('അ');
                    string exceedCharMessage = string.Format(exceedCharDetails[0], exceedCharDetails[1]);
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgInvalidEntryTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgExceedCharLengthHeader);
                    taskDlgData.Add(TaskDialogMessage, exceedCharMessage);
                    break;

                case TaskDialogType.InvalidDuplEntry:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    // Maps the column key in message to its localized name using a
                    // current-culture, case-insensitive comparison, so "pins" also matches; a key
                    // matching none of the four leaves column empty and the message is formatted
                    // with an empty name.
                    string column = string.Empty;
                    if (message.Equals("2D Blocks", StringComparison.CurrentCultureIgnoreCase))
                    {
                        column = SharedControl.Resources.SharedStringResource.editCol2DBlock;
                    }
                    else if (message.Equals("3D Part", StringComparison.CurrentCultureIgnoreCase))
                    {
                        column = SharedControl.Resources.SharedStringResource.editCol3DPart;
                    }
                    else if (message.Equals("Pins", StringComparison.CurrentCultureIgnoreCase))
                    {
                        column = SharedControl.Resources.SharedStringResource.editColPins;
                    }
                    else if (message.Equals("CDR", StringComparison.CurrentCultureIgnoreCase))
                    {
                        column = SharedControl.Resources.SharedStringResource.editCDRList;
                    }
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgInvalidEntryTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgEditDuplicateEntryHeader);
                    taskDlgData.Add(TaskDialogMessage, string.Format(SharedControl.Resources.SharedStringResource.taskDlgEditDuplicateEntryMessage, column));
                    break;

                case TaskDialogType.RecInvalidEntry:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    // Same format-plus-argument layout as RecEntryExceedsCharLimit, but the
                    // formatted text becomes the header while the body is the fixed
                    // invalid-character text.
                    string[] invalidChar = message.Split('അ');
                    string invalidCharMessage = string.Format(invalidChar[0], invalidChar[1]);
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgInvalidEntryTitle);
                    taskDlgData.Add(TaskDialogHeader, invalidCharMessage);
                    taskDlgData.Add(TaskDialogMessage, SharedControl.Resources.SharedStringResource.taskDlgInvalidCharMessage);
                    break;
                case TaskDialogType.RecInvalidPinlistEntry:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgInvalidEntryTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgInvalidPinlistHeader);
                    taskDlgData.Add(TaskDialogMessage, SharedControl.Resources.SharedStringResource.taskDlgInvalidPinlistMessage);
                    break;
                case TaskDialogType.RecInvalidLevelEntry:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgInvalidEntryTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgInvalidLevelHeader);
                    taskDlgData.Add(TaskDialogMessage, SharedControl.Resources.SharedStringResource.taskDlgInvalidLevelMessage);
                    break;
                case TaskDialogType.RecInvalidTermWP:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgInvalidEntryTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgInvalidTermWPCHeader);
                    taskDlgData.Add(TaskDialogMessage, SharedControl.Resources.SharedStringResource.taskDlgInvalidTermWPCMessage);
                    break;
                case TaskDialogType.UnSupportedCmd:
                    fileName = "CatalogBrowser.UnsupportedCommand";
                    break;
                case TaskDialogType.ProjCatalogCopy:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgInvalidCopyCmdTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgInvalidCopyCmdHeader);
                    taskDlgData.Add(TaskDialogMessage, SharedControl.Resources.SharedStringResource.taskDlgInvalidCopyCmdMessage);
                    break;
                case TaskDialogType.AuthenticationError:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgInvalidDbAuthenticationTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgInvalidDbAuthenticationHeader);
                    taskDlgData.Add(TaskDialogMessage, SharedControl.Resources.SharedStringResource.taskDlgInvalidDbAuthenticationMessage);
                    break;
                case TaskDialogType.InvalidDatabase:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    // Header/body split on the separator, as for DatabaseConnectionFailure; a
                    // message without a separator has no index 1.
                    string[] invalidDbMsg = message.Split('അ');
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgInvalidDbTitle);
                    taskDlgData.Add(TaskDialogHeader, invalidDbMsg[0]);
                    taskDlgData.Add(TaskDialogMessage, invalidDbMsg[1]);
                    break;
                case TaskDialogType.DbInaccessible:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    // The caller's text comes first, then a blank line, then the resource
                    // explanation.
                    string errorMessage = message + "\n\n" + SharedControl.Resources.SharedStringResource.taskDlgDbInaccessibleErrorMessage;
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgDbInaccessibleErrorTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgDbInaccessibleErrorHeader);
                    taskDlgData.Add(TaskDialogMessage, errorMessage);
                    break;
                case TaskDialogType.ConnectionFailed:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgConnectionErrorTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgConnectionErrorHeader);
                    taskDlgData.Add(TaskDialogMessage, SharedControl.Resources.SharedStringResource.taskDlgConnectionErrorMessage);
                    break;
                case TaskDialogType.ConnectionSqlPermissionDenied:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgSqlPermissionDeniedTitle);
                    taskDlgData.Add(TaskDialogHeader, SharedControl.Resources.SharedStringResource.taskDlgSqlPermissionDeniedHeader);
                    taskDlgData.Add(TaskDialogMessage, SharedControl.Resources.SharedStringResource.taskDlgSqlPermissionDeniedMessage);
                    break;
                case TaskDialogType.ConnectionSqlGenericError:
                    fileName = "CatalogBrowser.BlankCloseDialog";
                    // Header and body come from the caller, split on the separator; only the title
                    // is fixed.
                    string[] sqlError = message.Split('അ');
                    taskDlgData.Add(TaskDialogTitle, SharedControl.Resources.SharedStringResource.taskDlgSqlGenericErrorTitle);
                    taskDlgData.Add(TaskDialogHeader, sqlError[0]);
                    taskDlgData.Add(TaskDialogMessage, sqlError[1]);
                    break;
            }


            // IntPtr.Zero means the caller gave no owner.
            IntPtr ptrWnd = hWndParent;
            if (IntPtr.Zero == ptrWnd) // If no owner handle is given, use the main application window
                ptrWnd = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle;

            // Builds the dialog from the definition named fileName in the source returned by
            // AceTaskDialogsRef.Source(), passing the collected title, header and message entries
            // as its data.
            TaskDialog td = TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), fileName, taskDlgData);
            // The callback must be set before Show, because Show is the last step and returns only
            // when the dialog closes.
            if (type == TaskDialogType.DatabaseCorrupted)
            {
                //make changes to the look and feel of the dialog
                CorrupDetailsDialogMakeup(td);
            }
            // The value Show returns is passed back unchanged as this method's result.
            return td.Show(ptrWnd);
        }

        /// <summary>
        /// Attaches the hyperlink handler to a corrupted-database dialog; a null dialog is ignored.
        /// </summary>
        private void CorrupDetailsDialogMakeup(TaskDialog td)
        {
            if (td == null)
            {
                return;
            }
            td.Callback = new TaskDialogCallback(CorruptDetailsCallBack);
        }

        /// <summary>
        /// Handles dialog notifications: it returns true only for a hyperlink click, after echoing
        /// the link and trying to open it, and returns false for every other notification or for
        /// null args.
        /// </summary>
        private bool CorruptDetailsCallBack(ActiveTaskDialog taskDialog, TaskDialogCallbackArgs args, object mpCallbackData)
        {
            if (args == null)
            {
                return false;
            }

            if (args.Notification == TaskDialogNotification.HyperlinkClicked)
            {
                // No document may be open, so the editor can be null; both writes use ?. and are
                // skipped in that case.
                Autodesk.AutoCAD.EditorInput.Editor ed = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor;
                ed?.WriteMessage(args.Hyperlink);
                try
                {
                    // Process.Start opens the link text with its default handler; any exception is
                    // caught and its message written to the editor, so a failed launch never
                    // escapes the callback.
                    Process.Start(args.Hyperlink);
                }
                catch (Exception e)
                {
                    ed?.WriteMessage(e.Message);
                }
                return true;
            }
            return false;
        }
    }
}
