using Autodesk.Mechatronics.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Threading;

namespace Autodesk.Mechatronics.CommonCtrls
{
    /// <summary>
    /// View model behind the browser tree and its detail and wire grids. Each constructed instance
    /// replaces the static one that GetInstance returns.
    /// </summary>
    internal class BrowserViewModel : BindableBase
    {
        #region Variables and Properties
        private string _textSearched = null;
        private string _searchText = null;
        private string _syncStoreUpdatedTime = null;
        private string _lastLocalRefreshTime = null;
        private BrowserStatus _curStatus = BrowserStatus.Online;
        private bool _isSearchResultEmpty = false;
        private bool _isRefreshing = false;
        private bool _isAssigning = false;
        private ComponentItem _itemAssignFrom = null;
        private bool _isInteractiveCommandRunning = false;
        private bool _isNewLink = false;
        private bool _suppressCompSelectEvent = false;
        private BrowserTreeRootItemData _rootItem = new BrowserTreeRootItemData();
        private BrowserTreeItemData _selectedTreeItemData = null;
        private BrowserSettings _browserSettings = new BrowserSettings();
        private ObservableCollectionEx<WireConnection> _curWireConnections = null;
        private ObservableCollectionEx<ComponentDetail> _curComponentDetails = null;
        private static BrowserViewModel _instance = null;
        private bool _isLinkedComponent = false;
        private bool _canInsertOrAssignComponent = false;
        private bool _canCreateConnectionOnComponent = false;
        private bool _isInventorComponent = false;

        // Initialization
        internal static BrowserViewModel GetInstance()
        {
            // Returns the most recently constructed instance, or null if none has been constructed
            // yet.
            return _instance;
        }
        #endregion

        #region Events
        public event EventHandler<System.EventArgs> OnBeginRefresh;
        public event EventHandler<System.EventArgs> OnEndRefresh;
        public event EventHandler<System.EventArgs> OnBeginSync;
        public event EventHandler<System.EventArgs> OnEndSync;
        #endregion

        #region Constructors
        public BrowserViewModel()
        {
            // Set first, so any code reached from the rest of the constructor that calls
            // GetInstance sees this object.
            _instance = this;
            // Initialize Application Event Handler
            Application __mtApp = ApplicationMgr.Instance.ActiveApplication;
            // Without an active application nothing is loaded and no design events are wired until
            // OnApplicationSwitched fires.
            if (__mtApp != null)
            {
                // Initialize the project Per-Project settings, the following function 
                // should be called before LoadDesignData.
                InitProjectSettings(__mtApp);
                ConsolidateInstallationLocationFilter(__mtApp);
                // Delay load
                LoadDesignDataInternal(__mtApp);
                // Settings must exist first, because LoadDesignDataInternal reads
                // ActiveProjectSettings without a null check.
                NotifyRunningModeChanged();
                RegisterApplicationEvent(__mtApp);
            }

            // Subscribed even when there is no active application, so a later application still
            // gets its events registered.
            ApplicationMgr.Instance.OnApplicationSwitched += Instance_OnApplicationSwitched;
        }

        /// <summary>
        /// Handlers are only added here, never removed; each call for the same application adds
        /// another subscription.
        /// </summary>
        private void RegisterApplicationEvent(Application mtApp)
        {
            // Register Mechatronics event
            mtApp.OnDesignLoaded += OnDesignLoaded;
            mtApp.OnDesignUnloaded += OnDesignUnloaded;
            mtApp.OnProjectActivating += OnProjectActivating;
            mtApp.OnProjectActivated += OnProjectActivated;
            mtApp.OnProjectLinked += OnProjectLinked;
            mtApp.OnProjectUnlinked += OnProjectUnlinked;
            mtApp.OnDesignSynchronized += OnDesignSynchronized;
        }

        /// <summary>
        /// Only an Application sender is handled. Its project settings are loaded first, as in the
        /// constructor; then it reuses the design-loaded path, so the filter is consolidated before
        /// the tree is reloaded.
        /// </summary>
        private void Instance_OnApplicationSwitched(object sender, System.EventArgs e)
        {
            Application mtApp = sender as Application;
            if (mtApp == null) return;
            RegisterApplicationEvent(mtApp);
            InitProjectSettings(mtApp);
            OnDesignLoaded(mtApp, null);
        }

        public bool IsAceRunning
        {
            get { return Util.IsAceRunning; }
        }

        /// <summary>
        /// This property has no backing field, so NotifyRunningModeChanged raises its change
        /// notification by hand.
        /// </summary>
        public bool IsRunningMechatronic
        {
            get { return !Util.IsAceRunningInLocalMode; }
        }

        public bool IsRefreshing
        {
            get { return _isRefreshing; }
            set { SetProperty(ref _isRefreshing, value); }
        }

        public bool IsAssigningToComponentTree
        {
            get { return _isAssigning; }
            set { SetProperty(ref _isAssigning, value); }
        }

