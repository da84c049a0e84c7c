using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using AceMgdUtils;
using Autodesk.Electrical.AceDataStore.Common;
using Microsoft.Data.Sql;
using Microsoft.Data.SqlClient;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// What the database settings dialog asks of a database server: whether it can be reached,
    /// its databases, and the servers on the network.
    /// </summary>
    public class DatabaseConfigurationService
    {
        private readonly DbStoreMode _mode;

        public DatabaseConfigurationService(DbStoreMode mode)
        {
            _mode = mode;
        }

        /// <summary>
        /// Opens and closes a connection: a connection string in SQL Server mode, a database file
        /// in Access mode. A server error is raised as the AceDbSql exception of its kind.
        /// </summary>
        public bool TryToConnect(string connectionString)
        {
            if (_mode != DbStoreMode.SQLServer)
            {
                MDBAccessWrap engine = new MDBAccessWrap();
                bool opened = File.Exists(connectionString) && engine.OpenDB(connectionString);
                engine.CloseDB();
                return opened;
            }
            try
            {
                using (SqlConnection connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    return true;
                }
            }
            catch (SqlException ex)
            {
                throw SqlServerErrors.Translate(ex);
            }
        }

        /// <summary>The user databases of the server; false in Access mode, which has no server.</summary>
        public bool GetDatabaseNames(string connectionString, ref List<string> names)
        {
            if (_mode != DbStoreMode.SQLServer)
                return false;
            SqlServerDbStore server = new SqlServerDbStore(connectionString);
            try
            {
                if (names == null)
                    names = new List<string>();
                foreach (DataRow row in server.Query("SELECT name FROM sys.databases WHERE database_id > 4 ORDER BY name").Rows)
                    names.Add((string)row[0]);
                return true;
            }
            finally
            {
                server.disconnect();
            }
        }

        /// <summary>The SQL Server instances the network announces, as server\instance.</summary>
        public IEnumerable<string> GetAvailableSqlServerInstances()
        {
            List<string> instances = new List<string>();
            foreach (DataRow row in SqlDataSourceEnumerator.Instance.GetDataSources().Rows)
            {
                string server = row["ServerName"] as string;
                string instance = row["InstanceName"] as string;
                instances.Add(string.IsNullOrEmpty(instance) ? server : server + "\\" + instance);
            }
            return instances;
        }

        public Task<IEnumerable<string>> GetAvailableSqlServerInstancesAsync()
        {
            return Task.Run(() => GetAvailableSqlServerInstances());
        }
    }
}
