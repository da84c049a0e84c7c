/*
 * Checks how CatalogSettingsWindowData.IsOKEnabled follows DbMode and the nested Access and SQL
 * Server settings. It also checks that a change inside AccessConfig raises PropertyChanged for
 * IsOKEnabled on the outer object.
 */
using System.Collections.Generic;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl;
using Xunit;

namespace Tests.SharedControl
{
    /// <summary>
    /// The OK button of the database settings window follows the database mode.
    /// </summary>
    public class SettingsWindowDataTests
    {
        [Fact]
        public void AccessModeNeedsAPrimaryDatabaseOnlyInTheMechanicalPeersMode()
        {
            var data = new CatalogSettingsWindowData { DbMode = DbStoreMode.Access };
            // In Access mode with no primary path set, OK stays enabled until IsInventorMode is
            // turned on.
            Assert.True(data.IsOKEnabled);
            data.IsInventorMode = true;
            Assert.False(data.IsOKEnabled);

            var raised = new List<string>();
            // Changes are recorded only from this point on, so just the path change below is
            // counted.
            data.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            data.AccessConfig.PrimaryDbPath = "/tmp/catalog.mdb";
            Assert.Contains("IsOKEnabled", raised);
            Assert.True(data.IsOKEnabled);
        }

        [Fact]
        public void SqlServerModeNeedsAConnectionAndTheDatabaseNames()
        {
            // A catalog name alone, and then a connection without a footprint name, both leave OK
            // disabled; it takes all three.
            var data = new CatalogSettingsWindowData { DbMode = DbStoreMode.SqlServer };
            data.SQLServerConfig.CatalogDbName = "catalog";
            Assert.False(data.IsOKEnabled);
            data.SQLServerConfig.CurrentStatus = SQLConnectionStatus.Connected;
            Assert.False(data.IsOKEnabled);
            data.SQLServerConfig.FootprintDbName = "footprint";
            Assert.True(data.IsOKEnabled);
        }
    }
}
