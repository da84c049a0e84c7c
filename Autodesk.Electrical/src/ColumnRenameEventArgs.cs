/*
 * Carries one column rename to AfterEditColumnName handlers: the column's index and its old and
 * new names, which are fixed at construction, plus a writable Cancel flag that starts false.
 */
using System;

namespace Autodesk.Electrical
{
    // EventHandler defination

    public delegate void AfterEditColumnNameEventHandler(object sender, ColumnRenameEventArgs e);

    public class ColumnRenameEventArgs : EventArgs
    {
        private int columnIndex;
        private String oldColumnName;
        private String newColumnName;
        private Boolean cancel;

        public ColumnRenameEventArgs(int colIndex, String oldColName, String newColName)
        {
            columnIndex = colIndex;
            oldColumnName = oldColName;
            newColumnName = newColName;
            cancel = false;
        }

        /// <summary>
        /// All handlers receive the same instance, so a later handler sees an earlier one's Cancel
        /// value and can overwrite it.
        /// </summary>
        public Boolean Cancel
        {
            get { return cancel; }
            set { cancel = value; }
        }

        public int ColumnIndex
        {
            get { return columnIndex; }
        }

        public String OldColumnName
        {
            get { return oldColumnName; }
        }
        
        public String NewColumnName
        {
            get { return newColumnName; }
        }
   }
}
