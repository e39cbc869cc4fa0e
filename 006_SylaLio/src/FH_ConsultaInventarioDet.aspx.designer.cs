namespace SylaLio
{
    public partial class FH_ConsultaInventarioDet
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        protected global::System.Web.UI.WebControls.Label lblPartInfo;
        protected global::System.Web.UI.WebControls.Label lblAlmacen;
        protected global::System.Web.UI.WebControls.Label lblRecividos;
        protected global::System.Web.UI.WebControls.DataGrid gr_Receive;
        protected global::System.Web.UI.WebControls.Label lbOut;
        protected global::System.Web.UI.WebControls.DataGrid gr_out;
        protected global::System.Web.UI.WebControls.Label lblEsperado;
        protected global::System.Web.UI.WebControls.DataGrid gr_Pendientes;
        protected global::System.Web.UI.WebControls.Label lb_Disponible;
        protected global::System.Web.UI.WebControls.DataGrid gr_Disponible;
        protected global::System.Web.UI.WebControls.ImageButton imgExcel;
        protected global::System.Web.UI.WebControls.Label lbApartado;
        protected global::System.Web.UI.WebControls.DataGrid gr_Apartado;
        protected global::System.Web.UI.WebControls.ImageButton imgImprime;
        protected global::System.Web.UI.WebControls.DataGrid Gr_Parte;
    }
}
