/*
 * Declares the COM-callable calls that add or remove watched files and that start or stop every
 * watcher at once.
 */
using System;
using System.Runtime.InteropServices;

namespace FenveBex
{
    [Guid(FenveBexGuid.GUID_ICalsaLor)]
    public interface ICalsaLor
    {   
        bool addFile(string fileNameAndPath); 
        bool removeFile(string fileNameAndPath);  
        bool removeAllFiles();     
        void startMonitoring();   
        void stopMonitoring();
        void testFire();
    };
}
