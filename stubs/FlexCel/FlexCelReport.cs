// Stands in for TMS FlexCel's FlexCel.Report.FlexCelReport; the template is read and written with NPOI.
// Rules kept: a defined name __table__ marks the rows (a band) repeated once per row of the table added under
// that name; where no such name covers it, a row holding <#table.field> tags of an added table is that table's band.
// In a band <#table.field> takes the field of its data row; anywhere <#name> takes the value given to SetValue.
// A cell that is a single tag keeps the value's type. An empty table removes its band. Bands do not nest.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using FlexCel.XlsAdapter;
using NPOI.SS.UserModel;

namespace FlexCel.Report
{
    public class FlexCelReport
    {
        private static readonly Regex Tag = new Regex(@"<#([^<>]+)>");
        private static readonly Regex Rows = new Regex(@"^(?:'?(.*?)'?!)?\$?[A-Za-z]*\$?(\d+):\$?[A-Za-z]*\$?(\d+)$");
        private readonly Dictionary<string, DataTable> tables = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, ICellStyle> dateStyles = new Dictionary<string, ICellStyle>();

        public void AddTable(DataSet ds)
        {
            foreach (DataTable t in ds.Tables) AddTable(t.TableName, t);
        }

        public void AddTable(string tableName, DataTable table) => tables[tableName] = table;

        public void SetValue(string name, object value) => values[name] = value;

        public void ClearConnections() => tables.Clear();

        public void Run(string templateFileName, string outFileName)
        {
            using (var t = new FileStream(templateFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var o = new FileStream(outFileName, FileMode.Create, FileAccess.Write))
                Run(t, o);
        }

        public void Run(Stream templateStream, Stream outStream)
        {
            IWorkbook wb = XlsFile.Load(templateStream);
            dateStyles.Clear();
            for (int h = 0; h < wb.NumberOfSheets; h++)
            {
                ISheet s = wb.GetSheetAt(h);
                s.ForceFormulaRecalculation = true;
                var bands = new List<Tuple<int, int, string>>();
                foreach (IName n in wb.GetAllNames())
                {
                    string nn = n.NameName;
                    Match m = Rows.Match(n.RefersToFormula ?? "");
                    // Only names with double underscores count, and of their range only the row
                    // numbers are used; FlexCel's single-underscore names, which insert only the
                    // range's cells, are not recognized here.
                    if (nn.Length > 4 && nn.StartsWith("__") && nn.EndsWith("__") && m.Success
                        && tables.ContainsKey(nn.Substring(2, nn.Length - 4))
                        && (m.Groups[1].Value == "" ? n.SheetIndex == h : string.Equals(m.Groups[1].Value, s.SheetName, StringComparison.OrdinalIgnoreCase)))
                        bands.Add(Tuple.Create(int.Parse(m.Groups[2].Value) - 1, int.Parse(m.Groups[3].Value) - 1, nn.Substring(2, nn.Length - 4)));
                }
                for (int r = 0; r <= s.LastRowNum; r++)
                {
                    if (bands.Exists(b => r >= b.Item1 && r <= b.Item2)) continue;
                    string t = RowTable(s.GetRow(r));
                    if (t != null) bands.Add(Tuple.Create(r, r, t));
                }
                foreach (var b in bands.OrderByDescending(b => b.Item1)) FillBand(s, b.Item1, b.Item2, b.Item3);
                foreach (IRow row in s)
                    foreach (ICell c in row) Fill(c, n => values.TryGetValue(n, out object v) ? Tuple.Create(v) : null);
            }
            wb.Write(outStream, true);
        }

        private string RowTable(IRow row)
        {
            if (row == null) return null;
            foreach (ICell c in row)
            {
                if (c.CellType != CellType.String) continue;
                foreach (Match m in Tag.Matches(c.StringCellValue))
                {
                    int p = m.Groups[1].Value.IndexOf('.');
                    if (p > 0 && tables.ContainsKey(m.Groups[1].Value.Substring(0, p))) return m.Groups[1].Value.Substring(0, p);
                }
            }
            return null;
        }

        private void FillBand(ISheet s, int first, int last, string name)
        {
            DataTable t = tables[name];
            int height = last - first + 1, n = t.Rows.Count;
            if (n == 0)
            {
                for (int r = first; r <= last; r++) if (s.GetRow(r) != null) s.RemoveRow(s.GetRow(r));
                if (last < s.LastRowNum) s.ShiftRows(last + 1, s.LastRowNum, -height);
                return;
            }
            if (n > 1 && last < s.LastRowNum) s.ShiftRows(last + 1, s.LastRowNum, (n - 1) * height, true, false);
            for (int k = n - 1; k >= 0; k--)
            {
                DataRow dr = t.Rows[k];
                for (int i = 0; i < height; i++)
                {
                    IRow src = s.GetRow(first + i);
                    if (src == null) continue;
                    IRow dest = k == 0 ? src : CopyRow(s, src, first + k * height + i);
                    foreach (ICell c in dest)
                        Fill(c, f => f.StartsWith(name + ".", StringComparison.OrdinalIgnoreCase) && t.Columns.Contains(f.Substring(name.Length + 1))
                            ? Tuple.Create(dr[f.Substring(name.Length + 1)]) : null);
                }
            }
        }

        private static IRow CopyRow(ISheet s, IRow src, int index)
        {
            IRow d = s.GetRow(index) ?? s.CreateRow(index);
            d.Height = src.Height;
            foreach (ICell c in src)
            {
                ICell nc = d.CreateCell(c.ColumnIndex);
                nc.CellStyle = c.CellStyle;
                if (c.CellType == CellType.Formula) nc.SetCellFormula(c.CellFormula);
                else XlsFile.Put(nc, XlsFile.Value(c, c.CellType));
            }
            return d;
        }

        /// <summary>Replaces the tags that lookup knows (it gives null for others) in a text cell.</summary>
        private void Fill(ICell c, Func<string, Tuple<object>> lookup)
        {
            // Tags that lookup doesn't know stay in the cell as written, so FlexCel's wider tag
            // language, such as conditions or formats, is not evaluated here.
            if (c.CellType != CellType.String || c.StringCellValue.IndexOf("<#", StringComparison.Ordinal) < 0) return;
            string text = c.StringCellValue;
            Match m = Tag.Match(text);
            if (m.Success && m.Length == text.Length)
            {
                Tuple<object> v = lookup(m.Groups[1].Value);
                if (v == null) return;
                XlsFile.Put(c, v.Item1);
                if (v.Item1 is DateTime d && c.CellStyle.DataFormat == 0) c.CellStyle = DateStyle(c, d.TimeOfDay.Ticks == 0 ? "dd/mm/yyyy" : "dd/mm/yyyy hh:mm");
                return;
            }
            string res = Tag.Replace(text, x =>
            {
                Tuple<object> v = lookup(x.Groups[1].Value);
                return v == null ? x.Value : Convert.ToString(v.Item1);
            });
            if (res != text) c.SetCellValue(res);
        }

        private ICellStyle DateStyle(ICell c, string format)
        {
            string key = c.CellStyle.Index + format;
            if (!dateStyles.TryGetValue(key, out ICellStyle st))
            {
                IWorkbook wb = c.Sheet.Workbook;
                st = wb.CreateCellStyle();
                st.CloneStyleFrom(c.CellStyle);
                st.DataFormat = wb.CreateDataFormat().GetFormat(format);
                dateStyles[key] = st;
            }
            return st;
        }
    }
}
