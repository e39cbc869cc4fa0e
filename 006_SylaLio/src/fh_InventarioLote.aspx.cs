/*
 * Shows lot inventory for the product given in the query string "id", filtered by the warehouse,
 * series and lot kept in session, and applies the session language. Page_Load copies "id" into
 * session and loads the grid through CargaGridLote. CargaGridLote runs again when the search image
 * is clicked and when a grid row raises a command. Before that reload, a row command stores the
 * text of the row's first cell in Session["Consecutivo"], so later requests in the same session
 * can read the chosen row.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.Odbc;

namespace SylaLio
{
    public class fh_InventarioLote : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid Gr_InventarioLote;
        private string strSQL = "";
        private DataSet dsTemp = null;
        private DataSet dsTemp2 = null;
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private clsMensajes oMensajes = new clsMensajes();

        private string ClaveProducto;
        private string Consecutivo;
        private string Almacen;

        protected void Page_Load(object sender, EventArgs e)
        {
            // This runs on every request, including postbacks. Without "id", null is stored, the
            // check below fails and no grid load happens here.
            Session["ClaveProducto"] = Request.QueryString["id"];

            if (Session["ClaveProducto"] != null)
            {
                ClaveProducto = Session["ClaveProducto"].ToString();
                CargaGridLote(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
            }

            // revisa que exista la variable de sesión "Lang", en pargina que viene
            if (Session["lang"].ToString() != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang", Session["lang"].ToString());

                // si existe la variable de sesión no debe estar vacia
                if (Session["lang"].ToString() != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Session["lang"].ToString());
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(Session["lang"].ToString());
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        private void CargaGridLote(string fsServidor, string fsBase, bool Filtrar)
        {

            // Missing series and lot are set to empty strings, so the ToString calls below work
            // and the procedure receives "" for an unset filter.
            if (Session["Serie"] == null)
            {
                Session["Serie"] = "";
            }
            if (Session["Lote"] == null)
            {
                Session["Lote"] = "";
            }

            OdbcConnection DbConnection;
            OdbcDataAdapter DataAdapter;
            string Conexion = "";

            // This calls a different procedure with the same positional binding: warehouse,
            // product, series, lot.
            strSQL = "{call Sp_WebInventarioLote (?, ?, ?, ?)}";

            // Abre conexión a SQLServer
            Conexion = "Driver={SQL Server}; " +
                        "Server=" + fsServidor + "; " +
                        "Database=" + fsBase + "; " +
                        "Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];


            DbConnection = new OdbcConnection(Conexion);
            DataAdapter = new OdbcDataAdapter(strSQL, DbConnection);
            // Convert.ToString returns "" for a null session value instead of throwing.
            DataAdapter.SelectCommand.Parameters.AddWithValue("@Almacen", Convert.ToString(Session["Almacen"]));
            DataAdapter.SelectCommand.Parameters.AddWithValue("@Producto", ClaveProducto);
            DataAdapter.SelectCommand.Parameters.AddWithValue("@Serie", Session["Serie"].ToString());
            DataAdapter.SelectCommand.Parameters.AddWithValue("@Lote", Session["Lote"].ToString());
            DbConnection.Open();
            // The finally block disposes the connection even if Fill throws. In that case the
            // exception propagates and the grid is not rebound.
            try
            {
                dsTemp = new DataSet();
                DataAdapter.Fill(dsTemp, "tLote");
            }
            finally
            {
                DbConnection.Dispose();
            }

            Gr_InventarioLote.DataSource = dsTemp;
            DataBind();


        }

        /// <summary>
        /// The search takes its series and lot from session, so it reflects whatever other requests
        /// last stored there.
        /// </summary>
        protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
        {
            CargaGridLote(Session["sServidor"].ToString(), Session["sBase"].ToString(), true);
        }


        protected void Gr_InventarioLote_ItemCommand(object source, DataGridCommandEventArgs e)
        {

            // The first cell's text depends on the first column defined in the page markup.
            Consecutivo = e.Item.Cells[0].Text;

            Session["Consecutivo"] = Consecutivo;

            // The grid is reloaded so it shows its rows again after the postback.
            CargaGridLote(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
        }
    }
}
