/*
 * Reads and writes a whole project: its settings, its library paths, then its displays and frames,
 * handing each display and each frame to its own converter. Loading runs in a fixed order.
 * Settings come first; then every library is loaded from disk and its elements are collected; only
 * then are displays and frames parsed, because both look up their Objects in that collected list.
 * It also holds the attribute helpers the other converters use to read optional attributes as
 * empty strings or as booleans with a default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace ObleDex.Classes.Converters
{
    public static class ProjectConverter
    {
        #region XML exporter
        /// <summary>
        /// Writes the Project element's content in the same order FromXml reads it. Flags are
        /// stored as "1" or "0". Libraries are stored only by path, so their contents are reread
        /// from disk on every load.
        /// </summary>
        public static void ToXml(Project project, XmlWriter writer)
        {
            writer.WriteStartElement("Project");

            writer.WriteAttributeString("Name", project.Name);
            writer.WriteAttributeString("VariableDisplayNumber", project.VariableDisplayNumber);
            // nameof gives the property's own name, for example "EnableLimitProcessing". Renaming
            // the property would change the attribute name, and FromXml's string literal would
            // then no longer match.
            writer.WriteAttributeString(nameof(project.EnableLimitProcessing), project.EnableLimitProcessing ? "1" : "0");
            writer.WriteAttributeString(nameof(project.EnableBoolMultipleState), project.EnableBoolMultipleState ? "1" : "0");
            writer.WriteAttributeString(nameof(project.EnableIntProcessValue), project.EnableIntProcessValue ? "1" : "0");
            // Saved as FontFilePath, which is the attribute FromXml reads back into FontFile.
            writer.WriteAttributeString("FontFilePath", project.FontFile);

            writer.WriteStartElement("Options");

            writer.WriteStartElement("Alt-Language");
            writer.WriteAttributeString("Path", project.AltLanguagePath);
            writer.WriteAttributeString("Enabled", project.AltLanguageEnabled == true ? "1" : "0");
            writer.WriteEndElement();

            writer.WriteEndElement();


            writer.WriteStartElement("Libraries");

            foreach (Library library in project.Libraries)
            {
                writer.WriteStartElement("Library");
                writer.WriteAttributeString("Path", library.Path);

                writer.WriteEndElement();
            }

            writer.WriteEndElement();


            writer.WriteStartElement("Displays");

            foreach (Display display in project.Displays)
            {
                DisplayConverter.ToXml(display, writer);
            }

            writer.WriteEndElement();


            writer.WriteStartElement("Frames");

            foreach (Display frame in project.Frames)
            {
                FrameConverter.ToXml(frame, writer);
            }

            writer.WriteEndElement();
        }
        #endregion

        #region XML loader
        /// <summary>
        /// Builds a Project from a Project node. Name and VariableDisplayNumber must be present;
        /// the other settings fall back to defaults when absent. Any failure while loading a
        /// library, display or frame is passed up as an exception, so no partly built project is
        /// returned.
        /// </summary>
        public static Project FromXml(XmlNode projectNode)
        {
            Project project = new Project();
            project.Name = projectNode.Attributes["Name"].Value;
            project.VariableDisplayNumber = projectNode.Attributes["VariableDisplayNumber"].Value;

            // **************************************************************************
            // Limit Processing
            // **************************************************************************
            var attribute = projectNode.Attributes["EnableLimitProcessing"];
            // An absent or empty attribute leaves the property as the new Project set it. A number
            // counts as true unless it is 0, so "2" gives true. Non-numeric text gives false, so
            // even "true" gives false.
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                if (int.TryParse(attribute.Value, out var number))
                {
                    project.EnableLimitProcessing = (number == 0) ? false : true;
                }
                else
                {
                    project.EnableLimitProcessing = false;
                }

            }
            // **************************************************************************
            // AddInBoolMultipleState
            // **************************************************************************
            attribute = projectNode.Attributes["EnableBoolMultipleState"];
            // Uses the same rule as limit processing: a non-zero number is true, and non-numeric
            // text is false.
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                if (int.TryParse(attribute.Value, out var number))
                {
                    project.EnableBoolMultipleState = (number == 0) ? false : true;
                }
                else
                {
                    project.EnableBoolMultipleState = false;
                }

            }

            // **************************************************************************
            // AddInIntProcessValue
            // **************************************************************************
            attribute = projectNode.Attributes["EnableIntProcessValue"];
            // Uses the same number-based rule as the two flags above.
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {

                if (int.TryParse(attribute.Value, out var number))
                {
                    project.EnableIntProcessValue = (number == 0) ? false : true;
                }
                else
                {
                    project.EnableIntProcessValue = false;
                }

            }



            // **************************************************************************
            // External Font 
            // **************************************************************************
            attribute = projectNode.Attributes["FontFilePath"];
            // An absent or empty FontFilePath falls back to the built-in relative default path.
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                project.FontFile = attribute.Value;
            }
            else
            {
                // Using default name
                project.FontFile = "../../../Firmware/lp-tft-en.bin";
            }



            // **************************************************************************
            // Extra options
            // **************************************************************************
            var altLanguageNode = projectNode.SelectSingleNode("Options/Alt-Language");
            // When Alt-Language is present, both its Path and Enabled attributes must exist. An
            // empty Path gets the default file, and Enabled follows the same non-zero number rule
            // as the other flags. When the node is absent, the feature is off and the default path
            // is used.
            if (altLanguageNode != null)
            {
                project.AltLanguagePath = altLanguageNode.Attributes["Path"].Value;

                if (string.IsNullOrEmpty(project.AltLanguagePath))
                {
                    project.AltLanguagePath = "../../TFT/AltLanguage.xls";
                }

                if (int.TryParse(altLanguageNode.Attributes["Enabled"].Value, out var number))
                {
                    project.AltLanguageEnabled = (number == 0) ? false : true;
                }
                else
                {
                    project.AltLanguageEnabled = false;
                } 

            }
            else
            {
                project.AltLanguageEnabled = false;
                project.AltLanguagePath = "../../TFT/AltLanguage.xls";
            }


            // Holds the elements of all libraries in file order. Because lookups take the first
            // FullName match, the earlier library is used when names are duplicated.
            List<Element> availableElements = new List<Element>();

            // Load libraries
            string xpath = "Libraries/Library";
            foreach (XmlNode libraryNode in projectNode.SelectNodes(xpath))
            {
                // Throws if the library file does not exist, which ends the project load.
                Library library = LoadLibrary(libraryNode.Attributes["Path"].Value);

                project.Libraries.Add(library);
                availableElements.AddRange(library.Elements);
            }

            // Load displays
            xpath = "Displays/Display";
            // Displays and frames each depend only on availableElements, not on each other.
            foreach (XmlNode displayNode in projectNode.SelectNodes(xpath))
            {
                project.Displays.Add(DisplayConverter.FromXml(displayNode, availableElements));
            }

            // Load frames
            xpath = "Frames/Frame";
            foreach (XmlNode frameNode in projectNode.SelectNodes(xpath))
            {
                project.Frames.Add(FrameConverter.FromXml(frameNode, availableElements));
            }
            return project;
        } // FromXml


        /// <summary>
        /// Loads a library file with its elements.
        /// </summary>
        public static Library LoadLibrary(string path)
        {
            Library library = new Library();
            library.Path = path;

            // The path is used exactly as stored, so a relative path is resolved against the
            // process's current directory.
            if (File.Exists(library.Path))
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, the load does not fetch external DTDs or entities.
                doc.XmlResolver = null;
                doc.Load(library.Path);

                library.Name = doc.DocumentElement.Attributes["Name"].Value;
                library.Wrapper = doc.DocumentElement.Attributes["Wrapper"].Value;
                // The library Identifier is read as hex text, so "1000" gives 0x1000. It is the
                // base to which each element's offset is added.
                library.Identifier = Convert.ToUInt16(doc.DocumentElement.Attributes["Identifier"].Value, 16);

                // Read elements
                foreach (XmlNode elementNode in doc.SelectNodes("//Object"))
                {
                    // //Object selects Object elements at any depth in document order, and each is
                    // converted with this library as its context.
                    library.Elements.Add(ElementConverter.FromXml(elementNode, library));
                }

                return library;
            }
            else
            {
                throw new Exception(string.Format("Cannot load library '{0}'", library.Path));
            }
        }

        /// <summary>
        /// Returns the attribute's text, or an empty string when the attribute is absent. Callers
        /// therefore cannot tell an absent attribute from an empty one.
        /// </summary>
        public static string GetAttributeValueIfExists(XmlNode node, string attributeName)
        {
            if (node.Attributes[attributeName] != null)
                return node.Attributes[attributeName].Value;

            return string.Empty;
        }

        /// <summary>
        /// An absent or empty attribute gives defaultValue. Otherwise bool.Parse accepts true or
        /// false in any letter case and throws a FormatException on anything else, such as "1".
        /// </summary>
        public static bool GetBooleanAttributeValueIfExists(XmlNode node, string attributeName, bool defaultValue = false)
        {
            var value = GetAttributeValueIfExists(node, attributeName);
            if (value == string.Empty)
                return defaultValue;

            return bool.Parse(value);
        }
        #endregion

    }
}
