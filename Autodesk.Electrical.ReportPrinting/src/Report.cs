using System.Collections.Generic;
using System.Windows.Documents;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace Autodesk.Electrical.ReportPrinting
{
    /// <summary>
    /// Report Data class, this class saves all the reportable string for a given report
    /// </summary>
    public class Report
    {

        //Report Title, shown on top of the Report Page
        private string _title;
        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }
        //SubTitles for a given report
        private List<string> _subTitles = new List<string>();
        public List<string> SubTitles
        {

            get { return _subTitles; }
            set { _subTitles = value; }

        }
        //Footers for a given report
        private List<string> _footers = new List<string>();

        public List<string> Footers
        {

            get { return _footers; }
            set { _footers = value; }

        }
        //Column headers for a given report
        private List<string> _columnHeaders = new List<string>();

        public List<string> ColumnHeaders
        {
            get { return _columnHeaders; }
            set { _columnHeaders = value; }

        }
        //Report Data with columns defined by Column Header
        private List<List<string>> _data = new List<List<string>>();

        public List<List<string>> ReportData
        {
            get { return _data; }
            set { _data = value; }

        }

        // Page Layout, i.e A4 or Letter
        private PageLayout _pageLayout = new PageLayout(0, 0);

        public PageLayout ReportLayout
        {
            get { return _pageLayout; }
            set { _pageLayout = value; }
        }

        public Report() 
        {
        
        }

        /// <summary>
        /// Generate a printable report using above defined Report format
        /// </summary>
        /// <returns></returns>
        public FlowDocument BuildReport()
        {
            FlowDocument doc = new FlowDocument();
            doc.ColumnGap = 0;
            doc.PagePadding = _pageLayout.Margin;
            doc.PageHeight = _pageLayout.PageHeight;
            doc.PageWidth = _pageLayout.PageWidth;
            // Column width equal to the page width keeps the flow document to one column, so the
            // table is never split side by side.
            doc.ColumnWidth = _pageLayout.PageWidth;
            Table table = new Table();
            doc.Blocks.Add(table);
            table.CellSpacing = 10;
            table.Background = Brushes.White;
            table.BorderThickness = new Thickness(1);
            table.BorderBrush = Brushes.Black;

            // With no headers one column is still created, so the title, subtitle and footer cells
            // have a column to span.
            int columnCount = ColumnHeaders.Count > 0 ? ColumnHeaders.Count : 1;

            for (int i = 0; i < columnCount; i++)
            {
                table.Columns.Add(new TableColumn());
            }

            table.RowGroups.Add(new TableRowGroup());

            //Create a Row in it 
            table.RowGroups[0].Rows.Add(new TableRow());

            // Row 0 always holds the title, even when Title is null or empty.
            TableRow currentRow = table.RowGroups[0].Rows[0];
            //Add Title
            currentRow.FontSize = 18;
            currentRow.FontWeight = FontWeights.Bold;
            currentRow.Cells.Add(new TableCell(new Paragraph(new Run(Title))));
            currentRow.Cells[0].ColumnSpan = columnCount;

            // rowIndex is the index of the next row to fill and must equal the row count after every
            // block, since each row is fetched by this index right after being added.
            int rowIndex = 1;
            if (SubTitles.Count > 0)
            {
                foreach (string subTitle in SubTitles)
                {
                    //Create a Row in it 
                    table.RowGroups[0].Rows.Add(new TableRow());
                    currentRow = table.RowGroups[0].Rows[rowIndex];
                    currentRow.FontSize = 12;
                    currentRow.Cells.Add(new TableCell(new Paragraph(new Run(subTitle))));
                    currentRow.Cells[0].ColumnSpan = columnCount;

                    //Next row
                    rowIndex++;
                }
                //Next row
                table.RowGroups[0].Rows.Add(new TableRow());
                rowIndex++;
            }

            if (ColumnHeaders.Count > 0)
            {
                //Create a Row in it for column header 
                table.RowGroups[0].Rows.Add(new TableRow());

                currentRow = table.RowGroups[0].Rows[rowIndex];
               
                //Add Column Headers
                currentRow.FontSize = 12;
                currentRow.FontWeight = FontWeights.Bold;
                currentRow.Background = Brushes.LightGray;
                // Header cells are not spanned, so each header takes exactly one column.
                foreach (string colHeader in ColumnHeaders)
                {
                    currentRow.Cells.Add(new TableCell(new Paragraph(new Run(colHeader))));
                }

                //Next row
                rowIndex++;
            }
            
            //Add Reortable Data
            if (ReportData.Count > 0)
            {
                foreach (List<string> data in ReportData)
                {
                    table.RowGroups[0].Rows.Add(new TableRow());
                    currentRow = table.RowGroups[0].Rows[rowIndex];
                    currentRow.FontSize = 12;
                    currentRow.FontWeight = FontWeights.Normal;
                    // A data row may hold fewer or more cells than there are columns; nothing pads
                    // or trims it to the header count.
                    foreach (string reportableData in data)
                    {
                        currentRow.Cells.Add(new TableCell(new Paragraph(new Run(reportableData))));
                    }
                    //Next row
                    rowIndex++;
                }
            }
            //Add a blank row

            if (Footers.Count > 0)
            {
                // Blank row that separates the footers from the data; it is not styled and gets no
                // cells.
                table.RowGroups[0].Rows.Add(new TableRow());
                currentRow = table.RowGroups[0].Rows[rowIndex];
                rowIndex++;
                foreach (string footer in Footers)
                {
                    table.RowGroups[0].Rows.Add(new TableRow());
                    currentRow = table.RowGroups[0].Rows[rowIndex];
                    currentRow.FontSize = 10;
                    currentRow.FontWeight = FontWeights.Thin;
                    currentRow.FontStyle = FontStyles.Italic;
                    currentRow.Cells.Add(new TableCell(new Paragraph(new Run(footer))));
                    // Same value as columnCount, which is never below 1, so each footer spans the
                    // full table width.
                    currentRow.Cells[0].ColumnSpan = columnCount > 1 ? columnCount : 1;
                    rowIndex++;
                }
            }


            return doc;
        }
    }
}
