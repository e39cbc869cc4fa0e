/*
 * Edits the header of an entry order. Page_Load reads the connection, user, action and order id
 * from Session. On the first request it fills every lookup drop-down and, in EDIT mode, loads the
 * stored order into the controls; the combos must be filled first because loading selects items by
 * value. The save handler checks the input, then either updates only the Compex flag of a
 * processed order or calls Sp_WebOrdenEntradaCabEdit with a positional argument list built from
 * the controls. After a successful insert it switches the session to EDIT for the new order. The
 * lines button then carries order data to the detail page through Session.
 */
using System;
using System.Data;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Globalization;

namespace SylaLio
{
    /// <summary>
    /// One instance serves one request, so the string fields below are filled again from Session on
    /// every load. Any value a handler changes in them is lost unless it is also written back to
    /// Session.
    /// </summary>
    public class FH_OrdenEntradaCabEdit : System.Web.UI.Page
    {
        protected Label lbTitulo;
        protected Label lbEntrada;
        protected Label lbTicket;
        protected TextBox Ed_Incidencia;
        protected Label lbOrden;
        protected TextBox Ed_Orden;
        protected Label lbServicio;
        protected DropDownList cmbProcedimiento;
        protected Label lbAlmacen;
        protected DropDownList cmbAlmacen;
        protected Label lbEstatus;
        protected DropDownList cmbEstatus;
        protected Label lbPO;
        protected TextBox Ed_Referencia;
        protected TextBox Ed_Identificador;
        protected ImageButton imgGeneraServicio;
        protected DropDownList cmbIncidencia;
        protected Label lbFactura;
        protected TextBox Ed_Documento;
        protected Label lbFechaFactura;
        /// <summary>
        /// The date pickers are read and written through a TextBox cast in the save handler and in
        /// LLenaObjetos, so their Text holds the date as plain text.
        /// </summary>
        protected Westwind.Web.Controls.jQueryDatePicker dtFechaFactura;
        protected Label lbValorFactura;
        protected TextBox ed_ValorFactura;
        protected Label lblMoneda;
        protected DropDownList cmbMoneda;
        protected Label lbTipoCambio;
        protected TextBox ed_TipoCambio;
        protected Label lbNumControl;
        protected TextBox Ed_NumeroControl;
        protected Label lblPedimento;
        protected TextBox Ed_NoPedimento;
        protected Label lblFechaLlegadaMexico;
        protected Westwind.Web.Controls.jQueryDatePicker dtFechaLlegadaMexico;
        protected Label lblFechaLlegadaLaredo;
        protected Westwind.Web.Controls.jQueryDatePicker dtFechaLlegadaLaredo;
        protected Label lblFechaPedimento;
        protected Westwind.Web.Controls.jQueryDatePicker FechaPedimento;
        protected Label lblFechaLlegadaAlmacen;
        protected Westwind.Web.Controls.jQueryDatePicker dtFechaLlegadaAlmacen;
        protected Label lblAduana;
        protected DropDownList cmbAduana;
        protected Label lblIncoterm;
        protected DropDownList cmbIncoterm;
        protected Label lblSalesorder;
        protected TextBox Ed_SalesOrder;
        protected Label lbCliente;
        protected DropDownList cmbCliente;
        protected Label lbProveedor;
        protected DropDownList cmbProveedor;
        protected Label lbTransportista;
        protected DropDownList cboTransportista;
        protected Label lbCostoTotalFlete;
        protected TextBox ed_CostoTotalFlete;
        protected Label lbTotalFacturasFlete;
        protected TextBox ed_TotalFacturasFlete;
        protected Label lbPesoTotal;
        protected TextBox txtPesoTotal;
        protected Label lbProcedencia;
        protected DropDownList cmbProcedencia;
        protected Label lbMonedaFlete;
        protected DropDownList cmbMonedaFlete;
        protected Label lbGuiaAmericana;
        protected TextBox txtGuiaAmericana;
        protected Label lbEntradaParcial;
        protected CheckBox chkEntradaParcial;
        protected Label lbObservaciones;
        protected TextBox Ed_Obs;
        protected Label lblCompex;
        protected CheckBox ChkCompex;
        protected ImageButton imgRegresa;
        protected ImageButton imgGuarda;
        protected ImageButton imgPartidas;
        /// <summary>
        /// Filled by oMensajes.Descripciones on every load. oMensajes.Aviso looks up message keys
        /// such as Err_PO or Err_Ok in this list, so it must be filled before any handler shows a
        /// message.
        /// </summary>
        protected DropDownList CBO_Mensajes;

