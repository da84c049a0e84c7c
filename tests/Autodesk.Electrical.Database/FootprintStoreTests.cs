using System.Data;
using System.Linq;
using Autodesk.Electrical.Database;
using Xunit;

namespace Tests.DataLayer
{
    [Collection("CatalogStoreFactory")]
    public class FootprintStoreTests
    {
        [Fact]
        public void FootprintTablesQueriesAndNewTable()
        {
            CatalogStoreFactory.Instance.DbMode = DbStoreMode.Access;
            IFootprintStore store = CatalogStoreFactory.Instance.CreateFootprintStore(SampleDatabase.Make("sample_footprint.sql"));
            Assert.True(store.DbStore.connect());
            Assert.Equal(new[] { "ACME" }, store.getTableNames());
            Assert.Equal(2, store.getFootprintRecordCount("ACME"));
            IQueryBuilder qb = CatalogStoreFactory.Instance.ActiveQueryBuilder;
            DataTable dt = store.queryFootprintEntries(qb.BuildSelectQuery("ACME", "BLOCKNAME", "CATALOG LIKE 'CR%'"));
            Assert.Equal("FP_CR4", dt.Rows[0][0]);

            Assert.True(store.createNewFootprintTable("Nordel"));
            Assert.Contains("NORDEL", store.getTableNames());
            Assert.True(store.execFootprintNonQueryCmd(qb.BuildInsertQuery("Nordel", "CATALOG", qb.GetQuotedValue("X", false))));
            Assert.Equal(1, store.getFootprintRecordCount("Nordel"));
            store.DbStore.disconnect();
        }
    }
}
