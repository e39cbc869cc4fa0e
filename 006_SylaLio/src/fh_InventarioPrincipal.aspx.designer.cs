namespace SylaLio
{
    public partial class fh_InventarioPrincipal
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.DataGrid Gr_Inventario;
        protected global::System.Web.UI.WebControls.ImageButton imgBuscaOrden;
        protected global::System.Web.UI.WebControls.Label lbl_Existencia;
        protected global::System.Web.UI.WebControls.Label lbl_ToExis;
        protected global::System.Web.UI.WebControls.Label lbl_Disponible;
        protected global::System.Web.UI.WebControls.Label lbl_ToDispo;
        protected global::System.Web.UI.WebControls.Label lbl_Apartado;
        protected global::System.Web.UI.WebControls.Label lbl_ToApar;
    }
}
