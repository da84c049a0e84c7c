/*
 * Code-behind for the filter pop-up window, which edits a list of SettingData entries in place.
 * The constructor works out the starting select-all state and sets the view model as DataContext.
 * Window_DataContextChanged then links the select-all box and the entries both ways.
 * _ignoreDataProperyChanges stops each side's handler from reacting to changes the other side
 * makes. The window closes through Commit, which sets IsCommitted, through Cancel, or shortly
 * after keyboard focus leaves it. Window_Closing removes every handler that was added.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Autodesk.Mechatronics.CommonCtrls.Resources;

namespace Autodesk.Mechatronics.CommonCtrls
{
    public partial class FilterSettingWindow : Window
    {
        #region Private Members
        private DispatcherTimer _timer;
        /// <summary>
        /// True while a close is pending, so a second focus loss does not restart the timer.
        /// </summary>
        private bool _timerStarted = false;
        /// <summary>
        /// Set around each bulk update so the handler on the other side ignores the PropertyChanged
        /// events it causes.
        /// </summary>
        private bool _ignoreDataProperyChanges = false;
        private bool _isCompFilter = true;
        private bool _isCommitted = false;
        #endregion

        #region Constructor
        internal FilterSettingWindow(bool isCompFilter, ObservableCollection<SettingData> settings)
        {
            InitializeComponent();

            _isCompFilter = isCompFilter;
           
            // A null or empty list counts as all selected.
            bool isAllSelected = true;
            if (settings != null)
            {
                foreach (SettingData setting in settings)
                {
                    if (!setting.Value)
                    {
                        isAllSelected = false;
                        break;
                    }
                }
            }
            FilterSettingViewModel vm = new FilterSettingViewModel();
            vm.Settings = settings;
            // Set before the view model becomes the DataContext. viewModel_PropertyChanged is not
            // yet subscribed at this point, so the entries keep their own values.
            vm.IsSelectALL = isAllSelected;

            this.DataContext = vm;
        }

        #endregion

        #region Public Properties
        internal bool IsCompFilter
        {
            get { return _isCompFilter; }
        }

        internal bool IsCommitted
        {
            get { return _isCommitted; }
            set { _isCommitted = value; }
        }
        #endregion

        #region Private Methods

        internal ObservableCollection<SettingData> Settings
        {
            get 
            {
                FilterSettingViewModel vm = this.DataContext as FilterSettingViewModel;
                if (vm != null)
                {
                    return vm.Settings;
                }
                return null;
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Acts as a one-shot timer: it stops itself and closes the window on its first tick.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            _timerStarted = false;

            _timer.Stop();

            this.Close();
        }

        /// <summary>
        /// Ignores focus moving between controls inside the window. Otherwise it closes the window
        /// on a later dispatcher tick, after 20 ms (TimeSpan arguments are days, hours, minutes,
        /// seconds and milliseconds), rather than inside the focus event itself. The timer is
        /// created once and reused.
        /// </summary>
        private void Window_LostKeyboradFocus(object sender, RoutedEventArgs e)
        {
            if (this.IsKeyboardFocusWithin)
                return;

            if (null != _timer && _timerStarted)
            {
                return;
            }

            if (null == _timer)
            {
                _timer = new DispatcherTimer();
                _timer.Tick += Timer_Tick;
                _timer.Interval = new TimeSpan(0, 0, 0, 0, 20);
            }

            _timerStarted = true;
            _timer.Start();
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Util.CalculateWindowInScreenPosition(this);
        }

        /// <summary>
        /// Entry values were already changed in place while the window was open. IsCommitted is the
        /// only record that the user confirmed, so it is set before Close. Cancel leaves it false.
        /// </summary>
        private void Commit(object sender, ExecutedRoutedEventArgs e)
        {
            IsCommitted = true;
            this.Close();
        }

        private void Cancel(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Ignores DataContextChanged events that bubble up from other elements.
        /// </summary>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender != this)
            {
                return;
            }

            FilterSettingViewModel vm = this.DataContext as FilterSettingViewModel;
            if (vm == null)
            {
                return;
            }

            vm.PropertyChanged += viewModel_PropertyChanged;

            if (vm.Settings == null)
            {
                return;
            }

            foreach (SettingData setting in vm.Settings)
            {
                setting.PropertyChanged += setting_PropertyChanged;
            }
        }

        /// <summary>
        /// Pushes the select-all value to every entry. The null (mixed) state pushes nothing. The
        /// guard stops setting_PropertyChanged from running once per entry during the loop.
        /// </summary>
        private void viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_ignoreDataProperyChanges)
            {
                return;
            }

            FilterSettingViewModel vm = sender as FilterSettingViewModel;
            if (vm == null)
            {
                return;
            }

            if (!vm.IsSelectALL.HasValue)
            {
                return;
            }

            if (vm.Settings == null)
            {
                return;
            }

            _ignoreDataProperyChanges = true;
            foreach (SettingData setting in vm.Settings)
            {
                setting.Value = vm.IsSelectALL.Value;
            }
            _ignoreDataProperyChanges = false;
        }

        /// <summary>
        /// Recomputes the select-all state after one entry changes. For example, with three entries
        /// that are all true, unchecking one gives a mixed list, so IsSelectALL becomes null.
        /// Unchecking the other two then makes all entries false, so it becomes false.
        /// </summary>
        private void setting_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (_ignoreDataProperyChanges)
            {
                return;
            }

            FilterSettingViewModel vm = this.DataContext as FilterSettingViewModel;
            if (vm == null)
            {
                return;
            }

            SettingData setting = sender as SettingData;
            if (setting == null)
            {
                return;
            }

            // Check whether all settings have the same value as this setting.
            bool allSame = true;
            foreach (SettingData o in vm.Settings)
            {
                if (o.Value != setting.Value)
                {
                    allSame = false;
                    break;
                }
            }

            // The guard stops viewModel_PropertyChanged from pushing this derived value back onto
            // every entry.
            _ignoreDataProperyChanges = true;
            if (allSame)
            {
                vm.IsSelectALL = setting.Value;
            }
            else
            {
                vm.IsSelectALL = null;
            }
            _ignoreDataProperyChanges = false;
        }

        /// <summary>
        /// Removes the handlers added in Window_DataContextChanged, so the shared entries no longer
        /// refer to the closed window.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            FilterSettingViewModel vm = this.DataContext as FilterSettingViewModel;
            if (vm == null)
            {
                return;
            }

            vm.PropertyChanged -= viewModel_PropertyChanged;

            if (vm.Settings == null)
            {
                return;
            }

            foreach (SettingData setting in vm.Settings)
            {
                setting.PropertyChanged -= setting_PropertyChanged;
            }
        }
        #endregion
    }
}
