/*
 * Tree node for a terminal accessory, labelled by its terminal strip and name and sorted with the
 * terminals of the same strip. Its component details move the tag into the terminal number column
 * and fill the strip column. For linked sides, a strip that differs is flagged on both rows. It
 * inherits the no-children behaviour of accessory items.
 */
using System;
using System.Collections.Generic;
using Autodesk.Mechatronics.Core;
using Autodesk.Mechatronics.CommonCtrls.Resources;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal class TerminalAccessoryItem : ComponentAccessoryItem
    {
        #region Overridden Properties
        public override ItemDescription Description
        {
            get
            {
                try
                {
                    ComponentAccessor<TerminalAccessory> accessor = new ComponentAccessor<TerminalAccessory>();
                    accessor.Open(_elementId);

                    string desc = this.FormatTerminalAccessoryDescription(accessor.NeutralComponent);

                    // The first two keys match TerminalItem's, so accessories group with terminals
                    // on the same strip and differ only by the third key.
                    List<object> sortKeys = new List<object>
                    {
                        ItemSortOrder.TerminalGroup, 
                        accessor.NeutralComponent.TagStrip, 
                        ItemSortOrder.TerminalAccessory
                    };

                    return new ItemDescription(desc, sortKeys);
                }
                catch (Exception)
                {
                }

                // A failed read yields an empty label instead of null, unlike the base component
                // item.
                return new ItemDescription(string.Empty, null);
            }
        }

        public override Type ComponentType
        {
            get { return typeof(TerminalAccessory); }
        }

        public override ObservableCollectionEx<ComponentDetail> GetComponentDetails()
        {
            ObservableCollectionEx<ComponentDetail> compDetails = base.GetComponentDetails();
            if (compDetails != null && compDetails.Count > 0)
            {
                try
                {
                    ComponentAccessor<TerminalAccessory> accessor = new ComponentAccessor<TerminalAccessory>();
                    accessor.Open(_elementId);

                    // Neutral terminal accessory
                    ComponentDetail localDetail = compDetails[0];
                    // The first detail is treated as the neutral side and the second, when
                    // present, as the peer side.
                    localDetail.TerminalStrip.Value = accessor.NeutralComponent.TagStrip;
                    // The tag is copied into TerminalNo before it is blanked; swapping these two
                    // lines would leave both empty.
                    localDetail.TerminalNo.Value = localDetail.Tag.Value;
                    localDetail.Tag.Value = string.Empty;

                    // Linked terminal accessory
                    if (compDetails.Count == 2)
                    {
                        // Any two-detail set is marked as having differences, even if no flag is
                        // raised below.
                        compDetails.HasDifferences = true;
                        ComponentDetail peerDetail = compDetails[1];
                        peerDetail.TerminalStrip.Value = accessor.PeerComponent.TagStrip;

                        // Strips are compared ignoring case, so "X1" and "x1" are not flagged.
                        if (!string.Equals(accessor.NeutralComponent.TagStrip, accessor.PeerComponent.TagStrip, StringComparison.OrdinalIgnoreCase))
                        {
                            localDetail.TerminalStrip.IsDifferent = true;
                            peerDetail.TerminalStrip.IsDifferent = true;
                        }

                        peerDetail.TerminalNo.Value = peerDetail.Tag.Value;
                        peerDetail.Tag.Value = string.Empty;
                    }
                }
                catch (Exception)
                {
                }
            }

            // If a step above throws, the details are returned as far as they were changed.
            return compDetails;
        }
        #endregion

        #region Constructors
        public TerminalAccessoryItem(CompositeElementId elementId)
            : base(elementId)
        {
        }
        #endregion

        #region Private methods
        private string FormatTerminalAccessoryDescription(TerminalAccessory termAccessory)
        {
            // A null accessory gives a null label, which the Description getter passes on.
            if (termAccessory == null)
                return null;

            string tag = termAccessory.TagStrip;
            if (string.IsNullOrEmpty(tag))
            {
                tag = Util.UndefinedMarker;
                string category = termAccessory.Category;
                // With no category, the literal "TRMS" is used inside the braces after the
                // undefined marker, followed by " - " and the blank-strip text.
                if (string.IsNullOrEmpty(category))
                    category = "TRMS";
                tag += string.Format(" {{{0} - {1}}}", category, StringResource.BlankTagStripTermDesc);
            }
            else if (!string.IsNullOrEmpty(termAccessory.Name))
                tag += ComponentItem._colonMarker + termAccessory.Name;
            else
                tag += ComponentItem._colonMarker + Util.UndefinedMarker;

            // Otherwise the label is the strip, a colon and the accessory name, for example "X1"
            // and "END" give "X1:END". An empty name gives the undefined marker after the colon.
            return tag;
        }
        #endregion
    }
}
