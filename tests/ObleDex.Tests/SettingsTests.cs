/*
 * Edits the editor settings through the settings dialog. A grid size of 0 is refused and 5 is
 * accepted, and the test then checks the effects in the running program and in the stored user
 * settings. The finally block restores the defaults so later runs start from them.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.Windows.Forms;
using ObleDex.Forms;
using Xunit;

namespace ObleDex.Tests
{
    public class SettingsTests : WindowTests
    {
        private static ApplicationSettingsBase Settings
        {
            // The settings class is reached by reflection, by its type name in the ObleDex
            // assembly and its static Default property.
            get { return (ApplicationSettingsBase)Type.GetType("ObleDex.Properties.Settings, ObleDex").GetProperty("Default").GetValue(null); }
        }

        [Fact]
        public void EditorSettingsAreValidatedUsedAndKept()
        {
            FormMain form = App.OpenSample("Settings");
            FormDisplay editor = App.OpenDisplay(form, 0, 1);
            try
            {
                bool refused = false;
                App.WithDialogs(() => App.Call(form, "MnuEditSettings_Click", null, EventArgs.Empty), settings =>
                {
                    App.Control<TextBox>(settings, "txtGridSize").Text = "0";
                    App.Control<TextBox>(settings, "txtAutomaticBackupDelay").Text = "12";
                    App.Control<RadioButton>(settings, "radDefaultBackgroundColorWhite").Checked = true;
                    App.Call(settings, "BtnSave_Click", null, EventArgs.Empty);
                    // With grid size 0 the save must leave the dialog visible and mark the box
                    // red; the second save with 5 goes through.
                    refused = settings.Visible && App.Control<TextBox>(settings, "txtGridSize").BackColor == Color.Red;
                    App.Control<TextBox>(settings, "txtGridSize").Text = "5";
                    App.Call(settings, "BtnSave_Click", null, EventArgs.Empty);
                });

                Assert.True(refused);
                Assert.Equal(5, FormDisplay.GridSize);
                // The backup delay is entered in seconds and the timer takes milliseconds: 12
                // gives 12000.
                Assert.Equal(12000, App.Get<Timer>(form, "timBackup").Interval);
                // The grid dots stand out from the chosen background.
                Bitmap canvas = App.Canvas(editor);
                Assert.Equal(Color.FromArgb(255, 255, 255).ToArgb(), canvas.GetPixel(303, 233).ToArgb());
                // With grid size 5, (300, 230) lies on multiples of 5 and is expected to hold a
                // dot, while (303, 233) does not and shows the white background.
                Assert.NotEqual(Color.FromArgb(255, 255, 255).ToArgb(), canvas.GetPixel(300, 230).ToArgb());

                // Kept in the user's settings file for the next run.
                Settings.Reload();
                // Reload rereads the stored values, so these assertions check what was written and
                // not only what is in memory.
                Assert.Equal(5, Settings["GridSize"]);
                Assert.Equal(12, Settings["AutomaticBackupDelay"]);
                Assert.Equal("White", Settings["DefaultBackgroundColor"]);
            }
            finally
            {
                // Reset and then Save write the defaults back to the stored file, so the values
                // from this test do not leak into other tests or runs.
                Settings.Reset();
                Settings.Save();
            }
        }
    }
}
