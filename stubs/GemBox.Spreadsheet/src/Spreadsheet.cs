// Stand-in for GemBox.Spreadsheet (not served). It has only the members that
// Zenvator.BalloonLogger.LoggerFileLib's ExcelListFile calls, and hands the work on to NPOI,
// which writes a real .xlsx file. Cells keep their value and style until SaveXlsx writes them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace GemBox.Spreadsheet
{
    /// <summary>
    /// GemBox.Spreadsheet itself needs SetLicense to be called before its other classes are used;
    /// this stub works whether or not it is called.
    /// </summary>
    public static class SpreadsheetInfo
    {
        /// <summary>
        /// The stand-in neither checks nor uses the key.
        /// </summary>
        public static void SetLicense(string key)
        {
        }
    }

    public class ExcelFile
    {
        public ExcelFile()
        {
            Worksheets = new ExcelWorksheetCollection();
        }

        public ExcelWorksheetCollection Worksheets { get; private set; }

        public void SaveXlsx(string fileName)
        {
            using (XSSFWorkbook workbook = new XSSFWorkbook())
            {
                Dictionary<string, ICellStyle> styles = new Dictionary<string, ICellStyle>();
                foreach (ExcelWorksheet ws in Worksheets.Items)
                {
                    ws.WriteTo(workbook, styles);
                }
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    workbook.Write(fs);
                }
            }
        }
    }

    public class ExcelWorksheetCollection
    {
        internal readonly List<ExcelWorksheet> Items = new List<ExcelWorksheet>();

        public ExcelWorksheet Add(string name)
        {
            ExcelWorksheet ws = new ExcelWorksheet(name);
            Items.Add(ws);
            return ws;
        }
    }

    public class ExcelWorksheet
    {
        private readonly SortedDictionary<long, ExcelCell> cells = new SortedDictionary<long, ExcelCell>();
        private readonly Dictionary<int, ExcelColumn> columns = new Dictionary<int, ExcelColumn>();

        internal ExcelWorksheet(string name)
        {
            Name = name;
            Cells = new CellRange(this);
            Columns = new ColumnCollection(this);
        }

        internal string Name { get; private set; }
        public CellRange Cells { get; private set; }
        public ColumnCollection Columns { get; private set; }

        internal ExcelCell GetCell(int row, int column)
        {
            long key = ((long)row << 16) | (uint)column;
            ExcelCell cell;
            if (!cells.TryGetValue(key, out cell))
            {
                cell = new ExcelCell(row, column);
                cells.Add(key, cell);
            }
            return cell;
        }

        internal ExcelColumn GetColumn(int index)
        {
            ExcelColumn col;
            if (!columns.TryGetValue(index, out col))
            {
                col = new ExcelColumn(this, index);
                columns.Add(index, col);
            }
            return col;
        }

        /// <summary>
        /// Widest text of a column in characters, the basis of AutoFit.
        /// </summary>
        internal int GetWidestText(int column)
        {
            int width = 0;
            foreach (ExcelCell c in cells.Values)
            {
                if (c.Column == column) width = Math.Max(width, c.DisplayText.Length);
            }
            return width;
        }

        internal void WriteTo(XSSFWorkbook workbook, Dictionary<string, ICellStyle> styles)
        {
            ISheet sheet = workbook.CreateSheet(Name);
            foreach (ExcelCell c in cells.Values)
            {
                IRow row = sheet.GetRow(c.Row) ?? sheet.CreateRow(c.Row);
                c.WriteTo(row.CreateCell(c.Column), workbook, styles);
            }
            foreach (ExcelColumn col in columns.Values)
            {
                if (col.Width > 0) sheet.SetColumnWidth(col.Index, col.Width);
            }
        }
    }

    public class CellRange
    {
        private readonly ExcelWorksheet sheet;

        internal CellRange(ExcelWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public ExcelCell this[int row, int column]
        {
            get { return sheet.GetCell(row, column); }
        }
    }

    public class ColumnCollection
    {
        private readonly ExcelWorksheet sheet;

        internal ColumnCollection(ExcelWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public ExcelColumn this[int index]
        {
            get { return sheet.GetColumn(index); }
        }
    }

    public class ExcelColumn
    {
        private readonly ExcelWorksheet sheet;

        internal ExcelColumn(ExcelWorksheet sheet, int index)
        {
            this.sheet = sheet;
            Index = index;
        }

        internal int Index { get; private set; }

        /// <summary>
        /// Width in 1/256 of a character, 0 for the default.
        /// </summary>
        internal int Width { get; private set; }

        /// <summary>
        /// Fits the width to the longest text now in the column (the limit is Excel's 255
        /// characters).
        /// </summary>
        public void AutoFit()
        {
            int chars = sheet.GetWidestText(Index);
            Width = chars == 0 ? 0 : Math.Min(chars + 2, 255) * 256;
        }
    }

    public class ExcelCell
    {
        internal ExcelCell(int row, int column)
        {
            Row = row;
            Column = column;
            Style = new CellStyle();
        }

        internal int Row { get; private set; }
        internal int Column { get; private set; }

        /// <summary>
        /// A string, number, DateTime or bool; null leaves the cell blank.
        /// </summary>
        public object Value { get; set; }

        public CellStyle Style { get; private set; }

        internal string DisplayText
        {
            get
            {
                if (Value == null) return "";
                if (Value is DateTime) return ((DateTime)Value).ToString("yyyy-MM-dd HH:mm:ss");
                if (Value is double && !string.IsNullOrEmpty(Style.NumberFormat)) return ((double)Value).ToString(Style.NumberFormat);
                return Convert.ToString(Value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        internal void WriteTo(ICell cell, XSSFWorkbook workbook, Dictionary<string, ICellStyle> styles)
        {
            object v = Value;
            if (v == null) cell.SetBlank();
            else if (v is string) cell.SetCellValue((string)v);
            else if (v is bool) cell.SetCellValue((bool)v);
            else if (v is DateTime) cell.SetCellValue((DateTime)v);
            else if (v is IConvertible) cell.SetCellValue(Convert.ToDouble(v, System.Globalization.CultureInfo.InvariantCulture));
            else cell.SetCellValue(v.ToString());

            if (Style.IsDefault) return;
            string key = Style.Font.Weight + "|" + Style.Font.Color.ToArgb() + "|" + Style.NumberFormat;
            ICellStyle style;
            if (!styles.TryGetValue(key, out style))
            {
                style = workbook.CreateCellStyle();
                XSSFFont font = (XSSFFont)workbook.CreateFont();
                font.IsBold = Style.Font.Weight >= ExcelFont.BoldWeight;
                if (!Style.Font.Color.IsEmpty)
                {
                    font.SetColor(new XSSFColor(new byte[] { Style.Font.Color.R, Style.Font.Color.G, Style.Font.Color.B }));
                }
                style.SetFont(font);
                if (!string.IsNullOrEmpty(Style.NumberFormat))
                {
                    style.DataFormat = workbook.CreateDataFormat().GetFormat(Style.NumberFormat);
                }
                styles.Add(key, style);
            }
            cell.CellStyle = style;
        }
    }

    public class CellStyle
    {
        internal CellStyle()
        {
            Font = new ExcelFont();
        }

        public ExcelFont Font { get; private set; }

        public string NumberFormat { get; set; }

        internal bool IsDefault
        {
            get { return Font.Weight == ExcelFont.NormalWeight && Font.Color.IsEmpty && string.IsNullOrEmpty(NumberFormat); }
        }
    }

    public class ExcelFont
    {
        internal const int NormalWeight = 400;
        public const int BoldWeight = 700;

        internal ExcelFont()
        {
            Weight = NormalWeight;
        }

        public int Weight { get; set; }

        public Color Color { get; set; }
    }
}
