// Stands in for TMS FlexCel's FlexCel.XlsAdapter.XlsFile; reading and writing .xls/.xlsx is handed on to NPOI.
using System;
using System.IO;
using FlexCel.Core;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace FlexCel.XlsAdapter
{
    public class XlsFile : ExcelFile
    {
        private readonly bool allowOverwritingFiles;
        private IWorkbook wb;
        private int activeSheet = 1;

        public XlsFile() : this(false) { }
        public XlsFile(bool allowOverwritingFiles) { this.allowOverwritingFiles = allowOverwritingFiles; }
        public XlsFile(string fileName, bool allowOverwritingFiles) : this(allowOverwritingFiles) { Open(fileName); }

        private ISheet Sheet => wb.GetSheetAt(activeSheet - 1);

        public override int ActiveSheet
        {
            get => activeSheet;
            set
            {
                if (value < 1 || value > SheetCount) throw new ArgumentOutOfRangeException(nameof(ActiveSheet));
                activeSheet = value;
                wb.SetActiveSheet(value - 1);
                wb.SetSelectedTab(value - 1);
            }
        }

        public override int SheetCount => wb.NumberOfSheets;

        public override int RowCount => Sheet.PhysicalNumberOfRows == 0 ? 0 : Sheet.LastRowNum + 1;

        public override int ColCount
        {
            get
            {
                int cols = 0;
                foreach (IRow r in Sheet) cols = Math.Max(cols, (int)r.LastCellNum);
                return cols;
            }
        }

        public override void Open(string fileName)
        {
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                wb = Load(fs);
            activeSheet = wb.ActiveSheetIndex + 1;
        }

        /// <summary>Reads an .xls or .xlsx workbook, told apart by content.</summary>
        internal static IWorkbook Load(Stream s)
        {
            var ms = new MemoryStream();
            s.CopyTo(ms);
            ms.Position = 0;
            return WorkbookFactory.Create(ms);
        }

        public override void NewFile(int sheetCount)
        {
            wb = new HSSFWorkbook();
            for (int i = 1; i <= sheetCount; i++) wb.CreateSheet("Sheet" + i);
            activeSheet = 1;
        }

        public override void Save(string fileName)
        {
            if (!allowOverwritingFiles && File.Exists(fileName)) throw new IOException("File " + fileName + " already exists.");
            bool xlsx = fileName.EndsWith(".xlsx", StringComparison.OrdinalIgnoreCase) || fileName.EndsWith(".xlsm", StringComparison.OrdinalIgnoreCase);
            // Saving under the other extension keeps only values and sheet names, whereas FlexCel
            // converts with the formats too.
            IWorkbook w = xlsx == (wb is XSSFWorkbook) ? wb : Convert(xlsx);
            using (var fs = new FileStream(fileName, FileMode.Create, FileAccess.Write)) w.Write(fs, true);
        }

        public override void Save(Stream aStream) => wb.Write(aStream, true);

        /// <summary>Copies the values (not the formats) into a workbook of the other kind.</summary>
        private IWorkbook Convert(bool xlsx)
        {
            IWorkbook w = xlsx ? new XSSFWorkbook() : (IWorkbook)new HSSFWorkbook();
            for (int i = 0; i < wb.NumberOfSheets; i++)
            {
                ISheet d = w.CreateSheet(wb.GetSheetAt(i).SheetName);
                foreach (IRow r in wb.GetSheetAt(i))
                {
                    IRow dr = d.CreateRow(r.RowNum);
                    foreach (ICell c in r) Put(dr.CreateCell(c.ColumnIndex), Value(c, c.CellType));
                }
            }
            w.SetActiveSheet(activeSheet - 1);
            return w;
        }

        private ICell Cell(int row, int col, bool create)
        {
            IRow r = Sheet.GetRow(row - 1);
            if (r == null && create) r = Sheet.CreateRow(row - 1);
            ICell c = r?.GetCell(col - 1);
            if (c == null && create) c = r.CreateCell(col - 1);
            return c;
        }

        /// <summary>null for an empty cell, double for numbers and dates, string, bool; a formula gives its last result.</summary>
        public override object GetCellValue(int row, int col)
        {
            // For a formula cell this stub gives the cached result, where FlexCel gives a TFormula
            // object.
            ICell c = Cell(row, col, false);
            return c == null ? null : Value(c, c.CellType);
        }

        internal static object Value(ICell c, CellType t)
        {
            switch (t)
            {
                case CellType.Numeric: return c.NumericCellValue;
                case CellType.String: return c.StringCellValue;
                case CellType.Boolean: return c.BooleanCellValue;
                case CellType.Error: return FormulaError.ForInt(c.ErrorCellValue).String;
                case CellType.Formula: return Value(c, c.CachedFormulaResultType);
                default: return null;
            }
        }

        public override void SetCellValue(int row, int col, object value) => Put(Cell(row, col, true), value);

        public override void SetCellValue(int row, int col, object value, int XF)
        {
            ICell c = Cell(row, col, true);
            Put(c, value);
            c.CellStyle = wb.GetCellStyleAt(XF);
        }

        internal static void Put(ICell c, object v)
        {
            TypeCode tc = v == null ? TypeCode.Empty : Type.GetTypeCode(v.GetType());
            if (tc == TypeCode.Empty || tc == TypeCode.DBNull) c.SetBlank();
            else if (tc == TypeCode.String) c.SetCellValue((string)v);
            else if (tc == TypeCode.Boolean) c.SetCellValue((bool)v);
            else if (tc == TypeCode.DateTime) c.SetCellValue(((DateTime)v).ToOADate());
            else if (tc >= TypeCode.SByte && tc <= TypeCode.Decimal) c.SetCellValue(System.Convert.ToDouble(v));
            else c.SetCellValue(v.ToString());
        }

        internal override string GetCellText(int row, int col)
        {
            ICell c = Cell(row, col, false);
            if (c == null) return "";
            if (c.CellType == CellType.Formula) return GetCellValue(row, col)?.ToString() ?? "";
            return new DataFormatter().FormatCellValue(c);
        }

        public override TFlxFormat GetDefaultFormat
        {
            get
            {
                IFont f = wb.GetFontAt(0);
                return new TFlxFormat { Font = new TFlxFont { Name = f.FontName, Size20 = (int)f.FontHeight } };
            }
        }

        /// <summary>Adds a cell style and gives its index, for SetCellValue's XF.</summary>
        public override int AddFormat(TFlxFormat format)
        {
            ICellStyle st = wb.CreateCellStyle();
            IFont f = wb.CreateFont();
            f.FontName = format.Font.Name;
            f.FontHeight = format.Font.Size20;
            if (format.Font.ColorIndex > 0) f.Color = (short)(format.Font.ColorIndex + 7);
            st.SetFont(f);
            if (format.FillPattern.Pattern == TFlxPatternStyle.Solid)
            {
                st.FillPattern = FillPattern.SolidForeground;
                st.FillForegroundColor = (short)(format.FillPattern.FgColorIndex + 7);
            }
            if (!string.IsNullOrEmpty(format.Format)) st.DataFormat = wb.CreateDataFormat().GetFormat(format.Format);
            return st.Index;
        }
    }
}
