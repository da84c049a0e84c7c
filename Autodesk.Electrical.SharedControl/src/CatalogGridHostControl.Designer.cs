using System.ComponentModel;
using System.Windows.Forms;

namespace Autodesk.Electrical.SharedControl
{
	partial class CatalogGridHostControl
	{
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;

		private System.Windows.Forms.Panel m_panelCtrl;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			m_panelCtrl = new System.Windows.Forms.Panel();
			SuspendLayout();
			// 
			// m_panelCtrl
			// 
			m_panelCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
			m_panelCtrl.Location = new System.Drawing.Point(0, 0);
			m_panelCtrl.Name = "m_panelCtrl";
			m_panelCtrl.Padding = new System.Windows.Forms.Padding(5);
			m_panelCtrl.Size = new System.Drawing.Size(317, 391);
			m_panelCtrl.TabIndex = 0;

			// CatalogGridHostControl
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			Controls.Add(m_panelCtrl);
			Name = "CatalogGridHostControl";
			Size = new System.Drawing.Size(317, 391);
			ResumeLayout(false);
		}
		#endregion

	}
}
