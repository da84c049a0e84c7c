/*
 * Converts catalog cell data to editable rows and back, and checks the edited rows before they are
 * written. Static settings on EditCatalogDataProvider pick a row provider by data type and feed it
 * raw data, a cell length limit and a mode flag. Each row provider parses its own raw shape
 * (pairs, strings or an ordered dictionary) into rows, skips blank rows when rebuilding raw data,
 * and reports the first failed rule as an ErrorCode. These static values must be set before an
 * instance is built, since the constructor reads them once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.Electrical.Database;

namespace Autodesk.Electrical.SharedControl
{
    /// <summary>
    /// Data of the edit dialog. The grid sets the static values before it opens the dialog; the
    /// dialog's "Data" resource then creates an instance, which turns RawData into rows through the
    /// row data provider of DataType and, on OK, puts the edited rows back into RawData.
    /// </summary>
    public class EditCatalogDataProvider
    {
        /// <summary>
        /// Read only in the constructor; a later change does not switch the provider of an existing
        /// instance.
        /// </summary>
        public static EditCatalogData.Type DataType { get; set; }
        /// <summary>
        /// Input to the constructor and, after UpdateRawData, the rebuilt result; its shape must
        /// match the provider chosen by DataType, or parsing yields no rows.
        /// </summary>
        public static object RawData { get; set; }
        /// <summary>
        /// Compared with the row count including any blank row; at 0 or below no blank row is ever
        /// appended.
        /// </summary>
        public static int MaximumRowCount { get; set; }
        public static int MaxCellLength { get; set; }
        public static bool IsInventorMode { get; set; }

        /// <summary>
        /// Chosen once from DataType; all parsing, validation and rebuilding of this instance go
        /// through it.
        /// </summary>
        private readonly IEditCatalogRowDataProvider _rowProvider;
        private readonly EditCatalogData _data;

        public EditCatalogDataProvider()
        {
            _rowProvider = CreateRowDataProvider(DataType);
            _rowProvider.MaxCellLength = MaxCellLength;
            _rowProvider.IsInventorMode = IsInventorMode;
            _data = new EditCatalogData();
            _data.DataType = DataType;
            // Configuration is copied to the provider before parsing, because each parsed row
            // takes IsInventorMode from the provider.
            _data.RowDataCollection = _rowProvider.ParseRawData(RawData);
            // A blank row is added only when the provider wants one and there is room: with
            // MaximumRowCount 10 and 10 parsed rows, none is appended.
            if (EmptyRowManagement() && !HasMaxRowCount())
            {
                AppendEmptyRowData();
            }
        }

        /// <summary>
        /// The rows of both symbol tabs, of both pin lists and of both coil pin lists share a
        /// provider.
        /// </summary>
        public static IEditCatalogRowDataProvider CreateRowDataProvider(EditCatalogData.Type type)
        {
            // Any type not listed below, including the symbol types, falls back to the symbol row
            // provider.
            switch (type)
            {
                case EditCatalogData.Type.TERMINAL:
                    return new EditCatalogTermRowDataProvider();
                case EditCatalogData.Type.PINLIST:
                case EditCatalogData.Type.PEERPINLIST:
                    return new EditCatalogPinListRowDataProvider();
                case EditCatalogData.Type.COILPINS:
                case EditCatalogData.Type.PEERCOILPINS:
                    return new EditCatalogCoilPinsRowDataProvider();
                case EditCatalogData.Type.CONDUCTORLIST:
                    return new EditCatalogCDRListRowDataProvider();
                default:
                    return new EditCatalogSymRowDataProvider();
            }
        }

        public EditCatalogData GetCatalogData()
        {
            return _data;
        }

        /// <summary>
        /// Checks the rows as they stand; it does not change RawData, so callers validate before
        /// UpdateRawData.
        /// </summary>
        public ErrorCode ValidateData()
        {
            return _rowProvider.ValidateData(_data.RowDataCollection);
        }

        /// <summary>
        /// Replaces the static RawData with a new object built from the non-blank rows.
        /// </summary>
        public void UpdateRawData()
        {
            RawData = _rowProvider.GetRawData(_data.RowDataCollection);
        }

        public bool EmptyRowManagement()
        {
            return _rowProvider.EmptyRowManagement();
        }

        public void AppendEmptyRowData()
        {
            _rowProvider.AppendEmptyRowData(_data.RowDataCollection);
        }

        /// <summary>
        /// Counts every row, the blank one included.
        /// </summary>
        public bool HasMaxRowCount()
        {
            return _data.RowDataCollection.Count >= MaximumRowCount;
        }

        /// <summary>
        /// False for an empty collection; otherwise compares with the last row, which is the
        /// appended blank row while one exists.
        /// </summary>
        public bool IsLastRowData(EditCatalogRowData rowData)
        {
            return _data.RowDataCollection.Count > 0 && _data.RowDataCollection.Last() == rowData;
        }
    }

    /// <summary>
    /// Pin list rows. Raw data: (pins, rest) pairs where rest is the pin type code, then
    /// optionally ':' and a comment.
    /// </summary>
    public class EditCatalogPinListRowDataProvider : IEditCatalogRowDataProvider
    {
        public ObservableCollection<EditCatalogRowData> ParseRawData(object rawData)
        {
            var result = new ObservableCollection<EditCatalogRowData>();
            var pinList = rawData as List<KeyValuePair<string, string>>;
            if (pinList != null)
            {
                foreach (var entry in pinList)
                {
                    // A null value is treated as empty, giving no pin type and no comment.
                    string rest = entry.Value ?? string.Empty;
                    // The first colon splits code from comment, so a comment may contain colons:
                    // "3:a:b" gives code "3" and comment "a:b".
                    int colon = rest.IndexOf(':');
                    string code = colon >= 0 ? rest.Substring(0, colon) : rest;
                    string comment = colon >= 0 ? rest.Substring(colon + 1) : string.Empty;
                    var row = new EditCatalogPinListRowData();
                    int number;
                    // The default row exists only to reach PinTypeDict; a code that is not a
                    // number or matches no entry leaves the pin type null.
                    string pinType = int.TryParse(code, out number) ? row.PinTypeDict.FirstOrDefault(p => p.Value == number).Key : null;
                    row = new EditCatalogPinListRowData(pinType, entry.Key, comment);
                    row.IsInventorMode = IsInventorMode;
                    result.Add(row);
                }
            }
            return result;
        }

        /// <summary>
        /// Blank rows are dropped; the result has the same pair shape that ParseRawData reads.
        /// </summary>
        public object GetRawData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            var pinList = new List<KeyValuePair<string, string>>();
            foreach (EditCatalogPinListRowData row in rowDataCollection.Where(r => !IsEmtyRowData(r)))
            {
                int code;
                // A null or unknown pin type writes an empty code, so only the comment part, if
                // any, follows.
                string rest = row.PinTypeDict.TryGetValue(row.PinType ?? string.Empty, out code) ? code.ToString() : string.Empty;
                // The ':' is written only with a comment, so a row with code 3 and no comment
                // gives "3", and one with a comment gives "3:text".
                if (!string.IsNullOrEmpty(row.Comment))
                    rest += ":" + row.Comment;
                pinList.Add(new KeyValuePair<string, string>(row.Pins.Trim(), rest));
            }
            return pinList;
        }

        /// <summary>
        /// The list needs at least one entry, each with pins, and no pins twice; the cell written
        /// back must fit MaxCellLength.
        /// </summary>
        public ErrorCode ValidateData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            // Checks run in this order and stop at the first failure.
            var rows = rowDataCollection.Cast<EditCatalogPinListRowData>().Where(r => !IsEmtyRowData(r)).ToList();
            if (rows.Count == 0)
                return ErrorCode.EMPTYPINLIST;
            // A row holding only a comment is not blank, so it fails here.
            if (rows.Any(r => string.IsNullOrWhiteSpace(r.Pins)))
                return ErrorCode.GENERIC;
            // Pins are compared trimmed and upper-cased, so "a1" and " A1" count as the same
            // entry.
            if (rows.Select(r => r.Pins.Trim().ToUpperInvariant()).Distinct().Count() < rows.Count)
                return ErrorCode.DUPLICATEENTRY;
            // The length limit applies to the whole joined pin list string built from the rebuilt
            // raw data, not to single cells.
            if (CatalogStringBuilder.GeneratePinlistString((List<KeyValuePair<string, string>>)GetRawData(rowDataCollection)).Length > MaxCellLength)
                return ErrorCode.MAXLENGTHEXCEEDED;
            return ErrorCode.NOERROR;
        }

        public bool EmptyRowManagement()
        {
            return true;
        }

        /// <summary>
        /// Pins and comment must both be empty; the pin type is ignored, so a row with only a type
        /// set is still blank.
        /// </summary>
        public bool IsEmtyRowData(EditCatalogRowData data)
        {
            var row = data as EditCatalogPinListRowData;
            return row != null && string.IsNullOrEmpty(row.Pins) && string.IsNullOrEmpty(row.Comment);
        }

        public void AppendEmptyRowData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            rowDataCollection.Add(new EditCatalogPinListRowData(null, string.Empty, string.Empty) { IsInventorMode = IsInventorMode });
        }

        public int MaxCellLength { get; set; }
        public bool IsInventorMode { get; set; }
    }

    /// <summary>
    /// Coil pin rows. Raw data: entries "pins:type code", kept in the order of the rows.
    /// </summary>
    public class EditCatalogCoilPinsRowDataProvider : IEditCatalogRowDataProvider
    {
        /// <summary>
        /// Entries split at the last colon: "A1:A2:X" gives pins "A1:A2" and code "X"; an entry
        /// with no colon keeps all of it as pins and looks up an empty code.
        /// </summary>
        public ObservableCollection<EditCatalogRowData> ParseRawData(object rawData)
        {
            var result = new ObservableCollection<EditCatalogRowData>();
            var entries = rawData as List<string>;
            if (entries != null)
            {
                foreach (string entry in entries)
                {
                    int colon = entry.LastIndexOf(':');
                    string pins = colon >= 0 ? entry.Substring(0, colon) : entry;
                    string code = colon >= 0 ? entry.Substring(colon + 1) : string.Empty;
                    var row = new EditCatalogCoilPinsRowData();
                    // The default row exists only to reach PinTypeDict; a code matching no value
                    // leaves the pin type null.
                    string pinType = row.PinTypeDict.FirstOrDefault(p => p.Value == code).Key;
                    row = new EditCatalogCoilPinsRowData(pinType, pins);
                    row.IsInventorMode = IsInventorMode;
                    result.Add(row);
                }
            }
            return result;
        }

        public object GetRawData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            var entries = new List<string>();
            foreach (EditCatalogCoilPinsRowData row in rowDataCollection.Where(r => !IsEmtyRowData(r)))
            {
                string code;
                // Rows with no known pin type are written as the trimmed pins alone, without a
                // colon.
                entries.Add(row.PinTypeDict.TryGetValue(row.PinType ?? string.Empty, out code) ? row.Pins.Trim() + ":" + code : row.Pins.Trim());
            }
            return entries;
        }

        /// <summary>
        /// Pins may not repeat, and the cell written back must fit MaxCellLength.
        /// </summary>
        public ErrorCode ValidateData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            // No rule requires a row, so a list with only blank rows passes and writes an empty
            // list.
            var rows = rowDataCollection.Cast<EditCatalogCoilPinsRowData>().Where(r => !IsEmtyRowData(r)).ToList();
            if (rows.Select(r => r.Pins.Trim().ToUpperInvariant()).Distinct().Count() < rows.Count)
                return ErrorCode.DUPLICATEENTRY;
            // As for pin lists, the limit applies to the joined string of all entries.
            if (CatalogStringBuilder.GenerateCoilPinslistString((List<string>)GetRawData(rowDataCollection)).Length > MaxCellLength)
                return ErrorCode.MAXLENGTHEXCEEDED;
            return ErrorCode.NOERROR;
        }

        public bool EmptyRowManagement()
        {
            return true;
        }

        /// <summary>
        /// Whitespace-only pins count as blank, so such rows are dropped and skip the duplicate
        /// check.
        /// </summary>
        public bool IsEmtyRowData(EditCatalogRowData data)
        {
            var row = data as EditCatalogCoilPinsRowData;
            return row != null && string.IsNullOrWhiteSpace(row.Pins);
        }

        public void AppendEmptyRowData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            rowDataCollection.Add(new EditCatalogCoilPinsRowData(null, string.Empty) { IsInventorMode = IsInventorMode });
        }

        public int MaxCellLength { get; set; }
        public bool IsInventorMode { get; set; }
    }

    /// <summary>
    /// Conductor list rows. Raw data: colour to gauge, in the order of the rows.
    /// </summary>
    public class EditCatalogCDRListRowDataProvider : IEditCatalogRowDataProvider
    {
        public ObservableCollection<EditCatalogRowData> ParseRawData(object rawData)
        {
            var result = new ObservableCollection<EditCatalogRowData>();
            var conductors = rawData as OrderedDictionary;
            if (conductors != null)
            {
                foreach (DictionaryEntry entry in conductors)
                {
                    // A key or value that is not a string becomes null in the row.
                    result.Add(new EditCatalogCDRListRowData(entry.Key as string, entry.Value as string) { IsInventorMode = IsInventorMode });
                }
            }
            return result;
        }

        public object GetRawData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            var conductors = new OrderedDictionary();
            foreach (EditCatalogCDRListRowData row in rowDataCollection.Where(r => !IsEmtyRowData(r)))
            {
                // The indexer overwrites on an equal key, so two rows with the same trimmed colour
                // would leave only the later gauge; validation rejects such rows first.
                conductors[row.ColorId.Trim()] = row.Gauge == null ? string.Empty : row.Gauge.Trim();
            }
            return conductors;
        }

        /// <summary>
        /// Each row with a gauge needs a colour, a colour may not repeat, and each field must fit
        /// MaxCellLength.
        /// </summary>
        public ErrorCode ValidateData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            // A row with only a gauge or a whitespace colour is not blank, so it fails the colour
            // rule.
            var rows = rowDataCollection.Cast<EditCatalogCDRListRowData>().Where(r => !IsEmtyRowData(r)).ToList();
            if (rows.Any(r => string.IsNullOrWhiteSpace(r.ColorId)))
                return ErrorCode.GENERIC;
            // Colours are compared trimmed and upper-cased.
            if (rows.Select(r => r.ColorId.Trim().ToUpperInvariant()).Distinct().Count() < rows.Count)
                return ErrorCode.DUPLICATEENTRY;
            // Each field is measured untrimmed and on its own; the joined list length is not
            // checked here.
            if (rows.Any(r => r.ColorId.Length > MaxCellLength || (r.Gauge ?? string.Empty).Length > MaxCellLength))
                return ErrorCode.MAXLENGTHEXCEEDED;
            return ErrorCode.NOERROR;
        }

        public bool EmptyRowManagement()
        {
            return true;
        }

        /// <summary>
        /// Uses IsNullOrEmpty, so a whitespace-only colour with no gauge is kept and then fails
        /// validation.
        /// </summary>
        public bool IsEmtyRowData(EditCatalogRowData data)
        {
            var row = data as EditCatalogCDRListRowData;
            return row != null && string.IsNullOrEmpty(row.ColorId) && string.IsNullOrEmpty(row.Gauge);
        }

        public void AppendEmptyRowData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            rowDataCollection.Add(new EditCatalogCDRListRowData(string.Empty, string.Empty) { IsInventorMode = IsInventorMode });
        }

        public int MaxCellLength { get; set; }
        public bool IsInventorMode { get; set; }
    }
}
