/*
 * Event data carrying per-element values keyed by IdPair.
 */
using System;
using System.Collections.Generic;

namespace Autodesk.Mechatronics.CommonCtrls
{
	public class DiffElementsEventArgs<T> : EventArgs
	{
		/// <summary>
		/// No constructor sets this, so it stays null until assigned.
		/// </summary>
		public Dictionary<IdPair, T> ElementDiffInfos { get; set; }
	}
}
