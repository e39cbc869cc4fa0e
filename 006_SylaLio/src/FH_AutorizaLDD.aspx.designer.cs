namespace SylaLio
{
    public partial class FH_AutorizaLDD
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbtitulo;
        protected global::System.Web.UI.WebControls.DataGrid grdProductos;
        protected global::System.Web.UI.WebControls.DataGrid grdAlmacenes;
        protected global::System.Web.UI.WebControls.ImageButton imgBack;
        protected global::System.Web.UI.WebControls.ImageButton imgBuscar;
        protected global::System.Web.UI.WebControls.ImageButton imgGeneraPOD;
        protected global::System.Web.UI.WebControls.ImageButton imgEnviaCorreo;
        protected global::System.Web.UI.WebControls.ImageButton imgOrdenDistribucion;
        protected global::System.Web.UI.WebControls.TextBox txtAutorizaLDD;
        protected global::System.Web.UI.WebControls.TextBox txtKmLDD;
    }
}
