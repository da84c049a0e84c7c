using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace Autodesk.Electrical {
    
    public partial class CopyColumnDialog : Form {
        
        private IContainer components;
        private Button ok_btn;
        private Button cancel_btn;
        private Label newColName_lbl;
        private TextBox newColName_txt;
        private Label oldColumnName_lbl;

        protected override void Dispose(bool disposing) {
            if ((disposing && (components != null))) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        private void InitializeComponent() {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CopyColumnDialog));
            this.ok_btn = new Button();
            this.cancel_btn = new Button();
            this.newColName_lbl = new Label();
            this.newColName_txt = new TextBox();
            this.oldColumnName_lbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // ok_btn
            // 
            this.ok_btn.AccessibleDescription = null;
            this.ok_btn.AccessibleName = null;
            resources.ApplyResources(this.ok_btn, "ok_btn");
            this.ok_btn.BackgroundImage = null;
            this.ok_btn.Font = null;
            this.ok_btn.Name = "ok_btn";
            this.ok_btn.UseVisualStyleBackColor = true;
            this.ok_btn.Click += new System.EventHandler(this.ok_btn_Click);
            // 
            // cancel_btn
            // 
            this.cancel_btn.AccessibleDescription = null;
            this.cancel_btn.AccessibleName = null;
            resources.ApplyResources(this.cancel_btn, "cancel_btn");
            this.cancel_btn.BackgroundImage = null;
            this.cancel_btn.DialogResult = DialogResult.Cancel;
            this.cancel_btn.Font = null;
            this.cancel_btn.Name = "cancel_btn";
            this.cancel_btn.UseVisualStyleBackColor = true;
            this.cancel_btn.Click += new System.EventHandler(this.cancel_btn_Click);
            // 
            // newColName_lbl
            // 
            this.newColName_lbl.AccessibleDescription = null;
            this.newColName_lbl.AccessibleName = null;
            resources.ApplyResources(this.newColName_lbl, "newColName_lbl");
            this.newColName_lbl.Font = null;
            this.newColName_lbl.Name = "newColName_lbl";
            // 
            // newColName_txt
            // 
            this.newColName_txt.AccessibleDescription = null;
            this.newColName_txt.AccessibleName = null;
            resources.ApplyResources(this.newColName_txt, "newColName_txt");
            this.newColName_txt.BackgroundImage = null;
            this.newColName_txt.Font = null;
            this.newColName_txt.Name = "newColName_txt";
            // 
            // oldColumnName_lbl
            // 
            this.oldColumnName_lbl.AccessibleDescription = null;
            this.oldColumnName_lbl.AccessibleName = null;
            resources.ApplyResources(this.oldColumnName_lbl, "oldColumnName_lbl");
            this.oldColumnName_lbl.Font = null;
            this.oldColumnName_lbl.Name = "oldColumnName_lbl";
            this.AcceptButton = this.ok_btn;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.cancel_btn;
            this.Controls.Add(this.oldColumnName_lbl);
            this.Controls.Add(this.newColName_txt);
            this.Controls.Add(this.newColName_lbl);
            this.Controls.Add(this.cancel_btn);
            this.Controls.Add(this.ok_btn);
            this.Font = null;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CopyColumnDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = SizeGripStyle.Hide;
            this.Shown += new EventHandler(this.CopyColumnDialog_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion



    }
}
