/*
 * Provides the code-behind for a catalog-cell edit dialog and a row provider that turns an ordered
 * symbol-name table into editable rows and back. The window finds its data provider as the "Data"
 * resource on its grid, which sets the title and is asked on OK to validate and then write rows
 * back to raw data. Text edits append trailing empty rows and switch SYMBOL2D validation on or
 * off. Browse handlers write chosen files into row names. EditCatalogSymRowDataProvider parses an
 * OrderedDictionary into rows, validates duplicates, default-row rules and generated string
 * length, and rebuilds the dictionary with the default entry first.
 */
using Autodesk.Electrical.Database;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Interaction logic for EditCatalogPopupWindow.xaml
    /// </summary>
    public partial class EditCatalogPopupWindow : System.Windows.Window
    {
        /// <summary>
        /// Set once by UpdateWindowTitle; used as the first segment of most error messages built in
        /// DoOK, so it stays empty if no data provider was found.
        /// </summary>
        private string _title = string.Empty;
        /// <summary>
        /// Holds the validation rule removed from a SYMBOL2D text binding while the text uses the
        /// ("… syntax, so it can be put back when the text no longer does.
        /// </summary>
        private AceValidationRule _invalidCharRule = null;
        /// <summary>
        /// Row whose 2D browse button was pressed last; Update2DSymRowData writes a file name into
        /// it and clears it.
        /// </summary>
        private EditCatalogSymRowData _sym2dBtnDataContext = null;

        public EditCatalogPopupWindow()
        {
            // The title lookup reads the "Data" resource from the grid, so it must run after
            // InitializeComponent has loaded the XAML resources.
            this.InitializeComponent();
            this.UpdateWindowTitle();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // While IsPreventClose is set, closing only hides the window so it can be shown again;
            // DoCancel clears the flag first so Cancel really closes.
            if (this.IsPreventClose)
            {
                e.Cancel = true;
                this.Visibility = System.Windows.Visibility.Hidden;
                return;
            }
        }

        private void DoOK(object sender, ExecutedRoutedEventArgs e)
        {
            // A null provider skips validation entirely and the dialog closes with a true result.
            EditCatalogDataProvider dataProvider = this.GetDataProvider();
            if (dataProvider != null)
            {
                ErrorCode error = dataProvider.ValidateData();

                if (error == ErrorCode.NOERROR)
                {
                    // Rows are written back to raw data only after ValidateData returns NOERROR,
                    // so the provider's GetRawData never sees duplicate names.
                    dataProvider.UpdateRawData();
                }
                else
                {
                    // Each message is built from up to three parts joined by a fixed separator
                    // character, typically the window title, a header string and a detail string,
                    // and is passed to TaskDialogHost.Popup together with the dialog type.
                    string displaymessage = string.Empty;
                    TaskDialogHost.TaskDialogType tasktype = TaskDialogHost.TaskDialogType.None;

                    switch (error)
                    {
                        case ErrorCode.GENERIC:
                            tasktype = TaskDialogHost.TaskDialogType.InvalidEntry;
                            displaymessage = this._title + "അ" + Autodesk.Electrical.SharedControl.Resources.SharedStringResource.taskDlgEditPopupInvalidEntryHeader + "അ" + string.Empty;
                            break;

                        case ErrorCode.EMPTYPINLIST:
                            tasktype = TaskDialogHost.TaskDialogType.InvalidEntry;
                            displaymessage = this._title + "അ" + Autodesk.Electrical.SharedControl.Resources.StringResource.errHeaderEmptyPinList + "അ" + Autodesk.Electrical.SharedControl.Resources.StringResource.errMsgEmptyPinList;
                            break;

                        case ErrorCode.INVALIDCOILPIN:
                            tasktype = TaskDialogHost.TaskDialogType.InvalidEntry;
                            displaymessage = this._title + "അ" + Autodesk.Electrical.SharedControl.Resources.StringResource.errHeaderInvalidCoilPins + "അ" + Autodesk.Electrical.SharedControl.Resources.StringResource.errMsgInvalidCoilPins;
                            break;

                        case ErrorCode.MAXLENGTHEXCEEDED:
                            tasktype = TaskDialogHost.TaskDialogType.CellExceededMaxLength;
                            // For this case the parts are the length message and the limit itself,
                            // for example "…" plus separator plus "255" if MaxCellLength were 255.
                            displaymessage = Autodesk.Electrical.SharedControl.Resources.SharedStringResource.taskDlgExceedCharLengthMessage + "അ" + EditCatalogDataProvider.MaxCellLength.ToString();
                            break;

                        case ErrorCode.DUPLICATEENTRY:
                            tasktype = TaskDialogHost.TaskDialogType.EditDlgDuplicatedEntry;
                            // The message is a short label chosen by the catalog data type; any
                            // type not listed leaves it empty.
                            if (dataProvider.GetCatalogData().DataType == EditCatalogData.Type.SYMBOL2D)
                            {
                                displaymessage = "2D Blocks";
                            }
                            else if (dataProvider.GetCatalogData().DataType == EditCatalogData.Type.SYMBOL3D)
                            {
                                displaymessage = "3D Part";
                            }
                            else if (dataProvider.GetCatalogData().DataType == EditCatalogData.Type.PINLIST || dataProvider.GetCatalogData().DataType == EditCatalogData.Type.PEERPINLIST || dataProvider.GetCatalogData().DataType == EditCatalogData.Type.COILPINS || dataProvider.GetCatalogData().DataType == EditCatalogData.Type.PEERCOILPINS)
                            {
                                displaymessage = "Pins";
                            }
                            else if (dataProvider.GetCatalogData().DataType == EditCatalogData.Type.CONDUCTORLIST)
                            {
                                displaymessage = "CDR";
                            }
                            break;

                        case ErrorCode.INVALIDTERMWPC:
                            // No message text is set here; only the dialog type is passed.
                            tasktype = TaskDialogHost.TaskDialogType.DataGridInvalidTermWPC;
                            break;
                    }

                    var windowHelper = new System.Windows.Interop.WindowInteropHelper(this);
                    TaskDialogHost.Popup(windowHelper.Handle, displaymessage, tasktype);
                    // Returning keeps the dialog open so the user can correct the entry.
                    return;
                }
            }
            this.DialogResult = true;
            this.Close();
        }

        private void DoCancel(object sender, ExecutedRoutedEventArgs e)
        {
            // Cleared before Close so Window_Closing lets the close go through instead of hiding
            // the window.
            this.IsPreventClose = false;
            this.Close();
        }

        private void DoSymbol2DBrowse(object sender, ExecutedRoutedEventArgs e)
        {
            Button sourceButton = e.OriginalSource as Button;
            if (sourceButton != null)
            {
                // Set before the file dialog runs, so a close request during browsing hides the
                // window instead of closing it.
                this.IsPreventClose = true;
                EditCatalogSymRowData rowdata = sourceButton.DataContext as EditCatalogSymRowData;
                if (rowdata != null)
                {
                    // Remembered so that a file chosen later can be written into this row through
                    // Update2DSymRowData.
                    _sym2dBtnDataContext = rowdata;
                    var path = Autodesk.Electrical.SharedControl.FileDialogHost.BrowseFile(!this.IsDisplay2DSymbols, false, false, Autodesk.Electrical.SharedControl.Resources.StringResource.editBrowseDialogTitle, Autodesk.Electrical.SharedControl.Resources.StringResource.editBrowseDwgDialogFilter, this.ModeType == Mode.LOOKUP, this);
                    // When the browse returns this exact marker string, the dialog ends with a
                    // false result and no row is changed.
                    if (path.Equals("ICONMENUCALL"))
                    {
                        this.DialogResult = false;
                        return;
                    }
                    // An empty result leaves the row name unchanged.
                    if (!string.IsNullOrEmpty(path))
                    {
                        rowdata.Name = path;
                    }
                }
            }
        }

        private void TextBox_PreviewLostKeyboardFocus(object sender, System.Windows.Input.KeyboardEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            if (textbox != null)
            {
                // Marking the event handled keeps focus in a text box whose binding has a
                // validation error, so the user cannot leave an invalid cell.
                if (Validation.GetHasError(textbox))
                    e.Handled = true;
            }
        }

        private void DoSymbol3DBrowse(object sender, ExecutedRoutedEventArgs e)
        {
            Button sourceButton = e.OriginalSource as Button;
            if (sourceButton != null)
            {
                EditCatalogSymRowData rowdata = sourceButton.DataContext as EditCatalogSymRowData;
                if (rowdata != null)
                {
                    string title = Autodesk.Electrical.SharedControl.Resources.StringResource.editBrowseDialogTitle;
                    string filter = Autodesk.Electrical.SharedControl.Resources.SharedStringResource.browsePartFileDialogFilter;
                    // With 2D symbols displayed the chosen file is stored as is; otherwise the
                    // path is formatted against the library paths and row info, and a blank
                    // formatted result leaves the name unchanged.
                    if (IsDisplay2DSymbols)
                    {
                        string file = FileDialogHost.BrowseFile(true, false, true, title, filter, false, this);
                        if (!string.IsNullOrEmpty(file))
                        {
                            rowdata.Name = file;
                        }
                    }
                    else
                    {
                        var path = FileDialogHost.BrowseFile(false, true, true, title, filter, false, this);
                        if (!string.IsNullOrEmpty(path))
                        {
                            var formattedPath = Util.formatSymbolName(LibraryFullPaths, CatalogRowInfo, path);
                            if (!string.IsNullOrWhiteSpace(formattedPath))
                            {
                                rowdata.Name = formattedPath;
                            }
                        }
                    }

                }
            }
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox textbox = sender as TextBox;
            if (textbox != null)
            {
                EditCatalogRowData rowdata = textbox.DataContext as EditCatalogRowData;
                // Adding new empty rows if the catalog table manages empty rows
                if (rowdata != null)
                {
                    // Keeps one blank row at the bottom: typing in the last row appends a new
                    // empty row, unless the provider has reached its row limit or does not manage
                    // empty rows.
                    var dataprovider = this.GetDataProvider();
                    if (dataprovider != null && !dataprovider.HasMaxRowCount() && dataprovider.EmptyRowManagement() && dataprovider.IsLastRowData(rowdata))
                    {
                        dataprovider.AppendEmptyRowData();
                    }
                }

                // Checking for new inputs to format or format data with method syntax if we're at symbol2d
                if (rowdata != null && rowdata.GetDataType() == EditCatalogData.Type.SYMBOL2D)
                {
                    var binding = BindingOperations.GetBinding(textbox, TextBox.TextProperty);
                    var bindingExpressionBase = BindingOperations.GetBindingExpressionBase(textbox, TextBox.TextProperty);

                    // Text beginning with (" is taken as method syntax; every validation rule is
                    // removed, only the first one being saved, the source is updated without the
                    // character check, and OK is enabled, skipping the error check below.
                    if (textbox.Text.StartsWith("(\"", StringComparison.Ordinal))
                    {
                        if (binding.ValidationRules.Count > 0)
                        {
                            _invalidCharRule = binding.ValidationRules[0] as AceValidationRule;
                        }
                        binding.ValidationRules.Clear();
                        bindingExpressionBase.UpdateSource();
                        this.OKBtn.IsEnabled = true;
                        return;
                    }
                    else if (binding.ValidationRules.Count == 0)
                    {
                        binding.ValidationRules.Add(_invalidCharRule);
                        bindingExpressionBase.UpdateSource();
                    }
                }

                // Checking validation rules after each text change
                if (Validation.GetHasError(textbox))
                {
                    this.OKBtn.IsEnabled = false;
                    return;
                }
                this.OKBtn.IsEnabled = true;
            }
        }

        private EditCatalogDataProvider GetDataProvider()
        {
            // Returns null when the resource is missing, is not an ObjectDataProvider, or holds an
            // instance of another type.
            ObjectDataProvider dataProvider = this.EditCatalogGrid.TryFindResource("Data") as ObjectDataProvider;
            if (dataProvider != null)
            {
                return dataProvider.ObjectInstance as EditCatalogDataProvider;
            }
            return null;
        }

        [SuppressMessage("WINDOWS_LANGUAGE", "BE1000:MissingLocKeyInTitle", Justification = "A property's value does not need to follow this rule")]
        private void UpdateWindowTitle()
        {
            EditCatalogDataProvider dataProvider = GetDataProvider();
            if (dataProvider != null)
            {
                // Each listed data type gets its own title; any other type falls through to the
                // terminals title.
                switch (dataProvider.GetCatalogData().DataType)
                {
                    case EditCatalogData.Type.SYMBOL2D:
                        this._title = Autodesk.Electrical.SharedControl.Resources.StringResource.editTitleSymbol2D;
                        this.Title = this._title;
                        break;
                    case EditCatalogData.Type.SYMBOL3D:
                        this._title = Autodesk.Electrical.SharedControl.Resources.StringResource.editTitleSymbol3D;
                        this.Title = this._title;
                        break;
                    case EditCatalogData.Type.PINLIST:
                        this._title = Autodesk.Electrical.SharedControl.Resources.StringResource.editTitlePinlist;
                        this.Title = this._title;
                        break;
                    case EditCatalogData.Type.PEERPINLIST:
                        this._title = Autodesk.Electrical.SharedControl.Resources.StringResource.editTitlePeerPinlist;
                        this.Title = this._title;
                        break;
                    case EditCatalogData.Type.COILPINS:
                        this._title = Autodesk.Electrical.SharedControl.Resources.StringResource.editTitleCoilPins;
                        this.Title = this._title;
                        break;
                    case EditCatalogData.Type.PEERCOILPINS:
                        this._title = Autodesk.Electrical.SharedControl.Resources.StringResource.editTitlePeerCoilPins;
                        this.Title = this._title;
                        break;
                    case EditCatalogData.Type.CONDUCTORLIST:
                        this._title = Autodesk.Electrical.SharedControl.Resources.StringResource.editTitleConductorList;
                        this.Title = this._title;
                        break;
                    default:
                        this._title = Autodesk.Electrical.SharedControl.Resources.StringResource.editTitleTerminals;
                        this.Title = this._title;
                        break;
                }
            }
        }

        /// <summary>
        /// Fills the row remembered by DoSymbol2DBrowse and clears the reference, so a second call
        /// does nothing until another 2D browse button is pressed.
        /// </summary>
        public void Update2DSymRowData(string file)
        {
            if (this._sym2dBtnDataContext != null)
            {
                this._sym2dBtnDataContext.Name = file;
                this._sym2dBtnDataContext = null;
            }
        }

        public bool IsInventorMode { get; set; }

        /// <summary>
        /// Gets or sets Edit Mode.
        /// </summary>
        public Mode ModeType { get; set; }

        /// <summary>
        /// Selects how the browse handlers treat files: the 2D browse passes its negation to the
        /// file dialog, and the 3D browse stores paths unformatted when it is true.
        /// </summary>
        public bool IsDisplay2DSymbols { get; set; }

        /// <summary>
        /// Read by Window_Closing; when true a close hides the window instead of closing it.
        /// </summary>
        public bool IsPreventClose { get; set; }

        /// <summary>
        /// Library paths passed with CatalogRowInfo to Util.formatSymbolName when a 3D path is
        /// formatted.
        /// </summary>
        public Collection<string> LibraryFullPaths { get; set; }

        public RowInfo CatalogRowInfo { get; set; }
    }

    /// <summary>
    /// Sym File Name rows provider
    /// </summary>
    public class EditCatalogSymRowDataProvider : IEditCatalogRowDataProvider
    {
        /// <summary>
        /// IEditCatalogRowDataProvider interface, parse the raw data to EditCatalogSymRowData list.  
        /// </summary>
        /// <returns>EditCatalogSymRowData list</returns>
        public ObservableCollection<EditCatalogRowData> ParseRawData(object rawData)
        {
            // Anything other than a non-empty OrderedDictionary yields an empty collection.
            var result = new ObservableCollection<EditCatalogRowData>();
            var data = rawData as OrderedDictionary;
            if (data != null && data.Count > 0)
            {
                int index = 0;
                var symNameDatas = data.GetEnumerator();
                while (symNameDatas.MoveNext())
                {
                    // The first constructor argument is true only for the first dictionary entry;
                    // a null value becomes an empty comment, and the order of the dictionary is
                    // kept.
                    var rowData = new EditCatalogSymRowData(index == 0, symNameDatas.Key as string, symNameDatas.Value as string ?? string.Empty);
                    rowData.IsInventorMode = this.IsInventorMode;
                    result.Add(rowData);
                    index++;
                }
            }
            return result;
        }

        /// <summary>
        /// IEditCatalogRowDataProvider interface, construct the raw data from EditCatalogSymRowData list.
        /// </summary>
        /// <param name="rowDataCollection">edit catalog data</param>
        /// <returns>raw data</returns>
        public object GetRawData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            // Returns null for a null or empty collection; every row must be an
            // EditCatalogSymRowData or the foreach cast throws.
            if (rowDataCollection != null && rowDataCollection.Count > 0)
            {
                EditCatalogSymRowData defaultData = null;
                // Non-default, non-empty rows are added in grid order with name and comment
                // upper-cased; OrderedDictionary.Add throws on a repeated key, so ValidateData
                // must reject duplicates first.
                var symNameData = new OrderedDictionary(rowDataCollection.Count);
                foreach (EditCatalogSymRowData data in rowDataCollection)
                {
                    if (data.IsDefault)
                    {
                        defaultData = data;
                    }
                    else if (!IsEmtyRowData(data))
                    {
                        symNameData.Add(data.Name.ToUpper(), data.Comment.ToUpper());
                    }
                }
                // The default row is put at position 0 wherever it appeared, for example rows
                // ("a","x") then default ("b","") give {"B":"", "A":"X"}; an empty default row is
                // inserted too, since only non-default rows are filtered for emptiness.
                if (defaultData != null)
                {
                    symNameData.Insert(0, defaultData.Name.ToUpper(), defaultData.Comment.ToUpper());
                }
                return symNameData;
            }
            return null;
        }

        /// <summary>
        /// IEditCatalogRowDataProvider interface, validate the data.
        /// </summary>
        /// <param name="rowDataCollection">edit catalog data</param>
        /// <returns>NOERROR if valid, otherwise the error code</returns>
        public ErrorCode ValidateData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            // A null collection is reported as valid.
            if (rowDataCollection != null)
            {
                bool hasEmptyDefault = false;
                var symNameData = new OrderedDictionary();
                foreach (EditCatalogSymRowData data in rowDataCollection)
                {
                    // trim the Name data
                    string Name = data.Name.ToUpper().Trim();
                    string Comment = data.Comment.ToUpper();
                    if (data.IsDefault && string.IsNullOrEmpty(Name))
                    {
                        hasEmptyDefault = true;
                    }

                    // The empty-row test uses the untrimmed fields, so a name made only of spaces
                    // is not an empty row; it is checked here as the empty name "".
                    if (!IsEmtyRowData(data))
                    {
                        // The first repeated name stops validation with DUPLICATEENTRY before any
                        // later rule is checked.
                        if (symNameData.Contains(Name))
                        {
                            return ErrorCode.DUPLICATEENTRY;
                        }
                        // Errors Exist on second column input without first column input
                        else if (string.IsNullOrEmpty(Name) && !string.IsNullOrEmpty(Comment))
                        {
                            return ErrorCode.GENERIC;
                        }
                        else
                        {
                            symNameData.Add(Name, Comment);
                        }
                    }
                }
                // if there is valid data and the symbol table has an empty default row, set the data invalid
                if (symNameData.Count > 0 & hasEmptyDefault == true)
                {
                    return ErrorCode.GENERIC;
                }

                // Catalog Symbol Lines must not exceed MaxCellLength characters after we generate our string from the editing GUI
                if (CatalogStringBuilder.GenerateSymbolString(symNameData).Length > MaxCellLength)
                {
                    return ErrorCode.MAXLENGTHEXCEEDED;
                }
            }
            return ErrorCode.NOERROR;
        }

        /// <summary>
        /// IEditCatalogRowDataProvider interface, need to manage add/remove empty rows.
        /// </summary>
        /// <returns>true if it need to manage, otherwise false</returns>
        public bool EmptyRowManagement()
        {
            // Always true, so the window keeps appending blank rows as the last row is edited.
            return true;
        }

        /// <summary>
        /// IEditCatalogRowDataProvider interface, check whether it is empty row data.
        /// </summary>
        /// <param name="data">edit catalog data</param>
        /// <returns>true if it is empty row data, otherwise false</returns>
        public bool IsEmtyRowData(EditCatalogRowData data)
        {
            EditCatalogSymRowData symData = data as EditCatalogSymRowData;
            // A row counts as empty only when both name and comment are null or empty; rows of
            // another type are never empty.
            if (symData != null && string.IsNullOrEmpty(symData.Name) && string.IsNullOrEmpty(symData.Comment))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// IEditCatalogRowDataProvider interface, append an empty row data to the data collection.
        /// </summary>
        /// <param name="rowDataCollection">edit catalog data</param>
        public void AppendEmptyRowData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            if (rowDataCollection != null)
            {
                // The new row is flagged as the default only when the collection is empty,
                // matching ParseRawData, which flags just the first entry.
                var emptyData = new EditCatalogSymRowData(rowDataCollection.Count == 0, string.Empty, string.Empty);
                emptyData.IsInventorMode = this.IsInventorMode;
                rowDataCollection.Add(emptyData);
            }
        }


        /// <summary>
        /// Upper bound on the length of the generated symbol string, checked by ValidateData and
        /// shown in the window's length error.
        /// </summary>
        public int MaxCellLength { get; set; }
        public bool IsInventorMode { get; set; }
    }
}
