namespace SylaLio
{
    public partial class FH_CargaPedidos
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.Label lblPedidos;
        protected global::System.Web.UI.WebControls.FileUpload fuPedidos;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Label lblCajas;
        protected global::System.Web.UI.WebControls.FileUpload fuCajas;
        protected global::System.Web.UI.WebControls.DropDownList cboTipoMovimiento;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresar;
        protected global::System.Web.UI.WebControls.ImageButton imgGuardar;
    }
}
