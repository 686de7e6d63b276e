using System.Drawing;

using ObleDex.Forms;

namespace ObleDex.Classes
{
    public static class ScaleRatio
    {
        /// <summary>
        /// Racuna zaokruzenu vrednost za promenjenu razmeru u zavisnosti od GridSize-a
        /// </summary>
        /// <param name="value">Vrednost</param>
        /// <param name="scaleRatio">Razmera</param>
        /// <returns>Vrednost</returns>
        public static int Calculate(int value, double scaleRatio)
        {
            return Coordinate.Round((int)(value * scaleRatio), FormDisplay.GridSize);
        }

        /// <summary>
        /// Računanje udaljenosti tačke od centra i povratak sa novom udaljenosti sa novim razmerom
        /// </summary>
        /// <param name="point">Tačka</param>
        /// <param name="scaleRatio">Razmera</param>
        /// <param name="corner">Ćoše</param>
        /// <returns>Nova tačka</returns>
        public static Point Calculate(Point point, double scaleRatio, Point corner)
        {
            int offsetX = 0;

            int offsetY = 0;

            // The offset is |corner - point| * (1 - ratio), truncated and then grid-rounded. It is
            // always added when growing and subtracted when shrinking, whichever side the corner
            // is on. With corner (0,0), point (100,50) and ratio 2, the offsets are 100 and 50
            // before rounding.
            if (scaleRatio != 1)
            {
                 offsetX = Coordinate.Round(System.Math.Abs((int)((corner.X - point.X) * (1 - scaleRatio))), FormDisplay.GridSize);

                 offsetY = Coordinate.Round(System.Math.Abs((int)((corner.Y - point.Y) * (1 - scaleRatio))), FormDisplay.GridSize);
            }

            if (scaleRatio < 1)
            {
                offsetX = -offsetX;

                offsetY = -offsetY;
            }

            return new Point(point.X + offsetX, point.Y + offsetY);
        }
    }
}
