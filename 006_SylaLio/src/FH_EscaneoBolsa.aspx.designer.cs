namespace SylaLio
{
    public partial class FH_EscaneoBolsa
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.Label lbTitulo;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.TextBox TxtNoBolsa;
        protected global::System.Web.UI.WebControls.Label LblError;
    }
}
