/*
 * Drives the database editor's EditorForm the way a user would, by calling its private handlers
 * through reflection. Each test gets a new database file with known default, IEC and NEC tables,
 * named in ACE_STANDARDS_DB, and a form that is already shown. Task dialogs are answered by
 * TaskDialog.PresetAnswer from the _answers map, and each one is logged in _dialogs. Modal
 * WinForms dialogs are answered by a 50 ms timer that runs the actions Answer queues, in order.
 * Results are checked by reloading tables straight from the file through Stored. Dispose clears
 * every process-wide setting and deletes the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Electrical;
using Xunit;

namespace Tests.AeDbEditor
{
    /// <summary>
    /// The tests share the clipboard, the database setting of the host and the task dialog answers.
    /// </summary>
    [CollectionDefinition("AeDbEditor", DisableParallelization = true)]
    public class AeDbEditorCollection
    {
    }

    /// <summary>
    /// Each job of the AEDbEditor command, on the form the command builds, against a database made
    /// here and named to the host's LISP routine through ACE_STANDARDS_DB.
    /// </summary>
    [Collection("AeDbEditor")]
    public class EditorFormTests : IDisposable
    {
        /// <summary>
        /// The _NEC suffix puts these three tables under the NEC node of the tree, as
        /// ListsTheTablesGroupedByStandard checks.
        /// </summary>
        const string Amp = "AMP_CU_THHN_NEC", Calc = "MOTOR_I_CALC_NEC", Map = "MOTOR_I_MAP_NEC";
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own database file.
        /// </summary>
        readonly string _path = Path.Combine(Path.GetTempPath(), "aedb" + Guid.NewGuid().ToString("N") + ".mdb");
        /// <summary>
        /// Holds the TemplateKey of each task dialog, in the order the dialogs were shown.
        /// </summary>
        readonly List<string> _dialogs = new List<string>();
        /// <summary>
        /// Answers by template key; a key with no entry is answered with 1.
        /// </summary>
        readonly Dictionary<string, int> _answers = new Dictionary<string, int>();
        /// <summary>
        /// Actions for the modal WinForms dialogs, consumed one per dialog in the order they open.
        /// </summary>
        readonly Queue<Action<Form>> _forms = new Queue<Action<Form>>();
        /// <summary>
        /// A WinForms timer ticks on the UI thread through the message loop, so it also fires while
        /// a modal dialog runs its own loop.
        /// </summary>
        readonly Timer _timer = new Timer { Interval = 50 };
        EditorForm _form;

        public EditorFormTests()
        {
            // The database starts as an empty file. WIRESIZE has only ID and SIZE, FEED_IEC has no
            // ID column, FILL_IEC has no rows, and each DEFAULT cell of the calc table starts as
            // NULL.
            File.WriteAllBytes(_path, new byte[0]);
            DBInterface db = new DBInterface(_path);
            foreach (string sql in new[] {
                "CREATE TABLE [WIRESIZE] ([ID] INTEGER PRIMARY KEY, [SIZE] TEXT(255))",
                "CREATE TABLE [" + Amp + "] ([ID] INTEGER PRIMARY KEY, [SIZE] TEXT(255), [SIZE_DESC] TEXT(255), [A60] NUMBER)",
                "INSERT INTO [" + Amp + "] VALUES (1, '14', '14 AWG', 15), (2, '12', '12 AWG', 20)",
                "CREATE TABLE [" + Calc + "] ([ID] INTEGER PRIMARY KEY, [TYPE] TEXT(255), [V115] NUMBER, [DEFAULT] TEXT(255))",
                "INSERT INTO [" + Calc + "] VALUES (1, '1PH', 9.8, NULL), (2, '3PH', 16, NULL)",
                "CREATE TABLE [" + Map + "] ([ID] INTEGER PRIMARY KEY, [VOLTS] NUMBER, [CODE] TEXT(255))",
                "INSERT INTO [" + Map + "] VALUES (1, 115, 'V115')",
                "CREATE TABLE [FEED_IEC] ([NAME] TEXT(255))",
                "INSERT INTO [FEED_IEC] VALUES ('A')",
                "CREATE TABLE [FILL_IEC] ([ID] INTEGER PRIMARY KEY, [SIZE] TEXT(255))" })
                db.ExecuteCommand(sql);
            // The editor finds its database through this variable, so it is set before EditorForm
            // is built.
            Environment.SetEnvironmentVariable("ACE_STANDARDS_DB", _path);
            Autodesk.Windows.TaskDialog.PresetAnswer = d =>
            {
                _dialogs.Add(d.TemplateKey);
                int answer;
                // Each dialog's key is logged before its answer is chosen, so _dialogs also lists
                // dialogs that had no preset answer.
                return _answers.TryGetValue(d.TemplateKey, out answer) ? answer : 1;
            };
            // Answers the modal WinForms dialogs of the editor in the order they open.
            _timer.Tick += (s, e) =>
            {
                // Acts on the newest modal form, and only when an action is queued; otherwise the
                // dialog is left open and checked again on the next tick.
                Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                if (dialog != null && _forms.Count > 0)
                    _forms.Dequeue()(dialog);
            };
            _timer.Start();
            _form = new EditorForm();
            _form.Show();
        }

        public void Dispose()
        {
            // The timer is stopped before the form goes away, and the process-wide hooks are reset
            // so the next test starts clean.
            _timer.Dispose();
            _form.Dispose();
            Autodesk.Windows.TaskDialog.PresetAnswer = null;
            Environment.SetEnvironmentVariable("ACE_STANDARDS_DB", null);
            // Only the catalog lookup test sets this variable, but every test clears it.
            Environment.SetEnvironmentVariable("ACE_CATALOG_LOOKUP_ANSWER", null);
            File.Delete(_path);
        }

        static object Call(object target, string method, params object[] args)
        {
            // Finds a non-public instance method by name and invokes it; a wrong name makes
            // GetMethod return null, and any exception thrown inside arrives wrapped in a
            // TargetInvocationException.
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
        }

        static T Field<T>(object target, string name)
        {
            // Reads a non-public instance field by name and casts it to T.
            return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        /// <summary>Fills the next modal dialog's controls by name and presses OK.</summary>
        void Answer(params string[] nameValues)
        {
            // nameValues alternates control names and values. A ComboBox value is an index, so
            // "dataType_cbox", "1" selects item 1, which InsertsANumberAndATextColumn shows gives
            // a double column. Other controls get the value as Text.
            _forms.Enqueue(dialog =>
            {
                for (int i = 0; i < nameValues.Length; i += 2)
                {
                    Control c = Field<Control>(dialog, nameValues[i]);
                    if (c is ComboBox)
                        ((ComboBox)c).SelectedIndex = int.Parse(nameValues[i + 1]);
                    else
                        c.Text = nameValues[i + 1];
                }
                Call(dialog, "ok_btn_Click", null, EventArgs.Empty);
            });
        }

        TreeView Tree { get { return Field<TreeView>(_form, "tableTree"); } }
        CustomTabControl Tabs { get { return Field<CustomTabControl>(_form, "tableTab"); } }

        DataGridView Open(string table)
        {
            // Relies on openTableTab selecting the tab it opens or finds, and returns that tab's
            // grid.
            Call(_form, "openTableTab", table);
            return ((TableTabPage)Tabs.SelectedTab).GridView.DGV;
        }

        static NavigatorDGVUserControl Navigator(DataGridView dgv)
        {
            // The navigator control that owns the row and column menus is the grid's parent.
            return (NavigatorDGVUserControl)dgv.Parent;
        }

        /// <summary>Types a value into a cell and leaves the row, as a user does.</summary>
        static void Type(DataGridView dgv, int row, string column, string text)
        {
            dgv.CurrentCell = dgv.Rows[row].Cells[column];
            // The cell is edited through the editing control and marked dirty, so EndEdit pushes
            // the text into the row.
            dgv.BeginEdit(true);
            dgv.EditingControl.Text = text;
            dgv.NotifyCurrentCellDirty(true);
            dgv.EndEdit();
            ((BindingSource)dgv.DataSource).EndEdit();
        }

        /// <summary>
        /// Clears the grid's selection first, so only the rows passed in end up selected.
        /// </summary>
        static void Select(DataGridView dgv, params int[] rows)
        {
            dgv.ClearSelection();
            foreach (int row in rows)
                dgv.Rows[row].Selected = true;
        }

        static void SelectColumns(DataGridView dgv, params string[] columns)
        {
            // Selecting whole columns needs the column-header selection mode.
            dgv.SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
            dgv.ClearSelection();
            foreach (string column in columns)
                dgv.Columns[column].Selected = true;
        }

        void Save(int answer)
        {
            // Sets how the save dialog is answered before saving. As
            // SaveWritesTheCurrentTableOrAllOrNothing traces it, 1003 writes nothing, 1001 writes
            // only the current tab's table, and 1002 writes every table.
            _answers["AceDBEditor.SaveTables"] = answer;
            Call(_form, "saveBtn_Click", null, EventArgs.Empty);
        }

        void SelectTable(string table)
        {
            // Flattens the group nodes' children and selects the first table node with that text;
            // First throws if there is none.
            Tree.SelectedNode = Tree.Nodes.Cast<TreeNode>().SelectMany(g => g.Nodes.Cast<TreeNode>()).First(n => n.Text == table);
        }

        DataTable Stored(string table)
        {
            DataSet ds = new DataSet();
            // A new DBInterface reads the file directly, so the table reflects what was saved and
            // not the form's data in memory.
            new DBInterface(_path).LoadTable(table, ds);
            return ds.Tables[table];
        }

        static string[] Names(IEnumerable<object> items)
        {
            // Turns tree nodes, data columns and grid columns into their names; any other item
            // makes the cast throw.
            return items.Select(i => i is TreeNode ? ((TreeNode)i).Text : i is DataColumn ? ((DataColumn)i).ColumnName : ((DataGridViewColumn)i).Name).ToArray();
        }

        [Fact]
        public void ListsTheTablesGroupedByStandard()
        {
            // The groups are Default, IEC and NEC, and WIRESIZE, which has no suffix, falls under
            // Default.
            Assert.Equal(new[] { "Default", "IEC", "NEC" }, Names(Tree.Nodes.Cast<object>()));
            Assert.Equal(new[] { "WIRESIZE" }, Names(Tree.Nodes[0].Nodes.Cast<object>()));
            Assert.Equal(new[] { "FEED_IEC", "FILL_IEC" }, Names(Tree.Nodes[1].Nodes.Cast<object>()));
            Assert.Equal(new[] { Amp, Calc, Map }, Names(Tree.Nodes[2].Nodes.Cast<object>()));
        }

        [Fact]
        public void ADatabaseThatCannotBeOpenedShowsTheErrorAndNoForm()
        {
            // Points the variable at a file that does not exist, then runs the command itself.
            Environment.SetEnvironmentVariable("ACE_STANDARDS_DB", _path + ".missing");
            int forms = Application.OpenForms.Count;
            AeDBEditor.aedbeditor();
            // The only dialog shown is the connection error, and no form is left open.
            Assert.Equal(new[] { "Standard.DBConnectionError" }, _dialogs);
            Assert.Equal(forms, Application.OpenForms.Count);
        }

        [Fact]
        public void OpensATableInATabWithoutItsIdColumn()
        {
            DataGridView dgv = Open(Amp);
            // The ID column is not shown, so the grid starts with SIZE.
            Assert.Equal(new[] { "SIZE", "SIZE_DESC", "A60" }, Names(dgv.Columns.Cast<object>()));
            Assert.Equal("14 AWG", dgv.Rows[0].Cells["SIZE_DESC"].Value);
            // WIRESIZE opens read-only, and a second tab is opened for it.
            Assert.True(Open("WIRESIZE").ReadOnly);
            Assert.Equal(2, Tabs.TabCount);
        }

        [Fact]
        public void TheCodeOfAMotorCurrentMapPicksAColumnOfItsCalcTable()
        {
            DataGridViewComboBoxColumn code = (DataGridViewComboBoxColumn)Open(Map).Columns["CODE"];
            // The CODE combo lists an empty entry, then the calc table's columns without ID and
            // TYPE.
            Assert.Equal(new[] { "", "V115", "DEFAULT" }, (string[])code.DataSource);
        }

        [Fact]
        public void EditingADefaultCellLooksUpTheCatalog()
        {
            // This variable supplies the catalog lookup's answer, in the list form shown.
            Environment.SetEnvironmentVariable("ACE_CATALOG_LOOKUP_ANSWER", "(\"AB\" \"800T-A1A\")");
            DataGridView dgv = Open(Calc);
            // The lookup dialog must be a LookUpSelection and is confirmed with OK.
            _forms.Enqueue(dialog => { Assert.IsType<LookUpSelection>(dialog); Call(dialog, "ok_btn_Click", null, EventArgs.Empty); });
            dgv.CurrentCell = dgv.Rows[0].Cells["DEFAULT"];
            // The cell is not edited in place: BeginEdit returns false, the lookup runs instead,
            // and its result becomes the cell value.
            Assert.False(dgv.BeginEdit(true));
            // An empty queue shows that the lookup dialog was actually opened.
            Assert.Empty(_forms);
            Assert.Equal("WDBLKNAM=CB;MFG=AB;CAT=800T-A1A", dgv.CurrentCell.Value);
            ((BindingSource)dgv.DataSource).EndEdit();
            // The value is written to the file only after the row edit is ended and the table is
            // saved.
            Save(1001);
            Assert.Equal("WDBLKNAM=CB;MFG=AB;CAT=800T-A1A", Stored(Calc).Rows[0]["DEFAULT"]);
        }

        /// <summary>Enters the grid's new row through the row menu, as a click on it does.</summary>
        static void EnterNewRow(DataGridView dgv)
        {
            // Calls the row menu's add handler, then DoEvents runs the messages it posts.
            Call(Navigator(dgv), "addNewRecordToolStripMenuItem_Click", null, EventArgs.Empty);
            Application.DoEvents();
        }

        /// <summary>Moves to another row, as a click on it does, and lets the grid settle.</summary>
        static void Leave(DataGridView dgv)
        {
            // Moving the current cell to row 0 ends the edit of the row being left.
            dgv.CurrentCell = dgv.Rows[0].Cells[0];
            Application.DoEvents();
        }

        [Fact]
        public void ARowTypedIntoTheNewRowIsAddedOnSave()
        {
            DataGridView dgv = Open(Amp);
            // The first new row is entered and left empty; the second gets "10".
            EnterNewRow(dgv);
            Leave(dgv);
            EnterNewRow(dgv);
            dgv.BeginEdit(true);
            dgv.EditingControl.Text = "10";
            dgv.EndEdit();
            Leave(dgv);
            Assert.Equal(4, dgv.Rows.Count);
            Save(1001);
            DataTable stored = Stored(Amp);
            // Only the row holding "10" is written, giving three stored rows; the row left empty
            // is not saved.
            Assert.Equal(3, stored.Rows.Count);
            // Skipping ID, the new row holds "10" and nulls for the cells never typed into.
            Assert.Equal(new object[] { "10", DBNull.Value, DBNull.Value }, stored.Rows[2].ItemArray.Skip(1));
        }

        [Fact]
        public void SaveWritesTheCurrentTableOrAllOrNothing()
        {
            // Both tables are changed, and Calc, opened last, is the current tab.
            Type(Open(Amp), 0, "A60", "16.5");
            Type(Open(Calc), 0, "V115", "10.5");
            // With 1003 neither table changes, with 1001 only Calc is written, and with 1002 Amp's
            // 16.5 is written too.
            Save(1003);
            Assert.Equal(15.0, Stored(Amp).Rows[0]["A60"]);
            Assert.Equal(9.8, Stored(Calc).Rows[0]["V115"]);
            Save(1001);
            Assert.Equal(15.0, Stored(Amp).Rows[0]["A60"]);
            Assert.Equal(10.5, Stored(Calc).Rows[0]["V115"]);
            Save(1002);
            Assert.Equal(16.5, Stored(Amp).Rows[0]["A60"]);
        }

        [Fact]
        public void ADeletedRowIsDeletedOnSave()
        {
            DataGridView dgv = Open(Amp);
            Select(dgv, 0);
            // Deletes the selected first row through the row menu; after the save only ID 2 is
            // left.
            Call(Navigator(dgv), "deleteRecordToolStripMenuItem_Click", null, EventArgs.Empty);
            Save(1001);
            Assert.Equal(new object[] { 2L }, Stored(Amp).Rows.Cast<DataRow>().Select(r => r["ID"]));
        }

        [Fact]
        public void CutRowsArePastedBackAsNewRows()
        {
            DataGridView dgv = Open(Amp);
            Select(dgv, 0);
            Call(Navigator(dgv), "cutToolStripMenuItem_Click", null, EventArgs.Empty);
            // Cut puts the table name, "::" and the row's tab-separated values, without ID, on the
            // clipboard.
            Assert.Equal(Amp + "::14\t14 AWG\t15", Clipboard.GetText());
            // Pasting adds the row back as new; after the save it has ID 3 and the cut row with ID
            // 1 is gone.
            Call(Navigator(dgv), "pasteToolStripMenuItem2_Click", null, EventArgs.Empty);
            dgv.CurrentCell = dgv.Rows[0].Cells[0];
            Save(1001);
            DataTable stored = Stored(Amp);
            Assert.Equal(new object[] { 2L, 3L }, stored.Rows.Cast<DataRow>().Select(r => r["ID"]));
            Assert.Equal(new object[] { 3L, "14", "14 AWG", 15.0 }, stored.Rows[1].ItemArray);
        }

        [Fact]
        public void ARowWithAnEmptyFirstCellIsPastedIntoItsColumns()
        {
            DataGridView dgv = Open(Amp);
            // SIZE of row 0 is emptied before the row is copied.
            Type(dgv, 0, "SIZE", "");
            Select(dgv, 0);
            Call(Navigator(dgv), "copyToolStripMenuItem2_Click", null, EventArgs.Empty);
            Call(Navigator(dgv), "pasteToolStripMenuItem2_Click", null, EventArgs.Empty);
            dgv.CurrentCell = dgv.Rows[0].Cells[0];
            Save(1001);
            // The pasted row, ID 3, keeps the empty SIZE as null, and the later values stay in
            // their own columns.
            Assert.Equal(new object[] { 3L, DBNull.Value, "14 AWG", 15.0 }, Stored(Amp).Rows[2].ItemArray);
        }

        [Fact]
        public void ClosingAChangedTabAsksToSaveIt()
        {
            Type(Open(Amp), 0, "A60", "16.5");
            // Cancel on the save question keeps the form and its tab open.
            _answers["AceDBEditor.TableUpdate"] = (int)DialogResult.Cancel;
            _form.Close();
            Assert.Equal(1, Tabs.TabCount);
            _answers["AceDBEditor.TableUpdate"] = (int)DialogResult.No;
            // A middle click closes the tab; the answer No drops the change, so the file keeps 15.
            Call(Tabs, "OnMouseClick", new MouseEventArgs(MouseButtons.Middle, 1, 0, 0, 0));
            Assert.Equal(0, Tabs.TabCount);
            Assert.Equal(15.0, Stored(Amp).Rows[0]["A60"]);
            Type(Open(Amp), 0, "A60", "16.5");
            _answers["AceDBEditor.TableUpdate"] = (int)DialogResult.Yes;
            // The answer Yes saves the change before the tab closes.
            Call(Tabs, "OnMouseClick", new MouseEventArgs(MouseButtons.Middle, 1, 0, 0, 0));
            Assert.Equal(0, Tabs.TabCount);
            Assert.Equal(16.5, Stored(Amp).Rows[0]["A60"]);
        }

        [Fact]
        public void DeletingATableAsksFirst()
        {
            Open(Map);
            SelectTable(Map);
            // No leaves the table in the file.
            _answers["AceDBEditor.DeleteTable"] = (int)DialogResult.No;
            Call(_form, "deleteTable");
            Assert.NotNull(Stored(Map));
            _answers["AceDBEditor.DeleteTable"] = (int)DialogResult.Yes;
            // Yes drops the table, removes its tree node and closes its open tab.
            Call(_form, "deleteTable");
            Assert.Equal(new[] { Amp, Calc }, Names(Tree.Nodes[2].Nodes.Cast<object>()));
            Assert.Equal(0, Tabs.TabCount);
            List<string> tables = new DBInterface(_path).GetTableList();
            Assert.DoesNotContain(Map, tables);
        }

        [Fact]
        public void APastedTableIsCopiedUnderAFreeName()
        {
            SelectTable(Amp);
            Call(_form, "tableCopy");
            // Two names are queued: Calc is taken, so the CopyTable dialog is shown and the second
            // rename dialog gets the free name.
            Answer("newName_txt", Calc);
            Answer("newName_txt", "AMP_AL_THHN_NEC");
            Call(_form, "pasteTable");
            Assert.Equal(new[] { "AceDBEditor.CopyTable" }, _dialogs);
            Assert.Contains("AMP_AL_THHN_NEC", Names(Tree.Nodes[2].Nodes.Cast<object>()));
            DataTable copy = Stored("AMP_AL_THHN_NEC");
            // The copy holds the same rows, IDs included.
            Assert.Equal(Stored(Amp).Rows.Cast<DataRow>().Select(r => r.ItemArray), copy.Rows.Cast<DataRow>().Select(r => r.ItemArray));
            // The copy's ID is its key again.
            Assert.Throws<Exception>(() => new DBInterface(_path).ExecuteCommand("INSERT INTO [AMP_AL_THHN_NEC] ([ID]) VALUES (1)"));
        }

        [Fact]
        public void InsertsANumberAndATextColumn()
        {
            DataGridView dgv = Open(Calc);
            // Index 1 of the type combo makes a double column, and index 0 a text column; new
            // columns are appended at the end.
            Answer("newColName_tbox", "V230", "dataType_cbox", "1");
            Call(Navigator(dgv), "insertColumnToolStripMenuItem_Click", null, EventArgs.Empty);
            Answer("newColName_tbox", "NOTE", "dataType_cbox", "0");
            Call(Navigator(dgv), "insertColumnToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "TYPE", "V115", "DEFAULT", "V230", "NOTE" }, Names(dgv.Columns.Cast<object>()));
            DataTable stored = Stored(Calc);
            Assert.Equal(typeof(double), stored.Columns["V230"].DataType);
            Assert.Equal(typeof(string), stored.Columns["NOTE"].DataType);
        }

        [Fact]
        public void AnEmptyOrTakenColumnNameIsRefused()
        {
            DataGridView dgv = Open(Calc);
            // "v115" is refused because it matches V115 regardless of case.
            Answer("newColName_tbox", "v115", "dataType_cbox", "1");
            Call(Navigator(dgv), "insertColumnToolStripMenuItem_Click", null, EventArgs.Empty);
            // A blank name is refused with a different dialog, OperationFailed.
            Answer("newColName_tbox", " ", "dataType_cbox", "0");
            Call(Navigator(dgv), "insertColumnToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "AceDBEditor.ColNameExist", "AceDBEditor.OperationFailed" }, _dialogs);
            Assert.Equal(new[] { "ID", "TYPE", "V115", "DEFAULT" }, Names(Stored(Calc).Columns.Cast<object>()));
        }

        /// <summary>Types a name into the box over the selected column's header and presses Enter.</summary>
        static void Rename(DataGridView dgv, string column, string name)
        {
            SelectColumns(dgv, column);
            Call(Navigator(dgv), "renameColumnToolStripMenuItem_Click", null, EventArgs.Empty);
            // Single requires the rename box to be the navigator's only TextBox.
            TextBox box = Navigator(dgv).Controls.OfType<TextBox>().Single();
            box.Text = name;
            // Enter in the box commits the new name; DoEvents then lets the grid update.
            Call(Navigator(dgv), "renameText_KeyDown", box, new KeyEventArgs(Keys.Return));
            Application.DoEvents();
        }

        [Fact]
        public void RenamesAColumnInTheDatabaseAndTheGrid()
        {
            DataGridView dgv = Open(Calc);
            Rename(dgv, "V115", "V120");
            // Index 1 is V115's place, since the hidden ID column is not counted.
            Assert.Equal("V120", dgv.Columns[1].HeaderText);
            Assert.Equal(new[] { "ID", "TYPE", "V120", "DEFAULT" }, Names(Stored(Calc).Columns.Cast<object>()));
        }

        [Fact]
        public void RenamingAColumnRefusesAnEmptyOrTakenName()
        {
            DataGridView dgv = Open(Calc);
            // "type" clashes with TYPE, and a blank name also reports ColNameExist, unlike the
            // OperationFailed an insert gives.
            Rename(dgv, "V115", "type");
            Rename(dgv, "V115", " ");
            Assert.Equal(new[] { "AceDBEditor.ColNameExist", "AceDBEditor.ColNameExist" }, _dialogs);
            Assert.Equal("V115", dgv.Columns[1].HeaderText);
            Assert.Equal(new[] { "ID", "TYPE", "V115", "DEFAULT" }, Names(Stored(Calc).Columns.Cast<object>()));
        }

        [Fact]
        public void ACopiedColumnGetsTheValuesOnSave()
        {
            DataGridView dgv = Open(Calc);
            SelectColumns(dgv, "V115");
            Answer("newColName_txt", "V120");
            // The copied column V120 gets V115's values only when the table is saved.
            Call(Navigator(dgv), "copyColumnToolStripMenuItem_Click", null, EventArgs.Empty);
            Save(1001);
            Assert.Equal(new object[] { 9.8, 16.0 }, Stored(Calc).Rows.Cast<DataRow>().Select(r => r["V120"]));
        }

        [Fact]
        public void DeletesAColumnButNotAFixedOne()
        {
            DataGridView dgv = Open(Calc);
            SelectColumns(dgv, "TYPE", "V115");
            _answers["AceDBEditor.DeleteColumn"] = (int)DialogResult.Yes;
            // TYPE is a fixed column and is refused with DeleteFixedColumn, while V115 is dropped
            // from both the file and the grid.
            Call(Navigator(dgv), "deleteColumnToolStripMenuItem_Click", null, EventArgs.Empty);
            Assert.Contains("AceDBEditor.DeleteFixedColumn", _dialogs);
            Assert.Equal(new[] { "ID", "TYPE", "DEFAULT" }, Names(Stored(Calc).Columns.Cast<object>()));
            Assert.Equal(new[] { "TYPE", "DEFAULT" }, Names(dgv.Columns.Cast<object>()));
        }

        [Fact]
        public void ATableWithoutIdCannotSaveAChangedRow()
        {
            Type(Open("FEED_IEC"), 0, "NAME", "B");
            // FEED_IEC has no ID column, so saving the changed row fails with OperationFailed. The
            // tab stays modified, and the file keeps "A".
            Save(1001);
            Assert.Equal(new[] { "AceDBEditor.SaveTables", "AceDBEditor.OperationFailed" }, _dialogs);
            Assert.True(((TableTabPage)Tabs.SelectedTab).GridView.Modified);
            Assert.Equal("A", Stored("FEED_IEC").Rows[0]["NAME"]);
        }

        [Fact]
        public void AFailedStatementLeavesTheChangesPending()
        {
            DBInterface db = new DBInterface(_path);
            DataSet ds = new DataSet();
            db.LoadTable(Amp, ds);
            DataTable table = ds.Tables[Amp];
            table.Rows[0]["SIZE"] = "16";
            // Dropping a column the loaded table still holds makes the update fail.
            db.DropColumn(Amp, "A60");
            Assert.ThrowsAny<Exception>(() => db.UpdateDatabase(table));
            // The failed update keeps the row's change pending.
            Assert.NotNull(table.GetChanges());
        }

        [Fact]
        public void ANumberIsSavedWithAPointUnderACommaCulture()
        {
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator; the previous culture is restored in
            // finally.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                DBInterface db = new DBInterface(_path);
                DataSet ds = new DataSet();
                db.LoadTable(Amp, ds);
                ds.Tables[Amp].Rows[0]["A60"] = 16.5;
                db.UpdateDatabase(ds.Tables[Amp]);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
            // Reading back 16.5 shows the value was written with a point.
            Assert.Equal(16.5, Stored(Amp).Rows[0]["A60"]);
        }

        [Fact]
        public void AnEmptyTableNumbersItsFirstRowOne()
        {
            DBInterface db = new DBInterface(_path);
            DataSet ds = new DataSet();
            db.LoadTable("FILL_IEC", ds);
            DataTable table = ds.Tables["FILL_IEC"];
            // On an empty table GetMax returns 0, so the first added row, given a null ID, is
            // saved with ID 1.
            Assert.Equal(0L, db.GetMax(table.Columns["ID"]));
            table.Rows.Add(null, "8");
            db.UpdateDatabase(table);
            Assert.Equal(1L, Stored("FILL_IEC").Rows[0]["ID"]);
        }
    }
}
