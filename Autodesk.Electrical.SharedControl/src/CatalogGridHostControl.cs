/*
 * Hosts a WPF CatalogGrid inside a WinForms user control by placing it in an ElementHost docked in
 * the designer-created panel. Construction builds a CatalogGridEnv through the overridable
 * GetCatalogGridEnv and creates the grid from it. It then wires the grid's popup, end-dialog,
 * edit-mode and help events to this class's handlers and registers static image-converter
 * callbacks. OnClosing removes those subscriptions, saves configurations and destroys the grid.
 * Subclasses supply the symbol-insertion and help handlers, while dialog closing and title updates
 * go to the optional ICatalogControlHost.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using System.IO;
using Autodesk.Electrical.Database;
using Autodesk.Windows.Themes;
using AcePlatformMgd;

namespace Autodesk.Electrical.SharedControl
{
	public abstract partial class CatalogGridHostControl : UserControl
	{
		/// <summary>
		/// Created once in InitializeInternal; most public members null-check it, but
		/// ApplyActiveProjectSettings, SetCatalogData, SaveConfigurations and executeAutoSearch
		/// call it directly.
		/// </summary>
		private CatalogGrid m_WPFCatalogGridCtrl;
		private ElementHost m_ctrlHost;

		/// <summary>
		/// Null when the parameterless constructor is used, in which case CloseDialog and
		/// OnEditMode do nothing.
		/// </summary>
		private ICatalogControlHost m_parent;
		private Mode m_modeType;
		/// <summary>
		/// Reset to true on every initialization and cleared when the environment has no usable
		/// database reference.
		/// </summary>
		private bool m_initDone = true;
		/// <summary>
		/// Set only by SetCatalogData, so it is still null while the constructor builds the first
		/// environment.
		/// </summary>
		private CatLkupData m_catLkupData = null;

		#region Delegates
		public delegate void CatalogCtrlHandler();
		#endregion Delegates

		#region Events
		public event CatalogCtrlHandler OnCatalogCtrl_InsertSymbol = null;
		public event CatalogCtrlHandler OnCatalogCtrl_InsertSymbolComplete = null;
		public event CatalogCtrlHandler OnCatalogCtrl_BrowseSymbolCancel = null;
		#endregion Events

		#region Constructor
		public CatalogGridHostControl()
		{
			// Passes no host and leaves m_modeType at its default value.
			InitializeInternal(null);
		}

		public CatalogGridHostControl(ICatalogControlHost parent, Mode modeType)
		{
			// Must precede InitializeInternal, because GetCatalogGridEnv copies the mode into the
			// environment the grid is created with.
			m_modeType = modeType;
			InitializeInternal(parent);
		}

        #endregion Constructor

        #region Abstract Methods
        protected abstract void OnInsertSymbol(SymbolData button, RowInfo catalogItemInfo);

        protected abstract void OnBrowseInsertSymbol(BrowseCmdData data, RowInfo catalogItemInfo);

        protected abstract void OnHelp(object sender, EventArgs e);

        protected abstract void OnEditHelp(object sender, EventArgs e);

        protected abstract void OnOptionsHelp(object sender, EventArgs e);

        protected abstract void OnGlobalSearchHelp(object sender, EventArgs e);
        #endregion Abstract Methods

        #region Public Methods

        /// <summary>
        /// Builds a fresh environment from the current mode, catalog data and database
        /// configuration and pushes it to the existing grid rather than recreating it.
        /// </summary>
        public void ApplyActiveProjectSettings()
        {
            CatalogGridEnv cgEnv = new CatalogGridEnv();
            this.GetCatalogGridEnv(cgEnv);

            m_WPFCatalogGridCtrl.SetCatalogGridEnv(cgEnv);
        }

		public void SetCatalogData(CatLkupData catalogData)
		{
			m_catLkupData = catalogData;
			m_WPFCatalogGridCtrl.SetCatalogData(catalogData);
		}

		public CatalogGrid GetCatalogGridCtrl()
		{
			return m_WPFCatalogGridCtrl;
		}

		public bool SaveConfigurations()
		{
			return m_WPFCatalogGridCtrl.SaveConfigurations();
		}

		/// <summary>
		/// Removes exactly the handlers added in InitializeInternal; the static converter events
		/// are detached even without a grid, since a static event would otherwise keep this control
		/// reachable.
		/// </summary>
		public virtual void OnClosing()
		{
			SymSelectImageConverter.GeneratePreviewImage -= new SymSelectImageConverter.GeneratePreviewImageHandler(OnGeneratePreviewImage);
			SymSelectImageConverter.GetDwgIconPath -= new SymSelectImageConverter.GetDwgIconPathHandler(OnGetDwgIconPath);

			if (m_WPFCatalogGridCtrl != null)
			{
				m_WPFCatalogGridCtrl.OnPopupWnd_SymbolBtnClick -= new CatalogGrid.PopupWnd_SymbolBtnClickHandler(OnInsertSymbol);
				m_WPFCatalogGridCtrl.OnPopupWnd_BrowseBtnClick -= new CatalogGrid.PopupWnd_BrowseBtnClickHandler(OnBrowseInsertSymbol);
				m_WPFCatalogGridCtrl.OnPopupWnd_AcceptBtnClick -= new CatalogGrid.PopupWnd_AcceptBtnClickHandler(OnAcceptCatalogItemSelection);
				m_WPFCatalogGridCtrl.OnPopupWnd_AssemblyDetailsBtnClick -= new CatalogGrid.PopupWnd_AssemblyDetailsBtnClickHandler(OnAssemblyDetails);
				m_WPFCatalogGridCtrl.OnPopupWnd_InsertFootprintBtnClick -= new CatalogGrid.PopupWnd_InsertFootprintBtnClickHandler(OnInsertFootprint);
				
				m_WPFCatalogGridCtrl.OnEndDialog -= new CatalogGrid.EndDialogHandler(CloseDialog);
				m_WPFCatalogGridCtrl.OnEditBtnClick -= new CatalogGrid.OnEditBtnClickHandler(OnEditMode);

				m_WPFCatalogGridCtrl.OnHelp -= new EventHandler(OnHelp);
				m_WPFCatalogGridCtrl.OnEditHelp -= new EventHandler(OnEditHelp);
				m_WPFCatalogGridCtrl.OnOptionsHelp -= new EventHandler(OnOptionsHelp);
				m_WPFCatalogGridCtrl.OnGlobalSearchHelp -= new EventHandler(OnGlobalSearchHelp);

				// Saving happens before OnDestroy so the grid is still intact when its
				// configuration is written.
				SaveConfigurations();
				m_WPFCatalogGridCtrl.OnDestroy();
			}
		}

		public virtual void OnHide()
		{
			if (m_WPFCatalogGridCtrl != null)
			{
				m_WPFCatalogGridCtrl.OnHide();
			}
		}

		public virtual void OnShow()
		{
			if (m_WPFCatalogGridCtrl != null)
			{
				m_WPFCatalogGridCtrl.OnShow();
			}
		}

		public RowInfo GetSelectedCatalogItem()
		{
			if (m_WPFCatalogGridCtrl != null)
			{
				return m_WPFCatalogGridCtrl.GetSelectedCatalogItem();
			}

			return null;
		}

		/// <summary>
		/// False means the first environment had no Access path or SQL Server connection string;
		/// the grid was still created.
		/// </summary>
		public bool GetInitializationStatus()
		{
			return m_initDone;
		}

		#endregion Public Methods

		#region Properties

		public void executeAutoSearch()
		{
			this.GetCatalogGridCtrl().executeAutoSearch();
		}



		public Mode ModeType
		{
			get
			{
				return m_modeType;
			}
		}

		public bool KeepFocus
		{
			get
			{
				return m_WPFCatalogGridCtrl != null && m_WPFCatalogGridCtrl.KeepFocus;
			}
		}

		/// <summary>
		/// Read during construction, so an override must not depend on a derived class's own
		/// fields; true is passed to the grid and enables panel recoloring in OnThemeChange.
		/// </summary>
		public virtual bool IsThemed
		{
			get
			{
				return false;
			}
		}

	
		#endregion Properties

		#region UI Events
		/// <summary>
		/// Recolors only in SearchMode, and only when the palette's tab brush is a solid color; any
		/// other brush leaves the panel color unchanged.
		/// </summary>
		public virtual void OnThemeChange()
		{
			if(IsThemed)
			{
				if (m_modeType == Mode.SearchMode && m_panelCtrl != null)
				{
					if (ThemeManager.PaletteSettings.CurrentTheme.TabBackgroundBrush is SolidColorBrush brush)
					{
						Color color = brush.Color;
						// Copies the four channels one to one, e.g. WPF ARGB 255,45,45,48 becomes
						// the same System.Drawing color.
						m_panelCtrl.BackColor = System.Drawing.Color.FromArgb(color.A, color.R, color.G, color.B);
					}
				}
			}
		}
        
		#endregion UI Events

		#region Virtual Methods
		public bool ValidateDatabase()
		{
			return GetCatalogGridCtrl() != null && GetCatalogGridCtrl().ValidateDatabase();
		}

		public bool ValidateFootprintDatabase()
		{
			return GetCatalogGridCtrl() != null && GetCatalogGridCtrl().ValidateFootprintDatabase();
		}

		/// <summary>
		/// With a grid present, SQL Server mode always reports true; otherwise the connection
		/// context is treated as a file path, and an empty path or a missing file gives false.
		/// </summary>
		public bool GetDatabaseExist()
		{
			if (GetCatalogGridCtrl() != null)
			{
                if (CatalogStoreFactory.Instance.DbMode == DbStoreMode.SQLServer)
                {
                    return true; // Can't use File.Exists for SQL Server.
                }

                string DBName = CatalogGridViewModel.GetInstance(true).CatalogStore.DbStore.ConnectionContext;

				if (!string.IsNullOrEmpty(DBName))
				{
					return File.Exists(DBName);
				}
			}

			return false;
		}

		protected virtual void OnInsertFootprint(RowInfo catalogItemInfo)
		{
		}

		protected virtual void OnAssemblyDetails(string category, RowInfo catalogItemInfo)
		{
		}

		/// <summary>
		/// Runs from the base constructor via InitializeInternal, before any derived constructor
		/// body; connection strings are filled only in SQL Server mode, and this version sets no
		/// PrimaryDbFullPath.
		/// </summary>
		protected virtual void GetCatalogGridEnv(CatalogGridEnv cgEnv)
		{
			if (cgEnv == null)
			{
				return;
			}

			cgEnv.ModeType = m_modeType;

			cgEnv.CatalogLookupData = m_catLkupData;

            cgEnv.DbMode = CatalogGridViewModel.GetInstance(true).GenConfig.DbConfig.DbMode;
            if (cgEnv.DbMode == DbStoreMode.SQLServer)
            {
                cgEnv.DbConnectionString = CatalogGridViewModel.GetInstance(true).GenConfig.DbConfig.SQLServerConfig.CatalogConnectionString;
                cgEnv.FootprintDbConnectionString = CatalogGridViewModel.GetInstance(true).GenConfig.DbConfig.SQLServerConfig.FootprintConnectionString;
            }
        }

		/// <summary>
		/// The base version leaves icoPath unchanged.
		/// </summary>
		protected virtual void OnGetDwgIconPath(ref object icoPath, SymbolData symbol)
		{

		}

		/// <summary>
		/// The result is returned through the ref parameter for the static converter that raised
		/// the request.
		/// </summary>
		protected virtual void OnGeneratePreviewImage(ref object imageSource, string imageFile)
		{
			imageSource = AcePlatformMgd.InventorThumbnail.GetBitmapSource(imageFile);
		}
		#endregion Virtual Methods

		#region Protected Methods
		protected CatLkupData GetCatalogData()
		{
			return m_catLkupData;
		}

		/// <summary>
		/// The event is null when nothing is subscribed, so raising without a listener does
		/// nothing.
		/// </summary>
		protected void RaiseInsertEvent()
		{
			if (OnCatalogCtrl_InsertSymbol != null)
			{
				OnCatalogCtrl_InsertSymbol.Invoke();
			}
		}

		protected void RaiseInsertionCompleteEvent()
		{
			if (OnCatalogCtrl_InsertSymbolComplete != null)
			{
				OnCatalogCtrl_InsertSymbolComplete.Invoke();
			}
		}

		protected void RaiseBrowseSymbolCancelEvent()
		{
			if (OnCatalogCtrl_BrowseSymbolCancel != null)
			{
				OnCatalogCtrl_BrowseSymbolCancel.Invoke();
			}
		}
		#endregion Protected Methods

		#region Private Methods
		/// <summary>
		/// Order matters: InitializeComponent creates m_panelCtrl, which later receives the host
		/// and is read by OnThemeChange.
		/// </summary>
		private void InitializeInternal(ICatalogControlHost parent)
		{
			InitializeComponent();

			m_parent = parent;

			m_ctrlHost = new ElementHost();
			m_ctrlHost.Dock = DockStyle.Fill;

			m_initDone = true;
			CatalogGridEnv cgEnv = new CatalogGridEnv();
			this.GetCatalogGridEnv(cgEnv);

			// Identical primary and secondary paths clear the primary, e.g. both "cat.mdb" leaves
			// the primary null, which then marks initialization incomplete in Access mode.
			if (!string.IsNullOrEmpty(cgEnv.PrimaryDbFullPath) && cgEnv.PrimaryDbFullPath.Equals(cgEnv.SecondaryDbFullPath))
			{
				cgEnv.PrimaryDbFullPath = null;
			}

            // This only records the failure; construction continues and the grid is built anyway.
            if ((cgEnv.DbMode == DbStoreMode.ACCESS && string.IsNullOrEmpty(cgEnv.PrimaryDbFullPath)) ||
                (cgEnv.DbMode == DbStoreMode.SQLServer && string.IsNullOrEmpty(cgEnv.DbConnectionString)))
			{
			    // Note: must check if db exists before create catalog grid control  
			    m_initDone = false;
			}


			m_WPFCatalogGridCtrl = new CatalogGrid(cgEnv, this.IsThemed);
			m_WPFCatalogGridCtrl.OnPopupWnd_SymbolBtnClick += new CatalogGrid.PopupWnd_SymbolBtnClickHandler(OnInsertSymbol);
			m_WPFCatalogGridCtrl.OnPopupWnd_BrowseBtnClick += new CatalogGrid.PopupWnd_BrowseBtnClickHandler(OnBrowseInsertSymbol);
			m_WPFCatalogGridCtrl.OnPopupWnd_AcceptBtnClick += new CatalogGrid.PopupWnd_AcceptBtnClickHandler(OnAcceptCatalogItemSelection);
			m_WPFCatalogGridCtrl.OnPopupWnd_AssemblyDetailsBtnClick += new CatalogGrid.PopupWnd_AssemblyDetailsBtnClickHandler(OnAssemblyDetails);
			m_WPFCatalogGridCtrl.OnPopupWnd_InsertFootprintBtnClick += new CatalogGrid.PopupWnd_InsertFootprintBtnClickHandler(OnInsertFootprint);
			m_WPFCatalogGridCtrl.OnEndDialog += new CatalogGrid.EndDialogHandler(CloseDialog);
			m_WPFCatalogGridCtrl.OnEditBtnClick += new CatalogGrid.OnEditBtnClickHandler(OnEditMode);

			m_WPFCatalogGridCtrl.OnHelp += new EventHandler(OnHelp);
			m_WPFCatalogGridCtrl.OnEditHelp += new EventHandler(OnEditHelp);
			m_WPFCatalogGridCtrl.OnOptionsHelp += new EventHandler(OnOptionsHelp);
			m_WPFCatalogGridCtrl.OnGlobalSearchHelp += new EventHandler(OnGlobalSearchHelp);



			m_ctrlHost.Child = m_WPFCatalogGridCtrl;

			m_panelCtrl.Controls.Add(m_ctrlHost);
			// The grid's Tag refers back to the WinForms panel that hosts it.
			m_WPFCatalogGridCtrl.Tag = m_panelCtrl;
            // Called after the panel is populated, so a themed subclass gets its initial
            // background at construction.
            OnThemeChange();

			// These callbacks are static and shared by every instance; each control adds its own
			// handlers, and OnClosing removes them.
			SymSelectImageConverter.GeneratePreviewImage += new SymSelectImageConverter.GeneratePreviewImageHandler(OnGeneratePreviewImage);
			SymSelectImageConverter.GetDwgIconPath += new SymSelectImageConverter.GetDwgIconPathHandler(OnGetDwgIconPath);
		}

		/// <summary>
		/// Accepting a selection closes the host window as not cancelled.
		/// </summary>
		private void OnAcceptCatalogItemSelection()
		{
			CloseDialog(false);
		}

		protected virtual void CloseDialog(bool bCancel)
		{
			if (m_parent != null)
			{
				m_parent.CloseWindow(bCancel);
			}
		}

		/// <summary>
		/// Forwards the edit-mode flag to the host so it can update the window title.
		/// </summary>
		private void OnEditMode(bool bEditMode)
		{
			if (m_parent != null)
			{
				m_parent.UpdateTitle(bEditMode);
			}
		}

		/// <summary>
		/// Returns the same grid as GetCatalogGridCtrl, but only within this assembly.
		/// </summary>
		internal CatalogGrid GetWPFCatalogGridCtrl()
		{
			return m_WPFCatalogGridCtrl;
		}

		#endregion Private Methods
	}
}
