using System.Windows;

namespace Autodesk.Electrical.ReportPrinting
{
    /// <summary>
    /// Page Layout holding the page size and its margins
    /// </summary>
    public class PageLayout
    {
        public PageLayout(double height, double width)
        {
            PageHeight = height;
            PageWidth = width;

            // Fixed margins in device-independent units: left and right 50, top and bottom 40, so
            // the print area is always 100 narrower and 80 shorter than the page.
            this.Margin = new Thickness(50, 40, 50, 40);
        }

        public double PageHeight { get; private set; }

        public double PageWidth { get; private set; }

        public Thickness Margin { get; private set; }

        /// <summary>
        /// The height of a document that would be available for printing, i.e. height space of the whole page minus the margins
        /// </summary>
        public double PrintAreaHeight
        {
            get
            {
                // Not clamped, so a page shorter than 80 gives a negative height; the default 0 by
                // 0 layout yields -80.
                return this.PageHeight - this.Margin.Top - this.Margin.Bottom;
            }
        }

        /// <summary>
        /// The width of a document that would be available for printing, i.e. width space of the whole page minus the margins
        /// </summary>
        public double PrintAreaWidth
        {
            get
            {
                return this.PageWidth - this.Margin.Left - this.Margin.Right;
            }
        }
    }
}
