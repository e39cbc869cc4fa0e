namespace SylaLio
{
    public partial class FH_Manifiesto_Cab
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Label lbTitulo;

        protected global::System.Web.UI.WebControls.DataGrid GrManifiestos;

        protected global::System.Web.UI.WebControls.ImageButton imgRegresa;

        protected global::System.Web.UI.WebControls.ImageButton imgNuevo;

        protected global::System.Web.UI.WebControls.ImageButton imgEdit;

        protected global::System.Web.UI.WebControls.ImageButton imgPartidas;

        protected global::System.Web.UI.WebControls.ImageButton imgEliminar;

        protected global::System.Web.UI.WebControls.ImageButton imgManifiesto;

        protected global::System.Web.UI.WebControls.TextBox txtDescripcion;

        protected global::Westwind.Web.Controls.jQueryDatePicker da_Ini;

        protected global::Westwind.Web.Controls.jQueryDatePicker da_Fin;

        protected global::System.Web.UI.WebControls.ImageButton imgBuscaOrden;

        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
    }
}
