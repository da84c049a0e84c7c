/*
 * Shows a window that lists database tables in a grouped tree and edits each opened table in its
 * own grid tab. The constructor fills the tree from dbinterface. Opening a table loads it into the
 * shared dataset, binds it to a new tab page and routes that grid's column and cell events back to
 * this form. Each open tab has a DataTable of the same name in dataset; tab text is that name plus
 * padding from wrapString, so tab lookups wrap the name and readers Trim it off. Cell edits stay
 * in the DataSet until Save or a tab close writes them with UpdateDatabase, while column add,
 * rename, copy and delete call dbinterface first and then patch the DataSet and rebind the grid.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.Windows;
using AceLoader;
using AceMgdUtils;

namespace Autodesk.Electrical
{
	public class EditorForm : System.Windows.Forms.Form
	{
		private const string ACEHELPTOPIC= "electrical_standards_database_editor_dialog";
		/// <summary>
		/// Read once per form instance when it is created; HelpManual pairs it with the topic
		/// constant above.
		/// </summary>
		private string ACEHELPFILENAME= AceLoader.UIUtils.GetHelpFile();

		/// <summary>
		/// Values compared with the SaveTables dialog result in saveBtn_Click; any result other
		/// than SAVECURRENT or SAVEALL saves nothing.
		/// </summary>
		private const int SAVECURRENT		= 1001; 
		private const int SAVEALL			= 1002; 
		private const int CANCEL			= 1003; 
		/// <summary>
		/// firstRun is true only while populateTableList loads the stored list, so those names go
		/// into the tree as they are; later inserts pass through getNewName. dbConnError records
		/// that the stored list could not be read.
		/// </summary>
		private bool firstRun, dbConnError;

		private DBInterface dbinterface;
		/// <summary>
		/// Holds the DataTable of every open tab under its table name; closing a tab removes it, so
		/// a table opened again is loaded anew by LoadTable.
		/// </summary>
		private DataSet dataset;

		#region Form Code
		private System.ComponentModel.IContainer components;
		private MultiSelectTreeView tableTree;
		private System.Windows.Forms.Label table_lbl;
		private CustomTabControl tableTab;
		private ContextMenuStrip tableTreeItemMenu;
		private ToolStripMenuItem openToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem deleteToolStripMenuItem;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripMenuItem copyToolStripMenuItem;
		private ToolStripMenuItem pasteToolStripMenuItem;
		private SplitContainer splitContainer2;
		private SplitContainer splitContainer3;
		private SplitContainer splitContainer4;
		private Button closeBtn;
		private Button saveBtn;
		private Button help_btn;
		#endregion

		/// <summary>
		/// Lets the caller check, after construction, whether loading the table list failed and the
		/// error dialog was already shown.
		/// </summary>
		internal bool DBConnError
		{
			get{return dbConnError;}
		}
		
		/// <summary>
		/// InitializeComponent must run before populateTableList because the tree it fills is
		/// created there; selecting the tree gives it keyboard focus so tableTree_KeyDown works at
		/// once.
		/// </summary>
		public EditorForm()
		{
			firstRun	=	true;
			dbinterface	=	new DBInterface();
			dataset		=	new DataSet();
			InitializeComponent();
			populateTableList();
			tableTree.Select();
			Icon = AceMgdUtils.General.GetProductIcon(16,16);
		}

		/// <summary>
		/// Closing asks about each open tab through the same handler as its close button, and keeps
		/// the form open while any tab survives.
		/// </summary>
		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			// Walks from the last tab down because each successful close removes a page, which
			// would shift the indexes of the pages after it.
			for(int  i = tableTab.TabPages.Count - 1; i >= 0; --i)
			{
				CloseEventArgs args = new CloseEventArgs(i); 
				tableTab_OnClose(tableTab,args); 
				if(args.BIsCancel)
				{
					e.Cancel	=	true;
					break;
				}
			}

			// A failed save in tableTab_OnClose leaves its tab open without setting BIsCancel, so
			// the loop goes on; this count check still stops the form from closing.
			if(tableTab.TabPages.Count > 0 ) //if user cancel saving on editorform
			{
				e.Cancel = true;	
			}

			base.OnClosing(e);
		}

		/// <summary>
		/// With KeyPreview set, Escape closes the form (and so runs OnClosing) and F1 opens help,
		/// wherever focus is.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message m, Keys k)
		{
			// 0x100 and 0x104 are the Win32 key-down and system key-down messages, so only a
			// press, not a release, triggers these keys.
			if(m.Msg == 0x100 ||m.Msg == 0x104)
			{
				if( k == Keys.Escape )
				{
					this.Close();
					return true;
				}
				else if(k == Keys.F1)
				{
					HelpManual();
					return true;
				}
			}

			return base.ProcessCmdKey (ref m, k);
		}

		/// <summary>
		/// Returns a name no table in the tree uses, or null after the numbered tries run out. A
		/// taken name first gets the IDS_COPYOF text and an underscore put in front of it.
		/// </summary>
		private string getNewName(string name)
		{
			int j=1;
			if(tableNameExist(name))
			{
				name=AeDBEditor.RM.GetString("IDS_COPYOF")+"_"+name;
			}
			string temp = name;
			// Each pass rebuilds the name from temp, putting "(j)" after the IDS_COPY text, so
			// numbers never stack: (1), (2), (3) and (4) are tried, and if the name is still taken
			// when j reaches 5 the method returns null. If temp lacks the IDS_COPY text, Replace
			// leaves it unchanged.
			while(tableNameExist(name)&&j<=5)
			{
				if(j==5)
				{
					name=null;
					break;
				}
				name=temp.Replace(AeDBEditor.RM.GetString("IDS_COPY"),
					AeDBEditor.RM.GetString("IDS_COPY")+"("+j++ +")");
			}
			return name;
		}

		/// <summary>
		/// Checks only second-level nodes, which are tables, and ignores group nodes; the match
		/// uses the current culture and ignores case, so "abc" matches "ABC".
		/// </summary>
		private bool tableNameExist(string name)
		{
			foreach(TreeNode T1 in tableTree.Nodes)
			{
				foreach(TreeNode T2 in T1.Nodes)
				{
					if(T2.Text.Equals(name,StringComparison.CurrentCultureIgnoreCase))
						return true;
				}
			}
			return false;
		}

		private void populateTableList()
		{
			tableTree.Nodes.Add(AeDBEditor.RM.GetString("IDS_DEFAULTTABLE"), AeDBEditor.RM.GetString("IDS_DEFAULTTABLE")); // this node should always in the tree
			try
			{
				System.Collections.Generic.List<String> al	=	dbinterface.GetTableList();
				for(int i=0;i<al.Count;i++)
				{
					insertToTree(al[i]);
				}
				// Cleared only after every stored name is inserted, so the stored names are never
				// renamed against each other.
				firstRun=false;
				tableTree.Sort();
			}
			catch(Exception)
			{
				System.Collections.Generic.Dictionary<string, string> values = 
					new System.Collections.Generic.Dictionary<string, string>();
				Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
					Autodesk.ACE.AceTaskDialogsRef.Source(), "Standard.DBConnectionError", values);
				dlg.Show(this);
				// Stays set for the life of the form; the tree then holds only the default group
				// node.
				dbConnError	=	true;
			}
		}

		/// <summary>
		/// Node keys equal their text, which lets tableTree.Nodes[group] and Nodes[name] find nodes
		/// by name. A group node is created the first time one of its tables arrives. Returns the
		/// name actually inserted, or null when getNewName found no free name, in which case
		/// nothing is added.
		/// </summary>
		private string insertToTree(string name)
		{
			if(!firstRun)
				name	=	getNewName(name);
			if(name!=null)
			{
				string group	=	NameParser.getGroup(name);
				if(tableTree.Nodes[group]==null)
					tableTree.Nodes.Add(group,group);
				tableTree.Nodes[group].Nodes.Add(name,name);
			}
			return name;
		}

		private void tableTree_DoubleClick(object sender, System.EventArgs e)
		{
			// Level 0 nodes are groups, so double-clicking a group does nothing; only tables open.
			if(((TreeView)sender).SelectedNode!=null&&((TreeView)sender).SelectedNode.Level!=0)
			{
				String tableName=((TreeView)sender).SelectedNode.Text;
				openTableTab(tableName);
			}
		}

		private void openToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			openTable();
		}

		/// <summary>
		/// Opens a tab for each node in the multi-selection, or switches to it if it is already
		/// open.
		/// </summary>
		private void openTable()
		{
			foreach(TreeNode tn in this.tableTree.SelectedNodes)
			{
				openTableTab(tn.Text);
			}	
		}

		/// <summary>
		/// A right-click on a node that is already part of the selection keeps the whole selection,
		/// so menu commands act on all of it.
		/// </summary>
		private void tableTree_NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{
			if(e.Button==System.Windows.Forms.MouseButtons.Right) // if right click then invoke a tablemenu
			{
				bool bIsInSelectedItem = false;
				for(int i=0;i<this.tableTree.SelectedNodes.Count;i++)
				{
					if(this.tableTree.SelectedNodes[i] == e.Node)
					{
						bIsInSelectedItem = true;
						break;
					}
				}

				// Clicking outside the selection replaces it with the node under the mouse, which
				// is null when the click misses every node.
				if(!bIsInSelectedItem)
				{
					this.tableTree.SelectedNode= tableTree.GetNodeAt(e.Location);
				}

				// The menu is refused only when a group node is selected; a click on empty space
				// still shows it.
				if(tableTree.SelectedNode==null || tableTree.SelectedNode.Level !=0)
					tableTreeItemMenu.Show(System.Windows.Forms.Control.MousePosition);
			}
		}

		private void deleteToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			deleteTable();
		}

		/// <summary>
		/// After one confirmation, deletes every selected table from the database, the DataSet, the
		/// tree and the tab control.
		/// </summary>
		private void deleteTable()
		{
			System.Collections.Generic.Dictionary<string, string> values = 
				new System.Collections.Generic.Dictionary<string, string>();
			Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
				Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.DeleteTable", values);
			int result = dlg.Show(this);
			if(result== (int)System.Windows.Forms.DialogResult.Yes)
			{
				// Iterates a copy of the selection because nodes are removed inside the loop.
				ArrayList cloneList = (ArrayList)tableTree.SelectedNodes.Clone();
				try
				{
					// An exception stops the loop at that table; tables handled before it are
					// already gone everywhere, and the ones after it are left as they were.
					foreach(TreeNode tn in cloneList)
					{
						String tablename = tn.Text;
						dbinterface.RemoveTable(tablename);
						if(dataset.Tables[tablename]!=null)
							dataset.Tables.Remove(tablename);
						tn.Remove();

						// A group node is dropped once its last table goes, so the tree never
						// shows an empty group.
						string nodename = NameParser.getGroup(tablename);
						if(tableTree.Nodes[nodename]!=null && tableTree.Nodes[nodename].Nodes.Count==0)
							tableTree.Nodes.Remove(tableTree.Nodes[nodename]);
						// Tab text carries the padding from wrapString, so the lookup must wrap
						// the name too.
						TableTabPage tabPage = tableTab.getTab(wrapString(tablename));
						if(tabPage != null)
						{
							tableTab.TabPages.Remove(tabPage);
							tabPage.Dispose();
						}
					}
				}
				catch(Exception)
				{
					string activity = AeDBEditor.RM.GetString("IDS_DELETETABLE");
					System.Collections.Generic.Dictionary<string, string> opFailedValues = 
						new System.Collections.Generic.Dictionary<string, string>();
					opFailedValues.Add("operation", activity);
					Autodesk.Windows.TaskDialog opFailedDlg = Autodesk.Windows.TaskDialog.CreateFromFile(
						Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", opFailedValues);
					opFailedDlg.Show(this);
				}
			}
		}

		private void copyToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			tableCopy();
		}

		/// <summary>
		/// Puts the selected table names on the clipboard joined by commas, for example "A,B" for
		/// two selected tables A and B; pasteTable splits on the same comma.
		/// </summary>
		private void tableCopy()
		{
			string s="";
			for(int i=0;i<this.tableTree.SelectedNodes.Count;i++)
			{
				s+=((TreeNode)this.tableTree.SelectedNodes[i]).Text;
				if(i!=this.tableTree.SelectedNodes.Count-1)
					s+=",";
			}
			Clipboard.SetText(s);
		}

		private void pasteToolStripMenuItem_Click(object sender, System.EventArgs e)
		{
			pasteTable();
		}

		/// <summary>
		/// For each clipboard name that is an existing table, asks for a new name and copies the
		/// table under it; names that match no table are skipped.
		/// </summary>
		private void pasteTable()
		{
			string s		=	Clipboard.GetText();
			string[] ss		=	s.Split(new char[]{','});
			bool hasChanged =	false;
			bool cancelled	=	false;
			CopyTableDialog copyDlg = new CopyTableDialog();
			copyDlg.initPosition(Location, Size);
			for(int i=0;i<ss.Length;i++)
			{
				string temp = ss[i];
				// Tables are copied only from names the tree already has, so a stray clipboard
				// text adds nothing.
				if(tableNameExist(temp))
				{
					copyDlg.initVar(temp);
					string newname = "";
					try
					{
						// newname starts empty so the dialog always shows at least once; the loop
						// goes on while the entered name is still taken.
						while (newname.Equals("") || tableNameExist(newname))
						{
							DialogResult result = copyDlg.ShowDialog(this);
						
							if(result == DialogResult.OK)
							{
								newname	=	copyDlg.Input;
								// A free name is copied at once; insertToTree then returns it
								// unchanged, since getNewName leaves free names alone.
								if(!tableNameExist(newname))
								{
									dbinterface.CopyTable(temp, newname, dataset);
									insertToTree(newname);
									hasChanged	=	true;
									break;
								}
								else
								{
									System.Collections.Generic.Dictionary<string, string> values = 
										new System.Collections.Generic.Dictionary<string, string>();
									values.Add("tableName", newname);
									// A taken name shows this message and the loop shows the
									// rename dialog again.
									Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
										Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.CopyTable", values);
									dlg.Show(this);
								}
							}
							else if(result ==DialogResult.Cancel)
							{
								// Cancel ends the whole paste, not just this table; any other
								// result, neither OK nor Cancel, shows the dialog again.
								cancelled	=	true;
								break;
							}
						}
					}
					catch(Exception)
					{
						// A failed copy shows the error and moves on to the next clipboard name.
						string activity = AeDBEditor.RM.GetString("IDS_COPYTABLE");
						System.Collections.Generic.Dictionary<string, string> opFailedValues = 
							new System.Collections.Generic.Dictionary<string, string>();
						opFailedValues.Add("operation", activity);
						Autodesk.Windows.TaskDialog opFailedDlg = Autodesk.Windows.TaskDialog.CreateFromFile(
							Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", opFailedValues);
						opFailedDlg.Show(this);
					}
					if(cancelled)
						break;
				}
			}
			// Sorted once at the end, and only if at least one table was added.
			if(hasChanged)
				tableTree.Sort();
		}

		private void tableTreeItemMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
		{
			tableTreeItemMenu.Items["pasteToolStripMenuItem"].Enabled=ClipboardContainingTableName();
		}

		/// <summary>
		/// Paste is enabled only when every comma-separated clipboard entry names a table in the
		/// tree.
		/// </summary>
		private bool ClipboardContainingTableName()
		{
			String s=Clipboard.GetText();
			String[] ss=s.Split(new char[]{','});
			foreach(String temp in ss)
			{
				if(!tableNameExist(temp))
					return false;
			}
			return true;
		}

		/// <summary>
		/// The shortcuts work only when the selected node is a table, because group nodes have no
		/// parent.
		/// </summary>
		private void tableTree_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if(tableTree.SelectedNode!=null && tableTree.SelectedNode.Parent !=null )
			{
				if(e.Control)
				{
					switch(e.KeyCode)
					{
						case Keys.C:
							tableCopy();
							break;
						case Keys.V:
							pasteTable();
							break;
					}
				}
				// KeyData includes modifiers, so Ctrl+Return or Ctrl+Delete matches neither case;
				// only the plain keys open or delete.
				switch(e.KeyData)
				{
					case Keys.Return:
						this.openTable();
						break;
					case Keys.Delete:
						deleteTable();
						break;
				}
			}
		}

		/// <summary>
		/// An open table is only brought to front; otherwise a page is built, its grid events are
		/// hooked, and the table is loaded and bound.
		/// </summary>
		private void openTableTab(String tableName)
		{
			string wrapTabName = wrapString(tableName);
			TableTabPage tab = this.tableTab.getTab(wrapTabName);
			if(tab!=null) // if the table was opened
			{
				this.tableTab.SelectedTab=tab;
			}
			else // if the table was not opened before
			{
				try
				{
					TableTabPage tbPage = new TableTabPage(wrapTabName);

					// Tables with a fixed schema lose the grid's default column menu.
					if(dbinterface.IsFixedSchema(tableName))
						tbPage.GridView.UseDefaultColumnMenu = false;
				
					// The handlers are attached before LoadTable and SetDataSource so that
					// ColumnAdded also fires for the bound columns; this one is attached first, so
					// it runs before the combo-box handler for each column.
					tbPage.GridView.DGV.ColumnAdded += new DataGridViewColumnEventHandler(dataGridView_ColumnAdded);
					tbPage.GridView.UserAddingColumn += new EventHandler(dataGridView_UserAddingColumn);
					tbPage.GridView.UserDeletingColumn += new UserDeletingColumnEventHandler(dataGridView_UserDeletingColumn);
					tbPage.GridView.UserCopyingColumn += new UserCopyingColumnEventHandler(dataGridView_UserCopyingColumn);
					tbPage.GridView.AfterEditColumnName += new AfterEditColumnNameEventHandler(dataGridView_AfterEditColumnName);
					tbPage.GridView.DGV.CellBeginEdit += new DataGridViewCellCancelEventHandler(dataGridView_CellBeginEdit);
					// The CODE column of a motor current map picks one column of the matching
					// MOTOR_I_CALC table.
					if(tableName.Contains(DBInterface.MOTOR_I_MAP))
					{
						tbPage.GridView.DGV.ColumnAdded += new DataGridViewColumnEventHandler(dataGridView_AddComboBoxColumn);
						tbPage.GridView.DGV.DataError += new DataGridViewDataErrorEventHandler(Motor_I_Map_ComboColDataError);
					}
					// Loads the table into the shared dataset under its name, which is where
					// tableTab_OnClose and the column handlers look for it.
					dbinterface.LoadTable(tableName, dataset);
					// Attached after the map's own handler; dataGridView_DataError skips the map's
					// CODE column, so that column gets only the reference message.
					tbPage.GridView.DGV.DataError += new DataGridViewDataErrorEventHandler(dataGridView_DataError);
					// The ID column is removed while the table is bound, which Mono's grid fails on
					// while it auto-sizes columns.
					tbPage.GridView.DGV.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.None;
					tbPage.GridView.SetDataSource(dataset.Tables[tableName]);
					// Fixed-content tables are bound but cannot be edited or have rows deleted.
					if(dbinterface.IsFixedContent(tableName))
					{
						tbPage.GridView.DGV.ReadOnly = true;
						tbPage.GridView.DGV.AllowUserToDeleteRows = false;
					}
					tableTab.TabPages.Add(tbPage);
					tableTab.SelectedTab=tbPage;
					// Runs after binding because the CODE column exists only once the grid has its
					// columns; any table whose name contains "OPT" gets a read-only CODE column.
					if(tableName.Contains("OPT"))
						tbPage.GridView.DGV.Columns["CODE"].ReadOnly=true;
				}
				catch (OutOfMemoryException)
				{
					System.Collections.Generic.Dictionary<string, string> values = 
						new System.Collections.Generic.Dictionary<string, string>();
					Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
						Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.OutOfMemory", values);
					dlg.Show(this);
				}
				catch(Exception)
				{
					string activity = AeDBEditor.RM.GetString("IDS_OPENTABLE");
					System.Collections.Generic.Dictionary<string, string> opFailedValues = 
						new System.Collections.Generic.Dictionary<string, string>();
					opFailedValues.Add("operation", activity);
					Autodesk.Windows.TaskDialog opFailedDlg = Autodesk.Windows.TaskDialog.CreateFromFile(
						Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", opFailedValues);
					opFailedDlg.Show(this);
				}
			}
		}

		/// <summary>
		/// Adds six spaces to a table name to make its tab text; every reader of tab text calls
		/// Trim to get the name back.
		/// </summary>
		private string wrapString(String name)
		{
			return name+"      ";
		}

		/// <summary>
		/// Closes the tab at e.TabIndex, asking first when its grid is modified; setting BIsCancel
		/// tells OnClosing to stop.
		/// </summary>
		private void tableTab_OnClose(object sender, CloseEventArgs e) 
		{
			CustomTabControl tableTab=(CustomTabControl)sender;
			TableTabPage tempPage = (TableTabPage)(tableTab.TabPages[e.TabIndex]); 
			string tableName=tempPage.Text.Trim();
			if(tempPage.GridView.Modified)
			{
				System.Collections.Generic.Dictionary<string, string> values = 
					new System.Collections.Generic.Dictionary<string, string>();
				values.Add("tableName",tableName);
				Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
					Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.TableUpdate", values);
				int result = dlg.Show(this);
				// Yes saves, disposes and drops the DataTable, and removes the page; if the save
				// throws, the error is shown and the tab and its data stay.
				if (result == (int)System.Windows.Forms.DialogResult.Yes)
				{
					try
					{
						dbinterface.UpdateDatabase(dataset.Tables[tableName]);
						dataset.Tables[tableName].Dispose();
						dataset.Tables.Remove(tableName);
						tempPage.GridView.Modified=false;
						tableTab.TabPages.Remove(tempPage);
						tempPage.Dispose();
					}
					catch(Exception)
					{
						string activity = AeDBEditor.RM.GetString("IDS_SAVETABLE");
						System.Collections.Generic.Dictionary<string, string> opFailedValues = 
							new System.Collections.Generic.Dictionary<string, string>();
						opFailedValues.Add("operation", activity);
						Autodesk.Windows.TaskDialog opFailedDlg = Autodesk.Windows.TaskDialog.CreateFromFile(
							Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", opFailedValues);
						opFailedDlg.Show(this);
					}
				}
				else if(result==(int)System.Windows.Forms.DialogResult.No)
				{
					// No drops the unsaved DataTable from the DataSet without writing it.
					tempPage.GridView.Modified=false;
					dataset.Tables.Remove(tableName);
					tableTab.TabPages.Remove(tempPage);
					tempPage.Dispose();
				}
				else
				{
					// Any other answer leaves the tab and its data untouched.
					e.BIsCancel=true;
				}
			}
			else
			{
				// An unmodified table has nothing to save and is dropped along with its tab.
				dataset.Tables[tableName].Dispose();
				dataset.Tables.Remove(tableName);
				tableTab.TabPages.Remove(tempPage);
				tempPage.Dispose();
			}
		}

		/// <summary>
		/// Swaps a map table's CODE column for a combo box listing the columns of the matching
		/// MOTOR_I_CALC table. The type check keeps the inserted combo column, which fires
		/// ColumnAdded again, from being replaced in turn.
		/// </summary>
		private void dataGridView_AddComboBoxColumn(object sender, DataGridViewColumnEventArgs e)
		{
			if(e.Column.Name.Equals("CODE",StringComparison.CurrentCultureIgnoreCase) 
				&& e.Column.GetType()!=typeof(DataGridViewComboBoxColumn))
			{
				// The grid sits inside a control that sits inside the tab page, so the page is two
				// parents up.
				TableTabPage page = (TableTabPage)e.Column.DataGridView.Parent.Parent;
				string pageName = page.Text.Trim();
				string tablename = pageName.Replace("MOTOR_I_MAP","MOTOR_I_CALC");
				// The swap happens only when the matching calc table is in the tree; otherwise
				// CODE stays a plain column.
				if(tableTree.Nodes[NameParser.getGroup(tablename)].Nodes[tablename]!=null)
				{
					DataGridView dgv = (DataGridView)sender;
					dgv.Columns.Remove(e.Column);
					DataGridViewComboBoxColumn comboCol = createComboBoxColumn("CODE");
					// Example: calc columns ID, TYPE, A and B give the list DBNull text, A, B.
					string[] colNames = dbinterface.GetTableColumnName(tablename, dataset);
					colNames=FilterColName(colNames);
					comboCol.DataSource = colNames;
					// Put at index 0 so CODE is the first column shown.
					dgv.Columns.Insert(0,comboCol);
				}
			}
		}

		/// <summary>
		/// Returns colNames without any ID or TYPE entry (case ignored), with slot 0 holding
		/// DBNull.Value's text as the combo's no-choice entry. The array is sized Length - 1: the
		/// two dropped names free two slots and the leading entry takes one, so four names give
		/// three entries.
		/// </summary>
		private string[] FilterColName(string[] colNames)
		{
			string[] filteredName = new string[colNames.Length-1];
			filteredName[0] = DBNull.Value.ToString();

			int offset = 1;
			for(int i=0;i<colNames.Length;i++)
			{
				if(!(colNames[i].Equals("ID",StringComparison.CurrentCultureIgnoreCase)||
					(colNames[i].Equals("TYPE",StringComparison.CurrentCultureIgnoreCase))))
				{
					filteredName[offset] = colNames[i];
					offset++;
				}
			}
			return filteredName;
		}

		/// <summary>
		/// DataPropertyName binds the combo to the DataTable column of the same name, so the chosen
		/// value is stored in that column.
		/// </summary>
		private DataGridViewComboBoxColumn createComboBoxColumn(string colName)
		{
			DataGridViewComboBoxColumn comboCol = new DataGridViewComboBoxColumn();
			comboCol.DataPropertyName=colName;
			comboCol.HeaderText=colName;
			comboCol.Name=colName;
			return comboCol;
		}

		/// <summary>
		/// A CODE value that is not in the combo's list is replaced with DBNull text. HasConfirmed
		/// limits the message to once per grid, while every bad cell is still cleared.
		/// </summary>
		private void Motor_I_Map_ComboColDataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			CustomDataGridView dgv = (CustomDataGridView)sender;
			if(dgv.Columns[e.ColumnIndex].Name.Equals("CODE",StringComparison.CurrentCultureIgnoreCase)&&!dgv.HasConfirmed)
			{	
				dgv.HasConfirmed=true;
				dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value= DBNull.Value.ToString();
				System.Collections.Generic.Dictionary<string, string> values = 
					new System.Collections.Generic.Dictionary<string, string>();
				values.Add("CODE", dgv.Columns[e.ColumnIndex].Name);
				Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
					Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.RefNotFound", values);
				dlg.Show(this);
			}
		}

		private void dataGridView_DataError(object sender, DataGridViewDataErrorEventArgs e)
		{
			// Handles data errors for every column except a motor map's CODE column, which
			// Motor_I_Map_ComboColDataError covers.
			CustomDataGridView dgv = (CustomDataGridView)sender;
			if ( !((NavigatorDGVUserControl)dgv.Parent).TableName.Contains("MOTOR_I_MAP") || 
				 !dgv.Columns[e.ColumnIndex].Name.Equals("CODE", StringComparison.CurrentCultureIgnoreCase) )
			{
				System.Collections.Generic.Dictionary<string, string> values = 
					new System.Collections.Generic.Dictionary<string, string>();
				Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
					Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.DataError", values);
				dlg.Show(this);
				// After the message, the editor text goes back to the value the cell held before
				// the edit.
				dgv.EditingControl.Text = dgv.OldValue.ToString();
			}
		}

		/// <summary>
		/// The DEFAULT column is never typed into; its value comes from a lookup dialog instead.
		/// </summary>
		private void dataGridView_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
		{
			if(((DataGridView)sender).Columns[e.ColumnIndex].Name.Equals("DEFAULT",StringComparison.CurrentCultureIgnoreCase))
			{
				// Cancelling the edit keeps the in-place editor closed whatever the dialog
				// returns.
				e.Cancel=true;
				LookUpSelection lookUpSelectionDlg = new LookUpSelection();
				DialogResult result=lookUpSelectionDlg.ShowDialog(this);
				if(result==DialogResult.OK)
				{
					// The form is disabled while GetList runs and then re-enabled and activated,
					// so focus returns here.
					this.Enabled=false;
					string temp = AceCommonUtil.GetList(lookUpSelectionDlg.LookUp);
					if(temp!=null)
					{
						// For a lookup X and a list L the cell becomes "WDBLKNAM=X;L"; a null list
						// leaves the cell unchanged.
						temp = string.Format("WDBLKNAM={0};",lookUpSelectionDlg.LookUp)+temp;
						((DataGridView)sender).CurrentCell.Value=temp;
					}
					this.Enabled=true;
					this.Activate();
				}
			}
		}

		/// <summary>
		/// Every grid column gets programmatic sorting, so a header click does not re-sort rows.
		/// The ID column is removed from the grid only and stays in the DataTable.
		/// </summary>
		private void dataGridView_ColumnAdded(object sender, DataGridViewColumnEventArgs e)
		{
			DataGridView dgv = (DataGridView)sender;
			e.Column.SortMode=DataGridViewColumnSortMode.Programmatic;
			if(e.Column.Name.Equals("ID",StringComparison.CurrentCultureIgnoreCase))
				dgv.Columns.Remove(e.Column);
		}

		/// <summary>
		/// Checks DataTable columns, including ID, which the grid hides; the match ignores case, so
		/// "Rate" and "RATE" clash.
		/// </summary>
		private bool columnNameExist(DataTable table, string colName)
		{
			foreach(DataColumn col in table.Columns)
			{
				if(col.ColumnName.Equals(colName, StringComparison.CurrentCultureIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Adds a column the user names and types, then rebinds the grid and restores the widths
		/// the existing columns had.
		/// </summary>
		private void dataGridView_UserAddingColumn(object sender, EventArgs e)
		{
			Queue widthQueue = new Queue();
			DataGridView dgv = ((NavigatorDGVUserControl)sender).DGV;
			string tableName = ((NavigatorDGVUserControl)sender).TableName;
			// Widths are stored in column order before the rebind resets them.
			foreach(DataGridViewColumn col in dgv.Columns)
				widthQueue.Enqueue(col.Width);

			NewColumnDialog newColDlg = new NewColumnDialog();
			DialogResult result = newColDlg.ShowDialog(this);
			if(result == DialogResult.OK)
			{
				string newColName = newColDlg.NewColumnName;  
				string newColType = newColDlg.NewColumnType;
				DataTable table = dataset.Tables[tableName];
				// A clashing name is refused with a message and nothing changes.
				if(columnNameExist(table, newColName))
				{
					System.Collections.Generic.Dictionary<string, string> values = 
						new System.Collections.Generic.Dictionary<string, string>();
					values.Add("newColName", newColName);
					Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
						Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.ColNameExist", values);
					dlg.Show(this);
					return;
				}
				InsertColumn(tableName, newColName, newColType);
				// WinForms refuses column selection modes while a column sorts automatically, and
				// rebinding adds fresh columns, so row-header selection is set first.
				dgv.SelectionMode=DataGridViewSelectionMode.RowHeaderSelect;
				((NavigatorDGVUserControl)sender).SetDataSource(null);
				((NavigatorDGVUserControl)sender).SetDataSource(dataset.Tables[tableName]);
				// The grid is hidden while widths are set so it is not redrawn once per column.
				dgv.Hide();
				int j=0;
                // The new column is appended last and has no stored width, so it keeps its default
                // width.
                while (widthQueue.Count!=0)
					dgv.Columns[j++].Width = (int)widthQueue.Dequeue();
				dgv.Show();
			}
		}

		/// <summary>
		/// Keeping the name changes nothing. An empty name, or one another column has, is refused
		/// as for a new column and the header stays. Otherwise the column is renamed in the
		/// database and the DataSet.
		/// </summary>
		private void dataGridView_AfterEditColumnName(object sender, ColumnRenameEventArgs e)
		{
			string tableName = ((NavigatorDGVUserControl)sender).TableName;
			string newColName = e.NewColumnName.Trim();
			// Compared as typed; columnNameExist ignores case, so renaming "Abc" to "ABC" matches
			// its own column and is refused.
			if(newColName.Equals(e.OldColumnName))
				return;
			// Set to cancel first so that every refusal or failure below keeps the old header; it
			// is cleared only after both renames succeed.
			e.Cancel = true;
			if(newColName.Equals("") || columnNameExist(dataset.Tables[tableName], newColName))
			{
				System.Collections.Generic.Dictionary<string, string> values = 
					new System.Collections.Generic.Dictionary<string, string>();
				values.Add("newColName", newColName);
				Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
					Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.ColNameExist", values);
				dlg.Show(this);
				return;
			}
			try
			{
				dbinterface.RenameColumn(tableName, e.OldColumnName, newColName);
				dataset.Tables[tableName].Columns[e.OldColumnName].ColumnName = newColName;
				e.Cancel = false;
			}
			catch(Exception)
			{
				string activity = AeDBEditor.RM.GetString("IDS_RENAMECOLUMN");
				System.Collections.Generic.Dictionary<string, string> opFailedValues = 
					new System.Collections.Generic.Dictionary<string, string>();
				opFailedValues.Add("operation", activity);
				Autodesk.Windows.TaskDialog opFailedDlg = Autodesk.Windows.TaskDialog.CreateFromFile(
					Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", opFailedValues);
				opFailedDlg.Show(this);
			}
		}

		/// <summary>
		/// Maps "TEXT" to string and "NUMBER" to double for the DataSet column.
		/// </summary>
		private void InsertColumn(string tableName, string newColName, string newColType)
		{
			Type colType = null;

			switch(newColType)
			{
				case "TEXT":
					colType = typeof(string);
					break;
				case "NUMBER":
					colType = typeof(double);
					break;
			}

			try
			{
				// The database column is added first; if that throws, the DataSet is left alone
				// and the error is shown here, not rethrown. Callers find out by checking the
				// DataSet, as dataGridView_UserCopyingColumn does.
				dbinterface.AddColumn(tableName, newColName, newColType);
				dataset.Tables[tableName].Columns.Add(newColName,colType);
			}
			catch(Exception)
			{
				string activity = AeDBEditor.RM.GetString("IDS_INSERTCOLUMN");
				System.Collections.Generic.Dictionary<string, string> opFailedValues = 
					new System.Collections.Generic.Dictionary<string, string>();
				opFailedValues.Add("operation", activity);
				Autodesk.Windows.TaskDialog opFailedDlg = Autodesk.Windows.TaskDialog.CreateFromFile(
					Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", opFailedValues);
				opFailedDlg.Show(this);
			}
		}

		/// <summary>
		/// Drops the selected columns the user confirms, refuses fixed ones, then rebinds the grid
		/// and restores the other columns' widths.
		/// </summary>
		private void dataGridView_UserDeletingColumn(object sender, UserRemovingColumnEventArgs e)
		{
			// The table name comes from the tab page's text, with its padding trimmed.
			string tableName = ((NavigatorDGVUserControl)sender).Parent.Text.Trim();
			string colName;
			Queue columnWidth=new Queue();
			Queue removedColName=new Queue();
			DataGridView dgv = ((NavigatorDGVUserControl)sender).DGV;
			// Only columns that are not selected have their widths stored, as those are the ones
			// expected after the rebind.
			foreach(DataGridViewColumn col in dgv.Columns)
			{
				if(!e.SelectedColumns.Contains(col))
					columnWidth.Enqueue(col.Width);
			}

			try
			{
				int i,j;
				// Each selected column is handled from the last to the first, with one dialog per
				// column.
				for(i=e.SelectedColumns.Count - 1; i >= 0; i--)
				{
					colName=e.SelectedColumns[i].Name;
					// A fixed column only gets a message; any other column is dropped in the
					// database if the user answers Yes.
					if(!dbinterface.IsFixedColumn(tableName,colName))
					{
						System.Collections.Generic.Dictionary<string, string> values = 
							new System.Collections.Generic.Dictionary<string, string>();
						values.Add("colName", colName);
						Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
							Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.DeleteColumn", values);
						int result = dlg.Show(this);
						if(result== (int)System.Windows.Forms.DialogResult.Yes)
						{
							dbinterface.DropColumn(tableName, e.SelectedColumns[i].Name);
							removedColName.Enqueue(e.SelectedColumns[i].Name);
						}
					}
					else
					{
						System.Collections.Generic.Dictionary<string, string> values = 
							new System.Collections.Generic.Dictionary<string, string>();
						values.Add("colName", colName);
						Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
							Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.DeleteFixedColumn", values);
						dlg.Show(this);
					}
				}
				// Dropped columns leave the DataSet only after the loop, so the grid's columns
				// stay intact while the dialogs run.
				while(removedColName.Count != 0)
					dataset.Tables[tableName].Columns.Remove((string)removedColName.Dequeue());

				dgv.SelectionMode=DataGridViewSelectionMode.RowHeaderSelect;
				((NavigatorDGVUserControl)sender).SetDataSource(null);
				((NavigatorDGVUserControl)sender).SetDataSource(dataset.Tables[tableName]);
				dgv.Hide();
				
				j=0;
                while (columnWidth.Count!=0)
					dgv.Columns[j++].Width = (int)columnWidth.Dequeue();
				dgv.Show();
			}
			catch(Exception)
			{   
				string activity = AeDBEditor.RM.GetString("IDS_DELETECOLUMN");
				System.Collections.Generic.Dictionary<string, string> opFailedValues = 
					new System.Collections.Generic.Dictionary<string, string>();
				opFailedValues.Add("operation", activity);
				Autodesk.Windows.TaskDialog opFailedDlg = Autodesk.Windows.TaskDialog.CreateFromFile(
					Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", opFailedValues);
				opFailedDlg.Show(this);
			}
		}

		/// <summary>
		/// Copies each selected column under a name the user enters, keeping its type and copying
		/// its cell values into the new column.
		/// </summary>
		private void dataGridView_UserCopyingColumn(object sender, UserCopyingColumnEventArgs e)
		{
			string originalColName, newColName;
            string tableName = ((NavigatorDGVUserControl)sender).TableName;
			string colType;
			bool needToCancel = false, success=false;
			DataGridView dgv = ((NavigatorDGVUserControl)sender).DGV;
			DataGridViewSelectedColumnCollection col_selected = e.SelectedColumns;
			DataTable table = dataset.Tables[tableName];
			CopyColumnDialog copyColDlg = new CopyColumnDialog();
			copyColDlg.initPosition(Location,Size);

			Queue widthQueue = new Queue();
			foreach(DataGridViewColumn col in dgv.Columns)
				widthQueue.Enqueue(col.Width);
			
			// An insert failure or a dialog answer other than OK stops the remaining columns too.
			foreach(DataGridViewColumn col in col_selected)
			{
				originalColName = col.Name;
				colType=GetColumnType(table, originalColName);
				copyColDlg.ResetVar();
				copyColDlg.setDialogText(originalColName);
				success=false;
				while(!success)
				{
					DialogResult result = copyColDlg.ShowDialog(this);
					if(result == DialogResult.OK)
					{
						// The source index is read before the rebind; the rebind keeps column
						// order and appends the new column, so the index still points at the
						// source.
						int i=dgv.Columns[originalColName].Index;
						newColName = copyColDlg.NewColName;
						if(!newColName.Trim().Equals("")&&!columnNameExist(table,newColName))
						{
							// InsertColumn reports failure only by a dialog, so the column's
							// presence in the DataSet decides whether to go on.
							InsertColumn(table.TableName, newColName, colType);
							if(!columnNameExist(table, newColName))
							{
								needToCancel=true;
								break;
							}
							dgv.SelectionMode=DataGridViewSelectionMode.RowHeaderSelect;
							((NavigatorDGVUserControl)sender).SetDataSource(null);
							((NavigatorDGVUserControl)sender).SetDataSource(dataset.Tables[tableName]);
							dgv.Hide();
							// Each width is dequeued and enqueued again, so the queue stays whole
							// for the next column copied.
							int j = widthQueue.Count, k=0;
							while(k<j)
							{
								int temp = (int)widthQueue.Dequeue();
								widthQueue.Enqueue(temp);
								dgv.Columns[k].Width=temp;
								k++;
							}
							// Rows.Count - 1 leaves out the grid's last row; each value goes into
							// the last column, which is the new one.
							for(int k1=0;k1<dgv.Rows.Count-1;k1++)
							{
								dgv.CurrentCell=dgv.Rows[k1].Cells[dgv.Columns.Count-1];
								dgv.Rows[k1].Cells[dgv.Columns.Count-1].Value=dgv.Rows[k1].Cells[i].Value;
							}
							dgv.Show();
							dgv.CurrentCell=dgv.Rows[0].Cells[dgv.Columns.Count-1];

							success=true;
						}
						else
						{
							System.Collections.Generic.Dictionary<string, string> values = 
								new System.Collections.Generic.Dictionary<string, string>();
							values.Add("newColName", newColName);
							Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
								Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.ColNameExist", values);
							dlg.Show(this);
						}
					}
					else
					{
						// A dialog answer other than OK cancels all further copies.
						needToCancel=true;
						break;
					}
				}

				if(needToCancel)
					break;
			}

		}

		/// <summary>
		/// Float and double columns give "NUMBER" and every other type gives "TEXT", so an integer
		/// column is copied as a TEXT column.
		/// </summary>
		private string GetColumnType(DataTable dt, string colName)
		{
			string type;
			Type t = dt.Columns[colName].DataType;
			if(t == typeof(float)||t == typeof(double))
				type = "NUMBER";
            else
				type = "TEXT";
			return type;
		}

		/// <summary>
		/// Saves the current tab or all modified tabs, as chosen in the dialog; unlike closing a
		/// tab, tabs and their DataTables stay open.
		/// </summary>
		private void saveBtn_Click(object sender, System.EventArgs e)
		{
			bool modified=false;
			string tableName;
			Queue modifiedTabPages = new Queue();
			TableTabPage current = (TableTabPage)this.tableTab.SelectedTab;
			// With no tabs nothing is queued, so the dialog is not shown and current, null then,
			// is never read.
			if(this.tableTab.TabCount>0)
			{
				foreach(TableTabPage temp in this.tableTab.TabPages)
				{
					if(temp.GridView.Modified)
					{
						modified=true;
						modifiedTabPages.Enqueue(temp);
					}
				}
			}
			if(modified)
			{
				System.Collections.Generic.Dictionary<string, string> values = 
					new System.Collections.Generic.Dictionary<string, string>();
				Autodesk.Windows.TaskDialog dlg = Autodesk.Windows.TaskDialog.CreateFromFile(
					Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.SaveTables", values);
				int result = dlg.Show(this);
				try
				{
					// Save current writes only the selected tab, and only if it is modified.
					if(result== SAVECURRENT)
					{
						if(current.GridView.Modified)
						{
							tableName = this.tableTab.SelectedTab.Text.Trim();
							dbinterface.UpdateDatabase(dataset.Tables[tableName]);
							current.GridView.Modified=false;
						}
					}
					else if(result == SAVEALL)
					{
						// Tabs are saved in tab order; if one save throws, the later ones stay
						// modified and unsaved.
						while(modifiedTabPages.Count!=0)
						{
							TableTabPage temp =  (TableTabPage)modifiedTabPages.Dequeue();
							tableName = temp.Text.Trim();
							dbinterface.UpdateDatabase(dataset.Tables[tableName]);
							temp.GridView.Modified=false;
						}
					}
				}
				catch(Exception)
				{
					string activity = AeDBEditor.RM.GetString("IDS_SAVETABLE");
					System.Collections.Generic.Dictionary<string, string> opFailedValues = 
						new System.Collections.Generic.Dictionary<string, string>();
					opFailedValues.Add("operation", activity);
					Autodesk.Windows.TaskDialog opFailedDlg = Autodesk.Windows.TaskDialog.CreateFromFile(
						Autodesk.ACE.AceTaskDialogsRef.Source(), "AceDBEditor.OperationFailed", opFailedValues);
					opFailedDlg.Show(this);
				}
			}
		}

		/// <summary>
		/// Goes through OnClosing, so modified tabs are asked about before the form closes.
		/// </summary>
		private void closeBtn_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Opens the topic for this dialog in the help file read when the form was created.
		/// </summary>
		private void HelpManual()
		{
			Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(ACEHELPFILENAME, ACEHELPTOPIC);
		}
		
		private void help_btn_Click(object sender, System.EventArgs e)
		{
			HelpManual();
		}

		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// After the base scaling, adjusts sizes the layout does not scale by itself.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			Autodesk.Windows.Forms.ContainerExtensions.OnScaleControl(this,factor);
			// With a factor of 1.5, a splitter distance of 200 becomes 300.
			splitContainer4.SplitterDistance = (int)Math.Round((double)(splitContainer4.SplitterDistance*factor.Height));
			// The factor is rounded before multiplying: 1.5 rounds to 2 and doubles the tab
			// height, while 1.25 rounds to 1 and leaves it unchanged.
			tableTab.ItemSize = new Size(tableTab.ItemSize.Width,tableTab.ItemSize.Height*(int)Math.Round((double)factor.Height));	
			// Multiplies the current minimum by one plus the ceiling of the factor: 1.0 gives 2
			// times, 1.5 gives 3 times.
			splitContainer2.Panel2MinSize = (1 + (int)Math.Ceiling((double)factor.Height))*splitContainer2.Panel2MinSize;
			// Replaces the minimum with 100 times the rounded factor: 100 at 1.0 or 1.25, 200 at
			// 1.5.
			splitContainer3.Panel1MinSize = 100 * (int)Math.Round((double)factor.Width);
			// With a factor of 1.5, an indent of 20 becomes 30.
			tableTree.Indent = (int)Math.Round((double)(tableTree.Indent*factor.Width));
		}

		#region Form Code
		#region Windows Form Designer generated code
		/// <summary>
		///  Required method for Designer support - do not modify
		///  the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditorForm));
			this.splitContainer2 = new System.Windows.Forms.SplitContainer();
			this.splitContainer3 = new System.Windows.Forms.SplitContainer();
			this.splitContainer4 = new System.Windows.Forms.SplitContainer();
			this.table_lbl = new System.Windows.Forms.Label();
			this.tableTree = new Autodesk.Windows.MultiSelectTreeView();
			this.tableTab = new Autodesk.Electrical.CustomTabControl();
			this.help_btn = new System.Windows.Forms.Button();
			this.closeBtn = new System.Windows.Forms.Button();
			this.saveBtn = new System.Windows.Forms.Button();
			this.tableTreeItemMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.openToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.deleteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.pasteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.splitContainer2.Panel1.SuspendLayout();
			this.splitContainer2.Panel2.SuspendLayout();
			this.splitContainer2.SuspendLayout();
			this.splitContainer3.Panel1.SuspendLayout();
			this.splitContainer3.Panel2.SuspendLayout();
			this.splitContainer3.SuspendLayout();
			this.splitContainer4.Panel1.SuspendLayout();
			this.splitContainer4.Panel2.SuspendLayout();
			this.splitContainer4.SuspendLayout();
			this.tableTreeItemMenu.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer2
			// 
			resources.ApplyResources(this.splitContainer2, "splitContainer2");
			this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer2.Name = "splitContainer2";
			// 
			// splitContainer2.Panel1
			// 
			this.splitContainer2.Panel1.Controls.Add(this.splitContainer3);
			// 
			// splitContainer2.Panel2
			// 
			this.splitContainer2.Panel2.BackColor = System.Drawing.SystemColors.Control;
			this.splitContainer2.Panel2.Controls.Add(this.help_btn);
			this.splitContainer2.Panel2.Controls.Add(this.closeBtn);
			this.splitContainer2.Panel2.Controls.Add(this.saveBtn);
			// 
			// splitContainer3
			// 
			resources.ApplyResources(this.splitContainer3, "splitContainer3");
			this.splitContainer3.Name = "splitContainer3";
			// 
			// splitContainer3.Panel1
			// 
			this.splitContainer3.Panel1.Controls.Add(this.splitContainer4);
			// 
			// splitContainer3.Panel2
			// 
			this.splitContainer3.Panel2.Controls.Add(this.tableTab);
			// 
			// splitContainer4
			// 
			resources.ApplyResources(this.splitContainer4, "splitContainer4");
			this.splitContainer4.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
			this.splitContainer4.Name = "splitContainer4";
			// 
			// splitContainer4.Panel1
			// 
			this.splitContainer4.Panel1.Controls.Add(this.table_lbl);
			// 
			// splitContainer4.Panel2
			// 
			this.splitContainer4.Panel2.Controls.Add(this.tableTree);
			// 
			// table_lbl
			// 
			resources.ApplyResources(this.table_lbl, "table_lbl");
			this.table_lbl.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.table_lbl.Name = "table_lbl";
			// 
			// tableTree
			// 
			resources.ApplyResources(this.tableTree, "tableTree");
			this.tableTree.Name = "tableTree";
			this.tableTree.SelectedNodes = ((System.Collections.ArrayList)(resources.GetObject("tableTree.SelectedNodes")));
			this.tableTree.DoubleClick += new System.EventHandler(this.tableTree_DoubleClick);
			this.tableTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.tableTree_NodeMouseClick);
			this.tableTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.tableTree_KeyDown);
			// 
			// tableTab
			// 
			resources.ApplyResources(this.tableTab, "tableTab");
			this.tableTab.HotTrack = true;
			this.tableTab.Name = "tableTab";
			this.tableTab.SelectedIndex = 0;
			this.tableTab.TabStop = false;
			this.tableTab.OnClose += new CustomTabControl.OnHeaderCloseDelegate(this.tableTab_OnClose);
			// 
			// help_btn
			// 
			resources.ApplyResources(this.help_btn, "help_btn");
			this.help_btn.Name = "help_btn";
			this.help_btn.UseVisualStyleBackColor = true;
			this.help_btn.Click += new System.EventHandler(this.help_btn_Click);
			// 
			// closeBtn
			// 
			resources.ApplyResources(this.closeBtn, "closeBtn");
			this.closeBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.closeBtn.Name = "closeBtn";
			this.closeBtn.UseVisualStyleBackColor = true;
			this.closeBtn.Click += new System.EventHandler(this.closeBtn_Click);
			// 
			// saveBtn
			// 
			resources.ApplyResources(this.saveBtn, "saveBtn");
			this.saveBtn.Name = "saveBtn";
			this.saveBtn.UseVisualStyleBackColor = true;
			this.saveBtn.Click += new System.EventHandler(this.saveBtn_Click);
			// 
			// tableTreeItemMenu
			// 
			this.tableTreeItemMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.openToolStripMenuItem,
            this.toolStripSeparator1,
            this.deleteToolStripMenuItem,
            this.toolStripSeparator2,
            this.copyToolStripMenuItem,
            this.pasteToolStripMenuItem});
			this.tableTreeItemMenu.Name = "tableTreeContextMenu";
			this.tableTreeItemMenu.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
			resources.ApplyResources(this.tableTreeItemMenu, "tableTreeItemMenu");
			this.tableTreeItemMenu.Opening += new System.ComponentModel.CancelEventHandler(this.tableTreeItemMenu_Opening);
			// 
			// openToolStripMenuItem
			// 
			this.openToolStripMenuItem.Name = "openToolStripMenuItem";
			resources.ApplyResources(this.openToolStripMenuItem, "openToolStripMenuItem");
			this.openToolStripMenuItem.Click += new System.EventHandler(this.openToolStripMenuItem_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// deleteToolStripMenuItem
			// 
			this.deleteToolStripMenuItem.Name = "deleteToolStripMenuItem";
			resources.ApplyResources(this.deleteToolStripMenuItem, "deleteToolStripMenuItem");
			this.deleteToolStripMenuItem.Click += new System.EventHandler(this.deleteToolStripMenuItem_Click);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// copyToolStripMenuItem
			// 
			this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
			resources.ApplyResources(this.copyToolStripMenuItem, "copyToolStripMenuItem");
			this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
			// 
			// pasteToolStripMenuItem
			// 
			resources.ApplyResources(this.pasteToolStripMenuItem, "pasteToolStripMenuItem");
			this.pasteToolStripMenuItem.Name = "pasteToolStripMenuItem";
			this.pasteToolStripMenuItem.Click += new System.EventHandler(this.pasteToolStripMenuItem_Click);
			// 
			// EditorForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.splitContainer2);
			this.KeyPreview = true;
			this.Name = "EditorForm";
			this.ShowInTaskbar = false;
			this.splitContainer2.Panel1.ResumeLayout(false);
			this.splitContainer2.Panel2.ResumeLayout(false);
			this.splitContainer2.ResumeLayout(false);
			this.splitContainer3.Panel1.ResumeLayout(false);
			this.splitContainer3.Panel2.ResumeLayout(false);
			this.splitContainer3.ResumeLayout(false);
			this.splitContainer4.Panel1.ResumeLayout(false);
			this.splitContainer4.Panel1.PerformLayout();
			this.splitContainer4.Panel2.ResumeLayout(false);
			this.splitContainer4.ResumeLayout(false);
			this.tableTreeItemMenu.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
