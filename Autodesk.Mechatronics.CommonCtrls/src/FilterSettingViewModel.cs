/*
 * View model for the filter window: the list of filter entries plus a select-all state.
 */
using System.Collections.ObjectModel;
using Autodesk.Mechatronics.CommonCtrls.Resources;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal class FilterSettingViewModel : BindableBase
    {
        #region Private Members

        /// <summary>
        /// Tri-state: true or false when every entry agrees, null when the entries are mixed.
        /// </summary>
        private bool? _isSelectAll = false;

        #endregion Private Members

        #region Public Properties

        public bool? IsSelectALL
        {
            set
            {
                SetProperty(ref _isSelectAll, value, "IsSelectALL");
            }
            get { return _isSelectAll; }
        }

        /// <summary>
        /// Plain auto-property with no change notification, so replacing the collection does not
        /// update existing bindings.
        /// </summary>
        public ObservableCollection<SettingData> Settings { get; set; }
        #endregion Public Properites

    }
}
