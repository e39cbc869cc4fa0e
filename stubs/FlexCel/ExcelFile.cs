// Stands in for TMS FlexCel's FlexCel.Core (ExcelFile and the cell format types); XlsFile hands the work on to NPOI.
using System.IO;

namespace FlexCel.Core
{
    /// <summary>A workbook; rows, columns and sheets count from 1.</summary>
    public abstract class ExcelFile
    {
        public abstract int ActiveSheet { get; set; }
        public abstract int SheetCount { get; }
        public abstract int RowCount { get; }
        public abstract int ColCount { get; }
        public abstract object GetCellValue(int row, int col);
        public abstract void SetCellValue(int row, int col, object value);
        public abstract void SetCellValue(int row, int col, object value, int XF);
        public abstract void Open(string fileName);
        public abstract void NewFile(int sheetCount);
        public abstract void Save(string fileName);
        public abstract void Save(Stream aStream);
        public abstract TFlxFormat GetDefaultFormat { get; }
        public abstract int AddFormat(TFlxFormat format);
        internal abstract string GetCellText(int row, int col);
    }

    public class TFlxFormat
    {
        public TFlxFont Font = new TFlxFont();
        public TFlxFillPattern FillPattern = new TFlxFillPattern();
        public string Format = "";
    }

    /// <summary>Size20 is in twentieths of a point; ColorIndex is 1-based in the Excel palette, 0 is automatic.</summary>
    public class TFlxFont
    {
        public string Name;
        public int Size20;
        public int ColorIndex;
    }

    public class TFlxFillPattern
    {
        public TFlxPatternStyle Pattern;
        public int FgColorIndex;
    }

    public enum TFlxPatternStyle { None, Solid }
}
