/*
 * Builds the comparison data that a browser tree item shows for one design element. It puts the
 * element's neutral component beside its linked peer component, and the wires on one pin beside
 * the peer's wires on the matching pin. GetComponentDetails reads both components through a
 * ComponentAccessor, flags each compared field that differs on both rows, and then copies some
 * values one way through SyncProperties. Wire data flows from GetWireConnectionsFromPin, which
 * gathers local and peer DirectedWire lists and pairs them, into
 * GetWireConnectionsFromPairedWires, which turns each pair into WireConnection rows through
 * GetWireConnectionData and marks differences with GetWirePropertiesDiff. The id held in
 * _elementId drives every lookup, and Util.IsAceRunning decides which side wins when values are
 * synced.
 */
using Autodesk.Mechatronics.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// -------------------------------------------------------------
    /// <summary>DesignElementItem - TreeView item for a design element.</summary>
    /// -------------------------------------------------------------
    internal abstract class DesignElementItem : BrowserTreeItemData
    {

        #region Fields
        /// <summary>
        /// Id of the element this item shows; its IsNull, IsLinked, IsLocal and IsPeer flags choose
        /// the path each method takes, and its local and peer parts are split or merged on the rows
        /// built here.
        /// </summary>
        protected CompositeElementId _elementId;

        #endregion

        #region Constructor/Destructor

        /// <summary>
        /// The id is stored as given with no check; an id whose IsNull is true makes
        /// GetComponentDetails return null.
        /// </summary>
        protected DesignElementItem(CompositeElementId elementId)
        {
            _elementId = elementId;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Writes go through SetProperty on the backing field and then always call
        /// ForceNotifyChanges, even when the new id equals the old one.
        /// </summary>
        public CompositeElementId ElementId { get { return _elementId; } set { SetProperty(ref _elementId, value); ForceNotifyChanges(); } }
        #endregion

        #region Methods
        /// <summary>
        /// Returns a collection of component items containing compdetails. For a composite it returns local and peer component items
        /// </summary>
        public override ObservableCollectionEx<ComponentDetail> GetComponentDetails()
        {
            // A null id has nothing to open, so null is returned before any accessor is created;
            // callers must handle a null result.
            if (_elementId.IsNull)
            {
                return null;
            }
            // Stays null until both detail rows are built, so an exception while opening or
            // reading the components makes the method return null; an exception after the list is
            // created returns it partly filled.
            ObservableCollectionEx<ComponentDetail> compDetailsDataList = null;
            try
            {
                // Open loads the element by its id; the neutral component is used as the local
                // side and PeerComponent as the linked side, which the code below allows to be
                // null.
                ComponentAccessor<Component> componentAccessor = new ComponentAccessor<Component>();
                componentAccessor.Open(_elementId);
                Component localComponent = componentAccessor.NeutralComponent;
                Component peerComponent = componentAccessor.PeerComponent;

                ComponentDetail peerItem = null;
                // The local row is always filled from the neutral component, whether or not a peer
                // exists.
                ComponentDetail localItem = new ComponentDetail();
                localItem.ElementId = _elementId;
                localItem.Tag.Value = localComponent.Name;
                localItem.Manufacturer.Value = localComponent.Manufacturer;
                localItem.CatalogNo.Value = localComponent.CatalogNumber;
                localItem.Description1.Value = localComponent.Description1;
                localItem.ItemNo.Value = localComponent.ItemNumber;
                localItem.AssemblyCode.Value = localComponent.AssemblyCode;
                localItem.Category.Value = localComponent.Category;
                localItem.Rating1.Value = localComponent.Rating1;
                localItem.Rating2.Value = localComponent.Rating2;
                localItem.Description2.Value = localComponent.Description2;
                localItem.Description3.Value = localComponent.Description3;
                localItem.Installation.Value = localComponent.Location.InstallationCode;
                localItem.Location.Value = localComponent.Location.LocationCode;
                // A peer row is made only when the id is linked, the peer component exists and
                // IsMatchingWithPeer reports false; otherwise the list holds the single local row
                // with the full id.
                if (_elementId.IsLinked)
                {
                    if (peerComponent != null && !localComponent.IsMatchingWithPeer())
                    {
                        // The peer row is constructed from localItem and each field is then set to
                        // the peer value; pairs are compared with ordinal case-insensitive
                        // equality, so "K1" and "k1" are not flagged but "K1" and "K2" set
                        // IsDifferent on both rows.
                        peerItem = new ComponentDetail(localItem);
                        peerItem.Tag.Value = peerComponent.Name;
                        if (!String.Equals(localComponent.Name, peerComponent.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            localItem.Tag.IsDifferent = true;
                            peerItem.Tag.IsDifferent = true;
                        }
                        peerItem.Manufacturer.Value = peerComponent.Manufacturer;
                        if (!String.Equals(localComponent.Manufacturer, peerComponent.Manufacturer, StringComparison.OrdinalIgnoreCase))
                        {
                            localItem.Manufacturer.IsDifferent = true;
                            peerItem.Manufacturer.IsDifferent = true;
                        }
                        peerItem.CatalogNo.Value = peerComponent.CatalogNumber;
                        if (!String.Equals(localComponent.CatalogNumber, peerComponent.CatalogNumber, StringComparison.OrdinalIgnoreCase))
                        {
                            localItem.CatalogNo.IsDifferent = true;
                            peerItem.CatalogNo.IsDifferent = true;
                        }
                        peerItem.Description1.Value = peerComponent.Description1;
                        if (!String.Equals(localComponent.Description1, peerComponent.Description1, StringComparison.OrdinalIgnoreCase))
                        {
                            localItem.Description1.IsDifferent = true;
                            peerItem.Description1.IsDifferent = true;
                        }
                        // ItemNo, Rating1 and Rating2 take the peer values but get no difference
                        // flag; SyncProperties later makes one row's values match the other's.
                        peerItem.ItemNo.Value = peerComponent.ItemNumber;
                        peerItem.AssemblyCode.Value = peerComponent.AssemblyCode;
                        if (!String.Equals(localComponent.AssemblyCode, peerComponent.AssemblyCode, StringComparison.OrdinalIgnoreCase))
                        {
                            localItem.AssemblyCode.IsDifferent = true;
                            peerItem.AssemblyCode.IsDifferent = true;
                        }
                        peerItem.Category.Value = peerComponent.Category;
                        // A Category mismatch is not flagged when the local component is a paired
                        // jack connector, though the peer row still shows the peer's category.
                        if (!String.Equals(localComponent.Category, peerComponent.Category, StringComparison.OrdinalIgnoreCase) && !localComponent.IsPairedJackConnector())
                        {
                            localItem.Category.IsDifferent = true;
                            peerItem.Category.IsDifferent = true;
                        }
                        peerItem.Rating1.Value = peerComponent.Rating1;
                        peerItem.Rating2.Value = peerComponent.Rating2;
                        peerItem.Description2.Value = peerComponent.Description2;
                        if (!String.Equals(localComponent.Description2, peerComponent.Description2, StringComparison.OrdinalIgnoreCase))
                        {
                            localItem.Description2.IsDifferent = true;
                            peerItem.Description2.IsDifferent = true;
                        }
                        peerItem.Description3.Value = peerComponent.Description3;
                        if (!String.Equals(localComponent.Description3, peerComponent.Description3, StringComparison.OrdinalIgnoreCase))
                        {
                            localItem.Description3.IsDifferent = true;
                            peerItem.Description3.IsDifferent = true;
                        }
                        peerItem.Installation.Value = peerComponent.Location.InstallationCode;
                        if (!String.Equals(localComponent.Location.InstallationCode, peerComponent.Location.InstallationCode, StringComparison.OrdinalIgnoreCase))
                        {
                            localItem.Installation.IsDifferent = true;
                            peerItem.Installation.IsDifferent = true;
                        }
                        peerItem.Location.Value = peerComponent.Location.LocationCode;
                        if (!String.Equals(localComponent.Location.LocationCode, peerComponent.Location.LocationCode, StringComparison.OrdinalIgnoreCase))
                        {
                            localItem.Location.IsDifferent = true;
                            peerItem.Location.IsDifferent = true;
                        }
                        // Each row's id keeps only its own side: the local row's id has PeerId set
                        // to zero and the peer row's id has LocalId set to zero; this split
                        // happens only when two rows exist, and a single row keeps the full linked
                        // id.
                        CompositeElementId localId = _elementId;
                        localId.PeerId = UIntPtr.Zero;
                        localItem.ElementId = localId;
                        CompositeElementId peerId = _elementId;
                        peerId.LocalId = UIntPtr.Zero;
                        peerItem.ElementId = peerId;

                    }
                }
                // The list is created only after every component read has succeeded.
                compDetailsDataList = new ObservableCollectionEx<ComponentDetail>();
                // HasDifferences is judged from the local row alone: HasDiffPropsToExchange, or a
                // Location or Installation mismatch; those two flags are always set on both rows
                // together, so checking one side is enough for them.
                if (localItem.HasDiffPropsToExchange || localItem.Location.IsDifferent || localItem.Installation.IsDifferent)
                {
                    compDetailsDataList.HasDifferences = true;
                }
                // The local row is always first, and the peer row, when present, second.
                compDetailsDataList.Add(localItem);
                if (peerItem != null)
                {
                    // Syncing runs after HasDifferences is set, so values copied here do not
                    // change that flag; ObjectComparedTo is set from the local row to the peer row
                    // only.
                    SyncProperties(localItem, peerItem);
                    localItem.ObjectComparedTo = peerItem;
                    compDetailsDataList.Add(peerItem);
                }
            }
            catch (Exception)
            {

            }
            return compDetailsDataList;
        }

        /// <summary>
        /// Use the wire connection items for local design wire and its corresponding peer wire, if exists, to setup wire connection data
        /// for both design wires.
        /// </summary>
        protected WireConnection GetWireConnectionData(Connector baseWire)
        {
            // A null wire yields null; GetWireConnectionsFromPairedWires only passes non-null
            // wires and reads ElementId on the result without a check.
            if (baseWire == null)
            {
                return null;
            }
            else
            {
                WireConnection wireConnectionData = new WireConnection();
                // The row's id is the wire's own id, which GetWireConnectionsFromPairedWires uses
                // as the key in its dedup sets.
                wireConnectionData.ElementId = baseWire.Id;
                wireConnectionData.WireNo.Value = baseWire.Name;
                wireConnectionData.Type.Value = baseWire.CatalogNumber;
                wireConnectionData.Color.Value = baseWire.Color;
                wireConnectionData.Gauge.Value = baseWire.Gauge;
                wireConnectionData.Cable.Value = baseWire.Cable;
                wireConnectionData.CableInstallation.Value = baseWire.CableInsLoc.InstallationCode;
                wireConnectionData.CableLocation.Value = baseWire.CableInsLoc.LocationCode;
                wireConnectionData.WireId.Value = baseWire.WireId;
                // A negative Length leaves Length.Value unset, so a wire with Length -1 shows no
                // length while one with Length 0 shows "0".
                if (baseWire.Length >= 0)
                {
                    wireConnectionData.Length.Value = baseWire.Length.ToString();
                }
                ComponentPin fromComponentPin = new ComponentPin();
                ComponentPin toComponentPin = new ComponentPin();
                // GetPins fills both pins in one call; when it returns false neither FromPin nor
                // ToPin is written, though the component, location and installation fields of each
                // end still are.
                bool bFoundPins = baseWire.GetPins(ref fromComponentPin, ref toComponentPin);
                //Wire Connection From
                if (!baseWire.FromCompId.IsNull)
                {
                    // The From end is read only when its component id is not null, so a wire with
                    // a free end leaves that end's fields unset.
                    ComponentAccessor<Component> fromComponentAccessor = new ComponentAccessor<Component>();
                    fromComponentAccessor.Open(baseWire.FromCompId);
                    Component fromComponent = fromComponentAccessor.NeutralComponent;
                    wireConnectionData.FromLocation.Value = fromComponent.Location.LocationCode;
                    wireConnectionData.FromInstallation.Value = fromComponent.Location.InstallationCode;
                    //Display always takes the Overridden Name first                    
                    wireConnectionData.FromComponent.Value = String.IsNullOrEmpty(fromComponent.OverriddenName) ? fromComponent.DisplayName : fromComponent.OverriddenName;
                    if (bFoundPins)
                    {
                        // The overridden pin name is looked up by the pin's Position on the owning
                        // component and, when non-empty, wins over the pin's own Name.
                        string overriddenPinName = fromComponent.get_OverriddenPinName(fromComponentPin.Position);
                        if (!string.IsNullOrEmpty(overriddenPinName))
                        {
                            wireConnectionData.FromPin.Value = overriddenPinName;
                        }
                        else
                        {
                            wireConnectionData.FromPin.Value = fromComponentPin.Name;
                        }
                    }
                }

                //Wire Connection To
                if (!baseWire.ToCompId.IsNull)
                {
                    // Same steps as the From end, applied to the To component and pin.
                    ComponentAccessor<Component> toComponentAccessor = new ComponentAccessor<Component>();
                    toComponentAccessor.Open(baseWire.ToCompId);
                    Component toComponent = toComponentAccessor.NeutralComponent;
                    wireConnectionData.ToLocation.Value = toComponent.Location.LocationCode;
                    wireConnectionData.ToInstallation.Value = toComponent.Location.InstallationCode;
                    //Display always takes the Overridden Name first
                    wireConnectionData.ToComponent.Value = String.IsNullOrEmpty(toComponent.OverriddenName) ? toComponent.DisplayName : toComponent.OverriddenName;
                    if (bFoundPins)
                    {
                        string overriddenPinName = toComponent.get_OverriddenPinName(toComponentPin.Position);
                        if (!string.IsNullOrEmpty(overriddenPinName))
                        {
                            wireConnectionData.ToPin.Value = overriddenPinName;
                        }
                        else
                        {
                            wireConnectionData.ToPin.Value = toComponentPin.Name;
                        }
                    }

                }
                // A type test on the wire, false for any Connector that is not a DirectedWire.
                wireConnectionData.IsDirected = baseWire is DirectedWire;
                return wireConnectionData;
            }
        }

        /// <summary>
        /// Helper method that returns a collection of paired wire connections that belong to a pin on a component. 
        /// </summary>
        protected ObservableCollectionEx<WireConnection> GetWireConnectionsFromPin(uint pinIndex, uint? peerPinIndex, HashSet<CompositeElementId> localWireConnIds = null,
            HashSet<CompositeElementId> peerWireConnIds = null)
        {
            // If anything below throws, this holds whatever pairs were added before the throw,
            // because the empty catch falls through to the conversion step.
            Collection<BaseWirePair> pairedWires = new Collection<BaseWirePair>();
            try
            {
                ComponentAccessor<Component> componentAccessor = new ComponentAccessor<Component>();
                componentAccessor.Open(_elementId);
                // Starts as the item's id and is given pin sub ids so the GetWires lookups below
                // are aimed at this pin.
                CompositeElementId whichCompId = _elementId;
                SubElementId pinSubId = new SubElementId();
                pinSubId.Type = typeof(ComponentPin);
                pinSubId.Index = pinIndex;
                // For a linked component the local pin index goes to LocalSubId; the peer side
                // uses peerPinIndex when one is given, and with no value PeerSubId is set to null.
                if (_elementId.IsLinked)
                {
                    whichCompId.LocalSubId = pinSubId;
                    if (peerPinIndex.HasValue)
                    {
                        pinSubId.Index = peerPinIndex.Value;
                        whichCompId.PeerSubId = pinSubId;
                    }
                    else
                    {
                        whichCompId.PeerSubId = null;
                    }
                    //Get local wires and peer wires
                    Collection<DirectedWire> localDirectedWires = ApplicationMgr.Instance.ActiveApplication.CurrentDesign.GetWires<DirectedWire>(whichCompId);
                    // The second call passes true and its result is used as the peer wire list;
                    // PairWires results index into both lists below.
                    Collection<DirectedWire> peerDirectedWires = ApplicationMgr.Instance.ActiveApplication.CurrentDesign.GetWires<DirectedWire>(whichCompId, true);
                    Collection<DirectedWirePair> limaWireMatchResults = null;
                    Collection<int> localUnmappedWireIdx = null;
                    Collection<int> peerUnmappedWireIdx = null;
                    //Pair wires for comparison
                    bool bMatchWire = DirectedWire.PairWires(ApplicationMgr.Instance.ActiveApplication.CurrentDesign, localDirectedWires, peerDirectedWires,
                        ref limaWireMatchResults, ref localUnmappedWireIdx, ref peerUnmappedWireIdx);
                    if (bMatchWire == true)
                    {
                        //add pairedwires based on mapped wires indices
                        if (limaWireMatchResults != null)
                        {
                            foreach (DirectedWirePair limaWirePair in limaWireMatchResults)
                            {
                                // An index outside either list throws, which the catch swallows,
                                // so pairs added so far are kept and the rest are dropped.
                                DirectedWire localDirectedWire = localDirectedWires[limaWirePair.LocalIndex];
                                DirectedWire peerDirectedWire = peerDirectedWires[limaWirePair.PeerIndex];
                                // Each matched pair carries PairWires' verdicts on the wire
                                // properties and on the to-component, which later decide syncing
                                // and diffing.
                                BaseWirePair pairedWire = new BaseWirePair(localDirectedWire, peerDirectedWire, limaWirePair.MatchingWireProperties, limaWirePair.MatchingToComponent);
                                pairedWires.Add(pairedWire);
                            }
                        }
                        //add pairedwires based on UNMMAPPED +ve local wire indices
                        if (localUnmappedWireIdx != null)
                        {
                            // Unmatched wires become one-sided pairs with both flags false, local
                            // wires in the LocalWire slot and peer wires in the PeerWire slot;
                            // null entries are skipped.
                            foreach (int localidx in localUnmappedWireIdx)
                            {
                                DirectedWire localDirectedWire = localDirectedWires[localidx];
                                if (localDirectedWire != null)
                                {
                                    pairedWires.Add(new BaseWirePair(localDirectedWire, null, false, false));
                                }
                            }
                        }
                        //add pairedwires based on UNMMAPPED +ve peer wire indices
                        if (peerUnmappedWireIdx != null)
                        {
                            foreach (int peeridx in peerUnmappedWireIdx)
                            {
                                DirectedWire peerDirectedWire = peerDirectedWires[peeridx];
                                if (peerDirectedWire != null)
                                {
                                    pairedWires.Add(new BaseWirePair(null, peerDirectedWire, false, false));
                                }
                            }
                        }
                    }
                }
                else
                {
                    // An unlinked id has only one side, so the pin goes on that side's sub id and
                    // the other is cleared; the side is tested with IsLocal here and with IsPeer
                    // when the wires are wrapped.
                    if (whichCompId.IsLocal)
                    {
                        whichCompId.LocalSubId = pinSubId;
                        whichCompId.PeerSubId = null;
                    }
                    else
                    {
                        whichCompId.LocalSubId = null;
                        whichCompId.PeerSubId = pinSubId;
                    }
                    // Only one GetWires call is made for an unlinked id, so this list holds that
                    // side's wires, local or peer.
                    Collection<DirectedWire> localDirectedWires = ApplicationMgr.Instance.ActiveApplication.CurrentDesign.GetWires<DirectedWire>(whichCompId);
                    if (localDirectedWires != null && localDirectedWires.Count > 0)
                    {
                        //create local baseWires only
                        foreach (DirectedWire localDirectedWire in localDirectedWires)
                        {
                            // Wires of a peer-only component go in the PeerWire slot so they are
                            // later recorded in the peer dedup set.
                            BaseWirePair singleUnPairedWire = whichCompId.IsPeer ? new BaseWirePair(null, localDirectedWire, false, false) :
                                               new BaseWirePair(localDirectedWire, null, false, false);
                            pairedWires.Add(singleUnPairedWire);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            // Null sets are replaced with fresh ones, so without caller-supplied sets duplicates
            // are suppressed only within this pin; passing the same sets across calls also skips
            // wires already returned for an earlier pin.
            return GetWireConnectionsFromPairedWires(pairedWires, localWireConnIds ?? new HashSet<CompositeElementId>(),
                peerWireConnIds ?? new HashSet<CompositeElementId>());
        }

        /// <summary>
        /// Helper method to create a collection of paired wire connections from the collection of paired wires.
        /// </summary>
        /// <param name="pairedWires">Collection of local design wires and matching peer design wires</param>
        /// <param name="localWireConnIds">HashSet of local design wire element ids</param>
        /// <param name="peerWireConnIds">HashSet of peer design wire element ids</param>
        protected ObservableCollectionEx<WireConnection> GetWireConnectionsFromPairedWires(Collection<BaseWirePair> pairedWires, HashSet<CompositeElementId> localWireConnIds,
                                                    HashSet<CompositeElementId> peerWireConnIds)
        {
            // Null or empty input, such as a pin with no wires, yields null rather than an empty
            // list.
            if (pairedWires == null || pairedWires.Count == 0)
            {
                return null;
            }
            ObservableCollectionEx<WireConnection> wireConnectionDataList = new ObservableCollectionEx<WireConnection>();
            foreach (BaseWirePair oPairedWire in pairedWires)
            {
                // Pairs with both wires build rows for both, but the whole pair is skipped when
                // the local wire id is already in localWireConnIds, so neither row is added.
                if (oPairedWire.LocalWire != null && oPairedWire.PeerWire != null)
                {
                    WireConnection localWireConn = GetWireConnectionData(oPairedWire.LocalWire);
                    WireConnection peerWireConn = GetWireConnectionData(oPairedWire.PeerWire);
                    //Add local wire to the wire connections collection and replace peer wireconnid
                    if (localWireConnIds.Add(localWireConn.ElementId))
                    {
                        wireConnectionDataList.Add(localWireConn);
                        // Length, WireId and WireNo are synced only when the connected components
                        // matched, and before the match test below, so a fully matching pair shows
                        // synced values on its single row.
                        if (oPairedWire.ConnectedCompsMatched) //sync wire props only if the connected components were matched.
                        {
                            SyncWireProperties(localWireConn, peerWireConn);
                        }
                        // When the components, the wire properties and the components'
                        // installation and location all match, only the local row is listed and
                        // its id takes the peer's PeerId, so one row stands for both wires.
                        if (oPairedWire.ConnectedCompsMatched == true && oPairedWire.WirePropsMatched == true &&
                            oPairedWire.ConnectedCompsInsLocMatched == true)
                        {
                            //Link the peer wire with the local wire so that we can use the same pickcontext buttons
                            CompositeElementId localWireId = localWireConn.ElementId;
                            localWireId.PeerId = peerWireConn.ElementId.PeerId;
                            localWireConn.ElementId = localWireId;
                        }
                        else
                        {
                            // Any mismatch marks the list as having differences and lists both
                            // rows, linked to each other through ObjectComparedTo; the peer row is
                            // added only if its id is new to peerWireConnIds.
                            wireConnectionDataList.HasDifferences = true;
                            peerWireConn.ObjectComparedTo = localWireConn;
                            if (oPairedWire.ConnectedCompsSwapped == true)
                            {
                                // Swapping the peer's ends happens before GetWirePropertiesDiff,
                                // so each From field is compared against the matching end's values
                                // when the connected components were found swapped.
                                peerWireConn.SwapFromTo();
                            }
                            localWireConn.ObjectComparedTo = peerWireConn;
                            if (peerWireConnIds.Add(peerWireConn.ElementId))
                            {
                                wireConnectionDataList.Add(peerWireConn);
                            }
                            // The diff starts from the local row and follows its ObjectComparedTo
                            // to the peer row, so it must run after that link is set.
                            GetWirePropertiesDiff(localWireConn);
                        }
                    }
                }
                else if (oPairedWire.LocalWire != null || oPairedWire.PeerWire != null)  //use this when there's No matched wire pairs or for wires on dormant component
                {
                    // A one-sided pair adds a single row, recorded in the local or peer set
                    // according to which slot holds the wire.
                    bool bIsLocal = oPairedWire.LocalWire != null;
                    Connector baseWire = bIsLocal == true ? oPairedWire.LocalWire : oPairedWire.PeerWire;
                    WireConnection wireConn = GetWireConnectionData(baseWire);
                    if (bIsLocal)
                    {
                        if (localWireConnIds.Add(wireConn.ElementId))
                        {
                            wireConnectionDataList.Add(wireConn);
                        }
                    }
                    else   //peer
                    {
                        if (peerWireConnIds.Add(wireConn.ElementId))
                        {
                            wireConnectionDataList.Add(wireConn);
                        }
                    }
                }
            }
            // The list is never null at this point, so null comes back only when every wire was
            // already in a dedup set and nothing was added.
            return wireConnectionDataList != null && wireConnectionDataList.Count > 0 ? wireConnectionDataList : null;
        }

        /// <summary>
        /// Compares the display fields of a linked local and peer row pair and sets IsDifferent on
        /// both rows for each mismatch; a null row, or one whose ObjectComparedTo is null, is left
        /// alone.
        /// </summary>
        private void GetWirePropertiesDiff(WireConnection localConn)
        {
            if (localConn == null)
                return;
            // Length, WireNo, WireId, Color and Gauge are not compared here; only the type, cable,
            // installation, location, component and pin fields are.
            WireConnection peerConn = localConn.ObjectComparedTo;
            if (peerConn == null)
                return;
            //Wire Connection properties

            string typeLocal = localConn.Type.Value as string;
            // Values are read with as string, so a non-string value becomes null; two nulls
            // compare equal, and the comparison ignores case, so "ABC" and "abc" count as the
            // same.
            string typePeer = peerConn.Type.Value as string;
            if (!String.Equals(typeLocal, typePeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.Type.IsDifferent = true;
                peerConn.Type.IsDifferent = true;
            }

            string cableLocal = localConn.Cable.Value as string;
            string cablePeer = peerConn.Cable.Value as string;
            if (!String.Equals(cableLocal, cablePeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.Cable.IsDifferent = true;
                peerConn.Cable.IsDifferent = true;
            }

            string cableInstallationLocal = localConn.CableInstallation.Value as string;
            string cableInstallationPeer = peerConn.CableInstallation.Value as string;
            if (!String.Equals(cableInstallationLocal, cableInstallationPeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.CableInstallation.IsDifferent = true;
                peerConn.CableInstallation.IsDifferent = true;
            }
            string cableLocationLocal = localConn.CableLocation.Value as string;
            string cableLocationPeer = peerConn.CableLocation.Value as string;
            if (!String.Equals(cableLocationLocal, cableLocationPeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.CableLocation.IsDifferent = true;
                peerConn.CableLocation.IsDifferent = true;
            }

            string fromInstallationLocal = localConn.FromInstallation.Value as string;
            string fromInstallationPeer = peerConn.FromInstallation.Value as string;
            if (!String.Equals(fromInstallationLocal, fromInstallationPeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.FromInstallation.IsDifferent = true;
                peerConn.FromInstallation.IsDifferent = true;
            }

            string fromLocationLocal = localConn.FromLocation.Value as string;
            string fromLocationPeer = peerConn.FromLocation.Value as string;

            if (!String.Equals(fromLocationLocal, fromLocationPeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.FromLocation.IsDifferent = true;
                peerConn.FromLocation.IsDifferent = true;
            }

            string toInstallationLocal = localConn.ToInstallation.Value as string;
            string toInstallationPeer = peerConn.ToInstallation.Value as string;
            if (!String.Equals(toInstallationLocal, toInstallationPeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.ToInstallation.IsDifferent = true;
                peerConn.ToInstallation.IsDifferent = true;
            }

            string toLocationLocal = localConn.ToLocation.Value as string;
            string toLocationPeer = peerConn.ToLocation.Value as string;
            if (!String.Equals(toLocationLocal, toLocationPeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.ToLocation.IsDifferent = true;
                peerConn.ToLocation.IsDifferent = true;
            }

            string toCompLocal = localConn.ToComponent.Value as string;
            string toCompPeer = peerConn.ToComponent.Value as string;
            if (!String.Equals(toCompLocal, toCompPeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.ToComponent.IsDifferent = true;
                peerConn.ToComponent.IsDifferent = true;
            }

            string toPinLocal = localConn.ToPin.Value as string;
            string toPinPeer = peerConn.ToPin.Value as string;
            if (!String.Equals(toPinLocal, toPinPeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.ToPin.IsDifferent = true;
                peerConn.ToPin.IsDifferent = true;
            }

            string fromCompLocal = localConn.FromComponent.Value as string;
            string fromCompPeer = peerConn.FromComponent.Value as string;
            if (!String.Equals(fromCompLocal, fromCompPeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.FromComponent.IsDifferent = true;
                peerConn.FromComponent.IsDifferent = true;
            }

            string fromPinLocal = localConn.FromPin.Value as string;
            string fromPinPeer = peerConn.FromPin.Value as string;
            if (!String.Equals(fromPinLocal, fromPinPeer, StringComparison.OrdinalIgnoreCase))
            {
                localConn.FromPin.IsDifferent = true;
                peerConn.FromPin.IsDifferent = true;
            }

        }

        /// <summary>
        /// Syncs three wire fields between a local and a peer row; a null on either side makes it a
        /// no-op.
        /// </summary>
        private void SyncWireProperties(WireConnection localConn, WireConnection peerConn)
        {
            if (localConn == null || peerConn == null)
            {
                return;
            }
            // When Util.IsAceRunning is true the local row is dominant, otherwise the peer row is.
            // Length and WireId flow from recessive into dominant, while WireNo flows from
            // dominant into recessive: with the flag true, local Length 5 and peer Length 7 leave
            // both at 7, and a local WireNo W1 is copied onto the peer.
            WireConnection dominantWire = Util.IsAceRunning ? localConn : peerConn;
            WireConnection recessiveWire = Util.IsAceRunning ? peerConn : localConn;
            //Wire Connection properties
            dominantWire.Length.Value = recessiveWire.Length.Value;
            dominantWire.WireId.Value = recessiveWire.WireId.Value;
            recessiveWire.WireNo.Value = dominantWire.WireNo.Value;
        }

        /// <summary>
        /// Copies Rating1, Rating2 and ItemNo one way, from the dominant row to the recessive one;
        /// a null on either side makes it a no-op.
        /// </summary>
        private void SyncProperties(ComponentDetail localCompDetails, ComponentDetail peerCompDetails)
        {
            if (localCompDetails == null || peerCompDetails == null)
            {
                return;
            }
            // With Util.IsAceRunning true the local values overwrite the peer's, otherwise the
            // peer's overwrite the local's; these fields are never flagged as different, so the
            // two rows end up showing the same values for them.
            ComponentDetail dominantCompDetail = Util.IsAceRunning ? localCompDetails : peerCompDetails;
            ComponentDetail recessiveCompDetail = Util.IsAceRunning ? peerCompDetails : localCompDetails;
            recessiveCompDetail.Rating1.Value = dominantCompDetail.Rating1.Value;
            recessiveCompDetail.Rating2.Value = dominantCompDetail.Rating2.Value;
            recessiveCompDetail.ItemNo.Value = dominantCompDetail.ItemNo.Value;
        }

    }
    #endregion
}
