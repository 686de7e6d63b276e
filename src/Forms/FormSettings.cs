/*
 * Edits the application-wide Settings.Default values: grid size, automatic backup delay and
 * default background colour. Load fills the controls from the stored settings. Save validates both
 * numbers and colours each text box. Only when both numbers are valid does it write all three
 * values, persist them and close. Cancel closes the form through its DialogResult without writing
 * anything.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ObleDex.Properties;

namespace ObleDex.Forms
{
    public partial class FormSettings : Form
    {
        public FormSettings()
        {
            InitializeComponent();
        }

        private void FormSettings_Load(object sender, EventArgs e)
        {
            txtGridSize.Text = Settings.Default.GridSize.ToString();
            txtAutomaticBackupDelay.Text = Settings.Default.AutomaticBackupDelay.ToString();
            // If the stored colour is none of the three names, no radio button is checked, and
            // saving then falls through to "White".
            switch(Settings.Default.DefaultBackgroundColor)
            {
                case "Black" : radDefaultBackgroundColorBlack.Checked = true; break;
                case "Gray"  : radDefaultBackgroundColorGray.Checked  = true; break;
                case "White" : radDefaultBackgroundColorWhite.Checked = true; break;
            }
        }

        private void BtnSave_Click(object sender, EventArgs e)
        {
            if (ValidateSettings())
            {
                // Parse cannot fail here, because ValidateSettings has already confirmed that both
                // texts parse to positive integers.
                Settings.Default.GridSize = Int32.Parse(txtGridSize.Text);
                Settings.Default.AutomaticBackupDelay = Int32.Parse(txtAutomaticBackupDelay.Text);

                if (radDefaultBackgroundColorBlack.Checked)
                {
                    Settings.Default.DefaultBackgroundColor = "Black";
                }
                else if (radDefaultBackgroundColorGray.Checked)
                {
                    Settings.Default.DefaultBackgroundColor = "Gray";
                }
                else
                {
                    Settings.Default.DefaultBackgroundColor = "White";
                }

                Settings.Default.Save();

                Close();
            }
        }

        /// <summary>
        /// Both fields are checked even when the first one fails, so every bad box turns red in one
        /// click. For example, grid "0" and delay "abc" both turn red and the method returns false.
        /// </summary>
        private bool ValidateSettings()
        {
            bool isValid = true;

            if (IsGridSizeValid())
            {
                SetCorrectValueStyle(txtGridSize);
            }
            else
            {
                SetIncorrectValueStyle(txtGridSize);
                isValid = false;
            }

            if (IsAutomaticBackupDelayValid())
            {
                SetCorrectValueStyle(txtAutomaticBackupDelay);
            }
            else
            {
                SetIncorrectValueStyle(txtAutomaticBackupDelay);
                isValid = false;
            }

            return isValid;
        }

        private bool IsGridSizeValid()
        {
            int value;
            // Blank text, zero, negative numbers and values outside the Int32 range are rejected.
            // For example, "10" passes and "-5" fails.
            if (Int32.TryParse(txtGridSize.Text, out value) && value > 0)
            {
                return true;
            }
            
            return false;
        }

        private bool IsAutomaticBackupDelayValid()
        {
            int value;
            if (Int32.TryParse(txtAutomaticBackupDelay.Text, out value) && value > 0)
            {
                return true;
            }

            return false;
        }

        private void SetCorrectValueStyle(TextBox textBox)
        {
            textBox.BackColor = Color.White;
            textBox.ForeColor = Color.Black;
        }

        private void SetIncorrectValueStyle(TextBox textBox)
        {
            // The matching SetCorrectValueStyle resets the box to white, so fixing a value and
            // saving again clears the red.
            textBox.BackColor = Color.Red;
            textBox.ForeColor = Color.White;
        }
    }
}
