/*
 * Imports displays and frames from a chosen visualization XML file. LoadFile parses the file,
 * rebuilds each display and frame against the elements the project's libraries offer, and lists
 * them all checked. ImportChecked then appends the checked ones to the project's Displays or
 * Frames and clears the list. Frames are held as Display objects and are told apart only by each
 * listed item's IsFrame flag. The Import button imports and then closes the form.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using ObleDex.Classes;
using ObleDex.Classes.Converters;

namespace ObleDex.Forms
{
    /// <summary>
    /// Imports displays and frames from another visualization file into the project. Their
    /// elements are resolved against this project's libraries.
    /// </summary>
    public class FormImport : Form
    {
        private Project _project;

        private IContainer components;
        private Button btnOpen;
        private TextBox txtFile;
        private CheckedListBox lstItems;
        private Button btnSelectAll;
        private Button btnImport;
        private Button btnClose;
        private OpenFileDialog ofdFile;

        public FormImport(Project project)
        {
            _project = project;

            InitializeComponent();
        }

        /// <summary>
        /// Lists the displays and frames of the chosen file, all of them checked. A file whose
        /// elements are not in the project's libraries lists nothing and shows the reason.
        /// </summary>
        public void LoadFile(string path)
        {
            txtFile.Text = path;
            // The list is cleared before parsing, so a file that fails to load leaves it empty
            // rather than showing the previous file's items.
            lstItems.Items.Clear();

            try
            {
                XmlDocument document = new XmlDocument();
                document.Load(path);

                List<Element> availableElements = _project.GetAvailableElements();
                // Items are gathered first and listed only after both loops finish, so an
                // exception in any conversion lists nothing from the file.
                var items = new List<ImportItem>();

                // Both paths are relative to the root element, and displays are listed before
                // frames.
                foreach (XmlNode displayNode in document.DocumentElement.SelectNodes("Displays/Display"))
                {
                    items.Add(new ImportItem(DisplayConverter.FromXml(displayNode, availableElements), false));
                }

                foreach (XmlNode frameNode in document.DocumentElement.SelectNodes("Frames/Frame"))
                {
                    items.Add(new ImportItem(FrameConverter.FromXml(frameNode, availableElements), true));
                }

                items.ForEach(i => lstItems.Items.Add(i, true));
            }
            catch (Exception ex)
            {
                // Any failure, whether in reading, XML parsing or conversion, ends in a message
                // box showing the exception text.
                MessageBox.Show(this, ex.Message, "Import", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Adds the checked displays and frames to the end of the project's lists.
        /// </summary>
        public void ImportChecked()
        {
            // The checked items are the parsed objects themselves and are added as they are.
            // Loading the same file again parses new objects, so importing it again adds them
            // again.
            foreach (ImportItem item in lstItems.CheckedItems)
            {
                if (item.IsFrame)
                    _project.Frames.Add(item.Display);
                else
                    _project.Displays.Add(item.Display);
            }

            // Clearing the list keeps a second ImportChecked call from adding the same items
            // again.
            lstItems.Items.Clear();
        }

        private void BtnOpen_Click(object sender, EventArgs e)
        {
            if (ofdFile.ShowDialog(this) == DialogResult.OK)
                LoadFile(ofdFile.FileName);
        }

        private void BtnSelectAll_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < lstItems.Items.Count; i++)
                lstItems.SetItemChecked(i, true);
        }

        private void BtnImport_Click(object sender, EventArgs e)
        {
            ImportChecked();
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
            btnOpen = new Button();
            txtFile = new TextBox();
            lstItems = new CheckedListBox();
            btnSelectAll = new Button();
            btnImport = new Button();
            btnClose = new Button();
            ofdFile = new OpenFileDialog();
            SuspendLayout();
            // 
            // txtFile
            // 
            txtFile.Location = new Point(12, 14);
            txtFile.Name = "txtFile";
            txtFile.ReadOnly = true;
            txtFile.Size = new Size(300, 20);
            txtFile.TabIndex = 0;
            // 
            // btnOpen
            // 
            btnOpen.Location = new Point(318, 12);
            btnOpen.Name = "btnOpen";
            btnOpen.Size = new Size(90, 25);
            btnOpen.TabIndex = 1;
            btnOpen.Text = "Open file...";
            btnOpen.UseVisualStyleBackColor = true;
            btnOpen.Click += new EventHandler(BtnOpen_Click);
            // 
            // lstItems
            // 
            lstItems.CheckOnClick = true;
            lstItems.Location = new Point(12, 44);
            lstItems.Name = "lstItems";
            lstItems.Size = new Size(396, 214);
            lstItems.TabIndex = 2;
            // 
            // btnSelectAll
            // 
            btnSelectAll.Location = new Point(12, 266);
            btnSelectAll.Name = "btnSelectAll";
            btnSelectAll.Size = new Size(90, 25);
            btnSelectAll.TabIndex = 3;
            btnSelectAll.Text = "Select all";
            btnSelectAll.UseVisualStyleBackColor = true;
            btnSelectAll.Click += new EventHandler(BtnSelectAll_Click);
            // 
            // btnImport
            // 
            btnImport.Location = new Point(237, 266);
            btnImport.Name = "btnImport";
            btnImport.Size = new Size(90, 25);
            btnImport.TabIndex = 4;
            btnImport.Text = "Import";
            btnImport.UseVisualStyleBackColor = true;
            btnImport.Click += new EventHandler(BtnImport_Click);
            // 
            // btnClose
            // 
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(333, 266);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(75, 25);
            btnClose.TabIndex = 5;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            // 
            // ofdFile
            // 
            ofdFile.Filter = "Visualization files (*-visualization.xml)|*-visualization.xml|XML files (*.xml)|*.xml";
            ofdFile.Title = "Import displays and frames";
            // 
            // FormImport
            // 
            CancelButton = btnClose;
            ClientSize = new Size(420, 303);
            Controls.Add(txtFile);
            Controls.Add(btnOpen);
            Controls.Add(lstItems);
            Controls.Add(btnSelectAll);
            Controls.Add(btnImport);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormImport";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Import displays and frames";
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// One display or frame of the chosen file, as listed.
        /// </summary>
        private class ImportItem
        {
            public ImportItem(Display display, bool isFrame)
            {
                Display = display;
                IsFrame = isFrame;
            }

            public Display Display { get; private set; }

            public bool IsFrame { get; private set; }

            public override string ToString()
            {
                // For example, a frame named Header that is 800 by 60 is listed as "Frame: Header
                // (800x60)".
                return string.Format(IsFrame ? "Frame: {0} ({1}x{2})" : "Display: {0} ({1}x{2})", Display.Name, Display.Size.Width, Display.Size.Height);
            }
        }
    }
}
