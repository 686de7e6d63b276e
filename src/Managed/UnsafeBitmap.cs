using System.Drawing;
using System.Drawing.Imaging;

using ObleDex.Classes;

namespace ObleDex.Managed
{
    /// <summary>
    /// Reads the pixels of a bitmap straight from memory while it is locked as 24-bit PixelData.
    /// </summary>
    public unsafe class UnsafeBitmap
    {
        private BitmapData _bitmapData;
        private byte* _pixelBase;

        public UnsafeBitmap(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; private set; }

        /// <summary>
        /// Must be called before GetPixel and paired with UnlockBitmap.
        /// </summary>
        public void LockBitmap()
        {
            Rectangle bounds = new Rectangle(0, 0, Bitmap.Width, Bitmap.Height);
            _bitmapData = Bitmap.LockBits(bounds, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            _pixelBase = (byte*)_bitmapData.Scan0.ToPointer();
        }

        /// <summary>
        /// Rows are Stride bytes apart. The colour is opaque, so it compares equal to the
        /// Color.FromArgb(r, g, b) keys of the palette.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            PixelData* pixel = (PixelData*)(_pixelBase + y * _bitmapData.Stride + x * sizeof(PixelData));
            return Color.FromArgb(pixel->red, pixel->green, pixel->blue);
        }

        public void UnlockBitmap()
        {
            Bitmap.UnlockBits(_bitmapData);
            _pixelBase = null;
        }
    }
}
