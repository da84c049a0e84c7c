using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Whether a grid cell differs from the counterpart row: values[0] is the row, values[1] the
    /// column header, which is the column name.
    /// </summary>
    internal class CellIsDifferentConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string colName = values.Length > 1 ? values[1] as string : null;
            ComparableObjectPropertyValue value = null;
            if (values[0] is ComponentDetail)
                value = ((ComponentDetail)values[0]).GetPropertyValue(colName);
            else if (values[0] is WireConnection)
                value = ((WireConnection)values[0]).GetPropertyValue(colName);
            return value != null && value.IsDifferent;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A column setting's Visibility shown as a check box.
    /// </summary>
    internal class VisibilityToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Visibility && (Visibility)value == Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    /// <summary>
    /// True while at least one column setting is visible, so the grid never loses every column.
    /// </summary>
    internal class AnyColumnVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable<DataGridColumnSetting> settings = value as IEnumerable<DataGridColumnSetting>;
            if (settings == null)
                return false;
            foreach (DataGridColumnSetting setting in settings)
            {
                if (setting.Visibility == Visibility.Visible)
                    return true;
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
