namespace SylaLio
{
    public partial class FHL_Cat_PersonaRollCab
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.DataGrid GrPersonaRoll;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresar;
        protected global::System.Web.UI.WebControls.ImageButton imgNuevo;
        protected global::System.Web.UI.WebControls.ImageButton imgEdit;
        protected global::System.Web.UI.WebControls.ImageButton imgEliminar;
        protected global::AjaxControlToolkit.ConfirmButtonExtender ConfirmButtonExtender1;
        protected global::System.Web.UI.WebControls.TextBox TxtBusqueda;
        protected global::System.Web.UI.WebControls.ImageButton imgBuscaOrden;
        protected global::System.Web.UI.WebControls.ImageButton imgMuestraTodo;
        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
    }
}
