/*
 * Loads task dialogs by key from the shared template source and checks that each key the callers
 * pass exists and gives the buttons and text they expect. Load passes an empty value dictionary
 * when none is given, and Ids reads the button ids of a loaded dialog in their order.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.ACE;
using Autodesk.Windows;
using Xunit;

namespace Tests.TaskDialogTemplatesTests
{
    public class TaskDialogTemplatesTests
    {
        static TaskDialog Load(string key, Dictionary<string, string> values = null)
        {
            return TaskDialog.CreateFromFile(AceTaskDialogsRef.Source(), key, values ?? new Dictionary<string, string>());
        }

        static int[] Ids(string key)
        {
            return Load(key).Buttons.Select(b => b.Id).ToArray();
        }

        [Fact]
        public void Templates_HoldEveryKeyTheCallersPassWithTheAnswersTheyTest()
        {
            // These keys only have to load with at least one button. The keys after the loop must
            // give exactly these ids in this order.
            foreach (string key in new[] { "Standard.DBConnectionError", "AceDBEditor.OutOfMemory", "AceDBEditor.RefNotFound",
                "AceDBEditor.DataError", "AceDBEditor.ColNameExist", "AceDBEditor.DeleteFixedColumn", "AceDBEditor.CopyTable",
                "AceDBEditor.OperationFailed", "CatalogBrowser.BlankOkDialog", "CatalogBrowser.BlankCloseDialog",
                "CatalogBrowser.SymbolNotInSearchPath", "CatalogBrowser.CommandStillRunning", "CatalogBrowser.UnsupportedCommand" })
            {
                Assert.NotEmpty(Ids(key));
            }
            Assert.Equal(new[] { 6, 7 }, Ids("AceDBEditor.DeleteTable"));
            Assert.Equal(new[] { 6, 7 }, Ids("AceDBEditor.DeleteColumn"));
            Assert.Equal(new[] { 6, 7, 2 }, Ids("AceDBEditor.TableUpdate"));
            Assert.Equal(new[] { 1001, 1002, 1003 }, Ids("AceDBEditor.SaveTables"));
            Assert.Equal(new[] { 1001, 1002, 2 }, Ids("CatalogBrowser.ConfirmAssociate"));
        }

        [Fact]
        public void Templates_TakeTheValuesTheCallersFill()
        {
            TaskDialog failed = Load("AceDBEditor.OperationFailed", new Dictionary<string, string> { { "operation", "Save table" } });
            TaskDialog blank = Load("CatalogBrowser.BlankOkDialog", new Dictionary<string, string>
                { { "window_title", "T" }, { "main_instruction", "H" }, { "content_text", "C" } });

            // Each value fills the placeholder named by its key: "operation" goes into the main
            // instruction ahead of " failed.", and the blank dialog takes its title, instruction
            // and content text whole from the values.
            Assert.Equal("Save table failed.", failed.MainInstruction);
            Assert.Equal(new[] { "T", "H", "C" }, new[] { blank.WindowTitle, blank.MainInstruction, blank.ContentText });
            // The table and column names only have to appear somewhere in the instruction text.
            Assert.Contains("T1", Load("AceDBEditor.TableUpdate", new Dictionary<string, string> { { "tableName", "T1" } }).MainInstruction);
            Assert.Contains("COL", Load("AceDBEditor.DeleteColumn", new Dictionary<string, string> { { "colName", "COL" } }).MainInstruction);
        }
    }
}
