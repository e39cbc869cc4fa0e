namespace SylaLio
{
    public partial class fh_TipoCliente
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.Label lbTipoCliente;
        protected global::System.Web.UI.WebControls.Label lbClave;
        protected global::System.Web.UI.WebControls.TextBox txtTipoCte;
        protected global::System.Web.UI.WebControls.ImageButton btnBuscaCte;
        protected global::System.Web.UI.WebControls.Label lbDescripcion;
        protected global::System.Web.UI.WebControls.TextBox txtDescripcion;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresar;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        protected global::System.Web.UI.WebControls.TextBox txtNoCte;
        protected global::System.Web.UI.WebControls.TextBox txtRazonSocial;
        protected global::System.Web.UI.WebControls.Label lblMensaje;
    }
}
