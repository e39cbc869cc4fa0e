namespace SylaLio
{
    public partial class FHL_Cat_PersonaDet
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.Label lbPersona;
        protected global::System.Web.UI.WebControls.RadioButton RBfisica;
        protected global::System.Web.UI.WebControls.RadioButton RBmoral;
        protected global::System.Web.UI.WebControls.Label lblPersona;
        protected global::System.Web.UI.WebControls.TextBox txtPersona;
        protected global::System.Web.UI.WebControls.Label lblEstatus;
        protected global::System.Web.UI.WebControls.DropDownList cmbEstatusPersona;
        protected global::System.Web.UI.WebControls.Label lblNombre;
        protected global::System.Web.UI.WebControls.TextBox txtNombre;
        protected global::System.Web.UI.WebControls.Label lblPaterno;
        protected global::System.Web.UI.WebControls.TextBox txtPaterno;
        protected global::System.Web.UI.WebControls.Label lblMaterno;
        protected global::System.Web.UI.WebControls.TextBox txtMaterno;
        protected global::System.Web.UI.WebControls.Label lblRazonSocial;
        protected global::System.Web.UI.WebControls.TextBox txtRazonSocial;
        protected global::System.Web.UI.WebControls.Label lblRFC;
        protected global::System.Web.UI.WebControls.TextBox txtRFC;
        protected global::System.Web.UI.WebControls.Label lblCorreo;
        protected global::System.Web.UI.WebControls.TextBox txtCorreo;
        protected global::System.Web.UI.WebControls.Label lblAlias;
        protected global::System.Web.UI.WebControls.TextBox txtAlias;
        protected global::System.Web.UI.WebControls.Label lblCon;
        protected global::System.Web.UI.WebControls.TextBox txtCon;
        protected global::System.Web.UI.WebControls.Label LblArea;
        protected global::System.Web.UI.WebControls.DropDownList DdlArea;
        protected global::System.Web.UI.WebControls.Label LblIMEI;
        protected global::System.Web.UI.WebControls.TextBox TxtIMEI;
        protected global::System.Web.UI.WebControls.ImageButton ImgAdd;
        protected global::System.Web.UI.WebControls.TextBox TxtFiltro;
        protected global::System.Web.UI.WebControls.ImageButton ImgBuscaPersona;
        protected global::System.Web.UI.WebControls.DropDownList DdlPersonaF;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresar;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
        protected global::System.Web.UI.WebControls.DropDownList CBOMensajes;
        protected global::System.Web.UI.UpdateProgress UpdateProgress1;
        protected global::System.Web.UI.WebControls.ImageButton inmgAgregaEntregaLugar;
    }
}
