/*
 * Holds the preferences for one grid column. Name and IsInventorSpecific are kept only in memory,
 * while DisplayIndex and Visibility are serialized. The Visibility getter reports Collapsed for an
 * Inventor-specific column whenever Util.IsAceRunningInLocalMode is true, whatever value is
 * stored. ForceNotifyChanges lets bindings read that getter again.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Represents the preferences for a column in the DataGrid. Name associated with each
    /// column remains same across languages and will be used to persist as well.
    /// Display associated with each column can and will be different per the language.
    /// 
    /// This class will persist and restore from the storage.
    /// </summary>
    [DataContract(Name = "DataGridColumnSetting", Namespace = "http://schemas.example/electromechanical")]
    internal class DataGridColumnSetting : PersistentObject, ICloneable
    {
        #region Private Members
        private string _name;
        private bool _isInventorSpecific;
        private int _displayIndex;
        private Visibility _visibility;
        #endregion

        #region Public Properties

        /// <summary>
        /// Name is not serialized, so a loaded setting has a null Name until code assigns it.
        /// </summary>
        [IgnoreDataMember]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                SetProperty(ref _name, value, "Name");
            }
        }

        [IgnoreDataMember]
        public bool IsInventorSpecific
        {
            get
            {
                return _isInventorSpecific;
            }
            set
            {
                SetProperty(ref _isInventorSpecific, value, "IsInventorSpecific");
            }
        }

        [DataMember(Name = "DisplayIndex", Order = 0)]
        public int DisplayIndex
        {
            get
            {
                return _displayIndex;
            }
            set
            {
                SetProperty(ref _displayIndex, value, "DisplayIndex");
            }
        }

        [DataMember(Name = "Visibility", Order = 1)]
        public Visibility Visibility
        {
            get
            {
                // The stored value is left unchanged here; this branch only masks it while the
                // mode check holds.
                if (Util.IsAceRunningInLocalMode && IsInventorSpecific)
                {
                    return Visibility.Collapsed;
                }

                return _visibility;
            }
            set
            {
                SetProperty(ref _visibility, value, "Visibility");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Raises a Visibility change without changing the stored value, so bound controls run the
        /// getter again and pick up the current mode check.
        /// </summary>
        public void ForceNotifyChanges()
        {
            OnPropertyChanged("Visibility");
        }
        #endregion

        #region ICloneable Implementation

        /// <summary>
        /// Visibility is copied through its getter. A clone of an Inventor-specific column made in
        /// local mode therefore stores Collapsed rather than the original's stored value.
        /// </summary>
        object ICloneable.Clone()
        {
            DataGridColumnSetting col = new DataGridColumnSetting();
            col.DisplayIndex = this.DisplayIndex;
            col.Name = this.Name;
            col.Visibility = this.Visibility;
            col.IsInventorSpecific = this.IsInventorSpecific;
            return col;
        }
        #endregion
    }
}
