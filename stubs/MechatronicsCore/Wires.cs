// Stand-in for the Electromechanical link engine's wires: plain data filled by the host, and the
// pairing of the local wires with the peer wires that the browser compares.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Autodesk.Mechatronics.Core
{
    public abstract class Connector
    {
        protected Connector()
        {
            CableInsLoc = new InstallationLocation();
            Length = -1;
        }

        public CompositeElementId Id { get; set; }
        public CompositeElementId FromCompId { get; set; }
        public CompositeElementId ToCompId { get; set; }
        public ComponentPin FromPin { get; set; }
        public ComponentPin ToPin { get; set; }
        /// <summary>
        /// The wire number.
        /// </summary>
        public string Name { get; set; }
        public string CatalogNumber { get; set; }
        public string Color { get; set; }
        public string Gauge { get; set; }
        public string Cable { get; set; }
        public string WireId { get; set; }
        public InstallationLocation CableInsLoc { get; set; }
        /// <summary>
        /// Negative when unknown.
        /// </summary>
        public double Length { get; set; }

        public bool GetPins(ref ComponentPin fromPin, ref ComponentPin toPin)
        {
            if (FromPin == null || ToPin == null)
                return false;
            fromPin = FromPin;
            toPin = ToPin;
            return true;
        }

        internal Connector Reversed()
        {
            Connector wire = (Connector)MemberwiseClone();
            wire.FromCompId = ToCompId;
            wire.ToCompId = FromCompId;
            wire.FromPin = ToPin;
            wire.ToPin = FromPin;
            return wire;
        }

        /// <summary>
        /// Pairs each local wire with the unpaired peer wire that best matches it: the same
        /// components at the ends (either way round unless directed, where the From ends are the
        /// same pin already) weigh more than the same wire number. Calls pair(local, peer,
        /// endsMatched) for each pair and returns the unpaired indices.
        /// </summary>
        internal static void Pair(Design design, IList<Connector> local, IList<Connector> peer, bool directed,
            Action<int, int, bool> pair, Collection<int> localUnmapped, Collection<int> peerUnmapped)
        {
            bool[] used = new bool[peer.Count];
            for (int i = 0; i < local.Count; i++)
            {
                int best = -1, bestScore = 0;
                bool bestEnds = false;
                for (int j = 0; j < peer.Count; j++)
                {
                    if (used[j])
                        continue;
                    bool ends = design.IsSameComponent(local[i].ToCompId, peer[j].ToCompId) &&
                                (directed || design.IsSameComponent(local[i].FromCompId, peer[j].FromCompId));
                    if (!directed && !ends)
                        ends = design.IsSameComponent(local[i].FromCompId, peer[j].ToCompId) &&
                               design.IsSameComponent(local[i].ToCompId, peer[j].FromCompId);
                    int score = (ends ? 2 : 0) +
                                (!string.IsNullOrEmpty(local[i].Name) && string.Equals(local[i].Name, peer[j].Name, StringComparison.OrdinalIgnoreCase) ? 1 : 0);
                    if (score > bestScore)
                    {
                        best = j;
                        bestScore = score;
                        bestEnds = ends;
                    }
                }
                if (best < 0)
                {
                    localUnmapped.Add(i);
                    continue;
                }
                used[best] = true;
                pair(i, best, bestEnds);
            }
            for (int j = 0; j < peer.Count; j++)
            {
                if (!used[j])
                    peerUnmapped.Add(j);
            }
        }

        internal static bool SameProperties(Connector x, Connector y)
        {
            return string.Equals(x.CatalogNumber ?? "", y.CatalogNumber ?? "", StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(x.Color ?? "", y.Color ?? "", StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(x.Gauge ?? "", y.Gauge ?? "", StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(x.Cable ?? "", y.Cable ?? "", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// A wire seen from one of its ends: From is the component it was asked for.
    /// </summary>
    public class DirectedWire : Connector
    {
        public static bool PairWires(Design design, Collection<DirectedWire> local, Collection<DirectedWire> peer,
            ref Collection<DirectedWirePair> pairs, ref Collection<int> localUnmapped, ref Collection<int> peerUnmapped)
        {
            if (design == null || local == null || peer == null)
                return false;
            Collection<DirectedWirePair> found = new Collection<DirectedWirePair>();
            localUnmapped = new Collection<int>();
            peerUnmapped = new Collection<int>();
            Pair(design, new List<Connector>(local), new List<Connector>(peer), true,
                (i, j, ends) => found.Add(new DirectedWirePair { LocalIndex = i, PeerIndex = j,
                    MatchingWireProperties = SameProperties(local[i], peer[j]), MatchingToComponent = ends }),
                localUnmapped, peerUnmapped);
            pairs = found;
            return true;
        }
    }

    /// <summary>
    /// A core of a cable, with no direction.
    /// </summary>
    public class UndirectedWire : Connector
    {
        public static bool PairWires(Design design, Collection<UndirectedWire> local, Collection<UndirectedWire> peer,
            ref Collection<UndirectedWirePair> pairs, ref Collection<int> localUnmapped, ref Collection<int> peerUnmapped)
        {
            if (design == null || local == null || peer == null)
                return false;
            Collection<UndirectedWirePair> found = new Collection<UndirectedWirePair>();
            localUnmapped = new Collection<int>();
            peerUnmapped = new Collection<int>();
            Pair(design, new List<Connector>(local), new List<Connector>(peer), false,
                (i, j, ends) => found.Add(new UndirectedWirePair { LocalIndex = i, PeerIndex = j,
                    MatchingWireProperties = SameProperties(local[i], peer[j]) }),
                localUnmapped, peerUnmapped);
            pairs = found;
            return true;
        }
    }

    public class DirectedWirePair
    {
        public int LocalIndex { get; set; }
        public int PeerIndex { get; set; }
        public bool MatchingWireProperties { get; set; }
        public bool MatchingToComponent { get; set; }
    }

    public class UndirectedWirePair
    {
        public int LocalIndex { get; set; }
        public int PeerIndex { get; set; }
        public bool MatchingWireProperties { get; set; }
    }

    /// <summary>
    /// A local wire and its peer wire (either may be null), with how their ends compare: whether
    /// the peer's ends are the other way round, and whether the components at the ends sit in
    /// the same installation and location on both sides.
    /// </summary>
    public class BaseWirePair
    {
        public BaseWirePair(Connector localWire, Connector peerWire, bool matchingWireProps, bool matchingToComponent)
        {
            LocalWire = localWire;
            PeerWire = peerWire;
            WirePropsMatched = matchingWireProps;
            Application app = ApplicationMgr.Instance.ActiveApplication;
            if (localWire == null || peerWire == null || app == null || app.CurrentDesign == null)
                return;
            Design design = app.CurrentDesign;
            ConnectedCompsSwapped = !design.IsSameComponent(localWire.FromCompId, peerWire.FromCompId) &&
                                    design.IsSameComponent(localWire.FromCompId, peerWire.ToCompId);
            CompositeElementId peerFrom = ConnectedCompsSwapped ? peerWire.ToCompId : peerWire.FromCompId;
            CompositeElementId peerTo = ConnectedCompsSwapped ? peerWire.FromCompId : peerWire.ToCompId;
            ConnectedCompsMatched = matchingToComponent && design.IsSameComponent(localWire.FromCompId, peerFrom) &&
                                    design.IsSameComponent(localWire.ToCompId, peerTo);
            ConnectedCompsInsLocMatched = SameInsLoc(design, localWire.FromCompId, peerFrom) && SameInsLoc(design, localWire.ToCompId, peerTo);
        }

        public Connector LocalWire { get; private set; }
        public Connector PeerWire { get; private set; }
        public bool ConnectedCompsMatched { get; private set; }
        public bool WirePropsMatched { get; private set; }
        public bool ConnectedCompsInsLocMatched { get; private set; }
        public bool ConnectedCompsSwapped { get; private set; }

        private static bool SameInsLoc(Design design, CompositeElementId localSideId, CompositeElementId peerSideId)
        {
            Component local = design.FindComponent(localSideId.LocalId, false);
            Component peer = design.FindComponent(peerSideId.PeerId, true);
            return local != null && peer != null &&
                   string.Equals(local.Location.InstallationCode, peer.Location.InstallationCode, StringComparison.OrdinalIgnoreCase) &&
                   string.Equals(local.Location.LocationCode, peer.Location.LocationCode, StringComparison.OrdinalIgnoreCase);
        }
    }
}