        /// <summary>
        /// Holds the text of the OND lookup query built in the save handler.
        /// </summary>
        string strsql = "";
        /// <summary>
        /// Gets its DataBase and Servidor from Session at the start of Page_Load. Its
        /// Sentencia/BuscaInfo/Ejecuta calls depend on those being set first.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();
        clsMensajes oMensajes = new clsMensajes();
        /// <summary>
        /// Server and base names used by every lookup and save call. Since they are re-read from
        /// Session on each request, a change to the Session values takes effect on the next
        /// postback.
        /// </summary>
        string lsServidor;
        string lsBase;
        string lsIdPersona;
        /// <summary>
        /// Either "EDIT" or "INSERT" as read from Session. The save handler reads Session["Accion"]
        /// directly, because it changes that entry after an insert.
        /// </summary>
        string lsAccion;
        /// <summary>
        /// Id of the order being edited, trimmed. It is empty for a new order, and the save handler
        /// then turns it into "0" as the first argument of the stored procedure.
        /// </summary>
        string lsOrden;
        /// <summary>
        /// Entity id concatenated without quotes into the incidence list query and the
        /// incidence-generation call, so it must be numeric text.
        /// </summary>
        string lsEntidad;
        /// <summary>
        /// Result of the OND lookup; only its first table's row count is checked.
        /// </summary>
        System.Data.DataSet ds;
        /// <summary>
        /// Declared here, but the code reads the incidence from Ed_Incidencia and
        /// Session["Id_Incidencia"].
        /// </summary>
        string lsIncidencia;
        //***************************************************************************************
        protected void Page_Load(object sender, EventArgs e)
        {
            // Session keys are case-insensitive in ASP.NET, so "sbase" and "sBase" name the same
            // entry, as do "sservidor" and "sServidor".
            oPers.DataBase = Session["sbase"].ToString(); oPers.Servidor = Session["sservidor"].ToString();

            lsServidor = Session["sServidor"].ToString();
            lsBase = Session["sBase"].ToString();
            lsIdPersona = Session["Id_persona"].ToString();
            lsAccion = Session["Accion"].ToString();
            // Trimmed so that a value of only spaces counts as empty in the redirect check below.
            lsOrden = Session["Id_OrdenEntrada"].ToString().Trim();
            lsEntidad = Session["Entidad"].ToString().Trim();

            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_OrdenEntradaCabEdit";
            // Runs on postbacks as well as the first load, so message lookups in the click
            // handlers always find their keys.
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

            // EDIT with no order id cannot load anything, so the user goes back to the list.
            // Response.Redirect with one argument ends the request, so the rest of Page_Load does
            // not run.
            if ((lsOrden == "") & (lsAccion == "EDIT"))
            {
                Response.Redirect("FH_OrdenEntradaCab.aspx");
            }
            //condicion CANCELADA y edit=guarda=deshabilitado
            if ((Session["StatusAsn"].ToString().Trim() == "CANCELADA" ||
                Session["StatusAsn"].ToString().Trim() == "CANCELED")
                && lsAccion == "EDIT"){
                    imgGuarda.Visible = false;
                }

            // On postbacks the lists and their selections come back from view state, so the
            // queries run only once. Running them again would also overwrite what the user
            // selected.
            if (!IsPostBack)
            {
                // When an incidence was passed in from the list page, it is shown in the read-only
                // incidence box.
                if (Session["Id_Incidencia"] != null)
                {
                    Ed_Incidencia.Text = Session["Id_Incidencia"].ToString().Trim();

                }

                // Resets the OND flag for this visit to the page. The save handler sets it to 1
                // after a failed OND lookup so that the next save skips the lookup.
                Session.Add("OND", "0");

                // Every combo is filled before LLenaObjetos because that method selects items by
                // stored value. Selecting before the items exist would find nothing.
                LlenaComboEstatus();
                LlenaComboProcedimiento();
                LlenaComboCliente();
                LlenaComboProveedor();
                LlenaComboIncidencia();
                LlenaComboAlmacen();
                LlenaComboProcedencia();
                LlenaComboAduana();
                LlenaComboMoneda();
                LlenaComboIncoTerm();
                LlenaComboTransportista();
                // In EDIT mode, LLenaObjetos loads the stored header. The procedure and the
                // identifier are then locked, and the incidence picker and the generate button are
                // turned off, because an existing order keeps its incidence.
                if (lsAccion == "EDIT")
                {
                    LLenaObjetos();
                    cmbProcedimiento.Enabled = false;
                    Ed_Identificador.Enabled = false;
                    cmbIncidencia.Visible = false;
                    imgGeneraServicio.Enabled = false;
                }
            }

            // Evaluated on every request from the action read at the top. After a successful
            // insert, the save handler also sets the button visible, because this code already ran
            // with the old action.
            if (lsAccion == "EDIT")
            {
                imgPartidas.Visible = true;
            }
            else
            {
                imgPartidas.Visible = false;
            }
            #region Seleccion de idioma

            // Repeats the culture setup of InitializeCulture. The thread culture decides how
            // DateTime.Parse in the save handler reads the date-picker text, as day-first or
            // month-first.
            string Lenguaje = Session["lang"].ToString();
            if (Lenguaje != null)
            {
                if (Session["lang"] == null)
                    Session.Add("lang",Lenguaje);
                if (Lenguaje != "") //Si va vacio carga el del browser x default
                {
                    try
                    {
                        // The UI culture accepts a neutral name such as "es".
                        // CreateSpecificCulture turns a neutral name into a full culture, so
                        // number and date formatting always have a region.
                        System.Threading.Thread.CurrentThread.CurrentUICulture =
                                        new CultureInfo(Lenguaje);
                        System.Threading.Thread.CurrentThread.CurrentCulture =
                            CultureInfo.CreateSpecificCulture(Lenguaje);
                    }
                    catch
                    {
                        // An unknown culture name makes the CultureInfo constructor throw. The
                        // user gets a message and the thread keeps its current culture.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }

            #endregion
        }
        //****************************************************************************************
        protected override void InitializeCulture()
        {
            #region Seleccion de idioma

            // ASP.NET calls InitializeCulture before the controls are created and before postback
            // data and events are handled. The culture set here therefore applies to the whole
            // request, including the click handlers.
            string Lenguaje = Session["lang"].ToString();
            if (Lenguaje != null)
            {
                if (Lenguaje != "") //Si va vacio carga el del browser x default
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture =
                                        new CultureInfo(Lenguaje);
                        System.Threading.Thread.CurrentThread.CurrentCulture =
                            CultureInfo.CreateSpecificCulture(Lenguaje);
                    }
                    catch
                    {
                        // Same handling as in Page_Load: on an unknown name the culture stays
                        // unchanged and a message is shown.
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
            #endregion
        }
        //*****************************************************************************************
        protected override void OnInit(EventArgs e)
        {
            // The three image-button handlers must be attached before base.OnInit continues the
            // page life cycle, so that their postback events reach them.
            InitializeComponent();
            base.OnInit(e);
        }
        //*******************************************************************************************
        private void InitializeComponent()
        {
            this.imgGeneraServicio.Click += new System.Web.UI.ImageClickEventHandler(this.imgGeneraServicio_Click);
            this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
            this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);

        }
        //*******************************************************************************************
        private static string Comillas(string valor)
        {
            // Doubles each single quote so the text can sit inside a quoted SQL literal built by
            // string concatenation; null becomes an empty string. Example: O'Neil becomes O''Neil.
            // Numeric fields and combo values are not passed through it.
            return valor == null ? "" : valor.Replace("'", "''");
        }
        //*******************************************************************************************
        private void LlenaComboIncoTerm()
        {
            // The union adds a placeholder row with value -1 and text 'Sel.'. LLenaObjetos skips
            // -1 and 0 when it restores a stored incoterm, so the placeholder stays selected for
            // orders without one.
            string lsSql = "select ID_TerminoComerNeg,inct_Descripcion from FH_Gestion..FH_InCoTerm with (nolock) ";
            lsSql = lsSql + " union select -1,'Sel.'";

            cmbIncoterm.DataTextField = "inct_Descripcion";
            cmbIncoterm.DataValueField = "ID_TerminoComerNeg";
            cmbIncoterm.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", lsSql).DefaultView;
            // this.DataBind binds the whole page's control tree, not only this combo. Every list
            // that was given a DataSource earlier in this request is bound again with each such
            // call.
            this.DataBind();
        }
        //*******************************************************************************************
        private void LlenaComboMoneda()
        {
            // The description is right-trimmed so that padded values do not show trailing spaces
            // in the list.
            string lsSql = "select Id_Moneda,rtrim(Mon_Descripcion) as Mon_Descripcion from FH_Gestion..Fh_moneda with (nolock) ";
            lsSql = lsSql + " union select -1,'Sel.'";

            cmbMoneda.DataTextField = "Mon_Descripcion";
            cmbMoneda.DataValueField = "Id_Moneda";
            // The same query runs twice, once per combo, so the invoice currency list and the
            // freight currency list always hold the same items, including the -1 placeholder.
            cmbMoneda.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", lsSql).DefaultView;
            // Both currency combos call their own DataBind instead of binding the whole page.
            cmbMoneda.DataBind();

            cmbMonedaFlete.DataTextField = "Mon_Descripcion";
            cmbMonedaFlete.DataValueField = "Id_Moneda";
            cmbMonedaFlete.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", lsSql).DefaultView;
            cmbMonedaFlete.DataBind();
        }
        //*******************************************************************************************
        private void LlenaComboProcedimiento()
        {
            string strSql;
            // Only "es-MX" gets the Spanish name column. Any other language aliases the English
            // column to Pro_Nombre, so the same DataTextField works in both cases. There is no
            // placeholder row, so the first procedure is selected by default; the save handler
            // treats value "14" specially.
            if (Session["Lang"].ToString() == "es-MX")
            {
                strSql = "select Id_procedimiento,Pro_Nombre from FH_Gestion..Fh_Procedimiento with (nolock) Where Pro_Tipo = 'E'";
            }
            else strSql = "select Id_procedimiento,Pro_Nombre_en_us Pro_Nombre from FH_Gestion..Fh_Procedimiento with (nolock) Where Pro_Tipo = 'E'";

            cmbProcedimiento.DataTextField = "Pro_Nombre";
            cmbProcedimiento.DataValueField = "Id_procedimiento";
            cmbProcedimiento.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", strSql).DefaultView;
            this.DataBind();
        }
        //*********************************************************************************************
        private void LlenaComboTransportista()
        {
            // The carrier table is read from the FHL database with a '-1' placeholder. The save
            // handler passes the selected value unquoted, so the placeholder reaches the stored
            // procedure as -1.
            string strSql = "select id_carrier, car_descripcion from carrier with (nolock) union Select '-1','Sel.'";

            cboTransportista.DataTextField = "car_descripcion";
            cboTransportista.DataValueField = "id_carrier";
            cboTransportista.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FHL", strSql).DefaultView;
            this.DataBind();
        }
        //*********************************************************************************************
        private void LlenaComboAduana()
        {
            // The customs office placeholder is '-1'. LLenaObjetos restores a stored office by
            // setting SelectedValue inside a try block, so an unknown value leaves the current
            // selection.
            string strSql = "select ID_Aduana,Adu_Nombre from FH_Aduana with(nolock) union Select '-1','Sel.'";

            cmbAduana.DataTextField = "Adu_Nombre";
            cmbAduana.DataValueField = "ID_Aduana";
            cmbAduana.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", strSql).DefaultView;
            this.DataBind();
        }
        //*******************************************************************************************
        private void LlenaComboProcedencia()
        {
            // Only shipment types with te_tipo = 3 are offered as origins, with a '-1'
            // placeholder.
            string strSql = "SELECT id_TipoEnvio,Te_descripcion FROM fhl..tipodeenvio with (nolock) where te_tipo=3 union Select '-1','Sel.'";

            cmbProcedencia.DataTextField = "Te_descripcion";
            cmbProcedencia.DataValueField = "id_TipoEnvio";
            cmbProcedencia.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FHL", strSql).DefaultView;
            this.DataBind();
        }
        //********************************************************************************************
        private void LlenaComboAlmacen()
        {
            string strSql;

            // Three cases. With no GlAlmacen entry, or an empty one, every active warehouse is
            // listed. A non-empty value limits the list to the ids inside it.
            if (Session["GlAlmacen"] == null)
            {
                strSql = "select Almacen,rtrim(isnull(Descripcion,''))+' '+rtrim(isnull(ciudad,'')) as descripcion  from " + lsBase + "..Almacen with (nolock) Where Status = 'ACTIVO'";
            }
            else
            {
                if (Session["GlAlmacen"].ToString().Trim().Length > 0)
                {
                    // GlAlmacen is expected to carry one wrapping character at each end. The two
                    // Substring calls drop the first and last characters. Example: "(1,3,7)"
                    // becomes "1,3,7)" after Substring(1), then Substring(0, 7 - 2) gives "1,3,7",
                    // which fills the IN list.
                    strSql = "select Almacen,rtrim(isnull(Descripcion,''))+' '+rtrim(isnull(ciudad,'')) as descripcion from " + lsBase
                            + "..Almacen with (nolock) Where Status = 'ACTIVO' and almacen in ("
                            + Session["glalmacen"].ToString().Trim().Substring(1).Substring(0, Session["glalmacen"].ToString().Trim().Length - 2) + ")";
                }
                else
                {
                    strSql = "select Almacen,rtrim(isnull(Descripcion,''))+' '+rtrim(isnull(ciudad,'')) as descripcion from " + lsBase + "..Almacen with (nolock) Where Status = 'ACTIVO' ";
                }
            }

            cmbAlmacen.DataTextField = "Descripcion";
            cmbAlmacen.DataValueField = "Almacen";
            // The warehouse query names lsBase in the SQL text, so it reads that base's Almacen
            // table even though the call is given "FH_Gestion".
            cmbAlmacen.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", strSql).DefaultView;
            this.DataBind();
            // After binding, the second warehouse in query order is preselected when there are two
            // or more. With exactly one warehouse, that one is preselected. LLenaObjetos replaces
            // this choice in EDIT mode.
            cmbAlmacen.ClearSelection();
            if (cmbAlmacen.Items.Count > 1) cmbAlmacen.Items[1].Selected = true;
            else cmbAlmacen.Items[0].Selected = true;
        }
        //********************************************************************************************
        private void LlenaComboEstatus()
        {
            string strSql;
            // Unlike the procedure combo, this one tests for "en-US" (trimmed). Any other
            // language, Spanish included, gets Est_Nombre, and only the statuses with ids 1 and 2
            // are offered.
            if (Session["Lang"].ToString().Trim() == "en-US")
            {
                strSql = "select Id_estatus,Est_Nombre_ES_US  as Est_Nombre from FH_Gestion..Fh_estatus with (nolock) Where Id_estatus in (1,2)";
            }
            else
                strSql = "select Id_estatus,Est_Nombre  from FH_Gestion..Fh_estatus  with (nolock) Where Id_estatus in (1,2)";

            cmbEstatus.DataTextField = "Est_Nombre";
            cmbEstatus.DataValueField = "Id_estatus";
            cmbEstatus.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", strSql).DefaultView;
            this.DataBind();

        }
        //*********************************************************************************************
        private void LlenaComboCliente()
        {
            // Customers are rows of cliente with tipocliente 5, read from lsBase. The union adds a
            // blank row with value 0, and sorting by name puts the blank first. The save handler
            // refuses to save while the value is "0".
            string strSql = "select  Cliente,RazonSocial from cliente  with (nolock) where tipocliente = 5  Union Select 0,'' order by razonsocial";

            cmbCliente.DataTextField = "RazonSocial";
            cmbCliente.DataValueField = "Cliente";
            cmbCliente.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, strSql).DefaultView;
            this.DataBind();
        }
        //*********************************************************************************************
        private void LlenaComboProveedor()
        {
            // Suppliers come from the same table with tipocliente 20 and the same blank 0 row.
            // Unlike the customer, a supplier of 0 is not rejected on save and is passed to the
            // stored procedure as 0.
            string strSql = "select  Cliente,RazonSocial from cliente  with (nolock) where tipocliente = 20  Union Select 0,'' order by razonsocial";

            cmbProveedor.DataTextField = "RazonSocial";
            cmbProveedor.DataValueField = "Cliente";
            cmbProveedor.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, strSql).DefaultView;
            this.DataBind();
        }
        //*******************************************************************************************
        private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Holds the result of the save call. Processed orders count a positive result as
            // saved, while the full save path treats 0 as success.
            int res;
            int iParcial = 0;
            int iCompex = 0;
            string lsCommand, lsConn, lsOrdenEntrada = "";

            #region Validación OND

            // Procedure "14" needs a matching OND shipment before saving. The lookup runs only
            // while the session flag is still "0".
            if (cmbProcedimiento.SelectedValue == "14")
            {
                if (Session["OND"].ToString() == "0")
                {
                    // Joins the 3B11 header to the 3B3 header on the order number. It looks for a
                    // row whose order number equals the reference typed in Ed_Referencia and whose
                    // ship code is 'OND'.
                    strsql = "select onc.id_incidencia,ond.c3b3_sshshipcode from b2b_3b11cab onc ";
                    strsql += "inner join b2b_3b3cab ond on ond.c3b3_ssHorderNumber=onc.c3b11_sohordernumber ";
                    strsql = strsql + "where onc.c3b11_sohordernumber='" + Comillas(Ed_Referencia.Text) + "' and ond.c3b3_sshshipcode='OND'";
                    oPers.Sentencia = strsql;
                    ds = oPers.BuscaInfo();
                    // A matching row lets the save go on to the normal validations below.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                    }
                    else
                    {
                        // With no match, a notice is sent with the reference and "Devolucion", and
                        // the user is told. The flag is then set to 1 and the save stops. Example:
                        // the first click stops here, the second click finds the flag no longer
                        // "0" and goes on to save.
                        oPers.EnviaMensaje(Ed_Referencia.Text, "Devolucion");
                        oPers.ShowMessage("No se encontro registro de OND", this);
                        Session["OND"] = 1;
                        return;
                    }
                }
            }

            #endregion

            #region Validaciones

            // An if/else-if chain: a missing reference, then a blank customer (value "0"), each
            // shows one message and saves nothing. Only the final else goes on to the other checks
            // and the save.
            if(Ed_Referencia.Text.Trim()=="")
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_PO",CBO_Mensajes), this);
            }
            else if (cmbCliente.SelectedValue.ToString().Trim()=="0")
            {
                 oPers.ShowMessage(oMensajes.Aviso("Err_Proveedor",CBO_Mensajes), this);
            }
            else
            {
                // This unbraced if governs only the invoice check below. The invoice number is
                // required for every base except the one named here, and for that base only when
                // warehouse "1" is selected. Example: that base with warehouse "2" may save
                // without an invoice.
                if (Session["sBase"].ToString() != "FH_GALROLOR" || (Session["sBase"].ToString() == "FH_GALROLOR" && cmbAlmacen.SelectedValue == "1"))
                if (Ed_Documento.Text.Trim()=="")
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_NumFactura",CBO_Mensajes), this);
                    return;
                }

