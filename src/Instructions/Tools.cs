using System.Collections.Generic;
using System.Globalization;
using System.IO;

using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

using ObleDex.Classes;
using ObleDex.Forms;

namespace ObleDex.Instructions
{
    /// <summary>
    /// Reads and writes the alternative-language workbook (.xls). Sheet "Texts" holds a text, its
    /// translation and its font offset per row, sheet "Images" an image and its alternate image,
    /// sheet "Fonts" a font index and the font index of the alternative language. The first row of
    /// each sheet is a header.
    /// </summary>
    public static class Tools
    {
        private const string TextsSheet = "Texts";
        private const string ImagesSheet = "Images";
        private const string FontsSheet = "Fonts";

        /// <summary>
        /// Replaces the language lists of Program with the workbook's content. A missing workbook
        /// leaves them without texts and images. Every font the workbook does not map maps to
        /// itself.
        /// </summary>
        public static void ImportLanguageFile(string path, FormMain form)
        {
            Program._lLang.Clear();
            Program._lAltLang.Clear();
            Program._lFontOffset.Clear();
            Program._lBmp.Clear();
            Program._lAltBmp.Clear();
            Program._lFont.Clear();

            if (File.Exists(path))
            {
                IWorkbook workbook;
                using (FileStream stream = File.OpenRead(path))
                {
                    workbook = new HSSFWorkbook(stream);
                }

                foreach (IRow row in DataRows(workbook, TextsSheet))
                {
                    Program._lLang.Add(CellText(row, 0));
                    Program._lAltLang.Add(CellText(row, 1));
                    int offset;
                    Program._lFontOffset.Add(int.TryParse(CellText(row, 2), out offset) ? offset : 0);
                }

                foreach (IRow row in DataRows(workbook, ImagesSheet))
                {
                    Program._lBmp.Add(CellText(row, 0));
                    Program._lAltBmp.Add(CellText(row, 1));
                }

                foreach (IRow row in DataRows(workbook, FontsSheet))
                {
                    Program._lFont.Add(byte.Parse(CellText(row, 1)));
                }
            }
            else if (form != null)
            {
                form.AddNotification(NotificationTypeEnum.Warning, "Language file {0} not found, it is created on save.", path);
            }

            int fontCount = FontsWrapper.Fonts != null ? FontsWrapper.Fonts.Count : 0;
            for (int i = Program._lFont.Count; i < fontCount; i++)
            {
                Program._lFont.Add((byte)i);
            }
        }

        /// <summary>
        /// Writes the language lists of Program into the workbook, replacing it.
        /// </summary>
        public static void ExportLanguageFile(string path, FormMain form)
        {
            HSSFWorkbook workbook = new HSSFWorkbook();

            ISheet texts = CreateSheet(workbook, TextsSheet, "Text", "Alternative text", "Font offset");
            for (int i = 0; i < Program._lLang.Count; i++)
            {
                IRow row = texts.CreateRow(i + 1);
                row.CreateCell(0).SetCellValue(Program._lLang[i]);
                row.CreateCell(1).SetCellValue(Program._lAltLang[i]);
                row.CreateCell(2).SetCellValue(Program._lFontOffset[i]);
            }

            ISheet images = CreateSheet(workbook, ImagesSheet, "Image", "Alternative image");
            for (int i = 0; i < Program._lBmp.Count; i++)
            {
                IRow row = images.CreateRow(i + 1);
                row.CreateCell(0).SetCellValue(Program._lBmp[i]);
                row.CreateCell(1).SetCellValue(Program._lAltBmp[i]);
            }

            ISheet fonts = CreateSheet(workbook, FontsSheet, "Font", "Alternative font");
            for (int i = 0; i < Program._lFont.Count; i++)
            {
                IRow row = fonts.CreateRow(i + 1);
                row.CreateCell(0).SetCellValue(i);
                row.CreateCell(1).SetCellValue(Program._lFont[i]);
            }

            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (FileStream stream = File.Create(path))
            {
                workbook.Write(stream);
            }

            Program.bAltLangUpdate = false;
        }

        private static ISheet CreateSheet(IWorkbook workbook, string name, params string[] headers)
        {
            ISheet sheet = workbook.CreateSheet(name);
            IRow header = sheet.CreateRow(0);
            for (int i = 0; i < headers.Length; i++)
            {
                header.CreateCell(i).SetCellValue(headers[i]);
            }
            return sheet;
        }

        /// <summary>
        /// The rows after the header of the named sheet; none when the sheet is missing.
        /// </summary>
        private static IEnumerable<IRow> DataRows(IWorkbook workbook, string sheetName)
        {
            ISheet sheet = workbook.GetSheet(sheetName);
            if (sheet == null)
            {
                yield break;
            }

            for (int i = 1; i <= sheet.LastRowNum; i++)
            {
                IRow row = sheet.GetRow(i);
                if (row != null)
                {
                    yield return row;
                }
            }
        }

        /// <summary>
        /// A cell's content as text, numbers in invariant form; an empty or missing cell gives "".
        /// </summary>
        private static string CellText(IRow row, int column)
        {
            ICell cell = row.GetCell(column);
            if (cell == null)
            {
                return string.Empty;
            }

            return cell.CellType == CellType.Numeric
                ? cell.NumericCellValue.ToString(CultureInfo.InvariantCulture)
                : cell.StringCellValue;
        }
    }
}
