/*
 * Lists every product, joined with its family, client, brand, type, manufacturer and country
 * descriptions, in a paged grid, and exports the same query to an Excel file. The culture is set
 * twice from Session["lang"]: once in InitializeCulture, before controls load, and again in
 * Page_Load. CargaGrid runs the query over ODBC on each load unless the "fi" query-string key is
 * present, and the paging handler runs it again after changing the page index. ImExcel_Click sends
 * the query through the shared persistence object and fills a FlexCel template, picked by
 * language, with the result under the table name "Consulta". It then streams the workbook to the
 * browser as an attachment.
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
using System.Security.Cryptography;
using System.IO;
using ConsumeCalranex_WS;

using AjaxControlToolkit;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using FlexCel.Render;
using FlexCel.Report;
using FlexCel.Pdf;

using System.Threading;
using System.Globalization;

namespace SylaLio
{
    public class FH_RptProducto : System.Web.UI.Page
    {
        
        string strSQL="";
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid GrProductos;
        protected System.Web.UI.WebControls.ImageButton ImExcel;
        /// <summary>
        /// Name under which the data table is registered for the report, and it must match the
        /// dataset name used inside the template; CargaGrid also copies it into the session for the
        /// export.
        /// </summary>
        string lsDataset="";
        FlexCel.Core.ExcelFile Xls = null;
        System.Data.DataTable myTable = new System.Data.DataTable("Servicio");
        clsPersLorraVio oPers = new clsPersLorraVio();
        protected System.Web.UI.WebControls.Button button1;
        protected System.Web.UI.WebControls.Button button2;
        private DataSet dsTemp = null;
        private DataSet dsReporte = null;
        /// <summary>
        /// Template path set by CargaGrid; ImExcel_Click declares a local of the same name, so the
        /// export uses its own language-based path instead.
        /// </summary>
        private string lsExcel = "";

        

        protected void Page_Load(object sender, System.EventArgs e)
        {
            // The persistence object needs the server and database before ImExcel_Click calls
            // BuscaInfo, and Session must already hold both keys.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
           
            String CarpetaXML;
            CarpetaXML = "c:\\tmp\\resp_calranex" + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + ".xml";

            // Loading happens on postbacks too, because the grid data is not kept between
            // requests.
            if (Request.QueryString["fi"] == null)
            {
                CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString());
            }
            string lsLang;
            // Expects Session["lang"] to be set; a non-empty value such as "es-MX" becomes both
            // the UI culture and the formatting culture.
            lsLang = Session["lang"].ToString();
            if (lsLang != null)
                {
                    if (Session["lang"] == null)
                        Session.Add("lang", lsLang);

                    if (lsLang != "")
                    {
                        try
                        {
                            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lsLang);
                            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lsLang);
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
        /// Builds the product query, fills table "tclientes" into dsTemp and binds the grid.
        /// Because DataBind is called on the page, every control on the page is bound, not only
        /// GrProductos.
        /// </summary>
        private void CargaGrid(String fsServidor, String fsBase)
        {

            OdbcConnection olCnnX;

            OdbcDataAdapter da;
            string lsRutaPlantillas = "c:/SylaLioPlantillas";

            string lsCnn = "";
            strSQL = "select p.producto,p.familiapt,f.descripcion descripcionf,p.clienteglobal,c.razonsocial,p.claveproducto,p.fabricante,fa.descripcion descripcionfa,p.pais,pa.descripcion descripcionpa,p.tipoproducto,t.descripcion descripciont,";
            strSQL += "p.descripcion descripcionp,p.marca,m.descripcion descripcionm,observaciones,p.status,UnidadContenidoReal,minimo,maximo,reorden,existencia,apartado,color,";
            strSQL += "numerocajas,pesokilogramos,costousd,collection,companycode,temporada,p.departamento,p.modelo ";
            strSQL += " from producto p with(nolock)";
            strSQL += "left outer join familiapt f with(nolock) on f.familiapt=p.familiapt ";
            strSQL += "left outer join cliente c with(nolock) on c.cliente=p.clienteglobal ";
            strSQL += "left outer join marca m with(nolock) on m.marca=p.marca ";
            strSQL += "left outer join tipoproducto t with(nolock) on t.tipoproducto=p.tipoproducto ";
            strSQL += "left outer join fabricante fa with(nolock) on fa.fabricante=p.fabricante ";
            strSQL += "left outer join pais pa with(nolock) on pa.pais=p.pais ";
            strSQL += "order by p.producto";

            // Server and database come from the caller; the user and password come from the
            // application settings.
            lsCnn = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            olCnnX = new OdbcConnection(lsCnn);
            da = new OdbcDataAdapter(strSQL, olCnnX);
            // Close in finally releases the connection even if Fill throws.
            try
            {
                olCnnX.Open();
                dsTemp = new DataSet();
                da.Fill(dsTemp, "tclientes");
            }
            finally
            {
                olCnnX.Close();
            }
            this.GrProductos.DataSource = dsTemp;
            this.DataBind();

            // Template path and dataset name are stored for the export; the session copy survives
            // to later postbacks, while the fields are reset on each request.
            lsExcel = lsRutaPlantillas + "/Productos.xls";
           
            lsDataset = "Consulta";

            Session["lsDataset"] = "Consulta";
        }
        /// <summary>
        /// Runs early in the page lifecycle, before control values and resources are read, so
        /// localized text and number formats follow the session language on the first render.
        /// </summary>
        protected override void InitializeCulture()
        {
            string lsLang = Session["lang"].ToString();
            
            if (lsLang != null)
                {
                    if (lsLang != "")
                    {
                        try
                        {
                            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lsLang);
                            System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lsLang);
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
        /// The page-change handler is attached in code here rather than declared, and it must be in
        /// place before postback events fire.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            GrProductos.PageIndexChanged += new DataGridPageChangedEventHandler(GrProductos_PageIndexChanged);
        }
        
        /// <summary>
        /// Sets the new page index first, then rebinds, so that DataGrid slices the freshly loaded
        /// data at the requested page.
        /// </summary>
        private void GrProductos_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
        {
            
            GrProductos.CurrentPageIndex = e.NewPageIndex;
            
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString());
            
        }
        
        protected void GrProductos_ItemDataBound(Object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {

                // Skips the last cell: with 5 header cells, indexes 0 to 3 get text from
                // GetHeader, looked up by column index, page name and grid ID, and cell 4 keeps
                // its original header.
                for (int i = 0; i < e.Item.Cells.Count - 1; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), GrProductos.ID); 
                }
                
                
            }
        }
        protected void ImExcel_Click(object sender, ImageClickEventArgs e)
        {

            string lsExcel = "";
            
            // Same query as CargaGrid, but run through BuscaInfo, which uses the server and
            // database set on oPers in Page_Load.
            oPers.Sentencia = "select p.producto,p.familiapt,f.descripcion descripcionf,p.clienteglobal,c.razonsocial,p.claveproducto,p.fabricante,fa.descripcion descripcionfa,p.pais,pa.descripcion descripcionpa,p.tipoproducto,t.descripcion descripciont,";
            oPers.Sentencia += "p.descripcion descripcionp,p.marca,m.descripcion descripcionm,observaciones,p.status,UnidadContenidoReal,minimo,maximo,reorden,existencia,apartado,color,";
            oPers.Sentencia += "numerocajas,pesokilogramos,costousd,collection,companycode,temporada,p.departamento,p.modelo ";
            oPers.Sentencia += " from producto p with(nolock)";
            oPers.Sentencia += "left outer join familiapt f with(nolock) on f.familiapt=p.familiapt ";
            oPers.Sentencia += "left outer join cliente c with(nolock) on c.cliente=p.clienteglobal ";
            oPers.Sentencia += "left outer join marca m with(nolock) on m.marca=p.marca ";
            oPers.Sentencia += "left outer join tipoproducto t with(nolock) on t.tipoproducto=p.tipoproducto ";
            oPers.Sentencia += "left outer join fabricante fa with(nolock) on fa.fabricante=p.fabricante ";
            oPers.Sentencia += "left outer join pais pa with(nolock) on pa.pais=p.pais ";
            oPers.Sentencia += "order by p.producto";
            

            DataSet myDataSet = oPers.BuscaInfo();

           
            // Only "es-MX" selects the Spanish template; any other language uses the default one.
            if (Session["lang"].ToString() == "es-MX")
            {
                lsExcel = "c:\\SylaLioPlantillas\\Productos.es-MX.xls";
            }
            else
            {
                lsExcel = "c:\\SylaLioPlantillas\\Productos.xls";
            }


            // With no result table, the handler returns and the current page is rendered again
            // without a download.
            if (myDataSet.Tables.Count == 0)
                return;

         
            FlexCel.Report.FlexCelReport fr = new FlexCel.Report.FlexCelReport();
            // Session["lsDataset"] is set only in CargaGrid; if the grid never loaded in this
            // session the same table name is used directly.
            fr.AddTable(Session["lsDataset"] == null ? "Consulta" : Session["lsDataset"].ToString(), myDataSet.Tables[0]);
            fr.SetValue("BookCount", 0);
         
            byte[] result = null;
            // FileShare.ReadWrite lets the template be opened while another process holds it for
            // writing; the report is rendered into memory so its length is known before sending.
            using (FileStream templateStream = new FileStream(lsExcel, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {

                using (MemoryStream stream = new MemoryStream())
                {
                    fr.Run(templateStream, stream);
                    result = stream.ToArray();
                }
            }
         
            // Clearing the response drops any page output already buffered, so the body holds only
            // the workbook bytes; Response.End then stops the page from rendering after them.
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment; filename=Productos.xls");
            Response.AddHeader("Content-Length", result.Length.ToString());
            Response.ContentType = "application/excel";
            Response.BinaryWrite(result);
            Response.End();

            fr.ClearConnections();
        }
    }
}
