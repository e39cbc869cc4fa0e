// Stand-in for CrystalDecisions.CrystalReports.Engine: a report keeps what it is given and writes it out plainly (PDF or text).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using CrystalDecisions.Shared;

namespace CrystalDecisions.CrystalReports.Engine
{
    public class ReportDocument : Component
    {
        private string archivo;
        private string logon;
        private DataSet datos;

        public DataDefinition DataDefinition { get; } = new DataDefinition();
        public Database Database { get; } = new Database();
        public ReportDefinition ReportDefinition { get; } = new ReportDefinition();
        public PrintOptions PrintOptions { get; } = new PrintOptions();

        public string RecordSelectionFormula
        {
            get { return DataDefinition.RecordSelectionFormula; }
            set { DataDefinition.RecordSelectionFormula = value; }
        }

        internal string Name
        {
            get { ReportClass rc = this as ReportClass; return archivo ?? (rc != null ? rc.ResourceName : GetType().Name); }
        }

        /// <summary>
        /// Only keeps the path, which becomes the report's name in the output; the runtime opens
        /// and parses the .rpt file here, so a bad path gives no error in this stub.
        /// </summary>
        public void Load(string filename) { archivo = filename; }
        /// <summary>
        /// Only drops the data set, while the runtime's Close releases the whole loaded report; the
        /// path, logon, parameters and formulas stay here.
        /// </summary>
        public void Close() { datos = null; }
        public void SetDataSource(DataSet dataSet) { datos = dataSet; }

        public void SetDatabaseLogon(string user, string password, string server, string database)
        {
            // Only recorded so it can be listed in the output; no database is reached.
            logon = user + "@" + server + "/" + database;
        }

        public Stream ExportToStream(ExportFormatType formatType)
        {
            return new MemoryStream(Render(formatType));
        }

        public void ExportToDisk(ExportFormatType formatType, string fileName)
        {
            File.WriteAllBytes(fileName, Render(formatType));
        }

        public void ExportToHttpResponse(ExportFormatType formatType, HttpResponse response, bool asAttachment, string attachmentName)
        {
            response.Clear();
            response.ContentType = formatType == ExportFormatType.PortableDocFormat ? "application/pdf"
                : formatType == ExportFormatType.Excel ? "application/vnd.ms-excel" : "text/plain";
            response.AddHeader("Content-Disposition", (asAttachment ? "attachment" : "inline") + ";filename=" + attachmentName + Extension(formatType));
            response.BinaryWrite(Render(formatType));
            response.End();
        }

        // Printers are devices: each copy goes as a PDF to <temp>/crystal-spool/<printer>/.
        public void PrintToPrinter(int nCopies, bool collated, int startPageN, int endPageN)
        {
            string impresora = string.IsNullOrEmpty(PrintOptions.PrinterName) ? "default" : PrintOptions.PrinterName;
            foreach (char c in Path.GetInvalidFileNameChars()) impresora = impresora.Replace(c, '_');
            string dir = Path.Combine(Path.GetTempPath(), "crystal-spool", impresora.Replace('\\', '_'));
            Directory.CreateDirectory(dir);
            // Collation and the page range are ignored, so every copy holds the whole output, and
            // a copy count below 1 still writes one file.
            for (int i = 1; i <= Math.Max(1, nCopies); i++)
                File.WriteAllBytes(Path.Combine(dir, DateTime.Now.ToString("yyyyMMddHHmmssfff") + "_" + i + ".pdf"), Render(ExportFormatType.PortableDocFormat));
        }

        private static string Extension(ExportFormatType formatType)
        {
            switch (formatType)
            {
                case ExportFormatType.PortableDocFormat: return ".pdf";
                case ExportFormatType.Excel: return ".xls";
                case ExportFormatType.RichText: return ".rtf";
                case ExportFormatType.WordForWindows: return ".doc";
                default: return ".txt";
            }
        }

        private byte[] Render(ExportFormatType formatType)
        {
            List<string> lineas = new List<string>();
            lineas.Add("Report\t" + Name);
            if (logon != null) lineas.Add("Logon\t" + logon);
            if (!string.IsNullOrEmpty(RecordSelectionFormula)) lineas.Add("Selection\t" + RecordSelectionFormula);
            foreach (ParameterFieldDefinition p in DataDefinition.ParameterFields)
                lineas.Add("Parameter " + p.ParameterFieldName + "\t" + string.Join(", ", p.CurrentValues));
            foreach (FormulaFieldDefinition f in DataDefinition.FormulaFields)
                lineas.Add("Formula " + f.Name + "\t" + f.Text);
            if (datos != null)
                foreach (DataTable t in datos.Tables)
                {
                    lineas.Add("");
                    lineas.Add(t.TableName);
                    List<string> celdas = new List<string>();
                    foreach (DataColumn c in t.Columns) celdas.Add(c.ColumnName);
                    lineas.Add(string.Join("\t", celdas));
                    foreach (DataRow r in t.Rows)
                        lineas.Add(string.Join("\t", Array.ConvertAll(r.ItemArray, Convert.ToString)));
                }
            // Only PDF gets a layout of its own; Excel, RTF and Word requests get the same UTF-8
            // text, although the HTTP content type and file extension name those formats.
            return formatType == ExportFormatType.PortableDocFormat ? Pdf(lineas) : Encoding.UTF8.GetBytes(string.Join("\r\n", lineas));
        }

