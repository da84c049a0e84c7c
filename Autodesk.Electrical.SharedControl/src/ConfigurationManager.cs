/*
 * Keeps a keyed set of configuration objects in memory and stores them as XML in per-user isolated
 * storage. A single ConfigurationManager loads both stored files when it is first used, and
 * callers then get, replace or clear entries through its indexer. Saving writes a Configurations
 * root holding a Version element and a Dictionary of Key elements. Each Key wraps one object that
 * PersistentObjectBase writes together with its runtime type name, so loading can rebuild the same
 * subclass by reflection and hand it to that subclass's own OnXmlIn. The entry keyed DbConfig goes
 * only to the database file; all other entries go to the control file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Reflection;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// A major.minor pair. ImageVersion (2.0) is stamped into every saved file, and Load falls back
    /// to it when the stored Version text doesn't split into exactly two parts.
    /// </summary>
    public struct ConfigFileVersion{
        private int _majorVersion;
        private int _minorVersion;

        static private ConfigFileVersion _imageVersion = new ConfigFileVersion(2, 0);

        public ConfigFileVersion(int majorVersion, int minorVersion){
            _majorVersion = majorVersion;
            _minorVersion = minorVersion;
        }

        public int MajorVersion{
            get{ return _majorVersion; }
            set{ _majorVersion = value; }
        }

        public int MinorVersion{
            get{ return _minorVersion; }
            set{ _minorVersion = value; }
        }

        /// <summary>
        /// Because this is a struct, the getter returns a copy, so Load can change its local
        /// fileVersion while _imageVersion stays 2.0.
        /// </summary>
        public static ConfigFileVersion ImageVersion{
            get{ return _imageVersion; }
        }
    };    

    /// <summary>
    /// Subclasses read and write only their inner content, and XmlIn and XmlOut add the wrapper
    /// element that carries the type name. A subclass must sit in this class's assembly and have a
    /// public parameterless constructor, because XmlIn creates it from that name with
    /// Assembly.CreateInstance.
    /// </summary>
    public abstract class PersistentObjectBase : ObservableObjectBase
    {
        private const string _persist_obj_element_name = "PersistentConfigObject";
        private const string _persist_obj_attribute_name = "TypeName";

        protected abstract bool OnXmlIn(XmlReader reader, ConfigFileVersion ver);
        protected abstract bool OnXmlOut(XmlWriter writer, ConfigFileVersion ver);

        /// <summary>
        /// Advances to the next element (the wrapper), reads its TypeName and creates that type; if
        /// the type can't be created it returns false and obj stays null. An empty wrapper gives a
        /// default-constructed object and true. Otherwise OnXmlIn reads the content and the reader
        /// moves on to the next end tag. If that tag isn't the wrapper's, the result becomes false;
        /// if it is, the tag is skipped so the caller resumes after it.
        /// </summary>
        public static bool XmlIn(XmlReader reader, ConfigFileVersion ver, ref PersistentObjectBase obj)
        {
            obj = null;

            while (XmlNodeType.Element != reader.NodeType)
            {
                reader.Read();
            }

            // Captured before Read moves off the start tag, because after that move IsEmptyElement
            // no longer describes the wrapper.
            bool is_empty_element = reader.IsEmptyElement;

            string type_name_string = reader.GetAttribute(_persist_obj_attribute_name);

            Assembly type_assembly = Assembly.GetAssembly(typeof(PersistentObjectBase));
            obj = type_assembly.CreateInstance(type_name_string) as PersistentObjectBase;
            if (obj == null)
            {
                return false;
            }

            reader.Read();
            if (is_empty_element)
            {
                return true;
            }

            bool ret_val = obj.OnXmlIn(reader, ver);

            // Skips anything OnXmlIn left unread, up to the next closing tag.
            while(XmlNodeType.EndElement != reader.NodeType){
                reader.Read();
            }

            if(_persist_obj_element_name != reader.Name){
                ret_val = false;
            }
            else{                
                reader.Skip();
            }

            return ret_val;
        }

        /// <summary>
        /// Writes a PersistentConfigObject element whose TypeName attribute holds the full type
        /// name, with the subclass output inside it. The end element is written even when OnXmlOut
        /// returns false, and that false is passed back.
        /// </summary>
        public static bool XmlOut(XmlWriter writer, ConfigFileVersion ver, PersistentObjectBase obj)
        {
            writer.WriteStartElement(_persist_obj_element_name);            
            writer.WriteAttributeString(_persist_obj_attribute_name, obj.GetType().FullName);

            bool ret_val = obj.OnXmlOut(writer, ver);

            writer.WriteEndElement();
            return ret_val;
        }

        protected PersistentObjectBase(){}
    }
}

// The callers reach the configuration store as ConfigUtil.ConfigurationManager.
namespace Autodesk.Electrical.ConfigUtil
{
    using Autodesk.Electrical.SharedControl;

    internal class ConfigurationManager
    {
        private const string _root_element_name = "Configurations";
        private const string _version_element_name = "Version";
        private const string _key_element_name = "Key";
        private const string _key_attribute_name = "Value";
        private const string _dic_element_name = "Dictionary";
        /// <summary>
        /// Reserved key for the database configuration: Save leaves it out and
        /// SaveDatabaseConfiguration writes only it.
        /// </summary>
        private const string _value_sql_config_name = "DbConfig";


        /// <summary>
        /// Built on first access to the class, which runs the constructor's two loads.
        /// </summary>
        private static ConfigurationManager _instance = new ConfigurationManager();
        public static ConfigurationManager Instance
        {
            get { return _instance; }
        }

        private Dictionary<string, PersistentObjectBase> _persist_obj_dic = new Dictionary<string, PersistentObjectBase>();
        private ConfigurationManager()
        {
            // Both files are read once, when the store is first used, so every caller starts from
            // what the last session saved.
            Load(OpenIsoStorage(StorageFileType.SharedControlConfiguration, false));
            // Loaded second, so if both files hold the same key, the object from the database file
            // replaces the earlier one.
            Load(OpenIsoStorage(StorageFileType.DatabaseConfiguration, false));
        }

        /// <summary>
        /// The write stream is opened with FileMode.Create, so the stored file is replaced as a
        /// whole.
        /// </summary>
        public bool SaveControlConfig()
        {
            return Save(OpenIsoStorage(StorageFileType.SharedControlConfiguration, true));
        }

        public bool SaveDatabaseConfig()
        {
            return SaveDatabaseConfiguration(OpenIsoStorage(StorageFileType.DatabaseConfiguration, true));
        }

        /// <summary>
        /// A store that can't be opened gives null, which Load reads as nothing and Save reports as
        /// false.
        /// </summary>
        private static Stream OpenIsoStorage(StorageFileType type, bool forWrite)
        {
            try
            {
                // The shared manager takes the file name from this property, so the property must
                // be set right before the Get call.
                IsoStorageManager.Instance.storageFileType = type;
                return forWrite ? IsoStorageManager.Instance.GetStreamForWrite() : IsoStorageManager.Instance.GetStreamForRead();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reading a missing key gives null instead of throwing. Assigning null removes the key,
        /// and assigning an object adds or replaces it. Changes stay in memory until one of the
        /// Save methods runs.
        /// </summary>
        public PersistentObjectBase this[string key]
        {
            get
            {
                if (!_persist_obj_dic.ContainsKey(key))
                {
                    return null;
                }

                return _persist_obj_dic[key];
            }

            set
            {
                if (null != value)
                {
                    _persist_obj_dic[key] = value;
                }
                else
                {
                    if (_persist_obj_dic.ContainsKey(key))
                    {
                        _persist_obj_dic.Remove(key);
                    }
                }
            }
        }

        /// <summary>
        /// Writes every non-null entry except DbConfig and returns false if any write throws. A
        /// null stream also gives false, because CreateXmlWriter returns null and the first write
        /// then fails.
        /// </summary>
        public bool Save(Stream stream)
        {
            bool ret_val = true;

            XmlWriter writer = null;

            try
            {
                writer = CreateXmlWriter(stream);

                prepareForWritingPersistentObjects(ref writer);

                foreach (KeyValuePair<string, PersistentObjectBase> entry in _persist_obj_dic)
                {
                    if (entry.Value != null && _value_sql_config_name != entry.Key)
                    {
                        writePersistentObject(ref writer, entry);
                    }
                }

                prepareToCloseIsoStorage(ref writer);
            }
            catch (Exception)
            {
                ret_val = false;
            }
            finally
            {
                // XmlWriter.Create leaves the stream open by default, so the stream is closed
                // separately after the writer.
                if (writer != null)
                {
                    writer.Close();
                }

                if (stream != null)
                {
                    stream.Close();
                }
            }

            return ret_val;
        }

        /// <summary>
        /// Uses the same layout as Save but holds at most the one DbConfig entry. With no such
        /// entry, the file still gets the root, the Version and an empty Dictionary.
        /// </summary>
        public bool SaveDatabaseConfiguration(Stream stream)
        {
            bool ret_val = true;

            XmlWriter writer = null;

            try
            {
                writer = CreateXmlWriter(stream);

                prepareForWritingPersistentObjects(ref writer);

                foreach (KeyValuePair<string, PersistentObjectBase> entry in _persist_obj_dic)
                {
                    if (entry.Value != null && _value_sql_config_name == entry.Key)
                    {
                        writePersistentObject(ref writer, entry);
                        break;
                    }
                }

                prepareToCloseIsoStorage(ref writer);
            }
            catch (Exception)
            {
                ret_val = false;
            }
            finally
            {
                if (writer != null)
                {
                    writer.Close();
                }

                if (stream != null)
                {
                    stream.Close();
                }
            }

            return ret_val;
        }

        /// <summary>
        /// Opens the root, writes Version from ImageVersion as major.minor (giving "2.0"), then
        /// opens Dictionary; prepareToCloseIsoStorage later closes these two open elements.
        /// </summary>
        private void prepareForWritingPersistentObjects(ref XmlWriter writer)
        {
            writer.WriteStartElement(_root_element_name);

            int majorVersion = ConfigFileVersion.ImageVersion.MajorVersion;
            int minorVersion = ConfigFileVersion.ImageVersion.MinorVersion;
            writer.WriteElementString(_version_element_name, string.Format("{0}.{1}", majorVersion, minorVersion));

            writer.WriteStartElement(_dic_element_name);
        }

        private void writePersistentObject(ref XmlWriter writer, KeyValuePair<string, PersistentObjectBase> entry)
        {
            writer.WriteStartElement(_key_element_name);
            writer.WriteAttributeString(_key_attribute_name, entry.Key);

            PersistentObjectBase.XmlOut(writer, ConfigFileVersion.ImageVersion, entry.Value);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Closes Dictionary first, then the root, and flushes.
        /// </summary>
        private void prepareToCloseIsoStorage(ref XmlWriter writer)
        {
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.Flush();
        }

        /// <summary>
        /// Reads the Version, then each Key element in document order, storing each created object
        /// under the key's Value attribute and replacing any entry with the same key. A null stream
        /// gives no reader, so the method returns true and loads nothing. A parse or
        /// number-conversion error stops at that point, keeps the entries already added, and
        /// returns false.
        /// </summary>
        public bool Load(Stream stream)
        {
            bool ret_val = true;
            XmlReader reader = null;

            try
            {
                reader = CreateXmlReader(stream);

                if (reader != null)
                {
                    reader.ReadToFollowing(_version_element_name);

                    string version_string = reader.ReadElementString(_version_element_name);
                    ConfigFileVersion fileVersion = ConfigFileVersion.ImageVersion;

                    // "2.0" splits into two parts and sets fileVersion to 2.0; "3" or "1.2.3"
                    // leaves the ImageVersion default.
                    string[] versionNums = version_string.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

                    if (2 == versionNums.Length)
                    {
                        fileVersion.MajorVersion = Convert.ToInt32(versionNums[0]);
                        fileVersion.MinorVersion = Convert.ToInt32(versionNums[1]);
                    }

                    while (reader.ReadToFollowing(_key_element_name))
                    {
                        string key_string = reader.GetAttribute(_key_attribute_name);
                        // Moves off the Key start tag so XmlIn can advance to the wrapper element
                        // inside it.
                        reader.Read();

                        PersistentObjectBase obj = null;

                        PersistentObjectBase.XmlIn(reader, fileVersion, ref obj);

                        // An object whose type couldn't be created is dropped without failing the
                        // load.
                        if (obj != null)
                        {
                            _persist_obj_dic[key_string] = obj;
                        }
                    }
                }
            }
            catch (Exception)
            {
                ret_val = false;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }

                if (stream != null)
                {
                    stream.Close();
                }
            }

            return ret_val;
        }

        private XmlReader CreateXmlReader(Stream stream)
        {
            if (null == stream)
            {
                return null;
            }

            return XmlReader.Create(stream);
        }

        private XmlWriter CreateXmlWriter(Stream stream)
        {
            if (null == stream)
            {
                return null;
            }

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = System.Text.Encoding.UTF8;
            settings.Indent = true;
            settings.IndentChars = "\t";

            return XmlWriter.Create(stream, settings);
        }


    }
}
