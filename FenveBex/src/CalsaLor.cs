using System;
using System.Collections.Generic;
using System.Linq;

using System.Collections;
using System.Runtime.InteropServices;
using System.IO;

namespace FenveBex
{
    /// <summary>
    /// Events declared here are raised to COM clients through IMonitorEvents, matched by name.
    /// </summary>
    [ComSourceInterfaces(typeof(IMonitorEvents))]
    [ProgId(FenveBexGuid.PROGID_CalsaLor)]
    [Guid(FenveBexGuid.GUID_CalsaLor)]
    public class CalsaLor : ICalsaLor
    {
        protected ArrayList _fileList;
        protected ArrayList _pathExtensionList;

        protected bool _monitoring;

        // We are seeing COM errors if we fire events while an application is in edit mode
        protected int _appBusyErrorRetry;
        /// <summary>
        /// With WAIT_TIME in milliseconds, one event can wait up to 100 x 100 ms, about ten
        /// seconds, before giving up.
        /// </summary>
        protected const int MAX_BUSY_RETRIES = 100;
        protected const int WAIT_TIME = 100;

        public event fileChangedDelegate fileChanged;
        public event fileRenamedDelegate fileRenamed;

        public CalsaLor()
        {
            _fileList = new ArrayList();
            _pathExtensionList = new ArrayList();
            _monitoring = false;
            _appBusyErrorRetry = 0;

        }

        public bool addFile(string fileNameAndPath)
        {
            // A null argument throws here, not false; only an empty string returns false.
            if (fileNameAndPath.Length <= 0) {
                return false;
            }

            // First store the file off
            string lowerFileNameAndPath;

            // Lower-casing makes matches case-insensitive; every lookup and every event path is
            // compared after ToLower.
            lowerFileNameAndPath = fileNameAndPath.ToLower();

            string path = System.IO.Path.GetDirectoryName(lowerFileNameAndPath);
            string ext = System.IO.Path.GetExtension(lowerFileNameAndPath);

            // A bare file name has no directory and a name like "readme" has no extension; neither
            // can get a watcher, so both are rejected.
            if (path.Length <= 0 || ext.Length <= 0)
            {
                return false;
            }

            foreach(FileNameReadOnlyPair pair in _fileList) {
                // A duplicate returns true without touching the use count, so one removeFile
                // undoes any number of adds of the same path.
                if (pair.fileNameAndPath == lowerFileNameAndPath) {
                    // The file is already in the list
                    return true;
                }
            }

            FileNameReadOnlyPair newPair = new FileNameReadOnlyPair();
            newPair.fileNameAndPath = lowerFileNameAndPath;
            if (File.Exists(lowerFileNameAndPath))
            {
                newPair.ReadOnlyAttrib = (((int)File.GetAttributes(lowerFileNameAndPath) & (int)FileAttributes.ReadOnly) == (int)FileAttributes.ReadOnly);
            } else {
                // A missing file counts as writable; creating it later raises Created, not a
                // read-only change.
                newPair.ReadOnlyAttrib = false;
            }

            // Now try to extract the path and extension

            bool pathExtFound;

            pathExtFound = false;
            // The loop does not stop on a match, so any duplicate entries would all be counted.
            for (int i = 0; i < _pathExtensionList.Count; i++)
            {
                if (_pathExtensionList[i].GetType() == typeof(PathExtensionWatcher))
                {
                    PathExtensionWatcher pair = (PathExtensionWatcher)_pathExtensionList[i];
                    if (pair.path == path && pair.ext == ext)
                    {
                        pathExtFound = true;
                        // Increment the "use" count
                        pair.numUsing++;
                    }
                }
            }

            if (!pathExtFound)
            {
                // If not we will need to add a new watcher for this
                // path/extension
                PathExtensionWatcher pair = new PathExtensionWatcher();

                // A filter such as "*.txt" covers every file with that extension in the directory;
                // the handlers drop events for files not registered.
                string filter = string.Format("*{0}", ext);
                pair.watcher = new FileSystemWatcher(path, filter);
                // FileName brings create, delete and rename; Attributes brings read-only changes;
                // LastWrite brings saves.
                pair.watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Attributes | NotifyFilters.LastWrite;
                pair.watcher.Created += new FileSystemEventHandler(onChanged);
                pair.watcher.Deleted += new FileSystemEventHandler(onChanged);
                pair.watcher.Renamed += new RenamedEventHandler(onRenamed);
                pair.watcher.Changed += new FileSystemEventHandler(onChanged);

                pair.path = path;
                pair.ext = ext;
                pair.numUsing = 1;
                _pathExtensionList.Add(pair);

                // A watcher added while monitoring is already on must be started here, since
                // startMonitoring only starts the watchers present at that time.
                if (_monitoring) {
                    pair.watcher.EnableRaisingEvents = true;
                }
            }

            _fileList.Add(newPair);

            return true;
        }

