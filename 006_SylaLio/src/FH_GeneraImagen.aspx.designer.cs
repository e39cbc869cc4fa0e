namespace SylaLio
{
    public partial class FH_GeneraImagen
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
