namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// Names fixed by the catalog database layout. Every category table starts with the columns
    /// of CategoryColumns, in that order; the grid reads them by position.
    /// </summary>
    public static class LibraryDBConstants
    {
        public const string CATALOG_COLUMN = "CATALOG";
        public const string MANUFACTURER_COLUMN = "MANUFACTURER";
        public const string ASSEMBLYCODE_COLUMN = "ASSEMBLYCODE";
        /// <summary>The column whose values the grid offers as the assembly list choices.</summary>
        public const string CATEGORYPROPERTIES_COLUMN = "ASSEMBLYLIST";
        public const string WDBLKNAM_COLUMN = "WDBLKNAM";
        public const string SYMBOL2D_COLUMN = "SYMBOL2D";
        public const string SYMBOL3D_COLUMN = "SYMBOL3D";
        public const string RECNUM_COLUMN = "RECNUM";

        public static readonly string[] CategoryColumns =
        {
            "CATALOG", "MANUFACTURER", "DESCRIPTION", "TYPE", "STYLE", "CONTACTS", "MISCELLANEOUS2",
            "ASSEMBLYCODE", "ASSEMBLYLIST", "ASSEMBLYQUANTITY", "USER1", "USER2", "USER3",
            "TEXTVALUE", "WEBLINK", "WDBLKNAM", "SYMBOL2D", "SYMBOL3D", "RECNUM",
        };

        /// <summary>List-definition tables are named after a family with this suffix, e.g. PB_LIST.</summary>
        public const string LIST_TABLE_SUFFIX = "_LIST";
        public const string PINLIST_TABLE_PREFIX = "_PINLIST_";
        public const string TERMPROPS_TABLE_PREFIX = "_TERMPROPS_";
        /// <summary>The wire and cable category, whose conductor lists the grid edits.</summary>
        public const string CABLE_CATEGORY = "W0";
    }

    public static class DbCatalogStoreUtility
    {
        /// <summary>The table of pin lists of the item's manufacturer, e.g. _PINLIST_AB.</summary>
        public static string getPinListCategoryName(CatalogItemID item)
        {
            return LibraryDBConstants.PINLIST_TABLE_PREFIX + TableNamePart(item);
        }

        /// <summary>The table of terminal properties of the item's manufacturer, e.g. _TERMPROPS_AB.</summary>
        public static string getTermPropsCategoryName(CatalogItemID item)
        {
            return LibraryDBConstants.TERMPROPS_TABLE_PREFIX + TableNamePart(item);
        }

        private static string TableNamePart(CatalogItemID item)
        {
            return (item == null || item.Manufacturer == null ? string.Empty : item.Manufacturer.Trim().ToUpperInvariant()).Replace(' ', '_');
        }
    }

    /// <summary>
    /// One level of a multi-level terminal; WirePerConnection is -1 when not set.
    /// </summary>
    public class TerminalLevel
    {
        public TerminalLevel(string description, string pinLeft, string pinRight, int wirePerConnection)
        {
            Description = description;
            PinLeft = pinLeft;
            PinRight = pinRight;
            WirePerConnection = wirePerConnection;
        }

        public string Description { get; set; }
        public string PinLeft { get; set; }
        public string PinRight { get; set; }
        public int WirePerConnection { get; set; }
    }
}
