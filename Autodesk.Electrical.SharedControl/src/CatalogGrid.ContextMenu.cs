using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Context menus of the catalog grid, built for the row the user right-clicked.
    /// </summary>
    public partial class CatalogGrid
    {
        /// <summary>
        /// Edit mode. A row header offers the row commands; a cell also offers cut, copy, paste and
        /// the editor of its column; a click off the rows (offRows) offers only inserting a
        /// copied row.
        /// </summary>
        private void updateEditGridCxtMenu(bool offRows)
        {
            var menu = new ContextMenu();
            if (!offRows && !_isRightClickRowHeader)
            {
                AddMenuItem(menu, "CutCellCommand");
                AddMenuItem(menu, "CopyCellCommand");
                AddMenuItem(menu, "PasteCellCommand");
                RoutedCommand editor = GridView.CurrentCell.Column == null ? null : GetCommand(GridView.Columns.IndexOf(GridView.CurrentCell.Column));
                if (editor != null)
                {
                    menu.Items.Add(new MenuItem { Command = editor, CommandTarget = GridView });
                }
                menu.Items.Add(new Separator());
            }
            if (!offRows)
            {
                AddMenuItem(menu, "CopyRowCommand");
            }
            AddMenuItem(menu, "InsertRowCommand");
            if (!offRows)
            {
                AddMenuItem(menu, "DeleteRowCommand");
            }
            ShowContextMenu(menu);
        }

        /// <summary>
        /// Lookup mode: select the row, change its favourite state, or open its web link.
        /// </summary>
        private void updateLookupGridCxtMenu()
        {
            var menu = new ContextMenu();
            AddMenuItem(menu, "EndDialogOKCommand");
            menu.Items.Add(new Separator());
            bool isFavorite = CurrentFavorites != null && _selected_CatItem != null && CurrentFavorites.Contains(_selected_CatItem);
            AddMenuItem(menu, isFavorite ? "RemoveFavoriteCommand" : "AddFavoriteCommand");
            if (_selected_RowInfo != null && !string.IsNullOrEmpty(_selected_RowInfo.Weblink))
            {
                AddMenuItem(menu, "GotoWebLinkCommand");
            }
            ShowContextMenu(menu);
        }

        /// <summary>
        /// The menu is dropped when it closes, so a click in another mode gets no stale menu.
        /// </summary>
        private void ShowContextMenu(ContextMenu menu)
        {
            menu.Closed += (sender, e) => GridView.ContextMenu = null;
            GridView.ContextMenu = menu;
        }

        private void AddMenuItem(ContextMenu menu, string commandKey)
        {
            menu.Items.Add(new MenuItem { Command = Resources[commandKey] as RoutedCommand, CommandTarget = GridView });
        }
    }
}
