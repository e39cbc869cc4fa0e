/*
 * Shows the detail steps of the incident whose number is held in session, as a grid with two
 * columns: a step name and a completion mark. Page_Load adds that number to the title and calls
 * CargaGrid. CargaGrid first reads an access base for the session's entity and person. It then
 * builds one SQL statement from the incident's detail steps, adding tracking-status rows from the
 * session base with a union when that access base is set. The rows are copied into myTable, shaped
 * by CreaTmpTabla, and bound to the grid, whose header texts come from oPers.GetHeader. The thread
 * culture is taken from the session "lang" value in both InitializeCulture and Page_Load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
	/// <summary>
	/// Descripción breve de fh_IncidenciaDetalle.
	/// </summary>
	public class fh_IncidenciaDetalle : System.Web.UI.Page
	{
		private string strSQL="";
		/// <summary>
		/// Holds only the rows shown in the grid; CreaTmpTabla empties it and rebuilds its columns
		/// before each fill.
		/// </summary>
		private DataTable myTable= new DataTable("Servicio");
        /// <summary>
        /// Used for messages and grid header text; queries run through a separate instance created
        /// in CargaGrid.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid grDetalleIncidencias;
        protected System.Web.UI.WebControls.ImageButton imgRegresa;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Poner aquí el código de usuario para inicializar la página
            oPers.DataBase = "FH_GESTION";
			// Appends the incident number after a space to whatever text the label already has.
			this.lbTitulo.Text +=" "+Session["Noincidencia"].ToString();
			// The grid is bound before the culture lines below run, so binding relies on the
			// culture already applied in InitializeCulture.
			CargaGrid();			
            if (Session["lang"] != null)
                if (Session["lang"].ToString() != "")
                {
                    // An unknown culture name makes CultureInfo throw; the user gets a message and
                    // the rest of the method is skipped.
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

        /// <summary>
        /// Runs early in the page life cycle, so the session language reaches the thread before
        /// controls and resources are loaded.
        /// </summary>
        protected override void InitializeCulture()
        {
            if (Session["lang"] != null)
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


		#region Código generado por el Diseñador de Web Forms
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: esta llamada es requerida por el Diseñador de Web Forms .NET.
			//
			InitializeComponent();
			// InitializeComponent runs first so the return button's click handler is attached
			// during base initialization.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Método necesario para admitir el Diseñador. No se puede modificar
		/// el contenido de este método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
            this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
		}
		#endregion
		private void CargaGrid()
		{
		    DataSet ds;
			DataRow myRow;
			clsPersLorraVio clsPers= new clsPersLorraVio();
            clsPers.Servidor = Session["sservidor"].ToString();
            clsPers.DataBase="FH_GESTION";
            // Reads acc_base for the session's entity and person; its first value decides whether
            // tracking rows from another database are added.
            clsPers.Sentencia = "select a.acc_base from fh_personaacceso pa with (nolock)";
			clsPers.Sentencia+=" inner join fh_acceso a with (nolock) on pa.id_acceso=a.id_acceso";
            clsPers.Sentencia += " inner join fh_persona p with (nolock) on p.id_persona=pa.id_entidad1";
            clsPers.Sentencia += " where id_entidad1=" + Session["entidad"].ToString() + " and pa.id_persona=" + Session["id_persona"].ToString();
			DataSet dsBase=clsPers.BuscaInfo();
            // The inner select gives one row per grouped step; the outer select wraps it as a
            // derived table, which the branches below close and order.
            strSQL = "select * from (select ide.id_incidencia as ticket, Ide_FechaInicio, Ide_FechaTermino, isnull(Prc_Nombre,'') as Prc_Nombre,' ' as avance,ide.ide_secuencia  ";
			strSQL+=" from fh_gestion..fh_incidenciadetalle ";
            strSQL+=" ide with (nolock) left outer join fh_gestion..fh_procesogrupodetalle pgd with (nolock) on ide.id_proceso=pgd.id_proceso ";
            strSQL += " inner join  fh_gestion..fH_Proceso pg with (nolock) on ide.id_proceso=pg.id_proceso ";
            strSQL = strSQL + " where ide.id_incidencia=" + Session["Noincidencia"].ToString() + " group by ide.id_incidencia, Ide_FechaInicio, Ide_FechaTermino,Prc_Nombre,ide.ide_secuencia ";
            
            // Empty acc_base closes the derived table as TT and runs against FH_GESTION; otherwise
            // the query stays open for the union and runs against the session base.
            if (dsBase.Tables[0].Rows[0][0].ToString().Trim().Length > 0)
                clsPers.DataBase = Session["sBase"].ToString();
            else
                strSQL += " ) TT order by ide_secuencia,ide_fechatermino";
		    
            if (dsBase.Tables[0].Rows[0][0].ToString().Trim().Length > 0)
            {
                     if(dsBase.Tables[0].Rows[0][0].ToString().Trim().Length>0)
				clsPers.DataBase=Session["sBase"].ToString();		
				strSQL+=" union all ";
                // Each union branch shapes tracking statuses like detail rows: ticket 0, start set
                // to now, the tracking date as end, the status wrapped in an HTML list item, and
                // sequence 20 for ordering.
                strSQL += " select 0 as ticket,getdate() as Ide_FechaInicio,Fecha as Ide_FechaTermino,'<ul type=square><li>'+status+'</li></ul>' as prc_Nombre,' ' as avance,20 as ide_secuencia";
                strSQL = strSQL + " from " + Session["sBase"].ToString().Trim() + "..solicitudserviciodistribucion ssd  with (nolock) ";
                strSQL = strSQL + " inner join " + Session["sBase"].ToString().Trim() + "..SeguimientoGuias sg  with (nolock) on ltrim(rtrim(ssd.Sod_Guia))=ltrim(rtrim(sg.guia ))";
                strSQL = strSQL + " where Id_Incidencia=" + Session["Noincidencia"].ToString();
				strSQL+=" union all";
                strSQL += " select 0 as ticket,getdate() as Ide_FechaInicio,Fecha_Actualizacion as Ide_FechaTermino,'<ul type=square><li>'+status+'</li></ul>' as prc_Nombre,' ' as avance,20 as ide_secuencia";
                strSQL = strSQL + " from " + Session["sBase"].ToString().Trim() + "..solicitudserviciodistribucion ssd  with (nolock) ";
                strSQL = strSQL + " inner join " + Session["sBase"].ToString().Trim() + "..histseguimientoguias hsg  with (nolock) on ltrim(rtrim(ssd.sod_guia))=ltrim(rtrim(hsg.guia )) ";
                strSQL = strSQL + " where Id_Incidencia=" + Session["Noincidencia"].ToString() + ") todos order by ide_secuencia,ide_fechatermino;";
            }
		    clsPers.Sentencia=strSQL;
		    ds=clsPers.BuscaInfo();
			// With no rows nothing is bound and the grid's visibility is left as it was.
			if(ds.Tables[0].Rows.Count>0)
			{
				DataTable dtTab= ds.Tables[0];
				CreaTmpTabla();
				foreach(DataRow oRow in ds.Tables[0].Rows)
				{
					myRow=myTable.NewRow();
					myRow["Prc_Nombre"]=oRow["Prc_Nombre"].ToString();
					// Example: a step with both dates gets the check image, while one whose end is
					// NULL gets an empty cell. Tracking rows always have a start date, so only
					// their date decides.
					myRow["Avance"]=(oRow["Ide_FechaInicio"]!=System.DBNull.Value &&oRow["Ide_FechaTermino"]!=System.DBNull.Value)?
						"<IMG alt='' src='images/accept.png'>":"";
					myTable.Rows.Add(myRow);
				}
				
				grDetalleIncidencias.Visible =true;
				
				grDetalleIncidencias.DataSource=myTable.DefaultView;
				// Binds the whole page, which includes the grid with its new data source.
				this.DataBind();
			}

		}

        private void imgDetalle_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
	    }

		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Server.Transfer keeps the session values and leaves the browser URL unchanged.
			Server.Transfer("fh_detalleIncidencias.aspx");
		}

		/// <summary>
		/// Both string columns allow null, and their names must match the keys written in
		/// CargaGrid.
		/// </summary>
		private void CreaTmpTabla()
		{
			myTable.Clear();   
			myTable.Columns.Clear();
			DataColumn nwColumn =new System.Data.DataColumn();
			
			nwColumn=new DataColumn();
			nwColumn.DataType=System.Type.GetType("System.String");
			nwColumn.ColumnName="Prc_Nombre";
			nwColumn.AllowDBNull=true;
			myTable.Columns.Add(nwColumn);

			nwColumn=new DataColumn();
			nwColumn.DataType=System.Type.GetType("System.String");
			nwColumn.ColumnName="Avance";
			nwColumn.AllowDBNull=true;
			myTable.Columns.Add(nwColumn);

			

		}
		protected void grDetalleIncidencias_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			if(e.Item.ItemType==ListItemType.Header)
			{
				for(int i=0;i<e.Item.Cells.Count;i++)
				{
					// Each header cell's text is looked up by column index, the page's ToString
					// result and the grid ID, replacing the text the grid produced.
					e.Item.Cells[i].Text=oPers.GetHeader(i,this.ToString(),grDetalleIncidencias.ID);
				}
			}
		}
	}
}
