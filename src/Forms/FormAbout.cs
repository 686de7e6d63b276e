/*
 * Shows a fixed-size About dialog whose bold heading is built at run time from the application's
 * product name and version. OK is both the accept and the cancel button, so Enter and Escape both
 * close it.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ObleDex.Forms
{
    /// <summary>
    /// Shows the program's name and version.
    /// </summary>
    public class FormAbout : Form
    {
        private IContainer components;
        private Label lblProduct;
        private Label lblDescription;
        private Button btnOk;

        public FormAbout()
        {
            InitializeComponent();

            lblProduct.Text = string.Format("{0} {1}", Application.ProductName, Application.ProductVersion);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lblProduct = new Label();
            lblDescription = new Label();
            btnOk = new Button();
            SuspendLayout();
            // 
            // lblProduct
            // 
            lblProduct.AutoSize = true;
            lblProduct.Font = new Font(FontFamily.GenericSansSerif, 12F, FontStyle.Bold);
            lblProduct.Location = new Point(12, 12);
            lblProduct.Name = "lblProduct";
            // 
            // lblDescription
            // 
            lblDescription.AutoSize = true;
            lblDescription.Location = new Point(12, 42);
            lblDescription.Name = "lblDescription";
            lblDescription.Text = "Editor for the screens of a PLC-driven panel.";
            // 
            // btnOk
            // 
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new Point(217, 70);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(75, 25);
            btnOk.TabIndex = 0;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            // 
            // FormAbout
            // 
            AcceptButton = btnOk;
            CancelButton = btnOk;
            ClientSize = new Size(304, 107);
            Controls.Add(lblProduct);
            Controls.Add(lblDescription);
            Controls.Add(btnOk);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormAbout";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "About";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
