/*
 * Backs the Catalog Settings window. It owns one Access section and one SQL Server section and
 * works out whether the OK action is allowed. The constructor creates both sections, passing
 * itself to the SQL Server one. It then subscribes to the Access primary-path change and to the
 * SQL Server database-name and status changes, so that each of them re-announces IsOKEnabled.
 * IsOKEnabled is computed on every read, so every input it depends on has to trigger a
 * notification for it. Dispose removes those subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using Autodesk.Electrical.Database;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Data model for the Catalog Settings window.
    /// Aggregates Access and SQL Server config sections.
    /// </summary>
    public class CatalogSettingsWindowData : ObservableObjectBase, IDisposable
    {
        private bool _isInventorMode;
        private DbStoreMode _dbMode;
        private AccessSettingsConfig _accessConfig;
        private SQLServerSettingsConfig _sqlServerConfig;
        /// <summary>
        /// These four error flags are separate values for the view and play no part in IsOKEnabled.
        /// </summary>
        private bool _mIsServerPathError;
        private bool _mIsLoginFailed;
        private bool _mIsCatalogDbInvalid;
        private bool _mIsFootprintDbInvalid;

        public CatalogSettingsWindowData()
        {
            _accessConfig = new AccessSettingsConfig();
            _sqlServerConfig = new SQLServerSettingsConfig(this);

            // This must run after both sections are created, because it subscribes to their
            // events.
            RegisterHandlers();
        }

        /// <summary>
        /// Registers event handlers for ACE catalog Access and SQL Server database paths changes.
        /// </summary>
        private void RegisterHandlers()
        {
            _accessConfig.PrimaryDbPathChanged += NotifyIsOKEnabled;
            _sqlServerConfig.DbNameChanged += NotifyIsOKEnabled;
            _sqlServerConfig.CurrentStatusChanged += NotifyIsOKEnabled;
        }

        /// <summary>
        /// This is public so a caller can detach the handlers without disposing.
        /// </summary>
        public void DeRegisterHandlers()
        {
            _accessConfig.PrimaryDbPathChanged -= NotifyIsOKEnabled;
            _sqlServerConfig.DbNameChanged -= NotifyIsOKEnabled;
            _sqlServerConfig.CurrentStatusChanged -= NotifyIsOKEnabled;
        }

        /// <summary>
        /// This handler only raises the notification; the view then reads the IsOKEnabled getter
        /// again to get the new value.
        /// </summary>
        private void NotifyIsOKEnabled(object sender, EventArgs e)
        {
            Notify(nameof(IsOKEnabled));
        }

        /// <summary>
        /// The constructor does not set this collection, so it is null until assigned, and
        /// replacing it raises no notification.
        /// </summary>
        public ObservableCollection<RecentServer> RecentServers { get; set; }

        /// <summary>
        /// Unlike the error flags, this setter notifies on every assignment, and it raises
        /// IsOKEnabled as well.
        /// </summary>
        public bool IsInventorMode
        {
            get { return _isInventorMode; }
            set
            {
                _isInventorMode = value;
                Notify(nameof(IsInventorMode));
                Notify(nameof(IsOKEnabled));
            }
        }

        public DbStoreMode DbMode
        {
            get { return _dbMode; }
            // Notifies on every assignment, as IsInventorMode does, because the mode picks which
            // branch of IsOKEnabled applies.
            set
            {
                _dbMode = value;
                Notify(nameof(DbMode));
                Notify(nameof(IsOKEnabled));
            }
        }

        public AccessSettingsConfig AccessConfig => _accessConfig;
        public SQLServerSettingsConfig SQLServerConfig => _sqlServerConfig;

        /// <summary>
        /// The result is derived on each read and never stored.
        /// </summary>
        public bool IsOKEnabled
        {
            get
            {
                // In Access mode outside Inventor mode the result is always true, whatever the
                // paths are. In Inventor mode it needs a non-empty PrimaryDbPath, and null before
                // the first assignment also fails.
                if (DbMode == DbStoreMode.Access)
                {
                    if (this.IsInventorMode)
                    {

                        if (string.IsNullOrEmpty(this.AccessConfig.PrimaryDbPath))
                            return false;
                        return true;

                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    // Example: with status Connected, CatalogDbName "Cat" and FootprintDbName "",
                    // this gives true in Inventor mode and false otherwise. Any status other than
                    // Connected gives false.
                    if (IsInventorMode)
                    {
                        if (SQLServerConfig.CurrentStatus == SQLConnectionStatus.Connected &&
                                    !string.IsNullOrEmpty(SQLServerConfig.CatalogDbName))
                            return true;
                    }
                    else
                    {
                        if (SQLServerConfig.CurrentStatus == SQLConnectionStatus.Connected &&
                                    !string.IsNullOrEmpty(SQLServerConfig.CatalogDbName) &&
                                    !string.IsNullOrEmpty(SQLServerConfig.FootprintDbName))
                            return true;
                    }
                    return false;
                }
            }
        }

        public bool IsServerPathError
        {
            get => _mIsServerPathError;
            // These flags notify only when the value actually changes.
            set
            {
                if (_mIsServerPathError != value)
                {
                    _mIsServerPathError = value;
                    Notify(nameof(IsServerPathError));
                }
            }
        }

        public bool IsLoginFailed
        {
            get => _mIsLoginFailed;
            set
            {
                if (_mIsLoginFailed != value)
                {
                    _mIsLoginFailed = value;
                    Notify(nameof(IsLoginFailed));
                }
            }
        }

        public bool IsCatalogDbInvalid
        {
            get => _mIsCatalogDbInvalid;
            set
            {
                if (_mIsCatalogDbInvalid != value)
                {
                    _mIsCatalogDbInvalid = value;
                    Notify(nameof(IsCatalogDbInvalid));
                }
            }
        }

        public bool IsFootprintDbInvalid
        {
            get => _mIsFootprintDbInvalid;
            set
            {
                if (_mIsFootprintDbInvalid != value)
                {
                    _mIsFootprintDbInvalid = value;
                    Notify(nameof(IsFootprintDbInvalid));
                }
            }
        }

        /// <summary>
        /// Resets SQL Server auth credentials.
        /// </summary>
        public void ResetSqlAuthCredentials()
        {
            // Delegates to the SQL Server section, which owns the credentials.
            SQLServerConfig.ResetCredentials();
        }

        public void Dispose()
        {
            // Only detaches the handlers; both config sections stay usable afterwards.
            DeRegisterHandlers();
        }
    }
}
