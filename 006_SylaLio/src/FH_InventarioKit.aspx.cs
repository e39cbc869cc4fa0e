/*
 * Loads rows from a stored procedure, keyed by a warehouse, a product key and a consecutive id,
 * into the Gr_Kit grid. Page_Load copies the "Id" query-string value into the session and calls
 * CargaGridLocalizacion only when both the product key and that id are present.
 * CargaGridLocalizacion reads the warehouse from the session and the other two keys from fields
 * that Page_Load fills just before the call. Page_Load then applies the session's language as the
 * thread culture.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.Odbc;
using System.Data.SqlClient;
using AjaxControlToolkit;
namespace SylaLio
{
	public class fh_InventarioKit : System.Web.UI.Page
	{
		clsPersLorraVio oPers = new clsPersLorraVio(); 
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DataGrid Gr_Kit;
		String strSQL = "";
		
		DataSet dsTemp = null;
		DataSet dsTemp2 = null;
		String ClaveProducto;
		String Consecutivo; 
		String Almacen;
		clsMensajes oMensajes = new clsMensajes();


		protected void Page_Load(object sender, System.EventArgs e)
		{

			// Runs on every request, so the session's consecutive value always reflects the
			// current query string and becomes null when "Id" is absent.
			Session["Consecutivo"] = Request.QueryString["Id"];
			if (Session["ClaveProducto"] != null) 
			{
				ClaveProducto = Session["ClaveProducto"].ToString();
				if (Session["Consecutivo"] != null) 
				{
					Consecutivo = Session["Consecutivo"].ToString(); 
				
					 CargaGridLocalizacion(Session["sServidor"].ToString(), Session["sBase"].ToString(), false);
				}
			
			}
			string lsLang3 = Session["lang"] == null ? null : Session["lang"].ToString();
			if (lsLang3 != null)
				{
					if (Session["lang"] == null) Session.Add("lang", lsLang3);
					if (lsLang3 != "")
					{
						try
						{
							System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lsLang3);
							System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lsLang3);
						}
						catch
						{
							oPers.ShowMessage("Idioma no soportado", this);
							return;
						}
					}
				}

		}
		
	
		private void CargaGridLocalizacion(String fsServidor, String fsBase, bool Filtrar)
		{
			string lsCnn = "";
			OdbcConnection olCnnX;

			// ODBC binds "?" markers by position, not by name, so the three AddWithValue calls
			// below must stay in warehouse, product, consecutive order.
			strSQL = "{call Sp_WebInventarioLocalizacion(?, ?, ?)}";
			this.Gr_Kit.Visible = true;
			OdbcDataAdapter da;
				lsCnn = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
				olCnnX = new OdbcConnection(lsCnn);
			OdbcCommand cmd = new OdbcCommand(strSQL, olCnnX);
			cmd.Parameters.AddWithValue("@Almacen", Convert.ToString(Session["Almacen"]));
			cmd.Parameters.AddWithValue("@ClaveProducto", ClaveProducto);
			cmd.Parameters.AddWithValue("@Consecutivo", Consecutivo);
			da = new OdbcDataAdapter(cmd);
			// The connection is opened before the try, so only a successful open leads to the
			// Close in finally.
			olCnnX.Open();
			try
			{
				dsTemp = new DataSet();
				da.Fill(dsTemp, "tLocalizacion");
				this.Gr_Kit.DataSource = dsTemp;
				this.DataBind();
			}
			finally
			{
				olCnnX.Close();
			}

		}
	}
}
