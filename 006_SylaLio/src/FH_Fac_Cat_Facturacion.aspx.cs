/*
 * A page for entering and editing freight billing records. Every database call goes through
 * SP_Buscafacturacion, and its first argument picks the operation. On the first request the page
 * fills five dropdowns and locks the form. If a CodProd query value is present, it also loads that
 * record and unlocks the fields that can be edited. The text in txtNoCte is the shared switch: "0"
 * or empty makes the save button send a full new-record call, and any other value sends a shorter
 * update call for that record number. Clicking the new button sets txtNoCte to "0" and unlocks the
 * full form.
 */
namespace SylaLio
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Westwind.Web.Controls;

    public class FH_Fac_Cat_Facturacion : Page
    {
        protected Button btnGeneraKardex;
        /// <summary>
        /// Built in OnInit from session and appSettings values; EjecutaSQL reads it.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// Holds the result set of the most recent lookup or save call.
        /// </summary>
        private DataSet dsDatos = new DataSet();
        protected HtmlForm Form1;
        protected ImageButton imgGuardaRegistro;
        protected ImageButton imgNuevoR;
        protected ImageButton inmgAgregaEntregaLugar;
        protected Label lbCodigoPostal;
        protected Label lbEntiDelega;
        protected Label lbEstado;
        protected Label lbEstatus;
        protected Label lblBultos;
        protected Label lblCarrier;
        protected Label lblClientes;
        protected Label lblEdicion;
        protected Label lblFechaSalida;
        protected Label lblPeso;
        protected Label lblReferencia;
        protected Label lblTicket;
        protected Label lbNumero;
        protected DropDownList cmbCarrier;
        protected DropDownList cmbCiudad;
        protected DropDownList cmbClientes;
        protected DropDownList cmbEstado;
        protected DropDownList cmbEstatusCliente;
        protected jQueryDatePicker dtpFechaSalida;
        /// <summary>
        /// anio, mes and dia are filled only on the new-record save path; otherwise they stay empty
        /// strings.
        /// </summary>
        private string anio;
        private string FechaSalida;
        private string FechaSalidaN;
        private string lsBase;
        private string lsIdPersona;
        private string lsServidor;
        private string mes;
        private string dia;
        private bool bYaExiste = false;
        private ListItem liSeleccionado = null;
        private clsMensajes oMensajes = new clsMensajes();
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private int NoCteLocal = 0;
        private string sPais = "";
        private string sTipoCte = "";
        /// <summary>
        /// The SQL text is assembled here before it is passed to oPers.Sentencia or to EjecutaSQL.
        /// </summary>
        private string strSQL = "";
        protected TextBox txtBultos;
        protected TextBox txtCPCliente;
        protected TextBox txtNoCte;
        protected TextBox txtPeso;
        protected TextBox txtReferencia;
        protected TextBox txtTicket;

        /// <summary>
        /// Runs strSQL as a non-query and returns the affected row count. The finally block closes
        /// the connection even when the command throws. A failure in Open happens before the try,
        /// so it propagates with nothing left open.
        /// </summary>
        private int EjecutaSQL()
        {
            SqlConnection connection = new SqlConnection(this.connectionString);
            SqlCommand command = new SqlCommand {
                CommandText = this.strSQL,
                Connection = connection
            };
            int num = 0;
            connection.Open();
            try
            {
                num = command.ExecuteNonQuery();
            }
            finally
            {
                connection.Close();
            }
            return num;
        }

        /// <summary>
        /// Unlocks only the fields that the short update call sends: status, packages, weight,
        /// state, city and postal code. Client, ticket, reference, carrier and date stay as
        /// inhabilitaTodo left them.
        /// </summary>
        public void habilitaEdit()
        {
            this.cmbEstado.Enabled = true;
            this.cmbCiudad.Enabled = true;
            this.txtPeso.Enabled = true;
            this.txtBultos.Enabled = true;
            this.txtCPCliente.Enabled = true;
            this.cmbEstatusCliente.Enabled = true;
            this.imgGuardaRegistro.Enabled = true;
            this.imgNuevoR.Enabled = true;
        }

        /// <summary>
        /// Status is not unlocked here; it is forced to the item whose value is "1". This requires
        /// the status list to contain that value.
        /// </summary>
        public void habilitaNuevo()
        {
            this.cmbClientes.Enabled = true;
            this.cmbEstado.Enabled = true;
            this.cmbCiudad.Enabled = true;
            this.txtPeso.Enabled = true;
            this.txtBultos.Enabled = true;
            this.txtCPCliente.Enabled = true;
            this.cmbEstatusCliente.SelectedValue = "1";
            this.imgGuardaRegistro.Enabled = true;
            this.txtTicket.Enabled = true;
            this.txtReferencia.Enabled = true;
            this.cmbCarrier.Enabled = true;
            this.dtpFechaSalida.Enabled = true;
            this.imgNuevoR.Enabled = true;
        }

        /// <summary>
        /// Disables every input, including the new button, so callers that need it re-enable
        /// imgNuevoR afterwards.
        /// </summary>
        public void inhabilitaTodo()
        {
            this.cmbClientes.Enabled = false;
            this.cmbEstado.Enabled = false;
            this.cmbCiudad.Enabled = false;
            this.txtPeso.Enabled = false;
            this.txtBultos.Enabled = false;
            this.txtCPCliente.Enabled = false;
            this.cmbEstatusCliente.Enabled = false;
            this.imgGuardaRegistro.Enabled = false;
            this.txtTicket.Enabled = false;
            this.txtReferencia.Enabled = false;
            this.cmbCarrier.Enabled = false;
            this.dtpFechaSalida.Enabled = false;
            this.imgNuevoR.Enabled = false;
        }

        protected override void InitializeCulture()
        {
        }

        private void InitializeComponent()
        {
        }

        /// <summary>
        /// Leaves txtNoCte empty, which the save handler treats the same as "0", meaning a new
        /// record.
        /// </summary>
        public void LimpiaVariables()
        {
            this.txtNoCte.Text = "";
            this.cmbEstatusCliente.SelectedValue = "0";
            this.txtTicket.Text = "";
            this.cmbClientes.SelectedValue = "";
            this.txtBultos.Text = "";
            this.txtPeso.Text = "";
            this.cmbEstado.SelectedValue = "";
            this.cmbCiudad.SelectedValue = "";
            this.txtCPCliente.Text = "";
            this.cmbCarrier.SelectedValue = "";
            this.txtReferencia.Text = "";
            this.dtpFechaSalida.Text = "";
        }

        /// <summary>
        /// Option 11 returns carriers. Text and value are both the description, so the description
        /// itself is what gets saved. base.DataBind binds the whole page, so every control with a
        /// DataSource is rebound on each fill call.
        /// </summary>
        private void LlenaComboCarrier()
        {
            DataSet set = new DataSet();
            this.oPers.Sentencia = "Execute SP_Buscafacturacion 11,0,'',0,'',''";
            this.cmbCarrier.DataTextField = "car_descripcion";
            this.cmbCarrier.DataValueField = "car_descripcion";
            set = this.oPers.BuscaInfo();
            this.cmbCarrier.DataSource = set;
            base.DataBind();
        }

        /// <summary>
        /// Option 5 returns cities keyed by name. Page_Load selects a city by upper-cased name, so
        /// a selection only matches items stored in the same case.
        /// </summary>
        private void LlenaComboCiudad()
        {
            DataSet set = new DataSet();
            this.oPers.Sentencia = "Execute SP_Buscafacturacion 5,0,'',0,'',''";
            this.cmbCiudad.DataTextField = "ciudad";
            this.cmbCiudad.DataValueField = "ciudad";
            set = this.oPers.BuscaInfo();
            this.cmbCiudad.DataSource = set;
            base.DataBind();
        }

        /// <summary>
        /// Option 9 returns clients, with the client text used as both label and value.
        /// </summary>
        private void LlenaComboCliente()
        {
            DataSet set = new DataSet();
            this.oPers.Sentencia = "Execute SP_Buscafacturacion 9,0,'',0,'',''";
            this.cmbClientes.DataTextField = "cliente";
            this.cmbClientes.DataValueField = "cliente";
            set = this.oPers.BuscaInfo();
            this.cmbClientes.DataSource = set;
            base.DataBind();
        }

        /// <summary>
        /// Option 6 returns states, showing Descripcion and keeping the Estado code as the value.
        /// </summary>
        private void LlenaComboEstado()
        {
            this.oPers.Sentencia = "Execute SP_Buscafacturacion 6,0,'',0,'',''";
            this.cmbEstado.DataTextField = "Descripcion";
            this.cmbEstado.DataValueField = "Estado";
            this.cmbEstado.DataSource = this.oPers.BuscaInfo();
            base.DataBind();
        }

        /// <summary>
        /// Option 2 returns the status list, with Id_estatus as the value that is parsed to a
        /// number on save.
        /// </summary>
        private void LlenaComboEstatusCliente()
        {
            this.oPers.Sentencia = "Execute SP_Buscafacturacion 2,0,'',0,'',''";
            this.cmbEstatusCliente.DataTextField = "Est_Nombre";
            this.cmbEstatusCliente.DataValueField = "Id_estatus";
            this.cmbEstatusCliente.DataSource = this.oPers.BuscaInfo();
            base.DataBind();
        }

        protected void DropDownList1_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        protected void imgGuarda_Click(object sender, ImageClickEventArgs e)
        {
            this.FechaSalida = "";
            this.FechaSalidaN = "";
            this.anio = "";
            this.mes = "";
            this.dia = "";
            // New-record path. An empty date shows a message and stops the save. The substrings
            // assume day in characters 0-1, month in 3-4 and year in 6-9.
            if ((this.txtNoCte.Text.Trim() == "0") || (this.txtNoCte.Text.Trim() == ""))
            {
                if (this.dtpFechaSalida.Text.Trim().Length == 0)
                {
                    this.oPers.ShowMessage("La Fecha de Salida es Obligatoria", this);
                    return;
                }
                this.FechaSalida = this.dtpFechaSalida.Text.Trim();
                this.anio = this.FechaSalida.Substring(6, 4);
                this.mes = this.FechaSalida.Substring(3, 2);
                this.dia = this.FechaSalida.Substring(0, 2);
                // Year, then month and day each left-padded to two digits, are joined without
                // separators; month 7 and day 4 become "07" and "04". DateTime.Parse uses the
                // current culture and throws FormatException on text it cannot read.
                this.FechaSalidaN = string.Concat(new object[] { DateTime.Parse(this.dtpFechaSalida.Text).Year, DateTime.Parse(this.dtpFechaSalida.Text).Month.ToString().PadLeft(2, '0'), DateTime.Parse(this.dtpFechaSalida.Text).Day.ToString().PadLeft(2, '0') });
            }
            // Packages and weight have single quotes removed outright, and the cleaned text is
            // written back to the boxes. The other values below have single quotes doubled so they
            // fit inside T-SQL string literals.
            this.txtBultos.Text = this.txtBultos.Text.Replace("'", "");
            this.txtPeso.Text = this.txtPeso.Text.Replace("'", "");
            string sCd = this.cmbCiudad.SelectedValue.Trim().Replace("'", "''");
            string sCliente = this.cmbClientes.SelectedValue.Trim().Replace("'", "''");
            string sTicket = this.txtTicket.Text.Trim().Replace("'", "''");
            string sReferencia = this.txtReferencia.Text.Trim().Replace("'", "''");
            string sCP = this.txtCPCliente.Text.Trim().Replace("'", "''");
            string sEstado = this.cmbEstado.SelectedValue.Trim().Replace("'", "''");
            string sCarrier = this.cmbCarrier.SelectedValue.Trim().Replace("'", "''");
            string sAnio = this.anio.Trim().Replace("'", "''");
            string sMes = this.mes.Trim().Replace("'", "''");
            string sDia = this.dia.Trim().Replace("'", "''");
            long idEstatus;
            // A status that does not parse leaves idEstatus at 0.
            long.TryParse(this.cmbEstatusCliente.SelectedValue.Trim(), out idEstatus);
            this.oPers.DataBase = base.Session["sbase"].ToString();
            this.oPers.Servidor = base.Session["sservidor"].ToString();
            if ((this.txtNoCte.Text.Trim() == "0") || (this.txtNoCte.Text.Trim() == ""))
            {
                // Seventeen arguments in this order: option 4, status, ticket, txtNoCte text,
                // year, month, client, packages, weight, state, city, postal code, day, carrier,
                // reference, packed date, and the session's id_persona.
                this.strSQL = "Execute SP_Buscafacturacion 4," + idEstatus.ToString() + ",'" + sTicket + "','" + this.txtNoCte.Text.Trim() + "'";
                this.strSQL = this.strSQL + ",'" + sAnio + "','" + sMes + "','" + sCliente.Trim() + "','" + this.txtBultos.Text.Trim() + "'";
                this.strSQL = this.strSQL + ",'" + this.txtPeso.Text.Trim() + "','" + sEstado + "','" + sCd.Trim() + "' ";
                this.strSQL = this.strSQL + " ,'" + sCP + "','" + sDia + "','" + sCarrier + "','" + sReferencia + "','" + this.FechaSalidaN.Trim() + "','" + base.Session["id_persona"].ToString().Replace("'", "''") + "'  ";
            }
            else
            {
                // Update path with twelve arguments. The record number is parsed and sent
                // unquoted, becoming 0 if the text is not numeric. Ticket, year, month and client
                // go as empty strings.
                long noCte;
                long.TryParse(this.txtNoCte.Text.Trim(), out noCte);
                this.strSQL = "Execute SP_Buscafacturacion 4," + idEstatus.ToString() + ",'',";
                this.strSQL = this.strSQL + noCte.ToString() + ",'','','','";
                this.strSQL = this.strSQL + this.txtBultos.Text.Trim() + "','" + this.txtPeso.Text.Trim() + "','" + sEstado + "','" + sCd.Trim() + "','" + sCP + "' ";
            }
            this.oPers.Sentencia = this.strSQL;
            this.dsDatos = this.oPers.BuscaInfo();
            // Only the first returned row is read, because the loop returns after it. Column 1 is
            // shown as the message. When column 0 is "0", the form is cleared and locked with only
            // the new button left enabled. With no rows, nothing is shown.
            foreach (DataRow row in this.dsDatos.Tables[0].Rows)
            {
                this.oPers.ShowMessage(row[1].ToString(), this);
                if (row[0].ToString().Trim() == "0")
                {
                    this.LimpiaVariables();
                    this.inhabilitaTodo();
                    this.imgNuevoR.Enabled = true;
                }
                return;
            }
        }

        protected void imgNuevoR_Click(object sender, ImageClickEventArgs e)
        {
            // txtNoCte is set to "0" last because LimpiaVariables empties it. The "0" routes the
            // next save to the new-record call.
            this.LimpiaVariables();
            this.inhabilitaTodo();
            this.habilitaNuevo();
            this.txtNoCte.Text = "0";
        }

        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            // Runs before base.OnInit, so the connection string exists before any load or click
            // handler. A missing sServidor or sBase session entry makes ToString throw here.
            this.connectionString = "server='" + this.Session["sServidor"].ToString().Trim() + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + this.Session["sBase"].ToString().Trim() + "'";
            base.OnInit(e);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Fills and locks only on the first request. On postbacks, the dropdown items and
            // enabled states come back from view state.
            if (!this.Page.IsPostBack)
            {
                this.oPers.DataBase = base.Session["sbase"].ToString();
                this.oPers.Servidor = base.Session["sservidor"].ToString();
                this.LlenaComboEstatusCliente();
                this.LlenaComboCiudad();
                this.LlenaComboEstado();
                this.LlenaComboCliente();
                this.LlenaComboCarrier();
                this.inhabilitaTodo();
                this.imgNuevoR.Enabled = true;
                // Edit mode. LimpiaVariables must run before txtNoCte is assigned, since it clears
                // that box. It also resets status to "0" until the loaded row overrides it.
                if (base.Request.QueryString["CodProd"] != null)
                {
                    this.inhabilitaTodo();
                    this.habilitaEdit();
                    this.LimpiaVariables();
                    this.txtNoCte.Text = base.Request.QueryString["CodProd"].ToString().Trim();
                    this.oPers.DataBase = base.Session["sbase"].ToString();
                    this.oPers.Servidor = base.Session["sservidor"].ToString();
                    long noCte;
                    // A CodProd that is not numeric is looked up as record 0.
                    long.TryParse(this.txtNoCte.Text.Trim(), out noCte);
                    // Option 10 returns the stored record for that number.
                    this.strSQL = "Execute SP_Buscafacturacion 10,0,''," + noCte.ToString() + " ";
                    this.oPers.Sentencia = this.strSQL;
                    this.dsDatos = this.oPers.BuscaInfo();
                    // If several rows come back, the last one's values remain. State, city and
                    // client are upper-cased to match the dropdown values. Carrier and departure
                    // date are not loaded.
                    foreach (DataRow row in this.dsDatos.Tables[0].Rows)
                    {
                        this.txtTicket.Text = row["id_incidencia"].ToString().Trim();
                        this.txtReferencia.Text = row["rptf_odi_referencia"].ToString().Trim();
                        this.txtBultos.Text = row["rptf_bultos"].ToString().Trim();
                        this.txtPeso.Text = row["rptf_peso"].ToString().Trim();
                        this.cmbEstado.SelectedValue = row["rptf_estado"].ToString().Trim().ToUpper();
                        this.cmbCiudad.SelectedValue = row["rptf_ciudad"].ToString().Trim().ToUpper();
                        this.txtCPCliente.Text = row["rptf_cp"].ToString().Trim();
                        this.cmbEstatusCliente.SelectedValue = row["id_estatus"].ToString().Trim();
                        this.cmbClientes.SelectedValue = row["rptf_razonsocial"].ToString().Trim().ToUpper();
                    }
                }
            }
        }
    }
}
