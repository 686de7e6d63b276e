/*
 * Edits an array parameter whose rows are field-to-value dictionaries held in its
 * MappedComplexType list. The list box shows one numbered entry per row. Add, delete and move
 * change that list in place and then rebuild the entries. Edit opens a complex-type dialog on the
 * selected row. Every change goes straight into the parameter, with no cancel step.
 */
using ObleDex.Controls;
using ObleDex.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ObleDex.Classes;

namespace ObleDex.Forms
{
    public class FormElementPropertiesArray : Form
    {
        private ElementParameter _parameter;
        private Project _project;

        private IContainer components;
        private ListBox lstItems;
        private Button btnAdd;
        private Button btnDelete;
        private Button btnMoveUp;
        private Button btnMoveDown;
        private Button btnEdit;

        /// <summary>
        /// Opens window for editing element array of parameters.
        /// </summary>
        public FormElementPropertiesArray(ElementParameter parameter, Project project)
        {
            _parameter = parameter;
            _project = project;

            InitializeComponent();

            LoadItems();
        }

        /// <summary>
        /// Loads rows to listbox.
        /// </summary>
        private void LoadItems()
        {
            // Clearing the items also clears the list box selection, so no row is selected after
            // any change.
            lstItems.Items.Clear();

            // Labels are numbered from 1: three rows show the ArrayItem text formatted with 1, 2
            // and 3.
            for (int i = 1; i <= _parameter.MappedComplexType.Count; i++)
                lstItems.Items.Add(string.Format(Translations.ArrayItem, i));
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            // The new row is built from the parameter's ComplexType and appended at the end.
            _parameter.MappedComplexType.Add(ComplexType.CreateNewRow(_parameter.ComplexType));

            LoadItems();
        }

        private void BtnDelete_Click(object sender, EventArgs e)
        {
            // An index of -1 means nothing is selected, and the button then does nothing.
            int index = lstItems.SelectedIndex;
            if (index >= 0)
            {
                _parameter.MappedComplexType.RemoveAt(index);

                LoadItems();
            }
        }

        private void BtnEdit_Click(object sender, EventArgs e)
        {
            int index = lstItems.SelectedIndex;
            if (index >= 0)
            {
                Dictionary<ComplexTypeField, ComplexTypeFieldValue> data = _parameter.MappedComplexType[index];

                // Link fields with ComplexType.
                foreach (KeyValuePair<ComplexTypeField, ComplexTypeFieldValue> field in data)
                {
                    // Each row key is matched by name to a field of ComplexType. That field's
                    // default, description, field and type are copied onto the key, so the dialog
                    // works from the current definitions.
                    ComplexTypeField correspondingField = _parameter.ComplexType.Fields.Find((f) => { return f.Name == field.Key.Name; });

                    field.Key.Default = correspondingField.Default;
                    field.Key.Description = correspondingField.Description;
                    field.Key.Field = correspondingField.Field;
                    field.Key.Type = correspondingField.Type;
                }

                // The dialog edits the row dictionary directly, and its result is not read.
                FormElementPropertiesComplexType form = new FormElementPropertiesComplexType(_parameter.ComplexType, data, _project);
                form.ShowDialog();
                form.Dispose();
            }
        }

        private void BtnMoveUp_Click(object sender, EventArgs e)
        {
            int index = lstItems.SelectedIndex;
            // The first row cannot move up. Example: with rows A, B, C and B selected, removing
            // index 1 and inserting at 0 gives B, A, C.
            if (index > 0)
            {
                Dictionary<ComplexTypeField, ComplexTypeFieldValue> replace = _parameter.MappedComplexType[index];
                _parameter.MappedComplexType.RemoveAt(index);
                _parameter.MappedComplexType.Insert(index - 1, replace);

                LoadItems();
            }
        }

        private void BtnMoveDown_Click(object sender, EventArgs e)
        {
            int index = lstItems.SelectedIndex;
            // The last row cannot move down.
            if (index >= 0 && index < _parameter.MappedComplexType.Count - 1)
            {
                Dictionary<ComplexTypeField, ComplexTypeFieldValue> replace = _parameter.MappedComplexType[index];
                _parameter.MappedComplexType.RemoveAt(index);
                _parameter.MappedComplexType.Insert(index + 1, replace);

                LoadItems();
            }
        }

        private void FormElementPropertiesArray_KeyDown(object sender, KeyEventArgs e)
        {
            // Only Escape closes this dialog; Return is left to the focused control.
            if (e.KeyCode == Keys.Escape)
                Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormElementPropertiesArray));
            lstItems = new ListBox();
            btnAdd = new Button();
            btnDelete = new Button();
            btnMoveUp = new Button();
            btnMoveDown = new Button();
            btnEdit = new Button();
            SuspendLayout();
            // 
            // lstItems
            // 
            lstItems.FormattingEnabled = true;
            resources.ApplyResources(lstItems, "lstItems");
            lstItems.Name = "lstItems";
            lstItems.KeyDown += new KeyEventHandler(FormElementPropertiesArray_KeyDown);
            // 
            // btnAdd
            // 
            resources.ApplyResources(btnAdd, "btnAdd");
            btnAdd.Name = "btnAdd";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += new EventHandler(BtnAdd_Click);
            btnAdd.KeyDown += new KeyEventHandler(FormElementPropertiesArray_KeyDown);
            // 
            // btnDelete
            // 
            resources.ApplyResources(btnDelete, "btnDelete");
            btnDelete.Name = "btnDelete";
            btnDelete.UseVisualStyleBackColor = true;
            btnDelete.Click += new EventHandler(BtnDelete_Click);
            btnDelete.KeyDown += new KeyEventHandler(FormElementPropertiesArray_KeyDown);
            // 
            // btnMoveUp
            // 
            resources.ApplyResources(btnMoveUp, "btnMoveUp");
            btnMoveUp.Name = "btnMoveUp";
            btnMoveUp.UseVisualStyleBackColor = true;
            btnMoveUp.Click += new EventHandler(BtnMoveUp_Click);
            btnMoveUp.KeyDown += new KeyEventHandler(FormElementPropertiesArray_KeyDown);
            // 
            // btnMoveDown
            // 
            resources.ApplyResources(btnMoveDown, "btnMoveDown");
            btnMoveDown.Name = "btnMoveDown";
            btnMoveDown.UseVisualStyleBackColor = true;
            btnMoveDown.Click += new EventHandler(BtnMoveDown_Click);
            btnMoveDown.KeyDown += new KeyEventHandler(FormElementPropertiesArray_KeyDown);
            // 
            // btnEdit
            // 
            resources.ApplyResources(btnEdit, "btnEdit");
            btnEdit.Name = "btnEdit";
            btnEdit.UseVisualStyleBackColor = true;
            btnEdit.Click += new EventHandler(BtnEdit_Click);
            btnEdit.KeyDown += new KeyEventHandler(FormElementPropertiesArray_KeyDown);
            // 
            // FormElementPropertiesArray
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(btnMoveDown);
            Controls.Add(btnMoveUp);
            Controls.Add(btnEdit);
            Controls.Add(btnDelete);
            Controls.Add(btnAdd);
            Controls.Add(lstItems);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormElementPropertiesArray";
            ShowInTaskbar = false;
            KeyDown += new KeyEventHandler(FormElementPropertiesArray_KeyDown);
            ResumeLayout(false);
        }
    }
}
