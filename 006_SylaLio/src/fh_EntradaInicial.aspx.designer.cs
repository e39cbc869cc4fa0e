namespace SylaLio
{
    public partial class fh_EntradaInicial
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.FileUpload fuEntrada;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresa;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
        protected global::System.Web.UI.WebControls.Label lbMensaje;
        protected global::System.Web.UI.WebControls.Label lblProductos;
        protected global::System.Web.UI.WebControls.HyperLink hlnkArchivoProc;
        protected global::System.Web.UI.WebControls.ImageButton imgMuestraError;
        protected global::System.Web.UI.WebControls.CheckBox chkAfectaInventario;
    }
}
