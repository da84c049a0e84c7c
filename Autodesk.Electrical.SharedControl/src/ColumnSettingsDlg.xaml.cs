using System.Windows;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// "More" columns dialog. Its DataContext is a copy of the column settings; the grid copies
    /// the visibilities back when the dialog returns true.
    /// </summary>
    public partial class ColumnSettingsDlg : Window
    {
        public ColumnSettingsDlg()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
