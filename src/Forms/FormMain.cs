using System;
using System.Text;
using System.Linq;
using System.Xml;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.IO;
using System.Collections.Generic;

using ObleDex.Classes;
using ObleDex.Classes.Converters;
using ObleDex.Instructions;
using ObleDex.Properties;
using ObleDex.Resources;

namespace ObleDex.Forms
{
    public partial class FormMain : Form
    {
        #region Fields 

        private static FormMain instance;
        private string _projectFilePath;
        private List<Element> _clipboard = new List<Element>();
        #endregion

        #region Construction & destruction 



        /// <summary>
        /// Initializes a new instance of the <see cref="FormMain"/> class.
        /// </summary>
        public FormMain(string projectFilePath)
        {
            // The static instance is set before the controls are built, so code running during
            // construction can reach FormMain.Instance.
            instance = this;
            _projectFilePath = projectFilePath;

            // Fonts are loaded once without a path at construction, and again from the project's
            // font file after the project loads.
            FontsWrapper.LoadFonts();
            InitializeComponent();
        }
        #endregion

        // ------------------------------------
        // Properties & Methods
        // ------------------------------------
        #region Properties 

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static FormMain Instance
        {
            get
            {
                return instance;
            }
        }


        /// <summary>
        /// Gets or sets the project.
        /// </summary>
        /// <value>The project.</value>
        public Project Project { get; set; }

        public TreeNode framesTreeNode;

        /// <summary>
        /// Gets or sets the chosen element.
        /// </summary>
        /// <value>The chosen element.</value>
        public Element ChosenElement { get; set; }
        #endregion

        #region Methods 

        /// <summary>
        /// Adds the notification.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="text">The text.</param>
        public void AddNotification(NotificationTypeEnum type, string text, params string[] format)
        {
            ListViewItem item;
            // The notification type is cast to an image index. In imgNotifications, 0 is Error, 1
            // is Warning and 2 is Information.
            item = new ListViewItem(string.Format(text, format), (int)type);
            // Add the notification to the list
            lsvNotifications.Items.Add(item);
        }
        public void AddNotification(Element element, NotificationTypeEnum type, string text, params string[] format)
        {
            ListViewItem item;
            item = new ListViewItem(string.Format(text, format), (int)type);
            // The element is stored in the Tag, so a double click on the notification can open
            // that element's properties.
            item.Tag = element;
            // Add the notification to the list
            lsvNotifications.Items.Add(item);
        }

        public void ClearNotification()
        {
            lsvNotifications.Items.Clear();
        }

        /// <summary>
        /// Adds a notification for move inside a display.
        /// </summary>
        /// <param name="Notification">The text.</param>
        public void AddNotification(string Notification)
        {
            // This overload replaces every existing notification with the single new message.
            lsvNotifications.Items.Clear();
            AddNotification(NotificationTypeEnum.Information, Notification);
        }

        /// <summary>
        /// Refreshes the display forms.
        /// </summary>
        public void RefreshDisplayForms()
        {
            foreach (Form child in this.MdiChildren)
            {
                FormDisplay formDisplay = (FormDisplay)child;
                formDisplay.RefreshPanel();
            }
        }

        /// <summary>
        /// Gets the active display form.
        /// </summary>
        /// <returns></returns>
        public FormDisplay GetActiveDisplayForm()
        {
            return ActiveMdiChild as FormDisplay;
        }

        /// <summary>
        /// Sets the element status.
        /// </summary>
        /// <param name="x">The x.</param>
        /// <param name="y">The y.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public void SetElementStatus(int x, int y, int width, int height)
        {
            string text = string.Format(Translations.StatusElement, x, y, width, height);

            // The label is assigned only when the text changes, to avoid needless redraws while
            // the mouse moves.
            if (text != this.ssLblElement.Text)
            {
                this.ssLblElement.Text = text;
            }
        }

        public void SetCursorStatus(int x, int y)
        {
            string text = string.Format(Translations.CursorElement, x, y);

            if (text != this.ssLblCursor.Text)
            {
                this.ssLblCursor.Text = text;
            }
        }

        /// <summary>
        /// Clears the element status.
        /// </summary>
        public void ClearElementStatus()
        {
            this.ssLblElement.Text = string.Empty;
        }

        /// <summary>
        /// Reports the loading progress.
        /// </summary>
        /// <param name="loadedObjects">The loaded objects.</param>
        /// <param name="totalObjects">The total objects.</param>
        public void ReportLoadingProgress(int loadedObjects, int totalObjects)
        {
            // BeginInvoke queues the update on the UI thread and returns at once. This lets a
            // loading thread report progress.
            MethodInvoker mi = new MethodInvoker(delegate
            {
                this.ssPrgLoading.Visible = true;
                // Maximum is set before Value, so loadedObjects is checked against the new total.
                this.ssPrgLoading.Maximum = totalObjects;
                this.ssPrgLoading.Value = loadedObjects;
                this.ssLblInformation.Text = string.Format(Translations.LoadingProgressMessage, loadedObjects, totalObjects);
            });
            this.BeginInvoke(mi);
        }

        /// <summary>
        /// Reports the end of loading process.
        /// </summary>
        public void ReportEndOfLoadingProcess()
        {
            MethodInvoker mi = new MethodInvoker(delegate
            {
                this.ssPrgLoading.Visible = false;
                this.ssLblInformation.Text = String.Empty;
            });
            this.BeginInvoke(mi);
        }
        #endregion

        // ------------------------------------
        // EVENTS
        // ------------------------------------
        #region Events 

        #region Form events 

        private static Mutex projectMutex;
        /// <summary>
        /// Handles the Load event of the FormMain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void FormMain_Load(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(_projectFilePath) || !File.Exists(_projectFilePath))
            {
                if (ofdProjectFile.ShowDialog(this) == DialogResult.OK)
                {
                    _projectFilePath = ofdProjectFile.FileName;
                    Program.__projectFilePath = _projectFilePath;
                }
                else
                {
                    MessageBox.Show(string.Format(Translations.ErrorProjectFileNotFound, _projectFilePath, Environment.NewLine), "PAL1131G", MessageBoxButtons.OK);
                    Application.Exit();
                    return;
                }
            }