                // && binds tighter than ||, so the test reads (neither named base) OR (the second
                // named base with warehouse "1"). The control number is therefore never required
                // for the first named base, and for the second only with warehouse "1".
                if (Session["sBase"].ToString() != "FH_Dalrotro" && Session["sBase"].ToString() != "FH_GALROLOR"
                    || (Session["sBase"].ToString() == "FH_GALROLOR" && cmbAlmacen.SelectedValue == "1"))
                {
                    if (Ed_NumeroControl.Text.Trim()=="")
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_NumControl",CBO_Mensajes), this);
                        return;
                    }
                }

                // One base requires both the total freight cost and the number of freight
                // invoices. For the others, blank values are defaulted below.
                if (Session["sBase"].ToString() == "FH_GALDEVIA")
                {
                    if (ed_CostoTotalFlete.Text.Trim() == "")
                    {
                        oPers.ShowMessage("Ingrese el Costo Total Flete", this);
                        return;
                    }

                    if (ed_TotalFacturasFlete.Text.Trim() == "")
                    {
                        oPers.ShowMessage("Ingrese el Numero total de Facturas por Flete ", this);
                        return;
                    }
                }

                // Blank numeric fields become "0" because several of them are concatenated
                // unquoted into the procedure call. An empty value there would leave two commas in
                // a row. The default is also written back, so the user sees it.
                if (ed_TotalFacturasFlete.Text.Trim().Length == 0)
                {
                    ed_TotalFacturasFlete.Text = "0";
                }

