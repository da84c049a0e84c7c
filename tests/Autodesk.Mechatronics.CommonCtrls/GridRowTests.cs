/*
 * Checks which differing properties of component and wire grid rows count as exchangeable, and
 * that a wire row swaps its from and to ends. Each test marks IsDifferent flags on a fresh row and
 * then reads back the combined flags, the per-column answers or the swapped values.
 */
using Autodesk.Mechatronics.CommonCtrls;
using Autodesk.Mechatronics.CommonCtrls.Resources;
using Autodesk.Mechatronics.Core;
using Xunit;

namespace Tests.MechatronicsCommonCtrls
{
    public class GridRowTests
    {
        [Fact]
        public void OnlyExchangeablePropertiesThatDifferAreAccepted()
        {
            ComponentDetail detail = new ComponentDetail();
            detail.Tag.IsDifferent = true;
            detail.Description2.IsDifferent = true;
            detail.Location.IsDifferent = true;

            Assert.True(detail.HasDiffPropsToExchange);
            // Location also differs but is missing from the flags, so only exchangeable properties
            // are combined.
            Assert.Equal(CompPropToExchange.Tag | CompPropToExchange.Description2, detail.GetExchangablePropType());
            // Given a column, the call answers for that column alone, so CatalogNo is returned
            // even though it was never marked different.
            Assert.Equal(CompPropToExchange.CatalogNo, detail.GetExchangablePropType(StringResource.CatalogNoColumn));
            Assert.False(detail.CanExchangeProp(StringResource.LocationColumn));
            Assert.Same(detail.Location, detail.GetPropertyValue(StringResource.LocationColumn));

            ComponentDetail placedElsewhere = new ComponentDetail();
            placedElsewhere.Installation.IsDifferent = true;
            Assert.False(placedElsewhere.HasDiffPropsToExchange);
        }

        [Fact]
        public void WireDifferencesMapToWireProperties()
        {
            WireConnection wire = new WireConnection();
            wire.Type.IsDifferent = true;
            wire.CableLocation.IsDifferent = true;
            wire.ToPin.IsDifferent = true;

            // ToPin differs yet is left out of the flags, which matches its column being refused
            // below.
            Assert.Equal(WirePropToExchange.Type | WirePropToExchange.CableLocation, wire.GetExchangablePropType());
            Assert.False(wire.CanExchangeProp(StringResource.ToPinColumn));
        }

        [Fact]
        public void SwapFromToExchangesTheEnds()
        {
            WireConnection wire = new WireConnection();
            wire.FromComponent.Value = "K1";
            wire.FromPin.Value = "13";
            wire.ToLocation.Value = "L2";

            wire.SwapFromTo();

            Assert.Equal("K1", wire.ToComponent.Value);
            Assert.Equal("13", wire.ToPin.Value);
            Assert.Equal("L2", wire.FromLocation.Value);
            // ToComponent was never set, so its null is swapped into FromComponent.
            Assert.Null(wire.FromComponent.Value);
        }
    }
}
