namespace Autodesk.Electrical.SharedControl.Resources {
    using System.Globalization;
    
    
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class StringResource {

        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal StringResource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Autodesk.Electrical.AceCatalogBrowserCommonCtrl.Resources.StringResource", typeof(StringResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Browse.
        /// </summary>
        internal static string editBrowseDialogTitle {
            get {
                return ResourceManager.GetString("editBrowseDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drawing Template Files (*.dwt) | *.dwt.
        /// </summary>
        internal static string editBrowseDwgDialogFilter {
            get {
                return ResourceManager.GetString("editBrowseDwgDialogFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Convertible.
        /// </summary>
        internal static string editPinTypeConvertible {
            get {
                return ResourceManager.GetString("editPinTypeConvertible", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Form C.
        /// </summary>
        internal static string editPinTypeFormC {
            get {
                return ResourceManager.GetString("editPinTypeFormC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NC.
        /// </summary>
        internal static string editPinTypeNC {
            get {
                return ResourceManager.GetString("editPinTypeNC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NO.
        /// </summary>
        internal static string editPinTypeNO {
            get {
                return ResourceManager.GetString("editPinTypeNO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stacked T.
        /// </summary>
        internal static string editPinTypeStackedT {
            get {
                return ResourceManager.GetString("editPinTypeStackedT", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Undefined.
        /// </summary>
        internal static string editPinTypeUndefined {
            get {
                return ResourceManager.GetString("editPinTypeUndefined", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Coil Connections.
        /// </summary>
        internal static string editTitleCoilPins {
            get {
                return ResourceManager.GetString("editTitleCoilPins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conductor List.
        /// </summary>
        internal static string editTitleConductorList {
            get {
                return ResourceManager.GetString("editTitleConductorList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peer Coil Connections.
        /// </summary>
        internal static string editTitlePeerCoilPins {
            get {
                return ResourceManager.GetString("editTitlePeerCoilPins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Peer Connections.
        /// </summary>
        internal static string editTitlePeerPinlist {
            get {
                return ResourceManager.GetString("editTitlePeerPinlist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connections.
        /// </summary>
        internal static string editTitlePinlist {
            get {
                return ResourceManager.GetString("editTitlePinlist", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Symbol 2D.
        /// </summary>
        internal static string editTitleSymbol2D {
            get {
                return ResourceManager.GetString("editTitleSymbol2D", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Symbol 3D.
        /// </summary>
        internal static string editTitleSymbol3D {
            get {
                return ResourceManager.GetString("editTitleSymbol3D", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Terminals.
        /// </summary>
        internal static string editTitleTerminals {
            get {
                return ResourceManager.GetString("editTitleTerminals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The pin list was left empty.
        /// </summary>
        internal static string errHeaderEmptyPinList {
            get {
                return ResourceManager.GetString("errHeaderEmptyPinList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Coil Pins.
        /// </summary>
        internal static string errHeaderInvalidCoilPins {
            get {
                return ResourceManager.GetString("errHeaderInvalidCoilPins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please enter at least one item in the pin list.
        /// </summary>
        internal static string errMsgEmptyPinList {
            get {
                return ResourceManager.GetString("errMsgEmptyPinList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please ensure that the following are true:
        ///  1. At least one pin must be a coil start or coil end, or none of the pins are a coil start or coil end. (Pin to which peer coil pins are attached has been considered in this validation)
        ///  2. The pin name attached in coil pin 1 and coil pin 2 must be unique.
        ///  3. All the pin name attached to the coil pins needs to refer to the same PLC name.
        ///  4. Pin name attached to Wire Point Coil 1 and Wire Point Coil 2 must be unique in case of isWPC Symbol..
        /// </summary>
        internal static string errMsgInvalidCoilPins {
            get {
                return ResourceManager.GetString("errMsgInvalidCoilPins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Count.
        /// </summary>
        internal static string globalSearchCategoryColCount {
            get {
                return ResourceManager.GetString("globalSearchCategoryColCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Category.
        /// </summary>
        internal static string globalSearchCategoryColTableName {
            get {
                return ResourceManager.GetString("globalSearchCategoryColTableName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the icon that corresponds to the current catalog item..
        /// </summary>
        internal static string iconMenuBtn {
            get {
                return ResourceManager.GetString("iconMenuBtn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gets the icon that corresponds to the current catalog item. This catalog item does not have an associated symbol..
        /// </summary>
        internal static string iconMenuBtnNoSymbol {
            get {
                return ResourceManager.GetString("iconMenuBtnNoSymbol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Level.
        /// </summary>
        internal static string JumperLevel {
            get {
                return ResourceManager.GetString("JumperLevel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filter Entries by Block Name.
        /// </summary>
        internal static string lookupFilterByBlkName {
            get {
                return ResourceManager.GetString("lookupFilterByBlkName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Freeze this column.
        /// </summary>
        internal static string menuItemFreezeColumn {
            get {
                return ResourceManager.GetString("menuItemFreezeColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to More.
        /// </summary>
        internal static string menuItemMore {
            get {
                return ResourceManager.GetString("menuItemMore", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Restore Default Columns.
        /// </summary>
        internal static string menuItemRestoreDefaults {
            get {
                return ResourceManager.GetString("menuItemRestoreDefaults", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unfreeze this column.
        /// </summary>
        internal static string menuItemUnfreezeColumn {
            get {
                return ResourceManager.GetString("menuItemUnfreezeColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Assembly.
        /// </summary>
        internal static string sswAssembly {
            get {
                return ResourceManager.GetString("sswAssembly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Block Name.
        /// </summary>
        internal static string sswBlockName {
            get {
                return ResourceManager.GetString("sswBlockName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Part.
        /// </summary>
        internal static string sswPart {
            get {
                return ResourceManager.GetString("sswPart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 2-Pole.
        /// </summary>
        internal static string symbol2Pole {
            get {
                return ResourceManager.GetString("symbol2Pole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3-Pole.
        /// </summary>
        internal static string symbol3Pole {
            get {
                return ResourceManager.GetString("symbol3Pole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        internal static string symbolCustom {
            get {
                return ResourceManager.GetString("symbolCustom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PLC.
        /// </summary>
        internal static string symbolPLC {
            get {
                return ResourceManager.GetString("symbolPLC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configure Database Connection.
        /// </summary>
        internal static string titleConfigureDatabase {
            get {
                return ResourceManager.GetString("titleConfigureDatabase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connect.
        /// </summary>
        internal static string txtBtnConnect {
            get {
                return ResourceManager.GetString("txtBtnConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disconnect.
        /// </summary>
        internal static string txtBtnDisconnect {
            get {
                return ResourceManager.GetString("txtBtnDisconnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection Status - Connected.
        /// </summary>
        internal static string txtStatusConnected {
            get {
                return ResourceManager.GetString("txtStatusConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection Status - Connecting...
        /// </summary>
        internal static string txtStatusConnecting {
            get {
                return ResourceManager.GetString("txtStatusConnecting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection Status - Disconnected.
        /// </summary>
        internal static string txtStatusDisconnected {
            get {
                return ResourceManager.GetString("txtStatusDisconnected", resourceCulture);
            }
        }
    }
}
