using System.IO;
using System.IO.IsolatedStorage;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Singleton that hands out the streams of the browser settings: one file for the settings
    /// shared by all projects, and one file per project, named by the project GUID.
    /// </summary>
    internal class StorageManager
    {
        private const string _cross_project_file_name = "Autodesk.Mechatronics.CommonCtrls.CrossProject.xml";
        private const string _per_project_file_format = "Autodesk.Mechatronics.CommonCtrls.Project.{0}.xml";

        /// <summary>
        /// Scoped to user and assembly, so each user gets their own files.
        /// </summary>
        private IsolatedStorageFile _iso_Store = IsolatedStorageFile.GetStore(
                   IsolatedStorageScope.User | IsolatedStorageScope.Assembly, null, null);

        private static StorageManager _instance = new StorageManager();
        public static StorageManager Instance
        {
            get { return _instance; }
        }
        private StorageManager() { }

        /// <summary>
        /// Null when nothing is stored yet.
        /// </summary>
        public Stream GetCrossProjectStreamForRead()
        {
            return GetStreamForRead(_cross_project_file_name);
        }

        /// <summary>
        /// Null when nothing is stored for the project, or the GUID is empty.
        /// </summary>
        public Stream GetPerProjectStreamForRead(string projectGuid)
        {
            if (string.IsNullOrEmpty(projectGuid))
            {
                return null;
            }
            return GetStreamForRead(string.Format(_per_project_file_format, projectGuid));
        }

        /// <summary>
        /// Each write replaces the whole file; the content is stored when the stream is disposed.
        /// </summary>
        public Stream GetCrossProjectStreamForWrite()
        {
            return new IsolatedStorageFileStream(_cross_project_file_name, FileMode.Create, FileAccess.Write, _iso_Store);
        }

        /// <summary>
        /// Null for an empty GUID, so there is nothing to write to.
        /// </summary>
        public Stream GetPerProjectStreamForWrite(string projectGuid)
        {
            if (string.IsNullOrEmpty(projectGuid))
            {
                return null;
            }
            return new IsolatedStorageFileStream(string.Format(_per_project_file_format, projectGuid), FileMode.Create, FileAccess.Write, _iso_Store);
        }

        private Stream GetStreamForRead(string file_name)
        {
            if (!_iso_Store.FileExists(file_name))
            {
                return null;
            }
            return new IsolatedStorageFileStream(file_name, FileMode.Open, FileAccess.Read, _iso_Store);
        }
    }
}
