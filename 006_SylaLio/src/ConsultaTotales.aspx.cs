/*
 * Builds a summary report page of service totals and whether each service met its time metric,
 * then offers an Excel download and a chart page over the same totals. On every load, Page_Load
 * reads server, database, query and report keys from Session and calls CargaGrid. CargaGrid copies
 * the query rows into the detail table myTable and counts them into dtTotales: one overall row,
 * then one row per procedure, then optional rows per metric group, found by their dotted Serv key.
 * The result is bound to GrResultado and copied into dsReporte and aLista, which the Excel and
 * chart button handlers read later in the same request.
 */
using System;
using System.Linq;
using System.Security;
using System.Collections;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.Odbc;
using System.Data.SqlClient;
using System.IO;
using DropDownCheckList;
using System.Net.Mail;
using System.Web.Services;

using PelvaVia;

namespace SylaLio {
    public class ConsultaTotales : System.Web.UI.Page {
        protected HtmlForm Form1;
        protected Label lbTitulo;
        protected DataGrid GrResultado;
        protected ImageButton ImExcel;
        protected ImageButton imgGrafica;
        /// <summary>
        /// One row per incidence from the report query. CreaTmpTabla rebuilds it on each load, and
        /// CargaGrid counts over it with DataTable.Compute.
        /// </summary>
        private DataTable myTable = new DataTable("ServicioTotal");
        /// <summary>
        /// Summary rows shown in the grid. Serv is the primary key, so each service or group label
        /// can appear only once.
        /// </summary>
        private DataTable dtTotales = new DataTable("Servicio");
        /// <summary>
        /// Gets the dtTotales row collection as its single item and is passed to the chart page
        /// through HttpContext.Items.
        /// </summary>
        private System.Collections.ArrayList aLista = new System.Collections.ArrayList();
        clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// dsReporte is filled only when the query returns rows; otherwise it stays an empty
        /// DataSet and the Excel export does nothing.
        /// </summary>
        DataSet dsTemp, dsReporte;
        /// <summary>
        /// Path of the Excel template, set in CargaGrid.
        /// </summary>
        string lsExcel;
        string strSQL;
        /// <summary>
        /// Runs on postbacks too, so the totals are rebuilt before the button handlers run; without
        /// this, dsReporte and aLista would be empty when ImExcel_Click or imgGrafica_Click
        /// executes.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e) {

