/*
 * Shows a grid of 216 color swatches and records the one that is clicked. Clicking a swatch stores
 * its PaletteColor and closes the form. Closing any other way leaves PaletteColor as it was.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObleDex.Classes;

namespace ObleDex.Forms
{
    public class FormElementPropertiesColor : Form
    {
        private IContainer components;

        /// <summary>
        /// The selected palette color from the form.
        /// </summary>
        public PaletteColor PaletteColor { get; set; }

        /// <summary>
        /// Opens window for selecting color.
        /// </summary>
        public FormElementPropertiesColor()
        {
            InitializeComponent();

            PreparePalette();
        }

        /// <summary>
        /// Prepares palette with predefined colors.
        /// </summary>
        private void PreparePalette()
        {
            int index = 0;
            int row = 0;
            int col = 0;
            // Each channel steps through 0, 51, 102, 153, 204 and 255, giving 6 * 6 * 6 = 216
            // colors, with red changing slowest and blue fastest.
            for (int r = 0; r < 256; r += 51)
            {
                for (int g = 0; g < 256; g += 51)
                {
                    for (int b = 0; b < 256; b += 51)
                    {
                        Color color = Color.FromArgb(r, g, b);

                        Panel panel = new Panel();
                        panel.BackColor = color;
                        panel.Width = 20;
                        panel.Height = 20;
                        // Swatches are 20 px on a 21 px pitch, leaving a 1 px gap. At 15 per row
                        // the grid has 15 rows, and the last row holds 6.
                        panel.Location = new Point(col * 21, row * 21);
                        panel.BorderStyle = BorderStyle.FixedSingle;
                        panel.Tag = new PaletteColor() { Index = index, Color = color };
                        panel.Click += Panel_Click;
                        panel.Cursor = Cursors.Hand;

                        Controls.Add(panel);

                        col++;
                        if (col == 15)
                        {
                            col = 0;
                            row++;
                        }

                        // The index equals r/51*36 + g/51*6 + b/51. For example, red 51, green 0,
                        // blue 102 gives 38, which is drawn at row 2, column 8.
                        index++;
                    }
                }
            }
        }

        private void Panel_Click(object sender, EventArgs e)
        {
            Panel panel = (Panel)sender;
            // The Tag holds the PaletteColor that was set when the swatch was built.
            PaletteColor = panel.Tag as PaletteColor;

            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormElementPropertiesColor));
            SuspendLayout();
            // 
            // FormElementPropertiesColor
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormElementPropertiesColor";
            ShowInTaskbar = false;
            ResumeLayout(false);
        }
    }
}
