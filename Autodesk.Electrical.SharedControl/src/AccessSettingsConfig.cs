/*
 * Holds the Access database paths for the catalog settings view and raises change notifications
 * through the inherited Notify method. Each ACE path drives its own read-only availability flag.
 * Assigning a different value recomputes that flag from whether the trimmed path is empty, then
 * notifies for the path. The primary and secondary paths turn null into an empty string and notify
 * on every assignment. The primary path also raises PrimaryDbPathChanged first, so an owner can
 * react to it.
 */
using System;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Access (.mdb) database configuration.
    /// Groups both primary (catalog) and secondary (footprint) Access DB paths.
    /// </summary>
    public class AccessSettingsConfig : ObservableObjectBase
    {
        private string _primaryDbPath;
        private string _secondaryDbPath;

        /// <summary>
        /// Both ACE paths start empty, which matches the availability flags starting false.
        /// </summary>
        private string _aceCatDbPath = string.Empty;
        private string _aceFpDbPath = string.Empty;
        private bool _isAceCatDbAvailable;
        private bool _isAceFpDbAvailable;

        public string AceCatalogDbPath
        {
            get { return _aceCatDbPath; }
            set
            {
                // Assigning the current value again raises no notification and leaves the flag
                // untouched.
                if (value != _aceCatDbPath)
                {
                    _aceCatDbPath = value;
                    // Because of the Trim, a whitespace-only path such as "  " counts as
                    // unavailable, the same as an empty one.
                    if (string.IsNullOrEmpty(_aceCatDbPath.Trim()))
                    {
                        IsAceCatDbAvailable = false;
                    }
                    else
                    {
                        IsAceCatDbAvailable = true;
                    }

                    Notify(nameof(AceCatalogDbPath));
                }
            }
        }

        public bool IsAceCatDbAvailable
        {
            get { return _isAceCatDbAvailable; }
            // Only the path setter changes this flag, and it notifies on every assignment, even
            // when the value stays the same.
            private set
            {
                _isAceCatDbAvailable = value;
                Notify(nameof(IsAceCatDbAvailable));
            }
        }

        public string AceFootprintDbPath
        {
            get { return _aceFpDbPath; }
            set
            {
                if (value != _aceFpDbPath)
                {
                    _aceFpDbPath = value;
                    if (string.IsNullOrEmpty(_aceFpDbPath.Trim()))
                    {
                        IsAceFpDbAvailable = false;
                    }
                    else
                    {
                        IsAceFpDbAvailable = true;
                    }

                    Notify(nameof(AceFootprintDbPath));
                }
            }
        }

        public bool IsAceFpDbAvailable
        {
            get { return _isAceFpDbAvailable; }
            private set
            {
                _isAceFpDbAvailable = value;
                Notify(nameof(IsAceFpDbAvailable));
            }
        }

        /// <summary>
        /// This event is raised before the PrimaryDbPath property notification, on every
        /// assignment.
        /// </summary>
        public event EventHandler PrimaryDbPathChanged;
        protected void OnPrimaryDbPathChanged(EventArgs e)
        {
            PrimaryDbPathChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Path to the primary (catalog) .mdb database.
        /// </summary>
        public string PrimaryDbPath
        {
            get { return _primaryDbPath; }
            set
            {
                // Null becomes an empty string here, so the getter can return null only before the
                // first assignment.
                _primaryDbPath = value ?? string.Empty;
                OnPrimaryDbPathChanged(EventArgs.Empty);
                Notify(nameof(PrimaryDbPath));
            }
        }

        /// <summary>
        /// Path to the secondary (footprint) .mdb database.
        /// </summary>
        public string SecondaryDbPath
        {
            get { return _secondaryDbPath; }
            set
            {
                // Unlike PrimaryDbPath, this setter raises no separate event, so a change here
                // does not cause an owner to re-check anything.
                _secondaryDbPath = value ?? string.Empty;
                Notify(nameof(SecondaryDbPath));
            }
        }
    }
}
