/*
 * Defines the row models behind the catalog edit grids. An EditCatalogData container tags a
 * collection of rows with a Type. Each row subclass holds one grid row's editable strings and
 * reports its own Type through GetDataType. Every property setter passes that property's name to
 * Notify. Each row takes an ID from a shared static counter when it is built, and that ID feeds
 * equality and hashing. The two pin row classes build a label-to-code dictionary from string
 * resources, derive their drop-down list from its keys, and fall back to the first key when no pin
 * type is given.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Electrical.Database;
using Autodesk.Electrical.SharedControl.Resources;

namespace Autodesk.Electrical.SharedControl
{
	
	/// <summary>
	/// A rowdata model for sharing data between the Catalog Edit Dialog with the other data grid views
	/// </summary>
    public class EditCatalogData
    {
        /// <summary>
        /// The type of rowdata provided to this object
        /// </summary>
        public enum Type
        {
            /// <summary>
            /// -1 keeps the unknown case apart from the zero-based kinds, and it is what a plain
            /// EditCatalogRowData reports from GetDataType.
            /// </summary>
            UNKNOWN     =   -1,
            SYMBOL2D    =    0,
            SYMBOL3D    =    1,
            TERMINAL    =    2,
			PINLIST		=	 3,
			PEERPINLIST	=	 4,
			COILPINS	=	 5,
			PEERCOILPINS =   6,
			CONDUCTORLIST =  7
		};	

        /// <summary>
        /// Set by whoever fills the container; nothing here ties it to the GetDataType results of
        /// the rows it holds.
        /// </summary>
        public Type DataType { get; set; }

        /// <summary>
        /// Rowdata collection for all the row documents
        /// </summary>
        public ObservableCollection<EditCatalogRowData> RowDataCollection { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public EditCatalogData()
        { }
    }

    /// <summary>
    /// The base rowdata class for rowdata 
    /// </summary>
    public class EditCatalogRowData : ObservableObjectBase
    {
        // unique ID
        public int ID { get; set; }
        /// <summary>
        /// Shared by every row subclass, so IDs rise across all of them: the first row built gets
        /// 0, the next 1, and so on. The shown code only ever increments it.
        /// </summary>
        private static int _next_unique_id = 0;
        public bool IsInventorMode { get; set; }

        /// <summary>
        /// Post-increment hands out the current counter value and then advances it, so each new
        /// instance gets a distinct ID until the int wraps.
        /// </summary>
        public EditCatalogRowData()
        { ID = _next_unique_id++; }        

        /// <summary>
        /// Two rows are equal only when the base class equality holds and their IDs match. An
        /// object that is not a row fails the cast and ends at false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                EditCatalogRowData other = obj as EditCatalogRowData;
                if (other != null)
                    if (ID == other.ID)
                        return true;
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Combines the base hash with the ID by XOR; for example, a base hash of 16 and an ID
            // of 3 give 19.
            return base.GetHashCode() ^ ID;
        }
        /// <summary>
        /// Subclasses override this to name their row kind; a plain row reports UNKNOWN.
        /// </summary>
        public virtual EditCatalogData.Type GetDataType() { return EditCatalogData.Type.UNKNOWN; }

    }
    
    /// <summary>
    /// Rowdata for Symbols2D and Symbols3D Tabs
    /// </summary>
    public class EditCatalogSymRowData : EditCatalogRowData
    {
        private bool _isdefault = false;
        private string _name = string.Empty;
        private string _comment = string.Empty;

        public EditCatalogSymRowData() { }
        /// <summary>
        /// Assigns through the properties rather than the fields, so each initial value also goes
        /// to Notify.
        /// </summary>
        public EditCatalogSymRowData(bool isDefault, string name, string comment)
        {
            IsDefault = isDefault;
            Name = name;
            Comment = comment;
        }
        public bool IsDefault
        {
            get { return _isdefault; }
            set { _isdefault = value; Notify("IsDefault"); }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; Notify("Name"); }
        }

        public string Comment
        {
            get { return _comment; }
            set { _comment = value; Notify("Comment"); }
        }

        public override EditCatalogData.Type GetDataType() { return EditCatalogData.Type.SYMBOL2D; }
    }

    /// <summary>
    /// Rowdata for Terminal Connection Tab
    /// </summary>
    public class EditCatalogTermRowData : EditCatalogRowData
    {
        /// <summary>
        /// Stays -1 for rows made with the parameterless constructor.
        /// </summary>
        private int _level = -1;
        private string _level_description = string.Empty;
        private string _pin_left = string.Empty;
        private string _pin_right = string.Empty;
        private string _wires_per_conn = string.Empty;        

        public EditCatalogTermRowData() { }
        public EditCatalogTermRowData(int level, string levelDescription, string pinLeft, string pinRight, string wiresPerConn)
        {
            Level = level;
            LevelDescription = levelDescription;
            PinLeft = pinLeft;
            PinRight = pinRight;
            WiresPerConn = wiresPerConn;
        }
        /// <summary>
        /// Copies one TerminalLevel into row form. A negative WirePerConnection leaves the wires
        /// cell null instead of showing a number, while 2 becomes the text "2".
        /// </summary>
        public EditCatalogTermRowData(int level, TerminalLevel termLevel)
        {
            Level = level;
            LevelDescription = termLevel.Description;
            PinLeft = termLevel.PinLeft;
            PinRight = termLevel.PinRight;
            if (termLevel.WirePerConnection >= 0)
                WiresPerConn = termLevel.WirePerConnection.ToString();
            else
                WiresPerConn = null;
        }

        public int Level
        {
            get { return _level; }
            set { _level = value; Notify("Level"); }
        }

        public string LevelDescription
        {
            get { return _level_description; }
            set { _level_description = value; Notify("LevelDescription"); }
        }

        public string PinLeft
        {
            get { return _pin_left; }
            set { _pin_left = value; Notify("PinLeft"); }
        }

        public string PinRight
        {
            get { return _pin_right; }
            set { _pin_right = value; Notify("PinRight");}
        }

        public string WiresPerConn
        {
            get { return _wires_per_conn; }
            set { _wires_per_conn = value; Notify("WiresPerConn"); }
        }

        public override EditCatalogData.Type GetDataType() { return EditCatalogData.Type.TERMINAL; }
    }

	public class EditCatalogPinListRowData : EditCatalogRowData
	{
		private string _pinType = string.Empty;
		private string _pins = string.Empty;
		private string _comment = string.Empty;
		/// <summary>
		/// Both collections start empty, but each constructor replaces them with freshly built
		/// ones.
		/// </summary>
		private List<string> _pinTypeList = new List<string>();
		private Dictionary<string, int> _pinTypeDict = new Dictionary<string, int>();

		public EditCatalogPinListRowData()
		{ 
			// The dictionary must be set before the list, because the list is read from the
			// dictionary's keys.
			PinTypeDict = PopulatePinListDict();
			PinTypeList = PopulatePinTypeList(PinTypeDict); 
		}
		public EditCatalogPinListRowData(string pinType, string pins, string comment) 
		{
			PinTypeDict = PopulatePinListDict();
			PinTypeList = PopulatePinTypeList(PinTypeDict);

			// A null or empty pin type falls back to PinTypeList[0], which is the first key the
			// dictionary enumerates.
			if (string.IsNullOrEmpty(pinType))
			{
				pinType = PinTypeList[0];
			}
			PinType = pinType;
			Pins = pins;
			Comment = comment;		
		}
		/// <summary>
		/// Allows for constant representation of these strings during Edit Interation
		/// </summary>
		public Dictionary<string, int> PopulatePinListDict()
		{
			// Index initializers call the indexer setter, so if two resource strings were equal,
			// the later code would overwrite the earlier one instead of throwing. The codes are
			// not in listing order: Convertible maps to 0 although it is listed fourth.
			Dictionary<string, int> dict = new Dictionary<string, int>()
			{
				[StringResource.editPinTypeNO] = 1,
				[StringResource.editPinTypeNC] = 2,
				[StringResource.editPinTypeFormC] = 3,
				[StringResource.editPinTypeConvertible] = 0,
				[StringResource.editPinTypeUndefined] = 4,
				[StringResource.editPinTypeStackedT] = 5,
			};
			return dict;
		}

		public List<string> PopulatePinTypeList(Dictionary<string, int> pinTypeDict)
		{
			var finalList = new List<string>();
			// Reads keys by position with ElementAt, so the list follows the dictionary's
			// enumeration order. Each call builds a new list.
			for (int i = 0; i < pinTypeDict.Count; i++)
			{
				finalList.Add(pinTypeDict.ElementAt(i).Key);
			}
			return finalList;
		}

		public string PinType
		{
			get { return _pinType; }
			set { _pinType = value; Notify("PinType"); }
		}
		public string Pins
		{
			get { return _pins; }
			set { _pins = value; Notify("Pins"); }
		}
		public string Comment
		{
			get { return _comment; }
			set { _comment = value; Notify("Comment"); }
		}

		/// <summary>
		/// Replacing the list or the dictionary goes through Notify, but adding items to the
		/// existing instances does not.
		/// </summary>
		public List<string> PinTypeList
		{
			get { return _pinTypeList; }
			set { _pinTypeList = value; Notify("PinTypeList"); }
		}
		public Dictionary<string, int> PinTypeDict
		{
			get { return _pinTypeDict; }
			set { _pinTypeDict = value; Notify("PinTypeDict"); }
		}
		public override EditCatalogData.Type GetDataType() { return EditCatalogData.Type.PINLIST; }

	}


	public class EditCatalogCoilPinsRowData : EditCatalogRowData
	{
		private string _pinType = string.Empty;
		private string _pins = string.Empty;
		private List<string> _pinTypeList = new List<string>();
		private Dictionary<string, string> _pinTypeDict = new Dictionary<string, string>();

		public EditCatalogCoilPinsRowData()
		{ 
			PinTypeDict = PopulatePinListDict();
			PinTypeList = PopulatePinTypeList(PinTypeDict); 
		}
		/// <summary>
		/// Builds the same dictionary-then-list pair as the pin list row, in the same order, before
		/// choosing a pin type.
		/// </summary>
		public EditCatalogCoilPinsRowData(string pinType, string pins) 
		{
			PinTypeDict = PopulatePinListDict();
			PinTypeList = PopulatePinTypeList(PinTypeDict);

			// Same fallback as the pin list row; here it gives the first key of a three-entry
			// dictionary.
			if (string.IsNullOrEmpty(pinType))
			{
				pinType = PinTypeList[0];
			}
			PinType = pinType;
			Pins = pins;			
		}
		/// <summary>
		/// Allows for constant representation of these strings during Edit Interation
		/// </summary>
		public Dictionary<string, string> PopulatePinListDict()
		{
			// Codes here are strings, unlike the integer codes of the pin list row. Undefined is
			// inserted first with code "0", so it becomes the default pin type.
			Dictionary<string, string> dict = new Dictionary<string, string>()
			{
				[StringResource.editPinTypeUndefined] = "0",
				[StringResource.editPinTypeNO] = "1",
				[StringResource.editPinTypeNC] = "2",
			};
			return dict;
		}

		/// <summary>
		/// Same positional key copy as the pin list row, so this list follows this dictionary's
		/// enumeration order.
		/// </summary>
		public List<string> PopulatePinTypeList(Dictionary<string, string> pinTypeDict)
		{
			var finalList = new List<string>();
			for (int i = 0; i < pinTypeDict.Count; i++)
			{
				finalList.Add(pinTypeDict.ElementAt(i).Key);
			}
			return finalList;
		}

		public string PinType
		{
			get { return _pinType; }
			set { _pinType = value; Notify("PinType"); }
		}
		public string Pins
		{
			get { return _pins; }
			set { _pins = value; Notify("Pins"); }
		}
		public List<string> PinTypeList
		{
			get { return _pinTypeList; }
			set { _pinTypeList = value; Notify("PinTypeList"); }
		}
		public Dictionary<string, string> PinTypeDict
		{
			get { return _pinTypeDict; }
			set { _pinTypeDict = value; Notify("PinTypeDict"); }
		}
		public override EditCatalogData.Type GetDataType() { return EditCatalogData.Type.COILPINS; }

	}


	
	/// <summary>
	/// Row for the conductor list grid. It keeps a color ID and a gauge as free text, with no
	/// checks on either value.
	/// </summary>
	public class EditCatalogCDRListRowData : EditCatalogRowData
	{
		private string _colorId = string.Empty;
		private string _gauge = string.Empty;
	
		/// <summary>
		/// The parameterless constructor leaves both values as empty strings.
		/// </summary>
		public EditCatalogCDRListRowData()
		{
		}
		public EditCatalogCDRListRowData(string colorId, string gauge)
		{
			ColorId = colorId;
			Gauge = gauge;
		}
		public string ColorId
		{
			get { return _colorId; }
			set { _colorId = value; Notify("ColorId"); }
		}
		public string Gauge
		{
			get { return _gauge; }
			set { _gauge = value; Notify("Gauge"); }
		}
		public override EditCatalogData.Type GetDataType() { return EditCatalogData.Type.CONDUCTORLIST; }

	}
}
