/*
 * Tree node for a terminal, labelled by strip and terminal numbers, with its levels as children in
 * their generated order. Its details fill the strip and terminal number columns, and for linked
 * terminals both are compared against the peer side, ignoring case. The sort keys group it with
 * accessories of the same strip, and the tooltip shows the strip caption instead of the generic
 * tag caption.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.Mechatronics.Core;
using Autodesk.Mechatronics.CommonCtrls.Resources;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal class TerminalItem : ComponentItem
    {
        #region Overridden Properties
        public override ItemDescription Description
        {
            get
            {
                try
                {
                    ComponentAccessor<Terminal> accessor = new ComponentAccessor<Terminal>();
                    accessor.Open(_elementId);

                    string desc = FormatTerminalDescription(accessor.NeutralComponent);

                    // Same first two keys as TerminalAccessoryItem, so terminals and accessories
                    // of one strip sort together.
                    List<object> sortKeys = new List<object>
                    {
                        ItemSortOrder.TerminalGroup, 
                        accessor.NeutralComponent.TagStrip, 
                        ItemSortOrder.Terminal
                    };
                    
                    return new ItemDescription(desc, sortKeys);
                }
                catch (Exception)
                {
                }

                // A failed read gives an empty label instead of null.
                return new ItemDescription(string.Empty, null);
            }
        }

        public override Type ComponentType
        {
            get { return typeof(Terminal); }
        }

        public override ObservableCollectionEx<ComponentDetail> GetComponentDetails()
        {
            ObservableCollectionEx<ComponentDetail> compDetails = base.GetComponentDetails();
            if (compDetails != null && compDetails.Count > 0)
            {
                try
                {
                    ComponentAccessor<Terminal> accessor = new ComponentAccessor<Terminal>();
                    accessor.Open(_elementId);

                    ComponentDetail localDetail = compDetails[0];
                    localDetail.TerminalStrip.Value = accessor.NeutralComponent.TagStrip;
                    // Terminal numbers come from Util.FormatTerminalNumbers, the same helper used
                    // for the label.
                    localDetail.TerminalNo.Value = Util.FormatTerminalNumbers(accessor.NeutralComponent);

                    if (compDetails.Count == 2)
                    {
                        // Set for any two-detail set, even when the peer component is missing and
                        // nothing is compared.
                        compDetails.HasDifferences = true;
                        ComponentDetail peerDetail = compDetails[1];
                        // Without a peer component, the peer detail's strip and number stay as the
                        // base filled them.
                        if (accessor.PeerComponent != null)
                        {
                            peerDetail.TerminalStrip.Value = accessor.PeerComponent.TagStrip;

                            if (!string.Equals(accessor.NeutralComponent.TagStrip, accessor.PeerComponent.TagStrip, StringComparison.OrdinalIgnoreCase))
                            {
                                localDetail.TerminalStrip.IsDifferent = true;
                                peerDetail.TerminalStrip.IsDifferent = true;
                            }

                            peerDetail.TerminalNo.Value = Util.FormatTerminalNumbers(accessor.PeerComponent);

                            // Both compares ignore case; a difference flags the column on both
                            // rows so each side shows it.
                            if (!string.Equals(localDetail.TerminalNo.Value as string, peerDetail.TerminalNo.Value as string, StringComparison.OrdinalIgnoreCase))
                            {
                                localDetail.TerminalNo.IsDifferent = true;
                                peerDetail.TerminalNo.IsDifferent = true;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return compDetails;
        }
        /// <summary>
        /// Children keep the order from PairSubElements instead of being sorted.
        /// </summary>
        protected override bool CanSortChildren
        {
            get { return false; }
        }

        protected override string TagOverride
        {
            get { return StringResource.TerminalTagStrip; }
        }

        protected override ObservableCollectionEx<BrowserTreeItemData> GenerateChildItems(Component comp)
        {
            // For a non-terminal component the cast gives null, which yields an empty child list.
            return this.GenerateTerminalLevelItems(comp as Terminal);
        }
        #endregion

        #region Constructors
        public TerminalItem(CompositeElementId elementId)
            : base(elementId)
        {
        }
        #endregion

        #region Private Methods
        private ObservableCollectionEx<BrowserTreeItemData> GenerateTerminalLevelItems(Terminal term)
        {
            ObservableCollectionEx<BrowserTreeItemData> lvlItems = new ObservableCollectionEx<BrowserTreeItemData>();
            if (term != null)
            {
                Collection<CompositeElementId> lvlIds = term.PairSubElements(typeof(TerminalLevel));
                // A null level list from PairSubElements returns null, while a null terminal
                // returns an empty collection.
                if (lvlIds == null) return null;

                foreach (CompositeElementId lvlId in lvlIds)
                {
                    lvlItems.Add(TerminalLevelItem.CreateInstance(lvlId));
                }
            }
            return lvlItems;
        }

        private static string FormatTerminalDescription(Terminal term)
        {
            if (term == null)
                return null;

            // The strip is normalised with ConvertToWellFormedAcText before the empty check.
            string tag = AcTextBlock.ConvertToWellFormedAcText(term.TagStrip);
            if (string.IsNullOrEmpty(tag))
            {
                tag = Util.UndefinedMarker;
                string category = term.Category;
                // With no category, the literal "TRMS" is used inside the braces.
                if (string.IsNullOrEmpty(category))
                    category = "TRMS";
                tag += string.Format(" {{{0} - {1}}}", category, StringResource.BlankTagStripTermDesc);
            }
            else if (term.NumOfLevels > 0)
                tag += ComponentItem._colonMarker + Util.FormatTerminalNumbers(term);
            else
                tag += ComponentItem._colonMarker + Util.UndefinedMarker;

            // A terminal with levels gets the strip, a colon and its formatted numbers; one with
            // no levels gets the undefined marker after the colon.
            return tag;
        }
        #endregion
    }
}