            FileInfo pFileInfo = new FileInfo(_projectFilePath);
            // Strips the extension to get the project name. For example, "Plant.xml" gives
            // "Plant", and the project data is then read from "Plant-visualization.xml" in the
            // same folder.
            string projectName = Path.GetFileNameWithoutExtension(pFileInfo.Name);
            string projectFile = Path.Combine(pFileInfo.DirectoryName, projectName + "-visualization.xml");

            bool createdNew;
            // The mutex is named after the project file name, not the full path, and is held for
            // the life of the process. A second instance opening a file with the same name sees
            // createdNew false and exits. Two projects with the same file name in different
            // folders also block each other.
            projectMutex = new Mutex(true, pFileInfo.Name, out createdNew);
            if (!createdNew)
            {
                MessageBox.Show(String.Format("Project file '{0}' already opened by another process.{1} \r\nPAL1131G will be automatically closed.", projectFile, Environment.NewLine), "PAL1131G", MessageBoxButtons.OK);
                Application.Exit();
                return;
            }
            // Check if file exist
            if (!File.Exists(projectFile))
            {
                // Create new file
                XmlWriterSettings xmlSettings = new XmlWriterSettings() { Indent = true };
                using (XmlWriter xmlWriter = XmlWriter.Create(projectFile, xmlSettings))
                {

                    xmlWriter.WriteStartElement("Project");
                    xmlWriter.WriteAttributeString("Name", string.Empty);
                    xmlWriter.WriteAttributeString("VariableDisplayNumber", "PAL1131G_DISPLAY_NUMBER");
                    xmlWriter.WriteAttributeString("EnableLimitProcessing", "0");
                    xmlWriter.WriteAttributeString("EnableBoolMultipleState", "0");
                    xmlWriter.WriteAttributeString("EnableIntProcessValue", "0");
                    xmlWriter.WriteAttributeString("FontFilePath", "../../../Firmware/lp-tft-en.bin");

                    xmlWriter.WriteStartElement("Options");// Start options
                    xmlWriter.WriteStartElement("ALt-Language");
                    xmlWriter.WriteAttributeString("Path", @"../../TFT/AltLanguage.xls");
                    xmlWriter.WriteAttributeString("Enabled", "0");
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();// End options

                    xmlWriter.WriteStartElement("Libraries");// Start libraries
                    xmlWriter.WriteStartElement("Library");
                    xmlWriter.WriteAttributeString("Path", @"PAL1131G.Objects.Basic.xml");
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteStartElement("Library");
                    xmlWriter.WriteAttributeString("Path", @"PAL1131G.Objects.Praxis.xml");
                    xmlWriter.WriteEndElement();
                    xmlWriter.WriteEndElement();// End libraries
                    xmlWriter.WriteElementString("Displays", string.Empty);

                    xmlWriter.WriteEndElement();
                }
            }

            // Loads the project data file, which may have been created just above.
            XmlDocument xmlDocument = new XmlDocument();

            // Project
            try // Parse error when loading
            {
                xmlDocument.Load(projectFile);
                this.Project = ProjectConverter.FromXml(xmlDocument.DocumentElement);
            }
            catch (Exception ex)
            {
                this.AddNotification(NotificationTypeEnum.Error, ex.Message);
                // If parsing fails, Project stays null. The tree stays empty and the backup timer
                // is never started. The closing check and the backup tick both skip a null
                // project.
                return; //Can't materialize actual project object, avoid silent error
            }

            this.Project.Name = projectName;
            this.Project.Path = projectFile;

            if (!File.Exists(Project.DCPPath))
            {
                this.AddNotification(NotificationTypeEnum.Warning, Translations.ErrorDcpFileNotFound, Project.DCPPath);
            }

            // The tree keys are the translated branch names. Later lookups use Find with these
            // same keys.
            TreeNode projectTreeNode = treProject.Nodes.Add(Translations.Project, Translations.Project, "Project", "Project");
            // DISPLAYS
            TreeNode displaysTreeNode = projectTreeNode.Nodes.Add(Translations.Displays, Translations.Displays, "Display", "Display");
            // FRAMES
            framesTreeNode = projectTreeNode.Nodes.Add(Translations.Frames, Translations.Frames, "Frame", "Frame");
            // LIBRARIES
            TreeNode librariesTreeNode = projectTreeNode.Nodes.Add(Translations.Libraries, Translations.Libraries, "Library", "Library");
            librariesTreeNode.ContextMenuStrip = this.cmnuLibraries;
            framesTreeNode.ContextMenuStrip = this.cmnuFrames;
            displaysTreeNode.ContextMenuStrip = this.cmnuDisplays;
            projectTreeNode.ContextMenuStrip = this.cmnuProject;
            // Load libraries from disk.
            this.LoadLibraries(librariesTreeNode);

            // Libraries are registered with ObjectsAPI only after LoadLibraries has filled the
            // tree.
            foreach (Library lib in Instance.Project.Libraries)
            {
                ObjectsAPI.AddLibrary(lib.Wrapper);
            }

            int i = 0;
            // Load displays
            foreach (var d in this.Project.Displays)
            {
                // Display nodes are labelled with a 0-based position prefix, for example "0-Main".
                // Frame nodes start at 1. UpdateDisplayTreeNodes, UpdateFrameTreeNodes and the
                // settings dialogs must keep to the same numbering.
                string siblingName = i.ToString() + "-" + d.Name;
                // Node keys are "d" followed by the child count at insertion time. Only the label,
                // not the key, carries the name.
                var node = displaysTreeNode.Nodes.Add("d" + displaysTreeNode.Nodes.Count.ToString(), siblingName, "Display", "Display");

                node.Tag = d;
                node.ContextMenuStrip = this.cmnuDisplay;

                i++;
            }


