/*
 * Edits a display's name and pixel size in a small fixed dialog. The constructor copies the
 * display's current values into three text boxes, and the FormClosing handler writes them back, so
 * the display changes only when the form closes. Escape or Return in any text box or on the form
 * closes it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ObleDex.Classes;

namespace ObleDex.Forms
{
    public class FormDisplayProperties : Form
    {
        private Display _display = null;

        private IContainer components;
        private Label lblSize;
        private TextBox txtSizeWidth;
        private Label lblX;
        private TextBox txtSizeHeight;
        private Label lblPixels;
        private Label lblName;
        private TextBox txtName;

        /// <summary>
        /// Opens form to change display properties like a height and width.
        /// </summary>
        public FormDisplayProperties(Display display)
        {
            // Kept so that FormClosing writes the edited values back to this same object.
            _display = display;

            InitializeComponent();

            Location = Cursor.Position;

            txtName.Text = display.Name;
            txtSizeWidth.Text = display.Size.Width.ToString();
            txtSizeHeight.Text = display.Size.Height.ToString();
        }

        /// <summary>
        /// Wired to each text box as well as to the form, so Escape or Return in any box ends the
        /// dialog through FormClosing.
        /// </summary>
        private void FormDisplayProperties_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return)
                Close();
        }

        /// <summary>
        /// Every way of closing, including Escape, writes the three text boxes back to the display,
        /// so there is no cancel path. A size box that holds no number keeps the display's value.
        /// </summary>
        private void FormDisplayProperties_FormClosing(object sender, FormClosingEventArgs e)
        {
            _display.Name = txtName.Text;
            int width, height;
            if (!int.TryParse(txtSizeWidth.Text, out width))
                width = _display.Size.Width;
            // Each size box falls back on its own: width "abc" and height "300" on an 800x600
            // display give 800x300. TryParse also accepts a negative value such as "-5", which is
            // written through unchanged.
            if (!int.TryParse(txtSizeHeight.Text, out height))
                height = _display.Size.Height;
            _display.Size = new System.Drawing.Size(width, height);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormDisplayProperties));
            lblSize = new Label();
            txtSizeWidth = new TextBox();
            lblX = new Label();
            txtSizeHeight = new TextBox();
            lblPixels = new Label();
            lblName = new Label();
            txtName = new TextBox();
            SuspendLayout();
            // 
            // lblSize
            // 
            resources.ApplyResources(lblSize, "lblSize");
            lblSize.Name = "lblSize";
            // 
            // txtSizeWidth
            // 
            resources.ApplyResources(txtSizeWidth, "txtSizeWidth");
            txtSizeWidth.Name = "txtSizeWidth";
            txtSizeWidth.KeyDown += new KeyEventHandler(FormDisplayProperties_KeyDown);
            // 
            // lblX
            // 
            resources.ApplyResources(lblX, "lblX");
            lblX.Name = "lblX";
            // 
            // txtSizeHeight
            // 
            resources.ApplyResources(txtSizeHeight, "txtSizeHeight");
            txtSizeHeight.Name = "txtSizeHeight";
            txtSizeHeight.KeyDown += new KeyEventHandler(FormDisplayProperties_KeyDown);
            // 
            // lblPixels
            // 
            resources.ApplyResources(lblPixels, "lblPixels");
            lblPixels.Name = "lblPixels";
            // 
            // lblName
            // 
            resources.ApplyResources(lblName, "lblName");
            lblName.Name = "lblName";
            // 
            // txtName
            // 
            resources.ApplyResources(txtName, "txtName");
            txtName.Name = "txtName";
            txtName.KeyDown += new KeyEventHandler(FormDisplayProperties_KeyDown);
            // 
            // FormDisplayProperties
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(txtSizeHeight);
            Controls.Add(txtName);
            Controls.Add(txtSizeWidth);
            Controls.Add(lblPixels);
            Controls.Add(lblX);
            Controls.Add(lblName);
            Controls.Add(lblSize);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormDisplayProperties";
            ShowInTaskbar = false;
            FormClosing += new FormClosingEventHandler(FormDisplayProperties_FormClosing);
            KeyDown += new KeyEventHandler(FormDisplayProperties_KeyDown);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
