/*
 * Edits one Display as an MDI child canvas. Each full paint renders the elements into a
 * native-size bitmap and draws it scaled up by the integer zoom. Mouse and key handlers change the
 * elements and save a snapshot to OperationHistory after most completed edits. The first paint
 * only shows a loading message and starts a background worker that builds each element's cache,
 * then repaints when the worker finishes. A drag spans several events: MouseDown records the
 * press, MouseMove starts and continues a move, resize or rubber-band selection through shared
 * fields, and the next MouseMove with no button pressed finishes it.
 */
using ObleDex.Classes;
using ObleDex.Controls;
using ObleDex.Properties;
using ObleDex.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace ObleDex.Forms
{
    public class FormDisplay : Form
    {
        #region Fields
        /// <summary>
        /// Sentinel (-1, -1) means no drag step has run yet. MovingElements fills it on the first
        /// step of a drag, and both MovingElements (when it cancels) and MovingElementEnd put the
        /// sentinel back.
        /// </summary>
        protected Point _moveLastPoint = new Point(-1, -1);
        /// <summary>
        /// Offset between the grid-rounded cursor and the first selected element's location,
        /// captured when a drag starts. Later steps subtract it, so the element keeps its position
        /// relative to the cursor instead of snapping its top-left corner to the cursor.
        /// </summary>
        protected Vector _moveCorrection = new Vector(0, 0);
        /// <summary>
        /// Elements moved by the current drag. A non-empty list tells a MouseMove with no button
        /// pressed to finish the move through MovingElementEnd.
        /// </summary>
        protected List<Element> _movedElements = new List<Element>();
        /// <summary>
        /// Native-size canvas (Display.Size, unzoomed) that all Draw helpers paint into. It is
        /// rebuilt on every full paint, and the previous instance is disposed first.
        /// </summary>
        protected Bitmap _bitmap;
        /// <summary>
        /// Created from _bitmap, so it is disposed and recreated together with it on each paint.
        /// </summary>
        protected Graphics _graphics;
        /// <summary>
        /// Rubber-band corners in canvas coordinates. Start has a value only while a selection
        /// rectangle is being dragged. Both are set together on the first step and cleared together
        /// by DrawingSelectionRectangleEnd.
        /// </summary>
        protected Point? _selectionRectangleStartPosition;
        protected Point? _selectionRectangleEndPosition;
        /// <summary>
        /// Element whose bottom-right handle is being dragged. It stays set for the whole drag and
        /// is cleared by the first MouseMove with no button pressed.
        /// </summary>
        protected Element _elementBeingResized = null;
        /// <summary>
        /// True until the first paint. That paint draws the loading message and starts the cache
        /// worker instead of drawing elements.
        /// </summary>
        protected bool _showLoader = true;
        /// <summary>
        /// Zoom for which the form's client size was last set. It starts at 0, so the first full
        /// paint at zoom 1 still resizes the client area once.
        /// </summary>
        private int _oldZoom;
        /// <summary>
        /// Integer scale factor. Panel coordinates are divided by it to get canvas points, and the
        /// bitmap is multiplied by it for display.
        /// </summary>
        protected int _zoom = 1;
        /// <summary>
        /// Set while a single selected element is being dragged. Together with _elementsBeingMoved
        /// it is reset by any MouseMove when the left button is not held.
        /// </summary>
        protected bool _elementBeingMoved = false;
        protected bool _elementsBeingMoved = false;
        /// <summary>
        /// Copied from the main window's alternate-language menu check at the start of every
        /// DrawElements.
        /// </summary>
        public bool bAltLanguage = false;
        /// <summary>
        /// Set by a left MouseDown and cleared by a left MouseUp. MouseMove uses it, through
        /// getMousePressedTime, to ignore drags shorter than 50 ms.
        /// </summary>
        private bool mousePressed;
        private DateTime mousePressedTime;
        /// <summary>
        /// Set by the arrow-key cases in FormDisplay_KeyDown so the handler saves a history
        /// snapshot after the nudge or resize.
        /// </summary>
        protected bool keyPressed;
        private DateTime keyPressedTime;

        private IContainer components;
        private DrawingPanel pnlDrawing;
        private ContextMenuStrip cmnuElement;
        private ToolStripMenuItem cmnuElementProperties;
        private ToolStripSeparator toolStripSeparator0;
        private ToolStripMenuItem cmnuElementDelete;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem cmnuElementMoveUp;
        private ToolStripMenuItem cmnuElementMoveDown;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem cmnuElementMoveTop;
        private ToolStripMenuItem cmnuElementMoveBottom;
        #endregion

        #region Properties
        /// <summary>
        /// Step used both to draw the grid or lines and to round positions and sizes. It returns
        /// the configured size only when the grid or the lines are shown, otherwise 1. It reads
        /// FormMain.Instance, not this form's MdiParent.
        /// </summary>
        public static int GridSize
        {
            get
            {
                if (FormMain.Instance.mnuViewShowGrid.Checked || FormMain.Instance.mnuViewShowLines.Checked)
                {
                    return Settings.Default.GridSize;
                }
                else
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// Backed by the main window's menu check, so every form sharing that menu sees the same
        /// value. Setting it changes the menu item.
        /// </summary>
        public bool ShowLines
        {
            get
            {
                return this.MainWindow.mnuViewShowLines.Checked;
            }

            set
            {
                this.MainWindow.mnuViewShowLines.Checked = value;
            }
        }

        public bool ShowGrid
        {
            get
            {
                return this.MainWindow.mnuViewShowGrid.Checked;
            }

            set
            {
                this.MainWindow.mnuViewShowGrid.Checked = value;
            }
        }

        /// <summary>
        /// The setter only stores the value. The panel size and the form's client size follow at
        /// the next full paint.
        /// </summary>
        public int Zoom
        {
            get
            {
                return _zoom;
            }

            set
            {
                _zoom = value;
            }
        }

        /// <summary>
        /// Null when the MDI parent is not a FormMain. ShowGrid, ShowLines and many handlers
        /// dereference it.
        /// </summary>
        public FormMain MainWindow
        {
            get
            {
                return this.MdiParent as FormMain;
            }
        }

        public Display Display
        {
            get;
            set;
        }

        /// <summary>
        /// Undo snapshots of the Display. Save is called once when the form is shown and again
        /// after each completed edit.
        /// </summary>
        public OperationHistory OperationHistory
        {
            get;
            private set;
        }

        /// <summary>
        /// Grid-rounded canvas point of the most recent left click.
        /// </summary>
        public Point LastMouseLocation
        {
            get;
            private set;
        }
        #endregion

        #region Constructors
        /// <summary>
        /// InitializeComponent must run first so pnlDrawing and the menu exist. The panel starts at
        /// the display's native size, which is zoom 1.
        /// </summary>
        public FormDisplay(Display display, FormMain formParent)
        {
            this.InitializeComponent();
            // MdiParent is assigned before ShowGrid and ShowLines are set below, because those
            // setters write to the parent's menu through MainWindow.
            this.MdiParent = formParent;
            this.Display = display;
            this.Text = display.Name;

            this.pnlDrawing.Size = display.Size;

            // These write the shared menu checks, so opening a new display turns the grid on and
            // the lines off for the main window as a whole.
            ShowGrid = true;
            ShowLines = false;
            _zoom = 1;
            this.OperationHistory = new OperationHistory();
            LastMouseLocation = Point.Empty;
            this.mousePressed = false;
            this.mousePressedTime = DateTime.Now;
        }
        #endregion

        #region PublicMethods
        /// <summary>
        /// Control.Refresh invalidates the panel and repaints it at once, so PnlDrawing_Paint runs
        /// before this returns.
        /// </summary>
        public void RefreshPanel()
        {
            this.pnlDrawing.Refresh();
        }
        #endregion

        #region EventHandlers
        /// <summary>
        /// Stores the initial state as the first history snapshot, so later edits have a baseline
        /// to return to.
        /// </summary>
        protected void FormDisplay_Shown(object sender, EventArgs e)
        {
            this.OperationHistory.Save(Display);
        }

        /// <summary>
        /// Two modes. On the very first paint it draws a centred loading message and starts the
        /// cache worker. On every later paint it rebuilds the native canvas, draws all layers, and
        /// blits a zoomed copy at the current scroll offset.
        /// </summary>
        protected void PnlDrawing_Paint(object sender, PaintEventArgs e)
        {
            if (_showLoader)
            {
                // WorkerReportsProgress must be true, or ReportProgress in LoaderWorker_DoWork
                // would throw.
                BackgroundWorker loaderWorker = new BackgroundWorker()
                {
                    WorkerReportsProgress = true
                };

                loaderWorker.DoWork += this.LoaderWorker_DoWork;
                loaderWorker.ProgressChanged += this.LoaderWorker_ProgressChanged;
                loaderWorker.RunWorkerCompleted += this.LoaderWorker_RunWorkerCompleted;

                e.Graphics.FillRectangle(Brushes.Black, new Rectangle(0, 0, this.Display.Size.Width, this.Display.Size.Height));

                // The message is centred by measuring it first: with a 320×240 display and a
                // 200×80 text box, it is drawn at (60, 80).
                string message = string.Format(Translations.LoadingMessage, Environment.NewLine);
                Font font = new Font(FontFamily.GenericSansSerif, 26F, FontStyle.Bold);

                var strSize = e.Graphics.MeasureString(message, font);

                e.Graphics.DrawString(message, font, Brushes.White, (this.Display.Size.Width - strSize.Width) / 2, (this.Display.Size.Height - strSize.Height) / 2);

                // The flag is cleared and the method returns, so elements are not drawn in this
                // paint. The worker's completion handler triggers the next, full paint.
                loaderWorker.RunWorkerAsync();
                _showLoader = false;
                return;
            }

            // The panel is resized on every paint to the zoomed size, which keeps its scroll range
            // matched to the scaled image.
            Size newClientSize = new Size(this.Display.Size.Width * _zoom, this.Display.Size.Height * _zoom);
            this.pnlDrawing.Size = newClientSize;

            // The Graphics is disposed before the bitmap it draws on.
            _graphics?.Dispose();
            _bitmap?.Dispose();
            _bitmap = new Bitmap(this.Display.Size.Width, this.Display.Size.Height);
            _graphics = Graphics.FromImage(_bitmap);
            // The background color is looked up by name from the settings. The same color is
            // passed to DrawGrid below.
            _graphics.FillRectangle(new SolidBrush(Color.FromName(Settings.Default.DefaultBackgroundColor)), 0, 0, this.Display.Size.Width, this.Display.Size.Height);

            // Layer order: grid and lines first, elements over them, then the outline of the
            // element waiting to be placed, and the rubber band on top.
            DrawSubsidiaryGrid();
            DrawSubsidiaryLines();
            DrawElements();
            DrawChosenElement();
            DrawSelectionRectangle();

            // Scales the canvas by the zoom factor: a 320×240 display at zoom 3 becomes a 960×720
            // image drawn into the panel.
            Bitmap bmpResized = new Bitmap(_bitmap.Width * _zoom, _bitmap.Height * _zoom);
            Rectangle destRect = new Rectangle(0, 0, bmpResized.Width, bmpResized.Height);
            Rectangle srcRect = new Rectangle(0, 0, _bitmap.Width, _bitmap.Height);
            using (var graphics = Graphics.FromImage(bmpResized))
            {
                graphics.DrawImage(_bitmap, destRect, srcRect, GraphicsUnit.Pixel);
            }

            // AutoScrollPosition is zero or negative once the panel is scrolled, so the image is
            // shifted to show the scrolled-to part.
            e.Graphics.DrawImage(bmpResized, pnlDrawing.AutoScrollPosition.X, pnlDrawing.AutoScrollPosition.Y);            

            bmpResized.Dispose();

            // After a zoom change the form's client area is resized to fit, and the panel is
            // repainted. _oldZoom is updated before that repaint, so the nested paint does not
            // resize again.
            if (_zoom != _oldZoom)
            {
                this.SetClientSizeCore(newClientSize.Width, newClientSize.Height);
                _oldZoom = _zoom;
                this.RefreshPanel();
            }
        }

        /// <summary>
        /// ControlPaint.DrawGrid picks a dot color that contrasts with the background color it is
        /// given. That is why it receives the canvas background color rather than a dot color.
        /// </summary>
        protected void DrawSubsidiaryGrid()
        {
            if (ShowGrid)
            {
                ControlPaint.DrawGrid(_graphics, new Rectangle(0, 0, this.Display.Size.Width, this.Display.Size.Height),
                    new Size(GridSize, GridSize), Color.FromName(Settings.Default.DefaultBackgroundColor));
            }
        }

        /// <summary>
        /// Draws full-length lines every GridSize pixels starting at 0. A height of 240 with a step
        /// of 10 gives horizontal lines at 0, 10 … 230, with none at 240.
        /// </summary>
        protected void DrawSubsidiaryLines()
        {
            if (ShowLines)
            {
                for (int i = 0; i < this.Display.Size.Height; i += GridSize)
                {
                    _graphics.DrawLine(Pens.DimGray, 0, i, this.Display.Size.Width, i);
                }

                for (int i = 0; i < this.Display.Size.Width; i += GridSize)
                {
                    _graphics.DrawLine(Pens.DimGray, i, 0, i, this.Display.Size.Height);
                }
            }
        }

        /// <summary>
        /// ChosenElement is an element picked in the main window but not yet placed. Its outline
        /// follows the cursor, because PnlDrawing_MouseMove moves it, until a left click adds a
        /// clone.
        /// </summary>
        protected void DrawChosenElement()
        {
            if (this.MainWindow.ChosenElement != null)
            {
                _graphics.DrawRectangle(Pens.Gray, this.MainWindow.ChosenElement.Rectangle);
            }
        }

        /// <summary>
        /// Elements are painted in list order, so later entries cover earlier ones. The reorder
        /// menu items rely on this. "DrawFrame" elements are drawn here, and all others draw
        /// themselves.
        /// </summary>
        protected void DrawElements()
        {
            bAltLanguage = FormMain.Instance.mnuViewAltLanguage.Checked;

            for (int i = 0; i < this.Display.Elements.Count; i++)
            {
                if (this.Display.Elements[i].FunctionName == "DrawFrame")
                {
                    Int32 lineWidth = 1;
                    Int32 lineColor = 215;
                    Int32 frameNumber = 0;
                    bool dashed = false;

                    // Parameters 1 to 4 are line width, palette index, frame number and dashed.
                    // Each uses MappedValue, or Default when that is null or empty. A string that
                    // does not parse gives 0 or false, because TryParse always assigns its out
                    // argument.
                    Int32.TryParse(String.IsNullOrEmpty(this.Display.Elements[i].Parameters[1].MappedValue) ? this.Display.Elements[i].Parameters[1].Default : this.Display.Elements[i].Parameters[1].MappedValue, out lineWidth);
                    Int32.TryParse(String.IsNullOrEmpty(this.Display.Elements[i].Parameters[2].MappedValue) ? this.Display.Elements[i].Parameters[2].Default : this.Display.Elements[i].Parameters[2].MappedValue, out lineColor);
                    Int32.TryParse(String.IsNullOrEmpty(this.Display.Elements[i].Parameters[3].MappedValue) ? this.Display.Elements[i].Parameters[3].Default : this.Display.Elements[i].Parameters[3].MappedValue, out frameNumber);
                    Boolean.TryParse(String.IsNullOrEmpty(this.Display.Elements[i].Parameters[4].MappedValue) ? this.Display.Elements[i].Parameters[4].Default : this.Display.Elements[i].Parameters[4].MappedValue, out dashed);

                    // lineWidth is the pen width and lineColor an index into ObjectsAPI.PaletteByIndex.
                    // The byte cast keeps only the low 8 bits, so 300 selects entry 44.
                    Pen linePen = new Pen(ObjectsAPI.PaletteByIndex[(byte)lineColor], lineWidth);

                    // A frame that references another display gets a black background before its
                    // border and contents are drawn.
                    if (frameNumber > 0) 
                    { 
                        SolidBrush brush = new SolidBrush(Color.Black);
                        // The width and height are reduced by 1 because DrawRectangle covers width
                        // + 1 pixels. The outline then stays inside the element's bounds, and the
                        // fill matches it.
                        _graphics.FillRectangle(brush, this.Display.Elements[i].Location.X, this.Display.Elements[i].Location.Y, this.Display.Elements[i].Size.Width - 1, this.Display.Elements[i].Size.Height - 1);
                        brush.Dispose();
                    }

                    // A frame with no positive line width is normally invisible. When the Frame
                    // Borders view option is checked, it still gets a dashed guide outline. A
                    // positive width draws a solid outline whatever that option is.
                    if (FormMain.Instance.mnuViewFrameBorders.Checked == true && lineWidth <= 0)
                    {
                        linePen.DashStyle = DashStyle.Dash;
                        _graphics.DrawRectangle(linePen, this.Display.Elements[i].Location.X, this.Display.Elements[i].Location.Y, this.Display.Elements[i].Size.Width - 1, this.Display.Elements[i].Size.Height - 1);
                    }
                    else if (lineWidth > 0)
                    {
                        _graphics.DrawRectangle(linePen, this.Display.Elements[i].Location.X, this.Display.Elements[i].Location.Y, this.Display.Elements[i].Size.Width - 1, this.Display.Elements[i].Size.Height - 1);
                    }
                    linePen.Dispose();

                    // frameNumber is a 1-based position among the nodes under framesTreeNode. A value of
                    // 0, or one past the last node, shows nothing. The embedded elements are drawn
                    // offset by this frame's location.
                    if (frameNumber > 0 && frameNumber <= MainWindow.framesTreeNode.Nodes.Count)
                    {
                        (MainWindow.framesTreeNode.Nodes[frameNumber - 1].Tag as Display).Elements.ForEach(e => { e.DrawFrameElements(_graphics, this.Display.Elements[i].Location.X, this.Display.Elements[i].Location.Y); });
                    }

                    // The selection outline is drawn after the embedded contents, so it stays
                    // visible on top of them.
                    if (this.Display.Elements[i].IsSelected == true)
                    {
                        _graphics.DrawRectangle(Pens.Gray, this.Display.Elements[i].Rectangle);
                    }

                    // The continue skips the generic Draw call below, which would otherwise draw
                    // the frame a second time.
                    continue;
                }

                this.Display.Elements[i].Draw(_graphics);
            }
        }

        /// <summary>
        /// Virtual, so derived forms can draw the rubber band differently. It draws only while a
        /// selection drag is under way.
        /// </summary>
        protected virtual void DrawSelectionRectangle()
        {
            if (_selectionRectangleStartPosition.HasValue)
            {
                _graphics.DrawRectangle(Pens.Gray, this.PrepareSelectionRectangle());
            }
        }

        /// <summary>
        /// Runs on the worker thread. The value passed to ReportProgress is the 1-based element
        /// index, not a percentage. LoaderWorker_ProgressChanged pairs it with the element count.
        /// </summary>
        protected void LoaderWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;

            for (int i = 0; i < this.Display.Elements.Count; i++)
            {
                worker.ReportProgress(i + 1);
                this.Display.Elements[i].GenerateCache();
            }
        }

        /// <summary>
        /// Runs after all caches are generated. The main window is told that loading ended, and a
        /// full repaint now draws the elements.
        /// </summary>
        protected void LoaderWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.MainWindow.ReportEndOfLoadingProcess();
            this.RefreshPanel();
        }

        /// <summary>
        /// Forwards, for example, 3 and 10 when the third of ten elements is being cached.
        /// </summary>
        protected void LoaderWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.MainWindow.ReportLoadingProgress(e.ProgressPercentage, this.Display.Elements.Count);
        }

        /// <summary>
        /// Converts panel coordinates to canvas coordinates by integer division: at zoom 3 a click
        /// at (10, 7) maps to (3, 2).
        /// </summary>
        protected void PnlDrawing_MouseClick(object sender, MouseEventArgs e)
        {
            Point point = new Point() { X = e.Location.X / _zoom, Y = e.Location.Y / _zoom };
            Element element = this.Display.GetElement(point);

            // The form's context menu is cleared on every click and set again only when the click
            // lands on an element.
            this.ContextMenuStrip = null;

            if (e.Button == MouseButtons.Left)
            {
                LastMouseLocation = Coordinate.Round(point, GridSize);

                // In placement mode a left click adds a clone of the chosen element at the end of
                // the list, which is the top of the drawing order. The chosen element's location
                // was already kept up to date by MouseMove, so the click point itself is not used
                // for placement.
                if (this.MainWindow.ChosenElement != null)
                {
                    this.Display.Elements.Add(this.MainWindow.ChosenElement.Clone());
                    this.MainWindow.ChosenElement = null;
                    this.OperationHistory.Save(this.Display);
                    this.RefreshPanel();
                }
                else
                {
                    if (element != null)
                    {
                        // Only Ctrl on its own keeps the existing selection. Ctrl combined with
                        // another modifier clears it like a plain click.
                        if (Control.ModifierKeys != Keys.Control)
                        {
                            this.Display.DeselectAllElements();
                        }

                        // Toggles the clicked element. After a plain click the selection was just
                        // cleared, so the clicked element usually becomes the only one selected.
                        if (element.IsSelected == false)
                        {
                            element.IsSelected = true;
                        }
                        else
                        {
                            this.Display.DeselectElement(element);
                        }

                        // The menu is tagged with the clicked element so that
                        // CmnuElementProperties_Click knows which element to open.
                        this.ContextMenuStrip = this.cmnuElement;
                        this.ContextMenuStrip.Tag = element;

                        MainWindow.SetElementStatus(element.Location.X, element.Location.Y, element.Size.Width, element.Size.Height);

                        this.RefreshPanel();
                    }
                    else
                    {
                        // A click on empty canvas clears the selection unless Ctrl is held.
                        if (Control.ModifierKeys != Keys.Control)
                        {
                            this.Display.DeselectAllElements();
                        }

                        this.RefreshPanel();
                    }
                }
            }
        }

        /// <summary>
        /// Here the point includes the scroll offset before dividing by the zoom. A scroll of -40
        /// with a click at 20 and zoom 2 gives canvas x = (40 + 20) / 2 = 30.
        /// </summary>
        protected void PnlDrawing_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            Point location = new Point() { X = (-pnlDrawing.AutoScrollPosition.X + e.Location.X) / _zoom, Y = (-pnlDrawing.AutoScrollPosition.Y + e.Location.Y) / _zoom };
            Element element = this.Display.GetElement(location);

            if (element != null && e.Button == MouseButtons.Left)
            {
                FormElementProperties formElementProperties = new FormElementProperties(element, this);
                // The properties dialog is modal. A snapshot is saved after it closes, whatever
                // the user did in it, and focus goes back to the MDI parent.
                formElementProperties.ShowDialog(this);
                formElementProperties.Dispose();
                this.MdiParent.Focus();
                this.OperationHistory.Save(Display);
            }
        }
        
        /// <summary>
        /// Handles every drag phase. In placement mode the chosen element follows the cursor. With
        /// the left button held over 50 ms it resizes, moves or rubber-bands. With no button
        /// pressed it finishes whichever operation is pending, or shows the resize cursor.
        /// </summary>
        protected void PnlDrawing_MouseMove(object sender, MouseEventArgs e)
        {
            Point mouseLocation = new Point() { X = e.Location.X / _zoom, Y = e.Location.Y / _zoom };

            List<Element> selectedElements = this.Display.GetSelectedElements();
            Element element = this.Display.GetElement(mouseLocation);

            // The move flags survive between moves only while the left button is held, as recorded
            // by MouseDown and MouseUp.
            if (!this.mousePressed)
            {
                _elementBeingMoved = false;
                _elementsBeingMoved = false;
            }

            // The status bar receives raw panel coordinates, which are zoomed and not divided.
            MainWindow.SetCursorStatus(e.X, e.Y);
            if (this.MainWindow.ChosenElement != null)
            {
                Point newLocation = Coordinate.Round(mouseLocation, GridSize);
                // The panel is repainted only when the grid-rounded position actually changes, not
                // on every pixel of movement.
                if (newLocation.X != this.MainWindow.ChosenElement.Location.X || newLocation.Y != this.MainWindow.ChosenElement.Location.Y)
                {
                    this.MainWindow.ChosenElement.Location = newLocation;
                    this.RefreshPanel();
                }
            }

            else if (e.Button == MouseButtons.Left)
            {
                // Holding the button for at least 50 ms separates a drag from a quick click, so a
                // click does not start a move or a rubber band.
                if (this.getMousePressedTime(DateTime.Now) > 50)
                {
                    if (selectedElements.Count == 1)
                    {
                        Rectangle rectangle = this.Display.GetSelectedElementsArea();
                        // Pressing outside a single selection deselects it, but only before any
                        // move or resize has begun. An ongoing drag keeps its element even if the
                        // cursor leaves it.
                        if (!Coordinate.IsInRectangle(mouseLocation, rectangle) && !_elementBeingMoved && !_elementsBeingMoved && _elementBeingResized == null)
                        {
                            this.Display.DeselectAllElements();
                        }

                        if (selectedElements.Count == 1)
                        {
                            MainWindow.SetElementStatus(selectedElements[0].Location.X, selectedElements[0].Location.Y, selectedElements[0].Size.Width, selectedElements[0].Size.Height);
                        }

                        // The handle is the 10×10 square around the bottom-right corner. Once a
                        // resize starts, _elementBeingResized keeps it going even after the cursor
                        // leaves that square.
                        if (this.IsCursorInResizeSquare(mouseLocation, selectedElements[0]))
                        {
                            _elementBeingResized = selectedElements[0];
                        }

                        if (_elementBeingResized != null && !_elementBeingMoved)
                        {
                            // The cursor is clamped to the canvas, so a resize can never push the
                            // element's right or bottom edge past the display.
                            if (mouseLocation.X > this.Display.Size.Width)
                            {
                                mouseLocation.X = this.Display.Size.Width;
                            }
                            else if (mouseLocation.X < 0)
                            {
                                mouseLocation.X = 0;
                            }

                            if (mouseLocation.Y > this.Display.Size.Height)
                            {
                                mouseLocation.Y = this.Display.Size.Height;
                            }
                            else if (mouseLocation.Y < 0)
                            {
                                mouseLocation.Y = 0;
                            }

                            // The shift is the grid-rounded distance from the element's current
                            // right or bottom edge to the cursor. The new size is the old size
                            // plus that shift, rounded again.
                            int shiftX = Coordinate.Round(mouseLocation.X - _elementBeingResized.Rectangle.Right, GridSize);
                            int shiftY = Coordinate.Round(mouseLocation.Y - _elementBeingResized.Rectangle.Bottom, GridSize);
                            if (shiftX != 0 || shiftY != 0)
                            {
                                int newWidth = Coordinate.Round(_elementBeingResized.Size.Width + shiftX, GridSize);
                                int newHeight = Coordinate.Round(_elementBeingResized.Size.Height + shiftY, GridSize);

                                // Sizes must stay positive. A shift that would collapse the
                                // element to 0 or less is ignored.
                                if (newWidth > 0 && newHeight > 0)
                                {
                                    float ratio = (float)newWidth / newHeight;

                                    // With KeepScalingRatio set, a new size is accepted only if
                                    // its width/height ratio is within 0.04 of DefaultSizeRatio.
                                    // With a ratio of 1.5 (60×40), a size of 61×40 (1.525) is
                                    // accepted and 62×40 (1.55) is rejected.
                                    if (_elementBeingResized.KeepScalingRatio == false || Math.Abs(ratio - _elementBeingResized.DefaultSizeRatio) < 0.04)
                                    {
                                        _elementBeingResized.Size = new Size(newWidth, newHeight);
                                        this.RefreshPanel();
                                    }
                                }
                            }
                        }
                        else if (_elementBeingMoved || selectedElements[0] == element)
                        {
                            _elementBeingMoved = true;
                            MovingElements(mouseLocation, selectedElements);
                        }
                    }
                    else if (selectedElements.Count > 1)
                    {
                        _elementsBeingMoved = true;
                        MovingElements(mouseLocation, selectedElements);
                    }
                    else if (!_selectionRectangleStartPosition.HasValue)
                    {
                        _selectionRectangleStartPosition = mouseLocation;
                        _selectionRectangleEndPosition = mouseLocation;
                    }
                    else
                    {
                        _selectionRectangleEndPosition = mouseLocation;
                        RefreshPanel();
                    }
                }
            }
            else if (e.Button == MouseButtons.None)
            {
                // No button is pressed, so any operation started by a drag is finished here rather
                // than in MouseUp.
                this.Cursor = Cursors.Default;
                if (selectedElements.Count != 1)
                {
                    MainWindow.ClearElementStatus();
                }

                if (_elementBeingResized != null)
                {
                    // The cache is cleared once at the end of a resize rather than on every step
                    // of the drag.
                    _elementBeingResized.ClearCache();
                    _elementBeingResized = null;
                    this.RefreshPanel();
                }
                else if (_movedElements.Count > 0)
                {
                    this.MovingElementEnd();
                    this.RefreshPanel();
                }
                else if (_selectionRectangleStartPosition.HasValue)
                {
                    // Selects every element touching the rubber band and then clears both corners.
                    Rectangle selectionRectangle = this.PrepareSelectionRectangle();
                    this.DrawingSelectionRectangleEnd(selectionRectangle);
                }
                else if (selectedElements.Count == 1 && element != null && selectedElements[0] == element)
                {
                    // Hovering over the handle of the single selected element shows the diagonal
                    // resize cursor.
                    if (this.IsCursorInResizeSquare(mouseLocation, element))
                    {
                        this.Cursor = Cursors.SizeNWSE;
                    }
                }
            }
        }

        /// <summary>
        /// Virtual. Moves the selection so that the first selected element keeps its original
        /// offset from the grid-rounded cursor. CorrectLocation then keeps the whole group inside
        /// the canvas.
        /// </summary>
        protected virtual void MovingElements(Point mouseLocation, List<Element> selectedElements)
        {
            Point roundedMouseLocation = Coordinate.Round(mouseLocation, GridSize);

            // The first step of a drag fixes the correction. With an element at (40, 30) and a
            // rounded cursor at (55, 38), the correction is (15, 8).
            if (_moveLastPoint.X == -1 && _moveLastPoint.Y == -1)
            {
                _moveLastPoint = new Point(selectedElements[0].Location.X, selectedElements[0].Location.Y);
                _moveCorrection = new Vector(roundedMouseLocation.X - selectedElements[0].Location.X, roundedMouseLocation.Y - selectedElements[0].Location.Y);

                // If the drag did not start over the selection, the selection is dropped and the
                // drag state reset, so nothing moves.
                if (!this.IsCursorAboveElementToMove(mouseLocation, selectedElements))
                {
                    this.Display.DeselectAllElements();
                    this.RefreshPanel();
                    _moveLastPoint = new Point(-1, -1);
                    _moveCorrection = new Vector(0, 0);
                    return;
                }
            }

            // The shift needed to put the first element at cursor minus correction. A rounded
            // cursor at (75, 48) gives (75 − 15 − 40, 48 − 8 − 30) = (20, 10).
            var vShift = new Vector(roundedMouseLocation.X - _moveCorrection.X - selectedElements[0].Location.X, roundedMouseLocation.Y - _moveCorrection.Y - selectedElements[0].Location.Y);

            // When _elementBeingMoved is set, CorrectLocation itself moves the elements.
            // Otherwise, as on the group path, it only pulls back the current positions, and the
            // loop below applies the shift.
            CorrectLocation(selectedElements, vShift);

            if (selectedElements.Count > 1)
            {
                foreach (Element element in selectedElements)
                {
                    Point roundLocation = Coordinate.Round(new Point(element.Location.X + vShift.X, element.Location.Y + vShift.Y), GridSize);
                    if (roundLocation.X == element.Location.X && roundLocation.Y == element.Location.Y)
                    {
                        continue;
                    }

                    element.Location = roundLocation;
                }
            }

            this.RefreshPanel();

            // Records what was moved, so a later MouseMove with no button pressed calls
            // MovingElementEnd.
            _movedElements = selectedElements;
        }

        /// <summary>
        /// Resets the drag state to its sentinels and saves one history snapshot for the whole
        /// drag.
        /// </summary>
        protected virtual void MovingElementEnd()
        {
            _moveCorrection.Zero();
            _moveLastPoint = new Point(-1, -1);
            _movedElements.Clear();
            this.OperationHistory.Save(this.Display);
        }

        /// <summary>
        /// Virtual. Tests the cursor against the bounding box of all the elements, not against each
        /// element, so a gap between selected elements still counts as above them.
        /// </summary>
        protected virtual bool IsCursorAboveElementToMove(Point mouseLocation, List<Element> elements)
        {
            Rectangle elementsRectangle = this.GetRectangleWithElements(elements);
            bool result = Coordinate.IsInRectangle(mouseLocation, elementsRectangle);
            return result;
        }

        /// <summary>
        /// Normalises the two corners so that a drag up and to the left works. A start of (50, 40)
        /// and an end of (20, 10) give x 20, y 10, width 30, height 30. It returns Rectangle.Empty
        /// when no drag is active. End must have a value whenever start does.
        /// </summary>
        protected Rectangle PrepareSelectionRectangle()
        {
            Rectangle result = Rectangle.Empty;

            if (_selectionRectangleStartPosition.HasValue)
            {
                int firstX = Math.Min(_selectionRectangleStartPosition.Value.X, _selectionRectangleEndPosition.Value.X);
                int firstY = Math.Min(_selectionRectangleStartPosition.Value.Y, _selectionRectangleEndPosition.Value.Y);
                int secondX = Math.Max(_selectionRectangleStartPosition.Value.X, _selectionRectangleEndPosition.Value.X);
                int secondY = Math.Max(_selectionRectangleStartPosition.Value.Y, _selectionRectangleEndPosition.Value.Y);

                result = new Rectangle(firstX, firstY, secondX - firstX, secondY - firstY);
            }

            return result;
        }

        protected void DrawingSelectionRectangleEnd(Rectangle selectionRectangle)
        {
            // Adds every element whose rectangle intersects the band to the selection. Elements
            // already selected stay selected.
            this.Display.Elements.FindAll(elem => Rectangle.Intersect(elem.Rectangle, selectionRectangle) != Rectangle.Empty).ForEach(el => el.IsSelected = true);
            _selectionRectangleEndPosition = _selectionRectangleStartPosition = null;
            this.RefreshPanel();
        }

        /// <summary>
        /// Bounding box of the elements. Elements (10, 10, 20, 20) and (50, 5, 10, 40) give min
        /// (10, 5) and max (60, 45), so the result is (10, 5, 50, 40).
        /// </summary>
        private Rectangle GetRectangleWithElements(List<Element> elements)
        {
            int minX = Int32.MaxValue;
            int minY = Int32.MaxValue;
            int maxX = 0;
            int maxY = 0;

            foreach (Element element in elements)
            {
                if (element.Location.X < minX)
                {
                    minX = element.Location.X;
                }

                if (element.Location.X + element.Size.Width > maxX)
                {
                    maxX = element.Location.X + element.Size.Width;
                }

                if (element.Location.Y < minY)
                {
                    minY = element.Location.Y;
                }

                if (element.Location.Y + element.Size.Height > maxY)
                {
                    maxY = element.Location.Y + element.Size.Height;
                }
            }

            var result = new Rectangle(minX, minY, maxX - minX, maxY - minY);
            return result;
        }

        /// <summary>
        /// Applies keyboard edits to the selection captured at entry. Delete removes elements.
        /// Arrows move by one pixel, or resize by one pixel with Ctrl. Ctrl+A selects all. Enter
        /// opens properties for a single selection. Any other key returns at once, leaving Handled
        /// false.
        /// </summary>
        public void FormDisplay_KeyDown(object sender, KeyEventArgs e)
        {
            List<Element> elements = this.Display.GetSelectedElements();
            keyPressed = false;

            switch (e.KeyCode)
            {
                case Keys.Delete:
                    // The frame and button counters on the Display are decremented for each
                    // selected element by name before the elements are removed.
                    foreach (Element element in elements)
                    {
                        if (element.Name == "Frame")
                        {
                            Display.NFrames--;
                        }

                        if (element.Name == "Button")
                        {
                            Display.NButtons--;
                        }
                    }

                    this.Display.Elements.RemoveAll(element => elements.Contains(element));
                    this.OperationHistory.Save(this.Display);
                    break;

                case Keys.Up:
                    // Ctrl+Up shrinks the height by 1. Every selected element must be taller than
                    // 1, or none changes.
                    if (e.Control)
                    {
                        bool areResizable = true;
                        foreach (Element element in elements)
                        {
                            if (element.Size.Height <= 1)
                            {
                                areResizable = false;
                            }
                        }

                        if (areResizable)
                        {
                            foreach (Element element in elements)
                            {
                                var size = element.Size;
                                size.Height -= 1;
                                element.Size = size;
                                element.ClearCache();
                            }
                        }
                    }
                    else
                    {
                        // A plain arrow moves the group by 1 pixel, bypassing the grid. If any
                        // element would leave the canvas, none of them moves, so their relative
                        // layout is kept.
                        bool areMovable = true;
                        foreach (Element element in elements)
                        {
                            if (element.Location.Y <= 0)
                            {
                                areMovable = false;
                            }
                        }

                        if (areMovable)
                        {
                            foreach (Element element in elements)
                            {
                                var location = element.Location;
                                location.Y -= 1;
                                element.Location = location;
                            }
                        }
                    }
                    // Marks an arrow edit so a snapshot is saved after the switch.
                    keyPressed = true;
                    break;

                case Keys.Down:
                    // Ctrl+Down grows the height by 1, provided no element's bottom edge already
                    // touches the canvas bottom.
                    if (e.Control)
                    {
                        bool areResizable = true;
                        foreach (Element element in elements)
                        {
                            if (element.Location.Y + element.Size.Height >= Display.Size.Height)
                            {
                                areResizable = false;
                            }
                        }

                        if (areResizable)
                        {
                            foreach (Element element in elements)
                            {
                                var size = element.Size;
                                size.Height += 1;
                                element.Size = size;
                                element.ClearCache();
                            }
                        }
                    }
                    else
                    {
                        bool areMovable = true;
                        foreach (Element element in elements)
                        {
                            if ((element.Location.Y + element.Size.Height) >= Display.Size.Height)
                            {
                                areMovable = false;
                            }
                        }

                        if (areMovable)
                        {
                            foreach (Element element in elements)
                            {
                                var location = element.Location;
                                location.Y += 1;
                                element.Location = location;
                            }
                        }
                    }
                    keyPressed = true;
                    break;

                case Keys.Left:
                    // Ctrl+Left shrinks the width by 1, which requires every width to be above 1.
                    if (e.Control)
                    {
                        bool areResizable = true;
                        foreach (Element element in elements)
                        {
                            if (element.Size.Width <= 1)
                            {
                                areResizable = false;
                            }
                        }

                        if (areResizable)
                        {
                            foreach (Element element in elements)
                            {
                                var size = element.Size;
                                size.Width -= 1;
                                element.Size = size;
                                element.ClearCache();
                            }
                        }
                    }
                    else
                    {
                        bool areMovable = true;
                        foreach (Element element in elements)
                        {
                            if (element.Location.X <= 0)
                            {
                                areMovable = false;
                            }
                        }

                        if (areMovable)
                        {
                            foreach (Element element in elements)
                            {
                                var location = element.Location;
                                location.X -= 1;
                                element.Location = location;
                            }
                        }
                    }
                    keyPressed = true;
                    break;

                case Keys.Right:
                    // Ctrl+Right grows the width by 1 unless some element already reaches the
                    // right edge.
                    if (e.Control)
                    {
                        bool areResizable = true;
                        foreach (Element element in elements)
                        {
                            if (element.Location.X + element.Size.Width >= Display.Size.Width)
                            {
                                areResizable = false;
                            }
                        }

                        if (areResizable)
                        {
                            foreach (Element element in elements)
                            {
                                var size = element.Size;
                                size.Width += 1;
                                element.Size = size;
                                element.ClearCache();
                            }
                        }
                    }
                    else
                    {
                        bool areMovable = true;
                        foreach (Element element in elements)
                        {
                            if ((element.Location.X + element.Size.Width) >= Display.Size.Width)
                            {
                                areMovable = false;
                            }
                        }

                        if (areMovable)
                        {
                            foreach (Element element in elements)
                            {
                                var location = element.Location;
                                location.X += 1;
                                element.Location = location;
                            }
                        }
                    }
                    keyPressed = true;
                    break;

                case Keys.A:
                    if (e.Control == true)
                    {
                        foreach (Element element in this.Display.Elements)
                        {
                            element.IsSelected = true;
                        }

                        break;
                    }

                    break;

                case Keys.Enter:
                    // Properties open only for exactly one selected element. Enter with zero or
                    // several elements selected does nothing beyond the refresh.
                    if (elements.Count == 1)
                    {
                        FormElementProperties formElementProperties = new FormElementProperties(elements[0], this);
                        formElementProperties.ShowDialog(this);
                        formElementProperties.Dispose();

                        this.MdiParent.Focus();

                        this.OperationHistory.Save(Display);
                    }

                    break;

                default:
                    return;
            }

            // Updates the status bar with the single element's new geometry.
            if (elements.Count == 1)
            {
                MainWindow.SetElementStatus(elements[0].Location.X, elements[0].Location.Y, elements[0].Size.Width, elements[0].Size.Height);
            }

            this.Refresh();

            if (keyPressed)
            {
                OperationHistory.Save(Display);
            }

            this.RefreshPanel();
            e.Handled = true;
        }

        /// <summary>
        /// The Tag is null when the right-click hit a multi-selection. In that case MouseDown has
        /// also disabled this item.
        /// </summary>
        private void CmnuElementProperties_Click(object sender, EventArgs e)
        {
            Element element = this.cmnuElement.Tag as Element;

            if (element != null)
            {
                FormElementProperties formElementProperties = new FormElementProperties(element, this);
                formElementProperties.ShowDialog(this);
                formElementProperties.Dispose();
                this.MdiParent.Focus();

                this.OperationHistory.Save(Display);
            }
        }

        /// <summary>
        /// Deletes every selected element, not only the one the menu was opened on, and adjusts the
        /// frame and button counters as the Delete key does.
        /// </summary>
        private void CmnuElementDelete_Click(object sender, EventArgs e)
        {
            foreach (Element element in this.Display.GetSelectedElements())
            {
                if (element.Name == "Frame")
                {
                    Display.NFrames--;
                }

                if (element.Name == "Button")
                {
                    Display.NButtons--;
                }

                this.Display.Elements.Remove(element);
            }

            this.OperationHistory.Save(Display);
            this.RefreshPanel();
        }

        /// <summary>
        /// "Up" means one place later in the list, so the element is drawn one layer higher. The
        /// last element is left in place.
        /// </summary>
        private void CmnuElementMoveUp_Click(object sender, EventArgs e)
        {
            foreach (Element element in this.Display.GetSelectedElements())
            {
                int index = this.Display.Elements.IndexOf(element);

                if (index < this.Display.Elements.Count - 1)
                {
                    this.Display.Elements.RemoveAt(index);
                    this.Display.Elements.Insert(index + 1, element);
                }
            }

            this.OperationHistory.Save(Display);
            this.RefreshPanel();
        }

        /// <summary>
        /// Swaps the element with the one before it, so it is drawn one layer lower. The first
        /// element stays.
        /// </summary>
        private void CmnuElementMoveDown_Click(object sender, EventArgs e)
        {
            foreach (Element element in this.Display.GetSelectedElements())
            {
                int index = this.Display.Elements.IndexOf(element);

                if (index > 0)
                {
                    this.Display.Elements.RemoveAt(index);
                    this.Display.Elements.Insert(index - 1, element);
                }
            }

            this.OperationHistory.Save(Display);
            this.RefreshPanel();
        }

        /// <summary>
        /// Moves each selected element to the end of the list, the topmost layer. An element
        /// already last is skipped.
        /// </summary>
        private void CmnuElementMoveTop_Click(object sender, EventArgs e)
        {
            foreach (Element element in this.Display.GetSelectedElements())
            {
                int index = this.Display.Elements.IndexOf(element);

                if (index < this.Display.Elements.Count - 1)
                {
                    this.Display.Elements.RemoveAt(index);
                    this.Display.Elements.Add(element);
                }
            }

            this.OperationHistory.Save(Display);
            this.RefreshPanel();
        }

        /// <summary>
        /// Moves each selected element to index 0, the bottom layer.
        /// </summary>
        private void CmnuElementMoveBottom_Click(object sender, EventArgs e)
        {
            foreach (Element element in this.Display.GetSelectedElements())
            {
                int index = this.Display.Elements.IndexOf(element);

                if (index > 0)
                {
                    this.Display.Elements.RemoveAt(index);
                    this.Display.Elements.Insert(0, element);
                }
            }

            this.OperationHistory.Save(Display);
            this.RefreshPanel();
        }

        /// <summary>
        /// A 10×10 square centred on the bottom-right corner. For an element with right 100 and
        /// bottom 60, it spans x 95 to 105 and y 55 to 65.
        /// </summary>
        private bool IsCursorInResizeSquare(Point cursorLocation, Element element)
        {
            var resizeSquare = new Rectangle(element.Rectangle.Right - 5, element.Rectangle.Bottom - 5, 10, 10);

            bool result = Coordinate.IsInRectangle(cursorLocation, resizeSquare);

            return result;
        }

        /// <summary>
        /// Wired to the panel's PreviewKeyDown, so the panel's keys go straight to
        /// FormDisplay_KeyDown. KeyData carries the modifiers, so Ctrl+arrow still resizes there.
        /// </summary>
        public void PnlDrawing_KeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            KeyEventArgs keyEventArgs = new KeyEventArgs(e.KeyData);

            FormDisplay_KeyDown(sender, keyEventArgs);

            // Plain and Shift arrows are marked as input keys so the panel keeps them instead of
            // letting them move focus.
            if ((((e.KeyData == Keys.Left)) ||
                ((e.KeyData == Keys.Up)) ||
                ((e.KeyData == Keys.Right)) ||
                ((e.KeyData == Keys.Down)) ||

                ((e.KeyData == (Keys.Shift | Keys.Left))) ||
                ((e.KeyData == (Keys.Shift | Keys.Up))) ||
                ((e.KeyData == (Keys.Shift | Keys.Right))) ||
                ((e.KeyData == (Keys.Shift | Keys.Down)))
               ))
            {
                e.IsInputKey = true;
            }
            RefreshPanel();
        }

        /// <summary>
        /// Arrows, plain or with a modifier (Ctrl resizes), are input keys for the form as well,
        /// so they are not used for focus navigation.
        /// </summary>
        public void FormDisplay_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // The KeyCode mask strips the modifier bits, so Ctrl+Left (Control | Left) is matched
            // as Left.
            Keys keyCode = e.KeyData & Keys.KeyCode;
            if ((((keyCode == Keys.Left)) ||
                ((keyCode == Keys.Up)) ||
                ((keyCode == Keys.Right)) ||
                ((keyCode == Keys.Down))
               ))
            {
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// Only clears the pressed flag. The drag itself is finished by the next MouseMove with no
        /// button pressed.
        /// </summary>
        private void PnlDrawing_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.mousePressed = false;
            }
        }

        private void mousePressedClickTimer_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A left press records when the press started. A right press chooses the context menu. One
        /// selected element under the cursor gives the full menu. An element inside a
        /// multi-selection gives the menu with Properties disabled and no Tag. An unselected
        /// element becomes the only selection. Empty space gives no menu.
        /// </summary>
        private void PnlDrawing_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.mousePressed = true;
                this.mousePressedTime = DateTime.Now;
            }

            else if (e.Button == MouseButtons.Right)
            {
                List<Element> selectedElements = this.Display.GetSelectedElements();

                Point point = new Point() { X = e.Location.X / _zoom, Y = e.Location.Y / _zoom };
                Element element = this.Display.GetElement(point);

                if (selectedElements.Count == 1 && selectedElements[0] == element)
                {
                    this.ContextMenuStrip = this.cmnuElement;
                    // Items[0] is Properties, the first item added in InitializeComponent.
                    this.ContextMenuStrip.Items[0].Enabled = true;
                    this.ContextMenuStrip.Tag = element;
                }
                else
                {
                    bool isOneSelected = false;

                    foreach (Element selectedElement in this.Display.GetSelectedElements())
                    {
                        if (selectedElement == element && element != null)
                        {
                            isOneSelected = true;
                        }
                    }

                    if (!isOneSelected)
                    {
                        // Right-clicking outside the current selection replaces it with the
                        // element under the cursor, if there is one.
                        this.Display.DeselectAllElements();

                        if (element != null)
                        {
                            element.IsSelected = true;

                            MainWindow.SetElementStatus(element.Location.X, element.Location.Y, element.Size.Width, element.Size.Height);

                            this.ContextMenuStrip = this.cmnuElement;
                            this.ContextMenuStrip.Items[0].Enabled = true;
                            this.ContextMenuStrip.Tag = element;
                        }
                        else
                        {
                            this.ContextMenuStrip = null;
                        }
                    }
                    else
                    {
                        // The menu acts on the whole multi-selection. Delete and reorder read the
                        // selection, and Properties, which needs one element, is disabled.
                        this.ContextMenuStrip = this.cmnuElement;
                        this.ContextMenuStrip.Items[0].Enabled = false;
                        this.ContextMenuStrip.Tag = null;
                    }
                }

                // The panel gets the form's menu as well: Mono does not pass a right click on the
                // panel up to the form.
                this.pnlDrawing.ContextMenuStrip = this.ContextMenuStrip;
                this.RefreshPanel();
            }
        }

        /// <summary>
        /// Returns the last canvas rendered at native size, without zoom. It is null until the
        /// first full paint after loading and is replaced, and disposed, by each later paint.
        /// </summary>
        public Image GetDisplayImage()
        {
            return _bitmap;
        }
        #endregion
        /// <summary>
        /// Milliseconds since the left button went down, computed as ticks divided by 10,000. It
        /// returns 0 when the button is not pressed, so no drag starts then.
        /// </summary>
        private long getMousePressedTime(DateTime now)
        {
            if (this.mousePressed)
            {
                return (DateTime.Now - this.mousePressedTime).Ticks / TimeSpan.TicksPerMillisecond;
            }

            return 0;
        }

        /// <summary>
        /// Applies vShift to each element when _elementBeingMoved is set. It then measures how far
        /// the selection lies outside the canvas and moves every element back by the same amount.
        /// The group therefore keeps its shape while being pushed inside.
        /// </summary>
        public void CorrectLocation(List<Element> selectedElements, Vector vShift)
        {
            bool fixElements = false;
            Size distance = new Size(0, 0);
            
            foreach (Element element in selectedElements)
            {
                var roundLocation = Coordinate.Round(new Point(element.Location.X + vShift.X, element.Location.Y + vShift.Y), GridSize);
                if (roundLocation.X == element.Location.X && roundLocation.Y == element.Location.Y &&
                   roundLocation.X != element.Location.X && roundLocation.Y != element.Location.Y)
                {
                    continue;
                }

                if (_elementBeingMoved == true)
                { 
                    element.Location = roundLocation;
                }

                int x = element.Location.X + element.Size.Width;
                int y = element.Location.Y + element.Size.Height;
                // The largest overflow past the right or bottom edge wins. On a 320-wide canvas,
                // an element at x 300 with width 40 overflows by 20 and is moved back to x 280.
                if (x > this.Display.Size.Width || y > this.Display.Size.Height)
                {
                    fixElements = true;
                    int distanceLength = x - this.Display.Size.Width;
                    if (distanceLength > 0 && distanceLength > distance.Width)
                    {
                        distance.Width = distanceLength;
                    }

                    distanceLength = y - this.Display.Size.Height;
                    if (distanceLength > 0 && distanceLength > distance.Height)
                    {
                        distance.Height = distanceLength;
                    }
                }

                // A negative position stores that negative value, so the subtraction adds it back.
                // An element at (-15, 30) gives a distance of (-15, 0) and ends at (0, 30).
                if (element.Location.X < 0 || element.Location.Y < 0)
                {
                    fixElements = true;
                    if (element.Location.X < distance.Width)
                    {
                        distance.Width = element.Location.X;
                    }

                    if (element.Location.Y < distance.Height)
                    {
                        distance.Height = element.Location.Y;
                    }
                }
            }

            if (fixElements == true)
            {
                foreach (Element element in selectedElements)
                {
                    // Point.Subtract moves every selected element by the same vector.
                    element.Location = Point.Subtract(element.Location, distance);
                }
            }
        }

        #region Designer
        /// <summary>
        /// Disposes the designer components, including the context menu, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the element context menu and the drawing panel and wires their events. The
        /// panel's PreviewKeyDown goes to PnlDrawing_KeyDown. The form uses a fixed dialog border
        /// without maximize or minimize, so its size changes only through SetClientSizeCore when
        /// the zoom changes.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormDisplay));
            this.cmnuElement = new ContextMenuStrip(this.components);
            this.cmnuElementProperties = new ToolStripMenuItem();
            this.toolStripSeparator0 = new ToolStripSeparator();
            this.cmnuElementDelete = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.cmnuElementMoveUp = new ToolStripMenuItem();
            this.cmnuElementMoveDown = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.cmnuElementMoveTop = new ToolStripMenuItem();
            this.cmnuElementMoveBottom = new ToolStripMenuItem();
            this.pnlDrawing = new DrawingPanel();
            this.cmnuElement.SuspendLayout();
            this.SuspendLayout();

            this.cmnuElement.Items.AddRange(new ToolStripItem[]
            {
                this.cmnuElementProperties,
                this.toolStripSeparator0,
                this.cmnuElementDelete,
                this.toolStripSeparator1,
                this.cmnuElementMoveUp,
                this.cmnuElementMoveDown,
                this.toolStripSeparator2,
                this.cmnuElementMoveTop,
                this.cmnuElementMoveBottom
            });
            this.cmnuElement.Name = "cmnuElement";
            this.cmnuElement.ShowImageMargin = false;
            resources.ApplyResources(this.cmnuElement, "cmnuElement");

            this.cmnuElementProperties.Name = "cmnuElementProperties";
            resources.ApplyResources(this.cmnuElementProperties, "cmnuElementProperties");
            this.cmnuElementProperties.Click += new EventHandler(this.CmnuElementProperties_Click);

            this.toolStripSeparator0.Name = "toolStripSeparator0";
            resources.ApplyResources(this.toolStripSeparator0, "toolStripSeparator0");

            this.cmnuElementDelete.Name = "cmnuElementDelete";
            resources.ApplyResources(this.cmnuElementDelete, "cmnuElementDelete");
            this.cmnuElementDelete.Click += new EventHandler(this.CmnuElementDelete_Click);

            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");

            this.cmnuElementMoveUp.Name = "cmnuElementMoveUp";
            resources.ApplyResources(this.cmnuElementMoveUp, "cmnuElementMoveUp");
            this.cmnuElementMoveUp.Click += new EventHandler(this.CmnuElementMoveUp_Click);

            this.cmnuElementMoveDown.Name = "cmnuElementMoveDown";
            resources.ApplyResources(this.cmnuElementMoveDown, "cmnuElementMoveDown");
            this.cmnuElementMoveDown.Click += new EventHandler(this.CmnuElementMoveDown_Click);

            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");

            this.cmnuElementMoveTop.Name = "cmnuElementMoveTop";
            resources.ApplyResources(this.cmnuElementMoveTop, "cmnuElementMoveTop");
            this.cmnuElementMoveTop.Click += new EventHandler(this.CmnuElementMoveTop_Click);

            this.cmnuElementMoveBottom.Name = "cmnuElementMoveBottom";
            resources.ApplyResources(this.cmnuElementMoveBottom, "cmnuElementMoveBottom");
            this.cmnuElementMoveBottom.Click += new EventHandler(this.CmnuElementMoveBottom_Click);

            this.pnlDrawing.BackColor = Color.White;
            resources.ApplyResources(this.pnlDrawing, "pnlDrawing");
            this.pnlDrawing.Name = "pnlDrawing";
            this.pnlDrawing.Paint += new PaintEventHandler(this.PnlDrawing_Paint);
            this.pnlDrawing.MouseClick += new MouseEventHandler(this.PnlDrawing_MouseClick);
            this.pnlDrawing.MouseDoubleClick += new MouseEventHandler(this.PnlDrawing_MouseDoubleClick);
            this.pnlDrawing.MouseDown += new MouseEventHandler(this.PnlDrawing_MouseDown);
            this.pnlDrawing.MouseMove += new MouseEventHandler(this.PnlDrawing_MouseMove);
            this.pnlDrawing.MouseUp += new MouseEventHandler(this.PnlDrawing_MouseUp);
            this.pnlDrawing.PreviewKeyDown += new PreviewKeyDownEventHandler(this.PnlDrawing_KeyDown);

            this.AutoScaleMode = AutoScaleMode.None;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.pnlDrawing);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormDisplay";
            this.Shown += new EventHandler(this.FormDisplay_Shown);
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(this.FormDisplay_PreviewKeyDown);
            this.cmnuElement.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
