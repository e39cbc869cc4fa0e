/*
 * Copies the trimmed rpt query-string value into Session["rpt"] on every load; a request without
 * rpt throws on the ToString call.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace SylaLio
{
    public partial class FH_Cat_ModuloFacturacion : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Session["rpt"] = Request.QueryString["rpt"].ToString().Trim();
        }
    }
}
