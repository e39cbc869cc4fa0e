namespace SylaLio
{
    public partial class MELVIFEN_Cat_PersonaCab
    {
        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.DataGrid GrPersona;
        protected global::System.Web.UI.WebControls.ImageButton imgNuevo;
        protected global::System.Web.UI.WebControls.ImageButton imgEdit;
        protected global::System.Web.UI.WebControls.ImageButton imgRoll;
        protected global::System.Web.UI.WebControls.ImageButton ImgTelefono;
        protected global::System.Web.UI.WebControls.ImageButton ImgReporte;
        protected global::System.Web.UI.WebControls.TextBox TxtBusqueda;
        protected global::System.Web.UI.WebControls.ImageButton imgBuscaOrden;
        protected global::System.Web.UI.WebControls.ImageButton imgMuestraTodo;
    }
}
