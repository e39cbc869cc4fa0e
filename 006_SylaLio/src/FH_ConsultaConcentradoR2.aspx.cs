using System;
using System.Data;
using System.Data.Odbc;
using System.IO;
using System.IO.Compression;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using CrystalDecisions.Shared;
using CrystalDecisions.CrystalReports.Engine;
using CrystalDecisions.Web;
using FlexCel.Core;

namespace SylaLio
{
    public class ConsultaConcentradoR2 : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Button button1;
        protected System.Web.UI.WebControls.Button button2;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid GrResultado;
        protected System.Web.UI.WebControls.ImageButton ImExcel;

        /// <summary>
        /// Holds the raw query result, filled under the table name "Servicio"; it is rebuilt on
        /// every call to CargaGrid.
        /// </summary>
        DataSet dsTemp;
        /// <summary>
        /// Holds the copy of myTable that ExportaGridAExcel hands to FlexCel; it stays empty when
        /// the query returns no rows.
        /// </summary>
        DataSet dsReporte;
        string lsExcel;
        string lsDataset = "";
        ExcelFile Xls = null;
        /// <summary>
        /// Grid and export source; CreaTmpTabla gives it a fixed set of twelve columns, and
        /// CargaGrid fills it from the query rows.
        /// </summary>
        DataTable myTable = new DataTable("Servicio");
        clsPersLorraVio oPers = new clsPersLorraVio();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, so the fields are refilled before
            // ImExcel_Click or the page-change handler run. Every Session key read here must be
            // set beforehand, since ToString on a missing key throws.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim();
            lbTitulo.Text = Session["sReporte"].ToString();
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(),
                Session["sQry"].ToString(), Session["sReporte"].ToString());
        }

        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent()
        {
            this.ImExcel.Click += new System.Web.UI.ImageClickEventHandler(this.ImExcel_Click);
        }

        private string LocalForaneo(int NoIncidencia, int idAcceso)
        {
            string sForaneo = "";
            int idForaneoLocal = -1;

            // Asks the stored procedure for the Sod_ForaneoLocal flag of one incidence and access;
            // only the first returned row is read.
            oPers.Sentencia = "sp_ObtieneForaneoLocal " + NoIncidencia + "," + idAcceso;
            DataSet DsTmp = oPers.BuscaInfo();

            if (DsTmp.Tables[0].Rows.Count > 0)
            {
                idForaneoLocal = System.Convert.ToInt32(DsTmp.Tables[0].Rows[0]["Sod_ForaneoLocal"]);
                // Maps 0 to "Local" and 1 to "Foraneo"; any other value, like no row at all,
                // leaves the empty string.
                if (idForaneoLocal == 0)
                {
                    sForaneo = "Local";
                }
                if (idForaneoLocal == 1)
                {
                    sForaneo = "Foraneo";
                }
            }
            else
                sForaneo = "";

            return sForaneo;
        }

        private void CreaTmpTabla()
        {
            // Rows are cleared before the columns, and the columns are rebuilt on each call.
            // Without this, a second CargaGrid in the same request, as on a page change, would add
            // columns with names that already exist and throw.
            myTable.Clear();
            myTable.Columns.Clear();

            DataColumn column;

            // Only the first six columns set AllowDBNull explicitly; a new DataColumn already
            // allows nulls by default, so the rest accept nulls too.
            column = new DataColumn();
            column.DataType = System.Type.GetType("System.Int32");
            column.ColumnName = "Ticket";
            column.AllowDBNull = true;

            myTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Estatus";
            column.AllowDBNull = true;

            myTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Servicio";
            column.AllowDBNull = true;

            myTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Identificador";
            column.AllowDBNull = true;

            myTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "prioridad";
            column.AllowDBNull = true;

            myTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "Zona";
            column.AllowDBNull = true;

            myTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "FechaIncidencia";
            myTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "LocalForaneo";
            myTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "TiempoMetrica";
            myTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "TiempoServicio";
            myTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "DentrodeMetrica";
            myTable.Columns.Add(column);

            column = new DataColumn();
            column.DataType = System.Type.GetType("System.String");
            column.ColumnName = "EstatusEntrega";
            myTable.Columns.Add(column);
        }

        private void CargaGrid(String fsServidor, string fsBase, String fsQry,string fsReporte)
        {
            OdbcConnection cnnWEB;
            OdbcDataAdapter cmdWEB;
            DataTable Table;
            string strConnWEB, lsPlantillas;
            // The Excel template is read from this fixed folder, and lsExcel is set from it below
            // for ExportaGridAExcel.
            lsPlantillas = "c:/SylaLioPlantillas";
            string lsSql = "";
            // cadena conexion
            strConnWEB = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            cnnWEB = new OdbcConnection(strConnWEB);
            cmdWEB = new OdbcDataAdapter(fsQry, cnnWEB);
            // Fill would open and close the connection on its own; opened here, it stays open
            // until the Close two lines down.
            cnnWEB.Open();
            dsTemp = new DataSet();
            dsReporte = new DataSet();
            lsSql = "";
            lsSql = "Servicio";
            lsExcel = lsPlantillas + "/ServicioconcentradoR2.xls";

            CreaTmpTabla();
            cmdWEB.Fill(dsTemp, lsSql);
            cnnWEB.Close();
            Table = dsTemp.Tables[lsSql];
            // When the query returns no rows, the grid is not bound and dsReporte stays without
            // tables, so the export quietly does nothing.
            if (Table.Rows.Count > 0)
            {
                foreach (DataRow Row in dsTemp.Tables[0].Rows)
                {
                    DataRow myRow;
                    myRow = myTable.NewRow();
                    // Maps the query's column names to the grid's names, for example Procedimiento
                    // to Servicio and Tiempoatencion to TiempoServicio.
                    myRow["Ticket"] = Row["Id_incidencia"];
                    myRow["Estatus"] = Row["Estatus"];
                    myRow["Servicio"] = Row["Procedimiento"];
                    myRow["Identificador"] = Row["Identificador"];
                    myRow["FechaIncidencia"] = Row["FechaIncidencia"];
                    myRow["EstatusEntrega"] = Row["EstatusEntrega"];
                    myRow["LocalForaneo"] = Row["LocalForaneo"];
                    // A metric of 0 or less is shown as the text "Sin metrica", while a positive
                    // one such as 45 is kept as 45. The column is a string, so both fit.
                    myRow["TiempoMetrica"] = Convert.ToInt32(Row["TiempoMetrica"])>0 ? Row["TiempoMetrica"] : "Sin metrica";
                    myRow["TiempoServicio"] = Row["Tiempoatencion"];
                    myRow["prioridad"] = Row["prioridad"];
                    // Column lookup by name ignores case when there is no exact match, so "zona"
                    // finds the "Zona" column.
                    myRow["zona"] = Row["zona"];
                    myRow["DentrodeMetrica"] = Row["ResultadoMetrica"];
                    myTable.Rows.Add(myRow);
                }

                GrResultado.Visible = true;
                GrResultado.DataSource = myTable.DefaultView;
                // Binds the whole page, which pulls the grid's data from myTable.DefaultView at
                // its CurrentPageIndex.
                this.DataBind();
                try
                {
                    // dsReporte was just created empty, so this Remove throws and the catch
                    // ignores it. The finally block then always adds the table.
                    dsReporte.Tables.Remove("Servicio");
                }
                catch (Exception)
                {
                }
                finally
                {
                    // DefaultView.Table is myTable itself; Copy gives dsReporte its own table with
                    // schema and rows, still named "Servicio".
                    dsReporte.Tables.Add(myTable.DefaultView.Table.Copy());
                    dsReporte.DataSetName = "Servicio";
                }
            }
        }

        private void ExportaGridAExcel(string fsReporte)
        {
            // Guards the case where CargaGrid found no rows in this request.
            if (dsReporte.Tables.Count == 0)
                return;
            FlexCel.Report.FlexCelReport oXls = new FlexCel.Report.FlexCelReport();
            oXls.AddTable(dsReporte);
            oXls.SetValue("BookCount", 0);
            byte[] fileContents = null;
            // The template is opened read-only, and FileShare.ReadWrite lets other requests open
            // the same file at the same time.
            using (FileStream template = new FileStream(this.lsExcel,
                            FileMode.Open,
                            FileAccess.Read,
                            FileShare.ReadWrite))
            {
                using (MemoryStream stream = new MemoryStream())
                {

                    // FlexCel fills the template with dsReporte's table and writes the workbook
                    // into memory, so its byte length is known for Content-Length.
                    oXls.Run(template, stream);
                    fileContents = stream.ToArray();
                }
            }
            Response.Clear();
            // The download name is the report title, which Page_Load took from
            // Session["sReporte"].
            Response.AddHeader("Content-Disposition", "attachment; filename=" + lbTitulo.Text.ToString() + ".xls");
            Response.AddHeader("Content-Length", fileContents.Length.ToString());
            Response.ContentType = "application/excel";
            Response.BinaryWrite(fileContents);
            // Response.End stops the page from rendering, so the browser gets only the workbook
            // bytes.
            Response.End();
            oXls.ClearConnections();
        }

        private void GrResultado_PageIndexChanged(object source,
            System.Web.UI.WebControls.DataGridPageChangedEventArgs e)
        {
            // Page_Load has already bound the grid once in this request; setting the new index and
            // reloading binds it again at the requested page.
            GrResultado.CurrentPageIndex = e.NewPageIndex;
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(),
                Session["sQry"].ToString(), Session["sReporte"].ToString());
        }

        private void ImExcel_Click(object sender, ImageClickEventArgs e)
        {
            // Page_Load runs before this handler on the postback, so dsReporte already holds the
            // current query result when the export reads it.
            ExportaGridAExcel(lbTitulo.Text);
        }
    }
}
