/*
 * SQL Server settings are held as bindable properties, and connection strings for the catalog and
 * footprint databases are built from them on every read. When an owner window is attached, editing
 * the server or login clears its error flags. Database-name and status changes also raise plain
 * events besides PropertyChanged. An empty or whitespace server path yields empty connection
 * strings.
 */
using System;
using System.Collections.ObjectModel;
using System.Security;
using Microsoft.Data.SqlClient;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// SQL Server database configuration: server, authentication, the catalog and footprint
    /// database names and the state of the connection made from the settings window.
    /// </summary>
    public class SQLServerSettingsConfig : ObservableObjectBase
    {
        /// <summary>
        /// Null for a saved configuration; every setter checks it before touching the window's
        /// flags.
        /// </summary>
        private readonly CatalogSettingsWindowData _owner;
        private string _serverPath = string.Empty;
        private SQLServerAuthMode _authMode = SQLServerAuthMode.WindowsAuth;
        private string _authUsername = string.Empty;
        /// <summary>
        /// Starts as an empty SecureString rather than null, so building a SQL-login string works
        /// before any password is entered.
        /// </summary>
        private SecureString _authPassword = new SecureString();
        private bool _isAuthRemembered;
        private string _catalogDbName = string.Empty;
        private string _footprintDbName = string.Empty;
        private ObservableCollection<string> _dbCollection = new ObservableCollection<string>();
        private bool _isFirstConnectionPending = true;
        /// <summary>
        /// Seconds; a negative value leaves the builder's own connect timeout in place.
        /// </summary>
        private int _timeout = 30;
        private SQLConnectionStatus _currentStatus = SQLConnectionStatus.Disconnected;
        private bool _isConnecting;

        /// <summary>
        /// owner is the settings window data whose error flags an edit of the server or the login
        /// clears; it is null for the saved configuration.
        /// </summary>
        public SQLServerSettingsConfig(CatalogSettingsWindowData owner)
        {
            _owner = owner;
        }

        public event EventHandler DbNameChanged;
        public event EventHandler CurrentStatusChanged;

        public string ServerPath
        {
            get { return _serverPath; }
            set
            {
                _serverPath = value;
                // A new server path means an earlier path error no longer applies.
                if (_owner != null) _owner.IsServerPathError = false;
                Notify(nameof(ServerPath));
            }
        }

        public SQLServerAuthMode AuthMode
        {
            get { return _authMode; }
            // Changing the mode does not clear IsLoginFailed, unlike editing the username or
            // password.
            set { _authMode = value; Notify(nameof(AuthMode)); }
        }

        public string AuthUsername
        {
            get { return _authUsername; }
            set
            {
                _authUsername = value;
                // Editing either credential clears the login-failed flag so the window stops
                // showing the old failure.
                if (_owner != null) _owner.IsLoginFailed = false;
                Notify(nameof(AuthUsername));
            }
        }

        public SecureString AuthPassword
        {
            get { return _authPassword; }
            set
            {
                _authPassword = value;
                if (_owner != null) _owner.IsLoginFailed = false;
                Notify(nameof(AuthPassword));
            }
        }

        public bool IsAuthRemembered
        {
            get { return _isAuthRemembered; }
            set { _isAuthRemembered = value; Notify(nameof(IsAuthRemembered)); }
        }

        public string CatalogDbName
        {
            get { return _catalogDbName; }
            set
            {
                _catalogDbName = value;
                Notify(nameof(CatalogDbName));
                // Both setters raise DbNameChanged after PropertyChanged and raise it even when
                // the name is unchanged, because there is no equality check.
                DbNameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string FootprintDbName
        {
            get { return _footprintDbName; }
            set
            {
                _footprintDbName = value;
                Notify(nameof(FootprintDbName));
                DbNameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public ObservableCollection<string> DbCollection
        {
            get { return _dbCollection; }
            set { _dbCollection = value; Notify(nameof(DbCollection)); }
        }

        public bool IsFirstConnectionPending
        {
            get { return _isFirstConnectionPending; }
            set { _isFirstConnectionPending = value; Notify(nameof(IsFirstConnectionPending)); }
        }

        /// <summary>
        /// Seconds; used as the connect timeout of the connection strings and as the command
        /// timeout of the store.
        /// </summary>
        public int Timeout
        {
            get { return _timeout; }
            set { _timeout = value; Notify(nameof(Timeout)); }
        }

        public SQLConnectionStatus CurrentStatus
        {
            get { return _currentStatus; }
            set
            {
                _currentStatus = value;
                Notify(nameof(CurrentStatus));
                // CurrentStatusChanged likewise fires on every assignment, including one that
                // repeats the same status.
                CurrentStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool IsConnecting
        {
            get { return _isConnecting; }
            set { _isConnecting = value; Notify(nameof(IsConnecting)); }
        }

        /// <summary>
        /// Built fresh on each read from the current fields, so it always reflects the latest edits
        /// without any notification.
        /// </summary>
        public string CatalogConnectionString { get { return GetConnectionString(_catalogDbName); } }

        public string FootprintConnectionString { get { return GetConnectionString(_footprintDbName); } }

        /// <summary>
        /// Goes through the setters, so both credentials raise PropertyChanged and the owner's
        /// login-failed flag is cleared.
        /// </summary>
        public void ResetCredentials()
        {
            AuthUsername = string.Empty;
            AuthPassword = new SecureString();
        }

        /// <summary>
        /// Empty while no server is set, which the hosts read as "not configured".
        /// </summary>
        private string GetConnectionString(string database)
        {
            // A server path of "   " counts as unset and gives an empty string.
            if (string.IsNullOrWhiteSpace(_serverPath))
            {
                return string.Empty;
            }
            var builder = new SqlConnectionStringBuilder();
            builder.DataSource = _serverPath;
            // With no database name, Initial Catalog is left out and the login's default database
            // applies.
            if (!string.IsNullOrEmpty(database))
            {
                builder.InitialCatalog = database;
            }
            builder.Encrypt = SqlConnectionEncryptOption.Optional;
            // Windows authentication adds Integrated Security=True and leaves out User ID and
            // Password; SQL authentication adds both instead.
            builder.IntegratedSecurity = _authMode == SQLServerAuthMode.WindowsAuth;
            if (!builder.IntegratedSecurity)
            {
                // A null username becomes "" so the builder receives a string.
                builder.UserID = _authUsername ?? string.Empty;
                builder.Password = Util.SecureStringToString(_authPassword);
            }
            // A timeout of 0 is passed through as given; for example, 30 becomes Connect
            // Timeout=30.
            if (_timeout >= 0)
            {
                builder.ConnectTimeout = _timeout;
            }
            return builder.ConnectionString;
        }
    }
}
