namespace SylaLio
{
    public partial class FH_CargaZonaExtendida
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmCargaZonaExtendida;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.FileUpload fuEntrada;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresa;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
        protected global::System.Web.UI.WebControls.Label lbMensaje;
        protected global::System.Web.UI.WebControls.Label lblArchivo;
        protected global::System.Web.UI.WebControls.ImageButton imgLog;
    }
}
