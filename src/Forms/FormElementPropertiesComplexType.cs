/*
 * Opens a dialog that edits one row of a complex type. The constructor first completes each row
 * field from the type's definition of the same name, then builds a PropertiesTable over the row
 * and sizes the window to fit it. Closing is refused while any text box fails validation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObleDex.Classes;
using ObleDex.Controls;

namespace ObleDex.Forms
{
    /// <summary>
    /// Edits one row of a complex type. The table writes straight into the row's values, so the
    /// dialog only has to keep itself open while a value is invalid.
    /// </summary>
    public class FormElementPropertiesComplexType : Form
    {
        private IContainer components;
        private PropertiesTable _propertiesTable;
        private Button btnClose;

        public FormElementPropertiesComplexType(ComplexType complexType, Dictionary<ComplexTypeField, ComplexTypeFieldValue> fields, Project project)
        {
            InitializeComponent();

            // Rows read from a project file know only their field names; the type gives the rest.
            foreach (ComplexTypeField field in fields.Keys)
            {
                // Fields are matched by name only. The row's key objects are changed in place, so
                // the same dictionary handed to the table carries the completed fields.
                ComplexTypeField definition = complexType.Fields.Find(f => f.Name == field.Name);
                field.Type = definition.Type;
                field.Default = definition.Default;
                field.Description = definition.Description;
            }

            _propertiesTable = new PropertiesTable(project, fields)
            {
                AutoSize = true,
                Dock = DockStyle.Top
            };
            Controls.Add(_propertiesTable);

            Text = complexType.Name;
            // The height is the table's preferred height plus the Close button docked at the
            // bottom, so every row shows without scrolling.
            ClientSize = new Size(620, _propertiesTable.PreferredSize.Height + btnClose.Height);
        }

        private void FormElementPropertiesComplexType_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This runs on every way of closing, Escape included.
            if (!_propertiesTable.ValidateTextBoxes())
                e.Cancel = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            btnClose = new Button();
            SuspendLayout();
            // 
            // btnClose
            // 
            btnClose.DialogResult = DialogResult.OK;
            btnClose.Dock = DockStyle.Bottom;
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(75, 25);
            btnClose.TabIndex = 1;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            // 
            // FormElementPropertiesComplexType
            // 
            CancelButton = btnClose;
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormElementPropertiesComplexType";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            FormClosing += new FormClosingEventHandler(FormElementPropertiesComplexType_FormClosing);
            ResumeLayout(false);
        }
    }
}
