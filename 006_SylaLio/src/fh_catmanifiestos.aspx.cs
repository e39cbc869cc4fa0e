/*
 * Lists delivery manifests in a paged grid and lets the user pick one, search by id, open it for
 * editing, mark it finished, or download it as a PDF built from an Excel template. The selected
 * manifest id and current grid page live in session keys NoManifiesto and PaginaCab. The grid's
 * command and paging events set them, and the button handlers read them. Page_Load rebuilds the
 * grid on every request, before any click handler runs. SQL text is built in the shared strSQL
 * field and executed through the oPers helper.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


namespace SylaLio
{
	/// <summary>
	/// Descripción breve de fh_catmanifiestos.
	/// </summary>
	public partial class fh_catmanifiestos : System.Web.UI.Page
	{
		/// <summary>
		/// Seeds the selection and the page with 0 only on the first request, so later postbacks
		/// keep what the user chose. Session keys sServidor and sBase must already be set, or
		/// ToString throws.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
		{
			lbTitulo.Text="Manifiestos";
			lbMensaje.Text="";
			if(!this.Page.IsPostBack)
			{
				Session.Add("NoManifiesto",0);//Variable q guarda id del manifiesto seleccionado
				Session.Add("PaginaCab",0);
			}
			CargaGrid(Session["sServidor"].ToString(),Session["sBase"].ToString(),(txtBusqueda.Text.Trim().Length>0));
		}


		#region Web Form Designer generated code
		/// <summary>
		/// Events must be wired before base.OnInit so the handlers exist when postback events are
		/// raised.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		string strSQL = "";
		clsPersOrdenDistribucion oPers = new clsPersOrdenDistribucion();

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.fxlPdf = new FlexCel.Render.FlexCelPdfExport();
			this.GrManifiestos.ItemCommand += new System.Web.UI.WebControls.DataGridCommandEventHandler(this.GrManifiestos_ItemCommand);
			this.GrManifiestos.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.GrManifiestos_PageIndexChanged);
			this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
			this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
			this.imgTerminaServicio.Click += new System.Web.UI.ImageClickEventHandler(this.imgTerminaServicio_Click);
			this.imgGenManifiesto.Click += new System.Web.UI.ImageClickEventHandler(this.imgGenManifiesto_Click);
			this.imgBuscar.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscar_Click);

		}
		#endregion

		protected System.Web.UI.HtmlControls.HtmlForm Form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DataGrid GrManifiestos;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton imgNuevo;
		protected System.Web.UI.WebControls.ImageButton imgEdit;
		protected System.Web.UI.WebControls.ImageButton imgTerminaServicio;
		protected System.Web.UI.WebControls.ImageButton imgGenManifiesto;
		protected System.Web.UI.WebControls.TextBox txtBusqueda;
		protected System.Web.UI.WebControls.ImageButton imgBuscar;
		protected System.Web.UI.WebControls.ImageButton imgMuestraTodo;
		protected System.Web.UI.WebControls.Label lbMensaje;
		protected FlexCel.Render.FlexCelPdfExport fxlPdf;
		protected System.Web.UI.WebControls.Label lblEstatus;

		/// <summary>
		/// TryParse leaves 0 on failure, so text like 12a or an empty box gives 0 rather than an
		/// exception.
		/// </summary>
		private int IdBusqueda()
		{
			int liIdManifiesto;
			int.TryParse(txtBusqueda.Text.Trim(), out liIdManifiesto);
			return liIdManifiesto;
		}

		/// <summary>
		/// The session value is either the int 0 or a grid cell's text, so it is turned into a
		/// string and parsed. Anything non-numeric yields 0.
		/// </summary>
		private int IdManifiesto()
		{
			int liIdManifiesto;
			int.TryParse(Session["NoManifiesto"].ToString().Trim(), out liIdManifiesto);
			return liIdManifiesto;
		}

		/// <summary>
		/// Builds the manifest query, binds it to the grid, then restores the saved page index and
		/// binds again.
		/// </summary>
		private void CargaGrid(string fsServidor,string fsBase,bool Filtrado)
		{
			System.Data.Odbc.OdbcConnection myConnection;
			System.Data.Odbc.OdbcDataAdapter Adapter;
			DataSet ds=null; 
			string Pagina="";
			string registros="";

			strSQL="select ma_clave as  NoManifiesto, id_manifiesto , convert(char(12),ma_fecha,113) as Fecha, TV_Descripcion as Unidad, Zon_Nombre as Zona,Est_Nombre, " ;
			strSQL+=" ltrim(rtrim(per_Nombre))+' '+ltrim(rtrim(per_Paterno))+' '+ltrim(rtrim(per_Materno)) as Operador," ;
			// Any id_tipoenvio other than 0, 1 or 2 leaves TipoEnvio null.
			strSQL+=" case id_tipoenvio when 0 then 'LOCAL' when 1 then 'FORANEO' when 2 then 'LOCAL/FORANEO' end as TipoEnvio"; 
			strSQL+=" from fhl..FH_Manifiesto m"; 
			strSQL+=" inner join fh_gestion..FH_TransporteUnidad ut on ut.id_unidadtransporte = m.id_unidadtransporte" ; 
			strSQL+=" inner join fh_gestion..fh_estatus e on m.id_estatus=e.id_estatus" ; 
			strSQL+=" inner join fh_gestion..FH_TipoVehiculo tv on tv.id_tipovehiculo = ut.id_tipovehiculo"; 
			strSQL+=" inner join fh_gestion..FH_ZonaEntrega ze on m.id_zona=ze.id_zona";  
			strSQL+=" inner join fh_gestion..fh_persona p on p.id_persona=m.ID_Persona" ; 
			// There is no WHERE clause yet, so the filter joins the ON condition of the last inner
			// join. For an inner join this drops the same rows a WHERE would.
			if(Filtrado)
				strSQL=strSQL + " and id_manifiesto= " + IdBusqueda();
			strSQL+=" order by id_manifiesto";
			
			
			oPers.Servidor = Session["sservidor"].ToString();
			oPers.Sentencia = strSQL;
			ds = oPers.BuscaInfo(); 
			GrManifiestos.DataSource =ds; 
			// The first bind is needed so that PageCount reflects the new data before the saved
			// index is checked.
			this.DataBind();
			Pagina=Session["PaginaCab"].ToString();
			if (Pagina==""){
				Session.Add("PaginaCab","0");
				Pagina="0";
			}
			// Keeps the saved index inside the grid. With 3 pages, a saved 1 stays 1, a saved 3
			// becomes 2, and a saved 5 exceeds PageCount, so the current index is left as it was.
			// With 0 pages, a saved 0 stays 0, because the decrement needs PageCount above 0.
			if (System.Convert.ToInt32(Pagina)<=GrManifiestos.PageCount){
				if (System.Convert.ToInt32(Pagina)==GrManifiestos.PageCount && GrManifiestos.PageCount>0){
					GrManifiestos.CurrentPageIndex = System.Convert.ToInt32(Pagina)-1;
				}else{
					GrManifiestos.CurrentPageIndex =	System.Convert.ToInt32(Pagina);
				}
			}
			this.DataBind();
			lbTitulo.Text="Manifiestos";

		}


		private void GrManifiestos_ItemCommand(object source, System.Web.UI.WebControls.DataGridCommandEventArgs e)
		{
			// Rows with a single cell, such as a pager row spanning the grid, are skipped. Other
			// rows give the manifest id from cell 7 and the status text from cell 6, so these
			// positions must follow the grid's column layout.
			if (e.Item.Cells.Count!= 1)
			{
				Session["NoManifiesto"] = e.Item.Cells[7].Text;
				lblEstatus.Text = e.Item.Cells[6].Text;
			}
        
		}

		private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Resets the selection to 0 before leaving for the edit page, so no earlier pick
			// carries over.
			Session["NoManifiesto"]=0;
			Response.Redirect("fh_ManifiestoCabEdit.aspx");
		}

		private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if(Session["NoManifiesto"]!=null)
			{
				
				// 0 is the no-selection value seeded by Page_Load and imgNuevo_Click.
				if(Session["NoManifiesto"].ToString()== "0")
					oPers.ShowMessage("Debe seleccionar un manifiesto a editar",this);
				else
				{
					HttpContext context = HttpContext.Current;
					// Context items last for the current request, which Server.Transfer keeps.
					// This way the status text reaches the edit page without going through the
					// session.
					context.Items.Add("Estatus", lblEstatus.Text);
					Server.Transfer("fh_ManifiestoCabEdit.aspx");
				}
			}
			else
				lbMensaje.Text = "Seleccione primero el manifiesto a editar";
			
		}

		private void imgBuscar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if(txtBusqueda.Text.Trim().Length > 0)
			{
				lbMensaje.Text="";
				strSQL="select * from fh_gestion..FH_Manifiesto where id_Manifiesto=" + IdBusqueda() ;
				// Reloads the grid filtered by the search text. An empty box skips this and leaves
				// the unfiltered list that Page_Load already bound.
				CargaGrid(Session["sServidor"].ToString(),Session["sBase"].ToString(),true);
			}

		}

		private void GrManifiestos_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			// The new index is stored before reloading, because CargaGrid reads the page from
			// session. The reload passes false, so the list shown is unfiltered.
			Session["PaginaCab"] = e.NewPageIndex;
			CargaGrid(Session["sServidor"].ToString(),Session["sBase"].ToString(),false);
			
		}

		/// <summary>
		/// Fills the Excel template with the selected manifest's header and detail rows. It saves
		/// the result, plus a PDF copy, under the site root with the manifest id in the file name,
		/// then sends the PDF as a download.
		/// </summary>
		private void imgGenManifiesto_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			
			string sDirApli;
			DataSet ds=null;

			//consultamos los datos del encabezado del manifiesto
			strSQL="select m.ma_clave as  NoManifiesto, convert(char(12),ma_fecha,113) as Fecha, Unt_Nombre as Unidad,";
			strSQL+=" Zon_Nombre as Zona,Est_Nombre, m.id_persona,m.id_UnidadTransporte as Unidad, m.id_Zona,";
			strSQL+=" ltrim(rtrim(isnull(upper(p.Per_Nombre),'')))+' '+ltrim(rtrim(isnull(upper(p.Per_Paterno),'')))+' '+ltrim(rtrim(isnull(upper(p.Per_Materno),''))) as Operador,";
			strSQL+=" ltrim(rtrim(isnull(upper(p1.Per_Nombre),'')))+' '+ltrim(rtrim(isnull(upper(p1.Per_Paterno),'')))+' '+ltrim(rtrim(isnull(upper(p1.Per_Materno),''))) as Montacarguista,"; 
			strSQL+=" ltrim(rtrim(isnull(upper(p2.Per_Nombre),'')))+' '+ltrim(rtrim(isnull(upper(p2.Per_Paterno),'')))+' '+ltrim(rtrim(isnull(upper(p2.Per_Materno),''))) as Auxiliar,";
			strSQL+=" ltrim(rtrim(isnull(upper(p3.Per_Nombre),'')))+' '+ltrim(rtrim(isnull(upper(p3.Per_Paterno),'')))+' '+ltrim(rtrim(isnull(upper(p3.Per_Materno),''))) as supervisor";
			strSQL+=" from fhl..FH_Manifiesto m "; 
			strSQL+=" inner join fh_gestion..FH_TransporteUnidad ut on ut.id_unidadtransporte = m.id_unidadtransporte " ; 
			strSQL+=" inner join fh_gestion..fh_estatus e on m.id_estatus=e.id_estatus " ; 
			strSQL+=" inner join fh_gestion..FH_ZonaEntrega ze on m.id_zona=ze.id_zona " ; 
			strSQL+=" left outer join fh_gestion..FH_persona p on m.id_persona=p.id_persona " ;
			strSQL+=" left outer join fh_gestion..FH_persona p1 on m.id_Montacarguista=p1.id_persona" ; 
			strSQL+=" left outer join fh_gestion..FH_persona p2 on m.id_auxiliar=p2.id_persona" ; 
			strSQL+=" left outer join fh_gestion..FH_persona p3 on m.id_supervisor=p3.id_persona" ; 
			strSQL=strSQL + " where m.id_manifiesto=" + IdManifiesto();
			
			oPers.Sentencia = strSQL;
			ds = oPers.BuscaInfo(); 
			// The template addresses its data by table name, so the header table is renamed
			// cabecera here and the detail table ManDet below.
			ds.Tables[0].TableName = "cabecera";
			
			sDirApli="c:/Webfhplantillas/Manifiesto.xls";

			FlexCel.Report.FlexCelReport fr = new FlexCel.Report.FlexCelReport();
			fr.AddTable(ds);

			//Consultamos los datos del detalle del manifiesto
			strSQL="select id_incidencia as Ticket,md.id_ordendistribucion as NoOrden,fhl.dbo.NombreCte(id_incidencia) as RazonSocial,fhl.dbo.DirCte(id_incidencia) as Direccion from FH_ManifiestoDetalle md";
			strSQL+=" inner join ordendistribucion od on od.id_ordendistribucion=md.id_ordendistribucion";
			strSQL= strSQL + " where id_Manifiesto=" + IdManifiesto();
			oPers.Sentencia = strSQL;
			DataSet ds2= oPers.BuscaInfo();
			ds2.Tables[0].TableName = "ManDet";
			fr.AddTable(ds2);
			
			// BookCount is passed to the template with the value 0.
			fr.SetValue("BookCount", 0);
			byte[] docto=null;
		
			// ReadWrite sharing lets the template open even while another handle has it open.
			using(FileStream fsIn = new FileStream(sDirApli, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))  
			{
				using(FileStream fsOut = new FileStream(Server.MapPath("/") +  "Manifiesto" + IdManifiesto() + ".xls" , FileMode.Create))
				{
					fr.Run(fsIn, fsOut);
				}
				fsIn.Close();
			}
			
			
			// The Excel file written by Run is reopened, and its active sheet is exported to the
			// PDF stream.
			fxlPdf.Workbook = new FlexCel.XlsAdapter.XlsFile();
			fxlPdf.Workbook.Open(Server.MapPath("/") + "Manifiesto" + IdManifiesto() + ".xls");
	
			using(System.IO.FileStream fsCopia = new System.IO.FileStream(Server.MapPath("/") + "Manifiesto" + IdManifiesto() + ".pdf" , System.IO.FileMode.Create))
			{
				int n = fxlPdf.Workbook.ActiveSheet;
				try
				{
					fxlPdf.BeginExport(fsCopia);
					fxlPdf.ExportSheet();
					fxlPdf.EndExport();
				}
				catch(System.Exception ex)
				{
					// If the export fails, the message goes to the label, and execution still goes
					// on to read the PDF file.
					lbMensaje.Text = "No se genero el documento: " + ex.Message;
				}
				finally{}
	       
				// The exporter is disposed after one use. InitializeComponent creates a new one
				// for each request's page instance.
				fxlPdf.Dispose();
				fxlPdf = null;
				fsCopia.Close();

				using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
				{

					using (System.IO.FileStream fs = System.IO.File.Open(Server.MapPath("/") + "Manifiesto" + IdManifiesto() + ".pdf", System.IO.FileMode.Open))
					{
						// The file's bytes are read into the memory stream's buffer, and ToArray
						// copies them out as the response body.
						ms.SetLength(fs.Length);
						fs.Read(ms.GetBuffer(), 0, (int)fs.Length);
						docto=ms.ToArray() ;
						fs.Close();
					}
				}
			}     

			// Content-Length comes from the byte array read above. The download name is always
			// manifiesto.pdf, whatever the manifest id.
			Response.Clear();
			Response.AddHeader("Content-Disposition", "attachment; filename=manifiesto.pdf" );
			Response.AddHeader("Content-Length", docto.Length.ToString());
			Response.ContentType = "application/pdf";
			
			Response.BinaryWrite(docto);
			Response.End();
			fr.ClearConnections();


		}

		private void imgTerminaServicio_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{

			string lsSQL=""; 
         
			oPers.Servidor = Session["sServidor"].ToString();
			// Sets status 3 on the selected manifest. A result above 0 is reported as success;
			// otherwise the text returned through lsSQL is appended to the failure message.
			oPers.Sentencia="update fh_manifiesto set id_estatus=3 where id_manifiesto =" + IdManifiesto();
			if(oPers.EjecutaSQL(ref lsSQL) > 0)
				oPers.ShowMessage("Manifiesto actualizado",this);
			else
				oPers.ShowMessage("No se actualizo el manifiesto " + lsSQL,this);

		}

	}
}
