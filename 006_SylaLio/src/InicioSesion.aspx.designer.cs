namespace SylaLio
{
    public partial class InicioSesion
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Panel PnlContenedor;
        protected global::System.Web.UI.WebControls.Panel PnlContenidoTab;
        protected global::System.Web.UI.WebControls.Label lblTitulo;
        protected global::System.Web.UI.WebControls.Label lblAviso;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.TextBox edUname;
        protected global::System.Web.UI.WebControls.Label lblPwd;
        protected global::System.Web.UI.WebControls.TextBox edPasswd;
        protected global::System.Web.UI.WebControls.LinkButton linkButton1;
        protected global::System.Web.UI.WebControls.ImageButton imgAcceso;
        protected global::System.Web.UI.WebControls.Label lblRoll;
        protected global::System.Web.UI.WebControls.DropDownList cmbRoll;
        protected global::System.Web.UI.WebControls.Label lblNvoPwd;
        protected global::System.Web.UI.WebControls.TextBox txtNvoPwd;
        protected global::System.Web.UI.WebControls.ImageButton imgGuardar;
        protected global::System.Web.UI.WebControls.Label lblMensaje;
        protected global::System.Web.UI.WebControls.DropDownList cmbMensajes;
        protected global::System.Web.UI.WebControls.Panel PnlPie;
        protected global::System.Web.UI.WebControls.Label lblFechaPwd;
        protected global::System.Web.UI.WebControls.Label lblsg;
    }
}
