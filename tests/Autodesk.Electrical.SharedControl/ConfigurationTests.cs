/*
 * Saves settings through the CatalogGridViewModel singleton, then builds a fresh
 * ConfigurationManager by reflection and reads its entries by key. Each assertion therefore sees
 * only what was written to and loaded back from the saved configuration. The class is in the
 * CatalogStoreFactory collection with the other view-model tests, so xUnit does not run them in
 * parallel.
 */
using System;
using System.Reflection;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl;
using Xunit;

namespace Tests.SharedControl
{
    /// <summary>
    /// The configuration the grid saves is read back when the library is next loaded: a second
    /// configuration store (as a new session makes it) loads the files.
    /// </summary>
    [Collection("CatalogStoreFactory")]
    public class ConfigurationTests
    {
        private static object NextSessionStore()
        {
            // The manager type is looked up by its full name in the view model's assembly and
            // created through its non-public constructor, the way a new session would create it.
            Type manager = typeof(CatalogGridViewModel).Assembly.GetType("Autodesk.Electrical.ConfigUtil.ConfigurationManager");
            return Activator.CreateInstance(manager, nonPublic: true);
        }

        private static PersistentObjectBase Entry(object store, string key)
        {
            // Reads the store's indexer, whose reflected property name is Item, with the entry
            // key; the cast fails if the entry is not a PersistentObjectBase.
            return (PersistentObjectBase)store.GetType().GetProperty("Item").GetValue(store, new object[] { key });
        }

        [Fact]
        public void SettingsSavedByTheViewModelAreLoadedInTheNextSession()
        {
            CatalogGridViewModel viewModel = CatalogGridViewModel.GetInstance(true);
            // The GUID suffix makes the category unique, so a matching value read back cannot come
            // from an earlier run.
            string category = "PB" + Guid.NewGuid().ToString("N");
            viewModel.GenConfig.CurrentCategory = category;
            viewModel.GenConfig.AddToRecentServerList("SRV1");
            viewModel.GenConfig.DbConfig.DbMode = DbStoreMode.SQLServer;
            viewModel.GenConfig.DbConfig.SQLServerConfig.CatalogDbName = category;

            Assert.True(viewModel.SaveConfigurations());
            Assert.True(viewModel.SaveDatabaseConfiguration());
            // Setting the live mode back to Access after saving means the SQLServer value read
            // below can only have come from what was saved.
            viewModel.GenConfig.DbConfig.DbMode = DbStoreMode.Access;

            object next = NextSessionStore();
            GeneralConfiguration general = (GeneralConfiguration)Entry(next, "General");
            DatabaseConfigurationSettings database = (DatabaseConfigurationSettings)Entry(next, "DbConfig");
            Assert.Equal(category, general.CurrentCategory);
            Assert.Equal("SRV1", general.RecentServers[0].ToString());
            Assert.Equal(DbStoreMode.SQLServer, database.DbMode);
            Assert.Equal(category, database.SQLServerConfig.CatalogDbName);
        }

        [Fact]
        public void AnApplicationsValueIsKeptAndSurvivesTheNextSession()
        {
            string app = "{" + Guid.NewGuid() + "}";
            // A null value is refused, and the call returns false.
            Assert.False(ExtAppPersistObjectManager.SetPersistObject<string>(app, "name", null));
            Assert.True(ExtAppPersistObjectManager.SetPersistObject(app, "width", 42));
            Assert.Equal(42, ExtAppPersistObjectManager.GetPersistObject<int>(app, "width"));
            // Reading the int entry as a string gives null instead of a converted value.
            Assert.Null(ExtAppPersistObjectManager.GetPersistObject<string>(app, "width"));

            // The same SaveConfigurations call writes the application's values, and the next store
            // exposes them as an ExtAppConfiguration under the application's GUID.
            Assert.True(CatalogGridViewModel.GetInstance(true).SaveConfigurations());
            ExtAppConfiguration loaded = (ExtAppConfiguration)Entry(NextSessionStore(), app);
            Assert.Equal(42, loaded.GetValue<int>("width"));
        }
    }
}
