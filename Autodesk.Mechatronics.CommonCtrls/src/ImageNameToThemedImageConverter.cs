/*
 * A value converter that builds an image path from a theme flag and an image name, picking the
 * dark-theme folder or the LightTheme subfolder.
 */
using System;
using System.Windows.Data;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal class ImageNameToThemedImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed bool and the parameter a string. Any other type throws on
            // the cast, and a null value throws when it is unboxed. For example, true with
            // "icon.png" gives "./Resources/Images/icon.png".
            bool isInventorDarkTheme = (bool)value;
            string imageName = (string)parameter;
            if (isInventorDarkTheme == true)
            {
                imageName = String.Format("./Resources/Images/{0}", imageName);
            }
            else
            {
                imageName = String.Format("./Resources/Images/LightTheme/{0}", imageName);
            }

            return imageName;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        
    }

}
