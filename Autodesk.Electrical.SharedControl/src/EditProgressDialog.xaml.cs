using System;
using System.Windows;
using Autodesk.Electrical.SharedControl.Resources;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Progress of building a large edit view; Cancel asks the background build to stop, and the
    /// grid closes the dialog when the build ends.
    /// </summary>
    public partial class EditProgressDialog : Window
    {
        public event EventHandler CancelEditDataInit;

        public EditProgressDialog(int total)
        {
            InitializeComponent();
            Title = SharedStringResource.editProgressDlgTitle;
            progressBar.Maximum = total;
        }

        /// <summary>
        /// Number of rows done.
        /// </summary>
        public int ProgressValue
        {
            set { progressBar.Value = value; }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CancelEditDataInit?.Invoke(this, EventArgs.Empty);
        }
    }
}
