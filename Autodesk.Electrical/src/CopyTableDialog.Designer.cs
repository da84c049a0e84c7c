using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;


namespace Autodesk.Electrical {
    
    public partial class CopyTableDialog : Form {
        
        private IContainer components;
        private System.Windows.Forms.Label msg_lbl;
        private System.Windows.Forms.TextBox newName_txt;
        private System.Windows.Forms.Button ok_btn;
        private System.Windows.Forms.Button cancel_btn;
        private System.Windows.Forms.Label oldTableName_lbl;
      

        protected override void Dispose(bool disposing) {
            if ((disposing && (components != null))) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

       
        #region Windows Form Designer generated code
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CopyTableDialog));
            this.msg_lbl = new System.Windows.Forms.Label();
            this.newName_txt = new System.Windows.Forms.TextBox();
            this.ok_btn = new System.Windows.Forms.Button();
            this.cancel_btn = new System.Windows.Forms.Button();
            this.oldTableName_lbl = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // msg_lbl
            // 
            this.msg_lbl.AccessibleDescription = null;
            this.msg_lbl.AccessibleName = null;
            resources.ApplyResources(this.msg_lbl, "msg_lbl");
            this.msg_lbl.Font = null;
            this.msg_lbl.Name = "msg_lbl";
            // 
            // newName_txt
            // 
            this.newName_txt.AccessibleDescription = null;
            this.newName_txt.AccessibleName = null;
            resources.ApplyResources(this.newName_txt, "newName_txt");
            this.newName_txt.BackgroundImage = null;
            this.newName_txt.Font = null;
            this.newName_txt.Name = "newName_txt";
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
            this.cancel_btn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel_btn.Font = null;
            this.cancel_btn.Name = "cancel_btn";
            this.cancel_btn.UseVisualStyleBackColor = true;
            this.cancel_btn.Click += new System.EventHandler(this.cancel_btn_Click);
            // 
            // oldTableName_lbl
            // 
            this.oldTableName_lbl.AccessibleDescription = null;
            this.oldTableName_lbl.AccessibleName = null;
            resources.ApplyResources(this.oldTableName_lbl, "oldTableName_lbl");
            this.oldTableName_lbl.Font = null;
            this.oldTableName_lbl.Name = "oldTableName_lbl";
            // 
            // CopyTableDialog
            // 
            this.AcceptButton = this.ok_btn;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImage = null;
            this.CancelButton = this.cancel_btn;
            this.Controls.Add(this.oldTableName_lbl);
            this.Controls.Add(this.cancel_btn);
            this.Controls.Add(this.ok_btn);
            this.Controls.Add(this.newName_txt);
            this.Controls.Add(this.msg_lbl);
            this.Font = null;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = null;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CopyTableDialog";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

    }
}
