using System;
using System.Collections.Generic;
using System.IO;
using Autodesk.Mechatronics.CommonCtrls;
using Xunit;

namespace Tests.MechatronicsCommonCtrls
{
    public class SettingsPersistenceTests
    {
        [Fact]
        public void PerProjectSettingsAreSavedAndLoadedByProjectGuid()
        {
            string guid = Guid.NewGuid().ToString();
            PerProjectSettings saved = new PerProjectSettings();
            saved.ComponentStates = CompState.PeerOnly | CompState.LinkedModified;
            PersInstLoc unchecked_ = new PersInstLoc("A1", "L2");
            unchecked_.IsChecked = false;
            saved.InstallationLocations = new List<PersInstLoc> { new PersInstLoc("A1", "L1"), unchecked_ };
            using (Stream stream = StorageManager.Instance.GetPerProjectStreamForWrite(guid))
            {
                saved.SaveTo(stream);
            }

            PerProjectSettings loaded;
            using (Stream stream = StorageManager.Instance.GetPerProjectStreamForRead(guid))
            {
                loaded = PersistentObject.LoadFrom<PerProjectSettings>(stream);
            }

            Assert.Equal(CompState.PeerOnly | CompState.LinkedModified, loaded.ComponentStates);
            Assert.Equal(2, loaded.InstallationLocations.Count);
            Assert.Equal("L2", loaded.InstallationLocations[1].Location);
            Assert.True(loaded.InstallationLocations[0].IsChecked);
            Assert.False(loaded.InstallationLocations[1].IsChecked);
        }

        [Fact]
        public void NothingIsStoredForANewOrEmptyProjectGuid()
        {
            Assert.Null(StorageManager.Instance.GetPerProjectStreamForRead(Guid.NewGuid().ToString()));
            Assert.Null(StorageManager.Instance.GetPerProjectStreamForRead(null));
            Assert.Null(StorageManager.Instance.GetPerProjectStreamForWrite(""));
        }
    }
}
