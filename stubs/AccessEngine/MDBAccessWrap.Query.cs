// Replacement for the Access (Jet) engine wrapper, part used by the catalog and footprint stores:
// queries with parameters into DataTables typed as the Access engine types its columns (Long
// Integer and AutoNumber as Int32, Integer as Int16, Double, Text as String of its size, Yes/No,
// Date/Time, Currency), and the column layout of a table.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace AceMgdUtils
{
    public partial class MDBAccessWrap
    {
        /// <summary>
        /// Runs a query, after translation, with the values args bound to @p0, @p1, ... Errors are
        /// thrown.
        /// </summary>
        public DataTable QueryTable(string sql, params object[] args)
        {
            List<string> statements = TranslateSql(sql);
            using (SqliteCommand cmd = Command(statements[statements.Count - 1], args))
            using (SqliteDataReader rd = cmd.ExecuteReader())
            {
                DataTable dt = new DataTable();
                for (int i = 0; i < rd.FieldCount; i++)
                {
                    DataColumn col = new DataColumn(UniqueName(dt, rd.GetName(i)));
                    SetAccessType(col, rd.GetDataTypeName(i), false);
                    dt.Columns.Add(col);
                }
                List<object[]> rows = new List<object[]>();
                while (rd.Read())
                {
                    object[] values = new object[rd.FieldCount];
                    rd.GetValues(values);
                    rows.Add(values);
                }
                // A column of an expression has no declared type: its first value decides.
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    if (rd.GetDataTypeName(i).Length > 0)
                        continue;
                    object first = rows.Find(r => !(r[i] is DBNull))?[i];
                    if (first is long)
                        dt.Columns[i].DataType = rows.TrueForAll(r => r[i] is DBNull || ((long)r[i] >= int.MinValue && (long)r[i] <= int.MaxValue)) ? typeof(int) : typeof(long);
                    else if (first is double)
                        dt.Columns[i].DataType = typeof(double);
                    else if (first is byte[])
                        dt.Columns[i].DataType = typeof(byte[]);
                }
                foreach (object[] values in rows)
                {
                    for (int i = 0; i < values.Length; i++)
                        values[i] = ToColumnType(values[i], dt.Columns[i].DataType);
                    dt.Rows.Add(values);
                }
                dt.AcceptChanges();
                return dt;
            }
        }

        /// <summary>
        /// Runs one statement, after translation, with the values args bound to @p0, @p1, ...; gives
        /// the number of rows changed. Errors are thrown, with nothing of the statement applied.
        /// </summary>
        public int ExecuteCommand(string sql, params object[] args)
        {
            int changed = 0;
            using (SqliteTransaction tr = conn.BeginTransaction())
            {
                foreach (string statement in TranslateSql(sql))
                {
                    using (SqliteCommand cmd = Command(statement, args))
                    {
                        cmd.Transaction = tr;
                        changed += cmd.ExecuteNonQuery();
                    }
                }
                tr.Commit();
            }
            return changed;
        }

        /// <summary>
        /// An empty table with the columns of a table, typed as the Access engine types them, with
        /// their sizes, AutoNumber flag and primary key. A missing table is an error.
        /// </summary>
        public DataTable TableSchema(string table)
        {
            DataTable dt = new DataTable(table);
            List<DataColumn> key = new List<DataColumn>();
            using (SqliteCommand cmd = new SqliteCommand("SELECT name, type, \"notnull\", pk FROM pragma_table_info(@table) ORDER BY cid", conn))
            {
                cmd.Parameters.AddWithValue("@table", table);
                using (SqliteDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                    {
                        DataColumn col = new DataColumn(rd.GetString(0));
                        bool pk = Convert.ToInt64(rd.GetValue(3)) > 0;
                        SetAccessType(col, rd.GetString(1), pk);
                        col.AllowDBNull = Convert.ToInt64(rd.GetValue(2)) == 0 && !pk;
                        dt.Columns.Add(col);
                        if (pk)
                            key.Add(col);
                    }
                }
            }
            if (dt.Columns.Count == 0)
                throw new ArgumentException("no such table: " + table);
            dt.PrimaryKey = key.ToArray();
            return dt;
        }

        /// <summary>The names of the indexes of a table.</summary>
        public List<string> IndexNames(string table)
        {
            List<string> names = new List<string>();
            using (SqliteCommand cmd = new SqliteCommand("SELECT name FROM pragma_index_list(@table)", conn))
            {
                cmd.Parameters.AddWithValue("@table", table);
                using (SqliteDataReader rd = cmd.ExecuteReader())
                {
                    while (rd.Read())
                        names.Add(rd.GetString(0));
                }
            }
            return names;
        }

        private SqliteCommand Command(string sql, object[] args)
        {
            SqliteCommand cmd = new SqliteCommand(sql, conn);
            for (int i = 0; args != null && i < args.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i.ToString(CultureInfo.InvariantCulture), args[i] ?? DBNull.Value);
            return cmd;
        }

        private static string UniqueName(DataTable dt, string name)
        {
            string unique = name;
            for (int n = 1; dt.Columns.Contains(unique); n++)
                unique = name + n.ToString(CultureInfo.InvariantCulture);
            return unique;
        }

        /// <summary>
        /// The Access type of a declared column type: COUNTER, AUTOINCREMENT or an INTEGER primary
        /// key (the row id) is an AutoNumber; SMALLINT or SHORT Integer; BYTE or TINYINT Byte; other
        /// INT or LONG Long Integer; BIT, YESNO or BOOLEAN Yes/No; DATE or TIME Date/Time; CURRENCY,
        /// MONEY or DECIMAL Currency; MEMO, LONGTEXT or CLOB a text of any length; TEXT(n), CHAR(n)
        /// or VARCHAR(n) a text of n characters (255 without n); REAL, FLOAT, DOUBLE, NUMBER or
        /// NUMERIC Double.
        /// </summary>
        private static void SetAccessType(DataColumn col, string declared, bool primaryKey)
        {
            string t = (declared ?? string.Empty).ToUpperInvariant();
            Match size = Regex.Match(t, @"\(\s*(\d+)");
            if (t.Contains("COUNTER") || t.Contains("AUTOINCREMENT") || (t == "INTEGER" && primaryKey))
            {
                col.DataType = typeof(int);
                col.AutoIncrement = true;
            }
            else if (t.Contains("SMALLINT") || t.Contains("SHORT"))
                col.DataType = typeof(short);
            else if (t.Contains("BYTE") || t.Contains("TINYINT"))
                col.DataType = typeof(byte);
            else if (t.Contains("MEMO") || t.Contains("LONGTEXT") || t.Contains("CLOB"))
                col.DataType = typeof(string);
            else if (t.Contains("INT") || t.Contains("LONG"))
                col.DataType = typeof(int);
            else if (t.Contains("BIT") || t.Contains("YESNO") || t.Contains("BOOL"))
                col.DataType = typeof(bool);
            else if (t.Contains("DATE") || t.Contains("TIME"))
                col.DataType = typeof(DateTime);
            else if (t.Contains("CURRENCY") || t.Contains("MONEY") || t.Contains("DECIMAL"))
                col.DataType = typeof(decimal);
            else if (t.Contains("CHAR") || t.Contains("TEXT") || t.Length == 0)
            {
                col.DataType = typeof(string);
                if (t.Length > 0)
                    col.MaxLength = size.Success ? int.Parse(size.Groups[1].Value, CultureInfo.InvariantCulture) : 255;
            }
            else
                col.DataType = typeof(double);
        }

        private static object ToColumnType(object value, Type type)
        {
            if (value is DBNull || value == null || value.GetType() == type)
                return value ?? DBNull.Value;
            if (type == typeof(bool))
                return Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0;
            if (type == typeof(DateTime) && value is string)
                return DateTime.Parse((string)value, CultureInfo.InvariantCulture);
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type == typeof(byte[]))
                return value;
            return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
