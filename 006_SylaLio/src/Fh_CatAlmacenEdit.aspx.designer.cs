namespace SylaLio
{
    public partial class FH_CatAlmacenEdit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.Label lbAlmacen;
        protected global::System.Web.UI.WebControls.Label lbClave;
        protected global::System.Web.UI.WebControls.TextBox txtAlmacen;
        protected global::System.Web.UI.WebControls.Label lbDescripcion;
        protected global::System.Web.UI.WebControls.TextBox txtDescripcion;
        protected global::System.Web.UI.WebControls.Label lbCalle;
        protected global::System.Web.UI.WebControls.TextBox txtCalle;
        protected global::System.Web.UI.WebControls.Label lbColonia;
        protected global::System.Web.UI.WebControls.TextBox txtColonia;
        protected global::System.Web.UI.WebControls.Label lbCiudad;
        protected global::System.Web.UI.WebControls.TextBox txtCiudad;
        protected global::System.Web.UI.WebControls.Label lbCp;
        protected global::System.Web.UI.WebControls.TextBox txtCp;
        protected global::System.Web.UI.WebControls.Label lbTelefono;
        protected global::System.Web.UI.WebControls.TextBox txtTelefono;
        protected global::System.Web.UI.WebControls.Label lbDiferencia;
        protected global::System.Web.UI.WebControls.TextBox txtDiferencia;
        protected global::System.Web.UI.WebControls.Label lbDgi;
        protected global::System.Web.UI.WebControls.CheckBox chkdgi;
        protected global::System.Web.UI.WebControls.Label lbColeccion;
        protected global::System.Web.UI.WebControls.TextBox txtColeccion;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresar;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
    }
}
