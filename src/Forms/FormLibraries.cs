/*
 * Manages the project's library list in a dialog. AddLibrary loads a library file through
 * ProjectConverter, registers its wrapper with ObjectsAPI and appends the library to the project.
 * RemoveLibrary refuses any library whose elements are placed on a display or frame. Both methods
 * end by rebuilding the list box from _project.Libraries, and the Format handler shows each entry
 * as its name and path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ObleDex.Classes;
using ObleDex.Classes.Converters;

namespace ObleDex.Forms
{
    /// <summary>
    /// Lists the project's element libraries; adds one from its XML file or removes one.
    /// </summary>
    public class FormLibraries : Form
    {
        private Project _project;

        private IContainer components;
        private ListBox lstLibraries;
        private Button btnAdd;
        private Button btnRemove;
        private Button btnClose;
        private OpenFileDialog ofdLibrary;

        public FormLibraries(Project project)
        {
            _project = project;

            InitializeComponent();

            LoadItems();
        }

        /// <summary>
        /// Loads the library as the project loads its libraries and registers its wrapper.
        /// </summary>
        public void AddLibrary(string path)
        {
            try
            {
                Library library = ProjectConverter.LoadLibrary(path);
                // The wrapper is registered before the library joins the project. If loading
                // throws, neither step runs, and the list is still rebuilt after the message.
                ObjectsAPI.AddLibrary(library.Wrapper);
                _project.Libraries.Add(library);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Libraries", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            LoadItems();
        }

        /// <summary>
        /// A library whose elements are placed on a display or frame stays: without it the saved
        /// project would not open again.
        /// </summary>
        public void RemoveLibrary(Library library)
        {
            // Displays and frames are searched together. An element counts as used when its
            // FullName equals the FullName of any element in the library, and only the first user
            // found is named in the warning.
            Display user = _project.Displays.Concat(_project.Frames)
                .FirstOrDefault(d => d.Elements.Exists(e => library.Elements.Exists(l => l.FullName == e.FullName)));
            if (user != null)
            {
                MessageBox.Show(this, string.Format("The library {0} is used by {1} and cannot be removed.", library.Name, user.Name), "Libraries", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            _project.Libraries.Remove(library);

            LoadItems();
        }

        private void LoadItems()
        {
            lstLibraries.Items.Clear();
            _project.Libraries.ForEach(l => lstLibraries.Items.Add(l));
        }

        /// <summary>
        /// This runs for each item because FormattingEnabled is set. For example, a library named
        /// Pumps with the path pumps.xml shows as "Pumps (pumps.xml)".
        /// </summary>
        private void LstLibraries_Format(object sender, ListControlConvertEventArgs e)
        {
            Library library = (Library)e.ListItem;
            e.Value = string.Format("{0} ({1})", library.Name, library.Path);
        }

        private void BtnAdd_Click(object sender, EventArgs e)
        {
            if (ofdLibrary.ShowDialog(this) == DialogResult.OK)
                AddLibrary(ofdLibrary.FileName);
        }

        private void BtnRemove_Click(object sender, EventArgs e)
        {
            Library library = lstLibraries.SelectedItem as Library;
            // With no selection, Remove does nothing.
            if (library != null)
                RemoveLibrary(library);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            lstLibraries = new ListBox();
            btnAdd = new Button();
            btnRemove = new Button();
            btnClose = new Button();
            ofdLibrary = new OpenFileDialog();
            SuspendLayout();
            // 
            // lstLibraries
            // 
            lstLibraries.FormattingEnabled = true;
            lstLibraries.Location = new Point(12, 12);
            lstLibraries.Name = "lstLibraries";
            lstLibraries.Size = new Size(320, 160);
            lstLibraries.TabIndex = 0;
            lstLibraries.Format += new ListControlConvertEventHandler(LstLibraries_Format);
            // 
            // btnAdd
            // 
            btnAdd.Location = new Point(338, 12);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new Size(90, 25);
            btnAdd.TabIndex = 1;
            btnAdd.Text = "Add...";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += new EventHandler(BtnAdd_Click);
            // 
            // btnRemove
            // 
            btnRemove.Location = new Point(338, 43);
            btnRemove.Name = "btnRemove";
            btnRemove.Size = new Size(90, 25);
            btnRemove.TabIndex = 2;
            btnRemove.Text = "Remove";
            btnRemove.UseVisualStyleBackColor = true;
            btnRemove.Click += new EventHandler(BtnRemove_Click);
            // 
            // btnClose
            // 
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(338, 147);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(90, 25);
            btnClose.TabIndex = 3;
            btnClose.Text = "Close";
            btnClose.UseVisualStyleBackColor = true;
            // 
            // ofdLibrary
            // 
            ofdLibrary.Filter = "Library files (*.xml)|*.xml";
            ofdLibrary.Title = "Add library";
            // 
            // FormLibraries
            // 
            CancelButton = btnClose;
            ClientSize = new Size(440, 184);
            Controls.Add(lstLibraries);
            Controls.Add(btnAdd);
            Controls.Add(btnRemove);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FormLibraries";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Libraries";
            ResumeLayout(false);
        }
    }
}
