/*
 * Builds one library element definition from an Object node of a library file, including its
 * parameters and any complex types those parameters declare. ProjectConverter.LoadLibrary calls it
 * for each Object it finds. The elements it returns are what the display and frame loaders later
 * match by FullName and clone parameters from.
 */
using System.Drawing;
using System.Xml;

namespace ObleDex.Classes.Converters
{
    public class ElementConverter
    {
        #region XML loader
        public static Element FromXml(XmlNode elementNode, Library library)
        {
            Element element = new Element();
            // The identifier is the library's base Identifier plus the element's hex offset, cut
            // down to 16 bits. For example, library 0x1000 with Identifier "0A" gives 0x100A. The
            // addition happens as int before the cast, so 0xFFFF plus 0x0002 wraps to 0x0001.
            element.Identifier = (ushort)(library.Identifier + System.Convert.ToUInt16(elementNode.Attributes["Identifier"].Value, 16));
            element.Name = elementNode.Attributes["Name"].Value;
            // FullName takes the form "LibraryName:ElementName", and it is the key that saved
            // displays use to find this element again.
            element.FullName = string.Format("{0}:{1}", library.Name, elementNode.Attributes["Name"].Value);
            element.FunctionName = elementNode.Attributes["FunctionName"].Value;
            element.Location = new Point(0, 0);
            element.Size = new Size(
                System.Convert.ToInt32(elementNode.Attributes["Width"].Value),
                System.Convert.ToInt32(elementNode.Attributes["Height"].Value));
            // Width divided by height as a float; for example, 200 by 100 gives 2.0. A Height of 0
            // gives Infinity, or NaN for 0 by 0, rather than an exception.
            element.DefaultSizeRatio = (float)(element.Size.Width) / element.Size.Height;
            var strValue = ProjectConverter.GetAttributeValueIfExists(elementNode, "KeepScalingRatio");
            // Only "true" in any letter case turns this on; an absent attribute or any other text
            // gives false.
            element.KeepScalingRatio = !string.IsNullOrEmpty(strValue) && strValue.ToLower() == "true" ? true : false;
            // A missing IsUpdatable comes back as an empty string, which Convert.ToBoolean rejects
            // with a FormatException. In effect this attribute is required.
            element.IsUpdatable = System.Convert.ToBoolean(ProjectConverter.GetAttributeValueIfExists(elementNode, "IsUpdatable"));
            element.Description = ProjectConverter.GetAttributeValueIfExists(elementNode, "Description");

            // Load element's parameters
            foreach (XmlNode parameterNode in elementNode.SelectNodes("Parameters/Group/Parameter"))
            {
                // Parameters are gathered from every Group, and each one records the Name of its
                // parent group. When absent, Hidden and ReadOnly default to false and Bindable
                // defaults to true. A present value other than true or false makes bool.Parse
                // throw.
                ElementParameter parm = new ElementParameter()
                {
                    Name = ProjectConverter.GetAttributeValueIfExists(parameterNode, "Name"),
                    Variable = ProjectConverter.GetAttributeValueIfExists(parameterNode, "Variable"),
                    Type = ProjectConverter.GetAttributeValueIfExists(parameterNode, "Type"),
                    Default = ProjectConverter.GetAttributeValueIfExists(parameterNode, "Default"),
                    Description = ProjectConverter.GetAttributeValueIfExists(parameterNode, "Description"),
                    Group = ProjectConverter.GetAttributeValueIfExists(parameterNode.ParentNode, "Name"),
                    Hidden = ProjectConverter.GetBooleanAttributeValueIfExists(parameterNode, "Hidden", false),
                    Bindable = ProjectConverter.GetBooleanAttributeValueIfExists(parameterNode, "Bindable", true),
                    ReadOnly = ProjectConverter.GetBooleanAttributeValueIfExists(parameterNode, "ReadOnly", false)
                };

                // Check if we need to load a type for this node
                XmlNode typeNode = parameterNode.SelectSingleNode("Type");
                // Only a Type child makes the parameter complex. Its Item children become the
                // type's field definitions, kept in document order.
                if (typeNode != null)
                {
                    ComplexType type = new ComplexType();

                    foreach (XmlNode itemNode in typeNode.SelectNodes("Item"))
                    {
                        ComplexTypeField item = new ComplexTypeField
                        {
                            Name = ProjectConverter.GetAttributeValueIfExists(itemNode, "Name"),
                            Field = ProjectConverter.GetAttributeValueIfExists(itemNode, "Field"),
                            Type = ProjectConverter.GetAttributeValueIfExists(itemNode, "Type"),
                            Description = ProjectConverter.GetAttributeValueIfExists(itemNode, "Description"),
                            Default = ProjectConverter.GetAttributeValueIfExists(itemNode, "Default")
                        };

                        type.Fields.Add(item);
                    }

                    type.Name = ProjectConverter.GetAttributeValueIfExists(typeNode, "Name");
                    // As with IsUpdatable, a missing IsArray makes Convert.ToBoolean throw a
                    // FormatException.
                    type.IsArray = System.Convert.ToBoolean(ProjectConverter.GetAttributeValueIfExists(typeNode, "IsArray"));

                    parm.ComplexType = type;
                }

                element.Parameters.Add(parm);
            }


            return element;
        }
        #endregion
    } // class
} // namespace
