/*
 * Event arguments that give UserCopyingColumnEventHandler subscribers a selected-column
 * collection, stored as passed and exposed read-only through SelectedColumns.
 */
using System;
using System.Windows.Forms;

namespace Autodesk.Electrical
{
    // EventHandler defination
    public delegate void UserCopyingColumnEventHandler(object sender, UserCopyingColumnEventArgs e);

    public class UserCopyingColumnEventArgs : EventArgs
    {
        private DataGridViewSelectedColumnCollection selectedColumns;

        public UserCopyingColumnEventArgs(DataGridViewSelectedColumnCollection cols)
        {
            // Kept by reference, so a null argument is stored as null.
            selectedColumns = cols;
        }

        public DataGridViewSelectedColumnCollection SelectedColumns
        {
            get { return selectedColumns; }
        }
    }
}
