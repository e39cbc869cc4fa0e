/*
 * Serves a report page. On each request, Page_Load either runs the session's saved query through
 * CargaGrid or, when the query string carries a file name in fi, loads one record from an XML file
 * under c:\tmp into the grid. CargaGrid maps the report name in Session["sReporte"] to three
 * things: a FlexCel template path (lsExcel), a data-range name (Session["lsDataset"]) and, for
 * some reports, a code-built table. It then fills dsReporte over ODBC and either streams the
 * filled template through ExportaGridAExcel or binds the rows to GrResultado. Documentos,
 * Movimientos Por Ingeniero, MiamiEntregas and Servicios take their own paths through extra
 * queries, direct cell writes or grouped metric rows in myTable. On requests without fi, the
 * paging and Excel button handlers run only after Page_Load has already rerun CargaGrid from the
 * session values, which is how they find dsReporte and lsExcel filled.
 */
using System;
using System.Data ;
using System.Data.Odbc ;
using System.Data.SqlClient ;
using System.ComponentModel ;
using System.Drawing ;
using System.IO ;
using System.Web ;
using System.Web.SessionState ;
using System.Web.UI ;
using System.Web.UI.WebControls ;
using System.Web.UI.HtmlControls ;
using System.Timers ;

using SylaLio;
using System.Threading;
using System.Globalization;
using FlexCel.XlsAdapter;
using FlexCel.Report;
using FlexCel.Core;

using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Shared;

