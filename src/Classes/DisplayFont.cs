/*
 * Holds one display font entry (index, typeface, size, weight); ToString returns Name, so lists
 * that show the object display its name.
 */
using System;

namespace ObleDex.Classes
{
    public class DisplayFont
    {
        public byte Index { get; set; }
        public string Name { get; set; }
        public string Font { get; set; }
        public int Size { get; set; }
        public bool Bold { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
