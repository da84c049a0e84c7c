/*
 * Converts terminal level data between an OrderedDictionary of TerminalLevel values keyed by
 * zero-based level and editable grid rows numbered from one. ParseRawData and GetRawData convert
 * in each direction, and GetRawData skips rows whose four text fields are empty. ValidateData
 * repeats that conversion with stricter checks, then tests the catalog strings that
 * CatalogStringBuilder generates against MaxCellLength.
 */
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Autodesk.Electrical.Database;

namespace Autodesk.Electrical.SharedControl
{
    public class EditCatalogTermRowDataProvider : IEditCatalogRowDataProvider
    {
        /// <summary>
        /// Input that is not a dictionary, or is empty, yields an empty collection. Each int key is
        /// shifted by one, so key 0 becomes row Level 1.
        /// </summary>
        public ObservableCollection<EditCatalogRowData> ParseRawData(object rawData)
        {
            ObservableCollection<EditCatalogRowData> ocDataRows = new ObservableCollection<EditCatalogRowData>();
            
            OrderedDictionary termLevelsData = rawData as OrderedDictionary;
            if (termLevelsData != null && termLevelsData.Count > 0)
            {
                IDictionaryEnumerator enumLevels = termLevelsData.GetEnumerator();
                while (enumLevels.MoveNext())
                {
                    EditCatalogTermRowData dataRow = new EditCatalogTermRowData((int)enumLevels.Key + 1, enumLevels.Value as TerminalLevel);
                    ocDataRows.Add(dataRow);
                }
            }
            
            return ocDataRows;
        }

        /// <summary>
        /// Returns null for a null or empty collection. Keys go back to zero-based as Level - 1. A
        /// repeated Level among non-empty rows makes Add throw; ValidateData reports the same case
        /// as DUPLICATEENTRY.
        /// </summary>
        public object GetRawData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            if (rowDataCollection != null && rowDataCollection.Count > 0)
            {
                OrderedDictionary levelsDict = new OrderedDictionary(rowDataCollection.Count);
                foreach (EditCatalogTermRowData data in rowDataCollection)
                {
                    // Empty rows are skipped here as they are in ValidateData.
                    if (IsEmtyRowData(data))
                    {
                        continue;
                    }
                    int wpc = -1;
                    // TryParse leaves 0 on failure, so the reset keeps -1 as the no-count value:
                    // "2" gives 2, while "" or "abc" give -1.
                    if (!int.TryParse(data.WiresPerConn, out wpc))
                    {
                        wpc = -1;
                    }
                    TerminalLevel level = new TerminalLevel(data.LevelDescription, data.PinLeft, data.PinRight, wpc);
                    levelsDict.Add(data.Level - 1, level);
                }

                return levelsDict;
            }
            return null;
        }

        /// <summary>
        /// Returns the first problem in row order. Level is checked before the empty-row test, so
        /// even a blank row with Level 0 gives GENERIC.
        /// </summary>
        public ErrorCode ValidateData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
	        if (rowDataCollection != null)
	        {
				OrderedDictionary newTermLevels = new OrderedDictionary();
				foreach (EditCatalogTermRowData rowData in rowDataCollection)
				{
					if (rowData.Level <= 0)
					{
						return ErrorCode.GENERIC;
					}

					if (!IsEmtyRowData(rowData))
					{
						if (newTermLevels.Contains(rowData.Level - 1))
						{
						    return ErrorCode.DUPLICATEENTRY;
						}

					    int wpc = -1;
						// Empty text stays -1, but non-integer text is rejected here, while
						// GetRawData maps it to -1.
						if (!string.IsNullOrEmpty(rowData.WiresPerConn))
						{
							if (!int.TryParse(rowData.WiresPerConn, out wpc))
							{
							    return ErrorCode.INVALIDTERMWPC;
							}
						}

	                    TerminalLevel level = new TerminalLevel(rowData.LevelDescription, rowData.PinLeft, rowData.PinRight, wpc);
	                    newTermLevels.Add(rowData.Level - 1, level);
					}
				}

				string insertSelection = string.Empty;
				string deleteSelection = string.Empty;
				string prefixSelection = string.Empty;
				string suffixSelection = string.Empty;
				string jumperSelection = string.Empty;

		        if (newTermLevels != null)
		        {
			        CatalogStringBuilder.GenerateTermStrings(newTermLevels, ref insertSelection, ref deleteSelection,
				        ref prefixSelection, ref suffixSelection, ref jumperSelection);

					// Null results become empty so Length can be read. MaxCellLength defaults to 0
					// until set, and then any non-empty string fails.
					if (string.IsNullOrEmpty(prefixSelection))
					{
						prefixSelection = string.Empty;
					}

					if (string.IsNullOrEmpty(suffixSelection))
					{
						suffixSelection = string.Empty;
					}

					if (string.IsNullOrEmpty(jumperSelection))
					{
						jumperSelection = string.Empty;
					}

					if (prefixSelection.Length > MaxCellLength || suffixSelection.Length > MaxCellLength ||
					    jumperSelection.Length > MaxCellLength)
					{
					    return ErrorCode.MAXLENGTHEXCEEDED;
					}
		        }

	        }

            return ErrorCode.NOERROR;
        }

        public bool EmptyRowManagement()
        {
            return false;
        }

        /// <summary>
        /// True only for an EditCatalogTermRowData whose description, both pins and wire count are
        /// all null or empty. Other row types and null count as non-empty.
        /// </summary>
        public bool IsEmtyRowData(EditCatalogRowData data)
        {
            EditCatalogTermRowData termRowData = data as EditCatalogTermRowData;
            if (termRowData != null)
            {
                if (string.IsNullOrEmpty(termRowData.LevelDescription) && string.IsNullOrEmpty(termRowData.PinLeft) &&
                    string.IsNullOrEmpty(termRowData.PinRight) && string.IsNullOrEmpty(termRowData.WiresPerConn))
                {
                    return true;
                }
            }
            return false;
        }

        public void AppendEmptyRowData(ObservableCollection<EditCatalogRowData> rowDataCollection)
        {
            if (rowDataCollection != null)
            {
                // With three rows the new blank row is level 4, which follows the last row only
                // when levels run without gaps.
                EditCatalogTermRowData newData = new EditCatalogTermRowData(rowDataCollection.Count + 1, null, null, null, null);
                rowDataCollection.Add(newData);
            }
        }

        public int MaxCellLength { get; set; }
        public bool IsInventorMode { get; set; }
    }
}
