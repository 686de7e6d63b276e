/*
 * Saves and reloads frames, which are Display objects stored under a Frame element. The XML layout
 * matches the Display format element for element, with two differences. On export, any element
 * named Frame is dropped and a notification is posted to the main form, so frames cannot contain
 * frames. On load, the frame and button counters are not updated. FromXml matches each Object to a
 * library element by FullName and clones its parameters before applying the saved values.
 * GetDisplayNode renders a frame to a separate node through an in-memory round trip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using ObleDex.Forms;

namespace ObleDex.Classes.Converters
{
    public static class FrameConverter
    {
        #region XML exporter
        /// <summary>
        /// Writes one Frame element to a writer the caller has already opened; the caller owns the
        /// writer and the enclosing Frames element.
        /// </summary>
        public static void ToXml(Display display, XmlWriter writer)
        {
            writer.WriteStartElement("Frame");

            writer.WriteAttributeString("Name", display.Name);
            writer.WriteAttributeString("Width", display.Size.Width.ToString());
            writer.WriteAttributeString("Height", display.Size.Height.ToString());

            writer.WriteStartElement("Objects");

            foreach (Element element in display.Elements)
            {
                // A skipped Frame element is left out of the saved XML, so it is gone after the
                // next load. One notification is raised for each skipped element.
                if (element.Name == "Frame")
                {
                    FormMain.Instance.AddNotification("Frames are not allowed on Frames.");
                    continue;
                }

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
                    // Only parameters with a non-empty value or variable are saved. The rest keep
                    // what was cloned from the library element when the frame is reloaded.
                    writer.WriteStartElement("Property");
                    writer.WriteAttributeString("Name", parameter.Name);
                    writer.WriteAttributeString("Value", parameter.MappedValue);
                    writer.WriteAttributeString("Variable", parameter.MappedVariable);
                    writer.WriteEndElement();
                }

                // Write array parameters
                foreach (ElementParameter parameter in element.Parameters.FindAll(p => p.MappedComplexType.Count > 0))
                {
                    // A parameter with array rows is written here even if the loop above already
                    // wrote it as a scalar. The loader separates the two by the presence of
                    // IsArray.
                    writer.WriteStartElement("Property");
                    writer.WriteAttributeString("Name", parameter.Name);
                    // Because of the filter this is always "True"; the loader checks only that the
                    // attribute is present.
                    writer.WriteAttributeString("IsArray", (parameter.MappedComplexType.Count > 0).ToString());

                    foreach (Dictionary<ComplexTypeField, ComplexTypeFieldValue> fieldValues in parameter.MappedComplexType)
                    {
                        writer.WriteStartElement("Item");

                        foreach (KeyValuePair<ComplexTypeField, ComplexTypeFieldValue> fieldValue in fieldValues)
                        {
                            writer.WriteStartElement("Field");
                            writer.WriteAttributeString("Name", fieldValue.Key.Name);
                            // An empty stored value is written as the field's Default instead. For
                            // example, "" with a Default of "5" is saved as "5".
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
            writer.WriteEndElement(); // Frame
        }
        #endregion

        #region XML loader
        /// <summary>
        /// Rebuilds a frame from a Frame node. An unknown FullName stops the load with an
        /// exception, and a missing required attribute throws when its Value is read.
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

                // Takes the first element in list order whose FullName matches.
                Element sampleElement = availableElements.Find(e => e.FullName == element.FullName);

                // As in the display loader, an element whose library is gone stops the whole
                // project load with a named error.
                if (sampleElement == null)
                {
                    throw new Exception(string.Format("Cannot find element '{0}' in libraries", element.FullName));
                }

                // These values are always taken from the library element rather than from the
                // saved frame.
                element.FunctionName = sampleElement.FunctionName;
                element.Identifier = sampleElement.Identifier;
                element.KeepScalingRatio = sampleElement.KeepScalingRatio;
                element.DefaultSizeRatio = sampleElement.DefaultSizeRatio;

                // Set and parse the element properties
                element.IsUpdatable = Convert.ToBoolean(objectNode.Attributes["IsUpdatable"].Value);

                // Cloned parameters give this element its own entries, and the saved properties
                // below are written onto them.
                foreach (ElementParameter parameter in sampleElement.Parameters)
                {
                    element.Parameters.Add(parameter.Clone());
                }

                // The element is added before its properties are parsed. The steps below change
                // this same object, so the frame sees the final values.
                display.Elements.Add(element);

                // Check for <Property> that are not arrays
                foreach (XmlNode propertyNode in objectNode.SelectNodes("Properties/Property[not(@IsArray)]"))
                {
                    // A Property whose Name matches no cloned parameter is ignored.
                    string parameterName = propertyNode.Attributes["Name"].Value;
                    ElementParameter parameter = element.Parameters.Find(p => p.Name == parameterName);

                    if (parameter != null)
                    {
                        // A missing Value or Variable attribute becomes an empty string.
                        parameter.MappedValue = ProjectConverter.GetAttributeValueIfExists(propertyNode, "Value");
                        parameter.MappedVariable = ProjectConverter.GetAttributeValueIfExists(propertyNode, "Variable");

                        // A parameter tied to width or height replaces the saved size when its
                        // value is an integer. For example, Height="40" with a height value of
                        // "60" gives 60, while a non-numeric value leaves 40.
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

                    // Each Item becomes one dictionary row, appended in document order.
                    foreach (XmlNode itemNode in arrayNode.SelectNodes("Item"))
                    {
                        Dictionary<ComplexTypeField, ComplexTypeFieldValue> item = new Dictionary<ComplexTypeField, ComplexTypeFieldValue>();

                        foreach (XmlNode fieldNode in itemNode.SelectNodes("Field"))
                        {
                            string fieldName = ProjectConverter.GetAttributeValueIfExists(fieldNode, "Name");
                            string fieldValue = ProjectConverter.GetAttributeValueIfExists(fieldNode, "Value");
                            string valueVariable = ProjectConverter.GetAttributeValueIfExists(fieldNode, "Variable");

                            // The key is a new field that carries only its Name, not the library's
                            // field definition.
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
        /// Renders the frame with this class's ToXml, so the root is a Frame element and any Frame
        /// elements inside are dropped with notifications. The output is written into a
        /// MemoryStream and reparsed into a new XmlDocument, whose root element is returned.
        /// </summary>
        public static XmlNode GetDisplayNode(Display display)
        {
            XmlNode result;
            using (MemoryStream ms = new MemoryStream())
            {
                using (XmlWriter writer = XmlWriter.Create(ms))
                {
                    // Disposing the writer flushes its output into the stream before the stream is
                    // read.
                    ToXml(display, writer);
                }

                // Rewinds the stream so that reading starts at the first byte that was written.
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
