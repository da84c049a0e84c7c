/*
 * A row of the wire connections grid, kept as seventeen separate cells, each a
 * ComparableObjectPropertyValue, plus a flag for whether the row is a wire seen from one end. The
 * Columns list pairs each cell with its column title and a WirePropToExchange value, and the base
 * class works from that list. Both GetExchangablePropType overloads pass through to the base
 * class's GetExchangeFlags and cast the number it returns to WirePropToExchange. SwapFromTo
 * rearranges the four From and To pairs so the row lines up with a counterpart whose ends run the
 * other way.
 */
using System;
using System.Collections.Generic;
using Autodesk.Mechatronics.Core;
using Autodesk.Mechatronics.CommonCtrls.Resources;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// A row of the wire connections grid.
    /// </summary>
    internal class WireConnection : ComparableObject<WireConnection>
    {
        /// <summary>
        /// Backing field for IsDirected; the setter writes it only through SetProperty, never
        /// directly.
        /// </summary>
        private bool _isDirected;

        public WireConnection()
        {
            // Every cell gets its own new instance here, so no property is ever null and
            // SwapFromTo only has to move references between properties.
            WireNo = new ComparableObjectPropertyValue();
            WireId = new ComparableObjectPropertyValue();
            FromInstallation = new ComparableObjectPropertyValue();
            FromLocation = new ComparableObjectPropertyValue();
            FromComponent = new ComparableObjectPropertyValue();
            FromPin = new ComparableObjectPropertyValue();
            ToInstallation = new ComparableObjectPropertyValue();
            ToLocation = new ComparableObjectPropertyValue();
            ToComponent = new ComparableObjectPropertyValue();
            ToPin = new ComparableObjectPropertyValue();
            CableInstallation = new ComparableObjectPropertyValue();
            CableLocation = new ComparableObjectPropertyValue();
            Type = new ComparableObjectPropertyValue();
            Color = new ComparableObjectPropertyValue();
            Gauge = new ComparableObjectPropertyValue();
            Cable = new ComparableObjectPropertyValue();
            Length = new ComparableObjectPropertyValue();
        }

        public ComparableObjectPropertyValue WireNo { get; private set; }
        public ComparableObjectPropertyValue WireId { get; private set; }
        public ComparableObjectPropertyValue FromInstallation { get; private set; }
        public ComparableObjectPropertyValue FromLocation { get; private set; }
        public ComparableObjectPropertyValue FromComponent { get; private set; }
        public ComparableObjectPropertyValue FromPin { get; private set; }
        public ComparableObjectPropertyValue ToInstallation { get; private set; }
        public ComparableObjectPropertyValue ToLocation { get; private set; }
        public ComparableObjectPropertyValue ToComponent { get; private set; }
        public ComparableObjectPropertyValue ToPin { get; private set; }
        public ComparableObjectPropertyValue CableInstallation { get; private set; }
        public ComparableObjectPropertyValue CableLocation { get; private set; }
        public ComparableObjectPropertyValue Type { get; private set; }
        public ComparableObjectPropertyValue Color { get; private set; }
        public ComparableObjectPropertyValue Gauge { get; private set; }
        public ComparableObjectPropertyValue Cable { get; private set; }
        public ComparableObjectPropertyValue Length { get; private set; }

        /// <summary>
        /// True for a wire seen from one of its ends, false for a core of a cable.
        /// </summary>
        public bool IsDirected
        {
            get { return _isDirected; }
            // Goes through the base class's SetProperty rather than assigning the field, so any
            // handling the base attaches to a change applies to this flag too.
            set { SetProperty(ref _isDirected, value); }
        }

        /// <summary>
        /// Exchanges the From and To cells, for a row whose ends are the other way round than its
        /// counterpart's.
        /// </summary>
        public void SwapFromTo()
        {
            // Whole cell objects move, not their contents. Installation, location, component and
            // pin swap in pairs through one temp, and wire number, type, cable and length stay
            // where they are. Calling it twice puts every cell back.
            ComparableObjectPropertyValue temp = FromInstallation;
            FromInstallation = ToInstallation;
            ToInstallation = temp;
            temp = FromLocation;
            FromLocation = ToLocation;
            ToLocation = temp;
            temp = FromComponent;
            FromComponent = ToComponent;
            ToComponent = temp;
            temp = FromPin;
            FromPin = ToPin;
            ToPin = temp;
        }

        public WirePropToExchange GetExchangablePropType()
        {
            // Passes null as the column name and casts the number returned to WirePropToExchange.
            return (WirePropToExchange)GetExchangeFlags(null);
        }

        public WirePropToExchange GetExchangablePropType(string colName)
        {
            // Same as the overload above, but hands colName on to GetExchangeFlags.
            return (WirePropToExchange)GetExchangeFlags(colName);
        }

        /// <summary>
        /// Wire number and id and the length follow the owning side; the ends follow the
        /// connected components. Type, cable and the cable's place are exchanged.
        /// </summary>
        protected override IList<Tuple<string, ComparableObjectPropertyValue, int>> Columns
        {
            get
            {
                // A new array is built on each read from the current property values. After
                // SwapFromTo, the FromPin column therefore lists the cell that was ToPin. The
                // third value of each entry is the WirePropToExchange flag cast to int; None marks
                // columns that are not exchanged.
                return new[]
                {
                    Column(StringResource.WireNoColumn, WireNo, (int)WirePropToExchange.None),
                    Column(StringResource.WireIdColumn, WireId, (int)WirePropToExchange.None),
                    Column(StringResource.FromInstallationColumn, FromInstallation, (int)WirePropToExchange.None),
                    Column(StringResource.FromLocationColumn, FromLocation, (int)WirePropToExchange.None),
                    Column(StringResource.FromComponentColumn, FromComponent, (int)WirePropToExchange.None),
                    Column(StringResource.FromPinColumn, FromPin, (int)WirePropToExchange.None),
                    Column(StringResource.ToInstallationColumn, ToInstallation, (int)WirePropToExchange.None),
                    Column(StringResource.ToLocationColumn, ToLocation, (int)WirePropToExchange.None),
                    Column(StringResource.ToComponentColumn, ToComponent, (int)WirePropToExchange.None),
                    Column(StringResource.ToPinColumn, ToPin, (int)WirePropToExchange.None),
                    Column(StringResource.CableInstallationColumn, CableInstallation, (int)WirePropToExchange.CableInstallation),
                    Column(StringResource.CableLocationColumn, CableLocation, (int)WirePropToExchange.CableLocation),
                    Column(StringResource.TypeColumn, Type, (int)WirePropToExchange.Type),
                    Column(StringResource.ColorColumn, Color, (int)WirePropToExchange.None),
                    Column(StringResource.GaugeColumn, Gauge, (int)WirePropToExchange.None),
                    Column(StringResource.CableColumn, Cable, (int)WirePropToExchange.Cable),
                    Column(StringResource.LengthColumn, Length, (int)WirePropToExchange.None),
                };
            }
        }
    }
}
