/*
 * Tab control whose tabs carry a small close mark near their top right. Mouse movement draws that
 * mark in black under the pointer and in silver elsewhere on the hovered tab. A left click inside
 * a mark, or any middle click, raises OnClose. ScaleControl keeps the form's scale factor so the
 * drawn mark and the click box stay the same size after scaling, and the name helpers let callers
 * find tabs by caption.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Autodesk.Electrical
{
	public class CustomTabControl : TabControl
	{
		public event OnHeaderCloseDelegate OnClose;
		private SizeF m_scaleFactor = new SizeF(1, 1);

		public delegate void OnHeaderCloseDelegate(object sender, CloseEventArgs e);

		public CustomTabControl()
		{
		}

		public bool tabNameExist(string tabName)
		{
			int index = 0;
			while (index < TabCount)
			{
				// Case-sensitive, exact comparison of captions; the first match ends the search.
				if (this.TabPages[index].Text.Equals(tabName))
				{
					return true;
				}
				index++;
			}
			return false;
		}

		public TableTabPage getTab(string name)
		{
			for (int index = 0; index < TabCount; index++)
			{
				// The cast runs on each page checked, so every page up to the match must be a
				// TableTabPage or an InvalidCastException is thrown.
				if (((TableTabPage)TabPages[index]).Text.Equals(name))
				{  
					return (TableTabPage)TabPages[index];
				}
			}
			return null;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			
			// Drawing through CreateGraphics happens outside painting, so the mark lasts only
			// until the control next repaints.
			Graphics g = this.CreateGraphics();
			for (int i = 0; i < this.TabCount; i++)
			{
				Point p = new Point(e.X, e.Y);
				RectangleF rc = this.GetTabRect(i);
				if (rc.Contains(p))
				{
					// Mark box: 8x8 scaled, starting 15 scaled units left of the tab's right edge,
					// with Y measured from the control's top and not the tab's. E.g. at factor
					// 1.5, a tab at X 100 and width 120 gives X 198 (15*1.5 cut to 22), Y 12 and a
					// 12x12 box.
					rc = new RectangleF(rc.X + rc.Width - (int)(15 * m_scaleFactor.Width), (int)(8 * m_scaleFactor.Height), (int)(8 * m_scaleFactor.Width), (int)(8 * m_scaleFactor.Height));
					if (rc.Contains(p))
					{
						using (Pen p1 = new Pen(Color.Black, (int)(2 * m_scaleFactor.Width)))
						{
							g.DrawLine(p1, new PointF(rc.X, rc.Y), new PointF(rc.X + (int)(8 * m_scaleFactor.Width), rc.Y + (int)(8 * m_scaleFactor.Height)));
							g.DrawLine(p1, new PointF(rc.X, rc.Y + (int)(8 * m_scaleFactor.Height)), new PointF(rc.X + (int)(8 * m_scaleFactor.Height), rc.Y));
						}
					}
					else
					{
						using (Pen p1 = new Pen(Color.Silver, (int)(2 * m_scaleFactor.Width)))
						{
							g.DrawLine(p1, new PointF(rc.X, rc.Y), new PointF(rc.X + (int)(8 * m_scaleFactor.Width), rc.Y + (int)(8 * m_scaleFactor.Height)));
							g.DrawLine(p1, new PointF(rc.X, rc.Y + (int)(8 * m_scaleFactor.Height)), new PointF(rc.X + (int)(8 * m_scaleFactor.Width), rc.Y));
						}
					}
				}
			}
			g.Dispose();
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			// Stored before base scaling; both mouse handlers multiply their offsets by it, so
			// factor 2 gives a 16x16 mark.
			m_scaleFactor = new SizeF(factor.Width, factor.Height);
			base.ScaleControl(factor, specified);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				for (int i = 0; i < this.TabCount; i++)
				{
					RectangleF rc = this.GetTabRect(i);
					// Hit box: 8x8, starting 15 units left of the tab's right edge and 8 units
					// from the top, scaled by the stored factor.
					rc = new RectangleF(rc.X + rc.Width - (int)(15 * m_scaleFactor.Width), (int)(8 * m_scaleFactor.Height), (int)(8 * m_scaleFactor.Width), (int)(8 * m_scaleFactor.Height));
					Point p = new Point(e.X, e.Y);
					if (rc.Contains(p))
					{
						// The event carries the selected tab's index, as do middle clicks.
						if (this.OnClose != null)
							this.OnClose(this, new CloseEventArgs(this.SelectedIndex));
					}
				}
			}
			else if (e.Button == MouseButtons.Middle)
			{
				// A middle click anywhere on the control raises OnClose for the selected tab with
				// no hit test.
				if (this.OnClose != null)
					this.OnClose(this, new CloseEventArgs(this.SelectedIndex));
			}
		}
		protected override void OnTabIndexChanged(EventArgs e)
		{
			Refresh();
		}
    }

	public class CloseEventArgs : EventArgs
	{
		private int nTabIndex = -1;
		private bool bIsCancel = false;
		public CloseEventArgs(int nTabIndex)
		{
            this.nTabIndex = nTabIndex;
		}
		public int TabIndex
		{
			get { return nTabIndex; }
		}
		public bool BIsCancel
		{
			set { bIsCancel = value; }
			get { return bIsCancel; }
		}
	}
}
