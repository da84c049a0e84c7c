using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;

namespace Autodesk.Electrical.Database
{
    /// <summary>
    /// Reports a data access error to the user; hWnd is the owner window, or null.
    /// </summary>
    public delegate void ExceptionHandler(Exception ex, object hWnd, AceDbType dbType);

    /// <summary>
    /// Writes SQL text in the dialect of the active database (the Access engine or SQL Server).
    /// </summary>
    public interface IQueryBuilder
    {
        /// <summary>Characters a table name (and so a manufacturer name) may not hold.</summary>
        char[] TableNameUnsupportedCharacters { get; }
        bool hasTableNameUnsupportedCharacter(string tableName);

        string BuildSelectTopNQuery(string table, int n, string select, string where, string orderBy);
        string BuildSelectQuery(string table, string select, string where);
        string BuildDeleteQuery(string table, string where);
        string BuildUpdateQuery(string table, string assignments, string where);
        string BuildInsertQuery(string table, string columns, string values);
        string BuildDropTableQuery(string table);

        string GetDbSafeName(string name);
        string GetDbSafeAssignment(string column, string value);
        string GetQuotedValue(string value);
        string GetQuotedValue(string value, bool isUnicode);
        string GetConditionString(string column, string value, bool isCountVariable, bool isAutoCount);
        /// <summary>A value as one term of a free-text search (quoted when it holds blanks).</summary>
        string FormatSearchStringCriteria(string value);
    }

    /// <summary>
    /// The catalog database: category tables of a fixed column layout (LibraryDBConstants), the
    /// list-definition tables (FAMILY_LIST) and the per-manufacturer pin list and terminal
    /// property tables. Errors are raised as AceDataAccessException.
    /// </summary>
    public interface ICatalogStore
    {
        DbStore DbStore { get; }
        IQueryBuilder getQueryBuilder();

        // Schema and names
        DataTable getSchemaTable(string category);
        DataTable fillSchemaSource(string category);
        IEnumerable<string> getCategoryNames();
        IEnumerable<string> getLookupCategoryNames();
        bool getComponentCategoryNames(ref Dictionary<string, string> categoryNamesAndDescriptions);
        bool getManufacturers(string category, ref Dictionary<string, string> manufacturers);
        bool getAttribValues(string category, string column, bool distinct, ref List<string> values);

        // Queries and commands
        DataTable queryCatalogEntries(string sql);
        int getCatalogRecordCount(string category);
        bool execCatalogNonQueryCmd(string sql);
        bool createNewCatTable(string category);
        bool deleteCategory(string category);
        DataTable getCatalogEntry(string category, CatalogItemID item);
        DataTable getCatalogEntries(string category, CatalogItemID[] items);
        string getExistingItemSearchString(string category, CatalogItemID item, bool asFreeTextStr);
        string executeListDefQuery(string listTable, bool nearest, bool asFreeTextStr);
        Dictionary<string, string> getTermAdditionalInfo(CatalogItemID item);

        // Symbols
        bool get2dBlockNames(string category, CatalogItemID item, out OrderedDictionary blockNames);
        bool add2dBlockNames(string category, CatalogItemID item, IList<string> blockNames, string comment, DataView viewForUpdate);

        // Cached category table of the search
        DataTable getCachedTable();
        void clearCachedTable();
        void updateCachedSymbolNames(string category, CatalogItemID item, bool is2D, string symbolString, DataView view);
        void disconnectDataStore();

        // Edit mode
        DataView createEditView(BackgroundWorker worker, DoWorkEventArgs e, string category, DataView searchView,
            int sortColumn, ListSortDirection? sortDirection, DataTable favoritesTable, string subQuery);
        bool acceptEditChanges();
        void rejectEditChanges();
        int getExtendedAttributeIndex(ExtendedEditAttrib attrib);
        string checkEditMaxLength(string text, int column);
        void getConductorList(DataRow row, out OrderedDictionary conductors);
        void setConductorList(DataRow row, OrderedDictionary conductors);
        bool createIndexOnComponentCategory(string category, bool rebuild);
        bool indexPinlistCategories(bool rebuild);
        bool createIndexOnCablePropsCategory(bool rebuild);

        // SQL Server only; the Access engine has no command timeout
        int getCommandTimeout();
        void setCommandTimeout(int seconds);
    }

    /// <summary>The connection side of a footprint database.</summary>
    public interface IFootprintDbStore
    {
        DbStore DbStore { get; }
    }

    /// <summary>The footprint database: plain tables of footprint records.</summary>
    public interface IFootprintStore : IFootprintDbStore
    {
        DataTable getSchemaTable(string table);
        DataTable fillSchemaSource(string table);
        int getFootprintRecordCount(string table);
        IEnumerable<string> getTableNames();
        DataTable queryFootprintEntries(string sql);
        bool execFootprintNonQueryCmd(string sql);
        bool createNewFootprintTable(string table);
    }
}
