/*
 * Shows, edits and creates one priority row in fh_gestion..fh_prioridad. OnInit builds the
 * connection string from session values and application settings. When the query string carries a
 * positive id, it shows that row with the id read-only. The first Page_Load also loads this page's
 * message texts into CBO_Mensajes. On save, the page updates the row when the id box has a value
 * and otherwise inserts one with the next id. The outcome is shown with a text looked up in
 * CBO_Mensajes. strSQL is shared, and each step sets it before BuscaPrioridad or EjecutaSQL runs
 * it.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Threading;

namespace SylaLio
{
	public class fh_Prioridad : System.Web.UI.Page
	{
		clsPersLorraVio  oPers = new clsPersLorraVio();

		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label lbPrioridad;
		protected System.Web.UI.WebControls.Label lbClave;
		protected System.Web.UI.WebControls.TextBox txtNoCondicionVta;
		protected System.Web.UI.WebControls.Label lbDescripcion;
		protected System.Web.UI.WebControls.TextBox txtDescripcionCondVta;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgGuarda;
		/// <summary>
		/// A missing query-string id converts to 0, which means a new row.
		/// </summary>
		private int NoPrioridad = 0;
		private int iReg = 0;
		private DataSet ds = null;
		clsMensajes oMensajes= new clsMensajes();
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
		string strSQL = "";
		private string connectionString = "";

		protected void Page_Load(object sender, System.EventArgs e)
		{
			oPers.Servidor = Session["sServidor"].ToString();
			oPers.DataBase = Session["sBase"].ToString().Trim();		
		 
			if(!this.Page.IsPostBack)
			{
				//********************************************
				//Busca las descripciones de mensajes
				oMensajes.Idioma = Session["lang"].ToString();
				oMensajes.Pagina = "fh_prioridad";
				oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
				//***********************************************
				
				NoPrioridad = System.Convert.ToInt32(Request.QueryString["ID"]);
				txtNoCondicionVta.Enabled = false;	
				if(NoPrioridad >0)
				{		                               
					BuscaPrioridad(NoPrioridad);					
				}	

			}
			string s = Session["lang"].ToString();

			// Applies the session language to the thread cultures; CreateSpecificCulture turns a
			// neutral name such as "es" into a specific culture for number and date formats. An
			// unknown name shows a message and ends Page_Load.
			if (s != null)
			{
				if (Session["lang"] == null)
					Session.Add("lang", s);
				if (s != "")
				{
					try
					{
						Thread.CurrentThread.CurrentUICulture =
						new System.Globalization.CultureInfo(s);
						Thread.CurrentThread.CurrentCulture =
							System.Globalization.CultureInfo.CreateSpecificCulture(s);
					}
					catch
					{
						oPers.ShowMessage("Idioma no soportado", this);
						return;

					}
				}
			}
		}	

		/// <summary>
		/// Reads the NoPrioridad field, not its argument, so the field must be set first; both
		/// callers pass that same field.
		/// </summary>
		private void BuscaPrioridad(int idPrioridad)
		{			
			strSQL = "select * from fh_gestion..fh_prioridad";

			strSQL = strSQL + " where id_prioridad=" + NoPrioridad.ToString();
			
			oPers.Sentencia = strSQL;
			ds = oPers.BuscaInfo();
			
			

			txtNoCondicionVta.ReadOnly = true;
			
			// With no matching row, the boxes keep their previous contents.
			if(ds.Tables[0].Rows.Count>0)
			{
				txtNoCondicionVta.Text = ds.Tables[0].Rows[0]["id_prioridad"].ToString().Trim();
				txtDescripcionCondVta.Text = ds.Tables[0].Rows[0]["pri_nombre"].ToString().Trim();
			}							
		}

		/// <summary>
		/// Runs whatever strSQL holds on connectionString and returns the affected row count. The
		/// connection closes even when the command throws, and the exception still reaches the
		/// caller.
		/// </summary>
		private int EjecutaSQL(params SqlParameter[] parametros)
		{
			IDbConnection conn = new SqlConnection(connectionString);
			IDbCommand cmd = new SqlCommand();
			cmd.CommandText = strSQL;
			cmd.Connection = conn;
			foreach (SqlParameter parametro in parametros)
			{
				cmd.Parameters.Add(parametro);
			}

			int iReg = 0;

			conn.Open();

			try 
			{
				iReg = cmd.ExecuteNonQuery();
			} 
			finally 
			{
				conn.Close();
			}

			return iReg;
		}
        /// <summary>
        /// ASP.NET calls this before OnInit, so the culture is set before controls are initialised.
        /// </summary>
        override protected void InitializeCulture()
        {
            string s = Session["lang"].ToString();

            if (s!=null)
			{
                if (s != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture =
                        new System.Globalization.CultureInfo(s);
                        Thread.CurrentThread.CurrentCulture =
                            System.Globalization.CultureInfo.CreateSpecificCulture(s);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
			}

		}
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
			oPers.Servidor = Session["sServidor"].ToString();
			oPers.DataBase = Session["sBase"].ToString().Trim();			
			connectionString =  "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";	

			NoPrioridad = System.Convert.ToInt32(Request.QueryString["id"]);

			if(NoPrioridad >0)
			{		                               
				txtNoCondicionVta.ReadOnly = true;
				BuscaPrioridad(NoPrioridad);					
			}
		}
		
		private void InitializeComponent()
		{    
			this.imgRegresar.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresar_Click);
			this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);

		}

		private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string NuevoID="";
			// The id box is filled only from a loaded row, so a value means update and an empty
			// box means insert.
			if(txtNoCondicionVta.Text.Trim().Length>0)
			{
				strSQL = "update fh_gestion..fh_prioridad set pri_nombre=@pri_nombre" + 
						 " where id_prioridad=@id_prioridad";

				iReg = EjecutaSQL(new SqlParameter("@pri_nombre", txtDescripcionCondVta.Text),
								  new SqlParameter("@id_prioridad", txtNoCondicionVta.Text));

				if(iReg >0)
				{
					// CBO_Mensajes is filled only on the first request, so this lookup relies on
					// the list keeping its items across postbacks.
					oPers.ShowMessage(oMensajes.Aviso("Err_Actuali", CBO_Mensajes), this);
				}else
				{
					oPers.ShowMessage(oMensajes.Aviso("Err_NoActuali", CBO_Mensajes), this);
				}
			}
			else
			{
				//****************************************************************
				//Se calcula un nuevo Id
				oPers.Sentencia = "Select Isnull(Max(Id_Prioridad),0)+1 Maximo from fh_gestion..fh_prioridad ";
				ds = oPers.BuscaInfo();
				
				if(ds.Tables[0].Rows.Count>0)
				{
					NuevoID = ds.Tables[0].Rows[0]["Maximo"].ToString().Trim();
				}
				//****************************************************************
				strSQL = "insert into fh_gestion..fh_prioridad (" +
          		         "Id_Prioridad,pri_nombre) values(" + 
						 NuevoID + ",@pri_nombre)";
						 
				iReg = EjecutaSQL(new SqlParameter("@pri_nombre", txtDescripcionCondVta.Text));
				
				if(iReg > 0)
				{					
					oPers.ShowMessage(oMensajes.Aviso("Err_Registro", CBO_Mensajes), this);			
				}
				else
                {
                    oPers.ShowMessage(oMensajes.Aviso("err_DataSaving", CBO_Mensajes), this);    				    				    
                }					
	 		}		
		}	
		
		private void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Moves to the priority list page on the server, so the browser address stays the
			// same.
			Server.Transfer("fh_catprioridad.aspx") ;	
		}

	}
}
