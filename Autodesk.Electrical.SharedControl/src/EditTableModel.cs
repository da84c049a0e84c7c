using System.Collections.ObjectModel;
using Autodesk.Electrical.SharedControl.Resources;

/// <summary>
/// This file contains helper classes to transform the given raw data and store in a row data.
/// </summary>

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Error code of editing catalog entries.
    /// </summary>
    public enum ErrorCode
    {
        /// <summary>
        /// Returned by ValidateData when every row passes; any other value means the rows were
        /// rejected.
        /// </summary>
        NOERROR,
        GENERIC,
        EMPTYPINLIST,
        INVALIDCOILPIN,
        /// <summary>
        /// Reported when a field is longer than MaxCellLength allows.
        /// </summary>
        MAXLENGTHEXCEEDED,
        /// <summary>
        /// Reported when the same entry appears more than once in the collection.
        /// </summary>
        DUPLICATEENTRY,
        INVALIDTERMWPC
    }

    /// <summary>
    /// Interface defines methods to parse, validate and return the raw data.
    /// </summary>
    public interface IEditCatalogRowDataProvider
    {
        /// <summary>
        /// Transform the given raw data to observable collection row data.
        /// </summary>
        /// <param name="rawData"></param>
        /// <returns></returns>
        ObservableCollection<EditCatalogRowData> ParseRawData(object  rawData);

        /// <summary>
        /// Get the edited row data in the raw format.
        /// </summary>
        /// <param name="rowDataCollection"></param>
        /// <returns></returns>
        object GetRawData(ObservableCollection<EditCatalogRowData> rowDataCollection);

        /// <summary>
        /// Starts validating rowdata.
        /// </summary>
        /// <param name="rowDataCollection"></param>
        /// <returns></returns>
        ErrorCode ValidateData(ObservableCollection<EditCatalogRowData> rowDataCollection);

        /// <summary>
        /// Manage empty row data entries.
        /// </summary>
        bool EmptyRowManagement();

        /// <summary>
        /// true if the row data filled with display string empty.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        bool IsEmtyRowData(EditCatalogRowData data);

        /// <summary>
        /// To visual fine tune dim. Add an extra entry in to the rowdata collection
        /// </summary>
        /// <param name="rowDataCollection"></param>
        void AppendEmptyRowData(ObservableCollection<EditCatalogRowData> rowDataCollection);

        /// <summary>
        /// Max buffer length holding single field.
        /// </summary>
        int MaxCellLength { get; set; }

        /// <summary>
        /// Flag the implementation can use to switch its parsing and validation rules.
        /// </summary>
        bool IsInventorMode { get; set; }
    }
}
