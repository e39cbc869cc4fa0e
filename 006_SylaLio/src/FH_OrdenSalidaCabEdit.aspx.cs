/*
 * Code-behind for a Web Forms page that creates or edits the header of an outbound order
 * ("OrdenSalida"), driven by values the previous page leaves in session (server, database, person,
 * action, order id, status, entity). On first load it fills every lookup combo and, for EDIT,
 * copies the stored order into the controls. On save it checks the input, then runs
 * GuardaCabOrdenSalida, which opens its own SQL connection and transaction. Inside that
 * transaction it may create the service incidence, then writes the header through a stored
 * procedure or a narrow UPDATE, and commits or rolls back. Entry tickets the user attaches are
 * kept both in lstTicketsSeleccionados and in the comma-joined Session["TicketsEntrada"], so the
 * list survives postbacks. Three near-identical handlers hand the order to the detail page through
 * session keys.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace SylaLio
{
    /// <summary>
    /// Summary description for FH_OrdenSalidaCabEdit.
    /// </summary>
    public class FH_OrdenSalidaCabEdit : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.DropDownList cmbProcedimiento;
        protected System.Web.UI.WebControls.TextBox Ed_Referencia;
        protected System.Web.UI.WebControls.DropDownList cmbEstatus;
        protected System.Web.UI.WebControls.TextBox Ed_IVA;
        protected System.Web.UI.WebControls.DropDownList cmbIngeniero;
        protected System.Web.UI.WebControls.TextBox Ed_Subotal;
        protected System.Web.UI.WebControls.ImageButton imgRegresa;
        protected System.Web.UI.WebControls.ImageButton imgGuarda;
        /// <summary>
        /// The page's controls are resolved from the markup by field name, so renaming any of these
        /// fields breaks the binding to the .aspx.
        /// </summary>
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.ImageButton imageButton1;
        protected System.Web.UI.WebControls.TextBox Ed_Orden;
        protected System.Web.UI.WebControls.TextBox Ed_Consecutivo;
        protected System.Web.UI.WebControls.DropDownList cmbImgeniero;
        protected System.Web.UI.WebControls.TextBox Ed_Obs;
        protected System.Web.UI.WebControls.TextBox Ed_Total;
        protected System.Web.UI.WebControls.TextBox Ed_CargoAdicional;
        protected System.Web.UI.WebControls.TextBox Ed_Identificador;
        protected System.Web.UI.WebControls.DropDownList cmbIncidencia;
        protected System.Web.UI.WebControls.ImageButton imgGeneraServicio;
        protected System.Web.UI.WebControls.DropDownList cmbPrioridad;
        protected System.Web.UI.WebControls.DropDownList cmbLugarEntrega;
        protected System.Web.UI.WebControls.DropDownList cmbClienteTipo;
        protected System.Web.UI.WebControls.DropDownList cmbClienteCondicionesVenta;
        protected System.Web.UI.WebControls.TextBox Ed_Cliente;
        protected System.Web.UI.WebControls.DropDownList cmbCliente;
        /// <summary>
        /// Ed_ClienteValue holds the numeric id of the chosen client as text; the delivery-place
        /// queries parse it with long.Parse, so it must stay numeric or empty.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox Ed_ClienteValue;
        protected System.Web.UI.WebControls.TextBox Ed_FechaAlta;
        protected System.Web.UI.WebControls.TextBox Ed_Calle;
        protected System.Web.UI.WebControls.TextBox Ed_Colonia;
        protected System.Web.UI.WebControls.TextBox Ed_Cp;
        protected System.Web.UI.WebControls.TextBox Ed_Estado;
        protected System.Web.UI.WebControls.TextBox Ed_Zona;
        protected Westwind.Web.Controls.jQueryDatePicker da_FechaEntrega;
        protected TMSWebControls.AdvTimeEdit Ed_TimeEntrega;
        protected System.Web.UI.WebControls.DropDownList cmbAlmacen;
        /// <summary>
        /// textBox1 receives the incidence id of the loaded order in LLenaObjetos; the detail-page
        /// handlers prefer it over the session value when it is non-empty.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox textBox1;
        protected System.Web.UI.HtmlControls.HtmlForm frmOrdensalidaCabEdit;
        protected System.Web.UI.WebControls.Label lbServicio;
        protected System.Web.UI.WebControls.Label lbTicket;
        protected System.Web.UI.WebControls.Label lbSalida;
        protected System.Web.UI.WebControls.Label lbRemision;
        protected System.Web.UI.WebControls.Label lbFechaalta;
        protected System.Web.UI.WebControls.Label lbAlmacen;
        protected System.Web.UI.WebControls.Label lbTipo;
        protected System.Web.UI.WebControls.Label lbAlmacenDestino;
        protected System.Web.UI.WebControls.DropDownList cmbAlmacenDestino;
        protected System.Web.UI.WebControls.Label lbServicioJobPedido;
        protected System.Web.UI.WebControls.Label lbOrdenJobCliente;
        protected System.Web.UI.WebControls.Label lbEstatus;
        protected System.Web.UI.WebControls.Label lbTicketEntrada;
        protected System.Web.UI.WebControls.ImageButton imgAgregaTicket;
        protected System.Web.UI.WebControls.TextBox txtOrdenEntrada;
        protected System.Web.UI.WebControls.ListBox lstTicketsSeleccionados;
        protected System.Web.UI.WebControls.ImageButton imgEntradas;
        protected System.Web.UI.WebControls.ListBox lstTickets;
        protected System.Web.UI.WebControls.ImageButton imgRegresaTicket;
        protected System.Web.UI.WebControls.Label lbPrioridad;
        protected System.Web.UI.WebControls.Label lblMotivoRegistroManual;
        protected System.Web.UI.WebControls.DropDownList cboMotivoRegistroManual;
        protected System.Web.UI.WebControls.Label lbCliente;
        protected System.Web.UI.WebControls.Label lbRazonsocial;
        protected System.Web.UI.WebControls.Label lbCategoria;
        protected System.Web.UI.WebControls.Label lbCondicionesventa;
        protected System.Web.UI.WebControls.Label lbEntrega;
        protected System.Web.UI.WebControls.Label lbFecha;
        protected System.Web.UI.WebControls.Label lbHora;
        protected System.Web.UI.WebControls.Label lbLugar;
        protected System.Web.UI.WebControls.Label lbCalle;
        protected System.Web.UI.WebControls.Label lbColonia;
        protected System.Web.UI.WebControls.Label lbCP;
        protected System.Web.UI.WebControls.Label lbEntidad;
        protected System.Web.UI.WebControls.Label lbZonaentrega;
        protected System.Web.UI.WebControls.Label lbBultos;
        protected System.Web.UI.WebControls.TextBox ed_Bultos;
        protected System.Web.UI.WebControls.Label lbIngeniero;
        protected System.Web.UI.WebControls.Label lbNombre;
        protected System.Web.UI.WebControls.Label lbObservaciones;
        protected System.Web.UI.WebControls.Label lbImporte;
        protected System.Web.UI.WebControls.Label lbSubtotal;
        protected System.Web.UI.WebControls.Label lbIVA;
        protected System.Web.UI.WebControls.Label lbCargoadicional;
        protected System.Web.UI.WebControls.Label lbTotal;
        protected System.Web.UI.WebControls.ImageButton imgPartidas;
        /// <summary>
        /// lblAlmacenOriginal keeps the warehouse the order was loaded with, so AfectaSalida can
        /// detect a warehouse change on an order that already has reservations.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblAlmacenOriginal;
        protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        /// <summary>
        /// lblStatusOriginal keeps the status id the order was loaded with ("" when that id was not
        /// in the combo); imgGuarda_Click compares it with the current selection to decide whether
        /// to ask for confirmation.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblStatusOriginal;

        /// <summary>
        /// Connection coordinates copied from session on every request; most queries pass them to
        /// the static BuscaInfoTabla helper.
        /// </summary>
        private string lsServidor;
        private string lsBase;

        private string lsIdPersona;
        /// <summary>
        /// lsAccion is "INSERT" or "EDIT" and decides whether a new incidence is generated, which
        /// stored-procedure mode is used and whether a notification mail goes out.
        /// </summary>
        private string lsAccion;

        private string lsOrden;
        private string lsEntidad;
        private string ls_Id_Incidencia;
        /// <summary>
        /// Id of the order being edited, taken from session; it is concatenated into the load query
        /// and passed as a stored-procedure argument.
        /// </summary>
        private string ls_Id_OrdenSalida;
        private string lsEstatus = "-1";

        /// <summary>
        /// Shared data-access helper for this request; GuardaCabOrdenSalida points its Coneccion
        /// and Transaccion at the save transaction, so later calls in that request run on that
        /// connection.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();
        /// <summary>
        /// Resolves localized message texts by key; the keys are looked up against CBO_Mensajes,
        /// which Page_Load fills.
        /// </summary>
        private clsMensajes oMensajes = new clsMensajes();

        /// <summary>
        /// Runs on every request, postbacks included. All the session keys read below must already
        /// be set, because calling ToString on a missing key throws before the page renders.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {

            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();
            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_OrdenSalidaCabEdit";
            // Loads the message descriptions for this page and language into CBO_Mensajes; every
            // later oMensajes.Aviso call reads its text from that combo.
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

            lsServidor = Session["sServidor"].ToString();
            lsBase = Session["sBase"].ToString();
            lsIdPersona = Session["Id_persona"].ToString();
            lsAccion = Session["Accion"].ToString();


            ls_Id_OrdenSalida = Session["Id_OrdenSalida"].ToString().Trim();
            lsEntidad = Session["Entidad"].ToString().Trim();

            //Oculta si procesada
           
            if ((Session["EstatusSalida"].ToString().Trim() == "PROCESADA" || Session["EstatusSalida"].ToString().Trim() == "PROCESSED"|| (Session["EstatusSalida"].ToString().Trim() == "CANCELADA"|| Session["EstatusSalida"].ToString().Trim() == "CANCELED") && lsAccion == "EDIT" )&& Session["entidad"].ToString().Trim()!="130")
            {
                imgGuarda.Visible = false;
            }
            
            // Combos are filled only on the first request; on postbacks their items and selections
            // come back from view state, so filling them again would lose the user's choice.
            if (!IsPostBack)
            {
                // Each of these fill methods except the warehouse, place and reason ones calls the
                // page-level DataBind, which rebinds every control that has a data source. Their
                // order matters only for the final state of those combos.
                LlenaComboEstatus();
                LlenaComboProcedimiento();
                LlenaComboCliente();
                LlenaComboIngeniero();
                LlenaComboIncidencia();
                LlenaComboClienteTipo();
                LlenaComboOrdenprioridad();
                LlenaComboOrdenCondicion();
                LlenaComboAlamcen();
                LlenaComboMotivoRegistroManual();


                if (lsAccion == "INSERT")
                {
                    // A new order starts with incidence "0"; GuardaCabOrdenSalida treats any value
                    // <= 0 as "not yet resolved" and takes the id from cmbIncidencia instead.
                    // Session keys are case-insensitive, so this is the same entry as
                    // "Id_Incidencia".
                    Session.Add("ID_Incidencia", "0");
                }

                if (lsAccion == "EDIT")
                {
                    // LLenaObjetos needs the combos filled first, because it selects stored values
                    // by looking them up in their item lists.
                    LLenaObjetos();
                    cmbProcedimiento.Enabled = false;
                    Ed_Identificador.Enabled = false;
                    cmbIncidencia.Visible = false;
                    imgGeneraServicio.Visible = false;
                }
                // This check runs after the EDIT branch, so for the FH_OCE base the incidence
                // combo is shown even when editing.
                if (Session["sBase"].ToString().ToUpper() == "FH_OCE")
                {
                    cmbIncidencia.Visible = true;
                }
                else
                {
                    cmbIncidencia.Visible = false;
                }
            }//if not is post back

            // Session["TicketsEntrada"] looks like ",101,102" (each add prepends a comma), so
            // splitting yields an empty first entry, which the length check skips. Tickets already
            // in the list, including ones LLenaObjetos just loaded, are matched by value and not
            // added twice.
            if (Session["TicketsEntrada"] != null)
            {
                string[] cad = Session["TicketsEntrada"].ToString().Split(',');

                foreach (string sTicket in cad)
                {
                    if (sTicket.Trim().Length > 0)
                    {

                        ListItem l = lstTicketsSeleccionados.Items.FindByValue(sTicket);
                        if (l == null)
                        {
                            l = new ListItem(sTicket, sTicket);
                            lstTicketsSeleccionados.Items.Add(l);
                        }
                    }
                }
            }

            // A request carrying a "do" query parameter is treated as an edit and saves straight
            // away through AfectaSalida, without a button click.
            if (Request.QueryString["do"] != null)
            {
                lsAccion = "EDIT";
                AfectaSalida();
            }

            // Applies the session language to the thread again after InitializeCulture has set it;
            // CreateSpecificCulture turns a neutral code into a specific culture so that number
            // and date formatting works.
            string _lang = Session["lang"].ToString();
            if (_lang != null)
            {
                if (Session["lang"] == null) Session.Add("lang", _lang);
                if (_lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(_lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(_lang);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        // When the culture is rejected, the method leaves early and the line below
                        // does not run on this request.
                        return;
                    }
                }
            }

            lblMotivoRegistroManual.Visible = true;

        }

        /// <summary>
        /// Fills the procedure combo with the rows of procedure type 'S' whose status is not 2,
        /// reading the English name column when the session language is exactly "en-US".
        /// </summary>
        private void LlenaComboProcedimiento()
        {
            string sql; string sCampoNombre = "Pro_Nombre";
            if (Session["Lang"].ToString().Trim() == "en-US")
            {
                sCampoNombre = "Pro_Nombre_En_US";
            }

            sql = "select Id_procedimiento," + sCampoNombre + " from FH_Gestion..Fh_Procedimiento  with (nolock) Where Id_estatus <> 2  And Pro_Tipo = 'S'";

            cmbProcedimiento.DataTextField = sCampoNombre;
            cmbProcedimiento.DataValueField = "Id_procedimiento";
            cmbProcedimiento.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", sql).DefaultView;
            DataBind();
        }

        /// <summary>
        /// Fills the status combo from status type 1. Orders that are not processed or cancelled
        /// see ids below 3 only. Processed or cancelled ones also see id 3, so the stored status
        /// can still be selected when the order is loaded.
        /// </summary>
        private void LlenaComboEstatus()
        {
            string sql; string sCampoNombre = "Est_Nombre";
            if (Session["Lang"].ToString().Trim() == "en-US")
            {
                sCampoNombre = "Est_Nombre_ES_US";
            }

            sql = "select Id_estatus," + sCampoNombre + " from FH_Gestion..Fh_estatus  with (nolock) Where Est_tipo = 1 ";

            // The status text is matched in both Spanish and English because the previous page
            // stores it in the session language.
            if (Session["EstatusSalida"].ToString().Trim() != "PROCESADA" && Session["EstatusSalida"].ToString().Trim() != "PROCESSED" && Session["EstatusSalida"].ToString().Trim() != "CANCELADA" && Session["EstatusSalida"].ToString().Trim() != "CANCELED")
            {
                sql += "and id_estatus<3";
            }
            else sql+=" and id_estatus<=3";
            cmbEstatus.DataTextField = sCampoNombre;
            cmbEstatus.DataValueField = "Id_estatus";
            cmbEstatus.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", sql).DefaultView;
            DataBind();
        }

        /// <summary>
        /// Client list for tipocliente 5. The UNION adds an empty row with value 0, which sorts
        /// first under ORDER BY razonsocial and serves as "no client"; AfectaSalida rejects value
        /// "0".
        /// </summary>
        private void LlenaComboCliente()
        {
            string sql;
            sql = " select  RTrim(Ltrim(c.Cliente))Cliente, RazonSocial from cliente c with (nolock) ";
            sql += " where tipocliente = 5 and razonsocial<>'----------' Union Select 0,'' order by razonsocial";

            cmbCliente.DataTextField = "RazonSocial";
            cmbCliente.DataValueField = "Cliente";
            cmbCliente.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sql).DefaultView;
            DataBind();
        }

        /// <summary>
        /// Engineer list for tipocliente 13, with the same blank row of value 0 sorted to the top.
        /// </summary>
        private void LlenaComboIngeniero()
        {
            string sql;
            sql = "select Cliente,RazonSocial from cliente  with (nolock) where tipocliente = 13   Union Select 0,'' order by razonsocial";

            cmbIngeniero.DataTextField = "RazonSocial";
            cmbIngeniero.DataValueField = "Cliente";
            cmbIngeniero.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sql).DefaultView;
            DataBind();
        }

        /// <summary>
        /// Client-type list plus a blank value-0 row, ordered by description.
        /// </summary>
        private void LlenaComboClienteTipo()
        {
            string sql;
            sql = "select  TipoCliente,Descripcion from TipoCliente with (nolock)  Union Select 0,'' order by Descripcion";

            cmbClienteTipo.DataTextField = "Descripcion";
            cmbClienteTipo.DataValueField = "TipoCliente";
            cmbClienteTipo.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sql).DefaultView;
            DataBind();
        }

        /// <summary>
        /// Priority list ordered by id, with no blank row; GeneraServicio rejects a negative
        /// priority and GuardaCabOrdenSalida rejects "0" when the procedure asks for priority
        /// validation.
        /// </summary>
        private void LlenaComboOrdenprioridad()
        {
            string sql;
            sql = "select  Id_Prioridad,Pri_Nombre from Fh_Gestion..FH_Prioridad with (nolock)  order by Id_Prioridad";

            cmbPrioridad.DataTextField = "Pri_Nombre";
            cmbPrioridad.DataValueField = "Id_Prioridad";
            cmbPrioridad.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sql).DefaultView;
            DataBind();
        }

        /// <summary>
        /// Sales-condition list plus a blank value-0 row.
        /// </summary>
        private void LlenaComboOrdenCondicion()
        {
            string sql;
            sql = "select  Id_OrdenCondicion,Oco_Nombre from OrdenCondicion with (nolock)  Union Select 0,'' order by Oco_Nombre";

            cmbClienteCondicionesVenta.DataTextField = "Oco_Nombre";
            cmbClienteCondicionesVenta.DataValueField = "Id_OrdenCondicion";
            cmbClienteCondicionesVenta.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sql).DefaultView;
            DataBind();
        }
        /// <summary>
        /// Loads the delivery places of the client in Ed_ClienteValue and reselects that client in
        /// cmbCliente. It does nothing when no client id is present.
        /// </summary>
        private void LlenaComboOrdenLugarEntrega()
        {
            string sql;

            if (Ed_ClienteValue.Text.Trim() != "")
            {
                // The blank (0,0,'') row is added inside the subquery, so the outer Cliente filter
                // removes it unless the client id is 0. A real client therefore sees only its own
                // places.
                sql = " Select * from "
                     + "(  Select Cliente,EntregaLugar,rtrim(Isnull(Calle,''))+' '+rtrim(Isnull(Colonia,''))+' '+rtrim(Isnull(Estado,'')) Direccion from entregalugar with (nolock)  Union Select 0,0,'' ) rr "
                     + "  Where Cliente = " + long.Parse(Ed_ClienteValue.Text.Trim()) + " order by Direccion";

                cmbLugarEntrega.DataTextField = "Direccion";
                cmbLugarEntrega.DataValueField = "EntregaLugar";
                cmbLugarEntrega.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sql).DefaultView;
                cmbLugarEntrega.DataBind();

                cmbCliente.ClearSelection();
                // FindByValue returns null when the client is not among the combo items, and
                // setting Selected on null throws, so Ed_ClienteValue must hold an id that
                // cmbClienteCondicionesVenta-style blank rows do not cover: one of cmbCliente's
                // listed clients.
                cmbCliente.Items.FindByValue(Ed_ClienteValue.Text.Trim()).Selected = true;
            }

        }

        /// <summary>
        /// Source warehouses are limited to those listed in Session["GlAlmacen"]. The destination
        /// combo always lists every warehouse and has no blank row.
        /// </summary>
        private void LlenaComboAlamcen()
        {
            string sql;

            //Llena el combo de almacenes para mostrar los que el usuario tiene 
            //Autorizados en CTRLSIS
            if (Session["GlAlmacen"] != null)
            {
                //Si a los cuales tiene acceso el susuario estan en blanco
                if (Session["GlAlmacen"].ToString().Trim().Length == 0)
                {       //MOSTRAR TODOS LOS ALMACENES
                    sql = "select  Almacen,Descripcion from Almacen  with (nolock) ";
                }
                else
                    sql = "select  Almacen,Descripcion from Almacen  with (nolock) where almacen in(" + Session["glalmacen"].ToString().Trim().Substring(1).Substring(0, Session["glalmacen"].ToString().Trim().Length - 2) + ")";
            }
            else
            {//MOSTRAR TODOS LOS ALMACENES
                sql = "select  Almacen,Descripcion from Almacen ";
            }

            // The blank value-0 row is added to whichever source query was chosen, so an empty
            // selection is always possible.
            sql += " Union Select 0,'' order by Descripcion";
            cmbAlmacen.DataTextField = "Descripcion";
            cmbAlmacen.DataValueField = "Almacen";
            cmbAlmacen.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sql).DefaultView;
            cmbAlmacen.DataBind();

            sql = "select  Almacen,Descripcion from Almacen  with (nolock) ";
            cmbAlmacenDestino.DataTextField = "Descripcion";
            cmbAlmacenDestino.DataValueField = "Almacen";
            cmbAlmacenDestino.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sql).DefaultView;
            cmbAlmacenDestino.DataBind();
        }

        /// <summary>
        /// ASP.NET calls this before the controls are built, so the session language governs
        /// parsing and formatting for the whole request. An empty language keeps the server
        /// default.
        /// </summary>
        override protected void InitializeCulture()
        {
            string _lang = Session["lang"].ToString();
            if (_lang != null)
            {
                if (_lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(_lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(_lang);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

        #region Codigo generado por el Diseñador de Web Forms
        /// <summary>
        /// Wires the handlers below before the base class runs its own OnInit; Load, Click and
        /// SelectedIndexChanged only reach this class through these registrations.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: esta llamada es requerida por el Diseñador de Web Forms ASP.NET.
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Método necesario para admitir el Diseñador, no se puede modificar
        /// el contenido del método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            this.imgGeneraServicio.Click += new System.Web.UI.ImageClickEventHandler(this.imgGeneraServicio_Click1);
            this.cmbIncidencia.SelectedIndexChanged += new System.EventHandler(this.cmbIncidencia_SelectedIndexChanged);
            this.cmbCliente.SelectedIndexChanged += new System.EventHandler(this.cmbCliente_SelectedIndexChanged1);
            this.cmbLugarEntrega.SelectedIndexChanged += new System.EventHandler(this.cmbLugarEntrega_SelectedIndexChanged);
            this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
            this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        private void imgGuardaCabecera_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }

        /// <summary>
        /// Save button. When a destination warehouse applies, it must be chosen and must differ
        /// from the source (DropDownList.Text is the selected value). After that, a change to
        /// status "2" may need confirmation before saving.
        /// </summary>
        private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (cmbAlmacenDestino.Visible)
            {
                if (cmbAlmacenDestino.Text.Trim().Length == 0)
                {
                    oPers.ShowMessage("Debe seleccionar un Almacen de destino", this);
                    return;
                }

                if (cmbAlmacen.Text.Trim().ToUpper() == cmbAlmacenDestino.Text.Trim().ToUpper())
                {
                    oPers.ShowMessage("Los almacenes no puede ser el mismo", this);
                    return;
                }

                // Only procedures whose property ("3","1") is "1" take the confirmation path; for
                // every other procedure the save runs directly.
                if (oPers.procedimientopropiedad(Session["entidad"].ToString(), cmbProcedimiento.SelectedValue.ToString(), "3", "1") == "1")
                {
                    if (lblStatusOriginal.Text.Trim() != "")
                    {
                        // lblStatusOriginal is known to be non-empty here, so this needs original
                        // not "-1", original different from the selection, and the selection "2".
                        // Example: loaded as "1", now "2" asks for confirmation; loaded as "2",
                        // still "2" saves directly.
                        if (lblStatusOriginal.Text.Trim() != cmbEstatus.SelectedValue.ToString().Trim() && (lblStatusOriginal.Text.Trim() != "-1" || lblStatusOriginal.Text.Trim() == "") && cmbEstatus.SelectedValue.ToString().Trim() == "2")
                        {
                            // The confirmation replaces the save on this request, so AfectaSalida
                            // is not called here.
                            oPers.ConfirmaAccion("fh_ordensalidacabedit.aspx", this, "frmOrdensalidaCabEdit", "Se ha cambiado el status a Inactivo\\nSe procedera a cancelar esta orden de salida\\nNo podra cambiar el estatus nuevamente, desea continuar?");
                        }
                        else
                            AfectaSalida();
                    }
                    else
                        AfectaSalida();
                }
                else
                    AfectaSalida();
            }
            else
                AfectaSalida();
        }
        private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Response.Redirect("FH_OrdenSalidaCab.aspx");
        }

        /// <summary>
        /// Copies the stored order into the controls for EDIT. Combo values are selected only when
        /// present in their lists, so unknown ids leave the combo without a selection. Original
        /// status and warehouse are remembered for later checks, and the linked entry tickets are
        /// listed.
        /// </summary>
        private void LLenaObjetos()
        {
            txtOrdenEntrada.Text = "";
            DataTable dt;
            string sql2; string sql;
            decimal dTotal;

            // A single row keyed by ls_Id_OrdenSalida. The inner join to FH_Incidencia means an
            // order without a matching incidence returns no row and the controls stay empty. The
            // left join brings in the manual-registration reason when there is one.
            sql2 = "Select s.Id_Procedimiento,Osa_Orden,Osa_Referencia,Osa_Consecutivo,id_Cliente,Id_Ingeniero, s.Id_Estatus,Osa_FechaSolEntrega As Fentrega, "
                                    + "OSA_OBSERVACIONES, OSA_TOTAL, Osa_SubTotal, osa_cargoadicional, s.Osa_Orden as Orden, s.Osa_Consecutivo as Consecutivo, "
                                    + "Id_OrdenCondicion,EntregaLugar,TipoCliente,Inc_Identificador, "
                                    + "i.Id_Prioridad, osa_fecha, s.Id_Incidencia,s.Almacen, Almacen_destino,osa_bultos, rmr.Id_MotivoRegistroManual From "
                                    + lsBase + "..OrdenSalida  s with (nolock) "
                                    + "Inner Join FH_Gestion..FH_Incidencia i  with (nolock) On s.Id_Incidencia = i.Id_Incidencia "
                                    + " Left outer join "+lsBase+"..FH_RelacionMotivoRegistroManual_b2b_3b11cab rmr on rmr.id_incidencia=s.id_incidencia "
                                    + " Where Id_OrdenSalida = " + ls_Id_OrdenSalida;

            dt = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sql2);
            if (dt.Rows.Count > 0)
            {
                textBox1.Text = Session["Id_Incidencia"].ToString().Trim();
                Ed_Orden.Text = Session["Id_OrdenSalida"].ToString().Trim();

                cmbProcedimiento.ClearSelection();
                if (cmbProcedimiento.Items.FindByValue(dt.Rows[0]["Id_Procedimiento"].ToString().Trim()) != null)
                {
                    cmbProcedimiento.Items.FindByValue(dt.Rows[0]["Id_Procedimiento"].ToString().Trim()).Selected = true;
                }

                Ed_Referencia.Text = dt.Rows[0]["Osa_Referencia"].ToString().Trim();
                Ed_Consecutivo.Text = dt.Rows[0]["Consecutivo"].ToString().Trim();
                Ed_Identificador.Text = dt.Rows[0]["Inc_Identificador"].ToString().Trim();


                if (dt.Rows[0]["Id_MotivoRegistroManual"] != DBNull.Value)
                {
                    cboMotivoRegistroManual.ClearSelection();
                    // Unlike the other lookups this one is not null-checked, so a stored reason id
                    // missing from the combo throws.
                    cboMotivoRegistroManual.Items.FindByValue(dt.Rows[0]["Id_MotivoRegistroManual"].ToString().Trim()).Selected = true;
                }

                // The client, and then its delivery place, are restored only when the stored
                // client id is in the combo. Filling the place list depends on Ed_ClienteValue
                // being set just before.
                if (dt.Rows[0]["id_Cliente"].ToString().Trim() != "")
                {
                    if (cmbCliente.Items.FindByValue(dt.Rows[0]["Id_Cliente"].ToString().Trim()) != null)
                    {
                        cmbCliente.ClearSelection();
                        cmbCliente.Items.FindByValue(dt.Rows[0]["Id_Cliente"].ToString().Trim()).Selected = true;
                        Ed_Cliente.Text = cmbCliente.Items[cmbCliente.SelectedIndex].Text.Trim();
                        Ed_ClienteValue.Text = cmbCliente.SelectedValue.ToString().Trim();

                        string lsEntregaLugar;
                        lsEntregaLugar = dt.Rows[0]["EntregaLugar"].ToString().Trim();
                        if (lsEntregaLugar != "")
                        {
                            LlenaComboOrdenLugarEntrega();
                            if (cmbLugarEntrega.Items.FindByValue(dt.Rows[0]["EntregaLugar"].ToString().Trim()) != null)
                            {
                                cmbLugarEntrega.ClearSelection();
                                cmbLugarEntrega.Items.FindByValue(lsEntregaLugar).Selected = true;
                            }
                        }
                    }
                }
                if (dt.Rows[0]["osa_bultos"] != DBNull.Value)
                {
                    ed_Bultos.Text = dt.Rows[0]["osa_bultos"].ToString().Trim();
                }
                cmbEstatus.ClearSelection();
                // The original status is stored even if it is not in the combo; the else branch
                // then blanks it so imgGuarda_Click skips the confirmation check.
                lblStatusOriginal.Text = dt.Rows[0]["Id_Estatus"].ToString().Trim();
                if (cmbEstatus.Items.FindByValue(dt.Rows[0]["Id_Estatus"].ToString().Trim()) != null)
                {
                    cmbEstatus.Items.FindByValue(dt.Rows[0]["Id_Estatus"].ToString().Trim()).Selected = true;
                    lblStatusOriginal.Text = dt.Rows[0]["Id_Estatus"].ToString().Trim() ;
                }else
                    lblStatusOriginal.Text = "";

                // The requested delivery date must be non-null and parseable in the thread
                // culture; it feeds both the date picker and the time editor.
                da_FechaEntrega.Text = DateTime.Parse(dt.Rows[0]["Fentrega"].ToString().Trim()).ToShortDateString();
                Ed_TimeEntrega.Time = DateTime.Parse(dt.Rows[0]["Fentrega"].ToString().Trim());

                if (dt.Rows[0]["Id_Ingeniero"].ToString().Trim() != "")
                {
                    if (cmbIngeniero.Items.FindByValue(dt.Rows[0]["Id_Ingeniero"].ToString().Trim()) != null)
                    {
                        cmbIngeniero.ClearSelection();
                        cmbIngeniero.Items.FindByValue(dt.Rows[0]["Id_Ingeniero"].ToString().Trim()).Selected = true;
                    }
                }

                Ed_Obs.Text = dt.Rows[0]["Osa_Observaciones"].ToString().Trim();

                // Amounts use a pattern made only of # placeholders, so zero formats as an empty
                // string and 1234.5 as "1,234.5" (separators follow the thread culture). Total and
                // extra charge default to "0" when the column is empty.
                Ed_Total.Text = "0";
                if (dt.Rows[0]["Osa_Total"].ToString().Trim() != "")
                {
                    dTotal = Convert.ToDecimal(dt.Rows[0]["Osa_Total"].ToString());
                    Ed_Total.Text = dTotal.ToString("###,###,###.##");
                }
                if (dt.Rows[0]["Osa_SubTotal"].ToString().Trim() != "")
                {
                    dTotal = Convert.ToDecimal(dt.Rows[0]["Osa_SubTotal"].ToString());
                    Ed_Subotal.Text = dTotal.ToString("###,###,###.##");
                }

                Ed_CargoAdicional.Text = "0";
                if (dt.Rows[0]["Osa_CargoAdicional"].ToString().Trim() != "")
                {
                    dTotal = Convert.ToDecimal(dt.Rows[0]["Osa_CargoAdicional"].ToString());
                    Ed_CargoAdicional.Text = dTotal.ToString("###,###,###.##");
                }
                try
                {
                    // The value shown in Ed_IVA is the subtotal text parsed back and multiplied by
                    // 0.15. Example: subtotal "1,000" gives 150. An empty or unparsable subtotal
                    // throws, the catch swallows it, and Ed_IVA keeps its previous text.
                    dTotal = Convert.ToDecimal(Ed_Subotal.Text) * Convert.ToDecimal("0.15");
                    Ed_IVA.Text = dTotal.ToString("###,###,###.##");
                }
                catch { }

                cmbClienteTipo.ClearSelection();
                if (cmbClienteTipo.Items.FindByValue(dt.Rows[0]["TipoCliente"].ToString().Trim()) != null)
                {
                    cmbClienteTipo.Items.FindByValue(dt.Rows[0]["TipoCliente"].ToString().Trim()).Selected = true;
                }

                cmbPrioridad.ClearSelection();
                if (cmbPrioridad.Items.FindByValue(dt.Rows[0]["Id_Prioridad"].ToString().Trim()) != null)
                {
                    cmbPrioridad.Items.FindByValue(dt.Rows[0]["Id_Prioridad"].ToString().Trim()).Selected = true;
                }

                cmbClienteCondicionesVenta.ClearSelection();
                if (cmbClienteCondicionesVenta.Items.FindByValue(dt.Rows[0]["Id_OrdenCondicion"].ToString().Trim()) != null)
                {
                    cmbClienteCondicionesVenta.Items.FindByValue(dt.Rows[0]["Id_OrdenCondicion"].ToString().Trim()).Selected = true;
                }

                Ed_FechaAlta.Text = dt.Rows[0]["Osa_fecha"].ToString().Trim();
                // Session.Add replaces an existing key, so the session incidence now follows the
                // loaded row rather than what the previous page stored.
                Session.Add("ID_Incidencia", dt.Rows[0]["Id_Incidencia"].ToString().Trim());

                cmbAlmacen.ClearSelection();
                if (cmbAlmacen.Items.FindByValue(dt.Rows[0]["Almacen"].ToString().Trim()) != null)
                {
                    cmbAlmacen.Items.FindByValue(dt.Rows[0]["Almacen"].ToString().Trim()).Selected = true;
                    // Recorded only when the stored warehouse is listed; otherwise
                    // lblAlmacenOriginal keeps its previous value.
                    lblAlmacenOriginal.Text = dt.Rows[0]["Almacen"].ToString().Trim();
                }

                // A non-null destination warehouse switches on the destination controls. That
                // visibility is what imgGuarda_Click and GuardaCabOrdenSalida later test to decide
                // whether a destination applies.
                if (dt.Rows[0]["Almacen_destino"] != DBNull.Value)
                {
                    cmbAlmacenDestino.Visible = true;
                    lbAlmacenDestino.Visible = true;
                    cmbAlmacenDestino.ClearSelection();
                    if (cmbAlmacenDestino.Items.FindByValue(dt.Rows[0]["Almacen_destino"].ToString().Trim()) != null)
                    {
                        cmbAlmacenDestino.Items.FindByValue(dt.Rows[0]["Almacen_destino"].ToString().Trim()).Selected = true;
                    }
                }

                // Entry tickets already linked to this outbound incidence through
                // id_incidenciasalida are appended to the selected-ticket list.
                sql = "select id_incidencia from entrada where id_incidenciasalida=" + dt.Rows[0]["Id_Incidencia"].ToString().Trim();
                oPers.Sentencia = sql;
                DataSet ds = oPers.BuscaInfo();
                if (ds.Tables.Count > 0)
                {
                    ListItem item = null;
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow ri in ds.Tables[0].Rows)
                        {
                            item = new ListItem();
                            item.Text = ri["id_incidencia"].ToString();
                            item.Value = ri["id_incidencia"].ToString();
                            lstTicketsSeleccionados.Items.Add(item);
                        }
                    }
                    else
                    {
                        lstTicketsSeleccionados.Items.Clear();
                        txtOrdenEntrada.Text = "";
                    }
                }
                else txtOrdenEntrada.Text = "";

            }

            // Fills the address fields for whatever client and delivery place are selected after
            // loading.
            LugarDeEntrega();
        }

        /// <summary>
        /// Copies the chosen incidence text into the identifier box and into Session["Incidencia"].
        /// </summary>
        private void cmbIncidencia_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            Session.Add("Incidencia", cmbIncidencia.SelectedItem.ToString());
            Ed_Identificador.Text = cmbIncidencia.SelectedItem.ToString();
        }

        /// <summary>
        /// Transaction-bound variant: it reads through the save connection and transaction, so an
        /// incidence just created by GeneraServicio but not yet committed is visible. It rebinds
        /// only this combo, not the whole page.
        /// </summary>
        private void LlenaComboIncidencia(SqlTransaction oTrans)
        {
            string sql;
            // Lists active (status 1) incidences of type 'S' procedures for the current entity
            // that have a non-blank identifier and are not yet used by any OrdenSalida row.
            sql = " Select Id_Incidencia,ltrim(Rtrim(Inc_Identificador)) Inc_Identificador " +
                  " from Fh_Gestion..FH_Incidencia i with (nolock) " +
                  "	Inner Join Fh_Gestion..FH_Procedimiento p with (nolock) On i.Id_Procedimiento = p.Id_Procedimiento " +
                  "	where lTrim(RTrim(Inc_Identificador)) <> '' And  i.Id_Estatus = 1 And Pro_Tipo  = 'S' and Id_Entidad = " + lsEntidad +
                  " And Id_Incidencia Not in (Select isnull(Id_Incidencia,0) from  " + lsBase + "..OrdenSalida) order by Inc_Identificador ";

            cmbIncidencia.DataTextField = "Inc_Identificador";
            cmbIncidencia.DataValueField = "Id_Incidencia";
            oPers.Sentencia = sql;
            DataSet oDs = oPers.BuscaInfo(oTrans, oPers.Coneccion);
            cmbIncidencia.DataSource = oDs;
            cmbIncidencia.DataBind();
        }

        /// <summary>
        /// Same list as the transaction-bound overload, read through BuscaInfoTabla and bound with
        /// the page-level DataBind.
        /// </summary>
        private void LlenaComboIncidencia()
        {
            string sql;
            sql = " Select Id_Incidencia,ltrim(Rtrim(Inc_Identificador)) Inc_Identificador " +
                  " from Fh_Gestion..FH_Incidencia i with (nolock) " +
                  "	Inner Join Fh_Gestion..FH_Procedimiento p with (nolock) On i.Id_Procedimiento = p.Id_Procedimiento " +
                  "	where lTrim(RTrim(Inc_Identificador)) <> '' And  i.Id_Estatus = 1 And Pro_Tipo  = 'S' and Id_Entidad = " + lsEntidad +
                  " And Id_Incidencia Not in (Select isnull(Id_Incidencia,0) from  " + lsBase + "..OrdenSalida) order by Inc_Identificador ";

            cmbIncidencia.DataTextField = "Inc_Identificador";
            cmbIncidencia.DataValueField = "Id_Incidencia";
            cmbIncidencia.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", sql).DefaultView;
            DataBind();

        }

        /// <summary>
        /// Runs the same query as LlenaComboIncidencia and binds the same combo the same way.
        /// </summary>
        private void LlenaComboIncidenciaOrdenEntradas()
        {
            string sql;
            sql = " Select Id_Incidencia,ltrim(Rtrim(Inc_Identificador)) Inc_Identificador " +
                  " from Fh_Gestion..FH_Incidencia i with (nolock) " +
                  "	Inner Join Fh_Gestion..FH_Procedimiento p with (nolock) On i.Id_Procedimiento = p.Id_Procedimiento " +
                  "	where lTrim(RTrim(Inc_Identificador)) <> '' And  i.Id_Estatus = 1 And Pro_Tipo  = 'S' and Id_Entidad = " + lsEntidad +
                  " And Id_Incidencia Not in (Select isnull(Id_Incidencia,0) from  " + lsBase + "..OrdenSalida) order by Inc_Identificador ";

            cmbIncidencia.DataTextField = "Inc_Identificador";
            cmbIncidencia.DataValueField = "Id_Incidencia";
            cmbIncidencia.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", sql).DefaultView;
            DataBind();

        }

        private void imgGeneraServicio_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }

        /// <summary>
        /// Changing the client clears the previous address, reloads that client's delivery places,
        /// and then shows the address of the place selected after the reload.
        /// </summary>
        private void cmbCliente_SelectedIndexChanged1(object sender, System.EventArgs e)
        {
            Ed_Cliente.Text = cmbCliente.Items[cmbCliente.SelectedIndex].Text.Trim();
            Ed_ClienteValue.Text = cmbCliente.SelectedValue.ToString().Trim();

            Ed_Calle.Text = "";
            Ed_Colonia.Text = "";
            Ed_Cp.Text = "";
            Ed_Estado.Text = "";
            Ed_Zona.Text = "";


            LlenaComboOrdenLugarEntrega();
            LugarDeEntrega();
        }

        private void cmbLugarEntrega_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            LugarDeEntrega();
        }

        /// <summary>
        /// Fills the address boxes for the current client and delivery place. SelectedValue is ""
        /// when the place list is empty, which skips the query. When no row matches, the boxes keep
        /// their text.
        /// </summary>
        private void LugarDeEntrega()
        {
            //Mostrar la calle, casas,zona,del lugar de entrega
            string sql;

            // The non-short-circuit & evaluates both sides; neither side throws, so the result
            // matches &&.
            if (Ed_ClienteValue.Text.Trim() != "" & cmbLugarEntrega.SelectedValue.ToString() != "")
            {
                System.Data.DataTable dt;

                sql = " Select rtrim(Isnull(Calle,'')) Calle, rtrim(Isnull(Colonia,''))Colonia, rtrim(Isnull(Estado,'')) Estado,rtrim(Isnull(CP,'')) CP,Zona " +
                      "  from entregalugar with (nolock) Where Cliente = " + long.Parse(Ed_ClienteValue.Text.Trim()) + " And EntregaLugar = " + cmbLugarEntrega.SelectedValue.ToString();

                dt = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sql);
                if (dt.Rows.Count > 0)
                {
                    Ed_Calle.Text = dt.Rows[0]["Calle"].ToString().Trim();
                    Ed_Colonia.Text = dt.Rows[0]["Colonia"].ToString().Trim();
                    Ed_Cp.Text = dt.Rows[0]["CP"].ToString().Trim();
                    Ed_Estado.Text = dt.Rows[0]["Estado"].ToString().Trim();
                    Ed_Zona.Text = dt.Rows[0]["Zona"].ToString().Trim();
                }
            }
        }

        private void imgGeneraServicio_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }

        /// <summary>
        /// Creates a new incidence through Sp_IncidenciasGenera on the caller's transaction, then
        /// reloads cmbIncidencia on that same transaction so the caller can find the new identifier
        /// by text.
        /// </summary>
        private void GeneraServicio(SqlTransaction oTransAccion)
        {
            int iError = 0;

            // A negative priority stops before anything is created; the caller then fails to find
            // the identifier and reports Err_Servicio.
            if (Convert.ToInt32(cmbPrioridad.SelectedValue.ToString()) < 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_Prioridad",CBO_Mensajes), this);
                return;
            }
            // Single quotes in the identifier are doubled so the value stays inside its SQL string
            // literal.
            oPers.Sentencia = " FH_Gestion..Sp_IncidenciasGenera  'Genera',0," + cmbProcedimiento.SelectedValue.ToString() + "," + lsEntidad + ",'" + Ed_Identificador.Text.Replace("'", "''") + "','Solicitud Orden Salida'," + cmbPrioridad.SelectedValue.ToString();
            SqlDataReader dr;
            dr = oPers.BuscaInfo(oTransAccion);

            if (iError == 0)
            {
                // The reader must be closed before LlenaComboIncidencia issues another command on
                // the same connection, because a SqlConnection allows only one open reader by
                // default.
                dr.Close();
                LlenaComboIncidencia(oTransAccion);
            }
            else
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_NoGuardar", CBO_Mensajes), this);
            }
        }
        /// <summary>
        /// Writes the order header in one transaction and returns 0 on commit or 1 on any
        /// validation failure or exception; AfectaSalida turns 1 into Err_NoGuardar. Checks that
        /// fail after the transaction opens roll back and close the connection before returning.
        /// </summary>
        private int GuardaCabOrdenSalida()
        {
            string strconn; string sql; string sFechaEntregaBd; string sFecha;
            string lsFechaEntrega; string lsEntrega; string sPorcApartado;
            string sOrden = "";
            SqlDataReader drLector = null;
            int iError = 0;

            lsFechaEntrega = "";
            lsEntrega = "0";
            sPorcApartado = "0";
            if (Session["PorcApartado"] != null)
            {
                sPorcApartado = Session["PorcApartado"].ToString().Trim();
            }
            // Setting status "2" is refused while Session["PorcApartado"] is non-zero. Example:
            // "0" passes, "25" shows Err_Cancelacion. A missing key counts as "0".
            if (cmbEstatus.SelectedValue.ToString() == "2" & float.Parse(sPorcApartado) != 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_Cancelacion", CBO_Mensajes), this);
                return 1;
            }

            // For this one database, sp_FHL_Validacion checks the procedure against the
            // manual-registration reason before any connection is opened. An ERROR column other
            // than "0" shows ErrorDesc and stops the save.
            if(Session["sBase"].ToString().Trim().ToUpper()=="FH_CALRANEX")
            {
                string sql5 = "";
                DataSet dsdoTrabajo;

                sql5 = "sp_FHL_Validacion @tipo = 1 , @ID_Procedimiento = '" + cmbProcedimiento.SelectedValue.ToString() + "', @ID_Motivo = '"+cboMotivoRegistroManual.SelectedValue.ToString()+"'";
                oPers.Sentencia = sql5;
                dsdoTrabajo = oPers.BuscaInfo();

              
                if(dsdoTrabajo.Tables[0].Rows[0]["ERROR"].ToString().Trim()!="0")
                {
                    oPers.ShowMessage(dsdoTrabajo.Tables[0].Rows[0]["ErrorDesc"].ToString().Trim(), this);
                    return 1;
                }
            }

            // The connection string takes its user and password from appSettings and its server
            // and catalog from session values. This connection is separate from the one oPers uses
            // before the reassignment below.
            strconn = "user id=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";data source=" + lsServidor + " ;persist security info=True;initial catalog=" + lsBase + ";password=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];

            SqlConnection oConec = new SqlConnection(strconn);
            oConec.Open();
            SqlTransaction oTrans;

            oTrans = oConec.BeginTransaction();

            txtOrdenEntrada.Text = "";
            try
            {
                //valida que las entradas sean validas
                for (int sCauntos = 0; sCauntos < lstTicketsSeleccionados.Items.Count; sCauntos++)
                {
                    txtOrdenEntrada.Text += lstTicketsSeleccionados.Items[sCauntos].Text + " ";
                }

                if (txtOrdenEntrada.Text.Trim().Length > 0 && lstTicketsSeleccionados.Items.Count > 1) txtOrdenEntrada.Text = txtOrdenEntrada.Text.Substring(0, txtOrdenEntrada.Text.Length - 1);

                //ValidaEntradaTickets
                if (txtOrdenEntrada.Text.Trim().Length > 0)
                {
                    if (drLector != null) drLector.Close();

                    // All selected tickets must come from one warehouse, and it must equal
                    // cmbAlmacen. When no ticket is found, Rows[0] below throws, and the catch
                    // rolls back and returns 1.
                    oPers.Sentencia = "select distinct(almacen) from fh_gestion..fh_incidencia where id_incidencia in( " + ListaTickets(txtOrdenEntrada.Text) + ")";
                    DataSet dsAlmacenes = oPers.BuscaInfo(oTrans, oConec);
                    if (dsAlmacenes.Tables[0].Rows.Count > 1)
                    {
                        oTrans.Rollback();
                        oConec.Close();
                        oPers.ShowMessage("Los almacenes deben ser los mismos para generar la salida", this);
                        return 1;
                    }
                    if (dsAlmacenes.Tables[0].Rows[0][0].ToString().Trim() != cmbAlmacen.SelectedValue.ToString())
                    {
                        oTrans.Rollback();
                        oConec.Close();
                        oPers.ShowMessage("Los almacenes deben ser los mismos para generar la salida", this);
                        return 1;
                    }
                    sOrden = txtOrdenEntrada.Text;
                }
                else
                    sOrden = " ";


                // From here on, oPers commands run on the save connection and transaction.
                oPers.Coneccion = oConec;
                oPers.Transaccion = oTrans;

                // Procedure flags decide which fields are required: priority, zone, and whether
                // the delivery date is typed by the user (flag "0") or calculated (flag "1").
                sql = "select pro_ValidaPrioridad,pro_ValidaZona,pro_FechaEntregaCalculada from fh_gestion..fh_procedimiento with (nolock) Where id_Procedimiento =" + cmbProcedimiento.SelectedValue.ToString();
                oPers.Sentencia = sql;
                drLector = oPers.BuscaInfo(oTrans);
                if (drLector.HasRows)
                {
                    if (drLector["pro_ValidaPrioridad"].ToString() == "1" & cmbPrioridad.SelectedValue.ToString().Trim() == "0")
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_Prioridad", CBO_Mensajes), this);
                        CierraTransaccion(drLector, oTrans, oConec);
                        return 1;
                    }
                    if (drLector["pro_ValidaZona"].ToString() == "1" & Ed_Zona.Text.Trim() == "")
                    {
                        // A missing zone reports the same Err_Prioridad message key as a missing
                        // priority.
                        oPers.ShowMessage(oMensajes.Aviso("Err_Prioridad", CBO_Mensajes), this);
                        CierraTransaccion(drLector, oTrans, oConec);
                        return 1;
                    }

                    lsEntrega = drLector["pro_FechaEntregaCalculada"].ToString().Trim();
                    if(drLector["pro_FechaEntregaCalculada"].ToString() == "0" & da_FechaEntrega.Text.ToString().Trim() == "")
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_FechaEnt", CBO_Mensajes), this);
                        CierraTransaccion(drLector, oTrans, oConec);
                        return 1;
                    }
                }

                // Clears the combo so that the selection made below reflects only the identifier
                // typed in Ed_Identificador.
                cmbIncidencia.ClearSelection();

                string sIdentificador = Ed_Identificador.Text.Trim();
                // For a new order whose identifier is not yet among the free incidences,
                // GeneraServicio creates it in this transaction. The refreshed combo then supplies
                // the new incidence id, which is stored in session.
                if (cmbIncidencia.Items.FindByText(sIdentificador) == null & lsAccion == "INSERT")
                {
                    drLector.Close();
                    GeneraServicio(oTrans);
                    if (cmbIncidencia.Items.FindByText(sIdentificador) == null)
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_Servicio", CBO_Mensajes), this);
                        CierraTransaccion(drLector, oTrans, oConec);
                        return 1;
                    }
                    Session.Add("Id_Incidencia", cmbIncidencia.Items.FindByText(Ed_Identificador.Text.Trim()).Value);//Me regresa el ID de la incidencia
                }

                if (Session["Id_Incidencia"] == null)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_ServicioTicket", CBO_Mensajes), this);
                    CierraTransaccion(drLector, oTrans, oConec);
                    return 1;
                }
                // An id <= 0 (such as the "0" stored for INSERT) is resolved by selecting the
                // combo item whose text matches the identifier. When there is no such item,
                // FindByText returns null, the assignment throws, and the catch returns 1.
                if (Convert.ToInt64(Session["Id_Incidencia"].ToString().Trim()) <= 0)
                {
                    cmbIncidencia.Items.FindByText(sIdentificador).Selected = true;
                    Session.Add("ID_Incidencia", cmbIncidencia.SelectedValue.ToString());//Me regresa el ID de la incidencia
                }

                if (Convert.ToInt64(Session["Id_Incidencia"].ToString().Trim()) <= 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_ServicioTicket", CBO_Mensajes), this);
                    CierraTransaccion(drLector, oTrans, oConec);
                    return 1;
                }

                string lsFechaSolEntrega;
                // Hour and minute are taken from the time editor and joined to the date-picker
                // text to form the user-entered delivery date.
                lsFechaSolEntrega = Ed_TimeEntrega.Hour.ToString().Trim() + ":" + Ed_TimeEntrega.Minute.ToString().Trim();
                lsFechaEntrega = da_FechaEntrega.Text.ToString() + " " + lsFechaSolEntrega;

                // For calculated delivery dates, the fh_gestion TiempoMetrica function returns the
                // date, starting from the creation date when one is shown, or from the server's
                // Getdate() otherwise. Its result replaces the typed date.
                if (lsEntrega == "1")
                {
                    sql = "select fh_gestion.dbo.TiempoMetrica (-1," + lsEntidad + "," + cmbProcedimiento.SelectedValue.ToString() + " ," + cmbPrioridad.SelectedValue.ToString() + "," + cmbCliente.SelectedValue.ToString() + " ," + cmbLugarEntrega.SelectedValue.ToString() + " ,";
                    if (Ed_FechaAlta.Text.Trim() != "")
                    {
                        // Builds yyyyMMdd HH:mm from the creation date so that SQL Server reads it
                        // the same way whatever the thread culture.
                        sFecha = DateTime.Parse(Ed_FechaAlta.Text.Trim()).Year.ToString() + DateTime.Parse(Ed_FechaAlta.Text.Trim()).Month.ToString().PadLeft(2, '0') + DateTime.Parse(Ed_FechaAlta.Text.Trim()).Day.ToString().PadLeft(2, '0') + " " + DateTime.Parse(Ed_FechaAlta.Text.Trim()).Hour.ToString().PadLeft(2, '0') + ":" + DateTime.Parse(Ed_FechaAlta.Text.Trim()).Minute.ToString().PadLeft(2, '0');
                        sql = sql + "'" + sFecha + "',";
                    }
                    else
                    {//Obtener la fecha del servidor 
                        sql = sql + @"Getdate()," ;
                    }
                    sql = sql + @"-1,1,0,1 ) as TiempoDeServicioMetrica" ;


                    // The procedure-flag reader is closed before the next command is run on the
                    // same connection.
                    drLector.Close();
                    oPers.Sentencia = sql;
                    drLector = oPers.BuscaInfo(oTrans);

                    if (drLector.HasRows)
                    {
                        //Re-calcular la fecha de entrega 
                        lsFechaEntrega = drLector["TiempoDeServicioMetrica"].ToString().Trim();
                    }
                }

                // PadLeft(2) pads month and day with a space, and the Replace then turns the
                // spaces into zeros. Example: month 3 and day 5 become "03" and "05", giving
                // yyyyMMdd. Hour and minute are appended unpadded, so 9:05 is written "9:5".
                sFecha = DateTime.Parse(lsFechaEntrega).Year.ToString() + DateTime.Parse(lsFechaEntrega).Month.ToString().PadLeft(2)
                        + DateTime.Parse(lsFechaEntrega).Day.ToString().PadLeft(2);
                sFecha = sFecha.Replace(" ", "0");

                sFechaEntregaBd = sFecha + " " + DateTime.Parse(lsFechaEntrega).Hour.ToString() + ":" + DateTime.Parse(lsFechaEntrega).Minute.ToString();
                drLector.Close();

                // The destination warehouse is sent only when its combo is visible; otherwise the
                // literal Null goes into the call.
                string sAlmacenDest = "";

                if (cmbAlmacenDestino.Visible)
                {
                    sAlmacenDest = cmbAlmacenDestino.SelectedValue.ToString();
                }
                else
                    sAlmacenDest = "Null";

                // Bundles are parsed with the thread culture and written with the invariant
                // culture, so the SQL text always uses a dot (3.5). An empty box sends SQL null.
                string sBultos = ed_Bultos.Text.Trim().Length == 0 ? "null" : decimal.Parse(ed_Bultos.Text.Trim()).ToString(CultureInfo.InvariantCulture);

               
                // Same precedence as in Page_Load: a processed order, or a cancelled order in
                // EDIT, only gets its reference and bundle count updated. Everything else goes
                // through Sp_WebOrdenSalidaCabEdit.
                if(Session["EstatusSalida"].ToString().Trim() == "PROCESADA" || Session["EstatusSalida"].ToString().Trim() == "PROCESSED" || (Session["EstatusSalida"].ToString().Trim() == "CANCELADA" || Session["EstatusSalida"].ToString().Trim() == "CANCELED") && lsAccion == "EDIT"  )
                {
                    sql = "UPDATE OrdenSalida SET Osa_Referencia = '" + Ed_Referencia.Text.Trim().Replace("'", "''") + "',osa_bultos = " + sBultos + " WHERE ID_Incidencia = " + Session["Id_Incidencia"].ToString().Trim();
                }
                else
                {
                    // Arguments are positional and must stay in the stored procedure's parameter
                    // order. Text values are upper-cased and have their quotes doubled. The action
                    // tells the procedure whether to insert or update, and sOrden carries the
                    // space-separated ticket list.
                    sql = @" Sp_WebOrdenSalidaCabEdit '"
                    + Ed_Orden.Text.ToUpper().Replace("'", "''") + "'," + cmbProcedimiento.SelectedValue.ToString() + " ," + cmbEstatus.SelectedValue.ToString() + ",'" + sFechaEntregaBd + "'," + lsIdPersona + ","
                    + cmbCliente.SelectedValue.ToString() + " ," + cmbIngeniero.SelectedValue.ToString() + " ,'"
                    + Ed_Identificador.Text.Trim().ToUpper().Replace("'", "''") + "','"
                    + Ed_Referencia.Text.Trim().ToUpper().Replace("'", "''") + "','"
                    + Ed_Obs.Text.Trim().ToUpper().Replace("'", "''") + "'," + Convert.ToDecimal(Ed_CargoAdicional.Text.Trim()).ToString(CultureInfo.InvariantCulture) + "," + cmbPrioridad.SelectedValue.ToString() + "," + cmbClienteTipo.SelectedValue.ToString() + "," + cmbClienteCondicionesVenta.SelectedValue.ToString() + "," + cmbLugarEntrega.SelectedValue.ToString() + ","
                    + ls_Id_OrdenSalida + ",'" + lsAccion + "'," + Session["Id_Incidencia"].ToString().Trim() + "," + cmbAlmacen.SelectedValue.ToString() + "," + sAlmacenDest + ",'" + sOrden + "',";
                    sql = sql + sBultos;

                    // The reason combo's placeholder has value -1, so an unchosen reason is sent
                    // as -1.
                    sql = sql + "," + cboMotivoRegistroManual.SelectedItem.Value;
                }

                oPers.Sentencia = sql;
                drLector = oPers.BuscaInfo(oTrans);

                drLector.Close();

                // After an edit, procedures with property ("3","1") = "1" that have exactly one
                // b2b_3b12cab row for this incidence generate an "Accepted" 3B12 transaction on
                // the same connection and transaction. A failure throws, so the header change is
                // rolled back with it.
                if (lsAccion == "EDIT")
                {
                    if (oPers.procedimientopropiedad(Session["Entidad"].ToString(), cmbProcedimiento.SelectedValue.ToString(), "3", "1") == "1")
                    {
                        oPers.Sentencia = "select count(*) from " + Session["sbase"].ToString().Trim() + "..b2b_3b12cab where id_incidencia=" + Session["id_incidencia"].ToString();
                        DataSet oDsRespuesta = oPers.BuscaInfo(oTrans, oConec);

                        if (int.Parse(oDsRespuesta.Tables[0].Rows[0][0].ToString()) == 1)
                        {

                            string sMensajeError = "";
                            PelvaVia.Persistencia oPersist = new PelvaVia.Persistencia();
                            oPersist.BaseDatos = Session["sBase"].ToString();
                            oPersist.Servidor = Session["sServidor"].ToString();
                            if (!oPersist.Genera3B12Con(Session["Id_Incidencia"].ToString().Trim(), ref sMensajeError, oConec, oTrans, "Accepted"))
                            {
                                throw new System.InvalidOperationException("No se genero transaccion 3b12Req por la razon: " + sMensajeError);
                            }

                            oPersist = null;

                        }

                    }
                }
                // Nothing is committed before this point; every write above, the incidence
                // creation included, becomes durable together here.
                oTrans.Commit();
                iError = 0;
            }
            catch (Exception)
            {
                if (drLector != null) drLector.Close();
                if (oTrans != null) oTrans.Rollback();
                iError = 1;
            }
            oConec.Close();

            return iError;

        }

        /// <summary>
        /// Shared exit for validation failures inside the transaction: it closes a pending reader
        /// first so that the rollback can run on the connection, then closes the connection.
        /// </summary>
        private static void CierraTransaccion(SqlDataReader drLector, SqlTransaction oTrans, SqlConnection oConec)
        {
            if (drLector != null) drLector.Close();
            oTrans.Rollback();
            oConec.Close();
        }

        /// <summary>
        /// Turns the space-separated ticket text into a comma list of canonical numbers for an IN
        /// clause. Example: "12 007 " becomes "12,7". A non-numeric token throws FormatException,
        /// which the caller's catch turns into a failed save.
        /// </summary>
        private static string ListaTickets(string sTickets)
        {
            string[] partes = sTickets.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < partes.Length; i++)
            {
                partes[i] = long.Parse(partes[i].Trim()).ToString(CultureInfo.InvariantCulture);
            }
            return string.Join(",", partes);
        }

        /// <summary>
        /// Procedures with property ("1","1") = "1" show the destination warehouse controls; all
        /// others hide them. That visibility later decides whether a destination is validated and
        /// saved.
        /// </summary>
        protected void cmbProcedimiento_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (oPers.procedimientopropiedad(Session["entidad"].ToString(), cmbProcedimiento.SelectedItem.Value.ToString().Trim(), "1", "1") == "1")
            {
                lbAlmacenDestino.Visible = true;
                cmbAlmacenDestino.Visible = true;
            }
            else
            {
                lbAlmacenDestino.Visible = false;
                cmbAlmacenDestino.Visible = false;
            }
        }

        /// <summary>
        /// Marks the origin in session and opens the entry-order list in a separate browser window
        /// through a registered client script.
        /// </summary>
        protected void imgEntradas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Session.Add("Origen", "Ordensalida");
            string sRegresa;

            sRegresa = "<script LANGUAGE='JavaScript'>newwindow=window.open('fh_ordenentradacab.aspx','EntradaCab','height=590,width=850');</script>";
            Page.RegisterClientScriptBlock("Onclick", sRegresa);
        }

        protected void imgRemueveTicket_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }

        protected void txtOrdenEntrada_TextChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Adds entry tickets typed in txtOrdenEntrada, comma-separated or single. Each ticket must
        /// exist, be approved, be unlinked and sit in the selected warehouse. Accepted tickets go
        /// into the list and into Session["TicketsEntrada"], and every rejection adds a line to one
        /// combined message.
        /// </summary>
        protected void imgAgregaTicket_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            string sMsg = "Resultado de la Validacion";
            string valores = "";
            ListItem l = null;
            // IndexOf > 0 means a comma somewhere after the first character; text that starts with
            // a comma takes the single-ticket path.
            if (txtOrdenEntrada.Text.IndexOf(',') > 0)
            {
                string[] cad = txtOrdenEntrada.Text.Split(',');

                foreach (string s in cad)
                {
                    if (s.Trim().Length == 0) continue;
                    l = lstTicketsSeleccionados.Items.FindByText(s);
                    if (l == null)
                    {
                        valores = ValidaTicket(s);
                        if (valores.Trim().Length > 0)
                        {
                            if (int.Parse(valores) == int.Parse(cmbAlmacen.SelectedValue.ToString()))
                            {
                                l = new ListItem();
                                l.Value = s;
                                l.Text = s;
                                lstTicketsSeleccionados.Items.Add(l);

                                // Appending to a missing session value gives ",101", so the stored
                                // string always begins with a comma, which Page_Load skips.
                                Session["TicketsEntrada"] = Session["TicketsEntrada"] + "," + s;
                                // Accepted tickets are removed from the input text, so only
                                // rejected ones remain. Example: "101,102" with both accepted
                                // leaves ",", which is cleared below.
                                txtOrdenEntrada.Text = txtOrdenEntrada.Text.Replace(s, "");
                            }
                            else
                            {
                                sMsg = sMsg + "\\nEl Almacen del ticket " + s + " no corresponde al de la salida";
                            }
                        }
                        else
                        {
                            sMsg = sMsg + "\\nEl Ticket " + s + " No existe o aun no ha sido ingresado a almacen";
                        }
                    }
                    else
                    {
                        sMsg = sMsg + "\\nEl Ticket " + s + " ya fue seleccionado";
                    }
                    l = null;
                }

            }
            else
            {
                valores = ValidaTicket(txtOrdenEntrada.Text);
                if (valores.Trim().Length > 0)
                {

                    if (int.Parse(valores) == int.Parse(cmbAlmacen.SelectedValue.ToString()))
                    {
                        l = new ListItem();
                        l.Value = txtOrdenEntrada.Text;
                        l.Text = txtOrdenEntrada.Text;
                        lstTicketsSeleccionados.Items.Add(l);
                        txtOrdenEntrada.Text = "";
                        Session["TicketsEntrada"] = Session["TicketsEntrada"] + "," + l.Value;
                    }
                    else
                    {
                        sMsg = sMsg + "\\nEl Almacen del ticket " + txtOrdenEntrada.Text + " no corresponde al de la salida";
                    }
                }
                else
                {
                    sMsg = sMsg + "\\nEl Ticket " + txtOrdenEntrada.Text + " No existe o aun no ha sido ingresado a almacen";
                }

            }
            if (txtOrdenEntrada.Text == ",") txtOrdenEntrada.Text = "";
            // The message is shown only when at least one line was appended to the heading.
            if (sMsg != "Resultado de la Validacion") oPers.ShowMessage(sMsg, this);

        }

        /// <summary>
        /// Removes the selected tickets in two passes: values are collected first because removing
        /// items inside the index loop would shift the positions still to be visited.
        /// </summary>
        protected void imgRegresaTicket_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {

            string lRemover = "";
            for (int i = 0; i < lstTicketsSeleccionados.Items.Count; i++)
            {
                if (lstTicketsSeleccionados.Items[i].Selected)
                {
                    lRemover = lRemover + lstTicketsSeleccionados.Items[i].Value.ToString() + "|";
                }
            }

            string[] s = lRemover.Split('|');
            for (int i = 0; i < s.Length; i++)
            {
                ListItem l = lstTicketsSeleccionados.Items.FindByValue(s[i]);
                if (l != null)
                {
                    lstTicketsSeleccionados.Items.Remove(l);
                    if (Session["TicketsEntrada"] != null)
                        Session["TicketsEntrada"] = ("," + Session["TicketsEntrada"].ToString() + ",").Replace("," + s[i] + ",", ",").TrimEnd(',');
                }
            }

        }

        /// <summary>
        /// Returns the ticket's warehouse when an approved, not-yet-linked entry with that id
        /// exists in the selected warehouse, and "" otherwise. Because the query filters by
        /// warehouse, "" covers both missing tickets and tickets from another warehouse.
        /// </summary>
        private string ValidaTicket(string Ticket)
        {
            long lTicket;
            if (!long.TryParse(Ticket, out lTicket))
                return "";

            oPers.Sentencia = "SELECT almacen,ID_INCIDENCIA FROM ENTRADA with (nolock) WHERE Id_IncidenciaSalida is null and status='APROBADO' and id_incidencia=" + lTicket + " and almacen=" + cmbAlmacen.SelectedValue.ToString();

            DataSet dsEntrada = oPers.BuscaInfo();
            if (dsEntrada.Tables[0].Rows.Count > 0)
            {
                return dsEntrada.Tables[0].Rows[0][0].ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// Runs the field checks in order, shows the first failure and stops. On success it saves
        /// through GuardaCabOrdenSalida. Both the save button and the "do" query parameter lead
        /// here.
        /// </summary>
        private void AfectaSalida()
        {
            if (Ed_Identificador.Text.Trim() == "")
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_NumJob", CBO_Mensajes), this);
                return;
            }
            if (cmbEstatus.SelectedValue.ToString().Trim() != "1" & cmbEstatus.SelectedValue.ToString().Trim() != "2")
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_Estatus", CBO_Mensajes), this);
                return;
            }

            if (cmbCliente.SelectedValue.ToString() == "0")
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_Cliente", CBO_Mensajes), this);
                return;
            }

            if (Ed_Referencia.Text.Trim() == "")
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_Orden", CBO_Mensajes), this);
                return;
            }

            if (Ed_CargoAdicional.Text.Trim() == "")
            {
                Ed_CargoAdicional.Text = "0";
            }

            if (cmbEstatus.SelectedValue.ToString().Trim() != "1" & cmbEstatus.SelectedValue.ToString().Trim() != "2")
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_Estatus", CBO_Mensajes), this);
                return;
            }

            // For this one database the bundle count is mandatory; for the others it is optional
            // but must be numeric when given.
            if (Session["sBase"].ToString().ToUpper().Trim() == "FH_GALDEVIA" && ed_Bultos.Text.Trim().Length == 0)
            {
                oPers.ShowMessage("Debe proporcionar el numero de bultos", this);
                return;
            }

            if (ed_Bultos.Text.Trim().Length > 0)
            {
                if (!oPers.IsNumeric(ed_Bultos.Text.Trim()))
                {
                    oPers.ShowMessage("Numero de bultos invalido",this);
                    return;
                }
            }


            // For an existing order, the number of reservation rows on its detail lines is
            // counted. The warehouse may not change while any reservation exists.
            if (float.Parse(Session["ID_OrdenSalida"].ToString().Trim()) > 0)
            {
                oPers.Sentencia = "select count(*) as Apartados from ordensalidadetalleapartado where id_ordensalidadetalle in ";
                oPers.Sentencia = oPers.Sentencia + " (select id_ordensalidadetalle from ordensalidadetalle where id_ordensalida";
                oPers.Sentencia = oPers.Sentencia + " in (select id_ordensalida from ordensalida where id_ordensalida=" + Session["ID_OrdenSalida"].ToString() + "))";
                DataSet dsApartados;
                dsApartados = oPers.BuscaInfo();

                if (lblAlmacenOriginal.Text.Trim() != cmbAlmacen.SelectedValue.ToString().Trim() && int.Parse(dsApartados.Tables[0].Rows[0]["Apartados"].ToString()) > 0)
                {
                    oPers.ShowMessage("No es posible guardar datos, a cambiado de almacen, debera quitar primero el apartado", this);
                    return;
                }
            }

            int iError = GuardaCabOrdenSalida();
            if (iError == 0)
            {
                // The mail is sent before Accion is switched to EDIT. NotificacionxCorreo reads
                // the lsAccion field, which still holds this request's action.
                NotificacionxCorreo();
                oPers.ShowMessage(oMensajes.Aviso("Err_Guardar", CBO_Mensajes), this);
                // Later requests on this page treat the order as existing, so a second save
                // updates instead of inserting again.
                Session.Add("Accion", "EDIT");
            }
            else
            {

                oPers.ShowMessage(oMensajes.Aviso("Err_NoGuardar", CBO_Mensajes), this);
            }


        }

        protected void cmbAlmacenDestino_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Opens the detail page for the current order. It reads the order by incidence (textBox1
        /// when filled, otherwise the session id) and refreshes the session keys the detail page
        /// reads. A "0" incidence means nothing has been saved yet.
        /// </summary>
        protected void imgPartidas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (Session["Id_Incidencia"].ToString() == "0")
            {
                oPers.ShowMessage("Incidencia en CERO", this);
                return;
            }

            // StatusSalida is "Pendiente" when there is no salida row yet, otherwise the salida's
            // own status. The detail page receives it as EstatusSalida.
            oPers.Sentencia = "select osa_orden,osa.id_ordensalida,est_nombre, case when sa.Status is null then 'Pendiente' else sa.status end StatusSalida,";
            oPers.Sentencia = oPers.Sentencia + " inc_identificador,osa.Almacen,osa.id_procedimiento";
            oPers.Sentencia = oPers.Sentencia + " from " + Session["sBase"].ToString() + "..ordensalida osa";
            oPers.Sentencia = oPers.Sentencia + " inner join fh_gestion..fh_incidencia i on i.id_incidencia=osa.id_incidencia";
            oPers.Sentencia = oPers.Sentencia + " left outer join " + Session["sBase"].ToString() + "..salida sa on sa.id_incidencia=osa.id_incidencia";
            oPers.Sentencia = oPers.Sentencia + " inner join fh_gestion..fh_estatus s on s.id_estatus=osa.id_estatus";
            if (textBox1.Text.Trim().Length == 0)
            {
                oPers.Sentencia = oPers.Sentencia + " where osa.id_incidencia=" + Session["Id_Incidencia"].ToString();
            }
            else
            {
                oPers.Sentencia = oPers.Sentencia + " where osa.id_incidencia=" + long.Parse(textBox1.Text.Trim());
            }

            DataSet dsOrdenSalida;

            dsOrdenSalida = oPers.BuscaInfo();

            if (dsOrdenSalida.Tables[0].Rows.Count > 0)
            {
                Session.Add("Producto", "");
                Session.Add("ClaveProducto", null);
                Session.Add("Orden", dsOrdenSalida.Tables[0].Rows[0]["osa_orden"].ToString());
                Session.Add("Id_OrdenSalida", dsOrdenSalida.Tables[0].Rows[0]["id_ordensalida"].ToString());
                Session.Add("EstatusSalida", dsOrdenSalida.Tables[0].Rows[0]["StatusSalida"].ToString());
                Session.Add("Inc_Identificador", dsOrdenSalida.Tables[0].Rows[0]["inc_identificador"].ToString());
                Session.Add("PorcApartado", "0");
                Session.Add("EstatusOrden", dsOrdenSalida.Tables[0].Rows[0]["est_nombre"].ToString());
                Session.Add("AlmacenSCab", dsOrdenSalida.Tables[0].Rows[0]["Almacen"].ToString());
                Session.Add("Id_Procedimiento", dsOrdenSalida.Tables[0].Rows[0]["id_procedimiento"].ToString());
                // Redirect ends the response, so nothing after it runs. When no row matched, the
                // page stays as it is, with no message.
                Response.Redirect("FH_SalidaDet.asp");
                return;
            }
        }

        /// <summary>
        /// Mails a notification for newly created orders only. It needs the SMTP parameter and an
        /// entity-specific recipient in fh_gestionparametro; when either is missing it returns
        /// quietly. Sender, server, credentials and port come from the first row of
        /// sp_FHL_ParametrosCorreo.
        /// </summary>
        private void NotificacionxCorreo()
        {

            if (lsAccion == "EDIT") return;

            string sql;
            string sCorreo = "";
            string sCorreoadm = "";
            string sMensaje = "";
            sql = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_ServidorCorreoSMTP'";
            oPers.Sentencia = sql;

            DataSet sq;
            sq = oPers.BuscaInfo();



            if (sq.Tables[0].Rows.Count > 0)
            {
                sCorreo = sq.Tables[0].Rows[0][0].ToString();
            }
            else return;

            sql = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro='ID_CorreoAvisoOrdenSalidaDALTAZA' and id_persona= " + Session["entidad"];
            oPers.Sentencia = sql;

            DataSet dsCorreoAdm;
            dsCorreoAdm = oPers.BuscaInfo();

            if (dsCorreoAdm.Tables[0].Rows.Count > 0)
            {
                sCorreoadm = dsCorreoAdm.Tables[0].Rows[0][0].ToString();
            }
            else return;

            string lsEstado = "ALTA";
            if (lsAccion == "EDIT")
                lsEstado = "EDICION";

            sMensaje = "<Table>";

            sMensaje = sMensaje + "<tr><td><font face='Tahoma' size=2>Ticket</font></td>" + "<td><font face='Tahoma' size=2>" + Session["Id_Incidencia"].ToString() + "</Font></td></tr>";
            sMensaje += "<tr><td></td><td><td/></tr>";
            sMensaje = sMensaje + "<tr><td><font face='Tahoma' size=2>Entidad</font></td>" + "<td><font face='Tahoma' size=2>" + Session["sBase"].ToString() + "</Font><br></td></tr>";
            sMensaje += "<tr><td></td><td><td/></tr>";

            sMensaje = sMensaje + "<tr><td><font face='Tahoma' size=2>Almacen</font></td>" + "<td><font face='Tahoma' size=2>" + cmbAlmacen.SelectedItem.Text + "</Font></td></tr>";
            sMensaje = sMensaje + "<tr><td><font face='Tahoma' size=2>Identificador</font></td>" + "<td><font face='Tahoma' size=2>" + Ed_Identificador.Text + "</Font></td></tr>";
            sMensaje = sMensaje + "<tr><td><font face='Tahoma' size=2>Servicio</font></td>" + "<td><font face='Tahoma' size=2>" + cmbProcedimiento.SelectedItem.Text + "</Font></td></tr>";
            sMensaje += "<tr><td><font face='Tahoma' size=2>Proceso</font></td>" + "<td><font face='Tahoma' size=2>Ordensalida</Font><br></td></tr>";
            sMensaje = sMensaje + "<tr><td><font face='Tahoma' size=2>Cliente</font></td>" + "<td><font face='Tahoma' size=2>" + cmbCliente.SelectedItem.Text.Trim() + "</Font><br></td></tr>";
            sMensaje += "<tr><td></td><td><td/></tr>";
            // The creation time shown is the web server's clock at send time, not a value stored
            // with the order.
            sMensaje = sMensaje + "<tr><td><font face='Tahoma' size=2>Fecha Creacion</font></td>" + "<td><font face='Tahoma' size=2>" + String.Format("{0:dd/MM/yyy HH:mm:ss}", DateTime.Now) + "</Font></td></tr>";
            sMensaje += "<tr><td></td><td><td/></tr>";

            sMensaje = sMensaje + "<tr><td><font face='Tahoma' size=2>Fecha entrega</font></td>" + "<td><font face='Tahoma' size=2>" + da_FechaEntrega.Text + " " + Ed_TimeEntrega.Hour + ":" + Ed_TimeEntrega.Minute + "</Font></td></tr>";
            sMensaje += "<tr><td></td><td><td/></tr>";
            sMensaje = sMensaje + "<tr><td><font face='Tahoma' size=2>Codigo de Alerta</font></td>" + "<td><font face='Tahoma' size=2>" + lsEstado + " Orden Salida</Font></td></tr>";
            sMensaje += "</Table>";
            DataSet correo1 = new DataSet();
            sql = @"EXec FH_GESTION..sp_FHL_ParametrosCorreo";
            oPers.Sentencia = sql;
            correo1 = oPers.BuscaInfo();

            System.Net.Mail.MailMessage oCorreo = new System.Net.Mail.MailMessage(correo1.Tables[0].Rows[0]["Usuario"].ToString().Trim(), sCorreoadm.Trim(), "Administrador de servicios Contoso.  " + Session["sBase"].ToString().Trim() + "  Ticket " + Session["Id_Incidencia"] + " Notificacion " + lsEstado + " Orden Salida", sMensaje);
            oCorreo.IsBodyHtml = true;

            System.Net.Mail.SmtpClient oSmtp = new System.Net.Mail.SmtpClient(correo1.Tables[0].Rows[0]["Servidor"].ToString().Trim());
            oSmtp.Credentials = new System.Net.NetworkCredential(correo1.Tables[0].Rows[0]["Usuario"].ToString().Trim(), correo1.Tables[0].Rows[0]["Password"].ToString().Trim());
            oSmtp.Port = int.Parse(correo1.Tables[0].Rows[0]["PuertoSMTP"].ToString());

            // Send failures are swallowed, so a mail problem never undoes or reports against a
            // save that has already committed.
            try
            {
                oSmtp.Send(oCorreo);

                oCorreo = null;
                oSmtp = null;
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Same lookup, session refresh and redirect as imgPartidas_Click, for a different button.
        /// </summary>
        protected void imgDetalle_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (Session["Id_Incidencia"].ToString() == "0")
            {
                oPers.ShowMessage("Incidencia en CERO", this);
                return;
            }

            oPers.Sentencia = "select osa_orden,osa.id_ordensalida,est_nombre, case when sa.Status is null then 'Pendiente' else sa.status end StatusSalida,";
            oPers.Sentencia = oPers.Sentencia + " inc_identificador,osa.Almacen,osa.id_procedimiento";
            oPers.Sentencia = oPers.Sentencia + " from " + Session["sBase"].ToString() + "..ordensalida osa";
            oPers.Sentencia = oPers.Sentencia + " inner join fh_gestion..fh_incidencia i on i.id_incidencia=osa.id_incidencia";
            oPers.Sentencia = oPers.Sentencia + " left outer join " + Session["sBase"].ToString() + "..salida sa on sa.id_incidencia=osa.id_incidencia";
            oPers.Sentencia = oPers.Sentencia + " inner join fh_gestion..fh_estatus s on s.id_estatus=osa.id_estatus";
            if (textBox1.Text.Trim().Length == 0)
            {
                oPers.Sentencia = oPers.Sentencia + " where osa.id_incidencia=" + Session["Id_Incidencia"].ToString();
            }
            else
            {
                oPers.Sentencia = oPers.Sentencia + " where osa.id_incidencia=" + long.Parse(textBox1.Text.Trim());
            }

            DataSet dsOrdenSalida;

            dsOrdenSalida = oPers.BuscaInfo();

            if (dsOrdenSalida.Tables[0].Rows.Count > 0)
            {
                Session.Add("Producto", "");
                Session.Add("ClaveProducto", null);
                Session.Add("Orden", dsOrdenSalida.Tables[0].Rows[0]["osa_orden"].ToString());
                Session.Add("Id_OrdenSalida", dsOrdenSalida.Tables[0].Rows[0]["id_ordensalida"].ToString());
                Session.Add("EstatusSalida", dsOrdenSalida.Tables[0].Rows[0]["StatusSalida"].ToString());
                Session.Add("Inc_Identificador", dsOrdenSalida.Tables[0].Rows[0]["inc_identificador"].ToString());
                Session.Add("PorcApartado", "0");
                Session.Add("EstatusOrden", dsOrdenSalida.Tables[0].Rows[0]["est_nombre"].ToString());
                Session.Add("AlmacenSCab", dsOrdenSalida.Tables[0].Rows[0]["Almacen"].ToString());
                Session.Add("Id_Procedimiento", dsOrdenSalida.Tables[0].Rows[0]["id_procedimiento"].ToString());
                Response.Redirect("FH_SalidaDet.asp");//cierra este y genera el det de la partida
                return;
            }
        }

        /// <summary>
        /// Same lookup, session refresh and redirect as imgPartidas_Click, with a plain EventArgs
        /// signature for a standard button.
        /// </summary>
        protected void btnPartidas_Click(object sender, EventArgs e)
        {
            if (Session["Id_Incidencia"].ToString() == "0")
            {
                oPers.ShowMessage("Incidencia en CERO", this);
                return;
            }

            oPers.Sentencia = "select osa_orden,osa.id_ordensalida,est_nombre, case when sa.Status is null then 'Pendiente' else sa.status end StatusSalida,";
            oPers.Sentencia = oPers.Sentencia + " inc_identificador,osa.Almacen,osa.id_procedimiento";
            oPers.Sentencia = oPers.Sentencia + " from " + Session["sBase"].ToString() + "..ordensalida osa";
            oPers.Sentencia = oPers.Sentencia + " inner join fh_gestion..fh_incidencia i on i.id_incidencia=osa.id_incidencia";
            oPers.Sentencia = oPers.Sentencia + " left outer join " + Session["sBase"].ToString() + "..salida sa on sa.id_incidencia=osa.id_incidencia";
            oPers.Sentencia = oPers.Sentencia + " inner join fh_gestion..fh_estatus s on s.id_estatus=osa.id_estatus";
            if (textBox1.Text.Trim().Length == 0)
            {
                oPers.Sentencia = oPers.Sentencia + " where osa.id_incidencia=" + Session["Id_Incidencia"].ToString();
            }
            else
            {
                oPers.Sentencia = oPers.Sentencia + " where osa.id_incidencia=" + long.Parse(textBox1.Text.Trim());
            }

            DataSet d;

            d = oPers.BuscaInfo();

            if (d.Tables[0].Rows.Count > 0)
            {
                Session.Add("Producto", "");
                Session.Add("ClaveProducto", null);
                Session.Add("Orden", d.Tables[0].Rows[0]["osa_orden"].ToString());
                Session.Add("Id_OrdenSalida", d.Tables[0].Rows[0]["id_ordensalida"].ToString());
                Session.Add("EstatusSalida", d.Tables[0].Rows[0]["StatusSalida"].ToString());
                Session.Add("Inc_Identificador", d.Tables[0].Rows[0]["inc_identificador"].ToString());
                Session.Add("PorcApartado", "0");
                Session.Add("EstatusOrden", d.Tables[0].Rows[0]["est_nombre"].ToString());
                Session.Add("AlmacenSCab", d.Tables[0].Rows[0]["Almacen"].ToString());
                Session.Add("Id_Procedimiento", d.Tables[0].Rows[0]["id_procedimiento"].ToString());
                Response.Redirect("FH_SalidaDet.asp");//cierra este y genera el det de la partida
                return;
            }
        }

        protected void imgGuarda_Click1(object sender, ImageClickEventArgs e)
        {

        }

        /// <summary>
        /// Fills the manual-registration reason combo through its own local helper instance, which
        /// hides the oPers field. The -1 placeholder text starts with a space, so ORDER BY 2 sorts
        /// it first. Any error is swallowed and leaves the combo empty.
        /// </summary>
        private void LlenaComboMotivoRegistroManual()
        {
            try
            {
                clsPersLorraVio oPers;
                oPers = new clsPersLorraVio();
                oPers.DataBase = Session["sBase"].ToString();
                oPers.Servidor = Session["sServidor"].ToString();
                oPers.Sentencia = " select -1 Id_MotivoRegistroManual,' Seleccione...' MotivoRegistroManual "
                          + " union select Id_MotivoRegistroManual,MotivoRegistroManual from dbo.fh_MotivoRegistroManual order by 2 ";


                DataSet ds = oPers.BuscaInfo();

                cboMotivoRegistroManual.DataSource = ds;
                cboMotivoRegistroManual.DataTextField = "MotivoRegistroManual";
                cboMotivoRegistroManual.DataValueField = "Id_MotivoRegistroManual";
                cboMotivoRegistroManual.DataBind();
            }
            catch { }



        }
    }
}
