/*
 * Lists inbound order headers in a checkbox grid and runs the actions on a checked order: editing,
 * viewing lines, documents, e-mail notice, reports, label printing and posting the order into
 * inventory. Page_Load sets culture, date range and status filter, then loads the grid through
 * CargaGCabecera, which runs Sp_WebOrdenEntradaCabConsulta through the shared oPers data object.
 * Most row actions copy fixed cell positions of the single checked row into Session keys and then
 * redirect or transfer to another page. Posting takes two steps. EntradaInventario stores the
 * order and sets AfectoInventarioEntrada to "0" before asking for confirmation. A later postback
 * whose "do" query value equals Id_Incidencia then runs AfectaInventario, which validates, calls
 * GuardaEntrada, writes the invoice text file and refreshes the grid.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;


using PelvaVia;
using System.IO;
using FlexCel.Core;
using FlexCel.Pdf;
using FlexCel.XlsAdapter;
using FlexCel.Report;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using DataGridControls;


namespace SylaLio
{
	/// <summary>
	/// Summary description for FH_OrdenEntradaCab ASP4.0.
	/// </summary>
    public class FH_OrdenEntradaCab : System.Web.UI.Page
{
        #region CONTROLES
            /// <summary>
            /// The form name "Form1" is also passed as text to the confirmation calls in
            /// EntradaInventario, so renaming the form means changing those calls too.
            /// </summary>
            protected System.Web.UI.HtmlControls.HtmlForm Form1;
            protected System.Web.UI.WebControls.Label lbOrdenEntrada;
            /// <summary>
            /// Filled from mensajes.xml for this page and language only on first load, so it keeps
            /// its items across postbacks through view state. Every oMensajes.Aviso call passes
            /// this list to look up message text by key.
            /// </summary>
            protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
            /// <summary>
            /// Column 0 is a CheckBoxColumn whose SelectedIndexes drive row selection. Handlers
            /// read fixed cell positions: 1 incidence id, 2 procedure, 3 order, 5 entry status, 6
            /// reference, 7 identifier, 10 order status, 11 order entry id, 12 warehouse.
            /// Reordering the columns changes what each handler stores in Session.
            /// </summary>
            protected System.Web.UI.WebControls.DataGrid Gr_Cabecera;
            protected System.Web.UI.WebControls.ImageButton imgRegresar;
            protected System.Web.UI.WebControls.ImageButton imgNuevo;
            protected System.Web.UI.WebControls.ImageButton imgEdit;
            protected System.Web.UI.WebControls.ImageButton imgPartidas;
            protected System.Web.UI.WebControls.ImageButton imgDocumentos;
            protected System.Web.UI.WebControls.ImageButton imgEntradaInventario;
            protected System.Web.UI.WebControls.ImageButton imgCorreo;
            /// <summary>
            /// Posts the checked order the same way as imgEntradaInventario, but stores
            /// EnviaNotificacion as "0".
            /// </summary>
            protected System.Web.UI.WebControls.ImageButton imgAfectaSinNotificacion;
            protected System.Web.UI.WebControls.ImageButton ImgFactura;
            protected System.Web.UI.WebControls.ImageButton ImgReporte;
            /// <summary>
            /// Made visible by AfectaInventario after a successful save. Its handler also refuses
            /// rows whose status cell still reads PENDIENTE or PENDING.
            /// </summary>
            protected System.Web.UI.WebControls.ImageButton img_ImprimeEtiquetas;
            protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;
            protected System.Web.UI.WebControls.TextBox Ed_BuscarOrden;
            /// <summary>
            /// Its text is read with DateTime.Parse under the culture taken from Session["lang"],
            /// so the expected date format follows the user's language.
            /// </summary>
            protected Westwind.Web.Controls.jQueryDatePicker da_FechaInicio;
            protected Westwind.Web.Controls.jQueryDatePicker da_FechaTermino;
            protected System.Web.UI.WebControls.DropDownList cmbEstatus;
            /// <summary>
            /// Opens Consulta.aspx in a centered pop-up through client script set in Page_Load.
            /// AfectaInventario shows it after storing sQry and sReporte when CargaEntradaMasiva
            /// reports rows with status above 1.
            /// </summary>
            protected System.Web.UI.WebControls.ImageButton imgMensaje;
        #endregion

        #region DECLARACIONES LOCALES
            /// <summary>
            /// Server and database names are copied from Session on every Page_Load and reused by
            /// CargaGCabecera and the BuscaInfoTabla calls.
            /// </summary>
            private string lsServidor = "";
			private string lsBase = "";
			private string lsIdPersona ="";
            /// <summary>
            /// The entity is copied from Session and written back by imgNuevo and imgEdit before
            /// they redirect.
            /// </summary>
            private string lsEntidad = "";
			private string lsOrden ="";
			/// <summary>
			/// Single data object shared by the page. Each query sets Servidor, DataBase and
			/// Sentencia and then calls BuscaInfo or Ejecuta, so a Sentencia must be set right
			/// before the call that uses it.
			/// </summary>
			private clsPersLorraVio oPers = new clsPersLorraVio();
            private clsMensajes oMensajes = new clsMensajes();
            private PelvaVia.Persistencia oPersCalranex = new PelvaVia.Persistencia();
            private string lsExcel;
            /// <summary>
            /// Never assigned after its declaration in this class, so it stays false in every
            /// request. Page_Load reads it to decide whether to drop Session["Origen"].
            /// </summary>
            private Boolean bBusca = false;
            private ExcelFile Xls = null;
            private string lsDataset = "";
            /// <summary>
            /// Holds the rows returned by sp_costoaduanal_V2 in AfectaInventario. Any row causes
            /// the rows to be sent back as an Excel download, and posting stops.
            /// </summary>
            private DataSet dsSinCostoAduanal = null;
        #endregion

		/// <summary>
		/// Runs on every request, first load and postback alike. It reads the Session keys
		/// sServidor, sBase, Id_persona, Entidad and lang; a missing key makes ToString throw
		/// before anything else runs.
		/// </summary>
		protected void Page_Load(object sender, System.EventArgs e)
         {
             string lsFecInicio = "";
             string lsFecTermino = "";
             
  			// Put user code to initialize the page here
			lsServidor = Session["sServidor"].ToString();
			lsBase = Session["sBase"].ToString();
			lsIdPersona = Session["Id_persona"].ToString();
			lsEntidad = Session["Entidad"].ToString();

            string lsPopup = "", lsFeatures = "";

            oPers.Servidor = lsServidor;
            oPers.DataBase = lsBase;

            // The features string mixes literal text with client expressions. On a screen 1366
            // pixels wide, the browser computes left as (1366 - 750) / 2 = 308, which centers the
            // 750 by 400 window.
            lsFeatures = "width=" + 750 + "px,height=" + 400 +
            "px,left='+((screen.width -" + 750 + ") / 2)+',top='+ (screen.height - " + 400 + ") / 2+'" +
            ",status=1,scrollbars=1";

            // The script returns false from the click, so the image button does not also post the
            // page back after the pop-up opens.
            lsPopup = "miPopup=window.open('Consulta.aspx','EntregaLugar','" + lsFeatures + "'); miPopup.focus();return false;";

            imgMensaje.Attributes.Add("onClick", lsPopup);

            // A request carrying Edita=1 fills the search box from Session["id_incidencia"] on
            // every request, postbacks included, so listings search that order until imgBuscaOrden
            // clears it.
            if (Request.QueryString["Edita"] != null)
            {
                if (Request.QueryString["Edita"].ToString() == "1")
                {
                    Ed_BuscarOrden.Text = Session["id_incidencia"].ToString().Trim();
                }
            }
            // First load only: message list, session flags, default dates and status, the first
            // grid load and the permission call.
            if (!IsPostBack)
            {
                 oMensajes.Idioma = Session["lang"].ToString();
                 oMensajes.Pagina = "FH_OrdenEntradaCab";
                 oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
                 // Resets the posting flags. AfectoInventarioEntrada "1" means no posting is
                 // pending, and EnviaNotificacion "0" means no notice is sent unless
                 // EntradaInventario sets it.
                 Session.Add("StatusAsn", "");
                Session.Add("AfectoInventarioEntrada", "1");
                Session.Add("EnviaNotificacion", "0");

                // Reads the number of days the default date window spans, from the parameter row
                // stored under this fixed person id.
                oPers.Sentencia = @"select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro='ID_Dias_FiltroOrdenEntrada' and id_persona=173";
                DataSet ds = oPers.BuscaInfo();
                if (ds != null)
                {
                    // With a stored value of 30, the range runs from 30 days before today to
                    // today, both in the current culture's short date form. A result with no rows
                    // makes Rows[0] throw.
                    this.da_FechaTermino.Text = DateTime.Now.ToShortDateString();
                    this.da_FechaInicio.Text = (DateTime.Now.AddDays(-int.Parse(ds.Tables[0].Rows[0][0].ToString()))).ToShortDateString();
                }

                if (Session["lang"].ToString() == "es-MX")
                    {
                    cmbEstatus.Items.FindByValue("PENDIENTE").Selected = true;
                    }
                else if (Session["lang"].ToString() == "en-US")
                        cmbEstatus.Items.FindByValue("PENDING").Selected = true;

                // Builds the yyyyMMdd text the procedure receives: month 3 and day 5 become "03"
                // and "05", so the string ends in "0305" after the four year digits.
                lsFecInicio = DateTime.Parse(da_FechaInicio.Text).Year.ToString().PadLeft(4, '0') + DateTime.Parse(da_FechaInicio.Text).Month.ToString().PadLeft(2, '0') + DateTime.Parse(da_FechaInicio.Text).Day.ToString().PadLeft(2, '0');
                lsFecTermino = DateTime.Parse(da_FechaTermino.Text).Year.ToString().PadLeft(4, '0') + DateTime.Parse(da_FechaTermino.Text).Month.ToString().PadLeft(2, '0') + DateTime.Parse(da_FechaTermino.Text).Day.ToString().PadLeft(2, '0');

                // An all-zero date becomes an empty string, which sends no date bound to the
                // procedure.
                if (lsFecInicio == "00000000") lsFecInicio = "";
                if (lsFecTermino == "00000000") lsFecTermino = "";

                    // The first procedure argument is 0 when the search box is empty and -1 when
                    // it holds an order text; the other arguments are the same in both calls.
                    // Single quotes in the search text are doubled so it stays one SQL string
                    // literal.
                    if (Ed_BuscarOrden.Text.Trim() == "")//Siempre listara de la fecha que actual
                    CargaGCabecera(lsServidor, lsBase,
                                            "Sp_WebOrdenEntradaCabConsulta 0,'" +
                                            Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFecInicio + "','" + lsFecTermino + "','" + cmbEstatus.SelectedValue.ToString().Trim() + "','" +
                                            Session["Lang"].ToString().Trim() + "','" +
                                            Session["id_Persona"].ToString() + "'");
                    else
                        CargaGCabecera(lsServidor, lsBase,
                                            "Sp_WebOrdenEntradaCabConsulta -1,'" +
                                            Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFecInicio + "','" + lsFecTermino + "','" + cmbEstatus.SelectedValue.ToString().Trim() + "','" +
                                            Session["Lang"].ToString().Trim() + "','" +
                                            Session["id_Persona"].ToString() + "'");

                // Hands the page, with the user's role, entity and person, to PermisosxPersona
                // after the grid has been bound.
                oPers.PermisosxPersona(this, Session["sRol"].ToString(),
                                            Session["Entidad"].ToString(),
                                            Session["Id_persona"].ToString());
                }
            else
            {
                // Second half of the posting handshake. EntradaInventario set this flag to "0",
                // and only a postback whose "do" query value equals the stored Id_Incidencia posts
                // the order. The other action handlers set the flag back to "1".
                if (Session["AfectoInventarioEntrada"].ToString().Trim() == "0")
                {
                    if(Request.QueryString["do"]==Session["Id_Incidencia"].ToString())
                    {
                        // Removes a Session key named "do", not the query string value.
                        Session.Remove("do");
                        this.AfectaInventario();
                    }
                    
                }
            }
   
			// When the page was opened with Edita, every listed row starts checked, so the row
			// actions can act on it without another click.
			if (Request.QueryString["Edita"] != null)
			{
				CheckBoxColumn ChkId;
				ChkId = (CheckBoxColumn) Gr_Cabecera.Columns[0];
				ChkId.SeleccionarTodos(true);
			}

             // Culture is applied again here after InitializeCulture. An unsupported name shows a
             // message and ends Page_Load early, which skips the Origen handling below.
             string lenguaje = Session["lang"].ToString();

             if (lenguaje != null)
             {
                 if (Session["lang"] == null)
                     Session.Add("lang", lenguaje);

                 if (lenguaje != "")
                 {
                     try
                     {
                         Thread.CurrentThread.CurrentUICulture = new CultureInfo(lenguaje);
                         Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lenguaje);
                     }
                     catch
                     {
                         oPers.ShowMessage("Idioma no soportado", this);
                         return;

                     }

                    
                 }
             }

             // When Origen is set in Session, the page works as a picker: action buttons are
             // hidden, the return button is shown, and the status is set to PROCESSED or PROCESADA
             // by language before the grid is reloaded and the status list hidden.
             if (Session["Origen"] != null)
             {
                 if (Session["bBusca"] == null)
                     Session.Add("bBusca", false);
                imgCorreo.Visible = false;
                imgDocumentos.Visible = false;
                imgEdit.Visible = false;
                imgEntradaInventario.Visible = false;
                ImgFactura.Visible = false;
                imgMensaje.Visible = false;
                imgNuevo.Visible = false;
                imgPartidas.Visible = false;
                ImgReporte.Visible = false;
                imgRegresar.Visible = true;

                  cmbEstatus.ClearSelection();
                 if (Session["Lang"].ToString() != "es-MX")
                    {
                        cmbEstatus.Items.FindByValue("PROCESSED").Selected = true;
                    }
                 else
                       cmbEstatus.Items.FindByValue("PROCESADA").Selected = true;

                 // On a postback, lsFecInicio and lsFecTermino are still empty here because only
                 // the first-load branch fills them, so this reload then sends no date bounds.
                 CargaGCabecera(lsServidor, lsBase,
                     "Sp_WebOrdenEntradaCabConsulta 0,'" +
                                            Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFecInicio + "','" + lsFecTermino + "','" + cmbEstatus.SelectedValue.ToString().Trim() + "','" +
                                            Session["Lang"].ToString().Trim() + "','" +
                                            Session["id_Persona"].ToString() + "'");
                 // Since bBusca stays false, Origen is removed after this listing, and the next
                 // request takes the else branch unless Origen is set again.
                 if (!bBusca)
                     Session.Remove("Origen");
                 cmbEstatus.Visible = false;

             }
             else
             {
                 // Outside picker mode, the return button stays hidden unless a search has stored
                 // bBusca in Session.
                 if (Session["bBusca"] == null)
                     imgRegresar.Visible = false;
             }
		}

		/// <summary>
		/// Points oPers at the given server and database, runs fsQry through BuscaInfo and binds
		/// the result to the grid. The column order the procedure returns must match the cell
		/// positions the handlers read.
		/// </summary>
		private void CargaGCabecera(string fsServidor, string fsBase, string fsQry)
		{
			oPers.DataBase = fsBase;
			oPers.Servidor = fsServidor;
			oPers.Sentencia = fsQry;
  
			Gr_Cabecera.DataSource = oPers.BuscaInfo() ;
			Gr_Cabecera.DataBind();
		}

        /// <summary>
        /// Runs early in the page lifecycle, before Page_Load, so DateTime.Parse and
        /// ToShortDateString there use the user's language. Session["lang"] must already exist, or
        /// ToString throws.
        /// </summary>
        protected override void InitializeCulture()
        {
            // get user's selected culture string 
           string  lenguaje = Session["lang"].ToString();

            if (lenguaje != null)
            {
                if (lenguaje != "")
                {
                    try
                    {
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lenguaje);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lenguaje);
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
		/// The click handlers are attached before base.OnInit, so they are in place when postback
		/// events are raised.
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
			this.imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
			this.imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
			this.imgPartidas.Click += new System.Web.UI.ImageClickEventHandler(this.imgPartidas_Click);
			this.imgDocumentos.Click += new System.Web.UI.ImageClickEventHandler(this.imgDocumentos_Click);
			this.imgEntradaInventario.Click += new System.Web.UI.ImageClickEventHandler(this.imgEntradaInventario_Click);
			this.imgCorreo.Click += new System.Web.UI.ImageClickEventHandler(this.imgCorreo_Click);
			this.imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);
            this.imgMensaje.Click += new System.Web.UI.ImageClickEventHandler(this.imgMensaje_Click);

		}
		#endregion

		/// <summary>
		/// New-order path: clears the incidence keys, sets Accion to INSERT and Id_OrdenEntrada to
		/// "0" for the edit page. Session.Add on an existing key replaces its value, so the
		/// repeated Adds only overwrite. Response.Redirect ends the request.
		/// </summary>
		private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            Session["AfectoInventarioEntrada"] = "1";
			Session.Add("Accion","INSERT");
			Session.Add("Incidencia","");
			Session.Add("Entidad",lsEntidad);
			Session.Add("Incidencia","");
			Session.Add("Id_Incidencia","");

            Session.Add("Id_OrdenEntrada", "0");
		    Response.Redirect("FH_OrdenEntradaCabEdit.aspx");
		}

        /// <summary>
        /// Requires exactly one checked row; zero or several show Err_SelOrdEntr. The row's cells
        /// go into Session with Accion EDIT. StatusAsn and EstatusEntrada both come from cell 5,
        /// and Almacen and AlmacenSCab both come from cell 12.
        /// </summary>
        private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            Session["AfectoInventarioEntrada"] = "1";
            int liRow = -1;
			CheckBoxColumn ChkId;
           
            ChkId = (CheckBoxColumn) Gr_Cabecera.Columns[0];
			if (ChkId.SelectedIndexes.Length == 0)
			{ 
			    oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr",CBO_Mensajes),this);
                return;
			}
			else
				if (ChkId.SelectedIndexes.Length > 1)
					{
						oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr",CBO_Mensajes),this);
                         return;
					}
			// SelectedIndexes holds grid item indexes, so the value indexes Gr_Cabecera.Items
			// directly.
			liRow = int.Parse(ChkId.SelectedIndexes[0].ToString());

			Session.Add("Id_Incidencia",Gr_Cabecera.Items[liRow].Cells[1].Text.Trim());
			Session.Add("Oen_Orden",Gr_Cabecera.Items[liRow].Cells[3].Text.Trim());
			Session.Add("StatusAsn",Gr_Cabecera.Items[liRow].Cells[5].Text.Trim());
			Session.Add("Id_OrdenEntrada",Gr_Cabecera.Items[liRow].Cells[11].Text.Trim());
			Session.Add("Almacen",Gr_Cabecera.Items[liRow].Cells[12].Text.Trim());
			Session.Add("EstatusEntrada",Gr_Cabecera.Items[liRow].Cells[5].Text.Trim());
			Session.Add("Inc_Identificador",Gr_Cabecera.Items[liRow].Cells[7].Text.Trim());
			Session.Add("EstatusOrden",Gr_Cabecera.Items[liRow].Cells[10].Text.Trim());
			Session.Add("AlmacenSCab",Gr_Cabecera.Items[liRow].Cells[12].Text.Trim());

			Session.Add("Accion","EDIT");
			Session.Add("Entidad",lsEntidad);
            Response.Redirect("FH_OrdenEntradaCabEdit.aspx");
		}

		/// <summary>
		/// Same single-row rule and Session copy as imgEdit, plus Oen_referencia from cell 6 and
		/// Accion INSERT, before moving to the line detail page.
		/// </summary>
		private void imgPartidas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            Session["AfectoInventarioEntrada"] = "1";
            int liRow = -1;
			CheckBoxColumn ChkId;
			ChkId = (CheckBoxColumn) Gr_Cabecera.Columns[0];
			if (ChkId.SelectedIndexes.Length == 0)
			{ 
				oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr",CBO_Mensajes),this);
				return;


			}
			else
				if (ChkId.SelectedIndexes.Length > 1)
			{
				oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr",CBO_Mensajes),this);
				return;
			}
			liRow = int.Parse(ChkId.SelectedIndexes[0].ToString());
			Session.Add("Accion","INSERT");
			Session.Add("Id_Incidencia",Gr_Cabecera.Items[liRow].Cells[1].Text.Trim());
			Session.Add("Oen_Orden",Gr_Cabecera.Items[liRow].Cells[3].Text.Trim());
			Session.Add("StatusAsn",Gr_Cabecera.Items[liRow].Cells[5].Text.Trim());
			Session.Add("Id_OrdenEntrada",Gr_Cabecera.Items[liRow].Cells[11].Text.Trim());
			Session.Add("Almacen",Gr_Cabecera.Items[liRow].Cells[12].Text.Trim());
			Session.Add("EstatusEntrada",Gr_Cabecera.Items[liRow].Cells[5].Text.Trim());
			Session.Add("Inc_Identificador",Gr_Cabecera.Items[liRow].Cells[7].Text.Trim());
			Session.Add("EstatusOrden",Gr_Cabecera.Items[liRow].Cells[10].Text.Trim());
			Session.Add("AlmacenSCab",Gr_Cabecera.Items[liRow].Cells[12].Text.Trim());
			Session.Add("Oen_referencia",Gr_Cabecera.Items[liRow].Cells[6].Text.Trim());
			Response.Redirect("Fh_EntradaDetalle.asp");			
		}

		/// <summary>
		/// A single test, SelectedIndexes.Length != 1, covers both zero and several checked rows.
		/// The order from cell 3 and Session["Acc_ClaveDocufy"] become query values of the document
		/// service address.
		/// </summary>
		private void imgDocumentos_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            Session["AfectoInventarioEntrada"] = "1";
            CheckBoxColumn ChkId = (CheckBoxColumn)Gr_Cabecera.Columns[0];
            if (ChkId.SelectedIndexes.Length != 1)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
                return;
            }
            Session.Add("Oen_Orden", Gr_Cabecera.Items[ChkId.SelectedIndexes[0]].Cells[3].Text.Trim());
          
			Response.Redirect("http://documentos.example/cgi-bin/Doctos.exe/?referencia=" + Session["Oen_Orden"].ToString().Trim() + "&cliente=" + Session["Acc_ClaveDocufy"].ToString()); 
		}

		/// <summary>
		/// Stores the incidence and order entry ids of the one checked row and sends the notice at
		/// once through EnviaCorreo.
		/// </summary>
		private void imgCorreo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
		{
            Session["AfectoInventarioEntrada"] = "1";
           
             int fiRow = 0;
			
			DataGridColumn DG = Gr_Cabecera.Columns[0];
			CheckBoxColumn ChkAvisos= (CheckBoxColumn)DG;
			if (ChkAvisos.SelectedIndexes.Length == 0)
			{
                oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
                return;
			}
			else
				if (ChkAvisos.SelectedIndexes.Length > 1)
			{
				Session.Remove("do");
                oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
                return;
			}
            fiRow = ChkAvisos.SelectedIndexes[0];      
            Session.Add("Id_Incidencia",Gr_Cabecera.Items[fiRow].Cells[1].Text.Trim());
            Session.Add("Id_OrdenEntrada",Gr_Cabecera.Items[fiRow].Cells[11].Text.Trim());
            EnviaCorreo();
		}
        #region "Busqueda"
        /// <summary>
        /// Reruns the listing from the current filters. When the search box has text, both date
        /// bounds are dropped and the status list returns to its first item, so an order text
        /// search ignores the other filters.
        /// </summary>
        private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // Only an existing bBusca key is flipped, so picker mode started through Origen
            // records that a search was made.
            if (Session["bBusca"] != null)
                   Session["bBusca"] = true;
       
            string lsFecInicio = "";
            string lsFecTermino = "";
            // Page_Load has already copied Session["id_incidencia"] into the box because Edita=1.
            // Clearing both lets this search use the date and status filters instead of the
            // prefilled order.
            if (Request.QueryString["Edita"] == "1" && Session["id_incidencia"].ToString().Trim().Length > 0)
            {
                Session["id_incidencia"] = "";
                Ed_BuscarOrden.Text = "";
            }
            Session["AfectoInventarioEntrada"] = "1";

            // Text equal to this minimum-date string on either picker maps to the "00000000"
            // marker, which the next lines turn into empty bounds.
            if (this.da_FechaInicio.Text != "01/01/0001 12:00:00 a.m." && this.da_FechaTermino.Text != "01/01/0001 12:00:00 a.m.")
            {
                lsFecInicio = DateTime.Parse(this.da_FechaInicio.Text).Year.ToString().PadLeft(4, '0') + DateTime.Parse(this.da_FechaInicio.Text).Month.ToString().PadLeft(2, '0') + DateTime.Parse(this.da_FechaInicio.Text).Day.ToString().PadLeft(2, '0');
                lsFecTermino = DateTime.Parse(this.da_FechaTermino.Text).Year.ToString().PadLeft(4, '0') + DateTime.Parse(this.da_FechaTermino.Text).Month.ToString().PadLeft(2, '0') + DateTime.Parse(this.da_FechaTermino.Text).Day.ToString().PadLeft(2, '0');
            }
            else
            {
                lsFecInicio = "00000000";
                lsFecTermino = "00000000";
            }
            if (lsFecInicio == "00000000" || Ed_BuscarOrden.Text.Trim().Length >0)
                lsFecInicio = "";
             if (lsFecTermino == "00000000" || Ed_BuscarOrden.Text.Trim().Length > 0)
                lsFecTermino = "";
             if (Ed_BuscarOrden.Text.Trim().Length > 0) cmbEstatus.SelectedIndex = 0;
           

            // Same two procedure calls as Page_Load: 0 with an empty box, -1 with an order text.
            if (Ed_BuscarOrden.Text.Trim() == "")
                CargaGCabecera(lsServidor, lsBase,
                                "Sp_WebOrdenEntradaCabConsulta 0,'" +
                                        Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFecInicio.Trim() + "','" + lsFecTermino.Trim() + "','" + cmbEstatus.SelectedValue.ToString().Trim() + "','" +
                                Session["Lang"].ToString().Trim() + "','" +
                                Session["id_Persona"].ToString() + "'");
            else
                CargaGCabecera(lsServidor, lsBase,
                                "Sp_WebOrdenEntradaCabConsulta -1,'" +
                                        Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFecInicio.Trim() + "','" + lsFecTermino.Trim() + "','" + cmbEstatus.SelectedValue.ToString().Trim() + "','" +
                                Session["Lang"].ToString().Trim() + "','" +
                                Session["id_Persona"].ToString() + "'");
        }
        #endregion




        #region "Correo"
        /// <summary>
        /// Sends the notice for the incidence in Session through a separate data object set to HTML
        /// output on the session's server and database. An empty incidence returns without sending.
        /// "E", the entity, the incidence and the language are passed as given, and the returned
        /// value is not used.
        /// </summary>
        private void EnviaCorreo()
        {
            if (Session["Id_incidencia"].ToString().Trim() == "")
                return;
            DataSet ds;
            clsPersLorraVio oWeb = new clsPersLorraVio();


            oWeb.EsHtml = true;
            oWeb.Servidor = Session["sServidor"].ToString();
            oWeb.DataBase = Session["sBase"].ToString();

            string out_valor = oWeb.EnviaNotificacion("E", Session["Entidad"].ToString(), Session["Id_incidencia"].ToString(), Session["Lang"].ToString());
            
            oWeb = null;

        }
        #endregion

        #region "Eventos gr_cabecera"
			
		/// <summary>
		/// Replaces header cell texts with GetHeader results keyed by column index, page name and
		/// grid id. The loop stops one short of the last cell, so with 13 cells indexes 0 through
		/// 11 change and cell 12 keeps its own header.
		/// </summary>
		protected void Gr_Cabecera_ItemDataBound(object sender, DataGridItemEventArgs e)
			{
				if (e.Item.ItemType == ListItemType.Header)
				{
				
					for (int i = 0; i < e.Item.Cells.Count - 1; i++)
					{
              
						e.Item.Cells[i].Text = oPers.GetHeader(i,this.ToString(),Gr_Cabecera.ID);
					}
				}
			
			}
		#endregion

        #region "Inventario"
			
        /// <summary>
        /// Posts the confirmed order into inventory in this order: database-specific product
        /// checks, status checks, an optional backup and customs cost step, the GuardaEntrada call,
        /// then the follow-up file, notice or service call, and last a status query that picks the
        /// message and refreshes the grid. An early return leaves the grid as it was.
        /// </summary>
        private void AfectaInventario()
        {
            int liErrores;
            string lsSqry, sFactura, lsQry;
            DataTable dt, dtConcentrado;
            string fac1, lsFechaemisionORGL;
            string lsError = "";
            string[] lsPathBackup;

            
            #region Validacion Galrolor Upc y Pedimento
            // For this one database, posting stops when any product of the order has a blank upc.
            // Their product keys are listed with a trailing comma, for example "A1,B2,".
            if (Session["sBase"].ToString() == "FH_GALROLOR")
            {
                //Buscar que productos no tengan upc
                string s = "";
                oPers.Sentencia = "select ClaveProducto from ordenentrada oe with(nolock) ";
                oPers.Sentencia += "inner join OrdenEntradaDetalle oed with(nolock) on oed.ID_OrdenEntrada=oe.ID_OrdenEntrada ";
                oPers.Sentencia += "inner join Producto p with(nolock) on p.Producto=oed.Producto ";
                oPers.Sentencia += "where ID_Incidencia=" + Session["Id_Incidencia"].ToString() + "\tand rtrim(ltrim(upc))=''";
                DataSet dupc = oPers.BuscaInfo();
                if (dupc.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow row in dupc.Tables[0].Rows)
                    {

                        s = s + row["claveproducto"].ToString().Trim() + ",";

                    }
                    oPers.ShowMessage("Hay productos que no cuentan con upc " + s, this);
                    return;
                }
                // Finds detail lines with quantity above zero, outside warehouses 8 to 11, that
                // lack pedimento, its date or aduana. These lines block posting only when the
                // order header also lacks them; a complete header row lets posting go on.
                oPers.Sentencia = "select ID_OrdenEntradaDetalle,oed_pedimento,Oed_FechaPedimento,ClaveProducto from OrdenEntradaDetalle oed with(nolock)  ";
                oPers.Sentencia += "inner join OrdenEntrada oe with(nolock) on oe.ID_OrdenEntrada=oed.ID_OrdenEntrada  ";
                oPers.Sentencia += "inner join Producto p with(nolock) on p.Producto=oed.Producto  ";
                oPers.Sentencia += "inner join B2B_3B2CAB b2b with(nolock) on b2b.Id_Incidencia=oe.ID_Incidencia ";
                oPers.Sentencia += "where oe.ID_Incidencia=" + Session["Id_Incidencia"].ToString() + " and (Oed_pedimento='' or Oed_FechaPedimento is null or Oed_Aduana='') and oed_cantidad>0 and not oe.almacen in (8,9,10,11)";
                DataSet ds = oPers.BuscaInfo();
                if(ds.Tables[0].Rows.Count>0)
                {
                    oPers.Sentencia = "SELECT ID_OrdenEntrada,ID_Incidencia,Oen_Pedimento, Oen_FechaPedimento,Oen_Aduana ";
                    oPers.Sentencia += " FROM FH_GALROLOR..OrdenEntrada WITH(NOLOCK) ";
                    oPers.Sentencia += " WHERE ID_Incidencia=" + Session["Id_Incidencia"].ToString() + " AND NOT (Oen_Pedimento='' or Oen_FechaPedimento is null or Oen_Aduana='') ";
                    DataSet dped = oPers.BuscaInfo();

                    if (dped.Tables[0].Rows.Count == 0)
                    {
                        foreach (DataRow row in ds.Tables[0].Rows)
                        {
                            s = s + row["claveproducto"].ToString().Trim() + ",";

                        }
                        oPers.ShowMessage("Hay productos que no tienen Pedimento o FechaPedimento " + s, this);
                        return;
                    }
                }
                
            }
            #endregion
            // Resetting the flag here means the next postback will not run AfectaInventario again,
            // even when this call returns early below.
            Session["AfectoInventarioEntrada"] = "1";
            // EstatusEntrada and EstatusOrden were stored by EntradaInventario from cells 5 and
            // 10. A PROCESADA entry, or an order whose status reads Activa, stops here with a
            // message.
            if (Session["EstatusEntrada"].ToString() == "PROCESADA")
            {
                oPers.ShowMessage(oMensajes.Aviso("ERR_NoProcesada", CBO_Mensajes), this);
                return;
            }
            else if (Session["EstatusOrden"].ToString() == "Activa")
            {
                oPers.ShowMessage(oMensajes.Aviso("ERR_OrdenInac", CBO_Mensajes), this);
                return;
            }
            
            // Procedimiento comes from cell 2 of the checked row. For this database with procedure
            // Entrada, a full backup runs first. Its name is built from the base, the date and
            // time to the minute, and the person id: base X and person 7 give E:\Respaldo BD\X\X_
            // then yyyyMMddHHmm then _7.bak.
            if (Session["sBase"].ToString() == "FH_TALTEDEX" && Session["Procedimiento"].ToString() == "Entrada")
            {
                //Backup de Taltedex
                lsPathBackup = new string[13] { 
                "E:\\Respaldo BD\\", 
                lsBase.Trim(), "\\", 
                lsBase.Trim(), "_",
                DateTime.Now.Year.ToString(), 
                DateTime.Now.Month.ToString().PadLeft(2, '0'), 
                DateTime.Now.Day.ToString().PadLeft(2, '0'), 
                DateTime.Now.Hour.ToString().PadLeft(2, '0'), 
                DateTime.Now.Minute.ToString().PadLeft(2, '0'), "_",
                Session["id_Persona"].ToString(),
                ".bak" };

                string pathbackup =  string.Concat(lsPathBackup);

                oPers.Sentencia = "BACKUP DATABASE " + lsBase.Trim() + " TO DISK='" + pathbackup + "'";

                oPers.Ejecuta();

                // When sp_costoaduanal_V2 returns rows, they are filled into the Excel template
                // for the user's language with FlexCel and sent as ProductosSinCostoAduanal.xls
                // instead of posting.
                lsQry = "execute sp_costoaduanal_V2 " + Session["Id_Incidencia"].ToString();
                oPers.Sentencia = lsQry;
                dsSinCostoAduanal = oPers.BuscaInfo();

                if (dsSinCostoAduanal.Tables[0].Rows.Count > 0)
                {
                    lsDataset = "Consulta";
                    Session["lsDataset"] = "Consulta";

                    string lsPlantilla;
                    if (Session["lang"].ToString() == "es-MX")
                    {
                        lsPlantilla = @"c:\SylaLioPlantillas\CostoAduanal.es-MX.xls";
                    }
                    else
                    {
                        lsPlantilla = @"c:\SylaLioPlantillas\CostoAduanal.xls";
                    }

                    FlexCelReport report = new FlexCelReport();

                    report.AddTable(Session["lsDataset"].ToString(), dsSinCostoAduanal.Tables[0]);

                    // The report runs from the template stream into memory, so its byte count is
                    // known for the Content-Length header.
                    report.SetValue("BookCount", 0);

                    byte[] buf = null;

                    using (FileStream fs = new FileStream(lsPlantilla, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (MemoryStream ms = new MemoryStream())
                        {
                            report.Run(fs, ms);
                            buf = ms.ToArray();
                        }
                    }

                    Response.Clear();
                    Response.AddHeader("Content-Disposition", "attachment; filename=" + "ProductosSinCostoAduanal.xls");
                    Response.AddHeader("Content-Length", buf.Length.ToString());
                    Response.ContentType = "application/excel";
                    Response.BinaryWrite(buf);
                    // Response.End stops the request here, so the lines after it do not run on the
                    // normal path and no posting happens in this request.
                    Response.End();
                    report.ClearConnections();

                    return;
                }

                // With no rows from the cost check, customs costs are loaded through
                // sp_CargaCostosXAduana before the entry is saved.
                lsQry = "execute sp_CargaCostosXAduana " + Session["Id_Incidencia"].ToString();
                oPers.Sentencia = lsQry;
                oPers.Ejecuta();
            }
           
            liErrores = 0;
            lsSqry = "sp_CargaEntradaMasivaWeb  0,0,14,0," + Session["Id_Incidencia"].ToString() + "," + Session["Id_Persona"].ToString();
            oPers.Sentencia = lsSqry;
            bool bok = false;
            DataSet oerror=null;
            string OutValor = "";
            bool enviaVia = false;
            
            // Both branches take the EnviaNotificacion flag stored by EntradaInventario: "1" from
            // imgEntradaInventario and "0" from imgAfectaSinNotificacion.
            if (Session["SBase"].ToString() == "FH_GALROLOR" && (Session["GlAlmacen"].ToString().IndexOf('8') >= 0 || Session["GlAlmacen"].ToString().IndexOf('9') >= 0 || Session["GlAlmacen"].ToString().IndexOf("10") >= 0))
                enviaVia = Session["EnviaNotificacion"].ToString().Trim() == "1";
            else
                enviaVia = Session["EnviaNotificacion"].ToString().Trim() == "1";
            // On a false result, the branches below read OutValor as message text and the rows of
            // oerror for product keys.
            bok = oPers.GuardaEntrada(Session["Id_Incidencia"].ToString(), ref OutValor, this, ref bok, ref oerror, enviaVia);
            if (!bok)
            {
                // For this database, the failing product keys are collected into lsError and a
                // quantity message is shown. This branch does not return, so the
                // CargaEntradaMasiva check below still runs.
                if (Session["sBase"].ToString() == "FH_CALRANEX")
                {

                    foreach (DataRow row in oerror.Tables[0].Rows)
                    {

                        lsError = lsError + row["claveproducto"].ToString() + ",";

                    }
                    oPers.ShowMessage("La cantidad de la entrada supera a los de la salida", this);

                }
                else
                {
                    // In C#, "\\n" is the two characters backslash and n, placed between the
                    // message and OutValor.
                    oPers.ShowMessage(oMensajes.Aviso("ERR_OrdenInac", CBO_Mensajes)+"\\n"+OutValor, this);

                    // Rows of CargaEntradaMasiva with status above 1, joined to their message
                    // text, mark load problems. The Session keys are set and imgMensaje is shown
                    // so the user can open them.
                    lsSqry = "Select * from CargaEntradaMasiva m  with (nolock) Inner Join Fh_Gestion..Fh_Mensaje j  with (nolock) On J.Id_Mensaje = m.Estatus Where Estatus > 1 And Id_Incidencia = " + Session["Id_Incidencia"].ToString();
                    dt = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsSqry);
                    if (dt.Rows.Count > 0)
                    {
                        // Each Add replaces the previous sQry value, so the last query is the one
                        // left in Session.
                        Session.Add("sQry", "Select Top 1 Producto From producto  with (nolock) where Producto = -1000");
                        Session.Add("sQry", "Select Getdate()");
                        Session.Add("sQry", "Select getdate() Fecha");
                        Session.Add("sReporte", "Verifique Entrada");

                        Session.Add("sError", lsError);
                        imgMensaje.Visible = true;
                    }
                    return;
                }
            }
            else
            {
              
                // Runs only after a successful save. ArchivoFactura checks its own conditions and
                // returns for other entities and for warehouses 1 and 4.
                ArchivoFactura();

                dt = null;
                img_ImprimeEtiquetas.Visible = true;

                // For this database, the notice goes out after a successful save, and the flag
                // returns to "0" when it was set.
                if (Session["sBase"].ToString().Trim().ToUpper() == "FH_GALROLOR")
                {
                    EnviaCorreo();
                    if (enviaVia) Session["EnviaNotificacion"] = "0";
                }

                // For another database, a web service proxy is called with the ticket, person and
                // server. Any exception from that call is caught and ignored so the posting result
                // still shows.
                if (Session["sBase"].ToString() == "FH_CALRANEX")
                {
                    SelroLin.TerminaServicio oWS = new SelroLin.TerminaServicio();

                    oWS.Id_Aplicacion = 6;
                    oWS.Ticket = Session["Id_Incidencia"].ToString();
                    oWS.ID_Persona = Session["id_Persona"].ToString();
                    oWS.Servidor = Session["sServidor"].ToString();
                    try
                    {

                      
                        oWS.CALRANEX_UpdateShipmentDelivered();
                    }
                    catch (Exception exc) { }
                }
            }

            // Picks the final message. Status rows above 1 show Err_NoAfecInv and the detail
            // button; otherwise Err_AfecInv is shown and the grid reloads.
            lsSqry = "Select * from CargaEntradaMasiva m  with (nolock) Inner Join Fh_Gestion..Fh_Mensaje j  with (nolock) On J.Id_Mensaje = m.Estatus Where Estatus > 1 And Id_Incidencia = " + Session["Id_Incidencia"].ToString();
            dt = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsSqry);
            if (dt.Rows.Count > 0)
            {
                Session.Add("sQry", lsSqry);
                Session.Add("sReporte", "Verifique Entrada");
                oPers.ShowMessage(oMensajes.Aviso("Err_NoAfecInv", CBO_Mensajes) + System.Convert.ToString(liErrores), this);
                    imgMensaje.Visible = true;

            }
            else
                if (liErrores > 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_NoAfecInv",CBO_Mensajes) + System.Convert.ToString(liErrores), this);
                }
                else
                {
                    // The reload below passes the picker texts as displayed, in the current
                    // culture's date form, not the yyyyMMdd form the other listings build.
                    oPers.ShowMessage(oMensajes.Aviso("Err_AfecInv", CBO_Mensajes), this);
                    //Actualiza Gr_cabecera
                    CargaGCabecera(lsServidor, lsBase,
                                            "Sp_WebOrdenEntradaCabConsulta 0,'" +
                                            Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + da_FechaInicio.Text.ToString().Trim().Replace("'", "''") + "','" + da_FechaTermino.Text.ToString().Trim().Replace("'", "''") + "','" + cmbEstatus.SelectedValue.ToString().Trim().Replace("'", "''") + "','" +
                                            Session["Lang"].ToString().Trim() + "','" +
                                            Session["id_Persona"].ToString() + "'");
                }
        }
		#endregion


        #region "Factura"
      
        /// <summary>
        /// Builds and sends the invoice file for the checked order on demand, under the same
        /// conditions as after posting.
        /// </summary>
        protected void ImgFactura_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            ArchivoFactura();
        }

        /// <summary>
        /// Writes a fixed-width text file for the checked order and passes it to an external sender
        /// program. It runs only for entity 130, a single checked row, a warehouse other than 1 or
        /// 4, and an order that already has rows in Entrada. The output folder comes from parameter
        /// ID_Out_Origen.
        /// </summary>
        private void ArchivoFactura()
        {
            string lsNombreArchivo="";
            string lsPath="";
            string lsQry="";
            string Factura="";
            string Fecha="";
            string Hoy="";
            string PO="";
            string OrdenVenta="";
            string ValorFactura="";
            string PesoTotal="";
            string Control="";
            string Moneda="";
            string Proveedor="";
            string IncoTerm="";
            string GuiaAmericana="";
            string TDC="";
            DataTable dtSalesOrder,dtDocumentos;
            string  NumeroBultos="";
            string TipoTransporte="";
            string Carrier="";
            string lsLin = "001";
            string lsLinM="001";
            int liLin= 1;
            string TotCarrier = "";
            int row = 1;
            int liCantidad = 0;

            // Other entities return without any message.
            if (Session["Entidad"].ToString() != "130")
                return;
           
            int liRow = -1;
            CheckBoxColumn ChkId;

            ChkId = (CheckBoxColumn)Gr_Cabecera.Columns[0];
            if (ChkId.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
                return;
            }
            else
                if (ChkId.SelectedIndexes.Length > 1)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
                    return;
                }
            liRow = int.Parse(ChkId.SelectedIndexes[0].ToString());


            Session.Add("Id_Incidencia", Gr_Cabecera.Items[liRow].Cells[1].Text.Trim());
            Session.Add("Oen_Orden", Gr_Cabecera.Items[liRow].Cells[3].Text.Trim());
            Session.Add("StatusAsn", Gr_Cabecera.Items[liRow].Cells[5].Text.Trim());
            Session.Add("Id_OrdenEntrada", Gr_Cabecera.Items[liRow].Cells[11].Text.Trim());
            Session.Add("Almacen", Gr_Cabecera.Items[liRow].Cells[12].Text.Trim());
            Session.Add("EstatusEntrada", Gr_Cabecera.Items[liRow].Cells[5].Text.Trim());
            Session.Add("Inc_Identificador", Gr_Cabecera.Items[liRow].Cells[7].Text.Trim());
            Session.Add("EstatusOrden", Gr_Cabecera.Items[liRow].Cells[10].Text.Trim());
            Session.Add("AlmacenSCab", Gr_Cabecera.Items[liRow].Cells[12].Text.Trim());

            // Warehouses 1 and 4 return silently after the Session copy above.
            if (int.Parse(Session["Almacen"].ToString().Trim()) == 1 || int.Parse(Session["Almacen"].ToString().Trim()) == 4)
            {
                return;
            }

            // Counts the Entrada rows for the incidence. Zero means the order has not been posted,
            // and the file is refused with a message.
            lsQry = "select isnull(Count(id_incidencia),0) cont from  Entrada  with (nolock) where Id_Incidencia = " + Session["Id_Incidencia"].ToString();
            DataTable dtCont = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsQry);
            if (dtCont.Rows.Count > 0)
            {
                liCantidad = int.Parse(dtCont.Rows[0]["cont"].ToString());
            }
            if (liCantidad == 0)
            {
                oPers.ShowMessage("Para emitir archivo de entrada la orden debe afectar inventario", this);
                return;
            }

            lsQry = "select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro ='ID_Out_Origen'";
            dtDocumentos = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsQry);
            if (dtDocumentos.Rows.Count > 0)
            {
                lsPath = dtDocumentos.Rows[0]["pag_valor"].ToString().Trim();
            }
            // The file name is day, month, two-digit year, hour, minute and second, each as two
            // digits: day 5, month 3 at 09:07:02 gives 0503, the year digits, then 090702.txt.
            lsNombreArchivo= System.DateTime.Now.Day.ToString().PadLeft(2, '0') + System.DateTime.Now.Month.ToString().PadLeft(2, '0') + 
                             System.DateTime.Now.Year.ToString().Substring(2, 2) + System.DateTime.Now.Hour.ToString().PadLeft(2, '0') +
                             System.DateTime.Now.Minute.ToString().PadLeft(2, '0') + System.DateTime.Now.Second.ToString().PadLeft(2, '0') + ".txt";
            System.IO.FileInfo ArchivoTXT;
            System.DateTime dti = (DateTime.Now);
            string ls;
            TotCarrier="";
            ls=lsPath.Trim()+"\\"+ lsNombreArchivo;
            ArchivoTXT = new System.IO.FileInfo(ls);

            // When a file with that name already exists, a second name is built from the clock
            // again.
            if (ArchivoTXT.Exists)
            {
                ls = lsPath.Trim()+"\\"+System.DateTime.Now.Day.ToString().PadLeft(2, '0') + System.DateTime.Now.Month.ToString().PadRight(2, '0') + System.DateTime.Now.Year.ToString().Substring(2,2)  + 
                         System.DateTime.Now.Hour.ToString().PadLeft(2, '0') + System.DateTime.Now.Minute.ToString().PadLeft(2, '0') + System.DateTime.Now.Second.ToString().PadLeft(2, '0') + ".txt";
                ArchivoTXT = new System.IO.FileInfo(ls);
            }


            // CreateText creates or overwrites the file, and every record until Close goes into
            // it. Each line starts with a five-character IV tag.
            using (System.IO.StreamWriter sw = ArchivoTXT.CreateText())
             {
                // The header query casts amounts to two decimals and removes the point, so 1234.50
                // is written as 123450. The column aliased Bultos holds Oen_TipoCambio.
                // Observations and supplier name are cut to 20 and 56 characters to fit their
                // fields.
                lsQry = "select RTrim(oen_documento) Factura,Oen_FechaFactura FechaFactura,convert(datetime,getdate(),14) hoy,RTrim(oen_referencia) PO,rtrim(Oen_SalesOrdeNumber) Oen_SalesOrdeNumber,Replace(cast(Oen_ValorFactura as numeric(19,2)),'.','') Oen_ValorFactura,  (select Replace(rtrim(Cast( Cast(isnull(Sum(Oed_Peso * Oed_Cantidad) ,0.00)as numeric(19,2)) as Char(12))),'.','') PesoTotal from ordenentradadetalle  with (nolock) where id_ordenentrada = o.id_ordenentrada) PesoTotal,Substring(Oen_Observaciones,1,20) Oen_Observaciones,  Mon_Clave, SubString(pv.RazonSocial,1,56) Proveedor,Rtrim(inct_Descripcion) incoterm,Oen_NumeroControl,Rtrim(Oen_GuiaAmericana) Oen_GuiaAmericana,Replace(rtrim(Cast(Cast(isnull(Oen_TipoCambio,0.00) as numeric(19,2)) as Char(12))),'.','') Bultos, substring(Rtrim(car_descripcion),1,10) Carrier from ordenentrada o  with (nolock)    Left Outer Join Fh_Gestion..Fh_Moneda M  with (nolock) On M.Id_moneda = o.Oen_moneda    Left Outer Join Cliente pv  with (nolock)  On pv.Cliente = o.Id_Proveedor    Left Outer Join Fh_Gestion..Fh_incoterm co  with (nolock) On co.ID_TerminoComerNeg = o.Oen_Incoterm    Left Outer Join FHL..Carrier c  with (nolock) On c.Id_Carrier = o.Id_Carrier  where id_incidencia = " + Session["Id_Incidencia"].ToString();

                dtSalesOrder = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsQry);
                if (dtSalesOrder.Rows.Count > 0)
                {
                    // The invoice date is written as yyMMdd and the current time as
                    // yyMMddHH:mm:ss, after the invoice number padded to 20 characters.
                    Factura = string.Format("{0:yyMMdd}", dtSalesOrder.Rows[0]["FechaFactura"]);
                    Hoy = string.Format("{0:yyMMddHH:mm:ss}", DateTime.Now);



                    // row starts at 1 and is raised after every record except IV015, so it reaches
                    // 21 after the twenty fixed header records.
                    sw.WriteLine("IV001" + dtSalesOrder.Rows[0]["Factura"].ToString().PadRight(20, ' ') + Factura +
                                                                Hoy + "  S");
                    row = row + 1;
                                                              
                   
                    // TDC stays empty, so TDC padded to n gives n spaces, which fill a blank field
                    // in the fixed layout.
                    sw.WriteLine("IV002" + dtSalesOrder.Rows[0]["PO"].ToString().PadRight(20,' ') + TDC.ToString().PadLeft(6,' ') + dtSalesOrder.Rows[0]["Oen_GuiaAmericana"].ToString().PadRight(20,' ') + TDC.ToString().PadLeft(20,' ')  + dtSalesOrder.Rows[0]["Oen_SalesOrdeNumber"].ToString().PadLeft(20,' '));
                    row = row + 1;

                    sw.WriteLine("IV003" + dtSalesOrder.Rows[0]["Oen_ValorFactura"].ToString().PadLeft(14, ' ') + dtSalesOrder.Rows[0]["PesoTotal"].ToString().PadLeft(12, ' ') +
                                 dtSalesOrder.Rows[0]["Oen_NumeroControl"].ToString().PadRight(20, ' ') + TDC.ToString().PadLeft(20, ' ') + dtSalesOrder.Rows[0]["Mon_Clave"].ToString().PadRight(3, ' '));
                    Moneda = dtSalesOrder.Rows[0]["Mon_Clave"].ToString().PadRight(3,' ');
                    row = row + 1;
                    TipoTransporte = "Terrestre";
                    sw.WriteLine("IV004" + TDC.ToString().PadLeft(12, ' ') + TDC.ToString().PadLeft(12, ' ') +
                                 dtSalesOrder.Rows[0]["Bultos"].ToString().PadLeft(20, ' ') + TipoTransporte.ToString().PadRight(20, ' ') + TDC.ToString().PadLeft(20, ' ') + TDC.ToString().PadLeft(15, ' '));
                    row = row + 1;
                    sw.WriteLine("IV005" + TDC.ToString().PadLeft(40,' ') + TDC.ToString().PadLeft(3, ' '));
                    row = row + 1;
                    sw.WriteLine("IV10I" + dtSalesOrder.Rows[0]["Proveedor"].ToString().PadRight(56, ' '));
                    row = row + 1;
                    sw.WriteLine("IV10S" + TDC.ToString().PadLeft(56, ' '));
                    row = row + 1;
                    // Fixed sender name and address lines follow; TipoTransporte is reused only as
                    // a scratch string for these texts.
                    TipoTransporte = "Galdevia Comunication S.A. de C.V.";
                    sw.WriteLine("IV10B" + TipoTransporte.ToString().PadRight(56, ' '));
                    row = row + 1;
                    sw.WriteLine("IV11I" + TDC.ToString().PadLeft(56, ' '));
                    row = row + 1;
                    sw.WriteLine("IV11S" + TDC.ToString().PadLeft(56, ' '));
                    row = row + 1;
                    sw.WriteLine("IV11B" + TDC.ToString().PadLeft(56, ' '));
                    row = row + 1;
                    TipoTransporte = "Calle Ejemplo No 100 Int 1 Col Centro";
                    sw.WriteLine("IV12I" + TipoTransporte.ToString().PadRight(56, ' '));
                    row = row + 1;
                    sw.WriteLine("IV12S" + TDC.ToString().PadLeft(56, ' '));
                    row = row + 1;
                    TipoTransporte = "Av. Ejemplo # 200 piso 1 Col. Centro C.P. 00000";
                    sw.WriteLine("IV12B" + TipoTransporte.ToString().PadRight(56, ' '));
                    row = row + 1;
                    TipoTransporte = "México";
                    sw.WriteLine("IV13I" + TipoTransporte.ToString().PadRight(56, ' '));
                    row = row + 1;
                    sw.WriteLine("IV13S" + TDC.ToString().PadLeft(56, ' '));
                    row = row + 1;
                    TipoTransporte = "México";
                    sw.WriteLine("IV13B" + TipoTransporte.ToString().PadRight(56, ' '));
                    row = row + 1;
                    TipoTransporte = "MEX";
                    sw.WriteLine("IV14I" + TipoTransporte.ToString().PadRight(3, ' '));
                    row = row + 1;
                    sw.WriteLine("IV14S" + TDC.ToString().PadLeft(3, ' '));
                    row = row + 1;
                    TipoTransporte = "MEX";
                    sw.WriteLine("IV14B" + TipoTransporte.ToString().PadRight(3, ' '));
                    row = row + 1;

                    sw.WriteLine("IV015" + dtSalesOrder.Rows[0]["incoterm"].ToString().PadRight(4, ' ') + TDC.PadLeft(3, ' ') + dtSalesOrder.Rows[0]["Carrier"].ToString().PadRight(10, ' '));
                    // In the line query, FletePartida shares the order's total freight by each
                    // line's weight: freight 1000 with a line weighing 20 out of 80 gives 250.00,
                    // written as 25000.
                    lsQry = "select Oed_SecuenciaFactura,Pa_Clave,ClaveProducto,p.Marca,p.Modelo,  Replace(cast(Isnull(Oed_Costo,0) * Isnull(Oed_Cantidad,0) as numeric(19,2)),'.','') CostoPartida,  u.Id_Unidad,Replace(cast(Isnull(Oed_Cantidad,0) as numeric(12,2)),'.','') Cantidad,  Replace(cast(Isnull(Oed_Costo,0) as numeric(19,2)),'.','') CostoU,  Replace(cast(Oed_Peso as numeric(19,2)),'.','') Oed_Peso,  Replace(cast(Isnull(Oed_Peso,0) * Isnull(Oed_Cantidad,0) as numeric(19,2)),'.','') PesoPartida,  Replace(cast(\t(Oen_CostoTotalFlete * (Isnull(Oed_Peso,0) * Isnull(Oed_Cantidad,0)))/(select isnull(Sum(Oed_Peso * Oed_Cantidad) ,0.00) from ordenentradadetalle  with (nolock) where id_ordenentrada = o.id_ordenentrada)  as numeric(19,2)),'.','')    FletePartida,  Mon_Clave,Oed_Serie  from ordenentrada o  with (nolock)  \tInner Join ordenentradaDetalle d  with (nolock) On d.Id_OrdenEntrada = o.Id_OrdenEntrada  \tLeft Outer Join Fh_Gestion..fh_Pais pa  with (nolock) On pa.Id_Pais = d.Id_Pais  \tInner Join Producto p  with (nolock) On p.Producto = d.producto    Left Outer Join Fh_Gestion..Fh_Moneda M  with (nolock) On M.Id_moneda = o.Id_DivisaFlete    Left Outer Join Unidad u  with (nolock) On u.Id_Unidad_FHL = d.Id_Unidad  Where Id_Incidencia = " + Session["Id_Incidencia"].ToString();
                    dtSalesOrder = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, lsQry);
                    if (dtSalesOrder.Rows.Count > 0)
                    {
                        // Each detail row writes five records, IV020, IV021, IV022, IV023 and
                        // IV027, and raises row once per record.
                        foreach (DataRow row2 in dtSalesOrder.Rows)
	                    {
                            sw.WriteLine("IV020" + row2["Oed_SecuenciaFactura"].ToString().PadLeft(4,' ') + row2["Pa_Clave"].ToString().PadLeft(3, ' '));
                            row = row + 1;

                            sw.WriteLine("IV021" + row2["ClaveProducto"].ToString().PadLeft(20, ' ') + row2["Marca"].ToString().PadLeft(30, ' ') + row2["Modelo"].ToString().PadRight(30, ' '));
                            row = row + 1;
                            sw.WriteLine("IV022" + TDC.ToString().PadLeft(80,' ') + TDC.ToString().PadLeft(3, ' '));
                            row = row + 1;
                            // The unit id is zero-padded to two digits, so unit 5 is written as
                            // 05. Amounts are right-aligned in 12-character fields.
                            sw.WriteLine("IV023" + Moneda.ToString().PadLeft(3,' ') + row2["CostoPartida"].ToString().PadLeft(12,' ') +
                                                    row2["Id_Unidad"].ToString().PadLeft(2,'0') + row2["Cantidad"].ToString().PadLeft(12,' ') +
                                                    TDC.ToString().PadLeft(10,' ') + row2["CostoU"].ToString().PadLeft(12,' ') +
                                                    row2["Oed_Peso"].ToString().PadLeft(12,' ') + row2["PesoPartida"].ToString().PadLeft(12,' ') + 
                                                    row2["FletePartida"].ToString().PadLeft(12,' ') + row2["Mon_Clave"].ToString().PadRight(3,' '));
                            row = row + 1;

                            TipoTransporte = "";
 
                            sw.WriteLine("IV027" + row2["Oed_Serie"].ToString().PadLeft(50, ' ') + TipoTransporte.ToString().PadLeft(3,' '));
                            row = row + 1;
	                    }
                        // The trailer holds row, which equals the number of lines written before
                        // it: one detail row gives 21 + 5 = 26, two give 31. It is written only
                        // when detail rows exist.
                        sw.WriteLine("IV099" + row.ToString().PadLeft(10, ' '));
                    }
                }

                 sw.Close();
 
 
             // After the file is closed, the sender program starts with the file path and ",99999"
             // as one argument string, and the request waits until it exits.
             System.Diagnostics.Process proceso;
             proceso = new System.Diagnostics.Process();
             proceso.StartInfo.FileName = @"C:\FH_IntercambioArchivos\SendFTPGaldevia.exe" ;
             string ruta = ArchivoTXT.FullName;
             proceso.StartInfo.Arguments = ArchivoTXT.FullName + ",99999";
             proceso.Start();
             proceso.WaitForExit();
             
            }

        }
        #endregion

        /// <summary>
        /// Stores the checked order's incidence, the detail procedure query and the report title,
        /// then moves to Consulta.aspx. Server.Transfer with false does not carry over the form and
        /// query string collections.
        /// </summary>
        protected void ImgReporte_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Session["AfectoInventarioEntrada"] = "1";
            int liRow = -1;
            CheckBoxColumn ChkId;
            ChkId = (CheckBoxColumn)Gr_Cabecera.Columns[0];
            // With no checked row, the method returns silently before the message branch below.
            if (ChkId.SelectedIndexes.Length == 0) return;
            liRow = int.Parse(ChkId.SelectedIndexes[0].ToString());


            if (ChkId.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
                return;
            }
            else
                if (ChkId.SelectedIndexes.Length > 1)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
                    return;
                }
            int liElemento;
            // Only one index remains after the check above, so the loop stores that row's
            // incidence once.
            foreach (int recno in ChkId.SelectedIndexes)
			{
				liElemento=recno;
				Session.Add("Id_Incidencia",Gr_Cabecera.Items[liRow].Cells[1].Text.Trim());
			}
            Session["AfectoInventario"] = "1";
	        Session.Add("sQry","Execute sp_WebOrdenEntradaConsultaDetalle  " + Session["Id_Incidencia"].ToString());
			Session.Add("sReporte","Orden de Entrada Detallados");
			Server.Transfer("Consulta.aspx", false);
		}

        protected void da_FechaInicio_TextChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Picker return: builds client script that calls opener.window.InsertSelect once per
        /// checked row, with the incidence id as both arguments, then closes the window. With
        /// nothing checked it only closes. The checked ids are also saved as a comma list in
        /// TicketsEntrada.
        /// </summary>
        protected void imgRegresar_Click(object sender, ImageClickEventArgs e)
        {
            Session.Remove("Origen");
            string lsRegreso="";
            string lsIdSalida = "";
            int liRow = -1;
            CheckBoxColumn ChkId;
            ChkId = (CheckBoxColumn)Gr_Cabecera.Columns[0];

            if (ChkId.SelectedIndexes.Length == 0)
            {
                Page.RegisterStartupScript("Onclick", "<script language='javascript'>window.close();</script>");
                return;
            }

            foreach (int recno in ChkId.SelectedIndexes)
            {
                liRow = recno;
                lsRegreso = lsRegreso + "opener.window.InsertSelect('" + Gr_Cabecera.Items[liRow].Cells[1].Text.Trim() + "','" + //id_incidencia
                                                                            Gr_Cabecera.Items[liRow].Cells[1].Text.Trim() + "');";
                lsIdSalida += Gr_Cabecera.Items[liRow].Cells[1].Text.Trim() + ",";

            }
            // Drops the trailing comma: ids 12 and 15 give "12,15," and then "12,15".
            lsIdSalida = lsIdSalida.Substring(0, lsIdSalida.Trim().Length - 1);
            if (Session["TicketsEntrada"] == null)
            {
                Session.Add("TicketsEntrada", lsIdSalida);
            }
            else
                Session["TicketsEntrada"] = lsIdSalida;
            lsRegreso = lsRegreso.Trim();
            string strScript ="<script language='javascript'>" ;
            strScript += lsRegreso + "window.close();";
            strScript += "</script>";
            Page.RegisterStartupScript("Onclick", strScript);
        }

        /// <summary>
        /// Prints labels for one checked order that is already posted. A status cell reading
        /// PENDIENTE or PENDING stops with a message; otherwise the incidence goes into Session and
        /// control moves to fh_generaetiquetas.aspx.
        /// </summary>
        protected void img_ImprimeEtiquetas_Click(object sender, ImageClickEventArgs e)
        {
            int liRow = -1;
            CheckBoxColumn ChkId;
            ChkId = (CheckBoxColumn)Gr_Cabecera.Columns[0];
            // With no checked row, it returns without a message.
            if (ChkId.SelectedIndexes.Length == 0) return;
            liRow = int.Parse(ChkId.SelectedIndexes[0].ToString());

            if (ChkId.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr",CBO_Mensajes), this);
                return;
            }
            else if (ChkId.SelectedIndexes.Length > 1)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr",CBO_Mensajes), this);
                    return;
                }
                else if (Gr_Cabecera.Items[liRow].Cells[5].Text.Trim() == "PENDIENTE" || Gr_Cabecera.Items[liRow].Cells[5].Text.Trim() == "PENDING")
                {
                    oPers.ShowMessage("No se puede generar etiquetas si no se ha afectado inventario",this);
                    return;
                }
            Session.Add("Id_Incidencia",Gr_Cabecera.Items[liRow].Cells[1].Text.Trim());
            Server.Transfer("fh_generaetiquetas.aspx");
        }

        protected void imgAfectaSinNotificacion_Click(object sender, ImageClickEventArgs e)
        {
            EntradaInventario(false);
        }
        private void imgEntradaInventario_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            EntradaInventario(true);
        }

        /// <summary>
        /// First half of posting. It requires exactly one checked row whose status, in upper case,
        /// is neither PROCESSED nor PROCESADA. It then stores the row's incidence, procedure,
        /// statuses and reference in Session, sets AfectoInventarioEntrada to "0" and records
        /// whether a notice is wanted. The confirmation calls receive this page's name, and
        /// Page_Load runs AfectaInventario on the postback whose "do" value matches.
        /// </summary>
        private void EntradaInventario(bool EnviarNotificacionGalrolor)
        {
            DataSet ds;
            string[] lsOrdenes;
            int li = 0;
            string lsQry;
            int liRow = -1;

            CheckBoxColumn ChkId = (CheckBoxColumn)Gr_Cabecera.Columns[0];

            if (ChkId.SelectedIndexes.Length == 0)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
                return;
            }
            else if (ChkId.SelectedIndexes.Length > 1)
            {
                oPers.ShowMessage(oMensajes.Aviso("Err_SelOrdEntr", CBO_Mensajes), this);
                return;
            }
            else if (Gr_Cabecera.Items[ChkId.SelectedIndexes[0]].Cells[5].Text.Trim().ToUpper() == "PROCESSED" || Gr_Cabecera.Items[ChkId.SelectedIndexes[0]].Cells[5].Text.Trim().ToUpper() == "PROCESADA")
            {
                oPers.ShowMessage(oMensajes.Aviso("ERR_NoProcesada", CBO_Mensajes), this);
                return;
            }
            liRow = int.Parse(ChkId.SelectedIndexes[0].ToString());
            Session.Add("Id_Incidencia", Gr_Cabecera.Items[liRow].Cells[1].Text.Trim());
            Session.Add("Procedimiento", Gr_Cabecera.Items[liRow].Cells[2].Text.Trim());
            Session.Add("EstatusEntrada", Gr_Cabecera.Items[liRow].Cells[5].Text.Trim());
            Session.Add("EstatusOrden", Gr_Cabecera.Items[liRow].Cells[10].Text.Trim());
            Session.Add("BusquedaOrdenEntrada", Gr_Cabecera.Items[liRow].Cells[6].Text.Trim());
            Session["AfectoInventarioEntrada"] = "0";
            Session["EnviaNotificacion"] = EnviarNotificacionGalrolor ? "1" : "0"; ;
            // Finds all orders that share the checked row's reference. More than one leads to
            // ConfirmaAfectacionEntrada with all their incidence ids and the reference. A
            // reference found once or not at all takes the single-order ConfirmaAfectacion path.
            lsQry = "select id_incidencia from ordenentrada where oen_referencia='" + Session["BusquedaOrdenEntrada"].ToString().Replace("'", "''") + "'";
            oPers.Sentencia = lsQry;
            ds = oPers.BuscaInfo();
            if (ds.Tables[0].Rows.Count > 1)
            {
                lsOrdenes = new string[ds.Tables[0].Rows.Count];
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    lsOrdenes[li] = row["id_incidencia"].ToString();
                    li++;
                }

                

                oPers.ConfirmaAfectacionEntrada(lsOrdenes, "fh_ordenentradacab.aspx", this, "Form1", Session["BusquedaOrdenEntrada"].ToString());
            }
            else
            {
                oPers.ConfirmaAfectacion(Session["Id_Incidencia"].ToString(), "fh_ordenentradacab.aspx", this, "Form1");
            }

        }
        private void imgMensaje_Click(object sender, ImageClickEventArgs e)
        {
        }
    }
}
