/*
 * Represents a design component as a browser tree node, building its label, tooltip, state icon
 * and child nodes from the element id held by the base item. CreateInstance picks the subclass
 * from the component's runtime type and primes the cached description. Subclasses override
 * ComponentType, TagOverride and GenerateChildItems to change what appears. Each property opens a
 * fresh ComponentAccessor on the id, so values are read from the current design, and exceptions
 * become null or false. For linked components whose sides differ, the tooltip lists at most three
 * differing properties taken from GetComponentDetails.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Media;
using Autodesk.Mechatronics.Core;
using Autodesk.Mechatronics.CommonCtrls.Resources;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal class ComponentItem : DesignElementItem
    {
        #region Public methods
        public static ComponentItem CreateInstance(Component comp)
        {
            // A null component yields no item at all, rather than a node without an id.
            if (comp == null)
                return null;
            
            CompositeElementId elementId = comp.Id;
            ComponentItem item = null;

            // The type tests run in this order and the first match wins; anything that is not a
            // terminal, terminal accessory or cable becomes a plain ComponentItem.
            if (comp is Terminal)
                item = new TerminalItem(elementId);
            else if (comp is TerminalAccessory)
                item = new TerminalAccessoryItem(elementId);
            else if (comp is Cable)
                item = new CableItem(elementId);
            else
                item = new ComponentItem(elementId);

            // The cached description is filled right after construction, so the new node has a
            // label before any tree uses it.
            if (item != null)
                item.UpdateCachedDescription();
            return item;
        }
        #endregion

        #region Constructors
        protected ComponentItem(CompositeElementId elementId)
            : base(elementId)
        {
        }
        #endregion

        #region Overridden Properties
        public override ItemDescription Description
        {
            get
            {
                // The accessor is opened on every read; if opening or formatting throws, the label
                // is null.
                try
                {
                    ComponentAccessor<Component> accessor = new ComponentAccessor<Component>();
                    accessor.Open(_elementId);

                    string desc = FormatComponentDescription(accessor.NeutralComponent);

                    // No sort keys are given here, whereas the terminal items add strip-based
                    // keys.
                    return new ItemDescription(desc, null);
                }
                catch (Exception)
                {
                }

                return null;
            }
        }

        public override string ToolTipText
        {
            get
            {
                try
                {
                    string tt = string.Empty;
                    ComponentAccessor<Component> accessor = new ComponentAccessor<Component>();
                    accessor.Open(_elementId);

                    // This branch covers every id for which Util.IsLinkModified is false. The
                    // other branch needs both sides present, so a modified link missing either
                    // side yields an empty tooltip.
                    if (!Util.IsLinkModified(_elementId))   // Not linked and modified?
                    {
                        Component comp = accessor.NeutralComponent;

                        // The marker prefix is chosen by the kind of id, and a space is appended
                        // only when a marker was found.
                        string marker = string.Empty;
                        if (_elementId.IsPeer)
                            marker = Util.UnlinkedCompsMarker;
                        else if (_elementId.IsLocal)
                            marker = Util.LocalCompsMarker;
                        else if (_elementId.IsLinked)
                            marker = StringResource.LinkedComps;

                        if (!string.IsNullOrEmpty(marker))
                            marker += " ";

                        string description = comp.Description1;
                        int linesOfDesc = string.IsNullOrEmpty(description) ? 0 : 1;
                        Action<string> addToDescription = (string s) =>
                        {
                            if (!string.IsNullOrEmpty(s))
                            {
                                if (linesOfDesc > 0)
                                    description += "\r\n";
                                description += s;
                                ++linesOfDesc;
                            }
                        };
                        addToDescription(comp.Description2);
                        addToDescription(comp.Description3);
                        // A multi-line description is moved onto its own line. With only "B" in
                        // Description2, linesOfDesc is 1 and no leading CRLF is added.
                        if (linesOfDesc > 1)
                            description = "\r\n" + description;

                        // TagOverride lets terminals put their strip caption in place of the
                        // generic tag caption in the same format.
                        tt = string.Format(StringResource.ComponentTTFormat, marker, TagOverride, Description, comp.Manufacturer, comp.CatalogNumber, comp.AssemblyCode,
                            description);

                        // Ratings are appended only when present, each on a new line after the
                        // formatted block.
                        if (!string.IsNullOrEmpty(comp.Rating1))
                            tt += "\r\n" + StringResource.CompRating1 + comp.Rating1;
                        if (!string.IsNullOrEmpty(comp.Rating2))
                            tt += "\r\n" + StringResource.CompRating2 + comp.Rating2;
                    }
                    else if (accessor.LocalComponent != null && accessor.PeerComponent != null)  // Linked and modified?
                    {
                        // The header is followed by the differences from GetTTDiffDesc. That
                        // method goes through the virtual GetComponentDetails, so it sees any
                        // flags a subclass cleared.
                        tt = string.Format(StringResource.ModifiedComponentTT_HeaderFormat, StringResource.LinkedWithDiffComps, Description);

                        string diffDesc = GetTTDiffDesc();
                        if (!string.IsNullOrEmpty(diffDesc))
                            tt += diffDesc;
                    }

                    return tt;
                }
                catch (Exception)
                {
                }

                return null;
            }
        }

        public override string ContextMenuKey
        {
            get
            {
                // Only a node with a real element id offers the component context menu.
                if (!_elementId.IsNull)
                    return "NewCompMenu";
                return null;
            }
        }

        public override ImageSource StateImageSource
        {
            get
            {
                // The checks mirror CableItem's icon choice but use component images; an id of no
                // recognised kind gets no icon.
                if (_elementId.IsNull)
                    return null;
                if (_elementId.IsLocal)
                    return Util.LocalCompImageSource;
                if (_elementId.IsPeer)
                    return Util.PeerCompImageSource;
                if (_elementId.IsLinked)
                {
                    if (!Util.IsLinkModified(_elementId))
                        return Util.LinkedCompImageSource;
                    return Util.ModifiedCompImageSource;
                }
                return null;
            }
        }
        #endregion

        #region Overrideable Properties and Methods
        public virtual Type ComponentType
        {
            get { return typeof(Component); }
        }

        // Populates child items 
        public bool PopulateChildItems(bool consolidateExisting)
        {
            // With consolidateExisting true, the existing children are kept if they still match a
            // freshly generated set, and false is returned if they do not, leaving the caller to
            // rebuild. With false, the children are cleared and regenerated. Any exception returns
            // false.
            try
            {
                ComponentAccessor<Component> accessor = new ComponentAccessor<Component>();
                accessor.Open(_elementId);
                Component comp = accessor.NeutralComponent;

                // If terminal on demand 
                if (consolidateExisting)
                {
                    // The match check builds a full child set and discards it. Only ids and
                    // indexes are compared, so changed labels on matched children are refreshed
                    // below.
                    if (AreComponentChildItemsMatched(this.Children, comp))
                    {
                        ForceNotifyChanges();

                        // Update existing children that the match orig ones
                        if (this.Children != null && 0 < this.Children.Count)
                        {
                            foreach (BrowserTreeItemData childItem in this.Children)
                            {
                                childItem.ForceNotifyChanges();
                                // UpdateCachedDescription reports whether the text changed. Only
                                // changed children go through EditItem and CommitEdit on
                                // ChildrenView, so the view picks up the new text.
                                if (childItem.UpdateCachedDescription())
                                {
                                    this.ChildrenView.EditItem(childItem);
                                    this.ChildrenView.CommitEdit();
                                }
                            }
                        }
                        return true;
                    }
                    return false;
                }
                else
                {   // comp & pin item populated prior to tree contstruction so simply discard on demand populated items
                    // Clearing first keeps a regenerate from duplicating items that were populated
                    // on demand.
                    if (this.Children.Count > 0)
                        this.Children.Clear();
                }

                // Generate child items

                ObservableCollectionEx<BrowserTreeItemData> newItems = this.GenerateChildItems(comp);

                // Populate child items
                if (newItems != null)
                {
                    // Parent is set on each item before it joins Children.
                    foreach (BrowserTreeItemData newItem in newItems)
                    {
                        newItem.Parent = this;
                        Children.Add(newItem);
                    }
                }
                // The view is enabled even when GenerateChildItems returned null and no children
                // were added.
                EnableChildrenView(true);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        /// <summary>
        /// Caption for the tag in the tooltip format; TerminalItem replaces it with its strip
        /// caption.
        /// </summary>
        protected virtual string TagOverride
        {
            get { return StringResource.GenericComponentTag; }
        }
        /// <summary>
        /// By default the children are the component's pins. Terminals supply levels instead, and
        /// cables and accessories supply none.
        /// </summary>
        protected virtual ObservableCollectionEx<BrowserTreeItemData> GenerateChildItems(Component comp)
        {
            return GeneratePinItems(comp);
        }
        #endregion

        #region Private methods and variables
        private static string FormatComponentDescription(Component comp)
        {
            if (comp == null)
                return string.Empty;

            // The display name is normalised with AcTextBlock.ConvertToWellFormedAcText before the
            // empty check.
            string desc = AcTextBlock.ConvertToWellFormedAcText(comp.DisplayName);
            if (string.IsNullOrEmpty(desc))
            {
                desc = Util.UndefinedMarker;
                // Doubled braces in the format emit literal braces, so category "PB" gives the
                // undefined marker followed by " {PB}".
                if (!string.IsNullOrEmpty(comp.Category))
                    desc += string.Format(" {{{0}}}", comp.Category);
            }

            return desc;
        }

        private string GetTTDiffDesc()
        {
            // Diff text needs exactly two details, one local and one peer, in either order;
            // anything else gives null.
            ObservableCollectionEx<ComponentDetail> compDetails = GetComponentDetails();
            if (compDetails != null && compDetails.Count == 2)
            {
                ComponentDetail localDetail = null;
                ComponentDetail peerDetail = null;
                if (compDetails[0].ElementId.IsLocal && compDetails[1].ElementId.IsPeer)
                {
                    localDetail = compDetails[0];
                    peerDetail = compDetails[1];
                }
                else if (compDetails[0].ElementId.IsPeer && compDetails[1].ElementId.IsLocal)
                {
                    localDetail = compDetails[1];
                    peerDetail = compDetails[0];
                }

                if (localDetail != null && peerDetail != null)
                {
                    int diffCount = 0;
                    string allDiffDesc = string.Empty;

                    // Properties are checked in this fixed order, so the three differences shown
                    // are the first three in this list.
                    if (localDetail.Tag.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.TagColumn, localDetail.Tag.Value as string, peerDetail.Tag.Value as string, diffCount);
                    if (localDetail.TerminalStrip.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.TerminalStripColumn, localDetail.TerminalStrip.Value as string, peerDetail.TerminalStrip.Value as string, diffCount);
                    if (localDetail.TerminalNo.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.TerminalNoColumn, localDetail.TerminalNo.Value as string, peerDetail.TerminalNo.Value as string, diffCount);
                    if (localDetail.Manufacturer.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.ManufacturerColumn, localDetail.Manufacturer.Value as string, peerDetail.Manufacturer.Value as string, diffCount);
                    if (localDetail.CatalogNo.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.CatalogNoColumn, localDetail.CatalogNo.Value as string, peerDetail.CatalogNo.Value as string, diffCount);
                    if (localDetail.AssemblyCode.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.AssemblyCodeColumn, localDetail.AssemblyCode.Value as string, peerDetail.AssemblyCode.Value as string, diffCount);
                    if (localDetail.Installation.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.InstallationColumn, localDetail.Installation.Value as string, peerDetail.Installation.Value as string, diffCount);
                    if (localDetail.Location.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.LocationColumn, localDetail.Location.Value as string, peerDetail.Location.Value as string, diffCount);
                    if (localDetail.Description1.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.Description1Column, localDetail.Description1.Value as string, peerDetail.Description1.Value as string, diffCount);
                    if (localDetail.Description2.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.Description2Column, localDetail.Description2.Value as string, peerDetail.Description2.Value as string, diffCount);
                    if (localDetail.Description3.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.Description3Column, localDetail.Description3.Value as string, peerDetail.Description3.Value as string, diffCount);
                    if (localDetail.Rating1.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.Rating1Column, localDetail.Rating1.Value as string, peerDetail.Rating1.Value as string, diffCount);
                    if (localDetail.Rating2.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.Rating2Column, localDetail.Rating2.Value as string, peerDetail.Rating2.Value as string, diffCount);
                    if (localDetail.Category.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.CategoryColumn, localDetail.Category.Value as string, peerDetail.Category.Value as string, diffCount);
                    if (localDetail.ItemNo.IsDifferent)
                        diffCount = AppendTTDiffDesc(ref allDiffDesc, StringResource.ItemNoColumn, localDetail.ItemNo.Value as string, peerDetail.ItemNo.Value as string, diffCount);

                    // Example: five differing properties write only the first three, leave
                    // diffCount at 5 and add the "more" note. Exactly three differences add no
                    // note.
                    if (diffCount > ComponentItem._tooltipMaxDiff)
                    {
                        allDiffDesc += "\n\n";
                        allDiffDesc += StringResource.ModifiedComponentTT_More;
                    }

                    return allDiffDesc;
                }
            }
            return null;
        }

        private int AppendTTDiffDesc(ref string allDiffDesc, string propertyName, string localPropertyValue, string peerPropertyValue, int currentDiffCount)
        {
            // GetTTDiffDesc starts allDiffDesc as an empty string, so this check does not stop
            // counting there.
            if (allDiffDesc != null)
            {
                if (currentDiffCount < _tooltipMaxDiff)
                {
                    string diffDesc = this.FormatTTDiffDesc(propertyName, localPropertyValue, peerPropertyValue);
                    if (!string.IsNullOrEmpty(diffDesc))
                    {
                        allDiffDesc += "\n\n";
                        allDiffDesc += diffDesc;
                    }
                }
                // The count grows for every difference, including those past the limit that are
                // not written, so the caller can tell that more exist.
                return ++currentDiffCount;
            }
            return currentDiffCount;
        }

        private string FormatTTDiffDesc(string propertyName, string localPropertyValue, string peerPropertyValue)
        {
            // An empty property name gives null; AppendTTDiffDesc then writes nothing but still
            // counts the difference.
            if (!string.IsNullOrEmpty(propertyName))
            {
                string localValue = string.Empty;
                string peerValue = string.Empty;
                // Null values become empty strings, so the format shows a blank value.
                if (!string.IsNullOrEmpty(localPropertyValue))
                    localValue = localPropertyValue;
                if (!string.IsNullOrEmpty(peerPropertyValue))
                    peerValue = peerPropertyValue; 

                // Format ToolTip property text
                string firstDesc = null;
                string secondDesc = null;
                // Util.IsAceRunning only swaps which format comes first. The local value always
                // fills the first line and the peer value the second.
                if (Util.IsAceRunning)
                {
                    firstDesc = StringResource.ModifiedComponentTT_DiffAceFormat;
                    secondDesc = StringResource.ModifiedComponentTT_DiffInvFormat;
                }
                else
                {
                    firstDesc = StringResource.ModifiedComponentTT_DiffInvFormat;
                    secondDesc = StringResource.ModifiedComponentTT_DiffAceFormat;
                }

                string propDesc = string.Format(firstDesc, propertyName, localValue);
                propDesc += "\n";
                propDesc += string.Format(secondDesc, propertyName, peerValue);

                return propDesc;
            }
            return null;
        }

        #region Child item generation
        private ObservableCollectionEx<BrowserTreeItemData> GeneratePinItems(Component comp)
        {
            // A null component gives an empty collection, but a null pin list from PairSubElements
            // gives null. PopulateChildItems treats null as no children, and
            // AreComponentChildItemsMatched treats it as a count of zero.
            ObservableCollectionEx<BrowserTreeItemData> pinItems = new ObservableCollectionEx<BrowserTreeItemData>();
            if (comp != null)
            {
                Collection<CompositeElementId> pinIds = comp.PairSubElements(typeof(ComponentPin));
                if (pinIds == null) return null;

                foreach (CompositeElementId pinId in pinIds)
                {
                    // Pin items keep the order of PairSubElements, which
                    // AreComponentChildItemsMatched relies on when it compares by position.
                    pinItems.Add(PinItem.CreateInstance(pinId));
                }
            }
            return pinItems;
        }

        private bool AreComponentChildItemsMatched(ObservableCollectionEx<BrowserTreeItemData> origChildItems, Component newComp)
        {
            // Only if the orig & new child item count and all the new & orig pin item pair ids
            //   are equal we consider items matched. 
            if (origChildItems != null && newComp != null)
            {
                // Regenerates through the virtual method, so terminals compare level items and
                // pin-based components compare pin items.
                ObservableCollectionEx<BrowserTreeItemData> newItems = GenerateChildItems(newComp);
                int count = newItems != null ? newItems.Count : 0;
                if (count == origChildItems.Count)
                {
                    for (int i = 0; i < count; i++)
                    {
                        ComponentSubItem origChild = origChildItems[i] as ComponentSubItem;
                        ComponentSubItem newChild = newItems[i] as ComponentSubItem;
                        // Children are compared by position: same element id and sub-index, and
                        // for linked ids the same peer index too. PeerIndex is read only after
                        // IsLinked is checked, because it throws otherwise.
                        if (origChild.ElementId.Equals(newChild.ElementId) && (origChild.Index == newChild.Index))
                        {
                            if (!origChild.ElementId.IsLinked || origChild.PeerIndex == newChild.PeerIndex)
                                continue;
                        }
                        return false;
                    }
                    // Zero new items against zero existing children also counts as matched.
                    return true;
                }
            }
            return false;
        }
        #endregion

        
        /// <summary>
        /// Limit on the differences written into the tooltip; differences beyond it only raise the
        /// count.
        /// </summary>
        private static int _tooltipMaxDiff = 3;

        /// <summary>
        /// Separates a terminal strip from the terminal number or accessory name in the tree.
        /// </summary>
        protected const string _colonMarker = ":";

        #endregion
    }
}