            // Load frames
            int j = 1;
            foreach (var d in Project.Frames)
            {
                // Frame labels include the size. For example, the second frame "Header" at 200x40
                // shows as "2-Header (200x40)".
                string siblingName = j.ToString() + "-" + d.Name + " (" + d.Size.Width.ToString() + "x" + d.Size.Height.ToString() + ")";
                var node = framesTreeNode.Nodes.Add("d" + framesTreeNode.Nodes.Count.ToString(), siblingName, "Frame", "Frame");

                node.Tag = d;
                node.ContextMenuStrip = this.cmnuFrame;

                j++;
            }

            treProject.ExpandAll();
            treProject.TopNode = treProject.Nodes[0];

            // Font and alternative-language paths are resolved relative to the project file. For
            // example, "../../TFT/AltLanguage.xls" is resolved against the folder holding the
            // project data file.
            Uri projectPath = new Uri(Project.Path);

            // Load fonts
            Uri fontFullPath = new Uri(projectPath, Project.FontFile);
            // Non-UNC results use LocalPath directly. UNC results are passed through
            // Path.GetFullPath.
            if (!fontFullPath.IsUnc)
            {
                FontsWrapper.LoadFonts(fontFullPath.LocalPath);
            }
            else
            {
                FontsWrapper.LoadFonts(Path.GetFullPath(fontFullPath.LocalPath));
            }

            //Load alt-language path

            Uri altLanguageFullPath = new Uri(projectPath, Project.AltLanguagePath);
            if (!altLanguageFullPath.IsUnc)
            {
                Project.AltLanguageFullPath = altLanguageFullPath.LocalPath;
            }
            else
            {
                Project.AltLanguageFullPath = Path.GetFullPath(altLanguageFullPath.LocalPath);
            }
            if (Project.AltLanguageEnabled)
            {

                Tools.ImportLanguageFile(Project.AltLanguageFullPath, this);

                this.mnuViewEnableAltLanguage.Checked = Project.AltLanguageEnabled;
                this.mnuViewAltLanguage.Enabled = Project.AltLanguageEnabled;
            }


            this.timBackup.Interval = Settings.Default.AutomaticBackupDelay * 1000;
            this.timBackup.Start();

        }

