namespace SylaLio
{
    public partial class FH_Fac_CatTarifaServiciosCab
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.DataGrid GrTasas;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresa;
        protected global::System.Web.UI.WebControls.ImageButton imgNuevo;
        protected global::System.Web.UI.WebControls.ImageButton imgEdit;
        protected global::System.Web.UI.WebControls.ImageButton imgMuestraTodo;
    }
}
