/*
 * Two kinds of column header menu entry share the IMenuItemData shape. One reads and writes a
 * ColumnSetting directly and re-raises the setting's changes under the menu's property names. The
 * other stores its own header, enabled state and command and is never checkable.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Column header menu entry that shows or hides one column: checked while the column is
    /// visible.
    /// </summary>
    internal class ColumnVisibilityMenuItemData : ObservableObjectBase, IMenuItemData
    {
        private readonly ColumnSetting _setting;
        private bool _isEnabled = true;

        public ColumnVisibilityMenuItemData(ColumnSetting setting)
        {
            _setting = setting;
            // The setting's changes reach this entry through this subscription, so a column shown
            // or hidden elsewhere updates the check mark.
            _setting.PropertyChanged += OnSettingChanged;
        }

        private void OnSettingChanged(object sender, PropertyChangedEventArgs e)
        {
            // Visibility is re-raised as IsChecked and Name as Header; any other property of the
            // setting raises nothing here.
            if (e.PropertyName == "Visibility")
                Notify("IsChecked");
            else if (e.PropertyName == "Name")
                Notify("Header");
        }

        public string Header { get { return _setting.Name; } set { _setting.Name = value; } }
        public bool IsEnabled { get { return _isEnabled; } set { _isEnabled = value; Notify("IsEnabled"); } }
        public bool IsCheckable { get { return true; } }

        public bool IsChecked
        {
            get { return _setting.Visibility == Visibility.Visible; }
            // Checked only for Visible, so a Collapsed column reads as unchecked; unchecking
            // always writes Hidden.
            set { _setting.Visibility = value ? Visibility.Visible : Visibility.Hidden; }
        }

        public RoutedCommand Command { get { return null; } set { } }
    }

    /// <summary>
    /// Column header menu entry that runs a command (More, Freeze, Restore defaults).
    /// </summary>
    internal class CommandMenuItemData : ObservableObjectBase, IMenuItemData
    {
        private string _header;
        private bool _isEnabled = true;
        private RoutedCommand _command;

        public string Header { get { return _header; } set { _header = value; Notify("Header"); } }
        public bool IsEnabled { get { return _isEnabled; } set { _isEnabled = value; Notify("IsEnabled"); } }
        public bool IsCheckable { get { return false; } }
        /// <summary>
        /// Writes are ignored, so a checkable binding can never mark a command entry.
        /// </summary>
        public bool IsChecked { get { return false; } set { } }
        public RoutedCommand Command { get { return _command; } set { _command = value; Notify("Command"); } }
    }
}
