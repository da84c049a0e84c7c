/*
 * Checks three static helpers of CatalogGrid against fixed inputs: GetRowInfo reading a DataTable
 * row laid out with the catalog columns, ParseClipboardData splitting pasted text, and
 * DatabaseConnectionErrorPopup choosing a dialog for each kind of exception. The popup test uses
 * RecordingDialogHost, whose PopupInternal stores each dialog's type and message instead of
 * showing a window, and then reads back the newest stored entry after each call. ReleaseInstance
 * runs in a finally block, so it is called even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Autodesk.Electrical.AceDataStore.Common;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl;
using Autodesk.Electrical.SharedControl.Resources;
using Xunit;

namespace Tests.SharedControl
{
    /// <summary>
    /// The catalog grid's logic that runs without WPF: the row handed to the hosts, the pasted
    /// text, and the dialog picked for a database error.
    /// </summary>
    public class CatalogGridTests
    {
        [Fact]
        public void ARowOfTheCatalogLayoutGivesTheHostItsTexts()
        {
            var table = new DataTable("PB");
            // Every column but RECNUM is a string column, and the row values below follow this
            // order of names.
            foreach (string name in new[] { "CATALOG", "MANUFACTURER", "DESCRIPTION", "TYPE", "STYLE", "CONTACTS",
                "MISCELLANEOUS2", "ASSEMBLYCODE", "ASSEMBLYLIST", "ASSEMBLYQUANTITY", "USER1", "USER2", "USER3",
                "TEXTVALUE", "WEBLINK", "WDBLKNAM", "SYMBOL2D", "SYMBOL3D" })
            {
                table.Columns.Add(name);
            }
            // RECNUM is typed int, so the expected RecNum of "7" shows that the number comes back
            // as text.
            table.Columns.Add("RECNUM", typeof(int));
            // The null cells (CONTACTS, ASSEMBLYLIST and SYMBOL3D among them) come back as empty
            // strings, as the expected array below shows.
            DataRow row = table.Rows.Add("PB-100", "ACME", "Push button", "FLUSH", "GREEN", null, null, "PB-200", null,
                null, null, null, null, "START", "http://example.com/pb", "PB11", "HPB11;VPB11", null, 7);

            RowInfo info = CatalogGrid.GetRowInfo("PB", row);
            // The table has no RATING column yet, so Rating comes back as the empty string.
            Assert.Equal(new[] { "PB", "PB-100", "ACME", "Push button", "PB-200", "", "START", "http://example.com/pb", "PB11", "HPB11;VPB11", "", "7", "" },
                new[] { info.FamilyName, info.CatalogNum, info.Mfg, info.Desc, info.AssemblyCode, info.AssemblyList, info.TextVal,
                    info.Weblink, info.BlkNames, info.Symbol2DNames, info.Symbol3DNames, info.RecNum, info.Rating });

            // The column is added after the row already exists, and once it is set, the same row
            // yields its rating.
            table.Columns.Add("RATING");
            row["RATING"] = "10A";
            Assert.Equal("10A", CatalogGrid.GetRowInfo("PB", row).Rating);
        }

        [Fact]
        public void PastedTextIsSplitIntoRowsAndTabbedCells()
        {
            // The final line break yields a third row that holds one empty cell. The second line's
            // leading tab gives an empty first cell, but its trailing tab leaves no empty cell at
            // its end.
            List<string[]> rows = CatalogGrid.ParseClipboardData("PB-100\tACME\r\n\tNORDEL\t\r\n");
            Assert.Equal(3, rows.Count);
            Assert.Equal(new[] { "PB-100", "ACME" }, rows[0]);
            Assert.Equal(new[] { "", "NORDEL" }, rows[1]);
            Assert.Equal(new[] { "" }, rows[2]);
        }

        /// <summary>
        /// Takes the place of the dialog host: each popup is appended to Shown as its type and
        /// message, and 0 is returned without any window being opened.
        /// </summary>
        private class RecordingDialogHost : TaskDialogHost
        {
            public readonly List<Tuple<TaskDialogType, string>> Shown = new List<Tuple<TaskDialogType, string>>();

            protected override int PopupInternal(IntPtr hWndParent, string message, TaskDialogType type)
            {
                Shown.Add(Tuple.Create(type, message));
                return 0;
            }
        }

        [Fact]
        public void EachDatabaseErrorGetsItsDialog()
        {
            var host = new RecordingDialogHost();
            try
            {
                // The keys are exception instances, so every case is a separate entry. The timeout
                // with number -2 falls to the generic dialog, and a plain IOException gets the
                // same access-error dialog as AceDataAccessException.
                var cases = new Dictionary<Exception, TaskDialogHost.TaskDialogType>
                {
                    { new AceDbSqlAuthenticationException("login", 18456), TaskDialogHost.TaskDialogType.InvalidAuthentication },
                    { new AceDbSqlConnectionException("no server", 53), TaskDialogHost.TaskDialogType.DatabaseConnectionError },
                    { new AceDbSqlDbInaccessibleException("no access", 4060), TaskDialogHost.TaskDialogType.DatabaseInaccessibleError },
                    { new AceDbValidationException("no tables"), TaskDialogHost.TaskDialogType.DatabaseInvalidSchemaError },
                    { new AceDbSqlPermissionDeniedException("denied", 229), TaskDialogHost.TaskDialogType.DatabasePermissionDenied },
                    { new AceDbSqlTimeoutException("timeout", -2), TaskDialogHost.TaskDialogType.DatabaseGenericError },
                    { new AceDataAccessException("locked"), TaskDialogHost.TaskDialogType.DatabaseAccessError },
                    { new IOException("gone"), TaskDialogHost.TaskDialogType.DatabaseAccessError },
                };
                foreach (var pair in cases)
                {
                    CatalogGrid.DatabaseConnectionErrorPopup(pair.Key);
                    // Only the newest entry is checked, so each call must record at least one
                    // dialog for this check to see its own result.
                    Assert.Equal(pair.Value, host.Shown.Last().Item1);
                }
                // Exactly one case maps to the generic dialog, and its message must carry the
                // error number -2.
                Assert.Contains("-2", host.Shown.Single(s => s.Item1 == TaskDialogHost.TaskDialogType.DatabaseGenericError).Item2);

                // The generic dialog names the footprint database and tells the inner error.
                CatalogGrid.DatabaseConnectionErrorPopup(new AceDataAccessException("failed", new IOException("disk gone")), null, AceDbType.Footprint);
                // The expected text is the footprint header, then the separator character written
                // in the literal, then the inner IOException's message rather than the outer
                // "failed".
                Assert.Equal(SharedStringResource.taskDlgFPDatabaseAccessErrorHeader + "അdisk gone", host.Shown.Last().Item2);
            }
            finally
            {
                TaskDialogHost.ReleaseInstance();
            }
        }
    }
}
