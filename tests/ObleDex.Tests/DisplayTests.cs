/*
 * Exercises the main window's display commands by calling their click handlers directly on a
 * copied sample project, filling in or answering the dialogs they open, and then comparing the
 * project's display list with the first tree branch. Each node text is the display's list index, a
 * dash and its name, so every add, move and delete has to renumber the nodes to stay in step with
 * the list.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using ObleDex.Classes;
using ObleDex.Forms;
using Xunit;

namespace ObleDex.Tests
{
    public class DisplayTests : WindowTests
    {
        [Fact]
        public void AddedDisplayTakesNameAndSizeFromItsDialog()
        {
            FormMain form = App.OpenSample("Add");

            App.WithDialogs(() => App.Call(form, "CmnuDisplaysAdd_Click", null, EventArgs.Empty), dialog =>
            {
                App.Control<TextBox>(dialog, "txtName").Text = "Alarms";
                App.Control<TextBox>(dialog, "txtSizeWidth").Text = "480";
                dialog.Close();
            });

            // The new display is appended: its node sits at index 2 and reads "2-Alarms", so the
            // sample starts with two displays, and the height of 600 is what the untouched height
            // box held.
            Display added = form.Project.Displays.Last();
            Assert.Equal("Alarms", added.Name);
            Assert.Equal(new System.Drawing.Size(480, 600), added.Size);
            Assert.Equal("2-Alarms", App.Branch(form, 0).Nodes[2].Text);

            // A size box left without a number keeps that size.
            App.Get<TreeView>(form, "treProject").SelectedNode = App.Branch(form, 0).Nodes[2];
            App.WithDialogs(() => App.Call(form, "CmnuDisplayProperties_Click", null, EventArgs.Empty), dialog =>
            {
                App.Control<TextBox>(dialog, "txtSizeWidth").Text = "";
                App.Control<TextBox>(dialog, "txtSizeHeight").Text = "400";
                dialog.Close();
            });
            Assert.Equal(new System.Drawing.Size(480, 400), added.Size);
        }

        [Fact]
        public void DeleteAsksAndMovesRenumber()
        {
            FormMain form = App.OpenSample("Order");
            TreeView tree = App.Get<TreeView>(form, "treProject");

            // Moving node 1 up swaps Main and Drive in the list, and both node texts are rewritten
            // with their new indices, not just swapped.
            tree.SelectedNode = App.Branch(form, 0).Nodes[1];
            App.Call(form, "CmnuDisplayMoveUp_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "Drive", "Main" }, form.Project.Displays.Select(d => d.Name));
            Assert.Equal(new[] { "0-Drive", "1-Main" }, App.Branch(form, 0).Nodes.Cast<TreeNode>().Select(n => n.Text));

            tree.SelectedNode = App.Branch(form, 0).Nodes[0];
            // Answering No to the delete confirmation keeps both displays; only the Yes answer
            // below removes the selected one and renumbers Main from 1 to 0.
            App.WithDialogs(() => App.Call(form, "CmnuDisplayDelete_Click", null, EventArgs.Empty), App.Answer(DialogResult.No));
            Assert.Equal(2, form.Project.Displays.Count);

            tree.SelectedNode = App.Branch(form, 0).Nodes[0];
            App.WithDialogs(() => App.Call(form, "CmnuDisplayDelete_Click", null, EventArgs.Empty), App.Answer(DialogResult.Yes));
            Assert.Equal(new[] { "Main" }, form.Project.Displays.Select(d => d.Name));
            Assert.Equal(new[] { "0-Main" }, App.Branch(form, 0).Nodes.Cast<TreeNode>().Select(n => n.Text));
        }
    }
}
