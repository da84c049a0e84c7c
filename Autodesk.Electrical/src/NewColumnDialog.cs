/*
 * Modal dialog that asks for a new column's name and type. When OK is clicked, it trims the name
 * and maps the combo box selection to the string TEXT or NUMBER. The caller reads these through
 * NewColumnName and NewColumnType after ShowDialog returns OK.
 */
using System;
using System.Windows.Forms;
using Autodesk.Electrical.Properties;

namespace Autodesk.Electrical
{
    public partial class NewColumnDialog : Form
    {
        #region Variables
            /// <summary>
            /// Both fields stay null until OK is clicked, so after Cancel the properties return
            /// null.
            /// </summary>
            string newColName;
            string newColType;
            /// <summary>
            /// The member order matches the combo box items (Text is 0, Number is 1), so a cast
            /// serves as the item index.
            /// </summary>
            public enum ColumnType { Text, Number }
        #endregion

        public NewColumnDialog()
        {
            InitializeComponent();
            initVar();
        }

        private void initVar()
        {
            dataType_cbox.SelectedIndex = (int)ColumnType.Text;
        }

        #region UI Properties

        public string NewColumnName
        {
            get { return newColName; }
        }

        public string NewColumnType
        {
            get { return newColType; }
        }

        #endregion

        private void cancel_btn_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        private void ok_btn_Click(object sender, EventArgs e)
        {
            newColName = newColName_tbox.Text.Trim();

            switch (dataType_cbox.SelectedIndex )
            {
                case (int)ColumnType.Text:
                    newColType = "TEXT";
                    break;
                case (int)ColumnType.Number:
                    newColType = "NUMBER";
                    break;
                // Any other index, such as -1 for no selection, falls back to TEXT.
                default:
                    newColType = "TEXT";
                    break;
            }

            this.DialogResult = DialogResult.OK;
            Close();
        }
    }
}
