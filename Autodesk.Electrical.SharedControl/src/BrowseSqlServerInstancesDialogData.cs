/*
 * Holds the bindable state of the SQL Server instance picker: the instance list, the chosen
 * instance and a fetching flag. FetchServerInstances asks the catalog store's configuration
 * service for instances asynchronously, shows a wait cursor through IsFetching while it waits, and
 * then replaces the list with the result. Any exception clears the flag and shows the database
 * connection error popup.
 */
using System;
using System.Collections.ObjectModel;
using Autodesk.Electrical.Database;

namespace Autodesk.Electrical.SharedControl
{
    public class BrowseSqlServerInstancesDialogData : ObservableObjectBase
    {
        private ObservableCollection<string> _serverInstances = new ObservableCollection<string>();
        private string _selectedServerInstance = string.Empty;
        private bool _isFetching = false;

        public BrowseSqlServerInstancesDialogData()
        {
        }

        public ObservableCollection<string> ServerInstances
        {
            get { return _serverInstances; }
            set
            {
                // A null assignment is ignored, so the list is never null.
                if (value != null)
                {
                    _serverInstances = value;
                    Notify("ServerInstances");
                }
            }
        }

        public string SelectedServerInstance
        {
            get { return _selectedServerInstance; }
            set
            {
                _selectedServerInstance = value;
                Notify("SelectedServerInstance");
            }
        }

        public bool IsFetching
        {
            get { return _isFetching; }
            set
            {
                _isFetching = value;
                // Setting the flag also switches the global WPF wait cursor, so every exit path of
                // a fetch has to clear it.
                System.Windows.Input.Mouse.OverrideCursor = _isFetching ? System.Windows.Input.Cursors.Wait : null;
                Notify("IsFetching");
            }
        }

        /// <summary>
        /// Being async void, it cannot be awaited by callers, so its exceptions are handled inside.
        /// A null task or a null list leaves the current list unchanged.
        /// </summary>
        public async void FetchServerInstances()
        {
            try //The async method should provide robust error handling, though.
            {
                var result = new DatabaseConfigurationService(DbStoreMode.CatalogStore).GetAvailableSqlServerInstancesAsync();
                if (result != null)
                {
                    IsFetching = true;
                    var list = await result;
                    IsFetching = false;

                    if (list != null)
                    {
                        ServerInstances = new ObservableCollection<string>(list);
                    }
                }
            }
            catch (Exception ex)
            {
                // Reset here so that a failed lookup does not leave the wait cursor showing.
                IsFetching = false;
                CatalogGrid.DatabaseConnectionErrorPopup(ex, null, AceDbType.Catalog);
            }
        }
    }
}
