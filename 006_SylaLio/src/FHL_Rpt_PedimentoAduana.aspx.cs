/*
 * Lists records from a stored procedure in a DataGrid, filtered by a date range, a search text and
 * a status, and turns a chosen row into a downloadable Excel file. Page_Load points the shared
 * oPers at a server and database on every request. On the first request it also prefills the date
 * range from a stored day count and loads the grid. CargaGrid rebuilds the query from the current
 * controls each time it runs. When a row's Select command fires, the row's cell texts go to
 * CargaArchivoAduana. That method fills a FlexCel template with a second procedure's rows and
 * writes the workbook to the response.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace SylaLio
{
    public partial class FHL_Rpt_PedimentoAduana : System.Web.UI.Page
    {
        private DataSet ds = null;
        /// <summary>
        /// Every handler uses this object. Page_Load sets Servidor and DataBase first, and each
        /// query is then set through Sentencia and run by BuscaInfo.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private clsMensajes oMensajes = new clsMensajes();
        /// <summary>
        /// FechaInicio and FechaTermino hold the start and end dates as yyyyMMdd text, built in
        /// CargaGrid for the procedure call.
        /// </summary>
        string FechaInicio = "";
        string FechaTermino = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Session "sServidor" and "lang" must be set; a missing value makes ToString throw.
            oPers.Servidor = Session["sServidor"].ToString().Trim();
            oPers.DataBase = "FH_Quabeza";

            if(!this.Page.IsPostBack)
            {
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FHL_Rpt_PedimentoAduana";

                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro with (nolock) where pag_parametro='ID_DiasFiltroOrdenDistribucion'";
                DataSet dsParametro = oPers.BuscaInfo();
                if (dsParametro != null)
                {
                    // The parameter is a day count, so with a value of 7 the start date is seven
                    // days before today. An empty result table makes Rows[0] throw.
                    da_Ini.Text = DateTime.Now.AddDays(int.Parse(dsParametro.Tables[0].Rows[0][0].ToString()) * -1).ToShortDateString();
                    da_Fin.Text = DateTime.Now.ToShortDateString();
                }

                // On first load the search runs filtered, with empty search text and the default
                // status.
                CargaGrid(true);        
                        
            }
             
        }

        private void CargaGrid(Boolean Filtrado)
        {
            DateTime dtIni, dtFin;
            // If either date box does not parse, the method returns without querying and the grid
            // keeps its old data.
            if (!DateTime.TryParse(da_Ini.Text, out dtIni) || !DateTime.TryParse(da_Fin.Text, out dtFin)) return;
            FechaInicio = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2) + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
            // PadLeft(2) pads with spaces, which this turns into zeros: month 3 and day 5 give "
            // 3" and " 5", then "03" and "05".
            FechaInicio = FechaInicio.Replace(" ", "0");
            FechaTermino = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2) + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
            FechaTermino = FechaTermino.Replace(" ", "0");

            if (Filtrado == true)
            {
                // Single quotes are doubled so the text stays inside its SQL string literal.
                string busqueda = TxtBusqueda.Text.Trim().Replace("'", "''");
                // int.Parse throws if the selected status value is not an integer.
                int estatus = int.Parse(DdlEstatus.SelectedValue.ToString().Trim());
                oPers.Sentencia = "EXECUTE SP_PedimentoAduana '" + busqueda + "','" + busqueda + "','" + busqueda + "','" + FechaInicio.Trim() + "','" + FechaTermino.Trim() + "'," + estatus.ToString();
            }
            else
            {
                // With no search text, '-1' fills the three text arguments and status 1 maps to 3,
                // while any other status maps to 4.
                if (DdlEstatus.SelectedValue.ToString() == "1")
                    oPers.Sentencia = "EXECUTE SP_PedimentoAduana '-1','-1','-1','" + FechaInicio.Trim() + "','" + FechaTermino.Trim() + "',3";
                else
                    oPers.Sentencia = "EXECUTE SP_PedimentoAduana '-1','-1','-1','" + FechaInicio.Trim() + "','" + FechaTermino.Trim() + "',4";
            }
            ds = oPers.BuscaInfo();

            GrAduana.DataSource = ds;
            // Binding the whole page also binds GrAduana to the new result.
            this.DataBind();
        }

        private void CargaArchivoAduana(string pSt_Pedimento, string pSt_Control, string pSt_FechaPedimento)
        {

            DataSet dsAnquel = new DataSet();
            // The row's date is passed as both the first and the second argument. "&nbsp;" is
            // stripped because empty DataGrid cells carry that text.
            oPers.Sentencia = "EXECUTE sp_WebRptImportacionAduana '" + pSt_FechaPedimento.Trim().Replace("&nbsp;", "").Replace("'", "''") + "','" + pSt_FechaPedimento.Trim().Replace("&nbsp;", "").Replace("'", "''") + "','" + pSt_Control.Trim().Replace("&nbsp;", "").Replace("'", "''") + "','" + pSt_Pedimento.Trim().Replace("&nbsp;", "").Replace("'", "''") + "'";
            dsAnquel = oPers.BuscaInfo();
            string TMP_archivo = "";

            //Reporte
            if (Session["lang"].ToString() == "es-MX")
            {
                // Both language branches load the same template.
                TMP_archivo = "c:\\SylaLioPlantillas\\E_S_WMS_Quabeza.xls";
            }
            else
            {
                TMP_archivo = "c:\\SylaLioPlantillas\\E_S_WMS_Quabeza.xls";
            }

            // If there is no result table, no file is sent and the page response continues as
            // normal.
            if (dsAnquel.Tables.Count == 0) return;

            FlexCel.Report.FlexCelReport _FlexCelReport = new FlexCel.Report.FlexCelReport();
            _FlexCelReport.AddTable("Consulta", dsAnquel.Tables[0]);
            _FlexCelReport.SetValue("BookCount", 0);

            Byte[] bytes_Archivo = null;
            // The template is opened read-only, with ReadWrite sharing, so other open handles on
            // it do not block this read.
            using (System.IO.FileStream MyFile = new System.IO.FileStream(TMP_archivo, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            {

                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    // Run reads the template from MyFile and writes the filled workbook into the
                    // memory stream.
                    _FlexCelReport.Run(MyFile, stream);
                    bytes_Archivo = stream.ToArray();
                }
            }


            // Enviar la respuesta al cliente
            Response.Clear();
            // The download name is built from the row's first cell text.
            Response.AddHeader("Content-Disposition", "attachment; filename=Pedimento Aduana " + pSt_Pedimento.Trim() + ".xls");
            Response.AddHeader("Content-Length", bytes_Archivo.Length.ToString());
            Response.ContentType = "application/excel";
            Response.BinaryWrite(bytes_Archivo);
            Response.End();
            _FlexCelReport.ClearConnections();

        }

        protected void imgBuscaOrden_Click(object sender, ImageClickEventArgs e)
        {
            // The search is filtered only when the search box has text.
            CargaGrid((TxtBusqueda.Text.Length > 0));
        }

        protected void GrAduana_ItemCommand(object source, DataGridCommandEventArgs e)
        {
            string st_Pedimento = "";
            string st_Control = "";
            string st_FechaPedimento = "";

            // Cells 1, 2 and 4 are read by position, so the grid's column order must match these
            // indexes.
            st_Pedimento = e.Item.Cells[1].Text;
            st_FechaPedimento = e.Item.Cells[2].Text;
            st_Control = e.Item.Cells[4].Text;

            if (e.CommandName == "Select")
            {
                CargaArchivoAduana(st_Pedimento, st_Control, st_FechaPedimento);
                
            }
        }
    }
}
