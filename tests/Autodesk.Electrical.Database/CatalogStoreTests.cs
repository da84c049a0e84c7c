/*
 * Runs the catalog store end to end over sample databases built from SQL scripts. The factory, set
 * to Access mode, creates each store, and the tests cover reading categories and items, building
 * and running queries, validation against a template, free-text and list searches, and edit views
 * that are either written or rolled back. The tests use the shared CatalogStoreFactory.Instance,
 * whose DbMode QueryBuilderTests also changes, so both classes sit in one xUnit collection and do
 * not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Autodesk.Electrical.AceDataStore.Common;
using Autodesk.Electrical.Database;
using Xunit;

namespace Tests.DataLayer
{
    /// <summary>
    /// The catalog store over the sample catalog, reached through the factory in Access mode as the
    /// LISP functions and the catalog grid reach it.
    /// </summary>
    [Collection("CatalogStoreFactory")]
    public class CatalogStoreTests
    {
        /// <summary>
        /// extraSql lets a test alter the sample; ValidationAgainstTheTemplate uses it to drop a
        /// column. The connect call must succeed before the store is handed out.
        /// </summary>
        private static ICatalogStore Store(string extraSql = null)
        {
            CatalogStoreFactory.Instance.DbMode = DbStoreMode.Access;
            ICatalogStore store = CatalogStoreFactory.Instance.CreateCatalogStore(SampleDatabase.Make("sample_catalog.sql", extraSql));
            Assert.True(store.DbStore.connect());
            return store;
        }

        [Fact]
        public void ComponentCategoriesAndManufacturersForTheGrid()
        {
            ICatalogStore store = Store();
            Dictionary<string, string> withDescriptions = null;
            // The dictionary is filled through ref, and the sample has four categories.
            Assert.True(store.getComponentCategoryNames(ref withDescriptions));
            Assert.Equal(4, withDescriptions.Count);
            Dictionary<string, string> manufacturers = null;
            Assert.True(store.getManufacturers("PB", ref manufacturers));
            // The keys are sorted before comparing, so the test does not rest on the dictionary's
            // order.
            Assert.Equal(new[] { "ACME", "NORDEL" }, manufacturers.Keys.OrderBy(k => k));
        }

        [Fact]
        public void InsertUpdateAndDeleteThroughTheQueryBuilder()
        {
            ICatalogStore store = Store();
            IQueryBuilder qb = store.getQueryBuilder();
            // The apostrophe in the description survives the insert and reads back unchanged,
            // which shows that GetQuotedValue escapes it.
            Assert.True(store.execCatalogNonQueryCmd(qb.BuildInsertQuery("PB", "CATALOG,MANUFACTURER,DESCRIPTION",
                qb.GetQuotedValue("PB-300") + "," + qb.GetQuotedValue("ACME") + "," + qb.GetQuotedValue("Operator's button"))));
            Assert.Equal("Operator's button", store.queryCatalogEntries("SELECT DESCRIPTION FROM PB WHERE CATALOG = 'PB-300'").Rows[0][0]);

            Assert.True(store.execCatalogNonQueryCmd(qb.BuildUpdateQuery("PB", qb.GetDbSafeAssignment("TYPE", "FLUSH"), "CATALOG = 'PB-300'")));
            // Two sample PB rows are FLUSH already, and the update makes PB-300 the third.
            Assert.Equal(3, store.queryCatalogEntries("SELECT * FROM PB WHERE TYPE = 'FLUSH'").Rows.Count);

            Assert.True(store.execCatalogNonQueryCmd(qb.BuildDeleteQuery("PB", "CATALOG = 'PB-300'")));
            // Deleting PB-300 leaves the sample's four PB rows.
            Assert.Equal(4, store.getCatalogRecordCount("PB"));
            // A failing command returns false instead of throwing, and the error log names the
            // table it failed on.
            Assert.False(store.execCatalogNonQueryCmd("DELETE FROM NO_SUCH_TABLE"));
            Assert.Contains("NO_SUCH_TABLE", store.DbStore.getErrorLog());
        }

        [Fact]
        public void ValidationAgainstTheTemplate()
        {
            string template = SampleDatabase.Make("sample_catalog.sql");
            AceDatabaseValidator validator = CatalogStoreFactory.Instance.CreateAceDatabaseValidator(DbStoreMode.Access, template);
            // The template comes from the same script, so the full sample passes as a Product
            // database.
            Assert.True(validator.validate(Store(), AceDbType.Product, false));

            ICatalogStore lacking = Store("ALTER TABLE PB DROP COLUMN WEBLINK");
            // Without PB.WEBLINK the check fails quietly when the last argument is false, and
            // throws when it is true, naming the table and column.
            Assert.False(validator.validate(lacking, AceDbType.CATALOG, false));
            AceDbValidationException ex = Assert.Throws<AceDbValidationException>(() => validator.validate(lacking, AceDbType.Catalog, true));
            Assert.Contains("PB.WEBLINK", ex.Message);

            IFootprintStore footprint = CatalogStoreFactory.Instance.CreateFootprintStore(DbStoreMode.Access, SampleDatabase.Make("sample_footprint.sql"));
            // The footprint store passes as FootPrint but not as Catalog, so the result depends on
            // the type the caller gives.
            Assert.True(validator.validate(footprint, AceDbType.FootPrint, false));
            Assert.False(validator.validate(footprint, AceDbType.Catalog, false));
        }

        [Fact]
        public void MissingOrDamagedFileRaisesADataAccessError()
        {
            ICatalogStore missing = CatalogStoreFactory.Instance.CreateCatalogStore(DbStoreMode.Access, "/no/such/catalog.mdb");
            // A path that does not exist fails on connect with a connection error. A file that
            // exists but is not a database gives a data access error instead.
            Assert.Throws<AceDbSqlConnectionException>(() => missing.DbStore.connect());

            string damaged = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(damaged, "not a database, only text that is long enough to be read as a broken header");
            ICatalogStore store = CatalogStoreFactory.Instance.CreateCatalogStore(DbStoreMode.Access, damaged);
            Assert.Throws<AceDataAccessException>(() => store.DbStore.connect());
        }

        [Fact]
        public void ItemLookupAndSymbols()
        {
            ICatalogStore store = Store();
            // The manufacturer is written in lower case and still finds the row, and the search
            // string keeps the case it was given.
            CatalogItemID item = new CatalogItemID("acme", "PB-100", null);
            Assert.Equal(1, store.getCatalogEntry("PB", item).Rows.Count);
            Assert.Equal("acme PB-100", store.getExistingItemSearchString("PB", item, true));
            Assert.Null(store.getExistingItemSearchString("PB", new CatalogItemID("ACME", "NONE", ""), true));

            // After the add the keys are upper case, and HPB13 comes after VPB11 even though it
            // was passed first. vpb11 adds no second key.
            Assert.True(store.add2dBlockNames("PB", new CatalogItemID("ACME", "PB-100", ""), new List<string> { "HPB13", "vpb11" }, null, null));
            OrderedDictionary names;
            Assert.True(store.get2dBlockNames("PB", item, out names));
            Assert.Equal(new object[] { "HPB11", "VPB11", "HPB13" }, names.Keys.Cast<object>());
            Assert.False(store.get2dBlockNames("PB", new CatalogItemID("ACME", "NONE", ""), out names));
        }

        [Fact]
        public void ListDefinitionGivesTheFamilySearch()
        {
            ICatalogStore store = Store();
            // Fed to a parametric search, PB_LIST's criteria select three catalog numbers. The
            // results are sorted because the view's order is not what is being checked.
            string criteria = store.executeListDefQuery("PB_LIST", false, false);
            CataLogSearch search = new CataLogSearch(store);
            search.prepareSearch("PB", null, null);
            Assert.True(search.executeParametricSearch("PB", criteria, null, true));
            Assert.Equal(new[] { "PB-100", "PB-101", "PB-200" }, search.ResultView.Cast<DataRowView>().Select(r => (string)r["CATALOG"]).OrderBy(c => c));

            // PB1_LIST gives the same criteria only when the second flag is true, and null when it
            // is false. With the third flag true, PB_LIST comes back as a free-text string.
            Assert.Equal(criteria, store.executeListDefQuery("PB1_LIST", true, false));
            Assert.Null(store.executeListDefQuery("PB1_LIST", false, false));
            Assert.Equal("ACME PB-1* FLUSH", store.executeListDefQuery("PB_LIST", false, true));
        }

        [Fact]
        public void FreeTextSearchOfTheCachedCategory()
        {
            ICatalogStore store = Store();
            CataLogSearch search = new CataLogSearch(store);
            ICatalogStore completed = null;
            // prepareSearch has already handed the store to the completion callback by the time it
            // returns.
            search.prepareSearch("PB", s => completed = s, null);
            Assert.Same(store, completed);

            // Searching "acme FLUSH" in columns 0, 1 and 3 finds two rows. The view runs over the
            // store's cached table, and the text is kept as LastSearch.
            Assert.True(search.executeSearch("acme FLUSH", null, true, null, new[] { 0, 1, 3 }));
            Assert.Equal(2, search.ResultView.Count);
            Assert.Same(store.getCachedTable(), search.ResultView.Table);
            Assert.Equal("acme FLUSH", search.LastSearch);

            // A quoted phrase is matched as one term. "*" with "PB12" gives two rows. GREEN
            // searched in column 0 alone finds nothing, and that gives false.
            Assert.True(search.executeSearch("\"push button\" nordel", null, true, null, null));
            Assert.Equal("PB-200", search.ResultView[0]["CATALOG"]);
            Assert.True(search.executeSearch("*", "PB12", true, null, null));
            Assert.Equal(2, search.ResultView.Count);
            Assert.False(search.executeSearch("GREEN", null, true, null, new[] { 0 }));

            // The stateless search of CR needs no prepared search, and it puts CR-24D first for
            // "relay 4".
            DataView global = new CatalogSearchStateless(store).searchCategory("CR", "relay 4", new[] { 0, 1, 2 }, false, null, null);
            Assert.Equal("CR-24D", global[0]["CATALOG"]);
        }

        [Fact]
        public void ErrorOfASearchGoesToTheHandler()
        {
            ICatalogStore store = Store();
            Exception reported = null;
            // An unknown category does not throw out of prepareSearch. The error reaches the
            // handler as an AceDataAccessException or a subclass of it.
            new CataLogSearch(store).prepareSearch("NO_SUCH", null, (ex, hWnd, type) => reported = ex);
            Assert.IsAssignableFrom<AceDataAccessException>(reported);
        }

        [Fact]
        public void EditViewChangesAreWrittenOnAccept()
        {
            ICatalogStore store = Store();
            // The view is sorted by column 0 descending, so PB-200 comes first and the last row,
            // deleted below, is CB-10.
            DataView view = store.createEditView(null, null, "PB", null, 0, ListSortDirection.Descending, null, null);
            Assert.Equal("PB-200", view[0]["CATALOG"]);
            // A 256-character value for column 2 is too long, so the column's name, DESCRIPTION,
            // comes back. A value that fits gives null.
            Assert.Equal("DESCRIPTION", store.checkEditMaxLength(new string('x', 256), 2));
            Assert.Null(store.checkEditMaxLength("short", 2));

            view[0]["DESCRIPTION"] = "Changed";
            view[view.Count - 1].Delete();
            DataRowView added = view.AddNew();
            added["CATALOG"] = "PB-400";
            added["MANUFACTURER"] = "ACME";
            added.EndEdit();
            // Accepting writes the changed value, the delete and the insert together. The new row
            // gets RECNUM 5, and the row count stays at four.
            Assert.True(store.acceptEditChanges());

            Assert.Equal("Changed", store.queryCatalogEntries("SELECT DESCRIPTION FROM PB WHERE CATALOG = 'PB-200'").Rows[0][0]);
            Assert.Equal(0, store.queryCatalogEntries("SELECT * FROM PB WHERE CATALOG = 'CB-10'").Rows.Count);
            Assert.Equal(5, store.queryCatalogEntries("SELECT RECNUM FROM PB WHERE CATALOG = 'PB-400'").Rows[0][0]);

            // The row filter limits the new view to the two FLUSH rows. Rejecting discards the
            // delete, so the count is still four.
            DataView again = store.createEditView(null, null, "PB", null, -1, null, null, "[TYPE] = 'FLUSH'");
            Assert.Equal(2, again.Count);
            again[0].Delete();
            store.rejectEditChanges();
            Assert.Equal(4, store.getCatalogRecordCount("PB"));
        }

        [Fact]
        public void ExtendedAttributesArePlacedByTheEditedCategory()
        {
            ICatalogStore store = Store();
            // The indices follow the category of the latest edit view. For TRMS, TERMINAL and
            // EditStandard share 19 and PinList_Input is absent (-1); for CR, PinList_Input is at
            // 21.
            store.createEditView(null, null, "TRMS", null, -1, null, null, null);
            Assert.Equal(19, store.getExtendedAttributeIndex(ExtendedEditAttrib.TERMINAL));
            Assert.Equal(19, store.getExtendedAttributeIndex(ExtendedEditAttrib.EditStandard));
            Assert.Equal(21, store.getExtendedAttributeIndex(ExtendedEditAttrib.Width));
            Assert.Equal(-1, store.getExtendedAttributeIndex(ExtendedEditAttrib.PinList_Input));
            store.rejectEditChanges();
            store.createEditView(null, null, "CR", null, -1, null, null, null);
            Assert.Equal(21, store.getExtendedAttributeIndex(ExtendedEditAttrib.PinList_Input));
            Assert.Equal(24, store.getExtendedAttributeIndex(ExtendedEditAttrib.PEERCOILPINS));
        }
    }
}
