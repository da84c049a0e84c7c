using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Linq;
using Autodesk.Electrical.AceDataStore.Common;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// The catalog database in either mode; the DbStore runs the SQL, the query builder writes it
    /// in the dialect. Values go into SQL as parameters. The store keeps two tables in memory: the
    /// category table the search works on (the cached table) and, in edit mode, the rows being
    /// edited, which acceptEditChanges writes back.
    /// </summary>
    public class CatalogStore : ICatalogStore
    {
        private readonly DbStore _db;
        private readonly QueryBuilder _builder;
        private DataTable _cachedTable;
        private string _cachedCategory;
        private DataTable _editTable;
        private string _editCategory;

        /// <summary>
        /// The columns each extended attribute stands for; the first one the current category has
        /// gives its position. A terminal (category TRMS) has its level count and four per-level
        /// lists; the wire category (W0) has its conductor list where a terminal has its levels.
        /// </summary>
        private static readonly Dictionary<ExtendedEditAttrib, string[]> AttribColumns = new Dictionary<ExtendedEditAttrib, string[]>
        {
            { ExtendedEditAttrib.ASSEMBLY_LEVELS, new[] { "LEVELS" } },
            { ExtendedEditAttrib.TERMINAL, new[] { "LEVELS" } },
            { ExtendedEditAttrib.Internal_Jumpers, new[] { "LEVELS" } },
            { ExtendedEditAttrib.EditStandard, new[] { "LEVELS", "CONDUCTORLIST" } },
            { ExtendedEditAttrib.FUNCTIONTAG, new[] { "LEVELDESCRIPTION" } },
            { ExtendedEditAttrib.CondSize, new[] { "LEVELDESCRIPTION" } },
            { ExtendedEditAttrib.FUNCTIONTARGET, new[] { "WIRESPERCONNECTION" } },
            { ExtendedEditAttrib.EditHalf, new[] { "WIRESPERCONNECTION" } },
            { ExtendedEditAttrib.Width, new[] { "WIRESPERCONNECTION" } },
            { ExtendedEditAttrib.SIDEA, new[] { "TPINL" } },
            { ExtendedEditAttrib.EditMaxAtAmbient, new[] { "TPINL" } },
            { ExtendedEditAttrib.SIDEB, new[] { "TPINR" } },
            { ExtendedEditAttrib.EditMaxFuseOverLoad, new[] { "TPINR" } },
            { ExtendedEditAttrib.Internal_JumpersExpanded, new[] { "INTERNALJUMPER" } },
            { ExtendedEditAttrib.EditInternalJumpers, new[] { "INTERNALJUMPER" } },
            { ExtendedEditAttrib.PinList_Input, new[] { "PINLIST" } },
            { ExtendedEditAttrib.AttribColPinSeq1, new[] { "PINLIST" } },
            { ExtendedEditAttrib.PinList_Output, new[] { "PEER_PINLIST" } },
            { ExtendedEditAttrib.AttribColPinSeq2, new[] { "PEER_PINLIST" } },
            { ExtendedEditAttrib.PINNAMES, new[] { "PEER_PINLIST" } },
            { ExtendedEditAttrib.AttribColCoilPin1, new[] { "COILPINS" } },
            { ExtendedEditAttrib.AttribColCoilPin2, new[] { "PEER_COILPINS" } },
            { ExtendedEditAttrib.PEERCOILPINS, new[] { "PEER_COILPINS" } },
            { ExtendedEditAttrib.SectionList_Input, new[] { "SECTIONS" } },
            { ExtendedEditAttrib.SectionList_Output, new[] { "PEER_SECTIONS" } },
        };

        private const string ConductorListColumn = "CONDUCTORLIST";

        internal CatalogStore(DbStore db, QueryBuilder builder)
        {
            _db = db;
            _builder = builder;
        }

        public DbStore DbStore
        {
            get { return _db; }
        }

        public IQueryBuilder getQueryBuilder()
        {
            return _builder;
        }

        #region Schema and names

        public DataTable getSchemaTable(string category)
        {
            return _db.SchemaTable(category);
        }

        public DataTable fillSchemaSource(string category)
        {
            return _db.TableSchema(category);
        }

        /// <summary>The category tables: every table but the list definitions and the tables whose name starts with _.</summary>
        public IEnumerable<string> getCategoryNames()
        {
            return _db.TableNames().Where(n => !n.StartsWith("_", StringComparison.Ordinal) && !IsListTable(n)).ToList();
        }

        /// <summary>The list-definition tables (FAMILY_LIST).</summary>
        public IEnumerable<string> getLookupCategoryNames()
        {
            return _db.TableNames().Where(IsListTable).ToList();
        }

        /// <summary>The category names, each with its description (none is kept, so it is empty).</summary>
        public bool getComponentCategoryNames(ref Dictionary<string, string> categoryNamesAndDescriptions)
        {
            categoryNamesAndDescriptions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string name in getCategoryNames())
                categoryNamesAndDescriptions[name] = string.Empty;
            return true;
        }

        public bool getManufacturers(string category, ref Dictionary<string, string> manufacturers)
        {
            List<string> names = new List<string>();
            if (!getAttribValues(category, LibraryDBConstants.MANUFACTURER_COLUMN, true, ref names))
                return false;
            if (manufacturers == null)
                manufacturers = new Dictionary<string, string>();
            foreach (string name in names)
                manufacturers[name] = name;
            return true;
        }

        /// <summary>The non-empty values of a column, each once when distinct is set. False when the category or column is missing.</summary>
        public bool getAttribValues(string category, string column, bool distinct, ref List<string> values)
        {
            if (string.IsNullOrEmpty(category))
                return false;
            DataTable dt;
            try
            {
                dt = _db.Query("SELECT " + (distinct ? "DISTINCT " : string.Empty) + _builder.GetDbSafeName(column)
                    + " FROM " + _builder.GetDbSafeName(category));
            }
            catch (AceDbSqlException)
            {
                throw;
            }
            catch (AceDataAccessException)
            {
                return false;
            }
            if (values == null)
                values = new List<string>();
            foreach (DataRow row in dt.Rows)
            {
                string value = Convert.ToString(row[0], CultureInfo.InvariantCulture);
                if (!string.IsNullOrEmpty(value))
                    values.Add(value);
            }
            return true;
        }

        #endregion

        #region Queries and commands

        public DataTable queryCatalogEntries(string sql)
        {
            return _db.Query(sql);
        }

        public int getCatalogRecordCount(string category)
        {
            DataTable dt = _db.Query("SELECT COUNT(*) FROM " + _builder.GetDbSafeName(category));
            return Convert.ToInt32(dt.Rows[0][0], CultureInfo.InvariantCulture);
        }

        public bool execCatalogNonQueryCmd(string sql)
        {
            return _db.TryExecute(sql);
        }

        /// <summary>A new, empty category table in the catalog column layout.</summary>
        public bool createNewCatTable(string category)
        {
            if (string.IsNullOrWhiteSpace(category) || _builder.hasTableNameUnsupportedCharacter(category))
                return false;
            return _db.TryExecute(_builder.BuildCreateTableQuery(category, LibraryDBConstants.CategoryColumns));
        }

        public bool deleteCategory(string category)
        {
            if (!_db.TryExecute(_builder.BuildDropTableQuery(category)))
                return false;
            if (string.Equals(category, _cachedCategory, StringComparison.OrdinalIgnoreCase))
                clearCachedTable();
            return true;
        }

        /// <summary>The rows of a category with the item's manufacturer, catalog number and assembly code.</summary>
        public DataTable getCatalogEntry(string category, CatalogItemID item)
        {
            return getCatalogEntries(category, new[] { item });
        }

        /// <summary>
        /// The rows of a category that match any of the items; an item's type and style count only
        /// when set.
        /// </summary>
        public DataTable getCatalogEntries(string category, CatalogItemID[] items)
        {
            List<object> args = new List<object>();
            List<string> conditions = new List<string>();
            foreach (CatalogItemID item in items ?? new CatalogItemID[0])
                conditions.Add("(" + ItemCondition(item, args) + ")");
            string where = conditions.Count > 0 ? string.Join(" OR ", conditions) : "1 = 0";
            return _db.Query(_builder.BuildSelectQuery(category, "*", where), args.ToArray());
        }

        /// <summary>
        /// The search that finds an item of a category, or null when the category does not hold
        /// it: as free text (the values, for the search box) or as a condition on the columns
        /// (for a parametric search).
        /// </summary>
        public string getExistingItemSearchString(string category, CatalogItemID item, bool asFreeTextStr)
        {
            if (string.IsNullOrEmpty(category) || item == null)
                return null;
            try
            {
                if (getCatalogEntry(category, item).Rows.Count == 0)
                    return null;
            }
            catch (AceDbSqlException)
            {
                throw;
            }
            catch (AceDataAccessException)
            {
                return null;
            }
            OrderedDictionary values = new OrderedDictionary
            {
                { LibraryDBConstants.MANUFACTURER_COLUMN, item.Manufacturer },
                { LibraryDBConstants.CATALOG_COLUMN, item.CatalogNumber },
                { LibraryDBConstants.ASSEMBLYCODE_COLUMN, item.AssemblyCode },
            };
            return asFreeTextStr ? FreeText(values) : CatalogSearchFilter.Condition(values, true);
        }

        /// <summary>
        /// The search a list-definition table stands for. Each of its rows names the values of some
        /// catalog columns (a * in a value matches any text); a row matches a catalog row whose
        /// columns hold those values. As a condition the rows are joined with OR; as free text only
        /// the first row is used. With nearest, a missing table is replaced by the list table of the
        /// longest family name the given one starts with (PB1_LIST by PB_LIST). Null when there is
        /// no such table.
        /// </summary>
        public string executeListDefQuery(string listTable, bool nearest, bool asFreeTextStr)
        {
            if (string.IsNullOrEmpty(listTable))
                return null;
            List<string> tables = _db.TableNames();
            string table = tables.FirstOrDefault(t => string.Equals(t, listTable, StringComparison.OrdinalIgnoreCase));
            if (table == null && nearest && IsListTable(listTable))
            {
                string family = listTable.Substring(0, listTable.Length - LibraryDBConstants.LIST_TABLE_SUFFIX.Length);
                table = tables.Where(t => IsListTable(t) && t.Length > LibraryDBConstants.LIST_TABLE_SUFFIX.Length
                        && family.StartsWith(t.Substring(0, t.Length - LibraryDBConstants.LIST_TABLE_SUFFIX.Length), StringComparison.OrdinalIgnoreCase))
                    .OrderByDescending(t => t.Length).FirstOrDefault();
            }
            if (table == null)
                return null;

            List<string> conditions = new List<string>();
            foreach (DataRow row in _db.Query("SELECT * FROM " + _builder.GetDbSafeName(table)).Rows)
            {
                OrderedDictionary values = new OrderedDictionary();
                foreach (DataColumn col in row.Table.Columns)
                {
                    string value = Convert.ToString(row[col], CultureInfo.InvariantCulture);
                    if (col.ColumnName != LibraryDBConstants.RECNUM_COLUMN && !string.IsNullOrWhiteSpace(value))
                        values.Add(col.ColumnName, value.Trim());
                }
                if (values.Count == 0)
                    continue;
                if (asFreeTextStr)
                    return FreeText(values);
                conditions.Add("(" + CatalogSearchFilter.Condition(values, false) + ")");
            }
            return conditions.Count == 0 ? null : string.Join(" OR ", conditions);
        }

        /// <summary>
        /// The properties of a terminal from its manufacturer's terminal property table (the first
        /// row with its catalog number), column to value; null when there are none.
        /// </summary>
        public Dictionary<string, string> getTermAdditionalInfo(CatalogItemID item)
        {
            string table = DbCatalogStoreUtility.getTermPropsCategoryName(item);
            if (!_db.TableNames().Contains(table, StringComparer.OrdinalIgnoreCase))
                return null;
            DataTable dt = _db.Query(_builder.BuildSelectQuery(table, "*", _builder.GetDbSafeName(LibraryDBConstants.CATALOG_COLUMN) + " = @p0"),
                item.CatalogNumber ?? string.Empty);
            if (dt.Rows.Count == 0)
                return null;
            Dictionary<string, string> info = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (DataColumn col in dt.Columns)
                info[col.ColumnName] = Convert.ToString(dt.Rows[0][col], CultureInfo.InvariantCulture);
            return info;
        }

        #endregion

        #region Symbols

        /// <summary>The 2D symbols of an item (name to comment); false when the category does not hold the item.</summary>
        public bool get2dBlockNames(string category, CatalogItemID item, out OrderedDictionary blockNames)
        {
            blockNames = null;
            DataTable dt = getCatalogEntry(category, item);
            if (dt.Rows.Count == 0)
                return false;
            blockNames = CatalogStringBuilder.ParseSymbolString(Convert.ToString(dt.Rows[0][LibraryDBConstants.SYMBOL2D_COLUMN], CultureInfo.InvariantCulture))
                ?? new OrderedDictionary();
            return true;
        }

        /// <summary>
        /// Adds 2D symbols to the rows of an item in the database, each name that is not there yet
        /// with the comment, and shows the new list in the rows of the view.
        /// </summary>
        public bool add2dBlockNames(string category, CatalogItemID item, IList<string> blockNames, string comment, DataView viewForUpdate)
        {
            DataTable dt = getCatalogEntry(category, item);
            bool updated = false;
            string symbols = null;
            foreach (DataRow row in dt.Rows)
            {
                OrderedDictionary dict = CatalogStringBuilder.ParseSymbolString(Convert.ToString(row[LibraryDBConstants.SYMBOL2D_COLUMN], CultureInfo.InvariantCulture))
                    ?? new OrderedDictionary(StringComparer.OrdinalIgnoreCase);
                foreach (string name in blockNames)
                {
                    if (!dict.Contains(name))
                        dict.Add(name, comment);
                }
                symbols = CatalogStringBuilder.GenerateSymbolString(dict);
                List<object> args = new List<object> { symbols };
                string where = KeyCondition(row, DataRowVersion.Current, args);
                updated |= _db.TryExecute(_builder.BuildUpdateQuery(category, _builder.GetDbSafeName(LibraryDBConstants.SYMBOL2D_COLUMN) + " = @p0", where), args.ToArray());
            }
            if (updated)
                updateCachedSymbolNames(category, item, true, symbols, viewForUpdate);
            return updated;
        }

        #endregion

        #region Cached table

        public DataTable getCachedTable()
        {
            return _cachedTable;
        }

        public void clearCachedTable()
        {
            _cachedTable = null;
            _cachedCategory = null;
        }

        /// <summary>
        /// Shows a symbol list in the rows of the view that belong to the item, leaving the rows
        /// as changed or unchanged as they were.
        /// </summary>
        public void updateCachedSymbolNames(string category, CatalogItemID item, bool is2D, string symbolString, DataView view)
        {
            if (view == null || item == null)
                return;
            string column = is2D ? LibraryDBConstants.SYMBOL2D_COLUMN : LibraryDBConstants.SYMBOL3D_COLUMN;
            if (!view.Table.Columns.Contains(column))
                return;
            foreach (DataRowView rowView in view)
            {
                DataRow row = rowView.Row;
                if (!IsItemRow(row, item))
                    continue;
                bool unchanged = row.RowState == DataRowState.Unchanged;
                row[column] = string.IsNullOrEmpty(symbolString) ? (object)DBNull.Value : symbolString;
                if (unchanged)
                    row.AcceptChanges();
            }
        }

        /// <summary>Drops the tables in memory and closes the connection.</summary>
        public void disconnectDataStore()
        {
            clearCachedTable();
            _editTable = null;
            _editCategory = null;
            _db.disconnect();
        }

        /// <summary>The whole category table, read once and kept until cleared or another category is read.</summary>
        internal DataTable LoadCachedTable(string category)
        {
            if (_cachedTable == null || !string.Equals(category, _cachedCategory, StringComparison.OrdinalIgnoreCase))
            {
                _cachedTable = _db.Query("SELECT * FROM " + _builder.GetDbSafeName(category));
                _cachedTable.TableName = category;
                _cachedCategory = category;
            }
            return _cachedTable;
        }

        internal DataTable ReadCategory(string category)
        {
            DataTable dt = _db.Query("SELECT * FROM " + _builder.GetDbSafeName(category));
            dt.TableName = category;
            return dt;
        }

        #endregion

        #region Edit mode

        /// <summary>
        /// A view of the rows to edit, read fresh from the database: the favourites' rows when a
        /// favourites table is given, else the rows of the search view, else the rows that match
        /// subQuery (a filter on the columns), else the whole category; sorted by the column. The
        /// worker, when given, gets the number of rows done as progress and can cancel, which
        /// gives null.
        /// </summary>
        public DataView createEditView(BackgroundWorker worker, DoWorkEventArgs e, string category, DataView searchView,
            int sortColumn, ListSortDirection? sortDirection, DataTable favoritesTable, string subQuery)
        {
            DataTable full = _db.TableSchema(category);
            full.Load(_db.Query("SELECT * FROM " + _builder.GetDbSafeName(category)).CreateDataReader());

            IEnumerable<DataRow> rows;
            if (favoritesTable != null || searchView != null)
            {
                IEnumerable<DataRow> shown = favoritesTable != null ? favoritesTable.Rows.Cast<DataRow>() : searchView.Cast<DataRowView>().Select(v => v.Row);
                HashSet<string> keys = new HashSet<string>(shown.Select(RowKey), StringComparer.OrdinalIgnoreCase);
                rows = full.Rows.Cast<DataRow>().Where(r => keys.Contains(RowKey(r)));
            }
            else if (!string.IsNullOrWhiteSpace(subQuery))
                rows = full.Select(subQuery);
            else
                rows = full.Rows.Cast<DataRow>();

            DataTable edit = full.Clone();
            foreach (DataColumn col in edit.Columns)
            {
                if (col.AutoIncrement)
                {
                    // New rows get negative numbers until the database numbers them.
                    col.AutoIncrementSeed = -1;
                    col.AutoIncrementStep = -1;
                }
            }
            int done = 0;
            foreach (DataRow row in rows)
            {
                if (worker != null && worker.CancellationPending)
                {
                    if (e != null)
                        e.Cancel = true;
                    return null;
                }
                edit.ImportRow(row);
                if (worker != null && worker.WorkerReportsProgress && ++done % 100 == 0)
                    worker.ReportProgress(done);
            }

            _editTable = edit;
            _editCategory = category;
            DataView view = new DataView(edit);
            if (sortDirection.HasValue && sortColumn >= 0 && sortColumn < edit.Columns.Count)
                view.Sort = "[" + edit.Columns[sortColumn].ColumnName + "]" + (sortDirection.Value == ListSortDirection.Descending ? " DESC" : " ASC");
            return view;
        }

        /// <summary>
        /// Writes the added, changed and deleted rows of the edit view to the database. A row that
        /// fails is logged (DbStore.getErrorLog) and the others are still written. The cached table
        /// is dropped, as it no longer matches the database.
        /// </summary>
        public bool acceptEditChanges()
        {
            if (_editTable == null)
                return true;
            bool allWritten = true;
            DataTable changes = _editTable.GetChanges();
            if (changes != null)
            {
                foreach (DataRow row in changes.Rows)
                {
                    List<object> args = new List<object>();
                    string sql;
                    if (row.RowState == DataRowState.Added)
                    {
                        List<string> cols = new List<string>(), values = new List<string>();
                        foreach (DataColumn col in changes.Columns)
                        {
                            if (col.AutoIncrement || row[col] is DBNull)
                                continue;
                            cols.Add(_builder.GetDbSafeName(col.ColumnName));
                            values.Add(Param(args, row[col]));
                        }
                        sql = _builder.BuildInsertQuery(_editCategory, string.Join(", ", cols), string.Join(", ", values));
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        List<string> assignments = new List<string>();
                        foreach (DataColumn col in changes.Columns)
                        {
                            if (!col.AutoIncrement && !Equals(row[col, DataRowVersion.Original], row[col, DataRowVersion.Current]))
                                assignments.Add(_builder.GetDbSafeName(col.ColumnName) + " = " + Param(args, row[col]));
                        }
                        if (assignments.Count == 0)
                            continue;
                        sql = _builder.BuildUpdateQuery(_editCategory, string.Join(", ", assignments), KeyCondition(row, DataRowVersion.Original, args));
                    }
                    else if (row.RowState == DataRowState.Deleted)
                        sql = _builder.BuildDeleteQuery(_editCategory, KeyCondition(row, DataRowVersion.Original, args));
                    else
                        continue;
                    allWritten &= _db.TryExecute(sql, args.ToArray());
                }
            }
            _editTable.AcceptChanges();
            clearCachedTable();
            return allWritten;
        }

        public void rejectEditChanges()
        {
            if (_editTable != null)
                _editTable.RejectChanges();
            _editTable = null;
            _editCategory = null;
        }

        /// <summary>The position of an extended attribute's column in the edited (else the searched) category, or -1.</summary>
        public int getExtendedAttributeIndex(ExtendedEditAttrib attrib)
        {
            DataTable table = _editTable ?? _cachedTable;
            string[] names;
            if (table == null || !AttribColumns.TryGetValue(attrib, out names))
                return -1;
            foreach (string name in names)
            {
                int index = table.Columns.IndexOf(name);
                if (index >= 0)
                    return index;
            }
            return -1;
        }

        /// <summary>The name of the column when the text is longer than the column holds, else null.</summary>
        public string checkEditMaxLength(string text, int column)
        {
            DataTable table = _editTable ?? _cachedTable;
            if (table == null || text == null || column < 0 || column >= table.Columns.Count)
                return null;
            DataColumn col = table.Columns[column];
            return col.MaxLength > 0 && text.Length > col.MaxLength ? col.ColumnName : null;
        }

        /// <summary>The conductor list of a wire row (colour to gauge); empty when the row has none.</summary>
        public void getConductorList(DataRow row, out OrderedDictionary conductors)
        {
            conductors = null;
            if (row != null && row.Table.Columns.Contains(ConductorListColumn))
                conductors = CatalogStringBuilder.ParseConductorListString(Convert.ToString(row[ConductorListColumn], CultureInfo.InvariantCulture));
            if (conductors == null)
                conductors = new OrderedDictionary();
        }

        /// <summary>Writes a conductor list into a wire row of the edit view; an empty list clears it.</summary>
        public void setConductorList(DataRow row, OrderedDictionary conductors)
        {
            if (row == null || !row.Table.Columns.Contains(ConductorListColumn))
                return;
            string text = CatalogStringBuilder.GenerateConductorListString(conductors);
            row[ConductorListColumn] = text.Length == 0 ? (object)DBNull.Value : text;
        }

        /// <summary>An index on the columns that identify an item, so that edits find their rows fast.</summary>
        public bool createIndexOnComponentCategory(string category, bool rebuild)
        {
            return CreateIndex(category, new[] { LibraryDBConstants.MANUFACTURER_COLUMN, LibraryDBConstants.CATALOG_COLUMN, LibraryDBConstants.ASSEMBLYCODE_COLUMN }, rebuild);
        }

        /// <summary>An index on the catalog number of every pin list table.</summary>
        public bool indexPinlistCategories(bool rebuild)
        {
            bool indexed = true;
            foreach (string table in _db.TableNames().Where(t => t.StartsWith(LibraryDBConstants.PINLIST_TABLE_PREFIX, StringComparison.OrdinalIgnoreCase)))
                indexed &= CreateIndex(table, new[] { LibraryDBConstants.CATALOG_COLUMN }, rebuild);
            return indexed;
        }

        /// <summary>The index of the wire and cable category, when the catalog has one.</summary>
        public bool createIndexOnCablePropsCategory(bool rebuild)
        {
            if (!_db.TableNames().Contains(LibraryDBConstants.CABLE_CATEGORY, StringComparer.OrdinalIgnoreCase))
                return false;
            return createIndexOnComponentCategory(LibraryDBConstants.CABLE_CATEGORY, rebuild);
        }

        /// <summary>
        /// Creates the index unless the table has it; with rebuild an existing one is dropped first.
        /// An index whose columns the table lacks is logged and gives false.
        /// </summary>
        private bool CreateIndex(string table, string[] columns, bool rebuild)
        {
            if (string.IsNullOrEmpty(table))
                return false;
            string index = table + "_" + string.Join("_", columns);
            if (rebuild)
                _db.TryExecute(_builder.BuildDropIndexQuery(index, table));
            else if (_db.IndexNames(table).Contains(index, StringComparer.OrdinalIgnoreCase))
                return true;
            return _db.TryExecute("CREATE INDEX " + _builder.GetDbSafeName(index) + " ON " + _builder.GetDbSafeName(table)
                + " (" + string.Join(", ", columns.Select(c => _builder.GetDbSafeName(c))) + ")");
        }

        #endregion

        public int getCommandTimeout()
        {
            return _db.CommandTimeout;
        }

        public void setCommandTimeout(int seconds)
        {
            _db.CommandTimeout = seconds;
        }

        #region Helpers

        private static bool IsListTable(string name)
        {
            return name.EndsWith(LibraryDBConstants.LIST_TABLE_SUFFIX, StringComparison.OrdinalIgnoreCase);
        }

        private string FreeText(OrderedDictionary values)
        {
            List<string> terms = new List<string>();
            foreach (object value in values.Values)
            {
                string term = _builder.FormatSearchStringCriteria(value as string);
                if (term.Length > 0)
                    terms.Add(term);
            }
            return string.Join(" ", terms);
        }

        private static string Param(List<object> args, object value)
        {
            args.Add(value);
            return "@p" + (args.Count - 1).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The SQL condition of an item's rows; an empty assembly code matches an empty or missing one.</summary>
        private string ItemCondition(CatalogItemID item, List<object> args)
        {
            List<string> parts = new List<string>
            {
                _builder.GetDbSafeName(LibraryDBConstants.MANUFACTURER_COLUMN) + " = " + Param(args, item.Manufacturer ?? string.Empty),
                _builder.GetDbSafeName(LibraryDBConstants.CATALOG_COLUMN) + " = " + Param(args, item.CatalogNumber ?? string.Empty),
            };
            AddOptional(parts, LibraryDBConstants.ASSEMBLYCODE_COLUMN, item.AssemblyCode, true, args);
            AddOptional(parts, "TYPE", item.Type, false, args);
            AddOptional(parts, "STYLE", item.Style, false, args);
            return string.Join(" AND ", parts);
        }

        private void AddOptional(List<string> parts, string column, string value, bool emptyMatchesEmpty, List<object> args)
        {
            string name = _builder.GetDbSafeName(column);
            if (!string.IsNullOrEmpty(value))
                parts.Add(name + " = " + Param(args, value));
            else if (emptyMatchesEmpty)
                parts.Add("(" + name + " IS NULL OR " + name + " = '')");
        }

        /// <summary>The SQL condition of one row: its primary key, or else its item columns.</summary>
        private string KeyCondition(DataRow row, DataRowVersion version, List<object> args)
        {
            DataColumn[] key = row.Table.PrimaryKey;
            if (key.Length == 0 && row.Table.Columns.Contains(LibraryDBConstants.RECNUM_COLUMN))
                key = new[] { row.Table.Columns[LibraryDBConstants.RECNUM_COLUMN] };
            if (key.Length > 0)
                return string.Join(" AND ", key.Select(c => _builder.GetDbSafeName(c.ColumnName) + " = " + Param(args, row[c, version])));
            return ItemCondition(new CatalogItemID(Convert.ToString(row[LibraryDBConstants.MANUFACTURER_COLUMN, version], CultureInfo.InvariantCulture),
                Convert.ToString(row[LibraryDBConstants.CATALOG_COLUMN, version], CultureInfo.InvariantCulture),
                Convert.ToString(row[LibraryDBConstants.ASSEMBLYCODE_COLUMN, version], CultureInfo.InvariantCulture)), args);
        }

        /// <summary>What makes a row the same database row in two tables: its record number, else its item columns.</summary>
        private static string RowKey(DataRow row)
        {
            if (row.Table.Columns.Contains(LibraryDBConstants.RECNUM_COLUMN) && !(row[LibraryDBConstants.RECNUM_COLUMN] is DBNull))
                return Text(row, LibraryDBConstants.RECNUM_COLUMN);
            return Text(row, LibraryDBConstants.MANUFACTURER_COLUMN) + "\n" + Text(row, LibraryDBConstants.CATALOG_COLUMN) + "\n" + Text(row, LibraryDBConstants.ASSEMBLYCODE_COLUMN);
        }

        private static bool IsItemRow(DataRow row, CatalogItemID item)
        {
            return string.Equals(Text(row, LibraryDBConstants.MANUFACTURER_COLUMN), item.Manufacturer ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Text(row, LibraryDBConstants.CATALOG_COLUMN), item.CatalogNumber ?? string.Empty, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Text(row, LibraryDBConstants.ASSEMBLYCODE_COLUMN), item.AssemblyCode ?? string.Empty, StringComparison.OrdinalIgnoreCase);
        }

        private static string Text(DataRow row, string column)
        {
            return row.Table.Columns.Contains(column) ? Convert.ToString(row[column], CultureInfo.InvariantCulture) : string.Empty;
        }

        #endregion
    }
}
