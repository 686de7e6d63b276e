namespace ObleDex.Forms
{
    partial class FormProjectSettings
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormProjectSettings));
            this.lblVariableDisplayNo = new System.Windows.Forms.Label();
            this.txtVariableDisplayNo = new System.Windows.Forms.TextBox();
            this.lblFontFile = new System.Windows.Forms.Label();
            this.tbFontFile = new System.Windows.Forms.TextBox();
            this.bFontFile = new System.Windows.Forms.Button();
            this.lblOptions = new System.Windows.Forms.Label();
            this.cbEnableRangeClamping = new System.Windows.Forms.CheckBox();
            this.cbEnableBoolMultipleState = new System.Windows.Forms.CheckBox();
            this.cbEnableIntProcessValue = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // lblVariableDisplayNo
            // 
            resources.ApplyResources(this.lblVariableDisplayNo, "lblVariableDisplayNo");
            this.lblVariableDisplayNo.Name = "lblVariableDisplayNo";
            // 
            // txtVariableDisplayNo
            // 
            resources.ApplyResources(this.txtVariableDisplayNo, "txtVariableDisplayNo");
            this.txtVariableDisplayNo.Name = "txtVariableDisplayNo";
            this.txtVariableDisplayNo.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormProjectSettings_KeyDown);
            // 
            // lblFontFile
            // 
            resources.ApplyResources(this.lblFontFile, "lblFontFile");
            this.lblFontFile.Name = "lblFontFile";
            // 
            // tbFontFile
            // 
            resources.ApplyResources(this.tbFontFile, "tbFontFile");
            this.tbFontFile.Name = "tbFontFile";
            this.tbFontFile.ReadOnly = true;
            // 
            // bFontFile
            // 
            resources.ApplyResources(this.bFontFile, "bFontFile");
            this.bFontFile.Name = "bFontFile";
            this.bFontFile.UseVisualStyleBackColor = true;
            this.bFontFile.Click += new System.EventHandler(this.bFontFile_Click);
            // 
            // lblOptions
            // 
            resources.ApplyResources(this.lblOptions, "lblOptions");
            this.lblOptions.Name = "lblOptions";
            // 
            // cbEnableRangeClamping
            // 
            resources.ApplyResources(this.cbEnableRangeClamping, "cbEnableRangeClamping");
            this.cbEnableRangeClamping.Name = "cbEnableRangeClamping";
            this.cbEnableRangeClamping.UseVisualStyleBackColor = true;
            this.cbEnableRangeClamping.CheckedChanged += new System.EventHandler(this.CbEnableRangeClamping_CheckedChanged);
            // 
            // cbEnableBoolMultipleState
            // 
            resources.ApplyResources(this.cbEnableBoolMultipleState, "cbEnableBoolMultipleState");
            this.cbEnableBoolMultipleState.Name = "cbEnableBoolMultipleState";
            this.cbEnableBoolMultipleState.UseVisualStyleBackColor = true;
            this.cbEnableBoolMultipleState.CheckedChanged += new System.EventHandler(this.cbEnableBoolMultipleState_CheckedChanged);
            // 
            // cbEnableIntProcessValue
            // 
            resources.ApplyResources(this.cbEnableIntProcessValue, "cbEnableIntProcessValue");
            this.cbEnableIntProcessValue.Name = "cbEnableIntProcessValue";
            this.cbEnableIntProcessValue.UseVisualStyleBackColor = true;
            this.cbEnableIntProcessValue.CheckedChanged += new System.EventHandler(this.CbEnableIntProcessValue_CheckedChanged);
            // 
            // FormProjectSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.cbEnableIntProcessValue);
            this.Controls.Add(this.cbEnableBoolMultipleState);
            this.Controls.Add(this.cbEnableRangeClamping);
            this.Controls.Add(this.lblOptions);
            this.Controls.Add(this.bFontFile);
            this.Controls.Add(this.tbFontFile);
            this.Controls.Add(this.lblFontFile);
            this.Controls.Add(this.txtVariableDisplayNo);
            this.Controls.Add(this.lblVariableDisplayNo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormProjectSettings";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormProjectSettings_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormProjectSettings_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblVariableDisplayNo;
        private System.Windows.Forms.TextBox txtVariableDisplayNo;
        private System.Windows.Forms.Label lblFontFile;
        private System.Windows.Forms.TextBox tbFontFile;
        private System.Windows.Forms.Button bFontFile;
        private System.Windows.Forms.Label lblOptions;
        private System.Windows.Forms.CheckBox cbEnableRangeClamping;
        private System.Windows.Forms.CheckBox cbEnableBoolMultipleState;
        private System.Windows.Forms.CheckBox cbEnableIntProcessValue;
    }
}
