using Autodesk.Electrical.SharedControl.Resources;
using System.Windows.Input;

namespace Autodesk.Electrical.SharedControl
{
    public enum Mode
    {
        BROWSER, // Catalog Browser
        LOOKUP,  // Catalog Selector
        EMX, // Electric Component Editor

        // The hosts' other names for the same three modes.
        acmFull = BROWSER,
        Normal = BROWSER,
        Default = BROWSER,
        Standard = BROWSER,
        SearchMode = BROWSER,
        acmDialogOutput = LOOKUP,
        ElectroMech = EMX
    }

    /// <summary>
    /// Contract the hosting dialog implements so the shared control can retitle and close it.
    /// </summary>
    public interface ICatalogControlHost
    {
        /// <summary>
        /// Title update.
        /// </summary>
        /// <param name="bEditMode"> If true, one or more catalog components are modified. </param>
        void UpdateTitle(bool bEditMode);

        /// <summary>
        /// Close dialog
        /// </summary>
        /// <param name="bCancel"> Cancel to be updated </param>
        void CloseWindow(bool bCancel);

        /// <summary>
        /// Get dbInitInvalid variable from host
        /// </summary>
        bool DbInitInvalid { get; }
    }

    /// <summary>
    /// Type representing the context menu item property for the catalog selector.
    /// </summary>
    internal interface IMenuItemData
    {
        /// <summary>
        /// Text shown for the context menu item.
        /// </summary>
        string Header { get; set; }
        bool IsEnabled { get; set; }
        /// <summary>
        /// Read-only, so whether an item can be checked is fixed by the implementation and callers
        /// only toggle IsChecked.
        /// </summary>
        bool IsCheckable { get; }
        bool IsChecked { get; set; }
        /// <summary>
        /// Command run when the menu item is chosen.
        /// </summary>
        RoutedCommand Command { get; set; }
    }
}