            // Session keys sServidor, sBase, sQry and sReporte must be set before this page is
            // requested; a missing key throws on ToString.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim ();
            // The label key is "lbTitulo" plus the trimmed report key. The same title text is
            // reused later as the download file name.
            lbTitulo.Text = oPers.GetHeader(0, this.ToString(), "lbTitulo" + Session["sReporte"].ToString().Trim());
            CargaGrid(Session["sServidor"].ToString(), Session["sBase"].ToString(), Session["sQry"].ToString(), Session["sReporte"].ToString());
            //-------------------------------------------------------------
            //------------------- Manejo de Idiomas-------------------------
            string culture = Session["lang"] != null ? Session["lang"].ToString() : null;
            if (culture != null) {
                if (Session["lang"] == null)
                    Session.Add("lang", culture);
                // An empty language string leaves the thread culture as it is; an unknown culture
                // name throws, and the exception is turned into a message.
                if (culture != "") {
                    try {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
                    } catch {
                        oPers.ShowMessage("Idioma no soportado", this);
                    }
                }
            }
        }
        #region Web Form Designer generated code
        /// <summary>
        /// Runs before Page_Load. The culture set here therefore already applies to the number
        /// formatting in CargaGrid, which runs before the language block in Page_Load.
        /// </summary>
        protected override void InitializeCulture() {
            string culture = Session["lang"] != null ? Session["lang"].ToString() : null;
            if (culture != null) {
                if (culture != "") {
                    try {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(culture);
                    } catch {
                        oPers.ShowMessage("Idioma no soportado", this);
                    }
                }
            }
        }
        /// <summary>
        /// InitializeComponent must run before base.OnInit so the two image-button click handlers
        /// are attached before postback events are raised.
        /// </summary>
        override protected void OnInit(EventArgs e) {
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        ///		Required method for Designer support - do not modify
        ///		the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.ImExcel.Click += new System.Web.UI.ImageClickEventHandler(this.ImExcel_Click);
            this.imgGrafica.Click += new System.Web.UI.ImageClickEventHandler(this.imgGrafica_Click);
        }
        #endregion
        private string LocalForaneo(int NoIncidencia, int idAcceso) {

            string strResultado = "";
            int LF = -1;
            string lsSQl = "server='" + Session["sServidor"] + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='FH_Gestion'";
            SqlConnection cn = new SqlConnection(lsSQl);
            SqlCommand cmd = new SqlCommand();
            cmd.CommandType = System.Data.CommandType.Text;
            cmd.CommandText = "sp_ObtieneForaneoLocal " + NoIncidencia.ToString() + "," + idAcceso.ToString();
            cmd.Connection = cn;
            DataSet dsResultado = new DataSet();

            SqlDataAdapter sqlDA = new SqlDataAdapter(cmd);
            sqlDA.Fill(dsResultado);
            if (dsResultado.Tables[0].Rows.Count > 0) {
                LF = Convert.ToInt32(dsResultado.Tables[0].Rows[0]["Sod_ForaneoLocal"]);
                if (LF == 0) {
                    strResultado = "Local";
                }
                if (LF == 1) {
                    strResultado = "Foraneo";
                }
            } else
                strResultado = "";
            return strResultado;
        }
        /// <summary>
        /// Doubles every single quote so the value can sit inside a quoted SQL literal, e.g.
        /// O'Brien becomes O''Brien.
        /// </summary>
        private static string TextoSql(string valor) {
            return valor.Replace("'", "''");
        }
        /// <summary>
        /// Passes through only text that parses as a long, re-printed from the parsed number, e.g.
        /// "42" stays 42, while "abc" or "" becomes the SQL keyword NULL.
        /// </summary>
        private static string NumeroSql(string valor) {
            long numero;
            return long.TryParse(valor, out numero) ? numero.ToString() : "NULL";
        }
        /// <summary>
        /// Clears the rows and then the columns, so that calling this again on the same instance
        /// does not hit duplicate column names. Clave is the only Int32 column and the one that
        /// every count(clave) in CargaGrid counts.
        /// </summary>
        private void CreaTmpTabla() {
            myTable.Clear();
            myTable.Columns.Clear();
            DataColumn DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.Int32");
            DataColumn.ColumnName = "Clave";
            DataColumn.AllowDBNull = true;
            myTable.Columns.Add(DataColumn);
            //------------------------------
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "Estatus";
            DataColumn.AllowDBNull = true;
            myTable.Columns.Add(DataColumn);
            //------------------------------            
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "Ent";
            DataColumn.AllowDBNull = true;
            myTable.Columns.Add(DataColumn);
            //-------------------------------            
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "Servicio";
            DataColumn.AllowDBNull = true;
            myTable.Columns.Add(DataColumn);
            //-------------------------------
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "Identificador";
            DataColumn.AllowDBNull = true;
            myTable.Columns.Add(DataColumn);
            //-------------------------------
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "FechaIncidencia";
            myTable.Columns.Add(DataColumn);
            //-------------------------------
            
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "LocalForaneo";
            myTable.Columns.Add(DataColumn);

            //-------------------------------

            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "TiempoMetrica";
            myTable.Columns.Add(DataColumn);

            //---------------------------
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "TiempoServicio";
            myTable.Columns.Add(DataColumn);

            //------------------------------------
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "DentrodeMetrica";
            myTable.Columns.Add(DataColumn);
            //------------------------------------
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "Grupo";
            myTable.Columns.Add(DataColumn);
        }
        /// <summary>
        /// Serv is unique and not null and becomes the primary key. This lets CargaGrid use
        /// Rows.Find on a label, but adding a second row with an existing Serv throws a
        /// ConstraintException. Every other column is a string, so numbers assigned to them are
        /// stored as text.
        /// </summary>
        private void CreaTmpTablaTotales() {
            DataColumn[] pk = new DataColumn[1];
            dtTotales.Clear();
            dtTotales.Columns.Clear();
            //----------------------------
            DataColumn DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "Serv";
            DataColumn.AllowDBNull = false;
            DataColumn.Unique = true;
            dtTotales.Columns.Add(DataColumn);
            pk[0] = DataColumn; 

            //------------------------    
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "Cantidad";
            DataColumn.AllowDBNull = true;
            dtTotales.Columns.Add(DataColumn);
            //------------------------    
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "Porcentaje";
            DataColumn.AllowDBNull = true;
            dtTotales.Columns.Add(DataColumn);
            //------------------------
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "DentrodeMetrica";
            DataColumn.AllowDBNull = true;
            dtTotales.Columns.Add(DataColumn);
            //------------------------
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "PorcentajeDentrodeMetrica";
            DataColumn.AllowDBNull = true;
            dtTotales.Columns.Add(DataColumn);
            //------------------------
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "FueradeMetrica";
            DataColumn.AllowDBNull = true;
            dtTotales.Columns.Add(DataColumn);
            //------------------------
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "PorcentajeFueradeMetrica";
            DataColumn.AllowDBNull = true;
            dtTotales.Columns.Add(DataColumn);
            //------------------------
            DataColumn = new DataColumn();
            DataColumn.DataType = System.Type.GetType("System.String");
            DataColumn.ColumnName = "SinMetrica";
            DataColumn.AllowDBNull = true;
            dtTotales.Columns.Add(DataColumn);
            dtTotales.PrimaryKey = pk;
        }
        /// <summary>
        /// Runs fsQry, then builds the summary in three levels: an overall row, one row per
        /// distinct procedure, and, for a procedure whose incidences fall in more than one metric
        /// group, rows per group labelled with a six-dot prefix. The query result must have the
        /// columns id_incidencia, Estatus, Procedimiento, id_Procedimiento, Identificador,
        /// FechaIncidencia, LocalForaneo, TiempoAtencion and ResultadoMetrica.
        /// </summary>
        private void CargaGrid(string fsServidor, string fsBase, string fsQry, string fsReporte) {
            OdbcConnection MyConnection;
            DataTable DT;
            string lsSQL, lsGrupo = "";
            string rutaUrl = "c:\\SylaLioPlantillas";
            // Splitting on '#' separates the entries of the procedure list built below; each entry
            // keeps its name|id form.
            char[] delimitador = { '\t', '#' };
            string tablaConCampos = "totales";
            int cuenta = 1;
            double dCuenta = 0, dcantidad = 0, dPorcentaje;
            string lstrProc = "", lstrRowsDataView = "";
            this.CreaTmpTabla();
            this.CreaTmpTablaTotales();
            oPers.Sentencia = fsQry;
            DataSet RS = oPers.BuscaInfo();
            DataTable dtrow = new DataTable();
            // Only the first table of the returned DataSet is read.
            DT = RS.Tables[0];
            dsReporte = new DataSet();

            lsExcel = rutaUrl + "/ResumenServicios.xls";


            // With no rows, nothing is bound and dsReporte stays without tables.
            if (DT.Rows.Count > 0) {
                int iEntidad = 0;
                string lstrEstatus = "";
                string lstrIncidenciaEntidad = "", lstrIdentificador = "", lstrUnidad = "", lstrCuenta = "", lstrLlamada = "", lstrEntrega = "", lstrServicio = "", lstrAsoc = "";
                string lstrLimite = "", lstrIncidenciaViejo = "";
                iEntidad = Convert.ToInt32(DT.Rows[0]["id_incidencia"]);


                foreach (DataRow dr in RS.Tables[0].Rows) {
                    DataRow myRow = myTable.NewRow();
                    myRow["Clave"] = dr["Id_incidencia"];
                    myRow["Estatus"] = dr["Estatus"];
                    myRow["Servicio"] = dr["Procedimiento"];
                    myRow["Identificador"] = dr["Identificador"];
                    myRow["FechaIncidencia"] = dr["FechaIncidencia"];
                    myRow["LocalForaneo"] = dr["LocalForaneo"];
                    myRow["TiempoMetrica"] = dr["TiempoAtencion"];
                    // Both time columns get TiempoAtencion.
                    myRow["TiempoServicio"] = dr["TiempoAtencion"];
                    // The totals below count only the exact values 'Si' and 'No' in this column;
                    // any other value is counted in neither.
                    myRow["DentrodeMetrica"] = dr["ResultadoMetrica"].ToString();
                    myTable.Rows.Add(myRow);
                    // Keeps a list of distinct procedures as name|id#. The leading '#' makes the
                    // search match whole entries: in "#SubAlta|3#", a search for "#Alta|" finds
                    // nothing, so Alta|5 is appended. The match is on the name alone, so one name
                    // with two ids is kept once, with the first id seen.
                    if (("#" + lstrProc.Trim()).IndexOf("#" + dr["Procedimiento"].ToString().Trim() + "|") == -1) lstrProc = lstrProc + dr["Procedimiento"].ToString().Trim() + "|" + dr["id_Procedimiento"].ToString().Trim() + "#";
                }
                GrResultado.Visible = true;
                double dtotalgral = 0, dTotales = 0, ddentro = 0, dfuera = 0, dPorcentajeFuera = 0;
                DataRow myRowTotales = dtTotales.NewRow();
                myRowTotales["Serv"] = "Total servicios";
                // Counts rows with a non-null Clave. This is the denominator of every percentage
                // in the overall row and per-procedure row.
                dtotalgral = Convert.ToDouble(myTable.Compute("count(clave)", ""));
                myRowTotales["Cantidad"] = dtotalgral.ToString();
                myRowTotales["porcentaje"] = "100";
                ddentro = Convert.ToDouble(myTable.Compute("count(clave)", "DentrodeMetrica='Si'"));
                myRowTotales["DentrodeMetrica"] = ddentro;
                // Example: 6 of 8 rows with 'Si' gives 75. The format "#.#0" prints two decimals
                // and drops a leading zero, so 0.5 would print as .50, using the current culture's
                // decimal separator.
                dTotales = (ddentro * 100) / dtotalgral;
                myRowTotales["PorcentajeDentrodeMetrica"] = dTotales.ToString("#.#0");
                dfuera = Convert.ToDouble(myTable.Compute("count(clave)", "DentrodeMetrica='No'").ToString());
                myRowTotales["FueradeMetrica"] = dfuera;
                dPorcentajeFuera = (dfuera * 100) / dtotalgral;
                myRowTotales["PorcentajeFueradeMetrica"] = dPorcentajeFuera.ToString("#.#0");

                dtTotales.Rows.Add(myRowTotales);
                if (lstrProc.Trim().Length > 0) {
                    Boolean lbViejo = false;
                    Boolean agregar = false,
                        lbTemporal = false;
                    string[] strTotal = null;
                    // For "Alta|5#Baja|7#" the split yields "Alta|5", "Baja|7" and an empty piece;
                    // the empty piece is skipped by the length check.
                    strTotal = lstrProc.Split(delimitador);
                    foreach (string strPro in strTotal) {
                        if (strPro.Trim().Length > 0) {
                            myRowTotales = dtTotales.NewRow();


                            // The text before '|' is the procedure name used as the label and as
                            // the Servicio filter; the text after '|' is the id used in the SQL
                            // below.
                            myRowTotales["Serv"] = strPro.Trim().Substring(0, strPro.IndexOf("|"));
                            dcantidad = Convert.ToDouble(myTable.Compute("count(clave)", "Servicio='" + strPro.Trim().Substring(0, strPro.IndexOf("|")) + "'").ToString());
                            myRowTotales["Cantidad"] = dcantidad.ToString();
                            // Percentage of this procedure over all rows, e.g. 2 of 8 gives 25.
                            dCuenta = (dcantidad * 100) / dtotalgral;
                            myRowTotales["porcentaje"] = dCuenta.ToString("#.#0");
                            ddentro = Convert.ToDouble(myTable.Compute("count(clave)","DentrodeMetrica='Si' and Servicio='" + strPro.Trim().Substring(0, strPro.IndexOf("|")) + "'"));
                            myRowTotales["DentrodeMetrica"] = ddentro.ToString();
                            // Percentages within the procedure are taken over its own count,
                            // dcantidad, not over the overall total.
                            dTotales = (ddentro * 100) / dcantidad;
                            myRowTotales["PorcentajeDentrodeMetrica"] = dTotales.ToString("#.#0");
                            lstrProc = strPro.Trim().Substring(0, strPro.IndexOf("|"));
                            dfuera = Convert.ToDouble(myTable.Compute("count(clave)", "DentrodeMetrica='No' and Servicio='" + strPro.Trim().Substring(0, strPro.IndexOf("|")) + "'"));
                            myRowTotales["FueradeMetrica"] = dfuera.ToString();
                            dPorcentajeFuera = (dfuera * 100) / dcantidad;
                            myRowTotales["PorcentajeFueradeMetrica"] = dPorcentajeFuera.ToString("#.#0");
                            dtTotales.Rows.Add(myRowTotales);

                            // Builds a grouped count for this procedure. The innermost select
                            // gives one row per incidence and group, with -1 and 'Sin Métrica'
                            // when no group matches. The middle select adds a dentrofuera flag.
                            // The outer select counts rows per group description and flag,
                            // returned as Noservicios, ogrupo and dentrofuera.
                            oPers.Sentencia = "select count(descripcion) as Noservicios,Descripcion as ogrupo,dentrofuera from (" +
                                              " select *,fh_gestion.dbo.dentrofuerametricagrupo(id_incidencia,ogrupo" +
                                              ",0) as DentroFuera from (" +
                                              " select distinct(i.id_incidencia), isnull(pgd.id_grupo ,-1 ) as ogrupo,isnull(pg.descripcion,'Sin Métrica')" +
                                              " as Descripcion";
                            oPers.Sentencia += " from" +
                            " (select *,fh_gestion.dbo.zonacte(id_incidencia)as id_zona from Fh_Gestion..fh_incidencia i inner join Fh_Gestion..fh_Persona p on " +
                            " p.id_persona=i.id_entidad where inc_fecha_alta >= '" + TextoSql(Session["Fechainicio"].ToString()) +
                            " 00:00:00' and inc_fecha_alta <'" + TextoSql(Session["FechaTermino"].ToString()) + " 23:59:59') i  ";
                            oPers.Sentencia += " left outer join Fh_Gestion..vTiemposTotalesxGrupo pgd on pgd.id_entidad=i.id_entidad" +
                                               " and pgd.id_procedimiento=i.id_procedimiento and ";
                            oPers.Sentencia += " pgd.id_prioridad=i.id_prioridad And pgd.Id_Zona = i.id_zona";
                            oPers.Sentencia += " left outer join Fh_Gestion..fh_procesogrupo pg on pg.id_grupo= pgd.id_grupo" +
                                               " where i.id_procedimiento=" + strPro.Trim().Substring(strPro.IndexOf("|") + 1) +
                                               " and  (inc_fecha_alta >= '" + TextoSql(Session["Fechainicio"].ToString()) + " 00:00:00' and " +
                                               "inc_fecha_alta <'" + TextoSql(Session["FechaTermino"].ToString()) + " 23:59:59') and ";
                            // The entity comes from Session["Entidad"]; incidences with id_estatus
                            // 2 are excluded.
                            oPers.Sentencia += " i.id_entidad=" + NumeroSql(Session["Entidad"].ToString()) + " and i.id_estatus!=2 ";


                            // The value "-1" in Session["LocalForaneo"] means no local/foreign
                            // filter; any other value is added as a numeric condition.
                            if (Session["LocalForaneo"].ToString() != "-1") {

                                oPers.Sentencia += " and fh_gestion.dbo.localforaneo(i.id_incidencia,id_acceso)= " + NumeroSql(Session["LocalForaneo"].ToString());
                            }

                            oPers.Sentencia += " group by i.id_incidencia,pgd.id_grupo,pg.descripcion";

                            oPers.Sentencia += " ) as detalle";
                            oPers.Sentencia += " ) as Todo";
                            oPers.Sentencia += " group by descripcion,dentr" +
                                     "ofuera";
                            DataSet dsTempo = oPers.BuscaInfo();
                            string lstrIncidenciaNueva = "";
                            Boolean lbRecorreSegundo = false;
                            // The first row's group is the reference. Group rows are produced only
                            // if some later row names a different group, so a procedure whose
                            // incidences all fall in one group gets no breakdown.
                            if (dsTempo.Tables[0].Rows.Count > 0)
                                lstrIncidenciaNueva = dsTempo.Tables[0].Rows[0]["ogrupo"].ToString().Trim();
                            foreach (DataRow dr in dsTempo.Tables[0].Rows) {

                                if (lstrIncidenciaNueva != dr["oGrupo"].ToString().Trim()) {

                                    lbRecorreSegundo = true;


                                }
                            }

                            if (lbRecorreSegundo) {

                                int iaux_nuevo = 0;
                                int idNuevo2 = 0;
                                Boolean lbProblemas = false;// 0 = fuera 1= dentro y  2 = Sin metrica
                                foreach (DataRow dr in dsTempo.Tables[0].Rows) {
                                    // idNuevo2 counts rows visited, one per iteration.
                                    if (idNuevo2 < dsTempo.Tables[0].Rows.Count) {
                                        if (dr["dentrofuera"].ToString().Trim().Equals("0")) {
                                            // Group rows are keyed by six dots plus the group
                                            // description. Because the key does not include the
                                            // procedure, a group already added under an earlier
                                            // procedure is found here and its values are
                                            // overwritten instead of a new row being added.
                                            myRowTotales = dtTotales.Rows.Find("......" + dr["ogrupo"].ToString().Trim());
                                            if (myRowTotales == null) {
                                                myRowTotales = dtTotales.NewRow();
                                                agregar = true;
                                            } else
                                                agregar = false;
                                            if (agregar) {
                                                myRowTotales["Serv"] = "......" + dr["ogrupo"].ToString().Trim();

                                                myRowTotales["FueradeMetrica"] = dr["Noservicios"];
                                                // Group percentages use the procedure's count as the
                                                // denominator and are stored as text with the dot
                                                // prefix, e.g. 3 out of 10 gives "......30.00".
                                                dPorcentajeFuera = (Convert.ToDouble(dr["Noservicios"]) * 100) / dcantidad;
                                                myRowTotales["PorcentajeFueradeMetrica"] = "......" + dPorcentajeFuera.ToString("#.#0");
                                                dtTotales.Rows.Add(myRowTotales);
                                                iaux_nuevo = 0;
                                            } else {
                                                myRowTotales["Serv"] = "......" + dr["ogrupo"].ToString().Trim();

                                                myRowTotales["FueradeMetrica"] = dr["Noservicios"];
                                                dPorcentajeFuera = (Convert.ToDouble(dr["Noservicios"]) * 100) / dcantidad;
                                                myRowTotales["PorcentajeFueradeMetrica"] = "......" + dPorcentajeFuera.ToString("#.#0");
                                                iaux_nuevo = 1;
                                            }
                                        } else if (dr["dentrofuera"].ToString().Trim().Equals("1")) {

                                            myRowTotales = dtTotales.Rows.Find("......" + dr["ogrupo"].ToString().Trim());
                                            if (myRowTotales == null) {
                                                myRowTotales = dtTotales.NewRow();
                                                myRowTotales["Serv"] = "......" + dr["ogrupo"].ToString().Trim();
                                                lbTemporal = true;

                                            } else
                                                lbTemporal = false;

                                            if (lbTemporal) {
                                                myRowTotales["DentrodeMetrica"] = dr["Noservicios"];
                                                // A group first seen through its within-metric row
                                                // starts with zero outside-metric; a later
                                                // outside-metric row for the same group overwrites
                                                // these two fields.
                                                myRowTotales["FueradeMetrica"] = 0;
                                                myRowTotales["PorcentajeFueradeMetrica"] = "......0";
                                                ddentro = Convert.ToDouble(dr["Noservicios"]) * 100 / dcantidad;
                                                myRowTotales["PorcentajeDentrodeMetrica"] = "......" + ddentro.ToString("#.#0");
                                                dtTotales.Rows.Add(myRowTotales);
                                                iaux_nuevo = 0;
                                            } else {
                                                myRowTotales["DentrodeMetrica"] = Convert.ToDouble(dr["Noservicios"]);
                                                ddentro = Convert.ToDouble(dr["Noservicios"]) * 100 / dcantidad;
                                                myRowTotales["PorcentajeDentrodeMetrica"] = "......" + ddentro.ToString("#.#0");
                                                iaux_nuevo = 1;
                                            }
                                        } else if (dr["Dentrofuera"].ToString().Trim().Equals("2")) {
                                            myRowTotales = dtTotales.Rows.Find("......" + dr["ogrupo"].ToString().Trim());
                                            if (myRowTotales == null) {
                                                myRowTotales = dtTotales.NewRow();
                                                myRowTotales["Serv"] = "......" + dr["ogrupo"].ToString().Trim();
                                                lbProblemas = true;
                                            }
                                            // The without-metric count is written whether the row
                                            // was just created or found; only a new row is added
                                            // to the table.
                                            myRowTotales["SinMetrica"] = dr["Noservicios"];
                                            if (lbProblemas) {
                                                dtTotales.Rows.Add(myRowTotales);
                                                lbProblemas = false;
                                            }
                                            iaux_nuevo++;
                                        }
                                    }

                                    idNuevo2 = idNuevo2 + 1;
                                }



                            }
                        }
                    }

                }
                // Adds the live row collection of dtTotales, not a copy, as the only item of the
                // list read by the chart page.
                aLista.Add(dtTotales.Rows);
                GrResultado.DataSource = dtTotales.DefaultView;
                // Binds the whole page, which binds GrResultado to the default view of dtTotales.
                this.DataBind();
                // The copy keeps the table name "Servicio" given to dtTotales in its declaration;
                // the report in ExportaGridAExcel receives this DataSet.
                dsReporte.Tables.Add(dtTotales.DefaultView.Table.Copy());
                dsReporte.DataSetName = "Servicio";
            }
        }



