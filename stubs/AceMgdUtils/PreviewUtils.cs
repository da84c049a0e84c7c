// Stand-in for the electrical product's native core: drawing previews. Reading the preview stored
// in a drawing needs the CAD engine, so the stand-in gives no preview and saves a blank image.
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;

namespace AceMgdUtils
{
    public enum ImageFormatType
    {
        Jpeg
    }

    public class PreviewUtils
    {
        /// <summary>
        /// Saves an image of the size, filled with the background colour.
        /// </summary>
        public static void SavePreviewImage(string drawingFile, string imageFile, Size size, ImageFormatType format, Color background)
        {
            using (Bitmap image = new Bitmap(size.Width, size.Height))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(background);
                image.Save(imageFile, ImageFormat.Jpeg);
            }
        }

        public static BitmapSource GetPreviewBitmapSource(string drawingFile, Size size, Color background)
        {
            return null;
        }
    }
}
