/*
 * Checks the parsing and writing of the list strings held in catalog cells: symbol lists, pin
 * lists, coil pins and terminal levels. Each is parsed into a collection and written back to the
 * same text.
 */
using System.Collections.Specialized;
using System.Linq;
using Autodesk.Electrical.Database;
using Xunit;

namespace Tests.DataLayer
{
    /// <summary>The list strings of the catalog cells, as the grid's editors read and write them.</summary>
    public class CatalogStringBuilderTests
    {
        [Fact]
        public void SymbolListsKeepCommentsAndCommandsAndRefuseDuplicates()
        {
            // Entries split on ';' with spaces trimmed, and text after '|' is stored as the value.
            // A parenthesized command stays whole even though it holds a ';'. Writing the list
            // back drops the spaces.
            OrderedDictionary symbols = CatalogStringBuilder.ParseSymbolString(" HPB11 ; VPB11|vertical;(\"cmd\" \"a;b\")");
            Assert.Equal(new object[] { "HPB11", "VPB11", "(\"cmd\" \"a;b\")" }, symbols.Keys.Cast<object>());
            Assert.Equal("vertical", symbols["VPB11"]);
            Assert.Equal("HPB11;VPB11|vertical;(\"cmd\" \"a;b\")", CatalogStringBuilder.GenerateSymbolString(symbols));
            // Names that differ only in case count as duplicates, and the whole list is refused
            // with null. A null string gives an empty list.
            Assert.Null(CatalogStringBuilder.ParseSymbolString("HPB11;hpb11"));
            Assert.Empty(CatalogStringBuilder.ParseSymbolString(null));
        }

        [Fact]
        public void APinListWithDuplicatesIsRefusedAndCoilPinsRoundTrip()
        {
            // The same pins under two entries make the whole list null. On the round trip the coil
            // pins lose the space after ';'.
            Assert.Null(CatalogStringBuilder.ParsePinlistString("13,14:1;13,14:2"));
            Assert.Equal("A1:0;A2:0", CatalogStringBuilder.GenerateCoilPinslistString(CatalogStringBuilder.ParseCoilPinslistString("A1:0; A2:0")));
        }

        [Fact]
        public void TerminalLevelsRoundTripWithGaps()
        {
            // A count of 3 with an empty middle slot still gives three levels keyed 0 to 2. The
            // gap's wire-per-connection value is -1.
            OrderedDictionary levels = (OrderedDictionary)CatalogStringBuilder.ParseTermStrings("3", "Upper,,Lower", "1,,2", "1,,5", "2,,6");
            Assert.Equal(3, levels.Count);
            TerminalLevel lower = (TerminalLevel)levels[(object)2];
            Assert.Equal("Lower", lower.Description);
            Assert.Equal(2, lower.WirePerConnection);
            Assert.Equal(-1, ((TerminalLevel)levels[(object)1]).WirePerConnection);

            // With the gap removed, the count and the empty middle slot are still written, so the
            // five strings come back exactly as they went in.
            levels.Remove(1);
            string count = null, desc = null, wpc = null, left = null, right = null;
            CatalogStringBuilder.GenerateTermStrings(levels, ref count, ref desc, ref wpc, ref left, ref right);
            Assert.Equal(new[] { "3", "Upper,,Lower", "1,,2", "1,,5", "2,,6" }, new[] { count, desc, wpc, left, right });
        }
    }
}
