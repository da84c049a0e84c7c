using System;
using System.Windows;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Edits a copy of the sync settings; the caller reads _settings back when ShowDialog returns
    /// true.
    /// </summary>
    internal partial class SyncSettingsDlg : Window
    {
        private Browser _owner;
        internal SyncSettings _settings;

        public SyncSettingsDlg(Browser owner, SyncSettings settings)
        {
            InitializeComponent();

            _owner = owner;
            _settings = settings;
            DataContext = settings;
        }

        private void OnOk(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void OnHelp(object sender, RoutedEventArgs e)
        {
            _owner.InvokeSyncHelp();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Util.CalculateWindowInScreenPosition(this);
        }
    }
}
