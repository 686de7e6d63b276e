// Stand-in for the outside PAL1131G.Objects.Praxis.Managed renderer DLL, written from what ObleDex
// calls. Reads the panel's font file, and holds the draw functions of the Praxis library
// (PAL1131G.Objects.Praxis.xml), drawn with the helpers of PAL1131G.Objects.Managed.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using PAL1131G.Objects.Managed;

namespace PAL1131G.Objects.Praxis.Managed
{
    public static class Wrapper
    {
        private const int FileHeaderSize = 68 + 138 + 50;
        private const int BlockHeaderSize = 8;
        private const int FontRecordSize = 48;

        /// <summary>
        /// Reads the font file into Canvas.Fonts (index = running number). The file is a 256-byte
        /// header, then blocks of {uint dwSize; uint dwID} and (dwSize - 8) / 48 - 1 font records
        /// {uint ID; 40 bytes UTF-16 name; uint FilePointer}, then one more record that is skipped;
        /// a dwSize of 0 ends the list. Returns 1 on success, 0 when unreadable or malformed (the
        /// list is then left as it was).
        /// </summary>
        public static int ReadFonts(string path)
        {
            byte[] data;
            try { data = File.ReadAllBytes(path); }
            catch (Exception) { return 0; }

            var fonts = new List<CPFont>();
            int pos = FileHeaderSize;
            while (true)
            {
                if (pos + BlockHeaderSize > data.Length) return 0;
                uint size = BitConverter.ToUInt32(data, pos);
                pos += BlockHeaderSize;
                if (size == 0) break;
                if (size < BlockHeaderSize + FontRecordSize) return 0;

                long count = (size - BlockHeaderSize) / FontRecordSize - 1;
                if (pos + (count + 1) * FontRecordSize > data.Length) return 0;
                for (long i = 0; i < count; i++, pos += FontRecordSize)
                {
                    string name = Encoding.Unicode.GetString(data, pos + 4, 40).Trim('\0');
                    int dash = name.IndexOf('-');
                    fonts.Add(new CPFont
                    {
                        Name = name,
                        Family = dash >= 0 ? name.Substring(0, dash) : name,
                        Size = (int)BitConverter.ToUInt32(data, pos),
                    });
                }
                pos += FontRecordSize;
            }

            Canvas.Fonts.Clear();
            Canvas.Fonts.AddRange(fonts);
            return 1;
        }

        /// <summary>
        /// The button in the current state's colour (Color when that state is missing), a 1-px
        /// border in the text colour, and the state's text (Text when missing or empty), centred.
        /// </summary>
        public static void DrawButton(IntPtr bitmap, int width, int height, int buttonId, string text, byte font, byte textColor, byte color, int currentState, IntPtr states, int stateCount)
        {
            var state = Item<CPState>(states, stateCount, currentState);
            using (var bmp = Canvas.Begin(bitmap, width, height))
            {
                if (bmp == null) return;
                using (var g = Canvas.GraphicsFor(bmp))
                {
                    Canvas.Fill(g, state?.Color ?? color);
                    Canvas.Border(g, bmp, 1, textColor);
                }
                string shown = string.IsNullOrEmpty(state?.Text) ? text : state.Value.Text;
                Canvas.Text(bmp, shown, font, textColor, new Rectangle(1, 1, width - 2, height - 2));
                Canvas.End(bmp, bitmap);
            }
        }

        /// <summary>
        /// The current state's colour and text, centred, with a 1-px border in the text colour;
        /// black without text when that state is missing.
        /// </summary>
        public static void DrawMultipleStatus(IntPtr bitmap, int width, int height, byte textColor, byte font, int currentState, IntPtr states, int stateCount)
        {
            var state = Item<CPState>(states, stateCount, currentState);
            using (var bmp = Canvas.Begin(bitmap, width, height))
            {
                if (bmp == null) return;
                using (var g = Canvas.GraphicsFor(bmp))
                {
                    Canvas.Fill(g, state?.Color ?? 0);
                    Canvas.Border(g, bmp, 1, textColor);
                }
                Canvas.Text(bmp, state?.Text, font, textColor, new Rectangle(1, 1, width - 2, height - 2));
                Canvas.End(bmp, bitmap);
            }
        }

        /// <summary>
        /// currentValue * scale, clamped to the range, with the given number of decimals and the
        /// unit, centred on the background colour. The text takes the limits' colour when the
        /// scaled value is below Low or above High.
        /// </summary>
        public static void DrawProcessValue(IntPtr bitmap, int width, int height, float currentValue, IntPtr range, double scale, int decimals, string unit, byte font, byte textColor, byte backgroundColor, IntPtr limits, int limitsCount)
        {
            double value = currentValue * scale;
            double shown = value;
            if (range != IntPtr.Zero)
            {
                var r = (CPRange)Marshal.PtrToStructure(range, typeof(CPRange));
                shown = Math.Max(Math.Min(r.Min, r.Max), Math.Min(Math.Max(r.Min, r.Max), shown));
            }
            string text = shown.ToString("F" + Math.Max(0, Math.Min(15, decimals)), CultureInfo.InvariantCulture);
            if (!string.IsNullOrEmpty(unit)) text += " " + unit;

            byte color = textColor;
            var limit = Item<CPLimits>(limits, limitsCount, 0);
            if (limit != null && (value < limit.Value.Low || value > limit.Value.High)) color = limit.Value.Color;

            using (var bmp = Canvas.Begin(bitmap, width, height))
            {
                if (bmp == null) return;
                using (var g = Canvas.GraphicsFor(bmp))
                {
                    Canvas.Fill(g, backgroundColor);
                }
                Canvas.Text(bmp, text, font, color, new Rectangle(0, 0, width, height));
                Canvas.End(bmp, bitmap);
            }
        }

        /// <summary>Item index of an unmanaged struct array, or null when it is not there.</summary>
        private static T? Item<T>(IntPtr array, int count, int index) where T : struct
        {
            if (array == IntPtr.Zero || index < 0 || index >= count) return null;
            return (T)Marshal.PtrToStructure(IntPtr.Add(array, index * Marshal.SizeOf(typeof(T))), typeof(T));
        }
    }
}
