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
		private System.Data.DataRowView added;
		private static readonly bool onMono = Type.GetType("Mono.Runtime") != null;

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
		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// Mono's grid raises no row header click.
			HitTestInfo hit = HitTest(e.X, e.Y);
			if (onMono && hit.Type == DataGridViewHitTestType.RowHeader)
				OnRowHeaderMouseClick(new DataGridViewCellMouseEventArgs(-1, hit.RowIndex, e.X, e.Y, e));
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

		/// <summary>
		/// Mono's grid would add the record of a bound new row itself, keep it as its new row and
		/// cancel it once the next new row is entered (and fail). The record is added here instead,
		/// in a row of its own above the new row, and made current.
		/// </summary>
		protected override void OnUserAddedRow(DataGridViewRowEventArgs e)
		{
			if (!onMono || DataSource == null)
			{
				base.OnUserAddedRow(e);
				return;
			}
			CurrencyManager cm = (CurrencyManager)BindingContext[DataSource, DataMember];
			cm.AddNew();
			added = cm.Current as System.Data.DataRowView;
		}

		protected override void OnCurrentCellChanged(EventArgs e)
		{
			base.OnCurrentCellChanged(e);
			if (added != null)
				BeginInvoke(new MethodInvoker(NormalizeAddedRow));
		}

		/// <summary>
		/// Run once the grid is done with the key or click. A record being added stays so while its
		/// row is current; else it is committed. Empty added records are dropped (also those that
		/// Mono's grid committed on its way), and the rows are shown again, one for each record,
		/// with the same cell current.
		/// </summary>
		private void NormalizeAddedRow()
		{
			CurrencyManager cm = (CurrencyManager)BindingContext[DataSource, DataMember];
			object current = CurrentRow == null ? null : CurrentRow.DataBoundItem;
			if (added == null || (added.IsNew && current == added && Rows.Count == cm.Count + 1))
				return;
			Point cell = CurrentCellAddress;
			if (added.IsNew && current != added)
				EndAdding(cm);
			if (!added.IsNew)
				added = null;
			foreach (System.Data.DataRowView v in new System.Collections.ArrayList(cm.List))
			{
				if (v != added && v.Row.RowState == System.Data.DataRowState.Added && IsEmpty(v.Row))
					v.Row.Delete();
			}
			cm.Refresh();
			int row = Math.Min(current != null && cm.List.Contains(current) ? cm.List.IndexOf(current) : cell.Y, cm.Count - 1);
			if (row >= 0)
				CurrentCell = this[Math.Max(cell.X, 0), row];
		}

		/// <summary>
		/// The record being added is kept when the focus moves on, e.g. to the save button.
		/// </summary>
		protected override void OnLeave(EventArgs e)
		{
			base.OnLeave(e);
			if (added != null && added.IsNew)
			{
				EndAdding((CurrencyManager)BindingContext[DataSource, DataMember]);
				BeginInvoke(new MethodInvoker(NormalizeAddedRow));
			}
		}

		/// <summary>
		/// Commits the record being added, or drops it when it holds no value.
		/// </summary>
		private void EndAdding(CurrencyManager cm)
		{
			// Mono's binding source would still cancel the record as a new one.
			((System.ComponentModel.ICancelAddNew)cm.List).EndNew(cm.List.IndexOf(added));
			if (IsEmpty(added.Row))
				added.CancelEdit();
			else
				added.EndEdit();
		}

		/// <summary>
		/// True when the row holds no value but its numbering.
		/// </summary>
		private static bool IsEmpty(System.Data.DataRow row)
		{
			foreach (System.Data.DataColumn column in row.Table.Columns)
			{
				if (!column.AutoIncrement && !(row[column] is DBNull))
					return false;
			}
			return true;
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
