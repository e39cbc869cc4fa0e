/*
 * Web page that, on its first load, fills a client drop-down from the active rows of the Cliente
 * table in the session's database. It then adds a placeholder item with value "0" and selects it.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
    public partial class FH_Hojaruta_OdsOtsMasivo : System.Web.UI.Page
    {
        protected DropDownList DD_Client;
        string sManejoSesion;
        clsPersLorraVio oPers = new clsPersLorraVio();
        string strSQL = "";
       
        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on the first request keeps the user's selection across postbacks.
            if (!Page.IsPostBack){
                cargaCliente();
            }

        }

        private void cargaCliente() {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            // The session database name becomes part of the three-part table name, and order by 2
            // sorts by the table's second column.
            strSQL = "SELECT * FROM ";
            strSQL = strSQL + Session["sBase"].ToString().Trim();
            strSQL = strSQL + "..Cliente where status='activo' order by 2";
            oPers.Sentencia = strSQL;
            DataSet lds = oPers.BuscaInfo();
            DD_Client.DataSource = lds;
            DD_Client.DataTextField = "RazonSocial";
            DD_Client.DataValueField = "Cliente";
            DD_Client.DataBind();
            // Added after DataBind so the placeholder survives the binding; it sits at the end of
            // the list but starts selected.
            DD_Client.Items.Add(new ListItem("Seleccione un cliente", "0", true));
            DD_Client.SelectedValue = "0";
        }

        protected void FU_Ods_Download_Click(object sender, EventArgs e)
        {
        }
        protected void FU_Ots_Download_Click(object sender, EventArgs e)
        {
        }
    }
}
