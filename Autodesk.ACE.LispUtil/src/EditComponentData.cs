namespace Autodesk.ACE.LispUtil 
{
	public class EditComponentData
	{
		// Enum of available contexts for editing a component block.
		public enum EditContext
		{
			InsertFromCatalogBrowser = 0,
			EMXAccept = 1
		}

		// Constructor (sets EditComponentContext to default)
		public EditComponentData()
		{
			Context = EditComponentData.EditContext.InsertFromCatalogBrowser;
		}

		// Manufacturer Catalog Number or Alternative Catalog number 
		public string CatalogNumber{get; set;}
		// Manufacturer or Alternative manufacturer
		public string Manufacturer{get; set;}
		// Component type or category
		public string AssemblyCode{get; set;}
		// Component terminal name
		public System.Collections.ObjectModel.Collection<string> PinList{get; set;}
		// Text to display above the component symbol
		public string TextValue{get; set;}

		// Category (discipline) of the component
		public string Category{get; set;}
		// URL or Web Page link for the component / part
		public string WebLink{get; set;}
		// Installation or component group name for the component
		public string Installation{get; set;}
		// Installation location for the component
		public string Location{get; set;}
		// User description for the component
		public string Description1{get; set;}
		// User description for the component
		public string Description2{get; set;}
		// User description for the component
		public string Description3{get; set;}
		// Editing context for the component (used with EditComponent command)
		public EditComponentData.EditContext Context{get; set;}
		// Alternative Catalog Number
		public string AltCatalogNumber1{get; set;}
		// Alternative Manufacturer
		public string AltManufacturer1{get; set;}
		// Alternative Component Type
		public string AltAssemblyCode1{get; set;}
		// Alternative Category (discipline)
		public string AltCategory1{get; set;}

		// Method to add all properties
		public void AddToResultBuffer(Autodesk.AutoCAD.DatabaseServices.ResultBuffer rb)
		{
			// A null buffer is rejected before anything is added, so a caller never receives a
			// half-built list.
			if (rb == null)
			{
				throw new System.NullReferenceException();
			}

			// Begin List
			rb.Add (new Autodesk.AutoCAD.DatabaseServices.TypedValue((int) Autodesk.AutoCAD.Runtime.LispDataType.ListBegin));

			// Main 
			AddPropertyValue (rb, CatalogNumber);
			AddPropertyValue (rb, Manufacturer);
			AddPropertyValue (rb, AssemblyCode);

			// PinList
			if (PinList == null || 0 >= PinList.Count)
			{
				// An empty or missing pin list becomes a single nil rather than an empty sublist,
				// so the LISP side sees nil in this slot either way.
				rb.Add (new Autodesk.AutoCAD.DatabaseServices.TypedValue((int) Autodesk.AutoCAD.Runtime.LispDataType.Nil));
			}
			else
			{
				// Pins go into a nested sublist, so the outer list keeps a fixed number of
				// top-level elements whatever the pin count.
				rb.Add (new Autodesk.AutoCAD.DatabaseServices.TypedValue((int) Autodesk.AutoCAD.Runtime.LispDataType.ListBegin));
				foreach (string item in PinList)
				{
					AddPropertyValue(rb, item);
				}
				rb.Add (new Autodesk.AutoCAD.DatabaseServices.TypedValue((int) Autodesk.AutoCAD.Runtime.LispDataType.ListEnd));
			}

			AddPropertyValue (rb, TextValue);
			AddPropertyValue (rb, Category);
			AddPropertyValue (rb, WebLink);
			AddPropertyValue (rb, Installation);
			AddPropertyValue (rb, Location);
			AddPropertyValue (rb, Description1);
			AddPropertyValue (rb, Description2);
			AddPropertyValue (rb, Description3);
			// Context is sent as its numeric value (0 or 1), so the LISP side must use the same
			// numbering as EditContext.
			AddPropertyValue (rb, (short) Context);
			// The order of these calls is the element order the LISP reader depends on; inserting
			// or moving a property shifts every later position.
			AddPropertyValue (rb, AltCatalogNumber1);
			AddPropertyValue (rb, AltManufacturer1);
			AddPropertyValue (rb, AltAssemblyCode1);
			AddPropertyValue (rb, AltCategory1);
			rb.Add (new Autodesk.AutoCAD.DatabaseServices.TypedValue((int) Autodesk.AutoCAD.Runtime.LispDataType.ListEnd));
		}

		// Add a property to result buffer
		private void AddPropertyValue(Autodesk.AutoCAD.DatabaseServices.ResultBuffer rb, string param)
		{
			if (param == null)
			{
				// A null string becomes nil instead of an empty string, so the LISP side can tell
				// an unset property from a blank one.
				rb.Add (new Autodesk.AutoCAD.DatabaseServices.TypedValue((int) Autodesk.AutoCAD.Runtime.LispDataType.Nil));
				return;
			}
			rb.Add (new Autodesk.AutoCAD.DatabaseServices.TypedValue((int) Autodesk.AutoCAD.Runtime.LispDataType.Text, param));
		}

		// Add a property to result buffer
		private void AddPropertyValue(Autodesk.AutoCAD.DatabaseServices.ResultBuffer rb, short param)
		{
			rb.Add (new Autodesk.AutoCAD.DatabaseServices.TypedValue((int) Autodesk.AutoCAD.Runtime.LispDataType.Int16, param));
		}
	}
}
