/*
 * Shows one of two scanned-item reports, picked by the "rpt" query-string value, in a paged grid,
 * and exports the same data as an Excel download built from a template. Page_Load sets the title
 * and button text from that value, stores it in session, points oPers at the server and database
 * held in session, and loads the grid on the first request only. Paging reloads the grid, and
 * header cells get their text from oPers.GetHeader. ImExcel_Click runs the stored procedure again
 * through oPers, fills a FlexCel template and streams the workbook back. The culture comes from
 * session "lang".
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data;
using System.Data.OleDb;
using System.Data.Odbc;
using FlexCel.Report;
using FlexCel.XlsAdapter;

using FlexCel.Core;
using System.IO;

using System.Web.Services;


namespace SylaLio
{
	public class FH_ConsultaScaneados : System.Web.UI.Page
	{
		/// <summary>
		/// One instance per page request. Servidor and DataBase are assigned
		/// again on each load before any query runs.
		/// </summary>
		clsPersLorraVio oPers = new clsPersLorraVio();
		FlexCel.Core.ExcelFile Xls = null; 
		/// <summary>
		/// Holds the latest query result for this request only, since a new page instance serves
		/// each request.
		/// </summary>
		private DataSet DsScaneados;
		string strSql = "";
		/// <summary>
		/// Template path, set only when the button text matches one of the two report names.
		/// </summary>
		string lsExcel;
		string lsDirPlantillas = "c:/SylaLioPlantillas";

		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.DataGrid GrScaneados;
		protected System.Web.UI.WebControls.Button cmdScaneados;
		protected System.Web.UI.WebControls.ImageButton ImExcel;
		protected System.Web.UI.WebControls.Button button1;
		protected System.Web.UI.WebControls.Button button2;

		protected void Page_Load(object sender, System.EventArgs e)
		{
			// Introducir aquí el código de usuario para inicializar la página
			 //Estos renglones son aplicables a todas la pantallas
			lbTitulo.Text = oPers.GetHeader(0,this.ToString(),"lbTitulo" + Request.QueryString["rpt"].ToString().Trim());

			// The button text doubles as the report selector: CargaGrid and ImExcel_Click compare
			// it with exactly "Scaneados Pallet" or "Scaneados Caja", and any other value binds
			// nothing.
			cmdScaneados.Text = Request.QueryString["rpt"].ToString().Trim();
			// GrScaneados_ItemDataBound reads this session value to build its header lookup key.
			Session.Add("sReporte",cmdScaneados.Text);

			// These must be set before CargaGrid below, because the Caja branch queries through
			// oPers.
			oPers.Servidor = Session["sServidor"].ToString();
			oPers.DataBase = Session["sbase"].ToString();

			
			// On postbacks the grid is not queried here; the paging handler reloads it when the
			// page changes.
			if (!IsPostBack)
			{
				//Funciones que se cargan en el evento inicial de la pantalla(Catálogos, Combos y consulta de información)
				CargaGrid();
			}

			string idioma= Session["lang"] == null ? null : Session["lang"].ToString();
			//Idioma seleccionado por el usuario
			if (idioma != null)
			{
				if (Session["lang"] == null) Session.Add("lang", idioma);
				if (idioma != "")
				{
					try
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(idioma);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(idioma);
					}
					catch 
					{
						oPers.ShowMessage("Idioma no soportado",this);
						return;
					}
				}
			}		

		}
		#region Idioma
		/// <summary>
		/// Runs before Page_Load, so the culture set here covers control creation for the whole
		/// request.
		/// </summary>
		protected override void InitializeCulture() 
		{
			////Seleccion de idioma en el menú
			string idioma= Session["lang"] == null ? null : Session["lang"].ToString();
			if (idioma!=null) 
			{
				if (idioma != "")
				{
					try
					{
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(idioma);
						System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(idioma);
					}
					catch 
					{
						oPers.ShowMessage("Idioma no soportado",this);
						return;
					}
				}
			}

		}
		#endregion

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: esta llamada es exigida por el Diseñador de Web Forms ASP.NET.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Método necesario para admitir el Diseñador, no se puede modificar
		/// el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{
		this.GrScaneados.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.GrScaneados_PageIndexChanged);
		this.ImExcel.Click += new System.Web.UI.ImageClickEventHandler(this.ImExcel_Click);
		
		}
		#endregion

		protected void GrScaneados_ItemDataBound(object sender, DataGridItemEventArgs e)
		{
			if(e.Item.ItemType == ListItemType.Header)
			{
				for (int i=0;i<e.Item.Cells.Count;i++)
				{
						// The key joins the report name and grid ID, e.g. "Scaneados Caja" +
						// "GrScaneados" gives "Scaneados CajaGrScaneados", and each column index i
						// picks its own header text.
						e.Item.Cells[i].Text=oPers.GetHeader(i,this.ToString(),Session["sReporte"].ToString().Trim() + GrScaneados.ID);  
				}
			}
		}

		private void GrScaneados_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			// The DataGrid needs its data source again after the index changes, so CargaGrid
			// re-runs the query for the new page.
			GrScaneados.CurrentPageIndex = e.NewPageIndex;
			CargaGrid();
		}
		private void CargaGrid()
		{
			if (cmdScaneados.Text == "Scaneados Pallet")
			{
				// Builds an ODBC connection from the session server and database plus the
				// credentials in appSettings "UsuarioBaseDatos" and "ContrasenaBaseDatos".
				string strProvider = "Driver={SQL Server}; Server=" + Session["sServidor"].ToString().Trim() + "; Database=" + Session["sbase"].ToString().Trim()+ "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
				strSql = "exec sp_WebRptPalletScaneados";

				OdbcConnection myConnection = new OdbcConnection(strProvider);
				OdbcDataAdapter myCommand = new OdbcDataAdapter(strSql, myConnection);
				myConnection.Open();

				DsScaneados = new DataSet();
				// 7200 seconds, so the procedure may run for up to two hours.
				myCommand.SelectCommand.CommandTimeout = 7200;
				// The table name "Consulta" matches the value stored in session "lsDataset", which
				// the export uses as the FlexCel table name.
				myCommand.Fill(DsScaneados, "Consulta");
				myConnection.Close();
				DataTable dt = DsScaneados.Tables["Consulta"];

				GrScaneados.Visible = true;
				GrScaneados.DataSource = dt.DefaultView;
				// Page.DataBind binds every control on the page, the grid included.
				DataBind();
				Session["lsDataset"] = "Consulta";
				lsExcel = lsDirPlantillas + "/FH_WebRpt_PalletScaneados.es-MX.xls";
			}

			if (cmdScaneados.Text == "Scaneados Caja")
			{
				oPers.Sentencia = "exec sp_WebRptCajasScaneadas";

				DsScaneados = oPers.BuscaInfo();
				// Bound to the whole DataSet with no DataMember, so the grid shows its first
				// table.
				GrScaneados.DataSource = DsScaneados;
				GrScaneados.Visible = true;
				DataBind();
				Session["lsDataset"] = "Consulta";
				lsExcel = lsDirPlantillas + "/FH_WebRpt_CajaScaneados.es-MX.xls";
			}

		}

		protected void ImExcel_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			
			// The export queries again because DsScaneados from the earlier request is gone.
			if (cmdScaneados.Text == "Scaneados Pallet")
			{
				oPers.Sentencia = "exec sp_WebRptPalletScaneados";

				DsScaneados = oPers.BuscaInfo();
				lsExcel = lsDirPlantillas + "/FH_WebRpt_PalletScaneados.es-MX.xls";
			}
			if (cmdScaneados.Text == "Scaneados Caja")
			{
				oPers.Sentencia = "exec sp_WebRptCajasScaneadas";

				DsScaneados = oPers.BuscaInfo();
			
				lsExcel = lsDirPlantillas + "/FH_WebRpt_CajaScaneados.es-MX.xls";
			}

			// A result with no tables ends the click without sending a file.
			if  (DsScaneados.Tables.Count==0) return ;

			FlexCelReport fr = new FlexCelReport();
			fr.AddTable(Session["lsDataset"].ToString(),DsScaneados.Tables[0]);    

			fr.SetValue("BookCount",0);
		   
			byte[] result= null ;

			// FileShare.ReadWrite lets the template open even while another process holds it for
			// writing.
			using (Stream templateStream =  new FileStream(lsExcel, FileMode.Open, FileAccess.Read,FileShare.ReadWrite))
			{
				using (MemoryStream resultStream = new MemoryStream())
				{
					// Reads the template, fills it with the "Consulta" rows and BookCount, and
					// writes the workbook into memory.
					fr.Run(templateStream,resultStream);
					result = resultStream.ToArray();
				}
			}
			Response.Clear();
			// The download is named after the report, e.g. "Scaneados Pallet.xls".
			Response.AddHeader("Content-Disposition", "attachment; filename=" + cmdScaneados.Text.Trim() + ".xls");
			Response.AddHeader("Content-Length", result.Length.ToString());
			Response.ContentType = "application/excel";
			Response.BinaryWrite(result);
			Response.End();

			fr.ClearConnections();
		}
	}
}
