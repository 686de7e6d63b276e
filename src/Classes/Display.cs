/*
 * Holds the elements placed on one display and answers selection queries over them: hit testing a
 * point, listing, clearing or dropping selected elements, and computing the bounding box of the
 * selection. The list reference cannot be replaced, but callers add and remove elements on it
 * directly.
 */
using System.Collections.Generic;
using System.Drawing;

namespace ObleDex.Classes
{
    public class Display
    {
        #region Properties

        public string Name { get; set; }
        public int NButtons { get; set; }
        public int NFrames { get; set; }
        public Size Size { get; set; }
        public List<Element> Elements { get; private set; }

        #endregion

        #region Constructors

        public Display()
        {
            Elements = new List<Element>();
        }

        #endregion

        #region Public methods

        public Element GetElement(Point position)
        {
            // Walks from the end so later entries win where rectangles overlap; edges count as
            // inside, and null means no hit.
            for (int i = Elements.Count - 1; i >= 0; i--)
            {
                if (Coordinate.IsInRectangle(position, Elements[i].Rectangle))
                {
                    return Elements[i];
                }
            }
            return null;
        }

        public List<Element> GetSelectedElements()
        {
            return Elements.FindAll(e => e.IsSelected);
        }

        public void DeselectAllElements()
        {
            Elements.ForEach(e => e.IsSelected = false);
        }

        public void DeselectElement(Element deselect)
        {
            foreach (Element e in Elements)
            {
                // Compares by reference, since Element defines no equality of its own.
                if (e.IsSelected && e == deselect)
                {
                    e.IsSelected = false;
                }
            }
        }

        public Rectangle GetSelectedElementsArea()
        {
            // Top-left starts at the display's far corner and bottom-right at zero, so each
            // selected element moves them toward the selection's bounds.
            Rectangle rectangle = Rectangle.Empty;
            rectangle.X = Size.Width;
            rectangle.Y = Size.Height;

            int bottomRightX = 0;
            int bottomRightY = 0;

            foreach (Element e in Elements)
            {
                if (e.IsSelected)
                {
                    if (e.Location.X < rectangle.X)
                    {
                        rectangle.X = e.Location.X;
                    }
                    if (e.Location.Y < rectangle.Y)
                    {
                        rectangle.Y = e.Location.Y;
                    }
                    if (e.Location.X + e.Size.Width > bottomRightX)
                    {
                        bottomRightX = e.Location.X + e.Size.Width;
                    }
                    if (e.Location.Y + e.Size.Height > bottomRightY)
                    {
                        bottomRightY = e.Location.Y + e.Size.Height;
                    }
                }
            }

            // Example: elements at (10,20) size 30x10 and (50,5) size 10x10 give X 10, Y 5, width
            // 50, height 25; with nothing selected the width and height come out as minus the
            // display size.
            rectangle.Width = bottomRightX - rectangle.X;
            rectangle.Height = bottomRightY - rectangle.Y;

            return rectangle;
        }

        #endregion
    }
}
