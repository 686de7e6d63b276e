/*
 * Holds a text with an offset, a size, an index and a font offset, as plain settable properties
 * with no logic.
 */
namespace ObleDex.Classes.Converters
{
    public class StoredTexts
    {
        public string Text { get; set; }

        public int OffSet { get; set; }

        public int Size { get; set; }

        public int Index { get; set; }

        public int FontOffset { get; set; }
    }
}
