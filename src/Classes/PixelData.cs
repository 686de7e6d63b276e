/*
 * Holds three color bytes for one pixel, declared in blue, green, red order.
 */
using System.Drawing.Imaging;

namespace ObleDex.Classes
{
    public struct PixelData
    {
        public byte blue;
        public byte green;
        public byte red;
    }
}
