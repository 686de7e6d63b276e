/*
 * Splits the incoming "min;max" string into two text boxes on Load and joins them back with ';' on
 * OK. The boxes accept any text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObleDex.Forms
{
    /// <summary>
    /// Edits a range value "min;max". Cancel leaves Value as it was given.
    /// </summary>
    public class FormElementPropertiesRange : Form
    {
        private IContainer components;
        private Label lblMin;
        private TextBox txtMin;
        private Label lblMax;
        private TextBox txtMax;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// The range as "min;max".
        /// </summary>
        public string Value { get; set; }

        public FormElementPropertiesRange()
        {
            InitializeComponent();
        }

        private void FormElementPropertiesRange_Load(object sender, EventArgs e)
        {
            // A null Value becomes one empty part. Split always returns at least one part, so
            // values[0] exists. For example, "0;100" gives 0 and 100, "5" gives 5 and an empty
            // maximum, and any parts after the second are dropped.
            string[] values = (Value ?? string.Empty).Split(';');
            txtMin.Text = values[0];
            txtMax.Text = values.Length > 1 ? values[1] : string.Empty;
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            Value = txtMin.Text + ";" + txtMax.Text;
            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblMin = new Label();
            txtMin = new TextBox();
            lblMax = new Label();
            txtMax = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // lblMin
            // 
            lblMin.AutoSize = true;
            lblMin.Location = new Point(12, 15);
            lblMin.Name = "lblMin";
            lblMin.Text = "Minimum:";
            // 
            // txtMin
            // 
            txtMin.Location = new Point(90, 12);
            txtMin.Name = "txtMin";
            txtMin.Size = new Size(120, 20);
            txtMin.TabIndex = 0;
            // 
            // lblMax
            // 
            lblMax.AutoSize = true;
            lblMax.Location = new Point(12, 41);
            lblMax.Name = "lblMax";
            lblMax.Text = "Maximum:";
            // 
            // txtMax
            // 
            txtMax.Location = new Point(90, 38);
            txtMax.Name = "txtMax";
            txtMax.Size = new Size(120, 20);
            txtMax.TabIndex = 1;
            // 
            // btnOk
            // 
            btnOk.Location = new Point(54, 70);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(75, 25);
            btnOk.TabIndex = 2;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOk_Click);
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(135, 70);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 25);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormElementPropertiesRange
            // 
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(224, 107);
            Controls.Add(lblMin);
            Controls.Add(txtMin);
            Controls.Add(lblMax);
            Controls.Add(txtMax);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormElementPropertiesRange";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Range";
            Load += new EventHandler(FormElementPropertiesRange_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