        // A plain PDF: Helvetica 9 pt on A4, 70 lines a page.
        private static byte[] Pdf(List<string> lineas)
        {
            Encoding latin1 = Encoding.GetEncoding(28591);
            MemoryStream ms = new MemoryStream();
            List<long> offsets = new List<long>();
            Action<string> escribe = s => { byte[] b = latin1.GetBytes(s); ms.Write(b, 0, b.Length); };
            Action<string> objeto = s => { offsets.Add(ms.Position); escribe(offsets.Count + " 0 obj\n" + s + "\nendobj\n"); };
            int paginas = Math.Max(1, (lineas.Count + 69) / 70);
            escribe("%PDF-1.4\n");
            objeto("<< /Type /Catalog /Pages 2 0 R >>");
            StringBuilder kids = new StringBuilder();
            for (int p = 0; p < paginas; p++) kids.Append(4 + 2 * p).Append(" 0 R ");
            objeto("<< /Type /Pages /Kids [" + kids + "] /Count " + paginas + " >>");
            objeto("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int p = 0; p < paginas; p++)
            {
                StringBuilder sb = new StringBuilder("BT /F1 9 Tf 11 TL 40 800 Td\n");
                for (int i = p * 70; i < Math.Min(lineas.Count, p * 70 + 70); i++)
                    sb.Append('(').Append(lineas[i].Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\t", "    ")).Append(") Tj T*\n");
                sb.Append("ET");
                objeto("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * p) + " 0 R >>");
                objeto("<< /Length " + latin1.GetByteCount(sb.ToString()) + " >>\nstream\n" + sb + "\nendstream");
            }
            long xref = ms.Position;
            StringBuilder x = new StringBuilder("xref\n0 " + (offsets.Count + 1) + "\n0000000000 65535 f \n");
            foreach (long o in offsets) x.Append(o.ToString("D10")).Append(" 00000 n \n");
            x.Append("trailer\n<< /Size " + (offsets.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            escribe(x.ToString());
            return ms.ToArray();
        }
    }

    public class ReportClass : ReportDocument
    {
        public virtual bool NewGenerator { get; set; }
        public virtual string ResourceName { get; set; }
        public virtual string FullResourceName { get; set; }
    }

    public class DataDefinition
    {
        public ParameterFieldDefinitions ParameterFields { get; } = new ParameterFieldDefinitions();
        public FormulaFieldDefinitions FormulaFields { get; } = new FormulaFieldDefinitions();
        public string RecordSelectionFormula { get; set; }
    }

    public class ParameterFieldDefinition : IParameterField
    {
        internal ParameterValues CurrentValues = new ParameterValues();
        public string ParameterFieldName { get; internal set; }
        public DiscreteOrRangeKind DiscreteOrRangeKind { get { return DiscreteOrRangeKind.DiscreteValue; } }
        public void ApplyCurrentValues(ParameterValues currentValues) { CurrentValues = currentValues; }
    }

    // Without the .rpt the report's parameters and formulas are those the caller names.
    public class ParameterFieldDefinitions : List<ParameterFieldDefinition>
    {
        public new ParameterFieldDefinition this[int index]
        {
            get { while (Count <= index) Add(new ParameterFieldDefinition { ParameterFieldName = "" }); return base[index]; }
        }

        public ParameterFieldDefinition this[string fieldName]
        {
            get
            {
                ParameterFieldDefinition p = Find(x => x.ParameterFieldName == fieldName);
                if (p == null) Add(p = new ParameterFieldDefinition { ParameterFieldName = fieldName });
                return p;
            }
        }
    }

    public class FormulaFieldDefinition
    {
        public string Name { get; internal set; }
        public string Text { get; set; }
    }

    public class FormulaFieldDefinitions : List<FormulaFieldDefinition>
    {
        public FormulaFieldDefinition this[string fieldName]
        {
            get
            {
                FormulaFieldDefinition f = Find(x => x.Name == fieldName);
                if (f == null) Add(f = new FormulaFieldDefinition { Name = fieldName });
                return f;
            }
        }
    }

    public class Database
    {
        /// <summary>
        /// Tables, like ReportDefinition.Sections, start empty and nothing here fills them from the
        /// report, while the runtime lists the ones in the loaded .rpt.
        /// </summary>
        public Tables Tables { get; } = new Tables();
    }

    public class Tables : List<Table> { }

    public class Table
    {
        public string Name { get; internal set; }
        public string Location { get; set; }
        public TableLogOnInfo LogOnInfo { get; private set; } = new TableLogOnInfo();
        public void ApplyLogOnInfo(TableLogOnInfo logonInfo) { LogOnInfo = logonInfo; }
    }

    public class ReportDefinition
    {
        public Sections Sections { get; } = new Sections();
    }

    public class Sections : List<Section> { }

    public class Section
    {
        public ReportObjects ReportObjects { get; } = new ReportObjects();
    }

    public class ReportObjects : List<ReportObject> { }

    public abstract class ReportObject
    {
        public abstract ReportObjectKind Kind { get; }
    }

    public class SubreportObject : ReportObject
    {
        public override ReportObjectKind Kind { get { return ReportObjectKind.SubreportObject; } }
        public string SubreportName { get; internal set; }

        public ReportDocument OpenSubreport(string subreportName)
        {
            // Returns a new, empty document named after the subreport rather than the one embedded
            // in the parent report.
            ReportDocument sub = new ReportDocument();
            sub.Load(subreportName);
            return sub;
        }
    }

    public class PrintOptions
    {
        public string PrinterName { get; set; }
    }
}
