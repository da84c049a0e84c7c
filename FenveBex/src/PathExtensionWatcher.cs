/*
 * Shares one FileSystemWatcher among watched files with the same directory and extension, counted
 * in numUsing.
 */
using System.IO;

namespace FenveBex
{
    class PathExtensionWatcher
    {
        public string path;
        public string ext;
        public int numUsing;
        public FileSystemWatcher watcher;
    };
}
