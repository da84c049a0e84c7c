using System;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Autodesk.Electrical.ReportPrinting
{
    /// <summary>
    /// Printing class to print Report
    /// </summary>
    public class Printing
    {
        public Printing()
        {
        }

        /// <summary>
        /// Print the Report on printer, use system printer dialog, allow print to file.
        /// </summary>
        /// <returns></returns>
        public bool Print(Report rpt)
        {
            // Configure print dialog box
            PrintDialog dlg = new PrintDialog();

            // Show print dialog box
            // Process print dialog box results 
            if (dlg.ShowDialog() == true)
            {
                // The dialog's printable area becomes the whole page, so the fixed margins are
                // applied inside it rather than to the paper edge.
                // This must be set before BuildReport, which reads the layout to size the
                // document.
                rpt.ReportLayout = new PageLayout(dlg.PrintableAreaHeight, dlg.PrintableAreaWidth);
                // Create the Report Document
                FlowDocument document = rpt.BuildReport();
                //Print the Report Document
                dlg.PrintDocument(((System.Windows.Documents.IDocumentPaginatorSource)document).DocumentPaginator, "Report");

            }
            // Returns true even when the dialog is cancelled and nothing is printed.
            return true;
        }
    }
}
