/*
 * Renders an element to a Bitmap by calling, through reflection, a static method on the Wrapper
 * type of a managed library assembly. CreateParameters turns the element's parameters into call
 * arguments and copies bitmaps, ranges and struct arrays into unmanaged memory. Each copy
 * registers a cleanup in the per-thread _release list. Draw runs those cleanups only after
 * ConvertToManagedBitmap has read the pixel buffer back through the 216-entry palette. The "text"
 * and "font" cases of GetValueForCall share _altLangIndex, so a text parameter must be converted
 * before the font that goes with it.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Reflection;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ObleDex.Forms;
using ObleDex.Managed;

namespace ObleDex.Classes
{
    public static class ObjectsAPI
    {
        /// <summary>
        /// Filled once by the static constructor with indices 0..215; ConvertToManagedBitmap reads
        /// it to turn pixel bytes back into colors.
        /// </summary>
        public static Dictionary<byte, Color> PaletteByIndex = new Dictionary<byte, Color>();

        /// <summary>
        /// Reverse of PaletteByIndex, used by CreateBitmapInstance for exact matches and as the
        /// candidate set for the nearest-color search.
        /// </summary>
        public static Dictionary<Color, byte> PaletteByColor = new Dictionary<Color, byte>();

        /// <summary>
        /// Keyed by the path string exactly as passed, so the same file reached through two
        /// different spellings is loaded twice.
        /// </summary>
        private static Dictionary<string, Assembly> _libraryAssemblies;

        /// <summary>
        /// Written by the "text" case of GetValueForCall with that text's position in
        /// Program._lLang (-1 when not found); read and set to -1 by the "font" case.
        /// </summary>
        private static int _altLangIndex = 0;

        // What frees the unmanaged copies made for the wrapper call on this thread.
        [ThreadStatic]
        private static List<Action> _release;

        /// <summary>
        /// The three loops step 0, 51, 102, 153, 204, 255 per channel, giving 6×6×6 = 216 colors
        /// with index = 36·r + 6·g + b steps. For example, index 1 is (0,0,51), index 6 is (0,51,0)
        /// and index 215 is (255,255,255).
        /// </summary>
        static ObjectsAPI()
        {
            byte colorIndex = 0;

            for (int i = 0; i < 256; i += 51)
            {
                for (int j = 0; j < 256; j += 51)
                {
                    for (int k = 0; k < 256; k += 51)
                    {
                        Color color = Color.FromArgb(i, j, k);

                        PaletteByIndex.Add(colorIndex, color);
                        PaletteByColor.Add(color, colorIndex);

                        // The byte never wraps, because the last value it reaches is 216.
                        colorIndex++;
                    }
                }
            }

            _libraryAssemblies = new Dictionary<string, Assembly>();

            // The base assembly is loaded eagerly; CreateBitmapInstance and CreateRangeInstance
            // always take their struct types from it, whatever library is being drawn.
            string libraryPath = @"PAL1131G.Objects.Managed.dll";

            _libraryAssemblies.Add(libraryPath, Assembly.LoadFrom(libraryPath));
        }

        /// <summary>
        /// Dodaje biblioteku
        /// </summary>
        /// <param name="libraryPath">Putanja biblioteke</param>
        public static void AddLibrary(string libraryPath)
        {
            // Adding a path that is already loaded does nothing.
            if (!_libraryAssemblies.ContainsKey(libraryPath))
            {
                _libraryAssemblies.Add(libraryPath, Assembly.LoadFrom(libraryPath));
            }
        }

        /// <summary>
        /// Loads the font assembly on first use and passes the file path to its Wrapper.ReadFonts.
        /// Success means that method returned exactly 1.
        /// </summary>
        public static bool ReadFonts(string fontFilePath)
        {
            string libraryPath = @"PAL1131G.Objects.Praxis.Managed.dll";

            if (!_libraryAssemblies.ContainsKey(libraryPath))
            {
                _libraryAssemblies.Add(libraryPath, Assembly.LoadFrom(libraryPath));
            }

            // The type name is the path minus ".dll" plus ".Wrapper":
            // "PAL1131G.Objects.Praxis.Managed.dll" becomes
            // "PAL1131G.Objects.Praxis.Managed.Wrapper". The path must therefore spell the
            // assembly's namespace.
            string wrapper = libraryPath.Remove(libraryPath.LastIndexOf(".dll")) + ".Wrapper";
            Type wrapperType = _libraryAssemblies[libraryPath].GetType(wrapper);
            var methInfo = wrapperType.GetMethod("ReadFonts");
            return (int)methInfo.Invoke(null, new object[] { fontFilePath }) == 1;
        }

        /// <summary>
        /// Crtanje elementa (putem interop-a)
        /// </summary>
        /// <param name="element">Element</param>
        /// <param name="libraryPath">Putanja biblioteke</param>
        /// <returns>Bitmapa</returns>
        public static Bitmap Draw(Element element, string libraryPath)
        {
            if (!_libraryAssemblies.ContainsKey(libraryPath))
            {
                _libraryAssemblies.Add(libraryPath, Assembly.LoadFrom(libraryPath));
            }

            string wrapper = libraryPath.Remove(libraryPath.LastIndexOf(".dll")) + ".Wrapper";
            // The static method to call is picked by element.FunctionName on the Wrapper type
            // derived from libraryPath as in ReadFonts.
            MethodInfo method = _libraryAssemblies[libraryPath].GetType(wrapper).GetMethod(element.FunctionName);

            IntPtr pPixels;
            // A fresh list per call; being ThreadStatic, draws on different threads keep separate
            // cleanup lists.
            _release = new List<Action>();
            // The argument order is the output bitmap pointer, width, height, then the remaining
            // parameters; pPixels receives that bitmap's pixel buffer.
            object[] parameters = CreateParameters(element, out pPixels, libraryPath);

            // Invoked with a null target because the wrapper method is static. Whatever the call
            // leaves in the pPixels buffer becomes the result.
            method.Invoke(null, parameters);

            Bitmap bmp = ConvertToManagedBitmap(pPixels, element.Size, libraryPath);
            // Cleanups run only after the conversion, since ConvertToManagedBitmap reads pPixels
            // and that buffer is freed here.
            _release.ForEach(release => release());

            return bmp;
        }

        private static Type GetRangeType(string libraryPath)
        {
            return GetClassType("PAL1131G.Objects.Managed.CPRange", libraryPath);
        }

        private static Type GetBitmapType(string libraryPath)
        {
            return GetClassType("PAL1131G.Objects.Managed.CPBitmap", libraryPath);
        }

        /// <summary>
        /// Resolves a type by its full name from the assembly loaded for libraryPath, which must
        /// already be in _libraryAssemblies.
        /// </summary>
        private static Type GetClassType(string name, string libraryPath)
        {
            return _libraryAssemblies[libraryPath].GetType(name);
        }

        /// <summary>
        /// A parameter whose Type converts yields one argument. Otherwise, a parameter with a
        /// ComplexType yields two arguments: a pointer to a packed struct array and its count. A
        /// parameter with neither is left out of the call.
        /// </summary>
        private static object[] CreateParameters(Element element, out IntPtr pPixels, string libraryPath)
        {
            var parameters = new List<object>();

            var pBitmap = CreateBitmapInstance(element.Size.Width, element.Size.Height, out pPixels, null, libraryPath);
            parameters.Add(pBitmap);

            parameters.Add(element.Size.Width);
            parameters.Add(element.Size.Height);

            // width and height are excluded because they were already passed as the second and
            // third arguments.
            var functionParameters = element.Parameters.FindAll(p => p.Variable != "width" && p.Variable != "height");

            foreach (ElementParameter parameter in functionParameters)
            {
                var value = GetValueForCall(parameter.Type, GetParameterValue(parameter), libraryPath);

                if (value != null)
                {
                    parameters.Add(value);
                }
                else if (parameter.ComplexType != null)
                {
                    Type type = GetClassType(parameter.ComplexType.Name, libraryPath);
                    // Array.CreateInstance fills the array with default struct values that serve
                    // as templates for each item.
                    Array arrayData = Array.CreateInstance(type, parameter.MappedComplexType.Count);

                    // One block holds all items back to back; for example, 3 structs of 12 bytes
                    // take 36 bytes, and item n starts at offset 12·n.
                    IntPtr pArray = Marshal.AllocHGlobal(Marshal.SizeOf(type) * arrayData.Length);
                    IntPtr structPointer = pArray;

                    int i = 0;

                    foreach (var structValue in parameter.MappedComplexType)
                    {
                        // For a struct array, GetValue returns a boxed copy, so the SetValue calls
                        // below change that copy; the copy is what gets marshalled.
                        var obj = arrayData.GetValue(i);

                        foreach (var field in structValue)
                        {
                            // Each key name in the mapped values must exist in ComplexType.Fields;
                            // structField.Field then names the CLR field to set.
                            ComplexTypeField structField = parameter.ComplexType.Fields.Find(f => f.Name == field.Key.Name);

                            var fieldValue = GetValueForCall(structField.Type, field.Value.Value, libraryPath);

                            type.GetField(structField.Field).SetValue(obj, fieldValue);
                        }

                        // fDeleteOld is false because the slot is fresh memory holding no earlier
                        // structure.
                        Marshal.StructureToPtr(obj, structPointer, false);
                        IntPtr item = structPointer;
                        // item is copied per iteration so each closure destroys its own slot;
                        // DestroyStructure frees memory owned by the marshalled fields.
                        _release.Add(() => Marshal.DestroyStructure(item, type));
                        structPointer = new IntPtr(structPointer.ToInt64() + Marshal.SizeOf(type));

                        i++;
                    }

                    // Registered after the per-item destroys, and the list runs in order, so every
                    // item is destroyed before the block is freed.
                    _release.Add(() => Marshal.FreeHGlobal(pArray));
                    parameters.Add(pArray);
                    parameters.Add(parameter.MappedComplexType.Count);
                }
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// Turns a parameter type name and its string value into the object passed to the wrapper.
        /// A null or unknown type returns null, which sends CreateParameters to the complex-type
        /// path.
        /// </summary>
        private static object GetValueForCall(string type, string value, string libraryPath)
	    {
            if (type != null)
		    {
                switch (type)
			    {
                    case "int":
                        return Convert.ToInt32(value);

                    case "float":
                        // A new NumberFormatInfo is culture-independent, so "1.5" always parses
                        // with '.' as the decimal separator, whatever the user's locale.
                        return (float)Convert.ToDouble(value, new System.Globalization.NumberFormatInfo());

                    case "lreal":
                        return Convert.ToDouble(value, new System.Globalization.NumberFormatInfo());

                    case "color":
                        // Color is a palette index; a value above 255 throws OverflowException.
                        return Convert.ToByte(value);

                    case "font":
                        // Relies on _altLangIndex having been set by the "text" parameter processed
                        // just before this one. It is reset to -1 afterwards, so a later font does
                        // not reuse that offset.
                        foreach (var font in FontsWrapper.Fonts)
                        {
                            // Fonts are matched by Name; the first match decides the result.
                            if(font.Value.Name == value)
                            {
                                if (FormMain.Instance.mnuViewAltLanguage.Checked && _altLangIndex >= 0)
                                {
                                    // With the alternate language on, the byte is Program._lFont
                                    // at the font's index plus the text's offset; for example 5 +
                                    // 3 gives 8. A sum above 255 wraps in the byte cast.
                                    int index = Program._lFont[font.Value.Index] + Program._lFontOffset[_altLangIndex];
                                    _altLangIndex = -1;
                                    return (byte)index;
                                }
                                else
                                {
                                    _altLangIndex = -1;
                                    return font.Value.Index;
                                }
                            }
                        }
                        // With no font of that name, index 0 is used.
                        return (byte)0;

                    case "text":
                        _altLangIndex = Program._lLang.IndexOf(value);

                        // The alternate text replaces the original only when the menu option is
                        // checked, the text is already registered and its alternate is non-empty.
                        if (FormMain.Instance.mnuViewAltLanguage.Checked && _altLangIndex >= 0 && !string.IsNullOrEmpty(Program._lAltLang[_altLangIndex]))
                            return Program._lAltLang[_altLangIndex];
                        if (_altLangIndex < 0)
                        {
                            // A new text is registered with an empty alternate text and a zero
                            // font offset. _altLangIndex stays -1, so a following font uses its plain
                            // index.
                            Program._lLang.Add(value);
                            Program._lAltLang.Add("");
                            Program._lFontOffset.Add(0);
                        }
                        return value;

                    case "image":

                        // Image values are resolved as URIs relative to the project path, so
                        // relative image names are taken from the project's folder.
                        var projectUri = new Uri(FormMain.Instance.Project.Path);
                        int imageIndex = Program._lBmp.IndexOf(value);
                        Uri uri;
                        // The alternate image is used only when the menu option is checked and a
                        // non-empty alternate is registered for this image.
                        if (FormMain.Instance.mnuViewAltLanguage.Checked)
                        {
                            if (imageIndex >= 0 && !string.IsNullOrEmpty(Program._lAltBmp[imageIndex]))
                                uri = new Uri(projectUri, Program._lAltBmp[imageIndex]);
                            else
                                uri = new Uri(projectUri, value);
                        }
                        else
                            uri = new Uri(projectUri, value);

                        // Unknown image names are registered with an empty alternate, keeping
                        // _lBmp and _lAltBmp the same length.
                        if (imageIndex < 0)
                        {
                            Program._lBmp.Add(value);
                            Program._lAltBmp.Add("");
                        }

                        string imageFile = uri.LocalPath.Replace("%20", " ");
                        IntPtr ptr;
                        // An empty value or a missing file gives a 1×1 all-zero bitmap; the pixel
                        // pointer from out is not needed here because _release frees it.
                        if (!string.IsNullOrEmpty(value) && System.IO.File.Exists(imageFile))
                        {
                            using (var bitmap = new Bitmap(imageFile))
                                return CreateBitmapInstance(bitmap.Width, bitmap.Height, out ptr, bitmap, libraryPath);
                        }
                        else
                        {
                            return CreateBitmapInstance(1, 1, out ptr, null, libraryPath);
                        }

                    case "range":

                        // The expected form is "min;max"; for example "0;100" gives Min 0f and Max
                        // 100f, and a value without ';' throws IndexOutOfRangeException.
                        var values = value.Split(';');

                        var min = (float)Convert.ToDouble(values[0], new System.Globalization.NumberFormatInfo());
                        var max = (float)Convert.ToDouble(values[1], new System.Globalization.NumberFormatInfo());

                        return CreateRangeInstance(min, max, libraryPath);

                        case "bool":
                        return Convert.ToBoolean(value);

                    case "pointer":
                        // A "pointer" parameter is always passed as a null pointer.
                        return IntPtr.Zero;

                    case "var":
                        return value;
                   }
			    }

            return null;
        }

        private static string GetParameterValue(ElementParameter parameter)
		{
            // A non-empty MappedValue overrides Default, which may itself be null.
            if (!string.IsNullOrEmpty(parameter.MappedValue))
            {
                return parameter.MappedValue;
            }
            else
            {
                return parameter.Default;
            }
        }

        private static IntPtr CreateRangeInstance(float min, float max, string libraryPath)
	    {
            // CPRange always comes from the base assembly; the filled struct is copied to
            // unmanaged memory that Draw frees through _release.
            Type type = GetRangeType(@"PAL1131G.Objects.Managed.dll");
            object rangeInstance = Activator.CreateInstance(type);
            type.GetField("Min").SetValue(rangeInstance, min);
            type.GetField("Max").SetValue(rangeInstance, max);

            IntPtr pRange = Marshal.AllocHGlobal(Marshal.SizeOf(rangeInstance));
            Marshal.StructureToPtr(rangeInstance, pRange, true);
            _release.Add(() => Marshal.FreeHGlobal(pRange));

            return pRange;
        }
        
        /// <summary>
        /// Kreiranje bitmapa (putem interop-a)
        /// </summary>
        /// <param name="width">Širina</param>
        /// <param name="height">Visina</param>
        /// <param name="pPixels">Pointer na piksele</param>
        /// <param name="image">Slika</param>
        /// <param name="libraryPath">Putanja biblioteke</param>
        /// <returns>Pointer</returns>
        private static IntPtr CreateBitmapInstance(int width, int height, out IntPtr pPixels, Bitmap image, string libraryPath)
        {
            // Width and Height are stored as ushort, and the pixel buffer holds one palette-index
            // byte per pixel, row by row.
            Type type = GetBitmapType(@"PAL1131G.Objects.Managed.dll");
            object bitmapInstance = Activator.CreateInstance(type);

            type.GetField("Width").SetValue(bitmapInstance, (ushort)width);
            type.GetField("Height").SetValue(bitmapInstance, (ushort)height);

            var pixels = new List<byte>();
            // isFirstColor stops the first pixel from reusing prevIndexColor merely because it
            // equals the initial black.
            bool isFirstColor = true;
            Color prevColor = Color.FromName("Black");
            byte prevIndexColor = 0;

            if (image != null)
            {
                var unsafeImage = new UnsafeBitmap(image);
                // The bitmap is locked before the pixel reads and unlocked after the last row.
                unsafeImage.LockBitmap();

                // Rows come outer and columns inner, giving the row-major order that
                // ConvertToManagedBitmap reads back.
                for (int i = 0; i < (ushort)height; i++)
                {
                    for (int j = 0; j < (ushort)width; j++)
                    {
                        var color = unsafeImage.GetPixel(j, i);

                        byte colorIndex=0;
                        // A run of identical pixels reuses the previous index instead of searching
                        // again.
                        if (prevColor == color && !isFirstColor)
                        {
                            colorIndex = prevIndexColor;
                        }
                        else if (PaletteByColor.ContainsKey(color))
                        {
                            colorIndex = PaletteByColor[color];
                        }
                        else
                        {
                            // With no exact match, the nearest palette color by summed channel
                            // distance wins. For example, (10,60,250) maps to (0,51,255), loss
                            // 10+9+5 = 24, index 11. Alpha is ignored here, while a non-opaque
                            // pixel never matches exactly.
                            int leastLoss = int.MaxValue;
                            foreach (KeyValuePair<Color, byte> cpColor in PaletteByColor)
                            {
                                int loss = Math.Abs(color.R - cpColor.Key.R)
                                                             + Math.Abs(color.G - cpColor.Key.G)
                                                             + Math.Abs(color.B - cpColor.Key.B);
                                if (loss < leastLoss)
                                {
                                    leastLoss = loss;
                                    colorIndex = cpColor.Value;
                                }
                            }
                        }

                        prevIndexColor = colorIndex;
                        prevColor = color;
                        isFirstColor = false;
                        pixels.Add(colorIndex);
                    }
                }
            unsafeImage.UnlockBitmap();
            }
            else
            {
                for (int i = 0; i < (ushort)height; i++)
                {
                    for (int j = 0; j < (ushort)width; j++)
                    {
                        // Without an image every pixel is index 0, which is (0,0,0).
                        pixels.Add(0);
                    }
                }
            }

            int pixelsCount = width * height;
            int dataLength = Marshal.SizeOf(typeof(byte)) * pixelsCount;
            // The buffer is returned through pPixels as well as stored in the struct, so Draw can
            // read it back after the call.
            pPixels = Marshal.AllocHGlobal(dataLength);

            IntPtr pixelsPointer = pPixels;
            
            for (int i = 0; i < pixelsCount; i++)
			{
                Marshal.WriteByte(pixelsPointer, pixels[i]);

                pixelsPointer = new IntPtr(pixelsPointer.ToInt64() + Marshal.SizeOf(typeof(byte)));
			}

            type.GetField("Pixels").SetValue(bitmapInstance, pPixels);
            
            IntPtr pBitmap = Marshal.AllocHGlobal(Marshal.SizeOf(bitmapInstance));
            // The struct gets its own block; a single cleanup frees both it and the pixel buffer.
            Marshal.StructureToPtr(bitmapInstance, pBitmap, true);
            IntPtr pixelsBlock = pPixels;
            _release.Add(() => { Marshal.FreeHGlobal(pixelsBlock); Marshal.FreeHGlobal(pBitmap); });

            return pBitmap;
        }

        /// <summary>
        /// Konvertuje bajtove u bitmap
        /// </summary>
        /// <param name="pPixels">Bajtovi</param>
        /// <param name="size">Veličina</param>
        /// <returns>Bitmapa</returns>
        private static Bitmap ConvertToManagedBitmap(IntPtr pPixels, Size size, string libraryPath)
        {
            // The bitmap is one pixel wider and taller than Size; the extra column and row keep
            // their initial value.
            var bitmap = new Bitmap(size.Width + 1, size.Height + 1);
            // x starts at -1 so the first increment gives 0. With width 4, i = 0..3 fills row 0;
            // at i = 4, x reaches 4, wraps to 0 and y becomes 1.
            int x = -1;
            int y = 0;
            int numberOfPixels = size.Width * size.Height;

            for (int i = 0; i < numberOfPixels; i++)
            {
                byte colorIndex = (byte)Marshal.PtrToStructure(new IntPtr(pPixels.ToInt64() + i * Marshal.SizeOf(typeof(byte))), typeof(byte));
                // 216 is one past the last palette index (215) and is drawn as index 0.
                if (colorIndex == 216)
                    colorIndex = 0;
                var color = PaletteByIndex[colorIndex];

                x++;
                if (i > 0 && x % size.Width == 0)
                {
                    x = 0;
                    y += 1;
                }

                bitmap.SetPixel(x, y, color);
            }

            return bitmap;
        }
    }
}
