namespace SylaLio
{
    public partial class FHL_Cat_PersonaRollDet
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label LblTitulo;
        protected global::System.Web.UI.WebControls.Label LblRazonSocial;
        protected global::System.Web.UI.WebControls.Label LblRollxCuenta;
        protected global::System.Web.UI.WebControls.DropDownList DDLRoll;
        protected global::System.Web.UI.WebControls.Label LblRollR;
        protected global::System.Web.UI.WebControls.DataGrid DGCuenta;
        protected global::System.Web.UI.WebControls.ImageButton imgSeleccionar;
        protected global::System.Web.UI.WebControls.CheckBox chkSelTodos;
        protected global::System.Web.UI.WebControls.Label LblFiltro;
        protected global::System.Web.UI.WebControls.TextBox TxtBusqueda;
        protected global::System.Web.UI.WebControls.ImageButton imgBuscaOrden;
        protected global::System.Web.UI.WebControls.ImageButton imgMuestraTodo;
        protected global::System.Web.UI.WebControls.ImageButton ImgAgregar;
        protected global::System.Web.UI.WebControls.ImageButton ImgQuitar;
        protected global::System.Web.UI.WebControls.Label LblCntAsg;
        protected global::System.Web.UI.WebControls.ListBox ListBoxPro;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresar;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
    }
}
