using System;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Link states of a component, combined as the component filter.
    /// </summary>
    [Flags]
    internal enum CompState
    {
        Undefined = 0,
        LocalOnly = 0x1,
        PeerOnly = 0x2,
        Linked = 0x4,
        LinkedModified = 0x8
    }
}
