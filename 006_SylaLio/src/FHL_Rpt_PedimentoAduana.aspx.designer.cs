namespace SylaLio
{
    public partial class FHL_Rpt_PedimentoAduana
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.DataGrid GrAduana;
        protected global::System.Web.UI.WebControls.ImageButton ImgReporte;
        protected global::System.Web.UI.WebControls.TextBox TxtBusqueda;
        protected global::System.Web.UI.WebControls.DropDownList DdlEstatus;
        protected global::Westwind.Web.Controls.jQueryDatePicker da_Ini;
        protected global::Westwind.Web.Controls.jQueryDatePicker da_Fin;
        protected global::System.Web.UI.WebControls.ImageButton imgBuscaOrden;
    }
}
