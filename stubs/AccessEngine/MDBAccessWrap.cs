// Replacement for the Access (Jet) engine wrapper of the electrical product: the .mdb file is opened
// as an SQLite database through Mono.Data.Sqlite, and the Access-only statements that callers send
// are translated in TranslateSql. Other files of this partial class add members for other callers.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace AceMgdUtils
{
    public partial class MDBAccessWrap
    {
        private SqliteConnection conn;

        public MDBAccessWrap()
        {
        }

        /// <summary>
        /// Opens an existing database file. A missing file, or one that is no database, gives false.
        /// </summary>
        public bool OpenDB(string path)
        {
            CloseDB();
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return false;
            try
            {
                SqliteConnectionStringBuilder csb = new SqliteConnectionStringBuilder();
                csb.DataSource = path;
                csb.FailIfMissing = true;
                conn = new SqliteConnection(csb.ConnectionString);
                conn.Open();
                // SQLite reads the file only on the first statement.
                using (SqliteCommand cmd = new SqliteCommand("SELECT count(*) FROM sqlite_master", conn))
                    cmd.ExecuteScalar();
                return true;
            }
            catch (Exception)
            {
                CloseDB();
                return false;
            }
        }

        public bool IsConnected()
        {
            return conn != null;
        }

        public void CloseDB()
        {
            if (conn != null)
            {
                conn.Dispose();
                conn = null;
            }
        }

        /// <summary>
        /// Runs one statement, after translation, in one transaction. False on any error, with
        /// nothing of the statement applied.
        /// </summary>
        public bool ExecuteSQL(string sql)
        {
            // Access takes no empty column name, which SQLite would.
            if (conn == null || Regex.IsMatch(sql, @"\bCOLUMN\s+\[\s*\]", RegexOptions.IgnoreCase))
                return false;
            try
            {
                using (SqliteTransaction tr = conn.BeginTransaction())
                {
                    foreach (string statement in TranslateSql(sql))
                    {
                        using (SqliteCommand cmd = new SqliteCommand(statement, conn, tr))
                            cmd.ExecuteNonQuery();
                    }
                    tr.Commit();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Appends the names of the user tables.
        /// </summary>
        public void TableNames(ref List<string> names)
        {
            using (SqliteCommand cmd = new SqliteCommand(
                "SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite!_%' ESCAPE '!' ORDER BY name", conn))
            using (SqliteDataReader rd = cmd.ExecuteReader())
            {
                while (rd.Read())
                    names.Add(rd.GetString(0));
            }
        }

        /// <summary>
        /// Puts the whole table into ds.Tables[0], typed by the declared column types (see
        /// ColumnType). The where, order and limit arguments are not used by any caller.
        /// </summary>
        public bool GetRecords(string table, string where, string order, string limit, ref DataSet ds)
        {
            try
            {
                DataTable dt = new DataTable(table);
                foreach (string[] col in Columns(table))
                    dt.Columns.Add(col[0], ColumnType(col[1]));
                using (SqliteCommand cmd = new SqliteCommand("SELECT * FROM " + Quote(table), conn))
                using (SqliteDataReader rd = cmd.ExecuteReader())
                {
                    object[] values = new object[dt.Columns.Count];
                    while (rd.Read())
                    {
                        for (int i = 0; i < values.Length; i++)
                        {
                            object v = rd.GetValue(i);
                            values[i] = v is DBNull ? v : Convert.ChangeType(v, dt.Columns[i].DataType, CultureInfo.InvariantCulture);
                        }
                        dt.Rows.Add(values);
                    }
                }
                ds.Tables.Add(dt);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool DeleteTable(string table)
        {
            return ExecuteSQL("DROP TABLE " + Quote(table));
        }

        /// <summary>
        /// Turns one Access statement into the SQLite statements that do the same:
        /// - SELECT * INTO [New] FROM [Old]: a new table with the columns and declared types of Old
        ///   (no key, as in Access), filled from Old;
        /// - ALTER TABLE [T] ADD PRIMARY KEY (cols): a unique index on the columns;
        /// - SELECT [DISTINCT] TOP n ...: the same query with LIMIT n at its end;
        /// - CREATE TABLE: a COUNTER (AutoNumber) key becomes INTEGER PRIMARY KEY AUTOINCREMENT, which
        ///   numbers new rows and never reuses a number, and text columns compare ignoring case;
        /// - DROP INDEX [I] ON [T]: DROP INDEX [I].
        /// Any other statement is passed on as it is.
        /// </summary>
        protected List<string> TranslateSql(string sql)
        {
            List<string> result = new List<string>();
            Match m = Regex.Match(sql, @"^\s*SELECT\s+\*\s+INTO\s+" + Name + @"\s+FROM\s+" + Name + @"\s*;?\s*$", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                string cols = "";
                foreach (string[] col in Columns(Unquote(m.Groups[2].Value)))
                    cols += (cols.Length > 0 ? ", " : "") + Quote(col[0]) + " " + col[1];
                result.Add("CREATE TABLE " + m.Groups[1].Value + " (" + cols + ")");
                result.Add("INSERT INTO " + m.Groups[1].Value + " SELECT * FROM " + m.Groups[2].Value);
                return result;
            }
            m = Regex.Match(sql, @"^\s*ALTER\s+TABLE\s+" + Name + @"\s+ADD\s+PRIMARY\s+KEY\s*\(([^)]*)\)\s*;?\s*$", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                result.Add("CREATE UNIQUE INDEX " + Quote(Unquote(m.Groups[1].Value) + "_PrimaryKey") + " ON " + m.Groups[1].Value + " (" + m.Groups[2].Value + ")");
                return result;
            }
            m = Regex.Match(sql, @"^\s*SELECT\s+(DISTINCT\s+)?TOP\s+\(?\s*(\d+)\s*\)?\s+(.*?)\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (m.Success)
            {
                result.Add("SELECT " + m.Groups[1].Value + m.Groups[3].Value + " LIMIT " + m.Groups[2].Value);
                return result;
            }
            if (Regex.IsMatch(sql, @"^\s*CREATE\s+TABLE\s", RegexOptions.IgnoreCase))
            {
                string create = Regex.Replace(sql, @"(?<!\[)\bCOUNTER\b(?!\])(\s+PRIMARY\s+KEY)?", c => c.Groups[1].Success ? "INTEGER PRIMARY KEY AUTOINCREMENT" : "INTEGER", RegexOptions.IgnoreCase);
                result.Add(Regex.Replace(create, @"(?<!\[)\b(TEXT|CHAR|VARCHAR|MEMO|LONGTEXT)\b(\s*\(\s*\d+\s*\))?(?!\])", "$0 COLLATE NOCASE", RegexOptions.IgnoreCase));
                return result;
            }
            m = Regex.Match(sql, @"^\s*DROP\s+INDEX\s+" + Name + @"\s+ON\s+" + Name + @"\s*;?\s*$", RegexOptions.IgnoreCase);
            if (m.Success)
            {
                result.Add("DROP INDEX " + m.Groups[1].Value);
                return result;
            }
            result.Add(sql);
            return result;
        }

        /// <summary>A table name as Access writes it: in brackets, or a plain word.</summary>
        private const string Name = @"(\[[^\]]+\]|[^\s\[\]()]+)";

        private static string Quote(string name)
        {
            return "[" + name + "]";
        }

        private static string Unquote(string name)
        {
            return name.TrimStart('[').TrimEnd(']');
        }

        /// <summary>
        /// Name and declared type of each column of a table, in order.
        /// </summary>
        private List<string[]> Columns(string table)
        {
            List<string[]> cols = new List<string[]>();
            using (SqliteCommand cmd = new SqliteCommand("SELECT name, type FROM pragma_table_info(@table)", conn))
            {
                cmd.Parameters.AddWithValue("@table", table);
                using (SqliteDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                        cols.Add(new string[] { rd.GetString(0), rd.GetString(1) });
                }
            }
            if (cols.Count == 0)
                throw new ArgumentException("no such table: " + table);
            return cols;
        }

        /// <summary>
        /// The .NET type of a declared column type, by SQLite's affinity rules: INT gives Int64,
        /// CHAR, CLOB, TEXT or no type give String, anything else (REAL, DOUBLE, NUMBER...) Double.
        /// </summary>
        private static Type ColumnType(string declared)
        {
            string t = declared.ToUpperInvariant();
            if (t.Contains("INT"))
                return typeof(long);
            if (t.Contains("CHAR") || t.Contains("CLOB") || t.Contains("TEXT") || t.Length == 0)
                return typeof(string);
            return typeof(double);
        }
    }
}
