/*
 * Base for nodes below a component, such as pins and terminal levels. It exposes the sub-element's
 * index on each side and a state icon by link status, and subclasses decide whether a linked
 * sub-element is modified.
 */
using Autodesk.Mechatronics.Core;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal abstract class ComponentSubItem : DesignElementItem
    {
        public uint Index
        {
            get 
            { 
                // Peer ids take their index from the peer sub-id; every other id takes it from the
                // local sub-id.
                return ElementId.IsPeer ? ElementId.PeerSubId.Value.Index : ElementId.LocalSubId.Value.Index; 
            }
        }

        public uint PeerIndex
        {
            get
            {
                // Only linked ids have a peer index, so callers must check IsLinked before reading
                // this.
                if (!ElementId.IsLinked)
                    throw new System.NotSupportedException();
                return ElementId.PeerSubId.Value.Index; 
            }
        }

        public override System.Windows.Media.ImageSource StateImageSource
        {
            get 
            {
                if (_elementId.IsLocal)
                    return Util.LocalPinImageSource;
                if (_elementId.IsPeer)
                    return Util.PeerPinImageSource;
                if (_elementId.IsLinked)
                {
                    // Linked sub-items reuse the component icons, while local and peer ones get
                    // pin icons.
                    if (!IsLinkModified)   // Not linked and modified?
                        return Util.LinkedCompImageSource;
                    return Util.ModifiedCompImageSource;
                }
                return null;
            }
        }

        protected abstract  bool IsLinkModified
        {
            get;
        }

        protected ComponentSubItem(CompositeElementId elementId)
            : base(elementId)
        {
        }
    }
}
