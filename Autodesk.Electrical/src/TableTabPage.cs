/*
 * Tab page that holds one NavigatorDGVUserControl docked to fill it. Both constructors create and
 * add the control, and GridView exposes it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace Autodesk.Electrical
{
    public class TableTabPage : TabPage
    {
        private NavigatorDGVUserControl gridView;

        public TableTabPage()
        {
            gridView = new NavigatorDGVUserControl();
            Controls.Add(gridView);
            gridView.Dock = DockStyle.Fill;
        }

        public TableTabPage(String tabName)
            : base(tabName)
        {
            gridView = new NavigatorDGVUserControl();
            Controls.Add(gridView);
            gridView.Dock = DockStyle.Fill;
        }

        public NavigatorDGVUserControl GridView
        {
            get { return gridView; }
            // The setter replaces only this reference, so Controls keeps the control that the
            // constructor added.
            set { gridView = value; }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            //
            // TableTabPage
            // 
            this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.ResumeLayout(false);

        }

    }
}
