/*
 * Lets a customer search service incidents, list them in a grid and open one for detail or map
 * location. On the first request Page_Load picks the database, restores or computes the date range
 * and fills the status list. imgBuscaOrden_Click runs CargaGrid, which calls
 * Sp_WebDetalleIncidenciasP, copies the rows into myTable with a map link and binds the grid. A
 * single match, or a single checked row in imgDetalle_Click, is kept in session and redirects to
 * fh_incidenciadetalle_Clientes.aspx. imgLocalizacion_Click opens FH_RsltDetIncidencia.aspx in a
 * popup.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Globalization;

namespace SylaLio
{
	/// <summary>
	/// Descripción breve de fh_DetalleIncidencias_Clientes.
	/// </summary> 
	public class fh_DetalleIncidencias_Clientes : System.Web.UI.Page
	{
		#region controles
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.ScriptManager ScriptManager1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.ImageButton imgDetalle;
		protected System.Web.UI.WebControls.ImageButton imgLocalizacion;
		protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
		protected System.Web.UI.WebControls.TextBox txtBusqueda;
		protected System.Web.UI.WebControls.DropDownList cboStatus;
        protected Westwind.Web.Controls.jQueryDatePicker dtInicio;
        protected Westwind.Web.Controls.jQueryDatePicker dtTermino;
		protected System.Web.UI.WebControls.CheckBox chkBuscaGuia;
		protected System.Web.UI.WebControls.DataGrid grIncidencias;


		#endregion 



        /// <summary>
        /// Holds the last stored procedure call built by CargaGrid.
        /// </summary>
        string strSQL = "";
		/// <summary>
		/// This is a new instance per request. Servidor and DataBase must be set before each
		/// BuscaInfo call, which runs the text in Sentencia.
		/// </summary>
		clsPersLorraVio oPers = new clsPersLorraVio();
		/// <summary>
		/// Rebuilt by CreaTmpTabla on each search; the grid is bound to its default view.
		/// </summary>
		private System.Data.DataTable myTable = new DataTable("Servicio");
		protected void Page_Load(object sender, System.EventArgs e)
		{

			// The lookup starts in FH_GESTION; the access query below decides whether the session
			// database replaces it for this request.
			oPers.Servidor = Session["sservidor"].ToString();
			oPers.DataBase = "FH_GESTION";

			if (!this.Page.IsPostBack)
			{
				// Cleared so a location from an earlier visit is not reused.
				Session["Ide_Latitud"] = "";
				oPers.Sentencia = "select a.acc_base from fh_personaacceso pa with (nolock) ";
				oPers.Sentencia += " inner join fh_acceso a  with (nolock) on pa.id_acceso=a.id_acceso";
				oPers.Sentencia += " inner join fh_persona p  with (nolock) on p.id_persona=pa.id_entidad1";
				oPers.Sentencia += " where pa.id_persona=" + Session["id_persona"].ToString();
				DataSet dsCta = oPers.BuscaInfo();

				// The result must have a first row. A non-blank acc_base switches the database,
				// but the later queries in this branch name fh_gestion explicitly, so they still
				// read the same tables.
				if (dsCta.Tables[0].Rows[0][0].ToString().Trim().Length >0)
					oPers.DataBase = Session["sBase"].ToString();


                // Resets the paging and selection keys for a fresh visit.
                Session.Add("PaginaCab", "0");
				Session.Add("Noincidencia", "0");
				Session.Add("No_orden", "");

                // Dates saved by the last CargaGrid take priority over the computed default.
                if (Session["FechaI"] != null && Session["FechaT"] != null)
                {
                    dtInicio.Text = Session["FechaI"].ToString();
                    dtTermino.Text = Session["FechaT"].ToString();
                }
                else
                {
                    //Buscar Numero de dias a mostrar a apartir de hoy
                    oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro='Id_DIasFiltroEstatusdeServicio'";
                    DataSet dsGestionParametro = oPers.BuscaInfo();

                    if (dsGestionParametro != null)
                    {
                        dtTermino.Text = DateTime.Now.ToShortDateString();
                        // The parameter is a day count. With 7, the start is seven days before
                        // today and the end is today, both in the current culture's short date
                        // format.
                        dtInicio.Text = DateTime.Now.AddDays(-(int.Parse(dsGestionParametro.Tables[0].Rows[0][0].ToString()))).ToShortDateString();
                    }
                }
				
			    CargacboEstatus();
				// FindByValue returns null when no item has value 1, so the status query must
				// return id 1.
				cboStatus.Items.FindByValue( "1" ).Selected = true;
				cboStatus.Items.FindByValue( "1" ).Selected = true;
				
			}

		
			// These controls are re-enabled on every request, postbacks included.
			dtInicio.Enabled = true;
			dtTermino.Enabled = true;
			txtBusqueda.Enabled = true;
			grIncidencias.Enabled = true;
			imgBuscaOrden.Enabled = true;
			imgBuscaOrden.Visible = true;
			cboStatus.Enabled = true;

			// Session "lang" must exist here, because ToString on a missing key throws.
			string lsIdioma = Session["lang"].ToString();
			if( (lsIdioma != null) && (Session["lang"] == null) ) 
				Session.Add("lang", lsIdioma);

			if ((lsIdioma != null) && (lsIdioma != ""))
			{
				try
				{
					System.Threading.Thread.CurrentThread.CurrentUICulture = new 	System.Globalization.CultureInfo(lsIdioma);
					System.Threading.Thread.CurrentThread.CurrentCulture = 	System.Globalization.CultureInfo.CreateSpecificCulture(lsIdioma);
				}
				catch
				{
					oPers.ShowMessage("Idioma no soportado",this);
				}
			}
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Runs before Page_Load, so the session culture also governs how the date pickers' text is
		/// written and how CargaGrid parses it back.
		/// </summary>
		protected override void InitializeCulture()
		{
			string lsIdioma = Session["lang"].ToString();
			if ((lsIdioma != null) && (lsIdioma != ""))
			{
				try
				{
					System.Threading.Thread.CurrentThread.CurrentUICulture = new 	System.Globalization.CultureInfo(lsIdioma);
					System.Threading.Thread.CurrentThread.CurrentCulture = 	System.Globalization.CultureInfo.CreateSpecificCulture(lsIdioma);
				}
				catch
				{
					oPers.ShowMessage("Idioma no soportado",this);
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
		}
		
		/// <summary>
		/// Metodo requerido para el diseñador. No modificar
		/// el contenido de este metodo con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{
			this.grIncidencias.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.grIncidencias_ItemCommand);
			this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);
			this.imgDetalle.Click += new System.Web.UI.ImageClickEventHandler(this.imgDetalle_Click);
		}
		#endregion




		/// <summary>
		/// Builds and runs the search, then either redirects on a single hit or fills myTable and
		/// binds the grid. It finally saves the date range to session.
		/// </summary>
		private void CargaGrid( bool Filtrado, bool BuscarGuia)
		{
			string FechaI="";
			string FechaT="";



			// Dates are sent only when the search box is empty. Each is reformatted as the year
			// plus a two-digit month and day, so day 5 of March yields the year followed by 0305.
			if (dtInicio.Text.Trim().Length >0 && txtBusqueda.Text.Trim().Length ==0)
				FechaI = DateTime.Parse(dtInicio.Text).Year.ToString() +  DateTime.Parse(dtInicio.Text).Month.ToString().PadLeft(2,'0') + DateTime.Parse(dtInicio.Text).Day.ToString().PadLeft(2, '0');
			else
				FechaI = "";

			if (dtTermino.Text.Trim().Length >0 && txtBusqueda.Text.Trim().Length ==0)
				FechaT = DateTime.Parse(dtTermino.Text).Year.ToString() +  DateTime.Parse(dtTermino.Text).Month.ToString().PadLeft(2, '0') + DateTime.Parse(dtTermino.Text).Day.ToString().PadLeft(2, '0');
			else
				FechaT = "";


			// A text search sets the status list back to its first item.
			if (txtBusqueda.Text.Trim().Length >0 )
				cboStatus.SelectedIndex =0;

			// The arguments, in order, are an empty first value, the search text, the language,
			// the numeric status and the two dates. Quotes in text values are doubled to stay
			// within the literals.
			strSQL = "Sp_WebDetalleIncidenciasP  '','" + txtBusqueda.Text.Replace("'", "''") + "'," ;
			strSQL += "'" + Session["Lang"].ToString().Replace("'", "''") + "'," ;
			strSQL += Convert.ToInt32(cboStatus.SelectedValue).ToString() +  ",'" + FechaI + "','" + FechaT + "'";
	

	
			// Set explicitly so the procedure runs in FH_GESTION whatever Page_Load chose.
			oPers.DataBase = "FH_GESTION";
			oPers.Sentencia = strSQL;

			//Recupera resultado de busqueda
			DataSet dsGuiasTmp = null;

            dsGuiasTmp = oPers.BuscaInfo();			

			// An empty result hides the grid instead of binding it.
			if (dsGuiasTmp.Tables[0].Rows.Count > 0)
			{
				grIncidencias.Visible = true;

				// With exactly one row, columns 1, 2 and 13 are kept as incident number, reference
				// and entity, and a positive number redirects to the detail page.
				// Response.Redirect ends the request, so the grid is not bound and the dates are
				// not saved then. Non-numeric text in column 1 makes Convert.ToInt32 throw.
				if (dsGuiasTmp.Tables[0].Rows.Count ==1)
				{
					Session["Noincidencia"] = dsGuiasTmp.Tables[0].Rows[0][1].ToString();
					Session["NoReferencia"] = dsGuiasTmp.Tables[0].Rows[0][2].ToString();
					Session["Entidad"] = dsGuiasTmp.Tables[0].Rows[0][13].ToString();

					if(Session["Noincidencia"] !=null )
					{
						if(Session["Noincidencia"] !=null && Convert.ToInt32(Session["Noincidencia"].ToString()) >0 )
							Response.Redirect("fh_incidenciadetalle_Clientes.aspx");
					}

					
				}


				//Llena el DataGrid con la informacion
				this.CreaTmpTabla();


				// Every result row is copied with its values trimmed. The source must have each
				// named column, or the indexer throws.
				foreach (System.Data.DataRow dr in dsGuiasTmp.Tables[0].Rows)
				{	
					System.Data.DataRow dataRow;
					dataRow = myTable.NewRow();	

					dataRow["Inc_Nota"] = dr["Inc_Nota"].ToString().Trim();
					dataRow["Ticket"] = dr["Ticket"].ToString().Trim();
					dataRow["Referencia"] = dr["Referencia"].ToString().Trim();
					dataRow["Est_Nombre"] = dr["Est_Nombre"].ToString().Trim();
					dataRow["Servicio"] = dr["Servicio"].ToString().Trim();
					dataRow["Fecha de alta"] = dr["Fecha de alta"].ToString().Trim();
					dataRow["Guia"] = dr["Guia"].ToString().Trim();
					dataRow["ForaneoLocal"] = dr["ForaneoLocal"].ToString().Trim();
					dataRow["Ide_FechaTermino"] = dr["Ide_FechaTermino"].ToString().Trim();
					dataRow["Usuario"] = dr["Usuario"].ToString().Trim();
					dataRow["Progreso"] = dr["Progreso"].ToString().Trim();
                    dataRow["odi_fechacompromiso"] = dr["odi_fechacompromiso"].ToString().Trim();
                    dataRow["odi_contactodestino"] = dr["odi_contactodestino"].ToString().Trim();
                    dataRow["osa_fechasolentrega"] = dr["osa_fechasolentrega"].ToString().Trim();
                    dataRow["FechaEntrega"] = dr["FechaEntrega"].ToString().Trim();
                    dataRow["Id_Entidad"] = dr["Id_Entidad"].ToString().Trim();


                    // Ide_Latitud receives a Google Maps query link built from the row's latitude
                    // and longitude, not the bare latitude; Ide_Longitud stays empty in myTable.
                    dataRow["Ide_Latitud"] ="http://maps.google.com.mx/maps?f=q&amp;source=embed&amp;hl=es&amp;geocode=&amp;q=" + 
                                            dr["Ide_Latitud"].ToString().Trim()  + ",+" +  dr["Ide_Longitud"].ToString().Trim() + 
                                            "+++++++++++++&amp;aq=&amp;sll=23.625269,-102.540613&amp;sspn=20.203686,43.022461" +
                                            "&amp;ie=UTF8&amp;z=14&amp;ll=" + dr["Ide_Latitud"].ToString().Trim()  + "," + dr["Ide_Longitud"].ToString().Trim();

					myTable.Rows.Add(dataRow);
				}

				

				grIncidencias.DataSource = myTable.DefaultView;
				// Page.DataBind binds every control on the page, raising
				// grIncidencias_ItemDataBound for the header.
				DataBind();

			}
			else
			{
				grIncidencias.Visible = false;
			}
			// Saved after each completed search so the next first-time load restores the same
			// range.
			Session.Add("FechaI", dtInicio.Text.Trim() );
			Session.Add("FechaT", dtTermino.Text.Trim() );
		}

		/// <summary>
		/// Clears rows and columns, then defines the 18 nullable string columns that CargaGrid
		/// fills by name. A name here must match the one used there.
		/// </summary>
		private void CreaTmpTabla()
		{
			myTable.Clear() ;
			myTable.Columns.Clear();

			System.Data.DataColumn myDataColumn;

			myDataColumn = new System.Data.DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Inc_Nota";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new System.Data.DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Ticket";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new System.Data.DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Referencia";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new System.Data.DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Est_Nombre";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new System.Data.DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Servicio";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new System.Data.DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Fecha de alta";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);
			
			myDataColumn = new System.Data.DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Guia";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new System.Data.DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "ForaneoLocal";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new System.Data.DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Ide_FechaTermino";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new System.Data.DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Usuario";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new System.Data.DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Progreso";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

            myDataColumn = new System.Data.DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "odi_fechacompromiso";
            myDataColumn.AllowDBNull = true;
            myTable.Columns.Add(myDataColumn);

            myDataColumn = new System.Data.DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "odi_contactodestino";
            myDataColumn.AllowDBNull = true;
            myTable.Columns.Add(myDataColumn);

            myDataColumn = new System.Data.DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "osa_fechasolentrega";
            myDataColumn.AllowDBNull = true;
            myTable.Columns.Add(myDataColumn);

            myDataColumn = new System.Data.DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "FechaEntrega";
            myDataColumn.AllowDBNull = true;
            myTable.Columns.Add(myDataColumn);

            myDataColumn = new System.Data.DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "Id_Entidad";
            myDataColumn.AllowDBNull = true;
            myTable.Columns.Add(myDataColumn);

            myDataColumn = new System.Data.DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "Ide_Latitud";
            myDataColumn.AllowDBNull = true;
            myTable.Columns.Add(myDataColumn);

            myDataColumn = new System.Data.DataColumn();
            myDataColumn.DataType = System.Type.GetType("System.String");
            myDataColumn.ColumnName = "Ide_Longitud";
            myDataColumn.AllowDBNull = true;
            myTable.Columns.Add(myDataColumn);
			
		}

		private void CargacboEstatus()
		{


			string lsNombre = "";
			// The status text column depends on the language: es-MX reads est_Nombre, and any
			// other value reads Est_Nombre_ES_US.
			if (Session["lang"].ToString() == "es-MX")
				lsNombre = "est_Nombre";
			else
				lsNombre = "Est_Nombre_ES_US";


			oPers.Sentencia =  "selecT id_estatus," +  lsNombre + " as Estatus from fh_Gestion..fh_estatus   with (nolock) where id_estatus in (1,2,3)";
            oPers.Sentencia += " union ";
            oPers.Sentencia += " select '0' as id_estatus,'Todos' as " + lsNombre;

			DataSet dsEstatus = oPers.BuscaInfo();


			cboStatus.DataTextField="Estatus";
			cboStatus.DataValueField = "id_estatus";
			cboStatus.DataSource = dsEstatus;
			cboStatus.DataBind();

		}
		/// <summary>
		/// Returns true when Convert.ToInt32 succeeds, and a null string converts to 0 and counts.
		/// Non-digit text or a value outside the Int32 range returns false.
		/// </summary>
		private bool IsNumeric(string theValue)
		{
			try
			{
				Convert.ToInt32(theValue);
				return true;
			}
			catch
			{
				return false;
			}
		}





		/// <summary>
		/// CargaGrid is called only here, so the grid is filled only when this button is pressed.
		/// </summary>
		private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if (txtBusqueda.Text.Trim().Length >0 )
				cboStatus.SelectedIndex =0;

			CargaGrid(txtBusqueda.Text.Trim().Length >0,  chkBuscaGuia.Checked);
		}

		private void imgDetalle_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{

			// Column 0 must be a DataGridControls.CheckBoxColumn, or the cast throws.
			System.Web.UI.WebControls.DataGridColumn iCol = grIncidencias.Columns[0] ;
			DataGridControls.CheckBoxColumn checkCol = (DataGridControls.CheckBoxColumn) iCol;
			
			
			// Exactly one checked row is accepted; none or several show a message and stop.
			if (checkCol.SelectedIndexes.Length == 0)
			{
				oPers.ShowMessage("Debe seleccionar la Ticket", this);
				return;
			}
            if (checkCol.SelectedIndexes.Length > 1)
			{
				oPers.ShowMessage("Solo puede seleccionar un Ticket", this);
				return;
			}

			int idx = 0;
			foreach(int i in checkCol.SelectedIndexes) 
			{
				idx = i;
				// Cells 1, 2 and 13 of the checked row hold the incident number, reference and
				// entity, the same session keys set for a single search hit.
				if (grIncidencias.Items[idx].Cells[1].Text !=null)
				{
					Session["Noincidencia"] = grIncidencias.Items[idx].Cells[1].Text;
					Session["NoReferencia"] = grIncidencias.Items[idx].Cells[2].Text;
					Session["Entidad"] = grIncidencias.Items[idx].Cells[13].Text;
				}
			}

			if (Session["Noincidencia"] !=null)
			{
				// Only a positive incident number redirects; Convert.ToInt32 throws on non-numeric
				// cell text.
				if(Session["Noincidencia"] !=null && Convert.ToInt32(Session["Noincidencia"].ToString()) >0 )
					Response.Redirect("fh_incidenciadetalle_Clientes.aspx");
			}
			
		}

		protected void grIncidencias_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Header)
			{
				// Every header cell, the last one included, takes its text from GetHeader by
				// column index, page type name and grid ID.
				for (int i=0; i < e.Item.Cells.Count; i++)
				{
					e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), grIncidencias.ID);
				}
			}
		}

		protected void grIncidencias_SelectedIndexChanged(object sender, System.EventArgs e)
		{

		}

		private void grIncidencias_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// A row with one cell, such as a pager row spanning the grid, has no cell 1 or 13 and
			// is skipped.
			if(e.Item.Cells.Count != 1)
			{
				Session["Noincidencia"] = e.Item.Cells[1].Text;
				Session["Entidad"] = e.Item.Cells[13].Text;
			}
		}

		protected void imgLocalizacion_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			System.Web.UI.WebControls.DataGridColumn iCol = grIncidencias.Columns[0] ;
			DataGridControls.CheckBoxColumn checkCol = (DataGridControls.CheckBoxColumn) iCol;


			// The same rule applies here: exactly one checked row is accepted.
			if (checkCol.SelectedIndexes.Length == 0)
			{
				oPers.ShowMessage("Debe seleccionar la Ticket", this);
				return;
			}
			if (checkCol.SelectedIndexes.Length > 1)
			{
				oPers.ShowMessage("Solo puede seleccionar un Ticket", this);
				return;
			}

			int idx = 0;
			foreach(int i in checkCol.SelectedIndexes) 
			{
				idx = i;
					// Cell 14 carries the map link built in CargaGrid, and it goes into session
					// before the popup opens.
					Session["Ide_Latitud"] = grIncidencias.Items[idx].Cells[14].Text; // Latitud;
					Session["Noincidencia"] = grIncidencias.Items[idx].Cells[1].Text;


                    // An empty cell stops here with a message naming the ticket, and no popup is
                    // opened.
                    if(Session["Ide_Latitud"].ToString()=="")
                    {

                        oPers.ShowMessage("El Ticket " + Session["Noincidencia"].ToString().Trim() + " no tiene coordenadas para su localización",this);
                        return;

                    }

			}
			
			// The popup is opened by a startup script when the page renders, not by a server
			// redirect, so this page stays in place.
			this.Page.RegisterStartupScript("Onclick",
				"<script Language='javascript'>window.open('FH_RsltDetIncidencia.aspx','Localizacion','width=1000,height=700,Location=NO,Menubar=NO,Status=NO,Toolbar=NO')</script>");
			
		}


	}
}
