using System;
using System.ComponentModel;

namespace Autodesk.Mechatronics.CommonCtrls
{
	/// <summary>
	/// Carries what a handler needs to place a connector: its tag, optional installation and
	/// location filters, and whether it was dropped on a tree node.
	/// </summary>
	public class InsertConnectorEventArgs : EventArgs
	{
		/// <summary>
		/// Only the drop flag is fixed at construction; the filter strings and tag are filled in
		/// afterwards and stay null until set.
		/// </summary>
		public InsertConnectorEventArgs(bool instLocNodeSelection)
		{
			// set the value passed in 
			IsInstLocNodeSelection = instLocNodeSelection;
		}

		/// <summary>
		/// Since we allow users to filter on installation and select to filter on an Installation,
		/// this property will be set to indicate the selection.
		/// </summary>
		[DefaultValue(null)]
		public string Installation { get; set; }

		/// <summary>
		/// Since we allow users to filter on Location and select to filter on a Location,
		/// this property will be set to indicate the selection.
		/// </summary>
		[DefaultValue(null)]
		public string Location { get; set; }

		/// <summary>
		/// Tag of Connector being placed.
		/// </summary>
		[DefaultValue("")]
		public string Tag { get; set; }

		/// <summary>
		/// Boolean indicating if the connector is dropped on Installation or Location node in the tree
		/// </summary>
		public bool IsInstLocNodeSelection { get; private set; }
	}

}
