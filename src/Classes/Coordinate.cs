using System.Drawing;

namespace ObleDex.Classes
{
    /// <summary>
    /// Coordinate calculation.
    /// </summary>
    public static class Coordinate
    {
        /// <summary>
        /// Rounds point to grid size.
        /// </summary>
        /// <param name="point">Point to round.</param>
        /// <param name="gridSize">Size of the grid to which round the value.</param>
        /// <returns>Point with rounded values.</returns>
        public static Point Round(Point point, int gridSize)
        {
            return Round(point.X, point.Y, gridSize);
        }

        /// <summary>
        /// Rounds each axis to the nearest grid line, halves going up, e.g. x=7, grid 10 gives 10
        /// and x=4 gives 0. For negative x the remainder is negative, so it always rounds toward
        /// zero; a grid size of zero throws.
        /// </summary>
        public static Point Round(int x, int y, int gridSize)
        {
            Point returnPoint = new Point();

            int fractionX = x % gridSize;
            int fractionY = y % gridSize;

            int integralPartX = x / gridSize;
            int integralPartY = y / gridSize;

            returnPoint.X = (fractionX * 2 < gridSize) ? (integralPartX * gridSize) : ((integralPartX) * gridSize) + gridSize;
            returnPoint.Y = (fractionY * 2 < gridSize) ? (integralPartY * gridSize) : ((integralPartY) * gridSize) + gridSize;

            return returnPoint;
        }

        /// <summary>
        /// Rounds value to grid size.
        /// </summary>
        /// <param name="value">Value to round.</param>
        /// <param name="gridSize">Size of the grid to which round the value.</param>
        /// <returns>Rounded value.</returns>
        public static int Round(int value, int gridSize)
        {
            int fraction = value % gridSize;
            int integralPart = value / gridSize;

            if (fraction * 2 < gridSize)
            {
                return integralPart * gridSize;
            }
            else
            {
                return (integralPart * gridSize) + gridSize;
            }
        }

        /// <summary>
        /// Rounds up to the next multiple, e.g. 21 on grid 10 gives 30; exact multiples stay
        /// unchanged.
        /// </summary>
        public static int RoundUp(int value, int gridSize)
        {
            int fraction = value % gridSize;
            if (fraction != 0)
            {
                value += gridSize - fraction;
            }
            return value;
        }

        /// <summary>
        /// Determines if specified point is located in the rectangle.
        /// </summary>
        /// <param name="point">Point to check.</param>
        /// <param name="rectangle">Rectangle to check.</param>
        /// <returns>True if point is located in the rectangle, otherwise false.</returns>
        public static bool IsInRectangle(Point point, Rectangle rectangle)
        {
            // Both edges are inclusive, so a point on Right or Bottom, one pixel past the drawn
            // area, still counts as inside.
            return point.X >= rectangle.Left && point.X <= rectangle.Right && point.Y >= rectangle.Top && point.Y <= rectangle.Bottom;
        }

        /// <summary>
        /// Determines if specified point is located in a line.
        /// </summary>
        /// <param name="point">Point to check.</param>
        /// <param name="lineFrom">Line's start point.</param>
        /// <param name="lineTo">Line's end point.</param>
        /// <returns>True if point is located in the line, otherwise false.</returns>
        public static bool IsInLine(Point point, Point lineFrom, Point lineTo)
        {
            if (lineFrom.X == lineTo.X && point.X == lineFrom.X)
            {
                if (lineFrom.Y <= point.Y && point.Y <= lineTo.Y || lineFrom.Y >= point.Y && point.Y >= lineTo.Y)
                {
                    return true;
                }
            }

            else if (lineFrom.Y == lineTo.Y && point.Y == lineFrom.Y)
            {
                if (lineFrom.X <= point.X && point.X <= lineTo.X || lineFrom.X >= point.X && point.X >= lineTo.X)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
