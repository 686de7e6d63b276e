// Stand-in for the outside PAL1131G.Objects.Managed renderer DLL, written from what ObleDex calls.
// Draw functions of the Basic library (PAL1131G.Objects.Basic.xml); ObjectsAPI calls them by
// reflection with a CPBitmap pointer, the element size and the element's parameters.

using System;
using System.Drawing;

namespace PAL1131G.Objects.Managed
{
    public static class Wrapper
    {
        /// <summary>Black inside, with a border of lineWidth in lineColor (none when lineWidth &lt;= 0).</summary>
        public static void DrawFrame(IntPtr bitmap, int width, int height, string variableId, int lineWidth, byte lineColor, int frame, bool dashed)
        {
            using (var bmp = Canvas.Begin(bitmap, width, height))
            {
                if (bmp == null) return;
                using (var g = Canvas.GraphicsFor(bmp))
                {
                    Canvas.Fill(g, 0);
                    if (lineWidth > 0) Canvas.Border(g, bmp, lineWidth, lineColor, dashed);
                }
                Canvas.End(bmp, bitmap);
            }
        }

        /// <summary>The text on its background, aligned 0 left, 1 centre, 2 right.</summary>
        public static void DrawText(IntPtr bitmap, int width, int height, string text, byte font, int alignment, byte textColor, byte backgroundColor)
        {
            using (var bmp = Canvas.Begin(bitmap, width, height))
            {
                if (bmp == null) return;
                using (var g = Canvas.GraphicsFor(bmp))
                {
                    Canvas.Fill(g, backgroundColor);
                }
                Canvas.Text(bmp, text, font, textColor, new Rectangle(0, 0, width, height), alignment);
                Canvas.End(bmp, bitmap);
            }
        }

        /// <summary>The picture centred, unscaled, on the background colour. The palette is unused.</summary>
        public static void DrawImage(IntPtr bitmap, int width, int height, IntPtr image, byte backgroundColor, IntPtr palette)
        {
            using (var bmp = Canvas.Begin(bitmap, width, height))
            {
                if (bmp == null) return;
                using (var g = Canvas.GraphicsFor(bmp))
                using (var picture = Canvas.ReadImage(image))
                {
                    Canvas.Fill(g, backgroundColor);
                    // ObjectsAPI passes a 1x1 bitmap when there is no picture: draw nothing then.
                    if (picture != null && picture.Width * picture.Height > 1)
                    {
                        var dest = new Rectangle((width - picture.Width) / 2, (height - picture.Height) / 2, picture.Width, picture.Height);
                        g.DrawImage(picture, dest, 0, 0, picture.Width, picture.Height, GraphicsUnit.Pixel);
                    }
                }
                Canvas.End(bmp, bitmap);
            }
        }
    }
}
