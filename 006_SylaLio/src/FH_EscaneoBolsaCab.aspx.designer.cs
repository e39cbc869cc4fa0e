namespace SylaLio
{
    public partial class FH_EscaneoBolsaCab
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.Label lbBolsa;
        protected global::System.Web.UI.WebControls.Label lbTicket;
        protected global::System.Web.UI.WebControls.TextBox txtTicket;
        protected global::System.Web.UI.WebControls.Label lbBolsaDes;
        protected global::System.Web.UI.WebControls.TextBox txtBolsa;
        protected global::System.Web.UI.WebControls.ImageButton imgGuarda;
        protected global::System.Web.UI.WebControls.DropDownList CBO_Mensajes;
    }
}
