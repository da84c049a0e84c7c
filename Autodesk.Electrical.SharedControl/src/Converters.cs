using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// True for an empty text: an assembly drop-down is enabled only while its counterpart
    /// column is empty.
    /// </summary>
    public class ReverseStringToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Image of a symbol in the symbol popup. The host is asked first (GetDwgIconPath: an image,
    /// or the path of a preview image); a 3D part without one gets its preview from
    /// GeneratePreviewImage.
    /// </summary>
    public class SymSelectImageConverter : IValueConverter
    {
        public delegate void GeneratePreviewImageHandler(ref object imageSource, string file);
        public delegate void GetDwgIconPathHandler(ref object icoPath, SymbolData symbol);

        public static event GeneratePreviewImageHandler GeneratePreviewImage;
        public static event GetDwgIconPathHandler GetDwgIconPath;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SymbolData symbol = value as SymbolData;
            if (symbol == null)
                return null;

            object icon = null;
            GetDwgIconPath?.Invoke(ref icon, symbol);
            if (icon is ImageSource)
                return icon;
            string iconPath = icon as string;
            if (!string.IsNullOrEmpty(iconPath) && System.IO.File.Exists(iconPath))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(iconPath);
                image.EndInit();
                return image;
            }

            bool isPart = false;
            if (!string.IsNullOrEmpty(symbol.ImagePath) && Util.IsSupportedInventorFileType(symbol.ImagePath, ref isPart))
            {
                object preview = null;
                GeneratePreviewImage?.Invoke(ref preview, symbol.ImagePath);
                return preview;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A column check box: checked while the column is visible, and unchecking hides it.
    /// </summary>
    public class VisibilityToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is System.Windows.Visibility && (System.Windows.Visibility)value == System.Windows.Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }
    }
}
