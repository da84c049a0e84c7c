/*
 * Static helpers used across the shared catalog controls: attribute-name localization, assembly
 * resolution, WPF visual-tree and window-placement helpers, library-path handling for symbol
 * names, and machine-bound string protection. The static constructor creates the empty attribute
 * map and installs the assembly-resolve hook, but the map is filled only when Initialize runs;
 * until then both name lookups return their input unchanged. formatSymbolName builds on
 * stripOffLibraryPath and GetDwgLibFolderStructure to turn a full file path into a
 * catalog-relative symbol name. Encrypt and Decrypt share the entropy from GetEntropyHash, so a
 * value can only be read back with the same entropy on the same machine.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using Autodesk.Electrical.SharedControl.Resources;
using Forms = System.Windows.Forms;
using win = System.Windows;

namespace Autodesk.Electrical.SharedControl
{
    public static class Util
    {
        /// <summary>
        /// Text from which GetEntropyHash builds the protection entropy. Changing it makes every
        /// value stored by Encrypt undecryptable: Decrypt would then fail and return an empty
        /// string.
        /// </summary>
        private static string _hashKeyGUID = "EABB8EA9-ED59-4C8B-B8E2-EA71AFBE193D";

        /// <summary>
        /// Maps upper-case database attribute names (keys) to localized display strings (values)
        /// from the shared string resources. It is empty until Initialize runs.
        /// </summary>
        public static Dictionary<string, string> mAttrLocalNames;

        /// <summary>
        /// Runs once before the first use of Util. The resolve handler is attached to the whole
        /// AppDomain, so it serves every failed assembly load from then on, not only loads made by
        /// this class. The capacity of 50 is only an initial size; the map grows to hold all 60
        /// entries added by populateAttrLocalNames.
        /// </summary>
        static Util()
        {
            mAttrLocalNames = new Dictionary<string, string>(50);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(AssemblyResolveEventHandler);
        }

        public static void Initialize()
        {
            // Safe to call repeatedly: populateAttrLocalNames returns early once the map has
            // entries. Without that guard, Dictionary.Add would throw on the first duplicate key.
            populateAttrLocalNames();
        }

        /// <summary>
        /// Global-to-local lookup by dictionary key. Names that are not mapped, and every name
        /// before Initialize runs, come back unchanged. A null name throws ArgumentNullException
        /// from TryGetValue.
        /// </summary>
        public static string getAttrLocalName(string globalName)
        {
            if(mAttrLocalNames.TryGetValue(globalName, out var localName))
            {
                return localName;
            }
            return globalName;
        }

        public static string getAttrGlobalName(string localName)
        {
            // Reverse lookup by linear scan over the values. When nothing matches, FirstOrDefault
            // yields a default pair whose Key is null, so the IsNullOrEmpty check falls back to
            // returning the input. If two keys shared a localized value, the first one in
            // enumeration order would win.
            var globalName = mAttrLocalNames.FirstOrDefault(x => x.Value == localName).Key;
            if(string.IsNullOrEmpty(globalName))
            {
                globalName = localName;
            }
            return globalName;
        }

        private static Assembly AssemblyResolveEventHandler(object? sender, ResolveEventArgs args)
        {
            // The trailing comma matches only the simple name followed by the rest of the display
            // name. A request for this control's assembly is answered with the assembly containing
            // Util. A request for "AceCatalogBrowserCommonCtrl.resources," does not match here,
            // because a dot follows the name instead of the comma, so it falls through to the list
            // below.
            if (args.Name.Contains("AceCatalogBrowserCommonCtrl,"))
            {
                return typeof(Util).Assembly;
            }

            // Search for the assembly in reference assembly list and resolve by iteratively loading
            // the assembly which is not already loaded
            List<string> referenceAssemblies = new List<string>();
            referenceAssemblies.Add("AdUiPalettes");
            referenceAssemblies.Add("AceCatalogBrowserCommonCtrl.resources");
            string? refAssemblyName = null;
            foreach (string refAssembly in referenceAssemblies)
            {
                if (args.Name.Contains(refAssembly + ","))
                {
                    refAssemblyName = refAssembly;
                    break;
                }
            }

            if (refAssemblyName != null)
            {
                try
                {
                    // An assembly that is already loaded is reused, matched by simple name and
                    // ignoring case, before an explicit load is attempted. This avoids loading a
                    // second copy.
                    foreach (Assembly loadedAssem in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        if (string.Compare(loadedAssem.GetName().Name, refAssemblyName, StringComparison.OrdinalIgnoreCase) == 0)
                            return loadedAssem;
                    }

                    // The load is by simple name only. Any exception is swallowed, and returning
                    // null tells the runtime this handler could not resolve the request.
                    return Assembly.Load(refAssemblyName);
                }
                catch (Exception)
                {
                    // Unable to load the reference assembly itself.
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first, pre-order search that does not test obj itself. It returns the first match
        /// along the first branch that contains one, which is not necessarily the shallowest match.
        /// For example, if the first child holds a match two levels down and the second child is a
        /// match itself, the deeper one inside the first child is returned.
        /// </summary>
        public static childItem? FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            if (obj == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null)
                {
                    if (child is childItem item)
                    {
                        return item;
                    }
                    else
                    {
                        childItem? childOfChild = FindVisualChild<childItem>(child);
                        if (childOfChild != null)
                        {
                            return childOfChild;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Walks upward from the parent of obj (obj itself is never returned) until a parent of the
        /// requested type is found, or GetParent returns null at the root of the tree.
        /// </summary>
        public static parentItem? FindVisualParent<parentItem>(DependencyObject obj) where parentItem : DependencyObject
        {
            if (obj == null)
            {
                return null;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(obj);
            if (parent == null)
            {
                return null;
            }

            if (parent is parentItem item)
            {
                return item;
            }

            parentItem? parentOfParent = FindVisualParent<parentItem>(parent);
            if (parentOfParent != null)
            {
                return parentOfParent;
            }

            return null;
        }

        /// <summary>
        /// Keeps an already-shown window inside the working area of the monitor it is on; the
        /// working area excludes taskbars. If the window has no presentation source yet, for
        /// example before it is shown, nothing changes.
        /// </summary>
        public static void CalculateWindowInScreenPosition(Window wnd)
        {
            HwndSource? hs = (HwndSource?)PresentationSource.FromVisual(wnd);
            if (hs != null)
            {
                Forms.Screen? screen = Forms.Screen.FromHandle(hs.Handle);
                CompositionTarget? ct = hs.CompositionTarget;
                if ((screen != null) && (ct != null))
                {
                    // Left
                    win.Point topLeft = ct.TransformFromDevice.Transform(new win.Point(screen.WorkingArea.Left, screen.WorkingArea.Top));
                    // Right, Bottom
                    win.Point bottomRight = ct.TransformFromDevice.Transform(new win.Point(screen.WorkingArea.Right, screen.WorkingArea.Bottom));
                    // The working-area corners arrive in device pixels and are converted through
                    // TransformFromDevice into the same device-independent units as Left, Top and
                    // ActualWidth. An overflowing window is flipped to the other side of its
                    // anchor point rather than pushed back inside. Example: Left 1800, width 300,
                    // right bound 1920 gives 2100 > 1920, so Left becomes 1500.
                    if (wnd.Left + wnd.ActualWidth > bottomRight.X)
                    {
                        wnd.Left -= wnd.ActualWidth;
                    }

                    // Clamping runs after the flip, so a window that lands beyond the left edge,
                    // or one wider than the working area, ends up aligned to the left edge. The
                    // vertical checks below follow the same flip-then-clamp order.
                    if (wnd.Left < topLeft.X)
                    {
                        wnd.Left = topLeft.X;
                    }

                    if (wnd.Top + wnd.ActualHeight > bottomRight.Y)
                    {
                        wnd.Top -= wnd.ActualHeight;
                    }

                    if (wnd.Top < topLeft.Y)
                    {
                        wnd.Top = topLeft.Y;
                    }
                }
            }
        }

        // Returns a point in desktop device pixel units
        public static win.Point? PointToDesktop(Visual? visual, win.Point point)
        {
            if (visual != null)
            {
                win.PresentationSource? source = PresentationSource.FromVisual(visual);
                if (source != null)
                {
                    CompositionTarget? ct = source.CompositionTarget;
                    if (ct != null)
                    {
                        // PointToScreen yields device pixels; TransformFromDevice then converts
                        // them to device-independent units. Null is returned when the visual is
                        // null, has no presentation source, or has no composition target.
                        win.Point screenPos = visual.PointToScreen(point);
                        return ct.TransformFromDevice.Transform(screenPos);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates a new collection of the same runtime type as the source, looked up by full type
        /// name in the source type's assembly, which requires a public parameterless constructor.
        /// Each element is then added as its own Clone(), so items are not shared between the two
        /// collections. A null source returns null.
        /// </summary>
        public static ICollection<T> DeepCopy<T>(ICollection<T> sourceCollection) where T : ICloneable
        {
            if (sourceCollection == null)
            {
                return null;
            }

            Type typeSource = sourceCollection.GetType();
            ICollection<T> collectionTarget = typeSource.Assembly.CreateInstance(typeSource.FullName) as ICollection<T>;
            if (sourceCollection != null)
            {
                foreach (T item in sourceCollection)
                {
                    collectionTarget.Add((T)item.Clone());
                }
            }

            return collectionTarget;
        }

        /// <summary>
        /// Returns -1 for a null collection so callers can tell it apart from an empty one, which
        /// returns 0. Columns that are Hidden or Collapsed are both left out of the count.
        /// </summary>
        public static int GetVisibleColumnCount(ICollection<ColumnSetting> columns)
        {
            if (columns == null)
            {
                return -1;
            }


            int count = 0;
            foreach (var column in columns)
            {
                if (column.Visibility == Visibility.Visible)
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Check whether the file path is the supported Inventor file types
        /// </summary>
        /// <param name="filePath">A string estract for file name and path to check on</param>
        /// <param name="bIsPartFile">a flag to indicated whether the checked file is a part or not</param>
        /// <returns>True if the file is one of the Inventor file types; otherwise, return false</returns>
        public static bool IsSupportedInventorFileType(string filePath, ref bool bIsPartFile)
        {
            // The flag is reset first, so it is false on every path that does not find ".IPT".
            bIsPartFile = false;
            // GetExtension includes the dot and compares here ignore case. Example: "C:\x\a.ipt"
            // returns true with the flag set; "a.IAM" returns true with the flag false; a name
            // without an extension returns false.
            string ext = Path.GetExtension(filePath);
            if (!string.IsNullOrEmpty(ext))
            {
                if (string.Compare(ext, ".IPT", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    bIsPartFile = true;
                }
                if ((string.Compare(ext, ".IPT", StringComparison.OrdinalIgnoreCase) == 0) || (string.Compare(ext, ".IAM", StringComparison.OrdinalIgnoreCase) == 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check whether the file path is the supported DWG file types
        /// </summary>
        /// <param name="filePath">A string estract for file name and path to check on</param>
        /// <returns>True if the file is DWG file type; otherwise, return false</returns>
        public static bool IsSupportedAceFileType(string filePath)
        {
            // Only the ".DWG" extension, in any letter case, is accepted.
            string ext = Path.GetExtension(filePath);
            if (!string.IsNullOrEmpty(ext))
            {
                if (string.Compare(ext, ".DWG", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Generate a proper folder structure based on device data <paramref name="rowData"/> for assigning the DWG symbol file
        /// for the device ( Family + Manufacturer + Catalog)
        /// </summary>
        /// <param name="rowData">device data</param>
        /// <returns>proper folder structure</returns>
        public static string GetDwgLibFolderStructure(RowInfo rowData)
        {
            // Builds a relative folder of the form family, manufacturer and catalog number, each
            // followed by the platform separator; for example "PB", "MF" and "800T" give
            // "PB\MF\800T\" on Windows. Null members concatenate as empty text, leaving only their
            // separators. formatSymbolName strips this prefix from symbol paths.
            return string.Empty + rowData.FamilyName + Path.DirectorySeparatorChar + rowData.Mfg + Path.DirectorySeparatorChar +
                    rowData.CatalogNum + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// When removing a data view with category name, select another data view category
        /// </summary>
        /// <param name="catName">Name of the category to remove</param>
        /// <param name="categories">The current category list which is a view of the current data stroe for viewing</param>
        /// <returns></returns>
        public static string selectAdjacentCategory(string catName, List<string> categories)
        {
            // This mutates the caller's list. It is sorted in place and stays sorted; only the
            // temporary addition is undone afterward.
            bool foundInList = categories.Contains(catName);
            if (!foundInList)
            {
                //add it temporarily
                categories.Add(catName);
            }

            categories.Sort();

            int index = categories.IndexOf(catName);
            // Prefers the category just before the removed one in sorted order, otherwise the one
            // after it. Example: with A, B, C, removing B gives A and removing A gives B. A list
            // holding only the removed name gives null.
            string cat = index > 0 ? categories[index - 1] : (index == 0 && categories.Count == 1 ? null : categories[index + 1]);

            if (!foundInList)
            {
                categories.Remove(catName);
            }

            return cat;
        }

        public static bool pathIsInLibrary(CatalogGridEnv env, string filePath)
        {
            foreach (var libFullPath in env.LibraryFullPaths)
            {
                // Prefix test that ignores case: IndexOf returning 0 means the path starts with
                // the library path. An empty library entry matches every path, since IndexOf
                // returns 0 for an empty search string.
                if (filePath.IndexOf(libFullPath, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The first library in enumeration order that prefixes the path wins. The remainder after
        /// that prefix is returned, or null when no library matches. Example: library "C:\Lib\" and
        /// path "C:\Lib\PB\MF\800T\s.dwg" give "PB\MF\800T\s.dwg".
        /// </summary>
        public static string stripOffLibraryPath(ICollection<string> libFullPaths, string filePath)
        {
            foreach (var libPath in libFullPaths)
            {
                if (filePath.IndexOf(libPath, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return filePath.Substring(libPath.Length);
                }
            }
            return null;
        }

        public static string formatSymbolName(ICollection<string> libFullPaths, RowInfo catalogItemInfo, string filePath)
        {
            var symbolName = stripOffLibraryPath(libFullPaths, filePath);
            // Null (outside every library) and empty (the path equals a library path) both fall
            // back to the bare file name.
            if (String.IsNullOrEmpty(symbolName))
            {
                symbolName = Path.GetFileName(filePath);// full path not within library
            }
            else
            {
                string familyManufCatalogPath = Util.GetDwgLibFolderStructure(catalogItemInfo);
                // Continuing the example above, the device's own family, manufacturer and catalog
                // folder is removed, leaving "s.dwg". A file in another library subfolder keeps
                // its relative path, such as "Other\s.dwg".
                if (symbolName.IndexOf(familyManufCatalogPath, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    symbolName = symbolName.Substring(familyManufCatalogPath.Length);
                }
            }
            return symbolName;
        }

        /// <summary>
        /// Adds 60 fixed attribute names with their resource strings. The resource values are read
        /// at call time, so they reflect the culture in effect when Initialize first runs.
        /// </summary>
        private static void populateAttrLocalNames()
        {
            if (mAttrLocalNames.Count > 0)
                return;
            mAttrLocalNames.Add("CATALOG", SharedStringResource.dbAttrCatalog);
            mAttrLocalNames.Add("MANUFACTURER", SharedStringResource.dbAttrManufacturer);
            mAttrLocalNames.Add("DESCRIPTION", SharedStringResource.dbAttrDescription);
            mAttrLocalNames.Add("STYLE", SharedStringResource.dbAttrStyle);
            mAttrLocalNames.Add("TYPE", SharedStringResource.dbAttrType);
            mAttrLocalNames.Add("CONTACTS", SharedStringResource.dbAttrContacts);
            mAttrLocalNames.Add("MISCELLANEOUS2", SharedStringResource.dbAttrMiscellaneous2);
            mAttrLocalNames.Add("ASSEMBLYCODE", SharedStringResource.dbAttrAssemblyCode);
            mAttrLocalNames.Add("ASSEMBLYLIST", SharedStringResource.dbAttrAssemblyList);
            mAttrLocalNames.Add("ASSEMBLYQUANTITY", SharedStringResource.dbAttrAssemblyQuantity);
            mAttrLocalNames.Add("USER1", SharedStringResource.dbAttrUser1);
            mAttrLocalNames.Add("USER2", SharedStringResource.dbAttrUser2);
            mAttrLocalNames.Add("USER3", SharedStringResource.dbAttrUser3);
            mAttrLocalNames.Add("TEXTVALUE", SharedStringResource.dbAttrTextValue);
            mAttrLocalNames.Add("WEBLINK", SharedStringResource.dbAttrWebLink);
            mAttrLocalNames.Add("WDBLKNAM", SharedStringResource.dbAttrWdblknam);
            mAttrLocalNames.Add("SYMBOL2D", SharedStringResource.dbAttrSymbol2d);
            mAttrLocalNames.Add("SYMBOL3D", SharedStringResource.dbAttrSymbol3d);
            mAttrLocalNames.Add("RECNUM", SharedStringResource.dbAttrRecNum);
            mAttrLocalNames.Add("RATING", SharedStringResource.dbAttrRating);
            mAttrLocalNames.Add("MISCELLANEOUS1", SharedStringResource.dbAttrMiscellaneous1);
            mAttrLocalNames.Add("PINS", SharedStringResource.dbAttrPins);
            mAttrLocalNames.Add("POWER", SharedStringResource.dbAttrPower);
            mAttrLocalNames.Add("VOLTAGE", SharedStringResource.dbAttrVoltage);
            mAttrLocalNames.Add("COIL", SharedStringResource.dbAttrCoil);
            mAttrLocalNames.Add("DIMENSION", SharedStringResource.dbAttrDimension);
            mAttrLocalNames.Add("HP", SharedStringResource.dbAttrHP);
            mAttrLocalNames.Add("ENCLOSURE", SharedStringResource.dbAttrEnclosure);
            mAttrLocalNames.Add("KW_HP", SharedStringResource.dbAttrKwHp);
            mAttrLocalNames.Add("OPTIONS", SharedStringResource.dbAttrOptions);
            mAttrLocalNames.Add("RANGE", SharedStringResource.dbAttrRange);
            mAttrLocalNames.Add("COLOR_AND_", SharedStringResource.dbAttrColorAnd);
            mAttrLocalNames.Add("ACTION_AND", SharedStringResource.dbAttrActionAnd);
            mAttrLocalNames.Add("THREAD", SharedStringResource.dbAttrThread);
            mAttrLocalNames.Add("FORCE", SharedStringResource.dbAttrForce);
            mAttrLocalNames.Add("PRESSURE", SharedStringResource.dbAttrPressure);
            mAttrLocalNames.Add("FLOW", SharedStringResource.dbAttrFlow);
            mAttrLocalNames.Add("NOISE LEVEL", SharedStringResource.dbAttrNoiseLevel);
            mAttrLocalNames.Add("VACUUM FLOW", SharedStringResource.dbAttrVacuumFlow);
            mAttrLocalNames.Add("VOLUME", SharedStringResource.dbAttrVolume);
            mAttrLocalNames.Add("SERIES", SharedStringResource.dbAttrSeries);
            mAttrLocalNames.Add("GAUGE", SharedStringResource.dbAttrGauge);
            mAttrLocalNames.Add("DUCT SIZE W x H", SharedStringResource.dbAttrDuctSize);
            mAttrLocalNames.Add("COILPINS", SharedStringResource.dbAttrCoilPins);
            mAttrLocalNames.Add("PEER_COILPINS", SharedStringResource.dbAttrPeerCoilPins);
            mAttrLocalNames.Add("PINLIST", SharedStringResource.dbAttrPinList);
            mAttrLocalNames.Add("PEER_PINLIST", SharedStringResource.dbAttrPeerPinlist);
            mAttrLocalNames.Add("LEVELS", SharedStringResource.dbAttrLevels);
            mAttrLocalNames.Add("LEVELDESCRIPTION", SharedStringResource.dbAttrLevelDesc);
            mAttrLocalNames.Add("TPINL", SharedStringResource.dbAttrTPINL);
            mAttrLocalNames.Add("TPINR", SharedStringResource.dbAttrTPINR);
            mAttrLocalNames.Add("WIRESPERCONNECTION", SharedStringResource.dbAttrWiresPerConn);
            mAttrLocalNames.Add("INTERNALJUMPER", SharedStringResource.dbAttrInternalJumper);
            mAttrLocalNames.Add("CONDUCTOR", SharedStringResource.dbAttrConductor);
            mAttrLocalNames.Add("CONDUCTORLIST", SharedStringResource.dbAttrConductorList);
            mAttrLocalNames.Add("MISC1", SharedStringResource.dbAttrMisc1);
            mAttrLocalNames.Add("MISC2", SharedStringResource.dbAttrMisc2);
            mAttrLocalNames.Add("QUERY1", SharedStringResource.dbAttrQuery1);
            mAttrLocalNames.Add("QUERY2", SharedStringResource.dbAttrQuery2);
            mAttrLocalNames.Add("QUERY3", SharedStringResource.dbAttrQuery3);
        }

        /// <summary>
        /// The UTF-8 bytes are protected with the shared entropy in machine scope and returned as
        /// Base64, so the text can only be decrypted on the same machine. A CryptographicException
        /// is written to the console and turned into an empty string; a non-empty input never
        /// encrypts to empty text, so an empty result here means failure.
        /// </summary>
        public static string Encrypt(string input)
        {
            try
            {
                return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(input), GetEntropyHash(), DataProtectionScope.LocalMachine));
            }
            catch (CryptographicException ex)
            {
                // Handle exceptions
                Console.WriteLine("Data was not encrypted. An error occurred.");
                Console.WriteLine(ex.ToString());
            }
          
            return string.Empty;
        }

        public static string Decrypt(string input)
        {
            try
            {
                // Malformed Base64 raises FormatException, which is not caught here and reaches
                // the caller. Only cryptographic failures, such as a wrong entropy or a value
                // protected on another machine, are turned into an empty string.
                var byteArray = Convert.FromBase64String(input);
                
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(byteArray, GetEntropyHash(), DataProtectionScope.LocalMachine));
            }
            catch (CryptographicException ex)
            {
                // Handle exceptions
                Console.WriteLine("Data was not decrypted. An error occurred.");
                Console.WriteLine(ex.ToString());
            }

            return string.Empty; 
        }

        private static byte[] GetEntropyHash()
        {
            // No hashing is done: each hyphen in the field is replaced with a fixed text, and the
            // result is UTF-8 encoded. The Encrypt and Decrypt calls must produce identical bytes
            // from this method, or unprotecting fails.
            return Encoding.UTF8.GetBytes(_hashKeyGUID.Replace("-", "AcadE"));
        }

        public static string SecureStringToString(SecureString secureString)
        {
            // The secure contents are copied into an unmanaged BSTR, read into a managed string,
            // and then the BSTR is zeroed and freed. The returned string itself is an ordinary
            // managed copy.
            IntPtr ptrSecureString = Marshal.SecureStringToBSTR(secureString);
            string normalString = Marshal.PtrToStringBSTR(ptrSecureString);
            Marshal.ZeroFreeBSTR(ptrSecureString);
            return normalString;
        }

        public static SecureString StringToSecureString(string normalString)
        {
            SecureString secureString = new SecureString();

            foreach (char c in normalString)
            {
                secureString.AppendChar(c);
            }

            // After MakeReadOnly, any further AppendChar or other change throws, so callers
            // receive a fixed value.
            secureString.MakeReadOnly();
            return secureString;
        }
    }
}
