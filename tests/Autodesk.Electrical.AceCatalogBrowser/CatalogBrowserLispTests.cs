/*
 * These tests drive the catalog browser add-in's LISP functions the way the host does. Each
 * exported function is found by reflection on its LispFunctionAttribute, given a ResultBuffer
 * built from plain C# values, and its result is rendered as LISP-like text for string comparison.
 * Each test instance gets the paths SampleDatabase.Make returns, puts the shared store factory in
 * Access mode, installs a dialog answer that logs every task dialog, and only then calls
 * Initialize. Dispose undoes this. The factory, grid model and dialog hook are process-wide, so
 * the class sits in a collection that runs alone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Electrical.AceCatalogBrowser;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl;
using Autodesk.Windows;
using Tests.DataLayer;
using Xunit;

namespace Tests.CatalogBrowser
{
    /// <summary>
    /// The tests of the store factory, the grid model and the add-in share their single instances
    /// and the registered dialog host, which other tests set too: they run alone.
    /// </summary>
    [CollectionDefinition("CatalogStoreFactory", DisableParallelization = true)]
    public class CatalogStoreFactoryCollection
    {
    }

    /// <summary>
    /// The catalog browser's LISP functions as the host calls them: the add-in is loaded
    /// (Initialize), each function takes a ResultBuffer and gives one back, on databases made here.
    /// Every task dialog is answered Yes (1001) and recorded.
    /// </summary>
    [Collection("CatalogStoreFactory")]
    public class CatalogBrowserLispTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own add-in object,
        /// dialog log and database paths.
        /// </summary>
        private readonly ExtApp _app = new ExtApp();
        /// <summary>
        /// Holds one entry per dialog shown, in order, as "TemplateKey: WindowTitle"; tests assert
        /// on it to prove that a dialog did or did not appear.
        /// </summary>
        private readonly List<string> _dialogs = new List<string>();
        /// <summary>
        /// This path goes in as the first argument of the AECat functions; the footprint path below
        /// does the same for the AEFootprint functions.
        /// </summary>
        private readonly string _catalog = SampleDatabase.Make("sample_catalog.sql");
        private readonly string _footprint = SampleDatabase.Make("sample_footprint.sql");

        public CatalogBrowserLispTests()
        {
            // Access is set before Initialize because the singleton may still be in SQL Server
            // mode from an earlier test.
            CatalogStoreFactory.Instance.DbMode = DbStoreMode.Access;
            TaskDialog.PresetAnswer = td =>
            {
                // An entry looks like "CatalogBrowser.BlankCloseDialog: Connection Error", as the
                // missing-database test expects.
                _dialogs.Add(td.TemplateKey + ": " + td.WindowTitle);
                return 1001;
            };
            // Initialize runs last so it already sees Access mode and the dialog hook.
            _app.Initialize();
        }

        public void Dispose()
        {
            // Restoring Access mode here undoes the SQL Server switch made by the SQL Server test,
            // leaving the singleton as the next constructor expects.
            _app.Terminate();
            TaskDialog.PresetAnswer = null;
            CatalogStoreFactory.Instance.DbMode = DbStoreMode.Access;
        }

        /// <summary>Arguments: a string is text, a short an integer, null nil, true T, '(' and ')' a list.</summary>
        private static ResultBuffer Args(params object[] items)
        {
            ResultBuffer rb = new ResultBuffer();
            foreach (object item in items)
            {
                // Any char is a list delimiter: '(' gives ListBegin and every other char gives
                // ListEnd. Every bool, true or false, becomes T, so tests pass null for nil.
                if (item is char)
                    rb.Add(new TypedValue((int)((char)item == '(' ? LispDataType.ListBegin : LispDataType.ListEnd)));
                else if (item == null)
                    rb.Add(new TypedValue((int)LispDataType.Nil));
                else if (item is bool)
                    rb.Add(new TypedValue((int)LispDataType.T_atom));
                else if (item is short)
                    rb.Add(new TypedValue((int)LispDataType.Int16, item));
                else
                    rb.Add(new TypedValue((int)LispDataType.Text, item));
            }
            return rb;
        }

        /// <summary>Calls a LISP function of the add-in by its name, as the host does.</summary>
        private static object Call(string name, params object[] args)
        {
            // Searches every public static method of every type in the add-in assembly. Single
            // throws if no method, or more than one, carries the name, so a misspelt name fails
            // the test.
            MethodInfo function = typeof(ExtApp).Assembly.GetTypes().SelectMany(t => t.GetMethods(BindingFlags.Public | BindingFlags.Static))
                .Single(m => m.GetCustomAttributes<LispFunctionAttribute>().Any(a => a.GlobalName == name));
            // The whole argument list goes in as the single ResultBuffer parameter; with no
            // arguments the buffer is empty.
            return function.Invoke(null, new object[] { Args(args) });
        }

        /// <summary>
        /// The result of a call as LISP lists of its values, e.g. "( ( CATALOG . PB-100 ) )"; "" for
        /// an empty text, nil for null or false.
        /// </summary>
        private static string Lisp(string name, params object[] args)
        {
            object result = Call(name, args);
            // Null and false both render as "nil", so a test cannot tell them apart.
            if (result == null || false.Equals(result))
                return "nil";
            if (true.Equals(result))
                return "T";
            if (!(result is ResultBuffer))
                return Convert.ToString(result, CultureInfo.InvariantCulture);
            List<string> tokens = new List<string>();
            foreach (TypedValue v in (ResultBuffer)result)
            {
                switch ((LispDataType)v.TypeCode)
                {
                    case LispDataType.ListBegin: tokens.Add("("); break;
                    case LispDataType.ListEnd: tokens.Add(")"); break;
                    // A pair arrives as ListBegin, key, value, DottedPair. With tokens "(",
                    // "CATALOG", "PB-200", the insert gives "(", "CATALOG", ".", "PB-200", and the
                    // added ")" closes it.
                    case LispDataType.DottedPair: tokens.Insert(tokens.Count - 1, "."); tokens.Add(")"); break;
                    case LispDataType.Nil: tokens.Add("nil"); break;
                    case LispDataType.T_atom: tokens.Add("T"); break;
                    // An empty or null value prints as "" so it stays visible. The invariant
                    // culture keeps 1.2 from turning into "1,2".
                    default: tokens.Add(Convert.ToString(v.Value, CultureInfo.InvariantCulture) is string text && text.Length > 0 ? text : "\"\""); break;
                }
            }
            return string.Join(" ", tokens);
        }

        [Fact]
        public void CatalogFunctionsReadTablesFieldsAndRecords()
        {
            // The table names come back in alphabetical order. The lookup table list is separate
            // and holds only PB_LIST.
            Assert.Equal("( CR MISC_CAT PB TRMS )", Lisp("AECatGetTableNames", _catalog));
            Assert.Equal("( PB_LIST )", Lisp("AECatLukupTabNames", _catalog));
            // Each field spec is a list of name, type letter and size; the whole result is wrapped
            // in one outer list.
            string specs = Lisp("AECatGetFieldSpecs", _catalog, "CR");
            Assert.StartsWith("( ( ( CATALOG S 60 ) ( MANUFACTURER S 60 )", specs);
            Assert.Contains("( RECNUM A 4 ) ( COIL S 60 ) ( POWER R 8 )", specs);
            Assert.Equal("4", Lisp("AECatGetRecordCount", _catalog, "PB"));

            // AECatGetRecords takes five arguments: database, table, comma-separated fields,
            // condition and sort order.
            Assert.Equal("( ( ( CATALOG . PB-200 ) ( MANUFACTURER . NORDEL ) ) ( ( CATALOG . CB-10 ) ( MANUFACTURER . NORDEL ) ) )",
                Lisp("AECatGetRecords", _catalog, "PB", "CATALOG,MANUFACTURER", "MANUFACTURER = 'NORDEL'", ""));
            // No condition: the first ten rows in the order asked; a * in a condition matches any text.
            Assert.Equal("( ( ( CATALOG . PB-200 ) ) ( ( CATALOG . PB-101 ) ) ( ( CATALOG . PB-100 ) ) ( ( CATALOG . CB-10 ) ) )",
                Lisp("AECatGetRecords", _catalog, "PB", "CATALOG", "", "CATALOG DESC"));
            Assert.Equal("( ( ( CATALOG . PB-100 ) ) ( ( CATALOG . PB-101 ) ) )",
                Lisp("AECatGetRecords", _catalog, "PB", "CATALOG", "CATALOG LIKE 'PB-1*'", ""));

            // A raw select gives each value in its column's type: text, real, integer.
            Assert.Equal("( ( CR-24D 1.2 1 ) ( CR-120A 2.5 2 ) )", Lisp("AECatSelect", _catalog, "SELECT CATALOG, POWER, RECNUM FROM CR ORDER BY RECNUM"));
            // The second call checks the CLR types, not just the text. Skip(2) passes the outer
            // ListBegin and the first row's ListBegin, leaving string "CR-24D", double 1.2 and int
            // 1.
            ResultBuffer selected = (ResultBuffer)Call("AECatSelect", _catalog, "SELECT CATALOG, POWER, RECNUM FROM CR ORDER BY RECNUM");
            Assert.Equal(new object[] { "CR-24D", 1.2, 1 }, selected.AsArray().Skip(2).Take(3).Select(v => v.Value));
        }

        [Fact]
        public void CatalogFunctionsAddModifyAndDeleteRecordsAndTables()
        {
            // Each new field value goes in as its own (field value) list, with no outer list.
            Assert.Equal("T", Lisp("AECatAddRecords", _catalog, "CR", '(', "CATALOG", "CR-48", ')', '(', "MANUFACTURER", "ACME", ')'));
            // A row whose number is NULL still comes back, with an empty value.
            Assert.Equal("( ( CR-48 \"\" ) )", Lisp("AECatSelect", _catalog, "SELECT CATALOG, POWER FROM CR WHERE CATALOG = 'CR-48'"));

            // An empty value is written as NULL; a quote inside a value stays.
            Assert.Equal("T", Lisp("AECatModifyRecords", _catalog, "CR", "CATALOG = 'CR-48'", '(', '(', "TYPE", "", ')', '(', "STYLE", "48V'DC", ')', ')'));
            // TYPE IS NULL gives 1, which confirms that the empty value was stored as NULL.
            Assert.Equal("( ( 48V'DC 1 ) )", Lisp("AECatSelect", _catalog, "SELECT STYLE, TYPE IS NULL FROM CR WHERE CATALOG = 'CR-48'"));

            Assert.Equal("T", Lisp("AECatCommand", _catalog, "UPDATE CR SET COIL = '48VDC' WHERE CATALOG = 'CR-48'"));
            // A currency column gives its values as reals.
            Assert.Equal("T", Lisp("AECatCommand", _catalog, "ALTER TABLE CR ADD COLUMN PRICE CURRENCY"));
            Assert.Equal("T", Lisp("AECatCommand", _catalog, "UPDATE CR SET PRICE = 12.5 WHERE CATALOG = 'CR-48'"));
            Assert.Equal("( ( CR-48 12.5 ) )", Lisp("AECatSelect", _catalog, "SELECT CATALOG, PRICE FROM CR WHERE CATALOG = 'CR-48'"));
            Assert.Equal("T", Lisp("AECatDeleteRecords", _catalog, "CR", "COIL = '48VDC'"));
            // Only CR-48 had COIL '48VDC', so the two sample rows read in the first test remain.
            Assert.Equal("2", Lisp("AECatGetRecordCount", _catalog, "CR"));

            // A new table starts with CATALOG and MANUFACTURER first, as the field-spec check on
            // NEWCAT shows.
            Assert.Equal("T", Lisp("AECatCreateNewTable", _catalog, "NEWCAT"));
            Assert.Equal("( CR MISC_CAT NEWCAT PB TRMS )", Lisp("AECatGetTableNames", _catalog));
            Assert.StartsWith("( ( ( CATALOG S 60 ) ( MANUFACTURER S 60 )", Lisp("AECatGetFieldSpecs", _catalog, "NEWCAT"));
            Assert.Equal("T", Lisp("AECatDeleteCat", _catalog, "NEWCAT"));
            Assert.Equal("T", Lisp("AECatOpenDb", _catalog));
            Assert.Equal("T", Lisp("AECatClearCache", _catalog));
            // After reopening and clearing the cache the list is back to the four sample tables,
            // so the drop reached the database file.
            Assert.Equal("( CR MISC_CAT PB TRMS )", Lisp("AECatGetTableNames", _catalog));
        }

        [Fact]
        public void FootprintFunctionsReadAndWriteTheFootprintDatabase()
        {
            Assert.Equal("T", Lisp("AEFootprintOpenDb", _footprint));
            Assert.Equal("( ACME )", Lisp("AEFootprintGetTableNames", _footprint));
            // The lower-case "acme" still matches the table ACME.
            Assert.Equal("T", Lisp("AEFootprintDoesTabExist", _footprint, "acme"));
            Assert.Equal("( ( ( MANUFACTURER S 60 ) ( CATALOG S 60 ) ( ASSEMBLYCODE S 60 ) ( BLOCKNAME S 60 ) ( DESCRIPTION S 255 ) ( RECNUM A 4 ) ) )",
                Lisp("AEFootprintGetFieldSpecs", _footprint, "ACME"));
            Assert.Equal("2", Lisp("AEFootprintGetRecordCount", _footprint, "ACME"));
            Assert.Equal("( ( ( CATALOG . PB-100 ) ( BLOCKNAME . FP_PB22 ) ) )",
                Lisp("AEFootprintGetRecords", _footprint, "ACME", "CATALOG,BLOCKNAME", "CATALOG LIKE 'PB*'", ""));
            // An empty field list returns every field in schema order, which is why MANUFACTURER
            // comes first.
            Assert.StartsWith("( ( ( MANUFACTURER . ACME ) ( CATALOG . CR-24D )", Lisp("AEFootprintGetRecords", _footprint, "ACME", "", "", "CATALOG"));

            Assert.Equal("T", Lisp("AEFootprintAddRecord", _footprint, "ACME", '(', "CATALOG", "TB-2", ')', '(', "BLOCKNAME", "FP_TB", ')'));
            Assert.Equal("T", Lisp("AEFootprintModifyRecords", _footprint, "ACME", "CATALOG = 'TB-2'", '(', '(', "BLOCKNAME", "FP_TB2", ')', '(', "DESCRIPTION", "", ')', ')'));
            Assert.Equal("( ( TB-2 FP_TB2 1 ) )", Lisp("AEFootprintSelect", _footprint, "SELECT CATALOG, BLOCKNAME, DESCRIPTION IS NULL FROM ACME WHERE CATALOG = 'TB-2'"));
            Assert.Equal("T", Lisp("AEFootprintDeleteRecords", _footprint, "ACME", "CATALOG = 'TB-2'"));
            Assert.Equal("2", Lisp("AEFootprintGetRecordCount", _footprint, "ACME"));

            // A table that is there is made again only when overwriting is asked for.
            Assert.Equal("T", Lisp("AEFootprintCreateNewTable", _footprint, "NORDEL"));
            // The second create of an existing table is refused; the text argument "true" asks for
            // an overwrite, and the table list still shows NORDEL once.
            Assert.Equal("nil", Lisp("AEFootprintCreateNewTable", _footprint, "NORDEL"));
            Assert.Equal("T", Lisp("AEFootprintCreateNewTable", _footprint, "NORDEL", "true"));
            Assert.Equal("( ACME NORDEL )", Lisp("AEFootprintGetTableNames", _footprint));
            // With no arguments in Access mode, the footprint SQL Server path is nil.
            Assert.Equal("nil", Lisp("AEFootprintSqlServerPath"));
        }

        [Fact]
        public void NameFunctionsWriteTheActiveDialect()
        {
            // Both table names are a fixed prefix joined to the manufacturer.
            Assert.Equal("_PINLIST_ACME", Lisp("AECatGetPinListTableName", "ACME"));
            Assert.Equal("_TERMPROPS_ACME", Lisp("AECatGetTermPropTableName", "ACME"));
            // The value is wrapped in single quotes, and its inner quote is doubled.
            Assert.Equal("'it''s'", Lisp("AECatGetQuotedValue", "it's"));
            // A name with a space is wrapped in square brackets.
            Assert.Equal("[MY COL]", Lisp("AECatGetDBSafeName", "MY COL"));
            // A count filled in automatically puts no condition; T and nil are read as LISP passes them.
            Assert.Equal("[QTY] = 3", Lisp("AEGetConditionString", "QTY", "3", true, null));
            // The same call with nil in the last place gives "[QTY] = 3", and with T it gives "".
            Assert.Equal("", Lisp("AEGetConditionString", "QTY", "3", true, true));
        }

        [Fact]
        public void SqlServerFunctionsAnswerOnlyInSqlServerMode()
        {
            // In Access mode every SQL Server function refuses: nil, a timeout of -1, and a set
            // that fails.
            Assert.Equal("nil", Lisp("AECatSqlServerMode"));
            Assert.Equal("nil", Lisp("AECatSqlServerPath"));
            Assert.Equal("-1", Lisp("AEGetSqlServerTimeout"));
            Assert.Equal("nil", Lisp("AESetSqlServerTimeout", (short)60));

            // These writes change process-wide singletons; Dispose puts the mode back to Access.
            CatalogStoreFactory.Instance.DbMode = DbStoreMode.SQLServer;
            CatalogStoreFactory.Instance.FootprintDbConnString = @"Data Source=srv\inst;Initial Catalog=Fp";
            CatalogGridViewModel.GetInstance(true).GenConfig.DbConfig.SQLServerConfig.ServerPath = @"srv\inst";
            Assert.Equal("T", Lisp("AECatSqlServerMode"));
            Assert.Equal(@"( srv\inst )", Lisp("AECatSqlServerPath"));
            // The footprint path joins the Data Source and the Initial Catalog with a backslash:
            // srv\inst plus Fp gives srv\inst\Fp.
            Assert.Equal(@"( srv\inst\Fp )", Lisp("AEFootprintSqlServerPath"));
            // A timeout of 14 is refused and 60 is accepted; the get then reports 60.
            Assert.Equal("nil", Lisp("AESetSqlServerTimeout", (short)14));
            Assert.Equal("T", Lisp("AESetSqlServerTimeout", (short)60));
            Assert.Equal("60", Lisp("AEGetSqlServerTimeout"));
        }

        [Fact]
        public void TheActiveProjectsCatalogIsLookedUpAndTakesAnAssociatedSymbol()
        {
            // The user folder holds the default catalog and footprint databases, and wins over the
            // catalog folder; the project's library holds the symbol.
            string user = Path.Combine(Path.GetTempPath(), "catalogbrowser-tests", Guid.NewGuid().ToString("N"));
            // The trailing separator lets the symbol path below be built as library + file name.
            string library = Path.Combine(user, "lib") + Path.DirectorySeparatorChar;
            string catalogs = Path.Combine(user, "catalogs");
            Directory.CreateDirectory(library);
            Directory.CreateDirectory(catalogs);
            File.Copy(_catalog, Path.Combine(user, "default_cat.mdb"));
            File.Copy(_footprint, Path.Combine(user, "footprint_lookup.mdb"));
            // The same footprint file sits in both folders, so the assertion after Initialize
            // shows that the user folder wins.
            File.Copy(_footprint, Path.Combine(catalogs, "footprint_lookup.mdb"));
            File.WriteAllText(Path.Combine(library, "HPB13.dwg"), "");
            Environment.SetEnvironmentVariable("GBL_wd_usr", user);
            Environment.SetEnvironmentVariable("GBL_wd_catalogs", catalogs);
            Environment.SetEnvironmentVariable("ACE_PROJECT_EACLIBPATH", library);
            try
            {
                // Initialize runs again because it must see the environment variables set above.
                _app.Initialize();
                Assert.Equal(Path.Combine(user, "footprint_lookup.mdb"), CatalogStoreFactory.Instance.FootprintDbConnString);

                // AECatLkupFindItem takes one list whose items are shown here and returns a flat
                // result. Here it is the database file, catalog number, manufacturer, four empty
                // values and 1.
                Assert.Equal("default_cat.mdb PB-101 ACME \"\" \"\" \"\" \"\" 1",
                    Lisp("AECatLkupFindItem", '(', "default_cat.mdb", "PB", "PB-101", "ACME", "", "", "PB", "", (short)0, ')'));
                Assert.Equal("nil", Lisp("AECatLkupFindItem", '(', "default_cat.mdb", "PB", "PB-999", "ACME", "", "", "PB", "", (short)0, ')'));

                // Associating asks for confirmation, and the logging hook answers Yes.
                Assert.Equal("T", Lisp("AEAssociateSymbol", "PB", "ACME", "PB-101", "", library + "HPB13.dwg"));
                // Only the text up to and including the first space is compared, so the key is
                // checked but the window title is not.
                Assert.Equal(new[] { "CatalogBrowser.ConfirmAssociate: " }, _dialogs.Select(d => d.Substring(0, d.IndexOf(' ') + 1)));
                // The new symbol is appended to the existing HPB12, separated by ';'.
                Assert.Equal("( ( HPB12;HPB13 ) )", Lisp("AECatSelect", Path.Combine(user, "default_cat.mdb"), "SELECT SYMBOL2D FROM PB WHERE CATALOG = 'PB-101'"));

                // A custom catalog that the project names wins over the folders' default catalogs.
                string custom = Path.Combine(catalogs, "custom_cat.mdb");
                File.Copy(_catalog, custom);
                Environment.SetEnvironmentVariable("ACE_PROJECT_CATALOG_DB_AVAILABLE_TYPE", "1");
                Environment.SetEnvironmentVariable("ACE_PROJECT_CATALOG_DB_PATH", custom);
                // Initialize runs again so the custom catalog variables take effect.
                _app.Initialize();
                Assert.Equal("T", Lisp("AEAssociateSymbol", "PB", "ACME", "PB-100", "", library + "HPB13.dwg"));
                // The symbol is appended to the custom catalog's row, not to default_cat.mdb.
                Assert.Equal("( ( HPB11;VPB11;HPB13 ) )", Lisp("AECatSelect", custom, "SELECT SYMBOL2D FROM PB WHERE CATALOG = 'PB-100'"));
            }
            finally
            {
                // The variables are cleared even when an assertion fails, so later tests in the
                // process do not see them.
                Environment.SetEnvironmentVariable("ACE_PROJECT_CATALOG_DB_AVAILABLE_TYPE", null);
                Environment.SetEnvironmentVariable("ACE_PROJECT_CATALOG_DB_PATH", null);
                Environment.SetEnvironmentVariable("GBL_wd_usr", null);
                Environment.SetEnvironmentVariable("GBL_wd_catalogs", null);
                Environment.SetEnvironmentVariable("ACE_PROJECT_EACLIBPATH", null);
            }
        }

        [Fact]
        public void WrongArgumentsGiveNil()
        {
            // A short where text is expected gives nil.
            Assert.Equal("nil", Lisp("AECatGetTableNames", (short)1));
            // Four arguments where five are expected give nil.
            Assert.Equal("nil", Lisp("AECatGetRecords", _catalog, "PB", "*", ""));
            // Field value pairs given without the list wrapping give nil.
            Assert.Equal("nil", Lisp("AECatModifyRecords", _catalog, "PB", "CATALOG = 'PB-100'", "TYPE", "X"));
            // With the fourth argument left out, the result is "" rather than nil.
            Assert.Equal("", Lisp("AEGetConditionString", "QTY", "3", true));
            // An extra table argument gives nil.
            Assert.Equal("nil", Lisp("AEFootprintGetTableNames", _footprint, "ACME"));
            // Leaving out the symbol path gives nil.
            Assert.Equal("nil", Lisp("AEAssociateSymbol", "PB", "ACME", "PB-101", ""));
        }

        [Fact]
        public void AFailingStatementGivesNilWithoutADialog()
        {
            Assert.Equal("nil", Lisp("AECatCommand", _catalog, "UPDATE NOSUCH SET A = 1"));
            Assert.Equal("nil", Lisp("AECatSelect", _catalog, "SELECT * FROM NOSUCH"));
            Assert.Equal("nil", Lisp("AEFootprintAddRecord", _footprint, "NOSUCH", '(', "CATALOG", "X", ')'));
            // The empty log proves that none of the three failures showed a dialog.
            Assert.Empty(_dialogs);
        }

        [Fact]
        public void AMissingDatabaseShowsTheConnectionErrorDialogAndGivesNil()
        {
            // The test expects this file not to exist in the temp folder.
            string missing = Path.Combine(Path.GetTempPath(), "no-such-catalog.mdb");
            Assert.Equal("nil", Lisp("AECatGetTableNames", missing));
            Assert.Equal("nil", Lisp("AEFootprintGetTableNames", missing));
            // Each of the two calls shows its own Connection Error dialog, which gives two
            // identical entries.
            Assert.Equal(new[] { "CatalogBrowser.BlankCloseDialog: Connection Error", "CatalogBrowser.BlankCloseDialog: Connection Error" }, _dialogs);
        }
    }
}
