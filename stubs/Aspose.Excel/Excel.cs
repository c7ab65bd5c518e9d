// Stand-in for Aspose.Excel (not served): the workbook members Galbenia.Web's export calls,
// written over NPOI's HSSF (xls). Reached only after License.SetLicense, which refuses here.
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Aspose.Excel
{
    public enum FileFormatType
    {
        Excel2003
    }

    public enum TextAlignmentType
    {
        General,
        Center
    }

    public class Excel
    {
        private readonly WorksheetCollection worksheets = new WorksheetCollection();

        public WorksheetCollection Worksheets
        {
            get { return worksheets; }
        }

        /// <summary>
        /// The format argument is ignored: the workbook is always written as .xls through NPOI's
        /// HSSF, whereas Aspose writes the format it is given.
        /// </summary>
        public void Save(Stream stream, FileFormatType format)
        {
            var workbook = new HSSFWorkbook();
            var styles = new Dictionary<string, ICellStyle>();
            foreach (Worksheet sheet in worksheets.Sheets)
            {
                sheet.Cells.WriteTo(workbook, workbook.CreateSheet(sheet.Name ?? "Sheet1"), styles);
            }
            workbook.Write(stream, true);
        }
    }

    public class WorksheetCollection
    {
        /// <summary>
        /// The collection only ever holds this one sheet, since the stub has no way to add another.
        /// </summary>
        internal readonly List<Worksheet> Sheets = new List<Worksheet> { new Worksheet() };

        public Worksheet this[int index]
        {
            get { return Sheets[index]; }
        }
    }

    public class Worksheet
    {
        private readonly Cells cells = new Cells();

        /// <summary>
        /// Null until set in this stub, unlike Aspose, whose first sheet is named Sheet1; Save
        /// writes a null name as Sheet1.
        /// </summary>
        public string Name { get; set; }

        public Cells Cells
        {
            get { return cells; }
        }
    }

    public class Cells
    {
        private readonly SortedDictionary<long, Cell> cells = new SortedDictionary<long, Cell>();
        private readonly Dictionary<int, double> rowHeights = new Dictionary<int, double>();
        private readonly List<CellRangeAddress> merged = new List<CellRangeAddress>();

        /// <summary>Column width in characters.</summary>
        public double StandardWidth { get; set; }

        public void SetRowHeight(int row, double height)
        {
            rowHeights[row] = height;
        }

        public Range CreateRange(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            return new Range(this, firstRow, firstColumn, totalRows, totalColumns);
        }

        internal Cell GetCell(int row, int column)
        {
            long key = ((long)row << 16) | (uint)column;
            Cell cell;
            if (!cells.TryGetValue(key, out cell))
            {
                cell = new Cell(row, column);
                cells.Add(key, cell);
            }
            return cell;
        }

        internal void Merge(int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            merged.Add(new CellRangeAddress(firstRow, firstRow + totalRows - 1, firstColumn, firstColumn + totalColumns - 1));
        }

        internal void WriteTo(IWorkbook workbook, ISheet sheet, Dictionary<string, ICellStyle> styles)
        {
            if (StandardWidth > 0)
            {
                sheet.DefaultColumnWidth = (int)StandardWidth;
            }
            foreach (Cell cell in cells.Values)
            {
                IRow row = sheet.GetRow(cell.Row) ?? sheet.CreateRow(cell.Row);
                cell.WriteTo(row.CreateCell(cell.Column), workbook, styles);
            }
            foreach (var pair in rowHeights)
            {
                IRow row = sheet.GetRow(pair.Key) ?? sheet.CreateRow(pair.Key);
                row.HeightInPoints = (float)pair.Value;
            }
            foreach (CellRangeAddress range in merged)
            {
                if (range.LastColumn > range.FirstColumn || range.LastRow > range.FirstRow)
                {
                    sheet.AddMergedRegion(range);
                }
            }
        }
    }

    public class Range
    {
        private readonly Cells cells;
        private readonly int firstRow, firstColumn, totalRows, totalColumns;

        internal Range(Cells cells, int firstRow, int firstColumn, int totalRows, int totalColumns)
        {
            this.cells = cells;
            this.firstRow = firstRow;
            this.firstColumn = firstColumn;
            this.totalRows = totalRows;
            this.totalColumns = totalColumns;
        }

        /// <summary>Offsets within the range.</summary>
        public Cell this[int rowOffset, int columnOffset]
        {
            get { return cells.GetCell(firstRow + rowOffset, firstColumn + columnOffset); }
        }

        public void Merge()
        {
            cells.Merge(firstRow, firstColumn, totalRows, totalColumns);
        }
    }

    public class Cell
    {
        private object value;
        private readonly Style style = new Style();

        internal Cell(int row, int column)
        {
            Row = row;
            Column = column;
        }

        internal int Row { get; private set; }

        internal int Column { get; private set; }

        public Style Style
        {
            get { return style; }
        }

        public void PutValue(string value) { this.value = value; }

        public void PutValue(int value) { this.value = value; }

        public void PutValue(double value) { this.value = value; }

        public void PutValue(System.DateTime value) { this.value = value; }

        internal void WriteTo(ICell cell, IWorkbook workbook, Dictionary<string, ICellStyle> styles)
        {
            if (value is string)
            {
                cell.SetCellValue((string)value);
            }
            else if (value is int)
            {
                cell.SetCellValue((int)value);
            }
            else if (value is double)
            {
                cell.SetCellValue((double)value);
            }
            else if (value is System.DateTime)
            {
                cell.SetCellValue((System.DateTime)value);
            }
            string format = style.Custom ?? (value is System.DateTime ? "yyyy-mm-dd hh:mm:ss" : null);
            string key = string.Join("|", style.Font.Name, style.Font.Size, style.Font.IsBold, style.HorizontalAlignment, style.VerticalAlignment, format);
            ICellStyle cellStyle;
            if (!styles.TryGetValue(key, out cellStyle))
            {
                cellStyle = workbook.CreateCellStyle();
                IFont font = workbook.CreateFont();
                if (style.Font.Name != null)
                {
                    font.FontName = style.Font.Name;
                }
                if (style.Font.Size > 0)
                {
                    font.FontHeightInPoints = style.Font.Size;
                }
                font.IsBold = style.Font.IsBold;
                cellStyle.SetFont(font);
                cellStyle.Alignment = style.HorizontalAlignment == TextAlignmentType.Center ? HorizontalAlignment.Center : HorizontalAlignment.General;
                cellStyle.VerticalAlignment = style.VerticalAlignment == TextAlignmentType.Center ? VerticalAlignment.Center : VerticalAlignment.Bottom;
                if (format != null)
                {
                    cellStyle.DataFormat = workbook.CreateDataFormat().GetFormat(format);
                }
                styles.Add(key, cellStyle);
            }
            cell.CellStyle = cellStyle;
        }
    }

    public class Style
    {
        private readonly Font font = new Font();

        public TextAlignmentType HorizontalAlignment { get; set; }

        public TextAlignmentType VerticalAlignment { get; set; }

        /// <summary>Custom number format.</summary>
        public string Custom { get; set; }

        public Font Font
        {
            get { return font; }
        }
    }

    public class Font
    {
        public string Name { get; set; }

        public short Size { get; set; }

        public bool IsBold { get; set; }
    }
}