namespace SylaLio
{
	/// <summary>
	/// Descripción breve de Consulta.
	/// </summary>
	public class Consulta : System.Web.UI.Page
	{
		/// <summary>
		/// Receives the raw rows of the Servicios report, filled under the table name held in
		/// lsTabla; every other report fills dsReporte instead.
		/// </summary>
		private DataSet dsTemp = null ;
		/// <summary>
		/// Holds the tables that ExportaGridAExcel merges into the template. Movimientos Por
		/// Ingeniero and Servicios put a code-built table here, and the general path adds the query
		/// result as table Consulta. CargaGrid rebuilds it on each request, so an export only finds
		/// data after CargaGrid ran in the same request.
		/// </summary>
		private DataSet dsReporte = null ;
		private DataSet dsEntrada = null;
        private String lsDataset = "";
        /// <summary>
        /// Template path chosen by CargaGrid for the current report. An empty value means no
        /// template, which sends CargaGrid to grid binding instead of export. ExportaGridAExcel
        /// opens it as the FlexCel template, and for CalranexReporteRecolecciones it is rewritten
        /// to the output file path.
        /// </summary>
        private String lsExcel = "";
		private ExcelFile Xls = null;
        private TextBox MessageBox = null;
        /// <summary>
        /// Format indices returned by CrearFormatos and passed to aplicaEstilo; they stay 0 until
        /// CrearFormatos has run on the workbook being styled, so styling has to follow that call.
        /// </summary>
        private int xlsRowRojo;
        private int xlsRowRojoFecha;
        private int xlsRowRojoMoneda;
        private int xlsRowAzul;
        private int xlsRowAzulFecha;
        private int xlsRowAzulMoneda;
        private int xlsRowVerde;
        private int xlsRowVerdeFecha;
        private int xlsRowVerdeMoneda;
        protected System.Web.UI.HtmlControls.HtmlForm frmConsulta;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid GrResultado;
        protected System.Web.UI.WebControls.DataGrid GDescarga;
        protected System.Web.UI.WebControls.TextBox Ed_Mensaje;
        protected System.Web.UI.WebControls.ImageButton ImExcel;
        protected System.Web.UI.WebControls.Button button1;
        protected System.Web.UI.WebControls.Button button2;
		/// <summary>
		/// Shared work table named Servicio. CreaTableDGI gives it the nine XML columns for the fi
		/// path, and CreaTmpTabla gives it the metric columns for Servicios, so its column set
		/// depends on which path ran in this request.
		/// </summary>
		private DataTable myTable = new DataTable("Servicio") ;
        private DataTable dtIngeniero = new DataTable();
		/// <summary>
		/// Data helper used throughout the page: each query sets its Sentencia property and then
		/// calls BuscaInfo, and the code reads the first table of the DataSet that comes back.
		/// </summary>
		private clsPersLorraVio oPers = new clsPersLorraVio();
        private ParameterField paramField = new ParameterField();
        private ParameterFields paramFields = new ParameterFields();
        private int SoloRpt = 0;
        /// <summary>
        /// Runs on every request, postbacks included. It needs the Session keys sServidor, sBase,
        /// sReporte and lang, plus sQry when no fi value is given; each is read through ToString(),
        /// so a missing key throws before any output.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e)
		{
			System.Xml.XmlDocument doc=null; 
			System.IO.FileInfo TheFile=null;
			string current = "" ;
			// Every plain BuscaInfo call in this request goes to the session server and database
			// set here.
			oPers.Servidor = Session["sServidor"].ToString() ;
			oPers.DataBase = Session["sBase"].ToString() ;
			// Fallback XML path built from the current hour, minute and second without zero
			// padding, so 9:05:07 gives resp_calranex957.xml. It is read only when fi does not
			// resolve inside c:\tmp, and it is deleted at the end if it exists.
			String xmlNombre = "c:\\tmp\\resp_calranex" + System.DateTime.Now.Hour.ToString()+ System.DateTime.Now.Minute.ToString() + System.DateTime.Now.Second.ToString() + ".xml";

            // Ensures the lsDataset key exists; CargaGrid overwrites it per report and
            // ExportaGridAExcel reads it as the FlexCel table name.
            if (Session["lsDataset"] == null) Session.Add("lsDataset", "");

            // The title comes from oPers.GetHeader, keyed by the page type name and lbTitulo plus
            // the report name. ExportaGridAExcel uses this text as the download file name, and
            // CargaGrid may replace it with the report name before exporting.
            this.lbTitulo.Text = oPers.GetHeader(0, this.ToString(), "lbTitulo" + Session["sReporte"].ToString().Trim());
			if ( Request.QueryString["fi"] == null )
			{
                // Without fi the page runs the saved report, taking server, database, query text
                // and report name from the session.
                CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), Session["sQry"].ToString(), Session["sReporte"].ToString());
			}
			else
			{
				// Adds the nine string columns that the element switch below writes by position,
				// so their order must match the indices used there.
				CreaTableDGI() ;
				
				//Cargamos el archivo XML resultado
				doc = new System.Xml.XmlDocument();

				//Creamos el objeto para la manipulacion de e archivo
				string carpetaTmp = System.IO.Path.GetFullPath("c:\\tmp\\.") + System.IO.Path.DirectorySeparatorChar;
				// Resolves fi against c:\tmp and keeps the file only when the full path still
				// starts with that folder plus the separator. For example, fi = ..\x.xml resolves
				// to c:\x.xml and is rejected, leaving TheFile null.
				string rutaArchivo = System.IO.Path.GetFullPath(System.IO.Path.Combine(carpetaTmp, Request.QueryString["fi"].ToString()));
				if (rutaArchivo.StartsWith(carpetaTmp, StringComparison.OrdinalIgnoreCase))
				{
					TheFile = new System.IO.FileInfo(rutaArchivo) ;
				}

                DataRow  dr = myTable.NewRow();
				// Reads the accepted file or, when fi was rejected, the timestamp-named path in
				// xmlNombre.
				System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(TheFile != null ? TheFile.FullName : xmlNombre);
				// A null XmlResolver stops the reader from fetching external entities or DTDs that
				// the file refers to.
				reader.XmlResolver = null;
				// The whole file produces a single row, so when an element name appears more than
				// once, the last value read wins.
				while (reader.Read()) 
				{
					// Loop through the XML from the document
					System.Xml.XmlNodeType nType = reader.NodeType;

					if (nType == System.Xml.XmlNodeType.Element) 
					{
						// Each known element name maps to a fixed column index from CreaTableDGI,
						// and any other element is ignored. ReadElementContentAsString returns the
						// element's text and moves the reader past it.
						switch (reader.Name)
						{
							case "LocationIdentifier": 
                                dr[0] = reader.ReadElementContentAsString();
								break;
							case "ProductIdentifier": 
                                dr[1] = reader.ReadElementContentAsString();
								break;
							case "FailureAnalysisRequired": 
                                dr[2] = reader.ReadElementContentAsString();
								break;
							case "CountryOfOrigin": 
								dr[3] = reader.ReadElementContentAsString() ;
								break;
							case "DefaultCOOFlag": 
								dr[4] = reader.ReadElementContentAsString() ;
								break;
							case "RoHSCompliant": 
								dr[5] = reader.ReadElementContentAsString() ;
								break;
							case "Notes": 
								dr[6] = reader.ReadElementContentAsString() ;
								break;
							case "PIDErrorMessage": 
								dr[7] = reader.ReadElementContentAsString() ;
								break;
							case "SerialErrorMessage": 
								dr[8] = reader.ReadElementContentAsString() ;
								break;
						}
					}
				}
				reader.Close();
                reader = null;
				// The row is added once, after the loop, so a file with none of the known elements
				// still yields one row of nulls.
				myTable.Rows.Add(dr);
                // Columns are generated from myTable, which holds only the XML columns in this
                // path.
                GrResultado.AutoGenerateColumns = true;
				GrResultado.DataSource = myTable.DefaultView;
				GrResultado.DataBind() ;

				// Both the input file and the fallback file are removed after binding, so a second
				// request with the same fi finds no file to read.
				if (TheFile != null && TheFile.Exists) TheFile.Delete() ; 
				TheFile = null ;
				if (System.IO.File.Exists(xmlNombre))
					System.IO.File.Delete(xmlNombre) ;
			}
			// El siguiente codigo se ubica antes de "Inicia_Componentes"
			// para que se ejecute sin importar si la página se carga por primera 
			// vez
			current = Session["lang"].ToString() ;
			if ( current != null)
			{
				if (Session["lang"] == null) Session.Add("lang",current);
				if ( current != "" )
				{
					try
					{
						// The UI culture takes the name as given, while CreateSpecificCulture
						// turns a neutral name such as es into a specific culture, so number and
						// date formatting always has a region.
						System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(current);
						System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(current);
					}
					catch
					{
						// An unknown culture name shows a message through oPers and stops
						// Page_Load; the grid work above has already been done by then.
						oPers.ShowMessage("Idioma no soportado", this);
						return;
					}
				}
			}
		}

        /// <summary>
        /// InitializeCulture runs early in the page lifecycle, before postback events and
        /// Page_Load, so parsing and formatting during request handling already use the session
        /// language; Page_Load repeats the same setting.
        /// </summary>
        protected override void InitializeCulture()
        {
            string lang = Session["lang"].ToString();
            if ( lang != null)
            {
                if (lang != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {
                        // On an unsupported name the thread keeps its previous culture and the
                        // method returns after showing the message.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{

			// Wires the paging and Excel button handlers before base.OnInit, so they are attached
			// by the time postback events are raised.
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Método necesario para admitir el Diseñador, no se puede modificar
		///		el contenido del método con el editor de código.
		/// </summary>
		private void InitializeComponent()
		{    
			this.GrResultado.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.GrResultado_PageIndexChanged);
            this.ImExcel.Click += new System.Web.UI.ImageClickEventHandler(this.ImExcel_Click);
        }
		#endregion
		/// <summary>
		/// Chooses the template and data names for fsReporte, runs fsQry over ODBC, then exports,
		/// binds the grid or runs one of the special paths. The report checks are independent if
		/// statements, not an else chain, so when more than one matches, the last assignment to
		/// lsTabla, lsExcel and Session["lsDataset"] is the one used.
		/// </summary>
		private void CargaGrid( String fsServidor, String fsBase, String fsQry, String fsReporte )
		{
			// ODBC connection through the SQL Server driver; user and password come from the
			// UsuarioBaseDatos and ContrasenaBaseDatos app settings.
			string conString = "Driver={SQL Server}" +
				"; " + "Server=" + fsServidor +
				"; " + "Database=" + fsBase +
				"; " + "Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            OdbcConnection thisConnection = new OdbcConnection(conString);
            // The adapter receives the query with the ,MostrarAntiguedad marker removed, while
            // fsQry keeps it, so the Scheduledforpickup branch below can still test for the marker
            // when choosing between its two templates.
            OdbcDataAdapter da = new OdbcDataAdapter(fsQry.Replace(",MostrarAntiguedad", ""), thisConnection);
            // The connection opens before the try, so a failed Open skips the finally. Once it is
            // open, the finally closes it even when Response.End ends the request from inside
            // ExportaGridAExcel or MuestraExcel.
            thisConnection.Open();
            try
            {

            dsTemp = new DataSet(); 
            dsReporte = new DataSet();
            String lsTabla = "";
            // Every template path below is this folder plus a file name, and the export opens the
            // file by path, so it must exist when the export runs.
            String ruta_plantilla = "c:/SylaLioPlantillas";
            DataTable dtConsulta;

                // Each matching branch sets lsTabla, Session["lsDataset"] and lsExcel. lsTabla is
                // the DataTable name used only when the Servicios path fills dsTemp.
                // Session["lsDataset"] is the name under which ExportaGridAExcel registers the
                // rows with FlexCel. lsExcel is the template path.
                if (fsReporte == "Reporte Apartado Series")
                {
                    lsTabla = "Inv" ;
                    Session["lsDataset"] = "Inv";
                    this.lsExcel = ruta_plantilla + "/FH_WebRpt_ReporteApartadoSeries.xls";
                }

                if (fsReporte == "Reporte de Reubicaciones")
                {
                    lsTabla = "Inv" ;
                    Session["lsDataset"] = "Inv";
                    this.lsExcel = ruta_plantilla + "/FH_WebRpt_ReportedeReubicaciones.xls";
                }

                if (fsReporte == "ReporteFacturacionDistribucion")
                {
                    lsTabla = "Inv";
                    Session["lsDataset"] = "Inv";
                    this.lsExcel = ruta_plantilla + "/ReporteFacturacionDistribucion.xls";
        		}

                if (fsReporte == "ReporteBWSeries")
                {
                    lsTabla = "Inv";
                    Session["lsDataset"] = "Inv";
                    this.lsExcel = ruta_plantilla + "/ReporteBWSeries.xls";
                }
                
                if (fsReporte == "ReporteMpSeries")
                {
                    lsTabla = "Inv";
                    Session["lsDataset"] = "Inv";
                    this.lsExcel = ruta_plantilla + "/ReporteMPSeries.xls";
                }
                
                if (fsReporte == "ReporteSeries") {
                    lsTabla = "Inv";
                    Session["lsDataset"] = "Inv";
                    this.lsExcel = ruta_plantilla + "/ReporteSeries.xls";
                }
                
                if (fsReporte == "ListaEmpaqueEmbarque")
               {
                    lsTabla = "Inv";
                    Session["lsDataset"] = "Inv";
                    this.lsExcel = ruta_plantilla + "/ListaEmpaqueEmbarque.xls";
                }
                
                if (fsReporte == "OrdenSalidaManual")
                {
                    lsTabla = "Inv";
                    Session["lsDataset"] = "Inv";
                    this.lsExcel = ruta_plantilla + "/OrdenSalidaManual.xls";
                }

                if (fsReporte == "ReporteNotaCarga")
                {
                    lsTabla = "Inv";
                    Session["lsDataset"] = "Inv";
                    this.lsExcel = ruta_plantilla + "/ReporteNotaCarga.xls";
                }

                if (fsReporte == "ReporteDiferencias")
                {
                    lsTabla = "Inv";
                    Session["lsDataset"] = "Inv";
                    this.lsExcel = ruta_plantilla + "/ReporteDiferencias.xls";
                }

                // Beyond choosing the template, this report name makes ExportaGridAExcel write to
                // a timestamped file and then run the row styling in
                // tratamientoCalranexReporteRecolecciones.
                if (fsReporte == "CalranexReporteRecolecciones") {
                    lsTabla = "CalranexReporteRecolecciones";
                    Session["lsDataset"] = lsTabla;
                    this.lsExcel = ruta_plantilla + "/CalranexReporteRecolecciones.xls";
                }
                
                // The Kardex template depends on the session database: one base gets its own file,
                // a second base gets a variant, and all other bases get the generic template. The
                // comparisons uppercase the session value first, so its letter case does not
                // matter.
                if (fsReporte == "Consulta Kardex") {
                    lsTabla = "Kardex" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["sBase"].ToString().ToUpper() != "FH_TALTEDEX")
                    {
                        if (Session["lang"].ToString().Trim() != null)
                        {
                            if (Session["sBase"].ToString().ToUpper() == "FH_GALROLOR")
                            {
                                lsExcel = ruta_plantilla + "/FH_WebRpt_Kardex_Galrolor.xls";
                            }
                            else
                            {
                                lsExcel = ruta_plantilla + "/FH_WebRpt_Kardex.xls";
                            }
                        }
                        else
                        {
                            lsExcel = ruta_plantilla + "/FH_WebRpt_Kardex.es-MX.xls";
                        }
                    }
                    else
                    {
                        lsExcel = ruta_plantilla + "/kardex_Taltedex.xls";
                    }
                }

                if (fsReporte == "Consulta E/S") {
                    lsTabla = "EntSal" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        lsExcel = ruta_plantilla + "/FH_WebRpt_EntradasSalidas.xls";
                    }
                    else
                    {
                        lsExcel = ruta_plantilla + "/FH_WebRpt_EntradasSalidas.es-MX.xls";
                    }
                }

                if (fsReporte == "Inventario") {
                    lsTabla = "Inv" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        lsExcel = ruta_plantilla + "/FH_WebRpt_Inventario.xls";
                    }
                    else
                    {
                        lsExcel = ruta_plantilla + "/FH_WebRpt_Inventario.es-MX.xls";
                    }
                }

                if (fsReporte == "Consumo") {
                    lsTabla = "Consumos" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        lsExcel = ruta_plantilla + "/FH_WebRpt_Consumos.xls";
                    }
                    else
                    {
                        lsExcel = ruta_plantilla + "/FH_WebRpt_Consumos.es-MX.xls";
                    }
                }

                // The template for this report also depends on the session database, compared in
                // upper case, so one base gets the Nuevo layout and all others the standard one.
                if (fsReporte == "Antigüedad de Inventario") {
                    lsTabla = "Antiguedad" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["sBase"].ToString().ToUpper() == "FH_QUABEZA")
                    {
                        if (Session["lang"].ToString().Trim() != null)
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_AntiguedaddeInventarioNuevo.xls";
                        }
                        else
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_AntiguedaddeInventarioNuevo.es-MX.xls";
                        }
                    }
                    else
                    {
                        if (Session["lang"].ToString().Trim() != null)
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_AntiguedaddeInventario.xls";
                        }
                        else
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_AntiguedaddeInventario.es-MX.xls";
                        }
                    }
                }

                if (fsReporte == "Ent. vs Sal.") {
                    lsTabla = "EntVSSal" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_EntradasvsSalidas.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_EntradasvsSalidas.es-MX.xls";
                    }
                }

                if (fsReporte == "Inv. Por Modelo Pantalon") {
                    lsTabla = "InvPorTalla" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorTallaPant.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorTallaPant.es-MX.xls";
                    }
                }

                if (fsReporte == "Inv. Por Modelo Pantalon Corto") {
                    lsTabla = "InvPorTalla" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorTallaPantCorto.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorTallaPantCorto.es-MX.xls";
                    }
                }

                if (fsReporte == "Inv. Por Modelo Camisa") {
                    lsTabla = "InvPorTalla" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorTallaCamisa.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorTallaCamisa.es-MX.xls";
                    }
                }

                if (fsReporte == "Orden de Salida") {
                    lsTabla = "Salidas" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosSalida.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosSalida.es-MX.xls";
                    }
                }

                // This report compares the session database without ToUpper, so its letter case
                // must match exactly for the scanning variant to be chosen.
                if (fsReporte == "Cajas Scan") {
                    lsTabla = "Consulta" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        if (Session["sBase"].ToString() == "FH_ZENSATEC")
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_ScaneoZensatec.es-MX.xls";
                        }
                        else
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_CajaScaneados.es-MX.xls";
                        }
                    }
                    else
                    {
                        if (Session["sBase"].ToString() == "FH_ZENSATEC")
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_ScaneoZensatec.es-MX.xls";
                        }
                        else
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_CajaScaneados.es-MX.xls";
                        }
                    }
                }

                if (fsReporte == "Pallet Scan") {
                    lsTabla = "Consulta" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_PalletScaneados.es-MX.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_PalletScaneados.es-MX.xls";
                    }
                }

                if (fsReporte == "Reporte Tipo3 Detallado")	{
                    lsTabla = "Consulta" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_Tipo3Detallado.es-MX.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_Tipo3Detallado.es-MX.xls";
                    }
                }

                if (fsReporte == "Reporte Tipo3")	{
                    lsTabla = "Consulta" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_Tipo3.es-MX.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_Tipo3.es-MX.xls";
                    }
                }

                // Servicios also adds the metric columns to myTable through CreaTmpTabla. The
                // grouping loop further down writes into those columns, so this call must come
                // first.
                if (fsReporte == "Servicios") {
                    lsTabla = "Servicio";
                    Session["lsDataset"] = lsTabla;
                    if (Session["lang"].ToString().Trim() != null) {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServicioDetallado.xls";
                    }
                    else {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServicioDetallado.es-MX.xls";
                    }
                    CreaTmpTabla() ;
                }

                if (fsReporte == "Orden de Salida Remision") {
                    lsTabla = "Remision" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosRemision.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosRemision.es-MX.xls";
                    }
                }

                if (fsReporte == "Orden de Entrada") {
                    lsTabla = "ServicioEntradas";
                    Session["lsDataset"] = lsTabla;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntrada.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntrada.es-MX.xls";
                    }
                }

                if (fsReporte == "Entradas Concentrado") {
                    lsTabla = "ServicioEntradas";
                    Session["lsDataset"] = lsTabla;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        if (Session["sBase"].ToString() == "FH_GALROLOR")
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntradaDetallado_galrolor.xls";
                        }
                        else
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntrada.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntrada.es-MX.xls";
                    }
                }

                // The first check gives one database its own template outright; among the
                // remaining bases, one gets a product variant and the others the detailed
                // template.
                if (fsReporte == "Entradas Detallado") {
                    lsTabla = "ServicioEntradas";
                    Session["lsDataset"] = lsTabla;
                    if (Session["sBase"].ToString() != "SKYWEB")
                    {
                        if (Session["lang"].ToString().Trim() != null)
                        {
                            if (Session["sBase"].ToString() == "FH_GALROLOR")
                            {
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntradaDetallado_galrolorProducto.xls";
                            }
                            else
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntradaDetallado.xls";
                        }
                        else
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntradaDetallado.es-MX.xls";
                        }
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntradaDetallado_Sky.xls";
                    }
                }

                if (fsReporte == "Orden de salida Agrupado") {
                    lsTabla = "ServicioSalidas";
                    Session["lsDataset"] = lsTabla;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_OrdenSalida.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_OrdenSalida.es-MX.xls";
                    }
                }

                if (fsReporte == "Orden de Salida Detallado") {
                    lsTabla = "ServicioSalidas";
                    Session["lsDataset"] = lsTabla;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        // The session key here is spelled sBAse; ASP.NET session keys are matched
                        // without regard to case, so it reads the same value as sBase.
                        if(Session["sBAse"].ToString()=="FH_GALROLOR")
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_OrdenSalidaDetallado_Galrolor.es-Mx.xls";
                        else
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_OrdenSalidaDetallado.xls";
                    }
                    else
                    {
                        if(Session["sBAse"].ToString()=="FH_GALROLOR")
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_OrdenSalidaDetallado_Galrolor.es-Mx.xls";
                        else
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_OrdenSalidaDetallado.es-Mx.xls";
                    }
                }

                if (fsReporte == "Concentrado de ServiciosR2") {
                    lsTabla = "Servicio";
                    Session["lsDataset"] = lsTabla;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServicioConcentradoR2.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServicioConcentradoR2.es-Mx.xls";
                    }
                }
                
                // These base checks run in sequence. The third assigns the generic template to
                // every base except the first two, and the fourth then overwrites it for its own
                // base, so that check has to stay after the generic one.
                if (fsReporte == "Inventario por Localidad2") {
                    lsTabla = "EntSal" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        if (Session["sBase"].ToString().ToUpper() == "FH_DALROTRO")
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorLocalidad.Dalrotro.xls";
                        }
                        if (Session["sBase"].ToString().ToUpper() == "FH_QUABEZA")
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorLocalidad.Quabeza.xls";
                        }
                        if ((Session["sBase"].ToString().ToUpper().Trim().ToUpper() != "FH_QUABEZA")&&(Session["sBase"].ToString().ToUpper().Trim() != "FH_DALROTRO"))
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorLocalidad.es-MX.xls";
                        }
                        if (Session["sBase"].ToString().ToUpper() == "FH_CISCOTELMEX")
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorLocalidad.ciscotelmex.xls";
                        }
                     }
                    SoloRpt = 1;
                }
                if (fsReporte == "Inventario Existencias") {
                    lsTabla = "EntSal" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null) {
                        if (Session["sBase"].ToString().ToUpper() == "FH_DALROTRO") {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorLocalidad.Dalrotro.xls";
                        }
                        if (Session["sBase"].ToString().ToUpper() == "FH_QUABEZA") {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorLocalidad.Quabeza.xls";
                        }
                        if ((Session["sBase"].ToString().ToUpper().Trim().ToUpper() != "FH_QUABEZA") &&
                            (Session["sBase"].ToString().ToUpper().Trim() != "FH_DALROTRO"))
                            {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorLocalidad.es-MX.xls";
                        }

                        if (Session["sBase"].ToString().ToUpper() == "FH_CISCOTELMEX") {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_InvPorLocalidad.ciscotelmex.xls";
                        }

                        // Inventario Existencias repeats the same sequence and adds a fifth
                        // base-specific override at the end, which likewise replaces the generic
                        // template for its base.
                        if (Session["sBase"].ToString().ToUpper() == "FH_CALRANEX") {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_Inventario_Existencias.xls";
                        }
                    }
                     SoloRpt = 1;
                }
                if ( fsReporte == "Pick Slip")
                {
                    lsTabla = "PickSlip" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_PickSlip.xls";
                    }
                    SoloRpt = 1;
                }
                
                if ( fsReporte == "MaximoMinimo")
                {
                    lsTabla = "Max" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_MaximoMinimo.xls";
                    }
                    SoloRpt = 1;
                }

                // The Spanish template is chosen only when the session language is exactly es-MX;
                // any other value, an empty one included, gets the default template.
                if (fsReporte == "Weekly") {
                    lsTabla = "servicio" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        if (Session["lang"].ToString().Trim() != "es-MX")
                        {
                            lsExcel = ruta_plantilla + "/FH_WebRpt_WeeklyRMA.xls";
                        }
                        else
                        {
                            lsExcel = ruta_plantilla + "/FH_WebRpt_WeeklyRMA.es-Mx.xls";
                        }
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_WeeklyRMA.es-Mx.xls";
                    }
                }


                if (fsReporte == "Entradas Concentrado Afectado") {
                    lsTabla = "ServicioEntradas" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntradaConcentradoAfectado.es-MX.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntradaConcentradoAfectado.xls";
                    }
                }
                
                if (fsReporte == "Salidas Detallado Afectado") {
                    lsTabla = "ServicioEntradas" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosSalidaDetalladoAfectado.es-MX.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosSalidaDetalladoAfectado.xls";
                    }
                }
                
                // Here the es-MX comparison picks the Spanish template and every other language
                // gets the default file.
                if (fsReporte == "Salidas Concentrado Afectado") {
                    lsTabla = "ServicioEntradas" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        if (Session["lang"].ToString().Trim() == "es-MX")
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosSalidaConcentradoAfectado.es-MX.xls";
                        }
                        else
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosSalidaConcentradoAfectado.xls";
                        }
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosSalidaConcentradoAfectado.xls";
                    }
                }
                
                if (fsReporte == "Entradas Detallado Afectado") {
                    lsTabla = "ServicioEntradas" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntradaDetalladoAfectado.es-MX.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_ServiciosEntradaDetalladoAfectado.xls";
                    }
                }
                
                if (fsReporte == "Entradas ABC") {
                    lsTabla = "ServicioEntradas" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_EntradasABC.es-MX.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_EntradasABC.xls";
                    }
                }
                
                // Recolecciones uses one template regardless of language or database.
                if (fsReporte == "Recolecciones") {
                    lsTabla = "Recoleccion" ;
                    Session["lsDataset"] = lsTabla ;
                    this.lsExcel =  ruta_plantilla + "/Asset Recovery.xls";
                }
                
                if (fsReporte == "Recolecciones Detallado") {
                    lsTabla = "Consulta" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_Recolecciones.xls";
                    }
                    else
                    {
                        this.lsExcel = ruta_plantilla + "/FH_WebRpt_Recolecciones.es-MX.xls";
                    }
                }

                // For one base, GeneraArchivo first writes two workbooks into the site root and
                // binds links to them. The general path below skips the automatic export for that
                // same base, so those links remain the page's output.
                if (fsReporte == "Facturacion") {
                    lsTabla = "SalidaF" ;
                    Session["lsDataset"] = lsTabla ;
                    if (Session["lang"].ToString().Trim() != null)
                    {
                        if (Session["sBase"].ToString().ToUpper() == "FH_QUABEZA") {
                            GeneraArchivo();
                        }
                        if (Session["lang"].ToString().Trim() != null)
                        {
                            lsExcel = ruta_plantilla + "/FH_WebRpt_FacturacionWMS.es-MX.xls";
                        }
                        else
                        {
                            lsExcel = ruta_plantilla + "/FH_WebRpt_FacturacionWMS.xls";
                        }
                    }
                }

                // Packing List and Pick List store the report name in Session["IdReporte"], adding
                // the key when it is missing, and register a startup script that opens
                // GeneraARchivo.aspx in a small new window. They do not run the query or bind the
                // grid here.
                if (fsReporte == "Packing List") {
                    if (Session["IdReporte"] == null) {
                        Session.Add("IdReporte", fsReporte);
                    } else Session["IdReporte"] = fsReporte;
                    System.Text.StringBuilder sb;
                    sb = new System.Text.StringBuilder();
                    sb.Append("<script language='javascript'>");
                    sb.Append("window.open('GeneraARchivo.aspx','_blank','width=200,height=100');");
                    sb.Append("</script>");
                    ClientScript.RegisterStartupScript(this.GetType(), "JSScript", sb.ToString());
                }
                else if (fsReporte == "Pick List") {
                    if (Session["IdReporte"] == null) {
                        Session.Add("IdReporte", fsReporte);
                    } else Session["IdReporte"] = fsReporte;
                    System.Text.StringBuilder sb;
                    sb = new System.Text.StringBuilder();
                    sb.Append("<script language='javascript'>");
                    sb.Append("window.open('GeneraARchivo.aspx','_blank','width=200,height=100');");
                    sb.Append("</script>");
                    ClientScript.RegisterStartupScript(this.GetType(), "JSScript", sb.ToString());
                }
                else {

                    // The template is picked first by the session entity id and then by database.
                    // An entity that matches none of the checks leaves lsExcel empty, which sends
                    // the rows to the grid instead of a download. Session["Entidad"] must exist,
                    // because it is read through ToString().
                    if (fsReporte == "Diferencias de Escaneo") {
                        lsTabla = "Escaneo" ;
                        Session["lsDataset"] = lsTabla ;
                        if (Session["Entidad"].ToString() == "2679") {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_DiferenciasEscaneo_Dalrotro.es-MX.xls";
                        }
                        if (Session["Entidad"].ToString() == "2742") {
                            if (Session["lang"].ToString().Trim() != null)
                            {
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_DiferenciasEscaneo.es-MX.xls";
                            }
                            else
                            {
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_DiferenciasEscaneo.xls";
                            }
                        }
                        if (Session["Entidad"].ToString() == "2711") {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_DiferenciasEscaneoGalrolor.es-MX.xls";
                        }
                        // This check reads the same session value under the spelling sBASE and
                        // runs last, so for its base it overrides any template chosen from the
                        // entity id.
                        if (Session["sBASE"].ToString().ToUpper().ToUpper() == "FH_QUABEZA") {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_DiferenciasEscaneo_QUABEZA.xls";
                        }
                        SoloRpt = 1;
                    }

                    if (fsReporte == "Diferencia de Bolsas") {
                        lsTabla = "Bolsa" ;
                        Session["lsDataset"] = lsTabla ;
                        if (Session["lang"].ToString().Trim() != null)
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_DiferenciasEscaneoBolsa.es-MX.xls";
                        }
                        else
                        {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_DiferenciasEscaneoBolsa.xls";
                        }
                        SoloRpt = 1;
                    }
                    
                    // Both facturación variants register their rows as Facturacion and differ only
                    // in the template file.
                    if ( fsReporte == "Facturacion_Detallado" ) {
                        lsTabla = "Facturacion" ;
                        Session["lsDataset"] = lsTabla ;
                        this.lsExcel = ruta_plantilla + "/FacturacionDetallado.xls";
                    }
                    
                    if ( fsReporte == "Facturacion_Concentrado" ) {
                        lsTabla = "Facturacion" ;
                        Session["lsDataset"] = lsTabla ;
                        this.lsExcel =  ruta_plantilla + "/FacturacionConcentrado.xls";
                    }
                    
                    // EndsWith lets any report name ending in this phrase reach the branch, so
                    // prefixed names share it.
                    if ( fsReporte.EndsWith("Inventario Antigüedad") ) {
                        lsTabla = "Inventario" ;
                        Session["lsDataset"] = lsTabla ;
                        if (Session["lang"].ToString().Trim() != null)
                        {
                            lsExcel = ruta_plantilla + "/FH_WebRpt_InventarioAntiguedad.es-MX.xls";
                        }
                        else
                        {
                            lsExcel = ruta_plantilla + "/FH_WebRpt_InventarioAntiguedad.xls";
                        }
                    }

                    // Documentos does not use the ODBC result. It reads the connection details of
                    // a document database from fh_gestion..fh_acceso, searches that database's
                    // DOCUMENTS table and builds link buttons. The Excel button is hidden because
                    // this path leaves nothing for ExportaGridAExcel.
                    if ( fsReporte.Equals("Documentos") ) {
                        oPers.Sentencia = "select * from fh_gestion..fh_acceso with (nolock) where acc_base='DOCUFY'" ;
                        DataSet dsAcceso = oPers.BuscaInfo() ;
                        // When no access row exists, nothing is bound and only the Excel button is
                        // hidden.
                        if ( dsAcceso.Tables[0].Rows.Count > 0 ) {
                            conString = "server='" + dsAcceso.Tables[0].Rows[0]["acc_servidor"].ToString().Trim() +   
                                "'; user id='" + dsAcceso.Tables[0].Rows[0]["acc_usuario"].ToString().Trim() +  
                                "'; password='" + dsAcceso.Tables[0].Rows[0]["acc_password"].ToString().Trim() +   
                                "'; database='Docufy'";
                            // A separate SqlClient connection is opened and handed to oPers
                            // together with a transaction. The search runs under that transaction,
                            // which is rolled back at the end because the block only reads.
                            SqlConnection thisConnection2 = new SqlConnection(conString);
                            thisConnection2.Open();
                            oPers.Coneccion = thisConnection2;
                            SqlTransaction mySqlTransaction = thisConnection2.BeginTransaction();
                            oPers.Transaccion = mySqlTransaction;
                            oPers.Sentencia = "SELECT keywords  AS Doc,  RTRIM(VirtualPath) + RTRIM(path) Ruta,Creation_date,REPLACE(title, 'Dictamen ', '') as doctype ,'' Dummy, doctype TipoDoc,format" ;
                            oPers.Sentencia += " FROM DOCUMENTS" ;
                            // Title or keywords must contain the document text from
                            // Session["DocumentoDocuFy"], and keywords must contain a bar followed
                            // by the client text from Session["ClienteDocuFy"]. Both values pass
                            // through EscapaSql because they sit inside quoted LIKE patterns.
                            oPers.Sentencia += " WHERE ((title LIKE '%" + EscapaSql(Session["DocumentoDocuFy"].ToString().Trim()) + "%') or (Keywords LIKE '%" + EscapaSql(Session["DocumentoDocuFy"].ToString().Trim()) + "%')) AND (keywords LIKE '%|" + EscapaSql(Session["ClienteDocuFy"].ToString().Trim()) + "%')";  
                            if (Session["sQry"] != null) {
                                // A one-character sQry has its commas removed, so a lone comma
                                // becomes empty and the date filter is skipped. Otherwise the
                                // value must hold two comma-separated bounds for the BETWEEN; a
                                // value without a comma leaves qry with one element and qry[1]
                                // throws.
                                if (Session["sQry"].ToString().Trim().Length == 1) Session["sQry"] = Session["sQry"].ToString().Replace(",", "");
                                if (Session["sQry"].ToString().Trim().Length > 0) {
                                    char[] delimiter1;
                                    string[] qry;
                                    delimiter1 = new char[1] { ',' };
                                    qry = Session["sQry"].ToString().Trim().Split(delimiter1);
                                    oPers.Sentencia += " and (Creation_date between '" + EscapaSql(qry[0].Trim()) + "' and '" + EscapaSql(qry[1].Trim()) + "')";
                                }
                            }

                            DataSet myDataSet = oPers.BuscaInfo(mySqlTransaction, thisConnection2);

                            // i1 pairs each result row with the grid item at the same position in
                            // the second loop.
                            int i1=0;
                            // DTdocs is what the grid shows. Its Documento column is bound empty
                            // and is filled afterwards with one LinkButton per row.
                            DataTable DTdocs = new DataTable("DocsDocufy") ;
                            DataColumn column;
                            column = new DataColumn() ;
                            column.ColumnName = "Documento" ;
                            column.DataType = System.Type.GetType("System.String") ;
                            DTdocs.Columns.Add(column) ;

                            column = new DataColumn() ;
                            column.ColumnName = "Fecha" ;
                            column.DataType = System.Type.GetType("System.DateTime") ;
                            DTdocs.Columns.Add(column) ;
                            
                            column = new DataColumn() ;
                            column.ColumnName = "Tipodedocumento" ;
                            column.DataType = System.Type.GetType("System.String") ;
                            DTdocs.Columns.Add(column) ;

                            column = new DataColumn();
                            column.ColumnName = "FormatArchivo";
                            column.DataType = System.Type.GetType("System.String");
                            DTdocs.Columns.Add(column);

                            foreach (DataRow dr in myDataSet.Tables[0].Rows) {
                                DataRow dr1 = DTdocs.NewRow();
                                dr1["Documento"] = ""; 
                                // The creation date is turned to text and parsed back under the
                                // same thread culture, which is the one set from the session
                                // language.
                                dr1["Fecha"] = DateTime.Parse(dr["creation_date"].ToString());
                                dr1["Tipodedocumento"] = dr["doctype"].ToString();
                                dr1["FormatArchivo"] = dr["format"].ToString();
                                DTdocs.Rows.Add(dr1);
                            }
                            this.GrResultado.DataSource = DTdocs.DefaultView;
                            this.GrResultado.DataBind();

                            // GrResultado.Items is indexed by position, so this loop relies on the
                            // grid having one item per result row, in the same order as DTdocs.
                            foreach (DataRow dr in myDataSet.Tables[0].Rows)
                            {
                                System.Web.UI.WebControls.LinkButton linkb = new LinkButton();
                                linkb.Text = dr["Doc"].ToString();
                                if (!(dr["Ruta"] == System.DBNull.Value) )
                                {
                                    // The first character of Ruta is dropped before it is joined
                                    // to acc_URL with a slash, so a base U and a Ruta of /a/b.pdf
                                    // give U/a/b.pdf. A null Ruta leaves the link without a click
                                    // script, and an empty string makes Remove throw.
                                    linkb.OnClientClick = "Navigate('" + dsAcceso.Tables[0].Rows[0]["acc_URL"].ToString().Trim() + "/" + dr["Ruta"].ToString().Trim().Remove(0, 1) + "')";
                                }
                                // The buttons are added after DataBind, so they are not part of
                                // the bound data and exist only in this rendering of the grid.
                                GrResultado.Items[i1].Cells[0].Controls.Add(linkb);
                                i1++;
                            }

                            // Rollback ends the transaction opened for the search before the
                            // connection is closed.
                            mySqlTransaction.Rollback();
                            thisConnection2.Close();
                        }
                        this.ImExcel.Visible = false;
                    } else {
                        // Runs the session query through oPers, then writes one output row per
                        // unit of Cantidad. Each row gets a TagSalida suffix made of two counters,
                        // and that tag is looked up as a factory serial in OrdenEntradaDetalle.
                        if (fsReporte.Equals ("Movimientos Por Ingeniero")) {
                            DataSet myDataSet = null;
                            oPers.Sentencia = Session["sQry"].ToString() ;
                            DataSet dsDataset = oPers.BuscaInfo();
                            // GeneraTablaIngeniero supplies the output columns, several of which
                            // reject nulls.
                            DataTable dtMovimientos = GeneraTablaIngeniero();
                            String Job = "";
                            String Ticket = "";
                            String Clave = "";
                            String Producto = "";
                            // ticketCant numbers the units within the current run and jobCant
                            // counts product changes within a ticket; both start at 1.
                            int ticketCant = 1;
                            int jobCant = 1;
                            // Job and Producto are seeded from the first row, so its first unit
                            // counts as a continuation and gets counters 1 and 1.
                            if (dsDataset.Tables[0].Rows.Count > 0)
                            {
                                Job = dsDataset.Tables[0].Rows[0]["Ticket"].ToString();
                                Producto = dsDataset.Tables[0].Rows[0]["ClaveProducto"].ToString();
                            }
                            foreach (DataRow dr1 in dsDataset.Tables[0].Rows)
                            {
                                // Cantidad must parse as an integer; zero or a negative value
                                // produces no rows for that source row.
                                for (int i = 0; i < Int32.Parse(dr1["Cantidad"].ToString()); i++)
                                {
                                    DataRow dr = dtMovimientos.NewRow();
                                    dr["Job"] = dr1["Job"].ToString();
                                    dr["Ticket"] = dr1["Ticket"].ToString();
                                    Ticket = dr1["Ticket"].ToString(); 
                                    dr["ClaveProducto"] = dr1["ClaveProducto"].ToString();
                                    Clave = dr1["ClaveProducto"].ToString();
                                    dr["Ingeniero"] = dr1["Ingeniero"].ToString();
                                    dr["FechaEntrega"] = dr1["FechaEntrega"].ToString();
                                    // A new product on the same ticket starts a new job count
                                    // (jobCant + 1, ticketCant 1), and a new product on a new
                                    // ticket resets both to 1; any other case keeps counting. For
                                    // example, TagSalida X with T1/A quantity 2, then T1/B
                                    // quantity 1, gives X11, X12 and X21.
                                    if ((Job == Ticket) && (Producto.Trim() != Clave.Trim()))
                                    {
                                        ticketCant = 1;
                                        jobCant ++;
                                    }
                                    else if ((Job != Ticket) && (Producto.Trim() != Clave.Trim()))
                                    {
                                        jobCant = 1; ticketCant = 1;
                                    }
                                    Producto = Clave ;
                                    Job = Ticket;
                                    dr["TagSalida"] = dr1["TagSalida"].ToString() + jobCant.ToString() + ticketCant.ToString();
                                    // One lookup is made per unit. The CASE turns Almacen 1 and 2
                                    // into RG and R and any other value into NULL, which ToString
                                    // turns into an empty status.
                                    oPers.Sentencia = "Select E.ID_Incidencia, E.ID_OrdenEntrada,";
                                        oPers.Sentencia += "Case ";
                                        oPers.Sentencia += "When e.Almacen = 1 Then 'RG'";
                                        oPers.Sentencia += "When e.Almacen = 2 Then 'R'";
                                        oPers.Sentencia += "End Almacen,";
                                        oPers.Sentencia += "ED.Oed_SerieFAbrica, E.Oen_Fecha from OrdenEntrada E with(nolock) ";
                                        oPers.Sentencia += "inner join OrdenEntradaDetalle ED with(nolock) on E.ID_OrdenEntrada = ED.ID_OrdenEntrada ";
                                        oPers.Sentencia += "where Oed_SerieFAbrica = '" + EscapaSql(dr1["TagSalida"].ToString() + jobCant.ToString() + ticketCant.ToString()) + "'";
                                    myDataSet = oPers.BuscaInfo();
                                    // A match sets both dates from the first matching row's
                                    // Oen_Fecha and the status from its Almacen; no match leaves
                                    // both dates null and sets the status to A.
                                    if (myDataSet.Tables[0].Rows.Count > 0)
                                    {
                                        dr["FechaRetorno"] = myDataSet.Tables[0].Rows[0]["Oen_Fecha"].ToString() ;
                                        dr["FechaCategorizacion"] = myDataSet.Tables[0].Rows[0]["Oen_Fecha"].ToString();
                                        dr["Status"] = myDataSet.Tables[0].Rows[0]["Almacen"].ToString();
                                    } else {
                                        dr["FechaRetorno"] = System.DBNull.Value;
                                        dr["FechaCategorizacion"] = System.DBNull.Value;
                                        dr["Status"] = "A";
                                    }
                                    dtMovimientos.Rows.Add(dr);
                                    ticketCant++;
                                }
                            }
                            // dsReporte is replaced so that this table becomes Tables[0]. The
                            // general fill below then adds the query result as a second table
                            // named Consulta, and the export reads only Tables[0].
                            dsReporte = new DataSet();
                            dsReporte.Tables.Add(dtMovimientos);
                            this.lsExcel = ruta_plantilla + "/FH_WebRptMovIngeniero.xls";
                            Session["lsDataset"] = "Ingeniero";
                            lsTabla = "Ingeniero";
                        }

                        if (fsReporte.EndsWith("Orden de Entrada Detallados")) {
                            this.lsExcel = ruta_plantilla + "/FH_WebRpt_OrdenEntradaDetallado.xls";
                            Session["lsDataset"] = "Consulta" ;
                            lsTabla = "Consulta" ;
                        }

                        if (fsReporte.EndsWith("Inventario FH vs Cliente")) {
                            lsTabla = "Consulta" ;
                            Session["lsDataset"] = lsTabla ;
                            if (Session["lang"].ToString().Trim() != null)
                            {
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_Inventario_vs_Cliente.es-MX.xls";
                            }
                            else
                            {
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_Inventario_vs_Cliente.xls";
                            }
                        }

                        if (fsReporte == "Cliente") {
                            lsTabla = "Consulta" ;
                            Session["lsDataset"] = lsTabla ;
                            if (Session["lang"].ToString().Trim() != null)
                            {
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_Cliente.es-MX.xls";
                            }
                            else
                            {
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_Cliente.xls";
                            }
                        }

                        if (fsReporte.EndsWith("Semanal E/S")) {
                            lsTabla = "Consulta" ;
                            Session["lsDataset"] = lsTabla ;
                            if (Session["lang"].ToString().Trim() != null)
                            {
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_Semanal.es-MX.xls";
                            }
                            else
                            {
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_Semanal.xls";
                            }
                        }
                        
                        if (fsReporte.EndsWith("ReporteRETAS")) {
                            lsTabla = "Inv" ;
                            Session["lsDataset"] = lsTabla ;
                            this.lsExcel = ruta_plantilla + "/ReporteRETAS.xls";
                        }

                        // The table name and template for Servicios Importacion depend on the
                        // session database, with a general template for any base not listed.
                        if (fsReporte.EndsWith("Servicios Importacion")) {
                            if (Session["sBase"].ToString() == "FH_TELBEDOR") {
                                lsTabla = "Servicios" ;
                                Session["lsDataset"] = lsTabla ;
                                this.lsExcel = ruta_plantilla + "/WebRpt_Servicios.xls";
                                SoloRpt = 1;
                            }
                            else {

                                if (Session["sBase"].ToString() == "FH_GALROLOR")
                                {
                                    lsTabla = "Importacion";
                                    Session["lsDataset"] = lsTabla;
                                    this.lsExcel = ruta_plantilla + "/WebRpt_Servicios_ImportacionGALROLOR.xls";
                                    SoloRpt = 1;

                                }
                                else
                                {
                                    if (Session["sBase"].ToString() == "FH_GALDEVIA")
                                    {
                                        lsTabla = "Importacion";
                                        Session["lsDataset"] = lsTabla;
                                        this.lsExcel = ruta_plantilla + "/Reporte de Servicios Galdevia.xls";
                                    }
                                    else
                                    {
                                        lsTabla = "Importacion";
                                        Session["lsDataset"] = lsTabla;
                                        this.lsExcel = ruta_plantilla + "/Servicios_Importacion.xls";
                               
                                    }
                                }
                            }
                        }
                        
                        if (fsReporte.EndsWith("Servicios Importacion Facturado")) {
                            lsTabla = "Servicios" ;
                            Session["lsDataset"] = lsTabla ;
                            this.lsExcel = ruta_plantilla + "/WebRpt_ServiciosFacturado.xls";
                            SoloRpt = 1;
                        }
                        
                        if (fsReporte.EndsWith("LogisticaInversa")) {
                            lsTabla = "Inversa" ;
                            Session["lsDataset"] = lsTabla ;
                            this.lsExcel = ruta_plantilla + "/Logística Inversa.xls";
                            SoloRpt = 1;
                        }

                        // The ,MostrarAntiguedad marker in fsQry selects the variant template and
                        // is then stripped from fsQry. The export for this report reads a second
                        // result table as fechas, so the query has to return two result sets.
                        if (fsReporte.EndsWith("Scheduledforpickup"))
                        {
                            lsTabla = "Schedule";
                            Session["lsDataset"] = lsTabla;
                            if (fsQry.Contains(",MostrarAntiguedad"))
                            {
                                this.lsExcel = ruta_plantilla + "/Scheduled for pickup c.xls";
                            }
                            else
                            {
                                this.lsExcel = ruta_plantilla + "/Scheduled for pickup.xls";
                            }
                            fsQry = fsQry.Replace(",MostrarAntiguedad","");
                            SoloRpt = 1;
                        }
                        
                        // InventariosFH first sets a default table name and template, and one
                        // database then overrides both.
                        if (fsReporte.EndsWith("InventariosFH")) {
                            lsTabla = "Max" ;
                            Session["lsDataset"] = lsTabla ;
                            this.lsExcel = ruta_plantilla + "/FHL_ReporteInventario.xls";
                            SoloRpt = 1;
                            if (Session["sBase"].ToString() == "FH_CALRANEX") 
                            {
                                lsTabla = "SalidaE" ;
                                Session["lsDataset"] = lsTabla ;
                                this.lsExcel = ruta_plantilla + "/InventarioConteo.xls";
                                SoloRpt = 1;
                            }
                        }

                        if (fsReporte.EndsWith("Reporte Servicios")) {
                            lsTabla = "Servicios" ;
                            Session["lsDataset"] = lsTabla ;
                            this.lsExcel = ruta_plantilla + "/WebRpt_Servicios.xls";
                            SoloRpt = 1;
                        }

                        if ( fsReporte.EndsWith("Salidas por Cliente") ) {
                            lsTabla = "Consulta" ;
                            Session["lsDataset"] = lsTabla ;
                            if (Session["lang"].ToString().Trim() != null)
                            {
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_SalidasXClientes.es-MX.xls";
                            }
                            else
                            {
                                this.lsExcel = ruta_plantilla + "/FH_WebRpt_SalidasXClientes.xls";
                            }
                        }

                        // Only Session["lsDataset"] matters for the export here; lsTabla is read
                        // only by the Servicios fill.
                        if(fsReporte == "Pedimento Aduana")
                        {
                            Session["lsDataset"] = "Consulta" ;
                            lsTabla = "impDet" ;
                            this.lsExcel = ruta_plantilla + "/E_S_WMS_Quabeza.xls";
                        }

                        if (fsReporte == "Diferencia Ord. Entrada") {
                            Session["lsDataset"] = "Consulta";
                            lsTabla = "impDet";
                            this.lsExcel = ruta_plantilla + "/ReporteDiferenciasOrden_Entrada.xls";
                        }
                        if(fsReporte == "Diferencia Ord. Salida")
                        {
                            Session["lsDataset"] = "Consulta" ;
                            lsTabla = "impDet" ;
                            if (Session["sBase"].ToString().ToUpper() == "FH_GALROLOR")
                            {
                                lsTabla = "SalidaD";
                                Session["lsDataset"] = lsTabla;
                                this.lsExcel = ruta_plantilla + "/DiferenciasSalidas_Galrolor.xls";
                            }
                            else
                                this.lsExcel = ruta_plantilla + "/ReporteDiferenciasOrden_Salida.xls";
                        }

                        if(fsReporte == "ReporteDiferenciaFechas")
                        {
                            Session["lsDataset"] = "Max" ;
                            lsTabla = "Max" ;
                            this.lsExcel = ruta_plantilla + "/ReporteDiferenciaFechas.xls";
                        }

                        
                        // For one base, this report bypasses the general export. It reruns the
                        // session query, writes a day-grouped summary to the second sheet and a
                        // flat row list to the first sheet of a copy of the template, then streams
                        // the file and returns. Other bases only get the template path and
                        // continue to the general export.
                        if(fsReporte == "MiamiEntregas") {
                            if (Session["sBase"].ToString().ToUpper() == "FH_GALROLOR")
                            {
                                // The raw session text is used here, so the ,MostrarAntiguedad
                                // removal made for the adapter does not apply.
                                oPers.Sentencia = Session["sQry"].ToString();
                                DataSet dsTemp2 = oPers.BuscaInfo();
                                // The true argument lets Save overwrite an existing
                                // MiamiEntregas_.xls.
                                ExcelFile xls = new XlsFile(true);
                                // FlexCel sheet numbers start at 1, so 2 selects the second sheet,
                                // which receives the grouped summary.
                                xls.Open(ruta_plantilla + "\\MiamiEntregas.xls");
                                xls.ActiveSheet = 2;
                                // With no rows, or when the result has no table to count, the
                                // untouched template is saved as MiamiEntregas_.xls and streamed
                                // as it is.
                                try
                                { 
                                    if (!(dsTemp2.Tables[0].Rows.Count > 0))
                                    {
                                        xls.Save(ruta_plantilla + "\\MiamiEntregas_.xls");
                                        MuestraExcel(ruta_plantilla + "\\MiamiEntregas_.xls");
                                        return;
                                    }
                                }
                                catch (Exception)
                                {
                                    xls.Save(ruta_plantilla + "\\MiamiEntregas_.xls");
                                    MuestraExcel(ruta_plantilla + "\\MiamiEntregas_.xls");
                                    return;
                                }
                                // Start rows come from the session: coord2 here and coord1 for the
                                // first sheet. A missing key converts to 0, and each row
                                // increments the row number before writing, so output begins one
                                // row below the stored value.
                                int coord2 = Convert.ToInt32(Session["coord2"]);
                                int masterDia = 0;
                                int masterMes = 0;
                                int masterAnio = 0;
                                string masterCliente = "";
                                string masterCiudad = "";
                                double masterTarifaTotal = 0;
                                double masterPesoKgs = 0;
                                double masterTarifa = 0;
                                // mes and anio from the session are the report period, passed as
                                // the first two numeric arguments of every sp_FHL_RptFacturacion
                                // call below.
                                int mes = Convert.ToInt32(Session["mes"]);
                                int anio = Convert.ToInt32(Session["anio"]);
                                for(int i = 0;i<=dsTemp2.Tables[0].Rows.Count-1;i++)
                                {
                                    // Every source row takes a new sheet row, and a change of day
                                    // takes one more row for the previous day's total line.
                                    coord2++;
                                    int ano = int.Parse(dsTemp2.Tables[0].Rows[i]["RptF_Ano"].ToString().Trim());
                                    int mesE = int.Parse(dsTemp2.Tables[0].Rows[i]["RptF_Mes"].ToString().Trim());
                                    int dia = int.Parse(dsTemp2.Tables[0].Rows[i]["RptF_Dia"].ToString().Trim());
                                    string cliente = dsTemp2.Tables[0].Rows[i]["RptF_RazonSocial"].ToString().Trim().ToUpper();
                                    string ciudad = dsTemp2.Tables[0].Rows[i]["RptF_Ciudad"].ToString().Trim().ToUpper();
                                    string Entidad = dsTemp2.Tables[0].Rows[i]["id_estatus"].ToString().Trim().ToUpper();
                                    // Quotes are doubled because cliente and ciudad are placed in
                                    // quoted procedure arguments. The doubled text is also what
                                    // goes into the sheet and what the next row is compared
                                    // against.
                                    ciudad = ciudad.Replace("'", "''");
                                    cliente = cliente.Replace("'","''");
                                    string ReferenciaE = dsTemp2.Tables[0].Rows[i]["RptF_Odi_Referencia"].ToString().Trim();
                                    double pesoLbs = double.Parse(dsTemp2.Tables[0].Rows[i]["RptF_Peso"].ToString().Trim());
                                    double pesoKgs = double.Parse(dsTemp2.Tables[0].Rows[i]["RptF_PesoKgs"].ToString().Trim());
                                    // A change of day starts a new group. On the first row
                                    // (masterDia 0) only the day label is written, as day/month
                                    // name. On later changes the previous day's total line is
                                    // written on the current row first, then the code moves one
                                    // row down and writes the new day label.
                                    if (masterDia != dia)
                                    {
                                        if (masterDia == 0)
                                        {
                                            if(mesE==1)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Enero");
                                            else if (mesE==2)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Febrero");
                                            else if (mesE==3)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Marzo");
                                            else if (mesE==4)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Abril");
                                            else if (mesE==5)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Mayo");
                                            else if (mesE==6)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Junio");
                                            else if (mesE==7)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Julio");
                                            else if (mesE==8)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Agosto");
                                            else if (mesE==9)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Septiembre");
                                            else if (mesE==10)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Octubre");
                                            else if (mesE==11)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Noviembre");
                                            else if (mesE==12)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Diciembre");
                                        }
                                        else
                                        {
                                            // The day total comes from the same procedure called
                                            // with -888888888 in place of client and city; its
                                            // PesoLbs goes into column 5 of the total line.
                                            oPers.Sentencia = "sp_FHL_RptFacturacion '1','','',";
                                            oPers.Sentencia += anio.ToString().Trim() + ",";
                                            oPers.Sentencia += mes.ToString().Trim();
                                            oPers.Sentencia += ",'" + masterAnio.ToString().Trim() + "','";
                                            oPers.Sentencia += masterMes.ToString().Trim() + "','";
                                            oPers.Sentencia += masterDia.ToString().Trim() + "','-888888888','-888888888',0,";
                                            oPers.Sentencia += Entidad.Trim()+" ";
                                            DataSet ds = oPers.BuscaInfo();
                                            xls.SetCellValue(coord2, 5, double.Parse( ds.Tables[0].Rows[0]["PesoLbs"].ToString().Trim()));
                                            if (masterMes == 1)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Enero  Total");
                                            }
                                            else if (masterMes == 2)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Febrero  Total");
                                            }
                                            else if (masterMes == 3)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Marzo  Total");
                                            }
                                            else if (masterMes == 4)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Abril  Total");
                                            }
                                            else if (masterMes == 5)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Mayo  Total");
                                            }
                                            else if (masterMes == 6)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Junio  Total");
                                            }
                                            else if (masterMes == 7)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Julio  Total");
                                            }
                                            else if (masterMes == 8)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Agosto  Total");
                                            }
                                            else if (masterMes == 9)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Septiembre  Total");
                                            }
                                            else if (masterMes == 10)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Octubre  Total");
                                            }
                                            else if (masterMes == 11)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Noviembre  Total");
                                            }
                                            else if (masterMes == 12)
                                            {
                                                xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Diciembre  Total");
                                            }
                                            coord2++;
                                            if (mesE == 1)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Enero");
                                            else if (mesE == 2)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Febrero");
                                            else if (mesE == 3)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Marzo");
                                            else if (mesE == 4)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Abril");
                                            else if (mesE == 5)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Mayo");
                                            else if (mesE == 6)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Junio");
                                            else if (mesE == 7)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Julio");
                                            else if (mesE == 8)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Agosto");
                                            else if (mesE == 9)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Septiembre");
                                            else if (mesE == 10)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Octubre");
                                            else if (mesE == 11)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Noviembre");
                                            else if (mesE == 12)
                                                xls.SetCellValue(coord2, 1, dia.ToString() + "/Diciembre");
                                        }
                                    }
                                    // The client name is written only on the first row of each
                                    // client within a day, so repeated names stay blank.
                                    if (masterCliente != cliente || masterDia != dia)
                                    {
                                        xls.SetCellValue(coord2, 2, cliente);
                                    }
                                    // A new city, client or day writes the city, or a space when
                                    // it is empty, and asks the procedure for that day, client and
                                    // city. Its pesoKgs goes to column 6 and its TarifaCalculada
                                    // to column 8, and both are added to the grand totals.
                                    if (masterCiudad != ciudad || masterDia != dia || masterCliente != cliente)
                                    {
                                        if (ciudad == "") ciudad = " ";
                                        xls.SetCellValue(coord2, 3, ciudad);
                                        oPers.Sentencia = "sp_FHL_RptFacturacion '1','','',";
                                        oPers.Sentencia += anio.ToString().Trim() + ",";
                                        oPers.Sentencia += mes.ToString().Trim();
                                        oPers.Sentencia += ",'" + ano.ToString().Trim() + "','";
                                        oPers.Sentencia += mesE.ToString().Trim() + "','";
                                        oPers.Sentencia += dia.ToString().Trim() + "','";
                                        oPers.Sentencia += cliente.ToString().Trim() + "','";
                                        oPers.Sentencia += ciudad.ToString().Trim()+ "',0,";
                                        oPers.Sentencia += Entidad.Trim() + " ";
                                        DataSet ds = oPers.BuscaInfo();
                                        masterTarifa = double.Parse( ds.Tables[0].Rows[0]["TarifaCalculada"].ToString().Trim());
                                        xls.SetCellValue(coord2, 6, double.Parse( ds.Tables[0].Rows[0]["pesoKgs"].ToString().Trim()));
                                        xls.SetCellValue(coord2, 8, masterTarifa);
                                        masterTarifaTotal += masterTarifa;
                                        masterPesoKgs += double.Parse(ds.Tables[0].Rows[0]["pesoKgs"].ToString().Trim());
                                    }
                                    
                                    // The reference and the weight in pounds are written on every
                                    // row.
                                    xls.SetCellValue(coord2, 4, ReferenciaE);
                                    xls.SetCellValue(coord2, 5, pesoLbs);

                                    // The master values are updated only after the comparisons, so
                                    // each row is compared with the row before it.
                                    masterAnio = ano;
                                    masterMes = mesE;
                                    masterDia = dia;
                                    masterCliente = cliente;
                                    masterCiudad = ciudad;
                                    // After the last row, one more row holds the last day's total,
                                    // and two rows further down the Gran Total line carries the
                                    // summed kilograms and tariffs. If the last data row lands on
                                    // row 20, the day total goes on row 21 and Gran Total on row
                                    // 23.
                                    if (i == dsTemp2.Tables[0].Rows.Count-1)
                                    {
                                        coord2++;
                                        if (masterMes == 1)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Enero  Total");
                                        }
                                        else if (masterMes == 2)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Febrero  Total");
                                        }
                                        else if (masterMes == 3)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Marzo  Total");
                                        }
                                        else if (masterMes == 4)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Abril  Total");
                                        }
                                        else if (masterMes == 5)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Mayo  Total");
                                        }
                                        else if (masterMes == 6)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Junio  Total");
                                        }
                                        else if (masterMes == 7)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Julio  Total");
                                        }
                                        else if (masterMes == 8)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Agosto  Total");
                                        }
                                        else if (masterMes == 9)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Septiembre  Total");
                                        }
                                        else if (masterMes == 10)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Octubre  Total");
                                        }
                                        else if (masterMes == 11)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Noviembre  Total");
                                        }
                                        else if (masterMes == 12)
                                        {
                                            xls.SetCellValue(coord2, 1, masterDia.ToString() + "/Diciembre  Total");
                                        }
                                        oPers.Sentencia = "sp_FHL_RptFacturacion '1','','',";
                                        oPers.Sentencia += anio.ToString().Trim() + ",";
                                        oPers.Sentencia += mes.ToString().Trim();
                                        oPers.Sentencia += ",'" + masterAnio.ToString().Trim() + "','";
                                        oPers.Sentencia += masterMes.ToString().Trim() + "','";
                                        oPers.Sentencia += masterDia.ToString().Trim() + "','-888888888','-888888888',0,";
                                        oPers.Sentencia += Entidad.Trim() + " ";
                                        DataSet ds = oPers.BuscaInfo();
                                        xls.SetCellValue(coord2, 5, double.Parse(ds.Tables[0].Rows[0]["PesoLbs"].ToString().Trim()));
                                        coord2 += 2;
                                        xls.SetCellValue(coord2, 1, "Gran Total");
                                        xls.SetCellValue(coord2,6, masterPesoKgs);
                                        xls.SetCellValue(coord2,8, masterTarifaTotal);
                                    }
                                }
                                // The first sheet gets one row per source row, eleven fields
                                // written as trimmed text, starting below the row stored in
                                // Session["coord1"].
                                xls.ActiveSheet = 1;
                                coord2 = Convert.ToInt32(Session["coord1"]);
                                for(int i = 0;i<=dsTemp2.Tables[0].Rows.Count-1;i++)
                                {
                                    coord2 ++;
                                    xls.SetCellValue(coord2, 1, dsTemp2.Tables[0].Rows[i]["RptF_FSalida"].ToString().Trim());
                                    xls.SetCellValue(coord2, 2, dsTemp2.Tables[0].Rows[i]["RptF_Dia"].ToString().Trim());
                                    xls.SetCellValue(coord2, 3, dsTemp2.Tables[0].Rows[i]["id_incidencia"].ToString().Trim());
                                    xls.SetCellValue(coord2, 4, dsTemp2.Tables[0].Rows[i]["RptF_Odi_Referencia"].ToString().Trim());
                                    xls.SetCellValue(coord2, 5, dsTemp2.Tables[0].Rows[i]["RptF_RazonSocial"].ToString().Trim());
                                    xls.SetCellValue(coord2, 6, dsTemp2.Tables[0].Rows[i]["RptF_Car_Descripcion"].ToString().Trim());
                                    xls.SetCellValue(coord2, 7, dsTemp2.Tables[0].Rows[i]["RptF_Bultos"].ToString().Trim());
                                    xls.SetCellValue(coord2, 8, dsTemp2.Tables[0].Rows[i]["RptF_Peso"].ToString().Trim());
                                    xls.SetCellValue(coord2, 9, dsTemp2.Tables[0].Rows[i]["RptF_Estado"].ToString().Trim());
                                    xls.SetCellValue(coord2, 10, dsTemp2.Tables[0].Rows[i]["RptF_Ciudad"].ToString().Trim());
                                    xls.SetCellValue(coord2, 11, dsTemp2.Tables[0].Rows[i]["RptF_CP"].ToString().Trim());
                                }
                                // The workbook is saved next to the template as MiamiEntregas_.xls
                                // and then streamed by MuestraExcel, which ends the response.
                                xls.Save(ruta_plantilla + "\\MiamiEntregas_.xls");
                                MuestraExcel(ruta_plantilla + "\\MiamiEntregas_.xls");
                                return;
                            }

                            this.lsExcel = ruta_plantilla + "/MiamiEntregas.xls";
                        }


                        // Servicios fills dsTemp under lsTabla and continues to the grouping loop,
                        // while every other report fills dsReporte as table Consulta. The command
                        // timeout is 7200 seconds, two hours, in both cases.
                        if (fsReporte.Equals("Servicios"))
                        {
                            da.SelectCommand.CommandTimeout = 7200;
                            da.Fill(dsTemp, lsTabla);
                            dtConsulta = dsTemp.Tables[lsTabla];
                        }
                        else
                        {
                            da.SelectCommand.CommandTimeout = 7200;
                            // Additional result sets are named Consulta1, Consulta2 and so on, and
                            // the two-table export paths read them as Tables[1].
                            da.Fill(dsReporte, "Consulta");
                            dtConsulta = dsReporte.Tables["Consulta"];
                            // The title is set to the report name because ExportaGridAExcel uses
                            // it as the download file name.
                            lbTitulo.Text = fsReporte;
                            // A report without a template of its own (the lines an order could not post) is shown in the grid below.
                            if (lsExcel.Length > 0)
                            {
                                // One database is left out of this automatic export unless the
                                // report is ReporteFacturacionDistribucion. The method still
                                // returns for it, leaving whatever the grid already holds, such as
                                // the links bound by GeneraArchivo.
                                if (Session["sBase"].ToString().ToUpper() != "FH_QUABEZA" || fsReporte == "ReporteFacturacionDistribucion")
                                {
                                    ExportaGridAExcel(lbTitulo.Text);
                                }
                                return;
                            }
                        }

                        // Rebuilds the Servicios rows in myTable. There is one header row per
                        // service (ticket fields plus its first process), one detail row per
                        // further process, and a summary row whenever the description group or the
                        // service changes, plus a final summary row. A header's totals are written
                        // back once the next service begins, with regServ holding its row index.
                        if ( fsReporte.Equals("Servicios") ) {

                            // tiempogrupo is the current group's TiempoGrupo and tiempo the
                            // service's accumulated group time. totalatencion is the target in
                            // minutes, and EnTiempo and fechaTermino are the group's start and
                            // last end. regAnt sums TiempoDeAtencion for the current service, and
                            // numero counts the rows processed.
                            int tiempogrupo = 0;
                            int tiempo = 0;
                            int totalatencion = 0;
                            String EnTiempo = "";
                            String fechaTermino = "";
                            String agrupacion = "";
                            String tipo_servicio = "";
                            String lsEnMetrica = "";
                            int servicio = 0 ;
                            int regServ = 0;
                            bool sumardesviacion = false;
                            DateTime dtInicio;
                            DateTime dtTermino;
                            DateTime dtHora;
                            TimeSpan diHora;
                            int regAnt= 0 ;
                            int numero = 0;

                            // Seeding agrupacion with the first description means the first row is
                            // a boundary only because servicio starts at 0.
                            if (dsTemp.Tables[0].Rows.Count > 0) agrupacion = dsTemp.Tables[0].Rows[0]["descripcion"].ToString().Trim();
                            foreach( DataRow dr in dsTemp.Tables[0].Rows ) {
                                // A boundary is a change of description or of service; rows inside
                                // the same group only record their end date in fechaTermino.
                                if ((agrupacion != dr["descripcion"].ToString().Trim()) || (servicio != int.Parse(dr["servicio"].ToString())   )) {
                                    diHora = System.DateTime.Now.TimeOfDay;
                                    // Closes the previous group with a summary row: Si when
                                    // totalatencion exceeds the minutes from the group start to
                                    // the recorded end, No when no end was recorded, Sin Metrica
                                    // when the group had no start. For example, a target of 90
                                    // with a start at 10:00 and an end at 11:00 gives 60 minutes
                                    // and Si.
                                    if (numero > 0) {
                                        DataRow dr1 = myTable.NewRow();
                                        dr1["Tiempoatencion"] = tiempogrupo;
                                        dr1["TiempoatencionGrupo"] = totalatencion;
                                        if (EnTiempo.Length > 0) {
                                            dtInicio = Convert.ToDateTime(EnTiempo);
                                            if (fechaTermino.Length > 0) {
                                                dtTermino = Convert.ToDateTime(fechaTermino);
                                                diHora = dtTermino.Subtract(dtInicio);
                                                
                                                if (totalatencion > diHora.TotalMinutes) lsEnMetrica = "Si"; else lsEnMetrica = "No";
                                            } else {
                                                lsEnMetrica = "No";
                                            }
                                        } else lsEnMetrica = "Sin Metrica";
                                        
                                        dr1["EnMetrica"] = lsEnMetrica;
                                        myTable.Rows.Add(dr1);
                                        agrupacion = dr["descripcion"].ToString().Trim();
                                        if (IsNumeric(dr["TiempoGrupo"].ToString())) {
                                            tiempogrupo = int.Parse(dr["TiempoGrupo"].ToString());
                                        } else tiempogrupo = 0;
                                       
                                    }
                                    
                                    
                                    // When only the description changed, within the same service,
                                    // the new group's time is added to the service total; a new
                                    // service resets that total further down.
                                    if (servicio == int.Parse(dr["servicio"].ToString())) {
                                        tiempo += tiempogrupo;
                                    }
                                                                        
                                    lsEnMetrica = dr["DentroFueraGrupo"].ToString();
                                    if (dr["FechaInicio"] != System.DBNull.Value) {
                                        EnTiempo = dr["FechaInicio"].ToString() ;
                                    } else EnTiempo = "";
                                    
                                    // The new group's start and target come from its first row,
                                    // and TiempoAtencionGrupo must parse as an integer.
                                    totalatencion = int.Parse(dr["TiempoAtencionGrupo"].ToString());
                                } else {
                                    fechaTermino = dr["fechatermino"].ToString();
                                }


                                DataRow drE = myTable.NewRow();
                                // A new service adds a header row that carries the ticket fields
                                // and this row's process, and totalatencion is replaced by the
                                // service's TiempoMetrica2.
                                if (servicio != int.Parse(dr["servicio"].ToString())) {
                                    drE["Ticket"] = int.Parse(dr["servicio"].ToString().Trim());
                                    drE["Estatus"] = dr["estatus"].ToString().Trim();
                                    drE["Entidad"] = dr["Entidad"].ToString().Trim();
                                    drE["Servicio"] = dr["procedimiento"].ToString().Trim();
                                    drE["identificador"] = dr["identificador"].ToString().Trim();
                                    drE["FechaServicio"] = dr["fechaincidencia"].ToString().Trim();
                                    
                                    // LocalForaneo codes: -1 gives an empty type, 0 gives Local
                                    // and 1 gives Foraneo. Any other code keeps the type of the
                                    // previous service.
                                    if (dr["LocalForaneo"].ToString().Trim() == "-1") tipo_servicio = ""; else
                                        if (dr["LocalForaneo"].ToString().Trim() == "0") tipo_servicio = "Local"; else
                                            if (dr["LocalForaneo"].ToString().Trim() == "1") tipo_servicio = "Foraneo";
                                    
                                    
                                    drE["LocalForaneo"] = tipo_servicio;
                                    drE["TiempoMetrica"] = dr["TiempoMetrica2"].ToString().Trim();
                                    totalatencion = int.Parse(dr["TiempoMetrica2"].ToString());
                                    drE["dentrodemetrica"] = dr["Resultadometrica"].ToString().Trim();
                                    drE["EstatusEntrega"] = dr["EstatusEntrega"].ToString().Trim();
                                    drE["idProceso"] = dr["id_Proceso"].ToString().Trim() ;
                                    drE["proceso"] = dr["proceso"].ToString().Trim() ;
                                    drE["fechainicio"] = dr["fechainicio"].ToString().Trim() ;
                                    drE["fechatermino"] = dr["fechatermino"].ToString().Trim();
                                    drE["tiempoatencion"] = dr["diferenciaminutos"].ToString().Trim() ;
                                    drE["TiempoAtencionGrupo"] = dr["TiempoDeAtencion"].ToString().Trim() ;
                                    drE["Responsable"] = dr["Per_nombre"].ToString().Trim() ;
                                    drE["Prioridad"] = dr["id_prioridad"].ToString().Trim() ;
                                    // A zone of 0 is shown as a single space.
                                    drE["ZOna"] = (dr["Zona"].ToString().Trim() == "0")?" ":dr["Zona"].ToString().Trim() ;
                                    drE["MotivoRetraso"] = dr["MotivoRetraso"].ToString().Trim();
                                    // The row's own metric is Sin Metrica when both dates are
                                    // empty. Otherwise it is Si when tiempodeatencion exceeds
                                    // diferenciaminutos, and No when that difference is null.
                                    if (dr["fechainicio"].ToString().Trim().Length == 0 && dr["fechatermino"].ToString().Trim().Length == 0) {
                                        drE["EnMetrica"] = "Sin Metrica" ;
                                    } else {
                                        if (dr["diferenciaminutos"] != System.DBNull.Value) {
                                            drE["EnMetrica"] = (int.Parse(dr["tiempodeatencion"].ToString()) > int.Parse(dr["diferenciaminutos"].ToString()) ? "Si" : "No");
                                        } else drE["EnMetrica"] = "No";
                                    }

                                    servicio = int.Parse(dr["servicio"].ToString());
                                    myTable.Rows.Add(drE);
                  				// From the second service on, the previous header, still at
                  				// regServ, receives its accumulated service time before regServ
                  				// moves to the new header.
                  				if (numero > 0) {
							                myTable.Rows[regServ]["tiemposervicio"] = tiempo;
                                    }
						
                                    if(dr["tiempogrupo"]!=System.DBNull.Value) {
                                        tiempogrupo = int.Parse(dr["tiempogrupo"].ToString());
                                    } else tiempogrupo = 0;
                                    // A non-numeric time on a process of the previous service set
                                    // sumardesviacion, which clears that header's DentrodeMetrica.
                                    if (sumardesviacion) {
                                        myTable.Rows[regServ]["DentrodeMetrica"] = "";
                                    }
                                    // The previous header gets its summed attention times. On the
                                    // very first row regServ is 0, the header just added, so it
                                    // receives 0 here and is overwritten when the next service
                                    // begins.
                                    myTable.Rows[regServ]["TiempoMetrica"] = regAnt;
                                    tiempo = tiempogrupo;
                                    // regServ moves only after the first row; for the first
                                    // service it already points at row 0.
                                    if (numero > 0) regServ = myTable.Rows.Count -1;
                                    regAnt = int.Parse(dr["TiempoDeAtencion"].ToString());
                                    sumardesviacion = false;
                                } else {
                                    // Detail row for a further process of the same service; its
                                    // attention time is added to regAnt for the header's
                                    // TiempoMetrica.
                                    regAnt += int.Parse(dr["TiempoDeAtencion"].ToString());
                                    drE["idProceso"] = dr["id_Proceso"].ToString().Trim();
                                    drE["proceso"] = dr["proceso"].ToString().Trim();
                                    drE["fechainicio"] = dr["fechainicio"].ToString().Trim() ;
                                    drE["fechatermino"] = dr["fechatermino"].ToString().Trim() ;
                                    drE["tiempoatencion"] = dr["diferenciaminutos"].ToString().Trim() ;
                                    drE["TiempoAtencionGrupo"] = dr["TiempoDeAtencion"].ToString().Trim() ;
                                    drE["Responsable"] = dr["Per_nombre"].ToString().Trim() ;
                                    drE["MotivoRetraso"] = dr["MotivoRetraso"].ToString().Trim();
                                    if(IsNumeric(dr["tiempodeatencion"].ToString().Trim())) {
                                        if (dr["fechainicio"].ToString().Trim().Length == 0 && dr["fechatermino"].ToString().Trim().Length == 0) {
                                            // On a fresh row EnMetrica is DBNull, whose text is
                                            // empty, so these checks are what fill it.
                                            if (drE["EnMetrica"] == null || drE["EnMetrica"].ToString().Trim().Length==0) {
                                                drE["EnMetrica"] = "Sin Metrica" ;
                                            }
                                        } else {
                                            if (drE["EnMetrica"] == System.DBNull.Value || drE["EnMetrica"].ToString().Trim().Length==0) {
                                                if (dr["diferenciaminutos"] != System.DBNull.Value) {
                                                    drE["EnMetrica"] = (int.Parse(dr["tiempodeatencion"].ToString()) > int.Parse(dr["diferenciaminutos"].ToString()) ? "Si" : "No");
                                                } else drE["EnMetrica"] = "";
                                            }
                                        }
                                        // A process that has started but not finished is measured
                                        // against the current time, Si while the elapsed minutes
                                        // stay under tiempodeatencion; a start 30 minutes ago
                                        // against 45 gives Si. This replaces the value set just
                                        // above.
                                        if (dr["fechainicio"].ToString().Trim().Length > 0 && dr["fechatermino"].ToString().Trim().Length == 0) {
                                            dtHora = DateTime.Now;
                                            diHora = dtHora.Subtract(DateTime.Parse(dr["fechainicio"].ToString()));
                                            if (int.Parse(dr["tiempodeatencion"].ToString()) > diHora.TotalMinutes) {
                                                drE["EnMetrica"] = "Si";
                                            } else drE["EnMetrica"] = "No";
                                        }

                                    } else {
                                        // A non-numeric attention time shows the group time text
                                        // instead and marks the header so that its DentrodeMetrica
                                        // is cleared.
                                        if (drE["EnMetrica"] == null || drE["EnMetrica"].ToString().Trim().Length==0) {
                                            drE["EnMetrica"] = dr["tiempoGrupo"].ToString() ;
                                        }
                                        sumardesviacion = true ;
                                    }
                                    myTable.Rows.Add(drE);
                                }
                                numero++;
                            }
                            // Final summary row for the last group, computed the same way as the
                            // summaries inside the loop.
                            DataRow drTotal = myTable.NewRow();
                            drTotal["Tiempoatencion"] = tiempogrupo;

                            if (EnTiempo.Length > 0) {
                                dtInicio = Convert.ToDateTime(EnTiempo);
                                if (fechaTermino.Length > 0) {
                                    dtTermino = Convert.ToDateTime(fechaTermino);
                                    diHora = dtTermino.Subtract(dtInicio);
                                    if (totalatencion > diHora.TotalMinutes) lsEnMetrica = "Si"; else lsEnMetrica = "No";
                                } else {
                                    lsEnMetrica="No";
                                }
                            } else lsEnMetrica = "Sin Metrica";
                            
                            // With no source rows nothing is added, bound or copied.
                            if (dsTemp.Tables[0].Rows.Count > 0) {
                                drTotal["EnMetrica"] = lsEnMetrica;
                                drTotal["TiempoatencionGrupo"] = totalatencion;
                                myTable.Rows[regServ]["TiempoMetrica"] = regAnt;
                                myTable.Rows.Add(drTotal);
                                myTable.Rows[regServ]["tiemposervicio"] = tiempo;
                                this.GrResultado.Visible = true;
                                GrResultado.DataSource = myTable.DefaultView ;
                                GrResultado.DataBind();

                                // The export works on a copy in dsReporte whose DataSet is named
                                // Servicio; the copy is made before myTable loses its rows and
                                // columns.
                                dsReporte.Tables.Add(myTable.DefaultView.Table.Copy());
                                dsReporte.DataSetName = "Servicio";
                                myTable.Clear();
                                myTable.Columns.Clear();
                            }
                        } else {
                            // Reached only when no template was set. One database skips the grid
                            // and goes straight to the Excel export handler.
                            if (Session["sBase"].ToString() != "FH_TALTEDEX") {
                                this.GrResultado.Visible = true;
                                if (fsReporte.Equals("Movimientos Por Ingeniero")) {
                                    this.GrResultado.DataSource = this.dsReporte.Tables[0].DefaultView;
                                } else {
                                    this.GrResultado.DataSource = dtConsulta.DefaultView;
                                }
                                // Page.DataBind binds every control on the page, GrResultado
                                // included.
                                DataBind();
                            } else {
                                ImExcel_Click(null, null);
                            }
                        }
                    }	
				}
            }
            finally
            {
                thisConnection.Close();
            }
		}

        /// <summary>
        /// Builds two workbooks from one stored procedure call. Its first result table fills the
        /// invoice template under SalidaF and its second fills the locations template under EntSal.
        /// Both files are written to the site root with a timestamp in the name and offered as
        /// links in GrResultado.
        /// </summary>
        private void GeneraArchivo()
        {
            clsPersLorraVio clsPers = new clsPersLorraVio();
            String filePath = "C:\\SylaLioPlantillas\\FH_WebRpt_Facturacion.Quabeza.xls";
            String filePath2 = "C:\\SylaLioPlantillas\\FH_WebRpt_LocalidadesExistencia.Quabeza.xls";
            clsPers.DataBase = Session["sBase"].ToString();
            // The procedure must return at least two tables because Tables[1] is read below; with
            // no table at all the method returns before writing anything.
            clsPers.Sentencia = "Execute FH_Quabeza..sp_WebRpt_Facturacion ''";
            DataSet dsTemp = clsPers.BuscaInfo();
            if (dsTemp.Tables.Count == 0) return;

            FlexCelReport fr = new FlexCelReport();
            fr.AddTable("SalidaF", dsTemp.Tables[0]);
            fr.SetValue("BookCount", 0);
            byte[] result = null;
            // The name uses the format yyyyMMdd_HHss, meaning date, hour and second.
            var filename = "FH_WebRpt_Facturacion.Quabeza_" + String.Format("{0:yyyyMMdd_HHss}", DateTime.Now) + ".xls";
            using (FileStream templateStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // FileMode.Create overwrites any file with the same name.
                using (FileStream resultStream = new FileStream(Server.MapPath("~") + "/" + filename, FileMode.Create))
                {
                    fr.Run(templateStream, resultStream);
                }
                templateStream.Close();
            }

            fr = new FlexCelReport();
            fr.AddTable("EntSal", dsTemp.Tables[1]);
            fr.SetValue("BookCount", 0);
            String filename2 = "FH_WebRpt_LocalidadesExistencia.Quabeza_" + String.Format("{0:yyyyMMdd_HHss}", DateTime.Now) + ".xls";
            using (FileStream templateStream = new FileStream(filePath2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                using (FileStream resultStream = new FileStream(Server.MapPath("~") + "/" + filename2, FileMode.Create))
                {
                    fr.Run(templateStream, resultStream);
                }
                templateStream.Close();
            }

            DataTable dtTemp = new DataTable("Descarga");
            DataColumn column1;

            column1 = new DataColumn();
            column1 = new DataColumn();
            column1.ColumnName = "Archivos";
            column1.DataType = System.Type.GetType("System.String");
            dtTemp.Columns.Add(column1);

            int i = 0;
            DataRow dr = dtTemp.NewRow();
            dr["Archivos"] = "";
            // Each row's cell text is an anchor tag under /SYLALIO/ pointing at one generated
            // file.
            dr["Archivos"] = "<a href='/SYLALIO/"+ filename +"'>Factura</a>";
            dtTemp.Rows.Add(dr);

            dr = dtTemp.NewRow();
            dr["Archivos"] = "";
            dr["Archivos"] = "<a href='/SYLALIO/" + filename2 + "'>Localidades con Existencia</a>";
            dtTemp.Rows.Add(dr);

            this.GrResultado.DataSource = dtTemp.DefaultView;
            this.GrResultado.DataBind();
        }

		#region SubRutinas
		/// <summary>
		/// Keeps the new page index and rebuilds the data through CargaGrid, so the grid binds
		/// again at that page.
		/// </summary>
		private void GrResultado_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
		{
			GrResultado.CurrentPageIndex = e.NewPageIndex ;
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), Session["sQry"].ToString(), Session["sReporte"].ToString());
		}

		private void ImExcel_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			// Exports under the current title, which becomes the download file name.
			ExportaGridAExcel(lbTitulo.Text);
		}

		/// <summary>
		/// Registers dsReporte's tables with a FlexCelReport under the name in
		/// Session["lsDataset"], runs it on the template in lsExcel and sends the result as a
		/// download. It depends on CargaGrid having filled dsReporte and lsExcel earlier in the
		/// same request.
		/// </summary>
		private void ExportaGridAExcel(String fsReporte)  {
			
			byte[] result = null ;
			int i = 1;
            int templateId = 0;
            
			String ext = ".xls";
            DataTable table;

			
			// With no tables there is nothing to export, and no response is written here.
			if (dsReporte.Tables.Count == 0) return;

            FlexCelReport fr = new FlexCelReport();

			// Two reports register two tables: Reporte de Reubicaciones as Inv and Inv2, and
			// Scheduledforpickup as its data plus fechas. Both need the query to return two result
			// sets.
			if ( Session["sReporte"].ToString() == "Reporte de Reubicaciones") {
                fr.AddTable("Inv", dsReporte.Tables[0]);
                fr.SetValue("BookCount", 0);
                fr.AddTable("Inv2", dsReporte.Tables[1]);
                fr.SetValue("BookCount", 1);
			} else if ( Session["sReporte"].ToString() == "Scheduledforpickup" ) {
                fr.AddTable(Session["lsDataset"].ToString(), dsReporte.Tables[0]);
                fr.AddTable("fechas", dsReporte.Tables[1]);
            }else {
                // Large results are split into tables of 50000 rows named lsDataset, lsDataset1,
                // lsDataset2 and so on, with BookCount set to the last index used. For 120000
                // rows: Inv, Inv1, then Inv2 with the remaining 20000, BookCount 2, and empty Inv3
                // to Inv24 so that every name up to lsDataset24 exists.
                if (dsReporte.Tables[0].Rows.Count > 50000 )
                {
                    table = new DataTable();
                    table = dsReporte.Tables[0].Clone();
                    
                    foreach (DataRow drow in dsReporte.Tables[0].Rows)
                    {
                        table.ImportRow(drow);
                        // i counts imported rows starting at 1, so every 50000th row closes the
                        // current chunk.
                        if ((i % 50000) == 0)
                        {
                            if (templateId > 0)
                            {
                                fr.AddTable(Session["lsDataset"].ToString() + templateId.ToString(), table);
                            }
                            else
                            {
                                fr.AddTable(Session["lsDataset"].ToString(), table);
                            }
                            fr.SetValue("BookCount", templateId);
                            templateId++;
                            table = new DataTable();
                            table = dsReporte.Tables[0].Clone();
                        }
                        i++;
                    }
                    // The rows after the last full chunk become one more table, and when the count
                    // is an exact multiple of 50000 this table is empty.
                    if ((i - 1) <= dsReporte.Tables[0].Rows.Count)
                    {
                        fr.AddTable(Session["lsDataset"].ToString()+templateId.ToString(), table);
                        fr.SetValue("BookCount", templateId);
                        templateId++;
                    }
                    if (templateId < 25) {
                        for (int j = 0; j < 25 - templateId; j++) {
                            table = new DataTable();
                            table = dsReporte.Tables[0].Clone();
                            fr.AddTable(Session["lsDataset"]+(templateId+j).ToString(), table);
                            
                        }
                    }
                }
                else
                {
                    // Smaller results register empty clones named lsDataset0 to lsDataset24 and
                    // put the real rows under lsDataset itself, with BookCount 0.
                    if (templateId < 25) {
                        for (int j = 0; j < 25 - templateId; j++) {
                            table = new DataTable();
                            table = dsReporte.Tables[0].Clone();
                            fr.AddTable(Session["lsDataset"]+(templateId+j).ToString(), table);

                        }
                    }
                    fr.AddTable(Session["lsDataset"].ToString(), dsReporte.Tables[0]);
                    fr.SetValue("BookCount", 0);
                }
            }
			
			// The file extension follows the template: .xlsx when the path contains it after the
			// first character, .xls otherwise.
			if(lsExcel.Trim().ToUpper().IndexOf(".XLSX")>0) ext = ".xlsx";

            if (fsReporte == "CalranexReporteRecolecciones") {
                string temp = lsExcel;
                // The output path is the template path with the time (HHmmss) inserted before .xls
                // and the template folder swapped for tmp, so CalranexReporteRecolecciones.xls at
                // 15:30:12 becomes tmp/CalranexReporteRecolecciones153012.xls. lsExcel now points
                // at the output, which the styling step opens.
                lsExcel = lsExcel.Replace(".xls", System.DateTime.Now.ToString("HHmmss") + ".xls").Replace("SylaLioPlantillas", "tmp");
                fr.Run(temp, lsExcel);
                tratamientoCalranexReporteRecolecciones();
                result=File.ReadAllBytes(lsExcel);
            }
            else { 
                // Other reports are rendered in memory. The template is opened read-only with
                // ReadWrite sharing, so it can still be read while another process has it open.
                using (FileStream templateStream = new FileStream(lsExcel, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (MemoryStream resultStream = new MemoryStream())
                    {
                        fr.Run(templateStream, resultStream);
                        result = resultStream.ToArray();
                    }
                }
            }
			Response.Clear() ;
			Response.AddHeader("Content-Disposition", "attachment; filename=" + this.lbTitulo.Text.ToString() + ext) ;
			Response.AddHeader("Content-Length", result.Length.ToString()) ;
			Response.ContentType = "application/excel" ;
			Response.BinaryWrite(result) ;
			// Response.End stops the request by aborting the thread, so callers such as CargaGrid
			// do not continue past an export.
			Response.End() ;
            fr.ClearConnections();

		}

        /// <summary>
        /// Aplica el formateo adecuado al excel de recoleciones de calranex, dependiendo de el campo "Special Handling Code"
        /// </summary>
        private void tratamientoCalranexReporteRecolecciones() {
            // Reopens the file just written, with overwriting allowed, and adds the nine formats
            // before the row loop, because aplicaEstilo uses the indices that CrearFormatos
            // stores.
            FlexCel.XlsAdapter.XlsFile xslOrigen = new FlexCel.XlsAdapter.XlsFile(lsExcel, true);
            xslOrigen = CrearFormatos(xslOrigen);

            // Data starts at row 3. Column 13 holds the shc value, column 11 the cost, column 2
            // the status text, and columns 1 and 7 the keys for the status lookup; text that does
            // not parse becomes 0 through TryParse.
            for (int k = 3; k <= xslOrigen.RowCount; k++) {
                float shc;
                float.TryParse(xslOrigen.GetCellValue(k, 13).ToString(), out shc);
                float cost;
                float.TryParse(xslOrigen.GetCellValue(k, 11).ToString(), out cost);
                string estatus = xslOrigen.GetCellValue(k, 2).ToString();
                // Only rows whose status contains AWAITING are filled. Values from 3000 to 20000
                // inclusive take the xlsRowRojo set, values above 20000 the xlsRowAzul set, and
                // values below 3000 get no fill; for example, 15000 takes Rojo and 25000 takes
                // Azul.
                if (shc>=3000 && shc<=20000 && estatus.ToUpper().Contains("AWAITING")) {
                    aplicaEstilo(xslOrigen, k, xlsRowRojo, xlsRowRojoFecha, xlsRowRojoMoneda);
                } else if (shc>20000 && estatus.ToUpper().Contains("AWAITING")) {
                    aplicaEstilo(xslOrigen, k, xlsRowAzul, xlsRowAzulFecha, xlsRowAzulMoneda);
                } 

                // A lookup that returns rows writes CantEnt into column 9 and applies the
                // xlsRowVerde set, replacing any style chosen above.
                if (estatus.ToUpper().Contains("AWAITING")) {
                    DataSet dtsResultados = consultaEstatusRecoleccion(xslOrigen.GetCellValue(k, 1).ToString().Trim(), xslOrigen.GetCellValue(k, 7).ToString().Trim());
                    // Only the last table returned is read; a null or empty result leaves the row
                    // unchanged.
                    if (dtsResultados != null && dtsResultados.Tables.Count>0 && dtsResultados.Tables[dtsResultados.Tables.Count-1].Rows.Count>0) {
                        DataRow dr = dtsResultados.Tables[dtsResultados.Tables.Count-1].Rows[0];
                        xslOrigen.SetCellValue(k, 9, dr["CantEnt"]);
                        
                        aplicaEstilo(xslOrigen, k, xlsRowVerde, xlsRowVerdeFecha, xlsRowVerdeMoneda);
                    } 

                                                
                }
            }
            // Saving overwrites the generated file, which ExportaGridAExcel then reads back into
            // the response.
            xslOrigen.Save(lsExcel);
        }

        /// <summary>
        /// Consulta los resultados de las ordenes de entrada de un servicio, requiere de un servicio y clave padre.
        /// </summary>
        /// <param name="strOen_Referencia">Ticket o IdServicio</param>
        /// <param name="strClaveProducto">ClaveProducto</param>
        /// <returns>DataSet de resultados</returns>
        private DataSet consultaEstatusRecoleccion(string strOen_Referencia, string strClaveProducto) { 
            // An exception in the query is swallowed and an empty DataSet is returned, so callers
            // check for tables before reading.
            DataSet dts = new DataSet();
            clsPersLorraVio clsPersLorraVio = new clsPersLorraVio();
            clsPersLorraVio.Servidor = Session["sServidor"].ToString();
            clsPersLorraVio.DataBase = Session["sBase"].ToString();
            // Both values sit inside quoted procedure arguments, which is why they pass through
            // EscapaSql.
            clsPersLorraVio.Sentencia = "EXEC sp_FHL_EStatusRecoleccionConsulta @Oen_Referencia = '" + EscapaSql(strOen_Referencia) + "',@ClaveProducto = '" + EscapaSql(strClaveProducto) + "'";
            try {
                dts = clsPersLorraVio.BuscaInfo();
            } catch {
            }
            return dts;
        }

        /// <summary>
        /// Aplica los estilos de celda de acuerdo a los resultados de la consultaEstatus
        /// </summary>
        private void aplicaEstilo(FlexCel.XlsAdapter.XlsFile xlsReport, int row, int xlsEstilo, int xlsEstiloFecha, int xlsEstiloMoneda) {
            // Rewrites each of the first 18 cells of the row with its own value and a new format.
            // Columns 5 and 16 take the date format, columns 10, 13 and 14 the currency format,
            // and the rest the plain fill.
            for (int k = 1; k <= 18; k++) {
                         
                switch (k) {
                    case 5:
                    case 16:
                        xlsReport.SetCellValue(row, k, xlsReport.GetCellValue(row, k), xlsEstiloFecha);
                        break;
                    case 10:
                    case 13:
                    case 14:
                        xlsReport.SetCellValue(row, k, xlsReport.GetCellValue(row, k), xlsEstiloMoneda);
                        break;
                    default:
                        xlsReport.SetCellValue(row, k, xlsReport.GetCellValue(row, k), xlsEstilo);
                        break;
                }
            }
        }

        /// <summary>
        /// Crea los formatos para que sean aplicados a las celdas de acuerdo a el resultado de ConsultaEstatus
        /// </summary>
        private FlexCel.XlsAdapter.XlsFile CrearFormatos(FlexCel.XlsAdapter.XlsFile excelFile)
        {
            FlexCel.Core.TFlxFormat defFormat;
            // Each format starts from the workbook default and then sets the font, a solid fill
            // and the colours. Size20 is measured in twentieths of a point, so 11 * 20 = 220 gives
            // 11 pt.
            defFormat = excelFile.GetDefaultFormat;
            defFormat.Font.Size20 = Convert.ToInt32(11 * 20);
            defFormat.Font.Name = "Calibri";
            defFormat.FillPattern.Pattern = FlexCel.Core.TFlxPatternStyle.Solid;
            defFormat.FillPattern.FgColorIndex = 30;
            defFormat.Font.ColorIndex = 2;
            // AddFormat returns the index that SetCellValue takes. The nine formats are three fill
            // sets, each in a plain, a date and a currency variant.
            xlsRowRojo = excelFile.AddFormat(defFormat);

            defFormat = excelFile.GetDefaultFormat;
            defFormat.Font.Size20 = Convert.ToInt32(11 * 20);
            defFormat.Font.Name = "Calibri";
            defFormat.FillPattern.Pattern = FlexCel.Core.TFlxPatternStyle.Solid;
            defFormat.FillPattern.FgColorIndex = 30;
            defFormat.Font.ColorIndex = 2;
            defFormat.Format = "dd/MMM/yy HH:mm";
            xlsRowRojoFecha = excelFile.AddFormat(defFormat);

            defFormat = excelFile.GetDefaultFormat;
            defFormat.Font.Size20 = Convert.ToInt32(11 * 20);
            defFormat.Font.Name = "Calibri";
            defFormat.FillPattern.Pattern = FlexCel.Core.TFlxPatternStyle.Solid;
            defFormat.FillPattern.FgColorIndex = 30;
            defFormat.Font.ColorIndex = 2;
            // Currency pattern with four sections: positive, negative, zero shown as a dash, and
            // text.
            defFormat.Format = "_-$* #,##0_-;-$* #,##0_-;_-$* \" - \"??_-;_-@_-";
            xlsRowRojoMoneda = excelFile.AddFormat(defFormat);

            defFormat = excelFile.GetDefaultFormat;
            defFormat.Font.Size20 = Convert.ToInt32(11 * 20);
            defFormat.Font.Name = "Calibri";
            defFormat.FillPattern.Pattern = FlexCel.Core.TFlxPatternStyle.Solid;
            // The xlsRowAzul set repeats the same three variants and differs only in its fill and
            // font colour indices.
            defFormat.FillPattern.FgColorIndex = 37;
            defFormat.Font.ColorIndex = 1;
            xlsRowAzul = excelFile.AddFormat(defFormat);

            defFormat = excelFile.GetDefaultFormat;
            defFormat.Font.Size20 = Convert.ToInt32(11 * 20);
            defFormat.Font.Name = "Calibri";
            defFormat.FillPattern.Pattern = FlexCel.Core.TFlxPatternStyle.Solid;
            defFormat.FillPattern.FgColorIndex = 37;
            defFormat.Font.ColorIndex = 1;
            defFormat.Format = "dd/MMM/yy HH:mm";
            xlsRowAzulFecha = excelFile.AddFormat(defFormat);

            defFormat = excelFile.GetDefaultFormat;
            defFormat.Font.Size20 = Convert.ToInt32(11 * 20);
            defFormat.Font.Name = "Calibri";
            defFormat.FillPattern.Pattern = FlexCel.Core.TFlxPatternStyle.Solid;
            defFormat.FillPattern.FgColorIndex = 37;
            defFormat.Font.ColorIndex = 1;
            defFormat.Format = "_-$* #,##0_-;-$* #,##0_-;_-$* \" - \"??_-;_-@_-";
            xlsRowAzulMoneda = excelFile.AddFormat(defFormat);

            defFormat = excelFile.GetDefaultFormat;
            defFormat.Font.Size20 = Convert.ToInt32(11 * 20);
            defFormat.Font.Name = "Calibri";
            defFormat.FillPattern.Pattern = FlexCel.Core.TFlxPatternStyle.Solid;
            // The xlsRowVerde set is the one applied to rows whose status lookup returned data.
            defFormat.FillPattern.FgColorIndex = 43;
            defFormat.Font.ColorIndex = 1;
            xlsRowVerde = excelFile.AddFormat(defFormat);

            defFormat = excelFile.GetDefaultFormat;
            defFormat.Font.Size20 = Convert.ToInt32(11 * 20);
            defFormat.Font.Name = "Calibri";
            defFormat.FillPattern.Pattern = FlexCel.Core.TFlxPatternStyle.Solid;
            defFormat.FillPattern.FgColorIndex = 43;
            defFormat.Font.ColorIndex = 1;
            defFormat.Format = "dd/MMM/yy HH:mm";
            xlsRowVerdeFecha = excelFile.AddFormat(defFormat);

            defFormat = excelFile.GetDefaultFormat;
            defFormat.Font.Size20 = Convert.ToInt32(11 * 20);
            defFormat.Font.Name = "Calibri";
            defFormat.FillPattern.Pattern = FlexCel.Core.TFlxPatternStyle.Solid;
            defFormat.FillPattern.FgColorIndex = 43;
            defFormat.Font.ColorIndex = 1;
            defFormat.Format = "_-$* #,##0_-;-$* #,##0_-;_-$* \" - \"??_-;_-@_-";
            xlsRowVerdeMoneda = excelFile.AddFormat(defFormat);

            // Returns the same workbook object, now holding the added formats.
            return excelFile;
        }

        /// <summary>
        /// Adds the metric columns that the Servicios loop in CargaGrid fills. It works on the
        /// shared myTable, so a second call in the same request would add duplicate column names
        /// and throw.
        /// </summary>
        private void CreaTmpTabla() {
			DataColumn column  = new DataColumn();
				// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
				column.DataType = System.Type.GetType("System.Int32");
				// Ticket, Idproceso and Prioridad are Int32 columns, so the text assigned to them
				// by the loop has to convert to an integer.
				column.ColumnName = "Ticket" ;
				column.AllowDBNull = true ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create second column.
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Estatus" ;
			column.AllowDBNull = true ;
			// Add the column to the table.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create third column.
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Entidad" ;
			column.AllowDBNull = true ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);

			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Servicio" ;
			column.AllowDBNull = true ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Identificador" ;
			column.AllowDBNull = true ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "FechaServicio" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "LocalForaneo" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "TiempoMetrica" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			// The loop writes this column as tiemposervicio, and also uses ZOna and idProceso for
			// other columns. Column lookup by name falls back to a case-insensitive match when no
			// exact name exists.
			column.ColumnName = "TiempoServicio" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "DentrodeMetrica" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "EstatusEntrega" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "Idproceso" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Proceso" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "FechaInicio" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "FechaTermino" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "TiempoAtencion" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "TiempoAtencionGrupo" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "EnMetrica" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Responsable" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.Int32");
			column.ColumnName = "Prioridad" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);
			
			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "Zona" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);

			column  = new DataColumn();
			// Create new DataColumn, set DataType, ColumnName and add to DataTable.    
			column.DataType = System.Type.GetType("System.String");
			column.ColumnName = "MotivoRetraso" ;
			// Add the Column to the DataColumnCollection.
			myTable.Columns.Add(column);

		}
		
		/// <summary>
		/// Sends a one-sheet workbook with fixed text in A1 as a download named after the title,
		/// then ends the response.
		/// </summary>
		protected void button1_Click(object sender, System.EventArgs e)
		{
			ExcelFile Xls = new XlsFile(true);
			Xls.NewFile(1);
			Xls.SetCellValue(1, 1, "Que pex");
			// ToArray is called twice, once for the length header and once for the body, and both
			// calls return the same bytes.
			using (MemoryStream Stream = new MemoryStream()) {
				Xls.Save(Stream);
				
				Response.Clear();
				Response.AddHeader("Content-Disposition", "attachment; filename=" + this.lbTitulo.Text.ToString()+".xls");
				Response.AddHeader("Content-Length", Stream.ToArray().Length.ToString());
				Response.ContentType = "application/excel";
				Response.BinaryWrite(Stream.ToArray());
				Response.End();
			}
		}

		/// <summary>
		/// Saves the in-memory workbook to a uniquely named .xlt file in the temp folder and
		/// deletes it in the finally, even if saving fails. The button text is then read from cell
		/// A1 of the workbook still in memory.
		/// </summary>
		protected void button2_Click(object sender, System.EventArgs e)
		{
			ExcelFile Xls = new XlsFile(true);
			String path = System.IO.Path.GetTempPath();
			// A new Guid per call keeps concurrent requests from sharing a temp file name.
			String file = System.IO.Path.Combine(path, System.Guid.NewGuid().ToString() + ".xlt");
			try
			{
				using (System.IO.FileStream Stream = new System.IO.FileStream(file, System.IO.FileMode.Create, System.IO.FileAccess.Write))
				{
					System.IO.FileInfo fileInfo = new FileInfo(file);
					fileInfo.Attributes = System.IO.FileAttributes.Temporary; //mark the file as temporary.
					Xls.Save(Stream);
				}
			}
			finally
			{
				System.IO.File.Delete(file);
			}
			button2.Text = Xls.GetCellValue(1, 1) as string;
		}
		#endregion
		
		#region Funciones
        /// <summary>
        /// Calls sp_ObtieneForaneoLocal with the incidence and access ids on the FH_Gestion
        /// database and returns Sod_ForaneoLocal from the first row, or -1 when no row comes back.
        /// The server comes from an app setting, and the credentials from the same settings as the
        /// ODBC connection.
        /// </summary>
        private int LocalForaneo (int NoIncidencia ,int idAcceso) {
			int iForaneoLocal = -1;
			String myConnection = "server='" + System.Configuration.ConfigurationManager.AppSettings["Servidor_10_10_4_5"] + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='FH_Gestion'";
			SqlConnection Connection  = new SqlConnection(myConnection);
			SqlCommand myCommand = new SqlCommand();
			myCommand.CommandType = CommandType.Text;
			myCommand.CommandText = "sp_ObtieneForaneoLocal " + NoIncidencia.ToString() + "," + idAcceso.ToString();
			myCommand.Connection = Connection;
			DataSet myDataSet = new DataSet();
			SqlDataAdapter myDataAdapter = new SqlDataAdapter(myCommand);
			// SqlDataAdapter.Fill opens the closed connection itself and closes it again
			// afterwards.
			myDataAdapter.Fill(myDataSet);
			if (myDataSet.Tables[0].Rows.Count > 0) {
				iForaneoLocal = Convert.ToInt32(myDataSet.Tables[0].Rows[0]["Sod_ForaneoLocal"]);
			}
			return iForaneoLocal;
		}

		/// <summary>
		/// Returns true only for text that Convert.ToInt32 accepts: 12 and 12 with surrounding
		/// spaces pass, while an empty string, 12.5 and values outside the Int32 range fail.
		/// </summary>
		private bool IsNumeric(string theValue) {
			try {
				Convert.ToInt32(theValue);
				return true;
			} catch {
				return false;
			}
		}

		/// <summary>
		/// Doubles single quotes so the text can sit inside a quoted SQL literal, turning d'a into
		/// d''a; null is returned unchanged.
		/// </summary>
		private static string EscapaSql(string valor) {
			if (valor == null) return valor;
			return valor.Replace("'", "''");
		}

		/// <summary>
		/// Streams a file from disk as an Excel download in 10000-byte chunks, flushing after each
		/// one, then ends the response. A missing file makes it return without writing anything,
		/// and the caller continues.
		/// </summary>
		private void MuestraExcel(string Archivo)
		{
			System.IO.Stream iStream = null;//Creamos un objeto Stream
			byte[] buffer = new Byte[10000];//Buffer temporal
			int length;//longitud de archivo
			long dataToRead;//cantidad de bytes restantes del archivo
			string filepath = (Archivo); //path del archivo
			string filename = System.IO.Path.GetFileName(filepath);//Extraemos el nombre

			//Se Verifica que el archivo exista
			if (!System.IO.File.Exists(filepath))
			{
				return;
			}

			try
			{
				//Abrimos el archivo en un stream
				iStream = new System.IO.FileStream(filepath, System.IO.FileMode.Open,System.IO.FileAccess.Read, System.IO.FileShare.Read);
          
				//Obtenemos la longitud del archivo
				dataToRead = iStream.Length;
        
				// The headers go out before the first chunk, and the Content-Disposition name is
				// the file's own name without its folder.
				Response.ContentType = "application/vnd.ms-excel";
				//Se añade la cabecera del Archivo
				Response.AddHeader("Content-Disposition","attachment; filename=" + filename);
        
				//Leemos el archivo y los pasamos al HttpResponse
				while(dataToRead > 0)
				{
					//Aseguramos la conexion con el cliente
					if(Response.IsClientConnected)
					{
						// Read may return fewer than 10000 bytes, so only the count actually read
						// is written and subtracted from what remains.
						length = iStream.Read(buffer, 0, 10000);
						Response.OutputStream.Write(buffer, 0, length);
						Response.Flush();
                    
						buffer = new Byte[10000];
						dataToRead = dataToRead - length;
					}
					else
					{
						// When the client disconnects, the loop ends by setting the remaining
						// count below zero.
						dataToRead = -1;
					}
				}       
			}
			catch (System.Exception ex)
			{
				// An error during streaming is written as text into the response, after any bytes
				// already sent.
				Response.Write("Error : " + ex.Message);
			}
			finally
			{
				if (iStream != null) 
				{
					iStream.Close();
				}         
			}
			// Response.End runs after the finally, so the file stream is closed before the request
			// ends.
			Response.End();
		}
		#endregion

        
        /// <summary>
        /// Replaces each header cell's text with oPers.GetHeader for that column index, keyed by
        /// the report name plus the grid ID; the Diferencia Ord. Entrada report keeps the generated
        /// headers.
        /// </summary>
        protected void GrResultado_ItemDataBound(object sender, DataGridItemEventArgs e)
        {
            if (Session["sReporte"].ToString() != "Diferencia Ord. Entrada") {
                if (e.Item.ItemType == ListItemType.Header) {
                    for (int i = 0; i < e.Item.Cells.Count; i++) {
                        e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Session["sReporte"].ToString().Trim()+GrResultado.ID);
                    }
                }
            }
        }

        /// <summary>
        /// Columns for the Movimientos Por Ingeniero rows. Status, FechaRetorno and
        /// FechaCategorizacion allow nulls because a tag with no matching entry order leaves the
        /// dates as DBNull. The other columns reject nulls and are filled from ToString values.
        /// </summary>
        private DataTable GeneraTablaIngeniero()
        {
            DataTable dt = new DataTable();

            DataColumn column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.ColumnName = "Job";
            column2.DataType = System.Type.GetType("System.String");
            column2.AllowDBNull = false;
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.ColumnName = "Ticket";
            column2.DataType = System.Type.GetType("System.String");
            column2.AllowDBNull = false;
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.ColumnName = "Ingeniero";
            column2.DataType = System.Type.GetType("System.String");
            column2.AllowDBNull = false;
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.ColumnName = "ClaveProducto";
            column2.DataType = System.Type.GetType("System.String");
            column2.AllowDBNull = false;
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.ColumnName = "TagSalida";
            column2.DataType = System.Type.GetType("System.String");
            column2.AllowDBNull = false;
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.ColumnName = "Status";
            column2.DataType = System.Type.GetType("System.String");
            column2.AllowDBNull = true;
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.ColumnName = "FechaEntrega";
            column2.DataType = System.Type.GetType("System.String");
            column2.AllowDBNull = false;
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.ColumnName = "FechaRetorno";
            column2.DataType = System.Type.GetType("System.String");
            column2.AllowDBNull = true;
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.ColumnName = "FechaCategorizacion";
            column2.DataType = System.Type.GetType("System.String");
            column2.AllowDBNull = true;
            // Add the Column to the DataColumnCollection.
            dt.Columns.Add(column2);

            return dt;
        }

        /// <summary>
        /// Adds nine nullable string columns in the order Page_Load addresses them by index, from
        /// LocationIdentifier at 0 to SerialErrorMessage at 8. Reordering them changes which
        /// element lands in which column.
        /// </summary>
        private void CreaTableDGI()
        {
            DataColumn column2;

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.AllowDBNull = true;
            column2.DataType = System.Type.GetType("System.String");
            column2.ColumnName = "LocationIdentifier";
            // Add the Column to the DataColumnCollection.
            myTable.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.AllowDBNull = true;
            column2.DataType = System.Type.GetType("System.String");
            column2.ColumnName = "ProductIdentifier";
            // Add the Column to the DataColumnCollection.
            myTable.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.AllowDBNull = true;
            column2.DataType = System.Type.GetType("System.String");
            column2.ColumnName = "FailureAnalysisRequired";
            // Add the Column to the DataColumnCollection.
            myTable.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.AllowDBNull = true;
            column2.DataType = System.Type.GetType("System.String");
            column2.ColumnName = "CountryOfOrigin";
            // Add the Column to the DataColumnCollection.
            myTable.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.AllowDBNull = true;
            column2.DataType = System.Type.GetType("System.String");
            column2.ColumnName = "DefaultCOOFlag";
            // Add the Column to the DataColumnCollection.
            myTable.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.AllowDBNull = true;
            column2.DataType = System.Type.GetType("System.String");
            column2.ColumnName = "RoHSCompliant";
            // Add the Column to the DataColumnCollection.
            myTable.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.AllowDBNull = true;
            column2.DataType = System.Type.GetType("System.String");
            column2.ColumnName = "Notes";
            // Add the Column to the DataColumnCollection.
            myTable.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.AllowDBNull = true;
            column2.DataType = System.Type.GetType("System.String");
            column2.ColumnName = "PIDErrorMessage";
            // Add the Column to the DataColumnCollection.
            myTable.Columns.Add(column2);

            column2 = new DataColumn();
            // Create new DataColumn, set DataType, ColumnName and add to DataTable.    
            column2.AllowDBNull = true;
            column2.DataType = System.Type.GetType("System.String");
            column2.ColumnName = "SerialErrorMessage";
            // Add the Column to the DataColumnCollection.
            myTable.Columns.Add(column2);

        }

        /// <summary>
        /// Sets one discrete value on the named Crystal Reports parameter of reportDocument: the
        /// two-quote text '' becomes DBNull, and anything else is passed as the string. The name
        /// must exist among the report's parameter definitions.
        /// </summary>
        private void SetCurrentValuesForParameterField (ReportDocument reportDocument, string submittedValue, string FIELD_NAME_PARAMETER){
            ParameterValues currentParameterValues = new ParameterValues();
            ParameterDiscreteValue parameterDiscreteValue = new ParameterDiscreteValue();
            // The value is trimmed before the comparison, so '' with surrounding spaces also
            // becomes DBNull.
            if (submittedValue.Trim() != "''")
                parameterDiscreteValue.Value = submittedValue ;
            else
                parameterDiscreteValue.Value = System.DBNull.Value ;
            currentParameterValues.Add(parameterDiscreteValue);
            ParameterFieldDefinitions parameterFieldDefinitions = reportDocument.DataDefinition.ParameterFields;
            ParameterFieldDefinition parameterFieldDefinition = parameterFieldDefinitions[FIELD_NAME_PARAMETER];
            parameterFieldDefinition.ApplyCurrentValues(currentParameterValues);
        }

    }
}
