// Stand-ins for the electrical product's native core: the help file (AceLoader, AceCommonWrapper)
// and the thumbnails of the mechanical CAD peer's part files (AcePlatformMgd), which need that
// program to be read, so there is none.
using System.Windows.Media.Imaging;

namespace AceLoader
{
    public class UIUtils
    {
        public static string GetHelpFile()
        {
            return AceCommonWrapper.Common.ACE_HELPFILENAME;
        }
    }
}

namespace AceCommonWrapper
{
    public class Common
    {
        public const string ACE_HELPFILENAME = "electrical_help.chm";
    }

    public class Symbology
    {
    }
}

namespace AcePlatformMgd
{
    public class InventorThumbnail
    {
        public static BitmapSource GetBitmapSource(string file)
        {
            return null;
        }
    }
}
