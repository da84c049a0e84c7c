using System;
using System.Collections.Generic;
using Autodesk.Mechatronics.Core;
using Autodesk.Mechatronics.CommonCtrls.Resources;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// The value shown in one grid cell, and whether it differs from the counterpart row's value.
    /// </summary>
    internal class ComparableObjectPropertyValue : BindableBase
    {
        private object _value;
        private bool _isDifferent;

        public object Value
        {
            get { return _value; }
            set { SetProperty(ref _value, value); }
        }

        public bool IsDifferent
        {
            get { return _isDifferent; }
            set { SetProperty(ref _isDifferent, value); }
        }
    }

    /// <summary>
    /// A row of the details or wires grid, set beside the row of the other side that it is
    /// compared to. Its cells are found by column name: the localized column text, which is also
    /// the grid header and the name of the column setting.
    /// </summary>
    internal abstract class ComparableObject<T> : BindableBase where T : ComparableObject<T>
    {
        private CompositeElementId _elementId;
        private T _objectComparedTo;
        private bool _objectComparedToSelected;
        private bool _isSelected;

        public CompositeElementId ElementId
        {
            get { return _elementId; }
            set { SetProperty(ref _elementId, value); }
        }

        public T ObjectComparedTo
        {
            get { return _objectComparedTo; }
            set { SetProperty(ref _objectComparedTo, value); }
        }

        /// <summary>
        /// True while the counterpart row is selected, so this row can be highlighted.
        /// </summary>
        public bool ObjectComparedToSelected
        {
            get { return _objectComparedToSelected; }
            set { SetProperty(ref _objectComparedToSelected, value); }
        }

        /// <summary>
        /// True while the whole row is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// True when a cell that can be exchanged differs from the counterpart.
        /// </summary>
        public bool HasDiffPropsToExchange
        {
            get { return GetExchangeFlags(null) != 0; }
        }

        /// <summary>
        /// The link state of the row, as the export writes it in its first column.
        /// </summary>
        public string StateDescription
        {
            get
            {
                if (ElementId.IsLinked)
                    return StringResource.LinkedComps;
                bool isDifferent = ObjectComparedTo != null;
                foreach (Tuple<string, ComparableObjectPropertyValue, int> column in Columns)
                    isDifferent |= column.Item2.IsDifferent;
                if (isDifferent)
                    return StringResource.LinkedWithDiffComps;
                if (ElementId.IsLocal)
                    return Util.LocalCompsMarker;
                if (ElementId.IsPeer)
                    return Util.UnlinkedCompsMarker;
                return string.Empty;
            }
        }

        public ComparableObjectPropertyValue GetPropertyValue(string colName)
        {
            foreach (Tuple<string, ComparableObjectPropertyValue, int> column in Columns)
            {
                if (column.Item1 == colName)
                    return column.Item2;
            }
            return null;
        }

        public bool CanExchangeProp(string colName)
        {
            foreach (Tuple<string, ComparableObjectPropertyValue, int> column in Columns)
            {
                if (column.Item1 == colName)
                    return column.Item3 != 0;
            }
            return false;
        }

        /// <summary>
        /// Each column: its name, its cell, and its exchange flag (0 when it cannot be exchanged).
        /// </summary>
        protected abstract IList<Tuple<string, ComparableObjectPropertyValue, int>> Columns { get; }

        /// <summary>
        /// With a column name, the flag of that column; without one, the flags of every
        /// exchangeable cell that differs.
        /// </summary>
        protected int GetExchangeFlags(string colName)
        {
            int flags = 0;
            foreach (Tuple<string, ComparableObjectPropertyValue, int> column in Columns)
            {
                if (colName != null ? column.Item1 == colName : column.Item2.IsDifferent)
                    flags |= column.Item3;
            }
            return flags;
        }

        protected static Tuple<string, ComparableObjectPropertyValue, int> Column(string name, ComparableObjectPropertyValue value, int flag)
        {
            return new Tuple<string, ComparableObjectPropertyValue, int>(name, value, flag);
        }
    }
}