        /// <summary>
        /// Handles the FormClosing event of the FormMain control.
        /// </summary> 
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.FormClosingEventArgs"/> instance containing the event data.</param>
        void FormMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.Project != null)
            {
                foreach (Form f in this.MdiChildren)
                {
                    FormDisplay fd = (FormDisplay)f;
                    fd.Close();
                }

                // Closing compares the file on disk with a fresh in-memory serialization of the
                // project. The user is asked only when the two texts differ after trimming, or
                // when alternative-language texts were flagged as updated.
                string actualDataTxt = File.ReadAllText(Project.Path).Trim();
                string actualDataTxtTimeStamp = File.GetLastWriteTime(Project.Path).ToString("dd.MM.yyyy (HH:mm)");
                string actualDataCompTxt;

                using (MemoryStream ms = new MemoryStream())
                using (StreamReader sr = new StreamReader(ms))
                {
                    XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };
                    using (XmlWriter xmlWriter = XmlWriter.Create(ms, settings))
                    {
                        ProjectConverter.ToXml(this.Project, xmlWriter);
                    }
                    // The writer has filled the stream, so it is rewound before the reader starts
                    // from the beginning.
                    ms.Position = 0;
                    actualDataCompTxt = sr.ReadToEnd().Trim();
                }

                if (actualDataTxt != actualDataCompTxt || Program.bAltLangUpdate == true)
                {
                    string message = string.Format(Translations.ClosingUnsavedChanges, actualDataTxtTimeStamp, Environment.NewLine);
                    DialogResult r = MessageBox.Show(message, "PAL1131G", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);

                    // Cancel keeps the application open. Yes saves, then closes. No closes without
                    // saving.
                    if (r != DialogResult.Cancel)
                    {
                        if (r == DialogResult.Yes)
                        {
                            this.MnuProjectSave_Click(null, EventArgs.Empty);
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// Handles the NodeMouseClick event of the treProject control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.TreeNodeMouseClickEventArgs"/> instance containing the event data.</param>
        private void TreProject_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                this.treProject.SelectedNode = e.Node;
            }

            // ChosenElement is null for nodes that are not library elements.
            this.ChosenElement = e.Node.Tag as Element;

            FormDisplay frm = this.GetActiveDisplayForm();
            if (frm != null)
            {
                frm.Display.DeselectAllElements();
                frm.RefreshPanel();
                this.ClearElementStatus();
            }
        }

        private void TreProject_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            Display display = e.Node.Tag as Display;

            if (display != null)
            {
                this.OpenDisplay(display);
            }
        }
        // File
        /// <summary>
        /// Handles the Click event of the mnuProjectSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void MnuProjectSave_Click(object sender, EventArgs e)
        {
            if (this.Project == null) return;
            XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };
            using (XmlWriter xmlWriter = XmlWriter.Create(this.Project.Path, settings))
            {
                ProjectConverter.ToXml(this.Project, xmlWriter);
            }

            if (Project.AltLanguageEnabled) Tools.ExportLanguageFile(Project.AltLanguageFullPath, this);

        }

        /// <summary>
        /// Handles the Click event of the mnuProjectClose control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void MnuProjectClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void MnuProjectImport_Click(object sender, EventArgs e)
        {
            FormImport form = new FormImport(Project);
            form.ShowDialog(this);
            this.UpdateDisplayTreeNodes();
            this.UpdateFrameTreeNodes();

        }
        /// <summary>
        /// Handles the Click event of the mnuProjectExport control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void MnuProjectExport_Click(object sender, EventArgs e)
        {
            // Export requires a global variable whose name equals the project's
            // VariableDisplayNumber.
            if (this.Project.GlobalVariables.Find(v => v.Name == this.Project.VariableDisplayNumber) == null)
            {
                this.AddNotification(NotificationTypeEnum.Error, Translations.VariableDisplayNumberDoesNotExist, this.Project.VariableDisplayNumber);
                return;
            }

            this.Cursor = Cursors.WaitCursor;

            try
            {
                BinaryConverter.Convert(Project);

                if (Instance != null)
                {
                    AddNotification(NotificationTypeEnum.Information, Translations.ExportFinished);
                }
            }
            catch (Exception ex)
            {
                AddNotification(NotificationTypeEnum.Error, ex.Message);
            }

            // The alternative-language file is written after conversion, even when conversion
            // reported an error.
            if (Project.AltLanguageEnabled) Tools.ExportLanguageFile(Project.AltLanguageFullPath, null);

            this.Cursor = Cursors.Default;
        }


        #endregion

        #region File => CopyCutPaste methods 

        /// <summary>
        /// Copy stores clones, so later edits on the display do not change the clipboard.
        /// </summary>
        private void MnuEditCopy_Click(object sender, EventArgs e)
        {
            FormDisplay frm = GetActiveDisplayForm();
            if (frm != null)
            {
                _clipboard.Clear();
                foreach (Element oE in frm.Display.GetSelectedElements())
                {
                    Element newElement = oE.Clone();
                    _clipboard.Add(newElement);
                }
            }
        }

        /// <summary>
        /// Cut moves the original element instances into the clipboard and removes them from the
        /// display. Nothing is cloned until the first paste.
        /// </summary>
        private void MnuEditCut_Click(object sender, EventArgs e)
        {
            FormDisplay frm = GetActiveDisplayForm();
            if (frm != null)
            {
                _clipboard.Clear();
                List<Element> internalList;
                internalList = frm.Display.GetSelectedElements();
                _clipboard.AddRange(internalList);
                foreach (Element oE in internalList)
                {
                    if (oE.Name == "Frame") frm.Display.NFrames--;
                    if (oE.Name == "Button") frm.Display.NButtons--;
                }
                // Remove external items
                frm.Display.Elements.RemoveAll(o => internalList.Contains(o));
                frm.OperationHistory.Save(frm.Display);
                frm.RefreshPanel();
            }
        }

        /// <summary>
        /// Paste places the clipboard contents at the last mouse location in the active display.
        /// The group keeps its relative layout.
        /// </summary>
        private void MnuEditPaste_Click(object sender, EventArgs e)
        {
            bool actualDisplayIsFrame = false;
            FormDisplay frm = GetActiveDisplayForm();

            if (frm != null)
            {
                // Force user insert only objects inside displays
                // Frame cannot be represented inside itself, Infinite recursion will happen
                foreach (TreeNode f in framesTreeNode.Nodes)
                {
                    Display frame = f.Tag as Display;
                    if (frm.Display.Name == frame.Name && frm.Display.Size == frame.Size)
                    {
                        actualDisplayIsFrame = true;
                        lsvNotifications.Items.Clear();
                        AddNotification(NotificationTypeEnum.Information, "Frames are not allowed on Frames.");
                        // Supposing the frame cannot contain another frame (Infinite recursion), this will not happen, 
                        // but in case it happens, frames won't be pasted.
                    }
                }
                // Find top-left element
                int left = int.MaxValue;
                int top = int.MaxValue;
                foreach (Element oE in _clipboard)
                {
                    if (oE.Rectangle.Top < top)
                        top = oE.Rectangle.Top;
                    if (oE.Rectangle.Left < left)
                        left = oE.Rectangle.Left;
                }
                List<Element> internalList;
                internalList = frm.Display.GetSelectedElements();
                // Deselect all elements that already exist
                foreach (Element oE in internalList)
                    oE.IsSelected = false;

                // Paste objects to active display
                List<Element> pastedElements = new List<Element>();
                foreach (Element oE in _clipboard)
                {
                    // At most 40 Frame and 40 Button elements are allowed per display. The
                    // counters are raised only for elements that are actually pasted. Elements
                    // over the limit are skipped and a notice is shown.
                    if (oE.Name == "Frame" || oE.Name == "Button" )
                    {
                        // Frame elements are never pasted into a frame.
                        if (oE.Name == "Frame" & actualDisplayIsFrame == true)
                            continue; // Force user insert only objects inside displays
                        if (oE.Name == "Frame")
                        {
                            if (frm.Display.NFrames >= 40)
                            {
                                lsvNotifications.Items.Clear();
                                AddNotification(NotificationTypeEnum.Information, "Can't paste more Frame objects to this display, limit (40) reached.");
                                continue;
                            }
                            frm.Display.NFrames++;
                        }
                        else if (oE.Name == "Button")
                        {   
                            if (frm.Display.NButtons >= 40)
                            {
                                lsvNotifications.Items.Clear();
                                AddNotification(NotificationTypeEnum.Information, "Can't paste more Button objects to this display, limit (40) reached.");
                                continue;
                            }
                            frm.Display.NButtons++;
                        }
                    }
                    // Shifts each element so the group's top-left corner lands on the mouse. For
                    // example, elements at (30,40) and (50,20) give left 30 and top 20. With the
                    // mouse at (100,100), they move to (100,120) and (120,100).
                    oE.Location = new Point(oE.Location.X - left + frm.LastMouseLocation.X, oE.Location.Y - top + frm.LastMouseLocation.Y);
                    oE.IsSelected = true;
                    pastedElements.Add(oE);
                }
                frm.Display.Elements.AddRange(pastedElements);

                // The pasted instances now belong to the display. The clipboard is refilled with
                // fresh clones so the next paste does not add the same objects twice.
                for (int i = 0; i < _clipboard.Count; i++)
                {
                    _clipboard[i] = _clipboard[i].Clone();
                }
                internalList = frm.Display.GetSelectedElements();

                Vector movement = new Vector(0, 0);
                // A zero movement is passed so CorrectLocation only adjusts the placement of the
                // new selection. The result is then saved to the undo history.
                frm.CorrectLocation(internalList, movement);
                frm.OperationHistory.Save(frm.Display);
                frm.RefreshPanel();
            }
        }
        #endregion

        #region Edit menu 
        /// <summary>
        /// Handles the Click event of the mnuEditUndo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void MnuEditUndo_Click(object sender, EventArgs e)
        {
            FormDisplay frm = GetActiveDisplayForm();

            if (frm != null)
            {
                // The edited Display is located in the project as the same instance, among
                // displays or among frames. The undone instance replaces the project's entry, so
                // the project and the form share the same object again; the tree nodes are rebuilt
                // to point at it too.
                for (int i = 0; i < Project.Displays.Count; i++)
                {
                    if (Project.Displays[i] == frm.Display)
                    {
                        frm.Display = frm.OperationHistory.Undo(frm.Display);
                        Project.Displays[i] = frm.Display;
                        frm.RefreshPanel();
                        frm.Activate();
                    }
                }
                for (int i = 0; i < Project.Frames.Count; i++)
                {
                    if (Project.Frames[i] == frm.Display)
                    {
                        frm.Display = frm.OperationHistory.Undo(frm.Display);
                        Project.Frames[i] = frm.Display;
                        frm.RefreshPanel();
                        frm.Activate();
                    }
                }
                this.UpdateDisplayTreeNodes();
                this.UpdateFrameTreeNodes();
            }
        }

        /// <summary>
        /// Handles the Click event of the mnuEditRedo control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void MnuEditRedo_Click(object sender, EventArgs e)
        {
            FormDisplay frm = this.GetActiveDisplayForm();

            if (frm != null)
            {
                // Redo matches the project entry the same way as undo. It replaces the entry with
                // the instance returned by the history.
                for (int i = 0; i < Project.Displays.Count; i++)
                {
                    if (Project.Displays[i] == frm.Display)
                    {
                        frm.Display = frm.OperationHistory.Redo(frm.Display);
                        Project.Displays[i] = frm.Display;
                        frm.RefreshPanel();
                        frm.Activate();
                    }
                }
                for (int i = 0; i < Project.Frames.Count; i++)
                {
                    if (Project.Frames[i] == frm.Display)
                    {
                        frm.Display = frm.OperationHistory.Redo(frm.Display);
                        Project.Frames[i] = frm.Display;
                        frm.RefreshPanel();
                        frm.Activate();
                    }
                }
                this.UpdateDisplayTreeNodes();
                this.UpdateFrameTreeNodes();
            }
        }

        /// <summary>
        /// Handles the Click event of the mnuEditSettings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>

        private void MnuEditSettings_Click(object sender, EventArgs e)
        {
            FormSettings frm = new FormSettings();
            frm.ShowDialog(this);
            this.timBackup.Interval = Settings.Default.AutomaticBackupDelay * 1000;

            // Refresh /redraw active displays.
            FormDisplay form = this.GetActiveDisplayForm();
            if (form != null)
            {
                form.RefreshPanel();
            }
        }
        #endregion

        #region Help menu 

        /// <summary>
        /// Handles the Click event of the mnuHelpAbout control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void MnuHelpAbout_Click(object sender, EventArgs e)
        {
            FormAbout frm = new FormAbout();
            frm.ShowDialog(this);
        }


        #endregion

        #region Context menu 

        #region Project 

        /// <summary>
        /// Handles the Click event of the cmnuProjectSettings control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuProjectSettings_Click(object sender, EventArgs e)
        {
            FormProjectSettings frm = new FormProjectSettings(this.Project);
            frm.ShowDialog(this);
        }

        #endregion

        #region Displays 
        /// <summary>
        /// Handles the Click event of the cmnuDisplaysAdd control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuDisplaysAdd_Click(object sender, EventArgs e)
        {
            Display display = new Display
            {
                Name = "Display",
                Size = new Size(800, 600)
            };

            this.Project.Displays.Add(display);

            // The branch is found by its key, Translations.Displays. The first match is used.
            TreeNode displaysTreeNode = this.treProject.Nodes.Find(Translations.Displays, true)[0];
            var node = displaysTreeNode.Nodes.Add("d" + displaysTreeNode.Nodes.Count.ToString(), display.Name, "Display", "Display");

            node.Tag = display;
            node.ContextMenuStrip = this.cmnuDisplay;

            this.treProject.SelectedNode = node;
            this.OpenDisplaySettings(display);
        }

        /// <summary>
        /// Handles the Click event of the cmnuFramesAdd control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuFramesAdd_Click(object sender, EventArgs e)
        {
            Display display = new Display
            {
                Name = "Frame",
                Size = new Size(200, 200)
            };

            this.Project.Frames.Add(display);

            framesTreeNode = this.treProject.Nodes.Find(Translations.Frames, true)[0];
            var node = framesTreeNode.Nodes.Add("d" + framesTreeNode.Nodes.Count.ToString(), display.Name, "Frame", "Frame");

            node.Tag = display;
            node.ContextMenuStrip = this.cmnuFrame;

            this.treProject.SelectedNode = node;
            this.OpenFrameSettings(display);
        }
        #endregion

        #region Displays - context menu 
        /// <summary>
        /// Handles the Click event of the cmnuDisplayOpen control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuDisplayOpen_Click(object sender, EventArgs e)
        {
            Display display = this.treProject.SelectedNode.Tag as Display;

            if (display != null)
            {
                this.OpenDisplay(display);
            }
        }

        /// <summary>
        /// Handles the Click event of the cmnuDisplayMoveUp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuDisplayMoveUp_Click(object sender, EventArgs e)
        {
            Display display = this.treProject.SelectedNode.Tag as Display;

            if (display != null && this.treProject.SelectedNode.ImageKey == "Display")
            {
                int displayIndex = this.treProject.SelectedNode.Index;


                // Moving up needs an index of at least 1. The tree index is assumed to equal the
                // list index, which holds while UpdateDisplayTreeNodes rebuilds the nodes in list
                // order.
                if (displayIndex > 0 && displayIndex <= this.Project.Displays.Count - 1)
                {
                    this.Project.Displays.RemoveAt(displayIndex);
                    this.Project.Displays.Insert(displayIndex - 1, display);
                    this.UpdateDisplayTreeNodes();
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the cmnuDisplayMoveDown control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuDisplayMoveDown_Click(object sender, EventArgs e)
        {
            Display display = this.treProject.SelectedNode.Tag as Display;

            if (display != null && this.treProject.SelectedNode.ImageKey == "Display")
            {
                int displayIndex = this.treProject.SelectedNode.Index;

                // Moving down is refused for the last entry. The whole tree branch is rebuilt
                // afterwards.
                if (displayIndex < this.Project.Displays.Count - 1)
                {
                    this.Project.Displays.RemoveAt(displayIndex);
                    this.Project.Displays.Insert(displayIndex + 1, display);
                    this.UpdateDisplayTreeNodes();
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the cmnuDisplayProperties control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuDisplayProperties_Click(object sender, EventArgs e)
        {
            Display display = this.treProject.SelectedNode.Tag as Display;

            if (display != null)
            {
                this.OpenDisplaySettings(display);
            }
        }

        /// <summary>
        /// Handles the Click event of the cmnuDisplayDelete control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuDisplayDelete_Click(object sender, EventArgs e)
        {
            Display display = this.treProject.SelectedNode.Tag as Display;

            if (display != null && this.treProject.SelectedNode.ImageKey == "Display")
            {
                string message = string.Format("Do you really want to delete '{0}' ?", display.Name);

                // A temporary TopMost form owns the message box, so the confirmation stays above
                // the other windows.
                var tempForm = new Form { TopMost = true };
                if (MessageBox.Show(tempForm, message, "Confirm Delete - Display", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.Project.Displays.Remove(display);
                    // The node is removed, then both branches are rebuilt so the numbering in the
                    // labels closes the gap.
                    this.treProject.Nodes.Remove(this.treProject.SelectedNode);
                    this.UpdateDisplayTreeNodes();
                    this.UpdateFrameTreeNodes();
                }
                tempForm.Dispose();
            }
        }

        /// <summary>
        /// Opens the display.
        /// </summary>
        /// <param name="display">The display.</param>
        private void OpenDisplay(Display display)
        {
            // Only one FormDisplay per Display instance is allowed. An existing one is brought to
            // the front instead.
            bool exists = false;
            foreach (Form f in MdiChildren)
            {
                if (f is FormDisplay && ((FormDisplay)f).Display == display)
                {
                    exists = true;
                    f.Activate();
                    break;
                }
            }

            if (!exists)
            {
                FormDisplay formDisplay = new FormDisplay(display, this);
                formDisplay.Show();
            }
        }

        /// <summary>
        /// Brings the form showing the given display to the front and focuses its active control.
        /// Nothing happens when no form shows that display.
        /// </summary>
        public void ActivateForm(Display display)
        {
            foreach (Form f in MdiChildren)
            {
                if (f is FormDisplay && ((FormDisplay)f).Display == display)
                {
                    f.Show();
                    f.Activate();
                    Control ctrl = f.ActiveControl;
                    if (ctrl == null) break;
                    ctrl.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// Opens the display settings.
        /// </summary>
        /// <param name="display">The display.</param>
        private void OpenDisplaySettings(Display display)
        {
            FormDisplayProperties frm = new FormDisplayProperties(display);
            frm.ShowDialog(this);

            // Display labels use the node index as the 0-based prefix, matching the Load
            // numbering.
            string siblingName = treProject.SelectedNode.Index + "-" + display.Name;

            this.treProject.SelectedNode.Text = siblingName;
        }

        #endregion

        #region Frames - context menu 
        /// <summary>
        /// Handles the Click event of the cmnuFrameOpen control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuFrameOpen_Click(object sender, EventArgs e)
        {
            Display display = this.treProject.SelectedNode.Tag as Display;

            if (display != null)
            {
                // The frame to open is found by Name and Size. Every frame matching both values
                // gets opened.
                foreach (Display f in Project.Frames)
                {
                    if (f.Name == display.Name && f.Size == display.Size)
                    {
                        this.OpenDisplay(f);
                    }
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the cmnuFrameMoveUp control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuFrameMoveUp_Click(object sender, EventArgs e)
        {
            Display frame = this.treProject.SelectedNode.Tag as Display;

            if (frame != null && this.treProject.SelectedNode.ImageKey == "Frame")
            {
                int frameIndex = this.treProject.SelectedNode.Index;

                if (frameIndex > 0 && frameIndex <= this.Project.Frames.Count - 1)
                {
                    this.Project.Frames.RemoveAt(frameIndex);
                    this.Project.Frames.Insert(frameIndex - 1, frame);
                    this.UpdateFrameTreeNodes();
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the cmnuFrameMoveDown control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuFrameMoveDown_Click(object sender, EventArgs e)
        {
            Display frame = this.treProject.SelectedNode.Tag as Display;

            if (frame != null && this.treProject.SelectedNode.ImageKey == "Frame")
            {
                int frameIndex = this.treProject.SelectedNode.Index;

                if (frameIndex < this.Project.Frames.Count - 1)
                {
                    this.Project.Frames.RemoveAt(frameIndex);
                    this.Project.Frames.Insert(frameIndex + 1, frame);
                    this.UpdateFrameTreeNodes();
                }
            }
        }

        /// <summary>
        /// Handles the Click event of the cmnuFrameProperties control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuFrameProperties_Click(object sender, EventArgs e)
        {
            Display display = this.treProject.SelectedNode.Tag as Display;

            if (display != null)
            {
                this.OpenFrameSettings(display);
            }
        }

        /// <summary>
        /// Handles the Click event of the cmnuFrameDelete control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuFrameDelete_Click(object sender, EventArgs e)
        {
            Display display = this.treProject.SelectedNode.Tag as Display;

            if (display != null && this.treProject.SelectedNode.ImageKey == "Frame")
            {
                string message = string.Format("Do you really want to delete '{0}'?", display.Name);
                var tempForm = new Form { TopMost = true };
                if (MessageBox.Show(tempForm, message, "Confirm Delete - Frame", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.Project.Frames.Remove(display);
                    this.treProject.Nodes.Remove(this.treProject.SelectedNode);
                    this.UpdateFrameTreeNodes();
                    this.UpdateDisplayTreeNodes();
                }
                tempForm.Dispose();
            }
        }

        /// <summary>
        /// Opens the frame.
        /// </summary>
        /// <param name="frame">The frame.</param>
        private void OpenFrame(Display frame)
        {
            bool exists = false;
            foreach (Form f in MdiChildren)
            {
                if (f is FormDisplay && ((FormDisplay)f).Display == frame)
                {
                    exists = true;
                    f.Activate();
                    break;
                }
            }

            if (!exists)
            {
                FormDisplay formDisplay = new FormDisplay(frame, this);
                formDisplay.Show();
            }
        }

        /// <summary>
        /// Opens the frame settings.
        /// </summary>
        /// <param name="frame">The frame.</param>
        private void OpenFrameSettings(Display frame)
        {
            FormDisplayProperties frm = new FormDisplayProperties(frame);
            frm.ShowDialog(this);

            // Frame labels are 1-based, so the node index is shifted by one.
            int frameNumber = treProject.SelectedNode.Index + 1;

            string siblingName = frameNumber + "-" + frame.Name + " (" + frame.Size.Width.ToString() + "x" + frame.Size.Height.ToString() + ")";

            this.treProject.SelectedNode.Text = siblingName;
        }
        #endregion

        #region Libraries - context menu 
        /// <summary>
        /// Handles the Click event of the cmnuLibrariesManage control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuLibrariesManage_Click(object sender, EventArgs e)
        {
            FormLibraries frm = new FormLibraries(Project);
            frm.ShowDialog(this);

            // The libraries branch is cleared and refilled after the dialog, because the dialog
            // may change the project's library list.
            TreeNode librariesTreeNode = this.treProject.Nodes.Find(Translations.Libraries, true)[0];
            librariesTreeNode.Nodes.Clear();
            // Reload libraries

            this.LoadLibraries(librariesTreeNode);
            treProject.ExpandAll();
        }
        #endregion

        #region Notifications - context menu 

        /// <summary>
        /// Handles the Click event of the cmnuNotificationsClearSelected control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuNotificationsClearSelected_Click(object sender, EventArgs e)
        {
            // Delete selected items
            for (int i = this.lsvNotifications.SelectedIndices.Count - 1; i >= 0; i--)
            {
                lsvNotifications.Items.RemoveAt(lsvNotifications.SelectedIndices[i]);
            }
        }

        /// <summary>
        /// Handles the Click event of the cmnuNotificationsClearAll control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void CmnuNotificationsClearAll_Click(object sender, EventArgs e)
        {
            this.lsvNotifications.Items.Clear();
        }

        #endregion

        #endregion

        /// <summary>
        /// Runs every AutomaticBackupDelay seconds (30 by default). It writes the whole project next to the data file with
        /// ".backup" appended. The designer enables the timer, so the null check covers ticks that
        /// occur before the project has loaded.
        /// </summary>
        private void TimBackup_Tick(object sender, EventArgs e)
        {
            if (this.Project != null)
            {
                XmlWriterSettings settings = new XmlWriterSettings() { Indent = true };
                using (XmlWriter xmlWriter = XmlWriter.Create(this.Project.Path + ".backup", settings))
                {
                    ProjectConverter.ToXml(this.Project, xmlWriter);
                }
            }
        }

        #endregion




        #region Internal methods 


        /// <summary>
        /// Load libraries.
        /// </summary>
        /// <param name="librariesTreeNode">Library's tree node.</param>
        /// <returns>List of libraries.</returns>
        private List<Element> LoadLibraries(TreeNode librariesTreeNode)
        {
            List<Element> ret = new List<Element>();

            foreach (var library in this.Project.Libraries)
            {
                // A library with no elements gets no node and produces a not-found warning with
                // its path.
                if (library.Elements.Count > 0)
                {
                    TreeNode libTreeNode = librariesTreeNode.Nodes.Add(library.Name, library.Name, "Library", "Library");
                    libTreeNode.ToolTipText = library.Description;

                    foreach (Element element in library.Elements)
                    {
                        TreeNode treeNode = libTreeNode.Nodes.Add(element.Name);
                        treeNode.ImageKey = treeNode.SelectedImageKey = "Element";

                        ret.Add(element);

                        treeNode.Tag = element;
                        treeNode.ToolTipText = element.Description;
                    }
                }
                else
                {
                    if (FormMain.Instance != null)
                    {
                        FormMain.Instance.AddNotification(NotificationTypeEnum.Warning, Translations.ErrorLibraryNotFound, library.Path);
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Shared handler for the grid, lines and frame-border view options. It redraws only the
        /// active display form.
        /// </summary>
        private void RefreshActiveDisplayForm(object sender, EventArgs e)
        {
            FormDisplay frm = this.GetActiveDisplayForm();
            if (frm != null)
            {
                frm.RefreshPanel();
            }
        }

        /// <summary>
        /// Updates the display tree nodes.
        /// </summary>
        private void UpdateDisplayTreeNodes()
        {
            TreeNode displaysTreeNode = this.treProject.Nodes.Find(Translations.Displays, true)[0];
            displaysTreeNode.Nodes.Clear();
            // Load displays
            int i = 0;
            foreach (Display display in this.Project.Displays)
            {
                string siblingName = i.ToString() + "-" + display.Name;
                var node = displaysTreeNode.Nodes.Add("d" + displaysTreeNode.Nodes.Count.ToString(), siblingName, "Display", "Display");

                node.Tag = display;
                node.ContextMenuStrip = this.cmnuDisplay;

                this.treProject.SelectedNode = node;
                i++;
            }
        }

        /// <summary>
        /// Updates the frame tree nodes.
        /// </summary>
        private void UpdateFrameTreeNodes()
        {
            framesTreeNode = this.treProject.Nodes.Find(Translations.Frames, true)[0];
            framesTreeNode.Nodes.Clear();
            // Load frames

            int i = 1;
            foreach (Display f in this.Project.Frames)
            {
                string siblingName = i.ToString() + "-" + f.Name + " (" + f.Size.Width.ToString() + "x" + f.Size.Height.ToString() + ")";
                var node = framesTreeNode.Nodes.Add("d" + framesTreeNode.Nodes.Count.ToString(), siblingName, "Frame", "Frame");

                node.Tag = f;
                node.ContextMenuStrip = this.cmnuFrame;

                i++;
            }
        }

        private void mnuViewZoomIn_Click(object sender, EventArgs e)
        {
            FormDisplay frm = this.GetActiveDisplayForm();
            if (frm != null)
            {
                // Zoom is kept between 1 and 5.
                if (frm.Zoom < 5)
                    frm.Zoom = frm.Zoom + 1;

                frm.RefreshPanel();
            }
        }

        private void mnuViewZoomOut_Click(object sender, EventArgs e)
        {
            FormDisplay frm = this.GetActiveDisplayForm();
            if (frm != null)
            {
                if (frm.Zoom > 1)
                    frm.Zoom = frm.Zoom - 1;

                frm.RefreshPanel();
            }
        }

        private void copyToClipboardToolStripMenuItem_Click(object sender, EventArgs e)
        {
            FormDisplay frm = this.GetActiveDisplayForm();
            if (frm != null)
            {
                Clipboard.SetImage(new Bitmap(frm.GetDisplayImage()));
            }
        }


        private void FormMain_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            Keys actKey = e.KeyData & Keys.KeyCode;

            // Arrow keys, plain or with a modifier, are marked as input keys, so they reach
            // KeyDown instead of moving focus between controls.
            if (actKey == Keys.Right || actKey == Keys.Left || actKey == Keys.Up || actKey == Keys.Down)
                e.IsInputKey = true;
        }
        private void FormMain_KeyDown(object sender, KeyEventArgs e)
        {
            if (this.ActiveMdiChild != null)
            {
                // Clearing the tree selection keeps arrow keys from also moving through the tree
                // while they are forwarded to the display form.
                this.treProject.SelectedNode = null;

                // Every MDI child is assumed to be a FormDisplay.
                FormDisplay childWindow = (FormDisplay)this.ActiveMdiChild;
                childWindow.FormDisplay_KeyDown(sender, e);
                e.Handled = true;
            }
        }
        private void FormMain_MouseDown(object sender, MouseEventArgs e)
        {
        }
        private void FormMain_MouseScroll(object sender, ScrollEventArgs e)
        {
        }

        /// <summary>
        /// Handles the Activated event of the FormMain control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void FormMain_Activated(object sender, EventArgs e)
        {
            this.RefreshDisplayForms();
        }

        /// <summary>
        /// Switching the displayed language clears the same caches as enabling the alternative
        /// language, without reimporting the file.
        /// </summary>
        private void mnuViewAltLanguage_Click(object sender, EventArgs e)
        {
            foreach (FormDisplay frm in this.MdiChildren)
            {
                // Cached renderings are cleared in every frame and in each open display, so texts
                // are redrawn in the chosen language.
                for (int j = 0; j < framesTreeNode.Nodes.Count; j++)
                {
                    Display disp = (Display)framesTreeNode.Nodes[j].Tag;
                    foreach (Element ele in disp.Elements)
                    {
                        ele.ClearCache();
                    }
                }
                foreach (Element ele in frm.Display.Elements)
                {
                    ele.ClearCache();
                }
                frm.RefreshPanel();
            }
        }

        private void mnuViewEnableAltLanguage_Click(object sender, EventArgs e)
        {
            if (this.mnuViewEnableAltLanguage.Checked)
            {
                this.mnuViewAltLanguage.Enabled = true;

                Project.AltLanguageEnabled = true;

                // The import reads Project.AltLanguageFullPath, the path resolved when the project
                // loaded.
                Tools.ImportLanguageFile(Project.AltLanguageFullPath, this);
            }
            else
            {
                // Disabling the alternative language also unchecks and disables the language
                // switch.
                Project.AltLanguageEnabled = false;
                this.mnuViewAltLanguage.Checked = false;
                this.mnuViewAltLanguage.Enabled = false;

            }

            foreach (FormDisplay frm in this.MdiChildren)
            {
                for (int j = 0; j < framesTreeNode.Nodes.Count; j++)
                {
                    Display disp = (Display)framesTreeNode.Nodes[j].Tag;
                    foreach (Element ele in disp.Elements)
                    {
                        ele.ClearCache();
                    }
                }

                foreach (Element ele in frm.Display.Elements)
                {
                    ele.ClearCache();
                }
                frm.RefreshPanel();
            }
        }

        /// <summary>
        /// Display the properties of elements with warning or error.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LsvNotifications_DoubleClick(object sender, EventArgs e)
        {
            if (this.lsvNotifications.SelectedItems.Count > 0)
            {
                // Notifications added without an element have a null Tag and open nothing.
                Element element = (Element)
                this.lsvNotifications.SelectedItems[0].Tag;
                if (element != null)
                {
                    FormElementProperties frm = new FormElementProperties(element, this);
                    frm.ShowDialog(this);
                    frm.Dispose();
                }
            }
        }

        #endregion
    }
}
