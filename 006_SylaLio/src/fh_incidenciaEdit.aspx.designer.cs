namespace SylaLio
{
    public partial class fh_incidenciaEdit
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel UpdatePanel1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.Label lbIncidencia;
        protected global::System.Web.UI.WebControls.Label lbId;
        protected global::System.Web.UI.WebControls.TextBox TXT_Id;
        protected global::System.Web.UI.WebControls.Label lbFecha_Ant;
        protected global::System.Web.UI.WebControls.TextBox TXT_FechaAnt;
        protected global::System.Web.UI.WebControls.Label lbFecha_Nueva;
        protected global::System.Web.UI.WebControls.TextBox da_FechaEntrega;
        protected global::AjaxControlToolkit.CalendarExtender da_FechaEntregaCalendarExtender1;
        protected global::System.Web.UI.WebControls.Label lbHora_Nueva;
        protected global::TMSWebControls.AdvTimeEdit Ed_TimeEntrega;
        protected global::System.Web.UI.WebControls.Label lbMotivo;
        protected global::System.Web.UI.WebControls.TextBox TXT_Motivo;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresar;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        protected global::System.Web.UI.WebControls.Label lbFecha_Anterior;
        protected global::System.Web.UI.WebControls.ImageButton btnBuscaCte;
        protected global::System.Web.UI.WebControls.ImageButton imgEditar;
    }
}
