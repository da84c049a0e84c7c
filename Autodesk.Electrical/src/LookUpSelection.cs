/*
 * Shows a fixed-size dialog listing eleven table codes with their descriptions and selects the
 * first row. Pressing OK copies the selected row's code into LookUp and closes with
 * DialogResult.OK. Cancel closes without setting it, so callers should read LookUp only after an
 * OK result.
 */
using System;
using System.Data;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.Electrical
{
    public partial class LookUpSelection : Form
    {
        public string LookUp { get { return lookup; } }
        /// <summary>
        /// Only ok_btn_Click assigns this, so it stays null when the dialog is cancelled.
        /// </summary>
        private string lookup;

        public LookUpSelection()
        {
            InitializeComponent();

            #region build up table rows

            tablesGridView.Columns[0].HeaderText = AeDBEditor.RM.GetString("IDS_TABLE");
            tablesGridView.Columns[1].HeaderText = AeDBEditor.RM.GetString("IDS_DESCRIPTION");

            tablesGridView.Rows.Add(new Object[] { "CB", AeDBEditor.RM.GetString("IDS_CB") });
            tablesGridView.Rows.Add(new Object[] { "DS", AeDBEditor.RM.GetString("IDS_DS") });
            tablesGridView.Rows.Add(new Object[] { "FU", AeDBEditor.RM.GetString("IDS_FU") });
            tablesGridView.Rows.Add(new Object[] { "LS", AeDBEditor.RM.GetString("IDS_LS") });
            tablesGridView.Rows.Add(new Object[] { "LT", AeDBEditor.RM.GetString("IDS_LT") });
            tablesGridView.Rows.Add(new Object[] { "MO", AeDBEditor.RM.GetString("IDS_MO") });
            tablesGridView.Rows.Add(new Object[] { "MS", AeDBEditor.RM.GetString("IDS_MS") });
            tablesGridView.Rows.Add(new Object[] { "OL", AeDBEditor.RM.GetString("IDS_OL") });
            tablesGridView.Rows.Add(new Object[] { "PB", AeDBEditor.RM.GetString("IDS_PB") });
            tablesGridView.Rows.Add(new Object[] { "TRMS", AeDBEditor.RM.GetString("IDS_TRMS") });
            tablesGridView.Rows.Add(new Object[] { "XF", AeDBEditor.RM.GetString("IDS_XF") });
            #endregion
            // Preselecting row 0 means OK works without a click: SelectedRows[0] then exists, and
            // with MultiSelect off it is the only selected row.
            tablesGridView.Rows[0].Selected = true;

        }

        private void ok_btn_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.OK;
            // Cell 0 holds the code column, so LookUp gets a value such as "CB", not the
            // description text.
            lookup = tablesGridView.SelectedRows[0].Cells[0].Value.ToString();
            this.Close();
        }

        private void cancel_btn_Click(object sender, EventArgs e)
        {
            // The designer also makes this button the form's CancelButton, so Escape runs the same
            // path.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

    }
}
