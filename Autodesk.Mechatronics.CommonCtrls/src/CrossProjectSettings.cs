/*
 * Keeps the settings that apply to every project: whether the detail tab is shown, an original
 * column width, the column layouts of the wire grid and the detail grid, and the sync options. The
 * members are written by DataContractSerializer under the given member names and Order values.
 * Each setter goes through the base class's SetProperty with the same name as the serialized
 * member, so views bound to these properties are told of changes. GetColumnName picks the wire or
 * detail column list from its type argument and turns a display index into that column's Name.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace Autodesk.Mechatronics.CommonCtrls
{
    [DataContract(Name = "CrossProjectSettings", Namespace = "http://schemas.example/electromechanical")]
    internal class CrossProjectSettings : PersistentObject
    {
        #region Data Members

            private bool _isDetaiTabVisible;
            /// <summary>
            /// These initial values apply only to instances created with new;
            /// DataContractSerializer does not run field initializers or constructors when it reads
            /// an instance back.
            /// </summary>
            private double _originalColWidth = 450;
            private bool _isDetaiTabVisibilityReset;
            private ObservableCollection<DataGridColumnSetting> _wireColumnSettings;
            private ObservableCollection<DataGridColumnSetting> _detailColumnSettings;
            private bool _isSyncAtIntervalsChecked;
            private double _timeIntervalInMinutes = 15;
            /// <summary>
            /// Sync-on-save is on by default only when Util.IsAceRunning is false at construction.
            /// </summary>
            private bool _isSyncOnSaveChecked = !Util.IsAceRunning;

        #endregion Data Members

        #region Properties

            [DataMember(Name = "IsDetailTabVisible", Order = 0)]
            public bool IsDetailTabVisible
            {
                get { return _isDetaiTabVisible; }
                set { SetProperty(ref _isDetaiTabVisible, value, "IsDetailTabVisible"); }
            }

            [DataMember(Name = "OriginalColWidth", Order = 1)]
            public double OriginalColWidth
            {
                get { return _originalColWidth; }
                set { SetProperty(ref _originalColWidth, value, "OriginalColWidth"); }
            }

            [DataMember(Name = "WireColumnSettings", Order = 2)]
            public ObservableCollection<DataGridColumnSetting> WireColumnSettings
            {
                get { return _wireColumnSettings; }
                set { SetProperty(ref _wireColumnSettings, value, "WireColumnSettings"); }
            }

            [DataMember(Name = "DetailColumnSettings", Order = 3)]
            public ObservableCollection<DataGridColumnSetting> DetailColumnSettings
            {
                get { return _detailColumnSettings; }
                set { SetProperty(ref _detailColumnSettings, value, "DetailColumnSettings"); }
            }

            [DataMember(Name = "IsDetailTabVisibilityReset", Order = 4)]
            public bool IsDetailTabVisibilityReset
            {
                get { return _isDetaiTabVisibilityReset; }
                set { SetProperty(ref _isDetaiTabVisibilityReset, value, "IsDetailTabVisibilityReset"); }
            }

            [DataMember(Name = "IsSyncAtIntervalsChecked", Order = 6)]
            public bool IsSyncAtIntervalsChecked
            {
                get { return _isSyncAtIntervalsChecked; }
                set { SetProperty(ref _isSyncAtIntervalsChecked, value, "IsSyncAtIntervalsChecked"); }
            }

            [DataMember(Name = "SyncTimeIntervalInMinutes", Order = 7)]
            public double SyncTimeIntervalInMinutes
            {
                get { return _timeIntervalInMinutes; }
                set { SetProperty(ref _timeIntervalInMinutes, value, "SyncTimeIntervalInMinutes"); }
            }


            [DataMember(Name = "IsSyncOnSaveChecked", Order = 8)]
            public bool IsSyncOnSaveChecked
            {
                get { return _isSyncOnSaveChecked; }
                set { SetProperty(ref _isSyncOnSaveChecked, value, "IsSyncOnSaveChecked"); }
            }

        #endregion Properties

        #region Public Mehtods

            /// <summary>
            /// Compares the type argument for exact equality with ComponentDetail and
            /// WireConnection, so any other type, a derived type included, gets null.
            /// </summary>
            public string GetColumnName<T>(int displayIndex) where T : ComparableObject<T>
            {
                if (typeof(T) == typeof(ComponentDetail))
                {
                    return GetDetailColumnName(displayIndex);
                }
                else if (typeof(T) == typeof(WireConnection))
                {
                    return GetWireColumnName(displayIndex);
                }
                return null;
            }

            /// <summary>
            /// Given the display index, returns column name (as associated with binding property name)
            /// Display index always correspond to the posistion of column in the grid,
            /// while binding property name remains same across language.
            /// </summary>
            public string GetDetailColumnName(int displayIndex)
            {
                return GetColumnNameInternal(_detailColumnSettings, displayIndex);
            }

            /// <summary>
            /// Given the display index, returns column name (as associated with binding property name)
            /// Display index always correspond to the posistion of column in the grid,
            /// while binding property name remains same across language.
            /// </summary>
            public string GetWireColumnName(int displayIndex)
            {
                return GetColumnNameInternal(_wireColumnSettings, displayIndex);
            }

            #endregion Public Mehtods

            #region Private Methods

            /// <summary>
            /// Treats display indexes as starting at 1: a null list, an index of 0 or an index
            /// above the list's count gives null. For example, with three settings whose
            /// DisplayIndex values are 1, 2 and 3, index 2 returns the second setting's Name and
            /// index 4 returns null without searching.
            /// </summary>
            private string GetColumnNameInternal(ObservableCollection<DataGridColumnSetting> settings, int displayIndex)
            {
                if (null == settings)
                {
                    return null;
                }
                // A negative index passes this check and then returns null unless some setting has
                // that same negative DisplayIndex.
                if (0 == displayIndex || displayIndex > settings.Count)
                {
                    return null;
                }

                // Linear search where the first match wins, so if two settings share a
                // DisplayIndex the earlier one in the list is returned.
                foreach (DataGridColumnSetting columnSetting in settings)
                {
                    if (displayIndex == columnSetting.DisplayIndex)
                    {
                        return columnSetting.Name;
                    }
                }

                return null;
            }

        #endregion Private Methods
    }
}
