/*
 * Keeps one shared catalog-browser state object: configuration sections taken from
 * ConfigurationManager, the active ICatalogStore with an in-memory CataLogSearch over it, and the
 * current results, with each setter raising a named change notification. Assigning
 * CatalogEnvironment first syncs database mode, connection strings, paths and timeout into
 * CatalogStoreFactory, dropping old store instances on a mode change, then fetches the store and
 * builds the search. CatalogData must follow, since it writes through the environment and seeds
 * the current category and search string. PreSearch prepares that category and calls back to load
 * manufacturers; DoSearch then runs a lookup or free-text search and records whether it came back
 * empty.
 */
using Autodesk.Electrical.AceDataStore.Common;
using Autodesk.Electrical.ConfigUtil;
using Autodesk.Electrical.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Callers share one instance through GetInstance, and the constructor is private, so the
    /// static callback OnPreSearchComplete reaches the same object that started the search.
    /// </summary>
    public class CatalogGridViewModel : ObservableObjectBase
    {
        /// <summary>
        /// Created on the first GetInstance call with createIfNull true; nothing in this class sets
        /// it back to null.
        /// </summary>
        static private CatalogGridViewModel _instance = null;

        private bool _favorite_mode = false;
        private bool _favorite_mode_enabled = false;

        private bool _edit_mode = false;
        private DataTable _result_table = null;

        /// <summary>
        /// Whether a secondary database path exists; SetCatalogGridEnv keeps it in step with
        /// GetDatabasePath(false).
        /// </summary>
        private bool _searchsecdb_available = false;
        /// <summary>
        /// The choice to also search the secondary database; it is forced false whenever no
        /// secondary path is available.
        /// </summary>
        private bool _searchsecdb_selected = false;

        /// <summary>
        /// Set true by OnPreSearchComplete once prepareSearch has finished for the current
        /// category.
        /// </summary>
        private bool _cacheComplete = false;
		private CatalogGridEnv.MiscCatMode _misccat_mode;
        private bool _inventor_mode = false;
        private Mode _modeType;
        private bool _empty_search = false;
        private bool _isGlobalSearchMode = false;
        private string _lookup_familyname;
        private string _lookup_subfamilyname;
        /// <summary>
        /// Supplied through CatalogEnvironment and null until then; while it is null the path
        /// getters return string.Empty and the mode and DbModeChanged updates in SetCatalogGridEnv
        /// are skipped.
        /// </summary>
        private CatalogGridEnv _env_data = null;
        private CatLkupData _catalogData;
        /// <summary>
        /// The store and the search are dropped together by ResetCatalogStoreInstances and refilled
        /// by the CatalogEnvironment setter, store first, because the search is constructed around
        /// the store.
        /// </summary>
        private ICatalogStore _catalog_store = null;
        private CataLogSearch _catalog_search = null;
        private DataView _cur_catalog_view = null;
        private GeneralConfiguration _gen_config = null;
        private GlobalSearchConfiguration _global_search_config = null;
        private System.ComponentModel.ICollectionView _categories_view = null;
        /// <summary>
        /// Captured once here for the save methods; the config helper methods read
        /// ConfigurationManager.Instance directly.
        /// </summary>
        private ConfigurationManager _config_mgr = ConfigurationManager.Instance;
        /// <summary>
        /// Built lazily from the template database path and nulled by ResetCatalogStoreInstances,
        /// so the next read builds it against the new environment.
        /// </summary>
        private AceDatabaseValidator _catalogDbValidator;

        /// <summary>
        /// Ensures the General, DbConfig and Global Search entries exist in the configuration
        /// manager, creating empty ones if missing, so GenConfig and GlobalSearchConfig are never
        /// null afterwards. The DbConfig result is not kept; later code reaches it through
        /// GenConfig.DbConfig.
        /// </summary>
        private CatalogGridViewModel()
        {
            var config = GetGeneralConfigObject(true);
            GetDatabaseConfigObject(true);
            var searchConfig = GetGlobalSearchConfigObject(true);

            _gen_config = config;
            _global_search_config = searchConfig;
        }

        /// <summary>
        /// With createIfNull false this returns null if no instance exists yet; with the default it
        /// creates the instance on the first call and returns the same one afterwards.
        /// </summary>
        public static CatalogGridViewModel GetInstance(bool createIfNull = true)
        {
            if (_instance == null & createIfNull)
            {
                _instance = new CatalogGridViewModel();
            }
            return _instance;
        }

        /// <summary>
        /// Before CatalogEnvironment is set, GetTemplateDatabasePath yields string.Empty, and a
        /// validator built from that stays cached until the next store reset.
        /// </summary>
        public AceDatabaseValidator CatalogDbValidator
        {
            get 
            {
                if (_catalogDbValidator == null)
                {
                    string templatePath = this.GetTemplateDatabasePath();
                    _catalogDbValidator = CatalogStoreFactory.Instance.CreateAceDatabaseValidator(templatePath);
                }
                return _catalogDbValidator;
            }
        }

        /// <summary>
        /// Catalog operation environment properties
        /// </summary>
        public CatalogGridEnv CatalogEnvironment
        {
            get
            {
                return _env_data;
            }
            set
            {
                // Runs first because it may set DbModeChanged and null out the store and search,
                // which the checks below then refill.
                SetCatalogGridEnv(value);
                //If DbMode changes create new Catalog Store instances. Else retain old catalog
                if (CatalogStore == null || this.DbModeChanged)
                {
                    CatalogStore = CatalogStoreFactory.Instance.ActiveCatStore;
                }
                // A new search is created only when none exists, so after a reset it wraps the
                // freshly fetched store; otherwise the existing search object is kept.
                if (CatalogSearch == null)
                {
                    CatalogSearch = new CataLogSearch(CatalogStore);
                }
                // IsMiscCatModeAlways and IsDbSwitchEnabled are computed from the environment and
                // configuration, so they are renotified here rather than through setters of their
                // own.
                Notify("IsMiscCatModeAlways");
                Notify("CatalogEnvironment");
                Notify("IsDbSwitchEnabled");
            }
        }

        /// <summary>
        /// Catalog entry variables if any and specified
        /// </summary>
        public CatLkupData CatalogData
        {
            get
            {
                return _catalogData;
            }
            set
            {
                // This writes through CatalogEnvironment, so the environment must be set before
                // CatalogData is assigned, or a null reference is thrown.
                _catalogData = value;
                this.CatalogEnvironment.CatalogLookupData = value;
                // Fills LookupFamilyName, LookupSubFamilyName, CurrentSearchString and
                // CurrentCategory from the lookup, using the store and search that the environment
                // setter put in place; a null value makes it return early.
                populateCatalogLookup(value);
                Notify("CatalogData");
            }
        }

        /// <summary>
        /// Catalog store used in catalog browser operation.
        /// </summary>
        public ICatalogStore CatalogStore
        {
            get
            {
                return _catalog_store;
            }
            set
            {
                _catalog_store = value;
                Notify("CatalogStore");
            }
        }

        /// <summary>
        /// Data search object to do in memory search
        /// </summary>
        public CataLogSearch CatalogSearch
        {
            get
            {
                return _catalog_search;
            }

            set
            {
                _catalog_search = value;
                Notify("CatalogSearch");
            }
        }

        /// <summary>
        /// All general configurations
        /// </summary>
        public GeneralConfiguration GenConfig
        {
            get 
            {
                return _gen_config;
            }
        }

        /// <summary>
        /// All global configurations
        /// </summary>
        public GlobalSearchConfiguration GlobalSearchConfig
        {
            get
            {
                return _global_search_config;
            }
        }

        /// <summary>
        /// Set true by SetCatalogGridEnv when the database mode or the SQL Server catalog
        /// connection string differs from configuration. Nothing in this class sets it back to
        /// false, so unless a caller does, each later CatalogEnvironment assignment resets and
        /// refetches the store.
        /// </summary>
        public bool DbModeChanged { get; set; }
        public bool DbSettingChanged { get; set; }

        /// <summary>
        /// Data result from catalog search
        /// </summary>
        public DataView CurCatalogView
        {
            get
            {
                return _cur_catalog_view;
            }
            set
            {
                _cur_catalog_view = value;
                Notify("CurCatalogView");
            }
        }

        /// <summary>
        /// Component categories result to display
        /// </summary>
        public System.ComponentModel.ICollectionView CategoriesView
        {
            get
            {
                return _categories_view;
            }
            set
            {
                _categories_view = value;
                Notify("CategoriesView");
            }
        }

        /// <summary>
        /// Non-null only in LOOKUP mode with FilterByWDBLKNAME on, a non-blank subfamily, and a
        /// current category equal to the trimmed family or subfamily name. Example: subfamily "X1 "
        /// with CurrentCategory "X1" yields "X1". CatalogEnvironment must already be set, since it
        /// is read without a check. DoSearch passes this value to each search call.
        /// </summary>
        public string ActiveBlockName
        {
            get
            {
                CatLkupData catLkup = this.CatalogEnvironment.CatalogLookupData;
                GeneralConfiguration currConfig = this.GenConfig;
                string blockName = null;
                if (this.ModeType == Mode.LOOKUP)
                {
                    if (catLkup != null
                        && currConfig != null
                        && currConfig.FilterByWDBLKNAME
                        && !String.IsNullOrWhiteSpace(catLkup.SubfamilyName))
                    {
                        if (currConfig.CurrentCategory == catLkup.FamilyName.Trim()
                            || currConfig.CurrentCategory == catLkup.SubfamilyName.Trim())
                        {
                            blockName = catLkup.SubfamilyName.Trim();
                        }
                    }
                }
                return blockName;
            }
        }

        public bool IsFavoriteModeEnabled
        {
            get
            {
                return _favorite_mode_enabled;
            }
            set
            {
                _favorite_mode_enabled = value;
                Notify("IsFavoriteModeEnabled");
            }
        }

        public bool FavoriteMode
        {
            get
            {
                return _favorite_mode;
            }
            set
            {
                _favorite_mode = value;
                Notify("FavoriteMode");
            }
        }

        public bool EditMode
        {
            get
            {
                return _edit_mode;
            }
            set
            {
                _edit_mode = value;
                Notify("EditMode");
                Notify("IsDbSwitchEnabled");
            }
        }

        /// <summary>
        /// Unlike the neighbouring properties, setting this raises no change notification.
        /// </summary>
        public bool IsGlobalSearchMode
        {
            get
            {
                return _isGlobalSearchMode;
            }
            set
            {
                _isGlobalSearchMode = value;
            }
        }

        /// <summary>
        /// True only when not editing and the configured database mode is Access; any other mode
        /// disables it.
        /// </summary>
        public bool IsDbSwitchEnabled
        {
            get
            {
                return !(this.EditMode || this.GenConfig.DbConfig.DbMode != DbStoreMode.Access);
            }
        }

        public bool IsSearchSecDbAvailable
        {
            get
            {
                return _searchsecdb_available;
            }
            set
            {
                _searchsecdb_available = value;
                Notify("IsSearchSecDbAvailable");
            }
        }

        /// <summary>
        /// Notifies only on an actual change, unlike the other setters here.
        /// </summary>
        public bool SearchSecDb
        {
            get
            {
                return _searchsecdb_selected;
            }
            set
            {
                if (_searchsecdb_selected != value)
                {
                    _searchsecdb_selected = value;
                    Notify("SearchSecDb");
                }
            }
        }

        public DataTable ResultTable
        {
            get
            {
                return _result_table;
            }
            set
            {
                _result_table = value;
                Notify("ResultTable");
            }
        }

        /// <summary>
        /// False while no environment is set, which is why the CatalogEnvironment setter renotifies
        /// it after assignment.
        /// </summary>
        public bool IsMiscCatModeAlways
        {
			get
			{
				if (_env_data == null)
					return false;
				else
					return (_env_data.MiscCatPreference == CatalogGridEnv.MiscCatMode.Always);
			}
        }

        public CatalogGridEnv.MiscCatMode MiscCatMode
        {
            get
            {
                return _misccat_mode;
            }
            set
            {
                _misccat_mode = value;
                Notify("MiscCatMode");
            }
        }
        
        public bool IsInventorMode
        {
            get
            {
                return _inventor_mode;
            }
            set
            {
                _inventor_mode = value;
                Notify("IsInventorMode");
            }
        }

        public Mode ModeType
        {
            get
            {
                return _modeType;
            }
            set
            {
                _modeType = value;
                Notify("ModeType");
            }
        }

        public bool EmptySearch
        {
            get
            {
                return _empty_search;
            }
            set
            {
                _empty_search = value;
                Notify("EmptySearch");
            }
        }

        public string LookupFamilyName
        {
            get
            {
                return _lookup_familyname;
            }
            set
            {
                _lookup_familyname = value;
                Notify("LookupFamilyName");
            }
        }

        public string LookupSubFamilyName
        {
            get
            {
                return _lookup_subfamilyname;
            }
            set
            {
                _lookup_subfamilyname = value;
                Notify("LookupSubFamilyName");
            }
        }

        public bool CachingComplete
        {
            get
            {
                return _cacheComplete;
            }
            set
            {
                _cacheComplete = value;
                Notify("CachingComplete");
            }
        }

        /// <summary>
        /// Both save methods return the ConfigurationManager result unchanged; SetCommandTimeout
        /// uses SaveDatabaseConfiguration to persist a new timeout.
        /// </summary>
        public bool SaveConfigurations()
        {
            return _config_mgr.SaveControlConfig();
        }

        public bool SaveDatabaseConfiguration()
        {
            return _config_mgr.SaveDatabaseConfig();
        }

        /// <summary>
        /// In Inventor mode paths come from the Access section of GenConfig, and an empty primary
        /// path is first filled with the environment's default path, so this getter can write to
        /// configuration. Otherwise the environment's own paths are returned. With no environment,
        /// or in Inventor mode with no GenConfig, the result is string.Empty.
        /// </summary>
        public string GetDatabasePath(bool bPrimary)
        {
            if (this._env_data != null)
            {
                if (this._env_data.IsInventorMode)
                {
                    GeneralConfiguration genConfig = this.GenConfig;
                    if (genConfig != null)
                    {
                        if (String.IsNullOrEmpty(genConfig.DbConfig.AccessConfig.PrimaryDbPath))
                        {
                            genConfig.DbConfig.AccessConfig.PrimaryDbPath = this._env_data.DefaultDbFullPath;
                        }

                        if (!bPrimary)
                        {
                            return genConfig.DbConfig.AccessConfig.SecondaryDbPath;
                        }
                        else
                        {
                            return genConfig.DbConfig.AccessConfig.PrimaryDbPath;
                        }
                    }
                }
                else
                {
                    if (!bPrimary)
                    {
                        return this._env_data.SecondaryDbFullPath;
                    }
                    else
                    {
                        return this._env_data.PrimaryDbFullPath;
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Feeds CatalogDbValidator; it returns string.Empty while no environment is set.
        /// </summary>
        public string GetTemplateDatabasePath()
        {
            if (this._env_data != null)
            {
                return this._env_data.TemplateDbFullPath;
            }
            return string.Empty;
        }

        /// <summary>
        /// Queries the trimmed subfamily name plus suffix first and falls back to the family name
        /// only when that yields nothing. Example: subfamily "A " and suffix " _X" query "A_X"; if
        /// that comes back empty and family is "B", "B_X" is queried. With both names empty it
        /// returns string.Empty. The store must be set, and ListBoxDefSuffix is trimmed without a
        /// null check whenever a name is used.
        /// </summary>
        public string getListDefSearchString(CatLkupData catlkupdata, bool nearest = false, bool asFreeTextStr = true)
        {
            string srchStr = string.Empty;
            string listdefStr = string.Empty;

            if (!String.IsNullOrEmpty(catlkupdata.SubfamilyName))
            {
                srchStr = catlkupdata.SubfamilyName.Trim() + catlkupdata.ListBoxDefSuffix.Trim();
                listdefStr = this._catalog_store.executeListDefQuery(srchStr, nearest, asFreeTextStr);
            }

            if (String.IsNullOrEmpty(listdefStr) && !String.IsNullOrEmpty(catlkupdata.FamilyName))
            {
                srchStr = catlkupdata.FamilyName.Trim() + catlkupdata.ListBoxDefSuffix.Trim();
                listdefStr = this._catalog_store.executeListDefQuery(srchStr, nearest, asFreeTextStr);
            }

            return listdefStr;
        }

        /// <summary>
        /// Returns null when there is no store or the connection fails, and the connection error is
        /// dropped here. The dictionary starts as null and is passed by ref, so the result is
        /// whatever getComponentCategoryNames assigns.
        /// </summary>
        public Dictionary<string, string> GetCategoryNamesAndDescriptions()
        {
            Dictionary<string, string> catagoryNamesAndDescription = null;
            AceDataAccessException error;

            if (this.CatalogStore != null
            && ConnectToCatalogStore(out error))
            {
                CatalogStore.getComponentCategoryNames(ref catagoryNamesAndDescription);
            }

            return catagoryNamesAndDescription;
        }

        /// <summary>
        /// Keys the item by manufacturer, catalog number and assembly code from the lookup; a null
        /// lookup, missing store or failed connection returns null.
        /// </summary>
        public Dictionary<String, String> GetTerminalAdditionalInformation(CatLkupData catLookupData)
        {
            Dictionary<String, String> v_additinalInformationDictionary = null;
            AceDataAccessException error;

            if (catLookupData != null && this.CatalogStore != null
            && ConnectToCatalogStore(out error))
            {
                CatalogItemID itemID = new CatalogItemID();
                itemID.CatalogNumber = catLookupData.CatalogNum;
                itemID.Manufacturer = catLookupData.Mfg;
                itemID.AssemblyCode = catLookupData.AssemblyCode;
                v_additinalInformationDictionary = this.CatalogStore.getTermAdditionalInfo(itemID);
            }
            return v_additinalInformationDictionary;
        }

        /// <summary>
        /// Picks the search string in three steps: a list-definition search when manufacturer,
        /// catalog number and assembly code are all blank; otherwise the store's existing-item
        /// string for the lookup's table; and if that is empty, the three values formatted by the
        /// active query builder and joined by spaces. A blank result returns false and leaves
        /// LastSearch alone, but the lookup names, CurrentSearchString and CurrentCategory are
        /// written in every case.
        /// </summary>
        private bool populateCatalogLookup(CatLkupData catalogData)
        {
            if (catalogData == null) return false;

            bool sucess = true;
            string search_str = string.Empty;

            if (String.IsNullOrWhiteSpace(catalogData.Mfg) && String.IsNullOrWhiteSpace(catalogData.CatalogNum) && String.IsNullOrWhiteSpace(catalogData.AssemblyCode))
            {
                // Both the nearest and free-text flags are true here, while DoSearch's first
                // lookup asks for the same list definition with free text off.
                search_str = this.getListDefSearchString(catalogData, true, true);
            }
            else
            {
                CatalogItemID itemID = new CatalogItemID();
                itemID.CatalogNumber = catalogData.CatalogNum;
                itemID.Manufacturer = catalogData.Mfg;
                itemID.AssemblyCode = catalogData.AssemblyCode;
                search_str = this._catalog_store.getExistingItemSearchString(catalogData.TableName, itemID, true);
            }

            if (String.IsNullOrEmpty(search_str))
            {
                // Trim below strips the joining spaces at the ends, and a result that is only
                // whitespace counts as failure.
                search_str = CatalogStoreFactory.Instance.ActiveQueryBuilder.FormatSearchStringCriteria(catalogData.Mfg)
                                + " "
                                + CatalogStoreFactory.Instance.ActiveQueryBuilder.FormatSearchStringCriteria(catalogData.CatalogNum)
                                + " "
                                + CatalogStoreFactory.Instance.ActiveQueryBuilder.FormatSearchStringCriteria(catalogData.AssemblyCode);
            }

            search_str = search_str.Trim();

            if (String.IsNullOrWhiteSpace(search_str))
            {
                search_str = string.Empty;
                sucess = false;
            }
            else
            {
                // Only a non-blank string becomes LastSearch, so a failed lookup keeps the
                // previous search.
                this._catalog_search.LastSearch = search_str;
            }

            this.LookupFamilyName = catalogData.FamilyName;
            this.LookupSubFamilyName = catalogData.SubfamilyName;

            this.GenConfig.CurrentSearchString = search_str;

            // The lookup's table name becomes the current category, which PreSearch and
            // OnLoadManufacturers then use.
            this.GenConfig.CurrentCategory = catalogData.TableName;
            return sucess;
        }

        /// <summary>
        /// A null argument keeps the existing environment but still refreshes the
        /// secondary-database flags; the remaining steps are skipped while no environment has been
        /// set. Order matters: mode and connection strings are copied into the environment, then
        /// pushed to CatalogStoreFactory, then the timeout is applied to the factory's active
        /// store, and only after that are the cached store instances dropped when DbModeChanged is
        /// set.
        /// </summary>
        private void SetCatalogGridEnv(CatalogGridEnv cgEnv = null)
        {
            if (cgEnv != null)
            {
                this._env_data = cgEnv;
            }

            // When a secondary path exists the saved SearchSecDb preference is restored; otherwise
            // the option is turned off. gConfig is non-null because the constructor created the
            // General section.
            string secondary_db_file = this.GetDatabasePath(false);
            GeneralConfiguration gConfig = this.GetGeneralConfigObject(false);
            if (secondary_db_file != null && secondary_db_file.Length > 0)
            {
                this.IsSearchSecDbAvailable = true;
                this.SearchSecDb = gConfig.SearchSecDb;
            }
            else
            {
                this.IsSearchSecDbAvailable = false;
                this.SearchSecDb = false;
            }

            if (this._env_data == null)
            {
                return;
            }

            this.ModeType = _env_data.ModeType;

            // Configuration wins: the environment's mode is overwritten with the configured one
            // and the change is flagged.
            if (this._env_data.DbMode != gConfig.DbConfig.DbMode)
            {
                this.DbModeChanged = true;
                this._env_data.DbMode = gConfig.DbConfig.DbMode;
            }

            // if this is in DB mode check the connection string and other values in the config data structure
            // reconfigure if there is a change
            if (gConfig.DbConfig.DbMode == DbStoreMode.SQLServer)
            {
                // A different catalog connection string is handled like a mode change, so the
                // store is reset and fetched again for the new server.
                if (this._env_data.DbConnectionString != gConfig.DbConfig.SQLServerConfig.CatalogConnectionString)
                {
                    this.DbModeChanged = true;
                }

                // Values outside 15 to 500 are replaced by -1 before being applied below; for
                // example a configured 10 becomes -1, while 30 is kept.
                if (!CheckIfCommandTimeoutWithinRange(this.GenConfig.DbConfig.SQLServerConfig.Timeout))
                {
                    this.GenConfig.DbConfig.SQLServerConfig.Timeout = -1;
                }

                this._env_data.DbConnectionString = gConfig.DbConfig.SQLServerConfig.CatalogConnectionString;
                this._env_data.FootprintDbConnectionString = gConfig.DbConfig.SQLServerConfig.FootprintConnectionString;
            }

            this.IsInventorMode = this._env_data.IsInventorMode;
            // Must follow the environment updates above so the factory receives the new mode and
            // the new connection strings or file paths.
            this.UpdateCatalogStoreFactoryWithEnvData();

            if (gConfig.DbConfig.DbMode == DbStoreMode.SQLServer)
            {
                // saveConfig is false, so the timeout goes to the active store without rewriting
                // the database configuration.
                this.SetCommandTimeout(this.GenConfig.DbConfig.SQLServerConfig.Timeout, false);
            }

            if (this.DbModeChanged)
            {
                this.ResetCatalogStoreInstances();
            }
        }

        #region Config Helpers

        /// <summary>
        /// Each config helper looks up its section by key in the shared ConfigurationManager and,
        /// when asked, creates and registers an empty one. A missing entry, or one of another type,
        /// yields null with createIfNull false and is replaced by a new section with createIfNull
        /// true.
        /// </summary>
        private GeneralConfiguration GetGeneralConfigObject(bool createIfNull = false)
        {
            GeneralConfiguration config = ConfigurationManager.Instance["General"] as GeneralConfiguration;
            if (config == null && createIfNull)
            {
                config = new GeneralConfiguration();
                ConfigurationManager.Instance["General"] = config;
            }
            return config;
        }

        private GlobalSearchConfiguration GetGlobalSearchConfigObject(bool createIfNull = false)
        {
            GlobalSearchConfiguration config = ConfigurationManager.Instance["Global Search"] as GlobalSearchConfiguration;
            if (config == null && createIfNull)
            {
                config = new GlobalSearchConfiguration();
                ConfigurationManager.Instance["Global Search"] = config;
            }
            return config;
        }

        /// <summary>
        /// Keyed by category name; a null or empty category returns null without touching the
        /// manager, even with createIfNull true.
        /// </summary>
        internal CategoryBasedConfiguration GetCategoryBasedConfigObject(string category, bool createIfNull = false)
        {
            if (String.IsNullOrEmpty(category))
            {
                return null;
            }

            CategoryBasedConfiguration config = ConfigurationManager.Instance[category] as CategoryBasedConfiguration;
            if (config == null && createIfNull)
            {
                config = new CategoryBasedConfiguration();
                ConfigurationManager.Instance[category] = config;
            }
            return config;
        }

        private DatabaseConfigurationSettings GetDatabaseConfigObject(bool createIfNull = false)
        {
            DatabaseConfigurationSettings config = ConfigurationManager.Instance["DbConfig"] as DatabaseConfigurationSettings;
            if (config == null && createIfNull)
            {
                config = new DatabaseConfigurationSettings();
                ConfigurationManager.Instance["DbConfig"] = config;
            }

            return config;
        }

        #endregion //Config Helpers

        #region Catalog Libray Management Support

        /// <summary>
        /// Any exception makes this return false; only an AceDataAccessException is passed out
        /// through error, and others leave it null. A null CatalogStore also ends up in the catch
        /// as a NullReferenceException.
        /// </summary>
        public bool IsCatalogStoreWriteable(out AceDataAccessException error)
        {
            error = null;
            try
            {
                return this.CatalogStore.DbStore.isWriteable();
            }
            catch (Exception err)
            {
                if (err is AceDataAccessException)
                {
                    error = err as AceDataAccessException;
                }
                return false;
            }
        }
        /// <summary>
        /// Follows the same error contract as IsCatalogStoreWriteable: false on any exception, with
        /// error set only for AceDataAccessException.
        /// </summary>
        public bool ConnectToCatalogStore(out AceDataAccessException error)
        {
            bool connectionSuccess = false;
            error = null;
            try
            {
                connectionSuccess = this._catalog_store.DbStore.connect();
            }
            catch(Exception err)
            {
                if (err is AceDataAccessException)
                {
                    error = err as AceDataAccessException;
                }
                connectionSuccess = false;
                //clear any cached data that might have been present until now.
                this._catalog_store.clearCachedTable();
            }
            return connectionSuccess;
        }

        /// <summary>
        /// Any exception, including one from a null store, is swallowed and the call just returns.
        /// </summary>
        public void ClearCatalogCache()
        {
            try
            {
                this._catalog_store.clearCachedTable();
            }
            catch { }
        }

        /// <summary>
        /// SQL Server mode hands the factory connection strings; any other mode hands it the
        /// primary file path from GetDatabasePath(true) and the footprint file path.
        /// </summary>
        private void UpdateCatalogStoreFactoryWithEnvData()
        {
            CatalogStoreFactory catalogFactory = CatalogStoreFactory.Instance;

            catalogFactory.DbMode = this._env_data.DbMode;
            if (_env_data.DbMode == DbStoreMode.SQLServer)
            {
                catalogFactory.PrimaryDbConnString = this._env_data.DbConnectionString;
                catalogFactory.FootprintDbConnString = this._env_data.FootprintDbConnectionString;
            }
            else
            {
                catalogFactory.PrimaryDbConnString = this.GetDatabasePath(true);
                catalogFactory.FootprintDbConnString = this._env_data.FootprintDbFullPath;
            }
        }

        /// <summary>
        /// Disconnects the current store before dropping it, and nulls the search and validator
        /// along with it because both were built around the old store. The next CatalogEnvironment
        /// assignment or CatalogDbValidator read recreates them.
        /// </summary>
        private void ResetCatalogStoreInstances()
        {
            if (this._catalog_store != null)
            {
                this._catalog_store.disconnectDataStore();
            }

            this._catalog_search = null;
            this._catalog_store = null;
            this._catalogDbValidator = null;

            if (this._env_data.DbMode == DbStoreMode.Access)
            {
                IFootprintDbStore footPrintDbStore = CatalogStoreFactory.Instance.ActiveFootprintStore;
            }
        }

        /// <summary>
        /// Reads the timeout from CatalogStoreFactory.Instance.ActiveCatStore rather than from the
        /// CatalogStore property.
        /// </summary>
        public int GetCommandTimeout()
        {
            int timeout;

            ICatalogStore catalogStore = CatalogStoreFactory.Instance.ActiveCatStore;
            timeout = catalogStore.getCommandTimeout();

            return timeout;
        }

        /// <summary>
        /// Always returns true. With saveConfig the value is also stored in the SQL Server settings
        /// and the database configuration is saved, and the result of that save is not checked.
        /// </summary>
        public bool SetCommandTimeout(int timeout, bool saveConfig = false)
        {
            ICatalogStore catalogStore = CatalogStoreFactory.Instance.ActiveCatStore;
            catalogStore.setCommandTimeout(timeout);

            if (saveConfig)
            {
                this.GenConfig.DbConfig.SQLServerConfig.Timeout = timeout;
                this.SaveDatabaseConfiguration();
            }

            return true;
        }

        /// <summary>
        /// The range is inclusive: 15 and 500 pass, 14 and 501 fail.
        /// </summary>
        public bool CheckIfCommandTimeoutWithinRange(int timeout)
        {
            if ( 15 > timeout ||  500 < timeout)
            {
                return false;
            }
            return true;
        }
        #endregion //Catalog Libray Management Support

        #region Search

        /// <summary>
        /// Returns false without touching EmptySearch when there is no store or the connection
        /// fails, and that connection error is not passed to exceptionHandler. Otherwise it hands
        /// preparation of CurrentCategory to the search object, naming OnPreSearchComplete as the
        /// callback, and returns true. revertFromLookup keeps the EmptySearch result of a lookup
        /// search just done.
        /// </summary>
        public bool PreSearch(ExceptionHandler exceptionHandler, bool revertFromLookup = false)
        {
            AceDataAccessException error = null;
            if (this._catalog_store == null
            || !ConnectToCatalogStore(out error))
            {
                return false;
            }

            if (!revertFromLookup)
            {
                this.EmptySearch = false;
            }

            // Relies on the search object that the CatalogEnvironment setter creates alongside the
            // store.
            this._catalog_search.prepareSearch(this._gen_config.CurrentCategory, OnPreSearchComplete, exceptionHandler);
            return true;
        }

        /// <summary>
        /// Static so it can be passed as the completion callback; it works through the singleton.
        /// Manufacturers are loaded before CachingComplete is raised, so listeners see the list
        /// already in place.
        /// </summary>
        public static void OnPreSearchComplete(ICatalogStore catalogStore)
        {
            CatalogGridViewModel.GetInstance().OnLoadManufacturers(catalogStore);
            CatalogGridViewModel vm = CatalogGridViewModel.GetInstance(true);
            vm.CachingComplete = true;
        }

        /// <summary>
        /// Dictionary keys are upper-cased and sorted, then stored on the current category's
        /// configuration, which is created if missing. Example: keys "xa" and "Yb" become "XA",
        /// "YB"; keys differing only in case both appear. A failed call or an empty result leaves
        /// the existing list as it was.
        /// </summary>
        internal void OnLoadManufacturers(ICatalogStore catalogStore)
        {
            Dictionary<string, string> manufacturers = new Dictionary<string, string>();
            if (catalogStore.getManufacturers(this._gen_config.CurrentCategory, ref manufacturers))
            {
                if (manufacturers.Count > 0)
                {
                    System.Collections.ObjectModel.ObservableCollection<string> manufacturerList = new System.Collections.ObjectModel.ObservableCollection<string>();
                    foreach (KeyValuePair<string, string> kvPair in manufacturers)
                    {
                        manufacturerList.Add(kvPair.Key.ToUpper());
                    }

                    manufacturerList = new System.Collections.ObjectModel.ObservableCollection<string>(manufacturerList.OrderBy(a => a));

                    this.GetCategoryBasedConfigObject(this._gen_config.CurrentCategory, true).Manufacturers = manufacturerList;
                }
            }
        }

        /// <summary>
        /// A failed connection reports the error through exceptionHandler when both exist and
        /// returns false; otherwise it returns true even when nothing is found, with EmptySearch
        /// carrying that outcome. A first lookup builds criteria from the environment's lookup data
        /// much like populateCatalogLookup but with free text off; later calls run
        /// CurrentSearchString, or "*" when it is empty, against the visible columns.
        /// </summary>
        public bool DoSearch(bool isFirstTimeLookup, ExceptionHandler exceptionHandler = null)
        {
            AceDataAccessException error;
            if (!this.ConnectToCatalogStore(out error))
            {
                if (exceptionHandler != null && error != null)
                {
                    exceptionHandler(error, null, AceDbType.Catalog);
                }
                return false;
            }
            if (isFirstTimeLookup)
            {
                CatLkupData catalogLookup = CatalogEnvironment.CatalogLookupData;
                string srchCriteria = null;
                String saveString;

                // CatalogEnvironment.CatalogLookupData is read without a null check; assigning
                // CatalogData sets it.
                if (String.IsNullOrWhiteSpace(catalogLookup.Mfg) && String.IsNullOrWhiteSpace(catalogLookup.CatalogNum) && String.IsNullOrWhiteSpace(catalogLookup.AssemblyCode))
                {
                    srchCriteria = this.getListDefSearchString(catalogLookup, true, false);
                }
                else
                {
                    CatalogItemID itemID = new CatalogItemID();
                    itemID.CatalogNumber = catalogLookup.CatalogNum;
                    itemID.Manufacturer = catalogLookup.Mfg;
                    itemID.AssemblyCode = catalogLookup.AssemblyCode;
                    srchCriteria = this.CatalogStore.getExistingItemSearchString(catalogLookup.TableName, itemID, false);
                }

                // getListDefSearchString never returns null, so the simple search below is reached
                // only when getExistingItemSearchString returns null; an empty string still goes
                // to the parametric search.
                if (srchCriteria != null)
                {
                    if (this.CatalogSearch.executeParametricSearch(this.GenConfig.CurrentCategory, srchCriteria, this.ActiveBlockName, true))
                    {
                        this.EmptySearch = false;
                    }
                    else
                    {
                        this.EmptySearch = true;
                    }
                }
                else
                {
                    if (this.CatalogSearch.executeParametricSearchSimple(this.GenConfig.CurrentCategory, catalogLookup.Mfg, catalogLookup.CatalogNum, catalogLookup.AssemblyCode, this.ActiveBlockName, true))
                    {
                        this.EmptySearch = false;
                    }
                    else
                    {
                        this.EmptySearch = true;
                    }
                }

                saveString = this.CatalogSearch.LastSearch; // Save string from executeParametricSearch...
                this.PreSearch(exceptionHandler, true);     // Doing a PreSearch wipes out LastSearch...
                this.CatalogSearch.LastSearch = saveString;  // So switching it back and storing saved String back in...
            }
            else
            {
                string search_str = String.Empty;
                if (string.IsNullOrEmpty(this.GenConfig.CurrentSearchString))
                {
                    search_str = "*";
                }
                else
                {
                    search_str = this.GenConfig.CurrentSearchString;
                }

                if (this.CatalogSearch.executeSearch(search_str, this.ActiveBlockName, true, exceptionHandler, this.getVisibleIndexes()))
                {
                    this.EmptySearch = false;
                }
                else
                {
                    this.EmptySearch = true;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns the Index of every visible column setting except 9, 8 and 18, sorted ascending.
        /// Example: visible indexes 18, 2, 9 and 5 give [2, 5]. Repeated indexes are kept.
        /// </summary>
        private int[] getVisibleIndexes()
        {
            int[] exclude_columns = new int[] { 9, 8, 18 };
            GeneralConfiguration currentConfig = this.GenConfig;
            List<int> indexes = new List<int>(currentConfig.ColumnSettings.Count);
            
            foreach (ColumnSetting setting in currentConfig.ColumnSettings)
            {
                if (setting.Visibility == System.Windows.Visibility.Visible && !exclude_columns.Contains(setting.Index))
                {
                    indexes.Add(setting.Index);
                }
            }

            indexes.Sort();
            int[] visible_indexes = new int[indexes.Count];
            indexes.CopyTo(visible_indexes);
            return visible_indexes;
        }

        #endregion //Search

    }
}
