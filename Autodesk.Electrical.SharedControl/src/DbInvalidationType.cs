using Microsoft.Data.SqlClient;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Enum representing the different invalidation types.
    /// Catalog DB (i.e. installed DB) or the Footprint DB can be
    /// invalidated.
    /// </summary>
    public enum DbInvalidationType
    {
        /// <summary>
        /// First member, so a default-initialized value reads as Unknown rather than claiming
        /// either database is invalid.
        /// </summary>
        Unknown,
        CatalogDbInvalid,
        FootprintDbInvalid,
    }
}
