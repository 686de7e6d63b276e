/*
 * Holds a field's value or bound variable; Clone makes a shallow member copy.
 */
namespace ObleDex.Classes
{
    public class ComplexTypeFieldValue
    {
        public string Value { get; set; }
        public string Variable { get; set; }
        public ComplexTypeFieldValue Clone()
        {
            return (ComplexTypeFieldValue)MemberwiseClone();
        }
    }
}
