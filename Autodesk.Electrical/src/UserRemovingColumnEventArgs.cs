/*
 * Event arguments that give UserDeletingColumnEventHandler subscribers a selected-column
 * collection, stored as passed and exposed read-only through SelectedColumns.
 */
using System;
using System.Windows.Forms;


namespace Autodesk.Electrical
{
    // EventHandler defination

    public delegate void UserDeletingColumnEventHandler(object sender, UserRemovingColumnEventArgs e);

    public class UserRemovingColumnEventArgs : EventArgs
    {
        private DataGridViewSelectedColumnCollection selectedColumns;

        public UserRemovingColumnEventArgs(DataGridViewSelectedColumnCollection cols)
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
