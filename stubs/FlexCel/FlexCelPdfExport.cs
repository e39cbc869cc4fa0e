// Stands in for TMS FlexCel's FlexCel.Render.FlexCelPdfExport: the cell text of the active sheet (read through
// NPOI by XlsFile) is written as plain Helvetica text lines in a hand-written PDF, landscape Letter pages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using FlexCel.Core;

namespace FlexCel.Render
{
    public class FlexCelPdfExport : IDisposable
    {
        private const int Size = 8, Line = 11, Top = 580, Bottom = 30, MaxChars = 40;
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        private readonly List<string> pages = new List<string>();
        private Stream output;

        public ExcelFile Workbook { get; set; }

        public void BeginExport(Stream outPdfStream)
        {
            output = outPdfStream;
            pages.Clear();
        }

        public bool ExportSheet()
        {
            int rows = Workbook.RowCount, cols = Workbook.ColCount;
            var text = new string[rows, cols];
            var x = new int[cols + 1];
            x[0] = 30;
            for (int c = 0; c < cols; c++)
            {
                int w = 0;
                for (int r = 0; r < rows; r++)
                {
                    string t = Workbook.GetCellText(r + 1, c + 1);
                    // Text longer than 40 characters is cut, and column positions follow the
                    // longest kept text at half the font size per character, not the sheet's
                    // column widths and cell formats that FlexCel renders.
                    text[r, c] = t.Length > MaxChars ? t.Substring(0, MaxChars) : t;
                    w = Math.Max(w, text[r, c].Length);
                }
                x[c + 1] = x[c] + (w == 0 ? 0 : (w + 2) * Size / 2);
            }
            var page = new StringBuilder();
            int y = Top;
            for (int r = 0; r < rows; r++)
            {
                // A row that would fall below the bottom margin starts a new page; the sheet's own
                // page setup, margins and page breaks are not used.
                if (y < Bottom) { pages.Add(page.ToString()); page.Clear(); y = Top; }
                for (int c = 0; c < cols; c++)
                    if (text[r, c].Length > 0)
                        page.Append("BT /F1 ").Append(Size).Append(" Tf ").Append(x[c]).Append(' ').Append(y).Append(" Td (")
                            .Append(text[r, c].Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace('\r', ' ').Replace('\n', ' '))
                            .Append(") Tj ET\n");
                y -= Line;
            }
            pages.Add(page.ToString());
            return true;
        }

        public void EndExport()
        {
            var pdf = new MemoryStream();
            var offsets = new List<long>();
            Action<string> obj = body =>
            {
                offsets.Add(pdf.Position);
                Write(pdf, offsets.Count + " 0 obj\n" + body + "\nendobj\n");
            };
            Write(pdf, "%PDF-1.4\n");
            var kids = new StringBuilder();
            for (int i = 0; i < pages.Count; i++) kids.Append(4 + 2 * i).Append(" 0 R ");
            obj("<< /Type /Catalog /Pages 2 0 R >>");
            obj("<< /Type /Pages /Kids [" + kids + "] /Count " + pages.Count + " >>");
            obj("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < pages.Count; i++)
            {
                obj("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 792 612] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                obj("<< /Length " + Latin1.GetByteCount(pages[i]) + " >>\nstream\n" + pages[i] + "\nendstream");
            }
            long xref = pdf.Position;
            var sb = new StringBuilder("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long o in offsets) sb.Append(o.ToString("D10")).Append(" 00000 n \n");
            sb.Append("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            Write(pdf, sb.ToString());
            pdf.Position = 0;
            pdf.CopyTo(output);
            output.Flush();
        }

        private static void Write(Stream s, string text)
        {
            byte[] b = Latin1.GetBytes(text);
            s.Write(b, 0, b.Length);
        }

        public void Dispose()
        {
            output = null;
            pages.Clear();
        }
    }
}

namespace FlexCel.Pdf
{
    // The code imports this namespace without using any of its types.
    internal static class PdfNamespace { }
}
