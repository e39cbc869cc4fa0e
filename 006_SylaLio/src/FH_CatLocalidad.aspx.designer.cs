namespace SylaLio
{
    public partial class FH_CatLocalidad
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.DataGrid GrLocalidad;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresa;
        protected global::System.Web.UI.WebControls.ImageButton imgNuevo;
        protected global::System.Web.UI.WebControls.ImageButton imgEdit;
        protected global::System.Web.UI.WebControls.TextBox txtLocalidad;
        protected global::System.Web.UI.WebControls.ImageButton imgBuscaOrden;
        protected global::System.Web.UI.WebControls.ImageButton imgMuestraTodo;
        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        protected global::System.Web.UI.HtmlControls.HtmlInputImage imgPartidas;
    }
}
