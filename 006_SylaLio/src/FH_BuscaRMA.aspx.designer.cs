namespace SylaLio
{
    public partial class FH_BuscaRMA
    {
        private global::System.Web.UI.WebControls.ImageButton imgCopiaRMA;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.Label lbIngresar;
        protected global::System.Web.UI.WebControls.TextBox TxtBoxBuscaRMA;
    }
}
