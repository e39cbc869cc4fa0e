namespace SylaLio
{
    public partial class fh_CatLocalizacionesEdit
    {
        protected global::System.Web.UI.WebControls.ImageButton btnBuscaCte;
        protected global::System.Web.UI.WebControls.ImageButton imgEditar;
        protected global::System.Web.UI.HtmlControls.HtmlForm Form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.Label lbLocalizacion;
        protected global::System.Web.UI.WebControls.Label lbAlmacen;
        protected global::System.Web.UI.WebControls.DropDownList Cbo_Almacen;
        protected global::System.Web.UI.WebControls.Label lbDescripcionAlma;
        protected global::System.Web.UI.WebControls.TextBox TXT_DesAlma;
        protected global::System.Web.UI.WebControls.Label lbLocalizacion2;
        protected global::System.Web.UI.WebControls.TextBox TXT_Localizacion;
        protected global::System.Web.UI.WebControls.Label lbDesLocali;
        protected global::System.Web.UI.WebControls.TextBox TXT_DesLocali;
        protected global::System.Web.UI.WebControls.Label lbPiso;
        protected global::System.Web.UI.WebControls.TextBox TXT_Piso;
        protected global::System.Web.UI.WebControls.Label lbPasillo;
        protected global::System.Web.UI.WebControls.TextBox TXT_Pasillo;
        protected global::System.Web.UI.WebControls.Label lbstatus;
        protected global::System.Web.UI.WebControls.DropDownList Cbo_Status;
        protected global::System.Web.UI.WebControls.ImageButton imgRegresar;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
    }
}
