/*
 * Lets the user pick one display font from a list that the constructor fills from
 * FontsWrapper.Fonts, in that collection's order. OK and a double-click on the list share one
 * handler. Cancel and Escape close the dialog without setting FontName.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObleDex.Classes;

namespace ObleDex.Forms
{
    /// <summary>
    /// Chooses one of the panel's fonts (FontsWrapper.Fonts). FontName stays null when nothing is
    /// chosen.
    /// </summary>
    public class FormElementPropertiesFont : Form
    {
        private IContainer components;
        private ListBox lstFonts;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// Name of the chosen font.
        /// </summary>
        public string FontName { get; set; }

        public FormElementPropertiesFont()
        {
            InitializeComponent();

            foreach (DisplayFont font in FontsWrapper.Fonts.Values)
                lstFonts.Items.Add(font);
        }

        private void BtnOk_Click(object sender, EventArgs e)
        {
            DisplayFont font = lstFonts.SelectedItem as DisplayFont;
            // With nothing selected, the handler does nothing, so OK leaves the dialog open.
            // Setting DialogResult is what closes a modal dialog.
            if (font != null)
            {
                FontName = font.Name;
                DialogResult = DialogResult.OK;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lstFonts = new ListBox();
            btnOk = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // lstFonts
            // 
            lstFonts.Location = new Point(12, 12);
            lstFonts.Name = "lstFonts";
            lstFonts.Size = new Size(200, 160);
            lstFonts.TabIndex = 0;
            lstFonts.DoubleClick += new EventHandler(BtnOk_Click);
            // 
            // btnOk
            // 
            btnOk.Location = new Point(56, 180);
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
            btnCancel.Location = new Point(137, 180);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 25);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // FormElementPropertiesFont
            // 
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(224, 217);
            Controls.Add(lstFonts);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormElementPropertiesFont";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Font";
            ResumeLayout(false);
        }
    }
}
