// Stand-in for the Electromechanical link engine's components: plain data filled by the host, the
// comparison of a linked component with its peer, the pairing of their pins and terminal levels,
// and the accessor that opens a component of the active design by its id.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Autodesk.Mechatronics.Core
{
    public struct SubElementId
    {
        public Type Type { get; set; }
        public uint Index { get; set; }
    }

    /// <summary>
    /// The ids of an element on the local and on the peer side; a sub-id picks a pin or a level.
    /// </summary>
    public struct CompositeElementId : IEquatable<CompositeElementId>
    {
        public UIntPtr LocalId { get; set; }
        public UIntPtr PeerId { get; set; }
        public SubElementId? LocalSubId { get; set; }
        public SubElementId? PeerSubId { get; set; }

        public bool IsNull { get { return LocalId == UIntPtr.Zero && PeerId == UIntPtr.Zero; } }
        public bool IsLocal { get { return LocalId != UIntPtr.Zero && PeerId == UIntPtr.Zero; } }
        public bool IsPeer { get { return LocalId == UIntPtr.Zero && PeerId != UIntPtr.Zero; } }
        public bool IsLinked { get { return LocalId != UIntPtr.Zero && PeerId != UIntPtr.Zero; } }

        public bool Equals(CompositeElementId other)
        {
            return LocalId == other.LocalId && PeerId == other.PeerId &&
                   Nullable.Equals(LocalSubId, other.LocalSubId) && Nullable.Equals(PeerSubId, other.PeerSubId);
        }

        public override bool Equals(object obj)
        {
            return obj is CompositeElementId && Equals((CompositeElementId)obj);
        }

        public override int GetHashCode()
        {
            return LocalId.GetHashCode() ^ (PeerId.GetHashCode() * 397) ^ LocalSubId.GetHashCode() ^ (PeerSubId.GetHashCode() * 31);
        }
    }

    public class ComponentPin
    {
        public string Name { get; set; }
        public int Position { get; set; }
        public string Address { get; set; }
    }

    public class TerminalLevel
    {
        public string Number { get; set; }
        public string Label { get; set; }
        public ComponentPin ExternalPin { get; set; }
        public ComponentPin InternalPin { get; set; }
    }

    public class Component
    {
        public Component()
        {
            Location = new InstallationLocation();
            Pins = new Collection<ComponentPin>();
            OverriddenPinNames = new Dictionary<int, string>();
        }

        public CompositeElementId Id { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string OverriddenName { get; set; }
        public string Manufacturer { get; set; }
        public string CatalogNumber { get; set; }
        public string AssemblyCode { get; set; }
        public string Category { get; set; }
        public string Description1 { get; set; }
        public string Description2 { get; set; }
        public string Description3 { get; set; }
        public string ItemNumber { get; set; }
        public string Rating1 { get; set; }
        public string Rating2 { get; set; }
        public InstallationLocation Location { get; set; }
        public bool PairedJackConnector { get; set; }
        public Collection<ComponentPin> Pins { get; private set; }
        public Dictionary<int, string> OverriddenPinNames { get; private set; }

        public bool IsPairedJackConnector()
        {
            return PairedJackConnector;
        }

        public ComponentPin get_PinAt(uint index)
        {
            return Pins[(int)index];
        }

        public string get_OverriddenPinName(int position)
        {
            string name;
            return OverriddenPinNames.TryGetValue(position, out name) ? name : null;
        }

        /// <summary>
        /// True unless this linked component differs from its peer in a compared property. A
        /// component without a peer matches.
        /// </summary>
        public bool IsMatchingWithPeer()
        {
            Component peer = FindPeer();
            if (peer == null)
                return true;
            return Same(Name, peer.Name) && Same(Manufacturer, peer.Manufacturer) &&
                   Same(CatalogNumber, peer.CatalogNumber) && Same(AssemblyCode, peer.AssemblyCode) &&
                   (IsPairedJackConnector() || Same(Category, peer.Category)) &&
                   Same(Description1, peer.Description1) && Same(Description2, peer.Description2) &&
                   Same(Description3, peer.Description3) &&
                   Same(Location.InstallationCode, peer.Location.InstallationCode) &&
                   Same(Location.LocationCode, peer.Location.LocationCode) &&
                   MatchesPeer(peer);
        }

        /// <summary>
        /// Ids of the pins (subType ComponentPin) or levels (TerminalLevel) of this component, in
        /// its own order. For a linked component each one is paired with the peer's by name, and
        /// the peer's unpaired ones follow. Null for another sub-type or a linked component whose
        /// peer is missing.
        /// </summary>
        public Collection<CompositeElementId> PairSubElements(Type subType)
        {
            List<string> keys = SubElementKeys(subType);
            Component peer = Id.IsLinked ? FindPeer() : null;
            if (keys == null || (Id.IsLinked && peer == null))
                return null;
            bool isPeer = Id.IsPeer;
            List<string> peerKeys = peer != null ? peer.SubElementKeys(subType) : new List<string>();
            bool[] paired = new bool[peerKeys.Count];
            Collection<CompositeElementId> ids = new Collection<CompositeElementId>();
            for (int i = 0; i < keys.Count; i++)
            {
                SubElementId sub = new SubElementId { Type = subType, Index = (uint)i };
                int j = -1;
                for (int k = 0; k < peerKeys.Count && j < 0; k++)
                {
                    if (!paired[k] && Same(peerKeys[k], keys[i]))
                        j = k;
                }
                if (j >= 0)
                {
                    paired[j] = true;
                    ids.Add(new CompositeElementId { LocalId = Id.LocalId, PeerId = Id.PeerId, LocalSubId = sub,
                        PeerSubId = new SubElementId { Type = subType, Index = (uint)j } });
                }
                else if (isPeer)
                    ids.Add(new CompositeElementId { PeerId = Id.PeerId, PeerSubId = sub });
                else
                    ids.Add(new CompositeElementId { LocalId = Id.LocalId, LocalSubId = sub });
            }
            for (int j = 0; j < paired.Length; j++)
            {
                if (!paired[j])
                    ids.Add(new CompositeElementId { PeerId = Id.PeerId, PeerSubId = new SubElementId { Type = subType, Index = (uint)j } });
            }
            return ids;
        }

        protected virtual bool MatchesPeer(Component peer)
        {
            return true;
        }

        protected virtual List<string> SubElementKeys(Type subType)
        {
            if (subType != typeof(ComponentPin))
                return null;
            List<string> keys = new List<string>();
            foreach (ComponentPin pin in Pins)
                keys.Add(string.IsNullOrEmpty(pin.Name) ? "#" + pin.Position : pin.Name);
            return keys;
        }

        protected static bool Same(string x, string y)
        {
            return string.Equals(x ?? string.Empty, y ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        private Component FindPeer()
        {
            Application app = ApplicationMgr.Instance.ActiveApplication;
            if (!Id.IsLinked || app == null || app.CurrentDesign == null)
                return null;
            return app.CurrentDesign.FindComponent(Id.PeerId, true);
        }
    }

    public class Terminal : Component
    {
        public Terminal()
        {
            Levels = new Collection<TerminalLevel>();
        }

        public string TagStrip { get; set; }
        public Collection<TerminalLevel> Levels { get; private set; }

        public int NumOfLevels
        {
            get { return Levels.Count; }
        }

        public TerminalLevel get_LevelAt(uint index)
        {
            return Levels[(int)index];
        }

        public uint get_PinIndex(ComponentPin pin)
        {
            int index = Pins.IndexOf(pin);
            if (index < 0)
                throw new ArgumentException("The pin is not a pin of this terminal.");
            return (uint)index;
        }

        protected override bool MatchesPeer(Component peer)
        {
            Terminal term = peer as Terminal;
            if (term == null || !Same(TagStrip, term.TagStrip) || NumOfLevels != term.NumOfLevels)
                return false;
            for (int i = 0; i < NumOfLevels; i++)
            {
                if (!Same(Levels[i].Number, term.Levels[i].Number))
                    return false;
            }
            return true;
        }

        protected override List<string> SubElementKeys(Type subType)
        {
            if (subType != typeof(TerminalLevel))
                return base.SubElementKeys(subType);
            List<string> keys = new List<string>();
            foreach (TerminalLevel level in Levels)
                keys.Add(level.Number);
            return keys;
        }
    }

    public class TerminalAccessory : Component
    {
        public string TagStrip { get; set; }

        protected override bool MatchesPeer(Component peer)
        {
            TerminalAccessory accessory = peer as TerminalAccessory;
            return accessory != null && Same(TagStrip, accessory.TagStrip);
        }
    }

    public class Cable : Component
    {
    }

    /// <summary>
    /// Opens a component of the active design by its id: the local one by LocalId, the peer one
    /// by PeerId. Open throws when neither is found or one is not a T.
    /// </summary>
    public class ComponentAccessor<T> where T : Component
    {
        public T LocalComponent { get; private set; }
        public T PeerComponent { get; private set; }

        public T NeutralComponent
        {
            get { return LocalComponent ?? PeerComponent; }
        }

        public void Open(CompositeElementId id)
        {
            Application app = ApplicationMgr.Instance.ActiveApplication;
            if (app == null || app.CurrentDesign == null)
                throw new InvalidOperationException("No design is loaded.");
            Component local = app.CurrentDesign.FindComponent(id.LocalId, false);
            Component peer = app.CurrentDesign.FindComponent(id.PeerId, true);
            if (local == null && peer == null)
                throw new ArgumentException("No component has this id.");
            LocalComponent = (T)local;
            PeerComponent = (T)peer;
        }
    }
}
