/*
 * Round-trips browser settings through StorageManager streams: per-project settings keyed by a
 * project guid, and cross-project settings that are read back by building a new BrowserSettings.
 * The tests write to the real store, so the per-project test uses a fresh guid each run. The last
 * test shows that a new, null or empty guid yields no stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Autodesk.Mechatronics.CommonCtrls;
using Autodesk.Mechatronics.CommonCtrls.Resources;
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
            // The using block closes the write stream before the same guid is opened for reading.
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
            // L1 kept its untouched IsChecked, which loads as true, while the cleared entry loads
            // as false, so the flag is kept per entry rather than for the whole list.
            Assert.True(loaded.InstallationLocations[0].IsChecked);
            Assert.False(loaded.InstallationLocations[1].IsChecked);
        }

        [Fact]
        public void CrossProjectSettingsAreSavedAndLoadedWithTheColumnLayout()
        {
            // Each run flips the stored values, so a value left by an earlier run proves nothing.
            CrossProjectSettings saved = new BrowserSettings().CrossProjectSettings;
            // Index 2 is the column whose default name is FromInstallationColumn, as the last
            // assertion checks.
            Visibility toggled = saved.WireColumnSettings[2].Visibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            saved.WireColumnSettings[2].Visibility = toggled;
            saved.IsDetailTabVisible = !saved.IsDetailTabVisible;
            using (Stream stream = StorageManager.Instance.GetCrossProjectStreamForWrite())
            {
                saved.SaveTo(stream);
            }

            // Building a new BrowserSettings picks up what was just saved, with no explicit load
            // call.
            CrossProjectSettings loaded = new BrowserSettings().CrossProjectSettings;
            Assert.Equal(toggled, loaded.WireColumnSettings[2].Visibility);
            Assert.Equal(saved.IsDetailTabVisible, loaded.IsDetailTabVisible);
            // Column names are not stored: they come back from the defaults.
            Assert.Equal(StringResource.FromInstallationColumn, loaded.WireColumnSettings[2].Name);
        }

        [Fact]
        public void NothingIsStoredForANewOrEmptyProjectGuid()
        {
            // A fresh guid has nothing stored, so reading yields null rather than an empty stream.
            Assert.Null(StorageManager.Instance.GetPerProjectStreamForRead(Guid.NewGuid().ToString()));
            Assert.Null(StorageManager.Instance.GetPerProjectStreamForRead(null));
            // An empty guid is refused for writing as well, so no stream is handed out.
            Assert.Null(StorageManager.Instance.GetPerProjectStreamForWrite(""));
        }
    }
}
