/*
 * Holds one field definition of a complex type as plain strings; Clone returns a new object with
 * the same values, so edits to the copy leave the source unchanged.
 */
namespace ObleDex.Classes
{
    public class ComplexTypeField
    {
        public string Name { get; set; }
        public string Field { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        public string Default { get; set; }

        public ComplexTypeField Clone()
        {
            return new ComplexTypeField
            {
                Name = Name,
                Field = Field,
                Type = Type,
                Description = Description,
                Default = Default,
            };
        }
    }
}
