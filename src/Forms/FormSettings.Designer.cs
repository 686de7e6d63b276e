namespace ObleDex.Forms
{
    partial class FormSettings
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSettings));
            this.pnlDefaultBackgroundColorBlack = new System.Windows.Forms.Panel();
            this.radDefaultBackgroundColorBlack = new System.Windows.Forms.RadioButton();
            this.pnlDefaultBackgroundColorGray = new System.Windows.Forms.Panel();
            this.radDefaultBackgroundColorGray = new System.Windows.Forms.RadioButton();
            this.pnlDefaultBackgroundColorWhite = new System.Windows.Forms.Panel();
            this.radDefaultBackgroundColorWhite = new System.Windows.Forms.RadioButton();
            this.lblGridSize1 = new System.Windows.Forms.Label();
            this.lblDefaultBackgroundColor = new System.Windows.Forms.Label();
            this.lblAutomaticBackup1 = new System.Windows.Forms.Label();
            this.txtGridSize = new System.Windows.Forms.TextBox();
            this.lblGridSize2 = new System.Windows.Forms.Label();
            this.txtAutomaticBackupDelay = new System.Windows.Forms.TextBox();
            this.lblAutomaticBackup2 = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pnlDefaultBackgroundColorBlack
            // 
            this.pnlDefaultBackgroundColorBlack.BackColor = System.Drawing.Color.Black;
            this.pnlDefaultBackgroundColorBlack.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pnlDefaultBackgroundColorBlack, "pnlDefaultBackgroundColorBlack");
            this.pnlDefaultBackgroundColorBlack.Name = "pnlDefaultBackgroundColorBlack";
            // 
            // radDefaultBackgroundColorBlack
            // 
            resources.ApplyResources(this.radDefaultBackgroundColorBlack, "radDefaultBackgroundColorBlack");
            this.radDefaultBackgroundColorBlack.BackColor = System.Drawing.Color.Black;
            this.radDefaultBackgroundColorBlack.Name = "radDefaultBackgroundColorBlack";
            this.radDefaultBackgroundColorBlack.UseVisualStyleBackColor = false;
            // 
            // pnlDefaultBackgroundColorGray
            // 
            this.pnlDefaultBackgroundColorGray.BackColor = System.Drawing.Color.Gray;
            this.pnlDefaultBackgroundColorGray.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pnlDefaultBackgroundColorGray, "pnlDefaultBackgroundColorGray");
            this.pnlDefaultBackgroundColorGray.Name = "pnlDefaultBackgroundColorGray";
            // 
            // radDefaultBackgroundColorGray
            // 
            resources.ApplyResources(this.radDefaultBackgroundColorGray, "radDefaultBackgroundColorGray");
            this.radDefaultBackgroundColorGray.BackColor = System.Drawing.Color.Gray;
            this.radDefaultBackgroundColorGray.Name = "radDefaultBackgroundColorGray";
            this.radDefaultBackgroundColorGray.UseVisualStyleBackColor = false;
            // 
            // pnlDefaultBackgroundColorWhite
            // 
            this.pnlDefaultBackgroundColorWhite.BackColor = System.Drawing.Color.White;
            this.pnlDefaultBackgroundColorWhite.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pnlDefaultBackgroundColorWhite, "pnlDefaultBackgroundColorWhite");
            this.pnlDefaultBackgroundColorWhite.Name = "pnlDefaultBackgroundColorWhite";
            // 
            // radDefaultBackgroundColorWhite
            // 
            resources.ApplyResources(this.radDefaultBackgroundColorWhite, "radDefaultBackgroundColorWhite");
            this.radDefaultBackgroundColorWhite.BackColor = System.Drawing.Color.White;
            this.radDefaultBackgroundColorWhite.Name = "radDefaultBackgroundColorWhite";
            this.radDefaultBackgroundColorWhite.UseVisualStyleBackColor = false;
            // 
            // lblGridSize1
            // 
            resources.ApplyResources(this.lblGridSize1, "lblGridSize1");
            this.lblGridSize1.Name = "lblGridSize1";
            // 
            // lblDefaultBackgroundColor
            // 
            resources.ApplyResources(this.lblDefaultBackgroundColor, "lblDefaultBackgroundColor");
            this.lblDefaultBackgroundColor.Name = "lblDefaultBackgroundColor";
            // 
            // lblAutomaticBackup1
            // 
            resources.ApplyResources(this.lblAutomaticBackup1, "lblAutomaticBackup1");
            this.lblAutomaticBackup1.Name = "lblAutomaticBackup1";
            // 
            // txtGridSize
            // 
            resources.ApplyResources(this.txtGridSize, "txtGridSize");
            this.txtGridSize.Name = "txtGridSize";
            // 
            // lblGridSize2
            // 
            resources.ApplyResources(this.lblGridSize2, "lblGridSize2");
            this.lblGridSize2.Name = "lblGridSize2";
            // 
            // txtAutomaticBackupDelay
            // 
            resources.ApplyResources(this.txtAutomaticBackupDelay, "txtAutomaticBackupDelay");
            this.txtAutomaticBackupDelay.Name = "txtAutomaticBackupDelay";
            // 
            // lblAutomaticBackup2
            // 
            resources.ApplyResources(this.lblAutomaticBackup2, "lblAutomaticBackup2");
            this.lblAutomaticBackup2.Name = "lblAutomaticBackup2";
            // 
            // btnSave
            // 
            resources.ApplyResources(this.btnSave, "btnSave");
            this.btnSave.Name = "btnSave";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.BtnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.txtAutomaticBackupDelay);
            this.Controls.Add(this.txtGridSize);
            this.Controls.Add(this.lblAutomaticBackup2);
            this.Controls.Add(this.lblAutomaticBackup1);
            this.Controls.Add(this.lblDefaultBackgroundColor);
            this.Controls.Add(this.lblGridSize2);
            this.Controls.Add(this.lblGridSize1);
            this.Controls.Add(this.radDefaultBackgroundColorWhite);
            this.Controls.Add(this.radDefaultBackgroundColorGray);
            this.Controls.Add(this.radDefaultBackgroundColorBlack);
            this.Controls.Add(this.pnlDefaultBackgroundColorWhite);
            this.Controls.Add(this.pnlDefaultBackgroundColorGray);
            this.Controls.Add(this.pnlDefaultBackgroundColorBlack);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormSettings";
            this.Load += new System.EventHandler(this.FormSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel pnlDefaultBackgroundColorBlack;
        private System.Windows.Forms.RadioButton radDefaultBackgroundColorBlack;
        private System.Windows.Forms.Panel pnlDefaultBackgroundColorGray;
        private System.Windows.Forms.RadioButton radDefaultBackgroundColorGray;
        private System.Windows.Forms.Panel pnlDefaultBackgroundColorWhite;
        private System.Windows.Forms.RadioButton radDefaultBackgroundColorWhite;
        private System.Windows.Forms.Label lblGridSize1;
        private System.Windows.Forms.Label lblDefaultBackgroundColor;
        private System.Windows.Forms.Label lblAutomaticBackup1;
        private System.Windows.Forms.TextBox txtGridSize;
        private System.Windows.Forms.Label lblGridSize2;
        private System.Windows.Forms.TextBox txtAutomaticBackupDelay;
        private System.Windows.Forms.Label lblAutomaticBackup2;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
    }
}
