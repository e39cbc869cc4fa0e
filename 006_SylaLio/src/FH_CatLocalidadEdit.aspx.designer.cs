namespace SylaLio
{
    public partial class FH_CatLocalidadEdit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.Label lbLocalidad;
        protected global::System.Web.UI.WebControls.Label lbAlmacen;
        protected global::System.Web.UI.WebControls.DropDownList cboAlmacen;
        protected global::System.Web.UI.WebControls.Label lbLocalidades;
        protected global::System.Web.UI.WebControls.TextBox txtLocalidad;
        protected global::System.Web.UI.WebControls.Label LblGrupo;
        protected global::System.Web.UI.WebControls.TextBox TxtGrupo;
        protected global::System.Web.UI.WebControls.RadioButtonList RbStatus;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresar;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
    }
}