                if (txtPesoTotal.Text.Trim().Length == 0)
                {
                    txtPesoTotal.Text = "0";
                }
                else
                {
                    // The weight is only checked when something was typed. A blank weight has
                    // already become "0".
                    if (!oPers.IsNumeric(txtPesoTotal.Text))
                    {
                        oPers.ShowMessage("Peso invalido", this);
                        return;
                    }
                }

                // A blank guide number becomes a single space, so a non-empty quoted value is
                // always sent.
                if (txtGuiaAmericana.Text.Trim().Length == 0) txtGuiaAmericana.Text = " ";
                #endregion

                // A new order has no id yet, so "0" goes as the first procedure argument.
                if (lsOrden.Trim() == "")
                {
                    lsOrden = "0";
                }

                if (ed_ValorFactura.Text.Trim().Length == 0)
                {
                    ed_ValorFactura.Text = "0";
                }

                if (ed_TipoCambio.Text.Trim().Length == 0)
                {
                    ed_TipoCambio.Text = "0";
                }

                #region Si ya ha sido procesada
                // A processed order, in either language, only has its Compex flag updated. Every
                // other field on the form is ignored on save.
                if (Session["StatusAsn"].ToString().Trim() == "PROCESADA" || Session["StatusAsn"].ToString().Trim() == "PROCESSED")
                {
                    #region Valores

                    iCompex = ChkCompex.Checked ? 1 : 0;

                    #endregion

                    #region Codigo Update Sp

                    long lIncidencia;
                    // The incidence text must parse as a whole number, with invariant culture and
                    // surrounding spaces allowed. Formatting it again yields plain digits, so only
                    // digits reach the exec text. Example: " 123 " is sent as 123. Text that does
                    // not parse skips the call and reports "not saved".
                    if (long.TryParse(Ed_Incidencia.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out lIncidencia))
                    {
                        oPers.Sentencia = "exec sp_webActualizaOrdenEntradaCompexProcesada " + lIncidencia.ToString(CultureInfo.InvariantCulture)
                                            + "," + iCompex;
                        res = oPers.Ejecuta();
                    }
                    else
                    {
                        res = 0;
                    }

                    // Here a positive result from oPers.Ejecuta counts as saved.
                    if (res > 0)
                    {
                        oPers.ShowMessage("Datos Guardados", this);
                    }
                    else
                    {
                        oPers.ShowMessage("No se Guardaron los Datos", this);
                    } 
                    #endregion
                }
                else
                #endregion
                {
                    
                    #region Valores

                    // The check boxes go to the procedure as 1 or 0.
                    iParcial = chkEntradaParcial.Checked ? 1 : 0;
                    iCompex = ChkCompex.Checked ? 1 : 0;

                    // The freight cost is defaulted only on this path, since processed orders
                    // never send it.
                    if (ed_CostoTotalFlete.Text.Trim().Length == 0) ed_CostoTotalFlete.Text = "0";

                    // These three values are concatenated unquoted, so they must be numeric by
                    // oPers.IsNumeric before the call is built.
                    if (!oPers.IsNumeric(ed_ValorFactura.Text) || !oPers.IsNumeric(ed_TipoCambio.Text) || !oPers.IsNumeric(ed_CostoTotalFlete.Text))
                    {
                        oPers.ShowMessage("Valor numerico invalido", this);
                        return;
                    }

                    // Each date stays an empty string when its picker is blank, so the procedure
                    // receives '' for it. lsFechaLlegadaFonteras holds the Laredo picker's date.
                    string lsFechaFactura, lsFechaLlegadaMexico, lsFechaLlegadaFonteras, lsFechaLlegadaAlmacen,
                        lsFechaPedimento;
                    lsFechaFactura = "";
                    lsFechaLlegadaMexico = "";
                    lsFechaLlegadaFonteras = "";
                    lsFechaLlegadaAlmacen = "";
                    lsFechaPedimento = "";

                    // Each picker's text is parsed with the current thread culture and rebuilt as
                    // year, two-digit month and two-digit day. Example: month 3 and day 5 give the
                    // year followed by 0305. Text that DateTime.Parse cannot read throws
                    // FormatException.
                    if (((TextBox)dtFechaFactura).Text.Trim().Length > 0)
                        lsFechaFactura = DateTime.Parse(((TextBox)dtFechaFactura).Text).Year.ToString() +
                            (DateTime.Parse(((TextBox)dtFechaFactura).Text).Month.ToString().PadLeft(2, '0')) +
                            (DateTime.Parse(((TextBox)dtFechaFactura).Text).Day.ToString().PadLeft(2, '0'));
                    if (((TextBox)dtFechaLlegadaMexico).Text.Trim().Length > 0)
                        lsFechaLlegadaMexico = DateTime.Parse(((TextBox)dtFechaLlegadaMexico).Text).Year.ToString() +
                            (DateTime.Parse(((TextBox)dtFechaLlegadaMexico).Text).Month.ToString().PadLeft(2, '0')) +
                            (DateTime.Parse(((TextBox)dtFechaLlegadaMexico).Text).Day.ToString().PadLeft(2, '0'));
                    if (((TextBox)dtFechaLlegadaLaredo).Text.Trim().Length > 0)
                        lsFechaLlegadaFonteras = DateTime.Parse(((TextBox)dtFechaLlegadaLaredo).Text).Year.ToString() +
                            (DateTime.Parse(((TextBox)dtFechaLlegadaLaredo).Text).Month.ToString().PadLeft(2, '0')) +
                            (DateTime.Parse(((TextBox)dtFechaLlegadaLaredo).Text).Day.ToString().PadLeft(2, '0'));
                    if (((TextBox)dtFechaLlegadaAlmacen).Text.Trim().Length > 0)
                        lsFechaLlegadaAlmacen = DateTime.Parse(((TextBox)dtFechaLlegadaAlmacen).Text).Year.ToString() +
                            (DateTime.Parse(((TextBox)dtFechaLlegadaAlmacen).Text).Month.ToString().PadLeft(2, '0')) +
                            (DateTime.Parse(((TextBox)dtFechaLlegadaAlmacen).Text).Day.ToString().PadLeft(2, '0'));
                    if (((TextBox)FechaPedimento).Text.Trim().Length > 0)
                        lsFechaPedimento = DateTime.Parse(((TextBox)FechaPedimento).Text).Year.ToString() +
                            (DateTime.Parse(((TextBox)FechaPedimento).Text).Month.ToString().PadLeft(2, '0')) +
                            (DateTime.Parse(((TextBox)FechaPedimento).Text).Day.ToString().PadLeft(2, '0'));

                    #endregion

                    #region Codigo Update
                    // The argument list is positional and differs at its tail between this base
                    // and the others. This base sends compex unquoted, then the customs entry
                    // date, customs office and warehouse arrival date. The other bases quote
                    // compex and send the Laredo date, warehouse date, customs office, customs
                    // entry date and freight invoice count, in that order.
                    if (Session["sBase"].ToString() == "FH_GALROLOR")
                    {

                        #region Cuando no hay avisos de entradas

                        // INSERT passes 0 in the incidence position, while the edit branch passes
                        // Session["Id_Incidencia"]. The INSERT branch also trims the document,
                        // control, customs entry and sales order texts, which the edit branch
                        // sends untrimmed.
                        if (Session["Accion"].ToString() == "INSERT")
                        {

                            // The procedure is called by position only. Any change to its
                            // parameter order must be matched here and in the three sibling calls
                            // below, because each call builds its own copy of the list.
                            res = principal.SSQL(lsServidor, lsBase, " Sp_WebOrdenEntradaCabEdit "
                                                                        + lsOrden
                                                                        + ","
                                                                        + cmbProcedimiento.SelectedValue.ToString()
                                                                        + " ,"
                                                                        + cmbEstatus.SelectedValue.ToString()
                                                                        + ","
                                                                        + lsIdPersona
                                                                        + ",'"
                                                                        + Comillas(Ed_Identificador.Text.Trim().ToUpper())
                                                                        + "','"
                                                                        + Comillas(Ed_Referencia.Text.Trim().ToUpper())
                                                                        + "','"
                                                                        + Comillas(Ed_Obs.Text.Trim().ToUpper())
                                                                        + "',"
                                                                        + cmbCliente.SelectedValue.ToString()
                                                                        + ",0,'"
                                                                        + Comillas(Ed_Documento.Text.Trim())
                                                                        + "',"
                                                                        + cmbAlmacen.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + Comillas(Ed_NumeroControl.Text.Trim())
                                                                        + "','"
                                                                        + Comillas(Ed_NoPedimento.Text.Trim())
                                                                        + "','"
                                                                        + lsFechaFactura
                                                                        + "',"
                                                                        + ed_ValorFactura.Text.Trim()
                                                                        + ","
                                                                        + cmbMoneda.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + lsFechaLlegadaMexico
                                                                        + "',"
                                                                        + cmbIncoterm.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + Comillas(Ed_SalesOrder.Text.Trim())
                                                                        + "',"
                                                                        + ed_TipoCambio.Text
                                                                        + ","
                                                                        + cboTransportista.SelectedValue.ToString()
                                                                        + ","
                                                                        + cmbProveedor.SelectedValue.ToString()
                                                                        + ","
                                                                        + cmbProcedencia.SelectedValue.ToString()
                                                                        + ","
                                                                        + ed_CostoTotalFlete.Text.Trim()
                                                                        + ","
                                                                        + cmbMonedaFlete.SelectedValue.ToString()
                                                                        + ","
                                                                        + iParcial.ToString()
                                                                        + ","
                                                                        + txtPesoTotal.Text
                                                                        + ",'"
                                                                        + Comillas(txtGuiaAmericana.Text)
                                                                        + "',0,"
                                                                        + iCompex.ToString()
                                                                        + ",'"
                                                                        + lsFechaPedimento
                                                                        + "','"
                                                                        + cmbAduana.SelectedValue.ToString()
                                                                        + "','"
                                                                        + lsFechaLlegadaAlmacen.ToString().Trim()
                                                                        + "'");
                        }

                        #endregion

                        #region Sumar Avisos

                        else
                        {
                            // The existing order is identified by lsOrden and by the incidence
                            // kept in Session. The session value is concatenated unquoted, so it
                            // must be numeric text for the call to parse.
                            res = principal.SSQL(lsServidor, lsBase, " Sp_WebOrdenEntradaCabEdit "
                                                                        + lsOrden
                                                                        + ","
                                                                        + cmbProcedimiento.SelectedValue.ToString()
                                                                        + " ,"
                                                                        + cmbEstatus.SelectedValue.ToString()
                                                                        + ","
                                                                        + lsIdPersona
                                                                        + ",'"
                                                                        + Comillas(Ed_Identificador.Text.Trim().ToUpper())
                                                                        + "','"
                                                                        + Comillas(Ed_Referencia.Text.Trim().ToUpper())
                                                                        + "','"
                                                                        + Comillas(Ed_Obs.Text.Trim().ToUpper())
                                                                        + "',"
                                                                        + cmbCliente.SelectedValue.ToString()
                                                                        + ","
                                                                        + Session["Id_Incidencia"].ToString().Trim()
                                                                        + ",'"
                                                                        + Comillas(Ed_Documento.Text)
                                                                        + "',"
                                                                        + cmbAlmacen.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + Comillas(Ed_NumeroControl.Text)
                                                                        + "','"
                                                                        + Comillas(Ed_NoPedimento.Text)
                                                                        + "','"
                                                                        + lsFechaFactura
                                                                        + "',"
                                                                        + ed_ValorFactura.Text
                                                                        + ","
                                                                        + cmbMoneda.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + lsFechaLlegadaMexico
                                                                        + "',"
                                                                        + cmbIncoterm.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + Comillas(Ed_SalesOrder.Text)
                                                                        + "',"
                                                                        + ed_TipoCambio.Text
                                                                        + ","
                                                                        + cboTransportista.SelectedValue.ToString()
                                                                        + ","
                                                                        + cmbProveedor.SelectedValue.ToString()
                                                                        + ","
                                                                        + cmbProcedencia.SelectedValue.ToString()
                                                                        + ","
                                                                        + ed_CostoTotalFlete.Text
                                                                        + ","
                                                                        + cmbMonedaFlete.SelectedValue.ToString()
                                                                        + ","
                                                                        + iParcial.ToString()
                                                                        + ","
                                                                        + txtPesoTotal.Text
                                                                        + ",'"
                                                                        + Comillas(txtGuiaAmericana.Text)
                                                                        + "',0,"
                                                                        + iCompex.ToString()
                                                                        + ",'"
                                                                        + lsFechaPedimento
                                                                        + "','"
                                                                        + cmbAduana.SelectedValue.ToString()
                                                                        + "','"
                                                                        + lsFechaLlegadaAlmacen.ToString().Trim()
                                                                        + "'");
                        }

                        #endregion
                    }
                        #region Otras Cuentas
                    else
                    {
                        #region Cuando no hay avisos de entradas

                        // Same INSERT/edit split as above for every base except the first named
                        // one, with the longer tail that adds the Laredo date and the freight
                        // invoice count.
                        if (Session["Accion"].ToString() == "INSERT")
                        {

                            // Order id, procedure and status lead the list, then person,
                            // identifier, reference and notes. The invoice, warehouse, customs,
                            // currency, incoterm, carrier, supplier, origin and freight values
                            // follow, with the date and flag tail last.
                            res = principal.SSQL(lsServidor, lsBase, " Sp_WebOrdenEntradaCabEdit "
                                                                        + lsOrden.ToString().Trim()
                                                                        + ","
                                                                        + cmbProcedimiento.SelectedValue.ToString()
                                                                        + " ,"
                                                                        + cmbEstatus.SelectedValue.ToString().Trim()
                                                                        + ","
                                                                        + lsIdPersona
                                                                        + ",'"
                                                                        + Comillas(Ed_Identificador.Text.Trim().ToUpper())
                                                                        + "','"
                                                                        + Comillas(Ed_Referencia.Text.Trim().ToUpper())
                                                                        + "','"
                                                                        + Comillas(Ed_Obs.Text.Trim().ToUpper())
                                                                        + "',"
                                                                        + cmbCliente.SelectedValue.ToString()
                                                                        + ",0,'"
                                                                        + Comillas(Ed_Documento.Text.Trim())
                                                                        + "',"
                                                                        + cmbAlmacen.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + Comillas(Ed_NumeroControl.Text.Trim())
                                                                        + "','"
                                                                        + Comillas(Ed_NoPedimento.Text.Trim())
                                                                        + "','"
                                                                        + lsFechaFactura
                                                                        + "',"
                                                                        + ed_ValorFactura.Text.Trim()
                                                                        + ","
                                                                        + cmbMoneda.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + lsFechaLlegadaMexico
                                                                        + "',"
                                                                        + cmbIncoterm.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + Comillas(Ed_SalesOrder.Text.Trim())
                                                                        + "',"
                                                                        + ed_TipoCambio.Text
                                                                        + ","
                                                                        + cboTransportista.SelectedValue.ToString()
                                                                        + ","
                                                                        + cmbProveedor.SelectedValue.ToString()
                                                                        + ","
                                                                        + cmbProcedencia.SelectedValue.ToString()
                                                                        + ","
                                                                        + ed_CostoTotalFlete.Text.Trim()
                                                                        + ","
                                                                        + cmbMonedaFlete.SelectedValue.ToString()
                                                                        + ","
                                                                        + iParcial.ToString()
                                                                        + ","
                                                                        + txtPesoTotal.Text
                                                                        + ",'"
                                                                        + Comillas(txtGuiaAmericana.Text.ToString().Trim())
                                                                        + "',0,'"
                                                                        + iCompex.ToString().Trim()
                                                                        + "','"
                                                                        + lsFechaLlegadaFonteras.ToString().Trim()
                                                                        + "','"
                                                                        + lsFechaLlegadaAlmacen.ToString().Trim()
                                                                        + "','"
                                                                        + cmbAduana.SelectedValue.ToString().Trim()
                                                                        + "','"
                                                                        + lsFechaPedimento
                                                                        + "','"
                                                                        + Comillas(ed_TotalFacturasFlete.Text.ToString().Trim())
                                                                        + "'");
                        }

                        #endregion

                        #region Sumar Avisos

                        else
                        {
                            // The edit form of the call for the other bases: it uses the session
                            // incidence in place of 0 and leaves several texts untrimmed.
                            res = principal.SSQL(lsServidor, lsBase, " Sp_WebOrdenEntradaCabEdit "
                                                                        + lsOrden
                                                                        + ","
                                                                        + cmbProcedimiento.SelectedValue.ToString()
                                                                        + " ,"
                                                                        + cmbEstatus.SelectedValue.ToString()
                                                                        + ","
                                                                        + lsIdPersona
                                                                        + ",'"
                                                                        + Comillas(Ed_Identificador.Text.Trim().ToUpper())
                                                                        + "','"
                                                                        + Comillas(Ed_Referencia.Text.Trim().ToUpper())
                                                                        + "','"
                                                                        + Comillas(Ed_Obs.Text.Trim().ToUpper())
                                                                        + "',"
                                                                        + cmbCliente.SelectedValue.ToString()
                                                                        + ","
                                                                        + Session["Id_Incidencia"].ToString().Trim()
                                                                        + ",'"
                                                                        + Comillas(Ed_Documento.Text)
                                                                        + "',"
                                                                        + cmbAlmacen.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + Comillas(Ed_NumeroControl.Text)
                                                                        + "','"
                                                                        + Comillas(Ed_NoPedimento.Text)
                                                                        + "','"
                                                                        + lsFechaFactura
                                                                        + "',"
                                                                        + ed_ValorFactura.Text
                                                                        + ","
                                                                        + cmbMoneda.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + lsFechaLlegadaMexico
                                                                        + "',"
                                                                        + cmbIncoterm.SelectedValue.ToString()
                                                                        + ",'"
                                                                        + Comillas(Ed_SalesOrder.Text)
                                                                        + "',"
                                                                        + ed_TipoCambio.Text
                                                                        + ","
                                                                        + cboTransportista.SelectedValue.ToString()
                                                                        + ","
                                                                        + cmbProveedor.SelectedValue.ToString()
                                                                        + ","
                                                                        + cmbProcedencia.SelectedValue.ToString()
                                                                        + ","
                                                                        + ed_CostoTotalFlete.Text
                                                                        + ","
                                                                        + cmbMonedaFlete.SelectedValue.ToString()
                                                                        + ","
                                                                        + iParcial.ToString()
                                                                        + ","
                                                                        + txtPesoTotal.Text
                                                                        + ",'"
                                                                        + Comillas(txtGuiaAmericana.Text)
                                                                        + "',0,'"
                                                                        + iCompex.ToString()
                                                                        + "','"
                                                                        + lsFechaLlegadaFonteras.ToString().Trim()
                                                                        + "','"
                                                                        + lsFechaLlegadaAlmacen.ToString().Trim()
                                                                        + "','"
                                                                        + cmbAduana.SelectedValue.ToString()
                                                                        + "','"
                                                                        + lsFechaPedimento
                                                                        + "','"
                                                                        + Comillas(ed_TotalFacturasFlete.Text.ToString().Trim())
                                                                        + "'");
                        }

                        #endregion
                    }
                        #endregion
                    #endregion

                    #region Validación del resultado del proceso
                    // principal.SSQL returns 0 on success here; any other value shows the save
                    // error.
                    if (res == 0)
                    {

                        // The procedure does not hand back the new id. It is taken as the highest
                        // order id for this person. Example: a person whose orders are 10 and 12
                        // who just inserted 15 gets 15.
                        if (Session["Accion"].ToString() == "INSERT")
                        {
                            lsConn = "user id=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";data source=" + lsServidor + " ;persist security info=True;initial catalog=" + lsBase + ";password=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
                            lsCommand = "select max(id_ordenentrada)id_ordenentrada from " + lsBase + "..ordenentrada where id_persona=" + lsIdPersona;
                            DataTable dtTable;

                            dtTable = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsCommand);

                            if (dtTable.Rows.Count > 0)
                            {
                                lsOrdenEntrada = dtTable.Rows[0]["id_ordenentrada"].ToString().Trim();
                            }

                            // Reads back the incidence and the order number given to the new row
                            // and shows them in the read-only boxes.
                            lsCommand = "select id_incidencia,oen_orden from " + lsBase + "..ordenentrada where id_ordenentrada=" + lsOrdenEntrada;
                            dtTable = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsCommand);
                            if (dtTable.Rows.Count > 0)
                            {
                                Ed_Incidencia.Text = dtTable.Rows[0]["id_incidencia"].ToString().Trim();
                                Ed_Orden.Text = dtTable.Rows[0]["oen_orden"].ToString().Trim();
                            }
                            // The new order is the one that a second save and its lines work on, as for an order chosen in the list.
                            Session["Id_OrdenEntrada"] = lsOrdenEntrada;
                            // Keeps the session in step with the new order, so the next request
                            // loads it like an order chosen in the list.
                            Session["Id_Incidencia"] = Ed_Incidencia.Text;
                            // One chained assignment sets both entries to the pending word in the
                            // session language. Since StatusAsn is then neither processed nor
                            // cancelled, the next save takes the full update path and the save
                            // button stays visible.
                            Session["EstatusEntrada"] = Session["StatusAsn"] = Session["lang"].ToString() == "es-MX" ? "PENDIENTE" : "PENDING";
                            // The selected warehouse and the trimmed reference of the new order
                            // are stored in Session alongside its status.
                            Session["AlmacenSCab"] = cmbAlmacen.SelectedValue;
                            Session["Oen_referencia"] = Ed_Referencia.Text.Trim();

                            oPers.ShowMessage(oMensajes.Aviso("Err_Ok",CBO_Mensajes), this);
                            // From now on the page works in EDIT mode. On the next request
                            // Page_Load reads the new id from Session into lsOrden, and saving
                            // goes through the update branch.
                            Session["Accion"] = "EDIT";
                            // Page_Load already hid this button using the old action, so it is
                            // shown here directly.
                            imgPartidas.Visible = true;
                        }
                        else
                        {
                            // Editing also ends in EDIT mode with the lines button shown, the same
                            // as after an insert.
                            oPers.ShowMessage(oMensajes.Aviso("Err_Ok", CBO_Mensajes), this);
                            Session["Accion"] = "EDIT";
                            imgPartidas.Visible = true;
                        }

                    }
                    else
                    {
                        oPers.ShowMessage(oMensajes.Aviso("err_DataSaving",CBO_Mensajes), this);
                    }
                    #endregion
                }
            }
        }
        //*********************************************************************************
        private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Redirect ends the request, so nothing is saved when going back to the list.
            Response.Redirect("FH_OrdenEntradaCab.aspx");
        }
        //*********************************************************************************
        private void LLenaObjetos()
        {
            System.Data.DataTable loDataTable;
            string lsConn, lsSql;
            // The Laredo and warehouse arrival labels are shown only when an existing order is
            // loaded.
            lblFechaLlegadaLaredo.Visible = true;
            lblFechaLlegadaAlmacen.Visible = true;
            lsConn = "user id=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";data source=" + lsServidor + " ;persist security info=True;initial catalog=" + lsBase + ";password=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            // The order id is concatenated unquoted, so lsOrden must be numeric text. Page_Load's
            // redirect guarantees it is not empty in EDIT mode.
            lsSql = " EXEC sp_FHL_OrdenEntradaCabConsulta " + lsOrden;
            loDataTable = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsSql);

            System.Web.UI.WebControls.ListItem item = null;

            // With no row returned, the controls keep the defaults set while the combos were
            // filled.
            if (loDataTable.Rows.Count > 0)
            {
                cmbProcedimiento.ClearSelection();
                // FindByValue returns null for a value that is not in the list. Here its result is
                // used directly, so the stored procedure must be one of the offered 'E'
                // procedures. Estatus, customer and the lookups further down check for null first.
                cmbProcedimiento.Items.FindByValue(loDataTable.Rows[0]["Id_Procedimiento"].ToString().Trim()).Selected = true;

                Ed_Orden.Text = loDataTable.Rows[0]["Oen_Orden"].ToString().Trim();
                Ed_Referencia.Text = loDataTable.Rows[0]["Oen_Referencia"].ToString().Trim();

                // The identifier is copied only when no incidence came from the list. Otherwise
                // Page_Load has already filled Ed_Incidencia from Session.
                if (Session["Id_Incidencia"].ToString() == "")
                {
                    Ed_Identificador.Text = loDataTable.Rows[0]["Inc_Identificador"].ToString().Trim();
                }

                cmbEstatus.ClearSelection();
                item = cmbEstatus.Items.FindByValue(loDataTable.Rows[0]["Id_Estatus"].ToString().Trim());
                if (item != null)
                    item.Selected = true;

                Ed_Obs.Text = loDataTable.Rows[0]["Oen_Observaciones"].ToString().Trim();
                Ed_Documento.Text = loDataTable.Rows[0]["Oen_Documento"].ToString().Trim();
                Ed_NumeroControl.Text = loDataTable.Rows[0]["Oen_NumeroControl"].ToString().Trim();

                item = cmbCliente.Items.FindByValue(loDataTable.Rows[0]["Cliente"].ToString().Trim());
                if (item != null)
                    item.Selected = true;

                Ed_NoPedimento.Text = loDataTable.Rows[0]["Oen_Pedimento"].ToString();
                ((TextBox)dtFechaFactura).Text = loDataTable.Rows[0]["Oen_FechaFactura"].ToString();
                ed_ValorFactura.Text = loDataTable.Rows[0]["Oen_ValorFactura"].ToString();

                // The placeholders -1 and 0 leave the "Sel." row selected. A DBNull value turns
                // into an empty string with ToString, so the inner DBNull test catches it.
                if (loDataTable.Rows[0]["Oen_Moneda"] != null)
                {
                    if ((loDataTable.Rows[0]["Oen_Moneda"].ToString() != "-1") && (loDataTable.Rows[0]["Oen_Moneda"].ToString() != "0"))
                    {
                        if (!(loDataTable.Rows[0]["Oen_Moneda"] == System.DBNull.Value))
                        {
                            cmbMoneda.ClearSelection();
                            // The stored currency must exist in Fh_moneda, because FindByValue's
                            // result is used directly.
                            cmbMoneda.Items.FindByValue(loDataTable.Rows[0]["Oen_Moneda"].ToString()).Selected = true;

                        }
                    }
                }

                ((TextBox)dtFechaLlegadaMexico).Text = loDataTable.Rows[0]["Oen_FechaLlegadaMexico"].ToString();
                ((TextBox)dtFechaLlegadaLaredo).Text = loDataTable.Rows[0]["Oen_FechaLlegadaLaredo"].ToString();
                ((TextBox)dtFechaLlegadaAlmacen).Text = loDataTable.Rows[0]["Oen_FechaLlegadaAlmacen"].ToString();


                // A missing column, or a customs office that is not in the list, makes these
                // assignments throw. Setting SelectedValue to an unknown value throws
                // ArgumentOutOfRangeException. The empty catch lets the rest of the load go on,
                // but whatever follows the failing line in this block is skipped.
                try
                {
                    ((TextBox)FechaPedimento).Text = loDataTable.Rows[0]["Oen_FechaPedimento"].ToString();
                    ed_TotalFacturasFlete.Text = loDataTable.Rows[0]["Oen_NumFacXFlete"].ToString();
                    cmbAduana.SelectedValue = loDataTable.Rows[0]["Oen_Aduana"].ToString();
                }
                catch { }
                // Same placeholder and DBNull handling as the currency above, applied to the
                // incoterm.
                if (loDataTable.Rows[0]["Oen_Incoterm"] != null)
                {
                    if ((loDataTable.Rows[0]["Oen_Incoterm"].ToString() != "-1") && (loDataTable.Rows[0]["Oen_Incoterm"].ToString() != "0"))
                    {
                        if (!(loDataTable.Rows[0]["Oen_Incoterm"] == System.DBNull.Value))
                        {
                            cmbIncoterm.ClearSelection();
                            cmbIncoterm.Items.FindByValue(loDataTable.Rows[0]["Oen_Incoterm"].ToString()).Selected = true;
                        }
                    }
                }

                // A null sales order leaves the box as it was instead of writing an empty string.
                if (!(loDataTable.Rows[0]["Oen_SalesOrdeNumber"] == System.DBNull.Value))
                    Ed_SalesOrder.Text = loDataTable.Rows[0]["Oen_SalesOrdeNumber"].ToString();

                cmbAlmacen.ClearSelection();
                // The stored warehouse must be among the items in cmbAlmacen, which GlAlmacen may
                // have limited, because FindByValue's result is used directly.
                cmbAlmacen.Items.FindByValue(loDataTable.Rows[0]["Almacen"].ToString().Trim()).Selected = true;

                ed_TipoCambio.Text = loDataTable.Rows[0]["oen_tipoCambio"].ToString();

                // For carrier, supplier, origin and freight currency, a null or unknown stored
                // value leaves the selection cleared. The list then shows its first item.
                if (!(loDataTable.Rows[0]["id_carrier"] == System.DBNull.Value))
                {
                    cboTransportista.ClearSelection();
                    item = cboTransportista.Items.FindByValue(loDataTable.Rows[0]["Id_Carrier"].ToString().Trim());
                    if (item != null)
                        item.Selected = true;
                }

                if (!(loDataTable.Rows[0]["id_proveedor"] == System.DBNull.Value))
                {
                    cmbProveedor.ClearSelection();
                    item = cmbProveedor.Items.FindByValue(loDataTable.Rows[0]["id_proveedor"].ToString().Trim());
                    if (item != null)
                        item.Selected = true;
                }

                if (!(loDataTable.Rows[0]["id_TipoEnvio"] == System.DBNull.Value))
                {
                    cmbProcedencia.ClearSelection();
                    item = cmbProcedencia.Items.FindByValue(loDataTable.Rows[0]["id_TipoEnvio"].ToString().Trim());
                    if (item != null)
                        item.Selected = true;
                }

                if (!(loDataTable.Rows[0]["id_DivisaFlete"] == System.DBNull.Value))
                {
                    cmbMonedaFlete.ClearSelection();
                    item = cmbMonedaFlete.Items.FindByValue(loDataTable.Rows[0]["id_DivisaFlete"].ToString().Trim());
                    if (item != null)
                        item.Selected = true;
                }

                // A null freight cost leaves the box empty. The save handler turns empty into "0".
                if (!(loDataTable.Rows[0]["Oen_CostoTotalFlete"] == System.DBNull.Value))
                {
                    ed_CostoTotalFlete.Text = loDataTable.Rows[0]["Oen_CostoTotalFlete"].ToString().Trim();
                }

                // bool.Parse needs the column text to read True or False, as a bit column's
                // ToString does. A numeric 1 or 0 would throw FormatException.
                if (!(loDataTable.Rows[0]["Oen_EsParcial"] == System.DBNull.Value))
                {
                    chkEntradaParcial.Checked = bool.Parse(loDataTable.Rows[0]["Oen_EsParcial"].ToString().Trim());
                }

                if (!(loDataTable.Rows[0]["Oen_Compex"] == System.DBNull.Value))
                {
                    ChkCompex.Checked = bool.Parse(loDataTable.Rows[0]["Oen_Compex"].ToString().Trim());
                }

                // Weight and US guide are copied only when present. Otherwise the save handler
                // defaults them to "0" and a single space.
                if (!(loDataTable.Rows[0]["oen_pesototal"] == System.DBNull.Value))
                {
                    txtPesoTotal.Text = loDataTable.Rows[0]["oen_pesototal"].ToString();
                }

                if (!(loDataTable.Rows[0]["oen_guiaamericana"] == System.DBNull.Value))
                {
                    txtGuiaAmericana.Text = loDataTable.Rows[0]["oen_guiaamericana"].ToString();
                }
            }
        }
        //*******************************************************************************************
        private void LlenaComboIncidencia()
        {
            // Lists the open incidences of this entity: status 1, entry-type procedures ('E') and
            // a non-blank identifier, sorted by identifier. There is no placeholder row, so the
            // first incidence is selected once the list has items.
            string strSql = " Select Id_Incidencia,lTrim(RTrim(Inc_Identificador)) Inc_Identificador "
                            + " from Fh_Gestion..FH_Incidencia i  with (nolock) " 
                            + " \tInner Join Fh_Gestion..FH_Procedimiento p  with (nolock) On i.Id_Procedimiento = p.Id_Procedimiento "
                            + "\twhere lTrim(RTrim(Inc_Identificador)) <> '' And  i.Id_Estatus = 1 And Pro_Tipo  = 'E' and Id_Entidad = "
                             + lsEntidad + " order by Inc_Identificador ";

            cmbIncidencia.DataTextField = "Inc_Identificador";
            cmbIncidencia.DataValueField = "Id_Incidencia";
            // The incidence query is given "FH_Gestion" and names its tables with the Fh_Gestion
            // prefix.
            cmbIncidencia.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, "FH_Gestion", strSql).DefaultView;
            this.DataBind();

        }
        //*****************************************************************************************
        protected void cmbIncidencia_SelectedIndexChanged(object sender, EventArgs e)
        {

            // Session.Add replaces an existing entry, so the latest choice wins. The chosen text
            // is also copied into the identifier box, which the save and generate calls send.
            Session.Add("Incidencia", cmbIncidencia.SelectedItem.ToString());
            Ed_Identificador.Text = cmbIncidencia.SelectedItem.ToString();

        }
        //****************************************************************************************
        private void imgGeneraServicio_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            string lsConexion = lsServidor;
            string lsBaseDatos = lsBase;
            int resultado;

            // Asks Sp_IncidenciasGenera to create an incidence for the selected procedure and
            // entity, using the typed identifier and a fixed description. The identifier goes
            // through Comillas because it sits inside quotes.
            resultado = principal.SSQL(lsConexion, lsBaseDatos, " FH_Gestion..Sp_IncidenciasGenera  'Genera',0,"
                                                + cmbProcedimiento.SelectedValue.ToString()
                                                + ","
                                                + lsEntidad
                                                + ",'"
                                                + Comillas(Ed_Identificador.Text)
                                                + "','Solicitud Orden Entrada'");
            // 0 means success. The incidence list is then reloaded so the new incidence can be
            // chosen at once.
            if (resultado == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_Ok",CBO_Mensajes), this);
                LlenaComboIncidencia();
            }
            else
            {
                oPers.ShowMessage(oMensajes.Aviso("err_DataSaving",CBO_Mensajes), this);
            }
        }
        //*********************************************************************************

        protected void imgPartidas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {

            // Prepares Session for the detail page. Product and consecutive start at "0", and the
            // action is EDIT.
            Session.Add("Producto", "0");
            Session.Add("Consecutivo", "0");
            Session.Add("Accion", "EDIT");
            long lIncidencia;
            // Only a whole-number incidence is passed on, in invariant digits. Example: " 42 "
            // becomes "42", while an empty or non-numeric box stores "".
            Session.Add("Id_Incidencia", long.TryParse(Ed_Incidencia.Text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out lIncidencia) ? lIncidencia.ToString(CultureInfo.InvariantCulture) : "");
            // The selected warehouse and the order number shown on screen go with the order to the
            // detail page.
            Session.Add("Almacen", cmbAlmacen.SelectedValue.Trim());
            Session.Add("Oen_Orden", Ed_Orden.Text.Trim());
            // Redirect ends the request, so no save happens on this click.
            Response.Redirect("Fh_EntradaDetalle.asp");
        }
        //*********************************************************************************
    }
}