        public ComponentItem ItemAssignFrom
        {
            get { return _itemAssignFrom; }
            set { SetProperty(ref _itemAssignFrom, value); }
        }

        public bool IsInteractiveCommandRunning
        {
            get { return _isInteractiveCommandRunning; }
            set { SetProperty(ref _isInteractiveCommandRunning, value); }
        }

        public bool SuppressCompSelectEvent
        {
            get { return _suppressCompSelectEvent; }
            set { SetProperty(ref _suppressCompSelectEvent, value); }
        }

        public BrowserSettings BrowserSettings
        {
            get { return _browserSettings; }
        }

        public string SearchText
        {
            get { return _searchText; }
            set { SetProperty(ref _searchText, value); }
        }

        public string SyncStoreUpdatedTime
        {
            get { return _syncStoreUpdatedTime; }
            set { SetProperty(ref _syncStoreUpdatedTime, value); }
        }

        public string LastLocalRefreshTime
        {
            get { return _lastLocalRefreshTime; }
            set { SetProperty(ref _lastLocalRefreshTime, value); }
        }

        public BrowserStatus CurrentStatus
        {
            get { return _curStatus; }
            set { SetProperty(ref _curStatus, value); }
        }

        public BrowserTreeRootItemData RootItem
        {
			// rootItem is synchronous
            get { return _rootItem; }
        }

        public BrowserTreeItemData SelectedTreeItemData
        {
            get { return _selectedTreeItemData; }
            set { SetProperty(ref _selectedTreeItemData, value); }
        }

        public ObservableCollectionEx<ComponentDetail> CurrrentComponentDetails
        {
            get { return _curComponentDetails; }
            set { SetProperty(ref _curComponentDetails, value); }
        }


        public ObservableCollectionEx<WireConnection> CurrrentWireConnections
        {
            get { return _curWireConnections; }
            set { SetProperty(ref _curWireConnections, value); }
        }

        public string TextSearched
        {
            get { return _textSearched; }
            set { SetProperty(ref _textSearched, value); }
        }

        public bool IsSearchResultEmpty
        {
            get { return _isSearchResultEmpty; }
            set { SetProperty(ref _isSearchResultEmpty, value); }
        }

        public bool IsLinkedComponent
        {
            get { return _isLinkedComponent; }
            set { SetProperty(ref _isLinkedComponent, value); }
        }

        public bool CanInsertOrAssignComponent
        {
            get { return _canInsertOrAssignComponent; }
            set { SetProperty(ref _canInsertOrAssignComponent, value); }
        }

        public bool CanCreateConnectionOnComponent
        {
            get { return _canCreateConnectionOnComponent; }
            set { SetProperty(ref _canCreateConnectionOnComponent, value); }
        }

