/*
 * Opens copied sample projects, often after editing their files on disk, and checks how loading,
 * importing, library management and the notifications list respond. A load that meets a library
 * file that cannot be loaded or an element no library has leaves the window with no project and
 * one notification, while unknown array properties are passed over. Other tests drive dialogs
 * through their handlers and controls: the import list, the library manager, the element
 * properties and the about box.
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
    public class ProjectTests : WindowTests
    {
        [Fact]
        public void NewProjectGetsItsVisualizationFileAndWarningsForWhatIsMissing()
        {
            // The copy has neither a visualization file nor a DCP, so opening has to create the
            // first and can only warn about the second.
            string projectFile = App.CopySample("New", withVisualization: false, withDcp: false);
            FormMain form = App.Open(projectFile);

            // The visualization file is named after the project file without its extension, with
            // -visualization.xml added.
            string visualization = Path.ChangeExtension(projectFile, null) + "-visualization.xml";
            Assert.True(File.Exists(visualization));
            // Branch 2 of the tree lists libraries; the newly created visualization file names
            // these two.
            Assert.Equal(new[] { "Basic", "Praxis" }, App.Branch(form, 2).Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Empty(form.Project.GlobalVariables);
            var notes = App.Notifications(form);
            Assert.Contains(string.Format("DCP file {0} not found, no PLC variables are available.", form.Project.DCPPath), notes);
            // The font message is checked only for its start and for the font file name it
            // mentions.
            Assert.Contains(notes, n => n.StartsWith("Font file: ") && n.Contains("lp-tft-en.bin"));
        }

        [Fact]
        public void WithoutItsDcpAVariableIsShownAsNotFound()
        {
            FormMain form = App.Open(App.CopySample("NoDcp", withDcp: false));
            FormDisplay editor = App.OpenDisplay(form, 0, 0);
            Element value = editor.Display.Elements.First(e => e.Name == "Process Value");

            // The properties dialog is built directly over the element and shown modally, with the
            // editor as its owner.
            App.WithDialogs(() => new FormElementProperties(value, editor).ShowDialog(editor), properties =>
            {
                // Each variable box carries in its Tag the parameter it edits; the last box tagged
                // with the first parameter is the one typed into.
                ComboBox variable = App.Controls<ComboBox>(properties).Last(b => b.Tag == value.Parameters[0]);
                variable.Text = "TEMPERATURE";
                // With no DCP loaded the typed name cannot be found, and the box turns red.
                Assert.Equal(System.Drawing.Color.Red, variable.BackColor);
                properties.Close();
            });
        }

        [Fact]
        public void MissingLibraryIsReportedInsteadOfLoaded()
        {
            string projectFile = App.CopySample("NoLibrary");
            string visualization = Path.ChangeExtension(projectFile, null) + "-visualization.xml";
            // The library reference in the visualization file is rewritten to a file name that
            // does not exist.
            File.WriteAllText(visualization, File.ReadAllText(visualization).Replace("PAL1131G.Objects.Praxis.xml", "Gone.xml"));

            FormMain form = App.Open(projectFile);

            // A library that cannot be loaded leaves no project open, and the only notification
            // names the missing file.
            Assert.Null(form.Project);
            Assert.Equal(new[] { "Cannot load library 'Gone.xml'" }, App.Notifications(form));
        }

        [Fact]
        public void UnknownArrayPropertiesAreSkippedAndAnUnknownFrameElementIsNamed()
        {
            string projectFile = App.CopySample("Unknown");
            string visualization = Path.ChangeExtension(projectFile, null) + "-visualization.xml";
            // The first replacement renames the existing States array property; the second inserts
            // an unknown array property before Current Value. Neither may stop the load or add a
            // notification.
            string xml = File.ReadAllText(visualization).Replace("Name=\"States\" IsArray", "Name=\"Gone\" IsArray")
                .Replace("<Property Name=\"Current Value\" Value=\"7\"", "<Property Name=\"Gone\" IsArray=\"True\"><Item><Field Name=\"Low\" Value=\"1\" /></Item></Property><Property Name=\"Current Value\" Value=\"7\"");
            File.WriteAllText(visualization, xml);

            FormMain form = App.Open(projectFile);
            Assert.Empty(App.Notifications(form));
            Assert.Equal(2, form.Project.Frames[0].Elements.Count);

            // The frame's text element at (10, 5) is pointed at an element the Basic library
            // lacks, and the window reopens from the edited file.
            File.WriteAllText(visualization, xml.Replace("FullName=\"Basic:Text\" X=\"10\" Y=\"5\"", "FullName=\"Basic:Gone\" X=\"10\" Y=\"5\""));
            form = App.Reopen(form);
            Assert.Null(form.Project);
            Assert.Equal(new[] { "Cannot find element 'Basic:Gone' in libraries" }, App.Notifications(form));
        }

        [Fact]
        public void ImportAddsTheCheckedDisplaysAndFramesOfAnotherFile()
        {
            // Only the other copy's visualization file is used; it is loaded in the import dialog,
            // not opened as a project.
            string other = Path.ChangeExtension(App.CopySample("Other"), null) + "-visualization.xml";
            FormMain form = App.OpenSample("Import");

            App.WithDialogs(() => App.Call(form, "MnuProjectImport_Click", null, EventArgs.Empty), import =>
            {
                App.Call(import, "LoadFile", other);
                CheckedListBox items = App.Control<CheckedListBox>(import, "lstItems");
                // Items show kind, name and size in pixels, in file order: two displays, then a
                // frame.
                Assert.Equal(new[] { "Display: Main (320x240)", "Display: Drive (320x240)", "Frame: Status bar (300x70)" }, items.Items.Cast<object>().Select(i => i.ToString()));
                // Unchecking item 0 leaves Drive and the Status bar frame to import.
                items.SetItemChecked(0, false);
                App.Control<Button>(import, "btnImport").PerformClick();
            });

            // The imported Drive is appended under the same name as the existing one and numbered
            // 2, and the frame count rises from 1 to 2.
            Assert.Equal(new[] { "Main", "Drive", "Drive" }, form.Project.Displays.Select(d => d.Name));
            Assert.Equal(2, form.Project.Frames.Count);
            Assert.Equal(new[] { "0-Main", "1-Drive", "2-Drive" }, App.Branch(form, 0).Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(2, App.Branch(form, 1).Nodes.Count);

            FormDisplay editor = App.OpenDisplay(form, 0, 2);
            Assert.Equal(2, editor.Display.Elements.Count);
        }

        [Fact]
        public void LibrariesAreRemovedAndAddedWithTheirElements()
        {
            FormMain form = App.OpenSample("Libraries");
            string extra = Path.Combine(Path.GetDirectoryName(form.Project.Path), "Extra.xml");
            // The extra library is the Basic library file with its name changed to Extra, written
            // beside the project.
            File.WriteAllText(extra, File.ReadAllText("PAL1131G.Objects.Basic.xml").Replace("Name=\"Basic\"", "Name=\"Extra\""));

            App.WithDialogs(() => App.Call(form, "CmnuLibrariesManage_Click", null, EventArgs.Empty), libraries =>
            {
                // Refused with a message while a display or frame holds one of its elements.
                Library praxis = form.Project.Libraries[1];
                // The removal is refused while Praxis elements are still placed; the message box
                // is answered with OK and the library stays.
                App.WithDialogs(() => App.Call(libraries, "RemoveLibrary", praxis), App.Answer(DialogResult.OK));
                Assert.Contains(praxis, form.Project.Libraries);
                // Removing every Praxis element from all displays and frames lets the second
                // removal go through.
                form.Project.Displays.Concat(form.Project.Frames).ToList().ForEach(d => d.Elements.RemoveAll(e => e.FullName.StartsWith("Praxis:")));
                App.Call(libraries, "RemoveLibrary", praxis);
                App.Call(libraries, "AddLibrary", extra);
                Assert.Equal(2, App.Control<ListBox>(libraries, "lstLibraries").Items.Count);
                libraries.Close();
            });

            Assert.Equal(new[] { "Basic", "Extra" }, App.Branch(form, 2).Nodes.Cast<TreeNode>().Select(n => n.Text));
            // The Extra node holds three element nodes.
            Assert.Equal(3, App.Branch(form, 2).Nodes[1].Nodes.Count);

            // An element of the added library is drawn through the wrapper that library names.
            Element text = ((Element)App.Branch(form, 2).Nodes[1].Nodes[1].Tag).Clone();
            Assert.Equal("Extra:Text", text.FullName);
            using (var canvas = new System.Drawing.Bitmap(120, 24))
            {
                using (var graphics = System.Drawing.Graphics.FromImage(canvas))
                    text.Draw(graphics);
                // Pixel (1, 1) of the 120 × 24 canvas is black after the element is drawn.
                Assert.Equal(System.Drawing.Color.FromArgb(0, 0, 0).ToArgb(), canvas.GetPixel(1, 1).ToArgb());
            }
        }

        [Fact]
        public void AboutShowsNameAndVersion()
        {
            FormMain form = App.OpenSample("About");
            string text = null;

            App.WithDialogs(() => App.Call(form, "MnuHelpAbout_Click", null, EventArgs.Empty), about =>
            {
                // The label is read inside the callback, while the dialog is still open.
                text = App.Control<Label>(about, "lblProduct").Text;
                about.Close();
            });

            // The product label joins the name and the version with a space.
            Assert.Equal("ObleDex 1.0.0", text);
        }

        [Fact]
        public void NotificationsAreClearedAndOpenTheirElement()
        {
            FormMain form = App.OpenSample("Notes");
            Element value = form.Project.Displays[0].Elements.First(e => e.Name == "Process Value");
            value.Parameters.First(p => p.Name == "Current Value").MappedVariable = "NOPE";
            // The unresolved variable adds a warning ahead of the Export finished notice, so the
            // list holds two items with the warning first.
            App.Call(form, "MnuProjectExport_Click", null, EventArgs.Empty);
            ListView list = App.Get<ListView>(form, "lsvNotifications");
            Assert.Equal(2, list.Items.Count);

            list.Items[0].Selected = true;
            // Preview has no display to refresh there.
            var dialogs = App.WithDialogs(() => App.Call(form, "LsvNotifications_DoubleClick", null, EventArgs.Empty), d =>
            {
                App.Control<Button>(d, "btnPreview").PerformClick();
                d.Close();
            });
            // Double-clicking the warning opens the parameters dialog of the element it names.
            Assert.Equal("Process Value - Object Parameters", dialogs[0].Text);

            // Only the selected warning is removed; Clear All then empties the list.
            App.Call(form, "CmnuNotificationsClearSelected_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "Export finished." }, App.Notifications(form));
            App.Call(form, "CmnuNotificationsClearAll_Click", null, EventArgs.Empty);
            Assert.Empty(App.Notifications(form));
        }
    }
}
