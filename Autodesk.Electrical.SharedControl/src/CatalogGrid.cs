/*
 * Plain data holders used around the catalog grid: symbol block details, text pieces tagged by
 * kind and position, the fields of a catalog lookup, and list suggestions. They only store values;
 * the single method beyond constructors is SuggestionItem's ToString, which returns the suggestion
 * text for display.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Autodesk.Electrical.Database;


namespace Autodesk.Electrical.SharedControl
{
	class SymbolBlockData
	{
		public string BlockName = null;
		public string Command = null;
		public bool Is2DData = false;
		public string ImagePath = null;
		public string UserComment = null;
	}

	/// <summary>
	/// One piece of split text: mvalue is the text, midx is the index it was given, and mtype says
	/// whether it is spaces, ordinary characters, or an opening or closing double quote.
	/// </summary>
	class StringSegment
	{
		public enum StrType
		{
			SPACE = 0,
			NORMALCHAR = 1,
			DQUOTES_OPEN = 2,
			DQUOTES_CLOSE = 3
		}
		public string mvalue;
		public int midx;
		public StrType mtype;
		public StringSegment(string value, int idx, StrType strType)
		{
			mvalue = value;
			midx = idx;
			mtype = strType;
		}
	} // class StringSegment

	/// <summary>
	/// Every string field defaults to empty rather than null, so readers can use the fields without
	/// null checks.
	/// </summary>
	public class CatLkupData
	{
		public string DBFileName = String.Empty;
		public string TableName = String.Empty;
		public string CatalogNum = String.Empty;
		public string Mfg = String.Empty;
		public string AssemblyCode = String.Empty;
		public string Type = String.Empty;
		public string FamilyName = String.Empty;
		public string SubfamilyName = String.Empty;
		public string Rating = String.Empty;
		public string Installation = String.Empty;
		public string Location = String.Empty;
		public string TextVal = String.Empty;
		public string Description1 = String.Empty;
		public string Description2 = String.Empty;
		public string Description3 = String.Empty;

		public bool IsCable = false; // UAMFLG
		public bool IsFilterByBLKNAM = false; // UPARCNT
		public bool IsTRMS = false; // UTRMTAB
		public bool IsPLCIO = false; // UPLCHDR

		public string ListBoxDefSuffix = String.Empty;
	} // class CatLkupData

	class SuggestionItem
	{
		private string mSuggestion;
		private bool misSuggetion4Mfg;

		public SuggestionItem(string Suggestion, bool isSuggetion4Mfg)
		{
			mSuggestion = Suggestion;
			misSuggetion4Mfg = isSuggetion4Mfg;
		}

		/// <summary>
		/// Returns only the suggestion text, so a control that shows items through ToString
		/// displays it directly.
		/// </summary>
		public override string ToString()
		{
			return mSuggestion;
		}
	} // class SuggestionItem
}
