/*
 * Holds one row of the component details grid as fifteen cells and exposes them to the comparison
 * base class through Columns, which pairs each cell with its localized column name and an exchange
 * flag. The base class walks that list to find cells by header text, to build the state text and
 * to combine exchange flags, which GetExchangablePropType casts to CompPropToExchange. The copy
 * constructor also walks it and relies on two rows listing their cells in the same order.
 */
using System;
using System.Collections.Generic;
using Autodesk.Mechatronics.Core;
using Autodesk.Mechatronics.CommonCtrls.Resources;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// A row of the component details grid.
    /// </summary>
    internal class ComponentDetail : ComparableObject<ComponentDetail>
    {
        public ComponentDetail()
        {
            // Every cell is created here, before anything reads Columns; a missing one would put
            // null into a tuple, and the base class loops that read IsDifferent would throw.
            Tag = new ComparableObjectPropertyValue();
            Manufacturer = new ComparableObjectPropertyValue();
            CatalogNo = new ComparableObjectPropertyValue();
            Description1 = new ComparableObjectPropertyValue();
            TerminalStrip = new ComparableObjectPropertyValue();
            ItemNo = new ComparableObjectPropertyValue();
            AssemblyCode = new ComparableObjectPropertyValue();
            Category = new ComparableObjectPropertyValue();
            Rating1 = new ComparableObjectPropertyValue();
            Rating2 = new ComparableObjectPropertyValue();
            TerminalNo = new ComparableObjectPropertyValue();
            Description2 = new ComparableObjectPropertyValue();
            Description3 = new ComparableObjectPropertyValue();
            Installation = new ComparableObjectPropertyValue();
            Location = new ComparableObjectPropertyValue();
        }

        /// <summary>
        /// Copies the id and every cell's value and difference flag.
        /// </summary>
        public ComponentDetail(ComponentDetail other)
            : this()
        {
            // Only the id and the cells are copied; the compared-to row and both selection flags
            // keep their defaults on the new row.
            ElementId = other.ElementId;
            IList<Tuple<string, ComparableObjectPropertyValue, int>> mine = Columns;
            IList<Tuple<string, ComparableObjectPropertyValue, int>> theirs = other.Columns;
            // Cells are paired by index, which works because both lists come from the same getter
            // in the same order; the copy keeps its own cell objects and takes the other row's
            // values into them.
            for (int i = 0; i < mine.Count; i++)
            {
                mine[i].Item2.Value = theirs[i].Item2.Value;
                mine[i].Item2.IsDifferent = theirs[i].Item2.IsDifferent;
            }
        }

        /// <summary>
        /// The setters are private and only the constructor assigns them, so the cell objects in
        /// each Columns tuple stay the same for the row's life.
        /// </summary>
        public ComparableObjectPropertyValue Tag { get; private set; }
        public ComparableObjectPropertyValue Manufacturer { get; private set; }
        public ComparableObjectPropertyValue CatalogNo { get; private set; }
        public ComparableObjectPropertyValue Description1 { get; private set; }
        public ComparableObjectPropertyValue TerminalStrip { get; private set; }
        public ComparableObjectPropertyValue ItemNo { get; private set; }
        public ComparableObjectPropertyValue AssemblyCode { get; private set; }
        public ComparableObjectPropertyValue Category { get; private set; }
        public ComparableObjectPropertyValue Rating1 { get; private set; }
        public ComparableObjectPropertyValue Rating2 { get; private set; }
        public ComparableObjectPropertyValue TerminalNo { get; private set; }
        public ComparableObjectPropertyValue Description2 { get; private set; }
        public ComparableObjectPropertyValue Description3 { get; private set; }
        public ComparableObjectPropertyValue Installation { get; private set; }
        public ComparableObjectPropertyValue Location { get; private set; }

        /// <summary>
        /// The properties of every exchangeable cell that differs.
        /// </summary>
        public CompPropToExchange GetExchangablePropType()
        {
            // If only Tag and Manufacturer differ, the result is the Tag and Manufacturer flags
            // combined by bitwise OR.
            return (CompPropToExchange)GetExchangeFlags(null);
        }

        public CompPropToExchange GetExchangablePropType(string colName)
        {
            // With a column name, the flag of that column is returned whether or not its cell
            // differs; a name that matches no column gives the value cast from 0.
            return (CompPropToExchange)GetExchangeFlags(colName);
        }

        /// <summary>
        /// Item number and ratings follow the owning side and are never exchanged; installation
        /// and location follow where the component is placed.
        /// </summary>
        protected override IList<Tuple<string, ComparableObjectPropertyValue, int>> Columns
        {
            // A new array is built on every read, so each base-class lookup allocates and reads
            // the localized names from the resources again; the entry order sets the copy
            // constructor's pairing, and if two names were equal, the first entry would win a
            // lookup.
            get
            {
                return new[]
                {
                    Column(StringResource.TagColumn, Tag, (int)CompPropToExchange.Tag),
                    Column(StringResource.ManufacturerColumn, Manufacturer, (int)CompPropToExchange.Manufacturer),
                    Column(StringResource.CatalogNoColumn, CatalogNo, (int)CompPropToExchange.CatalogNo),
                    Column(StringResource.Description1Column, Description1, (int)CompPropToExchange.Description1),
                    Column(StringResource.TerminalStripColumn, TerminalStrip, (int)CompPropToExchange.TerminalStrip),
                    Column(StringResource.ItemNoColumn, ItemNo, (int)CompPropToExchange.None),
                    Column(StringResource.AssemblyCodeColumn, AssemblyCode, (int)CompPropToExchange.AssemblyCode),
                    Column(StringResource.CategoryColumn, Category, (int)CompPropToExchange.Category),
                    Column(StringResource.Rating1Column, Rating1, (int)CompPropToExchange.None),
                    Column(StringResource.Rating2Column, Rating2, (int)CompPropToExchange.None),
                    Column(StringResource.TerminalNoColumn, TerminalNo, (int)CompPropToExchange.TerminalNo),
                    Column(StringResource.Description2Column, Description2, (int)CompPropToExchange.Description2),
                    Column(StringResource.Description3Column, Description3, (int)CompPropToExchange.Description3),
                    Column(StringResource.InstallationColumn, Installation, (int)CompPropToExchange.None),
                    Column(StringResource.LocationColumn, Location, (int)CompPropToExchange.None),
                };
            }
        }
    }
}
