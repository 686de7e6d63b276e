/*
 * Serializes a Project into a binary .cpv file placed beside the project file. Convert resets the
 * shared static state and loads a VM specification through the ST parser. It then converts every
 * display and frame in a first pass (ConvertDisplay, ConvertElement, ConvertParameter, then
 * ConvertValue and ConvertVariable), so block sizes and absolute offsets are known before the
 * header's offset fields are written. Text and image values are not stored inline: each is
 * appended once to shared memory lists, deduplicated through _storedTexts and _storedImages, and
 * elements keep a size/offset/index reference into them. With the alternate language enabled,
 * parallel alternate memories are filled in step. Problems become notifications or, when there is
 * no main form, warnings that make Convert throw once the file is complete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using CPDev.STComp05;
using ObleDex.Forms;
using ObleDex.Managed;

namespace ObleDex.Classes.Converters
{
    public static class BinaryConverter
    {
        /// <summary>
        /// Caches of texts and images already placed in memory, matched by text or file value, so a
        /// repeated value reuses the first slot instead of storing it again.
        /// </summary>
        private static List<StoredImages> _storedImages = new List<StoredImages>();
        private static List<StoredTexts> _storedTexts = new List<StoredTexts>();
        /// <summary>
        /// Image bytes shared by all elements, which refer to them by offset. The Alt lists are the
        /// alternate-language counterparts and are written after both primary memories.
        /// </summary>
        private static List<byte> _imageMemory = new List<byte>();
        private static List<byte> _AltImageMemory = new List<byte>();
        /// <summary>
        /// UTF-16 text slots shared by all elements, addressed by offset like the image memory.
        /// </summary>
        private static List<byte> _textMemory = new List<byte>();
        private static List<byte> _AltTextMemory = new List<byte>();
        /// <summary>
        /// Warnings are added only when FormMain.Instance is null. Convert throws at its end if
        /// either list is not empty.
        /// </summary>
        private static List<string> _varCompileErrors = new List<string>();
        private static List<string> _varCompileWarnings = new List<string>();
        /// <summary>
        /// Next image index, advanced once for each newly stored image and written to the header.
        /// </summary>
        private static int imageIndex = 0;
        /// <summary>
        /// Next text index, advanced for each newly stored text and also by the skip step in
        /// AddText.
        /// </summary>
        private static int textIndex = 0;
        private static Project _project;
        /// <summary>
        /// Display or frame being converted, used only to put its name into warnings.
        /// </summary>
        private static Display _currentDisplay;
        /// <summary>
        /// Next number handed to a button whose entered ID is 13 or more. It is reset to 13 for
        /// every display and frame.
        /// </summary>
        private static int displayTButtonID = 13;
        /// <summary>
        /// Buttons counted on the current display or frame, checked against the limit in
        /// ConvertParameter.
        /// </summary>
        private static int TotalNrOfButtonIDs = 0;
        /// <summary>
        /// One flag per hardware button ID 0 to 12, set as each ID is used on the current display.
        /// </summary>
        private static bool[] bUsedButtons = new bool[13];
        /// <summary>
        /// Position of the display being converted, used in duplicate-button warnings.
        /// </summary>
        private static int displayNr = 0;

        /// <summary>
        /// Counts from the latest Convert run; the lists are cleared when the next run starts.
        /// </summary>
        public static int getWarnings() => _varCompileWarnings.Count;
        public static int getErrors() => _varCompileErrors.Count;

        /// <summary>
        /// Output order: the header, each display block with a uint length prefix, each frame block
        /// likewise, primary image memory, primary text memory, and, with the alternate language,
        /// the alternate image and text memories, the font table and one font offset byte per
        /// stored text. All state lives in static fields, so each run depends on this method's
        /// reset and on no other conversion running at the same time.
        /// </summary>
        public static void Convert(Project project)
        {
            // Memories, caches and index counters would otherwise carry over from the previous run
            // and shift every offset.
            _varCompileErrors.Clear();
            _varCompileWarnings.Clear();

            _textMemory.Clear();
            _AltTextMemory.Clear();
            _imageMemory.Clear();
            _AltImageMemory.Clear();
            _storedImages.Clear();
            _storedTexts.Clear();
            imageIndex = 0;
            textIndex = 0;
            _project = project;

            System.Array.Clear(bUsedButtons, 0, bUsedButtons.Length);
            // The output is named after the project and placed in the project file's directory,
            // e.g. a project named Plant gives Plant.cpv there.
            FileInfo finfo = new FileInfo(project.Path);
            String filename = String.Format("{0}.cpv", project.Name);
            filename = Path.Combine(finfo.DirectoryName, filename);

            // File.OpenWrite below does not truncate an existing file, so deleting first keeps
            // bytes from a longer earlier output from surviving past the new end.
            if (File.Exists(filename)) File.Delete(filename);
            dcpFile = Path.ChangeExtension(filename, ("dcp"));

            // A fresh parser is created for each run. The elementary types are registered in its
            // default arguments before the VM specification is loaded into them.
            parser = new CPDev.STComp05.STParser();

            parserArg = parser.GetDefaultParserArgumentsInstance();
            parser.RegisterElementaryTypes(parserArg.GlobalRoot, parserArg.Errors);

            string vmSpecification;
            string errorMessage;

            vmSpecification = DcpParser.GetVMSpecification(dcpFile);
            // A failed load throws before the output is opened, so after the delete above no .cpv
            // is left behind.
            if (!parser.LoadInitialDataEx2(vmSpecification, parserArg, "2.5", out errorMessage))
                throw new Exception(string.Format("VM specification file cannot be found: {0}", vmSpecification));



            using (FileStream fs = File.OpenWrite(filename))
            using (BinaryWriter binaryWriter = new BinaryWriter(fs))
            {
                //Add file version at front
                uint cpvOption = 0;
                // Each enabled project option sets one bit: limit processing 0x01, bool multiple
                // state 0x02, int process value 0x04. For example, the last two together give
                // 0x06.
                if (project.EnableLimitProcessing)
                {
                    cpvOption |= 0x01;
                }
                if (project.EnableBoolMultipleState)
                {
                    cpvOption |= 0x02;
                }
                if (project.EnableIntProcessValue)
                {
                    cpvOption |= 0x04;
                }
                // The offset equals the header length. Without options the header is 32 bytes: 3
                // version bytes, display count 1, display-number variable 3, frame count 1 and six
                // uint fields 24. The 4-byte option mask makes it 36. The starting value of 40 is
                // always replaced.
                byte offsetToFirstDisplay = 40;
                if (cpvOption > 0)
                {
                    offsetToFirstDisplay = 32 + 4;
                    // Version byte 3 marks the header form that carries the option mask; version 2
                    // has no mask.
                    binaryWriter.Write(offsetToFirstDisplay);
                    binaryWriter.Write((byte) 0);
                    binaryWriter.Write((byte) 3);
                    binaryWriter.Write(cpvOption);
                }
                else
                {
                    offsetToFirstDisplay = 32;
                    binaryWriter.Write(offsetToFirstDisplay);
                    binaryWriter.Write((byte) 0);
                    binaryWriter.Write((byte) 2);
                }
                // Converted blocks are held here because the header needs their total sizes before
                // the blocks themselves are written.
                byte[][] displays = new byte[project.Displays.Count][];
                byte[][] frames = new byte[project.Frames.Count][];

                binaryWriter.Write((byte) project.Displays.Count);
                // The display-number variable is a 3-byte variable record. With no element or
                // parameter its type is not checked, and an empty name gives FF FF FF.
                binaryWriter.Write(ConvertVariable(null, null, project.VariableDisplayNumber));

                displayNr = 0;
                int j = 0;
                uint displaySize = offsetToFirstDisplay;
                // An exception from conversion, such as a bad float literal, leaves this loop and
                // leaves the file holding only the header bytes already written.
                foreach (var display in project.Displays)
                {
                    displayTButtonID = 13;
                    TotalNrOfButtonIDs = 0;
                    displays[displayNr] = ConvertDisplay(display);
                    // Each block is later written after a 4-byte length, hence the +4. After the
                    // loop, displaySize is the absolute file offset where the first frame block
                    // starts.
                    displaySize += (uint) (displays[displayNr].Length + 4);
                    displayNr++;
                }

                //can't use display number as it will alter the display id for translations/dynamic texts
                uint frameSize = displaySize; 
                // The display loop leaves displayNr equal to the display count, so button warnings
                // raised while frames are converted report that number.
                foreach (var display in project.Frames)
                {
                    displayTButtonID = 13;
                    TotalNrOfButtonIDs = 0;
                    frames[j] = ConvertDisplay(display);
                    // After this loop, frameSize is the absolute offset where image memory starts.
                    frameSize += (uint) (frames[j].Length + 4);
                    j++;
                }


                // The remaining header fields are the frame count, frame start offset, next unused
                // image index, image memory start, next unused text index, text memory start and
                // the alternate-data offset. BinaryWriter writes uint little-endian, which matches
                // GetBytes.
                binaryWriter.Write((byte) project.Frames.Count);
                binaryWriter.Write(GetBytes(displaySize));
                binaryWriter.Write((uint) imageIndex);
                binaryWriter.Write(GetBytes(frameSize));
                binaryWriter.Write((uint) textIndex);

                uint imageSize = frameSize + (uint) _imageMemory.Count;
                binaryWriter.Write(GetBytes(imageSize));
                // textOffset is the combined length of the primary image and text memories, i.e.
                // the distance from the start of image memory to the alternate image memory
                // written after them. Without the alternate language, 0 is written instead.
                uint textOffset = (uint) (_imageMemory.Count + _textMemory.Count);
                //AltLanguage enabled?
                if (project.AltLanguageEnabled)
                {
                    binaryWriter.Write(textOffset);
                }
                else
                {
                    binaryWriter.Write((uint) 0);
                }
                // Blocks are written in the same order as the first pass, so the offsets summed
                // into the header stay correct.
                displayNr = 0;
                foreach (var display in project.Displays)
                {
                    binaryWriter.Write(GetBytes((uint) displays[displayNr].Length));
                    binaryWriter.Write(displays[displayNr]);
                    displayNr++;
                }

                j = 0;
                foreach (var display in project.Frames)
                {
                    binaryWriter.Write(GetBytes((uint) frames[j].Length));
                    binaryWriter.Write(frames[j]);
                    j++;
                }

                // Image and text references inside elements hold offsets relative to the start of
                // their own memory, not absolute file positions.
                binaryWriter.Write(_imageMemory.ToArray());
                binaryWriter.Write(_textMemory.ToArray());
                //AltLanguage enabled?
                if (project.AltLanguageEnabled)
                {
                    // AddText sizes each text slot by the longer of the text and its translation,
                    // so a text's slot normally sits at the same offset in the primary and the
                    // alternate text memory.
                    binaryWriter.Write(_AltImageMemory.ToArray());
                    binaryWriter.Write(_AltTextMemory.ToArray());
                    // Font table: its count, then its contents.
                    binaryWriter.Write(Program._lFont.Count);
                    binaryWriter.Write(Program._lFont.ToArray());
                    for (int i = 0; i < _storedTexts.Count; i++)
                    {
                        // One signed byte per stored text, in the order texts were first stored.
                        // The cast keeps only the low 8 bits of FontOffset.
                        sbyte b = (sbyte) _storedTexts[i].FontOffset;
                        binaryWriter.Write(b);
                    }
                }
                binaryWriter.Close();
            }

            // Reached only after the file is complete. Warnings reach the list only without a main
            // form; with one they become notifications and Convert returns normally.
            if (_varCompileErrors.Count > 0)
            {
                throw new Exception(
                    "DORRIRA encountered some problem, please use DORRIRA - Export to resolve these problems.");

            }
            else if (_varCompileWarnings.Count > 0)
            {
                // A WarningException lets callers tell warnings apart from errors, which raise a
                // plain Exception.
                throw new WarningException(
                    "DORRIRA encountered some problem, please use DORRIRA - Export to resolve these problems.");
            }
        }

        /// <summary>
        /// Display block: width and height as ushort, then each element as a uint length followed
        /// by its bytes. Sizes are cast to ushort, so values outside 0..65535 wrap.
        /// </summary>
        private static byte[] ConvertDisplay(Display display)
        {
            // bUsedButtons is cleared here so that hardware button IDs are tracked separately for
            // each display and frame.
            _currentDisplay = display;
            System.Array.Clear(bUsedButtons, 0, bUsedButtons.Length);
            List<byte> data = new List<byte>();

            ushort width = (ushort) display.Size.Width;
            data.AddRange(GetBytes(width));
            ushort height = (ushort) display.Size.Height;
            data.AddRange(GetBytes(height));

            foreach (var element in display.Elements)
            {
                byte[] newElement = ConvertElement(element);
                data.AddRange(GetBytes((uint) newElement.Length));
                data.AddRange(newElement);
            }

            return data.ToArray();
        }

        /// <summary>
        /// Element record: x, y, width and height as ushort, an updatable flag byte, the
        /// identifier, a parameter count byte, then each parameter with a uint length prefix.
        /// </summary>
        private static byte[] ConvertElement(Element element)
        {
            List<byte> data = new List<byte>();

            ushort x = (ushort) element.Location.X;
            data.AddRange(GetBytes(x));
            ushort y = (ushort) element.Location.Y;
            data.AddRange(GetBytes(y));
            ushort width = (ushort) element.Size.Width;
            data.AddRange(GetBytes(width));
            ushort height = (ushort) element.Size.Height;
            data.AddRange(GetBytes(height));
            data.Add(element.IsUpdatable ? (byte) 1 : (byte) 0);
            data.AddRange(GetBytes(element.Identifier));
            // The count is stored in one byte, so more than 255 parameters would wrap.
            data.Add((byte) element.Parameters.Count);

            int i = 0;
            foreach (var parameter in element.Parameters)
            {
                // The index is the parameter's position, starting at 0. It is repeated as the
                // first byte of the parameter record.
                byte[] valueType = ConvertParameter(element, parameter, i++);

                data.AddRange(GetBytes((uint) valueType.Length));
                data.AddRange(valueType);
            }

            return data.ToArray();
        }

        /// <summary>
        /// Parameter record: index byte, type code byte, value bytes from ConvertValue, then the
        /// 3-byte variable record from ConvertVariable. The attribute keeps the JIT from inlining
        /// or optimizing this method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        private static byte[] ConvertParameter(Element element, ElementParameter parameter, int parameterIndex)
        {
            List<byte> data = new List<byte>();
            // Button IDs 0 to 12 are hardware buttons and are kept as given. IDs of 13 and up are
            // renumbered per display from displayTButtonID. A missing value counts as 0, and a
            // non-numeric value makes int.Parse throw.
            if (parameter.Name == "Button ID")
            {
                data.Add((byte) parameterIndex);
                data.Add(ConvertType(parameter.Type, parameter.ComplexType));
                int buttonID = string.IsNullOrEmpty(parameter.MappedValue) ? 0 : int.Parse(parameter.MappedValue);
                if (buttonID < 13)
                {
                    int buttonID2 = buttonID;
                    // A repeat of a nonzero hardware ID on the same display raises a warning and
                    // is written as 0. ID 0 may repeat without any warning.
                    if (bUsedButtons[buttonID] && buttonID > 0)
                    {
                        if (FormMain.Instance != null)
                            FormMain.Instance.AddNotification(element, NotificationTypeEnum.Warning, "Display {0} - Duplicate use of Button ID HW({1})", displayNr.ToString(), parameter.MappedValue);
                        else
                            _varCompileWarnings.Add($"Display {displayNr.ToString()} - Duplicate use of Button ID HW({parameter.MappedValue})");
                        buttonID2 = 0;
                    }
                    // The flag is set even for a duplicate, so every later repeat of that ID on
                    // this display is also written as 0.
                    bUsedButtons[buttonID] = true;
                    byte[] valueBytes = ConvertValue(element, parameter.Type, buttonID2.ToString(), parameter.MappedComplexType, parameter.ComplexType);
                    data.AddRange(valueBytes);
                    TotalNrOfButtonIDs++;
                }
                else if (buttonID >= 13)
                {
                    // The check runs before the increment and also counts hardware buttons. With
                    // 40 IDs already counted, the next button is still renumbered; only the one
                    // after it falls to the else branch and gets 0.
                    if (TotalNrOfButtonIDs <= 40)
                    {
                        // For example, the first three such buttons on a display become 13, 14 and
                        // 15, whatever IDs were entered for them.
                        byte[] valueBytes = ConvertValue(element, parameter.Type, displayTButtonID.ToString(), parameter.MappedComplexType, parameter.ComplexType);
                        data.AddRange(valueBytes);
                        displayTButtonID++;
                        TotalNrOfButtonIDs++;
                    }
                    else
                    {
                        if (FormMain.Instance != null)
                            FormMain.Instance.AddNotification("Can't add more buttons on this page. Max 40");
                        else
                            _varCompileWarnings.Add("Can't add more buttons on this page. Max 40");
                        data.AddRange(ConvertValue(element, parameter.Type, "0", parameter.MappedComplexType, parameter.ComplexType));
                    }
                }
            }
            else if (parameter.Name == "Variable ID")
            {
                // A Variable ID parameter carries a variable reference in MappedValue, so that
                // address is checked here. The value is still encoded with the parameter's own
                // type.
                data.Add((byte)parameterIndex);
                data.Add(ConvertType(parameter.Type, parameter.ComplexType));

                //verify variable at compile time
                if (!String.IsNullOrEmpty(parameter.MappedValue)
                    && !_project.ExpressionResolver.GetExpressionAddress(parameter.MappedValue).valid)
                {
                    //unfortunately this is very minor error at compile time and don't block top program execution, as the variable can be added at runtime.
                    if (FormMain.Instance != null)
                        FormMain.Instance.AddNotification(element, NotificationTypeEnum.Warning, "Display {0} - Cannot determine address of: {1}", _currentDisplay.Name, parameter.MappedValue);
                    else
                        _varCompileWarnings.Add(String.Format("Display {0} - Cannot determine address of: {1}", _currentDisplay.Name, parameter.MappedValue));
                }

                byte[] valueBytes = ConvertValue(element, parameter.Type, string.IsNullOrEmpty(parameter.MappedValue) ? parameter.Default : parameter.MappedValue, parameter.MappedComplexType, parameter.ComplexType);
                data.AddRange(valueBytes);
            }
            else if (!_project.EnableBoolMultipleState && !_project.EnableIntProcessValue) //some element variable doesn't accept constant, with below conversion they should be handled
            {
                // With neither option enabled, every other parameter is encoded with its declared
                // type and its MappedValue, or its Default when MappedValue is empty.
                data.Add((byte) parameterIndex);
                data.Add(ConvertType(parameter.Type, parameter.ComplexType));
                byte[] valueBytes = ConvertValue(element, parameter.Type, string.IsNullOrEmpty(parameter.MappedValue) ? parameter.Default : parameter.MappedValue, parameter.MappedComplexType, parameter.ComplexType);
                data.AddRange(valueBytes);
            }
            else //No more conversion supported now, only one mapping used per element
            {
                // With at least one option on, a parameter may take its type code from the mapped
                // variable instead. The bool case is tried first and the int case only if the bool
                // case did not apply; otherwise the declared type is used.
                bool mapped = false;
                if (_project.EnableBoolMultipleState)
                {
                    // Names are compared ignoring case. The mapped variable must resolve to an
                    // address and to type BOOL, which ConvertType lowercases to code 0.
                    if ((element.Name.Equals("Multiple Status", StringComparison.OrdinalIgnoreCase) && parameter.Name.Equals("Current State", StringComparison.OrdinalIgnoreCase))
                        || (element.Name.Equals("Button", StringComparison.OrdinalIgnoreCase) && parameter.Name.Equals("Current State", StringComparison.OrdinalIgnoreCase)))
                    {
                        if (!String.IsNullOrEmpty(parameter.MappedVariable) && _project.ExpressionResolver.GetExpressionAddress(parameter.MappedVariable).valid
                            && _project.ExpressionResolver.GetExpressionType(parameter.MappedVariable).Equals("BOOL", StringComparison.OrdinalIgnoreCase))
                        {
                            data.Add((byte)parameterIndex);
                            data.Add(ConvertType(_project.ExpressionResolver.GetExpressionType(parameter.MappedVariable), parameter.ComplexType));

                            var valueBytes = ConvertValue(element, _project.ExpressionResolver.GetExpressionType(parameter.MappedVariable), string.IsNullOrEmpty(parameter.MappedValue) ? parameter.Default : parameter.MappedValue, parameter.MappedComplexType, parameter.ComplexType);
                            data.AddRange(valueBytes);
                            mapped = true;
                        }
                    }
                }
                // For example, a Process Value element whose Current Value is mapped to an INT
                // variable gets type code 1 and an int-encoded value, even if its declared type
                // differs.
                if (!mapped && _project.EnableIntProcessValue)
                {
                    //Int Support for Process Value Element
                    if (element.Name.Equals("Process Value", StringComparison.OrdinalIgnoreCase) && parameter.Name.Equals("Current Value", StringComparison.OrdinalIgnoreCase)
                        && !String.IsNullOrEmpty(parameter.MappedVariable)
                        && _project.ExpressionResolver.GetExpressionAddress(parameter.MappedVariable).valid
                        && _project.ExpressionResolver.GetExpressionType(parameter.MappedVariable).Equals("INT", StringComparison.OrdinalIgnoreCase))
                    {
                        data.Add((byte)parameterIndex);
                        data.Add(ConvertType(_project.ExpressionResolver.GetExpressionType(parameter.MappedVariable), parameter.ComplexType));

                        var valueBytes = ConvertValue(element, _project.ExpressionResolver.GetExpressionType(parameter.MappedVariable), string.IsNullOrEmpty(parameter.MappedValue) ? parameter.Default : parameter.MappedValue, parameter.MappedComplexType, parameter.ComplexType);
                        data.AddRange(valueBytes);
                        mapped = true;
                    }
                }


                if (!mapped)
                {
                    data.Add((byte)parameterIndex);
                    data.Add(ConvertType(parameter.Type, parameter.ComplexType));
                    byte[] valueBytes = ConvertValue(element, parameter.Type, string.IsNullOrEmpty(parameter.MappedValue) ? parameter.Default : parameter.MappedValue, parameter.MappedComplexType, parameter.ComplexType);
                    data.AddRange(valueBytes);
                }
            }

            //add variable info
            data.AddRange(ConvertVariable(element, parameter, parameter.MappedVariable));

            return data.ToArray();
        }



        /// <summary>
        /// Maps a type name, ignoring case, to its one-byte code; fint and float share code 2. An
        /// empty type with a complex type gives 0xF1 for an array and 0xF0 otherwise; any other
        /// unknown name throws. A null type throws at ToLower before reaching that check.
        /// </summary>
        private static byte ConvertType(string type, ComplexType complexType)
        {
            switch (type.ToLower())
            {
                default:
                    if (string.IsNullOrEmpty(type) && complexType != null)
                    {
                        return complexType.IsArray ? (byte) 0xF1 : (byte) 0xF0;
                    }
                    throw new Exception("Unsupported type");
                case "bool":
                    return 0;
                case "int":
                    return 1;
                case "fint":
                    return 2;
                case "float":
                    return 2;
                case "color":
                    return 3;
                case "text":
                    return 4;
                case "image":
                    return 5;
                case "range":
                    return 6;
                case "font":
                    return 7;
                case "pointer":
                    return 8;
                case "datetime":
                    return 9;
                case "lreal":
                    return 10;
                case "var":
                    return 20;
            }
        }

        /// <summary>
        /// Most values are encoded as a uint byte length followed by the data.
        /// </summary>
        private static byte[] ConvertValue(Element element, string type, string value, List<Dictionary<ComplexTypeField, ComplexTypeFieldValue>> complexTypeItems, ComplexType complexType)
        {
            List<byte> data = new List<byte>();

            // A complex value is always encoded as a length-prefixed list, whatever the type and
            // value.
            if (complexType != null)
            {
                byte[] complexList = ConvertComplexType(element, complexTypeItems, complexType);
                data.AddRange(GetBytes((uint) complexList.Length));
                data.AddRange(complexList);
            }
            else if (type.ToLower() != "text" && type.ToLower() != "image" && type.ToLower() != "pointer" && string.IsNullOrEmpty(value))
            {
                // An empty value of these types becomes a single zero byte with no length prefix.
                // Text, image and pointer go on to their encoders even when empty, and those still
                // emit full records.
                data.Add(0);
            }
            else
            {
                switch (type.ToLower())
                {
                    case "bool":
                        data.AddRange(ConvertValueBool(value));
                        break;
                    case "int":
                        data.AddRange(ConvertValueInt(value));
                        break;
                    case "fint":
                        data.AddRange(ConvertValueFloat(value));
                        break;
                    case "float":
                        data.AddRange(ConvertValueFloat(value));
                        break;
                    case "color":
                        data.AddRange(ConvertValueColor(value));
                        break;
                    case "font":
                        data.AddRange(ConvertValueFont(value));
                        break;
                    // Text is not inlined. AddText stores it in shared text memory and returns a
                    // 12-byte size/offset/index reference with no length prefix; images are
                    // handled the same way.
                    case "text":
                        data.AddRange(AddText(value));
                        break;
                    case "image":
                        data.AddRange(AddImage(element, value));
                        break;
                    case "range":
                        data.AddRange(ConvertValueRange(value));
                        break;
                    case "pointer":
                        data.AddRange(ConvertValuePointer(value));
                        break;
                    case "datetime":
                        data.AddRange(ConvertValueDateTime(value));
                        break;
                    case "lreal":
                        data.AddRange(ConvertValueDouble(value));
                        break;
                    // A var value, unlike text, is embedded inline as a length-prefixed UTF-16
                    // string.
                    case "var":
                        data.AddRange(ConvertValueText(value));
                        break;
                    default:
                        throw new Exception("Unsupported type");
                }
            }

            return data.ToArray();
        }

        /// <summary>
        /// Complex list: an item count byte, a field count byte taken from the first item's
        /// dictionary, then, for each item, one length-prefixed field record per field of the
        /// complex type in the type's field order. Counts above 255 wrap.
        /// </summary>
        private static byte[] ConvertComplexType(Element element, List<Dictionary<ComplexTypeField, ComplexTypeFieldValue>> complexTypeItems, ComplexType complexType)
        {
            List<byte> data = new List<byte>();

            data.Add((byte) complexTypeItems.Count);
            data.Add(complexTypeItems.Count > 0 ? (byte) complexTypeItems[0].Count : (byte) 0);

            foreach (var item in complexTypeItems)
            {
                int i = 0;
                foreach (var field in complexType.Fields)
                {
                    ComplexTypeFieldValue complexTypeFieldValue = null;
                    // Values are matched to fields by name with a linear search. A field missing
                    // from the item gets null and falls back to the field's default.
                    foreach (var keyValuePair in item)
                    {
                        if (keyValuePair.Key.Name == field.Name)
                        {
                            complexTypeFieldValue = keyValuePair.Value;
                            break;
                        }
                    }
                    // Field indices restart at 0 for every item.
                    byte[] fieldData = ConvertComplexTypeParameter(element, i++, field, complexTypeFieldValue, field.Default);
                    data.AddRange(GetBytes((uint) fieldData.Length));
                    data.AddRange(fieldData);
                }
            }
            return data.ToArray();
        }

        /// <summary>
        /// Same layout as a parameter record. ConvertType gets no complex type here, so a field
        /// with an empty type throws.
        /// </summary>
        private static byte[] ConvertComplexTypeParameter(Element element, int parameterIndex, ComplexTypeField field,
            ComplexTypeFieldValue fieldValue, string defaultValue)
        {

            List<byte> data = new List<byte>();

            data.Add((byte) parameterIndex);
            data.Add(ConvertType(field.Type, null));
            data.AddRange(
                ConvertValue(
                    element,
                    field.Type,
                    (fieldValue == null ? defaultValue : fieldValue.Value),
                    null,
                    null));
            // The variable is checked against the field's own type.
            string variable = fieldValue == null ? string.Empty : fieldValue.Variable;
            // A temporary parameter lets ConvertVariable reuse the normal type check. An empty
            // variable gives FF FF FF without a warning.
            data.AddRange(ConvertVariable(element,
                new ElementParameter { Name = field.Name, Type = field.Type, MappedVariable = variable }, variable));


            return data.ToArray();
        }

        /// <summary>
        /// One value byte after a length of 1. Anything bool.TryParse does not read as true or
        /// false, such as "1", gives 0.
        /// </summary>
        private static byte[] ConvertValueBool(string value)
        {
            List<byte> data = new List<byte>();

            data.AddRange(GetBytes((uint) 1));

            bool val;
            byte boolVal = 0;
            if (bool.TryParse(value, out val))
            {
                boolVal = (val ? (byte) 1 : (byte) 0);
            }
            
            data.Add(boolVal);

            return data.ToArray();
        }

        private static byte[] ConvertValueInt(string value)
        {
            List<byte> data = new List<byte>();

            // The int overload of GetBytes is chosen here, so the length 4 is written as four
            // bytes.
            data.AddRange(GetBytes(4));

            int intValue;
            if (int.TryParse(value, out intValue))
            {
                data.AddRange(GetBytes(intValue));
            }
            else
            {
                // An unparsable value is written as 0xFFFF, i.e. the bytes FF FF 00 00 (65535),
                // not -1.
                data.AddRange(GetBytes(0xFFFF));
            }

            return data.ToArray();
        }

        /// <summary>
        /// The value is parsed with invariant culture, so "1.5" works and "1,5" throws. Nothing in
        /// this class catches that exception, so it ends Convert.
        /// </summary>
        private static byte[] ConvertValueFloat(string value)
        {
            List<byte> data = new List<byte>();

            data.AddRange(GetBytes((uint) 4));

            float floatValue;
            if (
                float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture,
                    out floatValue))
            {
                // BitConverter uses the platform byte order, while the GetBytes helpers are always
                // little-endian.
                data.AddRange(BitConverter.GetBytes(floatValue));
            }
            else
            {
                throw new FormatException(string.Format("Incorrect float value: {0}", value));
            }


            return data.ToArray();
        }

        /// <summary>
        /// Works like ConvertValueFloat but writes an 8-byte double; it is used for lreal.
        /// </summary>
        private static byte[] ConvertValueDouble(string value)
        {
            List<byte> data = new List<byte>();

            data.AddRange(GetBytes((uint)8));

            double floatValue;
            if (
                double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture,
                    out floatValue))
            {
                data.AddRange(BitConverter.GetBytes(floatValue));
            }
            else
            {
                throw new FormatException(string.Format("Incorrect double value: {0}", value));
            }


            return data.ToArray();
        }

        /// <summary>
        /// The value must parse as a byte, 0 to 255, or this throws. It is stored as one byte after
        /// a length of 1.
        /// </summary>
        private static byte[] ConvertValueColor(string value)
        {
            byte colorValue = byte.Parse(value);
            List<byte> data = new List<byte>();

            data.AddRange(GetBytes((uint) 1));
            data.Add(colorValue);

            return data.ToArray();
        }

        private static byte[] ConvertValueFont(string value)
        {
            // An unknown font name becomes index 0 without a warning.
            byte fontValue = FontsWrapper.Fonts.ContainsKey(value) ? FontsWrapper.Fonts[value].Index : (byte) 0;
            List<byte> data = new List<byte>();

            data.AddRange(GetBytes((uint) 1));
            data.Add(fontValue);

            return data.ToArray();
        }

        /// <summary>
        /// Writes the UTF-16LE characters plus a two-byte terminator. The length counts the
        /// terminator, so "AB" gives length 6.
        /// </summary>
        private static byte[] ConvertValueText(string value)
        {
            List<byte> data = new List<byte>();
            byte[] stringValue = Encoding.Unicode.GetBytes(value);

            data.AddRange(GetBytes((uint) (stringValue.Length + 2)));
            data.AddRange(stringValue);
            data.Add(0x00);
            data.Add(0x00);

            return data.ToArray();
        }

        /// <summary>
        /// Builds an inline, length-prefixed image: width and height as ushort, then one palette
        /// index per pixel, row by row, with each row padded with zeros to a multiple of 4 bytes. A
        /// missing file or any failure gives a 0×0 image instead, so the result always has content.
        /// </summary>
        private static byte[] ConvertValueImage(string value)
        {
            List<byte> data = new List<byte>();
            bool first = true;
            Color lastColor = Color.FromName("Black");
            byte lastByte = 0xFF;

            try
            {
                // The path is resolved against the project file path, so a relative value is taken
                // from the project's folder and an absolute value is used as given.
                Uri filePath = new Uri(new Uri(Program.__projectFilePath), value);
                if (!string.IsNullOrEmpty(value) && File.Exists(filePath.LocalPath))
                {
                    UnsafeBitmap bm = new UnsafeBitmap((Bitmap) Image.FromFile(filePath.LocalPath));
                    bm.LockBitmap();

                    data.AddRange(GetBytes((ushort) bm.Bitmap.Width));
                    data.AddRange(GetBytes((ushort) bm.Bitmap.Height));

                    //padding, data in colums are 4btl, row data is counted in 4byte
                    int pad = 0;
                    // For example, a width of 10 gives a pad of 2, so each row takes 12 bytes.
                    if ((bm.Bitmap.Width % 4) != 0)
                    {
                        pad = 4 - (bm.Bitmap.Width % 4);
                    }
                    for (int y = 0; y < bm.Bitmap.Height; y++)
                    {
                        for (int x = 0; x < bm.Bitmap.Width; x++)
                        {
                            Color pixel = bm.GetPixel(x, y);

                            byte b = 0;
                            //Speed up for lines
                            if (lastColor == pixel && !first)
                            {
                                // A pixel equal to the previous one reuses its index and skips the
                                // lookup. The first flag keeps the initial Black from being
                                // matched.
                                b = lastByte;
                            }
                            else if (ObjectsAPI.PaletteByColor.ContainsKey(pixel))
                            {
                                b = ObjectsAPI.PaletteByColor[pixel];
                            }
                            else
                            {
                                ////Find closest palette color
                                int mindif = int.MaxValue;

                                // Picks the nearest palette entry by summed absolute RGB
                                // difference, ignoring alpha. On a tie the entry met first is
                                // kept, and an empty palette leaves index 0.
                                foreach (var p in ObjectsAPI.PaletteByColor)
                                {
                                    int dif = Math.Abs(pixel.R - p.Key.R) + Math.Abs(pixel.G - p.Key.G) + Math.Abs(pixel.B - p.Key.B);
                                    if (dif < mindif)
                                    {
                                        mindif = dif;
                                        b = p.Value;
                                    }
                                }
                            }

                            lastByte = b;
                            lastColor = pixel;
                            first = false;

                            data.Add(b);

                        }
                        for (int i = 0; i < pad; i++)
                        {
                            data.Add(0);
                        }
                    }
                    bm.UnlockBitmap();
                }
                else
                {
                    // A blank value raises no notification and only produces the empty image.
                    if (value != "")
                        if (FormMain.Instance != null)
                            FormMain.Instance.AddNotification(NotificationTypeEnum.Warning, "Image: {0}, not found.", filePath.LocalPath);
                    //Add empty image, because the user may change it later
                    data.Clear();
                    data.AddRange(GetBytes((ushort)0));
                    data.AddRange(GetBytes((ushort)0));
                }
            }
            catch
            {
                //Add empty image
                if (FormMain.Instance != null)
                    FormMain.Instance.AddNotification(NotificationTypeEnum.Error, "Error processing Image: {0}.", value);
                //Add empty image, because the user may change it later
                data.Clear();
                data.AddRange(GetBytes((ushort)0));
                data.AddRange(GetBytes((ushort)0));
            }

            // The byte count is added in front last; for an empty image it is 4.
            data.InsertRange(0, GetBytes((uint)data.Count));
            return data.ToArray();
        }

        /// <summary>
        /// Stores a text once in shared text memory and returns its slot size, offset and index as
        /// three uints. A repeat of the same text returns the first stored reference without
        /// writing anything or advancing textIndex. Any exception inside is swallowed, and the
        /// returned reference then covers whatever was appended before it.
        /// </summary>
        private static byte[] AddText(string value)
        {
            List<byte> data = new List<byte>();
            int charCount = 0;
            int row = 0;
            int memIndex;

            // memIndex is where this text's slot begins in the primary text memory.
            memIndex = _textMemory.Count;
            try
            {
                var storedText = _storedTexts.Find(x => x.Text == value);
                if (storedText != null)
                {
                    data.AddRange(GetBytes((uint)storedText.Size));
                    data.AddRange(GetBytes((uint)storedText.OffSet));
                    data.AddRange(GetBytes((uint)storedText.Index));
                    return data.ToArray();
                }
                else
                {
                    // With the alternate language, charCount is the length of the longer of the
                    // text and its translation, so both memories normally advance by the same
                    // number of bytes. A text not yet in the language table is added to it with an
                    // empty translation and font offset 0.
                    if (_project.AltLanguageEnabled)
                    {
                        row = Program._lLang.IndexOf(value);
                        if (row >= 0 && !String.IsNullOrEmpty(Program._lAltLang[row]))
                        {
                            if (Program._lAltLang[row].Length > value.Length)
                            {

                                charCount = Program._lAltLang[row].Length;
                            }
                            else
                            {
                                charCount = value.Length;
                            }
                        }
                        else if (row < 0)
                        {
                            Program._lLang.Add(value);
                            Program._lAltLang.Add("");
                            Program._lFontOffset.Add(0);
                            charCount = value.Length;
                        }
                        else
                        {
                            charCount = value.Length;
                        }
                    }
                    else
                    {
                        charCount = value.Length;
                    }
                    if (!String.IsNullOrEmpty(value))
                    {
                        byte[] stringValue = Encoding.Unicode.GetBytes(value);
                        _textMemory.AddRange(stringValue);
                        // For example, "OK" with the translation "Okay" gives charCount 4: here 4
                        // bytes of text, 4 padding bytes and 2 terminator bytes; in the alternate
                        // memory 8 + 0 + 2. Each slot is 10 bytes.
                        for (int i = 0; i < charCount - value.Length; i++)
                        {
                            _textMemory.Add(0x00);
                            _textMemory.Add(0x00);
                        }
                        _textMemory.Add(0x00);
                        _textMemory.Add(0x00);
                    }
                    else
                    {
                        // An empty text takes 4 zero bytes.
                        _textMemory.AddRange(GetBytes((ushort)0));
                        _textMemory.AddRange(GetBytes((ushort)0));
                    }


                    // The entry records the offset, size and index, so later uses of the same text
                    // point at this slot.
                    var newStoredText = new StoredTexts();
                    newStoredText.Text = value;
                    newStoredText.OffSet = memIndex;
                    newStoredText.Size = (_textMemory.Count - memIndex);
                    newStoredText.Index = textIndex;
                    // row is -1 for a text just added to the table, and such a text gets font
                    // offset 0.
                    if (row >= 0 && _project.AltLanguageEnabled)
                    {
                        newStoredText.FontOffset = Program._lFontOffset[row];
                    }
                    else
                    {
                        newStoredText.FontOffset = 0;
                    }
                    _storedTexts.Add(newStoredText);

                    //AltLanguage enabled?
                    if (_project.AltLanguageEnabled)
                    {
                        // The alternate memory gets the translation when there is one, otherwise
                        // the original text, padded to the same charCount.
                        String activeValue;
                        if (row >= 0 && !String.IsNullOrEmpty(Program._lAltLang[row]))
                        {
                            activeValue = Program._lAltLang[row];
                        }
                        else
                        {
                            activeValue = value;
                        }

                        if (!String.IsNullOrEmpty(activeValue))
                        {
                            var altStringValue = Encoding.Unicode.GetBytes(activeValue);
                            _AltTextMemory.AddRange(altStringValue);
                            for (int i = 0; i < charCount - activeValue.Length; i++)
                            {
                                _AltTextMemory.Add(0x00);
                                _AltTextMemory.Add(0x00);
                            }

                            _AltTextMemory.Add(0x00);
                            _AltTextMemory.Add(0x00);
                        }
                        else
                        {
                            _AltTextMemory.AddRange(GetBytes((ushort)0));
                            _AltTextMemory.AddRange(GetBytes((ushort)0));
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // With the alternative language, if the two memories end up with different lengths,
            // textIndex skips one value before this text's index is assigned.
            if (_project.AltLanguageEnabled && _textMemory.Count != _AltTextMemory.Count)
            {
                textIndex++;
            }

            {
                // The size returned is what this call appended to primary memory. The index is the
                // one current after any skip, and textIndex then advances.
                data.AddRange(GetBytes((uint) (_textMemory.Count - memIndex)));
                data.AddRange(GetBytes((uint) memIndex));
                data.AddRange(GetBytes((uint) textIndex));
                textIndex++;
                return data.ToArray();
            }
        }

        /// <summary>
        /// Stores an image once in shared image memory, in the format of ConvertValueImage but
        /// without a length prefix, and returns a size/offset/index reference. A file already
        /// stored returns its first reference without advancing imageIndex. With the alternate
        /// language, the translated image, or the same file when there is no translation, is
        /// converted into the alternate image memory.
        /// </summary>
        private static byte[] AddImage(Element element, string value)
        {
            List<byte> data = new List<byte>();
            bool first = true;
            Color lastColor = Color.FromName("Black");
            byte lastByte = 0xFF;
            int row = 0;
            int memIndex;

            // memIndex marks where this image starts, so a failure can roll image memory back to
            // this point; altMemIndex does the same for the alternate image memory.
            memIndex = _imageMemory.Count;
            int altMemIndex = _AltImageMemory.Count;
            try
            {
                // The URI is built before the cache lookup, so a value that cannot form a URI goes
                // straight to the catch block.
                Uri filePath = new Uri(new Uri(Program.__projectFilePath), value);


                {
                    var storedImage = _storedImages.Find(x => x.File == value);
                    if (storedImage != null)
                    {
                        data.AddRange(GetBytes((uint)storedImage.Size));
                        data.AddRange(GetBytes((uint)storedImage.OffSet));
                        data.AddRange(GetBytes((uint)storedImage.Index));
                        return data.ToArray();
                    }
                    else
                    {
                        // A missing file or a blank value produces a 0×0 image of 4 zero bytes and
                        // still gets a cache entry.
                        if (!String.IsNullOrEmpty(value) && File.Exists(filePath.LocalPath))
                        {
                            UnsafeBitmap bm = new UnsafeBitmap((Bitmap)Image.FromFile(filePath.LocalPath));
                            bm.LockBitmap();
                            _imageMemory.AddRange(GetBytes((ushort)bm.Bitmap.Width));
                            _imageMemory.AddRange(GetBytes((ushort)bm.Bitmap.Height));

                            //padding, data in colums are 4btl, row data is counted in 4byte
                            int pad = 0;
                            if ((bm.Bitmap.Width % 4) != 0)
                            {
                                pad = 4 - (bm.Bitmap.Width % 4);
                            }
                            for (int y = 0; y < bm.Bitmap.Height; y++)
                            {
                                for (int x = 0; x < bm.Bitmap.Width; x++)
                                {
                                    Color pixel = bm.GetPixel(x, y);

                                    byte b = 0;
                                    //Speed up for lines
                                    if (lastColor == pixel && !first)
                                    {
                                        b = lastByte;
                                    }
                                    else if (ObjectsAPI.PaletteByColor.ContainsKey(pixel))
                                    {
                                        b = ObjectsAPI.PaletteByColor[pixel];
                                    }
                                    else
                                    {
                                        ////Find closest palette color
                                        int mindif = int.MaxValue;

                                        foreach (var p in ObjectsAPI.PaletteByColor)
                                        {
                                            int dif = Math.Abs(pixel.R - p.Key.R) + Math.Abs(pixel.G - p.Key.G) + Math.Abs(pixel.B - p.Key.B);
                                            if (dif < mindif)
                                            {
                                                mindif = dif;
                                                b = p.Value;
                                            }
                                        }
                                    }

                                    lastByte = b;
                                    lastColor = pixel;
                                    first = false;

                                    _imageMemory.Add(b);

                                }
                                for (int i = 0; i < pad; i++)
                                {
                                    _imageMemory.Add(0);
                                }
                            }
                            bm.UnlockBitmap();
                            // Disposing the bitmap releases the file that Image.FromFile keeps
                            // open.
                            bm.Bitmap.Dispose();
                        }
                        else
                        {
                            if (value != "")
                                if (FormMain.Instance != null)
                                    FormMain.Instance.AddNotification(element, NotificationTypeEnum.Warning, "Display {0} - Image: {1}, not found.", _currentDisplay.Name, filePath.LocalPath);
                                else
                                    _varCompileWarnings.Add($"Display {_currentDisplay.Name} - Image: {filePath.LocalPath}, not found.");
                            //Add empty image, because the user may change it later
                            _imageMemory.AddRange(GetBytes((ushort)0));
                            _imageMemory.AddRange(GetBytes((ushort)0));
                        }



                        // The entry is recorded before the alternate image is processed, so if
                        // that step fails the catch block finds the entry by offset and fixes its
                        // size.
                        StoredImages newStoredImage = new StoredImages();
                        newStoredImage.File = value;
                        newStoredImage.OffSet = memIndex;
                        newStoredImage.Size = (_imageMemory.Count - memIndex);
                        newStoredImage.Index = imageIndex;
                        _storedImages.Add(newStoredImage);

                        //AltLanguage enabled?
                        if (_project.AltLanguageEnabled)
                        {
                            string activeValue;
                            // A file not yet in the image table is added to it with an empty
                            // translation.
                            row = Program._lBmp.IndexOf(value);
                            if (row >= 0 && !String.IsNullOrEmpty(Program._lAltBmp[row]))
                            {
                                activeValue = Program._lAltBmp[row];
                            }
                            else if (row < 0)
                            {
                                Program._lBmp.Add(value);
                                Program._lAltBmp.Add("");
                                activeValue = value;
                            }
                            else
                            {
                                activeValue = value;
                            }

                            filePath = new Uri(new Uri(Program.__projectFilePath), activeValue);
                            // The emptiness test is on the original value, while the existence
                            // test is on the translated path.
                            if (!String.IsNullOrEmpty(value) && File.Exists(filePath.LocalPath))
                            {
                                UnsafeBitmap bmalt = new UnsafeBitmap((Bitmap)Image.FromFile(filePath.LocalPath));
                                bmalt.LockBitmap();
                                _AltImageMemory.AddRange(GetBytes((ushort)bmalt.Bitmap.Width));
                                _AltImageMemory.AddRange(GetBytes((ushort)bmalt.Bitmap.Height));

                                //padding, data in colums are 4btl, row data is counted in 4byte
                                int pad = 0;
                                if ((bmalt.Bitmap.Width % 4) != 0)
                                {
                                    pad = 4 - (bmalt.Bitmap.Width % 4);
                                }
                                for (int y = 0; y < bmalt.Bitmap.Height; y++)
                                {
                                    for (int x = 0; x < bmalt.Bitmap.Width; x++)
                                    {
                                        Color pixel = bmalt.GetPixel(x, y);

                                        byte b = 0;
                                        //Speed up for lines
                                        if (lastColor == pixel && !first)
                                        {
                                            // The previous-pixel cache carries over from the
                                            // primary image. An equal colour still maps to the
                                            // same index, so the result is the same.
                                            b = lastByte;
                                        }
                                        else if (ObjectsAPI.PaletteByColor.ContainsKey(pixel))
                                        {
                                            b = ObjectsAPI.PaletteByColor[pixel];
                                        }
                                        else
                                        {
                                            ////Find closest palette color
                                            int mindif = int.MaxValue;

                                            foreach (var p in ObjectsAPI.PaletteByColor)
                                            {
                                                int dif = Math.Abs(pixel.R - p.Key.R) + Math.Abs(pixel.G - p.Key.G) + Math.Abs(pixel.B - p.Key.B);
                                                if (dif < mindif)
                                                {
                                                    mindif = dif;
                                                    b = p.Value;
                                                }
                                            }
                                        }

                                        lastByte = b;
                                        lastColor = pixel;
                                        first = false;

                                        _AltImageMemory.Add(b);
                                    }
                                    for (int i = 0; i < pad; i++)
                                    {
                                        _AltImageMemory.Add(0);
                                    }
                                }
                                bmalt.UnlockBitmap();
                                bmalt.Bitmap.Dispose();
                            }
                            else
                            {
                                if (value != "")
                                    if (FormMain.Instance != null)
                                        FormMain.Instance.AddNotification(element, NotificationTypeEnum.Warning, "Display {0} - Image: {1}, not found.", _currentDisplay.Name, filePath.LocalPath);
                                    else
                                        _varCompileWarnings.Add($"Display {_currentDisplay.Name} - Image: {filePath.LocalPath}, not found.");
                                //Add empty image, because the user may change it later
                                _AltImageMemory.AddRange(GetBytes((ushort)0));
                                _AltImageMemory.AddRange(GetBytes((ushort)0));
                            }
                        }
                    }
                }
            }
            catch
            {
                //Add empty image
                if (FormMain.Instance != null)
                    FormMain.Instance.AddNotification(element, NotificationTypeEnum.Warning, "Display {0} - Warning processing Image: {1}.", _currentDisplay.Name, value);
                else
                    _varCompileWarnings.Add($"Display {_currentDisplay.Name} - Warning processing Image: {value}.");
                // The primary memory is cut back to where this image began and replaced by an
                // empty image. A cache entry already made at this offset is resized to those 4
                // bytes, so later uses share the empty image. If the failure came before the entry
                // was made, nothing is cached and the next use tries the file again.
                _imageMemory.RemoveRange(memIndex, _imageMemory.Count - memIndex);
                _imageMemory.AddRange(GetBytes((ushort)0));
                _imageMemory.AddRange(GetBytes((ushort)0));
                _storedImages.FindAll(x => x.OffSet == memIndex).ForEach(x => x.Size = _imageMemory.Count - memIndex);
                // The alternate memory is cut back as well and, with the alternate language, given
                // a 4-byte empty image.
                _AltImageMemory.RemoveRange(altMemIndex, _AltImageMemory.Count - altMemIndex);
                if (_project.AltLanguageEnabled)
                    _AltImageMemory.AddRange(GetBytes((uint)0));
            }

            {
                // Returns this image's size in primary memory, its offset and its index, then
                // advances imageIndex.
                data.AddRange(GetBytes((uint) (_imageMemory.Count - memIndex)));
                data.AddRange(GetBytes((uint) memIndex));
                data.AddRange(GetBytes((uint) imageIndex));
                imageIndex++;
                return data.ToArray();
            }
        }

        private static byte[] ConvertValueRange(string value)
        {
            // The expected form is "min;max". Like the other float values, the floats are parsed
            // with invariant culture.
            string[] values = value.Split(';');

            List<byte> data = new List<byte>();

            data.AddRange(GetBytes((uint) 8));
            // Each bound is a 4-byte float in platform byte order after a length of 8. A value
            // without ";" throws IndexOutOfRangeException.
            data.AddRange(BitConverter.GetBytes(float.Parse(values[0], CultureInfo.InvariantCulture)));
            data.AddRange(BitConverter.GetBytes(float.Parse(values[1], CultureInfo.InvariantCulture)));

            return data.ToArray();
        }

        /// <summary>
        /// The value is ignored: the result is always a length of 4 followed by four zero bytes.
        /// </summary>
        private static byte[] ConvertValuePointer(string value)
        {
            List<byte> data = new List<byte>();

            data.AddRange(GetBytes((uint) 4));
            data.AddRange(GetBytes(0));

            return data.ToArray();
        }

        /// <summary>
        /// The value must be an unsigned integer string. It is written as 8 bytes in platform byte
        /// order after a length of 8.
        /// </summary>
        private static byte[] ConvertValueDateTime(string value)
        {
            List<byte> data = new List<byte>();

            data.AddRange(GetBytes((uint) 8));
            data.AddRange(BitConverter.GetBytes(ulong.Parse(value)));

            return data.ToArray();
        }

        /// <summary>
        /// Variable record, always 3 bytes: 0x00 followed by the ushort address, or FF FF FF when
        /// there is no variable, its address cannot be resolved, or its type does not fit the
        /// parameter. The last two cases raise a warning; the first does not.
        /// </summary>
        private static byte[] ConvertVariable(Element element, ElementParameter parameter, string name, string type = null)
        {
            //message if cannot address variable
            if (String.IsNullOrEmpty(name))
            {
                //only for parameter types with no required variable case
                return (new byte[] {0xFF, 0xFF, 0xFF});
            }
            var address = _project.ExpressionResolver.GetExpressionAddress(name);
            string displayName = _currentDisplay != null ? _currentDisplay.Name : string.Empty;
            if (!address.valid)
            {
                //unfortunately this is very minor error at compile time and don't block top program execution, as the variable can be added at runtime.
                if (FormMain.Instance != null)
                    FormMain.Instance.AddNotification(element, NotificationTypeEnum.Warning, "Display {0} - Cannot determine address of: {1}", displayName, name);
                else
                    _varCompileWarnings.Add(String.Format("Display {0} - Cannot determine address of: {1}", displayName, name));
                return (new byte[] {0xFF, 0xFF, 0xFF});
            }

            // With no parameter, as for the header's display-number variable, the type check is
            // skipped.
            if (parameter == null || ValidateVariable(element, parameter))
            {
                List<byte> data = new List<byte> {0x00};

                // The address is cast to ushort, so only its low 16 bits are kept.
                data.AddRange(GetBytes((ushort) address.addr));

                return (data.ToArray());
            }
            else
            {
                if (FormMain.Instance != null)
                    FormMain.Instance.AddNotification(element, NotificationTypeEnum.Warning,
                        "Display {0} - Parameter {1} doesn't match required type {2}.",
                        displayName, name, parameter.Type);
                else
                    _varCompileWarnings.Add(String.Format("Display {0} - Parameter {1} doesn't match required type {2}.",
                        displayName, name, parameter.Type));
                return (new byte[] {0xFF, 0xFF, 0xFF});
            }
        }

        /// <summary>
        /// Returns true when the PLC type the expression resolves to may feed the given ObleDex
        /// parameter type without a cast. For example, float accepts REAL or FINT but not INT. Null
        /// or empty inputs give false.
        /// </summary>
        public static bool IsExpressionOfObleDexType(string expression, string obledexType)
        {
            if (String.IsNullOrEmpty(expression) || String.IsNullOrEmpty(obledexType))
                return false;

            var plcVarType = _project.ExpressionResolver.GetExpressionType(expression);
            // Each key is a ObleDex parameter type, and its list holds the PLC types that may be
            // mapped to it without a cast. Matching ignores case.
            Dictionary<string, List<string>> matches = new Dictionary<string, List<string>>();
            //Conversion allowed without cast
            matches["lreal"] = new List<string> { "lreal", "real", "fint" };
            matches["float"] = new List<string> { "real", "fint" };
            matches["bool"] = new List<string> { "bool" };
            matches["int"] = new List<string> { "int", "fint" };
            matches["color"] = new List<string> { "int", "byte", "fint" };
            matches["var"] = new List<string> { "byte", "bool", "int", "fint", "lreal", "real" };
            matches["text"] = new List<string> { "int", "fint", "lreal", "real", "text" };

            obledexType = obledexType.ToLower();

            if (matches.ContainsKey(obledexType) && matches[obledexType].Contains(plcVarType.ToLower()))
            {
                return true;
            }
            // Any PLC type starting with ?STRING? is also accepted for text. This prefix test is
            // case-sensitive and runs on the type before lowercasing.
            if (obledexType.Equals("text") && plcVarType.StartsWith("?STRING?"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A mapped variable is valid when its type fits the parameter type directly, or when an
        /// enabled project option allows the bool or int special case. A missing parameter or
        /// variable is invalid.
        /// </summary>
        public static bool ValidateVariable(Element element, ElementParameter parameter)
        {
            if (parameter == null || String.IsNullOrEmpty(parameter.MappedVariable))
                return false;

            //check for mapped variables
            bool ok = false;
            if (IsExpressionOfObleDexType(parameter.MappedVariable, parameter.Type))
            {
                ok = true;
            }

            //special mapping check for multiple status element and button element
            if (!ok)
            {
                if (_project.EnableBoolMultipleState)
                {
                    // The element names here must match exactly in case, while Current State is
                    // compared ignoring case.
                    if (element.Name.Equals("Button") || element.Name.Equals("Multiple Status"))
                    {
                        if (parameter.Name.Equals("Current State",
                                StringComparison.OrdinalIgnoreCase) &&
                            IsExpressionOfObleDexType(parameter.MappedVariable, "bool"))
                        {
                            ok = true;
                        }
                    }
                }

                //special mapping check for process value element
                if (_project.EnableIntProcessValue)
                {
                    // Both the element name and the parameter name must match exactly, including
                    // case.
                    if (element.Name.Equals("Process Value") &&
                        parameter.Name.Equals("Current Value") &&
                        IsExpressionOfObleDexType(parameter.MappedVariable, "int"))
                    {
                        ok = true;
                    }
                }
            }

            return ok;
        }

        /// <summary>
        /// Little-endian: 0x1234 becomes 34 12.
        /// </summary>
        private static byte[] GetBytes(ushort value)
        {
            return new byte[]
            {
                (byte) value,
                (byte) (value >> 8)
            };
        }

        /// <summary>
        /// Little-endian two's complement: -1 becomes FF FF FF FF, and 0xFFFF becomes FF FF 00 00.
        /// </summary>
        private static byte[] GetBytes(int value)
        {
            return new byte[]
            {
                (byte) value,
                (byte) (value >> 8),
                (byte) (value >> 16),
                (byte) (value >> 24)
            };
        }

        /// <summary>
        /// Same little-endian layout as the int overload, for unsigned values.
        /// </summary>
        private static byte[] GetBytes(uint value)
        {
            return new byte[]
            {
                (byte) value,
                (byte) (value >> 8),
                (byte) (value >> 16),
                (byte) (value >> 24)
            };
        }
        /// <summary>
        /// Set up by Convert, which registers the elementary types and loads the VM specification
        /// into these arguments.
        /// </summary>
        private static CPDev.STComp05.STParser parser;
        private static CPDev.STComp05.STParser.ParserArguments parserArg;
        /// <summary>
        /// Path with the .dcp extension next to the .cpv, read to obtain the VM specification.
        /// </summary>
        private static string dcpFile;
    }
}
