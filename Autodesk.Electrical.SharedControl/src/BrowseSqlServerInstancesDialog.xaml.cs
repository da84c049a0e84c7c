/*
 * Hosts the SQL Server instance picker. The window binds to a BrowseSqlServerInstancesDialogData
 * and starts the instance lookup once its content is rendered. It ends with DialogResult true
 * after a double-click or the select command, or false on cancel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.Electrical.SharedControl.Resources;
using Autodesk.Electrical.Database;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// A WPF dialog class to query available SQL server instances and present them
    /// for selection.
    /// </summary>
    public partial class BrowseSqlServerInstancesDialog : Window
    {
        /// <summary>
        /// Also exposed through InstData, so the caller can read SelectedServerInstance after the
        /// dialog closes.
        /// </summary>
        BrowseSqlServerInstancesDialogData _data;

        public BrowseSqlServerInstancesDialog()
        {
            InitializeComponent();
            _data = new BrowseSqlServerInstancesDialogData();
            this.DataContext = _data;
        }

        public BrowseSqlServerInstancesDialogData InstData
        {
            get { return _data; }
        }

        /// <summary>
        /// The lookup starts only after rendering, so the window is already visible when the wait
        /// cursor appears.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            _data.FetchServerInstances();
        }

        /// <summary>
        /// The double-clicked item's text becomes the selection, and setting DialogResult closes a
        /// window shown with ShowDialog.
        /// </summary>
        private void ListViewDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = sender as ListViewItem;
            if (item != null && item.Content != null)
            {
                _data.SelectedServerInstance = item.Content.ToString();
                this.DialogResult = true;
            }
        }

        /// <summary>
        /// The override cursor may still be the wait cursor set during fetching, so it is reset
        /// before closing.
        /// </summary>
        private void EndDialogCancel(object sender, ExecutedRoutedEventArgs e)
        {
            Mouse.OverrideCursor = null;//restore the cursor
            this.DialogResult = false;
        }

        /// <summary>
        /// Accepts the currently bound SelectedServerInstance, which starts out empty.
        /// </summary>
        private void SelectInstance(object sender, ExecutedRoutedEventArgs e)
        {
            this.DialogResult = true;
        }
    }
}
