namespace ObleDex.Forms
{
    partial class FormMain
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
            this.panel1 = new System.Windows.Forms.Panel();
            this.treProject = new System.Windows.Forms.TreeView();
            this.imgTree = new System.Windows.Forms.ImageList(this.components);
            this.mnuMain = new System.Windows.Forms.MenuStrip();
            this.mnuProject = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuProjectSave = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuProjectClose = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuProjectImport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuProjectExport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditCut = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuEditUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditRedo = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuEditSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuView = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewEnableAltLanguage = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewAltLanguage = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuViewShowGrid = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewShowLines = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewFrameBorders = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuViewZoomIn = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuViewZoomOut = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToClipboardToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.lsvNotifications = new System.Windows.Forms.ListView();
            this.colNotification = new System.Windows.Forms.ColumnHeader();
            this.cmnuNotifications = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmnuNotificationsClearSelected = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuNotificationsClearAll = new System.Windows.Forms.ToolStripMenuItem();
            this.imgNotifications = new System.Windows.Forms.ImageList(this.components);
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.cmnuDisplay = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmnuDisplayOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuDisplayMoveUp = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuDisplayMoveDown = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuDisplayProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuDisplayDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuDisplays = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmnuDisplaysAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuFrame = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmnuFrameOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuFrameMoveUp = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuFrameMoveDown = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuFrameProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuFrameDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuFrames = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmnuFramesAdd = new System.Windows.Forms.ToolStripMenuItem();
            this.cmnuLibraries = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmnuLibrariesManage = new System.Windows.Forms.ToolStripMenuItem();
            this.timBackup = new System.Windows.Forms.Timer(this.components);
            this.cmnuProject = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cmnuProjectSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.ssMain = new System.Windows.Forms.StatusStrip();
            this.ssPrgLoading = new System.Windows.Forms.ToolStripProgressBar();
            this.ssLblInformation = new System.Windows.Forms.ToolStripStatusLabel();
            this.ssLblCursor = new System.Windows.Forms.ToolStripStatusLabel();
            this.ssLblElement = new System.Windows.Forms.ToolStripStatusLabel();
            this.ofdProjectFile = new System.Windows.Forms.OpenFileDialog();
            this.panel1.SuspendLayout();
            this.mnuMain.SuspendLayout();
            this.cmnuNotifications.SuspendLayout();
            this.cmnuDisplay.SuspendLayout();
            this.cmnuDisplays.SuspendLayout();
            this.cmnuFrame.SuspendLayout();
            this.cmnuFrames.SuspendLayout();
            this.cmnuLibraries.SuspendLayout();
            this.cmnuProject.SuspendLayout();
            this.ssMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.treProject);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // treProject
            // 
            resources.ApplyResources(this.treProject, "treProject");
            this.treProject.ImageList = this.imgTree;
            this.treProject.Name = "treProject";
            this.treProject.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreProject_NodeMouseClick);
            this.treProject.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.TreProject_NodeMouseDoubleClick);
            // 
            // imgTree
            // 
            this.imgTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgTree.ImageStream")));
            this.imgTree.TransparentColor = System.Drawing.Color.Transparent;
            this.imgTree.Images.SetKeyName(0, "Project");
            this.imgTree.Images.SetKeyName(1, "Display");
            this.imgTree.Images.SetKeyName(2, "Library");
            this.imgTree.Images.SetKeyName(3, "Element");
            // 
            // mnuMain
            // 
            this.mnuMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuProject,
            this.mnuEdit,
            this.mnuView,
            this.mnuHelp});
            resources.ApplyResources(this.mnuMain, "mnuMain");
            this.mnuMain.Name = "mnuMain";
            // 
            // mnuProject
            // 
            this.mnuProject.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuProjectSave,
            this.mnuProjectClose,
            this.toolStripSeparator1,
            this.mnuProjectImport,
            this.mnuProjectExport});
            this.mnuProject.Name = "mnuProject";
            resources.ApplyResources(this.mnuProject, "mnuProject");
            // 
            // mnuProjectSave
            // 
            this.mnuProjectSave.Name = "mnuProjectSave";
            resources.ApplyResources(this.mnuProjectSave, "mnuProjectSave");
            this.mnuProjectSave.Click += new System.EventHandler(this.MnuProjectSave_Click);
            // 
            // mnuProjectClose
            // 
            this.mnuProjectClose.Name = "mnuProjectClose";
            resources.ApplyResources(this.mnuProjectClose, "mnuProjectClose");
            this.mnuProjectClose.Click += new System.EventHandler(this.MnuProjectClose_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // mnuProjectImport
            // 
            this.mnuProjectImport.Name = "mnuProjectImport";
            resources.ApplyResources(this.mnuProjectImport, "mnuProjectImport");
            this.mnuProjectImport.Click += new System.EventHandler(this.MnuProjectImport_Click);
            // 
            // mnuProjectExport
            // 
            this.mnuProjectExport.Name = "mnuProjectExport";
            resources.ApplyResources(this.mnuProjectExport, "mnuProjectExport");
            this.mnuProjectExport.Click += new System.EventHandler(this.MnuProjectExport_Click);
            // 
            // mnuEdit
            // 
            this.mnuEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuEditCopy,
            this.mnuEditCut,
            this.mnuEditPaste,
            this.toolStripSeparator4,
            this.mnuEditUndo,
            this.mnuEditRedo,
            this.toolStripSeparator2,
            this.mnuEditSettings});
            this.mnuEdit.Name = "mnuEdit";
            resources.ApplyResources(this.mnuEdit, "mnuEdit");
            // 
            // mnuEditCopy
            // 
            this.mnuEditCopy.Name = "mnuEditCopy";
            resources.ApplyResources(this.mnuEditCopy, "mnuEditCopy");
            this.mnuEditCopy.Click += new System.EventHandler(this.MnuEditCopy_Click);
            // 
            // mnuEditCut
            // 
            this.mnuEditCut.Name = "mnuEditCut";
            resources.ApplyResources(this.mnuEditCut, "mnuEditCut");
            this.mnuEditCut.Click += new System.EventHandler(this.MnuEditCut_Click);
            // 
            // mnuEditPaste
            // 
            this.mnuEditPaste.Name = "mnuEditPaste";
            resources.ApplyResources(this.mnuEditPaste, "mnuEditPaste");
            this.mnuEditPaste.Click += new System.EventHandler(this.MnuEditPaste_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            // 
            // mnuEditUndo
            // 
            this.mnuEditUndo.Name = "mnuEditUndo";
            resources.ApplyResources(this.mnuEditUndo, "mnuEditUndo");
            this.mnuEditUndo.Click += new System.EventHandler(this.MnuEditUndo_Click);
            // 
            // mnuEditRedo
            // 
            this.mnuEditRedo.Name = "mnuEditRedo";
            resources.ApplyResources(this.mnuEditRedo, "mnuEditRedo");
            this.mnuEditRedo.Click += new System.EventHandler(this.MnuEditRedo_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            // 
            // mnuEditSettings
            // 
            this.mnuEditSettings.Name = "mnuEditSettings";
            resources.ApplyResources(this.mnuEditSettings, "mnuEditSettings");
            this.mnuEditSettings.Click += new System.EventHandler(this.MnuEditSettings_Click);
            // 
            // mnuView
            // 
            this.mnuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuViewEnableAltLanguage,
            this.mnuViewAltLanguage,
            this.toolStripSeparator7,
            this.mnuViewShowGrid,
            this.mnuViewShowLines,
            this.mnuViewFrameBorders,
            this.toolStripSeparator5,
            this.mnuViewZoomIn,
            this.mnuViewZoomOut,
            this.toolStripSeparator3,
            this.copyToClipboardToolStripMenuItem});
            this.mnuView.Name = "mnuView";
            resources.ApplyResources(this.mnuView, "mnuView");
            // 
            // mnuViewEnableAltLanguage
            // 
            this.mnuViewEnableAltLanguage.CheckOnClick = true;
            this.mnuViewEnableAltLanguage.Name = "mnuViewEnableAltLanguage";
            resources.ApplyResources(this.mnuViewEnableAltLanguage, "mnuViewEnableAltLanguage");
            this.mnuViewEnableAltLanguage.Click += new System.EventHandler(this.mnuViewEnableAltLanguage_Click);
            // 
            // mnuViewAltLanguage
            // 
            this.mnuViewAltLanguage.CheckOnClick = true;
            this.mnuViewAltLanguage.Name = "mnuViewAltLanguage";
            resources.ApplyResources(this.mnuViewAltLanguage, "mnuViewAltLanguage");
            this.mnuViewAltLanguage.Click += new System.EventHandler(this.mnuViewAltLanguage_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            // 
            // mnuViewShowGrid
            // 
            this.mnuViewShowGrid.Checked = true;
            this.mnuViewShowGrid.CheckOnClick = true;
            this.mnuViewShowGrid.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuViewShowGrid.Name = "mnuViewShowGrid";
            resources.ApplyResources(this.mnuViewShowGrid, "mnuViewShowGrid");
            this.mnuViewShowGrid.Click += new System.EventHandler(this.RefreshActiveDisplayForm);
            // 
            // mnuViewShowLines
            // 
            this.mnuViewShowLines.CheckOnClick = true;
            this.mnuViewShowLines.Name = "mnuViewShowLines";
            resources.ApplyResources(this.mnuViewShowLines, "mnuViewShowLines");
            this.mnuViewShowLines.Click += new System.EventHandler(this.RefreshActiveDisplayForm);
            // 
            // mnuViewFrameBorders
            // 
            this.mnuViewFrameBorders.Checked = true;
            this.mnuViewFrameBorders.CheckOnClick = true;
            this.mnuViewFrameBorders.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuViewFrameBorders.Name = "mnuViewFrameBorders";
            resources.ApplyResources(this.mnuViewFrameBorders, "mnuViewFrameBorders");
            this.mnuViewFrameBorders.Click += new System.EventHandler(this.RefreshActiveDisplayForm);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            // 
            // mnuViewZoomIn
            // 
            this.mnuViewZoomIn.Name = "mnuViewZoomIn";
            resources.ApplyResources(this.mnuViewZoomIn, "mnuViewZoomIn");
            this.mnuViewZoomIn.Click += new System.EventHandler(this.mnuViewZoomIn_Click);
            // 
            // mnuViewZoomOut
            // 
            this.mnuViewZoomOut.Name = "mnuViewZoomOut";
            resources.ApplyResources(this.mnuViewZoomOut, "mnuViewZoomOut");
            this.mnuViewZoomOut.Click += new System.EventHandler(this.mnuViewZoomOut_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            // 
            // copyToClipboardToolStripMenuItem
            // 
            this.copyToClipboardToolStripMenuItem.Name = "copyToClipboardToolStripMenuItem";
            resources.ApplyResources(this.copyToClipboardToolStripMenuItem, "copyToClipboardToolStripMenuItem");
            this.copyToClipboardToolStripMenuItem.Click += new System.EventHandler(this.copyToClipboardToolStripMenuItem_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpAbout});
            this.mnuHelp.Name = "mnuHelp";
            resources.ApplyResources(this.mnuHelp, "mnuHelp");
            // 
            // mnuHelpAbout
            // 
            this.mnuHelpAbout.Name = "mnuHelpAbout";
            resources.ApplyResources(this.mnuHelpAbout, "mnuHelpAbout");
            this.mnuHelpAbout.Click += new System.EventHandler(this.MnuHelpAbout_Click);
            // 
            // splitter1
            // 
            resources.ApplyResources(this.splitter1, "splitter1");
            this.splitter1.Name = "splitter1";
            this.splitter1.TabStop = false;
            // 
            // lsvNotifications
            // 
            this.lsvNotifications.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colNotification});
            this.lsvNotifications.ContextMenuStrip = this.cmnuNotifications;
            resources.ApplyResources(this.lsvNotifications, "lsvNotifications");
            this.lsvNotifications.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lsvNotifications.Name = "lsvNotifications";
            this.lsvNotifications.SmallImageList = this.imgNotifications;
            this.lsvNotifications.UseCompatibleStateImageBehavior = false;
            this.lsvNotifications.View = System.Windows.Forms.View.Details;
            this.lsvNotifications.DoubleClick += new System.EventHandler(this.LsvNotifications_DoubleClick);
            // 
            // colNotification
            // 
            resources.ApplyResources(this.colNotification, "colNotification");
            // 
            // cmnuNotifications
            // 
            this.cmnuNotifications.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmnuNotificationsClearSelected,
            this.cmnuNotificationsClearAll});
            this.cmnuNotifications.Name = "cmnuNotifications";
            resources.ApplyResources(this.cmnuNotifications, "cmnuNotifications");
            // 
            // cmnuNotificationsClearSelected
            // 
            this.cmnuNotificationsClearSelected.Name = "cmnuNotificationsClearSelected";
            resources.ApplyResources(this.cmnuNotificationsClearSelected, "cmnuNotificationsClearSelected");
            this.cmnuNotificationsClearSelected.Click += new System.EventHandler(this.CmnuNotificationsClearSelected_Click);
            // 
            // cmnuNotificationsClearAll
            // 
            this.cmnuNotificationsClearAll.Name = "cmnuNotificationsClearAll";
            resources.ApplyResources(this.cmnuNotificationsClearAll, "cmnuNotificationsClearAll");
            this.cmnuNotificationsClearAll.Click += new System.EventHandler(this.CmnuNotificationsClearAll_Click);
            // 
            // imgNotifications
            // 
            this.imgNotifications.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgNotifications.ImageStream")));
            this.imgNotifications.TransparentColor = System.Drawing.Color.Fuchsia;
            this.imgNotifications.Images.SetKeyName(0, "Error");
            this.imgNotifications.Images.SetKeyName(1, "Warning");
            this.imgNotifications.Images.SetKeyName(2, "Information");
            // 
            // splitter2
            // 
            resources.ApplyResources(this.splitter2, "splitter2");
            this.splitter2.Name = "splitter2";
            this.splitter2.TabStop = false;
            // 
            // cmnuDisplay
            // 
            this.cmnuDisplay.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmnuDisplayOpen,
            this.cmnuDisplayMoveUp,
            this.cmnuDisplayMoveDown,
            this.cmnuDisplayProperties,
            this.cmnuDisplayDelete});
            this.cmnuDisplay.Name = "cmnuDisplay";
            this.cmnuDisplay.ShowImageMargin = false;
            resources.ApplyResources(this.cmnuDisplay, "cmnuDisplay");
            // 
            // cmnuDisplayOpen
            // 
            this.cmnuDisplayOpen.Name = "cmnuDisplayOpen";
            resources.ApplyResources(this.cmnuDisplayOpen, "cmnuDisplayOpen");
            this.cmnuDisplayOpen.Click += new System.EventHandler(this.CmnuDisplayOpen_Click);
            // 
            // cmnuDisplayMoveUp
            // 
            this.cmnuDisplayMoveUp.Name = "cmnuDisplayMoveUp";
            resources.ApplyResources(this.cmnuDisplayMoveUp, "cmnuDisplayMoveUp");
            this.cmnuDisplayMoveUp.Click += new System.EventHandler(this.CmnuDisplayMoveUp_Click);
            // 
            // cmnuDisplayMoveDown
            // 
            this.cmnuDisplayMoveDown.Name = "cmnuDisplayMoveDown";
            resources.ApplyResources(this.cmnuDisplayMoveDown, "cmnuDisplayMoveDown");
            this.cmnuDisplayMoveDown.Click += new System.EventHandler(this.CmnuDisplayMoveDown_Click);
            // 
            // cmnuDisplayProperties
            // 
            this.cmnuDisplayProperties.Name = "cmnuDisplayProperties";
            resources.ApplyResources(this.cmnuDisplayProperties, "cmnuDisplayProperties");
            this.cmnuDisplayProperties.Click += new System.EventHandler(this.CmnuDisplayProperties_Click);
            // 
            // cmnuDisplayDelete
            // 
            this.cmnuDisplayDelete.Name = "cmnuDisplayDelete";
            resources.ApplyResources(this.cmnuDisplayDelete, "cmnuDisplayDelete");
            this.cmnuDisplayDelete.Click += new System.EventHandler(this.CmnuDisplayDelete_Click);
            // 
            // cmnuDisplays
            // 
            this.cmnuDisplays.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmnuDisplaysAdd});
            this.cmnuDisplays.Name = "cmnuDisplays";
            this.cmnuDisplays.ShowImageMargin = false;
            resources.ApplyResources(this.cmnuDisplays, "cmnuDisplays");
            // 
            // cmnuDisplaysAdd
            // 
            this.cmnuDisplaysAdd.Name = "cmnuDisplaysAdd";
            resources.ApplyResources(this.cmnuDisplaysAdd, "cmnuDisplaysAdd");
            this.cmnuDisplaysAdd.Click += new System.EventHandler(this.CmnuDisplaysAdd_Click);
            // 
            // cmnuFrame
            // 
            this.cmnuFrame.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmnuFrameOpen,
            this.cmnuFrameMoveUp,
            this.cmnuFrameMoveDown,
            this.cmnuFrameProperties,
            this.cmnuFrameDelete});
            this.cmnuFrame.Name = "cmnuFrame";
            this.cmnuFrame.ShowImageMargin = false;
            resources.ApplyResources(this.cmnuFrame, "cmnuFrame");
            // 
            // cmnuFrameOpen
            // 
            this.cmnuFrameOpen.Name = "cmnuFrameOpen";
            resources.ApplyResources(this.cmnuFrameOpen, "cmnuFrameOpen");
            this.cmnuFrameOpen.Click += new System.EventHandler(this.CmnuFrameOpen_Click);
            // 
            // cmnuFrameMoveUp
            // 
            this.cmnuFrameMoveUp.Name = "cmnuFrameMoveUp";
            resources.ApplyResources(this.cmnuFrameMoveUp, "cmnuFrameMoveUp");
            this.cmnuFrameMoveUp.Click += new System.EventHandler(this.CmnuFrameMoveUp_Click);
            // 
            // cmnuFrameMoveDown
            // 
            this.cmnuFrameMoveDown.Name = "cmnuFrameMoveDown";
            resources.ApplyResources(this.cmnuFrameMoveDown, "cmnuFrameMoveDown");
            this.cmnuFrameMoveDown.Click += new System.EventHandler(this.CmnuFrameMoveDown_Click);
            // 
            // cmnuFrameProperties
            // 
            this.cmnuFrameProperties.Name = "cmnuFrameProperties";
            resources.ApplyResources(this.cmnuFrameProperties, "cmnuFrameProperties");
            this.cmnuFrameProperties.Click += new System.EventHandler(this.CmnuFrameProperties_Click);
            // 
            // cmnuFrameDelete
            // 
            this.cmnuFrameDelete.Name = "cmnuFrameDelete";
            resources.ApplyResources(this.cmnuFrameDelete, "cmnuFrameDelete");
            this.cmnuFrameDelete.Click += new System.EventHandler(this.CmnuFrameDelete_Click);
            // 
            // cmnuFrames
            // 
            this.cmnuFrames.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmnuFramesAdd});
            this.cmnuFrames.Name = "cmnuFrames";
            this.cmnuFrames.ShowImageMargin = false;
            resources.ApplyResources(this.cmnuFrames, "cmnuFrames");
            // 
            // cmnuFramesAdd
            // 
            this.cmnuFramesAdd.Name = "cmnuFramesAdd";
            resources.ApplyResources(this.cmnuFramesAdd, "cmnuFramesAdd");
            this.cmnuFramesAdd.Click += new System.EventHandler(this.CmnuFramesAdd_Click);
            // 
            // cmnuLibraries
            // 
            this.cmnuLibraries.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmnuLibrariesManage});
            this.cmnuLibraries.Name = "cmnuLibraries";
            this.cmnuLibraries.ShowImageMargin = false;
            resources.ApplyResources(this.cmnuLibraries, "cmnuLibraries");
            // 
            // cmnuLibrariesManage
            // 
            this.cmnuLibrariesManage.Name = "cmnuLibrariesManage";
            resources.ApplyResources(this.cmnuLibrariesManage, "cmnuLibrariesManage");
            this.cmnuLibrariesManage.Click += new System.EventHandler(this.CmnuLibrariesManage_Click);
            // 
            // timBackup
            // 
            this.timBackup.Enabled = true;
            this.timBackup.Interval = 30000;
            this.timBackup.Tick += new System.EventHandler(this.TimBackup_Tick);
            // 
            // cmnuProject
            // 
            this.cmnuProject.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmnuProjectSettings});
            this.cmnuProject.Name = "cmnuProject";
            resources.ApplyResources(this.cmnuProject, "cmnuProject");
            // 
            // cmnuProjectSettings
            // 
            this.cmnuProjectSettings.Name = "cmnuProjectSettings";
            resources.ApplyResources(this.cmnuProjectSettings, "cmnuProjectSettings");
            this.cmnuProjectSettings.Click += new System.EventHandler(this.CmnuProjectSettings_Click);
            // 
            // ssMain
            // 
            this.ssMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ssPrgLoading,
            this.ssLblInformation,
            this.ssLblCursor,
            this.ssLblElement});
            resources.ApplyResources(this.ssMain, "ssMain");
            this.ssMain.Name = "ssMain";
            this.ssMain.SizingGrip = false;
            // 
            // ssPrgLoading
            // 
            this.ssPrgLoading.Name = "ssPrgLoading";
            resources.ApplyResources(this.ssPrgLoading, "ssPrgLoading");
            // 
            // ssLblInformation
            // 
            this.ssLblInformation.Name = "ssLblInformation";
            resources.ApplyResources(this.ssLblInformation, "ssLblInformation");
            // 
            // ssLblCursor
            // 
            this.ssLblCursor.Name = "ssLblCursor";
            resources.ApplyResources(this.ssLblCursor, "ssLblCursor");
            // 
            // ssLblElement
            // 
            this.ssLblElement.Name = "ssLblElement";
            resources.ApplyResources(this.ssLblElement, "ssLblElement");
            this.ssLblElement.Spring = true;
            // 
            // ofdProjectFile
            // 
            resources.ApplyResources(this.ofdProjectFile, "ofdProjectFile");
            // 
            // FormMain
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.splitter2);
            this.Controls.Add(this.lsvNotifications);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.mnuMain);
            this.Controls.Add(this.ssMain);
            this.DoubleBuffered = true;
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.Name = "FormMain";
            this.Activated += new System.EventHandler(this.FormMain_Activated);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
            this.Load += new System.EventHandler(this.FormMain_Load);
            this.Scroll += new System.Windows.Forms.ScrollEventHandler(this.FormMain_MouseScroll);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormMain_KeyDown);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FormMain_MouseDown);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.FormMain_PreviewKeyDown);
            this.panel1.ResumeLayout(false);
            this.mnuMain.ResumeLayout(false);
            this.mnuMain.PerformLayout();
            this.cmnuNotifications.ResumeLayout(false);
            this.cmnuDisplay.ResumeLayout(false);
            this.cmnuDisplays.ResumeLayout(false);
            this.cmnuFrame.ResumeLayout(false);
            this.cmnuFrames.ResumeLayout(false);
            this.cmnuLibraries.ResumeLayout(false);
            this.cmnuProject.ResumeLayout(false);
            this.ssMain.ResumeLayout(false);
            this.ssMain.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.MenuStrip mnuMain;
        private System.Windows.Forms.ToolStripMenuItem mnuProject;
        private System.Windows.Forms.ToolStripMenuItem mnuProjectSave;
        private System.Windows.Forms.ToolStripMenuItem mnuProjectClose;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mnuProjectExport;
        private System.Windows.Forms.TreeView treProject;
        private System.Windows.Forms.ImageList imgTree;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ListView lsvNotifications;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.ImageList imgNotifications;
        private System.Windows.Forms.ColumnHeader colNotification;
        private System.Windows.Forms.ContextMenuStrip cmnuDisplay;
        private System.Windows.Forms.ToolStripMenuItem cmnuDisplayOpen;
        private System.Windows.Forms.ToolStripMenuItem cmnuDisplayMoveUp;
        private System.Windows.Forms.ToolStripMenuItem cmnuDisplayMoveDown;
        private System.Windows.Forms.ToolStripMenuItem cmnuDisplayProperties;
        private System.Windows.Forms.ContextMenuStrip cmnuDisplays;
        private System.Windows.Forms.ToolStripMenuItem cmnuDisplaysAdd;
        private System.Windows.Forms.ToolStripMenuItem cmnuDisplayDelete;
        private System.Windows.Forms.ContextMenuStrip cmnuFrame;
        private System.Windows.Forms.ToolStripMenuItem cmnuFrameOpen;
        private System.Windows.Forms.ToolStripMenuItem cmnuFrameMoveUp;
        private System.Windows.Forms.ToolStripMenuItem cmnuFrameMoveDown;
        private System.Windows.Forms.ToolStripMenuItem cmnuFrameProperties;
        private System.Windows.Forms.ContextMenuStrip cmnuFrames;
        private System.Windows.Forms.ToolStripMenuItem cmnuFramesAdd;
        private System.Windows.Forms.ToolStripMenuItem cmnuFrameDelete;
        private System.Windows.Forms.ToolStripMenuItem mnuView;
        internal System.Windows.Forms.ToolStripMenuItem mnuViewShowGrid;
        internal System.Windows.Forms.ToolStripMenuItem mnuViewShowLines;
        private System.Windows.Forms.ContextMenuStrip cmnuLibraries;
        private System.Windows.Forms.ToolStripMenuItem cmnuLibrariesManage;
        private System.Windows.Forms.ToolStripMenuItem mnuEdit;
        private System.Windows.Forms.ToolStripMenuItem mnuEditUndo;
        private System.Windows.Forms.ToolStripMenuItem mnuEditRedo;
        private System.Windows.Forms.ToolStripMenuItem mnuHelp;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpAbout;
        private System.Windows.Forms.Timer timBackup;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem mnuEditSettings;
        private System.Windows.Forms.ContextMenuStrip cmnuProject;
        private System.Windows.Forms.ToolStripMenuItem cmnuProjectSettings;
        private System.Windows.Forms.ContextMenuStrip cmnuNotifications;
        private System.Windows.Forms.ToolStripMenuItem cmnuNotificationsClearSelected;
        private System.Windows.Forms.ToolStripMenuItem cmnuNotificationsClearAll;
        private System.Windows.Forms.StatusStrip ssMain;
        private System.Windows.Forms.ToolStripStatusLabel ssLblCursor;
        private System.Windows.Forms.ToolStripStatusLabel ssLblElement;
        private System.Windows.Forms.ToolStripProgressBar ssPrgLoading;
        private System.Windows.Forms.ToolStripStatusLabel ssLblInformation;
        private System.Windows.Forms.ToolStripMenuItem mnuEditCopy;
        private System.Windows.Forms.ToolStripMenuItem mnuEditCut;
        private System.Windows.Forms.ToolStripMenuItem mnuEditPaste;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem mnuProjectImport;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        internal System.Windows.Forms.ToolStripMenuItem mnuViewFrameBorders;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem mnuViewZoomIn;
        private System.Windows.Forms.ToolStripMenuItem mnuViewZoomOut;
        private System.Windows.Forms.ToolStripMenuItem copyToClipboardToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        internal System.Windows.Forms.ToolStripMenuItem mnuViewAltLanguage;
        internal System.Windows.Forms.ToolStripMenuItem mnuViewEnableAltLanguage;
        private System.Windows.Forms.OpenFileDialog ofdProjectFile;
    }
}
