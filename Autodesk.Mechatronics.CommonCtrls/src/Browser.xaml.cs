/*
 * Code-behind for a WPF panel that shows a component tree and two comparison grids, component
 * details and wire connections, over a BrowserViewModel it creates itself and reads back from
 * DataContext in nearly every handler. CanExecute handlers gate actions on host predicates such as
 * OnCheckCanvasAvailable and on the view-model flags IsInteractiveCommandRunning and
 * IsAssigningToComponentTree, and the Executed handlers mostly raise host events carrying local
 * and peer ids. A DispatcherTimer drives periodic sync: a tick calls SyncSnapshot, which sets
 * SyncingData and raises OnSync, and the host ends the cycle with StopSyncAnimation, which calls
 * StartSyncTimer again. Refresh follows the same pattern through InvokeRefresh and
 * StopRefreshAnimation, while tree-assign mode pauses the timer until the assignment ends.
 * Settings persist through Save, and grid contents export to CSV or XLS.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Interop;
using System.Windows.Shapes;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using System.IO;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using System.Collections.Generic;
using Autodesk.Mechatronics.Core;
using Autodesk.Mechatronics.UIFramework.DAP;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Win32;
using System.ComponentModel;
using System.Threading;
using System.Data;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// Interaction logic for Browser.xaml
    /// </summary>
    public partial class Browser : UserControl
    {
        /// <summary>
        /// Raised by InsertComp with the item's local and peer ids, synchronously while
        /// IsInteractiveCommandRunning is true, so command handlers that check that flag refuse to
        /// start during the host's handling.
        /// </summary>
        public event EventHandler<ComponentEventArgs> OnInsertComponent;
        public event EventHandler<ComponentEventArgs> OnAssignComponent;
        /// <summary>
        /// Raised from the tree's mouse-up in assign mode, queued at ContextIdle priority; its args
        /// pair the local id from one side of the assignment with the peer id from the other.
        /// </summary>
        public event EventHandler<ComponentEventArgs> OnAssignComponentTree;
        /// <summary>
        /// Raised only after the active application's UnlinkComponent returns true for the item's
        /// local id.
        /// </summary>
        public event EventHandler<ComponentEventArgs> OnComponentUnlinked;
        public event EventHandler<ComponentEventArgs> OnCreateConnection;
        /// <summary>
        /// Raised on a tree selection change unless SuppressCompSelectEvent is set, and on a click
        /// on the item that is already selected.
        /// </summary>
        public event EventHandler<ComponentEventArgs> OnComponentSelected;
        /// <summary>
        /// Args carry a lookup text (terminal strip, tag or wire number), an installation, a
        /// location and a BrowserGridTemplateSelector.GridType value cast to uint.
        /// </summary>
        public event EventHandler<SurfEventArgs> OnSurfComponent;
        /// <summary>
        /// Args carry the requested width change in device pixels, negative when the detail column
        /// is hidden; FixupDetailTabWidth reads Ignored, WidthToChange and WidthChanged back after
        /// the raise.
        /// </summary>
        public event EventHandler<BrowserWidthChangingEventArgs> OnBrowserWidthChanging;
        public event EventHandler<EventArgs> OnLocalRefresh;
        public event EventHandler<EventArgs> OnSync;
        public event EventHandler<EventArgs> OnHelp;
        public event EventHandler<EventArgs> OnSyncHelp;
        /// <summary>
        /// Host predicate asked by most CanExecute handlers and by the timer tick. With no
        /// subscriber each caller treats the canvas as available, and with several subscribers a
        /// Func delegate returns only the last one's result.
        /// </summary>
        public event Func<bool> OnCheckCanvasAvailable;
        /// <summary>
        /// Separate predicate used by the refresh and sync paths (CanInvokeSync, CanInvokeRefresh,
        /// InvokeRefresh) in place of OnCheckCanvasAvailable.
        /// </summary>
        public event Func<bool> OnCheckCanvasAvailableForRefresh;
        /// <summary>
        /// Consulted only by OnTimedEventForSync, after the canvas check has passed.
        /// </summary>
        public event Func<bool> OnCheckCanBeginSync;
        /// <summary>
        /// The args' ElementDiffInfos map each linked IdPair to OR-ed exchange flags, and are null
        /// when no selected cell yields a linked pair.
        /// </summary>
        public event EventHandler<DiffElementsEventArgs<CompPropToExchange>> OnAcceptCompDiffs;
        public event EventHandler<DiffElementsEventArgs<WirePropToExchange>> OnAcceptWireDiffs;
        public event EventHandler<InstallationLocationEventArgs> OnCreateConnectionOnInstLct;
        public event EventHandler<InsertConnectorEventArgs> OnInsertConnectors;
        public event EventHandler<ComponentEventArgs> OnSetElectricalProperties;

        /// <summary>
        /// Modeless filter window opened by SetFilters; _filterWnd_Closed reads its result and
        /// clears this field when the window was committed.
        /// </summary>
        private FilterSettingWindow _filterWnd;

        /// <summary>
        /// Created by the first StartSyncTimer call that arms it, with OnTimedEventForSync attached
        /// once; later calls reuse the same instance.
        /// </summary>
        private DispatcherTimer _syncTimer = null;
        /// <summary>
        /// Time that ran between the last start and PauseSyncTimer; ResumeSyncTimer subtracts it
        /// from Interval.
        /// </summary>
        private TimeSpan _elapsedTimeSpan;
        /// <summary>
        /// Moment of the last Start or resume, the origin PauseSyncTimer measures from.
        /// </summary>
        private DateTime start;
        /// <summary>
        /// Set only by a PauseSyncTimer that stopped a running timer; cleared by ResumeSyncTimer,
        /// StopSyncTimer and any StartSyncTimer call that arms the timer. ResumeSyncTimer restarts
        /// nothing without it.
        /// </summary>
        private bool _isSyncTimerPaused = false;


        public Browser()
        {
            InitializeComponent();

            // The control builds its own view model, so DataContext is a BrowserViewModel unless
            // code later assigns something else; the "as BrowserViewModel" null checks below cover
            // that case.
            BrowserViewModel viewModel = new BrowserViewModel();
            DataContext = viewModel;
            // If the fresh view model has no CrossProjectSettings yet, this first StartSyncTimer
            // call returns without arming; InvokeSyncSettings and StopSyncAnimation call it again
            // later.
            InitiailizeSyncSettings();
        }

        #region Sync methods
        /// <summary>
        /// Arms, re-arms or stops the interval sync timer from CrossProjectSettings. On the save
        /// path the timer is armed only when sync-on-save is checked, whatever the interval
        /// setting, and otherwise a running timer is left alone; on the normal path it is armed
        /// when interval sync is checked and stopped when not. A positive delay overrides the
        /// configured minutes: OnQSave passes 3, so the tick fires about 3 seconds later. When both
        /// are zero, Interval keeps its previous value, which is zero on a new DispatcherTimer.
        /// </summary>
        public void StartSyncTimer(bool triggeredOnSave = false, double delayInSeconds = 0)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;

            if (viewModel == null || viewModel.BrowserSettings.CrossProjectSettings == null)
                {
                return;
                }

            CrossProjectSettings settings = viewModel.BrowserSettings.CrossProjectSettings;
            bool bTimerCondtionMet = true;
            if (triggeredOnSave)
            {
                if (!settings.IsSyncOnSaveChecked)
                    return;
            }
            else
            {
                bTimerCondtionMet = settings.IsSyncAtIntervalsChecked;
            }
            if (bTimerCondtionMet)
            {
                // An existing timer is stopped first, so Start restarts the countdown from now
                // instead of continuing an old one, and any paused state is dropped.
                if (_syncTimer == null)
                {
                    _syncTimer = new DispatcherTimer();
                    _syncTimer.Tick += new EventHandler(OnTimedEventForSync);
                }
                else
                {
                    StopSyncTimer();
                }

                if (delayInSeconds > 0)
                {
                    // ResetSyncTimer(0, delay) gives an interval of whole seconds only; a delay of
                    // 2.5 rounds to 2 through Convert.ToInt32.
                    ResetSyncTimer(0, delayInSeconds);
                }
                else if (settings.SyncTimeIntervalInMinutes > 0)
                {
                    ResetSyncTimer(settings.SyncTimeIntervalInMinutes);
                }

                // PauseSyncTimer measures elapsed time from here, so start has to be reset on
                // every arm.
                start = DateTime.Now;
                _isSyncTimerPaused = false;
                _syncTimer.Start();
            }
            else
            {
                // Reached only on the normal path with interval sync unchecked.
                StopSyncTimer();
            }

        }

        private bool IsSyncTimerRunning()
        {
            // IsEnabled is true between Start and Stop, so a paused timer counts as not running.
            return (_syncTimer != null) && _syncTimer.IsEnabled;
        }

        /// <summary>
        /// Builds Interval from whole minutes and seconds. Convert.ToInt32 rounds to the nearest
        /// integer with ties to even, so 1.4 minutes becomes 1 minute and 2.5 minutes becomes 2.
        /// Does nothing before the timer exists.
        /// </summary>
        private void ResetSyncTimer(double intervalInMin, double intervalInSec = 0.0)
        {
            if (_syncTimer != null)
            {
                _syncTimer.Interval = new TimeSpan(0, Convert.ToInt32(intervalInMin), Convert.ToInt32(intervalInSec));
            }
        }

        /// <summary>
        /// Acts only on a running timer, so pausing a stopped timer leaves _isSyncTimerPaused false
        /// and the following ResumeSyncTimer does nothing. Tree-assign mode uses this pair to hold
        /// off sync while the user picks a target.
        /// </summary>
        public void PauseSyncTimer()
        {
            if (IsSyncTimerRunning())
            {
                _elapsedTimeSpan = DateTime.Now - start;
                _syncTimer.Stop();
                _isSyncTimerPaused = true;
            }
        }

        /// <summary>
        /// Shortens Interval by the paused elapsed time. For example, a 5 min interval paused after
        /// 2 min resumes with 3 min. The subtraction is cumulative: Interval is not restored after
        /// the tick, so the next cycle keeps the reduced value until StartSyncTimer resets it. Only a
        /// timer that PauseSyncTimer stopped is started again.
        /// </summary>
        public void ResumeSyncTimer()
        {
            if (_syncTimer != null && _isSyncTimerPaused)
            {
                _isSyncTimerPaused = false;
                _syncTimer.Interval -= _elapsedTimeSpan;
                start = DateTime.Now;
                _syncTimer.Start();
            }
        }

        /// <summary>
        /// Clears the paused flag even when the timer is not running, so a timer that was paused by
        /// tree-assign mode and then stopped is not restarted by a later ResumeSyncTimer.
        /// </summary>
        public void StopSyncTimer()
        {
            _isSyncTimerPaused = false;
            if (IsSyncTimerRunning())
            {
                _syncTimer.Stop();
            }
        }

        /// <summary>
        /// Called on save; with sync-on-save checked it schedules one sync about 3 seconds later.
        /// The 3-second Interval stays on the timer until a StartSyncTimer call without a delay,
        /// such as the one in StopSyncAnimation after the sync, sets the configured minutes again.
        /// </summary>
        public void OnQSave()
        {
            StartSyncTimer(true, 3);
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Writes the cross-project settings to their shared stream, then, when a project is
        /// active, its per-project settings to a stream keyed by ProjectGUID. Each stream is
        /// disposed right after its write. Does nothing without a view model, and expects
        /// CrossProjectSettings to be set.
        /// </summary>
        public void Save()
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;

            //store original detail tab width 
            if (viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible)//when it is visible, it will have the latest width.
            {
                // While the tab is hidden FixupDetailTabWidth makes the tree column star-sized, so
                // Width.Value would be the star factor 1 rather than a width in units.
                viewModel.BrowserSettings.CrossProjectSettings.OriginalColWidth = _treeGridCol.Width.Value;
            }

            using (Stream cpStream = StorageManager.Instance.GetCrossProjectStreamForWrite())
            {
                viewModel.BrowserSettings.CrossProjectSettings.SaveTo(cpStream);
            }

            if (viewModel.BrowserSettings.ActiveProjectSettings != null)
            {
                string projectGuid = viewModel.BrowserSettings.ActiveProjectSettings.ProjectGUID;
                using (Stream ppStream = StorageManager.Instance.GetPerProjectStreamForWrite(projectGuid))
                {
                    viewModel.BrowserSettings.ActiveProjectSettings.SaveTo(ppStream);
                }
            }
        }
        /// <summary>
        /// Writes the table as comma-separated text in UTF-8, where Encoding.UTF8 adds a byte-order
        /// mark, replacing any existing file. Header cells are written unquoted; each non-null data
        /// value is wrapped in double quotes with inner quotes doubled, so He said "hi" becomes "He
        /// said ""hi""", while a DBNull leaves the field empty between its commas.
        /// </summary>
        public void SaveToCSV(DataTable dtDataTable, string strFilePath)
        {
            StreamWriter sw = new StreamWriter(strFilePath, false, System.Text.Encoding.UTF8); 
            //headers
            for (int i = 0; i < dtDataTable.Columns.Count; i++)
            {
                sw.Write(dtDataTable.Columns[i]);
                // A separator goes between fields but not after the last one, so a table with N
                // columns gives N - 1 commas per line.
                if (i < dtDataTable.Columns.Count - 1)
                {
                    sw.Write(",");
                }
            }
            // NewLine defaults to Environment.NewLine, which is CRLF on Windows.
            sw.Write(sw.NewLine);

            foreach (DataRow dr in dtDataTable.Rows)
            {
                for (int i = 0; i < dtDataTable.Columns.Count; i++)
                {
                    if (!Convert.IsDBNull(dr[i]))
                    {
                        string value = dr[i].ToString();
                        if (value.Contains('"'))
                        {
                            value = value.Replace("\"", "\"\"");
                        }
                        sw.Write('\"' + value +'\"');
                    }
                    if (i < dtDataTable.Columns.Count - 1)
                    {
                        sw.Write(",");
                    }
                }
                sw.Write(sw.NewLine);
            }
            sw.Close();
        }
        /// <summary>
        /// Exports the table as an Excel 97-2003 workbook, written by NPOI. One sheet is named after
        /// the table (Sheet1 if unnamed): a row of column names, then one row of text cells for
        /// each data row.
        /// </summary>
        public void SaveToXLS(DataTable dtDataTable, string strFilePath)
        {
            //Delete if File already Exists since it throws out error if an Empty File is Existing in the same path
            try
            {
                // Removes an existing file first; one that cannot be removed ends the export here.
                if (System.IO.File.Exists(strFilePath))
                    System.IO.File.Delete(strFilePath);
            }
            catch (IOException ex)
            {
                throw ex;
            }

            //Table with Sheet Name Sheet1 is Creatd
            string strSheetName = string.IsNullOrEmpty(dtDataTable.TableName) ? "Sheet1" : dtDataTable.TableName;

            // Failures while building or writing the workbook are shown in a message box and not
            // rethrown, unlike the deletion step above, whose IOException reaches the caller.
            try
            {
                HSSFWorkbook workbook = new HSSFWorkbook();
                ISheet sheet = workbook.CreateSheet(strSheetName);

                //Columns Header are added in the same order as that in the DataTable
                IRow headerRow = sheet.CreateRow(0);
                for (int i = 0; i < dtDataTable.Columns.Count; i++)
                {
                    headerRow.CreateCell(i).SetCellValue(dtDataTable.Columns[i].ColumnName);
                }

                for (int rowIndex = 0; rowIndex < dtDataTable.Rows.Count; rowIndex++)
                {
                    // Row 0 holds the headers, so table row i goes to sheet row i + 1.
                    IRow row = sheet.CreateRow(rowIndex + 1);
                    for (int i = 0; i < dtDataTable.Columns.Count; i++)
                    {
                        // DBNull is written as an empty string, so every cell receives a value.
                        object value = dtDataTable.Rows[rowIndex][i];
                        row.CreateCell(i).SetCellValue(Convert.IsDBNull(value) ? string.Empty : value.ToString());
                    }
                }

                // FileMode.Create makes or truncates the file; the workbook is serialized only
                // after all cells are filled.
                using (FileStream stream = new FileStream(strFilePath, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(stream);
                }
            }
            catch (Exception genericEx)
            {
                System.Windows.MessageBox.Show(genericEx.Message, Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.FileCannotCreate, MessageBoxButton.OK, MessageBoxImage.Error);
            }

        }


        /// <summary>
        /// Hides the detail tab when the panel is deactivated and sets IsDetailTabVisibilityReset
        /// to remember that the hide came from here. Returns true in every case.
        /// </summary>
        public bool OnDeactivating()
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel != null && viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible)
            {
                viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible = false;
                viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisibilityReset = true;
            }
            return true;
        }

        /// <summary>
        /// Shows the tab again only when OnDeactivating hid it, so a tab the user closed stays
        /// closed, and clears the marker so the restore happens once.
        /// </summary>
        public void OnActivating()
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel != null && viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisibilityReset)
            {
                viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible = true;
                viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisibilityReset = false;
            }
        }

        public void ClearSelection()
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;

            viewModel.ClearSelection();
        }

        /// <summary>
        /// Selects a tree item on behalf of a caller outside the tree without echoing it back. If
        /// the item is already selected the tree only takes focus; otherwise the old selection is
        /// cleared and SuppressCompSelectEvent keeps _mechatronicsTreeView_SelectedItemChanged from
        /// raising OnComponentSelected. bLocal is passed through to the view model, and the tree
        /// takes focus only when SelectById reports success.
        /// </summary>
        public void SelectComponentById(ulong uId, bool bLocal)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;

            if (viewModel.IsSelectedById(uId, bLocal))
            {
                _mechatronicsTreeView.Focus();
                return;
            }

            ClearSelection();

            viewModel.SuppressCompSelectEvent = true;
            if (viewModel.SelectById(uId, bLocal))
            {
                _mechatronicsTreeView.Focus();
            }

            // The flag is cleared at Background priority, after pending higher-priority dispatcher
            // work such as layout and render, so selection-change notifications processed in that
            // work are still suppressed.
            Dispatcher.BeginInvoke(
              DispatcherPriority.Background,
              new Action(() => { viewModel.SuppressCompSelectEvent = false; }));
        }

        public string LastLocalRefreshTime
        {
            set
            {
                BrowserViewModel viewModel = DataContext as BrowserViewModel;
                if (viewModel != null)
                    viewModel.LastLocalRefreshTime = value;
            }
        }

        /// <summary>
        /// Reports Online when there is no view model. The setter requeries every command because
        /// CanInvokeRefresh disables refresh while the status is SyncingData.
        /// </summary>
        public BrowserStatus CurrentStatus
        {
            get
            {
                BrowserViewModel viewModel = DataContext as BrowserViewModel;
                if (viewModel != null)
                    return viewModel.CurrentStatus;

                return BrowserStatus.Online;
            }
            set
            {
                BrowserViewModel viewModel = DataContext as BrowserViewModel;
                if (viewModel != null)
                    viewModel.CurrentStatus = value;
                CommandManager.InvalidateRequerySuggested();
            }
        }

        #endregion

        #region Internals

        /// <summary>
        /// Resizes the tree and detail columns when the detail tab is shown or hidden, and asks the
        /// host to widen or narrow the panel to match. With isInit, as called from Browser_Loaded,
        /// it only restores the layout. Otherwise the change is OriginalColWidth plus the
        /// splitter's width and margins, negated when hiding, in device pixels: with
        /// OriginalColWidth 300 and a 5-wide splitter with margins 2 and 2 the change is 309 units,
        /// which at 150 percent scaling is 463 pixels after the int cast drops the .5.
        /// </summary>
        private void FixupDetailTabWidth(bool isInit = false)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;
            // Before Loaded the columns have no actual widths, so only the init call from
            // Browser_Loaded goes through.
            if (!IsLoaded && !isInit)
                return;
            // visible
            if (viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible)
            {
                if (isInit)
                {
                    //Fix the layout
                    _treeGridCol.Width = new GridLength(viewModel.BrowserSettings.CrossProjectSettings.OriginalColWidth);
                }
                else
                {
                    // Pins the tree column at its current width and lets the star-sized detail
                    // column absorb the width the host adds.
                    _treeGridCol.Width = new GridLength(_treeGridCol.ActualWidth);
                    _detailGridCol.Width = new GridLength(1.0, GridUnitType.Star);
                }

            }
            else // invisible, to be minimized
            {
                if (!isInit)
                {
                    // Remembers the detail column's width before collapsing it; the delta below
                    // reuses this value, so hiding shrinks the panel by what the detail column
                    // occupied.
                    viewModel.BrowserSettings.CrossProjectSettings.OriginalColWidth = _detailGridCol.ActualWidth;
                }

                _detailGridCol.Width = new GridLength(0);
                _treeGridCol.Width = new GridLength(1.0, GridUnitType.Star);
            }

            if (isInit)
                return;

            // This method runs when the splitter's visibility changes, so its width and margins
            // are part of the space that appears or disappears.
            var splitterWidth = _verSplitter.Width + _verSplitter.Margin.Left + _verSplitter.Margin.Right;
            var widthChanged = viewModel.BrowserSettings.CrossProjectSettings.OriginalColWidth + splitterWidth;
            if (!viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible)
            {
                widthChanged = 0 - widthChanged;
            }

            EventHandler<BrowserWidthChangingEventArgs> widthChangingHandler = OnBrowserWidthChanging;
            if (widthChangingHandler == null)
                return;

            // Without a presentation source, for example before the control sits in a window,
            // there is no DPI transform and the event is not raised.
            var source = PresentationSource.FromVisual(_verSplitter);
            if (source == null)
                return;

            var dpiTransform = source.CompositionTarget;
            // Transforming both the point and the origin and subtracting leaves only the scale, so
            // any offset in the transform drops out of the length.
            var resultInPixel = dpiTransform.TransformToDevice.Transform(new Point(widthChanged, 0));
            var zeroInPixel = dpiTransform.TransformToDevice.Transform(new Point(0, 0));

            BrowserWidthChangingEventArgs args = new BrowserWidthChangingEventArgs((int)(resultInPixel.X - zeroInPixel.X));
            widthChangingHandler(this, args);

            // When hiding, the host's answer changes nothing here.
            if (!viewModel.BrowserSettings.CrossProjectSettings.IsDetailTabVisible)
                return;

            // If the host refused to resize, the tree gives up the detail width, or all of its own
            // width when that is less, so both columns fit in the unchanged panel.
            if (args.Ignored)
            {
                _treeGridCol.Width = new GridLength(Math.Max(0, _treeGridCol.Width.Value - viewModel.BrowserSettings.CrossProjectSettings.OriginalColWidth));
                return;
            }

            // The host granted fewer pixels than requested: the granted amount is converted back
            // to device-independent units and added to the tree width, and the tree keeps 30
            // percent of that total while the star-sized detail column takes the rest. For a
            // 400-wide tree and 200 granted pixels at 96 DPI, the total is 600 and the tree
            // becomes 180 wide.
            if (args.WidthToChange > args.WidthChanged)
            {
                resultInPixel = dpiTransform.TransformFromDevice.Transform(new Point(args.WidthChanged, 0));
                zeroInPixel = dpiTransform.TransformFromDevice.Transform(new Point(0, 0));
                var realWidthToChange = _treeGridCol.Width.Value + (resultInPixel.X - zeroInPixel.X);

                _treeGridCol.Width = new GridLength(0.3 * realWidthToChange);
            }
        }

        /// <summary>
        /// Returns false when there is no view model or no cross-project settings.
        /// </summary>
        public bool IsSyncOnSaveChecked()
        {
            bool bOptionCheck = false;
            BrowserViewModel viewModel = DataContext as BrowserViewModel;

            if (viewModel != null && viewModel.BrowserSettings.CrossProjectSettings != null)
            {
                CrossProjectSettings settings = viewModel.BrowserSettings.CrossProjectSettings;
                bOptionCheck = settings.IsSyncOnSaveChecked;
            }
            return bOptionCheck;
        }

        /// <summary>
        /// Returns false whenever Util.IsAceRunning is set; otherwise true only for a CableItem, so
        /// a null item gives false.
        /// </summary>
        bool IsInvCableComp(ComponentItem compItem)
        {
            if (Util.IsAceRunning) return false;

            return compItem is CableItem;
        }
        #endregion

        #region Commands Execution

        /// <summary>
        /// Decides Insert and Assign availability and mirrors the answer into
        /// CanInsertOrAssignComponent. Both start false and each blocking condition returns early
        /// with them still false; only a peer item enables the command, and a CableItem turns it
        /// off again when Util.IsAceRunning is not set.
        /// </summary>
        private void CanInsertOrAssignComp(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            viewModel.CanInsertOrAssignComponent = false;
            e.CanExecute = false;

            if (OnCheckCanvasAvailable != null && !OnCheckCanvasAvailable()) //returns false if canvas is currently occupied by some other command
            {
                e.CanExecute = false;
                return;
            }

            if (viewModel.IsInteractiveCommandRunning)
            {
                e.CanExecute = false;
                return;
            }

            if (viewModel.IsAssigningToComponentTree)
            {
                e.CanExecute = false;
                return;
            }

            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem != null)
            {
                if (compItem.ElementId.IsPeer)
                {
                    viewModel.CanInsertOrAssignComponent = true;
                    e.CanExecute = true;
                }
            }
            //Make menu item unselectable if it is cable inventor component. 
            if (IsInvCableComp(compItem))
            {
                viewModel.CanInsertOrAssignComponent = false;
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Unlike the sibling checks this starts enabled, so once the canvas, interactive-command
        /// and assign-mode checks pass, any parameter that is not a linked component item leaves
        /// the command enabled, null included.
        /// </summary>
        private void CanInsertOrAssignCompTree(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            e.CanExecute = true;
            if (OnCheckCanvasAvailable != null && !OnCheckCanvasAvailable())
            {
                e.CanExecute = false;
                return;
            }

            if (viewModel.IsInteractiveCommandRunning)
            {
                e.CanExecute = false;
                return;
            }

            if (viewModel.IsAssigningToComponentTree)
            {
                e.CanExecute = false;
                return;
            }

            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem != null)
            {
                if (compItem.ElementId.IsLinked)
                {
                    e.CanExecute = false;
                }
            }
        }

        /// <summary>
        /// Raises OnInsertComponent synchronously; IsInteractiveCommandRunning stays true for the
        /// handler's whole run, so commands invoked meanwhile return early and their CanExecute
        /// checks report disabled. Nothing happens without a subscriber, a view model or a
        /// ComponentItem parameter.
        /// </summary>
        private void InsertComp(object sender, ExecutedRoutedEventArgs e)
        {
            EventHandler<ComponentEventArgs> eventHandler = OnInsertComponent;
            if (eventHandler != null)
            {
                BrowserViewModel viewModel = DataContext as BrowserViewModel;
                if (viewModel == null)
                    return;
              
                if (viewModel.IsInteractiveCommandRunning)
                    return;

                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                    return;

                viewModel.IsInteractiveCommandRunning = true;
                ComponentEventArgs args = new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId);
                eventHandler(this, args);
                viewModel.IsInteractiveCommandRunning = false;
            }
        }

        /// <summary>
        /// Same flow as InsertComp, raising OnAssignComponent instead.
        /// </summary>
        private void AssignToExistingComp(object sender, ExecutedRoutedEventArgs e)
        {
            EventHandler<ComponentEventArgs> eventHandler = OnAssignComponent;
            if (eventHandler != null)
            {
                BrowserViewModel viewModel = DataContext as BrowserViewModel;
                if (viewModel == null)
                    return;

                if (viewModel.IsInteractiveCommandRunning)
                    return;

                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                    return;

                viewModel.IsInteractiveCommandRunning = true;
                ComponentEventArgs args = new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId);
                eventHandler(this, args);
                viewModel.IsInteractiveCommandRunning = false;
            }
        }
        /// <summary>
        /// Enters tree-assign mode: the clicked item becomes ItemAssignFrom and the sync timer
        /// pauses. The next tree click picks the target in
        /// _mechatronicsTreeView_PreviewMouseLeftButtonUp; Escape, a right-click on a component, a
        /// refresh or a sync also end the mode, and all of these except SyncSnapshot resume the
        /// timer.
        /// </summary>
        private void AssignToExistingCompTree(object sender, ExecutedRoutedEventArgs e)
        {
           
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem == null)
                return;
            viewModel.IsAssigningToComponentTree = true;
            viewModel.ItemAssignFrom = compItem;
            PauseSyncTimer();
        }

        /// <summary>
        /// Enables the command for linked components only, CableItem excluded as in
        /// CanInsertOrAssignComp, and mirrors the answer into IsLinkedComponent.
        /// CanCreateConnectionOnComp reuses it for items that are not cables.
        /// </summary>
        private void IsLinkedComp(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            viewModel.IsLinkedComponent = false;
            e.CanExecute = false;

            if (OnCheckCanvasAvailable != null && !OnCheckCanvasAvailable()) //returns false if canvas is currently occupied by some other command
            {
                e.CanExecute = false;
                return;
            }

            if (viewModel.IsInteractiveCommandRunning)
            {
                e.CanExecute = false;
                return;
            }

            if (viewModel.IsAssigningToComponentTree)
            {
                e.CanExecute = false;
                return;
            }

            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem != null)
            {
                if (compItem.ElementId.IsLinked)
                {
                    viewModel.IsLinkedComponent = true;
                    e.CanExecute = true;
                }
            }
            if (IsInvCableComp(compItem))
            {
                viewModel.IsLinkedComponent = false;
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Unlinks through the active application directly, without the view-model checks the other
        /// commands make; OnComponentUnlinked is raised only when the unlink reports success.
        /// </summary>
        private void UnlinkComp(object sender, ExecutedRoutedEventArgs e)
        {
            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem == null)
                return;

            Autodesk.Mechatronics.Core.Application app = ApplicationMgr.Instance.ActiveApplication;
            if (app != null)
            {
                if (app.UnlinkComponent(compItem.ElementId.LocalId))
                {
                    EventHandler<ComponentEventArgs> handler = OnComponentUnlinked;
                    handler?.Invoke(this, new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId));
                }
            }
        }

        /// <summary>
        /// Cables follow their own rule: disabled when Util.IsAceRunning is set, otherwise enabled
        /// when the peer id is nonzero, without consulting the canvas or the interactive flags. Any
        /// other parameter goes through IsLinkedComp, whose result is copied into
        /// CanCreateConnectionOnComponent.
        /// </summary>
        private void CanCreateConnectionOnComp(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            viewModel.CanCreateConnectionOnComponent = false;
            e.CanExecute = false;

            var cableItem = e.Parameter as CableItem;
            if (cableItem != null)
            {
                //Make menu item unselectable if it is cable inventor component. 
                if (Util.IsAceRunning) return;

                if (UIntPtr.Zero != cableItem.ElementId.PeerId)
                {
                    viewModel.CanCreateConnectionOnComponent = true;
                    e.CanExecute = true;
                    return;
                }
            }
            else
            {
                // IsLinkedComp also writes IsLinkedComponent on the view model as a side effect.
                IsLinkedComp(sender, e);
                viewModel.CanCreateConnectionOnComponent = e.CanExecute;
            }
        }

        /// <summary>
        /// Enables a command for local or linked components that carry an identifying text: a
        /// terminal needs a TagStrip, any other component a Name. The component is opened through
        /// ComponentAccessor, and any exception while opening or reading it leaves the command
        /// disabled.
        /// </summary>
        private void IsLocalComp(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (OnCheckCanvasAvailable != null && !OnCheckCanvasAvailable()) //returns false if canvas is currently occupied by some other command
            {
                e.CanExecute = false;
                return;
            }

            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel.IsInteractiveCommandRunning)
            {
                e.CanExecute = false;
                return;
            }

            if (viewModel.IsAssigningToComponentTree)
            {
                e.CanExecute = false;
                return;
            }

            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem != null)
            {
                if (compItem.ElementId.IsLocal || compItem.ElementId.IsLinked)
                {
                    try
                    {
                        ComponentAccessor<Core.Component> compAccessor = new ComponentAccessor<Core.Component>();
                        // The type test below is an exact comparison, so a class derived from
                        // Core.Terminal is judged by its Name instead.
                        compAccessor.Open(compItem.ElementId);

                        // Check wether the terminal have tagstrip 
                        if (compAccessor.LocalComponent.GetType() == typeof(Core.Terminal))
                        {
                            Core.Terminal terminalComp = (Core.Terminal)compAccessor.LocalComponent;

                            if (!string.IsNullOrEmpty(terminalComp.TagStrip))
                            {
                                e.CanExecute = true;
                            }
                        }
                        // For other components put input of name or tag
                        // but Cableinstance is denied since the there is no Name or Tag to this element
                        // Tag has no caption. so we can't create report based on Tag
                        else if (!string.IsNullOrEmpty(compAccessor.LocalComponent.Name))
                        {
                            e.CanExecute = true;
                        }
                    }
                    catch (System.Exception)
                    { }
                }
            }
        }

        /// <summary>
        /// A null parameter, such as no selected row, leaves it disabled. Details with a tag or terminal
        /// strip, and wires with a wire number, allow surfing. A detail that shows the peer-only
        /// item does not.
        /// </summary>
        private void IsSurfEnabledOnGrid(object sender, CanExecuteRoutedEventArgs e)
        {
            // The parameter is matched by exact GetType equality, so only ComponentDetail and
            // WireConnection themselves qualify; a null parameter yields a null type and matches
            // neither branch.
            e.CanExecute = false;
            if (OnCheckCanvasAvailable != null && !OnCheckCanvasAvailable())
            {
                e.CanExecute = false;
            }
            else if (e.Parameter?.GetType() == typeof(ComponentDetail))
            {
                ComponentDetail compDetail = e.Parameter as ComponentDetail;
                
                // In case of the SchComponent, enable surf when the Tag is not empty
                // In cast of the Terminal, enable surf when the Terminal Strip is not empty or the Tag(Dereferenced Schematic Tag) not empty
                if (!string.IsNullOrEmpty(compDetail.Tag.Value.ToString()) || 
                    !string.IsNullOrEmpty(compDetail.TerminalStrip.Value as string))
                {
                    // Peer clone will not be enable to surf
                    if(!compDetail.ElementId.IsPeer)
                        e.CanExecute = true;
                }
            }
            else if (e.Parameter?.GetType() == typeof(WireConnection))
            {
                WireConnection wireConnection = e.Parameter as WireConnection;
                // Wire will not get tag or terminal strip, we will use wire no to surf
                // wireNo will never be empty
                if (!string.IsNullOrEmpty(wireConnection.WireNo.Value.ToString()))
                    e.CanExecute = true;
            }
        }

        /// <summary>
        /// Surfs from a tree item using its first component detail: terminals and terminal
        /// accessories are looked up by terminal strip, everything else by tag, each with the
        /// detail's installation and location. An item without details raises nothing.
        /// IsInteractiveCommandRunning is held true around the work.
        /// </summary>
        private void SurfCompTree(object sender, ExecutedRoutedEventArgs e)
        {
            EventHandler<SurfEventArgs> eventHandler = OnSurfComponent;
            if (eventHandler != null)
            {
                BrowserViewModel viewModel = DataContext as BrowserViewModel;
                if (viewModel == null)
                    return;

                if (viewModel.IsInteractiveCommandRunning)
                    return;

                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                    return;

                viewModel.IsInteractiveCommandRunning = true;
                ObservableCollectionEx<ComponentDetail> details = compItem.GetComponentDetails();

                if (details != null && details.Count != 0)
                {
                    SurfEventArgs args;

                    // The choice uses the tree item's runtime type, whereas SurfCompGrid opens the
                    // component and checks the local component's type.
                    if (e.Parameter.GetType() == typeof(TerminalItem) ||
                        e.Parameter.GetType() == typeof(TerminalAccessoryItem))
                    {
                        args = new SurfEventArgs(details[0].TerminalStrip.Value.ToString(),
                                                 details[0].Installation.Value.ToString(),
                                                 details[0].Location.Value.ToString(),
                                                 (uint)BrowserGridTemplateSelector.GridType.TERMINAL_STRIP);
                    }
                    else
                    {
                        args = new SurfEventArgs(details[0].Tag.Value.ToString(),
                                                 details[0].Installation.Value.ToString(),
                                                 details[0].Location.Value.ToString(),
                                                 (uint)BrowserGridTemplateSelector.GridType.TAG);
                    }

                    eventHandler(this, args);    
                }
                
                viewModel.IsInteractiveCommandRunning = false;
            }
        }

        /// <summary>
        /// Surf on grid
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SurfCompGrid(object sender, ExecutedRoutedEventArgs e)
        {
            // Surfs from a grid row. A ComponentDetail is opened through ComponentAccessor so the
            // local component's type picks terminal-strip or tag lookup; any other parameter is
            // treated as a WireConnection and surfs by wire number with empty installation and
            // location. Exceptions, from opening the component or from the handler, are swallowed
            // after the interactive flag is cleared.
            EventHandler<SurfEventArgs> eventHandler = OnSurfComponent;
            if (eventHandler != null)
            {
                BrowserViewModel viewModel = DataContext as BrowserViewModel;
                if (viewModel == null)
                    return;

                try
                {
                    viewModel.IsInteractiveCommandRunning = true;
                    if (e.Parameter.GetType() == typeof(ComponentDetail))
                    {
                        ComponentDetail details = e.Parameter as ComponentDetail;
                        ComponentAccessor<Core.Component> compAccessor = new ComponentAccessor<Core.Component>();
                        compAccessor.Open(details.ElementId);

                        SurfEventArgs args;
                        if (compAccessor.LocalComponent.GetType() == typeof(Core.Terminal) || compAccessor.LocalComponent.GetType() == typeof(Core.TerminalAccessory))
                        {
                            args = new SurfEventArgs(details.TerminalStrip.Value.ToString(),
                                                     details.Installation.Value.ToString(),
                                                     details.Location.Value.ToString(),
                                                     (uint)BrowserGridTemplateSelector.GridType.TERMINAL_STRIP);

                        }
                        else
                        {
                            args = new SurfEventArgs(details.Tag.Value.ToString(),
                                                     details.Installation.Value.ToString(),
                                                     details.Location.Value.ToString(),
                                                     (uint)BrowserGridTemplateSelector.GridType.TAG);
                        }


                        eventHandler(this, args);
                    }
                    else
                    {
                        WireConnection details = e.Parameter as WireConnection;
                        SurfEventArgs args = new SurfEventArgs(details.WireNo.Value.ToString(),
                                                               string.Empty,
                                                               string.Empty,
                                                               (uint)BrowserGridTemplateSelector.GridType.WIRE_NO);

                        eventHandler(this, args);
                    }
                    viewModel.IsInteractiveCommandRunning = false;
                }
                catch (System.Exception)
                {
                    viewModel.IsInteractiveCommandRunning = false;
                }
            }
        }

        /// <summary>
        /// Same flow as InsertComp, raising OnCreateConnection.
        /// </summary>
        private void CreateConnection(object sender, ExecutedRoutedEventArgs e)
        {
            EventHandler<ComponentEventArgs> eventHandler = OnCreateConnection;
            if (eventHandler != null)
            {
                BrowserViewModel viewModel = DataContext as BrowserViewModel;
                if (viewModel == null)
                    return;
              
                if (viewModel.IsInteractiveCommandRunning)
                    return;

                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                    return;

                viewModel.IsInteractiveCommandRunning = true;
                ComponentEventArgs args = new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId);
                eventHandler(this, args);
                viewModel.IsInteractiveCommandRunning = false;
            }
        }

        /// <summary>
        /// Forwards the help button to the host; with no subscriber nothing happens.
        /// </summary>
        private void InvokeHelp(object sender, RoutedEventArgs e)
        {
            EventHandler<EventArgs> eventHandler = OnHelp;
            if (eventHandler != null)
            {
                EventArgs args = new EventArgs();
                eventHandler(this, args);
            }
        }

        public void InvokeSyncHelp()
        {
            EventHandler<EventArgs> eventHandler = OnSyncHelp;
            if (eventHandler != null)
            {
                EventArgs args = new EventArgs();
                eventHandler(this, args);
            }
        }

        /// <summary>
        /// TextSearched records the term actually applied, which InvokeReset and
        /// CheckSearchResultEmpty use to tell whether a filter is active; SearchText alone is only
        /// the box contents.
        /// </summary>
        private void InvokeSearch(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;

            viewModel.TextSearched = viewModel.SearchText;
            viewModel.RootItem.Search(viewModel.SearchText);

            CheckSearchResultEmpty();
        }

        /// <summary>
        /// Always empties the search box, but reruns the empty search and recomputes the
        /// empty-result flag only when a filter had been applied, so resetting an unfiltered tree
        /// does no tree work.
        /// </summary>
        private void InvokeReset(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;

            viewModel.SearchText = string.Empty; // clear search text out
            if (!string.IsNullOrEmpty(viewModel.TextSearched)) // only refresh ui when needed
            {
                viewModel.TextSearched = string.Empty;
                viewModel.RootItem.Search(viewModel.SearchText);

                CheckSearchResultEmpty();
            }
        }

        /// <summary>
        /// True only when a term is applied, the tree has top-level items and the filtered view
        /// shows none: searching over 12 top-level items with no match gives true, while an empty
        /// tree gives false whatever the term, so an empty tree is not reported as an empty search
        /// result.
        /// </summary>
        private void CheckSearchResultEmpty()
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;

            viewModel.IsSearchResultEmpty = (!string.IsNullOrEmpty(viewModel.TextSearched) &&
                                             viewModel.RootItem.Children.Count > 0 &&
                                             viewModel.RootItem.ChildrenView.Count == 0);
        }

        /// <summary>
        /// A refresh started by the view model takes the same path as the refresh button, including
        /// the canvas check and the animation.
        /// </summary>
        private void viewModel_OnBeginRefresh(object sender, EventArgs e)
        {
            InvokeRefresh(null, null);
        }

        private void viewModel_OnEndRefresh(object sender, EventArgs e)
        {
            StopRefreshAnimation();
        }

        private void viewModel_OnEndSync(object sender, EventArgs e)
        {
         
        }

        /// <summary>
        /// Stops the timer first, then calls SyncSnapshot with a null sender, which skips the
        /// "already syncing" early return meant for button clicks.
        /// </summary>
        private void viewModel_OnBeginSync(object sender, EventArgs e)
        {
            StopSyncTimer();
            SyncSnapshot(null, null);
        }


        /// <summary>
        /// Sync is disabled during a refresh or when the refresh canvas check fails; it stays
        /// enabled while a sync runs, and SyncSnapshot ignores a second click in that state.
        /// </summary>
        private void CanInvokeSync(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            

            if (viewModel != null && viewModel.IsRefreshing)
            {
                e.CanExecute = false;
                return;
            }

            if (OnCheckCanvasAvailableForRefresh != null && !OnCheckCanvasAvailableForRefresh()) 
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Refresh is disabled while the canvas is busy or a sync is running; during a refresh it
        /// stays enabled and InvokeRefresh returns early instead.
        /// </summary>
        private void CanInvokeRefresh (object sender, CanExecuteRoutedEventArgs e)
        {
            if (OnCheckCanvasAvailableForRefresh != null && !OnCheckCanvasAvailableForRefresh())
            {
                e.CanExecute = false;
                return;
            }
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel != null && viewModel.CurrentStatus == BrowserStatus.SyncingData)
            {
                e.CanExecute = false;
                return;
            }
            

            e.CanExecute = true;
        }

        /// <summary>
        /// Starts a local refresh: sets IsRefreshing, starts the refresh storyboard and raises
        /// OnLocalRefresh, and StopRefreshAnimation later stops the storyboard and clears the flag.
        /// Without a subscriber or an available canvas nothing happens at all.
        /// </summary>
        private void InvokeRefresh(object sender, RoutedEventArgs e)
        {
            EventHandler<EventArgs> eventHandler = OnLocalRefresh;
            if (eventHandler == null)
                return;

            if (OnCheckCanvasAvailableForRefresh != null && !OnCheckCanvasAvailableForRefresh()) 
            {
                return;
            }
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;

            // Ends tree-assign mode before the refreshing and syncing checks, so a refresh request
            // cancels the assignment and resumes the timer even when the refresh itself is then
            // skipped.
            if (viewModel.IsAssigningToComponentTree)
            {
                ResumeSyncTimer();
                viewModel.IsAssigningToComponentTree = false;
            }

            if (viewModel.IsRefreshing)
                return;

            if (viewModel.CurrentStatus == BrowserStatus.SyncingData)
                return;

            viewModel.IsRefreshing = true;
            Storyboard sb = FindResource("AnimateRefreshStoryBoard") as Storyboard;
            if (sb != null)
                sb.Begin();

            EventArgs args = new EventArgs();
            eventHandler(this, args);
        }


        private void InitiailizeSyncSettings()
        {
            StartSyncTimer();
        }
        /// <summary>
        /// Opens the sync settings dialog on a temporary SyncSettings copy, so Cancel leaves
        /// CrossProjectSettings untouched; on OK the three values are copied back and
        /// StartSyncTimer applies them at once.
        /// </summary>
        private void InvokeSyncSettings(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;
            if (viewModel == null || viewModel.BrowserSettings.CrossProjectSettings == null)
            {
                return;
            }

            CrossProjectSettings settings = viewModel.BrowserSettings.CrossProjectSettings;

            // load the sync settings
            SyncSettings tempSyncSetting = new SyncSettings(settings.IsSyncAtIntervalsChecked, settings.SyncTimeIntervalInMinutes, settings.IsSyncOnSaveChecked);

            // create a dlg pass in the this.tempSyncSetting, bind it as temporary this.tempSyncSetting
            SyncSettingsDlg settingsDlg = new SyncSettingsDlg(this, tempSyncSetting);
            Button button = (e.OriginalSource) as Button;

            if (button != null)
            {
                // Places the dialog's top-left at the button's bottom-left corner in desktop
                // coordinates.
                Point? point = Util.PointToDesktop(button, new Point(0, button.ActualHeight));
                if (point.HasValue)
                {
                    settingsDlg.Top = point.Value.Y;
                    settingsDlg.Left = point.Value.X;

                    // The dialog is taken as 300 wide; if that would pass the primary screen's
                    // right edge it moves left by 300, so its right edge meets the button's left
                    // edge. With the button at x 1800 on a 1920-wide screen, 1800 + 300 - 1920 =
                    // 180 > 0, so Left becomes 1500.
                    double desktopWidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
                    double width = 300;
                    double delta = settingsDlg.Left + width - desktopWidth;
                    if (delta > 0)
                        settingsDlg.Left = point.Value.X - width;
                }
            }

            // When the sender sits in an HwndSource, that window handle becomes the dialog's
            // owner; otherwise the nearest parent WPF Window does. An owned window stays in front
            // of its owner.
            var hwndSource = (HwndSource)PresentationSource.FromVisual(sender as Visual);
            if (hwndSource != null)
            {
                WindowInteropHelper wih = new WindowInteropHelper(settingsDlg);
                wih.Owner = hwndSource.Handle;
            }
            else
            {
                Window parentWin = Util.FindVisualParent<Window>((DependencyObject)sender);
                if (parentWin != null)
                {
                    settingsDlg.Owner = parentWin; // set it to child window of main window
                }
            }

            // ShowDialog blocks until the dialog closes and returns true only for OK.
            bool? dialogResult = settingsDlg.ShowDialog(); // show modal, handle the logic.

            // check if user selected OK
            if (dialogResult.HasValue && dialogResult.Value == true)
            {
                settings.IsSyncAtIntervalsChecked = settingsDlg._settings.IsSyncAtIntervalsChecked;
                settings.SyncTimeIntervalInMinutes = settingsDlg._settings.SyncTimeIntervalInMin;
                settings.IsSyncOnSaveChecked = settingsDlg._settings.IsSyncOnSaveChecked;
                StartSyncTimer();
            }
        }

        /// <summary>
        /// The timer is stopped before syncing. If the canvas is busy the tick is retried after a
        /// full interval, but if the host merely refuses to begin, no retry happens until
        /// StopSyncAnimation or the settings re-arm it. Like every other check, a missing
        /// subscriber counts as "available".
        /// </summary>
        private void OnTimedEventForSync(object sender, EventArgs e)
        {
            StopSyncTimer();

            if (OnCheckCanvasAvailable == null || OnCheckCanvasAvailable()) //returns false if canvas is currently occupied by some other command
            {
                if (OnCheckCanBeginSync == null || OnCheckCanBeginSync())
                {
                    viewModel_OnBeginSync(null, null);
                }
            }
            else
            {
                StartSyncTimer();
            }
        }

        /// <summary>
        /// Starts a sync at once, skipping the canvas and OnCheckCanBeginSync checks that the timer
        /// tick applies.
        /// </summary>
        public void BeginSyncNow()
        {
            viewModel_OnBeginSync(null, null);
        }

        /// <summary>
        /// Builds the rows shown in FilterSettingWindow. For components there are four rows, one
        /// per CompState flag, checked when that bit is set: ComponentStates LocalOnly|Linked gives
        /// true, false, true, false. For installations and locations there is one row per persisted
        /// entry, in list order, which _filterWnd_Closed relies on when it copies results back by
        /// index. Returns null without an active project.
        /// </summary>
        private ObservableCollection<SettingData> PrepareFiltersData(bool isCompSetting)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null || viewModel.BrowserSettings.ActiveProjectSettings == null)
                return null;

            ObservableCollection<SettingData> settings = new ObservableCollectionEx<SettingData>();

            if (isCompSetting)
            {
                CompState state = viewModel.BrowserSettings.ActiveProjectSettings.ComponentStates;
                settings.Add(new CompFilterSettingData(CompState.LocalOnly, ((state & CompState.LocalOnly) == CompState.LocalOnly)));
                settings.Add(new CompFilterSettingData(CompState.PeerOnly, ((state & CompState.PeerOnly) == CompState.PeerOnly)));
                settings.Add(new CompFilterSettingData(CompState.Linked, ((state & CompState.Linked) == CompState.Linked)));
                settings.Add(new CompFilterSettingData(CompState.LinkedModified, ((state & CompState.LinkedModified) == CompState.LinkedModified)));
            }
            else
            {
                List<PersInstLoc> instLocations = viewModel.BrowserSettings.ActiveProjectSettings.InstallationLocations;
                if (instLocations != null)
                {
                    foreach (PersInstLoc data in instLocations)
                    {
                        if (data.IsChecked == true)
                        {
                            settings.Add(new InsLocSettingData(data.Installation, data.Location, true));
                        }
                        else
                        {
                            settings.Add(new InsLocSettingData(data.Installation, data.Location, false));
                        }
                    }
                }
            }

            return settings;
        }

        /// <summary>
        /// Opens the filter window under the clicked button: the component filter when
        /// _compFilterBtn was clicked, otherwise the installation/location filter. Results are
        /// applied in _filterWnd_Closed; each click creates a new window and replaces _filterWnd.
        /// </summary>
        private void SetFilters(object sender, RoutedEventArgs e)
        {
            Button button = e.OriginalSource as Button;

            bool isComp = (button == _compFilterBtn);

            _filterWnd = new FilterSettingWindow(isComp, PrepareFiltersData(isComp));
            _filterWnd.Closed += new EventHandler(_filterWnd_Closed);

            if (button != null)
            {
                Point? point = Util.PointToDesktop(button, new Point(0, button.ActualHeight));
                if (point.HasValue)
                {
                    _filterWnd.Top = point.Value.Y;
                    _filterWnd.Left = point.Value.X;
                }
            }
            var hwndSource = (HwndSource)PresentationSource.FromVisual(sender as Visual);
            if (hwndSource != null)
            {
                WindowInteropHelper wih = new WindowInteropHelper(_filterWnd);
                wih.Owner = hwndSource.Handle;
            }
            else
            {
                Window parentWin = Util.FindVisualParent<Window>((DependencyObject)sender);
                if (parentWin != null)
                {
                    _filterWnd.Owner = parentWin; // set it to child window of main window
                }
            }
            // Show, not ShowDialog, so this method returns at once and the browser stays usable
            // while the window is open.
            _filterWnd.Show();
        }

        #endregion

        #region ContextMenu handlers

        /// <summary>
        /// Expands the whole tree, then reports the menu choice to EventDataAnalytics.
        /// </summary>
        private void ExpandAllTreeItems(object sender, RoutedEventArgs e)
        {
            ExpandOrCollapseAllInternal(true);
            EventDataAnalytics.Send(this, 
                                    new DataAnalyticsArgs("LVTreeContextMenuSelected", 
                                                          "LVContextMenuItem", 
                                                          "ExpandAll"));
        }

        private void CollapseAllTreeItems(object sender, RoutedEventArgs e)
        {
            ExpandOrCollapseAllInternal(false);
            EventDataAnalytics.Send(this, 
                                    new DataAnalyticsArgs("LVTreeContextMenuSelected", 
                                                          "LVContextMenuItem", 
                                                          "CollapseAll"));
        }

        /// <summary>
        /// Edits a deep copy of the column settings in a dialog, so Cancel discards every change.
        /// On OK only Visibility is copied back, by index, which relies on the copy keeping the
        /// original order and count. The dialog sits at the top-left of the command parameter, or
        /// of the original source when the parameter is not a Visual. Only the detail grid reports
        /// the change to analytics.
        /// </summary>
        private void ShowMoreColumns(object sender, ExecutedRoutedEventArgs e, ObservableCollection<DataGridColumnSetting> colsettings, bool bDetails = false)
        {
            if (colsettings == null)
            {
                return;
            }

            // If the copy does not come back as an ObservableCollection, no dialog opens.
            ObservableCollection<DataGridColumnSetting> temp = Util.DeepCopy<DataGridColumnSetting>(colsettings) as ObservableCollection<DataGridColumnSetting>;
            if (temp == null)
            {
                return;
            }

            DataGridColumnSettingsDlg settingsDlg = new DataGridColumnSettingsDlg();

            Visual parentVisual = e.Parameter as Visual;
            if (parentVisual == null)
            {
                parentVisual = e.OriginalSource as Visual;
            }

            if (parentVisual != null)
            {
                var point = Util.PointToDesktop(parentVisual, new Point(0, 0));
                if (point.HasValue)
                {
                    settingsDlg.Top = point.Value.Y;
                    settingsDlg.Left = point.Value.X;
                }
            }

            var hwndSource = (HwndSource)PresentationSource.FromVisual(sender as Visual);
            if (hwndSource != null)
            {
                WindowInteropHelper wih = new WindowInteropHelper(settingsDlg);
                wih.Owner = hwndSource.Handle;
            }
            else
            {
                Window parentWin = Util.FindVisualParent<Window>((DependencyObject)sender);
                if (parentWin != null)
                {
                    settingsDlg.Owner = parentWin; // set it to child window of main window
                }
            }

            settingsDlg.DataContext = new SettingsDlgViewModel(temp);

            bool? dialogResult = settingsDlg.ShowDialog();

            // check if user selected OK
            if (dialogResult.HasValue && dialogResult.Value == true)
            {
                for (int i = 0; i < temp.Count; i++)
                {
                    colsettings[i].Visibility = temp[i].Visibility;
                }
                // Send the DAP after the settings changed
                if (bDetails)
                {
                    SendDAPforDataGridColumns(true);
                }
                
            }
        }
        /// <summary>
        /// Column chooser for the detail grid, with the analytics report turned on.
        /// </summary>
        private void ShowMoreDetailColumns(object sender, ExecutedRoutedEventArgs e)
        {
            BrowserViewModel viewModel = this.DataContext as BrowserViewModel;

            if (viewModel == null)
            {
                return;
            }
            ShowMoreColumns(sender, e, viewModel.BrowserSettings.CrossProjectSettings.DetailColumnSettings, true);
        }

        /// <summary>
        /// Column chooser for the wire grid; no analytics report is sent.
        /// </summary>
        private void ShowMoreWireColumns(object sender, ExecutedRoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;

            if (viewModel == null)
            {
                return;
            }
            ShowMoreColumns(sender, e, viewModel.BrowserSettings.CrossProjectSettings.WireColumnSettings);
        }

        private void RestoreDetailColumnsToDefaults(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;

            if (viewModel == null)
            {
                return;
            }
            viewModel.BrowserSettings.RestoreDetailColumnsToDefaults();
        }

        private void RestoreWireColumnsToDefaults(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;

            if (viewModel == null)
            {
                return;
            }
            viewModel.BrowserSettings.RestoreWireColumnsToDefaults();
        }

        /// <summary>
        /// Only top-level items are iterated here; each one recurses into its own descendants.
        /// </summary>
        private void ExpandOrCollapseAllInternal(bool isExpanding)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;

            foreach (var item in viewModel.RootItem.Children)
                item.ExpandOrCollapseRecursively(isExpanding);
        }

        #endregion

        /// <summary>
        /// Starts a sync: sets CurrentStatus to SyncingData and raises OnSync, and
        /// StopSyncAnimation later returns the status to Online and re-arms the timer. A null
        /// sender marks internal callers (timer tick, BeginSyncNow, StartSyncAnimation, view
        /// model), a non-null one the sync button.
        /// </summary>
        private void SyncSnapshot(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;

            // A timed or requested sync has stopped the timer already: it is armed again, so
            // interval sync goes on after the refresh.
            if (viewModel.IsRefreshing)
            {
                StartSyncTimer();
                return;
            }

            // A button click during a running sync is ignored; internal callers go on and raise
            // OnSync again.
            if (sender != null && viewModel.CurrentStatus == BrowserStatus.SyncingData)
                return;

            // Tree-assign mode ends here without resuming the timer, since StopSyncTimer below
            // clears the paused state anyway.
            if (viewModel.IsAssigningToComponentTree)
            {
                viewModel.IsAssigningToComponentTree = false;
            }

            // Stopped so no tick arrives during the sync; StopSyncAnimation re-arms it.
            StopSyncTimer();

            // The status is set before OnSync is queued at Background priority, which is below
            // Render, so bindings can show the syncing state before the host's handler runs on
            // this same thread.
            viewModel.CurrentStatus = BrowserStatus.SyncingData;

            // do not remove!
            this.Dispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new Action(
                    () =>
                    {
                        EventHandler<EventArgs> eventHandler = OnSync;
                        if (eventHandler != null)
                        {
                            EventArgs args = new EventArgs();
                            eventHandler(this, args);
                        }
                    }));
        }

        #region accept

        #region accept by cell selection

        /// <summary>
        /// Tells whether a selected cell can exchange data with its counterpart, and fills id with
        /// the pair. A fully selected row qualifies when its item has any exchangeable difference;
        /// a single cell also needs its column, found from DisplayIndex through GetColumnName, to
        /// be exchangeable and to hold a differing value. The missing side of id comes from the
        /// counterpart: a local item with local id L compared to a peer with peer id P yields L and
        /// P.
        /// </summary>
        private bool CanExchangeProp<T>(BrowserViewModel viewModel, DataGridCellInfo cellInfo, ref Core.CompositeElementId id) where T : ComparableObject<T>
        {
            T item = cellInfo.Item as T;
            if (item == null || item.ObjectComparedTo == null || !item.HasDiffPropsToExchange)
            {
                return false;
            }

            if (!item.IsSelected)
            {
                string colName = viewModel.BrowserSettings.CrossProjectSettings.GetColumnName<T>(cellInfo.Column.DisplayIndex);
                if (!item.CanExchangeProp(colName))
                {
                    return false;
                }

                ComparableObjectPropertyValue propValue = item.GetPropertyValue(colName);
                if (propValue == null || !propValue.IsDifferent)
                {
                    return false;
                }
            }

            id = item.ElementId;
            if (id.IsLocal)
            {
                id.PeerId = item.ObjectComparedTo.ElementId.PeerId;
            }
            else if (id.IsPeer)
            {
                id.LocalId = item.ObjectComparedTo.ElementId.LocalId;
            }

            return true;
        }

        /// <summary>
        /// Enables an accept command from the selected cells. Normally one exchangeable cell
        /// suffices. When viewModel.IsAceRunning is set they must resolve to exactly one distinct
        /// element pair, and the scan stops at the second: cells on two different rows disable the
        /// command, while several cells on one row enable it. Without a view model or selected
        /// cells CanExecute is left as it was.
        /// </summary>
        private void CanAcceptPeerData<T>(DataGrid dataGrid, CanExecuteRoutedEventArgs e) where T : ComparableObject<T>
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;

            if (dataGrid.SelectedCells == null || 0 >= dataGrid.SelectedCells.Count)
                return;


            HashSet<Core.CompositeElementId> selectedIDs = new HashSet<Core.CompositeElementId>();
            foreach (DataGridCellInfo cellInfo in dataGrid.SelectedCells)
            {
                Core.CompositeElementId id = new Core.CompositeElementId();
                if (CanExchangeProp<T>(viewModel, cellInfo, ref id))
                {
                    if (viewModel.IsAceRunning)
                    {
                        if (!selectedIDs.Contains(id))
                            selectedIDs.Add(id);
                        if (selectedIDs.Count >= 2)
                            break;
                    }
                    else
                    {
                        e.CanExecute = true;
                        break;
                    }

                }
            }

            if (viewModel.IsAceRunning)
            { //In ACE, no cross project drag and drop, table is actually empty. so need bypass
                if (1 == selectedIDs.Count)
                {
                    e.CanExecute = true;
                }
            }

        }

        private void CanAcceptPeerCompDetails(object sender, CanExecuteRoutedEventArgs e)
        {
            CanAcceptPeerData<ComponentDetail>(_detailDataGrid, e);
        }

        /// <summary>
        /// The host receives null ElementDiffInfos when no selected cell yields a linked pair.
        /// </summary>
        private void AcceptPeerCompDetails(object sender, ExecutedRoutedEventArgs e)
        {
            EventHandler<DiffElementsEventArgs<CompPropToExchange>> eventHandler = OnAcceptCompDiffs;
            if (eventHandler != null)
            {
                DiffElementsEventArgs<CompPropToExchange> args = new DiffElementsEventArgs<CompPropToExchange>();
                args.ElementDiffInfos = GetCompDetailDiffInfos();

                eventHandler(this, args);
            }
        }

        /// <summary>
        /// Collects what to accept from the detail grid's selected cells. A fully selected row
        /// contributes all its exchangeable properties at once and marks itself and its counterpart
        /// processed, so their remaining cells are skipped; a single cell contributes the property
        /// of its column. Flags for the same pair are OR-ed: two single cells on one row, in two
        /// exchangeable columns, give one entry holding both flags.
        /// </summary>
        private Dictionary<IdPair, CompPropToExchange> GetCompDetailDiffInfos()
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return null;

            IList<DataGridCellInfo> cellInfos = _detailDataGrid.SelectedCells;
            if (cellInfos == null && 0 >= cellInfos.Count)
                return null;

            Dictionary<IdPair, CompPropToExchange> diffToExcute = new Dictionary<IdPair, CompPropToExchange>();
            HashSet<ComponentDetail> processed = new HashSet<ComponentDetail>();

            foreach (DataGridCellInfo cellInfo in cellInfos)
            {
                ComponentDetail detail = cellInfo.Item as ComponentDetail;
                ComponentDetail comparedTo = detail.ObjectComparedTo;

                if (processed.Contains(detail) || processed.Contains(comparedTo))
                {
                    continue;
                }

                Core.CompositeElementId elementID = new Core.CompositeElementId();
                if (CanExchangeProp<ComponentDetail>(viewModel, cellInfo, ref elementID))
                {
                    CompPropToExchange propsToExchange = CompPropToExchange.None;

                    if (detail.IsSelected)
                    {
                        propsToExchange = detail.GetExchangablePropType();
                        processed.Add(detail);
                        processed.Add(comparedTo);
                    }
                    else
                    {
                        string colName = viewModel.BrowserSettings.CrossProjectSettings.GetColumnName<ComponentDetail>(cellInfo.Column.DisplayIndex);
                        propsToExchange = detail.GetExchangablePropType(colName);
                    }

                    // Rebuilds the pair the same way CanExchangeProp did.
                    elementID = detail.ElementId;
                    if (elementID.IsLocal)
                    {
                        elementID.PeerId = detail.ObjectComparedTo.ElementId.PeerId;
                    }
                    else if (elementID.IsPeer)
                    {
                        elementID.LocalId = detail.ObjectComparedTo.ElementId.LocalId;
                    }

                    // Only pairs with both ids set are recorded.
                    if (elementID.IsLinked)
                    {
                        IdPair idPair = new IdPair(elementID.LocalId, elementID.PeerId);

                        CompPropToExchange existed = CompPropToExchange.None;
                        // For a new pair TryGetValue sets existed to the enum's zero value, so the
                        // OR adds nothing.
                        diffToExcute.TryGetValue(idPair, out existed);
                        diffToExcute[idPair] = (propsToExchange | existed);
                    }
                }
            }

            // An empty result is returned as null rather than as an empty dictionary.
            if (diffToExcute.Count > 0)
            {
                return diffToExcute;
            }
            return null;
        }


        private void CanAcceptPeerWireConnections(object sender, CanExecuteRoutedEventArgs e)
        {
            CanAcceptPeerData<WireConnection>(_wireDataGrid, e);
        }

        private void AcceptPeerWireConnections(object sender, ExecutedRoutedEventArgs e)
        {
            EventHandler<DiffElementsEventArgs<WirePropToExchange>> eventHandler = OnAcceptWireDiffs;
            if (eventHandler != null)
            {
                DiffElementsEventArgs<WirePropToExchange> args = new DiffElementsEventArgs<WirePropToExchange>();
                args.ElementDiffInfos = GetWireDiffInfos();

                eventHandler(this, args);
            }
        }

        /// <summary>
        /// Wire counterpart of GetCompDetailDiffInfos, reading _wireDataGrid and WirePropToExchange
        /// flags with the same row, cell and merge rules.
        /// </summary>
        private Dictionary<IdPair, WirePropToExchange> GetWireDiffInfos()
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return null;

            IList<DataGridCellInfo> cellInfos = _wireDataGrid.SelectedCells;
            if (cellInfos == null && 0 >= cellInfos.Count)
                return null;

            Dictionary<IdPair, WirePropToExchange> diffToExcute = new Dictionary<IdPair, WirePropToExchange>();
            HashSet<WireConnection> processed = new HashSet<WireConnection>();

            foreach (DataGridCellInfo cellInfo in cellInfos)
            {
                WireConnection detail = cellInfo.Item as WireConnection;
                WireConnection comparedTo = detail.ObjectComparedTo;

                if (processed.Contains(detail) || processed.Contains(comparedTo))
                {
                    continue;
                }

                Core.CompositeElementId elementID = new Core.CompositeElementId();
                if (CanExchangeProp<WireConnection>(viewModel, cellInfo, ref elementID))
                {
                    WirePropToExchange propsToExchange  = WirePropToExchange.None;

                    if (detail.IsSelected)
                    {
                        propsToExchange = detail.GetExchangablePropType();
                        processed.Add(detail);
                        processed.Add(comparedTo);
                    }
                    else
                    {
                        string colName = viewModel.BrowserSettings.CrossProjectSettings.GetColumnName<WireConnection>(cellInfo.Column.DisplayIndex);
                        propsToExchange = detail.GetExchangablePropType(colName);
                    }

                    elementID = detail.ElementId;
                    if (elementID.IsLocal)
                    {
                        elementID.PeerId = detail.ObjectComparedTo.ElementId.PeerId;
                    }
                    else if (elementID.IsPeer)
                    {
                        elementID.LocalId = detail.ObjectComparedTo.ElementId.LocalId;
                    }

                    if (elementID.IsLinked)
                    {
                        IdPair idPair = new IdPair(elementID.LocalId, elementID.PeerId);

                        WirePropToExchange existed = WirePropToExchange.None;
                        diffToExcute.TryGetValue(idPair, out existed);
                        diffToExcute[idPair] = (propsToExchange | existed);
                    }
                }
            }

            if (diffToExcute.Count > 0)
            {
                return diffToExcute;
            }

            return null;
        }

        #endregion

        #endregion

        #region Public Methods
        /// <summary>
        /// to start refresh animation.
        /// There is also a refresh button internal the browser.
        /// </summary>
        public void StartRefreshAnimation()
        {
            // Runs the full InvokeRefresh path, so it also raises OnLocalRefresh and ends
            // tree-assign mode, not just the storyboard.
            InvokeRefresh(null, null);
        }
        /// <summary>
        /// start sync animation
        /// </summary>
        public void StartSyncAnimation()
        {
            // Runs SyncSnapshot with a null sender, so OnSync is raised even when a sync is
            // already marked as running.
            SyncSnapshot(null, null);

        }
        /// <summary>
        /// to stop refresh animation
        /// </summary>
        public void StopRefreshAnimation()
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            Storyboard sb = FindResource("AnimateRefreshStoryBoard") as Storyboard;
            if (sb != null)
                sb.Stop();

            // Clearing IsRefreshing and requerying re-enables sync, which CanInvokeSync blocks
            // during a refresh.
            viewModel.IsRefreshing = false;
            CommandManager.InvalidateRequerySuggested();
        }
        /// <summary>
        /// to stop sync animation
        /// </summary>
        public void StopSyncAnimation()
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Only these two busy states fall back to Online; any other status is kept.
            if (viewModel.CurrentStatus == BrowserStatus.SyncingData || viewModel.CurrentStatus == BrowserStatus.LoadingData)
            {
                viewModel.CurrentStatus = BrowserStatus.Online;
            }
            CommandManager.InvalidateRequerySuggested();

            // We have to start the sync timer here again.
            // The sync process beginning is resent by OnTimedEventForSync() when the timer elapsed
            // After completing the sync process, the sync timer will not be restarted, or the process would never end.
            StartSyncTimer();
        }
        #endregion



        #region Installement/Location handler
        /// <summary>
        /// Enabled for an installation with at least one non-empty location, or for a non-empty
        /// location; anything else counts as empty and disables it.
        /// </summary>
        private void CanCreateConnectionOnInstLct(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ! IsInstallationGroupEmpty(e.Parameter);
        }

        /// <summary>
        /// Raises OnCreateConnectionOnInstLct for a tree group. An installation passes its name
        /// with an empty location and IsInstallationSelected true; a location passes its own name
        /// with the parent installation's name, or null when the parent is not an
        /// InstallationGroup. Other parameters raise nothing.
        /// </summary>
        private void CreateConnectionOnInstLct(object sender, ExecutedRoutedEventArgs e)
        {
            EventHandler<InstallationLocationEventArgs> eventHandler = OnCreateConnectionOnInstLct;
            if (eventHandler != null)
            {
                BrowserViewModel viewModel = DataContext as BrowserViewModel;
                if (viewModel == null)
                    return;

                if (viewModel.IsInteractiveCommandRunning)
                    return;

                viewModel.IsInteractiveCommandRunning = true;

                ObservableCollection<IdPair> componentsIdToAdd = new ObservableCollectionEx<IdPair>();

                InstallationGroup installation = e.Parameter as InstallationGroup;
                if (installation != null)
                {
                    InstallationLocationEventArgs args = new InstallationLocationEventArgs(installation.Name, "");
                    args.IsInstallationSelected = true;
                    eventHandler(this, args);
                }
                else
                {
                    LocationGroup location = e.Parameter as LocationGroup;
                    if (location != null)
                    {
                        string installationName = null;
                        InstallationGroup parent = location.Parent as InstallationGroup;
                        if (parent != null)
                        {
                            installationName = parent.Name;
                        }
                        
                        InstallationLocationEventArgs args = new InstallationLocationEventArgs(installationName, location.Name);
                        args.IsInstallationSelected = false;
                        eventHandler(this, args);
                    }
                }

                viewModel.IsInteractiveCommandRunning = false;
            }
        }
        #endregion

        #region Inventor/Cable component
        /// <summary>
        /// Enables "Set Electrical Properties" for items with a nonzero local id and mirrors the
        /// answer on the view model. Because of the early return on Util.IsAceRunning, the cable
        /// check below comes down to a CableItem type test.
        /// </summary>
        private void IsInvComp(object sender, CanExecuteRoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            viewModel.IsInventorComponent = false;
            e.CanExecute = false;

            // Only enable "Set Electrical Properties" when ACE is not running
            if (Util.IsAceRunning) return;

            ComponentItem compItem = e.Parameter as ComponentItem;

            if (compItem != null)
            {
                if (UIntPtr.Zero != compItem.ElementId.LocalId)
                {
                    viewModel.IsInventorComponent = true;
                    e.CanExecute = true;
                }
            }
            //Make menu "set electrical properties" unselectable if it is cable component. 
            if (IsInvCableComp(compItem))
            {
                viewModel.IsInventorComponent = false;
                e.CanExecute = false;
            }
        }

        /// <summary>
        /// Same flow as InsertComp, raising OnSetElectricalProperties.
        /// </summary>
        private void SetElectricalProperties(object sender, ExecutedRoutedEventArgs e)
        {
            EventHandler<ComponentEventArgs> eventHandler = OnSetElectricalProperties;
            if (eventHandler != null)
            {
                BrowserViewModel viewModel = DataContext as BrowserViewModel;
                if (viewModel == null)
                    return;

                if (viewModel.IsInteractiveCommandRunning)
                    return;

                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                    return;

                viewModel.IsInteractiveCommandRunning = true;
                ComponentEventArgs args = new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId);
                eventHandler(this, args);
                viewModel.IsInteractiveCommandRunning = false;
            }
        }
        #endregion

        #region ACE insert connectors
        /// <summary>
        /// Groups are enabled when not empty, by the same rules as CanCreateConnectionOnInstLct. A
        /// component must be peer or linked and have at least one detail whose Category is empty or
        /// equals "C0" ignoring case. The interactive-command and assign-mode flags are not checked
        /// here.
        /// </summary>
        private void CanAceInsertConnector(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;

            if (OnCheckCanvasAvailable != null && !OnCheckCanvasAvailable())
                return;

            if ( e.Parameter is InstallationGroup || e.Parameter is LocationGroup)
            {
                e.CanExecute = ! IsInstallationGroupEmpty(e.Parameter);
                return;
            }

            ComponentItem compItem = e.Parameter as ComponentItem;
            if (compItem != null)
            {
                if (! compItem.ElementId.IsPeer && !compItem.ElementId.IsLinked) return;

                ObservableCollectionEx<ComponentDetail> details = compItem.GetComponentDetails();
                if (details != null && 0 !=  details.Count)
                {
                    foreach (ComponentDetail detail in details)
                    {
                        if (string.IsNullOrEmpty(detail.Category.Value.ToString()) || 
                            detail.Category.Value.ToString().Equals("C0", StringComparison.InvariantCultureIgnoreCase))
                        {
                            e.CanExecute = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the parameter is none of the three node kinds, nothing is raised and
        /// IsInteractiveCommandRunning is cleared again.
        /// </summary>
        private void AceInsertConnector(object sender, ExecutedRoutedEventArgs e)
        {
            EventHandler<InsertConnectorEventArgs> eventHandler = OnInsertConnectors;
            if (eventHandler == null)
                return;

            BrowserViewModel viewModel = DataContext as BrowserViewModel;

            if (viewModel == null)
                return;

            if (viewModel.IsInteractiveCommandRunning)
                return;

            viewModel.IsInteractiveCommandRunning = true;

            InsertConnectorEventArgs args;
            InstallationGroup installation = e.Parameter as InstallationGroup;
            LocationGroup location = e.Parameter as LocationGroup;


            if (installation != null)
            {
                // True marks a group request, with Installation filled and, for a location,
                // Location as well; false marks a single component identified by the Tag of its
                // first detail, left unset when there are no details.
                args = new InsertConnectorEventArgs(true);
                args.Installation = installation.Name;
            }else if(location != null)
            {
                args = new InsertConnectorEventArgs(true);
                string instName = null;
                InstallationGroup parent = location.Parent as InstallationGroup;
                if (parent != null)
                {
                    instName = parent.Name;
                }
                args.Installation = instName;
                args.Location = location.Name;
            }
            else
            {
                args = new InsertConnectorEventArgs(false);
                ComponentItem compItem = e.Parameter as ComponentItem;
                if (compItem == null)
                {
                    viewModel.IsInteractiveCommandRunning = false;
                    return;
                }

                ObservableCollectionEx<ComponentDetail> details = compItem.GetComponentDetails();
                if (details != null && details.Count != 0)
                {
                    args.Tag = details[0].Tag.Value.ToString();
                }
            }

            eventHandler(this, args);

            viewModel.IsInteractiveCommandRunning = false;
        }
        #endregion

        #region Private utility functions
        /// <summary>
        /// An installation is non-empty when any of its location children has children of its own;
        /// an installation whose locations are all empty counts as empty. Anything that is not an
        /// InstallationGroup is checked as a location.
        /// </summary>
        private bool IsInstallationGroupEmpty(object obj)
        {
            InstallationGroup group = obj as InstallationGroup;
            if (group != null)
            {
                foreach (BrowserTreeItemData item in group.Children)
                {
                    if (item.Children.Count > 0)
                    {
                        return false;
                    }
                }
            }
            else
            {
                return IsLocationGroupEmpty(obj);
            }

            return true;
        }

        /// <summary>
        /// Any object that is not a LocationGroup, null included, counts as empty.
        /// </summary>
        private bool IsLocationGroupEmpty(object obj)
        {
            LocationGroup group = obj as LocationGroup;
            if (group != null)
            {
                if (group.Children.Count > 0)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Applies a committed filter window, telling the kind from the first row's type. The
        /// checked component rows' states are OR-ed, starting from CompState.Undefined, and the
        /// design data reloads only when the result differs from the stored value.
        /// Installation/location rows are copied onto the persisted list by index, then the data
        /// reloads and analytics gets the checked count, or ALL: 3 of 5 checked sends "3", 5 of 5
        /// sends "ALL". When not committed nothing is applied and _filterWnd keeps pointing at the
        /// closed window.
        /// </summary>
        private void _filterWnd_Closed(object sender, EventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (_filterWnd.IsCommitted && viewModel != null && viewModel.BrowserSettings.ActiveProjectSettings != null)
            {
                ObservableCollection<SettingData> settings = _filterWnd.Settings;

                if (settings.Count > 0)
                {
                    bool isComp = (settings[0] is CompFilterSettingData);
                    if (isComp)
                    {
                        CompState state = CompState.Undefined;
                        foreach (SettingData data in settings)
                        {
                            CompFilterSettingData compFilterData = data as CompFilterSettingData;
                            if (compFilterData != null && compFilterData.Value)
                            {
                                state |= compFilterData.State;
                            }
                        }

                        if (state != viewModel.BrowserSettings.ActiveProjectSettings.ComponentStates)
                        {
                            viewModel.BrowserSettings.ActiveProjectSettings.ComponentStates = state;
                            viewModel.LoadDesignData();
                        }
                    }
                    else
                    {
                        bool isInsLct = (settings[0] is InsLocSettingData);
                        if (isInsLct)
                        {
                            List<PersInstLoc> eachInstLoc = viewModel.BrowserSettings.ActiveProjectSettings.InstallationLocations;

                            for (int i = 0; i < settings.Count; i++)
                            {
                                // Row i belongs to entry i because PrepareFiltersData built the
                                // rows in list order.
                                eachInstLoc[i].IsChecked = settings[i].Value;
                            }

                            viewModel.BrowserSettings.ActiveProjectSettings.InstallationLocations = eachInstLoc;
                            viewModel.LoadDesignData();
                            
                            // Send DAP for the selected count of each filter item
                            int numSelected = settings.Count(m => m.Value);
                            if (numSelected == settings.Count)
                            {
                                EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVInstLocFilterChanged", "LVInstLocFilterSelectedCount", "ALL"));
                            }
                            else
                            {
                                EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVInstLocFilterChanged", "LVInstLocFilterSelectedCount", numSelected.ToString()));
                            }
                        }
                    }
                }

                _filterWnd.Closed -= new EventHandler(_filterWnd_Closed);
                _filterWnd = null;
            }
        }

        /// <summary>
        /// Tells the view model about every selection, but raises OnComponentSelected only for
        /// component items and only while SelectComponentById has not set SuppressCompSelectEvent.
        /// </summary>
        private void _mechatronicsTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var treeView = sender as TreeView;

            if (treeView == null)
                return;

            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
                return;

            BrowserTreeItemData itemData = treeView.SelectedItem as BrowserTreeItemData;
            viewModel.OnSelectedItemChanged(itemData); 

            var item = treeView.SelectedItem as ComponentItem;
            if (item == null)
                return;

            EventHandler<ComponentEventArgs> handler = OnComponentSelected;
            if (handler != null && !viewModel.SuppressCompSelectEvent)
            {
                ComponentEventArgs args = new ComponentEventArgs(item.ElementId.LocalId, item.ElementId.PeerId);
                handler(this, args);
            }
        }

        /// <summary>
        /// Each visibility change of the splitter triggers a non-init FixupDetailTabWidth, which
        /// reads IsDetailTabVisible to choose between showing and hiding.
        /// </summary>
        private void _verSplitter_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FixupDetailTabWidth();
        }

        /// <summary>
        /// Binds the grid columns to the persisted column settings once the grids exist. Grid
        /// column 0 is left unbound, so settings entry index - 1 drives grid column index, and
        /// TwoWay bindings write the user's reordering and hiding back into the settings that Save
        /// persists. It then subscribes to the view model's refresh and sync events and restores
        /// the initial column layout.
        /// </summary>
        private void Browser_Loaded(object sender, RoutedEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel != null)
            {
                ObservableCollection<DataGridColumnSetting> detailColSettings = viewModel.BrowserSettings.CrossProjectSettings.DetailColumnSettings;
                // Each settings list needs at least Columns.Count - 1 entries; with fewer the
                // indexer throws.
                for (int index = 1; index < _detailDataGrid.Columns.Count; index++)
                {
                    DataGridColumnSetting item = detailColSettings[index - 1];

                    Binding disIndexBinding = new Binding("DisplayIndex"); disIndexBinding.Source = item; disIndexBinding.Mode = BindingMode.TwoWay;
                    BindingOperations.SetBinding(_detailDataGrid.Columns[index], DataGridColumn.DisplayIndexProperty, disIndexBinding);

                    Binding visibilityBinding = new Binding("Visibility"); visibilityBinding.Source = item; visibilityBinding.Mode = BindingMode.TwoWay;
                    BindingOperations.SetBinding(_detailDataGrid.Columns[index], DataGridColumn.VisibilityProperty, visibilityBinding);
                }

                ObservableCollection<DataGridColumnSetting> wireColSettings = viewModel.BrowserSettings.CrossProjectSettings.WireColumnSettings;
                for (int index = 1; index < _wireDataGrid.Columns.Count; index++)
                {
                    DataGridColumnSetting item = wireColSettings[index - 1];

                    Binding disIndexBinding = new Binding("DisplayIndex"); disIndexBinding.Source = item; disIndexBinding.Mode = BindingMode.TwoWay;
                    BindingOperations.SetBinding(_wireDataGrid.Columns[index], DataGridColumn.DisplayIndexProperty, disIndexBinding);

                    Binding visibilityBinding = new Binding("Visibility"); visibilityBinding.Source = item; visibilityBinding.Mode = BindingMode.TwoWay;
                    BindingOperations.SetBinding(_wireDataGrid.Columns[index], DataGridColumn.VisibilityProperty, visibilityBinding);
                }

                viewModel.OnBeginRefresh += new EventHandler<EventArgs>(viewModel_OnBeginRefresh);
                viewModel.OnEndRefresh += new EventHandler<EventArgs>(viewModel_OnEndRefresh);

                // for sync
                viewModel.OnBeginSync += new EventHandler<EventArgs>(viewModel_OnBeginSync);
                viewModel.OnEndSync += new EventHandler<EventArgs>(viewModel_OnEndSync);
            }
            FixupDetailTabWidth(true);
        }

        /// <summary>
        /// A column click counts as a visibility change for the analytics report.
        /// </summary>
        private void DetailsGridColumnClicked(object sender, RoutedEventArgs eventArgs)
        {
            SendDAPforDataGridColumns(true);
        }

        /// <summary>
        /// Reports the detail grid's column layout to EventDataAnalytics, one attribute per column
        /// setting: its visibility for a show/hide change, its DisplayIndex for a reorder. The key
        /// is the string ResourceManagerHelper.GetResourceName returns for the setting's Name, with
        /// "Column" cut out and upper-cased when it occurs after the first character: "TagColumn"
        /// gives "TAG", while a name starting with "Column" is kept unchanged. Settings with no
        /// resolved name are skipped.
        /// </summary>
        private void SendDAPforDataGridColumns(bool bVisibilityChange_Or_ReOrder)
        {
            if (!EventDataAnalytics.IsAvailable())
            {
                return;  
            }
            
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel == null)
            {
                return; 
            }

            // Visibility changed 
            DataAnalyticsArgs args = null;
            if (bVisibilityChange_Or_ReOrder)
            {
                args = new DataAnalyticsArgs("LVDetailGridColumnVisibilityChanged");
            }
            else // Column Reordered
            {
                args = new DataAnalyticsArgs("LVDetailGridColumnReordered");
            }

            ObservableCollection<DataGridColumnSetting> detailColSettings = viewModel.BrowserSettings.CrossProjectSettings.DetailColumnSettings;
            foreach (var item in detailColSettings)
            {
                string columnName = ResourceManagerHelper.GetResourceName(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.ResourceManager, item.Name, Thread.CurrentThread.CurrentCulture, false);

                if (!string.IsNullOrEmpty(columnName))
                {
                    var index = columnName.IndexOf("Column", StringComparison.InvariantCultureIgnoreCase);
                    if (index > 0 )
                    {
                        columnName = columnName.Remove(index, "Column".Length).ToUpperInvariant();
                    }

                    if (bVisibilityChange_Or_ReOrder)
                    {
                        args.AppendAttibuteValuePair(columnName, item.Visibility == System.Windows.Visibility.Visible);
                    }
                    else
                    {
                        args.AppendAttibuteValuePair(columnName, item.DisplayIndex);
                    }
                }
            }

            EventDataAnalytics.Send(this, args);
        }

        private void _detailDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            this.ProcessAffectedComparableObjects<ComponentDetail>(_detailDataGrid.SelectedCells, e);
        }

        private void _wireDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            this.ProcessAffectedComparableObjects<WireConnection>(_wireDataGrid.SelectedCells, e);
        }

        /// <summary>
        /// Marks the counterpart of every row that has a selected cell with
        /// ObjectComparedToSelected, and clears it for rows whose cells were removed and that have
        /// no selected cell left. Working from the full selection rather than only the added cells
        /// keeps a row marked while any of its cells remains selected: with cells 1 and 2 of row A
        /// selected, deselecting cell 1 leaves A's counterpart marked. Rows without a counterpart
        /// are ignored.
        /// </summary>
        private void ProcessAffectedComparableObjects<T>(IList<DataGridCellInfo> allSelectedCellInfos, SelectedCellsChangedEventArgs e) where T : ComparableObject<T>
        {
            HashSet<T> dataToSelected = null;

            if (allSelectedCellInfos != null && allSelectedCellInfos.Count > 0)
            {
                dataToSelected = new HashSet<T>();
                foreach (DataGridCellInfo cellInfo in allSelectedCellInfos)
                {
                    T data = (cellInfo.Item as T);
                    if (data != null && data.ObjectComparedTo != null)
                    {
                        dataToSelected.Add(data);
                    }
                }
            }

            HashSet<T> dataToUnselected = null;
            if (e.RemovedCells != null && e.RemovedCells.Count > 0)
            {
                dataToUnselected = new HashSet<T>();
                foreach (DataGridCellInfo cellInfo in e.RemovedCells)
                {
                    T data = (cellInfo.Item as T);
                    if (data != null && data.ObjectComparedTo != null)
                    {
                        if (dataToSelected == null || !dataToSelected.Contains(data))
                        {
                            dataToUnselected.Add(data);
                        }
                    }
                }
            }

            if (dataToSelected != null && dataToSelected.Count > 0)
            {
                foreach (T data in dataToSelected)
                {
                    data.ObjectComparedTo.ObjectComparedToSelected = true;
                }
            }

            if (dataToUnselected != null && dataToUnselected.Count > 0)
            {
                foreach (T data in dataToUnselected)                
                {
                    data.ObjectComparedTo.ObjectComparedToSelected = false;
                }
            }
        }

        /// <summary>
        /// Copies rows as Unicode text, one value per cell.
        /// </summary>
        private void DataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            e.FormatClipboardCellValues(DataFormats.UnicodeText);
        }

        #region for synchronized column reordering and comparable oject selection at from both side at the same time
        private void DataGrid_ColumnReordered(object sender, DataGridColumnEventArgs e)
        {
           SendDAPforDataGridColumns(false);
        }
        #endregion       
        /// <summary>
        /// Searching up from OriginalSource finds the TreeViewItem even when the click lands on its
        /// text or icon.
        /// </summary>
        private void TreeViewItem_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem treeViewItem = Util.FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);

            if (treeViewItem != null)
            {
                treeViewItem.IsSelected = true; // select the item to which the context menu is popped
                e.Handled = true; // prevent the expanding state from being changed
            }
        }

        /// <summary>
        /// Reports to analytics when the user expands a lowest-level parent, one whose children
        /// have no children. Collapsing, or expanding an item with grandchildren, sends nothing and
        /// leaves the event unhandled.
        /// </summary>
        private void TreeViewItem_Expander_Clicked(object sender, RoutedEventArgs e)
        {
            TreeViewItem treeViewItem = Util.FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
            if (treeViewItem == null)
            {
                return;
            }

            if (!treeViewItem.IsExpanded)
            {
                return;
            }

            // get the data context, the item data.
            BrowserTreeItemData data = treeViewItem.DataContext as BrowserTreeItemData;
            if (data == null)
            {
                return;
            }

            // if all the children of current item have no children
            BrowserTreeItemData deeperChild = data.Children.FirstOrDefault(x => x.Children.Count > 0);
            if (deeperChild != null)
            {
                return;
            }

            e.Handled = true;

            EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVLowestLevelParentExpanded"));
        }

        private void TreeViewItem_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }
        /// <summary>
        /// In tree-assign mode, shows by cursor whether the item under the mouse is a valid target,
        /// with the same rules as the mouse-up that performs the assignment: a linked target gets
        /// No; a peer-only source over a target with a local id gets Hand; a source with a local id
        /// over a target with a peer id gets Hand; anything else keeps No. A local-only source over
        /// another local-only item, for example, gets No. Outside assign mode the cursor is left
        /// alone.
        /// </summary>
        private void TreeViewItem_MouseMove(object sender, MouseEventArgs e)
        {

            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (!viewModel.IsAssigningToComponentTree)
                return;
            TreeViewItem treeViewItem = sender as TreeViewItem;
            ComponentItem cItem = ComponentItemFromTreeMouseEventArgs(e);
            if (cItem == null)
            {
                Cursor = Cursors.Arrow;
                return;
            }

            Cursor = Cursors.No;
            //case 1, cItem the target is linked.
            if (cItem.ElementId.LocalId != UIntPtr.Zero && cItem.ElementId.PeerId != UIntPtr.Zero)
            {
                return;
            }
            //case 2, cItem the target is local only, item assign from is peer only.
            if (viewModel.ItemAssignFrom.ElementId.LocalId == UIntPtr.Zero && cItem.ElementId.LocalId != UIntPtr.Zero)
            {
                Cursor = Cursors.Hand;
                return;
            }
            //case 3, cItem the target is peer only, item assign from is local only.
            if (cItem.ElementId.PeerId != UIntPtr.Zero && viewModel.ItemAssignFrom.ElementId.LocalId != UIntPtr.Zero)
            {
                Cursor = Cursors.Hand;
                
                return;
            }

        }

        /// <summary>
        /// Escape cancels tree-assign mode and resumes the paused timer; ItemAssignFrom keeps its
        /// value until the next assignment sets it.
        /// </summary>
        private void _mechatronicsTreeView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                BrowserViewModel viewModel = DataContext as BrowserViewModel;
                viewModel.IsAssigningToComponentTree = false;
                Cursor = Cursors.Arrow;
                ResumeSyncTimer();
            }
        }

        /// <summary>
        /// Focusing the tree on mouse entry lets Escape reach _mechatronicsTreeView_KeyDown while
        /// assigning.
        /// </summary>
        private void _mechatronicsTreeView_MouseEnter(object sender, MouseEventArgs e)
        {
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel.IsAssigningToComponentTree)
            {
                var treeView = sender as TreeView;
                treeView?.Focus();
            }
        }

        /// <summary>
        /// Completes tree-assign mode on mouse-up, when the press has already moved SelectedItem to
        /// the clicked target. Clicks on an expander toggle and on linked targets do nothing and
        /// keep the mode on. The two pairing rules exclude each other, since one needs a source
        /// without a local id and the other a source with one, so at most one args is built: a
        /// peer-only source with peer id P and a target with local id L yield L and P.
        /// </summary>
        private void _mechatronicsTreeView_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }
            var treeView = sender as TreeView;
            if (treeView == null)
            {
                return;
            }

            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel.IsAssigningToComponentTree && treeView.SelectedItem != null)
            {
                EventHandler<ComponentEventArgs> handler = OnAssignComponentTree;
                ComponentItem compItem = treeView.SelectedItem as ComponentItem;
                
                ComponentEventArgs args = null;
                if ((compItem != null) && (Util.FindVisualParent<System.Windows.Controls.Primitives.ToggleButton>(e.OriginalSource as DependencyObject) == null))
                {
                    if (compItem.ElementId.IsLinked) return;

                    if (viewModel.ItemAssignFrom.ElementId.LocalId == UIntPtr.Zero && compItem.ElementId.LocalId != UIntPtr.Zero)
                    {
                        args = new ComponentEventArgs(compItem.ElementId.LocalId, viewModel.ItemAssignFrom.ElementId.PeerId);
                    }
                    if (compItem.ElementId.PeerId != UIntPtr.Zero && viewModel.ItemAssignFrom.ElementId.LocalId != UIntPtr.Zero)
                    {
                        args = new ComponentEventArgs(viewModel.ItemAssignFrom.ElementId.LocalId, compItem.ElementId.PeerId);
                    }

                    // Only a valid pair ends the mode. The host handler is queued at ContextIdle,
                    // after the pending input and render work, while the mode ends and the timer
                    // resumes right away.
                    if (args!=null)
                    {
                        // do not remove.
                        this.Dispatcher.BeginInvoke(
                            DispatcherPriority.ContextIdle,
                          new Action(() => { handler?.Invoke(this, args); }));
                        ResumeSyncTimer();
                        viewModel.IsAssigningToComponentTree = false;
                    }
                }
            }
        }

        /// <summary>
        /// A Run is a FrameworkContentElement, not a FrameworkElement, so text runs inside a
        /// TextBlock need their own DataContext lookup before the FrameworkElement one.
        /// </summary>
        private ComponentItem ComponentItemFromTreeMouseEventArgs(MouseEventArgs e)
        {
            ComponentItem item =(e.OriginalSource as Run)?.DataContext as ComponentItem;
            if (item == null)
            {
                item = (e.OriginalSource as FrameworkElement)?.DataContext as ComponentItem;
            }
            return item;
        }

        /// <summary>
        /// Right-click on a component cancels tree-assign mode and resumes the paused sync timer.
        /// Clicking an already-selected item re-raises OnComponentSelected, because
        /// SelectedItemChanged does not fire in that case.
        /// </summary>
        private void _mechatronicsTreeView_PreviewMouseLeftRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }
            TreeView browserView = sender as TreeView;
            if (browserView == null)
                return;
            
            BrowserViewModel viewModel = DataContext as BrowserViewModel;
            if (viewModel.IsAssigningToComponentTree && e.ChangedButton == MouseButton.Right)
            {
                ComponentItem item = ComponentItemFromTreeMouseEventArgs(e);
                if(item!=null)
                {
                    viewModel.IsAssigningToComponentTree = false;
                    viewModel.ItemAssignFrom = null;
                    ResumeSyncTimer();
                }
            }
            ComponentItem compItem = null;

            TreeViewItem posTreeItem = Util.FindVisualParent<TreeViewItem>(e.OriginalSource as DependencyObject);
            if ((posTreeItem != null)
             && posTreeItem.IsSelected
             && (Util.FindVisualParent<System.Windows.Controls.Primitives.ToggleButton>(e.OriginalSource as DependencyObject) == null)
             && (browserView.SelectedItem == posTreeItem.DataContext))
            {
                compItem = posTreeItem.DataContext as ComponentItem;
            }

            if (!browserView.IsKeyboardFocusWithin)
            {
                // left button always brings focus unless there are orther widgets which need change selection
                if ((posTreeItem != null) && (e.LeftButton == MouseButtonState.Pressed))
                {
                    // skip here to keep the widget not losing focus
                }
                else
                {
                    // right button (and left button without changing selection) bring focus when tree view is out of focus
                    browserView.Focus();
                }
            }

            if (null != compItem) // normal single selection
            {
                EventHandler<ComponentEventArgs> handler = OnComponentSelected;
                if (handler != null)
                {
                    ComponentEventArgs args = new ComponentEventArgs(compItem.ElementId.LocalId, compItem.ElementId.PeerId);
                    handler(this, args);
                }
            }
        }


        /// <summary>
        /// Exports a grid to a user-chosen .xls or .csv file. The table starts with a state column
        /// named by StringResource.compStateCol, followed by each visible grid column that has a
        /// header, in display order through the SortedDictionary keyed by DisplayIndex. Rows come
        /// from the ItemsSource collection, so the view's sorting and filtering do not apply. Any
        /// other extension raises an IOException shown in the same message box as write failures.
        /// </summary>
        public void ExportLocationViewData(object sender, ExecutedRoutedEventArgs e)
        {
            DataGrid dataGrid = e.Parameter as DataGrid;
            if (dataGrid == null)
                return;
            
            DataTable dt = new DataTable();
            // The table name, matched case-insensitively from the grid's name, also becomes the
            // default file name.
            if (string.Compare(dataGrid.Name, "_wireDataGrid",true) == 0)
            {
                dt.TableName = "ConnectionDetails";
            }
            else if (string.Compare(dataGrid.Name, "_detailDataGrid", true) == 0)
            {
                dt.TableName = "ComponentDetails";
            }
            else
            {
                dt.TableName = "LocationView_Export";
            }
            dt.Columns.Add(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.compStateCol);
            

            SortedDictionary<int, DataColumn> columns = new SortedDictionary<int, DataColumn>();
            for (int i = 0; i < dataGrid.Columns.Count; i++)
            {

                if ((dataGrid.Columns[i].Header != null) && (dataGrid.Columns[i].Visibility == System.Windows.Visibility.Visible) && (dataGrid.Columns[i].DisplayIndex >= 0))
                {
                    columns.Add(dataGrid.Columns[i].DisplayIndex, new DataColumn(dataGrid.Columns[i].Header.ToString().Trim()));
                }
            }
            dt.Columns.AddRange(columns.Values.ToArray());
            // An empty grid still exports its header row; the first item decides which row type is
            // read.
            if (dataGrid.Items.Count > 0)
            {
                if (dataGrid.Items[0] is ComponentDetail)
                {
                    ObservableCollection<ComponentDetail> compItem = dataGrid.ItemsSource as ObservableCollection<ComponentDetail>;
                    GetGridRowValues<ComponentDetail>(compItem, ref dt);

                }
                if (dataGrid.Items[0] is WireConnection)
                {
                    ObservableCollection<WireConnection> wireItem = dataGrid.ItemsSource as ObservableCollection<WireConnection>;
                    GetGridRowValues<WireConnection>(wireItem, ref dt);
                } 
            }

            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.XlsCsvFilterString;
            saveFileDialog.FileName = dt.TableName;
            bool? choice = saveFileDialog.ShowDialog();
            if (choice == true)
            {
                try
                {
                    string extn = System.IO.Path.GetExtension(saveFileDialog.FileName);
                    if (string.Compare(extn, ".xls", true) == 0) { SaveToXLS(dt, saveFileDialog.FileName);
                        EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVCompDetailsExportFinished", 
                                                                            "LVCompDetailsExportExt", 
                                                                            "XLS"));
                    }
                    else if (string.Compare(extn, ".csv", true) == 0) { 
                        SaveToCSV(dt, saveFileDialog.FileName);
                        EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVCompDetailsExportFinished",
                                                                            "LVCompDetailsExportExt", 
                                                                            "CSV"));
                    }
                    else                    
                        throw new IOException(Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.FileFormatNotSupported);
                }
                catch (IOException ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, Autodesk.Mechatronics.CommonCtrls.Resources.StringResource.FileCannotCreate, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            
        }

     

        /// <summary>
        /// Fills one row per item: column 0 holds StateDescription, every other cell the value
        /// GetPropertyValue returns for the column's name, which is the trimmed grid header. A
        /// missing property or a null value becomes an empty string.
        /// </summary>
        private void GetGridRowValues<T>(ObservableCollection<T> coll, ref DataTable dt) where T : ComparableObject<T>
        {
            foreach (T item in coll)
            {
                string[] arr = new string[dt.Columns.Count];
                for (int index = 0; index < dt.Columns.Count; index++)
                {
                    if (index == 0)
                    {
                        arr[index] = item.StateDescription;
                        continue;
                    }
                    ComparableObjectPropertyValue pItem = item.GetPropertyValue(dt.Columns[index].ColumnName);
                    arr[index] = pItem == null?"":pItem.Value == null? "" : pItem.Value.ToString();
                    
                }
                dt.Rows.Add(arr);
            }
    
        }

        /// <summary>
        /// Clears cell selection either for the grid that raised the event or, from a tab item, for
        /// the grid named by its first input binding's CommandParameter text.
        /// </summary>
        private void DataGrid_UnselectAllCell(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is DataGrid)
            {
                (e.OriginalSource as DataGrid).UnselectAllCells();
            } else if (e.OriginalSource is TabItem) {
                TabItem item = e.OriginalSource as TabItem;
                if (item.InputBindings.Count > 0 && item.InputBindings[0].CommandParameter.ToString() == "unselect_wireDataGrid")
                {
                    _wireDataGrid.UnselectAllCells();
                } else if (item.InputBindings.Count > 0 && item.InputBindings[0].CommandParameter.ToString() == "unselect_detailDataGrid")
                {
                    _detailDataGrid.UnselectAllCells();
                }
            }

        }

        /// <summary>
        /// Reports the detail toggle's new checked state to analytics; an indeterminate state sends
        /// nothing.
        /// </summary>
        private void DetailToggle_Clicked(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Primitives.ToggleButton button = sender as System.Windows.Controls.Primitives.ToggleButton;
            if (button == null)
            {
                return;
            }

            bool? isChecked = button.IsChecked;
            if (!isChecked.HasValue)
            {
                return;
            }
            EventDataAnalytics.Send(this, new DataAnalyticsArgs("LVDetailsGridToggleBtnClicked", "LVDetailsGridShown", isChecked.Value));
        }
    }
}
