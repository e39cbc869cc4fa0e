/*
 * Web Forms page that gathers ticket numbers, a destination customer and delivery place, and
 * invoice numbers, then runs the stored procedure sp_FacturaWeb_V2 with them. Every request reads
 * the server and database names from Session into the shared oPers helper, which builds and runs
 * each query against tables addressed as "database..table". The first load fills the customer
 * list. Picking a customer fills the delivery places, and picking a place fills the neighbourhood
 * and postal code. Tickets typed as comma-separated text are checked against Ordensalida before
 * they join the selected list. The culture comes from Session["lang"].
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
using System.Globalization;
using System.Threading;

namespace SylaLio
{
    public class FH_Facturacion : System.Web.UI.Page
    {
        #region controles
        protected HtmlForm Factura;
        protected Label lbTitulo;
        protected Label lbFacturacion;
        protected Label lbTicketsDisponibles;
        protected Label lbTicketAsignados;
        protected ImageButton imgAgregaTicket;
        protected Label lbTicketSinAsignar;
        protected ListBox lstTicketsSeleccionados;
        protected ImageButton imgMuestraTickets;
        protected ListBox lstTickets;
        protected TextBox txtIncidenciasSalida;
        protected ImageButton imgRetiraTicket;
        protected Label LBRazonSocial2;
        protected DropDownList cmbClienteDestino;
        protected Label lbLugar2;
        protected DropDownList cmbLugarEntregaDestino;
        protected Label lbColonia2;
        protected TextBox txtColoniaCteDestino;
        protected Label lbCP2;
        protected TextBox txtCPDestino;
        protected Label lblreferencia;
        protected TextBox txtReferencia;
        protected Label lbFacturaInicial;
        protected TextBox txtFacturaInicial;
        protected Label lbAvisoNoFacturas;
        protected Label lblNoFacturas;
        protected Label lbFacturaFinal;
        protected TextBox txtFacturaFinal;
        protected ImageButton imgRegresar;
        protected ImageButton imgGuarda;
        protected DropDownList CBO_Mensajes;
        #endregion

        #region variables
        /// <summary>
        /// Shared query helper. Its Servidor and DataBase are set in Page_Load, which in the Web
        /// Forms lifecycle runs before any postback event handler.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// Holds the database name, copied from Session["sBase"]. It is used as the prefix in
        /// "Entidad..table" names.
        /// </summary>
        string Entidad = "";
        string lsServidor = "";
        string lsBase = "";
        /// <summary>
        /// Shared by OrdenDesdeTicket, imgGuarda_Click and EjecutaSQL. EjecutaSQL runs whatever
        /// text it holds, so it must be assigned first.
        /// </summary>
        string strSQL = "";
        string connectionString = "";
        int iReg = 0;

        #endregion

        #region eventos

        protected void Page_Load(object sender, EventArgs e)
        {
            // If Session["sServidor"] or Session["sBase"] is missing, ToString throws and the page
            // fails before any handler runs.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            lsServidor = Session["sServidor"].ToString();
            lsBase = Session["sBase"].ToString();
            Entidad = lsBase;
            // CargaClientes never clears the dropdown. Calling it on postbacks would add the
            // placeholder and the customers again.
            if (!Page.IsPostBack)
            {
                CargaClientes(Session["sBase"].ToString());                
            }

            string linguaje;
            linguaje = Session["lang"] != null ? Session["lang"].ToString() : null;
            if (linguaje != null)
            {
                if (Session["lang"] == null) Session.Add("lang", linguaje);
                if (linguaje != "")
                {
                    try
                    {
                        // CreateSpecificCulture turns a neutral name such as "es" into a specific
                        // culture (es-ES), which number and date formatting need. The UI culture
                        // keeps the name as given.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(linguaje);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(linguaje);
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
        /// Runs earlier than Page_Load and applies the same Session["lang"] rule. A null or empty
        /// value leaves the default culture in place.
        /// </summary>
        protected override void InitializeCulture()
        {
            string linguaje;
            linguaje = Session["lang"] != null ? Session["lang"].ToString() : null;
            if (linguaje != null)
            {
                if (linguaje != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(linguaje);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(linguaje);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
            // Built after base.OnInit from the session server and database plus the user and
            // password in appSettings. Only EjecutaSQL uses it.
            this.connectionString = "server='" + Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + Session["sBase"].ToString().Trim() + "'";
        }
        private void InitializeComponent()
        {

        }

        protected void imgRetiraTicket_Click(object sender, ImageClickEventArgs e)
        {
            // Collects the selected values joined by "|". For example, 101 and 205 give
            // "101|205|", which splits into "101", "205" and a trailing "" that the FindByValue
            // check below skips.
            string sTickets = "";
            lstTickets.ClearSelection();
            for (int iRow = 0; iRow < lstTicketsSeleccionados.Items.Count; iRow++)
            {
                if (lstTicketsSeleccionados.Items[iRow].Selected)
                {
                    sTickets = sTickets + lstTicketsSeleccionados.Items[iRow].Value.ToString() + "|";
                }
            }
            string[] slTicket = sTickets.Split('|');
            for (int iTicket = 0; iTicket < slTicket.Length; iTicket++)
            {
                ListItem liAEliminarLista = lstTicketsSeleccionados.Items.FindByValue(slTicket[iTicket]);
                if (liAEliminarLista != null)
                {
                    lstTicketsSeleccionados.Items.Remove(liAEliminarLista);
                    // Removes the ticket text from the Session["TicketsSalida"] string by plain
                    // replacement. For example, "101,205" without "101" becomes ",205".
                    if (Session["TicketsSalida"] != null && Session["TicketsSalida"].ToString().Length > 1) Session["TicketsSalida"] = Session["TicketsSalida"].ToString().Replace(slTicket[iTicket], "");
                }
            }//for row
            // Once every ticket has been removed, only a single comma is left (for example
            // "101,205" becomes ","), and the key is then dropped.
            if (Session["TicketsSalida"] != null) {
                if (Session["TicketsSalida"].ToString() == ",") {
                    Session.Remove("TicketsSalida");
                }
            }
        }

        protected void imgAgregaTicket_Click(object sender, ImageClickEventArgs e)
        {
            int iTicket = 0;
            string Status = "";
            ListItem item = null;           

            // Accepts several tickets separated by commas. Blank entries, such as the one after a
            // trailing comma, are skipped.
            string[] tickets = txtIncidenciasSalida.Text.Split(',');
            
            foreach (string tk in tickets)
            {
                if (tk.Trim().Length == 0) continue;
                // iTicket is never incremented, so this check runs for each token while the list
                // is still empty. OrdenDesdeTicket only warns and does not stop the ticket from
                // being added.
                if (iTicket == 0 && lstTicketsSeleccionados.Items.Count == 0)
                    OrdenDesdeTicket(tk);

                // Tickets already in the list, matched by text, are not added again.
                item = lstTicketsSeleccionados.Items.FindByText(tk);
                if (item == null)
                {
                    Status = ValidaTicket(tk);
                    // ValidaTicket returns the almacen value of an open order, or "". A ticket is
                    // added only when that value is non-empty, and the text box is cleared after
                    // each accepted ticket.
                    if (Status.Trim().Length > 0)
                    {
                        item = new ListItem();
                        item.Value = tk;
                        item.Text = tk;
                        lstTicketsSeleccionados.Items.Add(item);
                        txtIncidenciasSalida.Text = "";
                    }
                }
            }
        }

        protected void imgMuestraTickets_Click(object sender, ImageClickEventArgs e)
        {
            // Sets Session["Origen"], then opens fh_ordensalidacab.aspx in an 850x560 window
            // through a client script block registered under the key "Onclick".
            Session.Add("Origen", "Ordensalida");
            string onclicky = "<script LANGUAGE='JavaScript'>newwindow=window.open('fh_ordensalidacab.aspx','SalidaCab','height=560,width=850');</script>";
            Page.RegisterClientScriptBlock("Onclick", onclicky);

        }

        /// <summary>
        /// Non-numeric input returns "" without a query. Otherwise the first matching Ordensalida
        /// row whose id_estatus is neither 2 nor 3 gives its first column, almacen. A row whose
        /// almacen is empty is treated the same as no row.
        /// </summary>
        private string ValidaTicket(string Ticket) {
            long lTicket;
            if (!long.TryParse(Ticket.Trim(), out lTicket)) return "";
            oPers.Sentencia = "SELECT almacen,ID_INCIDENCIA FROM " + Session["sBase"].ToString().Trim() + "..Ordensalida with (nolock) WHERE (id_estatus!=2 and id_estatus!=3) and id_incidencia=" + lTicket.ToString();
            DataSet oDsT = oPers.BuscaInfo();
            if (oDsT.Tables[0].Rows.Count > 0) {
                return oDsT.Tables[0].Rows[0][0].ToString();
            } else return "";
        }

        protected void lstTickets_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        protected void cmbClienteDestino_SelectedIndexChanged(object sender, EventArgs e)
        {
            CargaLugaresEntrega();
        }

        protected void cmbLugarEntregaDestino_SelectedIndexChanged(object sender, EventArgs e)
        {
            long lCliente;
            long lLugar;
            // Returns without changing the fields when either value is not a number. The "-1"
            // placeholder does parse, so the query runs for key -1.
            if (!long.TryParse(cmbClienteDestino.SelectedValue, out lCliente) || !long.TryParse(cmbLugarEntregaDestino.SelectedValue, out lLugar)) return;
            oPers.Sentencia = "Select * from " + Entidad + "..entregalugar with (nolock) where cliente=" + lCliente.ToString() + " and entregalugar=" + lLugar.ToString();
            DataSet lds = oPers.BuscaInfo();
            // Only the first matching row is used, and its Colonia and cp columns fill the two
            // text boxes.
            if (lds.Tables.Count > 0 && lds.Tables[0].Rows.Count > 0)
            {
                txtColoniaCteDestino.Text = lds.Tables[0].Rows[0]["Colonia"].ToString();
                txtCPDestino.Text = lds.Tables[0].Rows[0]["cp"].ToString();
            }
        }
        #endregion

        #region funciones - subrutinas
        private void CargaClientes(string Entidad)
        {
            // Loads only customers whose status is 'ACTIVO', sorted by RazonSocial. The "-1"
            // placeholder is added first, so it sits at the top of the list.
            oPers.Sentencia = "select cliente,razonsocial from " + Entidad + @"..cliente with (nolock) where status='ACTIVO' order by RazonSocial";
            DataSet lsds = oPers.BuscaInfo();
            ListItem li = new ListItem("Selecciona una opcion", "-1");
            li.Selected = true;
            this.cmbClienteDestino.Items.Add(li);
            if (lsds.Tables[0].Rows.Count > 0)
            {

                foreach (DataRow dr in lsds.Tables[0].Rows)
                {
                    li = new ListItem(dr["razonsocial"].ToString().Trim(), dr["cliente"].ToString().Trim());
                    this.cmbClienteDestino.Items.Add(li);
                }
            }
            // Removes the Selected flag set on the placeholder above. A DropDownList with no
            // selection still shows its first item, the placeholder.
            cmbClienteDestino.ClearSelection();
        }

        private void CargaLugaresEntrega()
        {
            long lCliente;
            // Rebuilds the list on every customer change, starting with the "-1" placeholder. If
            // the customer value is not numeric, only the placeholder remains.
            this.cmbLugarEntregaDestino.Items.Clear();
            ListItem li = new ListItem("Seleccione un lugar de entrega", "-1");
            li.Selected = true;
            this.cmbLugarEntregaDestino.Items.Add(li);
            if (!long.TryParse(cmbClienteDestino.SelectedValue, out lCliente)) return;
            oPers.Sentencia = "Select * from " + Entidad + "..entregalugar with (nolock) where cliente=" + lCliente.ToString();
            DataSet lsds = oPers.BuscaInfo();
            if (lsds.Tables[0].Rows.Count > 0)
            {
                foreach (DataRow dr in lsds.Tables[0].Rows)
                {
                    // Shows the Calle column as the text and uses EntregaLugar as the value. That
                    // value is the one cmbLugarEntregaDestino_SelectedIndexChanged and
                    // imgGuarda_Click parse.
                    li = new ListItem(dr["Calle"].ToString(), dr["EntregaLugar"].ToString());
                    this.cmbLugarEntregaDestino.Items.Add(li);
                }
            }
        }

        /// <summary>
        /// Warns when the ticket is not numeric, or when no row in the salida table has that
        /// id_incidencia. It returns nothing, so its caller cannot react to the result.
        /// </summary>
        private void OrdenDesdeTicket(string sTicket)
        {
            long lTicket;
            if (!long.TryParse(sTicket.Trim(), out lTicket))
            {
                oPers.ShowMessage("No se ha afectado inventario de este ticket " + sTicket, this);
                return;
            }
            strSQL = "Select * from " + Entidad.Trim() + "..salida where id_incidencia=" + lTicket.ToString();
            oPers.Sentencia = strSQL;
            DataSet lds = oPers.BuscaInfo();
            if (lds.Tables[0].Rows.Count == 0)
            {
                oPers.ShowMessage("No se ha afectado inventario de este ticket "+sTicket,this);
            }
        }

        #endregion

        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            // Checks run in this order: a ticket, a place, a customer, an initial invoice. Then
            // the same values are parsed as numbers, and each check stops at the first failure
            // with a message.
            if (lstTicketsSeleccionados.Items.Count==0) {                
                oPers.ShowMessage("Debes de agregar un ticket",this);
                return;
            }
            if (cmbLugarEntregaDestino.SelectedValue == "0" || cmbLugarEntregaDestino.SelectedValue == "-1")
            {
                oPers.ShowMessage("Es necesario lugar",this);
                return;
            }
            if (cmbClienteDestino.SelectedValue == "0" || cmbClienteDestino.SelectedValue == "-1")
            {
                oPers.ShowMessage("Es necesario el cliente",this);
                return;
            }
            if (txtFacturaInicial.Text.Trim().Length == 0) {
                oPers.ShowMessage("Es necesario la factura inicial", this);
                return;
            }

            long lTicket;
            long lCliente;
            long lLugar;
            // Only the first ticket in the list is passed to the procedure.
            if (!long.TryParse(lstTicketsSeleccionados.Items[0].Text.Trim(), out lTicket))
            {
                oPers.ShowMessage("Debes de agregar un ticket", this);
                return;
            }
            if (!long.TryParse(cmbClienteDestino.SelectedValue, out lCliente))
            {
                oPers.ShowMessage("Es necesario el cliente", this);
                return;
            }
            if (!long.TryParse(cmbLugarEntregaDestino.SelectedValue, out lLugar))
            {
                oPers.ShowMessage("Es necesario lugar", this);
                return;
            }

            // Single quotes in the text fields are doubled inside the quoted literals, so O'Brien
            // is sent as O''Brien. The final invoice and the reference may be empty.
            strSQL = "exec sp_FacturaWeb_V2 "+lTicket.ToString()+","+lCliente.ToString()+","+lLugar.ToString()+",'"+txtFacturaInicial.Text.Replace("'", "''")+"','"+txtFacturaFinal.Text.Replace("'", "''")+"','"+txtReferencia.Text.Replace("'", "''")+"'";
            oPers.Sentencia = strSQL;
            iReg = oPers.Ejecuta();            
            // A positive result from Ejecuta is reported as not saved. Zero or a negative result
            // is reported as saved.
            if (iReg > 0)
            {
                oPers.ShowMessage("No se Guardaron los Datos", this);
                return;
            }
            else
            {
                oPers.ShowMessage("Datos Guardados", this);
                return;
            }
        }//sub

        /// <summary>
        /// Runs strSQL as a non-query on a new connection built from connectionString and returns
        /// the affected row count. The connection is closed in finally even if the command throws,
        /// but Open is outside the try, so a failed Open propagates without a Close.
        /// </summary>
        private int EjecutaSQL()
        {
            IDbConnection connection = new SqlConnection(this.connectionString);
            IDbCommand commandToExecute = new SqlCommand();
            commandToExecute.CommandText = strSQL;
            commandToExecute.Connection = connection;

            int rowAffected;
            connection.Open();
            try
            {
                rowAffected = commandToExecute.ExecuteNonQuery();
            }
            finally
            {
                connection.Close();
            }
            return rowAffected;
        }
    }//public
}//nsp
