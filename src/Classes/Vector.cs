/*
 * Holds an integer 2D displacement, either given directly or taken from start to end; for example,
 * (2,3) to (5,1) gives (3,-2).
 */
using System.Drawing;

namespace ObleDex.Classes
{
    public class Vector
    {
        #region Properties
        
        public int X { get; set; }

        public int Y { get; set; }

        #endregion

        public Vector (int x, int y)
        {
            X = x;
            Y = y;
        }

        public Vector(Point startPoint, Point endPoint)
        {
            X = endPoint.X - startPoint.X;

            Y = endPoint.Y - startPoint.Y;
        }

        /// <summary>
        /// Restuje vektor na nulu
        /// </summary>
        public void Zero()
        {
            X = Y = 0;
        }
    }
}
