/*
 * Checks the stripping of CAD text formatting codes and the ordering of ItemDescription items by
 * their sort keys and then by natural text order.
 */
using System.Collections.Generic;
using Autodesk.Mechatronics.CommonCtrls;
using Xunit;

namespace Tests.MechatronicsCommonCtrls
{
    public class TreeTextTests
    {
        [Fact]
        public void CadTextCodesAreRemoved()
        {
            // In the expected text the font group keeps only X1, the paragraph code becomes a
            // space, %%c becomes the diameter sign, %%% a single percent sign, and the underline
            // codes vanish.
            Assert.Equal("X1 \u00D812 100%", AcTextBlock.ConvertToWellFormedAcText(@"{\fArial|b1;X1}\P%%c12 \L100%%%\l"));
            // The stacked fraction code becomes 1/2 and escaped braces become plain braces.
            Assert.Equal("1/2 {a}", AcTextBlock.ConvertToWellFormedAcText(@"\S1^2; \{a\}"));
            Assert.Null(AcTextBlock.ConvertToWellFormedAcText(null));
        }

        [Fact]
        public void TreeItemsSortByKeysThenNaturally()
        {
            ItemDescription plain = new ItemDescription("K10", null);
            ItemDescription plainBefore = new ItemDescription("K2", null);
            ItemDescription terminal10 = new ItemDescription("X1:10", new List<object> { ItemSortOrder.TerminalGroup, "X1", ItemSortOrder.Terminal });
            ItemDescription terminal9 = new ItemDescription("X1:9", new List<object> { ItemSortOrder.TerminalGroup, "X1", ItemSortOrder.Terminal });
            ItemDescription accessory = new ItemDescription("X1:A", new List<object> { ItemSortOrder.TerminalGroup, "X1", ItemSortOrder.TerminalAccessory });
            ItemDescription otherStrip = new ItemDescription("X10:1", new List<object> { ItemSortOrder.TerminalGroup, "X10", ItemSortOrder.Terminal });

            List<ItemDescription> items = new List<ItemDescription> { otherStrip, accessory, terminal10, plain, terminal9, plainBefore };
            items.Sort((x, y) => x.CompareTo(y));

            // Items with no keys come first and sort naturally, K2 before K10; within strip X1
            // terminals come before accessories and 9 before 10, and strip X1 comes before X10.
            Assert.Equal(new[] { plainBefore, plain, terminal9, terminal10, accessory, otherStrip }, items);
        }
    }
}
