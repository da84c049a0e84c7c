/*
 * Opens the CatalogGridViewModel singleton on an Access database built from sample_catalog.sql. It
 * then sets CatalogData twice and reads the search string and category that the view model derives
 * from each request. The first request gives a family and a list-definition suffix; the second
 * gives a manufacturer and a catalog number.
 */
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl;
using Tests.DataLayer;
using Xunit;

namespace Tests.SharedControl
{
    /// <summary>
    /// A lookup opens the grid on the family's list definition, or on the item it names.
    /// </summary>
    [Collection("CatalogStoreFactory")]
    public class ViewModelSearchTests
    {
        [Fact]
        public void ALookupSearchesTheListDefinitionOrTheNamedItem()
        {
            CatalogGridViewModel viewModel = CatalogGridViewModel.GetInstance(true);
            viewModel.GenConfig.DbConfig.DbMode = DbStoreMode.Access;
            // The environment is given the acmDialogOutput mode, yet the view model reports LOOKUP
            // once the environment is assigned.
            var env = new CatalogGridEnv { ModeType = Mode.acmDialogOutput, DbMode = DbStoreMode.Access };
            env.PrimaryDbFullPath = SampleDatabase.Make("sample_catalog.sql");
            viewModel.CatalogEnvironment = env;
            Assert.Equal(Mode.LOOKUP, viewModel.ModeType);

            // With a list suffix, the search string built from the request contains "ACME", and
            // the current category becomes the family "PB".
            viewModel.CatalogData = new CatLkupData { TableName = "PB", FamilyName = "PB", ListBoxDefSuffix = "_LIST" };
            string listSearch = viewModel.GenConfig.CurrentSearchString;
            Assert.Contains("ACME", listSearch);
            Assert.Equal("PB", viewModel.GenConfig.CurrentCategory);

            // Naming an item instead gives a search that holds its catalog number and differs from
            // the list search.
            viewModel.CatalogData = new CatLkupData { TableName = "PB", Mfg = "NORDEL", CatalogNum = "PB-200" };
            Assert.Contains("PB-200", viewModel.GenConfig.CurrentSearchString);
            Assert.NotEqual(listSearch, viewModel.GenConfig.CurrentSearchString);
        }
    }
}
