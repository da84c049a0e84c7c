using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using AceMgdUtils;
using Autodesk.Electrical.AceDataStore.Common;
using Microsoft.Data.SqlClient;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// The connection to one database. ConnectionContext is the .mdb path in Access mode and the
    /// connection string in SQL Server mode; changing it while connected reconnects to the new
    /// database. The stores run their SQL through the internal members.
    /// </summary>
    public abstract class DbStore
    {
        private string _context;
        private readonly StringBuilder _errorLog = new StringBuilder();

        protected DbStore(string context)
        {
            _context = context;
        }

        public string ConnectionContext
        {
            get { return _context; }
            set
            {
                if (_context == value)
                    return;
                bool wasConnected = IsConnected;
                disconnect();
                _context = value;
                if (wasConnected)
                    connect();
            }
        }

        /// <summary>
        /// Connects unless already connected. False when there is no context; a database that
        /// cannot be opened raises an AceDataAccessException.
        /// </summary>
        public bool connect()
        {
            if (IsConnected)
                return true;
            if (string.IsNullOrEmpty(_context))
                return false;
            Open();
            return true;
        }

        public abstract void disconnect();

        /// <summary>Whether changes can be saved to the database.</summary>
        public abstract bool isWriteable();

        /// <summary>The errors of the commands run since the last call, one a line; the log is then emptied.</summary>
        public string getErrorLog()
        {
            string log = _errorLog.ToString();
            _errorLog.Clear();
            return log;
        }

        internal void LogError(string sql, Exception ex)
        {
            _errorLog.AppendLine(sql + ": " + ex.Message);
        }

        internal abstract bool IsConnected { get; }
        internal int CommandTimeout { get; set; } = -1;
        protected abstract void Open();

        /// <summary>Runs a query; args are bound to @p0, @p1, ...</summary>
        internal abstract DataTable Query(string sql, params object[] args);
        /// <summary>Runs a command; args are bound to @p0, @p1, ... Gives the number of rows changed.</summary>
        internal abstract int Execute(string sql, params object[] args);
        internal abstract List<string> TableNames();
        internal abstract List<string> IndexNames(string table);
        /// <summary>An empty table with the columns, sizes, AutoNumber flags and key of a table.</summary>
        internal abstract DataTable TableSchema(string table);

        /// <summary>
        /// Runs a command and logs a failure instead of raising it, as the non-query calls of the
        /// stores report success as a bool. Connection errors are still raised.
        /// </summary>
        internal bool TryExecute(string sql, params object[] args)
        {
            try
            {
                Execute(sql, args);
                return true;
            }
            catch (AceDbSqlException)
            {
                throw;
            }
            catch (AceDataAccessException ex)
            {
                LogError(sql, ex);
                return false;
            }
        }

        /// <summary>
        /// One row per column of a table: ColumnName, DataType (the .NET type), ColumnSize,
        /// AllowDBNull, IsAutoIncrement and IsKey.
        /// </summary>
        internal DataTable SchemaTable(string table)
        {
            DataTable columns = TableSchema(table);
            DataTable schema = new DataTable("SchemaTable");
            schema.Columns.Add("ColumnName", typeof(string));
            schema.Columns.Add("DataType", typeof(Type));
            schema.Columns.Add("ColumnSize", typeof(int));
            schema.Columns.Add("AllowDBNull", typeof(bool));
            schema.Columns.Add("IsAutoIncrement", typeof(bool));
            schema.Columns.Add("IsKey", typeof(bool));
            foreach (DataColumn col in columns.Columns)
            {
                schema.Rows.Add(col.ColumnName, col.DataType, ColumnSize(col), col.AllowDBNull, col.AutoIncrement,
                    Array.IndexOf(columns.PrimaryKey, col) >= 0);
            }
            return schema;
        }

        /// <summary>The size of a column as the engines give it: characters of a text, bytes of a number.</summary>
        private static int ColumnSize(DataColumn col)
        {
            if (col.DataType == typeof(string))
                return col.MaxLength > 0 ? col.MaxLength : int.MaxValue;
            if (col.DataType == typeof(short))
                return 2;
            if (col.DataType == typeof(byte) || col.DataType == typeof(bool))
                return 1;
            if (col.DataType == typeof(int))
                return 4;
            if (col.DataType == typeof(decimal))
                return 16;
            return 8;
        }
    }

    /// <summary>
    /// A database file opened through the Access engine.
    /// </summary>
    internal class AccessDbStore : DbStore
    {
        private readonly MDBAccessWrap _engine = new MDBAccessWrap();

        internal AccessDbStore(string path) : base(path)
        {
        }

        internal override bool IsConnected
        {
            get { return _engine.IsConnected(); }
        }

        protected override void Open()
        {
            if (!File.Exists(ConnectionContext))
                throw new AceDbSqlConnectionException("The database file " + ConnectionContext + " does not exist.", 0);
            if (!_engine.OpenDB(ConnectionContext))
                throw new AceDataAccessException("The database file " + ConnectionContext + " cannot be opened: it is damaged or no database.");
        }

        public override void disconnect()
        {
            _engine.CloseDB();
        }

        public override bool isWriteable()
        {
            try
            {
                if (!File.Exists(ConnectionContext) || (File.GetAttributes(ConnectionContext) & FileAttributes.ReadOnly) != 0)
                    return false;
                using (new FileStream(ConnectionContext, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                    return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        internal override DataTable Query(string sql, params object[] args)
        {
            return Run(sql, () => _engine.QueryTable(sql, args));
        }

        internal override int Execute(string sql, params object[] args)
        {
            return Run(sql, () => _engine.ExecuteCommand(sql, args));
        }

        internal override List<string> TableNames()
        {
            return Run("table names", () =>
            {
                List<string> names = new List<string>();
                _engine.TableNames(ref names);
                return names;
            });
        }

        internal override List<string> IndexNames(string table)
        {
            return Run(table, () => _engine.IndexNames(table));
        }

        internal override DataTable TableSchema(string table)
        {
            return Run(table, () => _engine.TableSchema(table));
        }

        /// <summary>Connects if needed and turns the engine's errors into AceDataAccessException.</summary>
        private T Run<T>(string what, Func<T> action)
        {
            if (!connect())
                throw new AceDataAccessException("No database is set.");
            try
            {
                return action();
            }
            catch (Exception ex) when (!(ex is AceDataAccessException))
            {
                throw new AceDataAccessException(ex.Message + " (" + what + ")", ex);
            }
        }
    }

    /// <summary>
    /// A database on a SQL Server, through Microsoft.Data.SqlClient.
    /// </summary>
    internal class SqlServerDbStore : DbStore
    {
        private SqlConnection _connection;

        internal SqlServerDbStore(string connectionString) : base(connectionString)
        {
        }

        internal override bool IsConnected
        {
            get { return _connection != null; }
        }

        protected override void Open()
        {
            SqlConnection connection = null;
            try
            {
                connection = new SqlConnection(ConnectionContext);
                connection.Open();
                _connection = connection;
            }
            catch (SqlException ex)
            {
                connection?.Dispose();
                throw SqlServerErrors.Translate(ex);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is InvalidOperationException)
            {
                connection?.Dispose();
                throw new AceDbSqlConnectionException(ex.Message, 0, ex);
            }
        }

        public override void disconnect()
        {
            if (_connection != null)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        /// <summary>Whether the login may insert, update and delete in this database.</summary>
        public override bool isWriteable()
        {
            DataTable dt = Query("SELECT HAS_PERMS_BY_NAME(DB_NAME(), 'DATABASE', 'INSERT') & HAS_PERMS_BY_NAME(DB_NAME(), 'DATABASE', 'UPDATE') & HAS_PERMS_BY_NAME(DB_NAME(), 'DATABASE', 'DELETE')");
            return dt.Rows.Count > 0 && !(dt.Rows[0][0] is DBNull) && Convert.ToInt32(dt.Rows[0][0]) == 1;
        }

        internal override DataTable Query(string sql, params object[] args)
        {
            return Run(() =>
            {
                using (SqlCommand cmd = Command(sql, args))
                using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                {
                    DataTable dt = new DataTable();
                    adapter.Fill(dt);
                    return dt;
                }
            });
        }

        internal override int Execute(string sql, params object[] args)
        {
            return Run(() =>
            {
                using (SqlCommand cmd = Command(sql, args))
                    return cmd.ExecuteNonQuery();
            });
        }

        internal override List<string> TableNames()
        {
            List<string> names = new List<string>();
            foreach (DataRow row in Query("SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_TYPE = 'BASE TABLE' ORDER BY TABLE_NAME").Rows)
                names.Add((string)row[0]);
            return names;
        }

        internal override List<string> IndexNames(string table)
        {
            List<string> names = new List<string>();
            foreach (DataRow row in Query("SELECT name FROM sys.indexes WHERE object_id = OBJECT_ID(@p0) AND name IS NOT NULL", table).Rows)
                names.Add((string)row[0]);
            return names;
        }

        internal override DataTable TableSchema(string table)
        {
            return Run(() =>
            {
                using (SqlCommand cmd = Command("SELECT * FROM " + SqlServerQueryBuilder.Quote(table) + " WHERE 1 = 0", null))
                using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                {
                    DataTable dt = new DataTable(table);
                    adapter.FillSchema(dt, SchemaType.Source);
                    return dt;
                }
            });
        }

        private SqlCommand Command(string sql, object[] args)
        {
            SqlCommand cmd = new SqlCommand(sql, _connection);
            if (CommandTimeout >= 0)
                cmd.CommandTimeout = CommandTimeout;
            for (int i = 0; args != null && i < args.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
            return cmd;
        }

        private T Run<T>(Func<T> action)
        {
            if (!connect())
                throw new AceDbSqlConnectionException("No connection string is set.", 0);
            try
            {
                return action();
            }
            catch (SqlException ex)
            {
                throw SqlServerErrors.Translate(ex);
            }
            catch (InvalidOperationException ex)
            {
                throw new AceDbSqlConnectionException(ex.Message, 0, ex);
            }
        }
    }

    /// <summary>
    /// Turns a server error into the exception the error dialogs tell apart, by its error number.
    /// </summary>
    internal static class SqlServerErrors
    {
        internal static AceDbSqlException Translate(SqlException ex)
        {
            int number = ex.Number;
            switch (number)
            {
                case 18456: // login failed
                case 18452: // login from an untrusted domain
                case 18486: // account locked out
                case 18487: // password expired
                case 18488: // password must be changed
                    return new AceDbSqlAuthenticationException(ex.Message, number, ex);
                case 4060: // cannot open the database of the login
                case 4064: // cannot open the user's default database
                case 911: // database does not exist
                case 942: // database is offline
                    return new AceDbSqlDbInaccessibleException(ex.Message, number, ex);
                case 229: // permission denied on an object
                case 230: // permission denied on a column
                case 262: // permission denied in the database
                case 297: // the user has no permission
                case 300: // permission denied
                    return new AceDbSqlPermissionDeniedException(ex.Message, number, ex);
                case -2: // command timeout
                    return new AceDbSqlTimeoutException(ex.Message, number, ex);
                case -1: // no connection could be made
                case 2:
                case 53: // server not found
                case 40:
                case 10060:
                case 10061:
                case 11001:
                case 233:
                    return new AceDbSqlConnectionException(ex.Message, number, ex);
                default:
                    return new AceDbSqlException(ex.Message, number, ex);
            }
        }
    }
}