        private void ImExcel_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
            ExportaGridAExcel();
           
        }

        private void ExportaGridAExcel() {
            // Nothing is exported when CargaGrid found no rows in this request.
            if (dsReporte.Tables.Count == 0)
                return;
            FlexCel.Report.FlexCelReport fr = new FlexCel.Report.FlexCelReport();
            fr.AddTable(dsReporte);
            fr.SetValue("BookCount", 0);
            byte[] buffer = null;
            // Opens the template set in lsExcel for reading; a missing file throws here before any
            // response is written. The finished workbook is held in memory so its length is known
            // for the Content-Length header.
            using (FileStream fs = new FileStream(lsExcel, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
                //produce the report
                using (MemoryStream ms = new MemoryStream()) {
                    fr.Run(fs, ms );
                    buffer = ms.ToArray();
                }
            }
            //let the user download the file
            Response.Clear();
            // The download name is the page title plus .xls; no characters are escaped.
            Response.AddHeader("Content-Disposition", "attachment; filename=" + lbTitulo.Text.ToString() + ".xls");
            Response.AddHeader("Content-Length", buffer.Length.ToString());
            Response.ContentType = "application/excel";
            Response.BinaryWrite(buffer);
            // Response.End ends the response after the workbook bytes are written.
            Response.End();

            fr.ClearConnections();
        }

        /// <summary>
        /// Server.Transfer keeps the same HttpContext, so fh_graficametrica.aspx can read aLista
        /// from Items under "Datos" during this request.
        /// </summary>
        private void imgGrafica_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
            HttpContext ctx = HttpContext.Current;

            ctx.Items.Add("Datos", aLista);
            Server.Transfer("fh_graficametrica.aspx");
        }

        /// <summary>
        /// Replaces each header cell's text with the label that GetHeader returns for its column
        /// index. The label key is the report key plus the grid's ID.
        /// </summary>
        protected void GrResultado_ItemDataBound(object sender, DataGridItemEventArgs e) {
            if (e.Item.ItemType == ListItemType.Header) {
                for (int i = 0; i < e.Item.Cells.Count; i++) {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Session["sReporte"].ToString().Trim() + GrResultado.ID);
                }
            }

        }
    }
}
