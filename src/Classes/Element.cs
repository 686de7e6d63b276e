/*
 * Represents one element placed on a display, with its position, size, parameters and selection
 * state. Drawing goes through a bitmap built lazily by GenerateCache from the wrapper of the first
 * project library listing an element with the same FullName. The bitmap is reused on every draw
 * until ClearCache drops it, so changes to size or parameters show only after that.
 */
using ObleDex.Forms;
using System.Collections.Generic;
using System.Drawing;
namespace ObleDex.Classes
{
    public class Element
    {
        #region Properties
        public ushort Identifier { get; set; }
        public string Name { get; set; }
        public string FullName { get; set; }
        public string FunctionName { get; set; }
        public List<ElementParameter> Parameters { get; private set; }
        public bool IsSelected { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public int Scale { get; set; }
        /// <summary>
        /// Recomputed from Location and Size on each read, so it follows them.
        /// </summary>
        public Rectangle Rectangle
        {
            get
            {
                return new Rectangle(Location, Size);
            }
        }
        public bool KeepScalingRatio { get; set; }
        public float DefaultSizeRatio { get; set; }
        public bool IsUpdatable { get; set; }
        public string Description { get; set; }
        #endregion

        /// <summary>
        /// Null until the first draw and after ClearCache.
        /// </summary>
        private Bitmap _bitmapCache;

        #region Constructors
        public Element()
        {
            Parameters = new List<ElementParameter>();
        }
        #endregion

        #region Public methods
        public void Draw(Graphics graphics)
        {
            GenerateCache();

            graphics.DrawImage(_bitmapCache, Location.X, Location.Y);

            if (IsSelected)
            {
                // Only Draw outlines a selected element; DrawFrameElements draws the bitmap alone.
                graphics.DrawRectangle(Pens.Gray, Rectangle);
            }
        }

        public void DrawFrameElements(Graphics graphics, int offsetX, int offsetY)
        {
            GenerateCache();
            // The offsets shift the element, e.g. Location (10,4) with offsets (100,50) draws at
            // (110,54).
            graphics.DrawImage(_bitmapCache, Location.X + offsetX, Location.Y + offsetY);
        }

        public void GenerateCache()
        {
            if (_bitmapCache == null)
            {
                Library library = null;
                // The main form's project is searched in library order, and the first library
                // holding the same FullName supplies the wrapper.
                foreach (Library l in FormMain.Instance.Project.Libraries)
                {
                    if (l.Elements.Exists(e => e.FullName == FullName))
                    {
                        library = l;
                        break;
                    }
                }

                _bitmapCache = ObjectsAPI.Draw(this, library.Wrapper);
            }
        }

        /// <summary>
        /// The parameters are cloned too, so the copy is edited on its own.
        /// </summary>
        public Element Clone()
        {
            // The bitmap cache is not copied, so the clone builds its own on first draw.
            Element clone = new Element
            {
                Identifier = Identifier,
                Name = Name,
                FullName = FullName,
                FunctionName = FunctionName,
                IsSelected = IsSelected,
                Location = Location,
                Size = Size,
                KeepScalingRatio = KeepScalingRatio,
                DefaultSizeRatio = DefaultSizeRatio,
                Scale = Scale,
                IsUpdatable = IsUpdatable,
                Description = Description
            };
            Parameters.ForEach(p => clone.Parameters.Add(p.Clone()));
            return clone;
        }

        public void ClearCache()
        {
            _bitmapCache = null;
        }

        #endregion
    }
}
