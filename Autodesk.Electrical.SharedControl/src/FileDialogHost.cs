using System.IO;
using System.Windows;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Picks a symbol file for the edit dialog. A drawing symbol is picked through the
    /// application's host (which may answer "ICONMENUCALL" when it starts its own icon menu
    /// instead); a 3D part, or any pick when the own dialog is asked for or no host is
    /// registered, goes through an ordinary file dialog.
    /// </summary>
    public abstract class FileDialogHost
    {
        private static FileDialogHost _instance = null;

        protected FileDialogHost()
        {
            _instance = this;
        }

        public static void ReleaseInstance()
        {
            _instance = null;
        }

        /// <summary>
        /// Returns the picked path (or only its file name when fullPath is false), or an empty
        /// string when nothing was picked.
        /// </summary>
        public static string BrowseFile(bool useFileDialog, bool fullPath, bool partFile, string title, string filter, bool isLookupMode, Window owner)
        {
            if (!useFileDialog && !partFile && _instance != null)
            {
                return _instance.BrowseFileInternal(title, filter, isLookupMode, owner) ?? string.Empty;
            }

            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Title = title;
            dialog.Filter = filter;
            dialog.CheckFileExists = true;
            if ((owner == null ? dialog.ShowDialog() : dialog.ShowDialog(owner)) != true)
            {
                return string.Empty;
            }
            return fullPath ? dialog.FileName : Path.GetFileName(dialog.FileName);
        }

        protected abstract string BrowseFileInternal(string title, string filter, bool isLookupMode, Window win);
    }
}
