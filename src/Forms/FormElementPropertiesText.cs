/*
 * Shows Value in a multi-line box when the form loads, and copies the box back into Value only on
 * OK, which also closes the dialog. Cancel and Escape leave Value untouched.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObleDex.Forms
{
    /// <summary>
    /// Edits a text value. Cancel leaves Value as it was given.
    /// </summary>
    public class FormElementPropertiesText : Form
    {
        private IContainer components;
        private TextBox txtValue;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// The text shown when the form opens and, after OK, the text entered.
        /// </summary>
        public string Value { get; set; }

        public FormElementPropertiesText()
        {
            InitializeComponent();
        }

        private void FormElementPropertiesText_Load(object sender, EventArgs e)
        {
            // This is done in Load rather than in the constructor, so Value can be set after the
            // form is built and before it is shown.
            txtValue.Text = Value;
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            Value = txtValue.Text;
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
            txtValue = new TextBox();
            btnOk = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // txtValue
            // 
            txtValue.Location = new Point(12, 12);
            txtValue.Multiline = true;
            txtValue.Name = "txtValue";
            txtValue.ScrollBars = ScrollBars.Vertical;
            txtValue.Size = new Size(360, 90);
            txtValue.TabIndex = 0;
            // 
            // btnOk
            // 
            btnOk.Location = new Point(216, 112);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(75, 25);
            btnOk.TabIndex = 1;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += new EventHandler(BtnOk_Click);
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(297, 112);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 25);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormElementPropertiesText
            // 
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(384, 149);
            Controls.Add(txtValue);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormElementPropertiesText";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Text";
            Load += new EventHandler(FormElementPropertiesText_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
