/*
 * Start-up tests: the sample project must fill the project tree with its displays, frames and
 * library elements, and raise no notifications. A save of an untouched sample must reproduce the
 * file except for its project name. Without a project file, the open dialog is shown, and
 * cancelling it ends with a message box and no project.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObleDex.Forms;
using ObleDex.Resources;
using Xunit;

namespace ObleDex.Tests
{
    public class StartTests : WindowTests
    {
        [Fact]
        public void SampleProjectFillsTheTree()
        {
            FormMain form = App.OpenSample("Start");

            TreeNode project = App.Get<TreeView>(form, "treProject").Nodes[0];
            Assert.Equal(new[] { "Displays", "Frames", "Libraries" }, project.Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(new[] { "0-Main", "1-Drive" }, project.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Text));
            Assert.Equal(new[] { "1-Status bar (300x70)" }, project.Nodes[1].Nodes.Cast<TreeNode>().Select(n => n.Text));
            // Library elements are flattened across all libraries in tree order with SelectMany.
            Assert.Equal(new[] { "Frame", "Text", "Image", "Button", "Multiple Status", "Process Value" },
                project.Nodes[2].Nodes.Cast<TreeNode>().SelectMany(l => l.Nodes.Cast<TreeNode>()).Select(n => n.Text));
            Assert.Empty(App.Notifications(form));
            Assert.Contains(form.Project.GlobalVariables, v => v.Name == "PAL1131G_DISPLAY_NUMBER");
        }

        [Fact]
        public void SampleIsKeptAsTheProgramSavesIt()
        {
            // The close check compares the file with what a save would write.
            FormMain form = App.OpenSample("Untouched");
            // The shipped file names the project "Demo", while the opened copy carries its own
            // name, so that name is put in before comparing with the saved text.
            string shipped = File.ReadAllText(form.Project.Path).Replace("\"Demo\"", "\"" + form.Project.Name + "\"");
            App.Call(form, "MnuProjectSave_Click", null, EventArgs.Empty);
            Assert.Equal(shipped, File.ReadAllText(form.Project.Path));
        }

        [Fact]
        public void WithoutProjectFileTheDialogAsksAndCancelEndsWithAMessage()
        {
            // The static path is cleared so a FormMain built with null has no project to load.
            Program.__projectFilePath = null;
            FormMain form = new FormMain(null);
            // The dialogs are answered in the order they appear: Cancel for the open dialog, then
            // OK for the message box that follows.
            var dialogs = App.WithDialogs(() => form.Show(), App.Answer(DialogResult.Cancel), App.Answer(DialogResult.OK));

            Assert.Contains("Open", dialogs[0].Text);
            Assert.Contains("MessageBox", dialogs[1].GetType().Name);
            Assert.Null(form.Project);
        }
    }
}
