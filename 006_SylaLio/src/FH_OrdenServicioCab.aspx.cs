/*
 * Lists service order headers in a grid filtered by order text, date range and status, and sends
 * the user on to create, edit, document lookup or a detailed report. Page_Load reads the
 * connection and user values from session and loads the message list. On the first request it also
 * sets a default date window and the pending status, then fills the grid through CargaGCabecera.
 * The search button rebuilds the same stored procedure call from the current filters. Edit,
 * documents and report first call IndexGrid, which needs exactly one checked row and copies that
 * row's cells into session keys before leaving the page.
 */
#region Librerias

using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Web;
using System.Web.Security;
using System.Data.OleDb;
using System.Web.Configuration;
#endregion

namespace SylaLio
{
    /// <summary>
    /// Modulo para captura de ordenes de Servicio
    /// 
    /// Descripción:        Formulario de ordenes de servicio 
    /// </summary>
    public partial class FH_OrdenServicioCab : System.Web.UI.Page
    {
        /// <summary>
        /// Runs the parameter query, shows messages and supplies grid header text; its Servidor and
        /// DataBase are set from session at the start of every load.
        /// </summary>
        private clsPersLorraVio oPers = new clsPersLorraVio();
        private clsMensajes oMensajes = new clsMensajes();       
        private PelvaVia.Persistencia oPersCalranex = new PelvaVia.Persistencia();
        
        protected System.Web.UI.WebControls.Label label7;
        protected System.Web.UI.WebControls.ImageButton ImExcel;

        /// <summary>
        /// Filled from session at the start of each Page_Load; ASP.NET raises button click events
        /// after Load, so the handlers below see these values.
        /// </summary>
        private DataSet dsTemp;
        private string lsServidor;
        private string lsBase;
        private string lsIdPersona;
        public static string lsOrden;
        string lsEntidad;
        #region Coneccion a base

        private SqlConnection m_Coneccion;
        private SqlTransaction m_Transaccion;

        #endregion

        #region ControlesWeb

        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected System.Web.UI.WebControls.Label lbTitulo;

        protected System.Web.UI.WebControls.DataGrid Gr_Cabecera;

        protected System.Web.UI.WebControls.ImageButton imgNuevo;
        protected System.Web.UI.WebControls.ImageButton imgEdit;
        protected System.Web.UI.WebControls.ImageButton imgDocumentos;
        protected System.Web.UI.WebControls.ImageButton ImgReporte;
        protected System.Web.UI.WebControls.ImageButton imgBuscaOrden;

        protected System.Web.UI.WebControls.TextBox Ed_BuscarOrden;

        protected Westwind.Web.Controls.jQueryDatePicker da_FechaInicio;
        protected Westwind.Web.Controls.jQueryDatePicker da_FechaTermino;

        protected System.Web.UI.WebControls.DropDownList cmbEstatus;
        protected System.Web.UI.WebControls.ImageButton imgMensaje;
        protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        #endregion


        #region EventosOriginales

