namespace SylaLio
{
    public partial class FH_ConsultaInventarioCab
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm frmConsultaInvCab;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        protected global::System.Web.UI.WebControls.Label lbWareHouse;
        protected global::UNLV.IAP.WebControls.DropDownCheckList cmbAlmacen;
        protected global::System.Web.UI.WebControls.Label lbPartItem;
        protected global::System.Web.UI.WebControls.TextBox ed_Producto;
        protected global::System.Web.UI.WebControls.ImageButton imgBusca;
        protected global::System.Web.UI.WebControls.ImageButton imgCatProducto;
        protected global::System.Web.UI.WebControls.DropDownList cmbProducto;
        protected global::System.Web.UI.WebControls.ImageButton imgConsultar;
        protected global::System.Web.UI.WebControls.ImageButton imgRefrescar;
        protected global::System.Web.UI.WebControls.ImageButton imgImprime;
        protected global::System.Web.UI.WebControls.ImageButton imgExcel;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.DataGrid Gr_Cabecera;
    }
}
