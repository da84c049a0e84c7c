/*
 * Collects the name for a copied column. Both constructors fill in the source name and a suggested
 * name, and Shown selects the suggestion so typing replaces it. Only OK stores the trimmed text
 * that NewColName returns, so callers should read it after the dialog closes with DialogResult.OK.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace Autodesk.Electrical
{
    public partial class CopyColumnDialog : Form
    {
        /// <summary>
        /// Null until OK is pressed or ResetVar runs; closing by Cancel keeps whatever value the
        /// field already held.
        /// </summary>
        private string newColName;

        public CopyColumnDialog()
        {
            InitializeComponent();
        }
        public CopyColumnDialog(string sourceColumnName)
        {
            InitializeComponent();
            setDialogText(sourceColumnName);
        }

        public void setDialogText(string sourceColumnName)
        {
            oldColumnName_lbl.Text = sourceColumnName;
            // Suggests the IDS_COPYOF text joined to the source name by an underscore, e.g. source
            // RATING gives that text followed by _RATING.
            newColName_txt.Text = AeDBEditor.RM.GetString("IDS_COPYOF") + "_" + sourceColumnName;
        }
        public void initPosition(System.Drawing.Point parentPos, System.Drawing.Size parentSize)
        {
            int x = parentPos.X + (parentSize.Width - this.Width) / 2;
            int y = parentPos.Y + (parentSize.Height - this.Height) / 2;
            this.Location = new System.Drawing.Point(x, y);
        }
        public void ResetVar()
        {
            newColName = "";
        }
        public string NewColName
        {
            get { return newColName; }
        }
        private void cancel_btn_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void ok_btn_Click(object sender, EventArgs e)
        {
            newColName = newColName_txt.Text.Trim();
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void CopyColumnDialog_Shown(object sender, EventArgs e)
        {
            newColName_txt.Focus();
            newColName_txt.SelectAll();
        }
    }
}
