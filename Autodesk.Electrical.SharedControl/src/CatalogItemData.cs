using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// The text fields of one catalog row that the hosts use (see CatalogGrid.GetRowInfo).
    /// </summary>
    public class RowInfo
    {
        public string FamilyName { get; set; }
        public string BlkNames { get; set; }
        public string CatalogNum { get; set; }
        public string AssemblyCode { get; set; }
        public string AssemblyList { get; set; }
        public string Mfg { get; set; }
        public string TextVal { get; set; }
        public string Desc { get; set; }
        public string Weblink { get; set; }
        public string RecNum { get; set; }
        public string Symbol2DNames { get; set; }
        public string Symbol3DNames { get; set; }
        public string Rating { get; set; }
    }

    /// <summary>
    /// What the symbol popup hands on when its Browse button is used.
    /// </summary>
    public class BrowseCmdData
    {
        /// <summary>
        /// Set by a caller that associates without asking: the browsed symbol is then added to the
        /// row's symbol list when true.
        /// </summary>
        public bool AssociateSymbol { get; set; }
    }

    /// <summary>
    /// One symbol of a catalog row: a drawing block, or a command symbol. A command symbol is
    /// made with a flag, or from a symbol list entry written as ("command" "flag").
    /// </summary>
    public class SymbolData
    {
        public enum SymbolType
        {
            DwgSymbol,
            TwoPoleCmdSymbol,
            ThreePoleCmdSymbol,
            PLCCmdSymbol,
            CustomCmdSymbol
        }

        public SymbolData(string nameOrCommand, string flag)
        {
            string name = nameOrCommand ?? string.Empty;
            if (flag == null && name.StartsWith("(\"", StringComparison.Ordinal))
            {
                // ("command" "flag"): the quoted parts are the command and its flag.
                string[] parts = name.Trim('(', ')', ' ').Split(new[] { '"' }, StringSplitOptions.RemoveEmptyEntries)
                                     .Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
                name = parts.Length > 0 ? parts[0] : string.Empty;
                flag = parts.Length > 1 ? parts[1] : string.Empty;
            }
            BlockName = name;
            Flag = flag;
        }

        public string BlockName { get; set; }
        public string Flag { get; private set; }
        public bool IsCommand { get { return Flag != null; } }
        public string Command { get { return IsCommand ? BlockName : null; } }
        public string ImagePath { get; set; }
        public string UserComment { get; set; }

        /// <summary>
        /// Format of the popup caption, with {0} for the block name.
        /// </summary>
        public string BlockFormat { get; set; }

        public string Caption { get { return string.Format(BlockFormat ?? "{0}", BlockName); } }

        /// <summary>
        /// A command symbol's type follows the pole count or PLC mark in its command name.
        /// </summary>
        public SymbolType Type
        {
            get
            {
                if (!IsCommand)
                    return SymbolType.DwgSymbol;
                string command = BlockName.ToUpperInvariant();
                if (command.Contains("2P"))
                    return SymbolType.TwoPoleCmdSymbol;
                if (command.Contains("3P"))
                    return SymbolType.ThreePoleCmdSymbol;
                if (command.Contains("PLC"))
                    return SymbolType.PLCCmdSymbol;
                return SymbolType.CustomCmdSymbol;
            }
        }

        /// <summary>
        /// The entry to store in a row's symbol list: the command form for a command symbol, else
        /// the path below the library (and below the row's family\manufacturer\catalog folder), a
        /// drawing without its extension.
        /// </summary>
        public string FormatSymbolName(RowInfo catalogItemInfo)
        {
            if (IsCommand)
            {
                return string.IsNullOrEmpty(Flag) ? string.Format("(\"{0}\")", BlockName) : string.Format("(\"{0}\" \"{1}\")", BlockName, Flag);
            }
            Collection<string> libPaths = LibraryPaths();
            string name = catalogItemInfo != null
                ? Util.formatSymbolName(libPaths, catalogItemInfo, BlockName)
                : (Util.stripOffLibraryPath(libPaths, BlockName) ?? Path.GetFileName(BlockName));
            return Util.IsSupportedAceFileType(name) ? name.Substring(0, name.Length - Path.GetExtension(name).Length) : name;
        }

        /// <summary>
        /// The symbol's file: the image path found for it, a rooted block name, or the first
        /// library that holds the block (as a drawing when it has no extension).
        /// </summary>
        public string GetFullFilePath()
        {
            if (!string.IsNullOrEmpty(ImagePath))
                return ImagePath;
            if (string.IsNullOrEmpty(BlockName) || Path.IsPathRooted(BlockName))
                return BlockName;
            string fileName = Path.HasExtension(BlockName) ? BlockName : BlockName + ".dwg";
            foreach (string lib in LibraryPaths())
            {
                if (File.Exists(lib + fileName))
                    return lib + fileName;
            }
            return BlockName;
        }

        private static Collection<string> LibraryPaths()
        {
            CatalogGridEnv env = CatalogGridViewModel.GetInstance(true).CatalogEnvironment;
            return env != null ? env.LibraryFullPaths : new Collection<string>();
        }
    }

    /// <summary>
    /// Search options of the product's file search; the values are its bit flags.
    /// </summary>
    public enum SearchPathOptions
    {
        Option_CatalogPath = 1,
        Option_DocSetComponent = 2,
        Option_NamedSets = 4
    }

    /// <summary>
    /// Named by the hosts' LISP interface for the product's selection sets; it holds nothing here.
    /// </summary>
    public class AceSelectionSet
    {
    }

    /// <summary>
    /// Ends the state the library keeps for the host session.
    /// </summary>
    public static class AppModule
    {
        /// <summary>
        /// Disconnects the catalog store the view model holds, if one was made.
        /// </summary>
        public static void Terminate()
        {
            CatalogGridViewModel viewModel = CatalogGridViewModel.GetInstance(false);
            if (viewModel != null && viewModel.CatalogStore != null)
            {
                viewModel.CatalogStore.disconnectDataStore();
            }
        }
    }
}

// The hosts import these namespaces of the library; they hold no public types.
namespace Autodesk.Electrical.SharedControl.Common
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.Electrical.SharedControl.TreeView
{
    internal static class NamespaceMarker { }
}
