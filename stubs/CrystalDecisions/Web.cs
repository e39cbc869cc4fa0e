// Stand-in for CrystalDecisions.Web: the report viewer shows a placeholder naming its report.
using System.Web.UI;
using System.Web.UI.WebControls;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace CrystalDecisions.Web
{
    public class CrystalReportViewer : WebControl
    {
        public object ReportSource { get; set; }
        public ParameterFields ParameterFieldInfo { get; set; } = new ParameterFields();
        public TableLogOnInfos LogOnInfo { get; } = new TableLogOnInfos();

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        /// <summary>
        /// Only writes the report's name, where the runtime's viewer shows the report itself.
        /// </summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            ReportDocument doc = ReportSource as ReportDocument;
            writer.WriteEncodedText("Report: " + (doc != null ? doc.Name : ReportSource as string));
        }
    }

    public class CrystalReportSource : Control { }
}
