/*
 * Builds the Fonts table of display fonts, keyed by font name, either from a binary font file or
 * from a Fonts.txt text table. The binary loader skips fixed leading blocks, then reads blocks
 * each opened by a header and holding fixed-size font entries, filling the shared fontHeader and
 * fontDetails arrays. It finally asks ObjectsAPI to read the same file, and returns 1 on failure
 * or 0 on success, reporting errors through the main form when one exists.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using ObleDex.Forms;
using System;

namespace ObleDex.Classes
{
    /// <summary>
    /// Loads the fonts used to display texts on WES.
    /// </summary>
    public static class FontsWrapper
    {
        public static Dictionary<string, DisplayFont> Fonts { get; private set; }

        #region Public methods

        public static int LoadFonts(string fontFilePath)
        {
            // On a missing file Fonts is left as it was, since it is replaced only after this
            // check.
            if (!File.Exists(fontFilePath))
            {
                if (FormMain.Instance != null)
                {
                    FormMain.Instance.AddNotification(NotificationTypeEnum.Error, "Font file: {0}, not found. Please configure correct font file in project settings.", fontFilePath);
                }
                return 1;
            }

            Fonts = new Dictionary<string, DisplayFont>();
            int nCount = 0;
            using (BinaryReader br = new BinaryReader(File.Open(fontFilePath, FileMode.Open, FileAccess.Read)))
            {
                if (br != null)
                {
                    br.ReadBytes(68);
                    br.ReadBytes(138);
                    br.ReadBytes(50);

                    int nFont;
                    int nPos = 0;

                    bool bReading = true;
                    while (bReading)
                    {
                        // A struct of two uints marshals to 8 bytes, so each header carries its
                        // block size and an ID.
                        byte[] bArray = br.ReadBytes(Marshal.SizeOf(typeof(FONT_HEADER)));

                        fontHeader[nPos].dwSize = BitConverter.ToUInt32(bArray, 0);
                        fontHeader[nPos].dwID = BitConverter.ToUInt32(bArray, 4);

                        // A zero size ends the block list.
                        if (fontHeader[nPos].dwSize == 0) { nPos--; bReading = false; break; }

                        // The entry count is the block size minus the header, divided by the entry
                        // size, minus one; e.g. a block of 8 plus four entry sizes yields three
                        // entries read here, and the fourth is skipped after the loop.
                        for (nFont = 0; nFont < ((fontHeader[nPos].dwSize - 8) / Marshal.SizeOf(typeof(FONT_DETAIL)) - 1); nFont++)
                        {
                            bArray = br.ReadBytes(Marshal.SizeOf(typeof(FONT_DETAIL)));

                            fontDetails[nCount].ID = BitConverter.ToUInt32(bArray, 0);
                            // The name is read as UTF-16 from the 40 bytes after the ID, and
                            // padding nulls are trimmed.
                            fontDetails[nCount].FontName = Encoding.Unicode.GetString(bArray, 4, 40);
                            fontDetails[nCount].FontName = fontDetails[nCount].FontName.Trim('\0');
                            // Font takes the text before the first '-', Size takes the entry ID,
                            // and Bold is set for every font from the binary file.
                            int symbolsPos = fontDetails[nCount].FontName.IndexOf('-');

                            DisplayFont font = new DisplayFont
                            {
                                Index = (byte)nCount,
                                Name = fontDetails[nCount].FontName,
                                Font = fontDetails[nCount].FontName.Substring(0, symbolsPos),
                                Size = (int)fontDetails[nCount].ID,
                                Bold = true
                            };

                            Fonts.Add(fontDetails[nCount].FontName, font);

                            nCount++;
                        }

                        br.ReadBytes(Marshal.SizeOf(typeof(FONT_DETAIL)));

                        nPos++;
                    }

                    br.Close();
                }
            }

            // The table is filled before this call, so on failure Fonts stays filled but 1 is
            // returned.
            if (!ObjectsAPI.ReadFonts(fontFilePath))
            {
                if (FormMain.Instance != null)
                {
                    FormMain.Instance.AddNotification(NotificationTypeEnum.Error, "Parsing {0} failed, please try configuring another font file.", fontFilePath);
                }
                return 1;
            }

            return 0;
        }

        public static void LoadFonts()
        {
            Fonts = new Dictionary<string, DisplayFont>();

            // Read relative to the current directory; the first line is skipped as a header, and
            // each other line holds Name;Font;Size;Bold, so a size field of 12 and a bold field of
            // 1 give Size 12 and Bold true, with Index counting from 0 in file order.
            string[] fontTable = File.ReadAllLines("Fonts.txt");
            byte index = 0;
            for (int i = 1; i < fontTable.Length; i++)
            {
                string[] fontParams = fontTable[i].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                DisplayFont font = new DisplayFont()
                {
                    Index = index,
                    Name = fontParams[0],
                    Font = fontParams[1],
                    Size = Convert.ToInt32(fontParams[2]),
                    Bold = fontParams[3] == "1"
                };
                Fonts.Add(fontParams[0], font);
                index++;
            }
        }

        public struct FONT_HEADER
        {
            public uint dwSize;
            public uint dwID;
        }

        public struct FONT_DETAIL
        {
            public uint ID;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 40)]
            public string FontName;
            public uint FilePointer;
        }

        public static FONT_HEADER[] fontHeader = new FONT_HEADER[4];
        public static FONT_DETAIL[] fontDetails = new FONT_DETAIL[36];
        #endregion
    }
}
