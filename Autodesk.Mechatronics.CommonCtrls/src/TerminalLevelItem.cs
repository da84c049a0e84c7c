/*
 * Browser tree nodes for sub-elements of a component: one level of a terminal, and one pin. Each
 * node is built through a static factory that constructs it and then fills its cached description.
 * Every property read reopens the component through an accessor and looks up the level or pin by
 * Index, and for linked elements the peer's by PeerIndex. Any exception during lookup is swallowed
 * and turned into an empty description or a null result.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using Autodesk.Mechatronics.Core;

namespace Autodesk.Mechatronics.CommonCtrls
{
  class TerminalLevelItem : ComponentSubItem
  {
    /// <summary>
    /// The constructor is private, so the cached description is always filled before the item is
    /// handed out.
    /// </summary>
    public static TerminalLevelItem CreateInstance(CompositeElementId elementId)
    {
      var newInstance = new TerminalLevelItem(elementId);
      newInstance.UpdateCachedDescription();
      return newInstance;
    }

    TerminalLevelItem(CompositeElementId elementId)
      : base(elementId)
    {
    }

    /// <summary>
    /// Builds "number: L" plus the one-based level, with an optional label in braces; Number "3",
    /// Index 0 and Label "PE" give "3: L1 {PE}". An empty number is replaced by the undefined
    /// marker.
    /// </summary>
    public override ItemDescription Description
    {
      get
      {
        try
        {
          var comp = new ComponentAccessor<Terminal>();
          comp.Open(_elementId);

          var level = comp.NeutralComponent.get_LevelAt(Index);
          string description = AcTextBlock.ConvertToWellFormedAcText(level.Number);
          if (string.IsNullOrEmpty(description))
          {
            description = Util.UndefinedMarker;
          }
          description += ": L" + (Index + 1);

          if (!string.IsNullOrEmpty(level.Label))
          {
            description += " {" + AcTextBlock.ConvertToWellFormedAcText(level.Label) + "}";
          }

          return new ItemDescription(description, null);
        }
        catch (Exception)
        {
        }

        return new ItemDescription("", null);
      }
    }

    /// <summary>
    /// A level has no details of its own; it shows its parent terminal's details and returns null
    /// when the parent is not a TerminalItem.
    /// </summary>
    public override ObservableCollectionEx<ComponentDetail> GetComponentDetails()
    {
      TerminalItem parentItem = this.Parent as TerminalItem;
      if (parentItem == null)
      {
        return null;
      }

      return parentItem.GetComponentDetails();
    }

    public override string ToolTipText
    {
      get
      {
        try
        {
          var comp = new ComponentAccessor<Terminal>();
          comp.Open(_elementId);

          var level = comp.NeutralComponent.get_LevelAt(Index);
          return string.Format(Resources.StringResource.TerminalLevelTTFormat,
            AcTextBlock.ConvertToWellFormedAcText(level.Number),
            (Index + 1),
            AcTextBlock.ConvertToWellFormedAcText(level.Label));
        }
        catch (Exception)
        {
        }

        return null;
      }
    }

    /// <summary>
    /// A level has an external and an internal pin, so connections from both pins are collected and
    /// merged. Peer pin indices are filled only for linked elements, and the same id sets are
    /// passed to both lookups.
    /// </summary>
    public override ObservableCollectionEx<WireConnection> GetWireConnections(
      HashSet<CompositeElementId> localWireConnIds,
      HashSet<CompositeElementId> peerWireConnIds)
    {
      try
      {
        var comp = new ComponentAccessor<Terminal>();
        comp.Open(_elementId);

        var level = comp.NeutralComponent.get_LevelAt(Index);
        uint localPinIdx1 = comp.NeutralComponent.get_PinIndex(level.ExternalPin);
        uint localPinIdx2 = comp.NeutralComponent.get_PinIndex(level.InternalPin);

        uint? peerPinIdx1 = null;
        uint? peerPinIdx2 = null;
        if (_elementId.IsLinked == true)
        {
          var peerLevel = comp.PeerComponent.get_LevelAt(PeerIndex);
          peerPinIdx1 = comp.PeerComponent.get_PinIndex(peerLevel.ExternalPin);
          peerPinIdx2 = comp.PeerComponent.get_PinIndex(peerLevel.InternalPin);
        }

        var wireConns1 = GetWireConnectionsFromPin(localPinIdx1, peerPinIdx1,
          localWireConnIds, peerWireConnIds);
        var wireConns2 = GetWireConnectionsFromPin(localPinIdx2, peerPinIdx2,
          localWireConnIds, peerWireConnIds);

        // Either lookup may return null; the non-null list is returned, or the second list's items
        // are appended to the first.
        if (wireConns1 == null)
        {
          return wireConns2;
        }
        else if (wireConns2 != null)
        {
          foreach (var item in wireConns2)
          {
            wireConns1.Add(item);
          }
        }

        return wireConns1;
      }
      catch (Exception)
      {
      }

      return null;
    }

    /// <summary>
    /// Reports a change only for linked elements, comparing the local level at Index with the peer
    /// level at PeerIndex.
    /// </summary>
    protected override bool IsLinkModified
    {
      get
      {
        return _elementId.IsLinked == true &&
          Util.IsSubElementLinkModified(_elementId, typeof(TerminalLevel), Index, PeerIndex);
      }
    }
  }

  class PinItem : ComponentSubItem
  {
    public static PinItem CreateInstance(CompositeElementId elementId)
    {
      var newInstance = new PinItem(elementId);
      newInstance.UpdateCachedDescription();
      return newInstance;
    }

    PinItem(CompositeElementId elementId)
      : base(elementId)
    {
    }

    /// <summary>
    /// Uses the pin name if there is one; otherwise a positive position gives the undefined marker
    /// followed by the formatted position label. Any address is appended in parentheses. A pin with
    /// neither a name nor a positive position yields only " (address)", or a null description when
    /// there is no address.
    /// </summary>
    public override ItemDescription Description
    {
      get
      {
        try
        {
          var comp = new ComponentAccessor<Component>();
          comp.Open(_elementId);

          var pin = comp.NeutralComponent.get_PinAt(Index);
          string description = null;
          if (!string.IsNullOrEmpty(pin.Name))
          {
            description = AcTextBlock.ConvertToWellFormedAcText(pin.Name);
          }
          else if (pin.Position > 0)
          {
            description = Util.UndefinedMarker + " ";
            string label = string.Format(Resources.StringResource.PinNodeLabel, pin.Position.ToString());
            description += label;
          }

          if (!string.IsNullOrEmpty(pin.Address))
          {
            description += string.Format(" ({0})", AcTextBlock.ConvertToWellFormedAcText(pin.Address));
          }

          return new ItemDescription(description, null);
        }
        catch (Exception)
        {
        }

        return new ItemDescription("", null);
      }
    }

    public override string ToolTipText
    {
      get
      {
        try
        {
          var comp = new ComponentAccessor<Component>();
          comp.Open(_elementId);

          var pin = comp.NeutralComponent.get_PinAt(Index);
          return string.Format(Resources.StringResource.PinNumberTTFormat,
            AcTextBlock.ConvertToWellFormedAcText(pin.Name));
        }
        catch (Exception)
        {
        }

        return null;
      }
    }

    /// <summary>
    /// A pin's Index is itself the pin index, so no level lookup is needed; PeerIndex serves as the
    /// peer pin index when the element is linked.
    /// </summary>
    public override ObservableCollectionEx<WireConnection> GetWireConnections(
      HashSet<CompositeElementId> localWireConnIds,
      HashSet<CompositeElementId> peerWireConnIds)
    {
      try
      {
        uint? peerPinIdx = null;
        if (_elementId.IsLinked == true)
        {
          peerPinIdx = this.PeerIndex;
        }

        return GetWireConnectionsFromPin(Index, peerPinIdx, localWireConnIds, peerWireConnIds);
      }
      catch (Exception)
      {
      }

      return null;
    }

    protected override bool IsLinkModified
    {
      get
      {
        return _elementId.IsLinked == true &&
          Util.IsSubElementLinkModified(_elementId, typeof(ComponentPin), Index, PeerIndex);
      }
    }
  }
}
