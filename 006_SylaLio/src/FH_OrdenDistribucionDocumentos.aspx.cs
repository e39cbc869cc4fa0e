/*
 * A web page for editing the document list and reference text of a distribution order, for the
 * ticket held in session. On first load it fills the ticket box from session and loads message
 * texts into a dropdown. If the "id" query value is present it loads that document row; otherwise
 * it prefills only the reference from the ticket's order. Saving checks both text boxes, runs a
 * stored procedure with the ticket, reference and documents, and picks a message from the affected
 * row count. On success it also reloads another frame.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
	/// <summary>
	/// Descripción breve de FH_OrdenDistribucionDocumentos.
	/// </summary>
	public class FH_OrdenDistribucionDocumentos : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		/// <summary>
		/// Used through Sentencia, BuscaInfo, Ejecuta and ShowMessage; Page_Load sets its Servidor
		/// and DataBase from session on every request before any of these calls.
		/// </summary>
		private clsPersLorraVio oPers = new clsPersLorraVio();

	    /// <summary>
	    /// Descripciones fills CBO_Mensajes on first load, and the later Aviso lookups on save read
	    /// their texts from that dropdown.
	    /// </summary>
	    private clsMensajes oMensajes = new clsMensajes();

		//**** Declaracion Variables ***
		private int iReg=0; // integer generico
		String dgi = "";
		DataSet ds = null; // Dataset General
		String strSQL=""; // string generico para sentencias
		String NoOrdenDisDoc = ""; // String generico para jalar la orden
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label lbOrdenDistribucionDoc;
		protected System.Web.UI.WebControls.Label lbTicket;
		protected System.Web.UI.WebControls.TextBox txtTicket;
		protected System.Web.UI.WebControls.Label lbReferencia;
		protected System.Web.UI.WebControls.TextBox txtReferencia;
		protected System.Web.UI.WebControls.Label lbDocumentos;
		protected System.Web.UI.WebControls.TextBox txtDocumentos;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
		/// <summary>
		/// Built in OnInit from session and app settings; among the shown methods only EjecutaSQL
		/// opens a connection with it.
		/// </summary>
		private string connectionString = "";

		#region Page Load
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// This runs on postbacks too, so the save handler's oPers calls use the session's
			// server and database; a missing session key throws here.
			oPers.Servidor = Session["sServidor"].ToString();
			oPers.DataBase = Session["sBase"].ToString();
			if (!Page.IsPostBack)
			{
				//Cbo_Mensajes
                oMensajes.Idioma = Session["lang"].ToString();
			    // Messages are looked up under this page key, so the save texts Err_Actuali and
			    // Err_NoActuali come from the entries stored under it.
			    oMensajes.Pagina = "FH_OrdendistribucionCabEdit";
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

				// Ticket
				txtTicket.Text = Session["Id_incidencia"].ToString();
				if (Request.QueryString["id"] != null)
				{
					long idDoc;
					// A non-numeric id skips the query and leaves ds null, which falls to the
					// branch that clears the documents box. For example, id=abc clears
					// txtDocumentos, while id=42 loads row 42 for the current ticket.
					if (long.TryParse(Request.QueryString["id"].ToString().Trim(), out idDoc))
					{
						oPers.Sentencia = "select * from fhl..ordendistribuciondocumentos where id_incidencia="+Session["Id_incidencia"].ToString()+" and id_ordendistribucionDoc="+idDoc.ToString();
						ds = oPers.BuscaInfo();
					}
					else
					{
						ds = null;
					}
					if (ds != null && ds.Tables[0].Rows.Count > 0)
					{
						txtDocumentos.Text = ds.Tables[0].Rows[0]["odidoc_Documentos"].ToString();
						txtReferencia.Text = ds.Tables[0].Rows[0]["odiDoc_referencia"].ToString();
					}
					else
					{
						txtDocumentos.Text = "";
					}
				}
				else
				{
					// Without an id no document row is loaded; only the reference is prefilled
					// from the ticket's order, and it stays empty if no row exists.
					oPers.Sentencia = "select odi_referencia from fhl..ordendistribucion where id_incidencia="+Session["id_incidencia"].ToString();
					ds = oPers.BuscaInfo();
					if (ds.Tables[0].Rows.Count > 0)
					{
						txtReferencia.Text = ds.Tables[0].Rows[0][0].ToString();
					}
				}



			}
            //** Lee variable de configuracion de Language **
            String Idioma = Session["lang"].ToString();
            if (Idioma != null)
            {
                // *** Revisa si existe el objeto y lo agrega ***
                if (Session["lang"] == null)
                    Session.Add("lang", Idioma);

                if (Idioma != "")
                {
                    try
                    {
                        // The UI culture accepts neutral names, while CreateSpecificCulture maps a
                        // neutral name such as "es" to a specific culture, so number and date
                        // formatting work.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Idioma);
                        System.Threading.Thread.CurrentThread.CurrentCulture =  System.Globalization.CultureInfo.CreateSpecificCulture(Idioma);
                    }
                    catch
                    {
                        // An unknown language code shows the message and ends Page_Load early;
                        // this runs after the first-load block, so the loaded data is kept.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }


		}
		#endregion

		#region EjecutaSQL
		/// <summary>
		/// Runs strSQL as a non-query on a new connection and returns the affected row count. The
		/// finally block closes the connection even when execution throws, but a failure in Open
		/// propagates before the try.
		/// </summary>
		private int EjecutaSQL()
		{
			IDbConnection con = new SqlConnection(connectionString);
			IDbCommand cmd = new SqlCommand();
			cmd.CommandText = strSQL;
			cmd.Connection = con;

			int Reg = 0;
			con.Open();
			try
			{
				Reg = cmd.ExecuteNonQuery();
			}
			finally
			{
				con.Close();
			}
			return Reg;
		}
		#endregion
		/// <summary>
		/// Runs before the controls are built, so posted values are parsed in the session language;
		/// Page_Load later applies the same setting again.
		/// </summary>
		protected override void InitializeCulture()
		{
            //** Lee variable de configuracion de Language **
            String Idioma = Session["lang"].ToString();
            if (Idioma != null)
            {
                if (Idioma != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(Idioma);
                        System.Threading.Thread.CurrentThread.CurrentCulture =  System.Globalization.CultureInfo.CreateSpecificCulture(Idioma);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
			// Server and database names are trimmed, and each value is wrapped in single quotes.
			connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
		
		}
		#endregion

		protected void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Server.Transfer runs the target page within the same request, so the browser URL
			// does not change.
			Server.Transfer("FH_CatAlmacen.aspx");
		}

		protected void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            String msg="";
			// The documents box is checked before the reference, so only the first missing field
			// is reported.
			if (txtDocumentos.Text.Trim() == "")
			{
                oPers.ShowMessage("Es necesario escribir los documentos", this);
			}
			else if (txtReferencia.Text.Trim() == "")
			{
                oPers.ShowMessage("Es necesario escribir la referencia", this);
			}
			else
			{
				long lTicket;
				String sTicket = Session["Id_incidencia"].ToString().Trim();
				// An empty or non-numeric ticket in session makes the save do nothing and show no
				// message.
				if (sTicket.Length > 0 && long.TryParse(sTicket, out lTicket))
				{
					// Single quotes in both boxes are doubled so they stay inside the T-SQL string
					// literals; for example, Box's becomes Box''s.
					strSQL = "exec fhl..sp_OrdendistribucionDocumentos  "+lTicket.ToString()+",'"+txtReferencia.Text.Replace("'", "''")+"','"+txtDocumentos.Text.Replace("'", "''")+"'";
					oPers.Sentencia = strSQL;
					iReg = oPers.Ejecuta();
					// Any positive affected-row count counts as success; zero or a negative count
					// shows the not-updated message.
					if (iReg > 0)
					{
						oPers.ShowMessage(oMensajes.Aviso("Err_Actuali", CBO_Mensajes), this);
						txtDocumentos.Text="";
                        // After success, the parent window's second frame is pointed at the header
                        // page so it reloads; the documents box is cleared but the reference is
                        // kept.
                        Page.RegisterStartupScript("FrameRefresh5",
                            "<script languaje=javascript>window.parent.frames[1].location='FH_OrdeDistribucionDocumentosCab.aspx';</script>"
                            );
					}
					else
					{
                        oPers.ShowMessage(oMensajes.Aviso("Err_NoActuali", CBO_Mensajes), this);
					}
						
				}
			}

		}
	}
}
