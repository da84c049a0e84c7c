namespace Autodesk.Mechatronics.CommonCtrls.Resources {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class StringResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Autodesk.Mechatronics.CommonCtrls.Resources.StringResource", typeof(StringResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tag.
        /// </summary>
        public static string TagColumn {
            get {
                return ResourceManager.GetString("TagColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manufacturer.
        /// </summary>
        public static string ManufacturerColumn {
            get {
                return ResourceManager.GetString("ManufacturerColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Catalog.
        /// </summary>
        public static string CatalogNoColumn {
            get {
                return ResourceManager.GetString("CatalogNoColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description 1.
        /// </summary>
        public static string Description1Column {
            get {
                return ResourceManager.GetString("Description1Column", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Terminal Strip.
        /// </summary>
        public static string TerminalStripColumn {
            get {
                return ResourceManager.GetString("TerminalStripColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Item.
        /// </summary>
        public static string ItemNoColumn {
            get {
                return ResourceManager.GetString("ItemNoColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assembly.
        /// </summary>
        public static string AssemblyCodeColumn {
            get {
                return ResourceManager.GetString("AssemblyCodeColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category.
        /// </summary>
        public static string CategoryColumn {
            get {
                return ResourceManager.GetString("CategoryColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rating 1.
        /// </summary>
        public static string Rating1Column {
            get {
                return ResourceManager.GetString("Rating1Column", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rating 2.
        /// </summary>
        public static string Rating2Column {
            get {
                return ResourceManager.GetString("Rating2Column", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Terminal.
        /// </summary>
        public static string TerminalNoColumn {
            get {
                return ResourceManager.GetString("TerminalNoColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description 2.
        /// </summary>
        public static string Description2Column {
            get {
                return ResourceManager.GetString("Description2Column", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description 3.
        /// </summary>
        public static string Description3Column {
            get {
                return ResourceManager.GetString("Description3Column", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installation.
        /// </summary>
        public static string InstallationColumn {
            get {
                return ResourceManager.GetString("InstallationColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Location.
        /// </summary>
        public static string LocationColumn {
            get {
                return ResourceManager.GetString("LocationColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wire Number.
        /// </summary>
        public static string WireNoColumn {
            get {
                return ResourceManager.GetString("WireNoColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wire ID.
        /// </summary>
        public static string WireIdColumn {
            get {
                return ResourceManager.GetString("WireIdColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to From Installation.
        /// </summary>
        public static string FromInstallationColumn {
            get {
                return ResourceManager.GetString("FromInstallationColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to From Location.
        /// </summary>
        public static string FromLocationColumn {
            get {
                return ResourceManager.GetString("FromLocationColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to From Component.
        /// </summary>
        public static string FromComponentColumn {
            get {
                return ResourceManager.GetString("FromComponentColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to From Pin.
        /// </summary>
        public static string FromPinColumn {
            get {
                return ResourceManager.GetString("FromPinColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To Installation.
        /// </summary>
        public static string ToInstallationColumn {
            get {
                return ResourceManager.GetString("ToInstallationColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To Location.
        /// </summary>
        public static string ToLocationColumn {
            get {
                return ResourceManager.GetString("ToLocationColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To Component.
        /// </summary>
        public static string ToComponentColumn {
            get {
                return ResourceManager.GetString("ToComponentColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to To Pin.
        /// </summary>
        public static string ToPinColumn {
            get {
                return ResourceManager.GetString("ToPinColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cable Installation.
        /// </summary>
        public static string CableInstallationColumn {
            get {
                return ResourceManager.GetString("CableInstallationColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cable Location.
        /// </summary>
        public static string CableLocationColumn {
            get {
                return ResourceManager.GetString("CableLocationColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wire Type.
        /// </summary>
        public static string TypeColumn {
            get {
                return ResourceManager.GetString("TypeColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color.
        /// </summary>
        public static string ColorColumn {
            get {
                return ResourceManager.GetString("ColorColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gauge.
        /// </summary>
        public static string GaugeColumn {
            get {
                return ResourceManager.GetString("GaugeColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cable.
        /// </summary>
        public static string CableColumn {
            get {
                return ResourceManager.GetString("CableColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Length.
        /// </summary>
        public static string LengthColumn {
            get {
                return ResourceManager.GetString("LengthColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}{1}: {2}....
        /// </summary>
        public static string ComponentTTFormat {
            get {
                return ResourceManager.GetString("ComponentTTFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0}: {1}.
        /// </summary>
        public static string ModifiedComponentTT_HeaderFormat {
            get {
                return ResourceManager.GetString("ModifiedComponentTT_HeaderFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} (electrical): {1}.
        /// </summary>
        public static string ModifiedComponentTT_DiffAceFormat {
            get {
                return ResourceManager.GetString("ModifiedComponentTT_DiffAceFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} (mechanical): {1}.
        /// </summary>
        public static string ModifiedComponentTT_DiffInvFormat {
            get {
                return ResourceManager.GetString("ModifiedComponentTT_DiffInvFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to More differences are listed in Component Details..
        /// </summary>
        public static string ModifiedComponentTT_More {
            get {
                return ResourceManager.GetString("ModifiedComponentTT_More", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rating 1: .
        /// </summary>
        public static string CompRating1 {
            get {
                return ResourceManager.GetString("CompRating1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Rating 2: .
        /// </summary>
        public static string CompRating2 {
            get {
                return ResourceManager.GetString("CompRating2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Component tag.
        /// </summary>
        public static string GenericComponentTag {
            get {
                return ResourceManager.GetString("GenericComponentTag", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Terminal strip and number.
        /// </summary>
        public static string TerminalTagStrip {
            get {
                return ResourceManager.GetString("TerminalTagStrip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to no terminal strip.
        /// </summary>
        public static string BlankTagStripTermDesc {
            get {
                return ResourceManager.GetString("BlankTagStripTermDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pin {0}.
        /// </summary>
        public static string PinNodeLabel {
            get {
                return ResourceManager.GetString("PinNodeLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pin: {0}.
        /// </summary>
        public static string PinNumberTTFormat {
            get {
                return ResourceManager.GetString("PinNumberTTFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Terminal: {0}....
        /// </summary>
        public static string TerminalLevelTTFormat {
            get {
                return ResourceManager.GetString("TerminalLevelTTFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Linked.
        /// </summary>
        public static string LinkedComps {
            get {
                return ResourceManager.GetString("LinkedComps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Linked with differences.
        /// </summary>
        public static string LinkedWithDiffComps {
            get {
                return ResourceManager.GetString("LinkedWithDiffComps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last synchronized:.
        /// </summary>
        public static string StatusMsgTimeStampPrefix {
            get {
                return ResourceManager.GetString("StatusMsgTimeStampPrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The link file cannot be read..
        /// </summary>
        public static string StatusMsgLinkFileError {
            get {
                return ResourceManager.GetString("StatusMsgLinkFileError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading data....
        /// </summary>
        public static string StatusMsgLoadingData {
            get {
                return ResourceManager.GetString("StatusMsgLoadingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Synchronizing....
        /// </summary>
        public static string StatusMsgSyncingData {
            get {
                return ResourceManager.GetString("StatusMsgSyncingData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Excel 97-2003 Workbook (*.xls)|*.xls|CSV (Comma delimited) (*.csv)|*.csv.
        /// </summary>
        public static string XlsCsvFilterString {
            get {
                return ResourceManager.GetString("XlsCsvFilterString", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file cannot be created.
        /// </summary>
        public static string FileCannotCreate {
            get {
                return ResourceManager.GetString("FileCannotCreate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to This file format is not supported..
        /// </summary>
        public static string FileFormatNotSupported {
            get {
                return ResourceManager.GetString("FileFormatNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to State.
        /// </summary>
        public static string compStateCol {
            get {
                return ResourceManager.GetString("compStateCol", resourceCulture);
            }
        }
    }
}
