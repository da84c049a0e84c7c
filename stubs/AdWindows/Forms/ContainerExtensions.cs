// Stand-in for the CAD host's UI library: the scaling helper for forms.
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.Windows.Forms
{
    public static class ContainerExtensions
    {
        /// <summary>
        /// The host adjusts its own controls to the display scale; the stand-in has none to adjust.
        /// </summary>
        public static void OnScaleControl(Control control, SizeF factor)
        {
        }
    }
}
