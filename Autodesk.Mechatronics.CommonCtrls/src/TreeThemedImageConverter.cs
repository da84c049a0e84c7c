/*
 * A multi-value converter that swaps a tree item's image for a themed copy. It takes the
 * dark-theme flag and the current BitmapImage, and returns a new BitmapImage loaded from the
 * dark-theme folder or the LightTheme subfolder. PNG images come back unchanged.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal class TreeThemedImageConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must be a boxed bool and values[1] a BitmapImage or null; other types
            // throw on the casts.
            if (values.Length < 2)
            {
                return null;
            }

            bool isInventorDarkTheme = (bool)values[0];
            if (values[1] != null)
            {
                BitmapImage src = (BitmapImage)(values[1]);
                // Only the file name is kept from the image's source URI, so the original folder
                // is dropped.
                string imgName = System.IO.Path.GetFileName(src.UriSource.ToString());
                // Check whether image is png .
                if (imgName.Contains(".png"))
                    return src;
                // add prefix
                if (isInventorDarkTheme == true)
                {
                    imgName = String.Format("./Resources/Images/{0}", imgName);
                }
                else
                {
                    imgName = String.Format("./Resources/Images/LightTheme/{0}", imgName);
                }
                // A relative path is resolved against the binding's base URI when the image loads.
                src = new BitmapImage(new Uri(imgName, UriKind.RelativeOrAbsolute));
                return src;
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
