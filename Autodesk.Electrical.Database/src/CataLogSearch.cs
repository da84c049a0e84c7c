using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Autodesk.Electrical.AceDataStore.Common;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// The search of the catalog grid. prepareSearch reads the category into the store's cached
    /// table; the searches then filter it in memory, and ResultView shows the rows found.
    /// </summary>
    public class CataLogSearch
    {
        private readonly CatalogStore _store;
        private string _category;
        private string _lastFilter;

        public CataLogSearch(ICatalogStore store)
        {
            _store = store as CatalogStore;
        }

        /// <summary>The last search as the search box shows it (free text).</summary>
        public string LastSearch { get; set; }

        public DataView ResultView { get; private set; }

        /// <summary>
        /// Reads the category for the searches that follow and forgets the last search; onComplete
        /// is then called with the store. An error goes to the exception handler.
        /// </summary>
        public void prepareSearch(string category, Action<ICatalogStore> onComplete, ExceptionHandler exceptionHandler)
        {
            LastSearch = null;
            _lastFilter = null;
            _category = category;
            try
            {
                if (!string.IsNullOrEmpty(category))
                    _store.LoadCachedTable(category);
            }
            catch (Exception ex)
            {
                exceptionHandler?.Invoke(ex, null, AceDbType.Catalog);
                return;
            }
            onComplete?.Invoke(_store);
        }

        /// <summary>
        /// A free-text search of the prepared category: every term (words, or "quoted phrases")
        /// must appear in one of the visible columns; * alone finds every row. With filterByBlock
        /// and a block name, only rows of that block (WDBLKNAM) are found. True when rows are found.
        /// </summary>
        public bool executeSearch(string searchText, string blockName, bool filterByBlock, ExceptionHandler exceptionHandler, int[] visibleColumns)
        {
            if (string.IsNullOrEmpty(_category))
            {
                ResultView = null;
                return false;
            }
            try
            {
                DataTable table = _store.LoadCachedTable(_category);
                LastSearch = searchText;
                return Show(table, CatalogSearchFilter.FreeText(table, searchText, visibleColumns), blockName, filterByBlock);
            }
            catch (Exception ex)
            {
                exceptionHandler?.Invoke(ex, null, AceDbType.Catalog);
                ResultView = null;
                return false;
            }
        }

        /// <summary>
        /// A search by a condition on the columns (as getExistingItemSearchString and
        /// executeListDefQuery give it). LastSearch becomes the condition's values as free text.
        /// A category that cannot be read, or a condition that cannot be applied, finds nothing.
        /// </summary>
        public bool executeParametricSearch(string category, string criteria, string blockName, bool filterByBlock)
        {
            _category = category;
            LastSearch = CatalogSearchFilter.ValuesAsFreeText(criteria);
            try
            {
                return Show(_store.LoadCachedTable(category), criteria, blockName, filterByBlock);
            }
            catch (Exception ex) when (ex is AceDataAccessException || ex is DataException)
            {
                ResultView = null;
                return false;
            }
        }

        /// <summary>A search for an item by its manufacturer, catalog number and assembly code, each only when given.</summary>
        public bool executeParametricSearchSimple(string category, string manufacturer, string catalogNumber, string assemblyCode,
            string blockName, bool filterByBlock)
        {
            OrderedDictionary values = new OrderedDictionary();
            if (!string.IsNullOrWhiteSpace(manufacturer))
                values.Add(LibraryDBConstants.MANUFACTURER_COLUMN, manufacturer.Trim());
            if (!string.IsNullOrWhiteSpace(catalogNumber))
                values.Add(LibraryDBConstants.CATALOG_COLUMN, catalogNumber.Trim());
            if (!string.IsNullOrWhiteSpace(assemblyCode))
                values.Add(LibraryDBConstants.ASSEMBLYCODE_COLUMN, assemblyCode.Trim());
            return executeParametricSearch(category, CatalogSearchFilter.Condition(values, false), blockName, filterByBlock);
        }

        /// <summary>The filter of the last search (a condition on the columns), with the block condition when asked.</summary>
        public string getLastSearchQuery(string blockName, bool filterByBlock)
        {
            return CatalogSearchFilter.And(_lastFilter, filterByBlock ? CatalogSearchFilter.Block(blockName) : null);
        }

        private bool Show(DataTable table, string filter, string blockName, bool filterByBlock)
        {
            _lastFilter = filter;
            ResultView = new DataView(table, CatalogSearchFilter.And(filter, filterByBlock ? CatalogSearchFilter.Block(blockName) : null),
                string.Empty, DataViewRowState.CurrentRows);
            return ResultView.Count > 0;
        }
    }

    /// <summary>
    /// The search of one category at a time, without keeping anything, for the search across
    /// all categories.
    /// </summary>
    public class CatalogSearchStateless
    {
        private readonly CatalogStore _store;

        public CatalogSearchStateless(ICatalogStore store)
        {
            _store = store as CatalogStore;
        }

        /// <summary>
        /// The rows of a category that hold every term of the text in one of the columns (as
        /// CataLogSearch.executeSearch), or null after an error, which goes to the handler.
        /// </summary>
        public DataView searchCategory(string category, string searchText, int[] columns, bool filterByBlock, string blockName,
            ExceptionHandler exceptionHandler)
        {
            try
            {
                DataTable table = _store.ReadCategory(category);
                return new DataView(table, CatalogSearchFilter.And(CatalogSearchFilter.FreeText(table, searchText, columns),
                    filterByBlock ? CatalogSearchFilter.Block(blockName) : null), string.Empty, DataViewRowState.CurrentRows);
            }
            catch (Exception ex)
            {
                exceptionHandler?.Invoke(ex, null, AceDbType.Catalog);
                return null;
            }
        }
    }

    /// <summary>
    /// Writes the searches as filters of a DataView (DataColumn expressions).
    /// </summary>
    internal static class CatalogSearchFilter
    {
        /// <summary>The terms of a free-text search: words, and phrases in double quotes.</summary>
        internal static List<string> Terms(string text)
        {
            List<string> terms = new List<string>();
            foreach (Match m in Regex.Matches(text ?? string.Empty, "\"([^\"]*)\"|(\\S+)"))
            {
                string term = (m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value).Trim();
                if (term.Length > 0)
                    terms.Add(term);
            }
            return terms;
        }

        /// <summary>
        /// Every term in one of the columns (all text columns when none are given). A * within a
        /// term stands for any text; a term of * alone puts no condition.
        /// </summary>
        internal static string FreeText(DataTable table, string text, int[] columns)
        {
            List<DataColumn> searched = new List<DataColumn>();
            foreach (DataColumn col in table.Columns)
            {
                if (col.DataType == typeof(string) && (columns == null || columns.Length == 0 || columns.Contains(col.Ordinal)))
                    searched.Add(col);
            }
            List<string> conditions = new List<string>();
            foreach (string term in Terms(text))
            {
                string[] parts = term.Split(new[] { '*' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                foreach (string part in parts)
                {
                    if (searched.Count == 0)
                        return "1 = 0";
                    conditions.Add("(" + string.Join(" OR ", searched.Select(c => Name(c.ColumnName) + " LIKE '*" + EscapeLike(part) + "*'")) + ")");
                }
            }
            return string.Join(" AND ", conditions);
        }

        /// <summary>
        /// Each column equal to its value (a value with * matches as a pattern). An empty value puts
        /// no condition, unless emptyMatchesEmpty, when it matches an empty or missing value.
        /// </summary>
        internal static string Condition(OrderedDictionary values, bool emptyMatchesEmpty)
        {
            List<string> parts = new List<string>();
            foreach (DictionaryEntry entry in values)
            {
                string column = Name((string)entry.Key);
                string value = entry.Value as string;
                if (string.IsNullOrEmpty(value))
                {
                    if (emptyMatchesEmpty)
                        parts.Add("(" + column + " IS NULL OR " + column + " = '')");
                }
                else if (value.IndexOf('*') >= 0)
                    parts.Add(column + " LIKE '" + value.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]") + "'");
                else
                    parts.Add(column + " = '" + value.Replace("'", "''") + "'");
            }
            return string.Join(" AND ", parts);
        }

        /// <summary>The values named in a condition, as the terms of a free-text search.</summary>
        internal static string ValuesAsFreeText(string condition)
        {
            List<string> terms = new List<string>();
            foreach (Match m in Regex.Matches(condition ?? string.Empty, "'((?:[^']|'')*)'"))
            {
                string value = m.Groups[1].Value.Replace("''", "'").Replace("[%]", "%").Replace("[[]", "[").Trim();
                if (value.Length > 0 && !terms.Contains(value))
                    terms.Add(value.IndexOf(' ') >= 0 ? "\"" + value + "\"" : value);
            }
            return string.Join(" ", terms);
        }

        internal static string Block(string blockName)
        {
            return string.IsNullOrWhiteSpace(blockName) ? null
                : Name(LibraryDBConstants.WDBLKNAM_COLUMN) + " = '" + blockName.Trim().Replace("'", "''") + "'";
        }

        internal static string And(string a, string b)
        {
            if (string.IsNullOrWhiteSpace(a))
                return b ?? string.Empty;
            if (string.IsNullOrWhiteSpace(b))
                return a;
            return "(" + a + ") AND (" + b + ")";
        }

        private static string Name(string column)
        {
            return "[" + column.Replace("]", "\\]") + "]";
        }

        /// <summary>Quotes doubled and the pattern characters of a LIKE put in brackets.</summary>
        private static string EscapeLike(string text)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '[' || c == ']' || c == '%' || c == '*')
                    sb.Append('[').Append(c).Append(']');
                else if (c == '\'')
                    sb.Append("''");
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
