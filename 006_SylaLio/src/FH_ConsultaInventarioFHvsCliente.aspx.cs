/*
 * Runs an ODBC query against SQL Server, using the server, database and query text held in
 * session, and copies the rows into a fixed set of columns. The result is shown in a paged
 * DataGrid and can be streamed through a FlexCel Excel template as a download. Page_Load and the
 * page-change handler both call CargaGrid. CargaGrid rebuilds the table through CreaTmpTabla,
 * binds the grid and keeps a copy in dsReporte. ExportaGridAExcel reads dsReporte and lsExcel,
 * which that earlier CargaGrid call set in the same request. The thread culture comes from the
 * session "lang" value, and header cell texts come from oPers.GetHeader for each column index.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.IO;
using System.Data.Odbc;
using FlexCel.Report;
using FlexCel.Core;
using System.Globalization;
using System.Threading;
using FlexCel.XlsAdapter;


namespace SylaLio
{
    public class FH_ConsultaInventarioFHvsCliente : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected Label lbTitulo;
        protected DataGrid GrResultado;
        protected ImageButton ImExcel;
        protected Button button1;
        protected Button button2;

        /// <summary>
        /// These fields belong to the page instance, so each request starts with them empty until
        /// CargaGrid fills them.
        /// </summary>
        DataSet dsTemp;
        DataSet dsReporte;
        /// <summary>
        /// Path of the FlexCel template, set by CargaGrid and opened by ExportaGridAExcel.
        /// </summary>
        string lsExcel;
        string lsDataset = "";
        FlexCel.Core.ExcelFile Xls = null;
        /// <summary>
        /// Grid source, reset and refilled by each CargaGrid call; its name Servicio carries over
        /// to the copy placed in dsReporte.
        /// </summary>
        DataTable myTable = new DataTable("Servicio");
        clsPersLorraVio oPers= new clsPersLorraVio();


        protected void Page_Load(object sender, EventArgs e)
        {
            // Load runs on every request, postbacks included, so the grid and dsReporte are
            // rebuilt before any click or paging handler runs.
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), Session["sQry"].ToString(), Session["sReporte"].ToString());
            string _culture = ((String)Session["lang"]).ToString();
            if (_culture != null)
            {

                if (Session["lang"] == null)
                    Session.Add("lang", _culture);
                if (_culture != "")
                {

                    // The CultureInfo constructor throws for a name it does not recognise; the
                    // catch shows a message and leaves the method.
                    try
                    {
                        // The UI culture drives resource lookup; CreateSpecificCulture turns a
                        // neutral name such as "es" into a specific culture so that numbers and
                        // dates can be formatted.
                        System.Threading.Thread.CurrentThread.CurrentUICulture
                     = new System.Globalization.CultureInfo(_culture);
                        System.Threading.Thread.CurrentThread.CurrentCulture
                            = System.Globalization.CultureInfo.CreateSpecificCulture(_culture);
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
        /// InitializeCulture runs before the controls are built and before Page_Load, so the
        /// culture is already set for that work; the logic matches the block in Page_Load.
        /// </summary>
        protected override void InitializeCulture()
        {
            string _culture = ((String)Session["lang"]).ToString();
            if (_culture != null)
            {
                if (_culture != "")
                {

                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture
                     = new System.Globalization.CultureInfo(_culture);
                        System.Threading.Thread.CurrentThread.CurrentCulture
                            = System.Globalization.CultureInfo.CreateSpecificCulture(_culture);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        protected void ImExcel_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            ExportaGridAExcel(lbTitulo.Text);
        }

        private void ExportaGridAExcel(string fsReporte)
        {
            // When CargaGrid found no rows, dsReporte has no tables and nothing is sent.
            if (dsReporte.Tables.Count == 0) return;

            // FlexCel matches the template's report tags to the dataset's tables by table name,
            // which here is Servicio.
            FlexCel.Report.FlexCelReport fr = new FlexCel.Report.FlexCelReport();
            fr.AddTable(dsReporte);
            fr.SetValue("BookCount", 0);

            byte[] result = null;

            // The template is opened read-only and shared, so other readers do not block it. The
            // output is built in memory first so its length is known for Content-Length.
            using (FileStream template = new FileStream(lsExcel,
                FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (MemoryStream m = new MemoryStream())
            {
                fr.Run(template, m);

                result = m.ToArray();
            }
            // Clear drops any page markup buffered so far, so the response holds only the workbook
            // bytes; End then stops page processing.
            Response.Clear();
            Response.AddHeader("Content-Disposition", "attachment; filename=" + lbTitulo.Text.ToString() + ".xls");
            Response.AddHeader("Content-Length", result.Length.ToString());
            Response.ContentType = "application/excel";
            Response.BinaryWrite(result);
            Response.End();
            fr.ClearConnections();
        }

        private void CargaGrid(string fsServidor, string fsBase, string fsQry, string fsReporte)
        {

            // create connection
            string db = "Driver={SQL Server}; Server=" + fsServidor
                + "; Database=" + fsBase + "; Uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "; Pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            // The server and database come from session, and the user and password from
            // appSettings.
            OdbcConnection conn = new OdbcConnection(db);
            OdbcDataAdapter da = new OdbcDataAdapter(fsQry, conn);

            conn.Open();

            dsTemp = new DataSet();
            dsReporte = new DataSet();
            string lsNombre = "";

            lsNombre = "";
            lsNombre = "Servicio";

            lsExcel = "c:/SylaLioPlantillas/Servicioconcentrado.xls";

            // Must run before the loop, because the loop writes into the columns it defines.
            CreaTmpTabla();

            // Fill names the result table Servicio; dsTemp is new, so Tables[0] in the loop is
            // that same table.
            da.Fill(dsTemp, lsNombre);
            conn.Close();
            DataTable myTablefh = dsTemp.Tables[lsNombre];

            // With zero rows the grid is not bound and dsReporte stays without tables, so export
            // does nothing.
            if (myTablefh.Rows.Count > 0)
            {
                foreach (DataRow row in dsTemp.Tables[0].Rows)
                {
                    // Source columns are renamed here, for example Id_incidencia becomes Ticket,
                    // Procedimiento becomes Servicio and ResultadoMetrica becomes DentrodeMetrica.
                    DataRow myRow = myTable.NewRow();

                    myRow["Ticket"] = row["Id_incidencia"];
                    myRow["Estatus"] = row["Estatus"];
                    myRow["Servicio"] = row["Procedimiento"];
                    myRow["Identificador"] = row["Identificador"];
                    myRow["FechaIncidencia"] = row["FechaIncidencia"];
                    myRow["EstatusEntrega"] = row["EstatusEntrega"];
                    myRow["LocalForaneo"] = row["LocalForaneo"];
                    // A positive value is kept and zero or negative becomes "Sin metrica"; for
                    // example 45 is stored as "45" in the string column and 0 as "Sin metrica". A
                    // DBNull value makes Convert.ToInt32 throw InvalidCastException.
                    myRow["TiempoMetrica"] = Convert.ToInt32(row["TiempoMetrica"])>0 ? row["TiempoMetrica"] : "Sin metrica";
                    myRow["TiempoServicio"] = row["Tiempoatencion"];
                    myRow["prioridad"] = row["prioridad"];
                    // The column is defined as "Zona"; a lookup by name falls back to a
                    // case-insensitive match, so "zona" reaches it.
                    myRow["zona"] = row["zona"];
                    myRow["DentrodeMetrica"] = row["ResultadoMetrica"];

                    myTable.Rows.Add(myRow);
                }

                GrResultado.Visible = true;

                // Page.DataBind binds every control on the page, the grid included, at its current
                // page index.
                this.GrResultado.DataSource = myTable.DefaultView;
                this.DataBind();
                // Remove throws when the dataset has no Servicio table, which is always so on the
                // fresh dsReporte; the exception is ignored and finally still adds the copy.
                try
                {
                    dsReporte.Tables.Remove("Servicio");
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Copy gives an independent table with the same schema, rows and name, so the
                    // export does not share rows with the grid source.
                    dsReporte.Tables.Add(myTable.DefaultView.Table.Copy());
                    dsReporte.DataSetName = "Servicio";
                }
            }

        }

        /// <summary>
        /// Clears rows and columns, then defines twelve columns in the order they appear here.
        /// Ticket is Int32 and every other column is String; only the first six columns set
        /// AllowDBNull explicitly.
        /// </summary>
        private void CreaTmpTabla()
        {

            myTable.Clear();
            myTable.Columns.Clear();

            DataColumn myColumn = new DataColumn();
            // Because Ticket is Int32, each Id_incidencia value must convert to an integer when it
            // is assigned.
            myColumn.DataType = System.Type.GetType("System.Int32");
            myColumn.ColumnName = "Ticket";
            myColumn.AllowDBNull = true;
            myTable.Columns.Add(myColumn);


            myColumn = new DataColumn();
            myColumn.DataType = System.Type.GetType("System.String");
            myColumn.ColumnName = "Estatus";
            myColumn.AllowDBNull = true;
            myTable.Columns.Add(myColumn);

            myColumn = new DataColumn();
            myColumn.DataType = System.Type.GetType("System.String");
            myColumn.ColumnName = "Servicio";
            myColumn.AllowDBNull = true;
            myTable.Columns.Add(myColumn);

            myColumn = new DataColumn();
            myColumn.DataType = System.Type.GetType("System.String");
            myColumn.ColumnName = "Identificador";
            myColumn.AllowDBNull = true;
            myTable.Columns.Add(myColumn);

            myColumn = new DataColumn();
            myColumn.DataType = System.Type.GetType("System.String");
            myColumn.ColumnName = "prioridad";
            myColumn.AllowDBNull = true;
            myTable.Columns.Add(myColumn);

            myColumn = new DataColumn();
            myColumn.DataType = System.Type.GetType("System.String");
            myColumn.ColumnName = "Zona";
            myColumn.AllowDBNull = true;
            myTable.Columns.Add(myColumn);

            myColumn = new DataColumn();
            myColumn.DataType = System.Type.GetType("System.String");
            myColumn.ColumnName = "FechaIncidencia";
            myTable.Columns.Add(myColumn); 

            myColumn = new DataColumn();
            myColumn.DataType = System.Type.GetType("System.String");
            myColumn.ColumnName = "LocalForaneo";
            myTable.Columns.Add(myColumn);

            myColumn = new DataColumn();
            myColumn.DataType = System.Type.GetType("System.String");
            myColumn.ColumnName = "TiempoMetrica";
            myTable.Columns.Add(myColumn);


            myColumn = new DataColumn();
            myColumn.DataType = System.Type.GetType("System.String");
            myColumn.ColumnName = "TiempoServicio";
            myTable.Columns.Add(myColumn);

            myColumn = new DataColumn();
            myColumn.DataType = System.Type.GetType("System.String");
            myColumn.ColumnName = "DentrodeMetrica";
            myTable.Columns.Add(myColumn);

             myColumn = new DataColumn();
            myColumn.DataType = System.Type.GetType("System.String");
            myColumn.ColumnName = "EstatusEntrega";
            myTable.Columns.Add(myColumn); 
        }
        /// <summary>
        /// Page_Load has already bound the data on this postback; this second load binds it again
        /// so the new page index takes effect.
        /// </summary>
        protected void GrResultado_PageIndexChanged(object source, DataGridPageChangedEventArgs e)
        {
            GrResultado.CurrentPageIndex = e.NewPageIndex;

            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), Session["sQry"].ToString(), Session["sReporte"].ToString());
        }

        protected void GrResultado_ItemDataBound(Object sender, DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count; i++)
                {
                    // Each header cell gets its text by its column index, the page's type name and
                    // a key made of the trimmed report name followed by the grid's ID.
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Session["sReporte"].ToString().Trim() + GrResultado.ID);
                }
            }
        }
    }
}
