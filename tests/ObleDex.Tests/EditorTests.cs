/*
 * Drives a display editor with synthetic mouse and key events by calling its handlers directly,
 * and checks the rendered canvas, the element geometry and the selection. Drawing is checked by
 * sampling pixels of a bitmap the editor renders. Placing, moving, resizing and band selection are
 * checked through element locations, rectangles and the display's selected elements, and the
 * context menu through its items and the element order.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ObleDex.Classes;
using ObleDex.Forms;
using Xunit;

namespace ObleDex.Tests
{
    public class EditorTests : WindowTests
    {
        /// <summary>
        /// Pure green and pure blue are built from RGB values so that they compare equal to the
        /// colours GetPixel reads back.
        /// </summary>
        private static readonly Color Green = Color.FromArgb(0, 255, 0);
        private static readonly Color Blue = Color.FromArgb(0, 0, 255);

        [Fact]
        public void ElementsAndFrameContentsAreDrawnThroughTheirWrappers()
        {
            FormMain form = App.OpenSample("Draw");
            FormDisplay editor = App.OpenDisplay(form, 0, 0);
            // The editor's display is rendered into this bitmap, which the pixel checks below
            // read.
            Bitmap canvas = App.Canvas(editor);

            // Button in the colour of its current state 1, Multiple Status in that of state 0.
            Assert.Equal(Green, canvas.GetPixel(175, 57));
            Assert.Equal(Blue, canvas.GetPixel(95, 104));

            // The image element (64x48) shows logo.bmp (48x32) centred.
            using (var logo = new Bitmap(Path.Combine(Path.GetDirectoryName(form.Project.Path), "logo.bmp")))
            {
                // Centring leaves (64 − 48) / 2 = 8 pixels on each side horizontally and (48 − 32)
                // / 2 = 8 vertically, so logo pixel (3, 15) lands at canvas (21, 123) for an
                // element at (10, 100).
                Assert.Equal(logo.GetPixel(3, 15).ToArgb(), canvas.GetPixel(10 + 8 + 3, 100 + 8 + 15).ToArgb());
            }

            // The Frame element at (10,160) shows frame 1, whose text "Status: OK" sits at (10,5).
            bool textShown = false;
            // The frame text starts at (10 + 10, 160 + 5) = (20, 165); the scan covers x 21 to 149
            // and y 166 to 187 and passes if any pixel there is pure white.
            for (int x = 21; x < 150; x++)
                for (int y = 166; y < 188; y++)
                    textShown |= canvas.GetPixel(x, y) == Color.FromArgb(255, 255, 255);
            Assert.True(textShown);

            // GridSize is static on the editor class, so unchecking the menu item changes it
            // without going through this editor.
            App.Get<ToolStripMenuItem>(form, "mnuViewShowGrid").Checked = false;
            Assert.Equal(1, FormDisplay.GridSize);

            // Zooming in doubles the panel: 640 × 480 is twice 320 × 240.
            App.Call(form, "mnuViewZoomIn_Click", null, EventArgs.Empty);
            App.Canvas(editor);
            Assert.Equal(new Size(640, 480), App.Get<Control>(editor, "pnlDrawing").Size);
        }

        [Fact]
        public void ChosenElementIsPlacedThenMovedResizedAndDeletedByKeys()
        {
            FormMain form = App.OpenSample("Place");
            FormDisplay editor = App.OpenDisplay(form, 0, 1);
            Display display = editor.Display;

            form.ChosenElement = form.Project.Libraries[0].Elements.First(e => e.Name == "Text");
            // The point (103, 157) is placed at (100, 160): here each coordinate goes to the
            // nearest multiple of ten.
            App.Call(editor, "PnlDrawing_MouseMove", null, new MouseEventArgs(MouseButtons.None, 0, 103, 157, 0));
            App.Call(editor, "PnlDrawing_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 103, 157, 0));

            Element placed = display.Elements.Last();
            Assert.Equal(3, display.Elements.Count);
            Assert.Equal(new Point(100, 160), placed.Location);
            // Placing uses up the chosen element, so the next click selects the element instead of
            // placing another one.
            Assert.Null(form.ChosenElement);

            App.Call(editor, "PnlDrawing_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 105, 165, 0));
            Assert.Equal(new[] { placed }, display.GetSelectedElements());

            // Right and Down each move one pixel, to (101, 161); Ctrl+Left then narrows the width
            // by one, from 120 to 119, and leaves the height of 24.
            editor.FormDisplay_KeyDown(null, new KeyEventArgs(Keys.Right));
            editor.FormDisplay_KeyDown(null, new KeyEventArgs(Keys.Down));
            // Ctrl+arrows are input keys too, not focus moves.
            var resize = new PreviewKeyDownEventArgs(Keys.Control | Keys.Left);
            editor.FormDisplay_PreviewKeyDown(null, resize);
            Assert.True(resize.IsInputKey);
            editor.FormDisplay_KeyDown(null, new KeyEventArgs(Keys.Control | Keys.Left));
            Assert.Equal(new Rectangle(101, 161, 119, 24), placed.Rectangle);

            // After the properties dialog opened by a double-click, keys reach the editor again.
            App.WithDialogs(() => App.Call(editor, "PnlDrawing_MouseDoubleClick", null, new MouseEventArgs(MouseButtons.Left, 2, 105, 165, 0)), dialog => dialog.Close());
            Assert.True(form.ContainsFocus);

            // Moving is all or nothing: at the right edge nothing moves further right.
            placed.Location = new Point(320 - 119, 161);
            // At x = 201 the right edge already sits at 201 + 119 = 320, so one more step would
            // leave the display and the whole move is refused.
            editor.FormDisplay_KeyDown(null, new KeyEventArgs(Keys.Right));
            Assert.Equal(201, placed.Location.X);

            // Ctrl+A selects all three elements: the two from the sample and the placed one.
            editor.FormDisplay_KeyDown(null, new KeyEventArgs(Keys.Control | Keys.A));
            Assert.Equal(3, display.GetSelectedElements().Count);
            display.DeselectAllElements();
            placed.IsSelected = true;
            editor.FormDisplay_KeyDown(null, new KeyEventArgs(Keys.Delete));
            Assert.DoesNotContain(placed, display.Elements);
        }

        [Fact]
        public void CornerDraggedOutwardsResizesTheElementAndKeepsItSelected()
        {
            FormMain form = App.OpenSample("Resize");
            FormDisplay editor = App.OpenDisplay(form, 0, 1);
            // Element 1 of the sample is the 140 × 30 one at (10, 50); its last pixel is (149,
            // 79), where the press below starts.
            Element value = editor.Display.Elements[1];

            // The left click at (20, 60) falls inside the element and selects it, so the press
            // that follows starts on the corner of a selected element.
            App.Call(editor, "PnlDrawing_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 20, 60, 0));
            App.Call(editor, "PnlDrawing_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 149, 79, 0));
            System.Threading.Thread.Sleep(60);
            // The corner square of the 140x30 element at (10,50); the pointer then leaves the
            // element a pixel at a time before it runs ahead.
            foreach (int step in new[] { 0, 2, 3, 41 })
                App.Call(editor, "PnlDrawing_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, 149 + step, 79 + step, 0));
            // The new size runs from the element's origin to the final pointer position: 190 − 10
            // = 180 wide and 120 − 50 = 70 high.
            App.Call(editor, "PnlDrawing_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, 190, 120, 0));
            // A move with no button held after the release must leave the size unchanged and the
            // element still selected alone.
            App.Call(editor, "PnlDrawing_MouseMove", null, new MouseEventArgs(MouseButtons.None, 0, 190, 120, 0));

            Assert.Equal(new Size(180, 70), value.Size);
            Assert.Equal(new[] { value }, editor.Display.GetSelectedElements());
        }

        [Fact]
        public void RubberBandSelectsAndContextMenuReorders()
        {
            FormMain form = App.OpenSample("Band");
            FormDisplay editor = App.OpenDisplay(form, 0, 0);
            Display display = editor.Display;

            // The band is dragged from (0, 95) to (200, 140); the two elements it picks up are
            // checked below by name, in list order.
            App.Call(editor, "PnlDrawing_MouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 95, 0));
            System.Threading.Thread.Sleep(60);
            App.Call(editor, "PnlDrawing_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, 5, 95, 0));
            App.Call(editor, "PnlDrawing_MouseMove", null, new MouseEventArgs(MouseButtons.Left, 0, 200, 140, 0));
            App.Call(editor, "PnlDrawing_MouseUp", null, new MouseEventArgs(MouseButtons.Left, 1, 200, 140, 0));
            App.Call(editor, "PnlDrawing_MouseMove", null, new MouseEventArgs(MouseButtons.None, 0, 200, 140, 0));

            Assert.Equal(new[] { "Image", "Multiple Status" }, display.GetSelectedElements().Select(e => e.Name));

            // Properties is off on a right press inside the selection, on again for one element.
            ToolStripItem properties = App.Get<ContextMenuStrip>(editor, "cmnuElement").Items[0];
            // With two elements selected, a right press at a point inside the selection turns off
            // Properties, the menu's first item.
            App.Call(editor, "PnlDrawing_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 20, 110, 0));
            Assert.False(properties.Enabled);
            App.Call(editor, "PnlDrawing_MouseClick", null, new MouseEventArgs(MouseButtons.Left, 1, 20, 110, 0));
            App.Call(editor, "PnlDrawing_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 20, 110, 0));
            Assert.True(properties.Enabled);

            // A right press on an element selects it alone and gives the drawing panel its menu.
            Element title = display.Elements[0];
            App.Call(editor, "PnlDrawing_MouseDown", null, new MouseEventArgs(MouseButtons.Right, 1, 20, 15, 0));
            Assert.Equal(new[] { title }, display.GetSelectedElements());
            Assert.Same(App.Get<ContextMenuStrip>(editor, "cmnuElement"), App.Get<Control>(editor, "pnlDrawing").ContextMenuStrip);
            // Move to Top puts the element last in the list; Move Down then takes it one place
            // toward the front, to the second-to-last index.
            App.Get<ToolStripMenuItem>(editor, "cmnuElementMoveTop").PerformClick();
            Assert.Same(title, display.Elements.Last());
            App.Call(editor, "CmnuElementMoveDown_Click", null, EventArgs.Empty);
            Assert.Same(title, display.Elements[display.Elements.Count - 2]);
        }
    }
}
