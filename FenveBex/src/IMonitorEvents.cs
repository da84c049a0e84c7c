/*
 * Defines the dispatch interface through which COM clients receive file events, along with the
 * change kinds and the delegates behind the watcher's events.
 */
using System;
using System.Runtime.InteropServices;

namespace FenveBex
{
    [Guid(FenveBexGuid.GUID_IMonitorEvents)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IMonitorEvents
    {
        [DispId(1)]
        void fileChanged(string file, MonitorChangeType changeType);

        [DispId(2)]
        void fileRenamed(string file, string oldFile);
    };

    public enum MonitorChangeType
    {
        Changed,
        Created,
        Deleted,
        Renamed,
        /// <summary>
        /// Sent instead of Changed when a change flips the file's read-only attribute.
        /// </summary>
        ReadOnly_on,
        ReadOnly_off
    };

    public delegate void fileChangedDelegate(string file, MonitorChangeType changeType);
    public delegate void fileRenamedDelegate(string file, string oldFile);
}
