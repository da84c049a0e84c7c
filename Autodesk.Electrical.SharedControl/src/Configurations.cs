/*
 * Loads and saves the catalog browser's settings objects as XML. Each PersistentObjectBase
 * subclass writes its values as child elements in OnXmlOut, and in OnXmlIn gathers the children
 * through ConfigXml.ReadChildren and picks them out by element name. Unknown elements are ignored,
 * and values with no element keep what the object already held. GeneralConfiguration reaches the
 * database settings through the configuration manager's "DbConfig" entry and creates that entry on
 * first use. ExtAppConfiguration keeps raw XML for each key until a caller asks for the value as a
 * type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;
using Autodesk.Electrical.Database;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// XML helpers of the configuration objects: each object writes its values as child elements
    /// of its PersistentConfigObject element and reads them back in any order.
    /// </summary>
    internal static class ConfigXml
    {
        /// <summary>
        /// Reads the object's child elements and stops at its end tag, which PersistentObjectBase
        /// consumes.
        /// </summary>
        public static List<XElement> ReadChildren(XmlReader reader)
        {
            // XNode.ReadFrom moves the reader past the whole child element, end tag included, so
            // the next EndElement the loop meets is the parent's. Text, whitespace and comments
            // are stepped over with Read. The EOF check ends the loop on truncated input.
            var children = new List<XElement>();
            reader.MoveToContent();
            while (reader.NodeType != XmlNodeType.EndElement && !reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element)
                    children.Add((XElement)XNode.ReadFrom(reader));
                else
                    reader.Read();
            }
            return children;
        }

        public static void Write(XmlWriter writer, string name, object value)
        {
            new XElement(name, value == null ? string.Empty : value.ToString()).WriteTo(writer);
        }

        /// <summary>
        /// Only "true" in any letter case gives true. Empty or other text gives false.
        /// </summary>
        public static bool ToBool(XElement e) { return string.Equals(e.Value, bool.TrueString, StringComparison.OrdinalIgnoreCase); }

        /// <summary>
        /// Text that does not parse, empty text included, gives 0.
        /// </summary>
        public static int ToInt(XElement e) { int value; return int.TryParse(e.Value, out value) ? value : 0; }

        /// <summary>
        /// Parses with the invariant culture, so "812.5" gives 812.5, while "812,5" fails and gives
        /// 0.
        /// </summary>
        public static double ToDouble(XElement e)
        {
            double value;
            return double.TryParse(e.Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        /// <summary>
        /// Text that is not a name or number of T, such as an empty element, gives the fallback.
        /// </summary>
        public static T ToEnum<T>(XElement e, T fallback) where T : struct
        {
            T value;
            return Enum.TryParse(e.Value, out value) ? value : fallback;
        }

        /// <summary>
        /// Each value becomes an Item child. A null value gives an empty Item, which ToStrings
        /// reads back as "".
        /// </summary>
        public static XElement Strings(string name, IEnumerable<string> values)
        {
            return new XElement(name, values.Select(v => new XElement("Item", v)));
        }

        /// <summary>
        /// Reads only direct Item children. Any other child is skipped.
        /// </summary>
        public static ObservableCollection<string> ToStrings(XElement e)
        {
            return new ObservableCollection<string>(e.Elements("Item").Select(i => i.Value));
        }

        public static XElement Columns(string name, IEnumerable<ColumnSetting> columns)
        {
            return new XElement(name, columns.Select(c => c.ToXml()));
        }

        /// <summary>
        /// The result is lazy and parses the XML again on each enumeration, so callers materialise
        /// it once into a collection or list.
        /// </summary>
        public static IEnumerable<ColumnSetting> ToColumns(XElement e)
        {
            return e.Elements("Column").Select(c => ColumnSetting.FromXml(c));
        }
    }

    /// <summary>
    /// Settings of one grid column, bound two-way to the column so the user's layout is kept.
    /// The values are held without WPF types, so the configuration also loads where only the
    /// non-visual part of the library runs.
    /// </summary>
    public class ColumnSetting : ObservableObjectBase, ICloneable
    {
        private int _index;
        private string _name;
        /// <summary>
        /// Holds the Visibility enum as its int value. The default 0 is Visibility.Visible.
        /// </summary>
        private int _visibility;
        private int _displayIndex;
        /// <summary>
        /// Holds a boxed DataGridLength, or null when no width was ever set.
        /// </summary>
        private object _width;
        private ListSortDirection? _sortDirection;

        public ColumnSetting() { }

        public ColumnSetting(DataGridColumn column, int index)
        {
            _index = index;
            _name = column.Header == null ? null : column.Header.ToString();
            _visibility = (int)column.Visibility;
            // A column not yet placed in a grid reports a negative DisplayIndex, so its position
            // in the settings list is used instead.
            _displayIndex = column.DisplayIndex < 0 ? index : column.DisplayIndex;
            _width = column.Width;
            _sortDirection = column.SortDirection;
        }

        public int Index { get { return _index; } set { _index = value; Notify("Index"); } }
        public string Name { get { return _name; } set { _name = value; Notify("Name"); } }
        public Visibility Visibility { get { return (Visibility)_visibility; } set { _visibility = (int)value; Notify("Visibility"); } }
        public int DisplayIndex { get { return _displayIndex; } set { _displayIndex = value; Notify("DisplayIndex"); } }
        public DataGridLength Width
        {
            // A missing width reads as Auto. This covers the default constructor and XML with no
            // Width attribute.
            get { return _width is DataGridLength ? (DataGridLength)_width : new DataGridLength(0, DataGridLengthUnitType.Auto); }
            set { _width = value; Notify("Width"); }
        }
        public ListSortDirection? SortDirection { get { return _sortDirection; } set { _sortDirection = value; Notify("SortDirection"); } }

        /// <summary>
        /// The copy has the same values and none of the subscribers.
        /// </summary>
        public object Clone()
        {
            // The object initializer sets the fields directly, so building the copy raises no
            // change notifications.
            return new ColumnSetting
            {
                _index = _index, _name = _name, _visibility = _visibility,
                _displayIndex = _displayIndex, _width = _width, _sortDirection = _sortDirection
            };
        }

        internal XElement ToXml()
        {
            // The width goes through DataGridLengthConverter in invariant form, e.g. "Auto", "120"
            // or "2*". An unsorted column writes an empty SortDirection.
            return new XElement("Column",
                new XAttribute("Index", _index),
                new XAttribute("Name", _name ?? string.Empty),
                new XAttribute("Visibility", Visibility),
                new XAttribute("DisplayIndex", _displayIndex),
                new XAttribute("Width", new DataGridLengthConverter().ConvertToInvariantString(Width)),
                new XAttribute("SortDirection", _sortDirection.HasValue ? _sortDirection.Value.ToString() : string.Empty));
        }

        /// <summary>
        /// Each attribute is parsed on its own. A missing or unparsable Index, DisplayIndex,
        /// Visibility or SortDirection keeps the default 0, Visible or null, so the empty
        /// SortDirection that ToXml writes reads back as null.
        /// </summary>
        internal static ColumnSetting FromXml(XElement e)
        {
            var setting = new ColumnSetting();
            int number;
            if (int.TryParse((string)e.Attribute("Index"), out number)) setting._index = number;
            if (int.TryParse((string)e.Attribute("DisplayIndex"), out number)) setting._displayIndex = number;
            setting._name = (string)e.Attribute("Name");
            Visibility visibility;
            if (Enum.TryParse((string)e.Attribute("Visibility"), out visibility)) setting._visibility = (int)visibility;
            string width = (string)e.Attribute("Width");
            if (!string.IsNullOrEmpty(width)) setting._width = (DataGridLength)new DataGridLengthConverter().ConvertFromInvariantString(width);
            ListSortDirection direction;
            if (Enum.TryParse((string)e.Attribute("SortDirection"), out direction)) setting._sortDirection = direction;
            return setting;
        }
    }

    /// <summary>
    /// A SQL Server the user connected to; the server list shows it by its path.
    /// </summary>
    public class RecentServer
    {
        public RecentServer(string serverPath)
        {
            ServerPath = serverPath;
        }

        public string ServerPath { get; set; }

        public override string ToString()
        {
            return ServerPath;
        }
    }

    /// <summary>
    /// Settings shared by every category: current category and search, column layout and the
    /// recent servers. The database settings are a separate entry ("DbConfig"), saved to their own
    /// file, and DbConfig reaches that entry.
    /// </summary>
    public class GeneralConfiguration : PersistentObjectBase
    {
        private string _currentCategory;
        private string _currentSearchString;
        private bool _searchSecDb;
        private int _frozenColumnCount;
        private bool _filterByWdBlkName;
        private ObservableCollection<ColumnSetting> _columnSettings = new ObservableCollection<ColumnSetting>();
        private ObservableCollection<RecentServer> _recentServers = new ObservableCollection<RecentServer>();

        public string CurrentCategory { get { return _currentCategory; } set { _currentCategory = value; Notify("CurrentCategory"); } }
        public string CurrentSearchString { get { return _currentSearchString; } set { _currentSearchString = value; Notify("CurrentSearchString"); } }
        public bool SearchSecDb { get { return _searchSecDb; } set { _searchSecDb = value; Notify("SearchSecDb"); } }
        public int FrozenColumnCount { get { return _frozenColumnCount; } set { _frozenColumnCount = value; Notify("FrozenColumnCount"); } }
        public bool FilterByWDBLKNAME { get { return _filterByWdBlkName; } set { _filterByWdBlkName = value; Notify("FilterByWDBLKNAME"); } }
        public ObservableCollection<ColumnSetting> ColumnSettings { get { return _columnSettings; } }
        public ObservableCollection<RecentServer> RecentServers { get { return _recentServers; } }

        public DatabaseConfigurationSettings DbConfig
        {
            get
            {
                // The entry is looked up on every call. When it is absent or of another type, a
                // new Access-mode settings object is stored under "DbConfig", so the first read
                // also changes the manager's contents.
                var dbConfig = ConfigUtil.ConfigurationManager.Instance["DbConfig"] as DatabaseConfigurationSettings;
                if (dbConfig == null)
                {
                    dbConfig = new DatabaseConfigurationSettings();
                    ConfigUtil.ConfigurationManager.Instance["DbConfig"] = dbConfig;
                }
                return dbConfig;
            }
        }

        /// <summary>
        /// The latest server goes first; a server already listed (ignoring case) moves there.
        /// </summary>
        public void AddToRecentServerList(string serverPath)
        {
            // Blank paths are never listed.
            if (string.IsNullOrWhiteSpace(serverPath))
                return;
            // ToList takes a snapshot first, because removing items from the collection while its
            // Where query is being enumerated would throw.
            foreach (var listed in _recentServers.Where(s => string.Equals(s.ServerPath, serverPath, StringComparison.OrdinalIgnoreCase)).ToList())
                _recentServers.Remove(listed);
            // Example: with [B, A] listed, adding "a" removes "A" and gives [a, B]. The new casing
            // is kept.
            _recentServers.Insert(0, new RecentServer(serverPath));
        }

        /// <summary>
        /// Fields are set directly, so nothing is notified. The two collections are replaced by new
        /// instances, and anyone holding the previous instance keeps the old contents.
        /// </summary>
        protected override bool OnXmlIn(XmlReader reader, ConfigFileVersion ver)
        {
            foreach (XElement e in ConfigXml.ReadChildren(reader))
            {
                switch (e.Name.LocalName)
                {
                    case "CurrentCategory": _currentCategory = e.Value; break;
                    case "CurrentSearchString": _currentSearchString = e.Value; break;
                    case "SearchSecDb": _searchSecDb = ConfigXml.ToBool(e); break;
                    case "FrozenColumnCount": _frozenColumnCount = ConfigXml.ToInt(e); break;
                    case "FilterByWDBLKNAME": _filterByWdBlkName = ConfigXml.ToBool(e); break;
                    case "ColumnSettings": _columnSettings = new ObservableCollection<ColumnSetting>(ConfigXml.ToColumns(e)); break;
                    case "RecentServers": _recentServers = new ObservableCollection<RecentServer>(ConfigXml.ToStrings(e).Select(s => new RecentServer(s))); break;
                }
            }
            return true;
        }

        /// <summary>
        /// The element names here must match the cases in OnXmlIn, or a value will not load.
        /// </summary>
        protected override bool OnXmlOut(XmlWriter writer, ConfigFileVersion ver)
        {
            ConfigXml.Write(writer, "CurrentCategory", _currentCategory);
            ConfigXml.Write(writer, "CurrentSearchString", _currentSearchString);
            ConfigXml.Write(writer, "SearchSecDb", _searchSecDb);
            ConfigXml.Write(writer, "FrozenColumnCount", _frozenColumnCount);
            ConfigXml.Write(writer, "FilterByWDBLKNAME", _filterByWdBlkName);
            ConfigXml.Columns("ColumnSettings", _columnSettings).WriteTo(writer);
            ConfigXml.Strings("RecentServers", _recentServers.Select(s => s.ServerPath)).WriteTo(writer);
            return true;
        }
    }

    /// <summary>
    /// Per category: favourites, search history and the manufacturers found by the last
    /// pre-search (these are read again from the database, so they are not saved).
    /// </summary>
    public class CategoryBasedConfiguration : PersistentObjectBase
    {
        private ObservableCollection<CatalogItemID> _favorites = new ObservableCollection<CatalogItemID>();
        private ObservableCollection<string> _manufacturers = new ObservableCollection<string>();
        private ObservableCollection<string> _searchStringsHistory = new ObservableCollection<string>();

        public ObservableCollection<CatalogItemID> Favorites { get { return _favorites; } set { _favorites = value; Notify("Favorites"); } }
        public ObservableCollection<string> Manufacturers { get { return _manufacturers; } set { _manufacturers = value; Notify("Manufacturers"); } }
        public ObservableCollection<string> SearchStringsHistory { get { return _searchStringsHistory; } }

        public void ResetPropertyChangedSubscribers()
        {
            ClearPropertyChangedSubscribers();
        }

        /// <summary>
        /// Only favourites and search history are read. Manufacturers keep whatever they held.
        /// </summary>
        protected override bool OnXmlIn(XmlReader reader, ConfigFileVersion ver)
        {
            foreach (XElement e in ConfigXml.ReadChildren(reader))
            {
                if (e.Name.LocalName == "SearchStringsHistory")
                {
                    _searchStringsHistory = ConfigXml.ToStrings(e);
                }
                else if (e.Name.LocalName == "Favorites")
                {
                    // An Item missing an attribute gives that part of the ID as null.
                    _favorites = new ObservableCollection<CatalogItemID>(e.Elements("Item").Select(i => new CatalogItemID
                    {
                        Manufacturer = (string)i.Attribute("Manufacturer"),
                        CatalogNumber = (string)i.Attribute("CatalogNumber"),
                        AssemblyCode = (string)i.Attribute("AssemblyCode"),
                        Type = (string)i.Attribute("Type"),
                        Style = (string)i.Attribute("Style")
                    }));
                }
            }
            return true;
        }

        protected override bool OnXmlOut(XmlWriter writer, ConfigFileVersion ver)
        {
            // Null parts of an ID are written as empty attributes, so after a save and load they
            // come back as "" rather than null.
            new XElement("Favorites", _favorites.Select(f => new XElement("Item",
                new XAttribute("Manufacturer", f.Manufacturer ?? string.Empty),
                new XAttribute("CatalogNumber", f.CatalogNumber ?? string.Empty),
                new XAttribute("AssemblyCode", f.AssemblyCode ?? string.Empty),
                new XAttribute("Type", f.Type ?? string.Empty),
                new XAttribute("Style", f.Style ?? string.Empty)))).WriteTo(writer);
            ConfigXml.Strings("SearchStringsHistory", _searchStringsHistory).WriteTo(writer);
            return true;
        }
    }

    /// <summary>
    /// Size of the global search window and the column layout of its result grid.
    /// </summary>
    public class GlobalSearchConfiguration : PersistentObjectBase
    {
        /// <summary>
        /// Both sizes stay 0 until a saved value is read.
        /// </summary>
        public double WindowWidth { get; set; }
        public double WindowHeight { get; set; }
        public List<ColumnSetting> CurrentCategoryViewColumnSettings { get; private set; } = new List<ColumnSetting>();

        protected override bool OnXmlIn(XmlReader reader, ConfigFileVersion ver)
        {
            foreach (XElement e in ConfigXml.ReadChildren(reader))
            {
                switch (e.Name.LocalName)
                {
                    case "WindowWidth": WindowWidth = ConfigXml.ToDouble(e); break;
                    case "WindowHeight": WindowHeight = ConfigXml.ToDouble(e); break;
                    // The list is replaced through the private setter rather than filled in place.
                    case "CurrentCategoryViewColumnSettings": CurrentCategoryViewColumnSettings = ConfigXml.ToColumns(e).ToList(); break;
                }
            }
            return true;
        }

        protected override bool OnXmlOut(XmlWriter writer, ConfigFileVersion ver)
        {
            ConfigXml.Write(writer, "WindowWidth", WindowWidth.ToString(System.Globalization.CultureInfo.InvariantCulture));
            ConfigXml.Write(writer, "WindowHeight", WindowHeight.ToString(System.Globalization.CultureInfo.InvariantCulture));
            ConfigXml.Columns("CurrentCategoryViewColumnSettings", CurrentCategoryViewColumnSettings).WriteTo(writer);
            return true;
        }
    }

    /// <summary>
    /// The database the catalog browser uses: the mode and the Access and SQL Server settings. A
    /// SQL Server password is kept only when the user asked to remember it, and then encrypted.
    /// </summary>
    public class DatabaseConfigurationSettings : PersistentObjectBase
    {
        public DatabaseConfigurationSettings()
        {
            // Defaults for a file that has no database section: Access mode with empty Access and
            // SQL Server settings.
            DbMode = DbStoreMode.Access;
            AccessConfig = new AccessSettingsConfig();
            SQLServerConfig = new SQLServerSettingsConfig(null);
        }

        public DbStoreMode DbMode { get; set; }
        public AccessSettingsConfig AccessConfig { get; private set; }
        public SQLServerSettingsConfig SQLServerConfig { get; private set; }

        protected override bool OnXmlIn(XmlReader reader, ConfigFileVersion ver)
        {
            // Values are read into the existing AccessConfig and SQLServerConfig objects rather
            // than replacing them, so references held elsewhere see the loaded values.
            SQLServerSettingsConfig sql = SQLServerConfig;
            foreach (XElement e in ConfigXml.ReadChildren(reader))
            {
                switch (e.Name.LocalName)
                {
                    // A mode name that does not parse falls back to Access, and an unknown
                    // AuthMode falls back to Windows authentication.
                    case "DbMode": DbMode = ConfigXml.ToEnum(e, DbStoreMode.Access); break;
                    case "PrimaryDbPath": AccessConfig.PrimaryDbPath = e.Value; break;
                    case "SecondaryDbPath": AccessConfig.SecondaryDbPath = e.Value; break;
                    case "ServerPath": sql.ServerPath = e.Value; break;
                    case "AuthMode": sql.AuthMode = ConfigXml.ToEnum(e, SQLServerAuthMode.WindowsAuth); break;
                    case "IsAuthRemembered": sql.IsAuthRemembered = ConfigXml.ToBool(e); break;
                    case "AuthUsername": sql.AuthUsername = e.Value; break;
                    // An empty element means no password was kept, and the current one is left
                    // alone. Otherwise the stored text is decrypted and turned back into a
                    // SecureString.
                    case "AuthPassword":
                        if (!string.IsNullOrEmpty(e.Value))
                            sql.AuthPassword = Util.StringToSecureString(Util.Decrypt(e.Value));
                        break;
                    case "CatalogDbName": sql.CatalogDbName = e.Value; break;
                    case "FootprintDbName": sql.FootprintDbName = e.Value; break;
                    // The element is read as Item children, the layout that OnXmlOut writes.
                    case "DbCollection": sql.DbCollection = ConfigXml.ToStrings(e); break;
                    case "IsFirstConnectionPending": sql.IsFirstConnectionPending = ConfigXml.ToBool(e); break;
                    case "Timeout": sql.Timeout = ConfigXml.ToInt(e); break;
                }
            }
            return true;
        }

        protected override bool OnXmlOut(XmlWriter writer, ConfigFileVersion ver)
        {
            SQLServerSettingsConfig sql = SQLServerConfig;
            ConfigXml.Write(writer, "DbMode", DbMode);
            ConfigXml.Write(writer, "PrimaryDbPath", AccessConfig.PrimaryDbPath);
            ConfigXml.Write(writer, "SecondaryDbPath", AccessConfig.SecondaryDbPath);
            ConfigXml.Write(writer, "ServerPath", sql.ServerPath);
            ConfigXml.Write(writer, "AuthMode", sql.AuthMode);
            ConfigXml.Write(writer, "IsAuthRemembered", sql.IsAuthRemembered);
            ConfigXml.Write(writer, "AuthUsername", sql.AuthUsername);
            // The password is kept only when the user chose to remember it and it is non-empty.
            // Otherwise an empty element is written, which OnXmlIn skips.
            bool keepPassword = sql.IsAuthRemembered && sql.AuthPassword != null && sql.AuthPassword.Length > 0;
            ConfigXml.Write(writer, "AuthPassword", keepPassword ? Util.Encrypt(Util.SecureStringToString(sql.AuthPassword)) : string.Empty);
            ConfigXml.Write(writer, "CatalogDbName", sql.CatalogDbName);
            ConfigXml.Write(writer, "FootprintDbName", sql.FootprintDbName);
            // A null list is written as an empty one, so it loads back as an empty collection
            // rather than null.
            ConfigXml.Strings("DbCollection", sql.DbCollection ?? new ObservableCollection<string>()).WriteTo(writer);
            ConfigXml.Write(writer, "IsFirstConnectionPending", sql.IsFirstConnectionPending);
            ConfigXml.Write(writer, "Timeout", sql.Timeout);
            return true;
        }
    }

    /// <summary>
    /// Values another application keeps under its own key; each value is saved as XML of its type.
    /// </summary>
    public class ExtAppConfiguration : PersistentObjectBase
    {
        /// <summary>
        /// Values set or already converted in this session, keyed by the caller's key.
        /// </summary>
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        /// <summary>
        /// Value elements read from the file, kept as raw XML until GetValue asks for them as a
        /// type.
        /// </summary>
        private readonly Dictionary<string, XElement> _loaded = new Dictionary<string, XElement>();

        /// <summary>
        /// A value read from the file is turned back into T on first use; a missing value or one
        /// of another type gives default(T).
        /// </summary>
        public T GetValue<T>(string key)
        {
            object value;
            XElement saved;
            // XML is deserialized only when no live value exists for the key. The first child
            // element is read with an XmlSerializer for T, and a successful result is cached in
            // _values.
            if (!_values.TryGetValue(key, out value) && _loaded.TryGetValue(key, out saved))
            {
                try
                {
                    value = new System.Xml.Serialization.XmlSerializer(typeof(T)).Deserialize(saved.Elements().First().CreateReader());
                    _values[key] = value;
                }
                catch (Exception)
                {
                    // Any failure leaves value null. Examples are a type that does not match the
                    // XML or a Value element with no child. The failure is not cached, so the next
                    // call tries again.
                    value = null;
                }
            }
            // A live value of another type also gives default(T). For example, an int stored under
            // a key and asked for as a string gives null.
            return value is T ? (T)value : default(T);
        }

        public void SetValue<T>(string key, T value)
        {
            _values[key] = value;
            // Dropping the loaded XML stops the old file value from being written back alongside
            // the new one.
            _loaded.Remove(key);
        }

        protected override bool OnXmlIn(XmlReader reader, ConfigFileVersion ver)
        {
            foreach (XElement e in ConfigXml.ReadChildren(reader))
            {
                string key = (string)e.Attribute("Key");
                // Elements without a Key attribute are dropped.
                if (key != null)
                    _loaded[key] = e;
            }
            return true;
        }

        protected override bool OnXmlOut(XmlWriter writer, ConfigFileVersion ver)
        {
            foreach (var pair in _values)
            {
                var document = new XDocument();
                using (XmlWriter valueWriter = document.CreateWriter())
                {
                    // Each value is serialized with its runtime type into a temporary document.
                    // Its root becomes the single child of a Value element carrying the key, which
                    // is the shape GetValue reads back.
                    new System.Xml.Serialization.XmlSerializer(pair.Value.GetType()).Serialize(valueWriter, pair.Value);
                }
                new XElement("Value", new XAttribute("Key", pair.Key), document.Root).WriteTo(writer);
            }
            foreach (var pair in _loaded)
            {
                // Loaded entries are written back as read, so keys this session never touched
                // survive the save.
                pair.Value.WriteTo(writer);
            }
            return true;
        }
    }
}