        /// <summary>
        /// Callback from FileSystemWatcher that will decide how to handle the event, if it is of interest to us
        /// <param name="e"> FileSystemEventArgs from FileSystemWatcher about the file-system event </param>
        /// </summary>
        protected void onChangedHandler(FileSystemEventArgs e)
        {
            // We have an event we need to handle. In our case we are only interested in files that 
            // we are monitoring. We already handled the case for new/changed files events

            FileNameReadOnlyPair foundPair = null;

            foreach (FileNameReadOnlyPair pair in _fileList) {
                // The loop keeps the last match, but addFile allows only one entry per path.
                if (e.FullPath.ToLower() == pair.fileNameAndPath) {
                    foundPair = pair;
                    
                }
            }

            // Events for other files matching the extension filter end here.
            if (foundPair == null) {
                return;
            }

            switch (e.ChangeType) {
                case WatcherChangeTypes.Deleted:
                    // Invoke throws NullReferenceException when no client has subscribed; the
                    // catch in onChanged swallows it.
                    fileChanged.Invoke(foundPair.fileNameAndPath, MonitorChangeType.Deleted);
                    break;

                case WatcherChangeTypes.Created:
                    fileChanged.Invoke(foundPair.fileNameAndPath, MonitorChangeType.Created);
                    break;

                case WatcherChangeTypes.Changed:
                    // Determine if the NT Read-Only file attribute was set.
                    // Trace files manage the ReadOnly attribute intelligently to allow multiuser access.
                    // Even when saved from different application instances a trace file will remain readable.
                    // However if there are multiple-users simultaneously editing the same file, the last
                    // to save will make the file temporarily ReadOnly.  We want to notify the application
                    // of such events because only one person should be actively editing at once.

                    if (File.Exists(e.FullPath)) {
                        // Only a change in the read-only bit is reported as ReadOnly_on or
                        // ReadOnly_off; any other change is reported as Changed.
                        if (foundPair.ReadOnlyAttrib != (((int)File.GetAttributes(e.FullPath) & (int)FileAttributes.ReadOnly) == (int)FileAttributes.ReadOnly)) {
                            foundPair.ReadOnlyAttrib = (((int)File.GetAttributes(e.FullPath) & (int)FileAttributes.ReadOnly) == (int)FileAttributes.ReadOnly);

                            if (foundPair.ReadOnlyAttrib) {
                                fileChanged.Invoke(foundPair.fileNameAndPath, MonitorChangeType.ReadOnly_on);
                            } else {
                                fileChanged.Invoke(foundPair.fileNameAndPath, MonitorChangeType.ReadOnly_off);
                            }
                        } else {
                            fileChanged.Invoke(foundPair.fileNameAndPath, MonitorChangeType.Changed);
                        }
                    }

                    break;
            }


        }

        /// <summary>
        /// FileSystemWatcher calls this on a thread-pool thread. COM errors are retried; every
        /// other exception is dropped, so watcher events never throw.
        /// </summary>
        public void onChanged(object source, FileSystemEventArgs e)
        {
            bool okOnRetry = false;
            while (!okOnRetry)
            {
                try
                {
                    onChangedHandler(e);
                    okOnRetry = true;
                }
                catch (COMException com)
                {
                    // 0x8001010A is RPC_E_SERVERCALL_RETRYLATER, the client being busy. The retry
                    // count is shared, so it is reset after each event.
                    if (_appBusyErrorRetry < MAX_BUSY_RETRIES && com.ErrorCode == unchecked((int)0x8001010A))
                    {
                        // If we are busy put us to sleep for a bit and retry
                        System.Threading.Thread.Sleep(WAIT_TIME);
                        _appBusyErrorRetry++;
                    }
                    else
                    {
                        okOnRetry = true;
                    }
                }
                catch (Exception)
                {
                    okOnRetry = true;
                }
            }

            // Reset so the next event gets the full retry budget.
            _appBusyErrorRetry = 0;

        }

