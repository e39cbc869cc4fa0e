/*
 * Lists billing header rows returned by a stored procedure, filtered by ticket number, date range,
 * status and account, and lets the user save edited amounts or send a report query to a print
 * page. Page_Load points the shared persistence object at the session's server and database before
 * any handler runs. On the first request it fills the account list and then the grid. Searching
 * and printing build the same filter arguments. The search keeps its filters in ViewState so that
 * printing can reuse them after the inputs are cleared.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataGridControls ;

namespace SylaLio {
    public class FH_FacturacionCab : System.Web.UI.Page {
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.DataGrid Gr_Cabecera;
        protected System.Web.UI.WebControls.ImageButton imgGuarda;
        protected System.Web.UI.WebControls.ImageButton imgImprime;
        protected System.Web.UI.WebControls.ImageButton Img_Busca;
        protected System.Web.UI.WebControls.TextBox Ed_BuscarOrden;
        protected iX.Controls.DatePickerctrl da_FechaInicio;
        protected iX.Controls.DatePickerctrl da_FechaTermino;
        protected System.Web.UI.WebControls.DropDownList cboEstatus;
        protected System.Web.UI.WebControls.DropDownList cboCuenta;

        /// <summary>
        /// A new instance is created for every request, so Page_Load must set its server and
        /// database on each request before anything else uses it.
        /// </summary>
        clsPersOrdenDistribucion oPers = new clsPersOrdenDistribucion();

        protected void Page_Load(object sender, System.EventArgs e) {
            // Without a server in session there is no login; Server.Transfer ends this page's
            // processing, so the session reads below are not reached.
            if (Session["sServidor"] == null)
                Server.Transfer("LogOut.aspx");
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            // On postbacks the grid is not rebound here, so imgGuarda_Click reads the rows as the
            // user edited them.
            if (!(Page.IsPostBack)) {
                // Accounts are loaded first because CargaOrdenes reads cboCuenta.SelectedValue;
                // with an empty list that value is "" and NumeroSql would throw.
                CargaCuentas();
                CargaOrdenes();
            }
            da_FechaInicio.Habilita(true);
            da_FechaTermino.Habilita(true);

        }

        protected override void OnInit(EventArgs e) {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent() {
            this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
            this.imgImprime.Click += new System.Web.UI.ImageClickEventHandler(this.imgImprime_Click);
            this.Img_Busca.Click += new System.Web.UI.ImageClickEventHandler(this.Img_Busca_Click);
        }

        private void CargaOrdenes() {
            string sFechaInicio = "";
            string sFechaFin = "";
            // A blank ticket box is sent as -1, so a search with only dates or status still passes
            // a number as the first argument.
            if (Ed_BuscarOrden.Text.Trim() == "") {
                Ed_BuscarOrden.Text = "-1";
            }
            if (oPers.IsNumeric(Ed_BuscarOrden.Text.Trim())) {
                if (da_FechaInicio.Text.Trim().Length > 0) {
                    // Builds yyyyMMdd by padding month and day, so month 3 and day 5 give "0305"
                    // after the year; the text is parsed with the current culture and throws if it
                    // is not a date.
                    sFechaInicio = DateTime.Parse(da_FechaInicio.Text).Year.ToString()
                        + DateTime.Parse(da_FechaInicio.Text).Month.ToString().PadLeft(2, '0')
                        + DateTime.Parse(da_FechaInicio.Text).Day.ToString().PadLeft(2, '0');
                }
                if (da_FechaTermino.Text.Trim().Length > 0) {
                    sFechaFin = DateTime.Parse(da_FechaTermino.Text).Year.ToString()
                        + DateTime.Parse(da_FechaTermino.Text).Month.ToString().PadLeft(2, '0')
                        + DateTime.Parse(da_FechaTermino.Text).Day.ToString().PadLeft(2, '0');
                }
                // Ticket and account go through NumeroSql, status has its quotes doubled, and
                // dates are passed as quoted strings that stay empty when no date was picked.
                oPers.Sentencia = "Sp_WebFacturacionCabConsulta "
                    + NumeroSql(Ed_BuscarOrden.Text) + ",'"
                    + sFechaInicio + "','"
                    + sFechaFin + "','"
                    + cboEstatus.SelectedValue.ToString().Trim().Replace("'", "''") + "',"
                    + NumeroSql(cboCuenta.SelectedValue.ToString());
                DataSet ds = oPers.BuscaInfo();
                Gr_Cabecera.DataSource = ds;
                Gr_Cabecera.DataBind();
                // The filters are kept for print and then cleared, so the next search uses only
                // what is typed again.
                ViewState["sBuscarOrden"] = Ed_BuscarOrden.Text;
                ViewState["sFechaInicio"] = da_FechaInicio.Text;
                ViewState["sFechaTermino"] = da_FechaTermino.Text;
                da_FechaInicio.Text = "";
                da_FechaTermino.Text = "";
                Ed_BuscarOrden.Text = "";
            } else {
                // A non-numeric ticket leaves the grid and the saved ViewState filters as they
                // were.
                oPers.ShowMessage("Se espera el numero de ticket ", this);
            }
        }


        private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
            DataGridControls.CheckBoxColumn sl = (DataGridControls.CheckBoxColumn)Gr_Cabecera.Columns[0];
            foreach (int i in sl.SelectedIndexes) {
            }

        }

        /// <summary>
        /// Walks the grid rows in order and saves each row whose amount is a non-negative number.
        /// The first non-numeric amount or database error stops the loop, so earlier rows stay
        /// saved and later rows are not attempted.
        /// </summary>
        private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
            ArrayList Errores = new ArrayList();
            for (int i = 0; i < Gr_Cabecera.Items.Count; i++) {
                TextBox ed = (TextBox)Gr_Cabecera.Items[i].Cells[5].FindControl("Ed_Importe");
                if (oPers.IsNumeric(ed.Text.Trim())) {
                    if (ed.Text.Trim().Length > 0) {
                        // Negative amounts are skipped without a message.
                        if (Convert.ToDecimal(ed.Text.Trim()) >= 0) {
                            oPers.Sentencia = "Sp_WebFacturacionCabEdit ";
                            // Key values come from cells 2, 1 and 18 through NumeroSql, which
                            // throws if a cell's text is not a number.
                            oPers.Sentencia += NumeroSql(Gr_Cabecera.Items[i].Cells[2].Text) + ",";
                            oPers.Sentencia += NumeroSql(Gr_Cabecera.Items[i].Cells[1].Text) + ",";
                            oPers.Sentencia += NumeroSql(Gr_Cabecera.Items[i].Cells[18].Text) + ",";
                            oPers.Sentencia += NumeroSql(ed.Text) + ",";
                            oPers.Sentencia += "'',";
                            oPers.Sentencia += "'" + Gr_Cabecera.Items[i].Cells[4].Text.Trim().Replace("'", "''") + "',";
                            oPers.Sentencia += "'',";
                            oPers.Sentencia += "'" + Gr_Cabecera.Items[i].Cells[5].Text.Trim().Replace("'", "''") + "',";
                            oPers.Sentencia += "''";
                            string s = "";
                            // Failure is reported through s: any non-blank text there counts as an
                            // error.
                            int n = oPers.EjecutaSQL(ref s);
                            if (s.Trim().Length > 0) {
                                oPers.ShowMessage("Error al guardar: " + s, this);
                                return;
                            }
                        }
                    }
                } else {
                    oPers.ShowMessage("Valor incorrecto " + ed.Text.Trim(), this);
                    return;
                }
            }
        }

        private void Img_Busca_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
            CargaOrdenes();
        }

        /// <summary>
        /// Parses with the current culture and writes with the invariant one, so "12,5" under a
        /// culture that uses a comma becomes "12.5" in the statement; non-numeric text throws
        /// FormatException.
        /// </summary>
        private static string NumeroSql(string sValor) {
            return Convert.ToDecimal(sValor.Trim()).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The union adds -1 with an empty name, which sorts ahead of every named account and so
        /// becomes the initial selection.
        /// </summary>
        private void CargaCuentas() {
            string sSql = "select pp.id_Persona id_persona, per_Razonsocial  from fh_gestion..fh_personaacceso p";
            sSql += " inner join fh_gestion..fh_acceso A on p.id_Acceso=a.id_Acceso";
            sSql += " inner join fh_gestion..fh_persona pp on rtrim(ltrim(pp.Per_RazonSocial)) = rtrim(ltrim(a.Acc_Base)) ";
            sSql += " where p.Id_Estatus <> 2 and per_Razonsocial is  not null and per_nombre is null";
            sSql += " Union  Select -1,''";
            sSql += " Order by per_Razonsocial";
            cboCuenta.DataTextField = "per_Razonsocial";
            cboCuenta.DataValueField = "Id_Persona";
            // The database is fixed to FH_Gestion here rather than taken from the session's sBase.
            cboCuenta.DataSource = clsPersLorraVio.BuscaInfoTabla(Session["sServidor"].ToString(), "FH_Gestion", sSql).DefaultView;
            // This is the page's DataBind, which binds every control on the page, cboCuenta
            // included.
            DataBind();
        }

        private void imgImprime_Click(object sender, System.Web.UI.ImageClickEventArgs e) {
            string sSql;
            string sFechaInicio = "";
            string sFechaFin = "";
            // Nothing typed since the search: print what the grid shows.
            if (ViewState["sBuscarOrden"] != null && Ed_BuscarOrden.Text.Trim() == "" && da_FechaInicio.Text.Trim() == "" && da_FechaTermino.Text.Trim() == "") {
                // All three inputs must be blank for the saved filters to be restored; if any one
                // was typed, only the typed values are used.
                Ed_BuscarOrden.Text = ViewState["sBuscarOrden"].ToString();
                da_FechaInicio.Text = ViewState["sFechaInicio"].ToString();
                da_FechaTermino.Text = ViewState["sFechaTermino"].ToString();
            }
            if (Ed_BuscarOrden.Text.Trim() == "") {
                Ed_BuscarOrden.Text = "-1";
            }
            if (oPers.IsNumeric(Ed_BuscarOrden.Text.Trim())) {
                if (da_FechaInicio.Text.Trim().Length > 0) {
                    sFechaInicio = DateTime.Parse(da_FechaInicio.Text).Year.ToString()
                        + DateTime.Parse(da_FechaInicio.Text).Month.ToString().PadLeft(2, '0')
                        + DateTime.Parse(da_FechaInicio.Text).Day.ToString().PadLeft(2, '0');
                }
                if (da_FechaTermino.Text.Trim().Length > 0) {
                    sFechaFin = DateTime.Parse(da_FechaTermino.Text).Year.ToString()
                        + DateTime.Parse(da_FechaTermino.Text).Month.ToString().PadLeft(2, '0')
                        + DateTime.Parse(da_FechaTermino.Text).Day.ToString().PadLeft(2, '0');
                }
                // Same arguments as the search, in the same order, but sent to the report
                // procedure.
                sSql = "Sp_WebRptFacturacion "
                    + NumeroSql(Ed_BuscarOrden.Text) + ",'"
                    + sFechaInicio + "','"
                    + sFechaFin + "','"
                    + cboEstatus.SelectedValue.ToString().Trim().Replace("'", "''") + "',"
                    + NumeroSql(cboCuenta.SelectedValue.ToString());
                // The query and report name reach FH_RPT_Facturacion.aspx through Session; Add
                // replaces any value already stored under the same key.
                Session.Add("sQry", sSql);
                Session.Add("sReporte", "Facturacion");
                // Passing false clears the form and query string collections for the target page,
                // so it relies only on the session values.
                Server.Transfer("FH_RPT_Facturacion.aspx",false);
            } else {
                oPers.ShowMessage("Se espera el numero de ticket ", this);
            }
        }

    }
}
