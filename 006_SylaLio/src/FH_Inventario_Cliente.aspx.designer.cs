namespace SylaLio
{
    public partial class FH_Inventario_Cliente
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
        protected global::System.Web.UI.WebControls.Label lbArchivo;
        protected global::System.Web.UI.WebControls.TextBox txtArchivo;
        protected global::System.Web.UI.WebControls.ImageButton imgReporte;
        protected global::System.Web.UI.WebControls.Label lbMensaje;
        protected global::System.Web.UI.WebControls.Label lblProductos;
        protected global::System.Web.UI.WebControls.HyperLink hlnkArchivoProc;
        protected global::System.Web.UI.WebControls.FileUpload fuEntrada;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
    }
}
