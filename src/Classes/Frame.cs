/*
 * Holds a named, sized set of elements and answers two questions about them: which element lies
 * under a point, and which elements are selected.
 */
using System.Drawing;
using System.Collections.Generic;

namespace ObleDex.Classes
{
    public class Frame
    {
        #region Properties

        public string Name { get; set; }

        public Size Size { get; set; }

        public List<Element> Elements { get; private set; }

        #endregion

        public Frame()
        {
            Elements = new List<Element>();
        }

        /// <summary>
        /// Pronalazi element po lokaciji
        /// </summary>
        /// <param name="position">Pozicija</param>
        /// <returns>Element</returns>
        public Element GetElement(Point position)
        {
            // Scans from the end of the list, so where rectangles overlap the element latest in
            // Elements is returned; null means no rectangle contains the point.
            for (int i = Elements.Count - 1; i >= 0; i--)
            {
                if (Coordinate.IsInRectangle(position, Elements[i].Rectangle))
                {
                    return Elements[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Vraća označene elemente
        /// </summary>
        /// <returns>Lista označenih elemenata</returns>
        public List<Element> GetSelectedElements()
        {
            // FindAll builds a new list each call, empty when nothing is selected, so changing it
            // does not change Elements.
            return Elements.FindAll(e => e.IsSelected == true);
        }

        /// <summary>
        /// Deselektuje sve elemente
        /// </summary>
        public void DeselectAllElements()
        {
            Elements.ForEach(e => e.IsSelected = false);
        }
    }
}