        protected void Page_Load(object sender, System.EventArgs e)
        {
            string lsFechaInicio = "";
            string lsFechaTermino = "";

            // These session keys, and lang below, must already exist; calling ToString on a
            // missing key throws before anything else runs.
            lsServidor = Session["sServidor"].ToString();
            lsBase = Session["sBase"].ToString();
            lsIdPersona = Session["Id_persona"].ToString();
            lsEntidad = Session["Entidad"].ToString();
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sBase"].ToString();

            oMensajes.Idioma = Session["lang"].ToString();
            oMensajes.Pagina = "FH_OrdenServicioCab";
            // CBO_Mensajes is handed to Descripciones along with mensajes.xml. IndexGrid later
            // looks up texts through Aviso with that same list, so this runs on every request,
            // postbacks included.
            oMensajes.Descripciones(Server.MapPath("mensajes.xml"), CBO_Mensajes);
            string lsScript = "";
            string lsVentanaProp = "";


            // The single quotes close and reopen the JavaScript string, so the browser computes
            // left and top itself: on a 1366 by 768 screen, left is (1366 - 750) / 2 = 308 and top
            // is (768 - 400) / 2 = 184.
            lsVentanaProp = "width=" + (750) + "px,height=" + (400) +
            "px,left='+((screen.width -" + (750) +
            ") / 2)+',top='+ (screen.height - " + (400) +
            ") / 2+',status=1,scrollbars=1";

            // Returning false from the client click stops the image button from posting back, so
            // only the popup opens.
            lsScript = "miPopup=window.open('Consulta.aspx','EntregaLugar','" + lsVentanaProp + "'); miPopup.focus();return false;";
            imgMensaje.Attributes.Add("onClick", lsScript);

            if (!IsPostBack)
            {
                // Clears the selected order state on first entry so values from an earlier visit
                // do not carry over.
                Session.Add("Id_OrdenServicio", "0");
                Session.Add("EstatusServicio", "");
                Session.Add("Inc_Identificador", "");
                // The parameter's value is the number of days back that the default filter covers;
                // it must parse as an integer.
                oPers.Sentencia = "select pag_valor from fh_gestion..fh_gestionparametro  with (nolock) where pag_parametro='ID_Dias_FiltroOrdenSalida'";
                DataSet oDs = oPers.BuscaInfo();
                // The query must return at least one row. If oDs is null, both date boxes keep
                // whatever the controls start with.
                if (oDs != null)
                {
                    da_FechaTermino.Text = System.DateTime.Now.ToShortDateString();
                    // With a parameter of 7, the end date is today and the start date is seven
                    // days before, both in the current culture's short date format.
                    da_FechaInicio.Text = System.DateTime.Now.AddDays(-int.Parse(oDs.Tables[0].Rows[0][0].ToString())).ToShortDateString();
                }


                // Status values differ by language, and FindByValue returns null when the value is
                // absent, so the dropdown must hold the value that matches the session language.
                if (Session["lang"].ToString() == "es-MX")
                {
                    cmbEstatus.Items.FindByValue("PENDIENTE").Selected = true;
                }
                else
                {
                    cmbEstatus.Items.FindByValue("PENDING").Selected = true;
                }
                // Builds a yyyymmdd key from the parsed date: month 3 and day 7 become "03" and
                // "07", and the year is padded to four digits.
                lsFechaInicio = DateTime.Parse(da_FechaInicio.Text).Year.ToString().PadLeft(4, '0')
                    + DateTime.Parse(da_FechaInicio.Text).Month.ToString().PadLeft(2, '0')
                    + DateTime.Parse(da_FechaInicio.Text).Day.ToString().PadLeft(2, '0');

                lsFechaTermino = DateTime.Parse(da_FechaTermino.Text).Year.ToString().PadLeft(4, '0')
                    + DateTime.Parse(da_FechaTermino.Text).Month.ToString().PadLeft(2, '0')
                    + DateTime.Parse(da_FechaTermino.Text).Day.ToString().PadLeft(2, '0');
                // A zero date key is sent to the procedure as an empty string.
                if (lsFechaInicio == "00000000")
                    lsFechaInicio = "";
                if (lsFechaTermino == "00000000")
                    lsFechaTermino = "";
                // The first argument is 0 when there is no search text and -1 when there is.
                // Single quotes in the text are doubled so it stays inside its SQL literal.
                if (Ed_BuscarOrden.Text.Trim() == "")
                {
                    CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenServicioCabConsulta 0,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFechaInicio + "','" + lsFechaTermino + "','" + cmbEstatus.SelectedValue.Trim() + "','" + Session["Lang"].ToString() + "'");
                }
                else
                {
                    CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenServicioCabConsulta -1,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFechaInicio + "','" + lsFechaTermino + "','" + cmbEstatus.SelectedValue.Trim() + "','" + Session["Lang"].ToString() + "'");

                }
            }


