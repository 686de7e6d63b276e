/*
 * Describes variables by name, type, task, address and parent offset. Arrays add bounds per
 * dimension and a base type; struct arrays add the struct they hold; structs hold their members
 * and size.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ObleDex.Classes
{
    public class Variable
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public byte Task { get; set; }

        public uint Address { get; set; }

        public uint ParentOffset { get; set; }

        public string DisplayName { get { return Name; } }
    }

    public class VariableArray : Variable
    {
        public List<ArrayDimensions> Dimensions = new List<ArrayDimensions>();

        public string BaseType { get; set; }

        /// <summary>
        /// Hides rather than overrides the base property, so a VariableArray reached through a
        /// Variable reference shows only Name. With a base type, Name "a" and bounds 0..9 and 1..3
        /// give "a[0..9][1..3]".
        /// </summary>
        public new string DisplayName 
        { 
            get {
                if (string.IsNullOrEmpty(BaseType))
                    return Name;
                var result = Name;
                foreach(var dim in Dimensions)
                {
                    result += string.Format("[{0}..{1}]", dim.LoBound, dim.UpBound);
                }
                return result;
            }
        }
    }

    public class VariableStructArray : VariableArray
    {
        public VariableStruct BaseStruct { get; set; }
    }

    public class ArrayDimensions
    {
        public int LoBound { get; set; }
        public int UpBound { get; set; }
        /// <summary>
        /// Number of elements in the dimension, so 0..9 gives 10.
        /// </summary>
        public int Size { get { return UpBound - LoBound + 1; } }
    }
    public class VariableStruct : Variable
    {
        public int Size {get;set;}
        /// <summary>
        /// Members starts as an empty list, so callers can add to it without creating one.
        /// </summary>
        public List<Variable> Members { get; set; } = new List<Variable>();
    }
}
