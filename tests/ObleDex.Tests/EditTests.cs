/*
 * Checks the editor's clipboard and undo history through the main window's Edit menu handlers,
 * which act on the active display editor. After an undo or redo the tests compare the project's
 * display list and the tree node tag with the editor's current display by identity, and they read
 * elements back through the editor rather than keeping old references. The last test checks that a
 * changed project prompts on closing, and that the backup timer and Save write the change.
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
    public class EditTests : WindowTests
    {
        [Fact]
        public void CutPastesAtTheLastClickAndUndoRedoFollow()
        {
            FormMain form = App.OpenSample("Edit");
            FormDisplay editor = App.OpenDisplay(form, 0, 1);
            // The Edit handlers called below are expected to reach this editor, which this check
            // confirms is the active one.
            Assert.Same(editor, form.GetActiveDisplayForm());

            Element title = editor.Display.Elements[0];
            title.IsSelected = true;
            App.Call(form, "MnuEditCut_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "Process Value" }, editor.Display.Elements.Select(e => e.Name));

            // Clicked at display point (102,151) while zoomed in twice as large.
            editor.Zoom = 2;
            // Mouse coordinates are panel pixels, so at zoom 2 they are halved: 204 / 2 = 102 and
            // 302 / 2 = 151.
            App.Call(editor, "PnlDrawing_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 204, 302, 0));
            App.Call(form, "MnuEditPaste_Click", null, EventArgs.Empty);
            App.Call(form, "MnuEditPaste_Click", null, EventArgs.Empty);

            Assert.Equal(3, editor.Display.Elements.Count);
            // The first paste puts back the very object that was cut, at index 1 after Process
            // Value; the second paste adds a new copy at the end.
            Assert.Same(title, editor.Display.Elements[1]);
            // Pasted at the click (100,150), then pulled back inside the 320 px wide display.
            Assert.Equal(new System.Drawing.Point(20, 150), title.Location);
            Assert.NotSame(title, editor.Display.Elements[2]);

            // Undoing the second paste brings the count from 3 back to 2, and the project list and
            // the tree node must both hold the same display object the editor now shows.
            App.Call(form, "MnuEditUndo_Click", null, EventArgs.Empty);
            Assert.Equal(2, editor.Display.Elements.Count);
            Assert.Same(editor.Display, form.Project.Displays[1]);
            Assert.Same(editor.Display, App.Branch(form, 0).Nodes[1].Tag);

            App.Call(form, "MnuEditRedo_Click", null, EventArgs.Empty);
            Assert.Equal(3, editor.Display.Elements.Count);
            Assert.Same(editor.Display, form.Project.Displays[1]);

            // After the redo the order is Process Value, Text, Text, so index 0 is Process Value
            // and its copy is appended as index 3.
            editor.Display.Elements[0].IsSelected = true;
            App.Call(form, "MnuEditCopy_Click", null, EventArgs.Empty);
            App.Call(form, "MnuEditPaste_Click", null, EventArgs.Empty);
            Assert.Equal(4, editor.Display.Elements.Count);
            Assert.Equal("Process Value", editor.Display.Elements[3].Name);
        }

        [Fact]
        public void RedoAndCutAreStepsOfTheUndoHistory()
        {
            FormMain form = App.OpenSample("History");
            FormDisplay editor = App.OpenDisplay(form, 0, 1);
            // The element is read again on each call, so it follows whatever display object the
            // editor holds after an undo or redo.
            Func<Element> title = () => editor.Display.Elements[0];

            // Three moves right, two undone and one redone, then a move down: undo goes back to
            // the redone state.
            title().IsSelected = true;
            // Each arrow press moves one pixel: x goes from 10 to 13, two undos bring it to 11 and
            // the redo to 12, and the down move is then undone back to (12, 10).
            for (int i = 0; i < 3; i++)
                editor.FormDisplay_KeyDown(null, new KeyEventArgs(Keys.Right));
            App.Call(form, "MnuEditUndo_Click", null, EventArgs.Empty);
            App.Call(form, "MnuEditUndo_Click", null, EventArgs.Empty);
            App.Call(form, "MnuEditRedo_Click", null, EventArgs.Empty);
            title().IsSelected = true;
            editor.FormDisplay_KeyDown(null, new KeyEventArgs(Keys.Down));
            App.Call(form, "MnuEditUndo_Click", null, EventArgs.Empty);
            Assert.Equal(new System.Drawing.Point(12, 10), title().Location);

            // A paste, then a cut: one undo brings the cut element back and keeps the paste.
            title().IsSelected = true;
            App.Call(form, "MnuEditCopy_Click", null, EventArgs.Empty);
            App.Call(form, "MnuEditPaste_Click", null, EventArgs.Empty);
            // The paste appends a copy of Text, giving Text, Process Value, Text; the cut then
            // takes index 1, so the undo has to put Process Value back in the middle.
            editor.Display.DeselectAllElements();
            editor.Display.Elements[1].IsSelected = true;
            App.Call(form, "MnuEditCut_Click", null, EventArgs.Empty);
            App.Call(form, "MnuEditUndo_Click", null, EventArgs.Empty);
            Assert.Equal(new[] { "Text", "Process Value", "Text" }, editor.Display.Elements.Select(e => e.Name));

            // A cleared history keeps nothing from before: a move, then an undo, leaves the move.
            editor.OperationHistory.ClearHistory();
            title().IsSelected = true;
            editor.FormDisplay_KeyDown(null, new KeyEventArgs(Keys.Right));
            App.Call(form, "MnuEditUndo_Click", null, EventArgs.Empty);
            Assert.Equal(new System.Drawing.Point(13, 10), title().Location);
        }

        [Fact]
        public void UndoAndRedoReplaceOnlyTheDisplayOfTheirEditor()
        {
            FormMain form = App.OpenSample("Alike");
            // Two displays added with the default name and size.
            for (int i = 0; i < 2; i++)
                App.WithDialogs(() => App.Call(form, "CmnuDisplaysAdd_Click", null, EventArgs.Empty), dialog => dialog.Close());
            // The two added displays look alike, so the checks below make sure undo and redo
            // replace only index 3, the edited one, and leave index 2 holding the first added
            // display.
            Display first = form.Project.Displays[2];
            FormDisplay editor = App.OpenDisplay(form, 0, 3);

            // With a library element chosen, a left click on the panel places it; that placement
            // is the step the undo removes and the redo puts back.
            form.ChosenElement = form.Project.Libraries[0].Elements.First(e => e.Name == "Text");
            App.Call(editor, "PnlDrawing_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 20, 20, 0));
            App.Call(form, "MnuEditUndo_Click", null, EventArgs.Empty);
            Assert.Empty(editor.Display.Elements);
            Assert.Equal(new[] { first, editor.Display }, form.Project.Displays.Skip(2));

            App.Call(form, "MnuEditRedo_Click", null, EventArgs.Empty);
            Assert.Single(editor.Display.Elements);
            Assert.Equal(new[] { first, editor.Display }, form.Project.Displays.Skip(2));
        }

        [Fact]
        public void SaveWritesTheProjectAndClosingAsksAboutChanges()
        {
            FormMain form = App.OpenSample("Save");
            string path = form.Project.Path;
            // The rename changes the project in memory only, so closing has to prompt about the
            // change.
            form.Project.Displays[1].Name = "Renamed";

            // Cancel on the close prompt keeps the window open and leaves the project file without
            // the new name.
            App.WithDialogs(() => form.Close(), App.Answer(DialogResult.Cancel));
            Assert.False(form.IsDisposed);
            Assert.DoesNotContain("Renamed", File.ReadAllText(path));

            // The backup tick writes the unsaved state to a file beside the project, with
            // ".backup" added to the path; the timer's interval is 30 000 ms, half a minute.
            App.Call(form, "TimBackup_Tick", null, EventArgs.Empty);
            Assert.Contains("Name=\"Renamed\"", File.ReadAllText(path + ".backup"));
            Assert.Equal(30000, App.Get<Timer>(form, "timBackup").Interval);

            App.Call(form, "MnuProjectSave_Click", null, EventArgs.Empty);
            Assert.Contains("Name=\"Renamed\"", File.ReadAllText(path));

            // Nothing changed since the save: closing asks nothing.
            App.WithDialogs(() => form.Close());
            Assert.True(form.IsDisposed);
        }
    }
}
