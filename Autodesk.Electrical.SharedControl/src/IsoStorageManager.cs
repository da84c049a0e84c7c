/*
 * Maps each configuration kind to a file in the current user's isolated storage for this assembly
 * and hands out read or write streams for it. Callers set storageFileType on the shared instance
 * and then ask for a stream, and the file name follows that property. When no database file has
 * been stored yet, reading falls back to a deployment file next to the executing assembly, so
 * reads get that file's contents until the first save.
 */
using System.IO.IsolatedStorage;
using System.IO;
using System.Reflection;

namespace Autodesk.Electrical.SharedControl
{
    internal enum StorageFileType
    {
        SharedControlConfiguration,
        DatabaseConfiguration
    }

    internal class IsoStorageManager
    {
        private const string _config_file_name = "Autodesk.Electrical.SharedControl.Config.xml";
        private const string _database_config_file_name = "Autodesk.Electrical.Database.Config.xml";
        private const string _deployment_dbconfig_file_name = "Autodesk.Electrical.Global.SQLConfig.xml";

        /// <summary>
        /// The User and Assembly scopes together give each user a separate store for each assembly
        /// identity.
        /// </summary>
        private IsolatedStorageFile _iso_Store = IsolatedStorageFile.GetStore(
                   IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);

        private StorageFileType _storage_file_type;
        public StorageFileType storageFileType
        {
            get { return _storage_file_type; }
            set { _storage_file_type = value; }
        }

        private static IsoStorageManager _instance = new IsoStorageManager();
        public static IsoStorageManager Instance
        { 
            get { return _instance;} 
        }        
        private IsoStorageManager() { }

        public Stream GetStreamForRead()
        {
            string file_name = GetFileName();

            // Only the database kind has a fallback; a missing control file gives null.
            if (!_iso_Store.FileExists(file_name))
            {
                if (storageFileType == StorageFileType.DatabaseConfiguration)
                {
                    return GetDeploymentStreamForRead();
                }
                else
                {
                    return null;
                }
            }

            return new IsolatedStorageFileStream(file_name, FileMode.Open, FileAccess.Read, _iso_Store);
        }

        Stream GetDeploymentStreamForRead()
        {
            // Looks in the executing assembly's directory and returns null if the file is not
            // there.
            string assembly_Location = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string deployment_file_Name = System.IO.Path.Combine(assembly_Location, _deployment_dbconfig_file_name);

            if (!File.Exists(deployment_file_Name))
            {
                return null;
            }

            return new FileStream(deployment_file_Name, FileMode.Open, FileAccess.Read);
        }

        public Stream GetStreamForWrite()
        {            
            string file_name = GetFileName();
            // FileMode.Create truncates an existing file or creates a new one, so each write
            // replaces the whole file; the deployment file is never written.
            return new IsolatedStorageFileStream(file_name, FileMode.Create, FileAccess.Write, _iso_Store);            
        }

        private string GetFileName()
        {
            if (storageFileType == StorageFileType.DatabaseConfiguration)
            {
                return _database_config_file_name;
            }

            return _config_file_name;
        }
    }
}
