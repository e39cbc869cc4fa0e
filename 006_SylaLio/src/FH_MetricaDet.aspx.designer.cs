namespace SylaLio
{
    public partial class FH_MetricaDet
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::CrystalDecisions.Web.CrystalReportViewer crvMetricaDet;
    }
}
