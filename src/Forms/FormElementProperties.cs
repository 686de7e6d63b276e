/*
 * Edits one element's parameters, position and size in a tabbed dialog that is opened from either
 * a display window or the main window. The constructor groups the element's visible parameters by
 * group name and builds one PropertiesTable or StatesTable tab per group. It then moves the
 * designer's position and size tab to the end. Switching tabs, previewing and closing each
 * validate the tab that is showing first, and a failed check cancels the switch or the close.
 * Closing clears the element's cache and stores the updatable flag. When a display window is
 * known, the dialog also redraws it and pulls the element back inside the display.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObleDex.Classes;
using ObleDex.Controls;
using ObleDex.Resources;

namespace ObleDex.Forms
{
    /// <summary>
    /// Shows one tab per visible parameter group, followed by the fixed position and size tab. Tab
    /// index i is served by _propertiesTables[i] (null for the States tab). Any index at or past
    /// that count is treated as the position and size tab.
    /// </summary>
    public class FormElementProperties : Form
    {
        private Element _element;
        /// <summary>
        /// The owning display window, or null when the dialog was opened from the main window;
        /// every display-dependent step checks it first.
        /// </summary>
        private FormDisplay _form;
        private Project _project;
        /// <summary>
        /// The tab that was selected before the current change. SelectedIndexChanged sets it, and
        /// Selecting reads it, because Selecting fires before the index moves.
        /// </summary>
        private int _currentTabIndex;
        /// <summary>
        /// Visible parameters keyed by group name. Each list holds at least one parameter, because
        /// a key is created only when its first parameter is added.
        /// </summary>
        private Dictionary<string, List<ElementParameter>> _groups = new Dictionary<string, List<ElementParameter>>();
        private List<PropertiesTable> _propertiesTables = new List<PropertiesTable>();

        private IContainer components;
        private TabControl tabParameters;
        private Button btnPreview;
        private Button btnClose;
        private CheckBox chbUpdatable;
        private TabPage tabPagePositionSize;
        private GroupBox grpSize;
        private TextBox txtSizeHeight;
        private TextBox txtSizeWidth;
        private Label lblHeight;
        private Label lblWidth;
        private GroupBox grpPosition;
        private TextBox txtPositionY;
        private TextBox txtPositionX;
        private Label lblY;
        private Label lblX;

        /// <summary>
        /// Opens window for editing element parameters.
        /// </summary>
        public FormElementProperties(Element element, Form form)
        {
            InitializeComponent();

            if (FormMain.Instance.mnuViewAltLanguage.Checked)
                Text = element.Name + " - Object Parameters - Alternative Language";
            else
                Text = element.Name + " - Object Parameters";

            _element = element;
            // A form that is not a FormDisplay makes this cast throw, and the catch then treats
            // the form as the main window; a form of any other type makes the second cast throw
            // out of the constructor.
            try
            {
                _form = (FormDisplay)form;
                _project = _form.MainWindow.Project;
            }
            catch
            {
                _form = null;
                _project = ((FormMain)form).Project;
            }

            chbUpdatable.Checked = _element.IsUpdatable;

            SuspendLayout();

            // Hidden parameters get no tab and no row.
            foreach (ElementParameter param in _element.Parameters)
            {
                if (!param.Hidden)
                {
                    // If group is not in dictionary add it.
                    if (!_groups.ContainsKey(param.Group))
                        _groups[param.Group] = new List<ElementParameter>();

                    _groups[param.Group].Add(param);
                }
            }

            // Tabs are appended in the dictionary's enumeration order, and each new page is looked
            // up again by its key, the group name.
            foreach (KeyValuePair<string, List<ElementParameter>> group in _groups)
            {
                // The States group of Button and Multiple Status elements uses a StatesTable
                // instead. Its slot in _propertiesTables is null, so later tabs keep their index.
                if (group.Value[0].Group == "States" && (element.Name == "Button" || element.Name == "Multiple Status"))
                {
                    StatesTable statesTable = new StatesTable(_element, _project, group.Value);
                    statesTable.AutoSize = true;
                    statesTable.Dock = DockStyle.Fill;

                    _propertiesTables.Add(null);

                    tabParameters.TabPages.Add(group.Key, group.Key);
                    tabParameters.TabPages[group.Key].Controls.Add(statesTable);
                }
                else
                {
                    PropertiesTable propertiesTable = new PropertiesTable(_element, _project, group.Value);
                    propertiesTable.AutoSize = true;
                    propertiesTable.Dock = DockStyle.Fill;

                    _propertiesTables.Add(propertiesTable);

                    tabParameters.TabPages.Add(group.Key, group.Key);
                    tabParameters.TabPages[group.Key].Controls.Add(propertiesTable);
                }
            }

            // The designer's position and size page was the only page, at index 0. Moving it to
            // the end lines each tab index i up with _propertiesTables[i] and leaves that page at
            // index _propertiesTables.Count.
            TabPage tabTemp = tabParameters.TabPages[0];
            tabParameters.TabPages.RemoveAt(0);
            tabParameters.TabPages.Add(tabTemp);

            // SelectedIndex stays 0, which is now the first group tab, or the position and size
            // tab when no group is visible. The handler is called directly so that it sizes the
            // form for that tab and sets _currentTabIndex.
            TabParameters_SelectedIndexChanged(tabParameters, EventArgs.Empty);

            // These boxes are filled in every case, though they are validated and applied only
            // when a display window is known.
            txtPositionX.Text = _element.Location.X.ToString();
            txtPositionY.Text = _element.Location.Y.ToString();
            txtSizeWidth.Text = _element.Size.Width.ToString();
            txtSizeHeight.Text = _element.Size.Height.ToString();

            ResumeLayout();
        }

        private void FormElementProperties_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return)
                Close();
        }

        /// <summary>
        /// Only the tab that is showing is validated. A null table (the States tab) yields null,
        /// which is not false, so that tab passes. When the position and size tab is showing and
        /// the dialog came from the main window, its boxes are not read at all.
        /// </summary>
        private void FormElementProperties_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (tabParameters.SelectedIndex < _propertiesTables.Count)
            {
                if (_propertiesTables[tabParameters.SelectedIndex]?.ValidateTextBoxes() != false)
                {
                    _element.ClearCache();
                    _element.IsUpdatable = chbUpdatable.Checked;

                    if (_form != null)
                        _form.RefreshPanel();
                }
                else
                {
                    // Keeps the dialog open so that the invalid entries can be corrected.
                    e.Cancel = true;
                }
            }
            else 
            {
                // It is last tab.
                if (_form != null)
                {
                    if (ValidateAndUpdatePositionAndSize())
                    {
                        _element.ClearCache();
                        _element.IsUpdatable = chbUpdatable.Checked;

                        _form.RefreshPanel();
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
                else
                {
                    _element.ClearCache();
                    _element.IsUpdatable = chbUpdatable.Checked;
                }
            }

            // If element is outside the borders of the display then "pull" it back.
            List<Element> elements = new List<Element>();
            elements.Add(_element);
            // A zero offset asks CorrectLocation only to bring the element back inside the
            // display; this step runs even when the close was cancelled above.
            Vector correctWith = new Vector(0, 0);

            if (_form != null)
                _form.CorrectLocation(elements, correctWith);
        }

        /// <summary>
        /// Sizes the form for the newly selected tab and then locks it at that size.
        /// </summary>
        private void TabParameters_SelectedIndexChanged(object sender, EventArgs e)
        {
            DrawingControl.SuspendDrawing(this);
            _currentTabIndex = tabParameters.SelectedIndex;

            string tabText = tabParameters.SelectedTab.Text;
            int width = Width;
            int height = 143;
            int dpi = 0;
            int[] sizes = new int[5];

            using (Graphics g = CreateGraphics())
                dpi = (int)g.DpiX;  // Current screen DPI.

            sizes[0] = (150); // Height of 1 parameter element.
            sizes[1] = (300); // Width of group states.
            sizes[2] = (455); // Height of group states.
            sizes[3] = (570); // Width of other groups.
            sizes[4] = (0);   // y+ distance of each parameter element.
            // The base values set above are all overwritten here; only sizes[4] keeps its base 0
            // below 115 DPI. Screens at 115 DPI or more get larger widths and heights and 5 extra
            // pixels per parameter row.
            if (dpi >= 115)
            {
                sizes[0] = (150 + 17);
                sizes[1] = (300 + 270);
                sizes[2] = (455 + 120);
                sizes[3] = (570 + 140);
                sizes[4] = (0 + 5);
            }
            else
            {
                sizes[0] = (150 + 17);
                sizes[1] = (300 + 100);
                sizes[2] = (455 + 10);
                sizes[3] = (570 + 50);
            }

            // The position and size tab is not a group key, so it keeps this height, 167.
            height = sizes[0];
            // This case is chosen by tab text, so any group named States gets this layout. The
            // width grows from the current form width: at 96 DPI a width of 620 becomes 1020.
            if (tabText == "States")
            {
                width += sizes[1];
                height = sizes[2] + 10;
            }
            else
            {
                // Example at 96 DPI with 4 parameters and one tab row 20 px high: 4 * (30 + 0) + 1
                // * 20 + 90 = 230.
                width = sizes[3];
                Rectangle tabRectangle = tabParameters.GetTabRect(_currentTabIndex);
                // 30 is a precalculated (by absolute estimation of the current layout) height of one parameter element.
                if (_groups.ContainsKey(tabText))
                    height = (_groups[tabText].Count * (30 + sizes[4])) + (tabParameters.RowCount * tabRectangle.Height) + 90;
            }

            Height = height;
            Width = width;

            // Equal minimum and maximum sizes fix the size, so the user cannot resize the dialog.
            MinimumSize = MaximumSize = new Size(width, height);

            Refresh();
            DrawingControl.ResumeDrawing(this);
        }

        private void TabParameters_Selecting(object sender, TabControlCancelEventArgs e)
        {
            // _currentTabIndex still names the tab being left, so the old tab is validated, and
            // cancelling keeps the user on it. A null States table never blocks the switch, and
            // position and size are not checked when there is no display window.
            if (_currentTabIndex < _propertiesTables.Count)
            {
                if (_propertiesTables[_currentTabIndex]?.ValidateTextBoxes() == false)
                    e.Cancel = true;
            }
            else
            {
                if (_form != null)
                {
                    if (!ValidateAndUpdatePositionAndSize())
                        e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// Applies the current tab without closing: it validates the tab, clears the cache and
        /// redraws. Unlike closing, it does not store the updatable flag.
        /// </summary>
        private void BtnPreview_Click(object sender, EventArgs e)
        {
            if (tabParameters.SelectedIndex < _propertiesTables.Count)
            {
                if (_propertiesTables[tabParameters.SelectedIndex]?.ValidateTextBoxes() != false)
                {
                    _element.ClearCache();

                    _form?.RefreshPanel();
                }
            }
            else
            {
                // Opened from the main window there is no display to validate against or refresh.
                if (_form != null && ValidateAndUpdatePositionAndSize())
                {
                    _element.ClearCache();

                    _form.RefreshPanel();
                }
            }

            // If element is outside the borders of the display then "pull" it back.
            List<Element> elements = new List<Element>();
            elements.Add(_element);
            Vector correctWith = new Vector(0, 0);

            _form?.CorrectLocation(elements, correctWith);
        }

        /// <summary>
        /// Validate position of element and update element with new size and position values.
        /// </summary>
        private bool ValidateAndUpdatePositionAndSize()
        {
            // Nothing is written unless all four boxes pass, so the Convert calls read only texts
            // that have already parsed as integers.
            if (ValidatePositionAndSize())
            {
                _element.Size = new Size(System.Convert.ToInt32(txtSizeWidth.Text), System.Convert.ToInt32(txtSizeHeight.Text));
                _element.Location = new Point(System.Convert.ToInt32(txtPositionX.Text), System.Convert.ToInt32(txtPositionY.Text));

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Validate values in position and size text boxes.
        /// </summary>
        private bool ValidatePositionAndSize()
        {
            // The position limits come from _form's display, so this method needs _form; every
            // caller checks it first. All four boxes are checked and styled even after a failure,
            // so every invalid box turns red at once.
            int numberNew = 0;
            bool validX = false;
            bool validY = false;
            bool validW = false;
            bool validH = false;
            bool valid = false;

            // Validate position x.
            if (int.TryParse(txtPositionX.Text, out numberNew) && numberNew >= 0 && numberNew < _form.Display.Size.Width)
                validX = true;
            // Example: on a display 800 px wide, X accepts 0 to 799, while 800 or -1 is marked
            // invalid.
            SetValidationStyle(txtPositionX, validX);

            // Validate position y.
            if (int.TryParse(txtPositionY.Text, out numberNew) && numberNew >= 0 && numberNew < _form.Display.Size.Height)
                validY = true;
            SetValidationStyle(txtPositionY, validY);

            // Validate size width.
            if (int.TryParse(txtSizeWidth.Text, out numberNew) && numberNew > 0)
                validW = true;
            // Width and height must be at least 1, and there is no upper limit.
            SetValidationStyle(txtSizeWidth, validW);

            // Validate size height.
            if (int.TryParse(txtSizeHeight.Text, out numberNew) && numberNew > 0)
                validH = true;
            SetValidationStyle(txtSizeHeight, validH);

            // Is everything valid?
            if (validX && validY && validW && validH)
                valid = true;

            return valid;
        }

        /// <summary>
        /// Sets validationstyle to a textbox depending on if it is valid.
        /// </summary>
        private void SetValidationStyle(TextBox textBox, bool isValid)
        {
            // Invalid boxes show white text on red. Valid ones return to black on white, which
            // clears an earlier error.
            if (isValid)
            {
                textBox.ForeColor = Color.Black;
                textBox.BackColor = Color.White;
            }
            else
            {
                textBox.ForeColor = Color.White;
                textBox.BackColor = Color.Red;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormElementProperties));
            tabParameters = new TabControl();
            tabPagePositionSize = new TabPage();
            grpSize = new GroupBox();
            txtSizeHeight = new TextBox();
            txtSizeWidth = new TextBox();
            lblHeight = new Label();
            lblWidth = new Label();
            grpPosition = new GroupBox();
            txtPositionY = new TextBox();
            txtPositionX = new TextBox();
            lblY = new Label();
            lblX = new Label();
            btnPreview = new Button();
            btnClose = new Button();
            chbUpdatable = new CheckBox();
            tabParameters.SuspendLayout();
            tabPagePositionSize.SuspendLayout();
            grpSize.SuspendLayout();
            grpPosition.SuspendLayout();
            SuspendLayout();
            // 
            // tabParameters
            // 
            resources.ApplyResources(tabParameters, "tabParameters");
            tabParameters.Controls.Add(tabPagePositionSize);
            tabParameters.Multiline = true;
            tabParameters.Name = "tabParameters";
            tabParameters.SelectedIndex = 0;
            tabParameters.SelectedIndexChanged += new EventHandler(TabParameters_SelectedIndexChanged);
            tabParameters.Selecting += new TabControlCancelEventHandler(TabParameters_Selecting);
            // 
            // tabPagePositionSize
            // 
            tabPagePositionSize.Controls.Add(grpSize);
            tabPagePositionSize.Controls.Add(grpPosition);
            resources.ApplyResources(tabPagePositionSize, "tabPagePositionSize");
            tabPagePositionSize.Name = "tabPagePositionSize";
            tabPagePositionSize.UseVisualStyleBackColor = true;
            // 
            // grpSize
            // 
            grpSize.Controls.Add(txtSizeHeight);
            grpSize.Controls.Add(txtSizeWidth);
            grpSize.Controls.Add(lblHeight);
            grpSize.Controls.Add(lblWidth);
            resources.ApplyResources(grpSize, "grpSize");
            grpSize.Name = "grpSize";
            grpSize.TabStop = false;
            // 
            // txtSizeHeight
            // 
            resources.ApplyResources(txtSizeHeight, "txtSizeHeight");
            txtSizeHeight.Name = "txtSizeHeight";
            // 
            // txtSizeWidth
            // 
            resources.ApplyResources(txtSizeWidth, "txtSizeWidth");
            txtSizeWidth.Name = "txtSizeWidth";
            // 
            // lblHeight
            // 
            resources.ApplyResources(lblHeight, "lblHeight");
            lblHeight.Name = "lblHeight";
            // 
            // lblWidth
            // 
            resources.ApplyResources(lblWidth, "lblWidth");
            lblWidth.Name = "lblWidth";
            // 
            // grpPosition
            // 
            grpPosition.Controls.Add(txtPositionY);
            grpPosition.Controls.Add(txtPositionX);
            grpPosition.Controls.Add(lblY);
            grpPosition.Controls.Add(lblX);
            resources.ApplyResources(grpPosition, "grpPosition");
            grpPosition.Name = "grpPosition";
            grpPosition.TabStop = false;
            // 
            // txtPositionY
            // 
            resources.ApplyResources(txtPositionY, "txtPositionY");
            txtPositionY.Name = "txtPositionY";
            // 
            // txtPositionX
            // 
            resources.ApplyResources(txtPositionX, "txtPositionX");
            txtPositionX.Name = "txtPositionX";
            // 
            // lblY
            // 
            resources.ApplyResources(lblY, "lblY");
            lblY.Name = "lblY";
            // 
            // lblX
            // 
            resources.ApplyResources(lblX, "lblX");
            lblX.Name = "lblX";
            // 
            // btnPreview
            // 
            resources.ApplyResources(btnPreview, "btnPreview");
            btnPreview.Name = "btnPreview";
            btnPreview.UseVisualStyleBackColor = true;
            btnPreview.Click += new EventHandler(BtnPreview_Click);
            // 
            // btnClose
            // 
            resources.ApplyResources(btnClose, "btnClose");
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Name = "btnClose";
            btnClose.UseVisualStyleBackColor = true;
            // 
            // chbUpdatable
            // 
            resources.ApplyResources(chbUpdatable, "chbUpdatable");
            chbUpdatable.Name = "chbUpdatable";
            chbUpdatable.UseVisualStyleBackColor = true;
            // 
            // FormElementProperties
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnClose;
            Controls.Add(chbUpdatable);
            Controls.Add(btnClose);
            Controls.Add(btnPreview);
            Controls.Add(tabParameters);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormElementProperties";
            ShowInTaskbar = false;
            FormClosing += new FormClosingEventHandler(FormElementProperties_FormClosing);
            KeyDown += new KeyEventHandler(FormElementProperties_KeyDown);
            tabParameters.ResumeLayout(false);
            tabPagePositionSize.ResumeLayout(false);
            grpSize.ResumeLayout(false);
            grpSize.PerformLayout();
            grpPosition.ResumeLayout(false);
            grpPosition.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
