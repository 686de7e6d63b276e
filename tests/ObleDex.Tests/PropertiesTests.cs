/*
 * UI tests that drive the element properties dialog the way a user would. Each test opens a sample
 * project and a display editor, then shows FormElementProperties for one element inside
 * App.WithDialogs. The callback acts on the dialog and on each nested editor dialog that a button
 * click raises. The helpers find controls by their Tag, which must be the same ElementParameter
 * instance the element holds. Results are checked on the parameters' mapped values, on the drawn
 * canvas, and after a save and reopen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObleDex.Classes;
using ObleDex.Controls;
using ObleDex.Forms;
using Xunit;

namespace ObleDex.Tests
{
    public class PropertiesTests : WindowTests
    {
        /// <summary>
        /// First throws when no parameter has that name, so a renamed parameter fails the test at
        /// once instead of passing null on.
        /// </summary>
        private static ElementParameter Parameter(Element element, string name)
        {
            return element.Parameters.First(p => p.Name == name);
        }

        /// <summary>
        /// Tag is typed object, so == compares references: the dialog must tag each editor button
        /// with the very ElementParameter object from element.Parameters, not with a copy.
        /// </summary>
        private static Button EditorButton(Form dialog, ElementParameter parameter)
        {
            return App.Controls<Button>(dialog).First(b => b.Tag == parameter);
        }

        private static TextBox ValueBox(Form dialog, ElementParameter parameter)
        {
            return App.Controls<TextBox>(dialog).First(b => b.Tag == parameter);
        }

        /// <summary>
        /// Last rather than First: when several combo boxes carry the same parameter as Tag, the
        /// variable selector is taken to be the last one.
        /// </summary>
        private static ComboBox VariableBox(Form dialog, ElementParameter parameter)
        {
            return App.Controls<ComboBox>(dialog).Last(b => b.Tag == parameter);
        }

        [Fact]
        public void ValueEditorsWriteTheirValuesAndTheyAreSavedAndReadBack()
        {
            FormMain form = App.OpenSample("Editors");
            FormDisplay editor = App.OpenDisplay(form, 0, 0);
            Element value = editor.Display.Elements.First(e => e.Name == "Process Value");
            Size editorSize = editor.Size;
            // The dialog instance is built outside the callback so the same variable can be
            // reassigned for the second session below.
            var dialog = new FormElementProperties(value, editor);

            App.WithDialogs(() => dialog.ShowDialog(editor), properties =>
            {
                // Each editor button opens a modal dialog that the nested WithDialogs receives;
                // the min and max entered here come back joined as "-10;50.5".
                App.WithDialogs(() => EditorButton(properties, Parameter(value, "Range")).PerformClick(), range =>
                {
                    App.Control<TextBox>(range, "txtMin").Text = "-10";
                    App.Control<TextBox>(range, "txtMax").Text = "50.5";
                    // The OK handler is invoked by name through App.Call with a null sender, which
                    // is the path that writes the value back.
                    App.Call(range, "BtnOk_Click", null, EventArgs.Empty);
                });
                App.WithDialogs(() => EditorButton(properties, Parameter(value, "Unit")).PerformClick(), text =>
                {
                    App.Control<TextBox>(text, "txtValue").Text = "bar";
                    App.Call(text, "BtnOk_Click", null, EventArgs.Empty);
                });
                App.WithDialogs(() => EditorButton(properties, Parameter(value, "Font")).PerformClick(), font =>
                {
                    // The entry at index 4 is expected to be stored as "Serif-20" in the
                    // assertions below.
                    App.Control<ListBox>(font, "lstFonts").SelectedIndex = 4;
                    App.Call(font, "BtnOk_Click", null, EventArgs.Empty);
                });
                properties.Close();
            });

            // A second, fresh dialog shows the values saved by the first and is used for the
            // parameters on the second tab.
            dialog = new FormElementProperties(value, editor);
            App.WithDialogs(() => dialog.ShowDialog(editor), properties =>
            {
                App.Control<TabControl>(properties, "tabParameters").SelectedIndex = 1;
                App.WithDialogs(() => EditorButton(properties, Parameter(value, "Text Color")).PerformClick(), palette =>
                {
                    // Palette swatches are panels tagged with PaletteColor; clicking the one with
                    // Index 5 should store "5" as the Text Color.
                    Panel blue = App.Controls<Panel>(palette).First(p => ((PaletteColor)p.Tag).Index == 5);
                    App.Call(palette, "Panel_Click", blue, EventArgs.Empty);
                });
                App.WithDialogs(() => EditorButton(properties, Parameter(value, "Limits")).PerformClick(), limits =>
                {
                    // Limits is a complex type: each field gets a TextBox tagged with a
                    // ComplexTypeParameter, and the field is picked by Field.Name. The dialog is
                    // only closed, not confirmed, yet the assertions below expect the edits to be
                    // kept.
                    App.Controls<TextBox>(limits).First(t => ((ComplexTypeParameter)t.Tag).Field.Name == "High").Text = "20";
                    App.Controls<TextBox>(limits).First(t => ((ComplexTypeParameter)t.Tag).Field.Name == "Color").Text = "180";
                    limits.Close();
                });
                properties.Close();
            });

            // Switching tabs sizes the dialog, not the editor.
            Assert.Equal(editorSize, editor.Size);
            Assert.Equal("-10;50.5", Parameter(value, "Range").MappedValue);
            Assert.Equal("bar", Parameter(value, "Unit").MappedValue);
            Assert.Equal("Serif-20", Parameter(value, "Font").MappedValue);
            Assert.Equal("5", Parameter(value, "Text Color").MappedValue);
            // ElementAt(1) assumes High is the second field of the first row; after reloading, the
            // row is searched by value instead of position.
            Assert.Equal("20", Parameter(value, "Limits").MappedComplexType[0].Values.ElementAt(1).Value);

            // 42.5 is above the limit 20, so it is drawn in the limits' colour.
            Bitmap canvas = App.Canvas(editor);
            // Any pure red pixel in the band x 10..149, y 50..79 sets the flag; |= keeps it true
            // once one pixel has matched.
            bool limitColour = false;
            for (int x = 10; x < 150; x++)
                for (int y = 50; y < 80; y++)
                    limitColour |= canvas.GetPixel(x, y) == Color.FromArgb(255, 0, 0);
            Assert.True(limitColour);

            // Saving runs through the menu handler, and Reopen returns a new FormMain, so the
            // reloaded element comes from the new form's project and not from the old editor.
            App.Call(form, "MnuProjectSave_Click", null, EventArgs.Empty);
            form = App.Reopen(form);
            Element reloaded = form.Project.Displays[0].Elements.First(e => e.Name == "Process Value");
            Assert.Equal("-10;50.5", Parameter(reloaded, "Range").MappedValue);
            Assert.Equal("Serif-20", Parameter(reloaded, "Font").MappedValue);
            Assert.Equal("20", Parameter(reloaded, "Limits").MappedComplexType[0].Values.First(f => f.Value == "20").Value);

            // The reloaded row is edited with the field types of its complex type.
            editor = App.OpenDisplay(form, 0, 0);
            App.WithDialogs(() => new FormElementProperties(reloaded, editor).ShowDialog(editor), properties =>
            {
                App.Control<TabControl>(properties, "tabParameters").SelectedIndex = 1;
                App.WithDialogs(() => EditorButton(properties, Parameter(reloaded, "Limits")).PerformClick(), limits =>
                {
                    // If the reloaded row had lost its field types, these boxes would not all be
                    // enabled.
                    Assert.All(App.Controls<TextBox>(limits), t => Assert.True(t.Enabled));
                    limits.Close();
                });
                properties.Close();
            });
        }

        [Fact]
        public void InvalidValuesKeepTheDialogOpen()
        {
            // Two opposite cases are checked: a typed value that fails validation keeps the dialog
            // open and marks the box red, and a stored value that fails validation still lets the
            // dialog open.
            FormMain form = App.OpenSample("Invalid");
            FormDisplay editor = App.OpenDisplay(form, 0, 0);
            Element value = editor.Display.Elements.First(e => e.Name == "Process Value");
            bool stayedOpen = false;

            // The first Close with "abc" must be refused, so the dialog is still Visible and the
            // box red when stayedOpen is taken; the second Close, with a valid "0;10", ends the
            // dialog.
            App.WithDialogs(() => new FormElementProperties(value, editor).ShowDialog(editor), properties =>
            {
                TextBox range = ValueBox(properties, Parameter(value, "Range"));
                range.Text = "abc";
                properties.Close();
                stayedOpen = properties.Visible && range.BackColor == Color.Red;
                range.Text = "0;10";
                properties.Close();
            });

            Assert.True(stayedOpen);
            Assert.Equal("0;10", Parameter(value, "Range").MappedValue);

            // A group that a library puts after the States group is checked as its own tab.
            Element button = editor.Display.Elements.First(e => e.Name == "Button");
            // The groups are changed in memory before the dialog is built, because tabs come from
            // the parameter groups; Color ends up in a "Colors" tab of its own, which must be
            // validated like any other tab.
            Parameter(button, "Text Color").Group = "States";
            Parameter(button, "Color").Group = "Colors";
            App.WithDialogs(() => new FormElementProperties(button, editor).ShowDialog(editor), properties =>
            {
                TabControl tabs = App.Control<TabControl>(properties, "tabParameters");
                tabs.SelectedTab = tabs.TabPages["Colors"];
                TextBox color = ValueBox(properties, Parameter(button, "Color"));
                color.Text = "abc";
                properties.Close();
                stayedOpen = properties.Visible && color.BackColor == Color.Red;
                color.Text = "5";
                properties.Close();
            });
            Assert.True(stayedOpen);

            // A stored colour that is no palette index still opens.
            Parameter(value, "Text Color").MappedValue = "300";
            App.WithDialogs(() => new FormElementProperties(value, editor).ShowDialog(editor), properties =>
            {
                TextBox color = ValueBox(properties, Parameter(value, "Text Color"));
                Assert.Equal("300", color.Text);
                color.Text = "5";
                properties.Close();
            });
        }

        [Fact]
        public void VariablesAreOfferedByTypeAndCheckedAsTyped()
        {
            FormMain form = App.OpenSample("Variables");
            FormDisplay editor = App.OpenDisplay(form, 0, 0);
            Element value = editor.Display.Elements.First(e => e.Name == "Process Value");
            ElementParameter current = Parameter(value, "Current Value");

            App.WithDialogs(() => new FormElementProperties(value, editor).ShowDialog(editor), properties =>
            {
                ComboBox variable = VariableBox(properties, current);
                // The drop-down handler is called directly on the PropertiesTable to fill the
                // list; only TEMPERATURE is listed, yet a typed member path such as
                // MOTORS[2].CURRENT is still accepted.
                App.Call(App.Controls<PropertiesTable>(properties).First(), "CmbVariables_DropDown", variable, EventArgs.Empty);
                Assert.Equal(new[] { "TEMPERATURE" }, variable.Items.Cast<string>());

                variable.Text = "MOTORS[2].CURRENT";
                Assert.NotEqual(Color.Red, variable.BackColor);
                // SPEED is marked red in the same way as the unknown NOPE, while CURRENT is not;
                // the sample's declared types decide which one passes.
                variable.Text = "MOTORS[2].SPEED";
                Assert.Equal(Color.Red, variable.BackColor);
                variable.Text = "NOPE";
                Assert.Equal(Color.Red, variable.BackColor);
                variable.Text = "LINE.DRIVE.CURRENT";
                properties.Close();
            });

            // The last text typed is what the parameter keeps as MappedVariable once the dialog
            // closes.
            Assert.Equal("LINE.DRIVE.CURRENT", current.MappedVariable);
        }

        [Fact]
        public void StatesTabEditsTheStatesOfAButton()
        {
            FormMain form = App.OpenSample("States");
            FormDisplay editor = App.OpenDisplay(form, 0, 0);
            Element button = editor.Display.Elements.First(e => e.Name == "Button");
            ElementParameter states = Parameter(button, "States");

            App.WithDialogs(() => new FormElementProperties(button, editor).ShowDialog(editor), properties =>
            {
                TabControl tabs = App.Control<TabControl>(properties, "tabParameters");
                tabs.SelectedTab = tabs.TabPages["States"];
                // The States group gets a StatesTable as its page's first control instead of the
                // usual table.
                Assert.IsType<StatesTable>(tabs.SelectedTab.Controls[0]);

                App.WithDialogs(() => EditorButton(properties, states).PerformClick(), array =>
                {
                    ListBox items = App.Control<ListBox>(array, "lstItems");
                    // Trace from two rows [first, Running]: Add gives [first, Running, new]; the
                    // new row is edited to Blocked; MoveUp gives [first, Blocked, Running];
                    // deleting index 0 leaves [Blocked, Running].
                    App.Control<Button>(array, "btnAdd").PerformClick();
                    items.SelectedIndex = 2;
                    App.WithDialogs(() => App.Control<Button>(array, "btnEdit").PerformClick(), row =>
                    {
                        App.Controls<TextBox>(row).First(t => ((ComplexTypeParameter)t.Tag).Field.Name == "Text").Text = "Blocked";
                        row.Close();
                    });
                    // The selection is set again before MoveUp so the move acts on the edited row.
                    items.SelectedIndex = 2;
                    App.Control<Button>(array, "btnMoveUp").PerformClick();
                    items.SelectedIndex = 0;
                    App.Control<Button>(array, "btnDelete").PerformClick();
                    array.Close();
                });
                properties.Close();
            });

            // Each stored row maps field keys to values, so the Text field is found by Key.Name.
            Assert.Equal(new[] { "Blocked", "Running" }, states.MappedComplexType.Select(r => r.First(f => f.Key.Name == "Text").Value.Value));
        }
    }
}