        public bool IsInventorComponent
        {
            get { return _isInventorComponent; }
            set { SetProperty(ref _isInventorComponent, value); }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Load designs for the following cases:
        /// 1. The user clicked the Refresh button
        /// 2. Delay-loading when this UI is first displayed
        /// </summary>
        public void LoadDesignData()
        {
            LoadDesignDataInternal(ApplicationMgr.Instance.ActiveApplication);
        }

        /// <summary>
        /// Function that handle TreeView selected item changed event
        /// </summary>
        /// <param name="itemSelected"></param>
        public void OnSelectedItemChanged(BrowserTreeItemData itemSelected)
        {
            // Both queries run before any property is assigned, so an exception from them leaves
            // the previous selection and grids in place. A null item clears both grids.
            ObservableCollectionEx<WireConnection> wireItems = null;
            ObservableCollectionEx<ComponentDetail> compDetails = null;

            if (itemSelected != null)
            {
                // Only query wire connection and componet detail when a TreeItemData is provided
                wireItems = itemSelected.GetWireConnections(new HashSet<CompositeElementId>(),
                                                            new HashSet<CompositeElementId>());
                compDetails = itemSelected.GetComponentDetails();
            }
            SelectedTreeItemData = itemSelected;
            CurrrentComponentDetails = compDetails;
            CurrrentWireConnections = wireItems;
        }

        public void ClearSelection()
        {
            if (SelectedTreeItemData != null)
            {
                SelectedTreeItemData.IsSelected = false;
            }
        }

        /// <summary>
        /// bLocal chooses whether uId is compared with the local id or the peer id. A selected item
        /// that is not a ComponentItem never matches.
        /// </summary>
        public bool IsSelectedById(UInt64 uId, bool bLocal)
        {
            if (SelectedTreeItemData != null)
            {
                ComponentItem compItem = SelectedTreeItemData as ComponentItem;
                if (compItem == null)
                {
                    return false;
                }

                UInt64 uIdTemp = bLocal ? compItem.ElementId.LocalId.ToUInt64() : compItem.ElementId.PeerId.ToUInt64();
                if (uIdTemp == uId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Walks the fixed root, installation, location, component levels from last to first, so
        /// the last matching component in tree order is selected. It starts at GetRootNode, so in
        /// the electrical product the installations under the project node are walked.
        /// </summary>
        public bool SelectById(UInt64 uId, bool bLocal)
        {
            BrowserTreeItemData rootNode = GetRootNode();
            if (rootNode != null && rootNode.Children.Count > 0)
            {
                for (int indexInsItem = rootNode.Children.Count - 1; indexInsItem >= 0; indexInsItem--)
                {
                    InstallationGroup insItem = rootNode.Children[indexInsItem] as InstallationGroup;
                    if (insItem != null)
                    {
                        for (int indexLocItem = insItem.Children.Count - 1; indexLocItem >= 0; indexLocItem--)
                        {
                            LocationGroup locItem = insItem.Children[indexLocItem] as LocationGroup;
                            if (locItem != null)
                            {
                                for (int indexCompItem = locItem.Children.Count - 1; indexCompItem >= 0; indexCompItem--)
                                {
                                    ComponentItem compItem = locItem.Children[indexCompItem] as ComponentItem;
                                    if (compItem != null)
                                    {
                                        UInt64 uIdTemp = bLocal ? compItem.ElementId.LocalId.ToUInt64() : compItem.ElementId.PeerId.ToUInt64();
                                        if (uIdTemp == uId)
                                        {
                                            // Every ancestor is expanded so that the newly
                                            // selected item is visible.
                                            rootNode.IsExpanded = true;
                                            insItem.IsExpanded = true;
                                            locItem.IsExpanded = true;
                                            compItem.IsSelected = true;
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        public void UnlinkComponent(CompositeElementId elementId)
        {
            Application app = ApplicationMgr.Instance.ActiveApplication;
            if (app == null)
            {
                return;
            }
            // Only the local part of the composite id is passed on. With no active application the
            // call does nothing.
            app.UnlinkComponent(elementId.LocalId);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This method must be called at the main thread
        /// </summary>
        private void NotifyRunningModeChanged()
        {
            OnPropertyChanged("IsRunningMechatronic");

            // Only Inventor-specific column settings are re-notified, since their visibility
            // follows the running mode. A null settings collection is skipped.
            Action<ObservableCollection<DataGridColumnSetting>> notify =
                (settings) =>
                {
                    if (settings == null)
                    {
                        return;
                    }
                    foreach (DataGridColumnSetting setting in settings)
                    {
                        if (setting.IsInventorSpecific)
                        {
                            setting.ForceNotifyChanges();
                        }
                    }
                };
            notify(BrowserSettings.CrossProjectSettings.DetailColumnSettings);
            notify(BrowserSettings.CrossProjectSettings.WireColumnSettings);
        }

        private void sendOnEndRefresh()
        {
            // OnEndRefresh fires only while IsRefreshing is true, so an unload with no refresh in
            // progress raises nothing.
            if (this.OnEndRefresh != null && IsRefreshing)
            {
                EventArgs args = new EventArgs();
                OnEndRefresh(this, args);
            }
        }

        private void sendOnEndSync()
        {
            if (OnEndSync != null)
            {
                EventArgs args = new EventArgs();
                OnEndSync(this, args);
            }
        }

        private void sendOnBeginRefresh()
        {
            // Nothing fires while a refresh or sync is already under way. After a project link,
            // the next begin is reported as OnBeginSync instead. The link flag is cleared only
            // when OnBeginSync has a subscriber; otherwise OnBeginRefresh fires and the flag stays
            // set.
            if (!IsRefreshing && CurrentStatus != BrowserStatus.SyncingData)
            {
                EventArgs args = new EventArgs();
                if (_isNewLink && OnBeginSync != null)
                {
                    OnBeginSync(this, args);
                    _isNewLink = false;
                    return;
                }

                if (OnBeginRefresh != null)
                {
                    OnBeginRefresh(this, args);
                }
            }
        }

        /// <summary>
        /// Project linked event
        /// </summary>
        private void OnProjectLinked(object sender, EventArgs e)
        {
            Application mtApp = sender as Application;
            // Set before the settings are reloaded, so the next begin notification is reported as
            // a sync.
            _isNewLink = true;
            InitProjectSettings(mtApp);
            NotifyRunningModeChanged();
        }
        /// <summary>
        /// Project unlinked event
        /// </summary>
        private void OnProjectUnlinked(object sender, EventArgs e)
        {
            NotifyRunningModeChanged();
        }


        /// <summary>
        /// Design Loaded event
        /// </summary>
        private void OnDesignLoaded(object sender, EventArgs e)
        {
            Application mtApp = sender as Application;
            // The filter must be consolidated first, because the reload builds tree nodes and the
            // component query from the persisted installation/location list.
            ConsolidateInstallationLocationFilter(mtApp);
            LoadDesignDataInternal(mtApp);
        }

        /// <summary>
        /// Design Synchronized Event
        /// </summary>
        private void OnDesignSynchronized(object sender, EventArgs e)
        {
            Application mtApp = sender as Application;
            // Requires an Application sender with a current design, since the timestamp read
            // dereferences CurrentDesign.
            updateLastSynchronizedTimestamp(mtApp);
            CurrentStatus = BrowserStatus.Online;
            sendOnEndSync();
        }

        /// <summary>
        /// Design unloaded event
        /// </summary>
        private void OnDesignUnloaded(object sender, EventArgs e)
        {
            // Clean up
            RootItem.Children.Clear();

            // Settings are written back under their project GUID before being dropped, so filter
            // choices survive the unload.
            if (BrowserSettings.ActiveProjectSettings != null)
            {
                // Save and clear the Active Project Settings
                string guid = BrowserSettings.ActiveProjectSettings.ProjectGUID;
                using (Stream stream = StorageManager.Instance.GetPerProjectStreamForWrite(guid))
                {
                    BrowserSettings.ActiveProjectSettings.SaveTo(stream);
                }
            }
            // From here until InitProjectSettings runs again, code that dereferences
            // ActiveProjectSettings, such as filter consolidation and tree loading, would fail.
            BrowserSettings.ActiveProjectSettings = null;
            
            CurrentStatus = BrowserStatus.Online;
            LastLocalRefreshTime = null;
            SyncStoreUpdatedTime = null;
            // Ends a refresh only if one is in progress, which lets the view leave its busy state
            // after an unload.
            sendOnEndRefresh();
        }

        private void OnProjectActivating(object sender, EventArgs e)
        {
            Application mtApp = sender as Application;
            InitProjectSettings(mtApp);
            NotifyRunningModeChanged();
        }

        private void OnProjectActivated(object sender, EventArgs e)
        {
            sendOnBeginRefresh();
        }
        /// <summary>
        /// Loads stored per-project settings, or fresh defaults when none exist. A null application
        /// leaves the current settings untouched.
        /// </summary>
        private void InitProjectSettings(Application mtApp)
        {
            if (mtApp == null)
            {
                return;
            }

            string name = null;
            string guid = null;
            mtApp.GetProjectName(ref name);
            mtApp.GetProjectLocalGUID(ref guid);  // Must use GetProjectLocalGUID since the project may not be linked
            // Load per-project settings
            PerProjectSettings projectSettings = null;
            using (Stream stream = StorageManager.Instance.GetPerProjectStreamForRead(guid))
            {
                // A null stream means nothing is stored for this GUID, and the defaults below are
                // used.
                if (stream != null)
                {
                    projectSettings = PersistentObject.LoadFrom<PerProjectSettings>(stream);
                }
            }
            if (projectSettings == null)
            {
                // Create a new one for a new project, if needed
                projectSettings = new PerProjectSettings();
            }
            // Store the project name and guid
            projectSettings.ProjectName = name;
            projectSettings.ProjectGUID = guid;
            BrowserSettings.ActiveProjectSettings = projectSettings;
        }

        // If the component is filtered out by setting, return true
        private bool IsComponentFilteredOut(Component comp)
        {
            if (comp == null)
            {
                return true;
            }

            try
            {

                CompositeElementId elementId = comp.Id;
                CompState compState = BrowserSettings.ActiveProjectSettings.ComponentStates;
                // The first matching kind decides, tested in the order local, peer, linked.
                if (elementId.IsLocal)
                {
                    return ((compState & CompState.LocalOnly) != CompState.LocalOnly);
                }
                else if (elementId.IsPeer)
                {
                    return ((compState & CompState.PeerOnly) != CompState.PeerOnly);
                }
                else if (elementId.IsLinked)
                {
                    if (Util.IsLinkModified(elementId))
                    {
                        return ((compState & CompState.LinkedModified) != CompState.LinkedModified);
                    }
                    else
                    {
                        return ((compState & CompState.Linked) != CompState.Linked);
                    }
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Exact, case-sensitive Equals on both codes, unlike the tree matching, which ignores
        /// case.
        /// </summary>
        private bool LookUpInstallationLocations(InstallationLocation prjLoc, List<PersInstLoc> instLoc)
        {
            foreach (PersInstLoc loc in instLoc)
            {
                if (loc.Installation.Equals(prjLoc.InstallationCode) &&
                    loc.Location.Equals(prjLoc.LocationCode))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Reverse of LookUpInstallationLocations: is this persisted pair still a location of the
        /// current design?
        /// </summary>
        private bool LookupProjectLocation(PersInstLoc instLoc, Collection<InstallationLocation> prjLoc)
        {
            foreach (InstallationLocation loc in prjLoc)
            {
                if (loc.InstallationCode.Equals(instLoc.Installation) &&
                    loc.LocationCode.Equals(instLoc.Location))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// This function must run on UI thread
        /// </summary>
        /// <param name="mtApp"></param>
        private void LoadDesignDataInternal(Application mtApp)
        {
            // This function should be invoke on Main Thread
            if (mtApp == null || mtApp.CurrentDesign == null)
            {
                return;
            }
            Collection<InstallationLocation> instLocs = mtApp.CurrentDesign.Locations;
            if (instLocs == null || instLocs.Count == 0)
            {
                return;
            }

            // Re-create ObservableCollection for tree data
            bool changed = ConsolidateInsLocTreeItems();
            Component[] components = mtApp.CurrentDesign.get_ComponentsAtInstLoc(FetchInstallationLocationFilterList(mtApp));
            ConsolidateComponentTreeItems(components);

            // Runs after components are placed, so locations that just received components are
            // kept.
            RemoveEmptyInstallationLocation(mtApp);
            // The flag is true only when nodes were added; removals alone do not refresh the root
            // view.
            if (changed)
            {
                RootItem.ChildrenView.Refresh();
            }
            if (SelectedTreeItemData != null)
            {
                // Re-issued so the detail and wire grids reflect the reloaded data. The held item
                // may no longer be in the tree.
                OnSelectedItemChanged(SelectedTreeItemData);
            }
            updateLastSynchronizedTimestamp(mtApp);
        }

        /// <summary>
        /// This function must run on UI thread
        /// </summary>
        /// <param name="mtApp"></param>
        private void ConsolidateInstallationLocationFilter(Application mtApp)
        {
            // This function should be invoke on Main Thread
            if (mtApp == null || mtApp.CurrentDesign == null)
            {
                return;
            }

            List<PersInstLoc> instLocs;
            if (_browserSettings.ActiveProjectSettings.InstallationLocations == null ||
                _browserSettings.ActiveProjectSettings.InstallationLocations.Count == 0)
            {
                instLocs = new List<PersInstLoc>();
                foreach (InstallationLocation loc in mtApp.CurrentDesign.Locations)
                {
                    PersInstLoc locTemp = new PersInstLoc(loc.InstallationCode, loc.LocationCode);
                    instLocs.Add(locTemp);
                }
                _browserSettings.ActiveProjectSettings.InstallationLocations = instLocs;
            }
            else
            {
                //  get per project persistence data
                instLocs = _browserSettings.ActiveProjectSettings.InstallationLocations;

                //  Remove these persistence data that does not exist in the current project
                for (int i = 0; i < instLocs.Count; i++)
                {
                    if (!LookupProjectLocation(instLocs[i], mtApp.CurrentDesign.Locations))
                    {
                        // Stepping i back rechecks the element that shifts into slot i after the
                        // removal.
                        instLocs.RemoveAt(i--);
                    }
                }

                //  add any new data related to the current project to the persistence data
                foreach (InstallationLocation loc in mtApp.CurrentDesign.Locations)
                {
                    if (!LookUpInstallationLocations(loc, instLocs))
                    {
                        PersInstLoc inst = new PersInstLoc(loc.InstallationCode, loc.LocationCode);
                        instLocs.Add(inst);
                    }
                }
            }

            // sort data in order
            instLocs.Sort(new sortAscendingHelper());
            _browserSettings.ActiveProjectSettings.InstallationLocations = instLocs;
        }

        /// <summary>
        /// String.Compare, which is culture- and case-sensitive, only decides whether the
        /// installations differ; the ordering itself comes from StringCompareNatural. Installation
        /// codes that differ only in case are therefore ordered by installation, not by location.
        /// </summary>
        class sortAscendingHelper : IComparer<PersInstLoc>
        {
            int IComparer<PersInstLoc>.Compare(PersInstLoc instLoc1, PersInstLoc instLoc2)
            {
                if (String.Compare(instLoc1.Installation, instLoc2.Installation) != 0)
                {
                    return (Autodesk.Mechatronics.Core.Util.StringCompareNatural(instLoc1.Installation.ToString(), instLoc2.Installation.ToString()));
                }
                else
                {
                    return (Autodesk.Mechatronics.Core.Util.StringCompareNatural(instLoc1.Location.ToString(), instLoc2.Location.ToString()));
                }

            }
        }

        /// <summary>
        /// Sends only checked pairs, each as installation + InstLocSeparator + location. A null
        /// persisted list gives an empty list.
        /// </summary>
        private List<string> FetchInstallationLocationFilterList(Application mtApp)
        {
            // fetch the installation / location filter list to send to c4p
            List<PersInstLoc> instLocs = _browserSettings.ActiveProjectSettings.InstallationLocations;

            List<string> instLocList = new List<string>();

            if ( instLocs != null )
            {
                foreach (PersInstLoc instLoc in instLocs)
                {
                    if (instLoc.IsChecked)
                    {
                        instLocList.Add(instLoc.Installation.ToString() + InstallationLocation.InstLocSeparator + instLoc.Location.ToString());
                    }
                }
            }
            return instLocList;
        }

        private void updateLastSynchronizedTimestamp(Application mtApp)
        {
            // Requires a current design. Ticks at or below zero leave the previous text as it was;
            // only an unload clears it. Formatting is long time then short date, in the current
            // culture.
            long ticks = mtApp.CurrentDesign.GetLastSynchronizedTime();
            if (ticks > 0)
            {
                DateTime converted = Util.Ticks2DateTime(ticks);
                SyncStoreUpdatedTime = string.Format("{0} {1}",
                                            converted.ToString("T"),
                                            converted.ToString("d"));
            }
        }

        /// <summary>
        /// Insert / update / delete InstallationLocationItem to / from RootItem 
        /// to match the items in persistence settings
        /// </summary>
        private bool ConsolidateInsLocTreeItems()
        {
            // Only checked entries take part. Each entry matched to an existing node is taken out
            // of this list, so the entries left afterwards are the ones that need new nodes.
            List<PersInstLoc> persInsLocs = new List<PersInstLoc>();
            if (_browserSettings.ActiveProjectSettings.InstallationLocations != null)
            {
                foreach (PersInstLoc instLoc in _browserSettings.ActiveProjectSettings.InstallationLocations)
                {
                    if (instLoc.IsChecked)
                    {
                        persInsLocs.Add(instLoc);
                    }
                }
            }

            ProjectTreeItem projectItem = null;
            // While Util.IsAceRunning and RootItem is still empty, rootNode is null and the
            // removal pass is skipped.
            BrowserTreeItemData rootNode = GetRootNode();
            if (rootNode != null && rootNode.Children != null && rootNode.Children.Count > 0)
            {
                //  Remove InstallationNodes that are not the in our persistence settings

                for (int i = rootNode.Children.Count - 1; i >= 0; i--)
                {
                    InstallationGroup insItem = rootNode.Children[i] as InstallationGroup;
                    if (insItem != null)
                    {
                        // Set only while scanning location children, so an installation node with
                        // no locations is always removed below. With no checked entries, every
                        // installation node is removed.
                        bool foundInstallation = false;
                        for (int j = insItem.Children.Count - 1; j >= 0; j--)
                        {
                            LocationGroup locItem = insItem.Children[j] as LocationGroup;
                            if (locItem != null)
                            {
                                bool locationFound = false;
                                for (int k = persInsLocs.Count - 1; k >= 0; k--)
                                {
                                    locationFound = false;

                                    //  compare location with this node
                                    string locInstallation = persInsLocs[k].Installation;
                                    string locLoc = persInsLocs[k].Location;
                                    // Matching ignores case, so nodes created from different-cased
                                    // codes still match.
                                    if (String.Equals(insItem.Name, locInstallation, StringComparison.OrdinalIgnoreCase))
                                    {
                                        // if the installation if found, but not the learn, we might need to install a learn later,
                                        // but we do not need a new installation group item in this case, so record this situation.
                                        foundInstallation = true;

                                        if (String.Equals(locItem.Name, locLoc, StringComparison.OrdinalIgnoreCase))
                                        {
                                            // location is a match! found, break out (no longer interested in finding this location)
                                            locationFound = true;
                                            persInsLocs.RemoveAt(k);  // removed found PersInsLoc
                                            break;
                                        }
                                    }

                                }

                                // if the location was never found, we need to delete it from our 
                                // Installation group's children collection!
                                if (foundInstallation && !locationFound)
                                {
                                    insItem.Children.RemoveAt(j);
                                }
                            }
                        }

                        //  if the installation was not found, then remove it from our list!
                        if (!foundInstallation)
                        {
                            rootNode.Children.RemoveAt(i);
                        }
                    }
                }
            }

            // We need to find all the installation tree items that are new and we need backreferences to make it easy
            // to update our tree data and this dialog.  So we maintain a list of InstallationTreeItems that are new / updated.
            List<BrowserTreeItemData> updatedInsItems = new List<BrowserTreeItemData>();

            // before inserting our persisted installations, we need to ensure we have a valid root node to update.
            
            
            // in localmode, we ignore whats in c4p, and need to add a faux root / top-level entry to group installation tree items in.
            if (Util.IsAceRunning && RootItem.Children.Count == 0)
            {
                // just verify that our children node aren't too stale, permitting duplication of top-level nodes
                projectItem = ProjectTreeItem.CreateInstance(_browserSettings.ActiveProjectSettings.ProjectName);
                RootItem.Children.Add(projectItem);
                updatedInsItems.Add(projectItem);
                rootNode = GetRootNode();
            }

            foreach (PersInstLoc instLoc in persInsLocs)
            {
                string insCode = instLoc.Installation;
                string locCode = instLoc.Location;

                // Null means no installation node exists. A non-null result with a null
                // LocationItem means only the location is missing.
                InsLocTreeItems foundItems = FindInsLocTreeItems(insCode, locCode);

                if (foundItems == null || foundItems.InstallationItem == null)
                {
                    // Create new item
                    InstallationGroup insItem = InstallationGroup.CreateInstance(insCode);
                    LocationGroup locItem = LocationGroup.CreateInstance(locCode);
                    locItem.Parent = insItem;
                    insItem.Children.Add(locItem);

                    updatedInsItems.Add(insItem);
                    updatedInsItems.Add(locItem);

                    // Insert to the ROOT
                    // At this point, we should have already inserted (and confirmed) the PT into RootItem.Children
                    insItem.Parent = rootNode; 
                    rootNode.Children.Add(insItem);
                }
                else
                {
                    // Location item not found?  then it must be missing and need inserted as well.
                    if (foundItems.LocationItem == null)
                    {
                        LocationGroup locItem = LocationGroup.CreateInstance(locCode);
                        // Insert 
                        locItem.Parent = foundItems.InstallationItem;
                        // No longer insert into a specific location, as we do not sort the list afterward, so we 
                        // probably should not bother giving a "good" order for the newly added entry.
                        foundItems.InstallationItem.Children.Add(locItem);

                        updatedInsItems.Add(locItem);
                    }
                }
            }

            // For each newly added InstallationItem, we need to enable tree items's children view
            // NOTE: Enabling children view later than creating tree items may cause the selected item in TreeView 
            //       lose its highlight background. The UI still hold the focus, so any keyboard input still goes
            //       to the treeview. To recover highlight background, click on the height-light item.
            foreach (BrowserTreeItemData item in updatedInsItems)
            {
                // Only new nodes are enabled here; existing nodes keep their views untouched.
                item.EnableChildrenView(true);
            }

            return updatedInsItems.Count > 0;
        }

        /// <summary>
        /// Removes locations that have no components and are not document locations, then
        /// installations left with no locations. The installation test reuses insLocation with the
        /// location code of the last location visited, which is the first child; if the
        /// installation has no location children, that is the previous installation's code.
        /// </summary>
        private void RemoveEmptyInstallationLocation(Application mtApp)
        {
            BrowserTreeItemData rootNode = GetRootNode();
            if (rootNode.Children == null || rootNode.Children.Count <= 0)
            {
                return;
            }

            InstallationLocation insLocation = new InstallationLocation();
            for (int indexInsItem = rootNode.Children.Count - 1; indexInsItem >= 0; indexInsItem--)
            {
                InstallationGroup insItem = rootNode.Children[indexInsItem] as InstallationGroup;
                if (insItem != null)
                {
                    insLocation.InstallationCode = insItem.Name;
                    for (int indexLocItem = insItem.Children.Count - 1; indexLocItem >= 0; indexLocItem--)
                    {
                        LocationGroup locItem = insItem.Children[indexLocItem] as LocationGroup;
                        if (locItem != null)
                        {
                            insLocation.LocationCode = locItem.Name;
                            if (locItem.Children.Count == 0 && 
                                !mtApp.CurrentDesign.IsDocumentLocation(insLocation))
                            {
                                insItem.Children.RemoveAt(indexLocItem);
                            }
                        }
                    }
                    if ( insItem.Children.Count == 0 && 
                        !mtApp.CurrentDesign.IsDocumentLocation(insLocation))
                    {
                        rootNode.Children.RemoveAt(indexInsItem);
                    }
                }
            }
        }

        /// <summary>
        /// Keyed by element id. On a duplicate id the first component wins; the later Add throws
        /// and the exception is swallowed. Components that are filtered out never enter the map.
        /// </summary>
        private void ConsolidateComponentTreeItems(Component[] comps)
        {
            Dictionary<CompositeElementId, Component> idMapToComp = new Dictionary<CompositeElementId, Component>();
            if (comps != null)
            {	
                foreach( Component comp in comps)
                {
                    if (IsComponentFilteredOut(comp))
                        continue;
                    try
                    {
                        idMapToComp.Add(comp.Id, comp);
                    }
                    catch (Exception) { }
                }
            }

            // We need two phases instead of one to consolidate the components that already exist in our component tree
            //  1st phase: remove items in the tree that are not in "comps"
            //  2nd phase: add items to the tree that are not already in the tree

            BrowserTreeItemData rootNode = GetRootNode();
            // 1st phase: find existing items that is no long needed, then remove them
            foreach (BrowserTreeItemData insItem in rootNode.Children)
            {
                string insCode = ((InstallationGroup)insItem).Name;
                foreach (BrowserTreeItemData locItem in insItem.Children)
                {
                    string locCode = ((LocationGroup)locItem).Name;

                    // Search in descending order
                    for (int indexCompItem = locItem.Children.Count - 1; indexCompItem >= 0; indexCompItem--)
                    {
                        ComponentItem compItem = locItem.Children[indexCompItem] as ComponentItem;
                        if (compItem != null)
                        {
                            Component comp = null;

                            // remove an Component if 
                            //   1.) no longer if FilteredOut
                            //   2.) does not match the previous type (for example, never display an Inventor when the last one was a MtModel, the other way as well.)
                            //   3.) the inst/loc codes have changed for this component.
                            if (!idMapToComp.TryGetValue(compItem.ElementId, out comp) ||
                                compItem.ComponentType != comp.GetType() ||
                                !String.Equals(comp.Location.InstallationCode, insCode, StringComparison.OrdinalIgnoreCase) ||
                                !String.Equals(comp.Location.LocationCode, locCode, StringComparison.OrdinalIgnoreCase))
                            {
                                // Remove from the tree, it is no longer need
                                locItem.Children.RemoveAt(indexCompItem);
                            }
                            else
                            {
                                //Update without removing components that already exist, this preserves UI state of the existing components                                
                                if (compItem.PopulateChildItems(true))
                                {
                                    // Removing the id marks the item as kept, so the second phase
                                    // will not add it again.
                                    idMapToComp.Remove(compItem.ElementId);

                                    // force a refresh here on description, which is not properly updated for several properties in Inventor importer already made.
                                    if(compItem.UpdateCachedDescription())
                                    {
                                        // we need to get the View of the Items for this LocationTree's Children for this EditItem and CommitEdit to 'refresh browser' properly
                                        locItem.ChildrenView.EditItem(compItem);
                                        locItem.ChildrenView.CommitEdit();
                                    }
                                }
                                else
                                {
                                    // Remove from the tree, it is no longer need
                                    locItem.Children.RemoveAt(indexCompItem);
                                }
                            }
                        }
                    }
                }
            }

            //2nd phase: add items to the tree that are not already in the tree            
            foreach (KeyValuePair<CompositeElementId, Component> pair in idMapToComp)
            {
                Component comp = pair.Value;
                InstallationLocation loc = comp.Location;
                // Find the installation tree item and location tree item
                InsLocTreeItems foundItems = FindInsLocTreeItems(loc.InstallationCode, loc.LocationCode);
                // A component whose installation or location has no node is not shown.
                if (foundItems != null &&
                    foundItems.InstallationItem != null &&
                    foundItems.LocationItem != null)
                {
                    // CreateInstance can return null, and such components are skipped.
                    ComponentItem compItem = ComponentItem.CreateInstance(comp);
                    if (compItem != null)
                    {
                        compItem.PopulateChildItems(false);
                        compItem.Parent = foundItems.LocationItem;
                        foundItems.LocationItem.Children.Add(compItem);
                    }
                }
            }
        }

        /// <summary>
        /// Matching ignores case. Returns null when no installation matches; LocationItem is null
        /// when the installation matches but the location does not. With duplicate installation
        /// names the last one wins, because the outer loop does not break. Every child must be an
        /// InstallationGroup, and every grandchild a LocationGroup.
        /// </summary>
        private InsLocTreeItems FindInsLocTreeItems(String insCode, String locCode)
        {
            InstallationGroup insGroup = null;
            LocationGroup locGroup = null;

            BrowserTreeItemData rootNode = GetRootNode();

            foreach (BrowserTreeItemData item in rootNode.Children)
            {
                InstallationGroup insItem = item as InstallationGroup;
                if (String.Equals(insCode, insItem.Name, StringComparison.OrdinalIgnoreCase))
                {
                    insGroup = insItem;
                    // Search for location
                    foreach (BrowserTreeItemData innerItem in insItem.Children)
                    {
                        LocationGroup locItem = innerItem as LocationGroup;                        
                        if (String.Equals(locCode, locItem.Name, StringComparison.OrdinalIgnoreCase))
                        {
                            locGroup = locItem;
                            break;
                        }
                    }
                }
            }

            if (insGroup == null)
                return null;

            var foundItems = new InsLocTreeItems();
            foundItems.InstallationItem = insGroup;
            foundItems.LocationItem = locGroup;
            return foundItems;
        }

        /// <summary>
        /// When Util.IsAceRunning, installations live under the first child of RootItem, or there
        /// is no root (null) while RootItem is empty. Otherwise installations hang directly off
        /// RootItem.
        /// </summary>
        private BrowserTreeItemData GetRootNode()
        {
            // In LocalMode, we create a project node.
            if (Util.IsAceRunning)
            {
                // rootNode (the parent to scan) can be the first node of rootItem if local mode has created a top-level 'root'
                if (RootItem.Children.Count > 0)
                {
                    return RootItem.Children[0];
                }
            }
            else
            {
                return RootItem;
            }
            // RootItem.Children.Count == 0
            return null;
        }
        #endregion //Methods
    }
}
