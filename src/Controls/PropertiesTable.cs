/*
 * Builds an editable five-column grid, either for the parameters of a display element or for the
 * fields of one complex-type row, and writes each edit into the parameter objects as it happens
 * through event handlers. Each row holds three labels, then a value cell and a variable cell.
 * AddValuePart picks the value editor from the parameter type. A "..." button opens a
 * type-specific dialog whose result usually passes through the text box's TextChanged handler.
 * When the main form's alternate-language view is checked, text, image and font edits go into the
 * Program-level alternate lists instead of the parameter. _AltLangIndex carries state from a text
 * row to a later font row, so row order matters.
 */
using ObleDex.Classes;
using ObleDex.Forms;
using ObleDex.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ObleDex.Controls
{
    /// <summary>
    /// A user control hosting one TableLayoutPanel. The constructor used decides whether rows come
    /// from ElementParameter objects, which tag their controls with the parameter itself, or from
    /// complex-type fields, which tag them with a ComplexTypeParameter wrapper; every handler tells
    /// the two apart only by the control's Tag.
    /// </summary>
    public class PropertiesTable : UserControl
    {
        #region Constants

        public const float ROW_HEIGHT = 28.0f;

        #endregion Constants

        #region Fields

        /// <summary>
        /// Set only by the element constructor and null for complex-type tables. Every read of it
        /// sits behind a check that a control's Tag is an ElementParameter, which complex-type
        /// tables never create.
        /// </summary>
        private Element _element;
        /// <summary>
        /// Supplies the global variables for the dropdowns, the expression resolver used by
        /// validation and the two options that widen the accepted variable types.
        /// </summary>
        private Project _project;
        /// <summary>
        /// Owns the ToolTips created in AddLabel, so Dispose releases them with the control.
        /// </summary>
        private IContainer components;
        // Fields of the complex type being displayed
        private Dictionary<ComplexTypeField, ComplexTypeFieldValue> _fields;
        /// <summary>
        /// Index of the element's text in the alternate-language text list, reused as the slot into
        /// `_lFontOffset`; -1 while no text names one.
        /// </summary>
        private int _AltLangIndex = -1;
        /// <summary>
        /// The grid itself: its five columns hold name, type, default, value and variable, and
        /// cells are taken in the order controls are added.
        /// </summary>
        private TableLayoutPanel tabVariables;

        // An array containing the valid ObleDex types for a TextBox attached to a button
        private string[] _typesTextBoxes = { "int", "bool", "float", "color", "range", "text", "font", "image", "var", "lreal" };

        // An array containing the valid ObleDex types for a Button
        private string[] _typesButtons = { "color", "range", "complex", "image", "text", "font", "var" };
        // An array containing the valid ObleDex types for variables
        private string[] _typesVariables = { "int", "bool", "float", "color", "lreal", "text" };

        /// <summary>
        /// Every value text box created by AddValuePart, in creation order, for ValidateTextBoxes
        /// to walk; nothing removes entries, so the list lives as long as the table.
        /// </summary>
        private List<TextBox> _textBoxesToValidate = new List<TextBox>();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor for Element parameter display
        /// </summary>
        public PropertiesTable(Element element, Project project, List<ElementParameter> parameters)
        {
            _element = element;
            _project = project;

            // Must run before any row is added, because it creates tabVariables and the components
            // container that AddLabel uses.
            InitializeComponent();
            // Layout is suspended while all rows are added, so the table lays itself out once on
            // ResumeLayout instead of after every control.
            SuspendLayout();
            // Hidden parameters are skipped inside AddRow, so the table can have fewer rows than
            // the list has entries.
            parameters.ForEach(p => AddRow(p));
            ResumeLayout();
        }

        /// <summary>
        /// Constructor for complex type parameter display
        /// </summary>
        public PropertiesTable(Project project, Dictionary<ComplexTypeField, ComplexTypeFieldValue> fields)
        {
            _fields = fields;
            _project = project;

            // Rows follow the dictionary's enumeration order; unlike the element constructor,
            // layout is not suspended around them.
            InitializeComponent();
            foreach (KeyValuePair<ComplexTypeField, ComplexTypeFieldValue> item in fields)
            {
                AddRow(item.Key, item.Value);
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Checks every collected value text box against its parameter type, paints failures white
        /// on red and passing boxes black on white, and returns true only when none failed. An
        /// empty box counts as valid. Every box is visited even after a failure, so all bad cells
        /// are marked in one pass.
        /// </summary>
        public bool ValidateTextBoxes()
        {
            bool hasErrors = false;

            // The filter keeps boxes tagged with either parameter kind; the expected type is the
            // element's Type or the complex field's Type.
            foreach (TextBox textBox in _textBoxesToValidate.FindAll(t => t.Tag is ElementParameter || t.Tag is ComplexTypeParameter))
            {
                string type = (textBox.Tag is ElementParameter) ? ((ElementParameter)textBox.Tag).Type : ((ComplexTypeParameter)textBox.Tag).Field.Type;

                // Example: an "int" box holding "12a" fails int.TryParse and turns red, and a
                // "color" box holding "300" fails byte parsing.
                bool valid = (string.IsNullOrEmpty(textBox.Text) || IsValidValue(textBox.Text, type));

                if (valid)
                {
                    textBox.ForeColor = Color.Black;
                    textBox.BackColor = Color.White;
                }
                else
                {
                    textBox.ForeColor = Color.White;
                    textBox.BackColor = Color.Red;
                }

                if (valid == false)
                {
                    hasErrors = true;
                }
            }

            return !hasErrors;
        }

        /// <summary>
        /// Adds an entire row to the Element parameters table
        /// </summary>
        private void AddRow(ElementParameter parameter)
        {
            // A hidden parameter adds no row style and no cells.
            if (parameter.Hidden == false)
            {
                // Adds a fixed 30-pixel row style; the five controls added next fill the next five
                // cells in column order.
                tabVariables.RowStyles.Add(new RowStyle(SizeType.Absolute, 30.0f));

                // The five Add calls must keep this order, because the grid assigns cells by
                // insertion and reordering would put values under the wrong columns.
                AddLabel(parameter.Name, false, parameter.Description);  // parameter name
                AddLabel(parameter.Type, false, string.Empty);  // parameter type

                // Setting default parameter
                AddLabel(!string.IsNullOrEmpty(parameter.Default) ? parameter.Default : Translations.NoDefaultParameterValue,
                               true, string.Empty);  // default value

                // The value cell and the variable cell share the same parameter object as Tag, so
                // edits in either reach it.
                AddValuePart(parameter.MappedValue, parameter); // mapped value textbox with select button
                AddVariablePart(parameter.Type, parameter.MappedVariable, parameter); // mapped variable combobox
            }
        }

        /// <summary>
        /// Adds an entire row to the complex type parameters table
        /// </summary>
        private void AddRow(ComplexTypeField field, ComplexTypeFieldValue value)
        {
            // Complex-type fields have no hidden flag; each field in the dictionary gets a row.
            tabVariables.RowStyles.Add(new RowStyle(SizeType.Absolute, 30.0f));

            AddLabel(field.Name, false, field.Description);  // parameter name
            AddLabel(field.Type, false, string.Empty);  // parameter type

            // Setting default parameter
            AddLabel(!string.IsNullOrEmpty(field.Default) ? field.Default : Translations.NoDefaultParameterValue,
                           true, string.Empty);  // default value

            // Two separate ComplexTypeParameter wrappers are made for the value and variable
            // cells, both around the same field and value, so the handlers of either cell write
            // into the same ComplexTypeFieldValue.
            AddValuePart(value.Value, new ComplexTypeParameter(field, value)); // mapped value textbox with select button
            AddVariablePart(field.Type, value.Variable, new ComplexTypeParameter(field, value)); // mapped variable combobox
        }

        /// <summary>
        /// Adds a label
        /// </summary>
        /// <param name="Text">Sets the label text</param>
        /// <param name="smaller">Allows to set a smaller Font size for the description of Value and Variable</param>
        private void AddLabel(string text, bool smaller, string tooltipText)
        {
            // Anchoring to all four sides stretches the label across its cell, so the centred text
            // sits in the middle of the column.
            Label lbl = new Label()
            {
                Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right),
                Text = text,
                Width = 100,
                TextAlign = ContentAlignment.MiddleCenter
            };

            if (!string.IsNullOrEmpty(tooltipText))
            {
                // Created with components as its container, so it is released in Dispose along
                // with the control.
                ToolTip tipDescription = new ToolTip(components) { IsBalloon = true };
                tipDescription.SetToolTip(lbl, tooltipText);
                // Besides the hover tip, the description is also shown once, for 15 seconds, when
                // the table already has a window to show it on (Mono throws without one).
                if (IsHandleCreated)
                    tipDescription.Show(tooltipText, this, 15000);
            }

            if (smaller)
            {
                // Used for the default-value column: a 7-point generic sans-serif font.
                lbl.Font = new Font(FontFamily.GenericSansSerif, 7);
            }

            // Takes the next free cell, so this call's position among the Add calls in AddRow
            // decides the column.
            tabVariables.Controls.Add(lbl);
        }

        /// <summary>
        /// Adds the parameter value section or attach the parameter to a external class
        /// Elements and complex types are processed differently.
        /// </summary>
        /// <param name="mappedValue">Value string</param>
        /// <param name="parameter">The parameter that should be attach to the UI possible a ElementParameter or ComplexTypeParameter</param>
        private void AddValuePart(string mappedValue, object parameter)
        {
            // Holds the editor for one value cell. BtnValue_Click finds the text box and button by
            // position, so each branch adds the text box first and then the button.
            var panel = new FlowLayoutPanel()
            {
                Height = 25
            };
            panel.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right);

            // Element parameters branch on their type name, compared case-sensitively; types not
            // matched by the earlier branches, such as color, range, font or a complex type, fall
            // to the final branch.
            if (parameter is ElementParameter)  // Element Parameter
            {
                ElementParameter ep = (ElementParameter)parameter;

                if (ep.Type == "bool")
                {
                    bool cBox_State = false;
                    string cBox_Value = "";

                    // A null mapped value falls back to the default; only the exact strings "True"
                    // and "true" check the box, so "TRUE" or "1" start unchecked.
                    if (mappedValue != null)
                    {
                        cBox_Value = mappedValue;
                    }
                    else
                    {
                        cBox_Value = ep.Default;
                    }

                    // Checks whether the checkbox should be checked or not
                    if (cBox_Value == "True" || cBox_Value == "true")
                    {
                        cBox_State = true;
                    }
                    else
                    {
                        cBox_State = false;
                    }

                    CheckBox chkBox = new CheckBox()
                    {
                        Checked = cBox_State,
                        Tag = parameter,
                        Left = 20,
                        Top = 20,
                        Width = 110,
                        Height = 20
                    };

                    // Attached after Checked is set in the initializer, so building the row writes
                    // nothing back.
                    chkBox.CheckedChanged += ChkBox_CheckChanged;

                    panel.Controls.Add(chkBox);
                    tabVariables.Controls.Add(panel);
                }
                else if (ep.Type == "text" || ep.Type == "float" || ep.Type == "int" || ep.Type == "lreal")
                {
                    // An int parameter whose description contains "(0)" is shown as a choice list,
                    // and the description split at commas becomes the items.
                    if ((ep.Type == "int") && ep.Description.Contains("(0)"))
                    {
                        ComboBox comboBox = new ComboBox()
                        {
                            Tag = parameter,
                            DropDownStyle = ComboBoxStyle.DropDownList,
                            Width = 150,
                            Height = 20
                        };
                        // Example: the description "Off (0),On (1)" gives the items "Off (0)" and
                        // "On (1)", and a mapped value of "1" selects "On (1)"; the name label's
                        // tooltip shows the same description.
                        string[] items = ep.Description.Split(',');

                        comboBox.Items.AddRange(items);
                        // The mapped value, or the default when none is mapped, must be a number
                        // inside the item range; otherwise int.Parse or the SelectedIndex setter
                        // throws while the row is built.
                        if (ep.MappedValue != null)
                            comboBox.SelectedIndex = int.Parse(ep.MappedValue);
                        else
                            comboBox.SelectedIndex = int.Parse(ep.Default);
                        panel.Controls.Add(comboBox);
                        tabVariables.Controls.Add(panel);
                        // Attached after the initial selection, so only the user's choices are
                        // stored.
                        comboBox.SelectedIndexChanged += SelectedItemChanged;
                    }
                    else
                    {
                        TextBox txtValue = new TextBox()
                        {
                            Tag = parameter,
                            TextAlign = HorizontalAlignment.Center,
                            Width = 110
                        };

                        if (ep.Type == "text")
                        {
                            txtValue.Multiline = true;
                        }

                        if (mappedValue != null)
                        {
                            // When alternate language is on and an alternate text exists for this
                            // text, that text is shown in place of the primary.
                            if (FormMain.Instance.mnuViewAltLanguage.Checked && ep.Type == "text")
                            {
                                // _lLang and _lAltLang are parallel lists, so the primary text's
                                // position in _lLang is the slot of its translation. _AltLangIndex
                                // is assigned only here, so a later font row reads whatever the
                                // most recent such text row left, or -1 if none has.
                                _AltLangIndex = Program._lLang.IndexOf(mappedValue);
                                if ((_AltLangIndex >= 0) && !string.IsNullOrEmpty(Program._lAltLang[_AltLangIndex]))
                                    txtValue.Text = Program._lAltLang[_AltLangIndex];
                                else
                                    txtValue.Text = mappedValue;
                            }
                            else
                                txtValue.Text = mappedValue;
                        }
                        else
                        {
                            // The default is shown, but TextChanged is attached afterwards, so it
                            // is not copied into MappedValue until the user edits the box.
                            txtValue.Text = ep.Default;
                        }
                        txtValue.TextChanged += TxtValue_TextChanged;
                        _textBoxesToValidate.Add(txtValue);

                        Button btnValue = new Button()
                        {
                            Text = "...",
                            Tag = parameter,
                            Width = 30,
                            Height = 20
                        };
                        btnValue.Click += BtnValue_Click;

                        string epType = string.Empty;
                        bool epComplexType = false;
                        string epMappedValue = string.Empty;
                        string epDefaultValue = string.Empty;

                        // Here the type is one of text, float, int or lreal, all of which are in
                        // _typesTextBoxes, so the box is disabled only for a complex-type
                        // parameter. Of these types only text is in _typesButtons, so the button
                        // stays enabled for text and for complex types.
                        epType = ep.Type.ToLower();
                        epComplexType = ep.ComplexType != null;
                        epMappedValue = ep.MappedValue;
                        epDefaultValue = ep.Default;

                        if (string.IsNullOrEmpty(epType) ||
                           epComplexType ||
                           (Array.Find(_typesTextBoxes, t => t == epType) == null))
                            txtValue.Enabled = false;

                        if (!epComplexType && (Array.Find(_typesButtons, t => t == epType) == null))
                            btnValue.Enabled = false;

                        // A colour button shows its palette colour, from the mapped value or else
                        // the default.
                        if (epType == "color")
                        {
                            if (!string.IsNullOrEmpty(epMappedValue))
                                btnValue.BackColor = GetColorFromString(epMappedValue);
                            else
                                btnValue.BackColor = GetColorFromString(epDefaultValue);
                        }

                        panel.Controls.Add(txtValue);
                        panel.Controls.Add(btnValue);
                        tabVariables.Controls.Add(panel);
                    }
                }
                else if (ep.Type == "image")
                {
                    // In alternate-language view the box shows the alternate bitmap path when
                    // _lAltBmp has one at the slot where the primary path sits in _lBmp; without a
                    // mapped value the box starts empty.
                    string str = "";
                    if (mappedValue != null)
                    {
                        if (FormMain.Instance.mnuViewAltLanguage.Checked)
                        {
                            int bmpIndex = Program._lBmp.IndexOf(mappedValue);
                            if ((bmpIndex >= 0) && !string.IsNullOrEmpty(Program._lAltBmp[bmpIndex]))
                                str = Program._lAltBmp[bmpIndex];
                            else
                                str = mappedValue;
                        }
                        else
                            str = mappedValue;
                    }

                    TextBox txtValue = new TextBox()
                    {
                        Text = str,
                        Tag = parameter,
                        TextAlign = HorizontalAlignment.Right,
                        Width = 110
                    };

                    // Putting the caret at the end and scrolling keeps the file-name end of a long
                    // path visible in the narrow box; this happens before TextChanged is attached.
                    txtValue.SelectionStart = txtValue.Text.Length;
                    txtValue.ScrollToCaret();
                    txtValue.Refresh();
                    // Image boxes use TxtValue_PathChanged, which writes alternate paths to the
                    // bitmap lists instead of the text lists.
                    txtValue.TextChanged += TxtValue_PathChanged;
                    _textBoxesToValidate.Add(txtValue);

                    Button btnValue = new Button()
                    {
                        Text = "...",
                        Tag = parameter,
                        Width = 30,
                        Height = 20
                    };
                    btnValue.Click += BtnValue_Click;

                    string epType = string.Empty;
                    bool epComplexType = false;
                    string epMappedValue = string.Empty;
                    string epDefaultValue = string.Empty;

                    if (parameter is ElementParameter)
                    {
                        epType = ep.Type.ToLower();
                        epComplexType = ep.ComplexType != null;
                        epMappedValue = ep.MappedValue;
                        epDefaultValue = ep.Default;
                    }
                    else if (parameter is ComplexTypeParameter)
                    {
                        ComplexTypeParameter ctp = (ComplexTypeParameter)parameter;
                        epType = ctp.Field.Type;
                        epComplexType = false;
                        epMappedValue = ctp.Value.Value;
                        epDefaultValue = ctp.Field.Default;
                    }

                    // "image" is in both _typesTextBoxes and _typesButtons, so both controls stay
                    // enabled here unless the parameter is a complex type.
                    if (string.IsNullOrEmpty(epType) ||
                        epComplexType ||
                        (Array.Find(_typesTextBoxes, t => t == epType) == null))
                        txtValue.Enabled = false;

                    if (!epComplexType && (Array.Find(_typesButtons, t => t == epType) == null))
                        btnValue.Enabled = false;

                    if (epType == "color")
                    {
                        if (!string.IsNullOrEmpty(epMappedValue))
                            btnValue.BackColor = GetColorFromString(epMappedValue);
                        else
                            btnValue.BackColor = GetColorFromString(epDefaultValue);
                    }

                    panel.Controls.Add(txtValue);
                    panel.Controls.Add(btnValue);
                    tabVariables.Controls.Add(panel);
                }
                else if (ep.Type == "var")
                {
                    // A var parameter is bound by typing or picking a variable name. The list
                    // offers boolean variables only, and the choice is stored in MappedValue
                    // rather than MappedVariable.
                    ComboBox firstComboBox = new ComboBox()
                    {
                        Tag = parameter,
                        Width = 150,
                        Height = 20
                    };
                    firstComboBox.Sorted = true;
                    firstComboBox.Items.AddRange(GetMatchingVariableNames("bool"));

                    firstComboBox.DropDownWidth = SystemInformation.VerticalScrollBarWidth;

                    // Both handlers are attached before the mapped value is assigned, so setting
                    // Text below already raises ComboboxVariables_TextChanged, which validates the
                    // name and, when it is valid, writes the same value back.
                    firstComboBox.TextChanged += ComboboxVariables_TextChanged;
                    firstComboBox.SelectedIndexChanged += ComboboxVariables_SelectedIndexChanged;
                    if (!string.IsNullOrEmpty(ep.MappedValue))
                    {
                        firstComboBox.Text = ep.MappedValue;
                        if (!ValidateVariable(firstComboBox))
                            firstComboBox.BackColor = Color.Red;
                    }

                    panel.Controls.Add(firstComboBox);
                    tabVariables.Controls.Add(panel);
                }
                else
                {
                    // Covers every other element type with a narrow box and a "..." button; the
                    // enable rules below decide which of the two can be used.
                    TextBox txtValue = new TextBox()
                    {
                        Tag = parameter,
                        TextAlign = HorizontalAlignment.Center,
                        Width = 45
                    };
                    if (ep.Type == "font")
                    {
                        if (mappedValue != null)
                        {
                            // The alternative font is shown only for a font that follows a text;
                            // otherwise the font is shown as outside the alternative view.
                            if (FormMain.Instance.mnuViewAltLanguage.Checked && _AltLangIndex >= 0)
                            {
                                // Worked through: if the mapped font's Index is 5, _lFont[5] is 9
                                // and the text's offset is 3, the box shows fontDetails[12]; a
                                // font name not found in Fonts is treated as index 0.
                                byte defaultFontIndex = FontsWrapper.Fonts.ContainsKey(mappedValue) == true ? FontsWrapper.Fonts[mappedValue].Index : (byte)0;
                                int fontIndex = Program._lFont[defaultFontIndex];
                                fontIndex += Program._lFontOffset[_AltLangIndex];
                                txtValue.Text = FontsWrapper.fontDetails[fontIndex].FontName;
                            }
                            else
                                txtValue.Text = mappedValue;
                        }
                        else
                        {
                            // The default font is read with the Fonts indexer, so it must be a key
                            // there. Outside this case the box shows the null mapped value as
                            // empty, not the default.
                            if (FormMain.Instance.mnuViewAltLanguage.Checked && _AltLangIndex >= 0)
                            {
                                byte defaultFontIndex = FontsWrapper.Fonts[ep.Default].Index;
                                int fontIndex = Program._lFont[defaultFontIndex];
                                fontIndex += Program._lFontOffset[_AltLangIndex];
                                txtValue.Text = FontsWrapper.fontDetails[fontIndex].FontName;
                            }
                            else
                                txtValue.Text = mappedValue;
                        }
                    }
                    else
                        txtValue.Text = mappedValue;
                    // Attached after the initial text, so opening the table writes nothing back.
                    txtValue.TextChanged += TxtValue_TextChanged;
                    _textBoxesToValidate.Add(txtValue);

                    Button btnValue = new Button()
                    {
                        Text = "...",
                        Tag = parameter,
                        Width = 30,
                        Height = 20
                    };
                    btnValue.Click += BtnValue_Click;

                    string epType = string.Empty;
                    bool epComplexType = false;
                    string epMappedValue = string.Empty;
                    string epDefaultValue = string.Empty;

                    if (parameter is ElementParameter)
                    {
                        epType = ep.Type.ToLower();
                        epComplexType = ep.ComplexType != null;
                        epMappedValue = ep.MappedValue;
                        epDefaultValue = ep.Default;
                    }
                    else if (parameter is ComplexTypeParameter)
                    {
                        ComplexTypeParameter ctp = (ComplexTypeParameter)parameter;
                        epType = ctp.Field.Type;
                        epComplexType = false;
                        epMappedValue = ctp.Value.Value;
                        epDefaultValue = ctp.Field.Default;
                    }

                    // Examples: a complex-type parameter has its box disabled and its button
                    // enabled; color, range and font keep both enabled; a type in neither table
                    // has both disabled.
                    if (string.IsNullOrEmpty(epType) ||
                       epComplexType ||
                       (Array.Find(_typesTextBoxes, t => t == epType) == null))
                        txtValue.Enabled = false;

                    if (!epComplexType && (Array.Find(_typesButtons, t => t == epType) == null))
                        btnValue.Enabled = false;

                    // A color parameter's button is painted in the palette colour of its mapped
                    // value, or of its default when nothing is mapped.
                    if (epType == "color")
                    {
                        if (!string.IsNullOrEmpty(epMappedValue))
                            btnValue.BackColor = GetColorFromString(epMappedValue);
                        else
                            btnValue.BackColor = GetColorFromString(epDefaultValue);
                    }

                    panel.Controls.Add(txtValue);
                    panel.Controls.Add(btnValue);
                }
                // The final branch does not add its panel itself; this call places it in the
                // table.
                tabVariables.Controls.Add(panel);
            }
            else if (parameter is ComplexTypeParameter)  // Complex Type Parameter
            {
                // Complex-type fields get a text box and a button whatever their type; the field's
                // Type is used as stored, without lower-casing, for the enable rules.
                TextBox txtValue = new TextBox()
                {
                    Text = mappedValue,
                    Tag = parameter,
                    TextAlign = HorizontalAlignment.Center,
                    Width = 110
                };
                txtValue.TextChanged += TxtValue_TextChanged;
                _textBoxesToValidate.Add(txtValue);

                Button btnValue = new Button()
                {
                    Text = "...",
                    Tag = parameter,
                    Width = 30,
                    Height = 20
                };
                btnValue.Click += BtnValue_Click;

                string epType = string.Empty;
                bool epComplexType = false;
                string epMappedValue = string.Empty;
                string epDefaultValue = string.Empty;

                ComplexTypeParameter ctp = (ComplexTypeParameter)parameter;
                epType = ctp.Field.Type;
                epComplexType = false;
                epMappedValue = ctp.Value.Value;
                epDefaultValue = ctp.Field.Default;

                // Example: an int field keeps the box but disables the button, a complex field
                // disables the box but keeps the button, and a color field keeps both and paints
                // the button.
                if (string.IsNullOrEmpty(epType) ||
                   epComplexType ||
                   (Array.Find(_typesTextBoxes, t => t == epType) == null))
                    txtValue.Enabled = false;

                if (!epComplexType && (Array.Find(_typesButtons, t => t == epType) == null))
                    btnValue.Enabled = false;

                if (epType == "color")
                {
                    if (!string.IsNullOrEmpty(epMappedValue))
                        btnValue.BackColor = GetColorFromString(epMappedValue);
                    else
                        btnValue.BackColor = GetColorFromString(epDefaultValue);
                }

                panel.Controls.Add(txtValue);
                panel.Controls.Add(btnValue);
                tabVariables.Controls.Add(panel);
            }
        }

        /// <summary>
        /// Opens a window and gives back a selected value based on the parameter
        /// </summary>
        private void BtnValue_Click(object sender, EventArgs e)
        {
            // The button's Tag says which parameter it edits, and its type picks the dialog. Most
            // dialogs put their result into the text box, and the box's TextChanged handler does
            // the storing.
            Button btnValue = (Button)sender;
            object btnObject = btnValue.Tag;
            string type = string.Empty;
            string mappedValue = string.Empty;

            ElementParameter elementParameter = btnObject as ElementParameter;
            if (btnValue.Tag is ElementParameter) // Element Parameter
            {
                type = elementParameter.Type;
                mappedValue = elementParameter.MappedValue;

                // Complex-type parameters open their own editor forms, which receive the whole
                // parameter or its first mapped row; the type-specific dialogs below still follow,
                // keyed on the parameter's Type.
                if (elementParameter.ComplexType != null)
                {
                    if (elementParameter.ComplexType.IsArray) // Complex Type is Array
                    {
                        var form = new FormElementPropertiesArray(elementParameter, _project);
                        form.ShowDialog(this);
                    }
                    else // Complex Type is not Array
                    {
                        // Non-array complex types edit only the first entry of
                        // `MappedComplexType`, created empty on the first edit.
                        if (elementParameter.MappedComplexType.Count == 0)
                            elementParameter.MappedComplexType.Add(ComplexType.CreateNewRow(elementParameter.ComplexType));
                        var form = new FormElementPropertiesComplexType(elementParameter.ComplexType, elementParameter.MappedComplexType[0], _project);
                        form.ShowDialog(this);
                    }
                }
            }
            else if (btnValue.Tag is ComplexTypeParameter) // Complex Type Parameter
            {
                ComplexTypeParameter complexTypeParameter = (ComplexTypeParameter)btnObject;
                type = complexTypeParameter.Field.Type;
                mappedValue = complexTypeParameter.Value.Value;
            }

            // The text box must be the first control in the button's panel and the button the
            // second; the colour branch below relies on the same order to paint the button.
            TextBox txtValue = (TextBox)btnValue.Parent.Controls[0];

            if (type != null)
            {
                // A null PaletteColor means no colour was picked and nothing changes. Otherwise
                // the palette index is stored directly and shown in the box; setting the box's
                // Text raises TxtValue_TextChanged, which stores the same index again.
                if (type == "color") // Open color selection
                {
                    var p = new FormElementPropertiesColor();
                    p.ShowDialog();
                    if (p.PaletteColor is null) return;

                    SetParameterValue(btnObject, p.PaletteColor.Index.ToString());
                    txtValue.Text = p.PaletteColor.Index.ToString();
                    txtValue.Parent.Controls[1].BackColor = p.PaletteColor.Color;

                    return;
                }
                else if (type == "font") // Open font selection
                {
                    // An empty FontName means the dialog closed without a choice.
                    var f = new FormElementPropertiesFont();
                    f.ShowDialog();
                    if (string.IsNullOrEmpty(f.FontName)) return;

                    // In alternate-language mode, for a font that follows a text, the parameter's
                    // own value is not changed; only that text's font offset moves. The text
                    // assigned below still raises TextChanged, and that handler decides what is
                    // written back.
                    if (elementParameter != null && FormMain.Instance.mnuViewAltLanguage.Checked && _AltLangIndex >= 0)
                    {
                        // The chosen name is read with the Fonts indexer, so it must be one of
                        // FontsWrapper.Fonts.
                        byte proposedFontIndex = FontsWrapper.Fonts[f.FontName].Index; //Retrieve proposed index for font name string
                        byte defaultFontIndex = 0;
                        if (elementParameter.MappedValue != null)
                            defaultFontIndex = FontsWrapper.Fonts.ContainsKey(elementParameter.MappedValue) == true ? FontsWrapper.Fonts[elementParameter.MappedValue].Index : (byte)0; //Retrieve current font mapped value
                        else
                            defaultFontIndex = FontsWrapper.Fonts[elementParameter.Default].Index; //Retrieve font default value

                        byte targetFontIndex = Program._lFont[defaultFontIndex]; //Retrieve original font target index based on current default font index
                        // The offset for the alternate language is the proposed font index minus
                        // the index the default font maps to. For example, if the chosen font is
                        // index 12 and `_lFont` maps the current font to 9, the offset is 3. When
                        // rows are built, the font rows add it back: 9 + 3 = 12. It is stored at
                        // slot `_AltLangIndex`, the element's text found in `_lLang`.
                        Program._lFontOffset[_AltLangIndex] = proposedFontIndex - targetFontIndex; //Font offset is the difference between the proposed font index and the original font index (might be negative)
                        txtValue.Text = FontsWrapper.fontDetails[proposedFontIndex].FontName; //Save new font index
                    }
                    else
                    {
                        // Outside alternate-language view, and for complex-type fields, the font
                        // name is stored directly and shown.
                        SetParameterValue(btnObject, f.FontName);
                        txtValue.Text = f.FontName;
                    }

                    return;
                }
                else if (type == "range") // Open range selection
                {
                    // The dialog starts from the stored value; whatever Value holds when it closes
                    // goes into the box, and TxtValue_TextChanged stores it.
                    var r = new FormElementPropertiesRange
                    {
                        Value = mappedValue
                    };
                    r.ShowDialog();
                    txtValue.Text = r.Value;
                }
                else if (type == "image") // Open image selection
                {
                    // The file dialog starts in the folder of the current bitmap, or in the TFT
                    // folder relative to the project file. Paths are built as Uris, so relative
                    // entries resolve against the project file's location.
                    var ofd = new OpenFileDialog();
                    var projectPath = new Uri(FormMain.Instance.Project.Path);
                    Uri tftPath;
                    // Example: for a project file in C:\A\B\C the folder resolves to C:\A\TFT\, or
                    // to C:\A\TFT\ALT\ in alternate-language view.
                    if (FormMain.Instance.mnuViewAltLanguage.Checked)
                        tftPath = new Uri(projectPath, "..\\..\\TFT\\ALT\\");
                    else
                        tftPath = new Uri(projectPath, "..\\..\\TFT\\");
                    if (mappedValue != null)
                    {
                        if (FormMain.Instance.mnuViewAltLanguage.Checked)
                        {
                            int bmpIndex = Program._lBmp.IndexOf(mappedValue);
                            if ((bmpIndex >= 0) && !string.IsNullOrEmpty(Program._lAltBmp[bmpIndex]))
                            {
                                string mappedValueAltBitmap = Program._lAltBmp[bmpIndex];
                                // Alternate bitmap entries are stored relative to the project
                                // file, so they are resolved the same way as the primary value
                                // below.
                                var absoluteBitmapPath = new Uri(projectPath, mappedValueAltBitmap);
                                ofd.InitialDirectory = Path.GetDirectoryName(absoluteBitmapPath.LocalPath);
                                ofd.FileName = Path.GetFileName(absoluteBitmapPath.LocalPath);
                            }
                            else
                                ofd.InitialDirectory = Path.GetDirectoryName(tftPath.LocalPath);
                        }
                        else
                        {
                            // A stored relative path such as ../../TFT/logo.bmp becomes an
                            // absolute path, so the dialog can preselect its folder and file.
                            var absoluteBitmapPath = new Uri(projectPath, mappedValue);
                            ofd.InitialDirectory = Path.GetDirectoryName(absoluteBitmapPath.LocalPath);
                            ofd.FileName = Path.GetFileName(absoluteBitmapPath.LocalPath);
                        }
                    }
                    else
                    {
                        ofd.InitialDirectory = Path.GetDirectoryName(tftPath.LocalPath);
                    }

                    ofd.Filter = "BMP files|*.bmp";

                    // Cancelling leaves the box unchanged. A chosen file is stored relative to the
                    // project file when both are local paths or both are UNC paths; for example, a
                    // project in C:\A\B\C and a file C:\A\TFT\logo.bmp give ../../TFT/logo.bmp.
                    // Otherwise the absolute local path is stored. Setting the box text raises
                    // TxtValue_PathChanged, which does the storing.
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        var projectUri = new Uri(FormMain.Instance.Project.Path, UriKind.Absolute);
                        var selectedFileUri = new Uri(ofd.FileName, UriKind.Absolute);

                        if (projectUri.IsUnc == selectedFileUri.IsUnc)
                        {
                            var relUri = projectUri.MakeRelativeUri(selectedFileUri); // Make relative path to TFT directory

                            txtValue.Text = relUri.ToString();
                        }
                        else
                        {
                            txtValue.Text = selectedFileUri.LocalPath;
                        }
                    }

                    txtValue.SelectionStart = txtValue.Text.Length;
                    txtValue.ScrollToCaret();
                    txtValue.Refresh();
                }
                else if (type == "text") // Open text input
                {
                    // In alternate-language view the dialog is filled with the translation when
                    // one exists, so the user edits the translation. The result goes into the box,
                    // whose TextChanged handler sends it to _lAltLang or to MappedValue.
                    var t = new FormElementPropertiesText();
                    if (FormMain.Instance.mnuViewAltLanguage.Checked)
                    {
                        int langIndex = Program._lLang.IndexOf(mappedValue);
                        if ((langIndex >= 0) && !string.IsNullOrEmpty(Program._lAltLang[langIndex]))
                            t.Value = Program._lAltLang[langIndex];
                        else
                            t.Value = mappedValue;
                    }
                    else
                        t.Value = mappedValue;
                    t.ShowDialog();
                    txtValue.Text = t.Value;
                }
            }
        }

        /// <summary>
        /// Sets a value based on the parameter settings
        /// elements and complex types can be mixed
        /// </summary>
        private void SetParameterValue(object parameter, string value)
        {
            // Used where a dialog result is stored directly, namely the colour index and the font
            // name; a Tag of any other type is ignored.
            if (parameter is ElementParameter) // Element Parameter
            {
                ((ElementParameter)parameter).MappedValue = value;
            }
            else if (parameter is ComplexTypeParameter) // Complex Type Parameter
            {
                ((ComplexTypeParameter)parameter).Value.Value = value;
            }
        }

        /// <summary>
        /// Text value has been changed
        /// </summary>
        private void TxtValue_TextChanged(object sender, EventArgs e)
        {
            // Stores every change as it is typed, without validation; an invalid value is stored
            // anyway and is only marked by ValidateTextBoxes.
            TextBox txtBox = (TextBox)sender;
            if (txtBox.Tag is ElementParameter) // Element Parameter
            {
                ElementParameter ep = (ElementParameter)txtBox.Tag;
                // Only texts, and a font that follows a text, have alternate-language values;
                // other values are stored as typed in either mode.
                if (FormMain.Instance.mnuViewAltLanguage.Checked && (ep.Type == "text" || (ep.Type == "font" && _AltLangIndex >= 0)))
                {
                    // In this case MappedValue itself is never changed. The typed text goes into
                    // _lAltLang at the slot where MappedValue appears in _lLang, and nothing is
                    // stored when MappedValue is empty or not in the list. bAltLangUpdate flags
                    // that the alternate list changed.
                    if (!string.IsNullOrEmpty(ep.MappedValue))
                    {
                        int langIndex = Program._lLang.IndexOf(ep.MappedValue);
                        if (langIndex >= 0)
                        {
                            Program._lAltLang[langIndex] = txtBox.Text;
                            Program.bAltLangUpdate = true;
                        }
                    }
                }
                else
                {
                    ep.MappedValue = txtBox.Text;
                }
                // A parameter bound to the element's width or height resizes _element at once when
                // the stored value is a whole number: for width, "120" gives Size(120, old
                // height), and a non-number leaves the size alone. When the typed text went to
                // _lAltLang instead, the check reads the unchanged MappedValue.
                if (ep.Variable == "width")
                {
                    int elementWidth;
                    if (int.TryParse(ep.MappedValue, out elementWidth))
                    {
                        _element.Size = new Size(elementWidth, _element.Size.Height);
                    }
                }
                else if (ep.Variable == "height")
                {
                    int elementHeight;
                    if (int.TryParse(ep.MappedValue, out elementHeight))
                    {
                        _element.Size = new Size(_element.Size.Width, elementHeight);
                    }
                }
            }
            else if (txtBox.Tag is ComplexTypeParameter) // Complex Type Parameter
            {
                ComplexTypeParameter ctp = (ComplexTypeParameter)txtBox.Tag;
                // Complex-type fields have no alternate-language handling and no link to the
                // element's size.
                ctp.Value.Value = txtBox.Text;
            }
        }

        /// <summary>
        /// Image path has been changed
        /// </summary>
        private void TxtValue_PathChanged(object sender, EventArgs e)
        {
            // Follows the same steps as TxtValue_TextChanged, but in alternate-language view every
            // image edit goes to _lAltBmp at the slot of the primary path in _lBmp.
            TextBox txtBox = (TextBox)sender;
            if (txtBox.Tag is ElementParameter) // Element Parameter
            {
                ElementParameter ep = (ElementParameter)txtBox.Tag;
                if (FormMain.Instance.mnuViewAltLanguage.Checked)
                {
                    if (!string.IsNullOrEmpty(ep.MappedValue))
                    {
                        int langIndex = Program._lBmp.IndexOf(ep.MappedValue);
                        if (langIndex >= 0)
                        {
                            Program._lAltBmp[langIndex] = txtBox.Text;
                            Program.bAltLangUpdate = true;
                        }
                    }
                }
                else
                {
                    ep.MappedValue = txtBox.Text;
                }
                if (ep.Variable == "width")
                {
                    int elementWidth;
                    if (int.TryParse(ep.MappedValue, out elementWidth))
                    {
                        _element.Size = new Size(elementWidth, _element.Size.Height);
                    }
                }
                else if (ep.Variable == "height")
                {
                    int elementHeight;
                    if (int.TryParse(ep.MappedValue, out elementHeight))
                    {
                        _element.Size = new Size(_element.Size.Width, elementHeight);
                    }
                }
            }
            else if (txtBox.Tag is ComplexTypeParameter) // Complex Type Parameter
            {
                ComplexTypeParameter ctp = (ComplexTypeParameter)txtBox.Tag;
                ctp.Value.Value = txtBox.Text;
            }
        }

        /// <summary>
        /// CheckBox checked Event
        /// </summary>
        private void ChkBox_CheckChanged(object sender, EventArgs e)
        {
            // Stores "True" or "False", capitalised so that AddValuePart's check reads them back
            // as checked and unchecked.
            CheckBox cBox = (CheckBox)sender;
            if (cBox.Tag is ElementParameter) // Element Parameter
            {
                ElementParameter ep = (ElementParameter)cBox.Tag;
                if (cBox.Checked)
                    ep.MappedValue = "True";
                else
                    ep.MappedValue = "False";
            }
            else if (cBox.Tag is ComplexTypeParameter) // Complex Type Parameter
            {
                ComplexTypeParameter ctp = (ComplexTypeParameter)cBox.Tag;
                if (cBox.Checked)
                    ctp.Value.Value = "True";
                else
                    ctp.Value.Value = "False";
            }
        }

        /// <summary>
        /// ComboBox Selected Index has been changed
        /// </summary>
        private void SelectedItemChanged(object sender, EventArgs e)
        {
            // Used only by the choice lists built from descriptions; for example, picking the
            // second item stores "1".
            ComboBox cBox = (ComboBox)sender;
            if (cBox.Tag is ElementParameter) // Element Parameter
            {
                ElementParameter ep = (ElementParameter)cBox.Tag;
                // Stores the position, not the item text, matching how AddValuePart reads it back.
                ep.MappedValue = cBox.SelectedIndex.ToString();
            }
            else if (cBox.Tag is ComplexTypeParameter) // Complex Type Parameter
            {
                ComplexTypeParameter ctp = (ComplexTypeParameter)cBox.Tag;
                ctp.Value.Value = cBox.SelectedIndex.ToString();
            }
        }

        /// <summary>
        /// Adds the parameter variable section or attach the variable to a external class
        /// Elements and complex types are processed differently.
        /// </summary>
        /// <param name="type">Variable string</param>
        /// <param name="mappedVariable">Mapped variable string</param>
        /// <param name="parameter">The parameter that is attached to the UI. Type: ElementParameter or ComplexTypeParameter</param>
        private void AddVariablePart(string type, string mappedVariable, object parameter)
        {
            // The variable cell binds MappedVariable, or the field's Variable, apart from the
            // value cell; it is anchored to fill the fifth column.
            ComboBox variableComboBox = new ComboBox()
            {
                Tag = parameter,
                Width = 110,
                Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right)
            };
            // Handlers are attached before Text is set below, so that assignment raises
            // CmbVariables_TextChanged, which validates the name and writes it back.
            variableComboBox.SelectedIndexChanged += CmbVariables_SelectedIndexChanged;
            variableComboBox.TextChanged += CmbVariables_TextChanged;
            variableComboBox.DropDown += CmbVariables_DropDown;
            // Items start empty; CmbVariables_DropDown fills them each time the list opens.
            variableComboBox.Sorted = true;

            bool epComplexType = false;

            if (parameter is ElementParameter) // Element Parameter
            {
                epComplexType = ((ElementParameter)parameter).ComplexType != null;
            }
            else if (parameter is ComplexTypeParameter) // Complex Type Parameter
            {
                epComplexType = false;
            }

            // Only int, bool, float, color, lreal and text parameters that are not complex types
            // can bind a variable; any other parameter gets a disabled box that still shows the
            // stored name.
            if (epComplexType ||
               (string.IsNullOrEmpty(type)) ||
               (Array.Find(_typesVariables, t => t == type.ToLower()) == null))
            {
                variableComboBox.Enabled = false;
            }

            variableComboBox.Text = mappedVariable;

            // color in red, if value is invalid
            ValidateVariable(variableComboBox);

            // Added last in the row, so it lands in the fifth column.
            tabVariables.Controls.Add(variableComboBox);
        }

        /// <summary>
        /// Refills the variable combobox with the variables that match the parameter's type.
        /// </summary>
        private void CmbVariables_DropDown(object sender, EventArgs e)
        {
            ComboBox cb = sender as ComboBox;
            if (cb == null)
            {
                return;
            }
            // clear older item list, because more variables can have been added
            cb.Items.Clear();
            // The type comes from the element parameter or the complex field; a Tag of neither
            // kind gives a null type and an empty list.
            ElementParameter elementParameter = cb.Tag as ElementParameter;
            string parameterType = elementParameter != null ? elementParameter.Type : (cb.Tag as ComplexTypeParameter)?.Field.Type;
            cb.Items.AddRange(GetMatchingVariableNames(parameterType));
            if (elementParameter == null)
                return;
            // Extras from the project options are appended after the type's own names and sorted
            // in with them; "Current State" is matched ignoring case, "Current Value" exactly.
            if (_project.EnableBoolMultipleState)
                if (_element.Name.Equals("Button") || _element.Name.Equals("Multiple Status"))
                    if (elementParameter.Name.Equals("Current State", StringComparison.OrdinalIgnoreCase))
                        cb.Items.AddRange(GetMatchingVariableNames("bool"));
            if (_project.EnableIntProcessValue)
                if (_element.Name.Equals("Process Value") && elementParameter.Name.Equals("Current Value"))
                    cb.Items.AddRange(GetMatchingVariableNames("int"));
        }

        /// <summary>
        /// Turns the result of GetVariablesOfObleDexType into display names. A null type, or one
        /// outside _typesVariables, returns an empty array without touching the project.
        /// </summary>
        private string[] GetMatchingVariableNames(string type)
        {
            List<string> matchingVariableNames = new List<string>();

            if (!string.IsNullOrEmpty(type) &&
                (Array.Find(_typesVariables, t => t == type.ToLower()) != null))
            {
                List<Variable> matchingVariables = GetVariablesOfObleDexType(type);

                foreach (Variable v in matchingVariables)
                {
                    // Array variables are recognised by "ARRAY" in their type and cast to
                    // VariableArray, so the display name comes from that class.
                    if (v.Type.Contains("ARRAY"))
                    {
                        VariableArray va = (VariableArray)v;
                        matchingVariableNames.Add(va.DisplayName);
                    }
                    else
                    {
                        matchingVariableNames.Add(v.DisplayName);
                    }
                }
            }

            return matchingVariableNames.ToArray();
        }

        /// <summary>
        /// Maps an ObleDex type to the variable types it accepts, ignoring case, and returns the
        /// project's global variables of those types. Plain variables match on Type and arrays on
        /// their BaseType, so an array of REAL is listed for a float parameter. These lists are
        /// narrower than in IsExpressionOfObleDexType: int lists only INT variables, while
        /// validation also accepts FINT.
        /// </summary>
        public List<Variable> GetVariablesOfObleDexType(string type)
        {
            Dictionary<string, List<string>> validTypes = new Dictionary<string, List<string>>();
            validTypes["lreal"] = new List<string>() { "lreal", "real", "fint" };
            validTypes["float"] = new List<string>() { "real", "fint" };
            validTypes["bool"] = new List<string>() { "bool" };
            validTypes["int"] = new List<string>() { "int" };
            validTypes["color"] = new List<string>() { "int", "byte" };

            List<Variable> matchedVariables = new List<Variable>();

            // "text" is compared case-sensitively and matches variables whose Type starts with
            // "?STRING?".
            if (type.Equals("text"))
            {
                matchedVariables.AddRange(_project.GlobalVariables.Where(v => v.Type.StartsWith("?STRING?")));
            }
            else
            {
                // The type must be one of the five keys above, or the dictionary lookup throws
                // when the query runs; GetMatchingVariableNames passes only types from
                // _typesVariables.
                matchedVariables.AddRange(_project.GlobalVariables.Where(v => validTypes[type.ToLower()].Contains(v.Type.ToLower())));
                matchedVariables.AddRange(_project.GlobalVariables.Where(v => v is VariableArray && validTypes[type.ToLower()].Contains(((VariableArray)v).BaseType.ToLower())));
            }

            return matchedVariables;
        }

        /// <summary>
        /// Asks the project's expression resolver for the type of an expression, such as a variable
        /// name, and checks it against the types the ObleDex type accepts. Empty input returns
        /// false.
        /// </summary>
        public bool IsExpressionOfObleDexType(string expression, string obledexType)
        {
            if (string.IsNullOrEmpty(expression) || string.IsNullOrEmpty(obledexType))
            {
                return false;
            }

            // A project without its DCP has no resolver: no expression resolves there.
            string varType = _project.ExpressionResolver?.GetExpressionType(expression) ?? string.Empty;

            Dictionary<string, List<string>> validTypes = new Dictionary<string, List<string>>();
            validTypes["lreal"] = new List<string>() { "lreal", "real", "fint" };
            validTypes["float"] = new List<string>() { "real", "fint" };
            validTypes["bool"] = new List<string>() { "bool" };
            validTypes["int"] = new List<string>() { "int", "fint" };
            validTypes["color"] = new List<string>() { "int", "byte", "fint" };
            validTypes["var"] = new List<string>() { "byte", "bool", "int", "fint", "lreal", "real" };
            validTypes["text"] = new List<string>() { "int", "fint", "lreal", "real", "text" };

            // Example: an "Int" parameter lower-cases to "int", and an expression resolving to
            // "FINT" lower-cases to "fint", which is in the int list, so it is accepted. text also
            // accepts numeric types, and a "?STRING?" result passes only for text, compared
            // case-sensitively on the resolver's value.
            obledexType = obledexType.ToLower();
            if (validTypes.ContainsKey(obledexType) && validTypes[obledexType].Contains(varType.ToLower()))
            {
                return true;
            }
            else if (obledexType.Equals("text") && varType.StartsWith("?STRING?"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if combobox has a valid entry. If not colorize it in red.
        /// </summary>
        /// <param name="cmbVariables">The combobox that should be checked</param>
        /// <returns>true if valid</returns>
        private bool ValidateVariable(ComboBox cmbVariables)
        {
            // Empty text returns false before any colouring, so an empty box keeps its previous
            // background.
            string expression = cmbVariables.Text;

            if (string.IsNullOrEmpty(expression))
            {
                return false;
            }

            bool isValid = false;

            ElementParameter elementParameter = cmbVariables.Tag as ElementParameter;
            string parameterType = elementParameter != null ? elementParameter.Type : (cmbVariables.Tag as ComplexTypeParameter)?.Field.Type;
            // The expected type comes from the element parameter or from the complex field.
            if (IsExpressionOfObleDexType(expression, parameterType))
            {
                isValid = true;
            }

            // Some elements accept a second variable type when project options enable it. "Current
            // State" on Button or Multiple Status may bind a bool, and "Current Value" on Process
            // Value may bind an int. CmbVariables_DropDown offers the same extras in the
            // dropdown.
            if (!isValid && elementParameter != null)
            {
                if (_project.EnableBoolMultipleState)
                    if (_element.Name.Equals("Button") || _element.Name.Equals("Multiple Status"))
                        if (elementParameter.Name.Equals("Current State", StringComparison.OrdinalIgnoreCase) && IsExpressionOfObleDexType(expression, "bool"))
                            isValid = true;
                if (_project.EnableIntProcessValue)
                    if (_element.Name.Equals("Process Value") && elementParameter.Name.Equals("Current Value") && IsExpressionOfObleDexType(expression, "int"))
                        isValid = true;
            }

            cmbVariables.Text = expression;

            // An invalid name turns the box red; a valid one gets the control's default
            // background, not the White set by the selection handlers.
            if (!isValid && !string.IsNullOrEmpty(expression))
            {
                cmbVariables.BackColor = Color.Red;
            }
            else
            {
                cmbVariables.BackColor = DefaultBackColor;
            }
            return isValid;
        }

        /// <summary>
        /// SelectedIndex of a combobox for variables has changed. Set mapped variables.
        /// </summary>
        private void ComboboxVariables_SelectedIndexChanged(object sender, EventArgs e)
        {
            // For var cells, a name picked from the list is stored in MappedValue without another
            // validation.
            ComboBox cmbVariables = (ComboBox)sender;
            if (cmbVariables.Tag is ElementParameter) // Element Parameter
            {
                ElementParameter ep = (ElementParameter)cmbVariables.Tag;
                ep.MappedValue = cmbVariables.SelectedItem.ToString();
            }
            else if (cmbVariables.Tag is ComplexTypeParameter) // Complex Type Parameter
            {
                ComplexTypeParameter ctp = (ComplexTypeParameter)cmbVariables.Tag;
                ctp.Value.Value = cmbVariables.SelectedItem.ToString();
            }
            if (cmbVariables.BackColor != Color.White)
                cmbVariables.BackColor = Color.White;
        }

        /// <summary>
        /// Text of a combobox for variables has changed. Set mapped variables.
        /// </summary>
        private void ComboboxVariables_TextChanged(object sender, EventArgs e)
        {
            // Typed text is stored only while it validates, so a half-typed name leaves the last
            // valid value in place and the box red.
            ComboBox cmbVariables = (ComboBox)sender;

            if (ValidateVariable(cmbVariables))
            {
                if (cmbVariables.Tag is ElementParameter) // Element Parameter
                {
                    ElementParameter ep = (ElementParameter)cmbVariables.Tag;
                    ep.MappedValue = cmbVariables.Text;
                }
                else if (cmbVariables.Tag is ComplexTypeParameter) // Complex Type Parameter
                {
                    ComplexTypeParameter ctp = (ComplexTypeParameter)cmbVariables.Tag;
                    ctp.Value.Value = cmbVariables.Text;
                }

                if (cmbVariables.BackColor != Color.White)
                    cmbVariables.BackColor = Color.White;
            }
        }

        private void CmbVariables_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The variable-cell counterpart: the picked name goes into MappedVariable or the
            // field's Variable.
            ComboBox cmbVariables = (ComboBox)sender;
            if (cmbVariables.Tag is ElementParameter) // Element Parameter
            {
                ElementParameter ep = (ElementParameter)cmbVariables.Tag;
                ep.MappedVariable = cmbVariables.SelectedItem.ToString();
            }
            else if (cmbVariables.Tag is ComplexTypeParameter) // Complex Type Parameter
            {
                ComplexTypeParameter ctp = (ComplexTypeParameter)cmbVariables.Tag;
                ctp.Value.Variable = cmbVariables.SelectedItem.ToString();
            }

            if (cmbVariables.BackColor != Color.White)
                cmbVariables.BackColor = Color.White;
        }

        private void CmbVariables_TextChanged(object sender, EventArgs e)
        {
            // Unlike the var cell, the variable cell stores what is typed even when it is invalid;
            // ValidateVariable only colours it.
            ComboBox cmbVariables = (ComboBox)sender;

            ValidateVariable(cmbVariables);

            if (cmbVariables.Tag is ElementParameter) // Element Parameter
            {
                ElementParameter ep = (ElementParameter)cmbVariables.Tag;
                ep.MappedVariable = cmbVariables.Text;
            }
            else if (cmbVariables.Tag is ComplexTypeParameter) // Complex Type Parameter
            {
                ComplexTypeParameter ctp = (ComplexTypeParameter)cmbVariables.Tag;
                ctp.Value.Variable = cmbVariables.Text;
            }
        }

        /// <summary>
        /// Checks if the value for the textbox is valid
        /// </summary>
        private bool IsValidValue(string value, string type)
        {
            // The try block turns any parse exception, such as one from the range case, into
            // false.
            try
            {
                // A null type, and any type without a case below (text, image, var and others),
                // accepts every value.
                if (type != null)
                {
                    switch (type)
                    {
                        case "int":
                            int resultInt;
                            return int.TryParse(value, out resultInt);

                        case "bool":
                            // Accepts "1", "0" and any casing of true/false. The checkbox of
                            // AddValuePart treats only "True" and "true" as checked.
                            return value == "1" || value == "0" || value.ToLower() == "true" || value.ToLower() == "false";

                        case "float":
                            float resultFloat;
                            // Float and lreal parse with a new NumberFormatInfo, whose decimal
                            // separator is "." whatever the culture, so "1.5" passes and "1,5"
                            // fails; int parses with the current culture.
                            return float.TryParse(value, NumberStyles.Float,
                                                  new NumberFormatInfo(), out resultFloat);

                        case "lreal":
                            double resultDouble;
                            return double.TryParse(value, NumberStyles.Float,
                                                   new NumberFormatInfo(), out resultDouble);

                        // Color must be a whole number from 0 to 215. Byte parsing rejects
                        // negatives and values above 255, and "216" then fails the range check.
                        case "color":
                            byte resultColor;
                            if (byte.TryParse(value, out resultColor))
                            {
                                if (resultColor >= 0 && resultColor <= 215)
                                    return true;
                            }
                            return false;

                        // Font values must be exact keys of FontsWrapper.Fonts.
                        case "font":
                            return FontsWrapper.Fonts.ContainsKey(value);

                        case "range":
                            // Range needs exactly two numbers separated by ';', with the first not
                            // above the second: "0;100" and "5;5" pass, "100;0" fails, and "a;1"
                            // throws inside float.Parse and is caught as false.
                            string[] range = value.Split(';');
                            if (range.Length == 2)
                            {
                                var from = float.Parse(range[0], new NumberFormatInfo());
                                var to = float.Parse(range[1], new NumberFormatInfo());

                                if (from <= to)
                                {
                                    return true;
                                }
                            }
                            return false;

                        default:
                            return true;
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Get Color from String only if the string has a valid colour value
        /// </summary>
        private Color GetColorFromString(string value)
        {
            // A value typed into the colour box is stored as typed; one that is no palette index
            // leaves the button its default colour.
            byte b;
            // Example: "3" gives PaletteByIndex[3] when that key exists, while "abc", "300" or an
            // index missing from the palette give Color.Empty.
            Color color;
            if (byte.TryParse(value, out b) && ObjectsAPI.PaletteByIndex.TryGetValue(b, out color))
                return color;
            return Color.Empty;
        }

        #region Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposing components releases the ToolTips added by AddLabel; the child controls are
            // released by base.Dispose.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            tabVariables = new TableLayoutPanel();
            SuspendLayout();
            // 
            // tabVariables
            // 
            tabVariables.AutoSize = true;
            tabVariables.BackColor = System.Drawing.Color.White;
            tabVariables.CellBorderStyle = TableLayoutPanelCellBorderStyle.Single;
            tabVariables.ColumnCount = 5;
            tabVariables.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 15.0F));
            tabVariables.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 7.0F));
            tabVariables.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 9.0F));
            tabVariables.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 27.0F));
            tabVariables.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 42.0F));
            tabVariables.Dock = DockStyle.Fill;
            tabVariables.Location = new System.Drawing.Point(0, 0);
            tabVariables.Name = "tabVariables";
            tabVariables.RowCount = 1;
            tabVariables.RowStyles.Add(new RowStyle());
            tabVariables.Size = new System.Drawing.Size(780, 140);
            tabVariables.TabIndex = 5;
            // 
            // PropertiesTable
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tabVariables);
            Name = "PropertiesTable";
            Size = new System.Drawing.Size(780, 140);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion Designer

        #endregion Methods
    }
}
