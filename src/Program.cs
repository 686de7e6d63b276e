using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using ObleDex.Forms;

namespace ObleDex
{
    public static class Program
    {
        /// <summary>
        /// Full path of the PLC project file the program was started with; images are resolved
        /// against it.
        /// </summary>
        public static string __projectFilePath;

        /// <summary>
        /// Texts and their alternate-language texts and font offsets; the three lists share indices.
        /// </summary>
        public static List<string> _lLang = new List<string>();
        public static List<string> _lAltLang = new List<string>();
        public static List<int> _lFontOffset = new List<int>();

        /// <summary>
        /// Images and their alternate-language images; the two lists share indices.
        /// </summary>
        public static List<string> _lBmp = new List<string>();
        public static List<string> _lAltBmp = new List<string>();

        /// <summary>
        /// For each font index, the font index used by the alternate language.
        /// </summary>
        public static List<byte> _lFont = new List<byte>();

        /// <summary>
        /// Set when an alternate text or image was edited and not yet written to the language file.
        /// </summary>
        public static bool bAltLangUpdate;

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Without an argument FormMain asks for the project file itself.
            __projectFilePath = args.Length > 0 ? Path.GetFullPath(args[0]) : null;

            Application.Run(new FormMain(__projectFilePath));
        }
    }
}
