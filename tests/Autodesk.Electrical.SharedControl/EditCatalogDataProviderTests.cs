/*
 * Drives EditCatalogDataProvider through the static properties it is configured with. Open sets
 * the data type, the raw data parsed by CatalogStringBuilder, the row limit and the cell length,
 * then builds a provider. The tests edit the row objects returned by GetCatalogData and call
 * ValidateData for an ErrorCode. When the data is valid, UpdateRawData writes the rows back into
 * RawData, which is then turned into text again. For pin, symbol and conductor lists, the rows end
 * with one empty row after the parsed entries, and new values are typed into that row.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl;
using Xunit;

namespace Tests.SharedControl
{
    /// <summary>
    /// The edit dialog's data: the grid sets the cell's raw data, the dialog's provider turns it
    /// into rows, checks them on OK and writes them back.
    /// </summary>
    public class EditCatalogDataProviderTests
    {
        private static EditCatalogDataProvider Open(EditCatalogData.Type type, object rawData, int maxCellLength = 255)
        {
            // These settings are static and shared by every provider, so each test sets all four
            // before the constructor runs.
            EditCatalogDataProvider.DataType = type;
            EditCatalogDataProvider.RawData = rawData;
            EditCatalogDataProvider.MaximumRowCount = 99;
            EditCatalogDataProvider.MaxCellLength = maxCellLength;
            return new EditCatalogDataProvider();
        }

        [Fact]
        public void APinListIsEditedAndWrittenBack()
        {
            // The two entries parse to three rows; the third is the empty row edited below.
            EditCatalogDataProvider provider = Open(EditCatalogData.Type.PINLIST, CatalogStringBuilder.ParsePinlistString("13,14:1;21,22:2:aux"));
            var rows = provider.GetCatalogData().RowDataCollection;
            Assert.Equal(3, rows.Count);
            var second = (EditCatalogPinListRowData)rows[1];
            Assert.Equal("21,22", second.Pins);
            Assert.Equal("aux", second.Comment);

            ((EditCatalogPinListRowData)rows[2]).Pins = "31,32";
            Assert.Equal(ErrorCode.NOERROR, provider.ValidateData());
            provider.UpdateRawData();
            // The new row is written as "31,32:1", and the second entry keeps its ":2:aux".
            Assert.Equal("13,14:1;21,22:2:aux;31,32:1",
                CatalogStringBuilder.GeneratePinlistString((List<KeyValuePair<string, string>>)EditCatalogDataProvider.RawData));
        }

        [Fact]
        public void PinListRowsAreChecked()
        {
            // Passing no raw data at all gives EMPTYPINLIST.
            Assert.Equal(ErrorCode.EMPTYPINLIST, Open(EditCatalogData.Type.PINLIST, null).ValidateData());

            EditCatalogDataProvider provider = Open(EditCatalogData.Type.PEERPINLIST, CatalogStringBuilder.ParsePinlistString("13,14:1"));
            ((EditCatalogPinListRowData)provider.GetCatalogData().RowDataCollection[1]).Pins = "13,14";
            // The empty row given the same pins as the first row makes DUPLICATEENTRY.
            Assert.Equal(ErrorCode.DUPLICATEENTRY, provider.ValidateData());

            // With a cell length of 4, the seven-character string "13,14:1" gives
            // MAXLENGTHEXCEEDED.
            Assert.Equal(ErrorCode.MAXLENGTHEXCEEDED, Open(EditCatalogData.Type.PINLIST, CatalogStringBuilder.ParsePinlistString("13,14:1"), 4).ValidateData());
        }

        [Fact]
        public void ATerminalLevelNeedsWholeWiresPerConnection()
        {
            // The count "2" goes with two level names and three comma pairs; the result has two
            // rows and no empty row.
            object levels = CatalogStringBuilder.ParseTermStrings("2", "Upper,Lower", "1,2", "1,3", "2,4");
            EditCatalogDataProvider provider = Open(EditCatalogData.Type.TERMINAL, levels);
            var rows = provider.GetCatalogData().RowDataCollection;
            Assert.Equal(2, rows.Count);
            Assert.Equal(ErrorCode.NOERROR, provider.ValidateData());

            ((EditCatalogTermRowData)rows[1]).WiresPerConn = "two";
            // A wires-per-connection value that is not a number gives INVALIDTERMWPC.
            Assert.Equal(ErrorCode.INVALIDTERMWPC, provider.ValidateData());

            // The first level deleted and an empty one appended: both rows are level 2.
            rows.RemoveAt(0);
            provider.AppendEmptyRowData();
            ((EditCatalogTermRowData)rows[0]).WiresPerConn = "2";
            Assert.Equal(ErrorCode.NOERROR, provider.ValidateData());
            provider.UpdateRawData();
            // After the delete and the append, the written dictionary has the single key 1.
            Assert.Equal(new object[] { 1 }, ((OrderedDictionary)EditCatalogDataProvider.RawData).Keys.Cast<object>());
        }

        [Fact]
        public void ASymbolListLongerThanTheCellIsRefused()
        {
            // "HPB11;VPB11" is exactly 11 characters, so it passes at a cell length of 11 and is
            // written back unchanged.
            EditCatalogDataProvider provider = Open(EditCatalogData.Type.SYMBOL2D, CatalogStringBuilder.ParseSymbolString("HPB11;VPB11"), 11);
            Assert.Equal(ErrorCode.NOERROR, provider.ValidateData());
            provider.UpdateRawData();
            Assert.Equal("HPB11;VPB11", CatalogStringBuilder.GenerateSymbolString((OrderedDictionary)EditCatalogDataProvider.RawData));
            ((EditCatalogSymRowData)provider.GetCatalogData().RowDataCollection[2]).Name = "HPB12";
            // Naming the empty third row makes the joined list longer than 11 characters, so it is
            // refused.
            Assert.Equal(ErrorCode.MAXLENGTHEXCEEDED, provider.ValidateData());
        }

        [Fact]
        public void AConductorNeedsAColour()
        {
            var conductors = new OrderedDictionary { { "BK", "14" } };
            // There is one conductor, "BK", of gauge 14. The empty second row gets only a gauge,
            // which ValidateData answers with GENERIC.
            EditCatalogDataProvider provider = Open(EditCatalogData.Type.CONDUCTORLIST, conductors, 24);
            ((EditCatalogCDRListRowData)provider.GetCatalogData().RowDataCollection[1]).Gauge = "12";
            Assert.Equal(ErrorCode.GENERIC, provider.ValidateData());
        }
    }
}
