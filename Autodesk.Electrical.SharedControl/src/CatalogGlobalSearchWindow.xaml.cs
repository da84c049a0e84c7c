/*
 * Hosts a catalog search dialog whose grids bind to a CatalogGlobalSearchViewModel, which is set
 * as the DataContext. The constructor passes the store, search text and mode to the view model and
 * sizes the window from a shared GlobalSearchConfiguration. Loading starts the search. Closing
 * stops it, captures the chosen record in a Selection and writes the current size back to that
 * configuration. Column header names, order and sort direction are kept in the configuration's
 * column settings and matched to the generated columns by position. Unloading drops the
 * configuration and view model and clears the grid bindings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using System.Data;
using Autodesk.Electrical.Database;

namespace Autodesk.Electrical.SharedControl
{
	/// <summary>
	/// Interaction logic for CatalogGlobalSearchWindow.xaml
	/// </summary>
	public partial class CatalogGlobalSearchWindow : Window
	{
		/// <summary>
		/// Backing field for ViewModel; it is created on the first read of the property.
		/// </summary>
		private CatalogGlobalSearchViewModel _viewModelInst = null;
		private GlobalSearchConfiguration _globalSearchConfig = null;
		private Selection _userSelection = null;

		public event EventHandler OnHelp;

		#region Public Properties

		/// <summary>
		/// If this is read after the Unloaded handler has set it to null, the getter creates a
		/// fresh, empty view model instead of returning null.
		/// </summary>
		public CatalogGlobalSearchViewModel ViewModel
		{
			get
			{
				if (_viewModelInst == null)
					_viewModelInst = new CatalogGlobalSearchViewModel();
				return _viewModelInst;
			}
			set
			{
				_viewModelInst = value;
			}
		}

		public GlobalSearchConfiguration GlobalSearchConfig
		{
			get
			{
				return _globalSearchConfig;
			}
			set
			{
				_globalSearchConfig = value;
			}
		}
		/// <summary>
		/// Filled in by the Closing handler, so the caller can read the picked record after the
		/// dialog ends.
		/// </summary>
		public Selection UserSelection
		{
			get
			{
				return _userSelection;
			}
			set
			{
				_userSelection = value;
			}
		}


		#endregion

#nullable enable
		public CatalogGlobalSearchWindow(ICatalogStore? store, string? searchTxt, CatalogGridEnv.MiscCatMode mcMode,
										GlobalSearchConfiguration? globalSearchConfig)
		{
			InitializeComponent();

			ViewModel.CatalogStore = store;
			ViewModel.SearchText = searchTxt;
			ViewModel.MiscCatMode = mcMode;
			GlobalSearchConfig = globalSearchConfig;

			// Both stored dimensions must be positive; for example, a width of 0 with a height of
			// 600 still falls back to 800 x 500.
			if (GlobalSearchConfig.WindowWidth > 0 && GlobalSearchConfig.WindowHeight > 0)
			{
				this.Width = GlobalSearchConfig.WindowWidth;
				this.Height = GlobalSearchConfig.WindowHeight;
			}
			else
			{
				this.Width = 800.0;
				this.Height = 500.0;
			}

			// Assigned last, so the bindings first see a view model that already holds the store,
			// text and mode.
			this.DataContext = ViewModel;
		}
#nullable disable

		/// <summary>
		/// Runs once the native window handle exists, which the style change below needs.
		/// </summary>
		private void MainWindow_SourceInitialized(object sender, EventArgs e)
		{
			HideMinimizeAndMaximizeButtons();
		}

		#region Hide Min/Max Button
		private const int GWL_STYLE = Win32Interop.GWL_STYLE;
		private const int WS_MAXIMIZEBOX = 0x10000;
		private const int WS_MINIMIZEBOX = 0x20000;

		[DllImport("user32.dll", SetLastError = true)]
		private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32.dll")]
		private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

		/// <summary>
		/// Clears the maximize (0x10000) and minimize (0x20000) bits from the current window style;
		/// if no handle exists yet, nothing changes.
		/// </summary>
		private void HideMinimizeAndMaximizeButtons()
		{
			IntPtr hwnd = new WindowInteropHelper(this).Handle;
			if (hwnd == IntPtr.Zero)
			{
				return;
			}
			int currentStyle = GetWindowLong(hwnd, GWL_STYLE);

			SetWindowLong(hwnd, GWL_STYLE, (currentStyle & ~WS_MAXIMIZEBOX & ~WS_MINIMIZEBOX));
		}
		#endregion

		#region Grid Sorting

		/// <summary>
		/// Re-applies a stored sort and does nothing when no direction is stored. The view's sort
		/// key is the global attribute name, because the setting's Name holds the localized header;
		/// the column's SortDirection only drives the header arrow.
		/// </summary>
		private void RestoreSorting(ColumnSetting colSetting, DataGrid gridSource)
		{
			if (colSetting.SortDirection == null)
				return;

			ListSortDirection ceDirection =  (colSetting.SortDirection == ListSortDirection.Ascending) ?
									ListSortDirection.Ascending : ListSortDirection.Descending;

			ICollectionView dataView = CollectionViewSource.GetDefaultView(gridSource.ItemsSource);
			// Clearing first leaves a single sort key, which matches the Sorting handler keeping
			// only one column sorted.
			dataView.SortDescriptions.Clear();
			string columnName = Util.getAttrGlobalName(colSetting.Name);
			dataView.SortDescriptions.Add(new SortDescription(columnName, ceDirection));

			gridSource.Columns[colSetting.Index].SortDirection = ceDirection;

			dataView.Refresh();
		}
		#endregion

		#region Events Handling

		private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
			ViewModel.DoSearch();
		}

		private void MainWindow_Closing(object sender, System.EventArgs e)
		{
			// The search is stopped before the current record and category are read. The size is
			// then stored so the next window built with this configuration reopens at the same
			// size.
			ViewModel.DoStopSearch();
			//Keep user selection 
			UserSelection = new Selection(ViewModel.CurCategoryViewRecord, ViewModel.CurCategory);

			//save window size to config
			GlobalSearchConfig.WindowWidth = this.Width;
			GlobalSearchConfig.WindowHeight = this.Height;
		}
		// Provide handler for Ok button
		private void Ok_Button_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			this.DialogResult = true;
		}

		private void CurCategoryViewDataGrid_AutoGeneratedColumns(object sender, EventArgs e)
		{
			// Columns are matched to saved settings by position, so settings[i] describes column
			// i.
			int colNums = this.CurCategoryViewDataGrid.Columns.Count;
			if (colNums == 0)
				return;

			List<ColumnSetting> colSettings = GlobalSearchConfig.CurrentCategoryViewColumnSettings;

			for (int i = 0; i < colNums; i++)
			{
				//Replace header name from global to local
				this.CurCategoryViewDataGrid.Columns[i].Header = Util.getAttrLocalName(this.CurCategoryViewDataGrid.Columns[i].Header as string);
				this.CurCategoryViewDataGrid.Columns[i].Visibility = Visibility.Visible;

				ColumnSetting colSetting = null;
				if (i < colSettings.Count)
					colSetting = colSettings[i];

				// A column beyond the saved list gets a new setting appended, so a grid with 5
				// columns and 3 saved settings ends up with 5 settings.
				if (colSetting == null) //new item
				{
					colSetting = new ColumnSetting(this.CurCategoryViewDataGrid.Columns[i],
						this.CurCategoryViewDataGrid.Columns.IndexOf(this.CurCategoryViewDataGrid.Columns[i]));
					colSettings.Add(colSetting);
				}
				else //existing one, set validate index, name and re-apply sorting if required
				{
					colSetting.Index = this.CurCategoryViewDataGrid.Columns.IndexOf(this.CurCategoryViewDataGrid.Columns[i]);
					// Name takes the localized header set just above; RestoreSorting converts it
					// back to the global name.
					colSetting.Name = this.CurCategoryViewDataGrid.Columns[i].Header.ToString();
					if (colSetting.SortDirection != null)
					{
						RestoreSorting(colSetting, this.CurCategoryViewDataGrid);
					}
				}
			}
		}

		private void CurCategoryViewDataGrid_Sorting(object sender, DataGridSortingEventArgs e)
		{
			// Toggles the way a header click does: an unsorted or descending column becomes
			// ascending, and an ascending one becomes descending.
			ListSortDirection direction = (e.Column.SortDirection != ListSortDirection.Ascending) ?
									ListSortDirection.Ascending : ListSortDirection.Descending;

			List<ColumnSetting> colSettings = GlobalSearchConfig.CurrentCategoryViewColumnSettings;

			for (int i = 0; i < this.CurCategoryViewDataGrid.Columns.Count; i++)
			{
				if (e.Column.DisplayIndex == this.CurCategoryViewDataGrid.Columns[i].DisplayIndex)
				{
					colSettings[i].SortDirection = direction;
				}
				else
				{
					colSettings[i].SortDirection = null;
				}
			}
		}

		private void HelpExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// Raises OnHelp only when a handler is attached; with none, the help command does
			// nothing.
			if (OnHelp != null)
				OnHelp(this, EventArgs.Empty);
		}

		private void MainWindow_Unloaded(object sender, RoutedEventArgs e)
		{
			// Dropping the configuration and view model and clearing the grid bindings releases
			// the grids' references to the view model's data before the forced collection below.
			this.GlobalSearchConfig = null;
			//Release View Model
			this.ViewModel.ClearAll();
			this.ViewModel = null;

			//Release binding 
			BindingOperations.ClearAllBindings(this.CategoriesDataGrid);
			CategoriesDataGrid.ClearValue(DataGrid.ItemsSourceProperty);
			BindingOperations.ClearBinding(this.CategoriesDataGrid, DataGrid.ItemsSourceProperty);

			BindingOperations.ClearAllBindings(this.CurCategoryViewDataGrid);
			CurCategoryViewDataGrid.ClearValue(DataGrid.SelectedItemProperty);
			BindingOperations.ClearBinding(this.CurCategoryViewDataGrid, DataGrid.SelectedItemProperty);

			CurCategoryViewDataGrid.ClearValue(DataGrid.ItemsSourceProperty);
			BindingOperations.ClearBinding(this.CurCategoryViewDataGrid, DataGrid.ItemsSourceProperty);


			//GC
			GC.Collect();
		}

		private void CurCategoryViewRecord_DoubleClick(object sender, MouseButtonEventArgs e)
		{
			//close dialog with selection returned
			this.DialogResult = true;
			this.Close();
		}
		#endregion


		#region Embeded Class
		/// <summary>
		/// Snapshot of the chosen record's identifying values. Each value stays an empty string
		/// when the category, the row view or its row is missing, or when the table lacks that
		/// column. A DBNull cell also yields an empty string, since only a null reference is
		/// skipped.
		/// </summary>
		public class Selection
		{
			public Selection(System.Data.DataRowView rv, CatalogGlobalSearchViewModel.CategoryEntry catEntry)
			{
				if (catEntry == null || rv == null || rv.Row == null)
					return;

				// The category is taken from the entry's Table value.
				_category = catEntry.Table;
				DataRow row = rv.Row;
				if (row.Table.Columns.Contains("MANUFACTURER") && row["MANUFACTURER"] != null)
					_mfg = row["MANUFACTURER"].ToString();
				//next few items actually normalize to "CATALOG", "ASSEMBLYCODE".
				//  We prefer to use Model/UMDLNO, but problem is on DB side we don't normalize the column names. They vary in each catalog table
				if (row.Table.Columns.Contains("CATALOG") && row["CATALOG"] != null)
					_catalognum = row["CATALOG"].ToString();
				if (row.Table.Columns.Contains("ASSEMBLYCODE") && row["ASSEMBLYCODE"] != null)
					_assycode = row["ASSEMBLYCODE"].ToString();
			}

			public string Category
			{
				get
				{
					return _category;
				}
			}
			public string CatalogNumber
			{
				get
				{
					return _catalognum;
				}
			}
			public string Manufacturer
			{
				get
				{
					return _mfg;
				}
			}
			public string AssemblyCode
			{
				get
				{
					return _assycode;
				}
			}

			private string _category = String.Empty;
			private string _catalognum = String.Empty;
			private string _mfg = String.Empty;
			private string _assycode = String.Empty;

		}
		#endregion
	}
}
