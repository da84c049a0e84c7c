// Stand-in for the Electromechanical link engine's design: the components, locations and wires of
// both sides, filled by the host, and the queries the browser runs over them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Autodesk.Mechatronics.Core
{
    public class Design
    {
        public Design()
        {
            Locations = new Collection<InstallationLocation>();
            DocumentLocations = new Collection<InstallationLocation>();
            LocalComponents = new Collection<Component>();
            PeerComponents = new Collection<Component>();
            LocalWires = new Collection<Connector>();
            PeerWires = new Collection<Connector>();
        }

        public Collection<InstallationLocation> Locations { get; private set; }

        /// <summary>
        /// Locations that hold a document; they stay in the tree even without components.
        /// </summary>
        public Collection<InstallationLocation> DocumentLocations { get; private set; }

        /// <summary>
        /// A linked component sits in both lists, each copy with both ids in its Id.
        /// </summary>
        public Collection<Component> LocalComponents { get; private set; }
        public Collection<Component> PeerComponents { get; private set; }

        /// <summary>
        /// Wire ends name the components of the wire's own side (FromCompId / ToCompId hold only
        /// the LocalId for a local wire, only the PeerId for a peer wire).
        /// </summary>
        public Collection<Connector> LocalWires { get; private set; }
        public Collection<Connector> PeerWires { get; private set; }

        /// <summary>
        /// UTC ticks of the last synchronization, 0 for none.
        /// </summary>
        public long LastSynchronizedTime { get; set; }

        public long GetLastSynchronizedTime()
        {
            return LastSynchronizedTime;
        }

        public bool IsDocumentLocation(InstallationLocation loc)
        {
            foreach (InstallationLocation docLoc in DocumentLocations)
            {
                if (string.Equals(docLoc.InstallationCode, loc.InstallationCode, StringComparison.OrdinalIgnoreCase) &&
                    string.Equals(docLoc.LocationCode, loc.LocationCode, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The components shown at the given "INST" + InstLocSeparator + "LOC" keys: every local
        /// component (a linked one carries both ids) and the peer components that are not linked.
        /// </summary>
        public Component[] get_ComponentsAtInstLoc(List<string> instLocs)
        {
            List<Component> comps = new List<Component>();
            foreach (Component comp in LocalComponents)
            {
                if (instLocs.Contains(comp.Location.InstallationCode + InstallationLocation.InstLocSeparator + comp.Location.LocationCode))
                    comps.Add(comp);
            }
            foreach (Component comp in PeerComponents)
            {
                if (comp.Id.LocalId == UIntPtr.Zero &&
                    instLocs.Contains(comp.Location.InstallationCode + InstallationLocation.InstLocSeparator + comp.Location.LocationCode))
                    comps.Add(comp);
            }
            return comps.ToArray();
        }

        /// <summary>
        /// Wires of the component (or, with a sub-id, of its pin) on one side: the local side
        /// unless peer is set or the id has no local part. Directed wires come oriented from that
        /// component; undirected wires are the cores of the cable with that id.
        /// </summary>
        public Collection<T> GetWires<T>(CompositeElementId id, bool peer = false) where T : Connector
        {
            Collection<T> wires = new Collection<T>();
            bool peerSide = peer || id.LocalId == UIntPtr.Zero;
            UIntPtr compId = peerSide ? id.PeerId : id.LocalId;
            SubElementId? subId = peerSide ? id.PeerSubId : id.LocalSubId;
            Component comp = FindComponent(compId, peerSide);
            if (comp == null)
                return wires;
            ComponentPin pin = subId.HasValue ? comp.get_PinAt(subId.Value.Index) : null;

            foreach (Connector connector in peerSide ? PeerWires : LocalWires)
            {
                T wire = connector as T;
                if (wire == null)
                    continue;
                if (wire is UndirectedWire)
                {
                    if (string.Equals(wire.Cable, comp.Name, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(wire.CableInsLoc.InstallationCode, comp.Location.InstallationCode, StringComparison.OrdinalIgnoreCase) &&
                        string.Equals(wire.CableInsLoc.LocationCode, comp.Location.LocationCode, StringComparison.OrdinalIgnoreCase))
                        wires.Add(wire);
                }
                else if (SideId(wire.FromCompId, peerSide) == compId && (pin == null || wire.FromPin == pin))
                {
                    wires.Add(wire);
                }
                else if (SideId(wire.ToCompId, peerSide) == compId && (pin == null || wire.ToPin == pin))
                {
                    wires.Add((T)wire.Reversed());
                }
            }
            return wires;
        }

        internal Component FindComponent(UIntPtr id, bool peer)
        {
            if (id == UIntPtr.Zero)
                return null;
            foreach (Component comp in peer ? PeerComponents : LocalComponents)
            {
                if (SideId(comp.Id, peer) == id)
                    return comp;
            }
            return null;
        }

        /// <summary>
        /// True when the component at the local-side id is linked with the one at the peer-side id.
        /// </summary>
        internal bool IsSameComponent(CompositeElementId localSideId, CompositeElementId peerSideId)
        {
            Component local = FindComponent(localSideId.LocalId, false);
            return local != null && local.Id.PeerId != UIntPtr.Zero && local.Id.PeerId == peerSideId.PeerId;
        }

        internal static UIntPtr SideId(CompositeElementId id, bool peer)
        {
            return peer ? id.PeerId : id.LocalId;
        }
    }

    public class InstallationLocation
    {
        public const string InstLocSeparator = "|";

        public InstallationLocation()
        {
            InstallationCode = string.Empty;
            LocationCode = string.Empty;
        }

        public string InstallationCode { get; set; }
        public string LocationCode { get; set; }
    }

    public static class Util
    {
        /// <summary>
        /// Compares runs of digits by their value and the rest ignoring case, so "X2" sorts before
        /// "X10".
        /// </summary>
        public static int StringCompareNatural(string x, string y)
        {
            if (x == null || y == null)
                return (x == null ? 0 : 1) - (y == null ? 0 : 1);
            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    string nx = x.Substring(si, i - si).TrimStart('0');
                    string ny = y.Substring(sj, j - sj).TrimStart('0');
                    int result = nx.Length != ny.Length ? nx.Length - ny.Length : string.CompareOrdinal(nx, ny);
                    if (result != 0)
                        return result;
                }
                else
                {
                    int result = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (result != 0)
                        return result;
                    i++;
                    j++;
                }
            }
            return (x.Length - i) - (y.Length - j);
        }
    }

    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {
        private bool _hasDifferences;

        /// <summary>
        /// True when some row differs from its counterpart on the other side.
        /// </summary>
        public bool HasDifferences
        {
            get { return _hasDifferences; }
            set
            {
                if (_hasDifferences == value)
                    return;
                _hasDifferences = value;
                OnPropertyChanged(new PropertyChangedEventArgs("HasDifferences"));
            }
        }
    }

    /// <summary>
    /// Component properties the host copies from one side to the other.
    /// </summary>
    [Flags]
    public enum CompPropToExchange
    {
        None = 0,
        Tag = 0x1,
        TerminalStrip = 0x2,
        TerminalNo = 0x4,
        Manufacturer = 0x8,
        CatalogNo = 0x10,
        AssemblyCode = 0x20,
        Description1 = 0x40,
        Description2 = 0x80,
        Description3 = 0x100,
        Category = 0x200
    }

    /// <summary>
    /// Wire properties the host copies from one side to the other.
    /// </summary>
    [Flags]
    public enum WirePropToExchange
    {
        None = 0,
        Type = 0x1,
        Cable = 0x2,
        CableInstallation = 0x4,
        CableLocation = 0x8
    }
}
