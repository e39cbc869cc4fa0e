/*
 * Edits one detail line of an inbound order and can post the whole receipt to inventory, keeping
 * every value that must survive between requests in Session. Page_Load copies session and
 * query-string values into fields, fills the dropdowns on the first request and, in EDIT mode,
 * loads the stored line through LLenaObjetos. imgGuarda_Click validates the inputs with rules that
 * vary by the database name in Session["sBase"], then calls Sp_WebOrdenEntradaDetEdit. Posting
 * takes two requests: imgAfectaEntrada_Click sets a session flag and hands the ticket on, and the
 * returning request makes Page_Load call AfectaInventario, which runs pre-checks, GuardaEntrada
 * and per-database follow-up steps.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Globalization;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Xml;
using System.IO;

namespace SylaLio
{
	/// <summary>
	/// Summary description for FH_OrdenEntradaDetEdit.
	/// </summary>
	public class FH_OrdenEntradaDetEdit : System.Web.UI.Page
	{
		/// <summary>
		/// Shared query helper for the whole page. Page_Load sets its Servidor and DataBase from
		/// the session on every request, and ASP.NET raises click and change events after Load, so
		/// each handler finds it ready. Queries are placed in Sentencia and run with BuscaInfo,
		/// which returns a DataSet read through Tables[0], or with Ejecuta. User messages go
		/// through ShowMessage.
		/// </summary>
		private clsPersLorraVio oPers  = new clsPersLorraVio();

		/// <summary>
		/// These ls fields are filled from Session in Page_Load on each request. A new page object
		/// serves every request, so nothing set here survives a postback except through Session or
		/// control state.
		/// </summary>
		string lsServidor;
		string lsBase;
		string lsIdPersona;
		/// <summary>
		/// lsOrden goes into SQL text as it is, so Session["Id_OrdenEntrada"] must hold the numeric
		/// order id.
		/// </summary>
		string lsOrden;
		/// <summary>
		/// lsProducto holds the numeric product id, not the product key. In EDIT mode it comes from
		/// Session["Producto"], and EstadoProducto overwrites it with the Producto column of the
		/// product it finds. LLenaObjetos passes it to ValorNumero, so it must parse as a number
		/// there.
		/// </summary>
		string lsProducto;
		string lsAccion;
		/// <summary>
		/// lsAlmacen is the warehouse id. LlenaComboLocalizacion places it in its SQL as it is, and
		/// LLenaObjetos replaces it with the Almacen column of the loaded order.
		/// </summary>
		string lsAlmacen;
        string CantidadDGI;

		protected TextBox Ed_KitProducto;
		protected ImageButton ImgbuscaProd;
		protected DropDownList cmbKitProducto;
		protected DropDownList cmbEstatusDetalle;
		protected TextBox Ed_Cantidad;
		protected ImageButton imgRegresa;
		protected ImageButton imgGuarda;
		protected Label lbMensaje;
		protected TextBox Ed_Job;
		protected TextBox Ed_Lote;
		protected TextBox Ed_Peso;
		protected TextBox Ed_KitSerie;
		protected TMSWebControls.DatePicker da_FechaCaducidad;
		protected DropDownList cmbLocalizacion;
		protected ImageButton ImgKitbuscaProd;
		protected DropDownList cmbProducto;
		protected TextBox Ed_Producto;
		protected TextBox Ed_Serie;
		protected TextBox Ed_Costo;
		protected CheckBox chLote;
		protected CheckBox chSerie;
		protected TextBox Ed_Incidencia;
		protected TextBox Ed_Orden;
		protected TextBox Ed_SerieFabrica;
		protected TextBox ed_CantidadASN;
		protected TextBox Ed_Tarima;
		protected CheckBox chkPermiteDiferencia;
		protected HtmlForm frmCapturaOrdEntDetEdit;
		protected Label lbDetEntrada;
		protected Label lbPartida;
		protected Label lbTicket;
		protected Label lbOrden;
		protected Label lbProducto;
		protected ImageButton imgCatProductos;
		protected Label lbLote;
		protected Label lbSerie;
		protected Label lbKit;
		protected ImageButton imgBuscaTodoskit;
		protected Label lbPaisOrigen;
		protected DropDownList cboPaisOrigen;
		protected Label lbEstatus;
		protected Label lbCantidad;
		protected Label lbCantidadASN;
		protected Label lbLote2;
		protected DropDownList cmbCosto;
		protected Label lbSerie2;
		protected Label lbSerieFabrica;
		protected Label lbKitSerie;
		protected Label lbUbicacion;
		protected ImageButton imgLocDGI;
		protected Label lbTarima;
		protected Label lbPeso;
		protected Label lbCosto;
		protected Label lbUnidadComercial;
		protected DropDownList cmbUnidadComercial;
		protected Label lbJob;
		protected Label LblAduana;
		protected TextBox TxtAduana;
		protected Label lbSecuenciaFac;
		protected TextBox txtSecuenciaFactura;
		protected Label LblFechaFab;
		protected TMSWebControls.DatePicker dtFechaFab;
		protected Label lbNormaNOM;
		protected TextBox txtNOM;
		protected Label lbFechaCadu;
		protected Label LblPedimento;
		protected TextBox TxtPedimento;
		protected Label LblFechaPedimento;
		protected TMSWebControls.DatePicker dtFechaPedimento;
		protected ImageButton imgNuevo;
		protected DropDownList CBO_Mensajes;
		protected Label lbPermitirDif;
		protected CheckBox chkCapturaContinua;
		protected ImageButton imgAfectaEntrada;

		/// <summary>
		/// Runs on every request before any control event handler, so it must leave oPers and the
		/// ls fields set for those handlers.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			string sAccion = "";
            // Without a server name in the session, the user is sent to the logout page.
            // Response.Redirect(url) ends the request, so the many Session reads below are not
            // reached.
            if (Session["sServidor"] == null)
            {
                Response.Redirect("logout.aspx");
            }
            if (!this.Page.IsPostBack)
            {
                // On a first request the posting flag is reset to "1". AfectaInventario therefore
                // cannot run until imgAfectaEntrada_Click sets it back to "0" on a later postback.
                Session.Add("AfectoInventarioEntrada", "1");
                // Consecutivo identifies the detail line (it is matched against Oed_Consecutivo in
                // LLenaObjetos). It is reset to "0" unless a value is already stored and the last
                // action was EDIT, so coming back to this page keeps the line being edited.
                if (Session["Consecutivo"] == null || Session["Accion"].ToString() != "EDIT") {
                    Session.Add("Consecutivo", "0");
                }
            }
			// A request from the detail list carries CodProd, Accion and Consec. Accion "1" means
			// EDIT and any other value means INSERT. Consec is stored in both cases, so it
			// overwrites the "0" that the INSERT branch writes first.
			if (Request.QueryString["CodProd"] != null)
			{
			    if (Request.QueryString["Accion"].ToString().Trim() == "1")
			    {
			        sAccion = "EDIT";
			    }
			    else
			    {
			        Session["Consecutivo"] = "0";
			        sAccion = "INSERT";
			    }
			    
				// Both branches store the same three values. Session.Add and the indexer both
				// replace an existing entry, so the split only reflects whether Producto already
				// existed.
				if (Session["Producto"] == null)
				{
					Session.Add("Producto", Request.QueryString["CodProd"].ToString().Trim());
					Session["Consecutivo"] = Request.QueryString["Consec"].ToString().Trim();
					Session.Add("Accion",sAccion);
				}
				else
				{
					Session["Producto"] = Request.QueryString["CodProd"].ToString().Trim();
					Session["Consecutivo"] = Request.QueryString["Consec"].ToString().Trim();
					Session["Accion"] = sAccion;
				}
			}
			
			// oPers must point at the current database before anything below queries through it.
			oPers.Servidor		= Session["sServidor"].ToString();
			oPers.DataBase		= Session["sBase"].ToString();
						
			// Each of these session keys must exist, because ToString on a missing entry throws
			// NullReferenceException. They must therefore be stored before this page is requested.
			lsOrden				= Session["Id_OrdenEntrada"].ToString().Trim();
			lsServidor			= Session["sServidor"].ToString();
			lsBase				= Session["sBase"].ToString();
			lsIdPersona			= Session["Id_persona"].ToString();
			lsAccion			= Session["Accion"].ToString();
			lsAlmacen			= Session["Almacen"].ToString();
            // Posting runs only when imgAfectaEntrada_Click has set the flag to "0" and the
            // request carries "do" with the ticket confirmed. AfectaInventario sets the flag back to "1" after its
            // pre-checks, so a repeated request does not post twice.
            if (Session["AfectoInventarioEntrada"].ToString().Trim() == "0") {
                // The returning request must carry the same ticket in "do". Any other value, or
                // none, leaves the flag at "0" and does nothing on this request.
                if (Request.QueryString["do"] == Session["Id_Incidencia"].ToString()) {
                    Session.Remove("do");
                    AfectaInventario();
                }
            }
			// Outside EDIT, lsProducto is left null here and is first set when EstadoProducto
			// finds a product.
			if (lsAccion == "EDIT")
			{
				lsProducto			= Session["Producto"].ToString();
			}
			// An EDIT without a product id has nothing to load, so the user is sent back to the
			// detail list page.
			if (lsProducto == "" && lsAccion == "EDIT")
			{
				Response.Redirect("FH_OrdenEntradaDet.aspx");
			}

			// Control values persist through view state on postbacks, so the combos and the stored
			// line are loaded only on the first request. Reloading them later would discard what
			// the user typed.
			if (!IsPostBack)
			{
				Ed_Incidencia.Text	= Session["Id_Incidencia"].ToString();
				Ed_Orden.Text		= Session["Oen_Orden"].ToString();
				LlenaComboEstatusDetalle();
				
				//Item por default
				System.Web.UI.WebControls.ListItem li = new System.Web.UI.WebControls.ListItem("Sin Seleccion","88888");
				// cmbProducto starts with only this placeholder. Items are added by BuscaProducto,
				// or by LlenaComboProductos after imgCatProductos_Click. ImgbuscaProd_Click looks
				// for this 88888 value when a search finds nothing.
				cmbProducto.Items.Add(li);

                // These fills must come before LLenaObjetos, which selects stored values in these
                // combos by value. Each fill calls the page-level DataBind, which binds every
                // control that already has a DataSource, so earlier combos are bound again by
                // later fills.
                LlenaComboKitProductos();
				LlenaComboLocalizacion();
                LlenaComboPaisOrigen();
                LlenaUnidadComercial();
				Ed_KitProducto.Text = "";
				if (lsAccion == "EDIT")
				{
					LLenaObjetos();
					// LLenaObjetos has put the stored key in Ed_Producto. This call then sets the
					// lot and serial checkboxes and lsProducto for that product.
					EstadoProducto(Ed_Producto.Text);
				}
			}
            // For these three databases the lot box shows "Calculado" on every request, postbacks
            // included. Page_Load runs before imgGuarda_Click, so a typed lot is replaced, and the
            // saved lot becomes "CALCULADO" after ToUpper.
            if (Session["sBase"].ToString() == "FH_GALDEVIA" || Session["sBase"].ToString() == "FH_DALTAZA" || Session["sBase"].ToString()== "FH_QUAVAVAN")
                    Ed_Lote.Text = "Calculado";
			// Saving is offered only while the receipt is pending. EstatusEntrada is compared
			// after ToUpper, so "Pending" also qualifies.
			imgGuarda.Visible = (Session["EstatusEntrada"].ToString().ToUpper() == "PENDIENTE" || Session["EstatusEntrada"].ToString().ToUpper() == "PENDING");

			oPers.PermisosxPersona(this,Session["sRol"].ToString(),Session["Entidad"].ToString(),Session["Id_persona"].ToString());

            // Repeats the culture setup of InitializeCulture for the rest of this request. An
            // unsupported name makes the CultureInfo constructor throw; the catch only shows a
            // message and leaves the thread's culture as it was.
            string lang = Session["lang"].ToString();
            if (lang != null)
            {
                if (Session["lang"] == null) Session.Add("lang", lang);
                if (lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado",this);
                        return;
                    }
                }
            }
		}

		private void Valida()
		{
		}

        /// <summary>
        /// ASP.NET calls InitializeCulture before controls are created and posted values are
        /// loaded. The culture set here therefore governs how date pickers and number text are read
        /// on this request. Session["lang"] must exist, since ToString is called on it directly.
        /// </summary>
        protected override void InitializeCulture()
        {
            string lang = Session["lang"].ToString();
            if (lang != null)
            {
                if (lang != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lang);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent attaches the handlers before base.OnInit, so they are in place
		/// before the Load event fires.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Ed_Producto.TextChanged += new System.EventHandler(this.Ed_Producto_TextChanged);
			this.ImgbuscaProd.Click += new System.Web.UI.ImageClickEventHandler(this.ImgbuscaProd_Click);
			this.cmbProducto.SelectedIndexChanged += new System.EventHandler(this.cmbProducto_SelectedIndexChanged);
			this.ImgKitbuscaProd.Click += new System.Web.UI.ImageClickEventHandler(this.ImgKitbuscaProd_Click);
			this.cmbKitProducto.SelectedIndexChanged += new System.EventHandler(this.cmbKitProducto_SelectedIndexChanged);
			this.imgRegresa.Click += new System.Web.UI.ImageClickEventHandler(this.imgRegresa_Click);
			this.imgGuarda.Click += new System.Web.UI.ImageClickEventHandler(this.imgGuarda_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

		/// <summary>
		/// Escapes text for a single-quoted SQL literal by doubling each apostrophe, so LOTE'A
		/// becomes LOTE''A. A null value becomes an empty string, which gives '' in the statement.
		/// </summary>
		private string ValorSql(string fsValor)
		{
			if (fsValor == null)
				return "";
			return fsValor.Replace("'", "''");
		}

		/// <summary>
		/// Normalizes numeric text before it goes into SQL. The text is trimmed and parsed with
		/// NumberStyles.Number under the invariant culture, which accepts a sign, comma thousands
		/// separators and a point as decimal separator. It is then printed back invariantly, so "
		/// 1,250.50 " becomes "1250.50". Empty, null or non-numeric text throws FormatException,
		/// which is why callers replace blank fields with "0" first.
		/// </summary>
		private string ValorNumero(string fsValor)
		{
			decimal ldValor = decimal.Parse(fsValor == null ? "" : fsValor.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture);
			return ldValor.ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Validates the form and saves the line through Sp_WebOrdenEntradaDetEdit. Every failed
		/// check shows a message and returns before the call, so nothing is written unless all the
		/// checks for the current database pass.
		/// </summary>
		private void imgGuarda_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            string lsPermiteDiferencia = "";
            string lsReferencia = "";
            string lsCve = "";
            string lsProcedimiento = "";
            string lsIdProducto = "";
            string lsSerieInt = "";
            string lsSerieInt1 = "";
            string sKitProducto = "";
            string sFaltaSerie = "";
            string sFactura = "";
            string sq = "";
            string sSql = "";
            DataTable dtbl;

            // Refreshes chLote, chSerie and lsProducto from the typed key first. The lot and
            // serial checks below rely on the checkbox states, and a user may have typed a new key
            // without using the search button.
            EstadoProducto(Ed_Producto.Text.Trim());           

            //Consultas para validar la cantidad de referencia
            if (!oPers.IsNumeric(ed_CantidadASN.Text))
            {
                oPers.ShowMessage("Cantidad ASN no valida", this);
                return;
            }
            // Blank quantities and cost become "0", so the later comparisons and ValorNumero calls
            // have a number to work with.
            if (ed_CantidadASN.Text.Trim() == "")
            { ed_CantidadASN.Text = "0"; }
            if (Ed_Cantidad.Text.Trim() == "")
            { Ed_Cantidad.Text = "0"; }
            // Outside FH_GALROLOR and FH_DALROTRO only one of the two quantities is kept, and the
            // ASN quantity wins. ASN "5" with quantity "3" sets the quantity to "0"; the next test
            // then finds it "0" and keeps the ASN value. The tests compare text, so "0.0" counts
            // as nonzero.
            if (ed_CantidadASN.Text.Trim() != "0")
            {
                if (Session["sBase"].ToString().ToUpper().Trim() != "FH_GALROLOR")
                {
                    if (Session["sBase"].ToString().ToUpper().Trim() != "FH_DALROTRO")
                    {
                        Ed_Cantidad.Text = "0";
                    }
                }
            }
            if (Ed_Cantidad.Text.Trim() != "0")
            {
                if (Session["sBase"].ToString().ToUpper().Trim() != "FH_GALROLOR")
                {
                    if (Session["sBase"].ToString().ToUpper().Trim() != "FH_DALROTRO")
                    {
                        ed_CantidadASN.Text = "0";
                    }
                }
            }

            if (Ed_Costo.Text.Trim() == "")
                { Ed_Costo.Text = "0"; }
            

            // FH_CALRANEX only: the quantity is checked against the reference quantity in the
            // b2b_3b2 records for this ticket. lsPermiteDiferencia holds the es_dgi flag of the
            // order's warehouse as text ("True" for a set bit) when the warehouse has
            // notificatransaccion = 1, and "" otherwise.
            if (Session["sBase"].ToString() == "FH_CALRANEX") {
                oPers.Sentencia = "Select es_dgi from almacen where almacen=" + Session["Almacen"].ToString() + " and notificatransaccion = 1 ";
                DataSet oAlmacen = oPers.BuscaInfo();
                if (oAlmacen.Tables[0].Rows.Count > 0)
                {
                    lsPermiteDiferencia = oAlmacen.Tables[0].Rows[0]["es_dgi"].ToString();
                }
                else { lsPermiteDiferencia = ""; }


                // lsCve stays empty unless the ticket has a b2b_3b2cab header, and every reference
                // check below needs it.
                oPers.Sentencia = "select id_incidencia from b2b_3b2cab with(nolock) where id_incidencia=" + ValorNumero(Ed_Incidencia.Text);
                DataSet tbIncidencia = oPers.BuscaInfo();
                if (tbIncidencia.Tables[0].Rows.Count > 0)
                {
                    lsCve = tbIncidencia.Tables[0].Rows[0]["id_incidencia"].ToString();
                }

                // LLenaObjetos stores Serie3b2 when an existing line is loaded. Without it, the
                // check runs only for a flagged warehouse. With it, the check runs only when no
                // line of this product on the ticket already carries that serial, whatever the
                // warehouse flag says.
                if (Session["Serie3b2"] == null) {
                    if (Session["sBase"].ToString() == "FH_CALRANEX" && lsPermiteDiferencia == "True" && lsCve != "") {
                        oPers.Sentencia = "select d3b2_asishippedlotQuantity from b2b_3b2cab cab with(nolock) ";
                        oPers.Sentencia += "inner join b2b_3b2det det with(nolock) on det.id_b2b_3b2_cab=cab.id_b2b_3b2_cab ";
                        oPers.Sentencia += "where id_incidencia=" + ValorNumero(Ed_Incidencia.Text) + " and d3b2_asiproductIdentification= '" + ValorSql(Ed_Producto.Text.Trim()) + "'";
                        DataSet ds = oPers.BuscaInfo();
                        if (ds.Tables[0].Rows.Count > 0)
                        {
                            // The shipped quantity of the first reference row for this product key
                            // becomes the upper limit. A product absent from the reference records
                            // cannot be saved.
                            Session.Add("CantidadDGI", ds.Tables[0].Rows[0]["d3b2_asishippedlotQuantity"].ToString());
                        }
                        else
                        {
                            oPers.ShowMessage("El producto no se encuentra en el archivo de entrada",this);
                            return;
                        }

                        // CantidadDGIEn totals the quantities already on all receipt lines of this
                        // ticket for the same product key, or is "0" when there are none.
                        oPers.Sentencia = "select sum(oed_cantidad)cantidad from ordenentrada oe ";
                        oPers.Sentencia += "inner join ordenentradadetalle oed with(nolock)on oe.id_ordenentrada=oed.id_ordenentrada ";
                        oPers.Sentencia += "inner join producto p with(nolock)on p.producto=oed.producto ";
                        oPers.Sentencia += "where id_incidencia=" + ValorNumero(Ed_Incidencia.Text) + " and claveproducto='" + ValorSql(Ed_Producto.Text.Trim()) + "' ";
                        oPers.Sentencia += "group by claveproducto ";
                        DataSet ds1 = oPers.BuscaInfo();
                        if (ds1.Tables[0].Rows.Count > 0)
                        {
                            Session.Add("CantidadDGIEn", ds1.Tables[0].Rows[0]["cantidad"].ToString());
                        }
                        else {

                            Session.Add("CantidadDGIEn", "0");
                        }

                        // Two limits apply. With a reference of 10 and 7 already received, a
                        // quantity of 4 passes the first test (4 ≤ 10) but fails the second, since
                        // only 10 − 7 = 3 remain. int.Parse is used, so these quantities must be
                        // whole numbers.
                        if (int.Parse(Ed_Cantidad.Text) > int.Parse(Session["CantidadDGI"].ToString()))
                        {
                            oPers.ShowMessage("La cantidad no puede ser mayor que la de referencia",this);
                            return;
                        }

                        int iRestante = int.Parse(Session["CantidadDGI"].ToString()) - int.Parse(Session["CantidadDGIEn"].ToString());
                        if (int.Parse(Ed_Cantidad.Text) > iRestante)
                        {
                            oPers.ShowMessage("La cantidad no puede ser mayor que la de referencia",this);
                            return;
                        }
                    }                 
                }
                else
                {
                    
                    if (lsCve != "")
                    {

                        // Looks for an existing receipt line of this product with the serial
                        // stored in Serie3b2. Only when none exists does the same reference check
                        // as in the branch above run.
                        oPers.Sentencia = "select p.producto from ordenentrada oe with(nolock) ";
                        oPers.Sentencia += "inner join ordenentradadetalle oed with(nolock)  on oe.id_ordenentrada=oed.id_ordenentrada ";
                        oPers.Sentencia += " inner join producto p with(nolock) on p.producto=oed.producto ";
                        oPers.Sentencia += "where id_incidencia=" + ValorNumero(Ed_Incidencia.Text) + " and claveproducto='" + ValorSql(Ed_Producto.Text.Trim()) + "' and oed_serie='" + ValorSql(Session["Serie3b2"].ToString().Trim()) + "'";
                        DataSet dsA = oPers.BuscaInfo();
                        if (dsA.Tables[0].Rows.Count == 0 )
                        {
                            oPers.Sentencia = "select d3b2_asishippedlotQuantity from b2b_3b2cab cab with(nolock) ";
                            oPers.Sentencia += "inner join b2b_3b2det det with(nolock) on det.id_b2b_3b2_cab=cab.id_b2b_3b2_cab ";
                            oPers.Sentencia += "where id_incidencia=" + ValorNumero(Ed_Incidencia.Text) + " and d3b2_asiproductIdentification= '" + ValorSql(Ed_Producto.Text.Trim()) + "'";
                            DataSet ds = oPers.BuscaInfo();
                            if (ds.Tables[0].Rows.Count > 0)
                            {
                                Session.Add("CantidadDGI", ds.Tables[0].Rows[0]["d3b2_asishippedlotQuantity"].ToString());
                            }
                            else
                            {
                                oPers.ShowMessage("El producto no se encuentra en el archivo de entrada", this);
                                return;
                            }

                            oPers.Sentencia = "select sum(oed_cantidad)cantidad from ordenentrada oe ";
                            oPers.Sentencia += "inner join ordenentradadetalle oed with(nolock)on oe.id_ordenentrada=oed.id_ordenentrada ";
                            oPers.Sentencia += "inner join producto p with(nolock)on p.producto=oed.producto ";
                            oPers.Sentencia += "where id_incidencia=" + ValorNumero(Ed_Incidencia.Text) + " and claveproducto='" + ValorSql(Ed_Producto.Text.Trim()) + "' ";
                            oPers.Sentencia += "group by claveproducto ";
                            DataSet ds1 = oPers.BuscaInfo();
                            if (ds1.Tables[0].Rows.Count > 0)
                            {
                                Session.Add("CantidadDGIEn", ds1.Tables[0].Rows[0]["cantidad"].ToString());
                            }
                            else
                            {

                                Session.Add("CantidadDGIEn", "0");
                            }

                            if (int.Parse(Ed_Cantidad.Text) > int.Parse(Session["CantidadDGI"].ToString()))
                            {
                                oPers.ShowMessage("La cantidad no puede ser mayor que la de referencia",this);
                                return;
                            }

                            int iRestante = int.Parse(Session["CantidadDGI"].ToString()) - int.Parse(Session["CantidadDGIEn"].ToString());
                            if (int.Parse(Ed_Cantidad.Text) > iRestante)
                            {
                                oPers.ShowMessage("La cantidad no puede ser mayor que la de referencia",this);
                                return;
                            }
                        }
                    }
                }
            }


            //VALIDACIONES
            if (Ed_Producto.Text.Trim() == "")
            {
                // No return is needed here: everything that follows, including the database call,
                // lies in the else branch.
                oPers.ShowMessage("Es necesario establecer el producto", this);
            }
            else
            {
                if (Ed_Peso.Text.Trim() == "")
                    Ed_Peso.Text = "0";
                
                // The line-level checks apply only when the ASN quantity is "0". A line captured
                // by ASN quantity skips the quantity, kit, lot, location and serial checks. In
                // that case sKitProducto stays "", so no kit is sent.
                if (ed_CantidadASN.Text.Trim()=="0")
                {
                    if (!oPers.IsNumeric(Ed_Cantidad.Text))
                    {
                        oPers.ShowMessage("Cantidad no valida", this);
                        return;
                    }
                    sKitProducto = Ed_KitProducto.Text.Trim();
                    // A kit key requires a kit serial.
                    if (sKitProducto != "" && Ed_KitSerie.Text.Trim() == "")
                    {
                        oPers.ShowMessage("Es necesario establecer la serie del kit", this);
                        return;
                    }
                    // A lot is required when EstadoProducto marked the product as lot-controlled,
                    // except in FH_GALROLOR.
                    if (Session["sBase"].ToString() != "FH_GALROLOR")
                    {
                        if (chLote.Checked == true && Ed_Lote.Text.Trim() == "") {
                            oPers.ShowMessage("Es necesario establecer el lote", this);
                            return;
                        }
                    }

                    // cmbLocalizacion is empty when the warehouse has no active locations.
                    // SelectedValue is then "", which this check rejects.
                    if (cmbLocalizacion.SelectedValue.ToString().Trim() == "") {
                        oPers.ShowMessage("Es necesario establecer la ubicación",this);
                        return;
                    }
                    // sFaltaSerie is passed to the stored procedure. It is "S" when the product is
                    // serial-controlled and no serial was typed, otherwise "N".
                    sFaltaSerie = "N";
                    if (chSerie.Checked == true && Ed_Serie.Text.Trim() == "")
                        sFaltaSerie = "S";
                    // A line with a serial may only have quantity "1" or "0". The comparison is on
                    // text, so both "2" and "1.0" are rejected.
                    if (sFaltaSerie == "N" && Ed_Serie.Text.Trim() != "" && Ed_Cantidad.Text.Trim() != "1" && Ed_Cantidad.Text.Trim() != "0")
                    {
                        oPers.ShowMessage("La cantidad no puede ser mayor a 1",this);
                        return;
                    }
                }

            // A blank invoice sequence becomes 0; anything else is normalized by ValorNumero.
            if (txtSecuenciaFactura.Text.Trim().Length==0)
                sFactura = "0";
            else
                sFactura = ValorNumero(txtSecuenciaFactura.Text);

            // FH_TALTEDEX only: reads the reference and procedure of the order for this ticket
            // from its first row. lsProcedimiento stays "" for other databases, so the procedure
            // "49" paths below are taken only here.
            if (Session["sBase"].ToString() == "FH_TALTEDEX")
            {
                sq = "select oen_referencia,id_procedimiento from ordenentrada where id_incidencia=" + ValorNumero(Ed_Incidencia.Text);
                dtbl = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sq);
                if (dtbl.Rows.Count > 0)
                {
                    lsReferencia = dtbl.Rows[0]["oen_referencia"].ToString();
                    lsProcedimiento = dtbl.Rows[0]["id_procedimiento"].ToString();
                }
                if (lsProcedimiento.Trim() == "49")
                {
                    // The block runs in two cases. When the placeholder "-1" is selected, it only
                    // shows a message. When the combo has no items yet, SelectedValue is "" and
                    // the costs are loaded. So the first save of such a line loads costs, and a
                    // later save with a real choice skips the block.
                    if (cmbCosto.SelectedValue == "-1" | cmbCosto.SelectedValue=="" )
                    {
                        if (cmbCosto.SelectedValue == "-1")
                        {
                            oPers.ShowMessage("Por favor selecciona el Costo", this);
                            return;
                        }

                        sq = "select oen_referencia,id_procedimiento from ordenentrada where id_incidencia=" + ValorNumero(Ed_Incidencia.Text);
                        dtbl = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sq);
                        if (dtbl.Rows.Count > 0)
                        {
                            lsReferencia = dtbl.Rows[0]["oen_referencia"].ToString();
                            lsProcedimiento = dtbl.Rows[0]["id_procedimiento"].ToString();
                        }
                        
                        sq = "select producto from producto where claveproducto='" + ValorSql(Ed_Producto.Text.Trim()) + "'";
                        dtbl = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sq);
                        if (dtbl.Rows.Count > 0)
                        {
                            lsIdProducto = dtbl.Rows[0]["producto"].ToString();

                        }

                        // The reference is split in two parts. Its first three characters are
                        // matched as a number against the first three characters of the
                        // facturaInicial to facturaFinal range of outbound orders. Its fourth
                        // character is compared with the text from position 4 of both ends. A
                        // reference beginning 123A gives 123 and A; a reference shorter than four
                        // characters makes Substring throw.
                        lsSerieInt = lsReferencia.Trim().Substring(0,3);
                        lsSerieInt1 = lsReferencia.Trim().Substring(0, 4).Substring(3);

                        //Buscar Costos
                        sq = "select  esl.lote,costopromedio from ordensalida os ";
                        sq += "inner join ordensalidadetalle osd on osd.id_ordensalida=os.id_ordensalida ";
                        sq += "inner join ordensalidadetalleapartado osdp on osdp.id_ordensalidadetalle=osd.id_ordensalidadetalle ";
                        sq += "inner join existenciaserielote esl on esl.producto=osdp.producto and esl.consecutivo=osdp.consecutivo and esl.almacen=osdp.almacen ";
                        sq += "where cast(substring(facturaInicial,1,3) as int) <= " + ValorNumero(lsSerieInt);
                        sq += " and cast(substring(facturaFinal,1,3) as int) >= " + ValorNumero(lsSerieInt);
                        sq += " and substring(facturaInicial,4,4) =rtrim('" + ValorSql(lsSerieInt1.Trim()) + "') and substring(facturaFinal,4,4) =rtrim('" + ValorSql(lsSerieInt1.Trim()) + "')";
                        sq += " and osd.producto=" + ValorNumero(lsIdProducto);

                        oPers.Sentencia = sq;
                        DataSet dtsCosto = oPers.BuscaInfo();

                        // With two or more cost rows the user must pick one, and the save stops.
                        // The combo gets a placeholder plus one item per row, shown as
                        // ticket|lot|cost with the lot as value. With zero or one row execution
                        // continues, and unless cmbCosto is visible with a chosen value, the later
                        // call passes '' as its last parameter.
                        if (dtsCosto.Tables[0].Rows.Count > 1)
                        {
                            //Busca Costos
                            oPers.Sentencia = "select  rtrim(cast(os.id_incidencia as char(20)))+'|'+rtrim(esl.lote)+'|'+ltrim(cast(costo as char(25))) costo,esl.lote from ordensalida os ";
                            oPers.Sentencia += "inner join ordensalidadetalle osd on osd.id_ordensalida=os.id_ordensalida ";
                            oPers.Sentencia += "inner join ordensalidadetalleapartado osdp on osdp.id_ordensalidadetalle=osd.id_ordensalidadetalle ";
                            oPers.Sentencia += "inner join existenciaserielote esl on esl.producto=osdp.producto and esl.consecutivo=osdp.consecutivo and esl.almacen=osdp.almacen ";
                            oPers.Sentencia += "where cast(substring(facturaInicial,1,3) as int) <= " + ValorNumero(lsSerieInt);
                            oPers.Sentencia += " and cast(substring(facturaFinal,1,3) as int) >= " + ValorNumero(lsSerieInt);
                            oPers.Sentencia += " and substring(facturaInicial,4,4) =rtrim('" + ValorSql(lsSerieInt1.Trim()) + "') and substring(facturaFinal,4,4) =rtrim('" + ValorSql(lsSerieInt1.Trim()) + "')";
                            oPers.Sentencia += " and osd.producto=" + ValorNumero(lsIdProducto);
                            DataSet dtsNumero = oPers.BuscaInfo();

                            System.Web.UI.WebControls.ListItem li = new System.Web.UI.WebControls.ListItem("Selecciona una opcion", "-1");
                            li.Selected = true;  
                            cmbCosto.Items.Add(li);
                            if (dtsNumero.Tables[0].Rows.Count > 0)
                            {
                                foreach (DataRow d in dtsNumero.Tables[0].Rows)
                                {
                                    li = new System.Web.UI.WebControls.ListItem(d["costo"].ToString().Trim(), d["lote"].ToString().Trim());
                                    cmbCosto.Items.Add(li);
                                }
                            }
                            
                            cmbCosto.ClearSelection();
                            cmbCosto.Visible = true;
                            oPers.ShowMessage("Por favor selecciona el Costo", this);
                            return;
                        }

                    }
                       

                }

            }
            // The three forms share the first sixteen parameters: order id, product key, quantity,
            // detail status, person, job, lot, serial, factory serial, cost, kit key, kit serial,
            // weight, missing-serial flag, location and line consecutive. Text values are escaped
            // with ValorSql and numbers are normalized with ValorNumero.
            if (lsProcedimiento.Trim() == "49" )
            {
                // Procedure 49 with a chosen cost: the selected lot value from cmbCosto is passed
                // as the final parameter.
                if (Session["sBase"].ToString() == "FH_TALTEDEX" && cmbCosto.Visible == true && cmbCosto.SelectedValue != "-1")
                {
                // After the shared parameters come pallet, ASN quantity, country, invoice
                // sequence, NOM and unit of measure, in every form.
                sSql = "Sp_WebOrdenEntradaDetEdit " + lsOrden + ",'" + ValorSql(Ed_Producto.Text) +
                    "'," + ValorNumero(Ed_Cantidad.Text) + "," + ValorNumero(cmbEstatusDetalle.SelectedValue) +
                    "," + lsIdPersona + ",'" + ValorSql(Ed_Job.Text.ToUpper().Trim()) + "','" + ValorSql(Ed_Lote.Text.ToUpper().Trim()) +
                    "','" + ValorSql(Ed_Serie.Text.ToUpper().Trim()) + "','" + ValorSql(Ed_SerieFabrica.Text.ToUpper().Trim()) +
                    "'," + ValorNumero(Ed_Costo.Text) + ",'" + ValorSql(sKitProducto) + "','" + ValorSql(Ed_KitSerie.Text.ToUpper().Trim()) + "'," +
                    ValorNumero(Ed_Peso.Text) + ",'" + sFaltaSerie + "','" + ValorSql(cmbLocalizacion.SelectedValue.ToString()) + "'," +
                    ValorNumero(Session["Consecutivo"].ToString()) + ",'" + ValorSql(Ed_Tarima.Text) + "'," + ValorNumero(ed_CantidadASN.Text) + "," + ValorNumero(cboPaisOrigen.SelectedValue)
                    + "," + sFactura + ",'" + ValorSql(txtNOM.Text.Trim()) + "'," + ValorNumero(cmbUnidadComercial.SelectedValue) + ",'" + ValorSql(cmbCosto.SelectedValue.ToString().Trim()) + "'";
                }
                else
                {
                 // Procedure 49 without a visible chosen cost: the final parameter is an empty
                 // string.
                 sSql = "Sp_WebOrdenEntradaDetEdit " + lsOrden + ",'" + ValorSql(Ed_Producto.Text) +
                    "'," + ValorNumero(Ed_Cantidad.Text) + "," + ValorNumero(cmbEstatusDetalle.SelectedValue) +
                    "," + lsIdPersona + ",'" + ValorSql(Ed_Job.Text.ToUpper().Trim()) + "','" + ValorSql(Ed_Lote.Text.ToUpper().Trim()) +
                    "','" + ValorSql(Ed_Serie.Text.ToUpper().Trim()) + "','" + ValorSql(Ed_SerieFabrica.Text.ToUpper().Trim()) +
                    "'," + ValorNumero(Ed_Costo.Text) + ",'" + ValorSql(sKitProducto) + "','" + ValorSql(Ed_KitSerie.Text.ToUpper().Trim()) + "'," +
                    ValorNumero(Ed_Peso.Text) + ",'" + sFaltaSerie + "','" + ValorSql(cmbLocalizacion.SelectedValue.ToString()) + "'," +
                    ValorNumero(Session["Consecutivo"].ToString()) + ",'" + ValorSql(Ed_Tarima.Text) + "'," + ValorNumero(ed_CantidadASN.Text) + "," + ValorNumero(cboPaisOrigen.SelectedValue)
                    + "," + sFactura + ",'" + ValorSql(txtNOM.Text.Trim()) + "'," + ValorNumero(cmbUnidadComercial.SelectedValue) + ",''";
                }
            }
            else
            {
                // Other procedures: the statement is built up to the opening quote of the pallet
                // value. The branches below close that quote and add the database-specific tail.
                sSql = "Sp_WebOrdenEntradaDetEdit " + lsOrden + ",'" + ValorSql(Ed_Producto.Text) +
                    "'," + ValorNumero(Ed_Cantidad.Text) + "," + ValorNumero(cmbEstatusDetalle.SelectedValue) +
                    "," + lsIdPersona + ",'" + ValorSql(Ed_Job.Text.ToUpper().Trim()) + "','" + ValorSql(Ed_Lote.Text.ToUpper().Trim()) +
                    "','" + ValorSql(Ed_Serie.Text.ToUpper().Trim()) + "','" + ValorSql(Ed_SerieFabrica.Text.ToUpper().Trim()) +
                    "'," + ValorNumero(Ed_Costo.Text) + ",'" + ValorSql(sKitProducto) + "','" + ValorSql(Ed_KitSerie.Text.ToUpper().Trim()) + "'," +
                    ValorNumero(Ed_Peso.Text) + ",'" + sFaltaSerie + "','" + ValorSql(cmbLocalizacion.SelectedValue.ToString()) + "'," +
                    ValorNumero(Session["Consecutivo"].ToString()) + ",'";


                // For "FH_Quabeza" the tail adds the expiry date as an unquoted yyyyMMdd number,
                // the fabrication date quoted in the same form, pedimento and aduana, and the
                // pedimento date only when it is set. Dates are built from Year plus two-digit
                // Month and Day, so month 3 and day 5 give 03 and 05.
                if (Session["sBase"].ToString() == "FH_Quabeza")
                {
                    sSql += ValorSql(Ed_Tarima.Text) + "'," + ValorNumero(ed_CantidadASN.Text) + "," + ValorNumero(cboPaisOrigen.SelectedValue)
                   + "," + sFactura + ",'" + ValorSql(txtNOM.Text.Trim()) + "'," + ValorNumero(cmbUnidadComercial.SelectedValue);
                    sSql += "," + da_FechaCaducidad.Date.Year.ToString() + "" + da_FechaCaducidad.Date.Month.ToString().PadLeft(2, '0') + "" + da_FechaCaducidad.Date.Day.ToString().PadLeft(2, '0');
                    sSql += ",'" + dtFechaFab.Date.Year.ToString() + "" + dtFechaFab.Date.Month.ToString().PadLeft(2, '0') + "" + dtFechaFab.Date.Day.ToString().PadLeft(2, '0') + "'";
                    sSql += ",'" + ValorSql(TxtPedimento.Text.Trim()) + "','" + ValorSql(TxtAduana.Text.Trim()) + "'";
                    // The pedimento date is left out when the picker's date text equals the
                    // year-0001 default text shown. The parameter is then omitted rather than sent
                    // empty.
                    if (dtFechaPedimento.Date.ToString().Trim() != "01/01/0001 12:00:00 a.m.")
                    {
                       sSql += ",'" + dtFechaPedimento.Date.Year.ToString() + "" + dtFechaPedimento.Date.Month.ToString().PadLeft(2, '0') + "" + dtFechaPedimento.Date.Day.ToString().PadLeft(2, '0') + "'";
                    }
                }
                else
                {
                    // FH_GALROLOR and FH_DALROTRO send 0 in the expiry position, then pedimento,
                    // aduana and the optional pedimento date, built as above.
                    if (Session["sBase"].ToString() == "FH_GALROLOR" || Session["sBase"].ToString() == "FH_DALROTRO")
                    {
                        sSql += ValorSql(Ed_Tarima.Text) + "'," + ValorNumero(ed_CantidadASN.Text) + "," + ValorNumero(cboPaisOrigen.SelectedValue)
                       + "," + sFactura + ",'" + ValorSql(txtNOM.Text.Trim()) + "'," + ValorNumero(cmbUnidadComercial.SelectedValue) + ",0";
                        sSql += ",'" + ValorSql(TxtPedimento.Text.Trim()) + "','" + ValorSql(TxtAduana.Text.Trim()) + "'";
                        if (dtFechaPedimento.Date.ToString().Trim() != "01/01/0001 12:00:00 a.m.")
                        {
                            sSql += ",'" + dtFechaPedimento.Date.Year.ToString() + "" + dtFechaPedimento.Date.Month.ToString().PadLeft(2, '0') + "" + dtFechaPedimento.Date.Day.ToString().PadLeft(2, '0') + "'";
                        }
                    }
                    else { 

                    // All other databases stop after the unit of measure.
                    sSql += ValorSql(Ed_Tarima.Text) + "'," + ValorNumero(ed_CantidadASN.Text) + "," + ValorNumero(cboPaisOrigen.SelectedValue) 
                    + "," + sFactura + ",'" + ValorSql(txtNOM.Text.Trim()) + "'," + ValorNumero(cmbUnidadComercial.SelectedValue);
                }
                }
            }

                // The procedure reports success with an empty first cell in its first row. Any
                // text there is treated as a refusal, and the user only sees a generic message. At
                // least one row must come back, since Rows[0] is read directly.
                oPers.Sentencia = sSql;
                DataSet ds = oPers.BuscaInfo();
                if (ds.Tables[0].Rows[0][0].ToString().Trim().Length == 0)
                {
                    oPers.ShowMessage("Datos Guardados", this);
                    // Unless continuous capture is on, the form is reloaded from the stored line
                    // through LLenaObjetos. With it on, the typed values stay for the next line.
                    if (!chkCapturaContinua.Checked) LLenaObjetos();

                    // Client scripts reload frames 1 and 2 of the parent frameset. They show
                    // FH_ordenEntradadetcab.aspx and the detail list FH_ordenEntradadet.aspx,
                    // filtered by the saved product key, URL-encoded.
                    this.Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[1].location='FH_ordenEntradadetcab.aspx';</script>");
                    this.Page.RegisterStartupScript("FrameRefresh6", "<script languaje=javascript>window.parent.frames[2].location='FH_ordenEntradadet.aspx?entradaclaveproducto=" + Server.UrlEncode(Ed_Producto.Text.Trim()) + "';</script>");

                }
                else
                {
                    oPers.ShowMessage("No es posible guardar datos", this);
                    return;
                }  
            }
        }

		/// <summary>
		/// Copies the chosen key into Ed_Producto, refreshes the lot and serial flags and clears
		/// lot and serial. Page_Load runs first and only two databases are listed here, so for
		/// FH_QUAVAVAN the "Calculado" set by Page_Load is replaced by "" on this postback.
		/// </summary>
		private void cmbProducto_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Ed_Producto.Text	= cmbProducto.SelectedValue.ToString();
			EstadoProducto(cmbProducto.SelectedValue.ToString());
            if (Session["sBase"].ToString() == "FH_GALDEVIA" || Session["sBase"].ToString() == "FH_DALTAZA")
                Ed_Lote.Text = "Calculado";
            else
                Ed_Lote.Text = "";
            Ed_Serie.Text = "";
		}


		/// <summary>
		/// Detail statuses 1 and 2 come from the FH_Gestion database, not the session database.
		/// LLenaObjetos later selects the stored status among them.
		/// </summary>
		private void LlenaComboEstatusDetalle()
		{
			string sSql;
			sSql = "select Id_estatus,Est_Nombre " ;
			sSql += " from FH_Gestion..Fh_estatus  with (nolock) Where Id_estatus in(1,2)";
			cmbEstatusDetalle.DataTextField="Est_Nombre";
			cmbEstatusDetalle.DataValueField ="Id_estatus";
			cmbEstatusDetalle.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor,"FH_Gestion", sSql).DefaultView;
			DataBind();
		}

		/// <summary>
		/// Loads the full product catalogue with descriptions. The shown text is the key padded or
		/// cut to 20 characters, then two spaces, then the description, so descriptions line up in
		/// the list. The UNION adds a 'Sin Seleccion' row, and the list is ordered by that text.
		/// After binding, Ed_Producto takes the selected value, which is the first item.
		/// </summary>
		private void LlenaComboProductos()
		{
			string sSql;
			sSql =		"SELECT p.producto, claveproducto,"; 
			sSql +=	"Substring(ltrim(rtrim(claveproducto))+'                    ',1,20) + '  ' +ip.descripcion Descripcion FROM producto p  with (nolock)  " ;
			sSql +=	" INNER JOIN idiomaproducto ip  with (nolock) ON p.producto = ip.producto " ;
			sSql +=	" Union " ;
			sSql +=	" Select 88888,'Sin Seleccion','Sin Seleccion' Order by 3";

			cmbProducto.Items.Clear();
			cmbProducto.DataTextField="descripcion";
			cmbProducto.DataValueField ="claveproducto";
			cmbProducto.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase, sSql).DefaultView;
			DataBind();
			Ed_Producto.Text =cmbProducto.SelectedValue.ToString();
		}

		/// <summary>
		/// Lists only products that appear in maestrakit, in the same text layout as
		/// LlenaComboProductos. The placeholder row's value is 'Sin Seleccion', the text
		/// ImgKitbuscaProd_Click looks up when a typed kit key is not found.
		/// </summary>
		private void LlenaComboKitProductos()
		{
			string sSql;
			sSql =	"SELECT p.producto, claveproducto,"; 
			sSql +=	"Substring(ltrim(rtrim(claveproducto))+'                    ',1,20) + '  ' +p.descripcion Descripcion FROM producto p  with (nolock)  " ;
			sSql +=	"Inner Join " ;
			sSql +=	"(select distinct producto " ;
			sSql += "  from maestrakit with (nolock) "; 
			sSql +=	") Kit On  p.producto = kit.producto " ;					
			sSql +=	" Union " ;
			sSql +=	" Select 88888,'Sin Seleccion','Sin Seleccion' Order by 3";

			cmbKitProducto.DataTextField="descripcion";
			cmbKitProducto.DataValueField ="claveproducto";
			cmbKitProducto.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase, sSql).DefaultView;
			DataBind();
			Ed_KitProducto.Text = cmbKitProducto.SelectedValue.ToString();
		}

		/// <summary>
		/// Countries come from fh_gestion..fh_pais, plus a 'Sel.' placeholder with value -1. That
		/// -1 is what ValorNumero sends when no country is picked.
		/// </summary>
		private void LlenaComboPaisOrigen()
		{
			string sSql;
            sSql = "SELECT id_pais, pa_Descripcion FROM fh_gestion..fh_pais  with (nolock)  union select '-1','Sel.'"; 

			cboPaisOrigen.DataTextField="pa_Descripcion";
			cboPaisOrigen.DataValueField ="id_pais";
			cboPaisOrigen.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase, sSql).DefaultView;
			DataBind();
		}

        /// <summary>
        /// Units come from the fhl database, with the same -1 'Sel.' placeholder, ordered by id.
        /// </summary>
        private void LlenaUnidadComercial()
        {
            string sSql;
            sSql = "SELECT Id_Unidad,Descripcion FROM fhl..Unidad  with (nolock) union select '-1','Sel.' Order by Id_Unidad ";
            cmbUnidadComercial.DataTextField = "descripcion";
            cmbUnidadComercial.DataValueField = "Id_Unidad";
            cmbUnidadComercial.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sSql).DefaultView;
            DataBind();
        }

		/// <summary>
		/// Only ACTIVO locations of the order's warehouse are listed, trimmed and ordered by
		/// description. The values are trimmed, so lookups by value must use trimmed text.
		/// </summary>
		private void LlenaComboLocalizacion()
		{
			string sSql;
            sSql = "SELECT rtrim(Localizacion)Localizacion,  rtrim(Descripcion)Descripcion FROM Localizacion  with (nolock)  where Almacen = " + lsAlmacen + " and status='ACTIVO' Order by 2";
			cmbLocalizacion.DataTextField="descripcion";
			cmbLocalizacion.DataValueField ="Localizacion";
			cmbLocalizacion.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase, sSql).DefaultView;
			DataBind();
		}

		/// <summary>
		/// Returns through the browser rather than a server redirect. The script posts this form to
		/// the order header page with Edita=1, into the frame named derecha.
		/// </summary>
		private void imgRegresa_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string scriptString = "<script languaje=javascript>document.frmCapturaOrdEntDetEdit.action = 'FH_ordenEntradaCab.aspx?Edita=1';";
			scriptString += "document.frmCapturaOrdEntDetEdit.target = 'derecha';";			
			scriptString += "document.frmCapturaOrdEntDetEdit.submit();</script>";
			this.Page.RegisterStartupScript("FrameRefresh5",scriptString);
		}

		/// <summary>
		/// Loads the stored line identified by order id, numeric product id lsProducto and
		/// Session["Consecutivo"], and copies its columns into the controls. The combos must
		/// already be filled, since stored values are selected in them by value. Nothing changes
		/// when no row matches.
		/// </summary>
		private void LLenaObjetos()
		{
			string sSql;
			string lsPro;
			sSql		=	" select d.Id_Estatus,p.Producto,Oed_Cantidad,p.Claveproducto,isnull(p.PesoKilogramos,0),s.Almacen,Oed_Lote,Oed_Serie,pk.ClaveProducto KitClaveProducto,Localizacion," ;
			sSql		+=	" Oed_FCaducidad,p.PesoKilogramos, " ;
			// The customs and fabrication columns are in the result only for these databases; the
			// blocks further down that read them run only for them.
			if (Session["sBase"].ToString() == "FH_GALROLOR" || Session["sBase"].ToString() == "FH_QUABEZA")
            {
                sSql += " Oed_Tarima,Oed_SerieFabrica,oed_CantidadASN,Oed_SecuenciaFactura,Id_Pais,Oed_NOM,Oed_Costo,id_Unidad,oed_peso ,oed_pedimento,Oed_FechaPedimento,Oed_Aduana,Oed_FFabricacion ";
            }
            else
            {
                sSql += " Oed_Tarima,Oed_SerieFabrica,oed_CantidadASN,Oed_SecuenciaFactura,Id_Pais,Oed_NOM,Oed_Costo,id_Unidad,oed_peso  ";
            }
			sSql		+=	" from ordenEntradadetalle d  with (nolock) " ;
			sSql		+=	" inner join Producto p  with (nolock) on d.Producto = p.producto " ;
			sSql		+=	" inner join OrdenEntrada s  with (nolock) on s.Id_ordenEntrada = d.Id_ordenEntrada " ;
			sSql		+=	" Left Outer join Producto pk  with (nolock) on d.Oed_Kitproducto = pk.producto " ;
			sSql		+=	" Where s.Id_OrdenEntrada = " + lsOrden;
			sSql		+=	" And p.Producto = " + ValorNumero(lsProducto);
			sSql		+=	" And d.Oed_Consecutivo = " + ValorNumero(Session["Consecutivo"].ToString());
			DataTable dtsOrden = clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase, sSql);
			if (dtsOrden.Rows.Count > 0)
			{
				Ed_Producto.Text		= dtsOrden.Rows[0]["ClaveProducto"].ToString();
				lsPro = dtsOrden.Rows[0]["ClaveProducto"].ToString();
				// The product is selected in cmbProducto only if an item with that key exists.
				// EstadoProducto then runs on whatever is selected, which is the first item when
				// the key was not found.
				cmbProducto.ClearSelection();
				if (cmbProducto.Items.Count > 0)
				{
					ListItem li = cmbProducto.Items.FindByValue(lsPro);
					if (li != null)
						li.Selected = true;	
					
					EstadoProducto(cmbProducto.SelectedValue.ToString());


				}

                // For these databases the customs fields are filled, and each date picker is set
                // only when its stored value is not empty.
                if (Session["sBase"].ToString() == "FH_QUABEZA")
                {
                    TxtPedimento.Text = dtsOrden.Rows[0]["oed_pedimento"].ToString().Trim();
                    TxtAduana.Text = dtsOrden.Rows[0]["Oed_Aduana"].ToString().Trim();
                    if (dtsOrden.Rows[0]["Oed_FechaPedimento"].ToString().Trim() != "")
                    {
                        dtFechaPedimento.Date = Convert.ToDateTime(dtsOrden.Rows[0]["Oed_FechaPedimento"].ToString().Trim());
                    }
                    if (dtsOrden.Rows[0]["Oed_FCaducidad"].ToString().Trim() != "")
                    {
                        da_FechaCaducidad.Date = Convert.ToDateTime(dtsOrden.Rows[0]["Oed_FCaducidad"].ToString().Trim());
                    }
                    if (dtsOrden.Rows[0]["Oed_FFabricacion"].ToString().Trim()!="")
                    {
                        dtFechaFab.Date = Convert.ToDateTime(dtsOrden.Rows[0]["Oed_FFabricacion"].ToString().Trim());
                    }
                }
                if (Session["sBase"].ToString() == "FH_GALROLOR")
                {
                    TxtPedimento.Text = dtsOrden.Rows[0]["oed_pedimento"].ToString().Trim();
                    TxtAduana.Text = dtsOrden.Rows[0]["Oed_Aduana"].ToString().Trim();
                    if (dtsOrden.Rows[0]["Oed_FechaPedimento"].ToString().Trim() != "")
                    {
                        dtFechaPedimento.Date = Convert.ToDateTime(dtsOrden.Rows[0]["Oed_FechaPedimento"].ToString().Trim());
                    }
                }
                cmbEstatusDetalle.ClearSelection();
                // The stored status must be one of those loaded by LlenaComboEstatusDetalle, since
                // the FindByValue result is used without a null check.
                cmbEstatusDetalle.Items.FindByValue(dtsOrden.Rows[0]["Id_Estatus"].ToString().Trim()).Selected=true;		
				Ed_Cantidad.Text	= dtsOrden.Rows[0]["Oed_Cantidad"].ToString().Trim();
				lsAlmacen			= dtsOrden.Rows[0]["Almacen"].ToString().Trim();
				Ed_Lote.Text		= dtsOrden.Rows[0]["Oed_Lote"].ToString().Trim();
				Ed_Serie.Text		= dtsOrden.Rows[0]["Oed_Serie"].ToString().Trim();
                // Serie3b2 tells imgGuarda_Click which reference-check branch to take. Session.Add
                // stores it even when the serial is empty, and nothing on this page removes it, so
                // it stays set for the rest of the session.
                Session.Add("Serie3b2", dtsOrden.Rows[0]["Oed_Serie"].ToString().Trim());
				Ed_Costo.Text		= dtsOrden.Rows[0]["Oed_Costo"].ToString().Trim();
				// The serial is kept only for single-unit lines: a stored quantity of 3 clears
				// Ed_Serie. Convert.ToDecimal uses the current culture, which is set from
				// Session["lang"].
				if (Convert.ToDecimal(dtsOrden.Rows[0]["Oed_Cantidad"].ToString().Trim()) > 1)
				{
					Ed_Serie.Text		= "";
				}
				cmbKitProducto.ClearSelection();
				if (cmbKitProducto.Items.FindByValue(dtsOrden.Rows[0]["KitClaveProducto"].ToString().Trim()) !=null)
				{
					cmbKitProducto.Items.FindByValue(dtsOrden.Rows[0]["KitClaveProducto"].ToString().Trim()).Selected=true;
				}


				cmbLocalizacion.ClearSelection();
				if (cmbLocalizacion.Items.FindByValue(dtsOrden.Rows[0]["Localizacion"].ToString().Trim()) != null)
				{
					cmbLocalizacion.Items.FindByValue(dtsOrden.Rows[0]["Localizacion"].ToString().Trim()).Selected=true;
				}
				if (dtsOrden.Rows[0]["Oed_FCaducidad"].ToString().Trim() != "")
				{
					da_FechaCaducidad.Date = Convert.ToDateTime(dtsOrden.Rows[0]["Oed_FCaducidad"].ToString().Trim());
				}
				Ed_Peso.Text		= dtsOrden.Rows[0]["Oed_Peso"].ToString();
				Ed_Tarima.Text		= dtsOrden.Rows[0]["Oed_Tarima"].ToString();
				Ed_SerieFabrica.Text= dtsOrden.Rows[0]["Oed_SerieFabrica"].ToString();
				
				
				// A NULL ASN quantity is shown as "0", which imgGuarda_Click reads as
				// quantity-capture mode.
				if (dtsOrden.Rows[0]["oed_CantidadASN"] != System.DBNull.Value)
				{
					ed_CantidadASN.Text		= dtsOrden.Rows[0]["oed_CantidadASN"].ToString();
				} else
					ed_CantidadASN.Text		= "0";
				cboPaisOrigen.ClearSelection();

				if (cboPaisOrigen.Items.FindByValue(dtsOrden.Rows[0]["Id_Pais"].ToString()) != null)			
				{
					cboPaisOrigen.Items.FindByValue(dtsOrden.Rows[0]["Id_Pais"].ToString()).Selected=true;
				}

				// A stored unit must exist in cmbUnidadComercial, since the FindByValue result is
				// used directly.
				if (dtsOrden.Rows[0]["id_unidad"] != System.DBNull.Value )			
				{
					cmbUnidadComercial.Items.FindByValue(dtsOrden.Rows[0]["id_unidad"].ToString()).Selected = true;
				}

				txtSecuenciaFactura.Text		= dtsOrden.Rows[0]["Oed_SecuenciaFactura"].ToString();
				txtNOM.Text			= dtsOrden.Rows[0]["Oed_NOM"].ToString().Trim();
			}
		}

		/// <summary>
		/// Searches the typed key. The combo is emptied, BuscaProducto adds the product if found,
		/// and the key padded to 30 characters is looked up. So "ABC" is searched as "ABC" followed
		/// by 27 spaces and matches values stored with that trailing padding; a key longer than 30
		/// characters is cut.
		/// </summary>
		private void ImgbuscaProd_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string lsProClave;
			cmbProducto.Items.Clear();
			cmbProducto.ClearSelection();
			BuscaProducto(Ed_Producto.Text);
			
			lsProClave		= Ed_Producto.Text+"                              ";
			lsProClave		=	lsProClave.Substring(0,30);
			if (cmbProducto.Items.FindByValue(lsProClave) !=null)
			{
				cmbProducto.Items.FindByValue(lsProClave).Selected = true;
				lsProducto = cmbProducto.Items.FindByValue(lsProClave).Value;
				EstadoProducto(cmbProducto.SelectedValue.ToString());
                if (Session["sBase"].ToString() == "FH_GALDEVIA")
                    Ed_Lote.Text = "Calculado";
                else
                    Ed_Lote.Text = "";
                Ed_Serie.Text = "";
			}
			else
			{
				// After the Clear above, this placeholder exists only if an item with value 88888
				// was added since; the null check covers the case where it was not. Key and
				// quantity are cleared, so the next save stops at the missing-product message.
				ListItem li	=	cmbProducto.Items.FindByValue("88888");
				if (li != null)
					li.Selected = true;
				Ed_Producto.Text="";
				Ed_Cantidad.Text="";
			}
		}

		/// <summary>
		/// Same padded lookup as ImgbuscaProd_Click, but on the already filled kit combo. An
		/// unknown key selects the 'Sin Seleccion' item from LlenaComboKitProductos and clears the
		/// kit key.
		/// </summary>
		private void ImgKitbuscaProd_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			string lsProClave;
			cmbKitProducto.ClearSelection();
			lsProClave		= Ed_KitProducto.Text+"                              ";
			lsProClave		=	lsProClave.Substring(0,30);
			if (cmbKitProducto.Items.FindByValue(lsProClave) !=null)
			{
				cmbKitProducto.Items.FindByValue(lsProClave).Selected=true;
			}
			else
			{
				cmbKitProducto.Items.FindByValue("Sin Seleccion").Selected = true;
				Ed_KitProducto.Text = "";
			}
		}

		private void cmbKitProducto_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			Ed_KitProducto.Text = cmbKitProducto.SelectedValue.ToString();
		}

		private void Ed_Producto_TextChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Reads the product row by key and sets the controls from its BSerie code: "L" enables
		/// lot, "S" enables serial, "T" enables both, and any other code enables neither. It also
		/// stores the numeric Producto id in lsProducto and copies a non-null PesoKilogramos into
		/// Ed_Peso. With no matching product, both checkboxes stay cleared and lsProducto keeps its
		/// value.
		/// </summary>
		private void EstadoProducto(string fsClaveProducto)
		{
		    chLote.Checked = false;
			chSerie.Checked = false;
            Ed_Lote.Enabled = false;
            Ed_Serie.Enabled = false;

			DataTable dtsSalida = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, "Select Producto,BSerie,pesoKilogramos from producto  with (nolock) Where Claveproducto = '" + ValorSql(fsClaveProducto) + "'");
			if (dtsSalida.Rows.Count > 0)
			{
				lsProducto =dtsSalida.Rows[0]["Producto"].ToString();
                if (dtsSalida.Rows[0]["Bserie"].ToString() == "L" || dtsSalida.Rows[0]["Bserie"].ToString() == "T")
				{
					chLote.Checked = true;
				    Ed_Lote.Enabled = true;
				}
				if (dtsSalida.Rows[0]["Bserie"].ToString() == "S" ||dtsSalida.Rows[0]["Bserie"].ToString() == "T")
				{
					chSerie.Checked = true;
				    Ed_Serie.Enabled = true;
                }
				if (dtsSalida.Rows[0]["PesoKilogramos"] != System.DBNull.Value )
				{
					Ed_Peso.Text =dtsSalida.Rows[0]["PesoKilogramos"].ToString();
				}
			}
		}

		protected void imgCatProductos_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			LlenaComboProductos();
		}

		protected void ImgbuscaProd_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
		{
		
		}

		/// <summary>
		/// Prepares a new line for the given key: quantity and cost reset to "0", serial cleared,
		/// and the key saved in Session["ClaveProducto"]. The LEFT JOIN to Existencia for warehouse
		/// AlmacenSCab does not filter the product out, so it is found whether or not stock exists.
		/// Only the first row is used, and its item is added only if the combo lacks that key.
		/// </summary>
		private void BuscaProducto(string fsClaveProducto)
		{
			Ed_Producto.Text = fsClaveProducto;
            Session.Add("ClaveProducto", fsClaveProducto);
			Ed_Cantidad.Text				= "0";
			Ed_Serie.Text					= "";
			Ed_Costo.Text					= "0";

            string		sSql;
            DataTable	dtsBusca;
            System.Web.UI.WebControls.ListItem	liBuscaPro;

			sSql = "SELECT Descripcion as producto, claveproducto from producto p  with (nolock)  LEFT OUTER JOIN Existencia e  with (nolock) ON e.Almacen = " + Session["AlmacenSCab"].ToString(); 
			sSql += " And e.Producto = p.Producto  where claveproducto='" + ValorSql(fsClaveProducto) + "'";
			dtsBusca = clsPersLorraVio.BuscaInfoTabla(lsServidor,lsBase, sSql);
			if (dtsBusca.Rows.Count > 0)
			{
				if (cmbProducto.Items.FindByValue(dtsBusca.Rows[0]["claveProducto"].ToString()) == null)
				{
					liBuscaPro = new System.Web.UI.WebControls.ListItem(dtsBusca.Rows[0]["Producto"].ToString().Trim(),dtsBusca.Rows[0]["claveProducto"].ToString());
					cmbProducto.Items.Add(liBuscaPro);
				}
				Ed_Producto.Text = dtsBusca.Rows[0]["ClaveProducto"].ToString().Trim();
			}
		}

		/// <summary>
		/// A new line is allowed only while StatusAsn is pending. Accion NUEVO is not EDIT, so the
		/// page reloaded in frame 0 skips LLenaObjetos and starts with empty fields.
		/// </summary>
		protected void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
			if (Session["StatusAsn"].ToString().Trim() == "PENDIENTE" || Session["StatusAsn"].ToString().Trim() == "PENDING")
			{
				Session.Add("Accion", "NUEVO");
				Session.Add("Consecutivo", "0");
				this.Page.RegisterStartupScript("FrameRefresh5", "<script languaje=javascript>window.parent.frames[0].location='FH_ordenEntradadetedit.aspx';</script>");
			}
		}

        /// <summary>
        /// Builds an XML request naming location MX1, the optional RMA, the product key and the
        /// serial, and writes it to a temporary file named from the current hour, minute and
        /// second. A response file is then written from ContenidoXML, which is "" here, and read
        /// back. Every Notes element's text is joined with "|", the text "Serial Number is
        /// Invalid|" is removed, and the trailing "|" is dropped. Both files are deleted before
        /// returning.
        /// </summary>
        private string BuscaUbicacionCalranex(string RMA, string ClaveProducto, string Serie)
        {
            string SerieEquipo = "";
            string ContenidoXML;
            string RutaArchivo;
            string RutaRespuesta;
            string Ubicacion;

	        RutaArchivo = "c:\\tmp\\" + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + ".xml";
	        ContenidoXML = "";
	        Ubicacion = "MX1";
	        StreamWriter sw = new StreamWriter(RutaArchivo);
	        sw.WriteLine("<DispositionRequest>");
	        sw.WriteLine("<LocationIdentifier>" + Ubicacion + "</LocationIdentifier>");
	        if (RMA.Trim().Length > 0) 
	            sw.WriteLine("<RMAIdentifier>" + RMA + "</RMAIdentifier>");
	        sw.WriteLine("<LineItem>");
	        sw.WriteLine("<ProductIdentifier>" + ClaveProducto + "</ProductIdentifier>");
	        sw.WriteLine("<SerialIdentifier>" + Serie + "</SerialIdentifier>");
	        sw.WriteLine("</LineItem>");
	        sw.WriteLine("</DispositionRequest>");          
	        sw.Close();
	        RutaRespuesta = "c:\\tmp\\resp" + DateTime.Now.Hour.ToString() + DateTime.Now.Minute.ToString() + DateTime.Now.Second.ToString() + "_calranex.xml";
	        StreamWriter sw2 = new StreamWriter(RutaRespuesta);
	        sw2.Write(ContenidoXML);
	        sw2.Close();
	        sw2 = null;
	        sw = null;
	        //Leer XML
	        XmlTextReader xmlElements = new XmlTextReader(RutaRespuesta);
	        // With XmlResolver set to null, the reader resolves no external DTDs or entities while
	        // reading the file.
	        xmlElements.XmlResolver = null;
	        while (xmlElements.Read())
	        {
	            XmlNodeType nType = xmlElements.NodeType;
	            if (nType == XmlNodeType.Element)
	            {
	                switch (xmlElements.Name)
	                {
	                    case "Notes":
	                        // Example: Notes "Serial Number is Invalid" then "Rack UA01" give ""
	                        // after the first and "Rack UA01|" after the second. That becomes
	                        // "Rack UA01" once the last separator is cut below.
	                        SerieEquipo = SerieEquipo + xmlElements.ReadElementContentAsString() + "|";
	                        SerieEquipo = SerieEquipo.Replace("Serial Number is Invalid|", "");
	                        break;
	                }
	            }
	        }
            if (SerieEquipo.Trim().Length>0)
            {
                SerieEquipo = SerieEquipo.Substring(0, SerieEquipo.Length - 1);
            }
            
	        xmlElements.Close();
	        //Elimina Archivos Temporales
	        FileInfo fi = new FileInfo(RutaArchivo);
	        if (fi.Exists) fi.Delete();
	        System.IO.File.Delete(RutaRespuesta);
	        return SerieEquipo;
        }

        /// <summary>
        /// Suggests a location only for FH_CALRANEX warehouses above 43 when product, serial and
        /// Oen_referencia are present; otherwise nothing happens. Any exception, from parsing
        /// Almacen to reading the response file, ends in the same no-data message.
        /// </summary>
        protected void imgLocDGI_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            string Localidades;
            try
            {
                if (Session["sBase"].ToString() == "FH_CALRANEX" && int.Parse(Session["Almacen"].ToString()) > 43 && Ed_Producto.Text.ToString().Trim() != "" && Ed_Serie.Text.ToString().Trim() != "" && Session["Oen_referencia"] != null)
                {
                    Localidades = BuscaUbicacionCalranex(Session["Oen_referencia"].ToString().ToUpper(), Ed_Producto.Text.ToString().ToUpper(), Ed_Serie.Text.ToString());
                    if (Localidades!="")
                    {
                        // Takes the word that starts after the first " U". For "Rack UA012 ok",
                        // ini is 5 and the next space is at 10, giving "UA012", which is then
                        // padded to 15 characters. Without " U", IndexOf gives -1 and ini becomes
                        // 0, so the first word is taken. The added space ensures the last word
                        // also ends in a space.
                        int ini = Localidades.IndexOf(" U", 0) + 1;
                        Localidades = Localidades + " ";
                        Localidades = Localidades.Substring(ini, Localidades.IndexOf(" ", ini) - ini).Trim() + "               ";
                        Localidades = Localidades.Substring(0, 15);
                        cmbLocalizacion.ClearSelection();
                        if (cmbLocalizacion.Items.FindByValue(Localidades) != null)
                        {
                            cmbLocalizacion.Items.FindByValue(Localidades).Selected = true;
                        }
                        else
                        {
                            oPers.ShowMessage("La localidad " + Localidades.Trim() + " no se encuentra en el almacen de la orden",this);
                        }
                    }                    
                    else
                    {
                        oPers.ShowMessage("No se encuentran datos en la base datos del cliente ",this);
                    }
                }
            }
            catch
            {
                oPers.ShowMessage("No se encuentran datos en la base datos del cliente ", this);
            }
        }

        /// <summary>
        /// First half of posting: sets AfectoInventarioEntrada to "0" and EnviaNotificacion to "1".
        /// When several orders share this Oen_referencia, all their tickets go to
        /// ConfirmaAfectacionEntrada; otherwise only this ticket goes to ConfirmaAfectacion. Both
        /// receive this page's name and form id, and the request that comes back with "do" is
        /// handled by Page_Load.
        /// </summary>
        protected void imgAfectaEntrada_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Session.Add("Id_Incidencia", Session["id_incidencia"].ToString());
            Session["AfectoInventarioEntrada"] = "0";
            Session["EnviaNotificacion"] = "1";

            string ssq = "select id_incidencia from ordenentrada where oen_referencia='" + ValorSql(Session["Oen_referencia"].ToString()) + "'";
            oPers.Sentencia = ssq;
            DataSet ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 1)
            {
                int i = 0;
                string[] sDatos = new string [ds.Tables[0].Rows.Count];
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    sDatos[i] = dr["id_incidencia"].ToString();
                    i = i + 1;
                }
                oPers.ConfirmaAfectacionEntrada(sDatos, "FH_OrdenEntradaDetEdit.aspx", this, "frmCapturaOrdEntDetEdit", Session["Oen_referencia"].ToString());
            }
            else
            {
                oPers.ConfirmaAfectacion(Session["Id_Incidencia"].ToString(), "FH_OrdenEntradaDetEdit.aspx", this, "frmCapturaOrdEntDetEdit");
            }
        }

        /// <summary>
        /// Posts the receipt for Session["Id_Incidencia"]. FH_GALROLOR pre-checks come first and
        /// return at once on failure. Status checks follow, then GuardaEntrada does the posting,
        /// followed by the per-database steps and a final check of CargaEntradaMasiva.
        /// </summary>
        private void AfectaInventario()
        {
            int iRetValue = 0;
            string sSql;
            string sq;
            string sProductos = "";
            string sError = "";
            bool bEnviaNotificacion = true;
            string sErrorTaltedex = "";
            string sDocumentoExcelAduanal;

            if (Session["sBase"].ToString() == "FH_GALROLOR")
            {
                oPers.Sentencia = "select ClaveProducto from ordenentrada oe with(nolock) ";
                oPers.Sentencia += "inner join OrdenEntradaDetalle oed with(nolock) on oed.ID_OrdenEntrada=oe.ID_OrdenEntrada ";
                oPers.Sentencia += "inner join Producto p with(nolock) on p.Producto=oed.Producto ";
                // Every product on the receipt must have a UPC. sProductos collects the keys that lack
                // one, each followed by a comma.
                oPers.Sentencia += "where ID_Incidencia=" + Session["Id_Incidencia"].ToString() + "	and rtrim(ltrim(upc))=''";
                DataSet dsSinUpc = oPers.BuscaInfo();
                if (dsSinUpc.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in dsSinUpc.Tables[0].Rows)
                    {
                        sProductos = sProductos + dr["claveproducto"].ToString().Trim() + ',';
                    }

                    oPers.ShowMessage("Hay productos que no cuentan con upc " + sProductos, this);
                    return;
                }

                oPers.Sentencia = "select ID_OrdenEntradaDetalle,oed_pedimento,Oed_FechaPedimento,ClaveProducto from OrdenEntradaDetalle oed with(nolock)  ";
                oPers.Sentencia += "inner join OrdenEntrada oe with(nolock) on oe.ID_OrdenEntrada=oed.ID_OrdenEntrada  ";
                oPers.Sentencia += "inner join Producto p with(nolock) on p.Producto=oed.Producto  ";
                oPers.Sentencia += "inner join B2B_3B2CAB b2b with(nolock) on b2b.Id_Incidencia=oe.ID_Incidencia ";
                // Selects lines with a positive quantity, on a ticket that has a b2b_3b2 header,
                // that lack a pedimento, a pedimento date or an aduana.
                oPers.Sentencia += "where oe.ID_Incidencia=" + Session["Id_Incidencia"].ToString() + " and (Oed_pedimento='' or Oed_FechaPedimento is null or Oed_Aduana='') and oed_cantidad>0";
                DataSet dsSinPedimento = oPers.BuscaInfo();


                if (dsSinPedimento.Tables[0].Rows.Count > 0)
                {

                    oPers.Sentencia = "SELECT ID_OrdenEntrada,ID_Incidencia,Oen_Pedimento, Oen_FechaPedimento,Oen_Aduana ";
                    oPers.Sentencia += " FROM FH_GALROLOR..OrdenEntrada WITH(NOLOCK) ";
                    // Those lines block posting only when the order header itself also lacks one
                    // of these values, outside warehouses 8, 9 and 10. A complete header lets the
                    // lines through.
                    oPers.Sentencia += " WHERE ID_Incidencia=" + Session["Id_Incidencia"].ToString() + " AND  (Oen_Pedimento='' or Oen_FechaPedimento is null or Oen_Aduana='') and Almacen not in(8,9,10) ";

                    DataSet sdatos = oPers.BuscaInfo();

                    if (sdatos.Tables[0].Rows.Count > 0)
                    {
                        foreach (DataRow dr in dsSinPedimento.Tables[0].Rows)
                        {
                            sProductos = sProductos + dr["claveproducto"].ToString().Trim() + ',';
                        }
                        oPers.ShowMessage("Hay productos que no tienen Pedimento o FechaPedimento " + sProductos, this);
                        return;
                    }

                }
            }

            Session["AfectoInventarioEntrada"] = "1";
            // A receipt already PROCESADA, or an order still Activa, is only reported, and
            // GuardaEntrada is not called.
            if (Session["EstatusEntrada"].ToString() == "PROCESADA")
            {
                oPers.ShowMessage("La entrada ya esta afectada", this);
            }
            else
            {
                if (Session["EstatusOrden"].ToString() == "Activa")
                {
                    oPers.ShowMessage("La orden continua activa", this);
                }
                else
                {
                    // FH_TALTEDEX entries first get a database backup to a .bak file named after
                    // the base, the current date and time to the minute, and the person id. Then
                    // sp_costoaduanal_V2 runs for the ticket.
                    if (Session["sBase"].ToString() == "FH_TALTEDEX" && Session["Procedimiento"].ToString() == "Entrada") {
                        string ArcRespaldo = "E:\\Respaldo BD\\" + lsBase.Trim() + "\\" + lsBase.Trim() + "_" + System.DateTime.Now.Year.ToString() + "" + System.DateTime.Now.Month.ToString().PadLeft(2, '0') + "" + System.DateTime.Now.Day.ToString().PadLeft(2, '0') + "" + System.DateTime.Now.Hour.ToString().PadLeft(2, '0') + "" + System.DateTime.Now.Minute.ToString().PadLeft(2, '0') + "_" + Session["id_Persona"].ToString() + ".bak";

                        //Realizando Back Up
                        oPers.Sentencia = "BACKUP DATABASE " + lsBase.Trim() + " TO DISK='" + ArcRespaldo + "'";
                        oPers.Ejecuta();

                        sq = "execute sp_costoaduanal_V2 " + Session["Id_Incidencia"].ToString();
                        oPers.Sentencia = sq;
                        DataSet dsCostoAduanal12 = oPers.BuscaInfo();

                        // Any returned rows are sent to the browser as
                        // ProductosSinCostoAduanal.xls, built from a template chosen by
                        // Session["lang"]. Response.End ends the request, so posting does not
                        // happen. With no rows, sp_CargaCostosXAduana runs and posting continues.
                        if (dsCostoAduanal12.Tables[0].Rows.Count > 0)
                        {
                            Session["lsDataset"] = "Consulta";

                            if (Session["lang"].ToString() == "es-MX")
                            {
                                sDocumentoExcelAduanal = "c:\\SylaLioPlantillas\\CostoAduanal.es-MX.xls";
                            }else{
                                sDocumentoExcelAduanal = "c:\\SylaLioPlantillas\\CostoAduanal.xls";
                            }
                            

                            // The report engine fills the template with the rows under the table
                            // name stored in Session["lsDataset"]. It writes the workbook into
                            // memory, and the bytes are then sent with their length.
                            FlexCel.Report.FlexCelReport xlsCostoAduanal = new FlexCel.Report.FlexCelReport();
                            xlsCostoAduanal.AddTable(Session["lsDataset"].ToString(), dsCostoAduanal12.Tables[0]);
                            xlsCostoAduanal.SetValue("BookCount", 0);

                            byte[] resultCostoAduanal = null;

                            using (FileStream reportCostoAduanal = new FileStream(sDocumentoExcelAduanal, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                            {
                                using (MemoryStream streamCostoAduanal = new MemoryStream())
                                {
                                    xlsCostoAduanal.Run(reportCostoAduanal, streamCostoAduanal);
                                    resultCostoAduanal = streamCostoAduanal.ToArray();
                                }
                            }

                            Response.Clear();
                            Response.AddHeader("Content-Disposition", "attachment; filename=ProductosSinCostoAduanal.xls");
                            Response.AddHeader("Content-Length", resultCostoAduanal.Length.ToString());
                            Response.ContentType = "application/excel";
                            Response.BinaryWrite(resultCostoAduanal);
                            Response.End();
                            xlsCostoAduanal.ClearConnections();

                            return;
                        }

                        sq = "execute sp_CargaCostosXAduana " + Session["Id_Incidencia"].ToString();
                        oPers.Sentencia = sq;
                        oPers.Ejecuta();

                    }

                    iRetValue = 0;
                    sSql = "sp_CargaEntradaMasivaWeb  0,0,14,0," + Session["Id_Incidencia"].ToString() + "," + Session["Id_Persona"].ToString();
                    oPers.Sentencia = sSql;
                    
                    string sOrigen ="";
                    bool bIntercamibio = false;
                    DataSet dtsDatosAux = null;
                    //Se revisa para obtener los datos que habran la NotifiDev
                    if (Session["sBase"].ToString().ToUpper() == "FH_GALROLOR")
                    {
                        // For FH_GALROLOR the notification flag comes from the session.
                        // imgAfectaEntrada_Click sets it to "1" and a successful post sets it to
                        // "0", so a repeated post of the same ticket sends no notification. Other
                        // databases always notify.
                        bEnviaNotificacion = Session["EnviaNotificacion"].ToString().Trim() == "1";
                    }
                    // GuardaEntrada reports success and fills sOrigen, bIntercamibio and
                    // dtsDatosAux by reference. sOrigen is the text shown after the failure
                    // message.
                    bool lbRetorno = oPers.GuardaEntrada(Session["Id_Incidencia"].ToString(), ref sOrigen, (System.Web.UI.Page)this, ref bIntercamibio, ref dtsDatosAux, bEnviaNotificacion);
                    if (!lbRetorno)
                    {
                        // On failure, FH_CALRANEX collects the product keys of dtsDatosAux, shows
                        // a fixed message and falls through to the CargaEntradaMasiva check below.
                        // Other databases show sOrigen and return.
                        if (Session["sBase"].ToString() == "FH_CALRANEX") {
                            foreach (DataRow dr in dtsDatosAux.Tables[0].Rows)
                            {
                                sErrorTaltedex = sErrorTaltedex + dr["claveproducto"].ToString() + ',';
                            }
                            oPers.ShowMessage("La cantidad de la entrada supera a los de la salida",this);
                        }
                        else
                        {
                            oPers.ShowMessage("No se proceso la entrada por:\\n" + sOrigen,this);
                            // When the bulk-load table has error rows, report settings are left in
                            // Session: sReporte and sError, with sQry assigned three times, so
                            // only its last value remains.
                            sSql = "Select * from CargaEntradaMasiva m  with (nolock) Inner Join Fh_Gestion..Fh_Mensaje j  with (nolock) On J.Id_Mensaje = m.Estatus Where Estatus > 1 And Id_Incidencia = " + Session["Id_Incidencia"].ToString();
                            DataTable dtsInventario = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sSql);
                            if (dtsInventario.Rows.Count > 0)
                            {
                                Session.Add("sQry", "Select Top 1 Producto From producto  with (nolock) where Producto = -1000");
                                Session.Add("sQry", "Select Getdate()");
                                Session.Add("sQry", "Select getdate() Fecha");
                                Session.Add("sReporte", "Verifique Entrada");
                                Session.Add("sError", sError);
                            }
                            return;
                        }
                    }
                    else
                    {
                        // After a successful post, ArchivoFactura writes and sends the entry file
                        // where it applies, and FH_GALROLOR sends mail. FH_CALRANEX calls the
                        // TerminaServicio web service with the ticket; an exception from that call
                        // is ignored, so the post still counts as done.
                        ArchivoFactura();
                        if (Session["sBase"].ToString().Trim().ToUpper() == "FH_GALROLOR")
                        {
                            EnviaCorreo();
                            if (bEnviaNotificacion) 
                                Session["EnviaNotificacion"] = "0"; 
                        }
                        if (Session["sBase"].ToString() == "FH_CALRANEX")
                        {
                            global::SelroLin.TerminaServicio webService = new global::SelroLin.TerminaServicio();
                            webService.Id_Aplicacion = 6;
                            webService.Ticket = Session["Id_Incidencia"].ToString();
                            webService.ID_Persona = Session["id_Persona"].ToString();
                            webService.Servidor = Session["sServidor"].ToString();
                            try
                            {
                                webService.CALRANEX_UpDatePickUpMade();
                            }
                            catch
                            {
                                //do not care
                            }
                        }
                    }                  
                    // Rows with Estatus above 1 in CargaEntradaMasiva for this ticket are treated
                    // as rejected lines. The query is stored in Session["sQry"] and the user is
                    // told the entry was not processed.
                    sSql = "Select * from CargaEntradaMasiva m  with (nolock) Inner Join Fh_Gestion..Fh_Mensaje j  with (nolock) On J.Id_Mensaje = m.Estatus Where Estatus > 1 And Id_Incidencia = " + Session["Id_Incidencia"].ToString();
                    DataTable dtsInvent = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sSql);
                    if (dtsInvent.Rows.Count > 0)
                    {
                        Session.Add("sQry", sSql);
                        Session.Add("sReporte", "Verifique Entrada");
                        oPers.ShowMessage("No se proceso la entrada por: " + System.Convert.ToString(iRetValue),this);
                    }
                    else
                    {
                        if (iRetValue > 0)
                        {
                            oPers.ShowMessage("No se afecto el inventario por: " + System.Convert.ToString(iRetValue),this);
                        }
                        else
                        {
                           oPers.ShowMessage("Inventario afectado",this);

                        }
                        
                    }
                }
            }
        }



        /// <summary>
        /// Writes the fixed-width entry file only for Entidad 130 outside warehouses 1 and 4, and
        /// only once the ticket has rows in Entrada. Each record starts with a five-character tag:
        /// IV001 to IV015 for the header block, five records from IV020 to IV027 per detail line,
        /// and IV099 with the running count. The file is then passed to an external sender program,
        /// and the request waits for it to exit.
        /// </summary>
        void ArchivoFactura()
        {
            //Creación el archivo de salida para Galdevia
            string sFile = "";
            string lsRutaFactura="";
            string sNombreArchivo = "";
            string lsEspacio = "";
            string sTransport = "";
            string lsMoneda = "";
            string sq;
            DataTable dtbl;
            int iNumRenglon = 1;
            int iEntrada = 0;

            if (Session["Entidad"].ToString() != "130")
            {
                return;
            }
            if (int.Parse(Session["Almacen"].ToString().Trim())==1 || int.Parse(Session["Almacen"].ToString().Trim())==4)
            {
                return;
            }
            // isnull(Count(...),0) always returns one row, so iEntrada is the number of Entrada
            // rows for the ticket. A value of 0 means inventory was not posted, and no file is
            // written.
            sq = "select isnull(Count(id_incidencia),0) cont from  Entrada  with (nolock) where Id_Incidencia = " + Session["Id_Incidencia"].ToString();
            dtbl = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sq);
            if (dtbl.Rows.Count > 0)
            {
                iEntrada = int.Parse(dtbl.Rows[0]["cont"].ToString());
            }
            if (iEntrada == 0)
            {
                oPers.ShowMessage("Para emitir archivo de entrada la orden debe afectar inventario",this);
                return;
            }

            // The output folder comes from the ID_Out_Origen parameter. When the parameter is
            // missing, the path starts with a bare backslash.
            sq = "select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro ='ID_Out_Origen'";
            dtbl = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sq);
            if (dtbl.Rows.Count > 0)
            {
                lsRutaFactura = dtbl.Rows[0]["pag_valor"].ToString().Trim();
            }

            // The file name is day, month, two-digit year, hour, minute and second, each in two
            // digits, plus .txt. If that file exists, the name is built again from the clock.
            sNombreArchivo = System.DateTime.Now.Day.ToString().PadLeft(2, '0') + "" +
                        System.DateTime.Now.Month.ToString().PadLeft(2, '0') + "" +
                        System.DateTime.Now.Year.ToString().Substring(2, 2) + "" +
                        System.DateTime.Now.Hour.ToString().PadLeft(2, '0') + "" +
                        System.DateTime.Now.Minute.ToString().PadLeft(2, '0') + "" +
                        System.DateTime.Now.Second.ToString().PadLeft(2, '0') + ".txt";

            sFile = lsRutaFactura.Trim() + "\\" + sNombreArchivo;

            System.IO.FileInfo fi = new System.IO.FileInfo(sFile);
            if (fi.Exists)
            {
                sFile = lsRutaFactura.Trim() + "\\" + System.DateTime.Now.Day.ToString().PadLeft(2, '0') + "" +
                         System.DateTime.Now.Month.ToString().PadRight(2, '0') + "" +
                         System.DateTime.Now.Year.ToString().Substring(2, 2) + "" +
                         System.DateTime.Now.Hour.ToString().PadLeft(2, '0') + "" +
                         System.DateTime.Now.Minute.ToString().PadLeft(2, '0') + "" +
                         System.DateTime.Now.Second.ToString().PadLeft(2, '0') + ".txt";
                fi = new System.IO.FileInfo(sFile);
            }
            // The writer is also closed in finally, so it is released even when a query or a write
            // fails. The explicit Close before the sender starts flushes the file, so the sender
            // reads all of it.
            System.IO.StreamWriter objFile = fi.CreateText();
            
            try
            {
                //HEADER
                sq = "select RTrim(oen_documento) Factura,Oen_FechaFactura FechaFactura,convert(datetime,getdate(),14) hoy,";
                // Amounts are cast to two decimals and the point is removed, so the file carries
                // implied decimals: an invoice value of 1234.50 is written as 123450. PesoTotal
                // sums weight × quantity over the order's lines in the same form.
                sq += "RTrim(oen_referencia) PO,rtrim(Oen_SalesOrdeNumber) Oen_SalesOrdeNumber,";
                sq += "Replace(cast(Oen_ValorFactura as numeric(19,2)),'.','') Oen_ValorFactura,  ";
                sq += "(select Replace(rtrim(Cast( Cast(isnull(Sum(Oed_Peso * Oed_Cantidad) ,0.00)as numeric(19,2)) as Char(12))),'.','') PesoTotal";
                sq += " from ordenentradadetalle where id_ordenentrada = o.id_ordenentrada) PesoTotal,";
                sq += "Substring(Oen_Observaciones,1,20) Oen_Observaciones,  Mon_Clave, SubString(pv.RazonSocial,1,56) Proveedor,rtrim(inct_Descripcion) incoterm,";
                sq += "Oen_NumeroControl,Rtrim(Oen_GuiaAmericana) Oen_GuiaAmericana,Replace(rtrim(Cast(Cast(isnull(Oen_TipoCambio,0.00) as numeric(19,2)) as Char(12))),'.','') Bultos, substring(Rtrim(car_descripcion),1,10) Carrier ";
                sq += "from ordenentrada o  with (nolock)  ";
                sq += "  Left Outer Join Fh_Gestion..Fh_Moneda M  with (nolock) On M.Id_moneda = o.Oen_moneda  ";
                sq += "  Left Outer Join Cliente pv  with (nolock)  On pv.Cliente = o.Id_Proveedor  ";
                sq += "  Left Outer Join Fh_Gestion..Fh_incoterm co  with (nolock) On co.ID_TerminoComerNeg = o.Oen_Incoterm  ";
                sq += "  Left Outer Join FHL..Carrier c On c.Id_Carrier = o.Id_Carrier";
                sq += " where id_incidencia = " + Session["Id_Incidencia"].ToString();

                dtbl = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sq);
                if (dtbl.Rows.Count > 0)
                {
                    // sFecha is the invoice date as yyMMdd. sHora is the current time as yyMMdd
                    // followed by HH:mm:ss with colons.
                    string sFecha = string.Format("{0:yyMMdd}", dtbl.Rows[0]["FechaFactura"]);
                    string sHora = string.Format("{0:yyMMddHH:mm:ss}", System.DateTime.Now);
                    // Fields are padded with spaces to fixed widths. PadRight and PadLeft never
                    // cut, so a longer value shifts every later field on the record.
                    objFile.WriteLine("IV001" + dtbl.Rows[0]["Factura"].ToString().PadRight(20, ' ') + "" +
                                         sFecha + "" +
                                         sHora + "  S");
                    iNumRenglon++;

                    objFile.WriteLine("IV002" + dtbl.Rows[0]["PO"].ToString().PadRight(20, ' ') + "" +
                                         lsEspacio.ToString().PadLeft(6, ' ') + "" +
                                         dtbl.Rows[0]["Oen_GuiaAmericana"].ToString().PadRight(20, ' ') + "" +
                                         lsEspacio.ToString().PadLeft(20, ' ') + "" +
                                         dtbl.Rows[0]["Oen_SalesOrdeNumber"].ToString().PadLeft(20, ' '));
                    iNumRenglon++;

                    objFile.WriteLine("IV003" + dtbl.Rows[0]["Oen_ValorFactura"].ToString().PadLeft(14, ' ') + "" +
                                        dtbl.Rows[0]["PesoTotal"].ToString().PadLeft(12, ' ') + "" +
                                        dtbl.Rows[0]["Oen_NumeroControl"].ToString().PadRight(20, ' ') + "" +
                                        lsEspacio.ToString().PadLeft(20, ' ') + "" +
                                        dtbl.Rows[0]["Mon_Clave"].ToString().PadRight(3, ' '));
                    // lsMoneda keeps the invoice currency for the IV023 record of each detail
                    // line.
                    lsMoneda = dtbl.Rows[0]["Mon_Clave"].ToString().PadRight(3, ' ');
                    iNumRenglon++;
                    
                    sTransport = "Terrestre";

                    objFile.WriteLine("IV004" + lsEspacio.ToString().PadLeft(12, ' ') + "" +
                                         lsEspacio.ToString().PadLeft(12, ' ') + "" +
                                         dtbl.Rows[0]["Bultos"].ToString().PadLeft(20, ' ') + "" +
                                         sTransport.ToString().PadRight(20, ' ') + "" +
                                         lsEspacio.ToString().PadLeft(20, ' ') + "" +
                                         lsEspacio.ToString().PadLeft(15, ' '));
                    iNumRenglon++;

                    //COMPLETA RENGLON
                    objFile.WriteLine("IV005" + lsEspacio.ToString().PadLeft(40, ' ') + "" + lsEspacio.ToString().PadLeft(3, ' '));
                    iNumRenglon++;
                    
                    // IV10I to IV14B are text records of 56 or 3 characters, filled from the
                    // supplier name, fixed literals or blanks.
                    objFile.WriteLine("IV10I" + dtbl.Rows[0]["Proveedor"].ToString().PadRight(56, ' '));
                    iNumRenglon++;
                    objFile.WriteLine("IV10S" + lsEspacio.ToString().PadLeft(56, ' '));
                    iNumRenglon++;
                    sTransport = "Galdevia Comunication S.A. de C.V.";
                    objFile.WriteLine("IV10B" + sTransport.ToString().PadRight(56, ' '));
                    iNumRenglon++;
                    objFile.WriteLine("IV11I" + lsEspacio.ToString().PadLeft(56, ' '));
                    iNumRenglon++;
                    objFile.WriteLine("IV11S" + lsEspacio.ToString().PadLeft(56, ' '));
                    iNumRenglon++;
                    objFile.WriteLine("IV11B" + lsEspacio.ToString().PadLeft(56, ' '));
                    iNumRenglon++;
                    sTransport = "Calle Ejemplo No 100 Int 1 Col Centro";
                    objFile.WriteLine("IV12I" + sTransport.ToString().PadRight(56, ' '));
                    iNumRenglon++;
                    objFile.WriteLine("IV12S" + lsEspacio.ToString().PadLeft(56, ' '));
                    iNumRenglon++;
                    sTransport = "Av. Ficticia # 200 piso 1 Col. Modelo C.P. 00000";
                    objFile.WriteLine("IV12B" + sTransport.ToString().PadRight(56, ' '));
                    iNumRenglon++;
                    sTransport = "México";
                    objFile.WriteLine("IV13I" + sTransport.ToString().PadRight(56, ' '));
                    iNumRenglon++;
                    objFile.WriteLine("IV13S" + lsEspacio.ToString().PadLeft(56, ' '));
                    iNumRenglon++;
                    sTransport = "México";
                    objFile.WriteLine("IV13B" + sTransport.ToString().PadRight(56, ' '));
                    iNumRenglon++;
                    sTransport = "MEX";
                    objFile.WriteLine("IV14I" + sTransport.ToString().PadRight(3, ' '));
                    iNumRenglon++;
                    objFile.WriteLine("IV14S" + lsEspacio.ToString().PadLeft(3, ' '));
                    iNumRenglon++;
                    sTransport = "MEX";
                    objFile.WriteLine("IV14B" + sTransport.ToString().PadRight(3, ' '));
                    iNumRenglon++;
                    objFile.WriteLine("IV015" + dtbl.Rows[0]["incoterm"].ToString().PadRight(4,' ') + "" + 
                                      lsEspacio.ToString().PadLeft(3, ' ') + "" +
                                      dtbl.Rows[0]["Carrier"].ToString().PadRight(10, ' '));
                    //END RENGLON

                    sq = "select Oed_SecuenciaFactura,Pa_Clave,ClaveProducto,p.Marca,p.Modelo,  Replace(cast(Isnull(Oed_Costo,0) * ";
                    // Per-line amounts use the same implied-decimal form. FletePartida spreads the
                    // order's total freight by weight: with freight 100.00 and a line weight of 20
                    // out of an order total of 80, the line gets 25.00, written as 2500.
                    sq += "Isnull(Oed_Cantidad,0) as numeric(19,2)),'.','') CostoPartida,  u.Id_Unidad,Replace(cast(Isnull(Oed_Cantidad,0) as numeric(12,2)),'.','')";
                    sq += " Cantidad,  Replace(cast(Isnull(Oed_Costo,0) as numeric(19,2)),'.','') CostoU,  Replace(cast(Oed_Peso as numeric(19,2)),'.','')";
                    sq += " Oed_Peso,  Replace(cast(Isnull(Oed_Peso,0) * Isnull(Oed_Cantidad,0)";
                    sq += " as numeric(19,2)),'.','') PesoPartida,  Replace(cast(";
                    sq += "(Oen_CostoTotalFlete * (Isnull(Oed_Peso,0) * Isnull(Oed_Cantidad,0)))/Oen_PesoTotal  as";
                    sq += " numeric(19,2)),'.','')    FletePartida,  Mon_Clave,Oed_Serie";
                    sq += "  from ordenentrada o  with (nolock)  ";
                    sq += "	Inner Join ordenentradaDetalle d  with (nolock) On d.Id_OrdenEntrada = o.Id_OrdenEntrada  ";
                    sq += "	Left Outer Join Fh_Gestion..fh_Pais pa  with (nolock) On pa.Id_Pais = d.Id_Pais  ";
                    sq += "	Inner Join Producto p  with (nolock) On p.Producto = d.producto ";
                    sq += "  Left Outer Join Fh_Gestion..Fh_Moneda M  with (nolock) On M.Id_moneda = o.Id_DivisaFlete  ";
                    sq += "  Left Outer Join Unidad u  with (nolock) On u.Id_Unidad_FHL = d.Id_Unidad";
                    sq += "  Where Id_Incidencia = " + Session["Id_Incidencia"].ToString();

                    dtbl = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, sq);
                    if (dtbl.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtbl.Rows)
                        {
                            // IV020 carries the invoice sequence and country code; IV021 the key,
                            // brand and model; IV022 is blank; IV023 the amounts; IV027 the
                            // serial.
                            objFile.WriteLine("IV020" + dr["Oed_SecuenciaFactura"].ToString().PadLeft(4, ' ') + "" +
                                            dr["Pa_Clave"].ToString().PadLeft(3, ' '));
                            iNumRenglon++;

                            objFile.WriteLine("IV021" + dr["ClaveProducto"].ToString().PadLeft(20, ' ') + "" +
                                              dr["Marca"].ToString().PadLeft(30, ' ') + "" +
                                              dr["Modelo"].ToString().PadRight(30, ' '));
                            iNumRenglon++;
                            
                            //NO CALCULA STATUS
                            objFile.WriteLine("IV022" + lsEspacio.ToString().PadLeft(80, ' ') + "" +
                                             lsEspacio.ToString().PadLeft(3, ' '));
                            iNumRenglon++;

                            // In IV023, Id_Unidad is zero-padded to two digits, so unit 5 becomes
                            // 05. The amounts are space-padded to 12 characters.
                            objFile.WriteLine("IV023" + lsMoneda.ToString().PadLeft(3, ' ') + "" +
                                                dr["CostoPartida"].ToString().PadLeft(12, ' ') + "" +
                                                dr["Id_Unidad"].ToString().PadLeft(2, '0') + "" +
                                                dr["Cantidad"].ToString().PadLeft(12, ' ') + "" +
                                                lsEspacio.ToString().PadLeft(10, ' ') + "" +
                                                dr["CostoU"].ToString().PadLeft(12, ' ') + "" +
                                                dr["Oed_Peso"].ToString().PadLeft(12, ' ') + "" +
                                                dr["PesoPartida"].ToString().PadLeft(12, ' ') + "" +
                                                dr["FletePartida"].ToString().PadLeft(12, ' ') + "" +
                                                dr["Mon_Clave"].ToString().PadRight(3, ' '));
                            iNumRenglon++;
                            
                            sTransport = "";
                            objFile.WriteLine("IV027" + dr["Oed_Serie"].ToString().PadLeft(50, ' ') + "" +
                                                sTransport.ToString().PadLeft(3, ' '));
                            iNumRenglon++;
                        }
                        // The trailer closes the file with iNumRenglon, which began at 1 and was
                        // increased after the records written above, right-aligned in 10
                        // characters.
                        objFile.WriteLine("IV099" + iNumRenglon.ToString().PadLeft(10, ' '));
                    }

                }

                objFile.Close();
                //ftp enviar archivo
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                // The sender gets the full file path followed by ",99999". WaitForExit holds this
                // request until the sender finishes.
                p.StartInfo.FileName = "C:\\FH_IntercambioArchivos\\SendFTPGaldevia.exe";
                p.StartInfo.Arguments = fi.FullName + ",99999";
                p.Start();
                p.WaitForExit();
            }
            finally
            {
                objFile.Close();
            }
        }

        /// <summary>
        /// Sends the receipt notification through a separate clsPersLorraVio with EsHtml set. It
        /// uses the session's server, database, entity, ticket and language, with the type code
        /// "E". Nothing is sent when the ticket is empty.
        /// </summary>
        private void EnviaCorreo()
        {
            if (Session["Id_incidencia"].ToString().Trim() == "")
            {
                return;
            }
            else
            {
                clsPersLorraVio oCorreo = new clsPersLorraVio();
                oCorreo.EsHtml = true;
                oCorreo.Servidor = Session["sServidor"].ToString();
                oCorreo.DataBase = Session["sBase"].ToString();
                string Regreso;

                Regreso = oCorreo.EnviaNotificacion("E", Session["Entidad"].ToString(), Session["Id_incidencia"].ToString(), Session["Lang"].ToString());
                oCorreo = null;
            }
        }
	}
}
