/*
 * Loads the rows of a query held in session into a paged grid and offers them as an Excel
 * download. On every request Page_Load reads the server, database, query and report key from
 * session and sets the title. CargaGrid then runs the query over ODBC and copies chosen columns
 * into the fixed-schema myTable. It binds that table to the grid and keeps a copy in dsReporte.
 * The Excel button feeds dsReporte into FlexCelReport with the template path that CargaGrid set,
 * so export depends on CargaGrid having run earlier in the same request.
 */
using System;
using System.IO;
using System.Data;
using System.Data.Odbc;
using System.ComponentModel;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Threading;
using System.Globalization;
using FlexCel.Render;
using FlexCel.Pdf;
using FlexCel.Report;
using FlexCel.Core;

namespace SylaLio {
    public class ConsultaConcentrado : System.Web.UI.Page {
        protected System.Web.UI.WebControls.Button button1;
        protected System.Web.UI.WebControls.Button button2;
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        /// <summary>
        /// Name of the table that Fill creates in dsTemp; CargaGrid sets it to "Servicio".
        /// </summary>
        string lsDataset = "";
        /// <summary>
        /// Raw query result; rebuilt on each CargaGrid call.
        /// </summary>
        DataSet dsTemp;
        /// <summary>
        /// Holds a copy of myTable for the Excel export; rebuilt on each CargaGrid call.
        /// </summary>
        DataSet dsReporte;
        protected System.Web.UI.WebControls.DataGrid GrResultado;
        private FlexCel.Core.ExcelFile Xls = null;
        /// <summary>
        /// Template path set by CargaGrid and opened by ExportaGridAExcel.
        /// </summary>
        string lsExcel;
        protected System.Web.UI.WebControls.ImageButton ImExcel;
        /// <summary>
        /// Kept as a field and reused, so CreaTmpTabla must clear it before each rebuild.
        /// </summary>
        private DataTable myTable = new DataTable("Servicio");

        /// <summary>
        /// Page_Load sets Servidor and DataBase from session before any header, message or stored
        /// procedure call goes through this object.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();

