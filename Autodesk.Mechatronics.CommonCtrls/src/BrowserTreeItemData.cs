using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Mechatronics.Core;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Order groups of the tree's sort keys.
    /// </summary>
    internal enum ItemSortOrder
    {
        TerminalGroup,
        Terminal,
        TerminalAccessory
    }

    /// <summary>
    /// The text of a tree item and the keys it sorts by. Items without keys come first, by text;
    /// items with keys sort by the keys, then by text. Digits compare by value.
    /// </summary>
    internal class ItemDescription : IComparable<ItemDescription>
    {
        private string _text;
        private List<object> _sortKeys;

        public ItemDescription(string text, List<object> sortKeys)
        {
            _text = text;
            _sortKeys = sortKeys;
        }

        public override string ToString()
        {
            return _text;
        }

        public int CompareTo(ItemDescription other)
        {
            if (other == null)
                return 1;
            int count = _sortKeys == null ? 0 : _sortKeys.Count;
            int otherCount = other._sortKeys == null ? 0 : other._sortKeys.Count;
            if ((count == 0) != (otherCount == 0))
                return count == 0 ? -1 : 1;
            for (int i = 0; i < Math.Min(count, otherCount); i++)
            {
                object key = _sortKeys[i];
                object otherKey = other._sortKeys[i];
                int result = (key is Enum && otherKey is Enum)
                    ? Convert.ToInt32(key).CompareTo(Convert.ToInt32(otherKey))
                    : Core.Util.StringCompareNatural(Convert.ToString(key) ?? string.Empty, Convert.ToString(otherKey) ?? string.Empty);
                if (result != 0)
                    return result;
            }
            if (count != otherCount)
                return count - otherCount;
            return Core.Util.StringCompareNatural(_text ?? string.Empty, other._text ?? string.Empty);
        }
    }

    /// <summary>
    /// A node of the browser tree. Its children are shown through ChildrenView, which sorts them
    /// by their cached description and hides those that a search filters out; the view exists
    /// once EnableChildrenView(true) has run.
    /// </summary>
    internal abstract class BrowserTreeItemData : BindableBase
    {
        private ObservableCollectionEx<BrowserTreeItemData> _children = new ObservableCollectionEx<BrowserTreeItemData>();
        private ListCollectionView _childrenView;
        private ItemDescription _cachedDescription;
        private BrowserTreeItemData _parent;
        private bool _isSelected;
        private bool _isExpanded;
        private bool _isSearchMatch = true;

        public ObservableCollectionEx<BrowserTreeItemData> Children
        {
            get { return _children; }
        }

        public ListCollectionView ChildrenView
        {
            get { return _childrenView; }
        }

        /// <summary>
        /// The description as of the last UpdateCachedDescription; the tree shows and sorts by it.
        /// </summary>
        public ItemDescription CachedDescription
        {
            get { return _cachedDescription; }
        }

        public BrowserTreeItemData Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }

        public virtual ItemDescription Description
        {
            get { return null; }
        }

        public virtual string ToolTipText
        {
            get { return null; }
        }

        public virtual ImageSource StateImageSource
        {
            get { return null; }
        }

        /// <summary>
        /// Key of the context menu resource of the item, or null for the tree's own menu.
        /// </summary>
        public virtual string ContextMenuKey
        {
            get { return null; }
        }

        protected virtual bool CanSortChildren
        {
            get { return true; }
        }

        public void EnableChildrenView(bool enable)
        {
            if (enable && _childrenView == null)
            {
                _childrenView = new ListCollectionView(_children);
                if (CanSortChildren)
                {
                    _childrenView.CustomSort = new DescriptionComparer();
                }
                _childrenView.Filter = item => ((BrowserTreeItemData)item)._isSearchMatch;
            }
            else if (!enable)
            {
                _childrenView = null;
            }
            OnPropertyChanged("ChildrenView");
        }

        /// <summary>
        /// Raises a change of every property, so bindings read them all again.
        /// </summary>
        public void ForceNotifyChanges()
        {
            OnPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Reads the description again; true when its text or sort keys changed.
        /// </summary>
        public bool UpdateCachedDescription()
        {
            ItemDescription description = Description;
            bool changed = _cachedDescription == null
                ? description != null
                : description == null || _cachedDescription.ToString() != description.ToString() || _cachedDescription.CompareTo(description) != 0;
            _cachedDescription = description;
            if (changed)
            {
                OnPropertyChanged("CachedDescription");
            }
            return changed;
        }

        public void ExpandOrCollapseRecursively(bool isExpanding)
        {
            IsExpanded = isExpanding;
            foreach (BrowserTreeItemData child in _children)
            {
                child.ExpandOrCollapseRecursively(isExpanding);
            }
        }

        /// <summary>
        /// A group node shows the details of all its children.
        /// </summary>
        public virtual ObservableCollectionEx<ComponentDetail> GetComponentDetails()
        {
            ObservableCollectionEx<ComponentDetail> allDetails = null;
            foreach (BrowserTreeItemData child in _children)
            {
                ObservableCollectionEx<ComponentDetail> details = child.GetComponentDetails();
                if (details == null)
                    continue;
                if (allDetails == null)
                    allDetails = new ObservableCollectionEx<ComponentDetail>();
                foreach (ComponentDetail detail in details)
                    allDetails.Add(detail);
                allDetails.HasDifferences |= details.HasDifferences;
            }
            return allDetails;
        }

        /// <summary>
        /// A group node shows the wires of all its children; the id sets keep each wire to one row.
        /// </summary>
        public virtual ObservableCollectionEx<WireConnection> GetWireConnections(HashSet<CompositeElementId> localWireConnIds,
                                                                                HashSet<CompositeElementId> peerWireConnIds)
        {
            ObservableCollectionEx<WireConnection> allWires = null;
            foreach (BrowserTreeItemData child in _children)
            {
                ObservableCollectionEx<WireConnection> wires = child.GetWireConnections(localWireConnIds, peerWireConnIds);
                if (wires == null)
                    continue;
                if (allWires == null)
                    allWires = new ObservableCollectionEx<WireConnection>();
                foreach (WireConnection wire in wires)
                    allWires.Add(wire);
                allWires.HasDifferences |= wires.HasDifferences;
            }
            return allWires;
        }

        /// <summary>
        /// An item stays visible when its text contains the search text (ignoring case), when an
        /// ancestor's does, or when a descendant stays visible. Returns whether this item stays.
        /// </summary>
        protected bool ApplySearch(string text, bool ancestorMatched)
        {
            bool isMatch = ancestorMatched || string.IsNullOrEmpty(text) ||
                (_cachedDescription != null && _cachedDescription.ToString() != null &&
                 _cachedDescription.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);
            bool childMatched = false;
            foreach (BrowserTreeItemData child in _children)
            {
                childMatched |= child.ApplySearch(text, isMatch);
            }
            _isSearchMatch = isMatch || childMatched;
            if (_childrenView != null)
            {
                _childrenView.Refresh();
            }
            return _isSearchMatch;
        }

        /// <summary>
        /// Shows a code of the design, or the undefined marker for an empty one.
        /// </summary>
        protected static string FormatCode(string code)
        {
            return string.IsNullOrEmpty(code) ? Util.UndefinedMarker : AcTextBlock.ConvertToWellFormedAcText(code);
        }

        private class DescriptionComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                ItemDescription descX = ((BrowserTreeItemData)x)._cachedDescription;
                ItemDescription descY = ((BrowserTreeItemData)y)._cachedDescription;
                if (descX == null)
                    return descY == null ? 0 : -1;
                return descX.CompareTo(descY);
            }
        }
    }

    /// <summary>
    /// The invisible root of the tree; its children view exists from the start.
    /// </summary>
    internal class BrowserTreeRootItemData : BrowserTreeItemData
    {
        public BrowserTreeRootItemData()
        {
            EnableChildrenView(true);
        }

        /// <summary>
        /// Keeps the items whose text contains the search text, with their ancestors and
        /// descendants; an empty text shows every item again.
        /// </summary>
        public void Search(string text)
        {
            ApplySearch(text, false);
        }
    }

    internal class InstallationGroup : BrowserTreeItemData
    {
        private string _name;

        private InstallationGroup(string code)
        {
            _name = code;
        }

        public static InstallationGroup CreateInstance(string code)
        {
            InstallationGroup item = new InstallationGroup(code);
            item.UpdateCachedDescription();
            return item;
        }

        /// <summary>
        /// The installation code as the design holds it.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        public override ItemDescription Description
        {
            get { return new ItemDescription("=" + FormatCode(_name), null); }
        }

        public override string ContextMenuKey
        {
            get { return "InsLocMenu"; }
        }
    }

    internal class LocationGroup : BrowserTreeItemData
    {
        private string _name;

        private LocationGroup(string code)
        {
            _name = code;
        }

        public static LocationGroup CreateInstance(string code)
        {
            LocationGroup item = new LocationGroup(code);
            item.UpdateCachedDescription();
            return item;
        }

        /// <summary>
        /// The location code as the design holds it.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }

        public override ItemDescription Description
        {
            get { return new ItemDescription("+" + FormatCode(_name), null); }
        }

        public override string ContextMenuKey
        {
            get { return "InsLocMenu"; }
        }
    }

    /// <summary>
    /// The project node that holds the installations when the browser runs in the electrical
    /// product.
    /// </summary>
    internal class ProjectTreeItem : BrowserTreeItemData
    {
        private string _projectName;

        private ProjectTreeItem(string projectName)
        {
            _projectName = projectName;
        }

        public static ProjectTreeItem CreateInstance(string projectName)
        {
            ProjectTreeItem item = new ProjectTreeItem(projectName);
            item.UpdateCachedDescription();
            return item;
        }

        public override ItemDescription Description
        {
            get { return new ItemDescription(_projectName, null); }
        }
    }
}
