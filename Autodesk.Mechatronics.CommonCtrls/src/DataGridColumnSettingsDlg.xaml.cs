/*
 * Code-behind for the dialog that edits a list of grid column settings. When the DataContext holds
 * a SettingsDlgViewModel, the dialog subscribes to each column's PropertyChanged, and a Visibility
 * change makes the OK button's IsEnabled binding re-read its source. Closing removes those
 * subscriptions. The view model holds the caller's own collection, so edits made in the dialog
 * land directly on the caller's setting objects.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.Mechatronics.CommonCtrls.Resources;

namespace Autodesk.Mechatronics.CommonCtrls
{
    internal partial class DataGridColumnSettingsDlg : Window
    {
        #region Constructor

        public DataGridColumnSettingsDlg()
        {
            InitializeComponent();
        }
        #endregion

        #region Overrides

        /// <summary>
        /// The setting objects can outlive the dialog. Detaching here keeps their events from
        /// holding the closed dialog in memory.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            SettingsDlgViewModel vm = this.DataContext as SettingsDlgViewModel;
            if (vm != null && vm.ColumnSettings != null)
            {
                foreach (DataGridColumnSetting col in vm.ColumnSettings)
                {
                    col.PropertyChanged -= ColumnSetting_PropertyChanged;
                }
            }

            base.OnClosing(e);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Setting DialogResult on a window shown with ShowDialog already closes it, so the Close
        /// call that follows has no further effect there.
        /// </summary>
        private void OnOk(object sender, RoutedEventArgs e)
        {
            // Sets the value of the DialogResult property to true.
            DialogResult = true;
            Close();
        }
       
        /// <summary>
        /// Only the items in the collection at this moment are subscribed. Items added to the
        /// collection later are never hooked.
        /// </summary>
        private void Window_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SettingsDlgViewModel vm = this.DataContext as SettingsDlgViewModel;
            if (vm == null || vm.ColumnSettings == null)
            {
                return;
            }

            foreach (DataGridColumnSetting col in vm.ColumnSettings)
            {
                col.PropertyChanged += ColumnSetting_PropertyChanged;
            }
        }

        private void ColumnSetting_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            DataGridColumnSetting col = sender as DataGridColumnSetting;
            if (null == col)
            {
                return;
            }

            switch (e.PropertyName)
            {
                case "Visibility":
                    {
                        // UpdateTarget pulls the current source value into IsEnabled. If IsEnabled
                        // has no binding, be is null and nothing happens.
                        BindingExpression be = btn_OK.GetBindingExpression(IsEnabledProperty);
                        if (null != be)
                        {
                            be.UpdateTarget();
                        }

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs after the first render, when the window's actual size is known, so Util can place
        /// it on the screen.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            Util.CalculateWindowInScreenPosition(this);
        }
        #endregion

    }

    #region Helper Classes
    /// <summary>
    /// Represents the DataContext for the DataGridColumnSettingsDlg.
    /// The original settings are stored in two Observable Collections.
    /// </summary>
    internal class SettingsDlgViewModel : BindableBase
    {
        #region Private Members
        /// <summary>
        /// This is the caller's collection reference, not a copy.
        /// </summary>
        private ObservableCollection<DataGridColumnSetting> _colSettings;
        #endregion

        #region Constructor
        public SettingsDlgViewModel(ObservableCollection<DataGridColumnSetting> colSettings)
        {
            _colSettings = colSettings;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Re-reads Util on each get and raises no change notification, so a binding sees the value
        /// current when it reads it.
        /// </summary>
        public bool IsAceRunningInLocalMode
        {
            get { return Util.IsAceRunningInLocalMode; }
        }
        public ObservableCollection<DataGridColumnSetting> ColumnSettings
        {
            get { return _colSettings; }
        }

        #endregion
    }
    #endregion
}
