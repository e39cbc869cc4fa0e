/*
 * Shows one incident ticket to a client: its ticket and reference numbers, its saved note, and a
 * grid of its process steps. When the current user has a base-access entry, shipment tracking rows
 * from the FHL database are appended as well. CargaGrid runs a first query to decide which SQL
 * shape to build, runs the combined query, and copies each result row into the in-memory table
 * myTable as HTML-formatted cells. Columns 3 and 4 are shown only to role "5". Culture is set from
 * the session language both before the controls are built and again on load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
	public class fh_IncidenciaDetalle_Clientes : System.Web.UI.Page
	{
		/// <summary>
		/// Holds the SQL text while CargaGrid builds it; it is reset at the start of each call.
		/// </summary>
		private string strSQL="";
		protected System.Web.UI.HtmlControls.HtmlForm form2;
		/// <summary>
		/// Rebuilt by CreaTmpTabla on every grid load; it holds formatted strings only.
		/// </summary>
		System.Data.DataTable myTable = new System.Data.DataTable("Servicio");
		clsPersLorraVio oPers =new clsPersLorraVio();
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.Label LblTicket;
		protected System.Web.UI.WebControls.Label LblRef;
		protected System.Web.UI.WebControls.DataGrid grDetalleIncidencias;
		protected System.Web.UI.WebControls.Panel PnlNotas;
		protected System.Web.UI.WebControls.Label LblTituloNotas;
		protected System.Web.UI.WebControls.TextBox TxtNotas;
		/// <summary>
		/// Se ejecuta con la inicialización de trabajo de página.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Introducir aquí el código de usuario para inicializar la página
			oPers.DataBase="FH_GESTION";
			// Appends the ticket number, in bold, to the label's existing text.
			LblTicket.Text += "<b>" +Session["Noincidencia"].ToString() + "</b>";
			LblRef.Text += "<b> " + Session["NoReferencia"].ToString().Trim() + "</b>";
			Session["Id_persona"]=Session["Id_persona"].ToString();
			// The grid is loaded before the note, and both run on every request, postbacks
			// included.
			this.CargaGrid();
			this.CargaNota();
  
			//Para Dar el Idioma 
			string lsLang=Session["lang"].ToString();
			if (lsLang!=null)
			{
				if (Session["lang"]==null )  Session.Add("lang",lsLang);
				if (lsLang!="") 
				{
					try
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lsLang);
						// CreateSpecificCulture maps a neutral name such as "es" to "es-ES", so
						// dates written into the grid use a specific culture's format.
						System.Threading.Thread.CurrentThread.CurrentCulture  = System.Globalization.CultureInfo.CreateSpecificCulture(lsLang);
					}
					catch
					{
						oPers.ShowMessage("Idioma no soportado",this);
						return;
							
					}
				}

			}
		}
		/// <summary>
		/// Runs before the controls are created, so page resources resolve in the session language.
		/// </summary>
		protected override void InitializeCulture()
		{
			//Para Dar el Idioma 
			string lsLang=Session["lang"].ToString();
			if (lsLang!=null)
			{
				if (lsLang!="") 
				{
					try
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lsLang);
						System.Threading.Thread.CurrentThread.CurrentCulture  = System.Globalization.CultureInfo.CreateSpecificCulture(lsLang);
					}
					catch
					{
						oPers.ShowMessage("Idioma no soportado",this);
						return;
							
					}
				}

			}
		}
		#region Código generado por el Diseñador de Web Forms
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: El Diseñador de Web Forms necesita esta llamada.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Método necesario para admitir el Diseñador. No se puede modificar
		///		el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
		
		}
		#endregion

		//Obtenemos la Nota
		private void CargaNota()
		{
			oPers.Servidor=Session["sservidor"].ToString();
			oPers.DataBase="FH_GESTION";

			oPers.Sentencia = "select inc_nota from fh_gestion..fh_incidencia where id_incidencia=" + Session["Noincidencia"].ToString() ;
			
			// Reads the first row of the result; the query selects by id_incidencia.
			DataSet ds = oPers.BuscaInfo();
			// A database NULL arrives as DBNull, which passes the null test but converts to "", so
			// a missing note leaves the text box as it was.
			if ( ds.Tables[0].Rows[0]["inc_nota"] !=null && ds.Tables[0].Rows[0]["inc_nota"].ToString().Trim()!="")
			{
				TxtNotas.Text= ds.Tables[0].Rows[0]["inc_nota"].ToString().Trim();
			}

		}

		private void CargaGrid()
		{
			strSQL="";
			// A separate helper instance is used here, so its database switch does not affect
			// oPers.
			clsPersLorraVio oPersFH = new clsPersLorraVio();
			oPersFH.Servidor=Session["sservidor"].ToString();
			oPersFH.DataBase="FH_GESTION";

			//Obtiene la Base sBase
			oPersFH.Sentencia = "select a.acc_base from fh_personaacceso pa with (nolock)";
			oPersFH.Sentencia+= " inner join fh_acceso a with (nolock) on pa.id_acceso=a.id_acceso";
			oPersFH.Sentencia+= " inner join fh_persona p with (nolock) on p.id_persona=pa.id_entidad1";
			oPersFH.Sentencia = oPersFH.Sentencia + " where pa.id_persona=" + Session["id_persona"].ToString() ;
			
			DataSet dsFH = oPersFH.BuscaInfo();

			// The tracking of every entity is read from FHL; the session database stays as it is.
			string sBaseSeg="FHL";

			// The inner select is a derived table, and grouping collapses the duplicate rows that
			// the left join to process-group details produces when a process belongs to several
			// groups.
			strSQL="select * from " +
				"(select ide.id_incidencia as ticket, Ide_FechaInicio, Ide_FechaTermino, isnull(Prc_Nombre,'') as Prc_Nombre,' ' as avance," +
				"ide.ide_secuencia, pg.Url_ImgProceso  "+
				" from fh_gestion..fh_incidenciadetalle ide with (nolock) " +
				" left outer join fh_gestion..fh_procesogrupodetalle pgd with (nolock) on ide.id_proceso=pgd.id_proceso " +
				" inner join  fh_gestion..fH_Proceso pg with (nolock) on ide.id_proceso=pg.id_proceso " +
				" where ide.id_incidencia=" + Session["Noincidencia"].ToString() +
				" group by ide.id_incidencia, Ide_FechaInicio, Ide_FechaTermino,Prc_Nombre,ide.ide_secuencia, pg.Url_ImgProceso "  ;

				if (dsFH.Tables[0].Rows.Count>0 && dsFH.Tables[0].Rows[0][0].ToString().Trim().Length>0) oPersFH.DataBase =sBaseSeg;
				else strSQL+=" ) TT order by ide_secuencia,ide_fechatermino";

			if (dsFH.Tables[0].Rows.Count>0 && dsFH.Tables[0].Rows[0][0].ToString().Trim().Length>0) 
			{
				if (dsFH.Tables[0].Rows[0][0].ToString().Trim().Length>0) oPersFH.DataBase =sBaseSeg;
				strSQL+=" union all ";
				// Tracking rows use ticket 0, the current time as start date and sequence 20, so
				// in the final ordering they sit among sequence 20 by their update date. Because
				// the start date is never NULL, they get a checkmark whenever their date is set.
				strSQL+=" select 0 as ticket,getdate() as Ide_FechaInicio,Fecha as Ide_FechaTermino,'<ul type=square><li>'+status+'</li></ul>' as prc_Nombre,' ' as avance,20 as ide_secuencia, '' as Url_ImgProceso";
				strSQL+=" from "+sBaseSeg+"..solicitudserviciodistribucion ssd  with (nolock) ";
				strSQL+=" inner join "+sBaseSeg+"..SeguimientoGuias sg  with (nolock) on ltrim(rtrim(ssd.Sod_Guia))=ltrim(rtrim(sg.guia ))";
				strSQL+=" where Id_Incidencia="+Session["Noincidencia"].ToString();
      
				strSQL+=" union all";
				// Historical tracking entries are added with the same shape, joined on the trimmed
				// guide number.
				strSQL+=" select 0 as ticket,getdate() as Ide_FechaInicio,Fecha_Actualizacion as Ide_FechaTermino,'<ul type=square><li>'+status+'</li></ul>' as prc_Nombre,' ' as avance,20 as ide_secuencia, '' as Url_ImgProceso";
				strSQL+=" from "+sBaseSeg+"..solicitudserviciodistribucion ssd  with (nolock) ";
				strSQL+=" inner join "+sBaseSeg+"..histseguimientoguias hsg  with (nolock) on ltrim(rtrim(ssd.sod_guia))=ltrim(rtrim(hsg.guia )) ";
				strSQL+=" where Id_Incidencia="+Session["Noincidencia"].ToString() +") todos order by ide_secuencia,ide_fechatermino;";

				
			}
			oPersFH.Sentencia = strSQL;
			
			DataSet ds = oPersFH.BuscaInfo();
			if ( ds.Tables[0].Rows.Count > 0) 
			{
  
				DataRow dr;
				DataTable dtExterno = ds.Tables[0];
				// Resets the schema before filling, so reloads on postback do not add columns
				// twice.
				CreaTmpTabla();
  
				foreach (DataRow row in ds.Tables[0].Rows)
				{
    
					dr= myTable.NewRow();
					dr["Prc_Nombre"]=row["Prc_Nombre"].ToString();
					// A step counts as finished only when both start and end dates are present.
					dr["Avance"] =(row["Ide_FechaInicio"]!=System.DBNull.Value  && row["Ide_FechaTermino"]!=System.DBNull.Value)?"<IMG alt='' src='images/Checkmark.png' width='24' height='24'>":"";
					// Builds a small HTML table that shows the process image with the name as alt
					// text, and then the name beside it.
					dr["Url_ImgProceso"] ="<table class='TableGrid'><tr><td align='left'><Img src='" + row["Url_ImgProceso"].ToString().Trim()  + "' align='middle' alt='" + row["Prc_Nombre"].ToString().Trim() +"' width='32' height='32' />" ;
					dr["Url_ImgProceso"]=dr["Url_ImgProceso"]+ "&nbsp;&nbsp;&nbsp;" + row["Prc_Nombre"].ToString().Trim() + "</td></tr></table>"; 
					// Dates become strings in the current culture's format, and a NULL date
					// becomes "".
					dr["Ide_FechaInicio"]=row["Ide_FechaInicio"].ToString().Trim();
					dr["Ide_FechaTermino"]=row["Ide_FechaTermino"].ToString().Trim();
					myTable.Rows.Add(dr);
				}

		
				grDetalleIncidencias.Visible=true;

				grDetalleIncidencias.DataSource = myTable.DefaultView;
				// Any role other than "5" has grid columns 3 and 4 hidden.
				if (Session["sRol"].ToString().Trim() != "5") 
				{
					grDetalleIncidencias.Columns[3].Visible=false;
					grDetalleIncidencias.Columns[4].Visible=false;
				}
				// Binding the page binds the grid too; when the query returns no rows nothing is
				// bound and the grid's visibility is left as it was.
				this.DataBind();
			}

			
		}

		private void imgDetalle_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
		}

		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Server.Transfer runs the other page within the same request, so the browser keeps
			// showing this page's URL.
			Server.Transfer("fh_detalleIncidencias.aspx");
		}

		private void CreaTmpTabla()
		{

			// Rows are cleared before columns, so each call starts from an empty table with the
			// five string columns below.
			myTable.Clear();
			myTable.Columns.Clear();

			//Columns
			DataColumn myDataColumn = new DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Prc_Nombre";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Avance";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);
			
			myDataColumn = new DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Url_ImgProceso";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Ide_FechaInicio";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

			myDataColumn = new DataColumn();
			myDataColumn.DataType = System.Type.GetType("System.String");
			myDataColumn.ColumnName = "Ide_FechaTermino";
			myDataColumn.AllowDBNull = true;
			myTable.Columns.Add(myDataColumn);

		} 

		protected void grDetalleIncidencias_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
		{
			if (e.Item.ItemType == ListItemType.Header)
			{
				//Ubica el nombre de las columnas del grid
				for (int i=0; i<e.Item.Cells.Count; i++)
				{
					e.Item.Cells[i].Text = oPers.GetHeader(i,this.ToString(),grDetalleIncidencias.ID);
				}
			}	
		}
	}
}
