/*
 * Lists relocation order headers in a grid and lets the user act on the selected row. On first
 * load the grid is filtered by order text, a date range, status, language and the session
 * warehouse; later refreshes repeat the same stored-procedure call. Edit and detail buttons copy
 * the chosen row's cells into session keys and redirect, so the target pages read their input from
 * the session. Applying inventory takes two requests: the button arms the
 * "AfectoInventarioReubicacion" flag with "0" and asks for confirmation, and a later postback
 * whose "do" query value equals the stored order id runs AfectaInventario inside a SQL
 * transaction. Deleting runs its own stored procedure in a transaction in the same way.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;

namespace SylaLio
{
	/// <summary>
	/// Summary description for FH_OrdenReubicacionCab.
	/// </summary>
	public class FH_OrdenReubicacionCab : System.Web.UI.Page
	{
		#region " Controles "
		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbOrdenReubicacion;
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
		protected System.Web.UI.WebControls.DataGrid Gr_Cabecera;
		protected System.Web.UI.WebControls.ImageButton imgNuevo;
		protected System.Web.UI.WebControls.ImageButton imgEdit;
		protected System.Web.UI.WebControls.ImageButton imgPartidas;
		protected System.Web.UI.WebControls.ImageButton imgEntradaInventario;
		protected System.Web.UI.WebControls.ImageButton img_BorrarPartidas;
		protected System.Web.UI.WebControls.ImageButton imgReporteReubicacion;
		protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
		protected System.Web.UI.WebControls.TextBox Ed_BuscarOrden;
		protected Westwind.Web.Controls.jQueryDatePicker da_FechaInicio;
		protected Westwind.Web.Controls.jQueryDatePicker da_FechaTermino;
		protected System.Web.UI.WebControls.DropDownList cmbEstatus;
		protected System.Web.UI.WebControls.ImageButton imgMensaje;
		#endregion

		#region " Campos "
		/// <summary>
		/// Holds the result set of the last transactional stored procedure; its first row's column
		/// 0 is read as the status code.
		/// </summary>
		private System.Data.DataSet ds;
		private string lsServidor = "";
		private string lsBase = "";
		private string lsIdPersona = "";
		private string lsEntidad = "";
		private string lsOrden = "";
		private string strSQL = "";
		clsPersLorraVio oPers = new clsPersLorraVio();
		clsMensajes oMensajes = new clsMensajes();
		PelvaVia.Persistencia oPersCalranex = new PelvaVia.Persistencia();
		private Boolean bBusca = false;
		#endregion


		protected void Page_Load(object sender, System.EventArgs e)
		{
			string sFechaInicio="";
			string sFechaTermino="";
			// Each of these session keys must already be set, since calling ToString on a missing
			// entry throws before the page renders.
			lsServidor = Session["sServidor"].ToString();
			lsBase = Session["sBase"].ToString();
			lsIdPersona = Session["Id_persona"].ToString();
			lsEntidad = Session["Entidad"].ToString();
			oPers.Servidor = lsServidor;
			oPers.DataBase = lsBase;
			if(!IsPostBack)
			{
				oMensajes.Idioma = Session["lang"].ToString();
				oMensajes.Pagina = "FH_OrdenEntradaCab";
				// Starting the flag at "1" keeps later postbacks from applying inventory until
				// imgEntradaInventario_Click sets it to "0".
				Session.Add("AfectoInventarioReubicacion","1");
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"),CBO_Mensajes);
				// The parameter gives how many days back the default date filter reaches, e.g. 7
				// sets the start date to today minus 7 days.
				oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro='ID_Dias_FiltroOrdenSalida'";
				System.Data.DataSet DSDias=oPers.BuscaInfo();
				// If the parameter query returns no data set, both date boxes keep their markup
				// values and are parsed as-is below.
				if(DSDias!=null)
				{
					this.da_FechaTermino.Text= System.DateTime.Now.ToShortDateString();
					this.da_FechaInicio.Text= System.DateTime.Now.AddDays(-int.Parse(DSDias.Tables[0].Rows[0][0].ToString())).ToShortDateString();
				}
				// The status list holds language-specific values, so the pending entry is chosen
				// by the session language; any other language leaves the list's default selection.
				if(Session["lang"].ToString()=="es-MX")
				{
					this.cmbEstatus.Items.FindByValue("PENDIENTE").Selected=true;
				}
				else if(Session["lang"].ToString()=="en-US")
					this.cmbEstatus.Items.FindByValue("PENDING").Selected=true;
				// Dates are sent as yyyyMMdd with zero padding, e.g. year 987, month 3, day 5
				// becomes "09870305".
				sFechaInicio= System.DateTime.Parse(this.da_FechaInicio.Text).Year.ToString().PadLeft(4,'0')+System.DateTime.Parse(this.da_FechaInicio.Text).Month.ToString().PadLeft(2,'0')+System.DateTime.Parse(this.da_FechaInicio.Text).Day.ToString().PadLeft(2,'0');
				sFechaTermino= System.DateTime.Parse(this.da_FechaTermino.Text).Year.ToString().PadLeft(4,'0')+System.DateTime.Parse(this.da_FechaTermino.Text).Month.ToString().PadLeft(2,'0')+System.DateTime.Parse(this.da_FechaTermino.Text).Day.ToString().PadLeft(2,'0');

				// A value of eight zeros is sent as an empty string so the procedure gets no bound
				// for that side.
				if(sFechaInicio=="00000000")
					sFechaInicio="";
				if(sFechaTermino=="00000000")
					sFechaTermino="";
				// The first procedure argument is 0 when the search box is empty and -1 when it
				// holds text; single quotes in user text are doubled before being placed in the
				// SQL string.
				if(this.Ed_BuscarOrden.Text.Trim()=="")
				{
					CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenReubicacionCabConsulta 0,'"  + this.Ed_BuscarOrden.Text.Trim().Replace("'","''") + "','" + sFechaInicio + "','" + sFechaTermino + "','" + this.cmbEstatus.SelectedValue.Trim().Replace("'","''") +  "','" + Session["Lang"].ToString().Trim()+ "','" + Session["GlAlmacen"].ToString() + "'");
				}
				else
				{
					CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenReubicacionCabConsulta -1,'"  + this.Ed_BuscarOrden.Text.Trim().Replace("'","''") + "','" + sFechaInicio + "','" + sFechaTermino + "','" + this.cmbEstatus.SelectedValue.Trim().Replace("'","''")+  "','" + Session["Lang"].ToString().Trim()+ "','" + Session["GlAlmacen"].ToString() + "'");
				}
			}
			else
			{
				// Inventory is applied only while the flag is "0" and the query value "do" matches
				// the order id stored by imgEntradaInventario_Click; any other postback skips it.
				if (Session["AfectoInventarioReubicacion"].ToString().Trim()=="0")
				{
					if(Request.QueryString["do"]==Session["Id_Incidencia"].ToString())
					{
						Session.Remove("do");
						AfectaInventario();
					}
				}
			}

		}
		/// <summary>
		/// Runs the query through the static clsPersLorraVio.BuscaInfoTabla with the page's server
		/// and database fields and binds the result's default view to the grid.
		/// </summary>
		private void CargaGCabecera(string fsServidor, string fsBase, string fsQry)
		{
			this.Gr_Cabecera.DataSource=clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, fsQry).DefaultView;
			this.Gr_Cabecera.DataBind();
		}

		/// <summary>
		/// Clears every row-derived session key and marks the action INSERT so the edit page opens
		/// blank.
		/// </summary>
		protected void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Session["AfectoInventarioReubicacion"]="1";
			Session.Add("Accion","INSERT");
			Session.Add("Id_Incidencia","");
			Session.Add("AlmacenReu","");
			Session.Add("Referencia","");
			Session.Add("Observaciones","");
			Session.Add("FechaAlta","");
			Session.Add("Status","");
			Response.Redirect("FH_OrdenReubicacionCabEdit.aspx");


		}

		/// <summary>
		/// Column 0 is a checkbox column; exactly one row must be checked, and zero or several
		/// checked rows stop with a message.
		/// </summary>
		protected void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Session["AfectoInventarioReubicacion"]="1";
			int i = -1;
			string sFechaAlta;
			DataGridControls.CheckBoxColumn chb;
			chb = (DataGridControls.CheckBoxColumn) this.Gr_Cabecera.Columns[0];
			if(chb.SelectedIndexes.Length==0)
			{
				oPers.ShowMessage("Debes seleccionar una orden de reubicación",this);
				return;
			}
			if(chb.SelectedIndexes.Length>1)
			{
				oPers.ShowMessage("Debes seleccionar una sola orden de reubicación",this);
				return;
			}
			i = Int32.Parse(chb.SelectedIndexes[0].ToString());
			// Cell positions map grid columns to session keys: 2 order id, 3 status, 4 warehouse,
			// 6 reference, 7 observations, 9 creation date.
			Session.Add("Id_Incidencia",this.Gr_Cabecera.Items[i].Cells[2].Text.Trim());
			Session.Add("AlmacenReu",this.Gr_Cabecera.Items[i].Cells[4].Text.Trim());
			Session.Add("Referencia",this.Gr_Cabecera.Items[i].Cells[6].Text.Trim());
			Session.Add("Observaciones",this.Gr_Cabecera.Items[i].Cells[7].Text.Trim());
			Session.Add("FechaAlta",this.Gr_Cabecera.Items[i].Cells[9].Text.Trim());
			Session.Add("Status",this.Gr_Cabecera.Items[i].Cells[3].Text.Trim());
			Session.Add("Accion","EDIT");
			Session.Add("Entidad",lsEntidad);
			Response.Redirect("FH_OrdenReubicacionCabEdit.aspx");

		}

		/// <summary>
		/// Passes the same row keys as editing but with action INSERT and redirects to the frames
		/// page instead of the edit page.
		/// </summary>
		protected void imgPartidas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			Session["AfectoInventarioReubicacion"]="1";
			int i = -1;
			string sFechaAlta;
			DataGridControls.CheckBoxColumn chb;
			chb = (DataGridControls.CheckBoxColumn) this.Gr_Cabecera.Columns[0];
			if(chb.SelectedIndexes.Length==0)
			{
				oPers.ShowMessage("Debes seleccionar una orden de reubicación",this);
				return;
			}
			if(chb.SelectedIndexes.Length>1)
			{
				oPers.ShowMessage("Debes seleccionar una sola orden de reubicación",this);
				return;
			}
			i = Int32.Parse(chb.SelectedIndexes[0].ToString());
			Session.Add("Accion","INSERT");
			Session.Add("Id_Incidencia",this.Gr_Cabecera.Items[i].Cells[2].Text.Trim());
			Session.Add("AlmacenReu",this.Gr_Cabecera.Items[i].Cells[4].Text.Trim());
			Session.Add("Referencia",this.Gr_Cabecera.Items[i].Cells[6].Text.Trim());
			Session.Add("Observaciones",this.Gr_Cabecera.Items[i].Cells[7].Text.Trim());
			Session.Add("FechaAlta",this.Gr_Cabecera.Items[i].Cells[9].Text.Trim());
			Session.Add("Status",this.Gr_Cabecera.Items[i].Cells[3].Text.Trim());
			Response.Redirect("FH_OrdenReubicacionFrames.aspx");
		
		}

		protected void imgEntradaInventario_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string sMensaje="", sSentencia="";
			int i = -1;
			DataGridControls.CheckBoxColumn chb;
			chb = (DataGridControls.CheckBoxColumn) this.Gr_Cabecera.Columns[0];
			if(chb.SelectedIndexes.Length==0)
			{
				oPers.ShowMessage("Debes seleccionar una orden de reubicación",this);
				return;
			}
			if(chb.SelectedIndexes.Length>1)
			{
				oPers.ShowMessage("Debes seleccionar una sola orden de reubicación",this);
				return;
			}
			// Status text is compared upper-cased in both Spanish and English, so processed or
			// canceled orders are refused in either language.
			if(this.Gr_Cabecera.Items[chb.SelectedIndexes[0]].Cells[3].Text.Trim().ToUpper()=="PROCESSED"|| this.Gr_Cabecera.Items[chb.SelectedIndexes[0]].Cells[3].Text.Trim().ToUpper()=="PROCESADA")
			{
				oPers.ShowMessage("La orden ya fue procesada",this);
				return;
			}
			if(this.Gr_Cabecera.Items[chb.SelectedIndexes[0]].Cells[3].Text.Trim().ToUpper()=="CANCELED" || this.Gr_Cabecera.Items[chb.SelectedIndexes[0]].Cells[3].Text.Trim().ToUpper()=="CANCELADA" )
			{
				oPers.ShowMessage("La Orden ya fue Cancelada",this);
				return;
			}
			// Arming the flag here lets the confirmation postback reach AfectaInventario through
			// Page_Load.
			Session["AfectoInventarioReubicacion"]="0";
			i = Int32.Parse(chb.SelectedIndexes[0].ToString());
			Session.Add("EstatusEntrada",this.Gr_Cabecera.Items[i].Cells[3].Text.Trim());
			Session.Add("Id_Incidencia",this.Gr_Cabecera.Items[i].Cells[2].Text.Trim());
			// The confirmation is built with the order id and this page's address, and that id is
			// later compared with the "do" query value.
			oPers.ConfirmaAfectacion(Session["Id_Incidencia"].ToString(),"fh_ordenReubicacionCab.aspx",this,"Form1");

		}

		#region " Funcion "

		/// <summary>
		/// Replaces grid header texts with labels from oPers.GetHeader, keyed by column index, page
		/// and grid id.
		/// </summary>
		protected void Gr_Cabecera_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if(e.Item.ItemType == ListItemType.Header)
			{
				// The loop stops at Count-1, so the last column keeps the header from its markup.
				for(int i=0;i<e.Item.Cells.Count-1;i++)
				{ 
					e.Item.Cells[i].Text =oPers.GetHeader(i,this.ToString(),Gr_Cabecera.ID);
				}
			}
		}

		#endregion

		/// <summary>
		/// Runs sp_ReubicarUbicacion for the stored order id in a transaction, commits when the
		/// returned code is 0 and rolls back otherwise, then reloads the grid.
		/// </summary>
		private void AfectaInventario()
		{
			string sSP;
			string sSentencia="";
			string sMsj="";
			DataTable dtConsulta;
			string sCommandText, sValue1;
			string sCommText="";
			System.Data.DataSet dsInv;
			int iBandera=0;
			// The connection uses the session server and database with credentials read from the
			// application settings.
			string sCadenaConexion="server='" + oPers.Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + oPers.DataBase.Trim() + "'";
			SqlConnection oConn = new SqlConnection(sCadenaConexion);
			oConn.Open();
			// The open connection is handed to oPers so its transactional BuscaInfo works on the
			// same connection as myTran.
			oPers.Coneccion = oConn;
			SqlTransaction myTran = oConn.BeginTransaction();
			// Resetting the flag first stops a repeated postback from applying the same order
			// twice.
			Session["AfectoInventarioReubicacion"]="1";
			if(Session["EstatusEntrada"].ToString()=="PROCESADA")
			{
				oPers.ShowMessage("Esta orden ya fue procesada",this);
				return;
			}
			try
			{
				iBandera = 0;
				sSP = "sp_ReubicarUbicacion '" + Session["Id_Incidencia"].ToString().Replace("'","''") + "'";
				oPers.Sentencia = sSP ;
				ds = oPers.BuscaInfo(myTran,oConn);
			}
			catch 
			{
				myTran.Rollback();
				return;
			}

			try
			{
				// Column 1 of the first row carries the procedure's message; if it cannot be read,
				// a fixed Spanish failure text is used.
				sMsj = ds.Tables[0].Rows[0][1].ToString();
			}
			catch
			{
				sMsj = "No se Pudo afectar el inventario";
			}

			// A code of 0 in column 0 means success; any other integer rolls back and shows the
			// procedure's message.
			if(Int32.Parse(ds.Tables[0].Rows[0][0].ToString())==0)
			{
				myTran.Commit();
				oConn.Close();
				oPers.ShowMessage("Inventario Afectado",this); 
			}
			else
			{
				myTran.Rollback();
				oConn.Close();
				oPers.ShowMessage(sMsj.Trim(),this);
			}
			// The refresh passes the date boxes' text as typed instead of the yyyyMMdd form used
			// on first load.
			CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenReubicacionCabConsulta -1,'"  + this.Ed_BuscarOrden.Text.Trim().Replace("'","''") + "','" + this.da_FechaInicio.Text.Trim().Replace("'","''") + "','"  + this.da_FechaTermino.Text.Trim().Replace("'","''") + "','" + this.cmbEstatus.SelectedValue.Trim().Replace("'","''")+ "','" + Session["Lang"].ToString().Trim()+ "','" + Session["GlAlmacen"].ToString() + "'");
		}

		/// <summary>
		/// Reruns the header query with the current filters, always with -1 as the first argument.
		/// </summary>
		protected void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenReubicacionCabConsulta -1,'"  + this.Ed_BuscarOrden.Text.Trim().Replace("'","''") + "','" + this.da_FechaInicio.Text.Trim().Replace("'","''") + "','"  + this.da_FechaTermino.Text.Trim().Replace("'","''") + "','" + this.cmbEstatus.SelectedValue.Trim().Replace("'","''")+ "','" + Session["Lang"].ToString().Trim()+ "','" + Session["GlAlmacen"].ToString() + "'");
		}

		/// <summary>
		/// Deletes the selected order through sp_EliminarReubicacion in a transaction; processed
		/// orders are refused in either language.
		/// </summary>
		protected void img_BorrarPartidas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string sSP;
			int i = -1;
			DataGridControls.CheckBoxColumn chb;
			chb = (DataGridControls.CheckBoxColumn) this.Gr_Cabecera.Columns[0];
			if(chb.SelectedIndexes.Length==0)
			{
				oPers.ShowMessage("Debe seleccionar una orden de reubicación",this);
				return;
			}
			if(chb.SelectedIndexes.Length>1)
			{
				oPers.ShowMessage("Debe seleccionar una sola orden de reubicación",this);
				return;
			}
			if(this.Gr_Cabecera.Items[chb.SelectedIndexes[0]].Cells[3].Text.Trim().ToUpper()=="PROCESSED" || this.Gr_Cabecera.Items[chb.SelectedIndexes[0]].Cells[3].Text.Trim().ToUpper()=="PROCESADA")
			{
				oPers.ShowMessage("Esta orden ya fue procesada",this);
				return;
			}
			i = Int32.Parse(chb.SelectedIndexes[0].ToString());
			Session.Add("Id_Incidencia",this.Gr_Cabecera.Items[i].Cells[2].Text.Trim());
			Session.Add("EstatusEntrada",this.Gr_Cabecera.Items[i].Cells[3].Text.Trim());
			string sCadenaConexion="server='" + oPers.Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + oPers.DataBase.Trim() + "'";
			SqlConnection oConn = new SqlConnection(sCadenaConexion);
			oConn.Open();
			oPers.Coneccion = oConn;
			SqlTransaction myTran = oConn.BeginTransaction();
			// This sets a different flag key from the one Page_Load checks, so it does not arm
			// inventory application.
			Session["AfectoInventarioEntrada"]="1";
			if(Session["EstatusEntrada"].ToString()=="PROCESADA")
			{
				oPers.ShowMessage("Esta orden ya fue procesada",this);
				return;
			}
			try
			{
				sSP = "sp_EliminarReubicacion '" + Session["Id_Incidencia"].ToString().Replace("'","''") + "'";
				oPers.Sentencia = sSP ;
				ds = oPers.BuscaInfo(myTran,oConn);
			}
			catch 
			{
				myTran.Rollback();
				return;
			}

			// A returned code of 0 commits the deletion; any other value rolls it back and shows a
			// fixed failure message.
			if(Int32.Parse(ds.Tables[0].Rows[0][0].ToString())==0)
			{
				myTran.Commit();
				oConn.Close();
				oPers.ShowMessage("Ticket Cancelado",this); 
			}
			else
			{
				myTran.Rollback();
				oConn.Close();
				oPers.ShowMessage("No se pudo cancelar el Ticket",this);
			}
			CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenReubicacionCabConsulta -1,'"  + this.Ed_BuscarOrden.Text.Trim().Replace("'","''") + "','" + this.da_FechaInicio.Text.Trim().Replace("'","''") + "','"  + this.da_FechaTermino.Text.Trim().Replace("'","''") + "','" + this.cmbEstatus.SelectedValue.Trim().Replace("'","''")+ "','" + Session["Lang"].ToString().Trim()+ "','" + Session["GlAlmacen"].ToString() + "'");
		}

		protected void imgReporteReubicacion_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// The report is built only when the session database name, upper-cased, equals this
			// exact value; otherwise the click does nothing.
			if(Session["sBAse"].ToString().ToUpper()=="FH_GALROLOR")
			{
				string sql;
				int i = -1;
				DataGridControls.CheckBoxColumn chb;
				chb = (DataGridControls.CheckBoxColumn) this.Gr_Cabecera.Columns[0];
				if(chb.SelectedIndexes.Length==0)
				{
					oPers.ShowMessage("Debes seleccionar una orden de reubicación",this);
					return;
				}
				if(chb.SelectedIndexes.Length>1)
				{
					oPers.ShowMessage("Debes seleccionar una sola orden de reubicación",this);
					return;
				}
				i = Int32.Parse(chb.SelectedIndexes[0].ToString());
				// The report query runs the report procedure in that database with the selected
				// row's order id, quotes doubled.
				sql = "Execute FH_Galrolor..sp_WebRptReubicacionReporte  '"+ this.Gr_Cabecera.Items[i].Cells[2].Text.Trim().Replace("'","''") + "' ";
				Session.Add("sServidor",lsServidor);
				Session.Add("sBase",lsBase);
				Session.Add("sQry",sql);
				Session.Add("sReporte","Reporte de Reubicaciones");
				// Consulta.aspx reads the server, database, query and title from the session keys
				// set above; passing false drops this page's form and query values.
				Server.Transfer("Consulta.aspx",false);
			}	
		
		}



	}
}
