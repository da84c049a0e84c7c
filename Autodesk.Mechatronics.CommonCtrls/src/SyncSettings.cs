/*
 * Holds the sync options in memory for binding: sync at intervals, the interval in minutes, and
 * sync on save. It uses the same defaults as the matching members of CrossProjectSettings but
 * exposes the interval as SyncTimeIntervalInMin. CanShowScheduleSync decides from
 * Util.IsAceRunning whether the scheduling controls are shown.
 */
using System.Windows;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal class SyncSettings : BindableBase
    {
        #region Private Members
        private bool _isSyncAtIntervalsChecked;
        private double _timeIntervalInMinutes = 15;
        private bool _isSyncOnSaveChecked = !Util.IsAceRunning;
        #endregion

        #region Constructor

        /// <summary>
        /// The arguments overwrite all three fields, so the field initializers above never survive
        /// construction.
        /// </summary>
        public SyncSettings(bool bSyncAtInterval, double intervalInMin, bool bSyncOnSave)
        {
            _isSyncAtIntervalsChecked = bSyncAtInterval;
            _timeIntervalInMinutes = intervalInMin;
            _isSyncOnSaveChecked = bSyncOnSave;
        }
        #endregion

        #region Public Properties

        public bool IsSyncAtIntervalsChecked
        {
            get { return _isSyncAtIntervalsChecked; }
            set { SetProperty(ref _isSyncAtIntervalsChecked, value, "IsSyncAtIntervalsChecked"); }
        }

        public double SyncTimeIntervalInMin
        {
            get { return _timeIntervalInMinutes; }
            set { SetProperty(ref _timeIntervalInMinutes, value, "SyncTimeIntervalInMin"); }
        }

        public bool IsSyncOnSaveChecked
        {
            get { return _isSyncOnSaveChecked; }
            set { SetProperty(ref _isSyncOnSaveChecked, value, "IsSyncOnSaveChecked"); }
        }

        /// <summary>
        /// Collapsed unless Util.IsAceRunning is true. The value is read on demand and raises no
        /// change notification.
        /// </summary>
        public Visibility CanShowScheduleSync
        {
            get
            {
                if (!Util.IsAceRunning)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        #endregion
    }
}
