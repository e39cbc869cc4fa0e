/*
 * Lists exit-order headers in a DataGrid, filtered by a date range, a status and a free-text order
 * search, and acts on the one row the user ticks in the grid's check-box column. Most buttons
 * first call IndexGrid, which copies cells of the ticked row into session keys such as
 * Id_Incidencia, Id_OrdenSalida, EstatusSalida and PorcApartado. Later handlers, and the pages
 * they redirect or transfer to, read those keys. Posting inventory takes two requests:
 * imgSalidaInventario_Click sets AfectoInventario to "0" and asks for confirmation, and a later
 * postback whose "do" query value equals Id_Incidencia runs AfectaInventario inside one SQL
 * transaction. That routine posts the exit, may generate B2B records, builds entry orders for the
 * destination warehouse, and then commits or rolls back and reports the result. Other handlers
 * write fixed-width text files, send mail, open report pages or hand ticked ticket ids back to an
 * opener window.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web.SessionState;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using DataGridControls;

using PelvaVia;
using System.Threading;
using System.Data.OleDb;
using System.Text;
using System.Data.SqlClient;
using System.Net.Mail;


namespace SylaLio
{
	/// <summary>
	/// Summary description for FH_OrdenSalidaCab.
	/// </summary>
public class FH_OrdenSalidaCab : System.Web.UI.Page {

		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		// Código generado por el Diseñador de Web Forms
		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
		protected System.Web.UI.HtmlControls.HtmlForm frmOrdenSalidaCab;
		protected System.Web.UI.WebControls.ImageButton imgRegresar;
		protected System.Web.UI.WebControls.ImageButton ImgReporte;
		protected System.Web.UI.WebControls.ImageButton ImgEnvia3a4;
		protected System.Web.UI.WebControls.ImageButton imgPickList;
		/// <summary>
		/// The two date boxes hold the filter range as culture-formatted text. Page_Load fills them
		/// on the first load, and the search code converts them to yyyyMMdd before calling the
		/// listing procedure.
		/// </summary>
		protected Westwind.Web.Controls.jQueryDatePicker da_FechaInicio;
		protected Westwind.Web.Controls.jQueryDatePicker da_FechaTermino;
		protected System.Web.UI.WebControls.ImageButton imgMensaje;
		/// <summary>
		/// Page_Load fills this list on every request through oMensajes.Descripciones. Every
		/// oMensajes.Aviso call below is passed this list, so it must be filled before any message
		/// lookup.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
		protected System.Web.UI.WebControls.ImageButton imgNuevo;
		protected System.Web.UI.WebControls.ImageButton imgEdit;
		protected System.Web.UI.WebControls.ImageButton imgPartidas;
		/// <summary>
		/// Wherever a selection is read, column 0 is cast to CheckBoxColumn. IndexGrid reads cells
		/// 1, 2, 5, 9, 12, 15, 16 and 17 by position, so reordering the grid's columns or the
		/// procedure's result changes what lands in each session key.
		/// </summary>
		protected System.Web.UI.WebControls.DataGrid Gr_Cabecera;
		protected System.Web.UI.WebControls.Label label7;
		protected System.Web.UI.WebControls.ImageButton ImExcel;
		protected System.Web.UI.WebControls.ImageButton imgDocumentos;
		protected System.Web.UI.WebControls.ImageButton imgCargaPartidas;
		protected System.Web.UI.WebControls.ImageButton imgPedidoPDF;
		protected System.Web.UI.WebControls.ImageButton imgSalidaInventario;
		protected System.Web.UI.WebControls.Label lbTitulo;
		protected System.Web.UI.WebControls.TextBox Ed_BuscarOrden;
		protected System.Web.UI.WebControls.DropDownList cmbEstatus;
		protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
		protected System.Web.UI.WebControls.ImageButton imgCorreo;

		//----------------------------------------------------------------------
		//----------------------------------------------------------------------
        clsPersLorraVio oPers = new clsPersLorraVio();
		/// <summary>
		/// Page_Load sets Idioma and Pagina before Descripciones loads the texts, so Aviso returns
		/// texts for this page in the session language.
		/// </summary>
		clsMensajes oMensajes = new clsMensajes();
        /// <summary>
        /// Read only inside AfectaInventario, which replaces it with a new instance for each B2B
        /// generation and sets it to null afterwards. ImgEnvia3a4_Click declares a local variable
        /// with the same name that hides this field.
        /// </summary>
        PelvaVia.Persistencia oPersCalranex = new PelvaVia.Persistencia(); 
        /// <summary>
        /// Receives the results of the entry-order statements in AfectaInventario.
        /// NotificaOceMinimo declares a local variable of the same name instead.
        /// </summary>
        DataSet dsTemp;
		/// <summary>
		/// lsServidor and lsBase are copied from session on every request. CargaGCabecera and the
		/// BuscaInfoTabla calls use them as the server and database.
		/// </summary>
		private string lsServidor;
		private string lsBase;
		private string lsIdPersona;

/// <summary>
/// Being static, this one value is shared by every request and every user of the page.
/// </summary>
public static string lsOrden;
		/// <summary>
		/// Entity id from session. The new and edit handlers write it back under the Entidad key
		/// before redirecting.
		/// </summary>
		private string lsEntidad;
		private SqlConnection m_Coneccion;
//================================================================================
//================================================================================
		private void Page_Load(object sender, System.EventArgs e){
            //----------------------------------------------------------------------
            //Variables para la busqueda de la fecha
            //----------------------------------------------------------------------
            string lsFechaInicio = "";
            string lsFechaTermino = "";
            // Calling ToString on a missing session key throws NullReferenceException. The page
            // therefore needs sServidor, sBase, Id_persona, Entidad and lang to be set before it
            // loads.
            lsServidor = Session["sServidor"].ToString();
            lsBase = Session["sBase"].ToString();

            lsIdPersona = Session["Id_persona"].ToString();
            lsEntidad = Session["Entidad"].ToString();
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            //-----------------------------------------------------------------------------
            // Inicializa Clase Mensajes
            //-----------------------------------------------------------------------------
            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_OrdenSalidaCab";
            // Runs on every request, postbacks included, because the message texts loaded here are
            // needed by any handler that calls Aviso.
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);

            string lsPathMensaje = "";
            string lsWindowAttributes = "";
            // Builds a centred popup spec. The quote characters break out of the JavaScript
            // string, so the browser computes left as (screen.width - 750) / 2 and top as
            // (screen.height - 400) / 2. On a 1920-pixel-wide screen that gives left = 585.
            lsWindowAttributes = "width=" + 750 + "px,height=" + 400 + "px,left='+((screen.width -" + 750 + ") / 2)+',top='+ (screen.height - " + 400 + ") / 2+',status=1,scrollbars=1";
            // Returning false cancels the image button's submit, so the popup opens on the client
            // and no postback happens.
            lsPathMensaje = "miPopup=window.open('Consulta.aspx','EntregaLugar','" + lsWindowAttributes + "'); miPopup.focus();return false;";
            imgMensaje.Attributes.Add("onClick", lsPathMensaje);
            //-----------------------------------------------------------------------------
            // Llenado de les GRD
            //-----------------------------------------------------------------------------
            if (!IsPostBack)
            {
                // Session.Add overwrites an existing key, so these lines reset whatever a previous
                // visit to the page left selected.
                Session.Add("Id_OrdenSalida", "0");
                Session.Add("EstatusSalida", "");
                Session.Add("Inc_Identificador", "");
                Session.Add("EnviaNotificacion", "1");

                // Reads the default look-back, in days, for the date filter from the gestion
                // parameter table.
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro='ID_Dias_FiltroOrdenSalida'";
                DataSet dsDias = oPers.BuscaInfo();
                // Only a null DataSet is guarded. If the parameter row is missing, Rows[0] throws.
                // A null result leaves both date boxes unchanged.
                if (dsDias!=null)
                {
                    da_FechaTermino.Text = DateTime.Now.ToShortDateString();
                    // Subtracts the parameter from today. For example, a value of 30 on the 15th
                    // of March gives the 13th of February in a non-leap year. Both values are
                    // written with ToShortDateString in the thread culture.
                    da_FechaInicio.Text = DateTime.Now.AddDays(-int.Parse(dsDias.Tables[0].Rows[0][0].ToString())).ToShortDateString();
                }

                // Status values differ by language. The default PENDIENTE or PENDING must exist in
                // cmbEstatus for the current language, otherwise FindByValue returns null and
                // setting Selected throws.
                if (Session["lang"].ToString() == "es-MX")
                {
                    cmbEstatus.Items.FindByValue("PENDIENTE").Selected = true;
                }
                else
                {
                    cmbEstatus.Items.FindByValue("PENDING").Selected = true;
                }

                // Turns each date into yyyyMMdd for the stored procedure: month 3 and day 5 become
                // 03 and 05, and the year is padded to four digits. DateTime.Parse uses the
                // culture that InitializeCulture set, which is the same culture that wrote the
                // text, so the round trip agrees.
                lsFechaInicio = DateTime.Parse(da_FechaInicio.Text).Year.ToString().PadLeft(4, '0') + DateTime.Parse(da_FechaInicio.Text).Month.ToString().PadLeft(2, '0') + DateTime.Parse(da_FechaInicio.Text).Day.ToString().PadLeft(2, '0');
                lsFechaTermino = DateTime.Parse(da_FechaTermino.Text).Year.ToString().PadLeft(4, '0') + DateTime.Parse(da_FechaTermino.Text).Month.ToString().PadLeft(2, '0') + DateTime.Parse(da_FechaTermino.Text).Day.ToString().PadLeft(2, '0');
                if (lsFechaInicio == "00000000") lsFechaInicio = "";
                if (lsFechaTermino == "00000000") lsFechaTermino = "";

                // The first procedure argument is 0 when the search box is empty and -1 otherwise.
                // The other arguments are the search text, start date, end date, status, the
                // warehouse list in GlAlmacen and the language. Single quotes in user text are
                // doubled to keep the value inside its T-SQL literal, so AB'C becomes AB''C.
                if (Ed_BuscarOrden.Text.Trim() == "")

                    CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenSalidaCabConsulta 0,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFechaInicio + "','" + lsFechaTermino + "','" + cmbEstatus.SelectedValue.ToString().Trim().Replace("'", "''") + "','" + Session["GlAlmacen"].ToString() + "','" + Session["Lang"].ToString() + "'");
                else
                    CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenSalidaCabConsulta -1,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFechaInicio + "','" + lsFechaTermino + "','" + cmbEstatus.SelectedValue.ToString().Trim().Replace("'", "''") + "','" + Session["GlAlmacen"].ToString() + "','" + Session["Lang"].ToString() + "'");
                
                // "1" means no posting is pending. A postback cannot run AfectaInventario until
                // imgSalidaInventario_Click sets this to "0".
                Session.Add("AfectoInventario", "1");
                
                // Called only on the first load, with the page, role, entity and person taken from
                // session.
                oPers.PermisosxPersona(this, Session["sRol"].ToString(), Session["Entidad"].ToString(), Session["Id_persona"].ToString());
            }

            //para reconocer si el proceso de afectar inventario ya termino o no.
            //si termino boton mostrar mensajes y embarcar
            //no termino nose realiza ninguna actualizacion.
            else
            {
                // Second half of the confirmation handshake. AfectoInventario is "0" only after
                // imgSalidaInventario_Click has passed its checks, and the posting runs only when
                // the "do" query value matches the stored incident. For example, do=1234 runs it
                // only while Id_Incidencia is 1234.
                if (Session["AfectoInventario"].ToString().Trim() == "0")
                {
                    if (Request.QueryString["do"] == Session["Id_Incidencia"].ToString())
                    {
                        // AfectaInventario sets the flag back to "1" as its first step, so
                        // refreshing the same request does not post the order twice.
                        AfectaInventario();
                    }
                }
            }

            //cuando consulta desde el listado de correos
            //caso de FH_correoOrdenSalidaCab.aspx
            if (Session["Origen"] != null)
            {
                // The page was opened from the mail list. The bBusca key marks lookup mode, and
                // while it exists the return button stays visible after Origen is removed.
                if (Session["bBusca"] == null) Session.Add("bBusca", false);
                // Action buttons are hidden so the grid only serves as a picker. imgRegresar sends
                // the ticked rows back to the opener.
                imgCorreo.Visible = false;
                imgDocumentos.Visible = false;
                imgEdit.Visible = false;
                imgSalidaInventario.Visible = false;
                imgMensaje.Visible = false;
                imgNuevo.Visible = false;
                imgPartidas.Visible = false;
                ImgReporte.Visible = false;
                imgRegresar.Visible = true;
                // Forces the processed status for the current language, so only processed orders
                // are listed for picking.
                cmbEstatus.ClearSelection();
                if (Session["Lang"].ToString() != "es-MX")
                {
                    cmbEstatus.Items.FindByValue("PROCESSED").Selected = true;
                }
                else
                    cmbEstatus.Items.FindByValue("PROCESADA").Selected = true;

                // On a postback the two date strings are still empty here, because only the
                // first-load branch fills them. Origen is removed right after, so this block runs
                // once for each arrival from the mail list.
                CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenSalidaCabConsulta 0,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFechaInicio + "','" + lsFechaTermino + "','" + cmbEstatus.SelectedValue.ToString().Trim().Replace("'", "''") + "','" + Session["GlAlmacen"].ToString() + "','" + Session["Lang"].ToString() + "'");
                Session.Remove("Origen");
                cmbEstatus.Visible = false;
            }
            else
            {
                // Outside lookup mode the return button is hidden, since there is no opener to
                // return ticked rows to.
                if (Session["bBusca"] == null) imgRegresar.Visible = false;
            }


            //para dar formato a todos los textbox que tengan la propiedad de tipo numero
            string SQLculture = Session["lang"].ToString();
           	// Repeats the culture setup that InitializeCulture already did before the controls
           	// loaded.
           	if (SQLculture != null)
			{
				// save this as a session variable so it can be accessed from everywhere
				// reset the culture in the Culture property so controls can initialized with
				// the new culture
                if (Session["lang"] == null) Session.Add("lang", SQLculture);
				// *** Check for an empty value
				if( SQLculture != "")
				{
					try
					{
                        // CultureInfo accepts a neutral or a specific name for UI texts.
                        // CreateSpecificCulture maps a neutral name such as "es" to a specific
                        // culture, which number and date formatting need.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(SQLculture);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(SQLculture);
					}
					catch
					{
						// An unsupported culture name shows a message and ends Page_Load. Any grid
						// data bound earlier in this request stays on the page.
						oPers.ShowMessage("Idioma no soportado",this);
						return;
					}
				}
			}

		}
//================================================================================
//================================================================================
        protected override void InitializeCulture(){
            //para dar formato a todos los textbox que tengan la propiedad de tipo numero
            string SQLculture = Session["lang"].ToString();
            // ASP.NET calls InitializeCulture before the controls are created, so posted dates and
            // numbers are parsed with this culture.
            if (SQLculture != null)
            {
                // reset the culture in the Culture property so controls can initialized with
                // the new culture
                // *** Check for an empty value
                if (SQLculture != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(SQLculture);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(SQLculture);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
            }
        }
		#region C?Web Form Designer generated code
		/// <summary>
		/// The click handlers and the Load handler are attached before base.OnInit, so they are in
		/// place before any postback event is raised.
		/// </summary>
		override protected void OnInit(EventArgs e){
            InitializeComponent();
			
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
			this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
			this.imgPartidas.Click += new System.Web.UI.ImageClickEventHandler(this.imgPartidas_Click);
			this.imgDocumentos.Click += new System.Web.UI.ImageClickEventHandler(this.imgDocumentos_Click);
			this.imgPedidoPDF.Click += new System.Web.UI.ImageClickEventHandler(this.imgPedidoPDF_Click);
			this.imgCargaPartidas.Click += new System.Web.UI.ImageClickEventHandler(this.imgCargaPartidas_Click);
			this.imgSalidaInventario.Click += new System.Web.UI.ImageClickEventHandler(this.imgSalidaInventario_Click);
			this.imgCorreo.Click += new System.Web.UI.ImageClickEventHandler(this.imgCorreo_Click);
			this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);
			this.Load += new System.EventHandler(this.Page_Load);

		}
		#endregion

        //------------------------------------------------------------
        private void CargaGCabecera(string fsServidor, string fsBase, string fsQry)
        {
            // Uses the lsServidor and lsBase fields, not the fsServidor and fsBase parameters.
            // fsQry is sent as it is, so each caller must escape its own values.
            Gr_Cabecera.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, fsQry).DefaultView;
            Gr_Cabecera.DataBind();
        }
        //--------------------------------------------------------------------------------
        private void imgPartidas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // IndexGrid has already stored the ticked order's ids in session. Producto and
            // ClaveProducto are reset before the detail page opens.
            if (IndexGrid())
            {
                Session.Add("Producto", "");
                Session.Add("ClaveProducto", null);
                Response.Redirect("FH_SalidaDet.asp");
            }
        }
        //----------------------------------------------------------------
        private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Sets bBusca to true only when lookup mode created the key. In normal mode the key
            // stays absent, so imgRegresar stays hidden.
            if (Session["bBusca"] != null) Session["bBusca"] = true;
            string lsFechaInicio = "";
            string lsFechaTermino = "";
            // That literal is how an unset date reads as text. If either box shows it, both dates
            // are dropped and the search runs without a date range.
            if (da_FechaInicio.Text != "01/01/0001 12:00:00 a.m." && da_FechaTermino.Text.ToString() != "01/01/0001 12:00:00 a.m.")
            {
                lsFechaInicio = DateTime.Parse(da_FechaInicio.Text).Year.ToString().PadLeft(4, '0') + DateTime.Parse(da_FechaInicio.Text).Month.ToString().PadLeft(2, '0') + DateTime.Parse(da_FechaInicio.Text).Day.ToString().PadLeft(2, '0');
                lsFechaTermino = DateTime.Parse(da_FechaTermino.Text).Year.ToString().PadLeft(4, '0') + DateTime.Parse(da_FechaTermino.Text).Month.ToString().PadLeft(2, '0') + DateTime.Parse(da_FechaTermino.Text).Day.ToString().PadLeft(2, '0');
            }
            else
            {
                lsFechaInicio = "00000000";
                lsFechaTermino = "00000000";
            }
            // Any text in the search box drops the date range and moves the status dropdown to its
            // first item. The search then relies on the order text alone plus the warehouse and
            // language arguments.
            if (lsFechaInicio == "00000000" || Ed_BuscarOrden.Text.Trim().Length > 0) lsFechaInicio = "";
            if (lsFechaTermino == "00000000" || Ed_BuscarOrden.Text.Trim().Length > 0) lsFechaTermino = "";
            if (Ed_BuscarOrden.Text.Trim().Length > 0) cmbEstatus.SelectedIndex = 0;

            // Uses the same 0/-1 choice and argument order as the first load, now with the dates
            // built above.
            if (Ed_BuscarOrden.Text.Trim() == "")
                CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenSalidaCabConsulta 0,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFechaInicio + "','" + lsFechaTermino + "','" + cmbEstatus.SelectedValue.ToString().Trim().Replace("'", "''") + "','" + Session["GlAlmacen"].ToString() + "','" + Session["Lang"].ToString() + "'");
            else
                CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenSalidaCabConsulta -1,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFechaInicio + "','" + lsFechaTermino + "','" + cmbEstatus.SelectedValue.ToString().Trim().Replace("'", "''") + "','" + Session["GlAlmacen"].ToString() + "','" + Session["Lang"].ToString() + "'");
            
        }
        //--------------------------------------------------------------------------------
        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Starts a new order. It clears lookup and ticket state, disarms any pending posting
            // and sets INSERT mode for the edit page.
            Session.Remove("Origen");
            Session.Remove("TicketsEntrada");
            Session["AfectoInventario"] = "1";
            Session.Add("Accion", "INSERT");
            Session.Add("Entidad", lsEntidad);
            // Session keys are case-insensitive, so ID_OrdenSalida here and Id_OrdenSalida
            // elsewhere are the same entry.
            Session.Add("ID_OrdenSalida", "0");
            // Clears the incident id left by an earlier selection before the edit page opens.
            Session["Id_Incidencia"] = "0";
            Response.Redirect("FH_OrdenSalidaCabEdit.aspx");
        }
        //-----------------------------------------------------------------------------------
        private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // EDIT mode relies on the ids that IndexGrid has just stored for the ticked row.
            if (IndexGrid())
            {
                Session.Remove("Origen");
                Session.Remove("TicketsEntrada");
                Session.Add("Accion", "EDIT");
                Session.Add("Entidad", lsEntidad);
                Response.Redirect("FH_OrdenSalidaCabEdit.aspx");
            }
        }
        //----------------------------------------------------------------------------------
        private void imgConsulta_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Passes a ready query and a title to Consulta.aspx through session. Unlike the grid
            // searches, the dates go in as the boxes' text, not as yyyyMMdd. With preserveForm set
            // to false, Server.Transfer does not carry the form fields over.
            Session["AfectoInventario"] = "1";
            Session.Add("sQry", "exec Sp_WebOrdenSalidaCabConsulta 0,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + da_FechaInicio.Text.Trim().Replace("'", "''") + "','" + da_FechaTermino.Text.ToString().Trim().Replace("'", "''") + "','" + cmbEstatus.SelectedValue.ToString().Trim().Replace("'", "''") + "','" + Session["GlAlmacen"].ToString() + "','" + Session["Lang"].ToString() + "'");
            Session.Add("sReporte", lbTitulo.Text);
            Server.Transfer("Consulta.aspx", false);
        }
        //--------------------------------------------------------------------------------
        protected void imgRemision_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Same hand-off as the query report, but with a fixed procedure that takes no
            // arguments.
            Session["AfectoInventario"] = "1";
            Session.Add("sQry", "Sp_WebOrdenSalidaRemision");
            Session.Add("sReporte", lbTitulo.Text + " Remision");
            Server.Transfer("Consulta.aspx", false);
        }
        //-----------------------------------------------------------------------------------
        private void imgDocumentos_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (IndexGrid())
            {
                // Orden comes from grid cell 5 through IndexGrid. Acc_ClaveDocufy must already be
                // in session, or ToString throws before the redirect.
                Response.Redirect("http://www.documentos.example/cgi-bin/Doctos.exe/?referencia=" + Session["Orden"].ToString() + "&cliente=" + Session["Acc_ClaveDocufy"].ToString());
            }
        }

        /// <summary>
        /// The flag is reset before IndexGrid, which sets it again. The upload page opens only when
        /// exactly one row is ticked.
        /// </summary>
        private void imgCargaPartidas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Session["AfectoInventario"] = "1";
            if (IndexGrid())
                Server.Transfer("procesaarchivos/FileUpload.aspx", false);
        }
        //-----------------------------------------------------------------------------------
        private void imgPedidoPDF_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // The result of IndexGrid is not checked. Without a valid selection the redirect uses
            // whatever Id_OrdenSalida and Inc_Identificador are already in session: after a first
            // load these are "0" and empty.
            IndexGrid();
            string lsOrdenSalida = Session["Id_OrdenSalida"].ToString();
            // Passing false to Redirect lets the rest of the page lifecycle finish instead of
            // aborting the request thread.
            Response.Redirect("http://pedidos.example/cliente/impresionpedido/imprimepedido.aspx?OrdenSalida=" + Session["Id_OrdenSalida"].ToString() + "&Inc_Identificador=" + Session["Inc_Identificador"].ToString(), false);
        }
        //-----------------------------------------------------------------------------------
        private void imgSalidaInventario_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (IndexGrid())
            {
                // The checks run in this order: already processed, order status Activa or Active,
                // then service property 6. Each has its own message, and posting is armed only
                // when all three pass. Both spellings are compared because the grid text may be in
                // either language.
                if (Session["EstatusSalida"].ToString().Trim() == "PROCESADA" || Session["EstatusSalida"].ToString().Trim() == "PROCESSED")
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_OrdenProcesada", CBO_Mensajes), this);
                }
                else if (Session["EstatusOrden"].ToString().Trim() == "Activa" || Session["EstatusOrden"].ToString().Trim() == "Active")
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_OrdenInactiva", CBO_Mensajes), this);
                }
                else if (oPers.procedimientopropiedad(Session["Entidad"].ToString(), Session["id_procedimiento"].ToString(), "6", "1") == "0")
                {
                    oPers.ShowMessage("No es posible por el tipo de servicio", this);
                }
                else
                {
                    // Arms the posting, then asks for confirmation with the incident id, this
                    // page's address and the form name. Page_Load runs AfectaInventario on a later
                    // postback only while this flag is "0" and the "do" value equals
                    // Id_Incidencia.
                    Session["AfectoInventario"] = "0";
                    oPers.ConfirmaAfectacion(Session["Id_Incidencia"].ToString(), "fh_ordensalidacab.aspx", this, "frmOrdenSalidaCab");
                }
            }
        }
        //-----------------------------------------------------------------------------------
        private void imgCorreo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            EnviaCorreo();
        }
        //-----------------------------------------------------------------------------------
        private void EnviaCorreo()
        {

            // The result of IndexGrid is not checked. The send uses whichever Id_Incidencia is in
            // session, and an empty value sends nothing.
            IndexGrid();
            if (Session["id_incidencia"].ToString().Trim() == "")
            {
   
            }
            else
            {
                // A separate helper with EsHtml set builds and sends the notification for the
                // entity, incident and language. The text it returns is shown with a leading
                // space.
                clsPersLorraVio oMensaje = new clsPersLorraVio();
                oMensaje.EsHtml = true;
                oMensaje.Servidor = Session["sServidor"].ToString();
                oMensaje.DataBase = Session["sBase"].ToString();
                string lsMensaje = " " + oMensaje.EnviaNotificacion("S", Session["Entidad"].ToString(), Session["Id_incidencia"].ToString(), Session["Lang"].ToString());
                oMensaje.ShowMessage(lsMensaje, this);
                oMensaje = null;
            }
        }
        //-----------------------------------------------------------------------------------
        private bool IndexGrid()
        {
            // Each caller of IndexGrid disarms a pending posting first, so any grid action cancels
            // a confirmation that was not followed through.
            Session["AfectoInventario"] = "1";
            int liIndex = -1;
            imgMensaje.Visible = false;

            // SelectedIndexes holds the positions of the ticked rows. No ticked row gives a fixed
            // message, and more than one gives Err_SelTicket.
            DataGridColumn Column0 = Gr_Cabecera.Columns[0];
            CheckBoxColumn ChkBoxColumn = (CheckBoxColumn)Column0;
            if (ChkBoxColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage("Debe seleccionar una orden de salida", this);
                return false;
            }
            else
            {
                // The first ticked index is read before the count checks. If rows 2 and 5 are both
                // ticked, liIndex is 2 but the method still returns false.
                liIndex = int.Parse(ChkBoxColumn.SelectedIndexes[0].ToString());
                if (ChkBoxColumn.SelectedIndexes.Length == 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_SelTicket", CBO_Mensajes), this);
                    return false;
                }
                else
                    if (ChkBoxColumn.SelectedIndexes.Length > 1)
                    {
                        oPers.ShowMessage(oMensajes.Aviso("Err_SelTicket", CBO_Mensajes), this);
                        return false;
                    }
                    else
                    {
                        //Aqui se guardan el valor de las variables de seccion en las que necesitaremos los valores seleccionados
                        Session.Add("Orden", Gr_Cabecera.Items[liIndex].Cells[5].Text);

                        Session.Add("Id_OrdenSalida", Gr_Cabecera.Items[liIndex].Cells[2].Text);
                        Session.Add("EstatusSalida", Gr_Cabecera.Items[liIndex].Cells[9].Text);
                        Session.Add("Inc_Identificador", Gr_Cabecera.Items[liIndex].Cells[5].Text);
                        Session.Add("PorcApartado", Gr_Cabecera.Items[liIndex].Cells[15].Text);
                        Session.Add("EstatusOrden", Gr_Cabecera.Items[liIndex].Cells[12].Text);
                        Session.Add("AlmacenSCab", Gr_Cabecera.Items[liIndex].Cells[16].Text);
                        Session.Add("Id_Incidencia", Gr_Cabecera.Items[liIndex].Cells[1].Text);
                        Session.Add("Id_Procedimiento", Gr_Cabecera.Items[liIndex].Cells[17].Text);
                        // Clears the search box so that a later search falls back to the date and
                        // status filters.
                        Ed_BuscarOrden.Text = "";
                        return true;
                    }

            }
        }

        /// <summary>
        /// Replaces header texts with those from oPers.GetHeader, keyed by column index, page and
        /// grid id. The loop stops one short of the last cell, so the final column keeps the header
        /// from the markup.
        /// </summary>
        protected void Gr_Cabecera_ItemDataBound(object sender, System.Web.UI.WebControls.DataGridItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Header)
            {
                for (int i = 0; i < e.Item.Cells.Count - 1; i++)
                {
                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Cabecera.ID);
                }
            }
        }
        //--------------------------------------------------------------------------------------------
        protected void ImgReporte_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Both dates stay empty, so the report procedure gets '' for its date range and is
            // driven by the selected incident.
            Session["AfectoInventario"] = "1";
            string lsFechaInicio = "";
            string lsFechaTermino = "";
            if (IndexGrid())
            {
                Session.Add("Fechainicio", lsFechaInicio);
                Session.Add("FechaTermino", lsFechaTermino);

                // For incident 1234 the query reads: Execute Sp_WebRptOrdenSalida '' ,
                // '',1,1234,0,''.
                Session.Add("sQry", "Execute Sp_WebRptOrdenSalida  '" + lsFechaInicio + "' , '" + lsFechaTermino + "',1," + Session["Id_Incidencia"].ToString() + ",0,''");
                Session.Add("sReporte", "Orden de Salida Detallado");

                Server.Transfer("Consulta.aspx", false);
            }
        }
        //-------------------------------------------------------------------------------
        private void AfectaInventario()
        {
            int i = 0;
            string mensaje = "";
            string lsQuerys;
            string lsPreDespObs = "";
            string lsAgrupado = "";
            string lsIdOrdenEntrada = "";
            string lsClaveProducto = "";
            DataTable dtTemp;
            DataSet dsResultado;
            DataSet dsResultado2;
            // Set first, so a repeated postback with the same "do" value cannot start a second
            // posting.
            Session["AfectoInventario"] = "1";

            // Posting needs PorcApartado to be at least 100. A value of 99.5 shows Err_NoApartado
            // and writes nothing.
            if (Convert.ToDecimal(Session["PorcApartado"].ToString()) < 100)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_NoApartado", CBO_Mensajes), this);
            }
            else
            {
                // Opens a dedicated connection with credentials from appSettings so that every
                // step below can share one transaction. oPers.Coneccion is pointed at the same
                // connection.
                string connectionString = "server='" + oPers.Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; " + "password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + oPers.DataBase.Trim() + "'";
                SqlConnection myconn = new SqlConnection(connectionString);
                myconn.Open();
                oPers.Coneccion = myconn;

                // Every statement up to Commit runs in this transaction. The finally block closes
                // the connection whether the work commits or rolls back.
                SqlTransaction transaction = myconn.BeginTransaction();
                try
                {
                    // Sp_WebSalida receives the incident id and the person id. Its result decides
                    // which path follows.
                    lsQuerys = " Sp_WebSalida " + Session["Id_Incidencia"].ToString() + "," + Session["Id_Persona"].ToString();
                    oPers.Sentencia = lsQuerys;
                    dsResultado = oPers.BuscaInfo(transaction, myconn);
                    // Creates a savepoint named Salida. The parameterless Rollback in the catch
                    // still undoes everything, Sp_WebSalida included.
                    transaction.Save("Salida");
                    // When the procedure returns a result set, a non-empty Mensaje in its first
                    // row becomes the error raised before the commit, and an empty one lets the
                    // commit go ahead. When it returns no result set, the transfer path below
                    // runs.
                    if (dsResultado.Tables.Count > 0)
                    {
                        if (dsResultado.Tables[0].Rows.Count > 0)
                        {
                            if (dsResultado.Tables[0].Rows[0]["Mensaje"].ToString().Trim().Length > 0)
                                mensaje = dsResultado.Tables[0].Rows[0]["Mensaje"].ToString().Trim();
                            else
                                mensaje = "";
                        }
                    }
                    else
                    {
                        // The movement query depends on the database. For FH_AVAYA, Agrupado is
                        // the lot. Otherwise it is the constant 'A', so every row falls into one
                        // group and produces one entry order. Only rows with Almacen_Destino > 0
                        // and a positive reserved quantity are taken.
                        if (Session["sBase"].ToString().Trim().ToUpper() == "FH_AVAYA")
                        {
                            lsQuerys = "select  Distinct id_Incidencia Id_incidencia,";
                            lsQuerys = lsQuerys + @" ClaveProducto,localizacion,serie,lote as Agrupado,lote,a.oda_Cantidad,isnull(esl.id_pais,1) id_pais, isnull(esl.costofleteunitario,0) costofleteunitario ";
                            lsQuerys = lsQuerys + @" from " + Session["sBase"].ToString().Trim() + "..Ordensalida o with (nolock)";
                            lsQuerys = lsQuerys + @" Inner Join " + Session["sBase"].ToString().Trim() + "..OrdenSalidaDetalle d with (nolock) On o.Id_OrdenSalida = d.Id_OrdenSalida  ";
                            lsQuerys = lsQuerys + @" Inner Join " + Session["sBase"].ToString().Trim() + "..OrdenSalidaDetalleApartado a with (nolock) On a.Id_OrdenSalidaDetalle = d.Id_OrdenSalidaDetalle   ";
                            lsQuerys = lsQuerys + @" Inner Join " + Session["sBase"].ToString().Trim() + "..ExistenciaSerielote esl  with (nolock) On esl.Almacen = a.Almacen And esl.Producto = a.Producto And esl.Consecutivo = a.Consecutivo  ";
                            lsQuerys = lsQuerys + @" Inner Join " + Session["sBase"].ToString().Trim() + "..Producto p  with (nolock) On p.Producto = d.producto  ";
                            lsQuerys = lsQuerys + @" Inner join Fh_Gestion..fh_acceso acc with (nolock) on acc.acc_base='" + Session["sBase"].ToString().Trim() + "'";
                            lsQuerys = lsQuerys + @" Where Id_Incidencia =" + Session["Id_Incidencia"].ToString()+ " and o.Almacen_Destino>0 and oda_cantidad>0";
                        }
                        else
                        {
                            lsQuerys = "select  Distinct id_Incidencia Id_incidencia,";
                            //aqui los dos campos siguientes se agregaron por peticion del area de B2B 02-Dic-2010
                            lsQuerys = lsQuerys + @" ClaveProducto,localizacion,serie,'A' as Agrupado,a.oda_Cantidad,lote,isnull(esl.id_pais,1) id_pais, isnull(esl.costofleteunitario,0) costofleteunitario";
                            lsQuerys = lsQuerys + @" from " + Session["sBase"].ToString().Trim() + "..Ordensalida o  with (nolock) ";
                            lsQuerys = lsQuerys + @" Inner Join " + Session["sBase"].ToString().Trim() + "..OrdenSalidaDetalle d  with (nolock) On o.Id_OrdenSalida = d.Id_OrdenSalida  ";
                            lsQuerys = lsQuerys + @" Inner Join " + Session["sBase"].ToString().Trim() + "..OrdenSalidaDetalleApartado a  with (nolock) On a.Id_OrdenSalidaDetalle = d.Id_OrdenSalidaDetalle   ";
                            lsQuerys = lsQuerys + @" Inner Join " + Session["sBase"].ToString().Trim() + "..ExistenciaSerielote esl  with (nolock) On esl.Almacen = a.Almacen And esl.Producto = a.Producto And esl.Consecutivo = a.Consecutivo  ";
                            lsQuerys = lsQuerys + @" Inner Join " + Session["sBase"].ToString().Trim() + "..Producto p  with (nolock) On p.Producto = d.producto  ";
                            lsQuerys = lsQuerys + @" Inner join Fh_Gestion..fh_acceso acc  with (nolock) on acc.acc_base='" + Session["sBase"].ToString().Trim() + "'";
                            lsQuerys = lsQuerys + @" Where Id_Incidencia =" + Session["Id_Incidencia"].ToString() + " and o.Almacen_Destino>0 and oda_cantidad>0";
                        }
                        //aqui se envia el ASN
                        if (oPers.procedimientopropiedad(Session["Entidad"].ToString(), Session["Id_Procedimiento"].ToString(), "3", "1") == "1")
                        {
                            oPers.Sentencia = "select count(*) from " + Session["sbase"].ToString().Trim() + "..b2b_3b12cab where id_incidencia=" + Session["id_incidencia"].ToString();
                            dsResultado = oPers.BuscaInfo(transaction, myconn);
                            if (int.Parse(dsResultado.Tables[0].Rows[0][0].ToString()) == 1)
                            {
                                mensaje = "";
                                // The new Persistencia instance receives the same connection and
                                // transaction, so its writes commit or roll back together with the
                                // posting.
                                oPersCalranex = new Persistencia();
                                oPersCalranex.BaseDatos = Session["sBase"].ToString();
                                oPersCalranex.Servidor = Session["sServidor"].ToString();


                                if (!oPersCalranex.Genera3B12Con(Session["Id_Incidencia"].ToString().Trim(), ref mensaje,  myconn, transaction, "Accepted"))
                                {
                                    throw new InvalidOperationException("No se genero transaccion 3b12Req por la razon: " + mensaje);
                                }
                                oPersCalranex = null;
                            }
                        }
                        
                        //2012-08-01 requisicion viene antes de la orden de Trabajo
                        if (oPers.procedimientopropiedad(Session["Entidad"].ToString(), Session["Id_Procedimiento"].ToString(), "2", "1") == "1")
                        {
                            oPers.Sentencia = "select count(*) from " + Session["sbase"].ToString().Trim() + "..b2b_3b12cab where id_incidencia=" + Session["id_incidencia"].ToString();
                            dsResultado = oPers.BuscaInfo(transaction, myconn);
                            if (int.Parse(dsResultado.Tables[0].Rows[0][0].ToString()) == 0)
                            {
                                mensaje = "";
                                oPersCalranex = new Persistencia();
                                oPersCalranex.BaseDatos = Session["sBase"].ToString();
                                oPersCalranex.Servidor = Session["sServidor"].ToString();


                                if (!oPersCalranex.Genera3B12Req(Session["Id_Incidencia"].ToString().Trim(), ref mensaje, myconn, transaction))
                                {
                                    throw new InvalidOperationException("No se genero transaccion 3b12Req por la razon: " + mensaje);
                                }
                                oPersCalranex = null;
                            }
                        }
                        //aqui termina el envio del ASN
                        oPers.Sentencia = lsQuerys;
                        // Runs the movement query chosen above, inside the transaction, after the
                        // B2B steps.
                        dsResultado2 = oPers.BuscaInfo(transaction, myconn);
                        if (dsResultado2.Tables[0].Rows.Count > 0)
                        {
                            // When there are rows to move, start and end times still null are
                            // stamped, and both the incident and the exit order get id_estatus 3.
                            // All of this goes out in one batch.
                            lsQuerys = "update fh_gestion..fh_incidenciadetalle set ide_fechainicio=getdate() where id_incidencia=" + Session["Id_Incidencia"].ToString() + " and ide_fechainicio is null;";
                            lsQuerys = lsQuerys + " update fh_gestion..fh_incidenciadetalle set ide_fechatermino=getdate() where id_incidencia=" + Session["Id_Incidencia"].ToString() + " and ide_fechatermino is null;";
                            lsQuerys = lsQuerys + " update fh_gestion..fh_incidencia set id_estatus=3 where id_incidencia=" + Session["Id_Incidencia"].ToString() + ";";
                            lsQuerys = lsQuerys + " update " + Session["sBase"].ToString().Trim() + "..ordensalida set id_estatus=3 where id_incidencia=" + Session["Id_Incidencia"].ToString();

                            oPers.Sentencia = lsQuerys;
                            oPers.Ejecuta(myconn, transaction);

                            // Rows are read in result order. A new entry order is created whenever
                            // Agrupado differs from the previous row's value. For FH_AVAYA, lots
                            // L1, L1, L2 in that order create two entry orders, while the constant
                            // 'A' creates one.
                            foreach (System.Data.DataRow myDataRow in dsResultado2.Tables[0].Rows)
                            {
                                lsClaveProducto = myDataRow["claveproducto"].ToString();
                                //==========
                                //Genera Orden de entrada.
                                //==========

                                if (lsAgrupado != myDataRow["agrupado"].ToString().Trim())
                                {

                                    // A group value other than 'A' is passed to the entry-order
                                    // procedure as its observation text. 'A' sends Null.
                                    if (myDataRow["agrupado"].ToString() != "A") lsPreDespObs = myDataRow["agrupado"].ToString().Trim();
                                    else
                                        lsPreDespObs = "";
                                    // One batch declares variables, reads the destination
                                    // warehouse, person, client and reference of the exit order,
                                    // and calls Sp_WebOrdenEntradaCabEdit with the incident as
                                    // origin. The unqualified ordensalida table resolves in the
                                    // connection's database.
                                    lsQuerys ="declare  @lote char(30), @producto int,@loteAux char(30),@IdOrdenentrada numeric,@pais int,  @costo float,@id_persona int, @referencia char(30),@cliente int,@almacendestino int,@cantidad int;";
                                    lsQuerys += "declare  @serie char(30),@ubicacion char(30),@consecutivo int,@peso decimal;";
                                    lsQuerys = lsQuerys + "select @almacendestino=almacen_destino,@id_persona=id_persona,@cliente=id_cliente,@referencia=osa_referencia from ordensalida  where id_incidencia=" + Session["id_incidencia"].ToString().Trim() + ";";
                                    //aqui cambiamos la accion de backorder, el oriiginal es 0,1,
                                    //en caso que no se mande la referencia la toma de la salida
                                    //pero no muestra la que se esta recibiendo
                                    lsQuerys = lsQuerys + "exec Sp_WebOrdenEntradaCabEdit 0, 11,1,@id_persona," + Session["Id_Incidencia"].ToString();//no se usa campo 4
                                    //aqui insertamos la pre despacho obse
                                    if (lsPreDespObs.Trim().Length == 0) lsQuerys += ",Null"; else lsQuerys = lsQuerys + ",'" + lsPreDespObs + "'";
                                    lsQuerys = lsQuerys + " ,'Traspaso ',@cliente,0, '',@almacendestino,'','','',0,0,null,0,'',0,0,-1,0,0,-1,0,0,''," + Session["Id_Incidencia"].ToString() + ";";
                                    oPers.Sentencia = lsQuerys;
                                    // Updated before the query runs, so the next row is compared
                                    // against this group.
                                    lsAgrupado = myDataRow["agrupado"].ToString().Trim();
                                    dsTemp = oPers.BuscaInfo(transaction, myconn);

                                    // Reads the new entry order's id back as the highest
                                    // id_Ordenentrada whose origin is this incident, inside the
                                    // same transaction. With two groups the calls might create ids
                                    // 501 and 502, and the second read returns 502.
                                    oPers.Sentencia = "select max(id_Ordenentrada) as MaxID from ordenentrada where id_incidenciaorigen=" + Session["Id_Incidencia"].ToString();
                                    dsTemp = oPers.BuscaInfo(transaction, myconn);


                                    lsIdOrdenEntrada = dsTemp.Tables[0].Rows[0]["MaxID"].ToString();
                                }

                                //-------------------------------------------------------------------------
                                //  inserccion de datos de recibo
                                //
                                oPers.Sentencia ="Declare @pais int,@costo money, @claveproducto char(30),@Peso decimal ;select @pais=isnull(pais,1),@costo=isnull(costousd,0),@peso=PesoKilogramos from producto where claveproducto='" + myDataRow["Claveproducto"].ToString().Trim() +"';";
                                // Each movement row adds one detail line to the current entry
                                // order. Product key, reserved quantity, lot, serie, unit freight
                                // cost and country come from the row; the weight comes from the
                                // product table through @peso.
                                oPers.Sentencia = oPers.Sentencia + "exec Sp_WebOrdenEntradaDetEdit " + lsIdOrdenEntrada + ",'" + myDataRow["Claveproducto"].ToString().Trim() + "',  " + myDataRow["oda_Cantidad"].ToString() + ", 1," + Session["id_persona"].ToString().Trim() + ", '',";

                                oPers.Sentencia = oPers.Sentencia + "'" + myDataRow["lote"].ToString().Trim() + "','" + myDataRow["serie"].ToString().Trim() + "','',";
                                oPers.Sentencia = oPers.Sentencia + "" + myDataRow["costofleteunitario"].ToString() + ",";
                                oPers.Sentencia = oPers.Sentencia + "'','',@peso,'N','PASILLO',0, '',0,";
                                oPers.Sentencia = oPers.Sentencia + "" + myDataRow["id_pais"].ToString() + ",0,'',null;";

                                dsTemp = oPers.BuscaInfo(transaction, myconn);

                                //------------------------------------------------------------------------------------------------------
                                if (dsTemp.Tables.Count > 0)
                                    if (dsTemp.Tables[0].Rows.Count > 0)
                                        if (dsTemp.Tables[0].Rows[0][0].ToString().Trim().Length > 0)
                                        {
                                            mensaje = dsTemp.Tables[0].Rows[0][0].ToString().Trim() + " " + lsClaveProducto.Trim();
                                            break;
                                        }
                            }
                        }
                    }
                    // For FH_OCE, a procedure returns ClaveProducto, Descripcion, minimo and
                    // Existencia for this incident. Any rows are joined into tab-separated text
                    // and mailed. This runs before the commit decision, so the mail goes out even
                    // when the posting later rolls back.
                    if (Session["sBase"].ToString().Trim().ToUpper() == "FH_OCE")
                    {

                        oPers.Sentencia = "execute sp_ejecutacorreoMaximoMinimo " + Session["Id_Incidencia"].ToString().Trim();
                        dsResultado = oPers.BuscaInfo(transaction, myconn);
                        if (dsResultado.Tables[0].Rows.Count > 0)
                        {
                            lsQuerys = "";
                            foreach (System.Data.DataRow myDataRow in dsResultado.Tables[0].Rows)
                            {
                                lsQuerys = lsQuerys + "\r\r" + "Producto\t" + myDataRow["ClaveProducto"].ToString().Trim() + "\t\t" +
                                    "Descripción\t" + myDataRow["Descripcion"].ToString().Trim() + "\t\t" +
                                    "Minimo\t" + myDataRow["minimo"].ToString().Trim() + "\t\t" +
                                    "Existencia\t" + myDataRow["Existencia"].ToString().Trim();
                            }
                            NotificaOceMinimo(lsQuerys);
                        }
                    }
                    // An empty mensaje commits. Any text raises an exception that carries it, so
                    // the catch rolls back. The exception type serves only as a carrier.
                    if (mensaje.Trim().Length == 0)
                        transaction.Commit();
                    else
                        throw new System.ComponentModel.InvalidEnumArgumentException(mensaje.Trim());
                    // After the commit, for FH_VIASTARA, the notification mail is sent when
                    // GlAlmacen contains 8, 9 or 10 anywhere. IndexOf matches substrings, so a
                    // GlAlmacen of 18 also passes. EnviaCorreo calls IndexGrid again first.
                    if (Session["SBase"].ToString() == "FH_VIASTARA" && (Session["GlAlmacen"].ToString().IndexOf('8') >=0 || Session["GlAlmacen"].ToString().IndexOf('9') >= 0 || Session["GlAlmacen"].ToString().IndexOf("10") >=0))
                    {    //envio de correes------------------------
                        EnviaCorreo();
                    }
                }
                catch (Exception err)
                {

                    // The first error text wins. A message from the procedures is kept instead of
                    // the exception's own text.
                    if (mensaje.Trim().Length == 0) mensaje = err.Message;
                    transaction.Rollback();
                }
                finally { myconn.Close(); }
                // Any error shows Err_NoAfectaInv followed by the text, with single quotes turned
                // into asterisks.
                if (mensaje.Trim() != "")
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_NoAfectaInv", CBO_Mensajes) + " " + mensaje.Trim().Replace("'", "*"), this);
                    dtTemp = null;

                }
                else
                {
                    // After a clean commit, lists the incident's lines whose reservation carries a
                    // message id. A null Id_mensaje counts as 60 and is listed, and 0 is not. The
                    // join adds the message name.
                    lsQuerys = "Select p.Claveproducto,p.Descripcion,Localizacion,Consecutivo,Oda_Cantidad,Men_Nombre   from OrdenSalida s  with (nolock) " +
                    "\t    Inner Join OrdenSalidaDetalle d  with (nolock)  On d.Id_OrdenSalida = s.Id_OrdenSalida " +
                    "\t    Inner Join OrdenSalidadetalleApartado a  with (nolock) On a.Id_OrdenSalidaDetalle = d.Id_OrdenSalidaDetalle " +
                    "\t    Inner join Producto p  with (nolock) On d.Producto = p.Producto " +
                    "\t    Left Outer join fh_gestion..fh_mensaje m  with (nolock) On m.Id_mensaje = IsNull(a.Id_mensaje,60) " +
                    "\t Where Id_incidencia = " + Session["Id_Incidencia"].ToString() + " and Isnull(a.Id_mensaje,60) > 0 ;";

                    // Runs on a new query through BuscaInfoTabla, after the transaction's
                    // connection has been closed.
                    dtTemp = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsQuerys);
                    if (dtTemp.Rows.Count > 0)
                    {

                        // Listed lines mean part of the order needs checking. The query, title and
                        // error go into session for Consulta.aspx, and imgMensaje, whose popup
                        // opens that page, is shown.
                        oPers.ShowMessage(oMensajes.Aviso("Err_NoAfectaInv", CBO_Mensajes), this);
                        //aqui enviamos a la pag de consulta los q no se despacharon

                        Session.Add("sQry", lsQuerys);
                        Session.Add("sReporte", "Verifique Salida");
                        Session.Add("sError", mensaje);
                        imgMensaje.Visible = true;
                    }
                    else
                        if (mensaje != "")
                        {
                            oPers.ShowMessage(oMensajes.Aviso("Err_NoAfectaInv", CBO_Mensajes) + " Ticket " + Request.QueryString["do"].ToString() + " ", this);
                            dtTemp = null;
                        }
                        else
                        {
                            // Success shows Err_AfectaInv with the ticket from the "do" query
                            // value and reloads the grid. This reload passes the date boxes' text
                            // as typed, not the yyyyMMdd form used by the other searches.
                            oPers.ShowMessage(oMensajes.Aviso("Err_AfectaInv", CBO_Mensajes) + " Ticket " + Request.QueryString["do"].ToString(), this);

                            CargaGCabecera(lsServidor, 
							lsBase, 
							"Sp_WebOrdenSalidaCabConsulta 0,'" + 
							Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + 
							da_FechaInicio.Text.ToString().Trim().Replace("'", "''") + "','" + 
							da_FechaTermino.Text.ToString().Trim().Replace("'", "''") + "','" + 
                            cmbEstatus.SelectedValue.ToString().Trim().Replace("'", "''") + "','" + 
							Session["GlAlmacen"].ToString() + "','" + 
							Session["Lang"].ToString() + 
							"'");
                        }
                }
            }
            //aqui termina el afecta inventario
        }

        //-----------------------------------------------------------------
        //-----------------------------------------------------------------
        //-----------------------------------------------------------------
        private void NotificaOceMinimo(string Body)
        {
            // Each lookup returns quietly when its parameter row is missing. Every exception, send
            // failures included, is swallowed, so a mail problem does not reach AfectaInventario.
            MailMessage myMail = new MailMessage();
            string lsServidorMail = "";
            string lsEnviaA = "";

            try
            {
                //1. Servidor de correo SMTP
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='ID_ServidorCorreoSMTP' and id_persona= " + Session["Entidad"].ToString();
                // Both parameter lookups act as switches. Without the SMTP row for the session
                // entity, or without the recipient row, nothing is sent.
                DataSet dsTemp = oPers.BuscaInfo();
                if (dsTemp.Tables[0].Rows.Count > 0)
                {
                    lsServidorMail = dsTemp.Tables[0].Rows[0][0].ToString().Trim();
                }
                else return;
                // The recipient list is read for the fixed id_persona 27, not for the session
                // entity.
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro where pag_parametro ='Id_CorreosOceMaxMin' and id_persona=27";
                dsTemp = oPers.BuscaInfo();
                if (dsTemp.Tables[0].Rows.Count > 0)
                {
                    // The "to" argument of MailMessage accepts a comma-separated list, so this
                    // parameter may hold several recipients.
                    lsEnviaA = dsTemp.Tables[0].Rows[0][0].ToString().Trim();
                }
                else return;

                //2. Comunicarse al sp sp_FHL_ParametrosCorreo para obtener los datos del Servidor de correo:
                dsTemp = new DataSet();
                // sp_FHL_ParametrosCorreo supplies the sender user, server, password and port in
                // its first row. These are used for the actual send.
                oPers.Sentencia = "EXec FH_GESTION..sp_FHL_ParametrosCorreo";
                dsTemp = oPers.BuscaInfo();

                //3. Armado del correo
                myMail = new MailMessage(dsTemp.Tables[0].Rows[0]["Usuario"].ToString().Trim(), lsEnviaA,
                        "Administrador de servicios LOGEX." + Session["sBase"].ToString().Trim() + " Minimo de Producto ", Body);


                //4. Envio del correo
                System.Net.Mail.SmtpClient sm = new System.Net.Mail.SmtpClient(dsTemp.Tables[0].Rows[0]["Servidor"].ToString().Trim());
                sm.Credentials = new System.Net.NetworkCredential(dsTemp.Tables[0].Rows[0]["Usuario"].ToString().Trim(), dsTemp.Tables[0].Rows[0]["Password"].ToString().Trim());
                // The port arrives as text. int.Parse throws on a non-numeric value, and the outer
                // catch absorbs the error.
                sm.Port = int.Parse(dsTemp.Tables[0].Rows[0]["PuertoSMTP"].ToString());
                try
                {
                    sm.Send(myMail);
                    myMail = null;
                }
                catch
                {
                }
            }
            catch
            {
            }
        }
        //--------------------------------------------------------------------------------

        protected void ImgFactura_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            string lsRutaFactura = "";
            string lsQry = "";
            string lsNombreArchivo = "";
            string lsLinea = "";
            string lsPath = "";
            string lsInv = "";

            int NoLinea = 1;



            DataTable dtTemp;
            DataTable dtTable;

            int liIndex = -1;
            DataGridColumn Column0 = Gr_Cabecera.Columns[0];
            CheckBoxColumn ChkBoxColumn = (CheckBoxColumn)Column0;
            // Reads the selection directly instead of through IndexGrid, so AfectoInventario is
            // left unchanged. The cell positions used below are 1, 3, 5, 7, 10, 11 and 12, which
            // differ from IndexGrid's.
            if (ChkBoxColumn.SelectedIndexes.Length > 0) liIndex = int.Parse(ChkBoxColumn.SelectedIndexes[0].ToString());
            if (ChkBoxColumn.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
            }
            else
                if (ChkBoxColumn.SelectedIndexes.Length > 1)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
                }
                else
                {
                    //Aqui se guardan el valor de las variables de seccion en las que necesitaremos los valores seleccionados
                    Session.Add("Id_Incidencia", Gr_Cabecera.Items[liIndex].Cells[1].Text.Trim());
                    // Each Session.Add overwrites any earlier value for its key, so this row's
                    // values replace those left by an earlier IndexGrid call.
                    Session.Add("Oen_Orden", Gr_Cabecera.Items[liIndex].Cells[3].Text.Trim());
                    Session.Add("StatusAsn", Gr_Cabecera.Items[liIndex].Cells[5].Text.Trim());
                    Session.Add("Id_OrdenEntrada", Gr_Cabecera.Items[liIndex].Cells[11].Text.Trim());
                    Session.Add("Almacen", Gr_Cabecera.Items[liIndex].Cells[12].Text.Trim());
                    Session.Add("EstatusEntrada", Gr_Cabecera.Items[liIndex].Cells[5].Text.Trim());
                    Session.Add("Inc_Identificador", Gr_Cabecera.Items[liIndex].Cells[7].Text.Trim());
                    Session.Add("EstatusOrden", Gr_Cabecera.Items[liIndex].Cells[10].Text.Trim());
                    Session.Add("AlmacenSCab", Gr_Cabecera.Items[liIndex].Cells[12].Text.Trim());



                    // The output folder is the ID_Out_Origen parameter. If the row is missing, the
                    // path stays empty and each file name becomes \name.txt.
                    lsQry = "select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro ='ID_Out_Origen'";
                    dtTemp = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsQry);
                    if (dtTemp.Rows.Count > 0)
                    {
                        lsRutaFactura = dtTemp.Rows[0]["pag_valor"].ToString().Trim();
                    }
                    // One file is written for each distinct lot among the incident's reserved
                    // lines. The queries inside the loop do not use the lot, so each file repeats
                    // the incident's data.
                    lsQry = " select  Distinct Lote "
                    + " from Ordensalida o  with (nolock)   "
                    + " Inner Join OrdenSalidaDetalle d  with (nolock) On o.Id_OrdenSalida = d.Id_OrdenSalida    "
                    + " Inner Join OrdenSalidaDetalleApartado a  with (nolock) On a.Id_OrdenSalidaDetalle = d.Id_OrdenSalidaDetalle    "
                    + "  Inner Join ExistenciaSerielote esl  with (nolock) On esl.Almacen = a.Almacen And esl.Producto = a.Producto And esl.Consecutivo = a.Consecutivo    "
                    + " Inner Join Producto p  with (nolock) On p.Producto = d.producto  "
                    + "     Where Id_Incidencia = " + Session["Id_Incidencia"].ToString();

                    dtTable = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsQry);
                    if (dtTable.Rows.Count > 0)
                    {
                        foreach (System.Data.DataRow myDataRow in dtTable.Rows)
                        {

                            // The file name is ddMMyyHHmmss.txt from the current time. Day 05,
                            // month 03, two-digit year 24 and time 14:07:09 give 050324140709.txt.
                            lsNombreArchivo = DateTime.Now.Day.ToString().PadLeft(2, '0') + DateTime.Now.Month.ToString().PadLeft(2, '0') + DateTime.Now.Year.ToString().Substring(2, 2) + DateTime.Now.Hour.ToString().PadLeft(2, '0') + DateTime.Now.Minute.ToString().PadLeft(2, '0') + DateTime.Now.Second.ToString().PadLeft(2, '0') + ".txt";
                            lsNombreArchivo = lsRutaFactura.Trim() + "\\" + lsNombreArchivo;
                            System.IO.FileInfo f = new System.IO.FileInfo(lsNombreArchivo);
                            // If that name already exists, the alternative pads the month on the
                            // right, so month 3 becomes 30 instead of 03. For two-digit months the
                            // name is unchanged, and CreateText overwrites the existing file.
                            if (f.Exists)
                            {
                                lsNombreArchivo = lsRutaFactura.Trim() + "\\" + DateTime.Now.Day.ToString().PadLeft(2, '0') + DateTime.Now.Month.ToString().PadRight(2, '0') + DateTime.Now.Year.ToString().Substring(2, 2) + DateTime.Now.Hour.ToString().PadLeft(2, '0') + DateTime.Now.Minute.ToString().PadLeft(2, '0') + DateTime.Now.Second.ToString().PadLeft(2, '0') + ".txt";
                                f = new System.IO.FileInfo(lsNombreArchivo);
                            }
                            System.IO.StreamWriter t = f.CreateText();
                            try
                            {
                                lsQry = "select RTrim(oen_documento) Factura,Oen_FechaFactura FechaFactura,convert(datetime,getdate(),14) hoy,RTrim(oen_referencia) PO,rtrim(Oen_SalesOrdeNumber) Oen_SalesOrdeNumber,Replace(cast(Oen_ValorFactura as numeric(19,2)),'.','') Oen_ValorFactura,  (select Replace(rtrim(Cast(isnull(Sum(Oed_Peso),0) as Char(12))),'.','') PesoTotal from ordenentradadetalle  with (nolock)  where id_ordenentrada = o.id_ordenentrada) PesoTotal,Substring(Oen_Observaciones,1,20) Oen_Observaciones,  Mon_Clave, SubString(pv.RazonSocial,1,56) Proveedor,inct_Descripcion incoterm  from ordenentrada o  with (nolock)    Left Outer Join Fh_Gestion..Fh_Moneda M  with (nolock) On M.Id_moneda = o.Oen_moneda    Left Outer Join Cliente pv  with (nolock) On pv.Cliente = o.Id_Proveedor    Left Outer Join Fh_Gestion..Fh_incoterm co  with (nolock) On co.ID_TerminoComerNeg = o.Oen_Incoterm  where id_incidencia = " + Session["Id_Incidencia"].ToString();
                                dtTemp = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsQry);

                                // Shipping data: guide, unit description, consignee name, address,
                                // city and country code for the incident's exit order.
                                lsQry = "select    convert(datetime,getdate(),14) hoy,dig.Odi_Guia Guia,u.Descripcion1,Cl.razonSocial Embarcado,Rtrim(l.Calle)+'/'+RTrim(l.Colonia) DirVendido,    l.ciudad CiudadVendido,pd.Pa_Clave PaisVendido,'Car_Descripcion' Carrier  from Ordensalida o  with (nolock)    Left Outer Join Fhl..OrdenDistribucion dig  with (nolock) On dig.Id_OrdenDistribucion = o.Id_OrdenDistribucion    Left Outer Join Fhl..Unidad u  with (nolock) On u.Id_unidad = dig.Id_unidadMedida  \tLeft Outer Join Cliente cl  with (nolock) On cl.Cliente = dig.Id_ClienteDestino  \tLeft Outer Join EntregaLugar l  with (nolock) On l.Cliente = dig.Id_ClienteDestino and l.EntregaLugar = dig.Id_EntregaLugarDestino  \tLeft Outer Join Pais pd  with (nolock) On pd.Pais = l.Pais  \tLeft Outer Join Fhl..Carrier ca  with (nolock) On ca.Id_Carrier = dig.Id_Carrier   where o.id_incidencia = " + Session["Id_Incidencia"].ToString();
                                dtTemp = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsQry);
                                // When the incident has no exit-order row, nothing is written, but
                                // the file is still created empty.
                                if (dtTemp.Rows.Count > 0)
                                {
                                    //Inicia IV001
                                    t.WriteLine("IV001" + lsInv.ToString().PadRight(20, ' ') + lsInv.ToString().PadRight(6, ' ') + DateTime.Now.Year.ToString().Substring(2, 2) + DateTime.Now.Month.ToString().PadLeft(2, '0') + DateTime.Now.Day.ToString().PadLeft(2, '0') + DateTime.Now.Hour.ToString().PadLeft(2, '0') + ":" + DateTime.Now.Minute.ToString().PadLeft(2, '0') + ":" + DateTime.Now.Second.ToString().PadLeft(2, '0') + "  S");
                                    // NoLinea starts at 1 and counts the records written. It
                                    // reaches 21 before the detail lines, because IV015 does not
                                    // increment it.
                                    NoLinea += 1;
                                    //Inicia IV002
                                    t.WriteLine("IV002" + lsInv.ToString().PadRight(20, ' ') + lsInv.ToString().PadLeft(6, ' ') + lsInv.ToString().PadLeft(20, ' ') + dtTemp.Rows[0]["Guia"].ToString().PadLeft(20, ' ') + lsInv.ToString().PadRight(20, ' '));
                                    // lsInv is never assigned, so each padded slot built from it
                                    // is just blanks of that width. PadRight(20, ' ') writes 20
                                    // spaces.
                                    NoLinea += 1;
                                    //Inicia IV003
                                    t.WriteLine("IV003" + lsInv.ToString().PadLeft(14, ' ') + lsInv.ToString().PadLeft(12, ' ') + lsInv.ToString().PadRight(20, ' ') + lsInv.ToString().PadLeft(20, ' ') + lsInv.ToString().PadRight(3, ' '));
                                    lsLinea = "";
                                    NoLinea += 1;
                                    // lsPath is reused as scratch text for fixed values in the
                                    // records that follow.
                                    lsPath = "Terrestre";
                                    //Inicia IV004
                                    t.WriteLine("IV004" + lsInv.ToString().PadLeft(12, ' ') + lsInv.ToString().PadLeft(12, ' ') + dtTemp.Rows[0]["Descripcion1"].ToString().PadLeft(20, ' ') + lsPath.ToString().PadLeft(20, ' ') + lsInv.ToString().PadLeft(20, ' ') + lsInv.ToString().PadLeft(15, ' '));
                                    NoLinea += 1;
                                    //Inicia IV005
                                    t.WriteLine("IV005" + lsInv.ToString().PadLeft(40, ' ') + lsInv.ToString().PadLeft(3, ' '));
                                    NoLinea += 1;
                                    lsPath = "LOGEX";
                                    // The IV10 to IV13 records use the suffixes I, S and B with
                                    // right-aligned 56-character fields. PadLeft never shortens,
                                    // so a longer value pushes later text to the right.
                                    t.WriteLine("IV10I" + lsPath.ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    t.WriteLine("IV10S" + dtTemp.Rows[0]["Embarcado"].ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    lsPath = "CLIENTE MEXICO";
                                    t.WriteLine("IV10B" + lsPath.ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    lsPath = "LOGEX SERVICIOS";
                                    t.WriteLine("IV11I" + lsInv.ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    t.WriteLine("IV11S" + lsInv.ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    t.WriteLine("IV11B" + lsInv.ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    lsPath = "Direccion emisor factura";
                                    t.WriteLine("IV12I" + lsPath.ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    lsPath = "Direccion embarcado";
                                    t.WriteLine("IV12S" + lsPath.ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    t.WriteLine("IV12B" + dtTemp.Rows[0]["DirVendido"].ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    lsPath = "Ciudad emisor";
                                    t.WriteLine("IV13I" + lsPath.ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    lsPath = "Ciudad embarcado";
                                    t.WriteLine("IV13S" + lsPath.ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    t.WriteLine("IV13B" + dtTemp.Rows[0]["CiudadVendido"].ToString().PadLeft(56, ' '));
                                    NoLinea += 1;
                                    lsPath = "Pais Emisor";
                                    // Padding to 3 never truncates, so the 11-character label is
                                    // written whole.
                                    t.WriteLine("IV14I" + lsPath.ToString().PadLeft(3, ' '));
                                    NoLinea += 1;
                                    lsPath = "Pais Embarcado";
                                    t.WriteLine("IV14S" + lsPath.ToString().PadLeft(3, ' '));
                                    NoLinea += 1;
                                    t.WriteLine("IV14B" + dtTemp.Rows[0]["PaisVendido"].ToString().PadLeft(3, ' '));
                                    NoLinea += 1;
                                    t.WriteLine("IV015" + lsInv.ToString().PadLeft(3, ' ') + dtTemp.Rows[0]["PaisVendido"].ToString().PadLeft(3, ' ') + dtTemp.Rows[0]["Carrier"].ToString().PadLeft(10, ' '));

                                    // Per-line data. Costs and weights are cast to two decimals
                                    // and the decimal point is removed, so 12.50 becomes 1250,
                                    // giving fields with two implied decimals.
                                    lsQry = "select    p.ClaveProducto,p.Marca,  \tReplace(cast(Isnull(esl.Costo,0) * Isnull(Oda_Cantidad,0) as numeric(19,2)),'.','') CostoPartida,  \toda_Cantidad cantidad,    Replace(cast(Isnull(esl.Costo,0) as numeric(19,2)),'.','') CostoU,     Replace(cast(esl.Peso as numeric(19,2)),'.','') Oed_Peso,    Replace(cast(Isnull(esl.Peso,0) * Isnull(oda_Cantidad,0) as numeric(19,2)),'.','') PesoPartida,  \tReplace(cast(isnull(CostoFleteunitario,0)  * Isnull(Oda_Cantidad,0) as numeric(19,2)),'.','')    FletePartida,  \tSerie oed_serie   from Ordensalida o  with (nolock)  \tInner Join OrdenSalidaDetalle d  with (nolock) On o.Id_OrdenSalida = d.Id_OrdenSalida  \tInner Join OrdenSalidaDetalleApartado a  with (nolock) On a.Id_OrdenSalidaDetalle = d.Id_OrdenSalidaDetalle  \tInner Join ExistenciaSerielote esl  with (nolock) On esl.Almacen = a.Almacen And esl.Producto = a.Producto And esl.Consecutivo = a.Consecutivo  \tInner Join Producto p  with (nolock) On p.Producto = d.producto Where Id_Incidencia = " + Session["Id_Incidencia"].ToString();
                                    dtTemp = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsQry);
                                    if (dtTemp.Rows.Count > 0)
                                    {
                                        // Each reserved line writes IV020, IV021, IV022, IV023 and
                                        // IV027, adding 5 to NoLinea. The first IV027 prints 25
                                        // and the second prints 30.
                                        foreach (System.Data.DataRow myDataRow2 in dtTemp.Rows)
                                        {

                                            //Inicia IV020
                                            t.WriteLine("IV020" + lsInv.ToString().PadLeft(4, ' ') + lsInv.ToString().PadLeft(3, ' '));
                                            NoLinea += 1;
                                            lsPath = "Modelo";
                                            //Inicia IV021
                                            t.WriteLine("IV021" + myDataRow2["ClaveProducto"].ToString().PadLeft(20, ' ') + myDataRow2["Marca"].ToString().PadLeft(30, ' ') + lsPath.ToString().PadLeft(30, ' '));
                                            NoLinea += 1;
                                            //Inicia IV022
                                            t.WriteLine("IV022" + lsInv.ToString().PadLeft(80, ' ') + lsInv.ToString().PadLeft(3, ' '));
                                            NoLinea += 1;
                                            lsPath = "6";
                                            //Inicia IV023
                                            t.WriteLine("IV023" + lsInv.ToString().PadLeft(3, ' ') + myDataRow2["CostoPartida"].ToString().PadLeft(12, ' ') + lsPath.ToString().PadLeft(2, ' ') + myDataRow2["Cantidad"].ToString().PadLeft(12, ' ') + lsInv.ToString().PadLeft(10, ' ') + myDataRow2["CostoU"].ToString().PadLeft(12, ' ') + myDataRow2["Oed_Peso"].ToString().PadLeft(12, ' ') + myDataRow2["PesoPartida"].ToString().PadLeft(12, ' ') + myDataRow2["FletePartida"].ToString().PadLeft(12, ' ') + lsInv.ToString().PadLeft(12, ' '));
                                            NoLinea += 1;
                                            //Inicia IV027
                                            t.WriteLine("IV027" + myDataRow2["Oed_Serie"].ToString().PadLeft(50, ' ') + NoLinea.ToString().PadLeft(3, ' '));
                                            NoLinea += 1;

                                        }
                                        // Written only when there are detail lines. It holds 21
                                        // plus 5 per line, so two lines give 31.
                                        t.WriteLine("IV099" + NoLinea.ToString().PadLeft(10, ' '));
                                    }
                                }

                                t.Close();
                            }
                            finally
                            {
                                // Dispose also runs when a query or a write throws, so the file
                                // handle is released. After Close it has nothing left to flush.
                                if ((t != null)) ((IDisposable)t).Dispose();
                            }



                        }
                    }
                }



        }

        /// <summary>
        /// Ends lookup mode by clearing Origen and bBusca, then closes the popup. Ticked incident
        /// ids are handed to the opener window first.
        /// </summary>
        protected void imgRegresar_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Session.Remove("Origen");
            Session.Remove("bBusca");
            
            string lsTickets = "";
            string lsTicketsSel = "";
            int liIndex = -1;

            DataGridColumn Column0 = Gr_Cabecera.Columns[0];
            CheckBoxColumn ChkBoxColumn = (CheckBoxColumn)Column0;
            if (ChkBoxColumn.SelectedIndexes.Length == 0)
            {
                // With no ticked row, the popup just closes and TicketsSalida keeps its previous
                // value.
                Page.RegisterStartupScript("Onclick", "<script language='javascript'>window.close();</script>");
            }
            else
            {
                int[] aIndex = ChkBoxColumn.SelectedIndexes;
                for (int i = 0; i < aIndex.Length; i++)
                {
                    liIndex = aIndex[i];
                    // Each ticked row adds a call to the opener's InsertSelect, with the incident
                    // id as both value and text. Rows with ids 10 and 12 produce two calls and the
                    // list "10,12,".
                    lsTickets = lsTickets + "opener.window.InsertSelect('" + Gr_Cabecera.Items[liIndex].Cells[1].Text.Trim() + "','" + Gr_Cabecera.Items[liIndex].Cells[1].Text.Trim() + "');";
                    lsTicketsSel = lsTicketsSel + Gr_Cabecera.Items[liIndex].Cells[1].Text.Trim() + ",";
                }
                // Removes the trailing comma, so "10,12," becomes "10,12".
                lsTicketsSel = lsTicketsSel.Substring(0,lsTicketsSel.Trim().Length - 1);
                // Session.Add and the indexer both overwrite an existing key, so the two branches
                // store the same value.
                if (Session["TicketsSalida"] == null)
                {
                    Session.Add("TicketsSalida", lsTicketsSel);
                }
                else  Session["TicketsSalida"] = lsTicketsSel;
                lsTickets = lsTickets.Trim();
                System.Text.StringBuilder script = new System.Text.StringBuilder();
                script.Append("<script language='javascript'>");
                script.Append(lsTickets + "window.close();");
                script.Append("</script>");

                // The script runs on page load in the browser, calling InsertSelect for each id
                // before window.close.
                Page.RegisterStartupScript("Onclick", script.ToString());
            }
        }

        protected void ImgEnvia3a4_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            string mensaje = "";
            SqlConnection myconn;
            DataSet dsResultado;

            if (IndexGrid())
            {
                //-------------------------------------------------------------------
                // Envio de ASN
                #region - 3A4 Req
                //2012-08-01 este se gneraba a reque de NA
                if (oPers.procedimientopropiedad(Session["Entidad"].ToString(), Session["id_procedimiento"].ToString(), "5", "1") == "1")
                {
                    //------------------------------------------------------------
                    //envia duplicados --para actualizar la fecha del pre-asn
                    //------------------------------------------------------------
                    SqlTransaction transaccion;
                    // Service property 5 gates this block. A dedicated connection and transaction
                    // wrap the 3A4 generation.
                    string connectionString = "server='" + oPers.Servidor + "'; user id='" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + "'; password='" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + "'; database='" + oPers.DataBase.Trim() + "'";
                    myconn = new SqlConnection(connectionString);
                    myconn.Open();
                    oPers.Coneccion = myconn;

                    transaccion = myconn.BeginTransaction();
                    try
                    {
                        // The existence check uses BuscaInfo without arguments, while Genera3A4
                        // receives the connection and the transaction. A count of 0 generates the
                        // record; any other count shows the already-generated message.
                        oPers.Sentencia = "select count(*) from " + Session["sbase"].ToString().Trim() + "..b2b_3A4Cab where id_incidencia=" + Session["id_incidencia"].ToString();
                        dsResultado = oPers.BuscaInfo();
                        if (int.Parse(dsResultado.Tables[0].Rows[0][0].ToString()) == 0)
                        {
                            
                            string msg = "";
                            PelvaVia.Persistencia oPersCalranex = new PelvaVia.Persistencia();
                            oPersCalranex.BaseDatos = Session["sBase"].ToString();
                            oPersCalranex.Servidor = Session["sServidor"].ToString();

                            if (!oPersCalranex.Genera3A4(Session["Id_Incidencia"].ToString().Trim(), ref msg, myconn, transaccion))
                            {
                                // On failure the reason is shown, and the throw passes control to
                                // the catch, which rolls back.
                                oPers.ShowMessage("No se genero transaccion 3A4Req por la razon: " + msg, this);
                                throw new InvalidOperationException("No se genero transaccion 3A4 por la razon: " + msg);
                            }
                            transaccion.Commit();
                            oPers.ShowMessage("Proceso terminado", this);
                            oPersCalranex = null;
                        }
                        else
                        {
                            // No commit happens on this path. Closing the connection in finally
                            // rolls back the open transaction.
                            oPers.ShowMessage("La transaccion b2b ya fue generada " , this);
                        }
                    }
                    catch (Exception er)
                    {
                        if (mensaje.Trim().Length == 0) mensaje = er.Message;
                        transaccion.Rollback();
                    }
                    finally { myconn.Close(); }
                }
                else
                {
                    oPers.ShowMessage("No es posible por el tipo de servicio", this);
                }
                #endregion
            }
        }

        protected void imgCargaPartidas_Click1(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Transfers to fh_generaetiquetas.aspx only when exactly one row is ticked. That page
            // works from the ids IndexGrid stored.
            if (IndexGrid())
            {
                Server.Transfer("fh_generaetiquetas.aspx");
            }
        }

        protected void imgAfectaSinNotificacion_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }

        protected void imgPickList_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // The result of IndexGrid is not checked. The pick list uses whichever Id_Incidencia
            // is in session, and the id is placed straight into an IN list.
            IndexGrid();
            DataSet dsResultado;
  
            // Runs for the FH_VIASTARA database and, separately, for entity 286. When both hold,
            // both blocks run and the second repeats the same work.
            if (Session["sBAse"].ToString().ToUpper() == "FH_VIASTARA")
            {
                if (Session["IdReporte"] == null)
                {
                    Session.Add("IdReporte", "Pick List");
                }
                else Session["IdReporte"] = "Pick List";
                // EsMiami becomes "1" when at least one warehouse used by the incident's exit
                // orders has a Collection matching the pattern, and "0" otherwise. With no rows
                // the key keeps any earlier value.
                oPers.Sentencia = "select count(*) cuenta from almacen where Collection like '%Miami%' and almacen in (select distinct almacen from Ordensalida where id_incidencia in (" + Session["ID_incidencia"].ToString().Trim() + "))";
                dsResultado = oPers.BuscaInfo();
                if (dsResultado.Tables[0].Rows.Count > 0)
                {
                    if (int.Parse(dsResultado.Tables[0].Rows[0]["cuenta"].ToString().Trim()) > 0)
                    {
                        Session.Add("EsMiami", "1");
                    }
                    else
                    {
                        Session.Add("EsMiami", "0");
                    }
                }
                StringBuilder script = new StringBuilder();
                script.Append("<script language='javascript'>");
                script.Append("window.open('GeneraARchivo.aspx','_blank','width=200,height=100');");
                script.Append("</script>");
                // GeneraARchivo.aspx opens in a small window after IdReporte and EsMiami are set
                // in session.
                ClientScript.RegisterStartupScript(this.GetType(), "JSScript", script.ToString());
            }
            // int.Parse throws if the session entity is not numeric.
            if (int.Parse(Session["entidad"].ToString()) == 286)
            {
                if (Session["IdReporte"] == null)
                {
                    Session.Add("IdReporte", "Pick List");
                }
                else Session["IdReporte"] = "Pick List";
                oPers.Sentencia = "select count(*) cuenta from almacen where Collection like '%Miami%' and almacen in (select distinct almacen from Ordensalida where id_incidencia in (" + Session["ID_incidencia"].ToString().Trim() + "))";
                dsResultado = oPers.BuscaInfo();
                if (dsResultado.Tables[0].Rows.Count > 0)
                {
                    if (int.Parse(dsResultado.Tables[0].Rows[0]["cuenta"].ToString().Trim()) > 0)
                    {
                        Session.Add("EsMiami", "1");
                    }
                    else
                    {
                        Session.Add("EsMiami", "0");
                    }
                }
                StringBuilder script = new StringBuilder();
                script.Append("<script language='javascript'>");
                script.Append("window.open('GeneraARchivo.aspx','_blank','width=200,height=100');");
                script.Append("</script>");
                // Both blocks register the same type and key, JSScript, so only one window.open
                // script is sent even when both run.
                ClientScript.RegisterStartupScript(this.GetType(), "JSScript", script.ToString());
            }
        }
    }
}
