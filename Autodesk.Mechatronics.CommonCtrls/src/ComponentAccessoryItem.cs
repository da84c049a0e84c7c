/*
 * Base for accessory tree items: component items that generate no children, so subtypes keep
 * component behaviour without pin nodes.
 */
using Autodesk.Mechatronics.Core;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal abstract class ComponentAccessoryItem : ComponentItem
    {
        protected ComponentAccessoryItem(CompositeElementId elementId)
            : base(elementId)
        {
        }

        protected override ObservableCollectionEx<BrowserTreeItemData> GenerateChildItems(Component comp)
        {
            return null;
        }
    }
}