        public void onRenamed(object source, RenamedEventArgs e)
        {
            // Since we are dealing with COM data objects, calling the app could cause the thread to go busy,
            // thus we need to retry while this is occurring.

            foreach (FileNameReadOnlyPair pair in _fileList) {
                // A rename is reported if either the new or the old name is registered, but the
                // list entry keeps the old name.
                if (e.FullPath.ToLower() == pair.fileNameAndPath || e.OldFullPath.ToLower() == pair.fileNameAndPath) {
                    bool okOnRetry = false;
                    while (!okOnRetry)
                    {
                        try
                        {
                            // Both names are reported lower-cased, to match the form stored by
                            // addFile.
                            fileRenamed.Invoke(e.FullPath.ToLower(), e.OldFullPath.ToLower());
                            okOnRetry = true;
                        }
                        catch (COMException com)
                        {
                            if (_appBusyErrorRetry < MAX_BUSY_RETRIES && com.ErrorCode == unchecked((int)0x8001010A))
                            {
                                // If we are busy put us to sleep for a bit and retry
                                System.Threading.Thread.Sleep(WAIT_TIME);
                                _appBusyErrorRetry++;
                            }
                            else
                            {
                                okOnRetry = true;
                            }
                        }
                        catch (Exception)
                        {
                            okOnRetry = true;
                        }
                    }

                    _appBusyErrorRetry = 0;
                    // Stop after one match so a single rename raises only one event.
                    break;
                }
            }


          
        }

        public bool removeFile(string fileNameAndPath)
        {

            // A null argument throws here, as in addFile.
            if (fileNameAndPath.Length <= 0) {
                return false;
            }

            string lowerFileNameAndPath;

            lowerFileNameAndPath = fileNameAndPath.ToLower();

            FileNameReadOnlyPair foundPair = null;
            foreach (FileNameReadOnlyPair filePair in _fileList) {
                if (filePair.fileNameAndPath == lowerFileNameAndPath) {
                    foundPair = filePair;
                }
            }

            if (foundPair == null) {
                return false;
            }

            // The file entry is removed before the watcher count, so a later add starts clean.
            _fileList.Remove(foundPair);

            string path = System.IO.Path.GetDirectoryName(lowerFileNameAndPath);
            string ext = System.IO.Path.GetExtension(lowerFileNameAndPath);

            // Now try to extract the path and extension

            for (int i = 0; i < _pathExtensionList.Count; i++)
            {
                if (_pathExtensionList[i].GetType() == typeof(PathExtensionWatcher))
                {
                    PathExtensionWatcher pair = (PathExtensionWatcher)_pathExtensionList[i];
                    if (pair.path == path && pair.ext == ext)
                    {
                        if (pair.numUsing > 1)
                        {
                            // If we have more then one using this track count
                            pair.numUsing--;
                        }
                        else
                        {
                            // Otherwise we should remove it
                            pair.watcher.EnableRaisingEvents = false;
                            // After RemoveAt the loop goes on and skips the next item; that is
                            // harmless only while each directory and extension pair is listed
                            // once.
                            _pathExtensionList.RemoveAt(i);
                        }
                    }
                }
            }


            return true;
        }

        public bool removeAllFiles()
        {
            // Watchers are disabled and disposed before the lists are dropped.
            foreach (PathExtensionWatcher watcher in _pathExtensionList)
            {
                watcher.watcher.EnableRaisingEvents = false;
                watcher.watcher.Dispose();
            }
            _fileList = new ArrayList();
            _pathExtensionList = new ArrayList();

            return true;
        }

        public void startMonitoring()
        {
            // Every item is cast to PathExtensionWatcher; addFile adds only that type.
            foreach (PathExtensionWatcher watcher in _pathExtensionList)
            {
                watcher.watcher.EnableRaisingEvents = true;
            }

            _monitoring = true;
        }

        public void stopMonitoring()
        {
            foreach (PathExtensionWatcher watcher in _pathExtensionList)
            {
                watcher.watcher.EnableRaisingEvents = false;
            }

            _monitoring = false;
        }

        /// <summary>
        /// Raises both events with fixed values to test client hookup; throws if no client has
        /// subscribed.
        /// </summary>
        public void testFire()
        {
            fileRenamed("newfile", "oldFile");
            fileChanged("file", MonitorChangeType.Changed);
        }

    };
}
