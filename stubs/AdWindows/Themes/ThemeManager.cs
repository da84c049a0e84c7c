// Stand-in for the CAD host's UI library: the colour theme of the palettes.
using System.Windows.Media;

namespace Autodesk.Windows.Themes
{
    public static class ThemeManager
    {
        public static PaletteSettings PaletteSettings { get; } = new PaletteSettings();
    }

    public class PaletteSettings
    {
        public PaletteTheme CurrentTheme { get; } = new PaletteTheme();
    }

    /// <summary>
    /// The one theme of the stand-in: a light one.
    /// </summary>
    public class PaletteTheme
    {
        public Brush TabBackgroundBrush { get { return Brushes.WhiteSmoke; } }
    }
}
