/*
 * Describes a composite value type as a named list of field definitions, optionally flagged as an
 * array, and builds empty value rows for it and deep copies of it.
 */
using System.Collections.Generic;

namespace ObleDex.Classes
{
    public class ComplexType
    {
        #region Properties

        public string Name { get; set; }
        public bool IsArray { get; set; }

        public List<ComplexTypeField> Fields { get; private set; }

        #endregion

        #region Constructors

        public ComplexType()
        {
            Fields = new List<ComplexTypeField>();
        }

        #endregion

        #region Static methods

        /// <summary>
        /// The row is keyed by the type's own field objects, which compare by reference, so entries
        /// are found with those same instances; every value starts as an empty
        /// ComplexTypeFieldValue.
        /// </summary>
        public static Dictionary<ComplexTypeField, ComplexTypeFieldValue> CreateNewRow(ComplexType complexType)
        {
            Dictionary<ComplexTypeField, ComplexTypeFieldValue> dict = new Dictionary<ComplexTypeField, ComplexTypeFieldValue>();

            foreach (var field in complexType.Fields)
            {
                dict.Add(field, new ComplexTypeFieldValue());
            }

            return dict;
        }

        #endregion

        public ComplexType Clone()
        {
            ComplexType clone = new ComplexType
            {
                Name = Name,
                IsArray = IsArray
            };
            Fields.ForEach(f => clone.Fields.Add(f.Clone()));
            return clone;
        }
    }

}
