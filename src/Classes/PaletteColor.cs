/*
 * Pairs a palette index with its color.
 */
using System;

namespace ObleDex.Classes
{
    public class PaletteColor
    {
        #region Properties
        public int Index { get; set; }

        public System.Drawing.Color Color { get; set; }
        #endregion
    }
}
