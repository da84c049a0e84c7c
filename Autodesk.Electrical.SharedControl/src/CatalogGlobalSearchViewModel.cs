/*
 * Runs a text search across the component categories of a catalog store, one category at a time on
 * background tasks. It exposes the non-empty results as bindable category entries, along with
 * progress and selection state. DoSearch queues category names, sets progress to the queue length
 * and starts a chain in which each finished category dequeues the next, until the queue empties or
 * a stop is requested. Each result is trimmed to a fixed set of columns and added to Categories.
 * The first result added is selected, which in turn selects its view and first row. CatalogStore
 * must be set before searching, and ClearAll drops it along with the results.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.Electrical.Database;
using System.Threading.Tasks;

namespace Autodesk.Electrical.SharedControl
{
    public class CatalogGlobalSearchViewModel : ObservableObjectBase
    {
        #region members
        private string _searchTxt = string.Empty;
        /// <summary>
        /// Any mode other than Exclusive, Unset included, leaves MISC_CAT categories out of the
        /// search.
        /// </summary>
        private CatalogGridEnv.MiscCatMode _miscCatMode = CatalogGridEnv.MiscCatMode.Unset;

        private ICatalogStore _catStore;
        private CatalogSearchStateless _catSearch;

        /// <summary>
        /// Non-generic queue of category names still to search. DoSearch fills it and
        /// DoSearchForNextCategory drains it.
        /// </summary>
        private Queue _categoriesToSearch;
        private bool _isSearchCancelled;
        /// <summary>
        /// Task of the category currently being searched, kept so that DoStopSearch can wait for
        /// it.
        /// </summary>
        private Task<DataView> _backgroundTask;

        private double _progressMin;
        private double _progressMax;
        private double _progressValue;

        #endregion

        #region properties
        public ICatalogStore CatalogStore
        {
            get { return _catStore; }
            set
            {
                _catStore = value;
                // Every assignment rebuilds the search helper around the new store. Setting the
                // store is therefore how searching is re-enabled after ClearAll.
                _catSearch = new CatalogSearchStateless(_catStore);
            }
        }

        /// <summary>
        /// Raises no change notification. It is read as each category's background task runs, so a
        /// change during a search affects only later categories.
        /// </summary>
        public string SearchText{get{return _searchTxt;}
            set{_searchTxt = value;}}

        public CatalogGridEnv.MiscCatMode MiscCatMode
        {
            get
            {
                return _miscCatMode;
            }
            set
            {
                if (this._miscCatMode != value)
                {
                    this._miscCatMode = value;
                    this.Notify("MiscCatMode");
                }
            }
        }

        /// <summary>
        /// Created on first use, so callers never see null.
        /// </summary>
        private Queue CategoriesToSearch
        {
            get 
            {
                if (_categoriesToSearch == null)
                    _categoriesToSearch = new Queue();
                return _categoriesToSearch;
            }
        }

        private bool IsSearchCancelled
        {
            get { return _isSearchCancelled; }
            set { _isSearchCancelled = value; }
        }

        private Task<DataView> BackgroundTask
        {
            get { return _backgroundTask; }
            set { _backgroundTask = value;}
        }

        public double ProgressMin
        {
            get { return _progressMin; }
            set { _progressMin = value; this.Notify("ProgressMin"); }
        }

        public double ProgressMax
        {
            get { return _progressMax; }
            set { _progressMax = value; this.Notify("ProgressMax"); }
        }

        public double ProgressValue
        {
            get { return _progressValue; }
            set
            {
                _progressValue = value;
                this.Notify("ProgressValue");
                // SearchState is computed from the progress values, so it is re-notified with
                // every step.
                this.Notify("SearchState");
            }
        }

        public enum SearchStateEnum
        {
            NotStarted = 0,
            InProgress,
            Ended
        }

        public SearchStateEnum SearchState
        {
            get
            {
                // Example with ProgressMax 3: a value of 0 is NotStarted, 1 and 2 are InProgress,
                // and 3 or more is Ended. Before any search both values are 0, so the state reads
                // Ended.
                if (ProgressValue >= ProgressMax)
                {
                    return SearchStateEnum.Ended;
                }
                if (ProgressValue > 0)
                {
                    return SearchStateEnum.InProgress;
                }
                return SearchStateEnum.NotStarted;
            }
        }
        #endregion

        #region llistbinding
        /// <summary>
        /// Wraps one category's result view for the category list. Count and Table read through the
        /// view, so the view must not be null.
        /// </summary>
        public class CategoryEntry
        {
            private DataView _tableView = null;
            public int Count { get { return this.TableView.Count; } }
            public string Table { get { return this.TableView.Table.TableName; } }
            public DataView TableView 
            { 
                get 
                {
                    return _tableView; 
                } 
            }
            public CategoryEntry(DataView dataView)
            {
                _tableView = dataView;
            }
        }
        public string CategoriesColHeaderCount { get { return Autodesk.Electrical.SharedControl.Resources.StringResource.globalSearchCategoryColCount; } }
        public string CategoriesColHeaderName { get { return Autodesk.Electrical.SharedControl.Resources.StringResource.globalSearchCategoryColTableName; } }
        
        private ObservableCollection<CategoryEntry> _categories = null;

        public ObservableCollection<CategoryEntry> Categories
        {
            get
            {
                if (_categories == null)
                {
                    _categories = new ObservableCollection<CategoryEntry>();
                }
                return _categories;
            }
        }
        /// <summary>
        /// Resets the view model for reuse. It clears the selections without change notifications,
        /// detaches the store and search helper, and disposes each category's result view before
        /// emptying the list.
        /// </summary>
        public void ClearAll()
        {
            _curCategory = null;
            _curCategoryView = null;
            _curCategoryViewRecord = null;
            _catStore = null;
            _catSearch = null;
            if (_categories != null)
            {
                //Dispose the view of each category entry.
                foreach (CategoryEntry cat in _categories)
                {
                    if (cat != null)
                    {
                        cat.TableView.Dispose();
                    }
                }
                _categories.Clear();
            }
        }
        private CategoryEntry _curCategory = null;
        public CategoryEntry CurCategory
        {
            get { return _curCategory; }
            set
            {
                // The reference check avoids re-notifying for the same entry. A new entry also
                // switches the displayed view, which then selects its first row.
                if (!object.ReferenceEquals(_curCategory, value))
                {
                    _curCategory = value;
                    this.Notify("CurCategory");
                    this.CurCategoryView = _curCategory != null ? _curCategory.TableView : null;
                }
            }
        }
        private DataView _curCategoryView = null;
        public DataView CurCategoryView
        {
            get { return _curCategoryView; }
            set
            {
                if (!object.ReferenceEquals(_curCategoryView, value))
                {
                    _curCategoryView = value;
                    this.Notify("CurCategoryView");
                    // Any view change picks a new default record, or null for an empty or null
                    // view.
                    AutoSelectCategoryViewRecord();
                }
            }
        }
        private DataRowView _curCategoryViewRecord = null;
        public DataRowView CurCategoryViewRecord
        {
            get { return _curCategoryViewRecord; }
            set
            {
                if (!object.ReferenceEquals(_curCategoryViewRecord, value))
                {
                    _curCategoryViewRecord = value;
                    this.Notify("CurCategoryViewRecord");                    
                }
            }
        }
        #endregion

        #region member functions
        /// <summary>
        /// Does nothing without a store, or when the store reports no categories. A category whose
        /// name contains MISC_CAT, in any case, is queued only in Exclusive mode.
        /// </summary>
        public void DoSearch()
        {
            Dictionary<string, string> categoryNames = null;
            if (CatalogStore != null && CatalogStore.getComponentCategoryNames(ref categoryNames) && categoryNames.Count > 0)
            {
                foreach (string category in categoryNames.Keys)
                {
                    if (!string.IsNullOrEmpty(category))
                    {
                        if (MiscCatMode == CatalogGridEnv.MiscCatMode.Exclusive ||
                            !category.ToUpperInvariant().Contains("MISC_CAT"))
                        {
                            CategoriesToSearch.Enqueue(category);
                        }
                    }
                }
                // The progress maximum is the number of queued categories, one step per category.
                ProgressInit(CategoriesToSearch.Count);

                DoSearchForNextCategory(); //Do the first of the search tasks.
            }
        }
        /// <summary>
        /// Sets the flag that is checked between categories, then blocks until the running category
        /// search finishes. The chain stops after that category.
        /// </summary>
        public void DoStopSearch()
        {
            IsSearchCancelled = true;
            if (BackgroundTask != null)
            {
                BackgroundTask.Wait();
            }
        }

        /// <summary>
        /// Builds a one-line description from columns 1, 3 and 4. For example, values A, B, C, D, E
        /// give B "D" E. A row with fewer than five columns gives an empty string.
        /// </summary>
        public string DataRowToString(DataRow row)
        {
            if (row.Table.Columns.Count < 5)
            {
                return string.Empty;
            }
            return row[1] + " \"" + row[3] + "\" " + row[4];
        }
    
        #endregion
        #region "progress management"

        /// <summary>
        /// Only the first result added is auto-selected, because AutoSelectCategory acts only while
        /// nothing is selected.
        /// </summary>
        private void FillDataGrid(DataView dataView)
        {
            Categories.Add(new CategoryEntry(dataView));
            AutoSelectCategory();//bind first category
        }

        /// <summary>
        /// This method starts a background task to search in the next category,
        /// then continues with the following category unless the search was cancelled.
        /// </summary>
        private async void DoSearchForNextCategory()
        {
            // When the queue is empty, one extra step runs. With 2 categories, progress goes 1, 2,
            // then 3, and SearchState already reports Ended at 2.
            if (CategoriesToSearch.Count > 0)
            {
                string category = CategoriesToSearch.Dequeue() as string;
                if (!string.IsNullOrEmpty(category))
                {
                    // The search runs on a thread-pool thread. When the chain is started from the
                    // UI thread, the code after await resumes there, so Categories and progress
                    // are updated on that thread.
                    BackgroundTask = Task.Run<DataView>(() => { return DoSearchInCategory(SearchText, category); });
                    DataView dataView = null;
                    try
                    {
                        await BackgroundTask; //Continue when DoSearchInCategory completes.
                        //Update the UI with the search results.
                        dataView = BackgroundTask.Result;
                    }
                    catch (Exception ex)
                    {
                        // A failed category is traced and counted as done, so the search moves on.
                        System.Diagnostics.Trace.WriteLine(ex.ToString());
                    }
                    // Empty or failed results add no entry.
                    if (dataView != null && dataView.Count > 0)
                    {
                        FillDataGrid(dataView);
                        dataView = null;
                    }
                }
                // Steps once per dequeued item, even when that item was empty or failed.
                SearchProgressStep();

                // Each category starts only after the previous one finishes, so at most one
                // background search runs at a time.
                if (!IsSearchCancelled)
                    DoSearchForNextCategory();
            }
            else
            {
                //final clean-up
                SearchProgressStep();
            }
        }

        /// <summary>
        /// This method is called asynchronously in the background to search in one table at a time.
        /// </summary>
        /// <param name="searchText"></param>
        /// <param name="category"></param>
        /// <returns></returns>
        private DataView DoSearchInCategory(string searchText, string category)
        {
            // Returns null for a blank category, or when ClearAll has dropped the search helper. A
            // null result adds nothing.
            if (string.IsNullOrWhiteSpace(category) || _catSearch == null)
                return null;
            return FormatGlobalSearchDataView(_catSearch.searchCategory(category, searchText,
                new int[] { 0, 1, 7 }, false, null, null));
        }

        /// <summary>
        /// This method reduces the DataView for the global search result from any catalog category (table), to only the key columns (Catalog_NO, Type,
        /// Assembly_Code, Price and symbol names).
        /// </summary>
        /// <param name="oriDataView"></param>
        /// <returns></returns>
        public static DataView FormatGlobalSearchDataView(DataView oriDataView)
        {
            if (oriDataView == null)
                return null;

            // ToTable copies the view's rows into a new table, so the columns removed below leave
            // the original view intact.
            DataTable table = oriDataView.ToTable();
            HashSet<int> set = new HashSet<int>(new int[] {0, 1, 2, 3, 4, 7});
            // Columns are removed from the highest index down, so the indices still to be checked
            // do not shift. For example, nine columns keep 0 to 4 and 7, and drop 8, 6 and 5.
            for (int i = table.Columns.Count - 1; i >= 0; i--)
            {
                if (!set.Contains(i))
                    table.Columns.RemoveAt(i);
            }

            return new DataView(table);
        }

        private void AutoSelectCategory()
        {
            if (CurCategory == null && this.Categories.Count > 0)
            {
                CurCategory = this.Categories[0];
            }
        }
        /// <summary>
        /// The record is cleared first, so an empty or null view ends with no record selected.
        /// </summary>
        private void AutoSelectCategoryViewRecord()
        {
            this.CurCategoryViewRecord = null;
            if (this.CurCategoryView != null && this.CurCategoryView.Count > 0)
            {
                this.CurCategoryViewRecord = this.CurCategoryView[0];
            }
        }

        /// <summary>
        /// Progress management:
        /// Set the progress bar to the number of searchable categories, when starting the search.
        /// </summary>
        /// <param name="maxProgress"></param>
        private void ProgressInit(int maxProgress)
        {
            this.ProgressMin = 0;
            this.ProgressMax = maxProgress;
            // Setting the value last re-notifies SearchState after the new maximum is in place.
            this.ProgressValue = 0;
        }

        /// <summary>
        /// Progress management: step the progress bar when a category search is completed.
        /// </summary>
        private void SearchProgressStep()
        {
            ProgressValue++;
        }
        #endregion
    }
}
