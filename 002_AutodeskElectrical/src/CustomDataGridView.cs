using System;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.Electrical
{
	/// <summary>
	/// A grid that switches the selection mode by which header is clicked, gives every added column
	/// the default sort mode, and keeps a cell's value from before editing.
	/// </summary>
	public class CustomDataGridView : DataGridView
	{
		private SizeF m_scaleFactor = new SizeF(1, 1);
		private DataGridViewColumnSortMode defaultSortMode;
		private bool hasConfirmed;
		private object oldVal;

		public CustomDataGridView()
		{
			// Programmatic rather than Automatic, because DataGridView rejects ColumnHeaderSelect
			// while any column sorts automatically.
			defaultSortMode = DataGridViewColumnSortMode.Programmatic;
			hasConfirmed = false;
		}

		public bool HasConfirmed
		{
			set { hasConfirmed = value; }
			get { return hasConfirmed; }
		}

		public DataGridViewColumnSortMode DefaultColumnSortMode
		{
			set { defaultSortMode = value; }
			get { return defaultSortMode; }
		}

		public object OldValue
		{
			get
			{
				return oldVal;
			}
		}

		protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			// The mode is switched before the base handler runs, so this click already selects the
			// whole column.
			if (SelectionMode != DataGridViewSelectionMode.ColumnHeaderSelect)
			{
				SelectionMode = DataGridViewSelectionMode.ColumnHeaderSelect;
			}
			base.OnColumnHeaderMouseClick(e);
		}

		protected override void OnRowHeaderMouseClick(DataGridViewCellMouseEventArgs e)
		{
			if (SelectionMode != DataGridViewSelectionMode.RowHeaderSelect)
			{
				SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
			}
			base.OnRowHeaderMouseClick(e);
		}
		protected override void OnColumnHeaderMouseDoubleClick(DataGridViewCellMouseEventArgs e)
		{
			SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
			base.OnColumnHeaderMouseDoubleClick(e);
		}

		protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
		{
			e.Column.SortMode = defaultSortMode;
			base.OnColumnAdded(e);
			
		}

		protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
		{
			// Captured before the edit starts, so OldValue holds the pre-edit value until the next
			// edit begins.
			oldVal = this.Rows[e.RowIndex].Cells[e.ColumnIndex].Value;
			base.OnCellBeginEdit(e);
		}
		

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			m_scaleFactor = new SizeF(factor.Width, factor.Height);
			base.ScaleControl(factor, specified);
			// Applied after the base scaling by the width factor. For example, 41 at 1.5 gives
			// 61.5, which rounds to 62.
			RowHeadersWidth = (int)Math.Round((RowHeadersWidth * factor.Width));
		}
	}
}
