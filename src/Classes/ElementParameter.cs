/*
 * Describes one element parameter: a simple value or bound variable, or, for a complex type, a
 * list of rows that map each field definition to its value. Clone copies the type, its fields and
 * every row, so the copy shares no mutable object with the source.
 */
using System.Collections.Generic;

namespace ObleDex.Classes
{
    public class ElementParameter
    {
        #region Properties
        public string Variable { get; set; }
        public string Name { get; set; }
        public string Type { get; set; }
        public ComplexType ComplexType { get; set; }
        public string Default { get; set; }
        public string Description { get; set; }
        public string MappedValue { get; set; }
        public string MappedVariable { get; set; }
        /// <summary>
        /// Rows of field-to-value pairs; the list reference is fixed but its content is edited
        /// directly.
        /// </summary>
        public List<Dictionary<ComplexTypeField, ComplexTypeFieldValue>> MappedComplexType { get; private set; }
        public string Group { get; set; }
        public bool Hidden { get; set; }
        public bool Bindable { get; set; }
        public bool ReadOnly { get; set; }
        #endregion

        #region Constructors
        public ElementParameter()
        {
            MappedComplexType = new List<Dictionary<ComplexTypeField, ComplexTypeFieldValue>>();
        }
        #endregion

        public ElementParameter Clone()
        {
            ElementParameter clone = new ElementParameter
            {
                Variable = Variable,
                Name = Name,
                Type = Type,
                ComplexType = ComplexType != null ? ComplexType.Clone() : null,
                Default = Default,
                Description = Description,
                MappedValue = MappedValue,
                MappedVariable = MappedVariable,
                Group = Group,
                Hidden = Hidden,
                Bindable = Bindable,
                ReadOnly = ReadOnly
            };

            foreach (Dictionary<ComplexTypeField, ComplexTypeFieldValue> complexParam in MappedComplexType)
            {
                Dictionary<ComplexTypeField, ComplexTypeFieldValue> c = new Dictionary<ComplexTypeField, ComplexTypeFieldValue>();
                clone.MappedComplexType.Add(c);

                foreach (var p in complexParam)
                {
                    // Keys are fresh field copies, distinct from the objects in the clone's
                    // ComplexType.Fields; since they compare by reference, the clone's rows are
                    // found by iterating, not by looking up with those field objects.
                    c.Add(p.Key.Clone(), p.Value.Clone());
                }
            }

            return clone;
        }
    }
}