            // When Origen is in session, the page runs as a read-only lookup: action buttons and
            // the status filter are hidden. Origen is removed afterwards so this branch runs only
            // once.
            if (Session["Origen"] != null)
            {
                if (Session["bBusca"] == null)
                    Session.Add("bBusca", false);
                imgDocumentos.Visible = false;
                imgEdit.Visible = false;
                imgMensaje.Visible = false;
                imgNuevo.Visible = false;
                ImgReporte.Visible = false;
                // After ClearSelection a DropDownList reports index 0, so the query below filters
                // by the first status item. The date keys are empty here on a postback, because
                // only the first-request branch fills them.
                cmbEstatus.ClearSelection();
                CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenServicioCabConsulta 0,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFechaInicio + "','" + lsFechaTermino + "','" + cmbEstatus.SelectedValue.Trim() + "','" + Session["Lang"].ToString() + "'");
                Session.Remove("Origen");
                cmbEstatus.Visible = false;
            } 
              
                 
            //Verificamos si ya existe una variable de idioma cargada
            string lsIdioma = Session["lang"].ToString();
            if (lsIdioma != null)
                if (Session["lang"] == null)
                    Session.Add("lang", lsIdioma);
            // Repeats the culture already set in InitializeCulture. An unknown culture name shows
            // a message and ends Page_Load.
            if (lsIdioma != "")
            {
                try
                {
                    System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lsIdioma);
                    System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lsIdioma);
                }
                catch
                {
                    oPers.ShowMessage("Idioma no soportado", this);
                    return;
                }

            }
        }

        /// <summary>
        /// ASP.NET calls this before controls are built and before Page_Load, so DateTime.Parse on
        /// the date boxes uses the session language's format.
        /// </summary>
        protected override void InitializeCulture()
        {
            string lsIdioma = Session["lang"].ToString();
            if (lsIdioma != null)
                if (lsIdioma != "")
                {
                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(lsIdioma);
                        System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.CreateSpecificCulture(lsIdioma);
                    }
                    catch
                    {
                        oPers.ShowMessage("Idioma no soportado", this);
                        return;
                    }
                }
        }

        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: El Diseñador de Web Forms requiere esta llamada.
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// Attaches the click handlers for new, edit, documents and search, plus the Load handler.
        /// </summary>
        private void InitializeComponent()
        {
            imgNuevo.Click += new System.Web.UI.ImageClickEventHandler(this.imgNuevo_Click);
            imgEdit.Click += new System.Web.UI.ImageClickEventHandler(this.imgEdit_Click);
            imgDocumentos.Click += new System.Web.UI.ImageClickEventHandler(this.imgDocumentos_Click);
            imgBuscaOrden.Click += new System.Web.UI.ImageClickEventHandler(this.imgBuscaOrden_Click);
            this.Load += new System.EventHandler(this.Page_Load);

        }
        #endregion

        #region MetodosEventos
       
        #region SubRutinas

        

        /// <summary>
        /// Runs fsQry against the lsServidor and lsBase fields and binds the resulting table's
        /// default view. Gr_Cabecera_ItemDataBound then replaces the header text during DataBind.
        /// </summary>
        private void CargaGCabecera(string fsServidor, string fsBase, string fsQry)
        {
            Gr_Cabecera.DataSource = clsPersLorraVio.BuscaInfoTabla(lsServidor, lsBase, fsQry).DefaultView;
            Gr_Cabecera.DataBind();
        }

        private void imgPartidas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            ;
        }

       
        #endregion

        #region Eventos

        /// <summary>
        /// Rebuilds the grid from the current filters, using the same procedure call as the first
        /// load.
        /// </summary>
        private void imgBuscaOrden_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            // bBusca is only flipped to true when the read-only branch in Page_Load has already
            // created it.
            if (Session["bBusca"] != null)
                Session["bBusca"] = true;
            string lsFechaInicio = "";
            string lsFechaTermino = "";
            // The literal is the text the date boxes hold for an unset date. In that case both
            // keys become the zero value and are blanked just below.
            if (da_FechaInicio.Text != "01/01/0001 12:00:00 a.m." && da_FechaTermino.Text !="01/01/0001 12:00:00 a.m.")
            {
                lsFechaInicio = DateTime.Parse(da_FechaInicio.Text).Year.ToString().PadLeft(4, '0') 
                + DateTime.Parse(da_FechaInicio.Text).Month.ToString().PadLeft(2, '0')
                + DateTime.Parse(da_FechaInicio.Text).Day.ToString().PadLeft(2, '0');
                
                lsFechaTermino = DateTime.Parse(da_FechaTermino.Text).Year.ToString().PadLeft(4, '0') 
                + DateTime.Parse(da_FechaTermino.Text).Month.ToString().PadLeft(2, '0')
                + DateTime.Parse(da_FechaTermino.Text).Day.ToString().PadLeft(2, '0');
               
            }
            else
            {
                lsFechaInicio = "00000000";
                lsFechaTermino = "00000000";
            }
            // Search text overrides the other filters: dates are blanked and status goes to the
            // first item. For example, searching for an order number ignores the date window and
            // the pending status.
            if(lsFechaInicio == "00000000" || Ed_BuscarOrden.Text.Trim().Length >0 )
                lsFechaInicio = "";
            if (lsFechaTermino == "00000000" || Ed_BuscarOrden.Text.Trim().Length >0 )
                lsFechaTermino = "";
            if (Ed_BuscarOrden.Text.Trim().Length > 0)
                cmbEstatus.SelectedIndex = 0;
            if (Ed_BuscarOrden.Text.Trim() == "")
            {
                CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenServicioCabConsulta 0,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFechaInicio + "','" + lsFechaTermino + "','" + cmbEstatus.SelectedValue.Trim() + "','" + Session["Lang"].ToString() + "'");
            }
            else
            {
                CargaGCabecera(lsServidor, lsBase, "Sp_WebOrdenServicioCabConsulta -1,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + lsFechaInicio + "','" + lsFechaTermino + "','" + cmbEstatus.SelectedValue.Trim() + "','" + Session["Lang"].ToString() + "'");
               
            }
        }

        /// <summary>
        /// HttpSessionState.Add replaces an existing value, so these keys simply overwrite any
        /// earlier order. Redirect ends the current request.
        /// </summary>
        private void imgNuevo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Session.Remove("Origen");
            Session.Add("Accion", "INSERT");
            Session.Add("Entidad", lsEntidad);
            Session.Add("ID_OrdenServicio", "0");
            Session["Id_Incidencia"] = "0";
            Response.Redirect("FH_OrdenServicioCabEdit.aspx");
        }

        /// <summary>
        /// Proceeds only when IndexGrid has confirmed one checked row and stored its identifiers in
        /// session; the edit page is then opened in EDIT mode.
        /// </summary>
        private void imgEdit_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (IndexGrid())
            {
                Session.Remove("Origen");
                Session.Remove("TicketsEntrada");
                Session.Add("Accion", "EDIT");
                Session.Add("Entidad", lsEntidad);
                Response.Redirect("FH_OrdenServicioCabEdit.aspx");
            }
        }

        private void imgConsulta_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            Session["AfectoInventario"] = "1";
            Session.Add("sQry", "exec Sp_WebOrdenServicioCabConsulta 0,'" + Ed_BuscarOrden.Text.Trim().Replace("'", "''") + "','" + da_FechaInicio.Text.Trim().Replace("'", "''") + "','" + da_FechaTermino.Text.Trim().Replace("'", "''") + "','" + cmbEstatus.SelectedValue.Trim() + "','" + Session["Lang"].ToString() + "'");
            Session.Add("sReporte", lbTitulo.Text);
            Server.Transfer("Consulta.aspx", false);
        }


        private void imgRemision_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }

        /// <summary>
        /// Builds the query string from the session values Orden and Acc_ClaveDocufy, once a single
        /// row has been confirmed.
        /// </summary>
        private void imgDocumentos_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            if (!IndexGrid())
                return;
            Response.Redirect(@"http://www.documentos.example/cgi-bin/Doctos.exe/?referencia=" 
                + Session["Orden"].ToString() + "&cliente=" 
                + Session["Acc_ClaveDocufy"].ToString());
        }


        private void imgCargaPartidas_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
            ;
        }

        private void imgPedidoPDF_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }

        private void imgSalidaInventario_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }

        private void imgCorreo_Click(object sender, System.Web.UI.ImageClickEventArgs e)
        {
        }
        private void EnviaCorreo()
        {
        }
        #endregion

        #region FuncionesProcedimientos

         /// <summary>
         /// Returns true only when exactly one row in the checkbox column (column 0) is checked.
         /// Zero rows and several rows each show a message and return false.
         /// </summary>
         private bool IndexGrid()
        {
            Session["AfectoInventario"] = "1";
            int lsIndex = -1;
              
                imgMensaje.Visible = false;
                DataGridControls.CheckBoxColumn oCheckBox =
                    (DataGridControls.CheckBoxColumn)Gr_Cabecera.Columns[0];
                if (oCheckBox.SelectedIndexes.Length == 0)
                {
                    oPers.ShowMessage("Debe seleccionar una orden de Servicio", this);
                    return false;
                }

                // Only the first checked index is used; the count checks below reject selections
                // with more than one row.
                lsIndex = int.Parse(oCheckBox.SelectedIndexes[0].ToString());

                if (oCheckBox.SelectedIndexes.Length == 0)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_SelTicket", CBO_Mensajes), this);
                    return false;
                }
                if (oCheckBox.SelectedIndexes.Length > 1)
                {
                    oPers.ShowMessage(oMensajes.Aviso("Err_SelTicket", CBO_Mensajes), this);
                    return false;
                }
                // Column positions are fixed: cells 1, 3, 6 and 7 hold the incident id,
                // identifier, status and procedure. Reordering grid columns changes what lands in
                // these keys.
                Session.Add("Id_Incidencia", Gr_Cabecera.Items[lsIndex].Cells[1].Text);
                Session.Add("Inc_Identificador", Gr_Cabecera.Items[lsIndex].Cells[3].Text);
                Session.Add("EstatusServicio", Gr_Cabecera.Items[lsIndex].Cells[6].Text);
                Session.Add("Id_Procedimiento", Gr_Cabecera.Items[lsIndex].Cells[7].Text);
                // Clears the search text so the next search is not forced into the order-text mode
                // that ignores dates and status.
                Ed_BuscarOrden.Text = "";
                return true;
            
        }

        #endregion
        #endregion
        /// <summary>
        /// Header cells get text from GetHeader, keyed by cell position, the page's type name and
        /// the grid ID.
        /// </summary>
        protected void Gr_Cabecera_ItemDataBound(object sender, DataGridItemEventArgs e)
        {

            if (e.Item.ItemType == ListItemType.Header)
            {

                // The loop stops one short of the last cell: with 5 header cells, cells 0 to 3 are
                // renamed and cell 4 keeps its markup text.
                for (int i = 0; i < (e.Item.Cells.Count) - 1; i++)
                {


                    e.Item.Cells[i].Text = oPers.GetHeader(i, this.ToString(), Gr_Cabecera.ID);
                }
            }
        }
        protected void ImgReporte_Click(object sender, ImageClickEventArgs e)
        {
            Session["AfectoInventario"] = "1";
            string lsFechaInicio = "";
            string lsFechaTermino = "";

            // The report query is built only after IndexGrid has stored Id_Incidencia, which is
            // inserted as an unquoted numeric argument.
            if (IndexGrid())
            {
                // Both date keys are still empty at this point, so the report procedure receives
                // empty start and end dates.
                Session.Add("Fechainicio", lsFechaInicio);
                Session.Add("FechaTermino", lsFechaTermino);
                Session.Add("sQry", "Execute Sp_WebRptOrdenServicio  '" + lsFechaInicio + "' , '" + lsFechaTermino + "',1," + Session["Id_Incidencia"].ToString() + ",0,''");
                Session.Add("sReporte", "Orden de Salida Detallado");
                // Transfers with preserveForm false, so Consulta.aspx does not get this page's
                // posted form fields; it receives the query and title through session.
                Server.Transfer("Consulta.aspx", false);
            }
        }
        private void AfectaInventario()
        {
        }


        protected void imgCargaPartidas_Click1(object sender, ImageClickEventArgs e)
        {

        }
    }
}
