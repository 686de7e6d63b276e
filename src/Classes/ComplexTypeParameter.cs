/*
 * Pairs a field definition with its value; the constructor stores the given objects as they are,
 * without copying them.
 */
namespace ObleDex.Classes
{
    public class ComplexTypeParameter
    {
        public ComplexTypeParameter(ComplexTypeField field, ComplexTypeFieldValue value)
        {
            Field = field;
            Value = value;
        }

        public ComplexTypeField Field
        {
            get;
            set;
        }

        public ComplexTypeFieldValue Value
        {
            get;
            set;
        }
    }
}
