namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// Where the catalog and footprint databases live. The callers spell each mode several ways;
    /// the spellings are equal values.
    /// </summary>
    public enum DbStoreMode
    {
        /// <summary>Database files (.mdb) opened through the Access engine.</summary>
        Access = 0,
        ACCESS = Access,
        AccessDatabase = Access,
        MDB = Access,

        /// <summary>Databases on a SQL Server; the connection context is a connection string.</summary>
        SQLServer = 1,
        SqlServer = SQLServer,
        kSqlDB = SQLServer,
        /// <summary>Named by the server-instance browser, which only exists for SQL Server.</summary>
        CatalogStore = SQLServer,
    }

    /// <summary>
    /// Which database an error or a validation is about. The catalog spellings are equal values,
    /// and so are the footprint spellings.
    /// </summary>
    public enum AceDbType
    {
        Catalog = 0,
        CATALOG = Catalog,
        CatalogDatabase = Catalog,
        Product = Catalog,
        AceDbCatalog = Catalog,
        CatalogBrowser = Catalog,

        Footprint = 1,
        FootPrint = Footprint,
        FOOTPRINT = Footprint,
        FootprintDatabase = Footprint,

        /// <summary>The SQL Server itself, before any database is chosen.</summary>
        SQLServer = 2,
    }

    /// <summary>
    /// Columns with their own editor or checks in the catalog grid. ICatalogStore.getExtendedAttributeIndex
    /// gives the position of each in the current category, or -1.
    /// </summary>
    public enum ExtendedEditAttrib
    {
        ASSEMBLY_LEVELS,
        AttribColCoilPin1,
        AttribColCoilPin2,
        AttribColPinSeq1,
        AttribColPinSeq2,
        CondSize,
        EditHalf,
        EditInternalJumpers,
        EditMaxAtAmbient,
        EditMaxFuseOverLoad,
        EditStandard,
        FUNCTIONTAG,
        FUNCTIONTARGET,
        Internal_Jumpers,
        Internal_JumpersExpanded,
        PEERCOILPINS,
        PINNAMES,
        PinList_Input,
        PinList_Output,
        SectionList_Input,
        SectionList_Output,
        SIDEA,
        SIDEB,
        TERMINAL,
        Width,
    }
}
