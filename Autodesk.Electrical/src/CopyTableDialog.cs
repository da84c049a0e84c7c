/*
 * Asks for the name of a table copy. The label shows the old name, the text box starts with a
 * suggested name that OnShown selects for overtyping, and OK stores the trimmed entry in Input for
 * the caller to read after DialogResult.OK.
 */
using System;
using System.Text;
using System.Windows.Forms;


namespace Autodesk.Electrical
{
    public partial class CopyTableDialog : Form
    {
        private string input;

        public CopyTableDialog()
        {
            InitializeComponent();
            initVar("");
        }
        public CopyTableDialog(string oldName)
        {
            InitializeComponent();
            initVar(oldName);
        }

        public void initVar(string oldName)
        {
            oldTableName_lbl.Text = oldName;
            newName_txt.Text = AeDBEditor.RM.GetString("IDS_COPYOF") + "_" + oldName;
        }

        public void initPosition(System.Drawing.Point parentPos, System.Drawing.Size parentSize)
        {
            // Centers the dialog over the parent, e.g. a 300x200 dialog over an 800x600 parent at
            // (100,50) lands at (350,250); a dialog larger than its parent gets a negative offset.
            int x = parentPos.X + (parentSize.Width - this.Width) / 2;
            int y = parentPos.Y + (parentSize.Height - this.Height) / 2;
            this.Location = new System.Drawing.Point(x, y);
        }

        protected override void OnShown(EventArgs e)
        {
            newName_txt.Focus();
            newName_txt.SelectAll();
			base.OnShown(e);
        }

        /// <summary>
        /// Null after construction and after Cancel unless a caller has set it, since only OK
        /// assigns it inside this class.
        /// </summary>
        public string Input
        {
            get { return input; }
            set { input = value; }
        }

        private void ok_btn_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.OK;
			input = newName_txt.Text.Trim();
			Close();
		}

        private void cancel_btn_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}


	}
}
