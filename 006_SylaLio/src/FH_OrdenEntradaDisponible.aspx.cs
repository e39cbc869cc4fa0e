/*
 * Loads available inventory for the warehouse held in session into a DataGrid, filtered by a
 * product, series or lot taken from session, and then applies the session language to the request
 * thread. Page_Load reads the session keys, sets the three filter fields and calls CargaGridLote.
 * CargaGridLote sends those fields and the warehouse to a stored procedure and binds the rows it
 * returns. The product branch runs first and the series and lot branches after it. When several
 * keys differ from "-1", the grid is reloaded and the last branch that runs decides what is shown.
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
    public class FH_OrdenEntradaDisponible : System.Web.UI.Page
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid Gr_InventarioLote;
        private string strSQL = "";
        private DataSet dsTemp = null;
        private DataSet dsTemp2 = null;
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private clsMensajes oMensajes = new clsMensajes();
        /// <summary>
        /// Serie, lote and ClaveProducto go to the stored procedure as they are, and each branch in
        /// Page_Load sets the filters it is not using to "-1".
        /// </summary>
        private string Serie ="";
        private string lote = "";
        
        private string ClaveProducto ="";
        private string Consecutivo;
        private string Almacen;
        private string producto;

        protected void Page_Load(object sender, EventArgs e)
        {

            
            // Product search: the product key is sent, with "-1" for both series and lot.
            if (Session["Almacen"] != null && Session["Prod"].ToString() != "-1")
            {
                ClaveProducto = Session["Prod"].ToString();
                Serie = "-1";
                lote = "-1";
                CargaGridLote(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
            }

            // The series branch and the lot branch set identical values. With Serie "A1" and Lote
            // "L7", both run and the same query executes twice with product "-1".
            if (Session["Almacen"] != null && Session["Serie"].ToString() != "-1")
            {

          
                ClaveProducto = "-1";
                Serie = Session["Serie"].ToString();
                lote = Session["Lote"].ToString();
                CargaGridLote(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
            }

            if (Session["Almacen"] != null && Session["Lote"].ToString() != "-1")
            {

          
                ClaveProducto = "-1";
                Serie = Session["Serie"].ToString();
                lote = Session["Lote"].ToString();
                CargaGridLote(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
            }
                          

          // revisa que exista la variable de sesión "Lang", en pargina que viene
            if(Session["lang"]!= null)
            { 
               if (Session["lang"] == null)
                    Session.Add("lang", Session["lang"].ToString());

               // si existe la variable de sesión no debe estar vacia
               if (Session["lang"].ToString() != "")
               {
                   // An unrecognized culture name throws from CultureInfo, and the catch reports
                   // it through oPers.ShowMessage instead of failing the request.
                   try
                   {
                       // The UI culture picks resources, and CreateSpecificCulture turns a neutral
                       // name such as "es" into a specific one such as "es-ES" for number and date
                       // formatting.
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
        
            OdbcConnection DbConnection;
            OdbcDataAdapter DataAdapter;
            string Conexion="";

            // This is ODBC call syntax, and its four ? markers are bound by position, not by name.
            // The AddWithValue order below (warehouse, product, series, lot) must match the
            // procedure's parameter order.
            strSQL = "{call sp_WebInventarioDisponible (?, ?, ?, ?)}";

          
            // Abre conexión a SQLServer
            Conexion = "Driver={SQL Server}; " +
                        "Server=" + fsServidor + "; " +
                        "Database=" + fsBase + "; " +
                        "Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];


            DbConnection = new OdbcConnection(Conexion);
            DataAdapter = new OdbcDataAdapter(strSQL, DbConnection);
            // Every call from Page_Load happens only after Session["Almacen"] was found non-null.
            DataAdapter.SelectCommand.Parameters.AddWithValue("@Almacen", Session["Almacen"].ToString());
            DataAdapter.SelectCommand.Parameters.AddWithValue("@Producto", ClaveProducto);
            DataAdapter.SelectCommand.Parameters.AddWithValue("@Serie", Serie);
            DataAdapter.SelectCommand.Parameters.AddWithValue("@Lote", lote);
            DbConnection.Open();
            
            // A new DataSet on each call means a reload replaces the rows from any earlier call,
            // and results go into the table "tLote".
            dsTemp = new DataSet();
            DataAdapter.Fill(dsTemp, "tLote");

            Gr_InventarioLote.DataSource = dsTemp;
            // The page-level DataBind binds every control on the page, the grid included.
            DataBind();

        
        }

       
    }
}
