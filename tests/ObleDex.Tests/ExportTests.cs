/*
 * Runs the project export through the main window's handler on sample projects and inspects the
 * written binary file and the notifications list. A helper derives the output path from the
 * project file path, so the checks read the file the export writes, and it returns null when no
 * file exists. Apart from the header and the text count, byte patterns are looked for anywhere in
 * the file rather than at fixed offsets.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObleDex.Classes;
using ObleDex.Forms;
using Xunit;

namespace ObleDex.Tests
{
    public class ExportTests : WindowTests
    {
        private static byte[] Export(FormMain form)
        {
            // The output has the project file's folder and name, with the extension replaced by
            // cpv.
            string cpv = Path.ChangeExtension(Program.__projectFilePath, "cpv");
            App.Call(form, "MnuProjectExport_Click", null, EventArgs.Empty);
            // Null means no file exists; the settings test deletes the earlier output first so
            // that null reflects only the latest export.
            return File.Exists(cpv) ? File.ReadAllBytes(cpv) : null;
        }

        private static ElementParameter Parameter(Display display, string element, string parameter)
        {
            // First throws when no element or parameter has the given name, so a changed sample
            // fails here rather than at an assertion.
            return display.Elements.First(e => e.Name == element).Parameters.First(p => p.Name == parameter);
        }

        [Fact]
        public void ExportWritesHeaderAndTheVariableAddressesOfTheDcp()
        {
            FormMain form = App.OpenSample("Export");
            Display main = form.Project.Displays[0];
            // A state colour read from MODE (BYTE), and a range exported under a comma-decimal culture.
            Parameter(main, "Button", "States").MappedComplexType[0].First(f => f.Key.Name == "Color").Value.Variable = "MODE";
            Parameter(main, "Process Value", "Range").MappedValue = "0.5;99.5";
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // Under de-DE the decimal separator is a comma, so 0.5f and 99.5f appear only if the
            // range text is read without regard to the current culture; the finally block restores
            // the thread's culture for later tests.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            byte[] cpv;
            try
            {
                cpv = Export(form);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Equal(new byte[] { 32, 0, 2, 2, 0x00, 0x00, 0x00, 1 }, cpv.Take(8));
            // The text count: one slot for each distinct text.
            Assert.Equal(11u, BitConverter.ToUInt32(cpv, 20));
            Assert.Equal(new[] { "Export finished." }, App.Notifications(form));
            Assert.True(App.Contains(cpv, 0x00, 0x11, 0x00));
            // The range is looked for as 8, 0, 0, 0 followed by 0.5f and 99.5f in BitConverter's
            // byte layout.
            Assert.True(App.Contains(cpv, new byte[] { 8, 0, 0, 0 }.Concat(BitConverter.GetBytes(0.5f)).Concat(BitConverter.GetBytes(99.5f)).ToArray()));
            // TEMPERATURE at 0005, MATRIX[2,3] at 0050 + (1*4+2)*2, MOTOR.CURRENT at 0070 + 3.
            Assert.True(App.Contains(cpv, 0x00, 0x05, 0x00));
            // (1 × 4 + 2) × 2 = 12, and 0x50 + 12 = 0x5C; likewise 0x70 + 3 = 0x73.
            Assert.True(App.Contains(cpv, 0x00, 0x5C, 0x00));
            Assert.True(App.Contains(cpv, 0x00, 0x73, 0x00));
            // Texts are stored once each, as UTF-16.
            Assert.True(App.Contains(cpv, System.Text.Encoding.Unicode.GetBytes("Line overview\0")));
        }

        [Fact]
        public void ExportWarnsAboutUnresolvedVariablesDuplicateButtonsAndMissingImages()
        {
            FormMain form = App.OpenSample("Warnings");
            Display main = form.Project.Displays[0];
            // Three faults are set up: a variable that cannot be resolved, an image file that does
            // not exist and a Button ID used twice through a clone of the button.
            Parameter(main, "Process Value", "Current Value").MappedVariable = "NOPE";
            Parameter(main, "Image", "Image").MappedValue = "missing.bmp";
            Parameter(main, "Button", "Button ID").MappedValue = "3";
            Element second = main.Elements.First(e => e.Name == "Button").Clone();
            main.Elements.Add(second);

            Export(form);

            var notes = App.Notifications(form);
            Assert.Contains("Display Main - Cannot determine address of: NOPE", notes);
            // The duplicate message names the display by its index 0, while the other two messages
            // name it Main.
            Assert.Contains("Display 0 - Duplicate use of Button ID HW(3)", notes);
            // Only the two ends of the image message are checked, because the part between them
            // holds the file's path.
            Assert.Contains(notes, n => n.StartsWith("Display Main - Image: ") && n.EndsWith("missing.bmp, not found."));
        }

        [Fact]
        public void ProjectSettingsChangeTheExport()
        {
            FormMain form = App.OpenSample("Options");

            App.WithDialogs(() => App.Call(form, "CmnuProjectSettings_Click", null, EventArgs.Empty), settings =>
            {
                // Both options are turned on before exporting, and the first eight bytes then
                // differ from those written with the first test's settings.
                App.Control<CheckBox>(settings, "cbEnableRangeClamping").Checked = true;
                App.Control<CheckBox>(settings, "cbEnableIntProcessValue").Checked = true;
                settings.Close();
            });
            byte[] cpv = Export(form);
            Assert.Equal(new byte[] { 36, 0, 3, 0x05, 0, 0, 0, 2 }, cpv.Take(8));

            App.WithDialogs(() => App.Call(form, "CmnuProjectSettings_Click", null, EventArgs.Empty), settings =>
            {
                App.Control<TextBox>(settings, "txtVariableDisplayNo").Text = "SCREEN";
                settings.Close();
            });
            // Deleting the earlier output first makes the null result prove that this export wrote
            // nothing.
            File.Delete(Path.ChangeExtension(Program.__projectFilePath, "cpv"));
            Assert.Null(Export(form));
            Assert.Contains("The display number variable 'SCREEN' is not in the DCP file, nothing is exported.", App.Notifications(form));
        }

        [Fact]
        public void BoolCurrentStateIsAcceptedOnlyWithItsOption()
        {
            FormMain form = App.OpenSample("BoolState");
            ElementParameter state = Parameter(form.Project.Displays[0], "Button", "Current State");
            state.MappedVariable = "START";

            Export(form);
            // Without the option, START is refused where an int parameter is required.
            Assert.Contains("Display Main - Parameter START doesn't match required type int.", App.Notifications(form));

            // The list is emptied so that the second check sees only the second export's
            // notifications.
            App.Get<ListView>(form, "lsvNotifications").Items.Clear();
            form.Project.EnableBoolMultipleState = true;
            Export(form);
            Assert.Equal(new[] { "Export finished." }, App.Notifications(form));
        }
    }
}
