using System;
using System.Globalization;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// The SQL both dialects share; the Access and SQL Server builders differ in quoting and in
    /// the names a table may take.
    /// </summary>
    public abstract class QueryBuilder : IQueryBuilder
    {
        public abstract char[] TableNameUnsupportedCharacters { get; }

        public bool hasTableNameUnsupportedCharacter(string tableName)
        {
            return !string.IsNullOrEmpty(tableName) && tableName.IndexOfAny(TableNameUnsupportedCharacters) >= 0;
        }

        public string BuildSelectTopNQuery(string table, int n, string select, string where, string orderBy)
        {
            return "SELECT " + Top(n) + " " + SelectList(select) + " FROM " + GetDbSafeName(table)
                + Clause(" WHERE ", where) + Clause(" ORDER BY ", orderBy);
        }

        protected virtual string Top(int n)
        {
            return "TOP " + n.ToString(CultureInfo.InvariantCulture);
        }

        public string BuildSelectQuery(string table, string select, string where)
        {
            return "SELECT " + SelectList(select) + " FROM " + GetDbSafeName(table) + Clause(" WHERE ", where);
        }

        public string BuildDeleteQuery(string table, string where)
        {
            return "DELETE FROM " + GetDbSafeName(table) + Clause(" WHERE ", where);
        }

        public string BuildUpdateQuery(string table, string assignments, string where)
        {
            return "UPDATE " + GetDbSafeName(table) + " SET " + assignments + Clause(" WHERE ", where);
        }

        public string BuildInsertQuery(string table, string columns, string values)
        {
            return "INSERT INTO " + GetDbSafeName(table) + " (" + columns + ") VALUES (" + values + ")";
        }

        public string BuildDropTableQuery(string table)
        {
            return "DROP TABLE " + GetDbSafeName(table);
        }

        /// <summary>A table or column name in brackets; a name already in brackets stays as it is.</summary>
        public virtual string GetDbSafeName(string name)
        {
            name = (name ?? string.Empty).Trim();
            if (name.StartsWith("[", StringComparison.Ordinal) && name.EndsWith("]", StringComparison.Ordinal))
                return name;
            return "[" + name + "]";
        }

        public string GetDbSafeAssignment(string column, string value)
        {
            return GetDbSafeName(column) + " = " + GetQuotedValue(value);
        }

        public string GetQuotedValue(string value)
        {
            return GetQuotedValue(value, true);
        }

        /// <summary>A text literal, with quotes doubled; null gives NULL.</summary>
        public virtual string GetQuotedValue(string value, bool isUnicode)
        {
            return value == null ? "NULL" : "'" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// The WHERE condition that matches a column against a value from a drawing, or "" for no
        /// condition:
        /// - an empty value, or a count that is filled in automatically, puts no condition;
        /// - a count compares as a number when the value is one;
        /// - a value with * or ? matches as a pattern (* any text, ? one character);
        /// - any other value must be equal.
        /// </summary>
        public string GetConditionString(string column, string value, bool isCountVariable, bool isAutoCount)
        {
            if (string.IsNullOrEmpty(value) || (isCountVariable && isAutoCount))
                return string.Empty;
            double number;
            if (isCountVariable && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return GetDbSafeName(column) + " = " + number.ToString(CultureInfo.InvariantCulture);
            if (value.IndexOfAny(new[] { '*', '?' }) >= 0)
                return GetDbSafeName(column) + " LIKE " + GetQuotedValue(value.Replace('*', '%').Replace('?', '_'));
            return GetDbSafeName(column) + " = " + GetQuotedValue(value);
        }

        public string FormatSearchStringCriteria(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return string.Empty;
            value = value.Trim().Replace("\"", string.Empty);
            return value.IndexOf(' ') >= 0 ? "\"" + value + "\"" : value;
        }

        /// <summary>
        /// A new table of text columns, numbered by RECNUM (AutoNumber key). Descriptions, text
        /// values, web links and symbol lists hold 255 characters, other columns 60.
        /// </summary>
        internal string BuildCreateTableQuery(string table, string[] textColumns)
        {
            string columns = string.Empty;
            foreach (string name in textColumns)
            {
                if (name == LibraryDBConstants.RECNUM_COLUMN)
                    continue;
                int size = name == "DESCRIPTION" || name == "TEXTVALUE" || name == "WEBLINK" || name.StartsWith("SYMBOL", StringComparison.Ordinal) ? 255 : 60;
                columns += GetDbSafeName(name) + " " + TextType(size) + ", ";
            }
            return "CREATE TABLE " + GetDbSafeName(table) + " (" + columns + GetDbSafeName(LibraryDBConstants.RECNUM_COLUMN) + " " + AutoNumberKey + ")";
        }

        internal virtual string BuildDropIndexQuery(string index, string table)
        {
            return "DROP INDEX " + GetDbSafeName(index) + " ON " + GetDbSafeName(table);
        }

        protected abstract string TextType(int size);
        protected abstract string AutoNumberKey { get; }

        private static string SelectList(string select)
        {
            return string.IsNullOrWhiteSpace(select) ? "*" : select;
        }

        private static string Clause(string keyword, string text)
        {
            return string.IsNullOrWhiteSpace(text) ? string.Empty : keyword + text;
        }
    }

    /// <summary>The dialect of the Access engine.</summary>
    public class AccessQueryBuilder : QueryBuilder
    {
        private static readonly char[] Unsupported = { '.', '!', '`', '[', ']', '"' };

        public override char[] TableNameUnsupportedCharacters
        {
            get { return Unsupported; }
        }

        protected override string TextType(int size)
        {
            return "TEXT(" + size.ToString(CultureInfo.InvariantCulture) + ")";
        }

        protected override string AutoNumberKey
        {
            get { return "COUNTER PRIMARY KEY"; }
        }
    }

    /// <summary>The dialect of SQL Server (T-SQL).</summary>
    public class SqlServerQueryBuilder : QueryBuilder
    {
        private static readonly char[] Unsupported = { '.', '[', ']', '"', '\'', ';' };

        public override char[] TableNameUnsupportedCharacters
        {
            get { return Unsupported; }
        }

        protected override string Top(int n)
        {
            return "TOP (" + n.ToString(CultureInfo.InvariantCulture) + ")";
        }

        /// <summary>A text literal; a Unicode one carries the N prefix, an empty one none ('', which the update callers turn into NULL).</summary>
        public override string GetQuotedValue(string value, bool isUnicode)
        {
            string quoted = base.GetQuotedValue(value, isUnicode);
            return !string.IsNullOrEmpty(value) && isUnicode ? "N" + quoted : quoted;
        }

        protected override string TextType(int size)
        {
            return "NVARCHAR(" + size.ToString(CultureInfo.InvariantCulture) + ")";
        }

        protected override string AutoNumberKey
        {
            get { return "INT IDENTITY(1,1) PRIMARY KEY"; }
        }

        internal static string Quote(string name)
        {
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        public override string GetDbSafeName(string name)
        {
            name = (name ?? string.Empty).Trim();
            if (name.StartsWith("[", StringComparison.Ordinal) && name.EndsWith("]", StringComparison.Ordinal))
                return name;
            return Quote(name);
        }
    }
}
