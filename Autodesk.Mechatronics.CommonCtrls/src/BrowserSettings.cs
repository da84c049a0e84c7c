/*
 * Holds the column layout settings for two browser grids, one for details and one for wires, along
 * with the active per-project settings. Construction reads stored cross-project settings when a
 * stream is available. It then checks both column lists against built-in default tables and
 * rebuilds any list that is missing or whose length differs from its table. The two restore
 * methods run the same check with reset set, which puts display order and visibility back to the
 * defaults while keeping the existing collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Autodesk.Mechatronics.CommonCtrls
{
  class BrowserSettings : BindableBase
  {
    PerProjectSettings _perProjectSettings;
    CrossProjectSettings _crossProjectSettings;

    /// <summary>
    /// Default detail columns in table order: the column name, its default visibility, and a flag
    /// copied into each setting on every pass. There are 15 entries, and a stored list must have
    /// exactly this many to be kept.
    /// </summary>
    List<Tuple<string/*columnName*/, Visibility/*visibility in MD*/, bool>> _defaultDetailColSettings =
      new List<Tuple<string, Visibility, bool>>()
      {
      new Tuple<string, Visibility, bool>(Resources.StringResource.TagColumn , Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.ManufacturerColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.CatalogNoColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.Description1Column, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.TerminalStripColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.ItemNoColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.AssemblyCodeColumn, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.CategoryColumn, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.Rating1Column, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.Rating2Column, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.TerminalNoColumn, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.Description2Column, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.Description3Column, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.InstallationColumn, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.LocationColumn, Visibility.Collapsed, false),
      };

    /// <summary>
    /// Default wire columns, with the same tuple layout as the detail table; 17 entries, where only
    /// the wire id and length columns have the flag set.
    /// </summary>
    List<Tuple<string/*columnName*/, Visibility/*visibility in MD*/, bool>> _defaultWireColSettings =
      new List<Tuple<string, Visibility, bool>>()
      {
      new Tuple<string, Visibility, bool>(Resources.StringResource.WireNoColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.WireIdColumn, Visibility.Visible, true),
      new Tuple<string, Visibility, bool>(Resources.StringResource.FromInstallationColumn, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.FromLocationColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.FromComponentColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.FromPinColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.ToInstallationColumn, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.ToLocationColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.ToComponentColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.ToPinColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.CableInstallationColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.CableLocationColumn, Visibility.Visible, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.TypeColumn, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.ColorColumn, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.GaugeColumn, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.CableColumn, Visibility.Collapsed, false),
      new Tuple<string, Visibility, bool>(Resources.StringResource.LengthColumn, Visibility.Visible, true),
      };

    /// <summary>
    /// The stream is disposed only after both lists are set up. If nothing is loaded, the first
    /// Init call creates the settings object, so the second call finds it present and judges its
    /// own list by the null-or-count test.
    /// </summary>
    public BrowserSettings()
    {
      using (var stream = StorageManager.Instance.GetCrossProjectStreamForRead())
      {
        if (stream != null)
        {
          _crossProjectSettings = PersistentObject.LoadFrom<CrossProjectSettings>(stream);
        }

        InitDetailColumnSettings();
        InitWireColumnSettings();
      }
    }

    public PerProjectSettings ActiveProjectSettings
    {
      get { return _perProjectSettings; }
      set { SetProperty(ref _perProjectSettings, value); }
    }

    public CrossProjectSettings CrossProjectSettings
    {
      get { return _crossProjectSettings; }
    }

    /// <summary>
    /// Resets wire column order and visibility in place; names and flags are rewritten as on every
    /// pass.
    /// </summary>
    public void RestoreWireColumnsToDefaults()
    {
      InitWireColumnSettings(reset: true);
    }

    public void RestoreDetailColumnsToDefaults()
    {
      InitDetailColumnSettings(reset: true);
    }

    /// <summary>
    /// A stored list is rebuilt when the settings object is missing, the list is null, or its count
    /// differs from the defaults. For example, a stored list of 14 entries against the 15 defaults
    /// is dropped and recreated.
    /// </summary>
    void InitDetailColumnSettings(bool reset = false)
    {
              bool needNewCrossProjectSettings = false;
        if (_crossProjectSettings == null)
        {
          _crossProjectSettings = new CrossProjectSettings();
            needNewCrossProjectSettings = true;
        } else if (_crossProjectSettings.DetailColumnSettings == null || 
            _defaultDetailColSettings.Count != _crossProjectSettings.DetailColumnSettings.Count)
        {
          _crossProjectSettings.DetailColumnSettings = null;
            needNewCrossProjectSettings = true;
        }

        var settings = !needNewCrossProjectSettings ? _crossProjectSettings.DetailColumnSettings :
        new ObservableCollection<DataGridColumnSetting>();

        int settingsCount = _defaultDetailColSettings.Count;
        var dispIndex = 1; // O is reserved for checkboxes

      for (int idx = 0; idx < settingsCount; ++idx)
      {
        // Stored entries are matched to defaults by position, not by name, so entry idx always
        // takes the name and flag of default idx.
        var colSetting = needNewCrossProjectSettings ? new DataGridColumnSetting() : settings[idx];
        colSetting.Name = _defaultDetailColSettings[idx].Item1;
        colSetting.IsInventorSpecific = _defaultDetailColSettings[idx].Item3;
        // Display indices follow table order starting at 1, so a rebuilt detail list runs 1 to 15.
        // With reset on a reused list, the same numbering overwrites the user's order; otherwise
        // that order and the visibility are kept.
        if (needNewCrossProjectSettings || reset)
        {
          colSetting.DisplayIndex = dispIndex++;
            colSetting.Visibility = _defaultDetailColSettings[idx].Item2;
        
            if (needNewCrossProjectSettings)
            settings.Add(colSetting);
        }
      }

        // Only a freshly built list needs assigning; a reused list was edited in place.
        if (needNewCrossProjectSettings)
        {
          _crossProjectSettings.DetailColumnSettings = settings;
        }
    }

    /// <summary>
    /// Same procedure as the detail columns, applied to the wire table; a rebuilt wire list gets
    /// display indices 1 to 17.
    /// </summary>
    void InitWireColumnSettings(bool reset = false)
    {
              bool needNewCrossProjectSettings = false;
        if (_crossProjectSettings == null)
        {
          _crossProjectSettings = new CrossProjectSettings();
            needNewCrossProjectSettings = true;
        } else if (_crossProjectSettings.WireColumnSettings == null || 
            _defaultWireColSettings.Count != _crossProjectSettings.WireColumnSettings.Count)
        {
          _crossProjectSettings.WireColumnSettings = null;
            needNewCrossProjectSettings = true;
        }   

        var settings = !needNewCrossProjectSettings ? _crossProjectSettings.WireColumnSettings :
            new ObservableCollection<DataGridColumnSetting>();

        int settingsCount = _defaultWireColSettings.Count;
        var dispIndex = 1; // O is reserved for checkboxes

      for (int idx = 0; idx < settingsCount; ++idx)
      {
        var colSetting = needNewCrossProjectSettings ? new DataGridColumnSetting() : settings[idx];
        colSetting.Name = _defaultWireColSettings[idx].Item1;
        colSetting.IsInventorSpecific = _defaultWireColSettings[idx].Item3;
        if (needNewCrossProjectSettings || reset)
        {
          colSetting.DisplayIndex = dispIndex++;
            colSetting.Visibility = _defaultWireColSettings[idx].Item2;
        
            if (needNewCrossProjectSettings)
            settings.Add(colSetting);
        }
      }

        if (needNewCrossProjectSettings)
        {
          _crossProjectSettings.WireColumnSettings = settings;
        }
    }
  }
}
