namespace SylaLio
{
    public partial class FH_ReubicacionDet
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
