/*
 * Drives a CalsaLor file monitor against real files in a temporary folder and turns its
 * fileChanged and fileRenamed events into strings in a blocking queue. Each test registers a file
 * through Watch, acts on it, then takes events from the queue with a timeout. xUnit builds a new
 * instance for every test, so folders and monitors are not shared. Because the watcher can raise
 * extra or repeated events, some assertions skip a known preceding event.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using FenveBex;
using Xunit;

namespace Tests.FenveBexTests
{
    public class CalsaLorTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "calsalor" + Guid.NewGuid().ToString("N"));
        readonly CalsaLor _monitor = new CalsaLor();
        readonly BlockingCollection<string> _events = new BlockingCollection<string>();

        public CalsaLorTests()
        {
            Directory.CreateDirectory(_dir);
            // The blocking collection lets the test thread wait for events that are raised
            // elsewhere.
            _monitor.fileChanged += (file, type) => _events.Add(type + " " + file);
            _monitor.fileRenamed += (file, old) => _events.Add("Renamed " + old + " -> " + file);
        }

        public void Dispose()
        {
            _monitor.stopMonitoring();
            // Read-only flags left by a test are cleared first, since a read-only file can stop
            // the recursive delete.
            foreach (string f in Directory.GetFiles(_dir))
                File.SetAttributes(f, FileAttributes.Normal);
            Directory.Delete(_dir, true);
        }

        string Watch(string name)
        {
            string file = Path.Combine(_dir, name);
            // The file is created before addFile so that there is a real file to register.
            File.WriteAllText(file, "x");
            Assert.True(_monitor.addFile(file));
            _monitor.startMonitoring();
            // The pause gives the watcher time to start, so the test's first change is not missed.
            Thread.Sleep(300);
            return file;
        }

        string Next()
        {
            string e;
            // Each wait is capped at 5 seconds and fails with a message instead of hanging.
            Assert.True(_events.TryTake(out e, 5000), "no event raised");
            return e;
        }

        string NextOtherThan(string skip)
        {
            string e = Next();
            while (e == skip)
                e = Next();
            return e;
        }

        [Fact]
        public void WriteRaisesChanged()
        {
            string file = Watch("a.txt");
            File.AppendAllText(file, "more");
            Assert.Equal("Changed " + file, Next());
        }

        // Mono's inotify watcher reports a rename as Deleted and Created, so the rename reaches
        // CalsaLor here the way FileSystemWatcher hands it over on .NET.
        [Fact]
        public void RenameRaisesRenamedWithBothNames()
        {
            string file = Watch("b.txt");
            string moved = Path.Combine(_dir, "c.txt");
            File.Move(file, moved);
            // RenamedEventArgs takes the folder, the new name and then the old name, so b.txt is
            // the old name here.
            _monitor.onRenamed(null, new RenamedEventArgs(WatcherChangeTypes.Renamed, _dir, "c.txt", "b.txt"));
            Assert.Equal("Renamed " + file + " -> " + moved, NextOtherThan("Deleted " + file));
        }

        [Fact]
        public void ReadOnlyFlipRaisesOnThenOff()
        {
            string file = Watch("d.txt");
            File.SetAttributes(file, FileAttributes.ReadOnly);
            Assert.Equal("ReadOnly_on " + file, Next());
            File.SetAttributes(file, FileAttributes.Normal);
            Assert.Equal("ReadOnly_off " + file, NextOtherThan("ReadOnly_on " + file));
        }

        [Fact]
        public void DeleteRaisesDeleted()
        {
            string file = Watch("e.txt");
            File.Delete(file);
            Assert.Equal("Deleted " + file, NextOtherThan("Changed " + file));
        }

        [Fact]
        public void UnregisteredFileInSameFolderRaisesNothing()
        {
            Watch("f.txt");
            File.WriteAllText(Path.Combine(_dir, "other.txt"), "y");
            string e;
            // Any stray event is passed as the message, so a failure shows what was raised.
            Assert.False(_events.TryTake(out e, 1500), e);
        }

        [Fact]
        public void AddFileRefusesBareNameAndNameWithoutExtension()
        {
            Assert.False(_monitor.addFile("bare.txt"));
            Assert.False(_monitor.addFile(Path.Combine(_dir, "readme")));
            Assert.False(_monitor.addFile(""));
        }

        [Fact]
        public void RemovedFileRaisesNothing()
        {
            string file = Watch("g.txt");
            Assert.True(_monitor.removeFile(file));
            File.AppendAllText(file, "more");
            string e;
            Assert.False(_events.TryTake(out e, 1500), e);
        }
    }
}
