using System;
using System.IO;
using AceMgdUtils;

namespace Tests.DataLayer
{
    /// <summary>
    /// Makes a database file from one of the data layer's SQL scripts (sql/*.sql beside the test
    /// assembly), through the Access engine replacement: an empty file is an empty SQLite database.
    /// </summary>
    internal static class SampleDatabase
    {
        internal static string Make(string script, string extraSql = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "datalayer-tests");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, Guid.NewGuid().ToString("N") + ".mdb");
            File.WriteAllBytes(path, new byte[0]);
            MDBAccessWrap engine = new MDBAccessWrap();
            engine.OpenDB(path);
            string dllDir = AppDomain.CurrentDomain.BaseDirectory;
            engine.ExecuteCommand(File.ReadAllText(Path.Combine(dllDir, "sql", script)));
            if (extraSql != null)
                engine.ExecuteCommand(extraSql);
            engine.CloseDB();
            return path;
        }
    }
}
