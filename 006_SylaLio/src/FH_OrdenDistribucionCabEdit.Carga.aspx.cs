/*
 * Fills the drop-down lists of a distribution order edit page from the database, and keeps the
 * origin and destination address fields in step with the customer and delivery place the user
 * picks. Page_Load points the shared oPers data helper at the server and database named in
 * session, then on the first request runs the Carga loaders, each of which sets oPers.Sentencia
 * and reads the first table returned by oPers.BuscaInfo into a control. The selection handlers for
 * origin place, destination customer and destination place reload the place list or copy address
 * columns into text boxes through CargaLugaresEntrega and MuestraLugarEntrega. All queries share
 * the one oPers instance, so Sentencia is set right before each BuscaInfo call. InitializeCulture
 * applies the session language before the page is built.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Mail;
using System.Drawing.Imaging;

namespace SylaLio
{
    public partial class FH_OrdenDistribucionCabEdit : System.Web.UI.Page
    {
        /// <summary>
        /// Returns callBackResult as RaiseCallbackEvent left it during the same callback request.
        /// </summary>
        public string GetCallbackResult()
        {
            return callBackResult;
        }

        /// <summary>
        /// Sets callBackResult to "Valid" only when the argument equals one fixed string; any other
        /// argument leaves the field unchanged.
        /// </summary>
        public void RaiseCallbackEvent(string eventArgument)
        {
            if (eventArgument == "jperez")
            {
                callBackResult = "Valid";
            }
        }

        #region " Web Form Designer Generated Code "

        /// <summary>
        /// The attribute belongs to InitializeCulture below, because the blank line does not
        /// separate them, so the debugger steps over that method.
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]

        protected override void InitializeCulture()
        {
            #region Se establece el lenguaje local

            // A missing session entry gives null, and the check below also skips an empty name, so
            // in both cases the thread keeps its default cultures.
            String selectedLanguage = Session["lang"] == null ? null : Session["lang"].ToString();
            if (selectedLanguage != null)
            {
                if (selectedLanguage != "")
                {
                    try
                    {
                        // The UI culture drives resource lookup. CurrentCulture uses
                        // CreateSpecificCulture because formatting needs a specific culture, so a
                        // neutral name such as "es" becomes "es-ES". This is the culture that
                        // later formats the date written into dtpFechaServicio.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(selectedLanguage);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(selectedLanguage);
                    }
                    catch
                    {
                        // An unknown culture name makes the CultureInfo calls throw. The catch
                        // reports it through oPers and returns, so the request goes on with
                        // whatever cultures the thread already had.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }

                }
            }

            #endregion
        }



        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: This call is required by the ASP.NET Web Form Designer.
            //
            InitializeComponent();
            // InitializeComponent runs before base.OnInit, so the image and grid click handlers
            // are attached before postback events are raised later in the page life cycle.
            base.OnInit(e);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>

        private void InitializeComponent()
        {
            this.imgMuestraTickets.Click += new System.Web.UI.ImageClickEventHandler(this.imgMuestraTickets_Click);
            this.imgAgregar.Click += new System.Web.UI.ImageClickEventHandler(this.imgAgregar_Click);
            this.imgEliminaServAd.Click += new System.Web.UI.ImageClickEventHandler(this.imgEliminaServAd_Click);
            this.grdServiciosAdicionales.ItemCommand += new DataGridCommandEventHandler(this.grdServiciosAdicionales_ItemCommand);
            this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
            this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
        }

        #endregion

        protected void Page_Load(object sender, EventArgs e)
        {
            // The sServidor and sBase session entries must exist, because ToString on a missing
            // entry throws before anything loads.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString().Trim();
            // Runs on every request, postbacks included, unlike the list loading below.
            creatmpTabla();
            // The loaders append items, and several do so without clearing first, so running them
            // again on a postback would add duplicate entries.
            if (!IsPostBack)
            {
                oMensajes.Idioma = Session["lang"].ToString();
                oMensajes.Pagina = "FH_OrdendistribucionCabEdit";
                // Loads this page's texts from mensajes.xml into CBO_Mensajes in the session
                // language; oMensajes.Aviso later looks up keys such as Err_LugEntrega and
                // Err_NoMismoCliente there.
                oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
                // CargaEstatus reads this entry with ToString, so an empty string is stored here
                // when none exists.
                if (Session["Id_Estatus_Orden"] == null) Session.Add("Id_Estatus_Orden", "");
                lblEntidad.Text = Session["sBase"].ToString().Trim();
                lblIdSolicitante.Text = Session["Id_persona"].ToString();
                txtSolicita.Text = Session["Per_Nombre"].ToString();
                // Formatted with the culture set in InitializeCulture, so the date pattern follows
                // the session language.
                dtpFechaServicio.Text = DateTime.Today.ToShortDateString();
                CargaTickets(lblEntidad.Text);
                CargaProcedimientos();
                CargaEstatus();
                CargaPrioridades();
                // An empty warehouse list makes CargaTransporte load every carrier without
                // narrowing.
                CargaTransporte("");
                CargaTipoServicio();
                // The same loader fills both unit-of-measure lists, because it receives the target
                // control as a parameter.
                CargaUnidadMedida(cboUnidadMedida);
                CargaUnidadMedida(cboUnidadMedidas);
                // Tipo 1 fills cmbTipoEnvio and Tipo 2 fills cmbTipoServII, each from its own
                // te_tipo rows.
                CargaTipoEnvio(1);
                CargaTipoEnvio(2);
                CargaTipoUnidad();
                CargaServAdicionales();
                CargaEstadoFacturacion();
                CargaTipoServicioFacturacion();
                CargaEmpresaResponsables();
                CargaContactosCallCenter();
            }
        }

        private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Drops the TicketsSalida session entry, so the next visit to this page starts without
            // it.
            Session.Remove("TicketsSalida");
            // Server.Transfer hands the request to the list page on the server, with no browser
            // round trip, and ends this page's execution.
            Server.Transfer("FH_OrdenDistribucionCab.aspx");
        }

        private void chkEscolta_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        private void chkManiobra_CheckedChanged(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Builds the body of a SQL IN list from a comma-separated string. Parts that EsNumerico
        /// accepts stay as they are. Other parts are wrapped in single quotes, with embedded quotes
        /// doubled. A part that is already quoted is unwrapped first so it is not quoted twice, for
        /// example " 'X''Y' " trims to 'X''Y', unwraps to X'Y and comes back as 'X''Y', while B'2
        /// becomes 'B''2'.
        /// </summary>
        private static string ListaValoresSql(string lista)
        {
            string[] partes = lista.Split(',');
            for (int i = 0; i < partes.Length; i++)
            {
                string valor = partes[i].Trim();
                if (!EsNumerico(valor))
                {
                    // The length check keeps a lone quote character from being treated as an empty
                    // quoted value.
                    if (valor.Length >= 2 && valor.StartsWith("'") && valor.EndsWith("'"))
                        valor = valor.Substring(1, valor.Length - 2).Replace("''", "'");
                    valor = "'" + valor.Replace("'", "''") + "'";
                }
                partes[i] = valor;
            }
            return string.Join(",", partes);
        }

        private void CargaTransporte(string Almacen)
        {
            ListItem odlItem = new ListItem("Seleccione una opcion", "-1");
            cboTransporte.Items.Add(odlItem);
            string cadena = "";
            bool opcion = false;
            // The warehouse list can narrow the carriers only when the session database is
            // FH_GALROLOR and the list is not blank; every other case loads all carriers.
            if (Session["sBase"].ToString() == "FH_GALROLOR")
            {
                if (Almacen.Trim().Length > 0)
                {
                    cadena = Almacen.Trim();
                    // Strips one leading and one trailing comma. For ",A,B," the first step gives
                    // "A,B," and the second gives "A,B".
                    if (cadena.Trim().Substring(0, 1) == ",") cadena = cadena.Trim().Substring(1, cadena.Length - 1);
                    if (cadena.Trim().Substring(cadena.Length - 1, 1) == ",") cadena = cadena.Trim().Substring(0, cadena.Length - 1);
                    oPers.Sentencia = "SELECT * FROM FH_GALROLOR..Almacen with (nolock) where almacen in(" + ListaValoresSql(cadena.Trim()) + ") and Collection='MIAMI' ";
                    System.Data.DataSet ds2 = oPers.BuscaInfo();
                    // opcion becomes true when at least one listed warehouse belongs to the MIAMI
                    // collection.
                    if (ds2.Tables[0].Rows.Count > 0) opcion = true;
                    // With opcion set, only the fixed set of carrier ids is listed; otherwise the
                    // full carrier table is used.
                    if (opcion) oPers.Sentencia = "SELECT * FROM Carrier with (nolock) Where Id_Carrier in(2,17,10,11,20,21) order by 1 ";
                    else oPers.Sentencia = "SELECT * FROM Carrier with (nolock)  order by 1";
                }
                else
                {
                    oPers.Sentencia = "SELECT * FROM Carrier with (nolock)  order by 1";
                }

            }
            else
            {
                oPers.Sentencia = "SELECT * FROM Carrier with (nolock)  order by 1";
            }

            System.Data.DataSet ds = oPers.BuscaInfo();
            // The placeholder added at the start is cleared together with the list whenever rows
            // come back, so it stays only when the query returns nothing.
            if (ds.Tables[0].Rows.Count > 0)
            {
                cboTransporte.Items.Clear();
                foreach (System.Data.DataRow odrZonaEntrega in ds.Tables[0].Rows)
                {
                    odlItem = new ListItem(odrZonaEntrega["Car_Descripcion"].ToString().Trim(), odrZonaEntrega["id_Carrier"].ToString());
                    cboTransporte.Items.Add(odlItem);
                }
            }

            // When the warehouse check matched, carrier 17 is preselected. Service type 11 is
            // tried as well, and the try block lets loading go on if FindByValue finds no such
            // item in cmbTipoServII and returns null.
            if (opcion && Session["sBase"].ToString() == "FH_GALROLOR")
            {
                cboTransporte.ClearSelection();
                cboTransporte.Items.FindByValue("17").Selected = true;

                try
                {
                    cmbTipoServII.ClearSelection();
                    cmbTipoServII.Items.FindByValue("11").Selected = true;
                }
                catch
                {

                }
            }
        }

        private void CargaEstadoFacturacion()
        {
            // Both lists are emptied first, so a reload replaces their items. One stored-procedure
            // result fills both with identical state entries.
            cmbEstadoOrigen.Items.Clear();
            cmbEstadoDestino.Items.Clear();


            ListItem odlItem = new ListItem("Seleccione una opcion", "0");
            oPers.Sentencia = string.Format("exec sp_FHL_ConsultaCatEstado 0,'MEX','','',1,0 ");

            System.Data.DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                System.Data.DataRow odr;
                foreach (object odr_loopVariable in ds.Tables[0].Rows)
                {
                    odr = (System.Data.DataRow)odr_loopVariable;
                    odlItem = new ListItem(odr["ciu_Descripcion"].ToString(), odr["id_estado"].ToString());
                    cmbEstadoOrigen.Items.Add(odlItem);
                }

                // Origin and destination get separate ListItem objects, so selecting in one list
                // does not change the other.
                foreach (object odr_loopVariable in ds.Tables[0].Rows)
                {
                    odr = (System.Data.DataRow)odr_loopVariable;
                    odlItem = new ListItem(odr["ciu_Descripcion"].ToString(), odr["id_estado"].ToString());
                    cmbEstadoDestino.Items.Add(odlItem);
                }
            }
        }

        private void CargaTipoServicioFacturacion()
        {
            // The list is cleared before loading, so it holds only the returned service types and
            // is left empty when none come back.
            cboTipoServicioFacturacion.Items.Clear();

            ListItem odlItem = new ListItem("Seleccione una opcion", "0");
            oPers.Sentencia = string.Format("exec sp_FHL_TipoServicioDistribucion 0 ");

            System.Data.DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow odr in ds.Tables[0].Rows)
                {
                    odlItem = new ListItem(odr["Descripcion"].ToString(), odr["id"].ToString());
                    cboTipoServicioFacturacion.Items.Add(odlItem);
                }
            }
        }

        private void CargaTipoServicio()
        {
            ListItem odlItem = new ListItem("Seleccione una opcion", "0");
            cboTipoServicio.Items.Add(odlItem);
            // Items are appended after the "0" placeholder, ordered by the table's first column.
            oPers.Sentencia = "SELECT * FROM tipodeservicio with (nolock) order by 1";

            System.Data.DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow odrZonaEntrega in ds.Tables[0].Rows)
                {
                    odlItem = new ListItem(odrZonaEntrega["ts_Descripcion"].ToString(), odrZonaEntrega["id_TipoServicio"].ToString());
                    cboTipoServicio.Items.Add(odlItem);
                }
            }
        }

        /// <summary>
        /// Appends a -1 placeholder and then every unit to the list passed in, so the same query
        /// serves each unit-of-measure list.
        /// </summary>
        private void CargaUnidadMedida(DropDownList odlDatos)
        {
            ListItem odlItem = new ListItem("Seleccione una opcion", "-1");
            odlDatos.Items.Add(odlItem);
            oPers.Sentencia = "SELECT id_Unidad,Unidad FROM Unidad with (nolock) order by 1";

            System.Data.DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow odrEstatus in ds.Tables[0].Rows)
                {
                    odlItem = new ListItem(odrEstatus["Unidad"].ToString(), odrEstatus["id_Unidad"].ToString());
                    odlDatos.Items.Add(odlItem);
                }
            }
        }

        /// <summary>
        /// Tipo 1 adds a placeholder and the te_tipo=1 rows to cmbTipoEnvio. Tipo 2 and Tipo 4 add
        /// to cmbTipoServII, using te_tipo=2 or te_tipo 4 rows. Any other value runs the te_tipo 4
        /// query but adds nothing.
        /// </summary>
        private void CargaTipoEnvio(int Tipo)
        {
            ListItem odlItem = new ListItem("Seleccione una opcion", "-1");
            if (Tipo == 1) cmbTipoEnvio.Items.Add(odlItem);
            if (Tipo == 2 || Tipo == 4) cmbTipoServII.Items.Add(odlItem);

            if (Tipo == 2 || Tipo == 1) oPers.Sentencia = "SELECT * FROM tipodeenvio with (nolock) where te_tipo=" + Tipo.ToString() + " order by 1";
            else oPers.Sentencia = "SELECT * FROM tipodeenvio with (nolock) where te_tipo in(4) order by 1";

            System.Data.DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow odrEstatus in ds.Tables[0].Rows)
                {
                    // Text and value are trimmed, which matters because MuestraLugarEntrega later
                    // finds cmbTipoEnvio items by the exact text "Local" or "Foraneo".
                    odlItem = new ListItem(odrEstatus["te_Descripcion"].ToString().Trim(), odrEstatus["id_TipoEnvio"].ToString().Trim());
                    if (Tipo == 4)
                    {
                        cmbTipoServII.Items.Add(odlItem);
                    }
                    else
                    {
                        if (Tipo == 1) cmbTipoEnvio.Items.Add(odlItem);
                        if (Tipo == 2) cmbTipoServII.Items.Add(odlItem);
                    }
                }
            }
        }

        private void CargaEstatus()
        {
            // Clearing first makes this loader safe to call again; the list then holds the -1
            // placeholder and the statuses whose ids are 1, 2, 3, 35 and 36.
            cmbEstatus.Items.Clear();
            ListItem odlItemCombo = new ListItem("Seleccione una opcion", "-1");
            cmbEstatus.Items.Add(odlItemCombo);

            // Reads the session status with ToString, which relies on Page_Load having stored a
            // default entry.
            if (Session["Id_Estatus_Orden"].ToString() != "Terminado")
            {
                oPers.Sentencia = "SELECT * FROM fh_Gestion..FH_Estatus with (nolock) where id_Estatus in (1,2,3,35,36) order by 1";
            }
            else oPers.Sentencia = "SELECT * FROM fh_Gestion..FH_Estatus with (nolock) where id_Estatus in (1,2,3,35,36) order by 1";

            System.Data.DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow odrEstatus in ds.Tables[0].Rows)
                {
                    odlItemCombo = new ListItem(odrEstatus["Est_Nombre"].ToString(), odrEstatus["id_Estatus"].ToString());
                    cmbEstatus.Items.Add(odlItemCombo);
                }
            }
        }

        private void CargaTipoUnidad()
        {
            ListItem odlItemCombo = new ListItem("Seleccione una opcion", "-1");
            cmbTipoUnidad.Items.Add(odlItemCombo);
            oPers.Sentencia = "SELECT * FROM tipoUnidadTransporte with (nolock) order by 1";

            System.Data.DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow odrEstatus in ds.Tables[0].Rows)
                {
                    odlItemCombo = new ListItem(odrEstatus["tu_Descripcion"].ToString(), odrEstatus["id_TipoUnidad"].ToString());
                    cmbTipoUnidad.Items.Add(odlItemCombo);
                }
            }
        }

        private void CargaProcedimientos()
        {
            ListItem odlItemCombo = new ListItem("Seleccione una opcion", "-1");
            cmbProcedimiento.Items.Add(odlItemCombo);
            // Only procedures with pro_tipo 'D' are listed.
            oPers.Sentencia = "SELECT * FROM fh_gestion..FH_Procedimiento with (nolock) where pro_tipo='D'";

            System.Data.DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow odrEstatus in ds.Tables[0].Rows)
                {
                    odlItemCombo = new ListItem(odrEstatus["Pro_Nombre"].ToString(), odrEstatus["id_Procedimiento"].ToString());
                    cmbProcedimiento.Items.Add(odlItemCombo);
                }
            }
        }

        private void CargaPrioridades()
        {
            ListItem odlItemCombo = new ListItem("Seleccione una opcion", "-1");
            cmbPrioridad.Items.Add(odlItemCombo);
            // Ordered by id_prioridad, so the list follows the priority ids after the placeholder.
            oPers.Sentencia = "SELECT * FROM fh_gestion..FH_Prioridad with (nolock) order by id_prioridad";

            System.Data.DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow odrEstatus in ds.Tables[0].Rows)
                {
                    odlItemCombo = new ListItem(odrEstatus["Pri_Nombre"].ToString(), odrEstatus["id_Prioridad"].ToString());
                    cmbPrioridad.Items.Add(odlItemCombo);
                }
            }
        }

        // The persons that FH_AutorizaLDD's mail names as the call center contact (odi_ContactoCallCenter).
        private void CargaContactosCallCenter()
        {
            // The display name is the trimmed first name, a space and the trimmed paternal
            // surname, with a null surname read as empty. Rows with a null first name are skipped.
            // No placeholder is added, so the first person returned is the default selection.
            oPers.Sentencia = "select id_persona, ltrim(rtrim(per_nombre)) + ' ' + ltrim(rtrim(isnull(per_paterno, ''))) Nombre from fh_gestion..fh_persona with (nolock) where not per_nombre is null order by per_nombre";
            foreach (System.Data.DataRow odrPersona in oPers.BuscaInfo().Tables[0].Rows)
                cboContactoCallCenter.Items.Add(new ListItem(odrPersona["Nombre"].ToString(), odrPersona["id_persona"].ToString()));
        }

        private void CargaClientes(string Entidad)
        {
            // Entidad is used as the database prefix, so the customers come from whichever
            // database is passed, limited to those with status ACTIVO.
            oPers.Sentencia = "select cliente,razonsocial from " + Entidad + "..cliente with (nolock) where status='ACTIVO' order by RazonSocial";
            System.Data.DataSet ds = oPers.BuscaInfo();
            ListItem odlItem = new ListItem("Selecciona una opcion", "-1");
            odlItem.Selected = true;
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow odr in ds.Tables[0].Rows)
                {
                    odlItem = new ListItem(odr["razonsocial"].ToString().Trim(), odr["cliente"].ToString().Trim());
                }
            }
        }

        private void CargaServAdicionales()
        {
            ListItem odlItemCombo = new ListItem("Seleccione una opcion", "-1");
            cboServicioAdicional.Items.Add(odlItemCombo);
            // Reads from the fhl database whatever the session database is, and appends after the
            // -1 placeholder.
            oPers.Sentencia = "SELECT * FROM fhl..ServiciosAdicionales with (nolock) order by 1";

            System.Data.DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                foreach (System.Data.DataRow odrEstatus in ds.Tables[0].Rows)
                {
                    odlItemCombo = new ListItem(odrEstatus["sa_Descripcion"].ToString(), odrEstatus["id_Servicioadicional"].ToString());
                    cboServicioAdicional.Items.Add(odlItemCombo);
                }
            }
        }

        protected void cmbLugarEntregaOrigen_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            string Ticket = "";
            // A real place id fills the origin address fields through MuestraLugarEntrega with
            // type "O"; the -1 placeholder clears those fields and the stored place id.
            if (cmbLugarEntregaOrigen.SelectedValue != "-1")
            {
                lblIDEntregaLugarOrigen.Text = cmbLugarEntregaOrigen.SelectedValue;
                MuestraLugarEntrega(txtIdClienteOrigen.Text, cmbLugarEntregaOrigen.SelectedValue, lblEntidad.Text, "O");
            }
            else
            {
                lblIDEntregaLugarOrigen.Text = "";
                txtEntregaLugarOrigen.Text = "";
                txtCalle.Text = "";
                txtColonia.Text = "";
                txtCP.Text = "";
                txtEntidad.Text = "";
                txtLocaForaneoOrigen.Text = "";
                txtZonaEntrega.Text = "";
            }

            // Only for the FH_CALRANEX database, the destination contact and place controls are
            // locked or unlocked depending on whether the chosen ticket has an EDI header row.
            if (Session["sBase"].ToString().Trim() == "FH_CALRANEX")
            {
                Ticket = "-1";
                // With tickets selected and the text box empty, the first selected ticket is used;
                // with both, the typed ticket wins; with no tickets selected, the value stays -1.
                // For example, a selected "1050" and an empty box give 1050.
                if (lstTicketsSeleccionados.Items.Count > 0 && txtTicket.Text.Trim().Length == 0)
                {
                    Ticket = lstTicketsSeleccionados.Items[0].Text;
                }
                else if (lstTicketsSeleccionados.Items.Count > 0 && txtTicket.Text.Trim().Length > 0)
                {
                    Ticket = txtTicket.Text.Trim();
                }

                // A non-numeric ticket falls back to -1, so the value placed in the query is
                // either the ticket number or -1.
                if (!EsNumerico(Ticket)) Ticket = "-1";
                oPers.Sentencia = "select * from " + Session["sBase"].ToString() + "..b2b_3b11cab where id_incidencia=" + Ticket;
                System.Data.DataSet dsEDI = oPers.BuscaInfo();
                // When a header row exists, the destination contact and place cannot be changed;
                // otherwise both controls are enabled again.
                if (dsEDI.Tables[0].Rows.Count > 0)
                {
                    ed_ContactoDestino.Enabled = false;
                    cmbLugarEntregaDestino.Enabled = false;
                }
                else
                {
                    ed_ContactoDestino.Enabled = true;
                    cmbLugarEntregaDestino.Enabled = true;
                }
            }
        }



        private void CargaLugaresEntrega(string idCliente, DropDownList cmbItems, string Entidad)
        {
            // A non-numeric customer id leaves the list empty and runs no query.
            if (!EsNumerico(idCliente))
            {
                cmbItems.Items.Clear();
                return;
            }
            // The UNION adds a 'Seleccione ...' row with id -1. Ordering by Entregalugar puts it
            // ahead of every place with a higher id.
            oPers.Sentencia = "select 'Seleccione ...' as Calle,-1 as Entregalugar union Select rtrim(calle) Calle,Entregalugar from " + Entidad + "..entregalugar with (nolock) where cliente=" + idCliente + " order by Entregalugar";
            cmbItems.Items.Clear();
            System.Data.DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 0)
            {
                ListItem odlItem = null;
                foreach (System.Data.DataRow odr in ds.Tables[0].Rows)
                {
                    odlItem = new ListItem(odr["Calle"].ToString(), odr["EntregaLugar"].ToString());
                    cmbItems.Items.Add(odlItem);
                }
                // Clearing the selection leaves the first item, normally the placeholder, shown as
                // chosen.
                cmbItems.ClearSelection();
            }

        }

        private void MuestraLugarEntrega(string idCliente, string IdEntrega, string Entidad, string Tipo)
        {
            // A blank place id shows the Err_LugEntrega message; a non-numeric customer or place
            // id returns without any message.
            if (IdEntrega.Trim().Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_LugEntrega", CBO_Mensajes), this);
                return;
            }
            else
            {
                if (!EsNumerico(idCliente) || !EsNumerico(IdEntrega)) return;
                // ForaneoLocal 0 reads as "Local", 1 as "Foraneo" and any other value as an empty
                // string. Only the first returned row is copied.
                oPers.Sentencia = "Select rtrim(Isnull(Calle,'')) Calle, rtrim(Isnull(Colonia,''))Colonia, rtrim(Isnull(Estado,'')) Estado,rtrim(Isnull(CP,'')) CP,Zona,case ForaneoLocal when 0 then 'Local' when 1 then 'Foraneo' else '' end Localforaneo from " + Entidad + "..entregalugar with (nolock)  Where Cliente = " + idCliente + " And EntregaLugar = " + IdEntrega + " order by calle";
                System.Data.DataSet ds = oPers.BuscaInfo();
                if (ds.Tables[0].Rows.Count > 0)
                {
                    // Type "O" fills the origin fields; any other type fills the destination
                    // fields.
                    if (Tipo == "O")
                    {
                        txtEntregaLugarOrigen.Text = ds.Tables[0].Rows[0]["calle"].ToString();
                        txtCalle.Text = ds.Tables[0].Rows[0]["calle"].ToString();
                        txtColonia.Text = ds.Tables[0].Rows[0]["Colonia"].ToString();
                        txtEntidad.Text = ds.Tables[0].Rows[0]["Estado"].ToString();
                        txtCP.Text = ds.Tables[0].Rows[0]["cp"].ToString();
                        txtLocaForaneoOrigen.Text = ds.Tables[0].Rows[0]["Localforaneo"].ToString();
                        txtZonaEntrega.Text = ds.Tables[0].Rows[0]["zona"].ToString();
                    }
                    else
                    {
                        txtLugarEntregaDestino.Text = ds.Tables[0].Rows[0]["calle"].ToString();
                        txtCalleCteDestino.Text = ds.Tables[0].Rows[0]["calle"].ToString();
                        txtColoniaCteDestino.Text = ds.Tables[0].Rows[0]["Colonia"].ToString();
                        txtEntidadDestino.Text = ds.Tables[0].Rows[0]["Estado"].ToString();
                        txtCPDestino.Text = ds.Tables[0].Rows[0]["cp"].ToString();
                        txtLocaForaneoDest.Text = ds.Tables[0].Rows[0]["Localforaneo"].ToString();
                        txtZonaDestino.Text = ds.Tables[0].Rows[0]["zona"].ToString();

                        cmbTipoEnvio.ClearSelection();
                        // Picks the cmbTipoEnvio item whose text is "Local" or "Foraneo", so that
                        // list must hold an item with exactly that text whenever the value is not
                        // empty.
                        if (txtLocaForaneoDest.Text.Trim().Length > 0) cmbTipoEnvio.Items.FindByText(txtLocaForaneoDest.Text.Trim()).Selected = true;
                    }
                }

            }

        }

        private void cmbServSolicitado_SelectedIndexChanged(object sender, System.EventArgs e)
        {
        }

        protected void cmbClienteDestino_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The placeholder clears every destination field and the place list.
            if (cmbClienteDestino.SelectedValue == "-1")
            {
                cmbLugarEntregaDestino.Items.Clear();
                this.txtIdClienteDestino.Text = "";
                this.txtClienteDestino.Text = "";
                this.txtIdLugarEntregaDestino.Text = "";
                this.txtLugarEntregaDestino.Text = "";
                this.txtCalleCteDestino.Text = "";
                this.txtColoniaCteDestino.Text = "";
                this.txtCPDestino.Text = "";
                this.txtEntidadDestino.Text = "";
                this.txtZonaDestino.Text = "";
                this.txtLocaForaneoDest.Text = "";
            }
            else
            {
                // A real customer resets the address fields and the chosen place before the new
                // places are loaded, so details from the previous customer are not left on screen.
                this.txtCalleCteDestino.Text = "";
                this.txtColoniaCteDestino.Text = "";
                this.txtCPDestino.Text = "";
                this.txtEntidadDestino.Text = "";
                this.txtZonaDestino.Text = "";
                this.txtLocaForaneoDest.Text = "";
                this.txtIdClienteDestino.Text = cmbClienteDestino.SelectedValue;
                this.txtClienteDestino.Text = cmbClienteDestino.SelectedItem.Text;
                this.txtIdLugarEntregaDestino.Text = "";
                this.txtLugarEntregaDestino.Text = "";
                cmbLugarEntregaDestino.ClearSelection();
                // The destination customer must differ from the origin customer in cboCteOrigen;
                // when they match, the place list is emptied and the Err_NoMismoCliente message is
                // shown.
                if (this.cboCteOrigen.SelectedValue == cmbClienteDestino.SelectedValue)
                {
                    cmbLugarEntregaDestino.Items.Clear();
                    oPers.ShowMessage(oMensajes.Aviso("Err_NoMismoCliente", CBO_Mensajes), this);
                    return;
                }

                // The chosen customer is kept in session as IdCliente before its delivery places
                // are loaded from the session database.
                Session["IdCliente"] = cmbClienteDestino.SelectedValue;
                CargaLugaresEntrega(this.txtIdClienteDestino.Text, cmbLugarEntregaDestino, Session["sBase"].ToString());

                // The delivery date is checked only when no tickets are selected.
                if (lstTicketsSeleccionados.Items.Count == 0)
                {
                    ValidaFechaEntrega();
                }
            }
        }

        protected void cmbLugarEntregaDestino_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // The id and text are copied before the placeholder check, and the placeholder branch
            // below then clears them.
            txtIdLugarEntregaDestino.Text = cmbLugarEntregaDestino.SelectedValue;
            txtLugarEntregaDestino.Text = cmbLugarEntregaDestino.SelectedItem.Text;

            if (lstTicketsSeleccionados.Items.Count == 0)
            {
                ValidaFechaEntrega();
            }

            // A real place fills the destination address through MuestraLugarEntrega with type
            // "D"; the -1 placeholder clears the destination fields.
            if (cmbLugarEntregaDestino.SelectedValue != "-1")
            {
                MuestraLugarEntrega(txtIdClienteDestino.Text, txtIdLugarEntregaDestino.Text, lblEntidad.Text, "D");
            }
            else
            {
                cmbLugarEntregaDestino.ClearSelection();
                this.txtIdLugarEntregaDestino.Text = "";
                this.txtLugarEntregaDestino.Text = "";
                this.txtCalleCteDestino.Text = "";
                this.txtColoniaCteDestino.Text = "";
                this.txtCPDestino.Text = "";
                this.txtEntidadDestino.Text = "";
                this.txtZonaDestino.Text = "";
                this.txtLocaForaneoDest.Text = "";
            }

        }

        private void OpePopUp(WebControl Opener, string PagePath)
        {
            string NewWindow;
            string Windowfeatures;
            // The single quotes close and reopen the JavaScript string, so the browser computes
            // left and top when the script runs and centres the 750 by 400 window. On a 1366 by
            // 768 screen, left is (1366 - 750) / 2 = 308 and top is (768 - 400) / 2 = 184.
            Windowfeatures = "width=" + 750 + "px,height=" + 400 + "px,left='+((screen.width -" + 750 + ") / 2)+',top='+ (screen.height - " + 400 + ") / 2+',status=1";

            // Reusing the window name EntregaLugar makes later clicks load into the same popup,
            // focus brings it to the front, and return false cancels the opener's own click
            // action.
            NewWindow = "miPopup=window.open('" + PagePath + "','EntregaLugar','" + Windowfeatures + "'); miPopup.focus();return false;";
            Opener.Attributes.Add("onClick", NewWindow);
            return;

        }


    }


}
