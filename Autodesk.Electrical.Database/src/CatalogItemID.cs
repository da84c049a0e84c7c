using System;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// Identifies a catalog row by manufacturer, catalog number and assembly code (type and style
    /// narrow it further). Two IDs with the same values are equal, so favourites can be looked up.
    /// </summary>
    public class CatalogItemID
    {
        public CatalogItemID()
        {
        }

        public CatalogItemID(string manufacturer, string catalogNumber, string assemblyCode)
        {
            Manufacturer = manufacturer ?? string.Empty;
            CatalogNumber = catalogNumber ?? string.Empty;
            AssemblyCode = assemblyCode ?? string.Empty;
        }

        public string Manufacturer { get; set; } = string.Empty;
        public string CatalogNumber { get; set; } = string.Empty;
        public string AssemblyCode { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public string Style { get; set; } = string.Empty;

        /// <summary>An item needs at least a manufacturer and a catalog number.</summary>
        public bool IsValid
        {
            get { return !string.IsNullOrEmpty(Manufacturer) && !string.IsNullOrEmpty(CatalogNumber); }
        }

        public override bool Equals(object obj)
        {
            CatalogItemID other = obj as CatalogItemID;
            return other != null
                && Same(Manufacturer, other.Manufacturer)
                && Same(CatalogNumber, other.CatalogNumber)
                && Same(AssemblyCode, other.AssemblyCode)
                && Same(Type, other.Type)
                && Same(Style, other.Style);
        }

        public override int GetHashCode()
        {
            return (Manufacturer ?? string.Empty).ToUpperInvariant().GetHashCode()
                ^ (CatalogNumber ?? string.Empty).ToUpperInvariant().GetHashCode();
        }

        /// <summary>Empty and null are the same; case is ignored, as the databases ignore it.</summary>
        private static bool Same(string a, string b)
        {
            return string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }
    }
}
