using System;
using System.ComponentModel;

// This class is used to get the width of the Browser when it is changing
// It also allows an event handler to cancel and ignore the changing in browser width

namespace Autodesk.Mechatronics.CommonCtrls
{
	public class BrowserWidthChangingEventArgs : EventArgs
	{
		private int _widthToChange;
		private int _widthChanged;
		private bool _ignored;

		/// <summary>
		/// The requested width is fixed here and cannot be changed by handlers.
		/// </summary>
		public BrowserWidthChangingEventArgs(int widthToChange)
		{
			_widthToChange = widthToChange;
		}
		
		public int WidthToChange 
		{ 
		  get { return _widthToChange;}
		}

		/// <summary>
		/// Starts at zero; a handler sets it to report the width actually applied.
		/// </summary>
		public int WidthChanged	
		{ 
		  get { return _widthChanged;}
		  set { _widthChanged = value;}	
		}

		/// <summary>
		/// Handlers set this to have the width change ignored.
		/// </summary>
		[DefaultValue(false)]
		public bool Ignored
		{
			get { return _ignored; }
			set { _ignored = value; }
		}

	}

}
