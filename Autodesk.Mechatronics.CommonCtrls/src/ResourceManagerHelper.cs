/*
 * Finds a string resource's key from its text, the reverse of a normal lookup.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Resources;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal static class ResourceManagerHelper
    {
        /// <summary>
        /// The key of the string resource whose text in the culture is value, or null.
        /// </summary>
        public static string GetResourceName(ResourceManager resourceManager, string value, CultureInfo culture, bool ignoreCase)
        {
            // The two true arguments load the set if it is not loaded yet and let it fall back to
            // parent cultures.
            ResourceSet resourceSet = resourceManager.GetResourceSet(culture, true, true);
            if (resourceSet == null)
            {
                return null;
            }

            // Entries are scanned in set order, and the first match wins.
            foreach (DictionaryEntry entry in resourceSet)
            {
                if (string.Equals(entry.Value as string, value, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
                {
                    return entry.Key as string;
                }
            }
            return null;
        }
    }
}
