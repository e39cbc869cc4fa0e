/*
 * Page class fh_InventarioFinal has an empty load handler, so everything the page shows comes from
 * its markup.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using PelvaVia;

namespace SylaLio
{
    public class fh_InventarioFinal : System.Web.UI.Page
    {

        protected void Page_Load(object sender, System.EventArgs e)
        {
        }
    }
}