        protected void Page_Load(object sender, System.EventArgs e) {
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim();
            // The header key is "lbTitulo" plus the trimmed report key, e.g. report "Conc" gives
            // "lbTituloConc".
            lbTitulo.Text = oPers.GetHeader(0, this.ToString(), "lbTitulo" + Session["sReporte"].ToString().Trim());

            // The grid is reloaded on every request, postbacks included, so myTable and dsReporte
            // are filled before the paging and Excel events run, which fire after Load.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), Session["sQry"].ToString(), Session["sReporte"].ToString());
            string selectedLanguage = Session["lang"] == null ? null : Session["lang"].ToString();
            if (selectedLanguage != null) {
                if (Session["lang"] == null) { Session.Add("lang", selectedLanguage); }
                if (selectedLanguage != "") {
                    try {
                        // The UI culture uses the name as given, while CreateSpecificCulture turns
                        // a neutral name into a specific culture for date and number formatting.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(selectedLanguage);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(selectedLanguage);
                    } catch {
                        // An unknown culture name throws from the CultureInfo calls; the message
                        // is shown and the method returns.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }

                }
            }
        }
        /// <summary>
        /// Runs before the controls are built in the page life cycle, so the thread cultures set
        /// here apply to the whole request.
        /// </summary>
        protected override void InitializeCulture() {
            String selectedLanguage = Session["lang"] == null ? null : Session["lang"].ToString();
            if (selectedLanguage != null) {
                if (selectedLanguage != "") {
                    try {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(selectedLanguage);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(selectedLanguage);
                    } catch (Exception ex) {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }

                }
            }
        }

        #region Web Form Designer generated code
        /// <summary>
        /// Events are wired before base.OnInit so the handlers are attached before any later page
        /// stage.
        /// </summary>
        override protected void OnInit(EventArgs e) {
            //
            // CODEGEN: esta llamada es requerida por el Diseñador de Web Forms ASP.NET.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Método requerido para admitir el Diseñador. No se puede modificar
        /// el contenido del método con el editor de código.
        /// </summary>
        private void InitializeComponent() {
            this.GrResultado.PageIndexChanged += new System.Web.UI.WebControls.DataGridPageChangedEventHandler(this.GrResultado_PageIndexChanged);
            this.ImExcel.Click += new System.Web.UI.ImageClickEventHandler(this.ImExcel_Click);

        }
        #endregion

        /// <summary>
        /// Calls a stored procedure with the incident and access ids and maps Sod_ForaneoLocal of
        /// the first row: 0 gives "Local", 1 gives "Foraneo", and any other value or no rows gives
        /// "".
        /// </summary>
        private string LocalForaneo(int NoIncidencia, int idAcceso) {
            string lsLocalForaneo = "";
            int IdLocalForaneo = -1;
            oPers.Sentencia = "sp_ObtieneForaneoLocal " + NoIncidencia.ToString() + "," + idAcceso.ToString();
            DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0) {
                IdLocalForaneo = Convert.ToInt32(ds.Tables[0].Rows[0]["Sod_ForaneoLocal"]);
                if (IdLocalForaneo == 0) {
                    lsLocalForaneo = "Local";
                }

                if (IdLocalForaneo == 1) {
                    lsLocalForaneo = "Foraneo";
                }
            } else
                lsLocalForaneo = "";
            return lsLocalForaneo;
        }

        /// <summary>
        /// CargaGrid writes each of these twelve columns by name, so a rename here needs the same
        /// change there; name lookup in DataRow falls back to case-insensitive, so "zona" there
        /// finds "Zona" here.
        /// </summary>
        private void CreaTmpTabla() {
            // Both rows and columns are cleared so each call starts from an empty schema;
            // otherwise adding "Ticket" again would throw a duplicate column error.
            myTable.Clear();
            myTable.Columns.Clear();

            DataColumn cols = new DataColumn();
            // Ticket is the only integer column; every other column is a string, so values stored
            // there are converted to text.
            cols.DataType = System.Type.GetType("System.Int32");
            cols.ColumnName = "Ticket";
            cols.AllowDBNull = true;
            myTable.Columns.Add(cols);

            cols = new DataColumn();
            cols.DataType = System.Type.GetType("System.String");
            cols.ColumnName = "Estatus";
            cols.AllowDBNull = true;
            myTable.Columns.Add(cols);

            cols = new DataColumn();
            cols.DataType = System.Type.GetType("System.String");
            cols.ColumnName = "Servicio";
            cols.AllowDBNull = true;
            myTable.Columns.Add(cols);

            cols = new DataColumn();
            cols.DataType = System.Type.GetType("System.String");
            cols.ColumnName = "Identificador";
            cols.AllowDBNull = true;
            myTable.Columns.Add(cols);

            cols = new DataColumn();
            cols.DataType = System.Type.GetType("System.String");
            cols.ColumnName = "prioridad";
            cols.AllowDBNull = true;
            myTable.Columns.Add(cols);

            cols = new DataColumn();
            cols.DataType = System.Type.GetType("System.String");
            cols.ColumnName = "Zona";
            cols.AllowDBNull = true;
            myTable.Columns.Add(cols);

            cols = new DataColumn();
            cols.DataType = System.Type.GetType("System.String");
            cols.ColumnName = "FechaIncidencia";
            myTable.Columns.Add(cols);

            cols = new DataColumn();
            cols.DataType = System.Type.GetType("System.String");
            cols.ColumnName = "LocalForaneo";
            myTable.Columns.Add(cols);

            cols = new DataColumn();
            cols.DataType = System.Type.GetType("System.String");
            cols.ColumnName = "TiempoMetrica";
            myTable.Columns.Add(cols);

            cols = new DataColumn();
            cols.DataType = System.Type.GetType("System.String");
            cols.ColumnName = "TiempoServicio";
            myTable.Columns.Add(cols);

            cols = new DataColumn();
            cols.DataType = System.Type.GetType("System.String");
            cols.ColumnName = "DentrodeMetrica";
            myTable.Columns.Add(cols);

            cols = new DataColumn();
            cols.DataType = System.Type.GetType("System.String");
            cols.ColumnName = "EstatusEntrega";
            myTable.Columns.Add(cols);
        }

        private void CargaGrid(string fsServidor, string fsBase, string fsQry, string fsReporte) {
            OdbcConnection cnn;
            OdbcDataAdapter cmd;
            DataTable dt;
            string lsPlantillas = "c:/SylaLioPlantillas";
            string lsCadenaConexion;

            // Server and database come from session, and the login comes from the appSettings
            // keys.
            lsCadenaConexion = "Driver={SQL Server}; Server=" + fsServidor + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            cnn = new OdbcConnection(lsCadenaConexion);
            cmd = new OdbcDataAdapter(fsQry, cnn);
            // The connection is opened before Fill, so the adapter leaves it open; the finally
            // below disposes it whether Fill succeeds or throws.
            cnn.Open();
            dsTemp = new DataSet();
            dsReporte = new DataSet();

            lsDataset = "";

            lsDataset = "Servicio";
            lsExcel = lsPlantillas + "/Servicioconcentrado.xls";


            CreaTmpTabla();
            try {
                cmd.Fill(dsTemp, lsDataset);
            } finally {
                cmd.Dispose();
                cnn.Dispose();
            }
            dt = dsTemp.Tables[lsDataset];
            if (dt.Rows.Count > 0) {
                // dsTemp is new on each call, so Tables[0] is the table just filled under
                // lsDataset.
                foreach (DataRow dr in dsTemp.Tables[0].Rows) {
                    DataRow myRow;
                    //indicadores
                    myRow = myTable.NewRow();
                    myRow["Ticket"] = dr["Id_incidencia"];
                    myRow["Estatus"] = dr["Estatus"];
                    myRow["Servicio"] = dr["Procedimiento"];
                    myRow["Identificador"] = dr["Identificador"];
                    myRow["FechaIncidencia"] = dr["FechaIncidencia"];
                    myRow["EstatusEntrega"] = dr["EstatusEntrega"];
                    myRow["LocalForaneo"] = dr["LocalForaneo"];
                    // A positive metric is kept and any other value becomes text, e.g. 45 is
                    // stored as "45" and 0 as "Sin metrica".
                    myRow["TiempoMetrica"] = Convert.ToInt32(dr["TiempoMetrica"]) > 0 ? dr["TiempoMetrica"] : "Sin metrica";
                    myRow["TiempoServicio"] = dr["Tiempoatencion"];
                    myRow["prioridad"] = dr["prioridad"];
                    myRow["zona"] = dr["zona"];
                    myRow["DentrodeMetrica"] = dr["ResultadoMetrica"];
                    myTable.Rows.Add(myRow);
                }
                GrResultado.Visible = true;
                GrResultado.DataSource = myTable.DefaultView;
                // Page-level DataBind binds the grid and every other control on the page, so the
                // grid shows the current CurrentPageIndex.
                DataBind();
                try {
                    // dsReporte is new here and has no "Servicio" table, so Remove throws; the
                    // empty catch swallows it and the finally still adds the copy.
                    dsReporte.Tables.Remove("Servicio");
                } catch (Exception ex) {
                } finally {
                    // The copy keeps the table name "Servicio" from myTable and is independent of
                    // it, so a later CreaTmpTabla clear does not empty the export data.
                    dsReporte.Tables.Add(myTable.DefaultView.Table.Copy());
                    dsReporte.DataSetName = "Servicio";
                }

            }
        }     

        private void ExportaGridAExcel(string fsReporte) {
            Byte[] lbts; ;

            // dsReporte gets a table only when the query returned rows, so an empty result makes
            // the export do nothing.
            if (dsReporte.Tables.Count == 0)
                return;

            FlexCelReport fr = new FlexCelReport();
            fr.AddTable(dsReporte);

            // Sets the report variable BookCount to 0 before the template is run.
            fr.SetValue("BookCount", 0);

            lbts = null;
            // FileShare.ReadWrite lets the template be read even while another process has it open
            // for writing.
            using (System.IO.FileStream SimpleFileStream = new System.IO.FileStream(lsExcel, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite)) {
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream()) {
                    // Run reads the template and writes the filled workbook into memory, so its
                    // byte length is known before the response headers are sent.
                    fr.Run(SimpleFileStream, memoryStream);
                    lbts = memoryStream.ToArray();
                }
            }
            Response.Clear();
            // The download name is the page title plus ".xls".
            Response.AddHeader("Content-Disposition", "attachment; filename=" + lbTitulo.Text.ToString() + ".xls");
            Response.AddHeader("Content-Length", lbts.Length.ToString());
            Response.ContentType = "application/excel";
            Response.BinaryWrite(lbts);

            Response.End();
            fr.ClearConnections();
        }

        private void GrResultado_PageIndexChanged(object source, System.Web.UI.WebControls.DataGridPageChangedEventArgs e) {
            // Page_Load has already bound the grid at the old index, so the data is bound again
            // here for the new index to take effect.
            GrResultado.CurrentPageIndex = e.NewPageIndex;
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), Session["sQry"].ToString(), Session["sReporte"].ToString());
        }

        private void ImExcel_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
            // The export runs against dsReporte, which CargaGrid filled during this request's
            // Page_Load.
            ExportaGridAExcel(lbTitulo.Text);
        }

        protected void GrResultado_ItemDataBound(object sender, DataGridItemEventArgs e) {
            int cont;

            if (e.Item.ItemType == ListItemType.Header) {
                for (cont = 0; cont < e.Item.Cells.Count; cont++) {
                    // Each header cell gets its text by column index, using the report key plus
                    // the grid ID as the key, e.g. "Conc" and "GrResultado" give
                    // "ConcGrResultado".
                    e.Item.Cells[cont].Text = oPers.GetHeader(cont, this.ToString(), Session["sReporte"].ToString().Trim() + GrResultado.ID);
                }
            }
        }
    }
}
