/*
 * Tests the alternative-language feature of the editor. Each test sets Program's static language
 * lists directly, through SetLists or a workbook it writes first. It then drives FormMain and the
 * dialogs through the App helpers, as a user would, and asserts on those lists, on the parameters'
 * mapped values, on canvas pixels and on the exported bytes. The lists are shared static state, so
 * each test resets what it relies on, and WindowTests closes every window after each test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObleDex.Classes;
using ObleDex.Forms;
using ObleDex.Instructions;
using Xunit;

namespace ObleDex.Tests
{
    public class AltLanguageTests : WindowTests
    {
        /// <summary>
        /// Replaces the contents of all six of Program's language lists, so a test does not depend
        /// on what an earlier test left in them.
        /// </summary>
        private static void SetLists(string[] texts, string[] altTexts, int[] offsets, string[] images, string[] altImages, byte[] fonts)
        {
            Program._lLang.Clear(); Program._lLang.AddRange(texts);
            Program._lAltLang.Clear(); Program._lAltLang.AddRange(altTexts);
            Program._lFontOffset.Clear(); Program._lFontOffset.AddRange(offsets);
            Program._lBmp.Clear(); Program._lBmp.AddRange(images);
            Program._lAltBmp.Clear(); Program._lAltBmp.AddRange(altImages);
            Program._lFont.Clear(); Program._lFont.AddRange(fonts);
        }

        [Fact]
        public void WorkbookGivesBackWhatWasWrittenAndMissingOneMapsFontsToThemselves()
        {
            FormMain form = App.OpenSample("Workbook");
            string path = Path.Combine(Path.GetDirectoryName(form.Project.Path), "Workbook.xls");
            // The second text has an empty alternative and a font offset of -1, so the round trip
            // must also keep empty strings and negative offsets.
            SetLists(new[] { "Start", "Stop" }, new[] { "Los", "" }, new[] { 0, -1 }, new[] { "logo.bmp" }, new[] { "alt/logo.bmp" }, new byte[] { 0, 2, 2, 3, 4 });
            Program.bAltLangUpdate = true;

            // Export clears the update flag that marks unsaved alternative-language changes, as
            // the next assert checks.
            Tools.ExportLanguageFile(path, null);
            Assert.False(Program.bAltLangUpdate);
            // Empties every list before importing, so the asserts below can only pass if the
            // values came back from the workbook.
            SetLists(new string[0], new string[0], new int[0], new string[0], new string[0], new byte[0]);
            Tools.ImportLanguageFile(path, form);

            Assert.Equal(new[] { "Start", "Stop" }, Program._lLang);
            Assert.Equal(new[] { "Los", "" }, Program._lAltLang);
            Assert.Equal(new[] { 0, -1 }, Program._lFontOffset);
            Assert.Equal(new[] { "logo.bmp" }, Program._lBmp);
            Assert.Equal(new[] { "alt/logo.bmp" }, Program._lAltBmp);
            Assert.Equal(new byte[] { 0, 2, 2, 3, 4 }, Program._lFont);

            // Importing a workbook that does not exist empties the text and image lists. It resets
            // the font list to map each index to itself, 0 to 4 here, and reports the missing file
            // name in the notifications list.
            Tools.ImportLanguageFile(path + ".missing", form);
            Assert.Empty(Program._lLang);
            Assert.Empty(Program._lBmp);
            Assert.Equal(new byte[] { 0, 1, 2, 3, 4 }, Program._lFont);
            Assert.Contains(App.Notifications(form), n => n.Contains("Workbook.xls.missing"));
        }

        [Fact]
        public void AlternativeTextsAreShownEditedSavedAndExported()
        {
            string projectFile = App.CopySample("Alt");
            string workbook = Path.Combine(Path.GetDirectoryName(projectFile), "Demo-language.xls");
            SetLists(new[] { "Line overview" }, new[] { "Prehled" }, new[] { 0 }, new string[0], new string[0], new byte[] { 0, 1, 2, 3, 4 });
            // The workbook is written before the project is opened, so turning the feature on must
            // read "Prehled" from it.
            Tools.ExportLanguageFile(workbook, null);

            FormMain form = App.Open(projectFile);
            // Sets the check mark and then calls the click handler directly, the same pattern used
            // for every menu in these tests.
            App.Get<ToolStripMenuItem>(form, "mnuViewEnableAltLanguage").Checked = true;
            App.Call(form, "mnuViewEnableAltLanguage_Click", null, EventArgs.Empty);
            Assert.Equal("Prehled", Program._lAltLang[Program._lLang.IndexOf("Line overview")]);

            FormDisplay editor = App.OpenDisplay(form, 0, 0);
            // Row 20 of the canvas is taken before the switch. A changed row afterwards shows that
            // the editor redrew the element in the alternative language.
            Color[] before = Row(App.Canvas(editor), 20);
            App.Get<ToolStripMenuItem>(form, "mnuViewAltLanguage").Checked = true;
            App.Call(form, "mnuViewAltLanguage_Click", null, EventArgs.Empty);
            Assert.NotEqual(before, Row(App.Canvas(editor), 20));

            // Edited in the properties dialog while the alternative language is shown.
            Element title = editor.Display.Elements[0];
            App.WithDialogs(() => new FormElementProperties(title, editor).ShowDialog(editor), properties =>
            {
                TextBox text = App.Controls<TextBox>(properties).First(t => t.Tag == title.Parameters[0]);
                Assert.Equal("Prehled", text.Text);
                text.Text = "Prehled linky";
                properties.Close();
            });
            // The edit made while the alternative language is shown changes only the alternative
            // text. The parameter keeps its primary text.
            Assert.Equal("Line overview", title.Parameters[0].MappedValue);

            // Saving writes the edit to the workbook. Clearing the alternative list and importing
            // again proves that it came from the file.
            App.Call(form, "MnuProjectSave_Click", null, EventArgs.Empty);
            Program._lAltLang.Clear();
            Tools.ImportLanguageFile(workbook, form);
            Assert.Equal("Prehled linky", Program._lAltLang[Program._lLang.IndexOf("Line overview")]);

            App.Call(form, "MnuProjectExport_Click", null, EventArgs.Empty);
            byte[] cpv = File.ReadAllBytes(Path.ChangeExtension(projectFile, "cpv"));
            // The export must hold a nonzero Int32 at byte 28 and both texts as UTF-16.
            Assert.NotEqual(0, BitConverter.ToInt32(cpv, 28));
            Assert.True(App.Contains(cpv, System.Text.Encoding.Unicode.GetBytes("Line overview")));
            Assert.True(App.Contains(cpv, System.Text.Encoding.Unicode.GetBytes("Prehled linky")));
        }

        [Fact]
        public void NewProjectSwitchesOnlyOnceEnabledAndSaveWritesItsWorkbook()
        {
            // The copy leaves out the visualization and .dcp files, and the switch menu stays
            // disabled until the feature is enabled.
            FormMain form = App.Open(App.CopySample("AltNew", withVisualization: false, withDcp: false));
            ToolStripMenuItem view = App.Get<ToolStripMenuItem>(form, "mnuViewAltLanguage");
            Assert.False(view.Enabled);

            // The default workbook lies in a folder that does not exist yet.
            string workbook = form.Project.AltLanguageFullPath;
            // Deleting the folder checks that saving creates the missing folder along with the
            // workbook.
            if (Directory.Exists(Path.GetDirectoryName(workbook)))
                Directory.Delete(Path.GetDirectoryName(workbook), true);
            App.Get<ToolStripMenuItem>(form, "mnuViewEnableAltLanguage").Checked = true;
            App.Call(form, "mnuViewEnableAltLanguage_Click", null, EventArgs.Empty);
            Assert.True(view.Enabled);

            // Closing writes the workbook only when the user chooses to save.
            App.WithDialogs(() => form.Close(), App.Answer(DialogResult.Cancel));
            Assert.False(File.Exists(workbook));

            App.Call(form, "MnuProjectSave_Click", null, EventArgs.Empty);
            Assert.True(File.Exists(workbook));
        }

        [Fact]
        public void AlternativeFontOffsetBelongsOnlyToTheElementsText()
        {
            FormMain form = App.OpenSample("AltFont");
            App.Get<ToolStripMenuItem>(form, "mnuViewEnableAltLanguage").Checked = true;
            App.Call(form, "mnuViewEnableAltLanguage_Click", null, EventArgs.Empty);
            App.Get<ToolStripMenuItem>(form, "mnuViewAltLanguage").Checked = true;
            App.Call(form, "mnuViewAltLanguage_Click", null, EventArgs.Empty);

            // A Process Value with a number and no text opens, and a number is stored as typed.
            FormDisplay frame = App.OpenDisplay(form, 1, 0);
            Element value = frame.Display.Elements.First(e => e.Name == "Process Value");
            ElementParameter decimals = value.Parameters.First(p => p.Name == "Decimals");
            // "3" is typed into the Decimals box; the assert after the dialog expects it stored
            // unchanged as "3".
            App.WithDialogs(() => new FormElementProperties(value, frame).ShowDialog(frame), properties =>
            {
                App.Controls<TextBox>(properties).First(t => t.Tag == decimals).Text = "3";
                properties.Close();
            });
            Assert.Equal("3", decimals.MappedValue);

            // A Multiple Status has no text: its own font is set, no text's offset.
            FormDisplay editor = App.OpenDisplay(form, 0, 0);
            Element status = editor.Display.Elements.First(e => e.Name == "Multiple Status");
            // A copy of the offsets, taken before the dialog, for comparison afterwards.
            List<int> offsets = Program._lFontOffset.ToList();
            App.WithDialogs(() => new FormElementProperties(status, editor).ShowDialog(editor), properties =>
            {
                // The Font button opens a nested font dialog. The fifth entry is picked and
                // confirmed, and the test expects it to be "Serif-20".
                App.WithDialogs(() => App.Controls<Button>(properties).First(b => b.Tag == status.Parameters.First(p => p.Name == "Font")).PerformClick(), font =>
                {
                    App.Control<ListBox>(font, "lstFonts").SelectedIndex = 4;
                    App.Call(font, "BtnOk_Click", null, EventArgs.Empty);
                });
                properties.Close();
            });
            Assert.Equal("Serif-20", status.Parameters.First(p => p.Name == "Font").MappedValue);
            Assert.Equal(offsets, Program._lFontOffset);
        }

        /// <summary>
        /// Reads one pixel row left to right. Assert.Equal and NotEqual compare the arrays element
        /// by element.
        /// </summary>
        private static Color[] Row(Bitmap canvas, int y)
        {
            return Enumerable.Range(0, canvas.Width).Select(x => canvas.GetPixel(x, y)).ToArray();
        }
    }
}
