using System;
using System.Collections.Generic;

namespace Autodesk.Electrical.ReportPrinting
{
    /// <summary>
    /// Example client of the report printing library: fills a small Report and prints it through
    /// the system print dialog. WPF: built here, run on Windows.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Report rpt = new Report();
            rpt.Title = "Wire List";
            rpt.SubTitles.Add("Project: DEMO");
            rpt.ColumnHeaders.AddRange(new[] { "Wire", "From", "To" });
            rpt.ReportData.Add(new List<string> { "101", "K1:13", "X1:1" });
            rpt.ReportData.Add(new List<string> { "102", "K1:14", "X1:2" });
            rpt.Footers.Add("Page footer");
            new Printing().Print(rpt);
        }
    }
}
