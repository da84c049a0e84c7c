using System;

namespace FenveBex
{
    /// <summary>
    /// Example client of CalsaLor: watches the files named on the command line and prints each
    /// event until Enter is pressed or the input ends.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            CalsaLor monitor = new CalsaLor();
            monitor.fileChanged += (file, changeType) => Console.WriteLine("{0} {1}", changeType, file);
            monitor.fileRenamed += (file, oldFile) => Console.WriteLine("Renamed {0} -> {1}", oldFile, file);
            foreach (string file in args)
            {
                if (!monitor.addFile(System.IO.Path.GetFullPath(file)))
                    Console.Error.WriteLine("Not watched: {0}", file);
            }
            monitor.startMonitoring();
            Console.WriteLine("Watching {0} file(s); press Enter to stop.", args.Length);
            Console.ReadLine();
            monitor.stopMonitoring();
            return 0;
        }
    }
}
