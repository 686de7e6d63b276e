/*
 * Saves a Display and the elements placed on it as a Display XML element, and rebuilds a Display
 * from that XML using the elements loaded from libraries. ToXml writes the display size, then each
 * element's position, size and updatable flag, then its mapped properties. Scalar properties
 * become a Property with Value and Variable attributes. Array-valued ones become a Property with
 * an IsArray attribute and Item/Field children. FromXml reverses this: it matches each Object to a
 * library element by FullName, clones that element's parameters as a base, and applies the saved
 * Property values on top. GetDisplayNode runs ToXml into memory and parses the result back into a
 * node.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;

namespace ObleDex.Classes.Converters
{
    public static class DisplayConverter
    {
        #region XML exporter
        /// <summary>
        /// Writes one Display element to a writer the caller has already opened. The caller owns
        /// the writer and any enclosing elements, so every Start call here must be matched by an
        /// End call before returning.
        /// </summary>
        public static void ToXml(Display display, XmlWriter writer)
        {
            writer.WriteStartElement("Display");

            writer.WriteAttributeString("Name", display.Name);
            writer.WriteAttributeString("Width", display.Size.Width.ToString());
            writer.WriteAttributeString("Height", display.Size.Height.ToString());

            writer.WriteStartElement("Objects");

            foreach (Element element in display.Elements)
            {
                writer.WriteStartElement("Object");

                writer.WriteAttributeString("Name", element.Name);
                writer.WriteAttributeString("FullName", element.FullName);
                writer.WriteAttributeString("X", element.Location.X.ToString());
                writer.WriteAttributeString("Y", element.Location.Y.ToString());
                writer.WriteAttributeString("Width", element.Size.Width.ToString());
                writer.WriteAttributeString("Height", element.Size.Height.ToString());
                writer.WriteAttributeString("IsUpdatable", element.IsUpdatable.ToString());

                writer.WriteStartElement("Properties");

                // Write normal parameters
                foreach (ElementParameter parameter in element.Parameters.FindAll(p => !string.IsNullOrEmpty(p.MappedValue) || !string.IsNullOrEmpty(p.MappedVariable)))
                {
                    // Only parameters with a non-empty value or variable reach this loop. A
                    // parameter with both empty is not written, so on reload it keeps whatever was
                    // cloned from the library element.
                    writer.WriteStartElement("Property");
                    writer.WriteAttributeString("Name", parameter.Name);
                    writer.WriteAttributeString("Value", parameter.MappedValue);
                    writer.WriteAttributeString("Variable", parameter.MappedVariable);
                    writer.WriteEndElement();
                }

                // Write array parameters
                foreach (ElementParameter parameter in element.Parameters.FindAll(p => p.MappedComplexType.Count > 0))
                {
                    // A parameter that has array rows and also a value or variable is written
                    // twice: once in the loop above and once here. The loader tells the two apart
                    // only by whether the IsArray attribute is present.
                    writer.WriteStartElement("Property");
                    writer.WriteAttributeString("Name", parameter.Name);
                    // Because of the filter this is always "True". FromXml checks only that the
                    // attribute exists and never reads its value.
                    writer.WriteAttributeString("IsArray", (parameter.MappedComplexType.Count > 0).ToString());

                    foreach (Dictionary<ComplexTypeField, ComplexTypeFieldValue> fieldValues in parameter.MappedComplexType)
                    {
                        writer.WriteStartElement("Item");

                        foreach (KeyValuePair<ComplexTypeField, ComplexTypeFieldValue> fieldValue in fieldValues)
                        {
                            writer.WriteStartElement("Field");
                            writer.WriteAttributeString("Name", fieldValue.Key.Name);
                            // An empty saved value falls back to the field's Default. For example,
                            // a Value of "" with a Default of "0" is written as "0".
                            writer.WriteAttributeString("Value", string.IsNullOrEmpty(fieldValue.Value.Value) ? fieldValue.Key.Default : fieldValue.Value.Value);
                            writer.WriteAttributeString("Variable", fieldValue.Value.Variable);
                            writer.WriteEndElement();
                        } // foreach fieldValues

                        writer.WriteEndElement();

                    } // foreach complexValues

                    writer.WriteEndElement();
                }

                writer.WriteEndElement(); // Properties
                writer.WriteEndElement(); // Object
            } // foreach Elements

            writer.WriteEndElement(); // Objects
            writer.WriteEndElement(); // Display
        }
        #endregion

        #region XML loader
        /// <summary>
        /// Builds a Display from a Display node. availableElements holds the elements of every
        /// loaded library, and each Object must match one of them by FullName or the whole load
        /// throws. A missing required attribute (Name, Width, Height, X, Y or IsUpdatable) gives a
        /// NullReferenceException when its Value is read. Non-numeric sizes give a FormatException
        /// from Convert.
        /// </summary>
        public static Display FromXml(XmlNode displayNode, List<Element> availableElements)
        {
            Display display = new Display();
            display.Name = displayNode.Attributes["Name"].Value;
            display.Size = new Size(
                Convert.ToInt32(displayNode.Attributes["Width"].Value),
                Convert.ToInt32(displayNode.Attributes["Height"].Value));

            // Check for all <Object>
            foreach (XmlNode objectNode in displayNode.SelectNodes("Objects/Object"))
            {
                // Create a new element with default parameters
                Element element = new Element();
                element.Name = objectNode.Attributes["Name"].Value;
                element.FullName = objectNode.Attributes["FullName"].Value;
                element.Location = new Point(
                    Convert.ToInt32(objectNode.Attributes["X"].Value),
                    Convert.ToInt32(objectNode.Attributes["Y"].Value));
                element.Size = new Size(
                    Convert.ToInt32(objectNode.Attributes["Width"].Value),
                    Convert.ToInt32(objectNode.Attributes["Height"].Value));

                // Find returns the first match in list order, so when two entries share a FullName
                // the earlier one is used.
                Element sampleElement = availableElements.Find(e => e.FullName == element.FullName);

                if (sampleElement == null)
                {
                    throw new Exception(string.Format("Cannot find element '{0}' in libraries", element.FullName));
                }

                // These values come from the library element rather than the saved file, so
                // changes made in the library show up on the next load.
                element.FunctionName = sampleElement.FunctionName;
                element.Identifier = sampleElement.Identifier;
                element.KeepScalingRatio = sampleElement.KeepScalingRatio;
                element.DefaultSizeRatio = sampleElement.DefaultSizeRatio;


                // Set and parse the element properties
                element.IsUpdatable = Convert.ToBoolean(objectNode.Attributes["IsUpdatable"].Value);

                // Each library parameter is added through Clone. This gives the element its own
                // parameter entries, and the saved properties below are written onto those
                // entries.
                foreach (ElementParameter parameter in sampleElement.Parameters)
                {
                    element.Parameters.Add(parameter.Clone());
                }

                display.Elements.Add(element);

                // Counters are matched on the element's short Name. A Frame adds to NFrames and a
                // Button adds to NButtons; any other name is not counted.
                if (element.Name == "Frame")
                    display.NFrames = display.NFrames + 1;

                if (element.Name == "Button")
                    display.NButtons = display.NButtons + 1;


                // Check for <Property> that are not arrays
                foreach (XmlNode propertyNode in objectNode.SelectNodes("Properties/Property[not(@IsArray)]"))
                {
                    // A Property whose Name matches no cloned parameter is ignored without error.
                    string parameterName = propertyNode.Attributes["Name"].Value;
                    ElementParameter parameter = element.Parameters.Find(p => p.Name == parameterName);

                    if (parameter != null)
                    {
                        // A missing Value or Variable attribute becomes an empty string.
                        parameter.MappedValue = ProjectConverter.GetAttributeValueIfExists(propertyNode, "Value");
                        parameter.MappedVariable = ProjectConverter.GetAttributeValueIfExists(propertyNode, "Variable");

                        // A parameter tied to the width or height variable overrides the Object's
                        // size when its value parses as an integer. For example, Width="100" with
                        // a width parameter value of "120" gives 120. A value such as "auto", or
                        // an empty value, leaves 100.
                        if (parameter.Variable == "width")
                        {
                            if (int.TryParse(parameter.MappedValue, out int width))
                                element.Size = new Size(width, element.Size.Height);
                        }
                        else if (parameter.Variable == "height")
                        {
                            if (int.TryParse(parameter.MappedValue, out int height))
                                element.Size = new Size(element.Size.Width, height);
                        }
                    }
                }

                // Check for <Property> that are arrays
                foreach (XmlNode arrayNode in objectNode.SelectNodes("Properties/Property[@IsArray]"))
                {
                    string parameterName = arrayNode.Attributes["Name"].Value;
                    // As with the other properties, a name matching no parameter is skipped.
                    ElementParameter parameter = element.Parameters.Find(p => p.Name == parameterName);
                    if (parameter == null)
                        continue;

                    // Each Item becomes one dictionary row, appended to the parameter's list in
                    // document order.
                    foreach (XmlNode itemNode in arrayNode.SelectNodes("Item"))
                    {
                        Dictionary<ComplexTypeField, ComplexTypeFieldValue> item = new Dictionary<ComplexTypeField, ComplexTypeFieldValue>();

                        foreach (XmlNode fieldNode in itemNode.SelectNodes("Field"))
                        {
                            string fieldName = ProjectConverter.GetAttributeValueIfExists(fieldNode, "Name");
                            string fieldValue = ProjectConverter.GetAttributeValueIfExists(fieldNode, "Value");
                            string valueVariable = ProjectConverter.GetAttributeValueIfExists(fieldNode, "Variable");

                            // The key is a new ComplexTypeField that carries only Name. It does
                            // not carry the library's field definition, so its Default and other
                            // details are empty.
                            ComplexTypeField fieldType = new ComplexTypeField()
                            {
                                Name = fieldName
                            };

                            ComplexTypeFieldValue typeValue = new ComplexTypeFieldValue()
                            {
                                Value = fieldValue,
                                Variable = valueVariable
                            };

                            item.Add(fieldType, typeValue);
                        }

                        parameter.MappedComplexType.Add(item);
                    }
                }
            }

            return display;
        }

        /// <summary>
        /// Renders the display through ToXml into a MemoryStream and parses the bytes into a new
        /// XmlDocument, returning that document's root Display element. The returned node belongs
        /// to that new document, so adding it to another document needs ImportNode.
        /// </summary>
        public static XmlNode GetDisplayNode(Display display)
        {
            XmlNode result;
            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(ms))
                {
                    // The writer must be disposed before reading, because disposing flushes its
                    // buffered output into the stream.
                    ToXml(display, writer);
                }

                // Rewinds the stream after writing so that the reader starts from the first byte.
                ms.Position = 0;

                using (StreamReader reader = new StreamReader(ms))
                {
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(reader.ReadToEnd());
                    result = document.DocumentElement;
                }
            }

            return result;
        }
        #endregion
    } // class
} // namespace
