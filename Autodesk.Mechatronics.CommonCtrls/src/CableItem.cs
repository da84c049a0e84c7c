/*
 * Supplies tree-item behaviour for cable components: a state icon chosen by link status, component
 * details with most difference flags cleared, and the cable's wires as connection rows. For a
 * linked cable, wires are read from both the neutral side and the peer side and paired by
 * UndirectedWire.PairWires. Each pair, and each unpaired wire, becomes a BaseWirePair before
 * GetWireConnectionsFromPairedWires turns the list into connections. Cables generate no child
 * items, so expanding one in the tree adds nothing beneath it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.Mechatronics.Core;
using Autodesk.Mechatronics.CommonCtrls.Resources;
using System.Windows.Media;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal class CableItem : ComponentItem
    {
        #region Overridden Properties
        public override ImageSource StateImageSource
        {
            get
            {
                // A null id, or one that is none of local, peer or linked, falls through to null,
                // so no state icon is drawn.
                if (!_elementId.IsNull)
                {
                    if (_elementId.IsLocal)
                        return Util.LocalCableImageSource;
                    if (_elementId.IsPeer)
                        return Util.PeerCableImageSource;
                    // Linked cables get one of two icons depending on Util.IsLinkModified, the
                    // same choice ComponentItem makes with component images.
                    if (_elementId.IsLinked)
                    {
                        if (!Util.IsLinkModified(_elementId))   // Not linked and modified?
                            return Util.LinkedCableImageSource;
                        return Util.ModifiedCableImageSource;
                    }
                }
                return null;
            }
        }

        public override Type ComponentType
        {
            get { return typeof(Cable); }
        }

        public override ObservableCollectionEx<ComponentDetail> GetComponentDetails()
        {
            ObservableCollectionEx<ComponentDetail> compDetails = base.GetComponentDetails();
            // Only a two-detail set, one row per side, has difference flags to clear; a single
            // detail is returned as the base built it.
            if (compDetails != null && compDetails.Count == 2)
            {
                // Turn off the diff flags
                foreach (ComponentDetail compDetail in compDetails)
                {
                    // ComponentItem.GetTTDiffDesc reads details through this override, so the
                    // twelve properties cleared here never reach a cable tooltip. TerminalStrip,
                    // TerminalNo and CatalogNo keep the flags the base set.
                    compDetail.Tag.IsDifferent = false;
                    compDetail.Manufacturer.IsDifferent = false;
                    compDetail.Description1.IsDifferent = false;
                    compDetail.ItemNo.IsDifferent = false;
                    compDetail.AssemblyCode.IsDifferent = false;
                    compDetail.Category.IsDifferent = false;
                    compDetail.Rating1.IsDifferent = false;
                    compDetail.Rating2.IsDifferent = false;
                    compDetail.Description2.IsDifferent = false;
                    compDetail.Description3.IsDifferent = false;
                    compDetail.Installation.IsDifferent = false;
                    compDetail.Location.IsDifferent = false;
                }
            }

            return compDetails;
        }

        public override ObservableCollectionEx<WireConnection> GetWireConnections(
            HashSet<CompositeElementId> localWireConnIds,
            HashSet<CompositeElementId> peerWireConnIds)
        {
            Collection<BaseWirePair> wireParis = new Collection<BaseWirePair>();

            try
            {
                ComponentAccessor<Cable> accessor = new ComponentAccessor<Cable>();
                accessor.Open(_elementId);

                // A linked cable compares its two sides: the false flag reads the neutral wires
                // and true reads the peer wires of the same element.
                if (_elementId.IsLinked) 
                {
                    Collection<UndirectedWire> allNeutralWires = ApplicationMgr.Instance.ActiveApplication.CurrentDesign.GetWires<UndirectedWire>(_elementId, false);
                    Collection<UndirectedWire> allPeerWires = ApplicationMgr.Instance.ActiveApplication.CurrentDesign.GetWires<UndirectedWire>(_elementId, true);

                    Collection<UndirectedWirePair> pairedWires = null;
                    Collection<int> localOnlyWires = null;
                    Collection<int> peerOnlyWires = null;
                    // PairWires fills three index lists that point into the two wire collections.
                    // If it returns false nothing is added, and an empty pair list is passed on.
                    if (UndirectedWire.PairWires(ApplicationMgr.Instance.ActiveApplication.CurrentDesign, allNeutralWires, allPeerWires, ref pairedWires, ref localOnlyWires, ref peerOnlyWires))
                    {
                        if (pairedWires != null)
                        {
                            foreach (UndirectedWirePair pair in pairedWires)
                            {
                                UndirectedWire local = allNeutralWires[pair.LocalIndex];
                                UndirectedWire peer = allPeerWires[pair.PeerIndex];
                                // Matched pairs carry PairWires' MatchingWireProperties result and
                                // true as the last argument, while the unpaired wires below pass
                                // false for both.
                                BaseWirePair wp = new BaseWirePair(local, peer, pair.MatchingWireProperties, true);
                                wireParis.Add(wp);
                            }
                        }
                        if (localOnlyWires != null) 
                        {
                            // Example: neutral wires [A, B] and peer wires [A', C], with A paired
                            // to A', give one pair (A, A'), a local-only (B, null) and a peer-only
                            // (null, C).
                            foreach (int localOnly in localOnlyWires)
                            {
                                UndirectedWire local = allNeutralWires[localOnly];
                                // A null entry at a listed index is skipped rather than wrapped.
                                if (local != null)                                
                                    wireParis.Add(new BaseWirePair(local, (UndirectedWire)null, false, false));                                
                            }
                        }
                        if (peerOnlyWires != null)
                        {
                            foreach (int peerOnly in peerOnlyWires)
                            {
                                UndirectedWire peer = allPeerWires[peerOnly];
                                if (peer != null)                                
                                    wireParis.Add(new BaseWirePair((UndirectedWire)null, peer, false, false));                                
                            }
                        }
                    }
                }
                else
                {
                    Collection<UndirectedWire> allWires = ApplicationMgr.Instance.ActiveApplication.CurrentDesign.GetWires<UndirectedWire>(_elementId, false);
                    if (allWires != null && allWires.Count > 0)
                    {
                        foreach (UndirectedWire wire in allWires)
                        {
                            // An unlinked cable has only one side, so each wire goes in the peer
                            // slot for a peer id and in the local slot otherwise.
                            BaseWirePair wp = _elementId.IsPeer ? new BaseWirePair(null, wire, false, false) : new BaseWirePair(wire, null, false, false);
                            wireParis.Add(wp);
                        }
                    }
                }

                // The two id sets are handed unchanged to the shared base conversion.
                return GetWireConnectionsFromPairedWires(wireParis, localWireConnIds, peerWireConnIds);
            }
            catch (Exception)
            {
            }

            // Any exception above, including one from accessor.Open, ends here with null instead
            // of a partial list.
            return null;
        }
        #endregion

        #region Constructors
        public CableItem(CompositeElementId elementId)
            : base(elementId)
        {
        }
        #endregion

        #region Overridden Methods
        /// <summary>
        /// PopulateChildItems adds nothing for this null, and AreComponentChildItemsMatched counts
        /// it as zero items, so a cable matches only when it has no existing children.
        /// </summary>
        protected override ObservableCollectionEx<BrowserTreeItemData> GenerateChildItems(Component comp)
        {
            // cable does not have children
            return null;
        }
        #endregion
    }
}
