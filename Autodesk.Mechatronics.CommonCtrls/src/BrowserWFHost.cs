/*
 * Hosts the `Browser` WPF element inside a Windows Forms `UserControl` through an `ElementHost`,
 * so Forms-based hosts can embed it. The constructor builds the docked host first, then creates
 * the `Browser` and attaches it as the host's child. The rest of the file holds small
 * event-argument types. They carry a component's local and peer ids, tag and surf data, or an
 * installation and location pair.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.Mechatronics.CommonCtrls
{
    public class BrowserWFHost : UserControl
    {
        private Browser _MTBrowser;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Integration.ElementHost elementHost1;

        public BrowserWFHost()
        {
            // `elementHost1` exists only after this call, so it must run before `Child` is
            // assigned below.
            InitializeComponent();

            //
            // construct and bind the management tool dialog to the program it is hosted in
            //
            _MTBrowser = new Browser();
            // The designer code leaves `Child` null, and this line replaces it with the browser.
            // `ElementHost.Child` requires a WPF `UIElement`, so `Browser` is one.
            elementHost1.Child = _MTBrowser;
        }

        public Browser Browser
        {
            get { return _MTBrowser; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.elementHost1 = new System.Windows.Forms.Integration.ElementHost();
            this.SuspendLayout();
            // 
            // elementHost1
            // 
            this.elementHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.elementHost1.Location = new System.Drawing.Point(0, 0);
            this.elementHost1.Name = "elementHost1";
            this.elementHost1.Size = new System.Drawing.Size(337, 404);
            this.elementHost1.TabIndex = 0;
            this.elementHost1.Text = "elementHost1";
            this.elementHost1.Child = null;
            // 
            // BrowserWFHost
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.elementHost1);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "BrowserWFHost";
            this.Size = new System.Drawing.Size(337, 404);
            this.ResumeLayout(false);

        }
        #endregion Windows Form Designer generated code

    }

    /// <summary>
    /// Immutable pair of ids held as `UIntPtr`. The default value has both ids zero.
    /// </summary>
    public struct IdPair
    {
        private UIntPtr _localId;
        private UIntPtr _peerId;
        public IdPair(UIntPtr localId, UIntPtr peerId)
        {
            _localId = localId;
            _peerId = peerId;
        }
        public UIntPtr LocalId { get { return _localId; } }
        public UIntPtr PeerId { get { return _peerId; } }
    }

    public class ComponentEventArgs : System.EventArgs
    {
        private IdPair _idPair;
        /// <summary>
        /// The two ids are stored together in an `IdPair` and read back through it unchanged.
        /// </summary>
        public ComponentEventArgs(UIntPtr localId, UIntPtr peerId)
        {
            _idPair = new IdPair(localId, peerId);
        }
        public UIntPtr LocalId { get { return _idPair.LocalId; } }
        public UIntPtr PeerId { get { return _idPair.PeerId; } }
    }

    public class SurfEventArgs : System.EventArgs
    {
        public SurfEventArgs(string tagNumber, string installation, string location, uint surftype)
        {
            Installation = installation;
            Location = location;
            TagNumber = tagNumber;
            // The cast is unchecked by default, so a `surftype` above `int.MaxValue` wraps to a
            // negative value. For example, 4294967295 becomes -1.
            SurfType = (int)surftype;
        }

        public string TagNumber { get; private set; }
        public string Installation { get; private set; }
        public string Location { get; private set; }
        public int SurfType { get; private set; }
    }

    public class InstallationLocationEventArgs : System.EventArgs
    {
        private string _installation;
        private string _location;
        public InstallationLocationEventArgs(string installation, string location)
        {
            _installation = installation;
            _location = location;
        }
        public string Installation { get { return _installation; } }
        public string Location { get { return _location; } }

        /// <summary>
        /// This is the only writable member, so a handler can set it to report back to the code
        /// that raised the event. It starts as false.
        /// </summary>
        public bool IsInstallationSelected { get; set; }
    }
}
