/*
 * Holds a file name with an offset, a size and an index, as plain settable properties with no
 * logic.
 */
namespace ObleDex.Classes.Converters
{
    public class StoredImages
    {
        public string File { get; set; }

        public int OffSet { get; set; }

        public int Size { get; set; }

        public int Index { get; set; }
    }
}
