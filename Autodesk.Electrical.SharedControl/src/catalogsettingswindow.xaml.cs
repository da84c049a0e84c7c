/*
 * Lets the user choose where catalog and footprint data is kept, either as Access database files
 * or as databases on a SQL Server instance, and hands the choice to a subscriber of OnEditOKClick.
 * The window binds to one CatalogSettingsWindowData instance, created in the constructor and
 * exposed as DbConfig. Browse commands, credential boxes, combo boxes and the server box all write
 * into that instance. Each path through TryToConnectToSqlServer ends in SwitchConnectionStatus,
 * which keeps the status text, the button caption and the enabled sections in step. One popup list
 * under the server box shows either the recent-server history, filtered by the typed text, or
 * discovered server instances. After the first render the window pins its height to the content
 * height plus the measured border size.
 */
using Autodesk.Electrical.AceDataStore.Common;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl.Resources;
using Microsoft.Data.SqlClient;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Interaction logic for CatalogSettingsWindow.xaml
    /// </summary>
    public partial class CatalogSettingsWindow : Window
    {
        /// <summary>
        /// True until the first ContentRendered. While it is true, Window_LayoutUpdated leaves the
        /// height limits alone because mWindowEdgeSize has not been measured yet.
        /// </summary>
        private bool mIsFirstRendered = true;
        /// <summary>
        /// The view model shared with the XAML through DataContext and with callers through
        /// DbConfig. The same instance is kept for the window's lifetime.
        /// </summary>
        private CatalogSettingsWindowData _data;

        /// <summary>
        /// The subscriber receives the store mode and the catalog and footprint locations: file
        /// paths for Access, connection strings for SQL Server. It sets rtn to true to accept and
        /// close the dialog, and reports through dbInvalidType which database, if any, it rejected.
        /// </summary>
        public delegate void OnEditOKClickHandler(
            Object hparentWnd,
            DbStoreMode dbMode,
            string dbPath,
            string dbFpPath,
            ref bool rtn, out DbInvalidationType dbInvalidType);

        /// <summary>
        /// Raised by HelpExecuted. With no handler attached, the Help command does nothing.
        /// </summary>
        public event EventHandler OnHelp;

        public event OnEditOKClickHandler OnEditOKClick;

        public CatalogSettingsWindow()
        {
            InitializeComponent();

            this.Title = StringResource.titleConfigureDatabase;
            // The minimize and maximize buttons are hidden once the native window source exists,
            // which happens later than this constructor.
            this.SourceInitialized += new EventHandler(CatalogSettingsWindow_SourceInitialized);
            _data = new CatalogSettingsWindowData();
            this.DataContext = _data;
        }

        public CatalogSettingsWindowData DbConfig { get { return _data; } }

        private void BrowsePrimaryDbPath(object sender, ExecutedRoutedEventArgs e)
        {
            BrowseDbPath(true);
        }

        private void BrowseSecondaryDbPath(object sender, ExecutedRoutedEventArgs e)
        {
            BrowseDbPath(false);
        }

        private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (OnHelp != null)
            {
                OnHelp(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Asks the service for visible SQL Server instances and lists them in the suggestion popup
        /// in place of the history. If the lookup throws, the error popup is shown and the list is
        /// left unchanged.
        /// </summary>
        private void BrowserSQLServerPath(object sender, ExecutedRoutedEventArgs e)
        {
            var dbConfigService = new DatabaseConfigurationService(DbConfig.DbMode);
            IEnumerable<string> serverLists;
            try
            {
                serverLists = dbConfigService.GetAvailableSqlServerInstances();
            }
            catch (Exception exp)
            {
                CatalogGrid.DatabaseConnectionErrorPopup(exp, this, AceDbType.SQLServer);
                return;
            }
            // The servers found are offered in the list under the server box, shown by their text
            // (the history's ServerPath member does not apply to them).
            List<object> suggestions = new List<object>();
            // A null result is treated as an empty list, so the popup still opens, just with no
            // entries.
            foreach (string server in serverLists ?? new List<string>())
            {
                suggestions.Add(new SuggestionItem(server, false));
            }
            // updateServerHistoryList sets both paths back to ServerPath, so the history and the
            // discovered servers can take turns in the same list.
            list_suggestion.DisplayMemberPath = string.Empty;
            list_suggestion.SelectedValuePath = string.Empty;
            list_suggestion.ItemsSource = suggestions;
            history_list_popup.IsOpen = true;
        }

        /// <summary>
        /// Opens the instance picker modally. Its owner is the native handle of the sender's
        /// presentation source, or, failing that, the nearest WPF window above the sender. On OK
        /// the chosen instance replaces ServerPath; on cancel the path is kept.
        /// </summary>
        private void GetSQLServerInstances(object sender, ExecutedRoutedEventArgs e)
        {
            BrowseSqlServerInstancesDialog dlg = new BrowseSqlServerInstancesDialog();
            HwndSource source = (HwndSource)PresentationSource.FromVisual(sender as Visual);
            if (source != null)
            {
                // Setting Owner on the helper gives the dialog a Win32 owner handle. The helper
                // object itself does not need to be kept afterwards.
                WindowInteropHelper helper = new WindowInteropHelper(dlg) { Owner = source.Handle };
            }
            else
            {
                Window parent = Util.FindVisualParent<Window>((DependencyObject)sender);
                if (parent != null)
                {
                    dlg.Owner = parent;
                }
            }
            bool? res = dlg.ShowDialog();
            if (res == true)
            {
                DbConfig.SQLServerConfig.ServerPath = dlg.InstData.SelectedServerInstance;
            }
        }

        /// <summary>
        /// Tries a quiet connection when SQL Server is selected and a connection string can be
        /// built, with error popups suppressed. Any exception that escapes forces the Disconnected
        /// state. Because TryToConnectToSqlServer toggles on CurrentStatus, calling this while
        /// already connected disconnects.
        /// </summary>
        public void UpdateConnectionStatus()
        {
            try
            {
                if (IsAbleToConnectToServer())
                {
                    TryToConnectToSqlServer(true);
                }
            }
            catch
            {
                this.SwitchConnectionStatus(SQLConnectionStatus.Disconnected);
            }
        }

        /// <summary>
        /// Returns false in Access mode or when the built connection string is blank; otherwise
        /// returns true.
        /// </summary>
        private bool IsAbleToConnectToServer()
        {
            if (DbConfig.DbMode == DbStoreMode.Access)
            {
                return false;
            }
            string connStr = GetSQLServerConnectionString();
            if (string.IsNullOrEmpty(connStr.Trim()))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// A password box can't be bound, so its text is copied into the SQL Server settings.
        /// </summary>
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // The SecureString is stored as it is. It becomes plain text only inside
            // GetSQLServerConnectionString.
            DbConfig.SQLServerConfig.AuthPassword = ((PasswordBox)sender).SecurePassword;
        }

        /// <summary>
        /// Serves both Connect and Disconnect, because TryToConnectToSqlServer switches on the
        /// current status.
        /// </summary>
        private void ConnectToSQLServer(object sender, ExecutedRoutedEventArgs e)
        {
            this.TryToConnectToSqlServer();
        }

        /// <summary>
        /// Works as a toggle. From Disconnected it moves to Connecting and tries the server. On
        /// success it loads the database names and reselects the earlier choices. A false result
        /// shows the generic error dialog. An exception sets the login or server-path flag by its
        /// type. From Connected or Connecting it simply disconnects.
        /// </summary>
        private void TryToConnectToSqlServer(bool suppressError = false)
        {
            // Clear the errors flags
            _data.IsLoginFailed = false;
            _data.IsServerPathError = false;
            // The saved names are captured before the list is emptied, so they can be matched
            // against the server's databases once connected.
            string savedCatalogDbName = DbConfig.SQLServerConfig.CatalogDbName;
            string savedFootprintDbName = DbConfig.SQLServerConfig.FootprintDbName;
            // Emptying the list first means the combo boxes show nothing stale while connecting or
            // after a failed attempt.
            DbConfig.SQLServerConfig.DbCollection = new System.Collections.ObjectModel.ObservableCollection<string>();
            if (DbConfig.SQLServerConfig.CurrentStatus == SQLConnectionStatus.Disconnected)
            {
                this.SwitchConnectionStatus(SQLConnectionStatus.Connecting);
                DatabaseConfigurationService dbConfigService = new DatabaseConfigurationService(DbConfig.DbMode);
                string connStr = GetSQLServerConnectionString();
                try
                {
                    if (dbConfigService.TryToConnect(connStr))
                    {
                        _data.IsLoginFailed = false;
                        _data.IsServerPathError = false;
                        // Records that a real connection has happened, so Window_ContentRendered
                        // no longer falls back to listing only the saved names.
                        if (DbConfig.SQLServerConfig.IsFirstConnectionPending)
                        {
                            DbConfig.SQLServerConfig.IsFirstConnectionPending = false;
                        }
                        this.SwitchConnectionStatus(SQLConnectionStatus.Connected);
                        // Windows authentication does not use the SQL login fields when the
                        // connection string is built, so they are reset here.
                        if (DbConfig.SQLServerConfig.AuthMode == SQLServerAuthMode.WindowsAuth)
                        {
                            DbConfig.ResetSqlAuthCredentials();
                        }
                        List<string> dbNameList = new List<string>();
                        if (dbConfigService.GetDatabaseNames(connStr, ref dbNameList))
                        {
                            DbConfig.SQLServerConfig.DbCollection = new System.Collections.ObjectModel.ObservableCollection<string>(dbNameList);

                            // Matching is a case-insensitive substring test that takes the first
                            // database whose name contains the saved name. For example, "cat"
                            // picks "ACE_CATALOG" if that is the first match. An empty saved name
                            // gives IndexOf 0 for every entry, so the first database is picked.
                            // With no match, the saved name stays as it is.
                            string foundCatalogDB = dbNameList.Find(s => s.IndexOf(savedCatalogDbName, StringComparison.OrdinalIgnoreCase) >= 0);
                            if (!string.IsNullOrEmpty(foundCatalogDB))
                            {
                                DbConfig.SQLServerConfig.CatalogDbName = foundCatalogDB;
                            }

                            string foundFootprintDB = dbNameList.Find(s => s.IndexOf(savedFootprintDbName, StringComparison.OrdinalIgnoreCase) >= 0);
                            if (!string.IsNullOrEmpty(foundFootprintDB))
                            {
                                DbConfig.SQLServerConfig.FootprintDbName = foundFootprintDB;
                            }
                        }
                        else
                        {
                            DbConfig.SQLServerConfig.DbCollection = new System.Collections.ObjectModel.ObservableCollection<string>();
                        }
                    }
                    else
                    {
                        // TryToConnect returned false without throwing. This dialog is shown even
                        // when suppressError is true, because only the catch block checks that
                        // flag.
                        TaskDialogHost.Popup(CatalogGrid.GetIntPtrHandleFromWindow(this), string.Empty, TaskDialogHost.TaskDialogType.DatabaseConnectionError);
                        this.SwitchConnectionStatus(SQLConnectionStatus.Disconnected);
                    }
                }
                catch (Exception exp)
                {
                    if (!suppressError)
                    {
                        CatalogGrid.DatabaseConnectionErrorPopup(exp, this, AceDbType.SQLServer);
                    }
                    // The login-failed flag is raised only in SQL Server authentication mode,
                    // where the user typed the credentials that were rejected.
                    if (exp is AceDbSqlAuthenticationException && DbConfig.SQLServerConfig.AuthMode == SQLServerAuthMode.SqlServerAuth)
                    {
                        // Set the login failed flag
                        _data.IsLoginFailed = true;
                    }
                    if (exp is AceDbSqlConnectionException)
                    {
                        // Set the server path error flag
                        _data.IsServerPathError = true;
                    }
                    this.SwitchConnectionStatus(SQLConnectionStatus.Disconnected);
                }
            }
            else
            {
                // Reached from Connected or Connecting, which is what turns the Connect button
                // into a Disconnect action.
                this.SwitchConnectionStatus(SQLConnectionStatus.Disconnected);
            }
        }

        /// <summary>
        /// Uses the server path as the data source. It adds integrated security for Windows
        /// authentication, or the user name plus the SecureString password converted to text for
        /// SQL authentication. It then adds the configured connect timeout.
        /// </summary>
        private string GetSQLServerConnectionString()
        {
            SqlConnectionStringBuilder sqlBuilder = new SqlConnectionStringBuilder();
            sqlBuilder.DataSource = DbConfig.SQLServerConfig.ServerPath;
            // Optional means the client does not demand an encrypted channel, so servers without a
            // configured certificate can still be reached.
            sqlBuilder.Encrypt = Microsoft.Data.SqlClient.SqlConnectionEncryptOption.Optional;
            if (DbConfig.SQLServerConfig.AuthMode == SQLServerAuthMode.WindowsAuth)
            {
                sqlBuilder.IntegratedSecurity = true;
            }
            else
            {
                sqlBuilder.IntegratedSecurity = false;
                sqlBuilder.UserID = DbConfig.SQLServerConfig.AuthUsername;
                sqlBuilder.Password = Util.SecureStringToString(DbConfig.SQLServerConfig.AuthPassword);
            }
            sqlBuilder.ConnectTimeout = DbConfig.SQLServerConfig.Timeout;
            return sqlBuilder.ConnectionString;
        }

        /// <summary>
        /// Before any connection, both combo boxes list only the two saved names, so the dialog can
        /// show the last choices without querying the server.
        /// </summary>
        private void ShowLastConnectedSQLDatabases()
        {
            List<string> savedDBList = new List<string>() { DbConfig.SQLServerConfig.CatalogDbName, DbConfig.SQLServerConfig.FootprintDbName };
            DbConfig.SQLServerConfig.DbCollection = new System.Collections.ObjectModel.ObservableCollection<string>(savedDBList);
            // The names are assigned again after the new collection is in place, so the bound
            // combo boxes can select them from it.
            DbConfig.SQLServerConfig.CatalogDbName = savedDBList[0];
            DbConfig.SQLServerConfig.FootprintDbName = savedDBList[1];
        }

        /// <summary>
        /// Opens a file dialog limited to .mdb files. It starts in the folder of the current path
        /// if that file exists, otherwise in Documents. On OK it writes either the primary or the
        /// secondary path; on cancel nothing changes.
        /// </summary>
        private void BrowseDbPath(bool bPrimary)
        {
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.FileName = bPrimary ? DbConfig.AccessConfig.PrimaryDbPath : DbConfig.AccessConfig.SecondaryDbPath;
            dlg.DefaultExt = ".mdb";
            dlg.Filter = "Microsoft Access Databases|*.mdb";
            String dirName = null;
            // File.Exists is false for an empty or missing path, so such paths fall through to the
            // Documents folder.
            if (File.Exists(dlg.FileName))
            {
                dirName = Path.GetDirectoryName(dlg.FileName);
            }
            if (String.IsNullOrEmpty(dirName))
            {
                dirName = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            }
            dlg.InitialDirectory = dirName;
            bool? bValid = dlg.ShowDialog();
            if (bValid == true)
            {
                if (bPrimary)
                {
                    DbConfig.AccessConfig.PrimaryDbPath = dlg.FileName;
                }
                else
                {
                    DbConfig.AccessConfig.SecondaryDbPath = dlg.FileName;
                }
            }
        }

        /// <summary>
        /// The single place that updates CurrentStatus, IsConnecting and which parts of the window
        /// are enabled. Connected locks the settings section and unlocks the database section;
        /// Disconnected does the reverse. Connecting disables the database section but leaves the
        /// settings section and the button caption as they were.
        /// </summary>
        private void SwitchConnectionStatus(SQLConnectionStatus status)
        {
            DbConfig.SQLServerConfig.CurrentStatus = status;
            DbConfig.SQLServerConfig.IsConnecting = (status == SQLConnectionStatus.Connecting);
            switch (status)
            {
                case SQLConnectionStatus.Disconnected:
                    sectionConfigureSettings.IsEnabled = true;
                    txtConnectionStatus.Text = StringResource.txtStatusDisconnected;
                    btnConnect.Content = StringResource.txtBtnConnect;
                    // Disconnecting always empties the database list. Any caller that wants names
                    // shown afterwards must fill the list after this call.
                    DbConfig.SQLServerConfig.DbCollection = new System.Collections.ObjectModel.ObservableCollection<string>();
                    sectionDatabases.IsEnabled = false;
                    if (!DbConfig.SQLServerConfig.IsAuthRemembered)
                    {
                        // Reset the SQL Authentication if the checkbox "Remember my credentials" is not checked 
                        DbConfig.ResetSqlAuthCredentials();
                    }
                    break;
                case SQLConnectionStatus.Connecting:
                    txtConnectionStatus.Text = StringResource.txtStatusConnecting;
                    sectionDatabases.IsEnabled = false;
                    break;
                case SQLConnectionStatus.Connected:
                    sectionDatabases.IsEnabled = true;
                    txtConnectionStatus.Text = StringResource.txtStatusConnected;
                    btnConnect.Content = StringResource.txtBtnDisconnect;
                    sectionConfigureSettings.IsEnabled = false;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Does nothing without a subscriber. In Access mode, Inventor mode sends PrimaryDbPath and
        /// an empty footprint path; otherwise it sends the catalog and footprint paths. In SQL
        /// Server mode it sends connection strings, again with an empty footprint in Inventor mode.
        /// The invalid flags are cleared first and then set from the subscriber's answer.
        /// </summary>
        private void OK_Button_Click(Object sender, RoutedEventArgs e)
        {
            if (OnEditOKClick != null)
            {
                bool rtn = false;
                _data.IsCatalogDbInvalid = false;
                _data.IsFootprintDbInvalid = false;
                string dbPath = string.Empty;
                string dbFpPath = string.Empty;
                if (DbConfig.DbMode == DbStoreMode.Access)
                {
                    dbPath = DbConfig.IsInventorMode ? DbConfig.AccessConfig.PrimaryDbPath : DbConfig.AccessConfig.AceCatalogDbPath;
                    dbFpPath = DbConfig.IsInventorMode ? String.Empty : DbConfig.AccessConfig.AceFootprintDbPath;
                }
                else
                {
                    dbPath = DbConfig.SQLServerConfig.CatalogConnectionString;
                    dbFpPath = DbConfig.IsInventorMode ? String.Empty : DbConfig.SQLServerConfig.FootprintConnectionString;
                }
                // The wait cursor spans the subscriber call and is cleared after the invalid flags
                // are updated.
                Mouse.OverrideCursor = Cursors.Wait;
                DbInvalidationType dbInvalidType;
                OnEditOKClick(this,
                    DbConfig.DbMode,
                    dbPath,
                    dbFpPath,
                    ref rtn, out dbInvalidType);
                UpdateDbInvalidStatus(dbInvalidType);
                Mouse.OverrideCursor = null;

                if (rtn == true)
                {
                    // Setting DialogResult on a window opened with ShowDialog closes it and
                    // returns this value to the caller.
                    DialogResult = rtn;
                    if (DbConfig.DbMode == DbStoreMode.Access)
                    {
                        // In Access mode the status is put back to Disconnected before closing.
                        // That also resets the SQL credentials unless they are remembered.
                        SwitchConnectionStatus(SQLConnectionStatus.Disconnected);
                    }
                }
            }
        }

        /// <summary>
        /// Maps the subscriber's verdict onto two flags, at most one of which is true.
        /// CatalogDbInvalid sets only the catalog flag; any value other than the two named ones
        /// clears both.
        /// </summary>
        private void UpdateDbInvalidStatus(DbInvalidationType dbInvalidType)
        {
            switch (dbInvalidType)
            {
                case DbInvalidationType.CatalogDbInvalid:
                    _data.IsCatalogDbInvalid = true;
                    _data.IsFootprintDbInvalid = false;
                    break;
                case DbInvalidationType.FootprintDbInvalid:
                    _data.IsFootprintDbInvalid = true;
                    _data.IsCatalogDbInvalid = false;
                    break;
                default:
                    _data.IsCatalogDbInvalid = false;
                    _data.IsFootprintDbInvalid = false;
                    break;
            }
        }

        private void CatalogSettingsWindow_SourceInitialized(object sender, EventArgs e)
        {
            this.HideMinimizeAndMaximizeButtons();
        }

        /// <summary>
        /// Sets the starting status. A pending first connection gives Disconnected with the saved
        /// names listed, and Access mode gives Disconnected. Any other case is marked Connected
        /// without contacting the server.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (DbConfig.SQLServerConfig.IsFirstConnectionPending)
            {
                this.SwitchConnectionStatus(SQLConnectionStatus.Disconnected);
                // This must follow SwitchConnectionStatus, because Disconnected empties the
                // database list that this call fills.
                this.ShowLastConnectedSQLDatabases();
            }
            else if (DbConfig.DbMode == DbStoreMode.Access)
            {
                this.SwitchConnectionStatus(SQLConnectionStatus.Disconnected);
            }
            else
            {
                this.SwitchConnectionStatus(SQLConnectionStatus.Connected);
            }

            if (mIsFirstRendered)
            {
                mIsFirstRendered = false;
                // This is the height taken by the window frame, the window height minus the grid
                // height. For example, 600 minus 560 gives 40.
                mWindowEdgeSize = this.ActualHeight - ContentGrid.ActualHeight;
            }
        }

        /// <summary>
        /// Pins MinHeight and MaxHeight to the content height plus the frame, so the window follows
        /// its content and cannot be resized vertically. For example, the grid growing to 620 with
        /// a 40 frame gives 660.
        /// </summary>
        private void Window_LayoutUpdated(object sender, EventArgs e)
        {
            if (mIsFirstRendered == false)
            {
                double panelCurrentHeight = ContentGrid.ActualHeight;

                double newActualSize = panelCurrentHeight + mWindowEdgeSize;
                this.MinHeight = newActualSize;
                this.MaxHeight = newActualSize;
            }
        }

        private double mWindowEdgeSize;

        #region Catalog Source SQL Server Instance
        
        /// <summary>
        /// The text the history filter matches. An empty string lets every recent server through.
        /// </summary>
        private string serverString;

        #endregion

        #region Database Configuration

        /// <summary>
        /// Selections with index -1, as when the list is emptied on disconnect, are ignored, so the
        /// saved name is not overwritten.
        /// </summary>
        private void comboCatDb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if ((comboBox.Items.Count > 0) && (comboBox.SelectedIndex > -1))
            {
                DbConfig.SQLServerConfig.CatalogDbName = comboBox.SelectedItem.ToString();
            }
        }


        private void comboFootDb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if ((comboBox.Items.Count > 0) && (comboBox.SelectedIndex > -1))
            {
                DbConfig.SQLServerConfig.FootprintDbName = comboBox.SelectedItem.ToString();
            }
        }


        #endregion

        /// <summary>
        /// The default collection view over RecentServers. It is refreshed whenever the filter text
        /// changes.
        /// </summary>
        private System.ComponentModel.ICollectionView historyView;

        /// <summary>
        /// Shows the whole history, because the filter is emptied, and moves focus to the first
        /// entry when there is one.
        /// </summary>
        private void ListHistory(object sender, RoutedEventArgs args)
        {
            serverString = "";
            updateServerHistoryList();
            historyView.Refresh();
            history_list_popup.IsOpen = true;
            if (_data.RecentServers.Count > 0)
            {
                setFocusToHistoryList(0);
            }
            
        }

        /// <summary>
        /// Server suggestions always pass the filter. History entries pass when their ServerPath
        /// contains the typed text, ignoring case. For example, "sql" matches "HOST\SQLEXPRESS".
        /// </summary>
        private bool historyFilter(object item)
        {
            string data;
            if (item is SuggestionItem)
            {
                return true;
            }
            else
            {
                data = (item as RecentServer).ServerPath;
            }

            return data.ToUpperInvariant().Contains(serverString.ToUpperInvariant());
        }

        /// <summary>
        /// Rebinds the list to the filtered history and restores ServerPath as both paths, which
        /// replaces any discovered servers shown by BrowserSQLServerPath.
        /// </summary>
        private void updateServerHistoryList()
        {
            historyView = System.Windows.Data.CollectionViewSource.GetDefaultView(_data.RecentServers);
            if (historyView == null)
            {

                return;

            }
            historyView.Filter = historyFilter;
            list_suggestion.ItemsSource = historyView;
            list_suggestion.DisplayMemberPath = "ServerPath";
            list_suggestion.SelectedValuePath = "ServerPath";

        }

        /// <summary>
        /// Out-of-range indexes are ignored. If the item's container has not been generated yet,
        /// the selection still moves but focus stays where it is.
        /// </summary>
        private void setFocusToHistoryList(int index)
        {
            if (index < 0 || index >= list_suggestion.Items.Count)
            {
                return;
            }

            list_suggestion.SelectedIndex = index;

            list_suggestion.ScrollIntoView(list_suggestion.Items[index]);
            ItemContainerGenerator generator = list_suggestion.ItemContainerGenerator;
            ListBoxItem lbi =
              (ListBoxItem)generator.ContainerFromIndex(index);
            if (lbi != null)
            {
                lbi.Focus();
            }
        }

        /// <summary>
        /// Down opens the filtered list, selects the first entry and copies it into the box. Enter
        /// and Escape close the popup and keep the text. Any other key re-filters by the current
        /// text, clears the selection and opens the popup.
        /// </summary>
        private void textBox_Server_KeyUp(object sender, System.Windows.Input.KeyEventArgs args)
        {
            if (args.Key == Key.Down)
            {
                serverString = textBox_Server.Text;
                updateServerHistoryList();
                history_list_popup.IsOpen = true;
                historyView.Refresh();
                if (list_suggestion.Items.Count > 0)
                {
                    setFocusToHistoryList(0);
                    textBox_Server.Text = list_suggestion.SelectedItem.ToString();
                }
                
            }
            else if (args.Key == Key.Enter)
            {
                history_list_popup.IsOpen = false;
            }
            else if (args.Key == Key.Escape)
            {
                history_list_popup.IsOpen = false;
            }
            else
            {
                serverString = textBox_Server.Text;
                 updateServerHistoryList();
                 list_suggestion.SelectedItem = null;
                 history_list_popup.IsOpen = true;
                 historyView.Refresh();

            }
        }

        /// <summary>
        /// Finds the list item under the pointer and copies its text into the server box. It then
        /// closes the popup and returns focus to the box.
        /// </summary>
        private void list_suggestion_mousedown(object sender, MouseButtonEventArgs args)
        {
            ListBoxItem item = ItemsControl.ContainerFromElement(list_suggestion, args.OriginalSource as DependencyObject) as System.Windows.Controls.ListBoxItem;

            if (item != null)
            {
                SuggestionItem suggestionItem = item.Content as SuggestionItem;

                if (suggestionItem != null)
                {

                    textBox_Server.Text = suggestionItem.ToString();
                }
                else
                {
                    textBox_Server.Text = item.Content.ToString();
                }

                history_list_popup.IsOpen = false;

                Keyboard.Focus(textBox_Server);

                // A zero-length selection at the end of the text places the caret after the last
                // character.
                textBox_Server.Select(textBox_Server.Text.Length, 0);

            }
        }

        /// <summary>
        /// Enter accepts the selected entry and Escape closes the popup. Up and Down are left to
        /// the list for navigation. Any other key sends focus back to the server box so typing
        /// continues there.
        /// </summary>
        private void list_suggestion_PreviewKeydown(object sender, System.Windows.Input.KeyEventArgs args)
        {
            if (args.Key == Key.Enter)
            {
                if (list_suggestion.SelectedItem != null)
                {
                    textBox_Server.Text = list_suggestion.SelectedItem.ToString();
                }
              
                history_list_popup.IsOpen = false;

                Keyboard.Focus(textBox_Server);

                textBox_Server.Select(textBox_Server.Text.Length, 0);
                return;
            }
            else if (args.Key == Key.Escape)
            {
                history_list_popup.IsOpen = false;
                return;
            }
            else if(args.Key != Key.Up && args.Key != Key.Down)
            {
                Keyboard.Focus(textBox_Server);
                textBox_Server.Select(textBox_Server.Text.Length, 0);
            }

        }

        /// <summary>
        /// After arrow-key navigation, the server box mirrors the newly selected entry.
        /// </summary>
        private void list_suggestion_KeyUp(object sender, System.Windows.Input.KeyEventArgs args)
        {

            if (args.Key == Key.Down || args.Key == Key.Up)
            {
                textBox_Server.Text = list_suggestion.SelectedItem.ToString();

            }
        }

        /// <summary>
        /// Hovering scrolls to the item under the pointer and focuses it, so keyboard focus follows
        /// the mouse through the list.
        /// </summary>
        private void list_suggestion_mousemove(object sender, MouseEventArgs args)
        {
            ListBoxItem item = ItemsControl.ContainerFromElement(list_suggestion, args.OriginalSource as DependencyObject) as System.Windows.Controls.ListBoxItem;

            if (item != null)
            {
                list_suggestion.ScrollIntoView(item);
                item.Focus();
            }
        }
    }
}
