/*
 * Drives one filter screen shared by many reports. The report is picked by the rpt query-string
 * value, which Page_Load copies into btnGeneraKardex.Text on every request, and that text is then
 * the key every branch in the page compares against. On first load the page fills its combos from
 * SQL and enables, hides or relabels inputs for the chosen report. On a click, GeneraFiltro turns
 * the inputs into SQL command text, and GeneraResultados stores it in Session with the server,
 * database and report name before transferring to Consulta.aspx. A few reports go to other pages
 * or open a popup instead.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Data.SqlClient;
using System.Globalization;
using System.Threading;
using System.Text;
using System.IO;
namespace SylaLio
{
    public class principal : System.Web.UI.Page
    {
        public const string psGuardar = "Usuario sin permiso de escritura";
        public const string psLeer = "Usuario sin permiso de lectura";
        public const string psVer = "Usuario sin permiso de visulizacion";
        /// <summary>
        /// oPers is created with each page instance and gets its server and database in every
        /// Page_Load. Its lookups in BuscaProducto and in the Pick List branch of GeneraFiltro
        /// therefore run against whatever Session held at the start of the request.
        /// </summary>
        clsPersLorraVio oPers = new clsPersLorraVio();

        /// <summary>
        /// These protected fields are the page's server controls. ASP.NET assigns them by matching
        /// field names to control IDs in the page markup, so renaming a field needs the same change
        /// to the control ID.
        /// </summary>
        protected HtmlForm form1;
        protected AjaxControlToolkit.ToolkitScriptManager ScriptManager1;
        protected UpdatePanel UpdatePanel1;
        protected Label lbTitulo;
        protected Label lbFiltro;
        protected Label lbAlmacen;
        protected DropDownList cmbAlmacen;
        protected Label lbProducto;
        protected TextBox Ed_Producto;
        protected ImageButton ImgbuscaProd;
        protected ImageButton imgCatProductos;
        protected DropDownList cmbProducto;
        protected Label lbDescripcion;
        protected TextBox Te_Descripcion;
        protected Label lbReferencia;
        protected TextBox te_Referencia;
        protected Label lbTipoServicio;
        protected DropDownList cmbTipoServicio;
        protected Label lbFechaInicio;
        protected TextBox da_Ini;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender2;
        protected Label lbFechaTerm;
        protected TextBox da_Fin;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected Label lbTicket;
        protected TextBox Ed_Ticket;
        protected Label lbModelo;
        protected DropDownList cbTalla;
        protected Label lbTipoOrden;
        protected DropDownList cbTipoOrden;
        protected Label lbTipoEnvio;
        protected DropDownList cb_TipoEnvio;
        protected Label lbIngeniero;
        protected DropDownList cmbIngeniero;
        protected Label lblEstatus;
        protected DropDownList ddlstatus;
        protected Label lblTipo;
        protected DropDownList ddlTipo;
        protected Label LblStatus;
        protected RadioButton RbAfectados;
        protected RadioButton RbSinAfectar;
        protected DropDownList cmbEstatus;
        protected Label lblMostrarAntiguedad;
        protected CheckBox chkMostrarAntiguedad;
        protected ImageButton imgReporte;
        protected Label Lb_Msg;
        protected UpdateProgress UpdateProg1;
        protected AjaxControlToolkit.ModalPopupExtender ModalProgress;
        protected Label lbEntidad;
        protected Label lbDocufy;
        protected Button btnGeneraKardex;
        protected Label lbBase;
        protected Label lbServidor;
        protected Button btEntSal;
        protected Button btConsumo;
        protected Button btAntiguedad;
        protected Button btEntVsSal;
        protected Button Bt_InvModelo;
        protected Button btnDoctos;
        protected Button btnOSalida;
        protected Button btnOEntrada;
        protected Button btServicios;
        protected Button btnServCon;
        protected Button btnServRes;
        protected Button btInventario;
        protected Button btKardex;
        /// <summary>
        /// Set only in the receipts branch of GeneraFiltro, from the two radio buttons. A new page
        /// object is built for every request, so when neither radio is checked the value is still
        /// 0, and 0 is what the query receives.
        /// </summary>
        private int afecta;
        /// <summary>
        /// These flags are static, so one set of values is shared by every request and user in the
        /// application. Permiso overwrites all three together.
        /// </summary>
        public static bool pbGuardar;
        public static bool pbLeer;
        public static bool pbVer;
        protected TMSWebControls.DatePicker datePicker2;
        protected Panel panel3;
        protected Panel panel2;
        protected Panel panel4;
        protected Panel panel8;
        protected Panel panel6;
        protected Panel panel7;
        protected RadioButton RbPantalon;
        protected Button button1;
        protected DropDownList dropDownList1;

        /// <summary>
        /// Attaches imgReporte's click handler by hand. OnInit calls this before base.OnInit, so
        /// the handler is in place before the framework raises postback events.
        /// </summary>
        private void InitializeComponent()
        {
            imgReporte.Click += new ImageClickEventHandler(imgReporte_Click);
        }
        
        /// <summary>
        /// Needs the rpt query-string value and the session keys read below. If any of them is
        /// absent, ToString() throws NullReferenceException before any layout is done. The report
        /// name is copied to the button on every request, postbacks included, so text a previous
        /// click wrote into the button (as Inv. Por Modelo does) is reset here. Combo filling and
        /// control layout run only on the first load; the culture block at the end runs on every
        /// request.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            // The title is fetched through oPers.GetHeader, using the page's ToString() and a key
            // made of 'lbTitulo' plus the trimmed report name. Several report blocks below assign
            // lbTitulo.Text again, and those later assignments are what the user sees.
            lbTitulo.Text = oPers.GetHeader(0, this.ToString(), "lbTitulo" + Request.QueryString["rpt"].ToString().Trim());

            btnGeneraKardex.Text = Request.QueryString["rpt"].ToString().Trim();
            // This report name is renamed before anything else reads it. Every later comparison,
            // in the layout blocks and in GeneraFiltro, uses the name ending in 2 and never the
            // name that arrived in the query string.
            if (btnGeneraKardex.Text == "Inventario por Localidad")
            {
                btnGeneraKardex.Text = "Inventario por Localidad2";
            }

            
            // Set outside the IsPostBack check so oPers points at the session's server and
            // database on postbacks too. Session keys are matched without regard to case, so
            // sbase, sBase and sBAse in this class all read the same entry.
            oPers.Servidor = Session["sServidor"].ToString();
            oPers.DataBase = Session["sbase"].ToString(); 
            
            if (!IsPostBack)
            {
                  // Seeds cmbProducto with the placeholder item whose value 88888 serves across
                  // the page as the no-selection value. ImgbuscaProd_Click and BuscaProducto look
                  // it up by that value, and several GeneraFiltro branches pass it straight into
                  // queries when nothing is chosen.
                  ListItem oItem = new ListItem(" Sin Seleccion", "88888");
                  cmbProducto.Items.Add(oItem);
                  // Server, database and access key are parked in labels. Later handlers read
                  // lbServidor and lbBase rather than Session, and btnOSalida_Click and
                  // btnOEntrada_Click copy them back into Session before transferring.
                  lbServidor.Text = Session["sServidor"].ToString();
                  lbBase.Text = Session["sBase"].ToString();
                  lbDocufy.Text = Session["Acc_ClaveDocufy"].ToString();
                  
                  String usuario = Session["Id_Permiso"].ToString();
                  String permisos = Session["Per_Imagen"].ToString();
                  lbEntidad.Text = Session["Entidad"].ToString();
                    // LlenaComboAlmacenes and LlenaComboTipoServicio compare btnGeneraKardex.Text.
                    // They must therefore run after Page_Load has set the report name from the
                    // query string.
                    LlenaComboAlmacenes();

                    // The engineer combo is filled only for this report; for every other report
                    // cmbIngeniero keeps its initial items.
                    if (btnGeneraKardex.Text == "Movimientos Por Ingeniero")
                    {
                        LlenaComboIngeniero();
                    }
                  LlenaComboTipoServicio();

                  // Any Id_Permiso other than the exact string '1' disables the consumption, aging
                  // and in-versus-out buttons. Because the comparison is exact, ' 1' or '01' also
                  // disables them.
                  if (usuario != "1")
                  {
                      btConsumo.Enabled = false;
                      btAntiguedad.Enabled = false;
                      btEntVsSal.Enabled = false;
                  }
                  // An access key of exactly '0' turns off the documents button.
                  if (lbDocufy.Text.ToString() == "0")
                  {
                      btnDoctos.Enabled = false;
                  }

                  // The model-inventory button stays enabled only when the database label equals
                  // the one specific name tested here.
                  if (lbBase.Text != "BRALENIX")
                  { Bt_InvModelo.Enabled = false; }
                  // Runs before the per-report blocks. It resets both dates to today and disables
                  // te_Referencia and cb_TipoEnvio, and the blocks below then re-enable what their
                  // report needs. Moving this call after them would undo those settings.
                  LimpiaControles();
                    

                    // Apartado Series layout: dates, warehouse and shipping type are off, while
                    // the product search and ticket stay usable. GeneraFiltro sends the ticket
                    // (written back into the box as 0 when blank) and cmbProducto's value, which
                    // is 88888 unless a product was picked.
                    if (btnGeneraKardex.Text == "Reporte Apartado Series")
                    {
                        da_Ini.Enabled = false;
                        da_Fin.Enabled = false;
                        cb_TipoEnvio.Enabled = false;
                        cmbAlmacen.Enabled = false;
                        cmbProducto.Enabled = true;
                        cbTalla.Enabled = false;
                        Ed_Producto.Enabled = true;
                        ImgbuscaProd.Visible = true;
                        imgCatProductos.Enabled = true;
                        Te_Descripcion.Enabled = false;
                        cmbTipoServicio.Enabled = false;
                        Ed_Ticket.Enabled = true;
                        cbTalla.Enabled = false;
                        cbTipoOrden.Enabled = false;
                        cb_TipoEnvio.Enabled = false;
                    }


                    // Logistics layout: product, warehouse, ticket and engineer inputs are
                    // disabled and the dates are enabled. The date range is what GeneraFiltro
                    // reads for this report, converted to yyyyMMdd.
                    if (btnGeneraKardex.Text == "LogisticaInversa")
                    {
                        lbDescripcion.Text = "Descripción";
                        cmbAlmacen.Enabled = false;
                        Ed_Producto.Enabled = false;
                        ImgbuscaProd.Enabled = false;
                        imgCatProductos.Enabled = false;
                        cmbProducto.Enabled = false;
                        da_Ini.Enabled = true;
                        da_Fin.Enabled = true;
                        cbTalla.Enabled = false;
                        Te_Descripcion.Enabled = false;
                        cmbTipoServicio.Enabled = false;
                        Ed_Ticket.Enabled = false;
                        cbTalla.Enabled = false;
                        cbTipoOrden.Enabled = false;
                        cb_TipoEnvio.Enabled = false;

                        cmbIngeniero.Enabled = false;
                    }
                    
                    // Same layout as the logistics report, with the aging checkbox enabled.
                    // GeneraFiltro puts the session's ID_Persona ahead of the dates and appends
                    // the MostrarAntiguedad token when the box is checked.
                    if (btnGeneraKardex.Text == "Scheduledforpickup")
                    {
                        lbDescripcion.Text = "Descripción";
                        cmbAlmacen.Enabled = false;
                        Ed_Producto.Enabled = false;
                        ImgbuscaProd.Enabled = false;
                        imgCatProductos.Enabled = false;
                        cmbProducto.Enabled = false;
                        da_Ini.Enabled = true;
                        da_Fin.Enabled = true;
                        cbTalla.Enabled = false;
                        Te_Descripcion.Enabled = false;
                        cmbTipoServicio.Enabled = false;
                        Ed_Ticket.Enabled = false;
                        cbTalla.Enabled = false;
                        cbTipoOrden.Enabled = false;
                        cb_TipoEnvio.Enabled = false;

                        cmbIngeniero.Enabled = false;
                        chkMostrarAntiguedad.Enabled = true;
                    }
                    // Kardex layout enables the dates and leaves the warehouse and product combos
                    // untouched. GeneraFiltro uses the dates only for one database; for the others
                    // it sends product and warehouse alone.
                    if (btnGeneraKardex.Text == "Consulta Kardex")
                    {
                        lbDescripcion.Text = "Descripción";
                        da_Ini.Enabled = true;
                        da_Fin.Enabled = true;
                        cbTalla.Enabled = false;
                        Te_Descripcion.Enabled = false;
                        cmbTipoServicio.Enabled = false;
                        Ed_Ticket.Enabled = false;
                        cbTalla.Enabled = false;
                        cbTipoOrden.Enabled = false;
                        cb_TipoEnvio.Enabled = false;
                    }

                    // This layout applies only when the session database matches the name tested
                    // here. For any other database, the controls keep the state LimpiaControles
                    // left, GeneraFiltro builds no query, and a click stays on this page.
                    if (btnGeneraKardex.Text == "MiamiEntregas")
                    {
                        if (Session["sBAse"].ToString().ToUpper()=="FH_GALROLOR")
                        {
                            da_Ini.Enabled = true;
                            da_Fin.Enabled = true;
                            cb_TipoEnvio.Enabled = false;
                            cmbAlmacen.Enabled = false;
                            cmbProducto.Enabled = false;
                            cbTalla.Enabled = false;
                            Ed_Producto.Enabled = false;
                            ImgbuscaProd.Visible = false;
                            imgCatProductos.Enabled = false;
                            Te_Descripcion.Enabled = false;
                            cmbTipoServicio.Enabled = false;
                            Ed_Ticket.Enabled = false;
                            cbTalla.Enabled = false;
                            cbTipoOrden.Enabled = false;
                            cb_TipoEnvio.Enabled = false;
                            cmbIngeniero.Enabled = false;
                        }
                    }

                    // Relocation layout for one database: every input except the ticket is off.
                    // GeneraFiltro also needs a non-blank ticket; without one it returns empty
                    // text and GeneraResultados does not transfer.
                    if (btnGeneraKardex.Text == "Reporte de Reubicaciones")
                    {
                        if (Session["sBAse"].ToString().ToUpper() == "FH_GALROLOR")
                        {
                            da_Ini.Enabled = false;
                            da_Fin.Enabled = false;
                            cb_TipoEnvio.Enabled = false;
                            cmbAlmacen.Enabled = false;
                            cmbProducto.Enabled = false;
                            cbTalla.Enabled = false;
                            Ed_Producto.Enabled = false;
                            ImgbuscaProd.Visible = false;
                            imgCatProductos.Enabled = false;
                            Te_Descripcion.Enabled = false;
                            cmbTipoServicio.Enabled = false;
                            Ed_Ticket.Enabled = true;
                            cbTalla.Enabled = false;
                            cbTipoOrden.Enabled = false;
                            cb_TipoEnvio.Enabled = false;
                            cmbIngeniero.Enabled = false;
                        }
                    }

                    // Service report layout: reference and status list are usable and the title is
                    // replaced. This block does not disable the dates, and GeneraFiltro reads
                    // them, suffixes them with 00:00 and 23:59, and adds the status, the escaped
                    // reference and the entity.
                    if (btnGeneraKardex.Text == "Reporte Servicios")
                    {
                        cmbProducto.Enabled = false;
                        cbTalla.Enabled = false;
                        Ed_Producto.Enabled = false;
                        imgCatProductos.Enabled = false;
                        te_Referencia.Enabled = true;
                        lbDescripcion.Text = "Descripcíón";

                        Ed_Ticket.Enabled = false;

                        cmbProducto.Enabled = false;
                        Te_Descripcion.Enabled = false;
                        imgCatProductos.Enabled = false;
                        Ed_Producto.Enabled = false;
                        cbTipoOrden.Enabled = false;
                        cmbTipoServicio.Enabled = false;
                        cb_TipoEnvio.Enabled = false;
                        cmbAlmacen.Enabled = false;
                        ddlstatus.Enabled = true;

                        lbTitulo.Text = "Reporte de servicios";
                    }

                    // Same inputs as the service report, without the title change. GeneraFiltro
                    // builds a query for this report only for one database; for any other, the
                    // click does nothing.
                    if (btnGeneraKardex.Text == "Servicios Importacion Facturado")
                    {
                        cmbProducto.Enabled = false;
                        cbTalla.Enabled = false;
                        Ed_Producto.Enabled = false;
                        imgCatProductos.Enabled = false;
                        te_Referencia.Enabled = true;
                        lbDescripcion.Text = "Descripción";
                        
                        Ed_Ticket.Enabled = false;


                        cmbProducto.Enabled = false;
                        Te_Descripcion.Enabled = false;
                        imgCatProductos.Enabled = false;
                        Ed_Producto.Enabled = false;
                        cbTipoOrden.Enabled = false;
                        cmbTipoServicio.Enabled = false;
                        cb_TipoEnvio.Enabled = false;
                        cmbAlmacen.Enabled = false;
                        ddlstatus.Enabled = true;
                    }
                    // In/out layout keeps warehouse, product and dates. GeneraFiltro passes both
                    // dates quoted and the two combo values unquoted, so the 88888 placeholder
                    // reaches the procedure when nothing is chosen.
                    if (btnGeneraKardex.Text == "Consulta E/S")
                    {
                        Te_Descripcion.Enabled = false;
                        cmbTipoServicio.Enabled = false;
                        Ed_Ticket.Enabled = false;
                        cbTalla.Enabled = false;
                        cbTipoOrden.Enabled = false;
                        cb_TipoEnvio.Enabled = false;
                        lbDescripcion.Text = "Descripción";
                        
                    }
                  // Inventory layout: dates off, warehouse and product search on. For this report
                  // LlenaComboAlmacenes and LlenaComboTipoServicio leave out the 88888 placeholder
                  // row, so the warehouse combo starts on a real warehouse.
                  if (btnGeneraKardex.Text == "Inventario")
                  {
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      cmbAlmacen.Enabled = true;
                      cmbProducto.Enabled = true;
                      cbTalla.Enabled = false;
                      imgCatProductos.Visible = true;
                      ImgbuscaProd.Visible = true;
                      Ed_Producto.Enabled = true;
                      lbDescripcion.Text = "Descripción";
                  }
                  // Min/max layout: the warehouse is the input that matters. GeneraFiltro passes
                  // its value to a procedure qualified with the session database.
                  if (btnGeneraKardex.Text == "MaximoMinimo")
                  {
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      cmbAlmacen.Enabled = true;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      imgCatProductos.Visible = false;
                      ImgbuscaProd.Visible = false;
                      Ed_Producto.Enabled = false;
                      lbDescripcion.Text = "Descripción";
                  }
                 
                  // Consumption layout keeps the dates. GeneraFiltro wraps each date in quotes
                  // with a space on either side, so the procedure receives ' yyyyMMdd ' including
                  // those spaces.
                  if (btnGeneraKardex.Text == "Consumo")
                  {
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cbTalla.Enabled = false;
                  }
                  // Aging layout uses the warehouse only. GeneraFiltro replaces the 88888
                  // placeholder with 0 before calling the procedure.
                  if (btnGeneraKardex.Text == "Antigüedad de Inventario")
                  {
                      cmbAlmacen.Enabled = true;
                      cmbProducto.Enabled = false;
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      cbTalla.Enabled = false;
                  }
                  // The product search is enabled here, but the query GeneraFiltro builds for this
                  // report takes only the two dates, spaced the same way as for Consumo.
                  if (btnGeneraKardex.Text == "Ent. vs Sal.")
                  {
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cbTalla.Enabled = false;
                      imgCatProductos.Visible = true;
                      ImgbuscaProd.Visible = true;
                      Ed_Producto.Enabled = true;
                      lbDescripcion.Text = "Descripción";
                  }
                  // Documents layout blanks both dates after LimpiaControles set them to today, so
                  // imgReporte_Click's date fallbacks apply unless the user types dates. The
                  // reference is the document key passed on.
                  if (btnGeneraKardex.Text == "Documentos")
                  {
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      
                      da_Ini.Text = "";
                      da_Fin.Text = "";
                      te_Referencia.Enabled = true;
                      cbTalla.Enabled = false;
                      ImgbuscaProd.Visible = false;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Visible = false;
                      lbDescripcion.Text = "Descripción";
                  }
                  // Model layout enables the size combo. GeneraFiltro picks one of three
                  // procedures from its value and rewrites the button text; Page_Load restores
                  // that text from the query string on the next request.
                  if (btnGeneraKardex.Text == "Inv. Por Modelo")
                  {
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = true;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Enabled = false;
                      imgCatProductos.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      lbDescripcion.Text = "Descripción";
                  }
                  // cb_TipoEnvio is switched on here and off again further down the same block, so
                  // it ends disabled; within a block, the last assignment to a control is the one
                  // that counts. GeneraFiltro parses both dates for this report without a blank
                  // check, so an empty date box throws FormatException.
                  if (btnGeneraKardex.Text == "Recolecciones Detallado")
                  {
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false; 
                      cb_TipoEnvio.Enabled = true;
                      Ed_Producto.Enabled = false;
                      ImgbuscaProd.Visible = false;
                      imgCatProductos.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                      lbTitulo.Text = "Recoleccion Detallado";
                  }
                  // Services layout leaves the shipping-type combo enabled. GeneraFiltro maps its
                  // value 2 to -1 and passes any other value as it is. imgReporte_Click sends this
                  // report to GeneraArchivo.aspx instead of building a query.
                  if (btnGeneraKardex.Text == "Servicios")
                  {
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = true;
                      cmbProducto.Enabled = false;
                      imgCatProductos.Visible = false;
                      ImgbuscaProd.Visible = false;
                  }
                  // Both concentrated variants share this layout with dates and shipping type. The
                  // plain variant goes through btnGeneraKardex_Click's special transfer to
                  // ConsultaConcentrado.aspx, while the R2 variant takes the ordinary path to
                  // Consulta.aspx.
                  if (btnGeneraKardex.Text == "Concentrado de Servicios" || btnGeneraKardex.Text=="Concentrado de ServiciosR2")
                  {
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = true;
                      imgCatProductos.Visible = false;
                      ImgbuscaProd.Visible = false;
                      Ed_Producto.Enabled = false;
                      
                  }
                  // Receipts layout. For one database the two radio buttons become visible, and
                  // for that database GeneraFiltro ignores the dates and passes only the radio
                  // choice.
                  if (btnGeneraKardex.Text == "Entradas Concentrado" || btnGeneraKardex.Text == "Entradas Detallado")
                  {

                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Enabled = false;
                      lbDescripcion.Text = "Descripción";

                      cmbTipoServicio.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      if(Session["sBase"].ToString()=="FH_GALROLOR")
                      {
                          RbSinAfectar.Visible = true;
                          RbAfectados.Visible = true;
                      }
                  }
                  // Import-service layout: reference, ticket and status list are usable.
                  // GeneraFiltro picks one of three query shapes by database, and for one of them
                  // sends -88888 when the ticket is blank.
                  if (btnGeneraKardex.Text == "Servicios Importacion")
                  {
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Enabled = false;
                      te_Referencia.Enabled = true;
                      lbDescripcion.Text = "Descripcíón";
                      Ed_Ticket.Enabled = true;


                      cmbProducto.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      imgCatProductos.Enabled = false;
                      Ed_Producto.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbAlmacen.Enabled = false;
                      ddlstatus.Enabled = true;
                      
                  }
                  // Summary layout with dates and shipping type. btnGeneraKardex_Click transfers
                  // this report to ConsultaTotales.aspx, with the query GeneraFiltro builds for
                  // the concentrated branch.
                  if (btnGeneraKardex.Text == "Resumen de Servicios")
                  {
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = true;
                      Ed_Producto.Enabled = false;
                      ImgbuscaProd.Visible = false;
                      imgCatProductos.Enabled = false;
                  }
                  // As in the detailed pickups layout, the shipping type ends disabled.
                  // GeneraFiltro reuses the dates converted at its start, so a blank date sends an
                  // empty string instead of throwing.
                  if (btnGeneraKardex.Text == "Recolecciones")
                  {
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = true;
                      Ed_Producto.Enabled = false;
                      ImgbuscaProd.Visible = false;
                      imgCatProductos.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                  }
                  // Shared by both output-order reports: reference and ticket are usable, product
                  // and shipping inputs are off. GeneraFiltro sends 1 for the detailed variant and
                  // 0 for the grouped one. The two names differ in the case of 'salida', so each
                  // must be matched exactly as written.
                  if (btnGeneraKardex.Text == "Orden de salida Agrupado" || btnGeneraKardex.Text == "Orden de Salida Detallado")
                  {
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      lbDescripcion.Text = "Descripción";
                     
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      Ed_Producto.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      te_Referencia.Visible=true;
                      Ed_Ticket.Enabled = true;
                      te_Referencia.Enabled=true;
                  }
                  // Location inventory layout, with the reference relabelled PO. Product code and
                  // reference are free text, and cmbProducto is shown but disabled, so
                  // GeneraFiltro reads the typed code rather than the combo.
                  if (btnGeneraKardex.Text == "Inventario por Localidad2")
                  {
                      cmbAlmacen.Visible = true;
                      cmbProducto.Visible = true;
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = true;
                      imgCatProductos.Enabled = false;
                      te_Referencia.Enabled = true;
                      cmbTipoServicio.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      cmbProducto.Enabled = false;
                      lbReferencia.Text = "PO";
                      lbDescripcion.Text = "Descripcion";
                  }
                  // Same layout as the location inventory. The difference lies in GeneraFiltro,
                  // which sends an empty warehouse when the 88888 placeholder is selected.
                  if (btnGeneraKardex.Text == "Inventario Existencias")
                  {
                      cmbAlmacen.Visible = true;
                      cmbProducto.Visible = true;
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = true;
                      imgCatProductos.Enabled = false;
                      te_Referencia.Enabled = true;
                      cmbTipoServicio.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      cmbProducto.Enabled = false;
                      lbReferencia.Text = "PO";
                      lbDescripcion.Text = "Descripcion";
                  }

                  // Pick slip layout. GeneraFiltro parses both dates without a blank check and
                  // appends the warehouse value.
                  if (btnGeneraKardex.Text == "Pick Slip")
                  {
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Enabled = false;
                      lbDescripcion.Text = "Descripción";
                      cmbTipoServicio.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      Te_Descripcion.Enabled = false;
                  }
                  // Weekly layout relabels the reference as Cliente. GeneraFiltro sends the dates,
                  // the escaped reference and the session language code.
                  if (btnGeneraKardex.Text == "Weekly")
                  {
                      te_Referencia.Enabled = true;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      lbDescripcion.Text = "Descripción";
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = false;
                      lbReferencia.Text = "Cliente";
                      imgCatProductos.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                  }
                  // Pallet scan layout. GeneraFiltro reads only the dates for this report, even
                  // though the reference stays enabled.
                  if (btnGeneraKardex.Text == "Pallet Scan")
                  {
                      te_Referencia.Enabled = true;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      lbDescripcion.Text = "Descripción";
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = false;
                      lbReferencia.Text = "Cliente";
                      imgCatProductos.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      lbTitulo.Text = "Scaneados pallet";
                  }
                  // Box scan layout, the same as the pallet scan. GeneraFiltro chooses between two
                  // procedures by database.
                  if (btnGeneraKardex.Text == "Cajas Scan")
                  {
                      te_Referencia.Enabled = true;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      lbDescripcion.Text = "Descripción";
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = false;
                      lbReferencia.Text = "Cliente";
                      imgCatProductos.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      lbTitulo.Text = "Scaneado caja";
                  }
                  
                  // Affected receipts layout: the reference is off, while the warehouse and dates
                  // are left as they were. GeneraFiltro passes warehouse and dates and picks the
                  // concentrated or detailed procedure by the report name.
                  if (btnGeneraKardex.Text == "Entradas Concentrado Afectado" || btnGeneraKardex.Text == "Entradas Detallado Afectado")
                  {

                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Enabled = false;
                      te_Referencia.Enabled = false;
                      lbDescripcion.Text = "Descripcíón";
                      
                      Ed_Ticket.Enabled = false;
                      cmbProducto.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      imgCatProductos.Enabled = false;
                      Ed_Producto.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cb_TipoEnvio.Enabled = false;

                      
                  }
                  // Affected issues layout enables service type, order type and ticket. The
                  // concentrated variant reads the two combos; the detailed variant reads the
                  // ticket instead, sending the bare -888888 when it is blank.
                  if (btnGeneraKardex.Text == "Salidas Concentrado Afectado" || btnGeneraKardex.Text == "Salidas Detallado Afectado")
                  {
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Enabled = false;
                      cmbTipoServicio.Enabled = true;
                      cbTipoOrden.Enabled = true;
                      
                      lbDescripcion.Text = "Descripción";

                      te_Referencia.Enabled = false;
                      Ed_Ticket.Enabled = true;


                      cmbProducto.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      imgCatProductos.Enabled = false;
                      Ed_Producto.Enabled = false;


                  }
                  // ABC receipts layout; GeneraFiltro reads only the warehouse.
                  if (btnGeneraKardex.Text == "Entradas ABC")
                  {
                      cmbAlmacen.Visible = true;
                      cmbProducto.Enabled = false;
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Enabled = false;
                      te_Referencia.Enabled = false;
                      lbDescripcion.Text = "Descripción";
                      Ed_Ticket.Enabled = false;
                      cmbProducto.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      imgCatProductos.Enabled = false;
                      Ed_Producto.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      
                  }

                  // File comparison layout hides nearly every input and relabels the reference as
                  // the file name. GeneraFiltro passes that escaped name to the comparison
                  // procedure.
                  if (btnGeneraKardex.Text=="Inventario FH vs Cliente")
                  {
                      cmbAlmacen.Visible = false;
                      cmbProducto.Visible = false;
                      da_Ini.Visible = false;
                      da_Fin.Visible = false;
                      cbTalla.Visible = false;
                      cb_TipoEnvio.Visible = false;
                      ImgbuscaProd.Visible = false;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Visible = false;
                      lbAlmacen.Visible = false;
                      lbTicket.Visible = false;
                      lbTipoEnvio.Visible = false;
                      lbModelo.Visible = false;
                      lbFechaInicio.Visible = false;
                      lbFechaTerm.Visible = false;
                      lbDescripcion.Visible = false;
                      lbProducto.Visible = false;
                      te_Referencia.Visible = true;
                      te_Referencia.Enabled = true;
                      lbReferencia.Visible = true;
                      lbTipoServicio.Visible = false;
                      lbReferencia.Text = "Introduce el Nombre de Archivo";
                      Ed_Ticket.Visible = false;
                      cmbProducto.Visible = false;
                      Te_Descripcion.Visible = false;
                      imgCatProductos.Visible = false;
                      Ed_Producto.Visible = false;
                      lbTitulo.Text = "Inventario FH vs Cliente";
                  }
                  // Weekly in/out layout; GeneraFiltro reads the warehouse and both dates, parsed
                  // without a blank check.
                  if (btnGeneraKardex.Text == "Semanal E/S")
                  {
                      lbDescripcion.Text = "Descripción";
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Enabled = false;
                      te_Referencia.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      cmbProducto.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      imgCatProductos.Enabled = false;
                      Ed_Producto.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                  }
                  // Customer lookup layout: the reference, relabelled for the customer name, is
                  // the input used. GeneraFiltro builds a plain SELECT with a LIKE '%text%' match,
                  // so a blank reference matches every customer.
                  if (btnGeneraKardex.Text == "Cliente")
                  {
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Enabled = false;
                      te_Referencia.Enabled = true;
                      lbReferencia.Visible = true;
                      lbDescripcion.Text = "Descripción";
                      cmbTipoServicio.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      
                      lbReferencia.Text = "Introduce el Cliente";
                      Ed_Ticket.Enabled = false;
                      cmbProducto.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      imgCatProductos.Enabled = false;
                      Ed_Producto.Enabled = false;

                  }
                  // Both type-3 layouts enable ddlTipo and relabel the reference. GeneraFiltro
                  // reads the dates, ddlTipo's value unquoted and the product code text quoted.
                  if (btnGeneraKardex.Text == "Reporte Tipo3 Detallado")
                  {
                      te_Referencia.Enabled = true;
                      lbDescripcion.Text = "Descripción";
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      
                      lbReferencia.Text = "Cliente";
                      Ed_Ticket.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      ddlTipo.Enabled = true;
                      lbTitulo.Text = "Reporte Tipo3 Detallado";
                  }
                  // Same inputs as the detailed variant with its own title; GeneraFiltro calls the
                  // non-detailed procedure.
                  if (btnGeneraKardex.Text == "Reporte Tipo3")
                  {
                      te_Referencia.Enabled = true;
                      lbDescripcion.Text = "Descripción";
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;

                      lbReferencia.Text = "Cliente";
                      Ed_Ticket.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      ddlTipo.Enabled = true;
                      lbTitulo.Text = "Reporte Tipo3";
                  }

                  // Matched without regard to case, by upper-casing both sides. The labels switch
                  // to Spanish only when Session lang is exactly es-MX. This search is run from
                  // imgReporte_Click, which writes a request file, and not through GeneraFiltro.
                  if (btnGeneraKardex.Text.ToUpper() == "Consulta Disposicion DGI".ToUpper())
                  {
                      cmbAlmacen.Enabled = true;
                      ImgbuscaProd.Enabled = true;
                      imgCatProductos.Enabled = true;
                      te_Referencia.Enabled = true;
                      cmbProducto.Enabled = true;
                      Te_Descripcion.Enabled = false;
                      da_Fin.Enabled = false;
                      da_Ini.Enabled = false;
                      Ed_Ticket.Enabled = true;

                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      lbReferencia.Text = (Session["lang"].ToString() == "es-MX" ? "Serie" : "Serial");
                      lbTicket.Text = "RMA";
                      lbAlmacen.Text = (Session["lang"].ToString() == "es-MX" ? "Ubicacion" : "Location identifier");

                  }
                  // Engineer layout enables cmbIngeniero, which was filled earlier only for this
                  // report. GeneraFiltro sends its value unquoted with both dates and also stores
                  // the dates in Session.
                  if (btnGeneraKardex.Text == "Movimientos Por Ingeniero")
                  {
                      
                      lbTitulo.Text = "Movimientos Por Ingeniero";
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      ImgbuscaProd.Enabled = false;
                      Ed_Producto.Enabled = false;
                      imgCatProductos.Enabled = false;
                      te_Referencia.Enabled = false;
                      lbReferencia.Visible = false;
                      lbDescripcion.Text = "Descripción";
                      cmbTipoServicio.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      lbReferencia.Text = "Introduce el Cliente";
                      Ed_Ticket.Enabled = false;
                      cmbProducto.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      imgCatProductos.Enabled = false;
                      Ed_Producto.Enabled = false;
                      cmbIngeniero.Enabled = true;
                  }
                  // Same inputs as the detailed pickups layout, keeping the title GetHeader gave.
                  // GeneraFiltro calls a different consultation procedure for this name.
                  if (btnGeneraKardex.Text == "Recoleccion Detallado")
                  {
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      cb_TipoEnvio.Enabled = true;
                      Ed_Producto.Enabled = false;
                      ImgbuscaProd.Visible = false;
                      imgCatProductos.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                  }

                  // For one database the dates are off and GeneraFiltro calls a procedure with no
                  // arguments. Every other database gets the date range.
                  if (btnGeneraKardex.Text == "Facturacion")
                  {
                      if (Session["sBAse"].ToString().ToUpper() == "FH_QUABEZA")
                      {
                          da_Ini.Enabled = false;
                          da_Fin.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbAlmacen.Enabled = false;
                          cmbProducto.Enabled = false;
                          cbTalla.Enabled = false;
                          Ed_Producto.Enabled = false;
                          ImgbuscaProd.Visible = false;
                          imgCatProductos.Enabled = false;
                          Te_Descripcion.Enabled = false;
                          cmbTipoServicio.Enabled = false;
                          Ed_Ticket.Enabled = false;
                          cbTalla.Enabled = false;
                          cbTipoOrden.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbIngeniero.Enabled = false;
                      }
                      else
                      {
                          da_Ini.Enabled = true;
                          da_Fin.Enabled = true;
                          cb_TipoEnvio.Enabled = false;
                          cmbAlmacen.Enabled = false;
                          cmbProducto.Enabled = false;
                          cbTalla.Enabled = false;
                          Ed_Producto.Enabled = false;
                          ImgbuscaProd.Visible = false;
                          imgCatProductos.Enabled = false;
                          Te_Descripcion.Enabled = false;
                          cmbTipoServicio.Enabled = false;
                          Ed_Ticket.Enabled = false;
                          cbTalla.Enabled = false;
                          cbTipoOrden.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbIngeniero.Enabled = false;
                      }
                  }

                  // Packing list layout for one database, with the ticket as the input.
                  // GeneraFiltro opens GeneraARchivo.aspx in a popup for it instead of
                  // transferring.
                  if (btnGeneraKardex.Text == "Packing List")
                  {
                      if (Session["sBAse"].ToString().ToUpper() == "FH_GALROLOR")
                      {
                          da_Ini.Enabled = false;
                          da_Fin.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbAlmacen.Enabled = false;
                          cmbProducto.Enabled = false;
                          cbTalla.Enabled = false;
                          Ed_Producto.Enabled = false;
                          ImgbuscaProd.Visible = false;
                          imgCatProductos.Enabled = false;
                          Te_Descripcion.Enabled = false;
                          cmbTipoServicio.Enabled = false;
                          Ed_Ticket.Enabled = true;
                          cbTalla.Enabled = false;
                          cbTipoOrden.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbIngeniero.Enabled = false;
                          lbTitulo.Text = "Packing List";
                      }
                  }
                  // Pick list layout, set the same way for two databases. Both lead GeneraFiltro
                  // to the popup path, with the ticket stored in Session.
                  if (btnGeneraKardex.Text == "Pick List")
                  {
                      if (Session["sBAse"].ToString().ToUpper() == "FH_GALROLOR")
                      {
                          da_Ini.Enabled = false;
                          da_Fin.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbAlmacen.Enabled = false;
                          cmbProducto.Enabled = false;
                          cbTalla.Enabled = false;
                          Ed_Producto.Enabled = false;
                          ImgbuscaProd.Visible = false;
                          imgCatProductos.Enabled = false;
                          Te_Descripcion.Enabled = false;
                          cmbTipoServicio.Enabled = false;
                          Ed_Ticket.Enabled = true;
                          cbTalla.Enabled = false;
                          cbTipoOrden.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbIngeniero.Enabled = false;
                          lbTitulo.Text = "Pick List";
                      }
                      if (Session["sBAse"].ToString().ToUpper() == "FH_OCE")
                      {
                          da_Ini.Enabled = false;
                          da_Fin.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbAlmacen.Enabled = false;
                          cmbProducto.Enabled = false;
                          cbTalla.Enabled = false;
                          Ed_Producto.Enabled = false;
                          ImgbuscaProd.Visible = false;
                          imgCatProductos.Enabled = false;
                          Te_Descripcion.Enabled = false;
                          cmbTipoServicio.Enabled = false;
                          Ed_Ticket.Enabled = true;
                          cbTalla.Enabled = false;
                          cbTipoOrden.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbIngeniero.Enabled = false;
                          lbTitulo.Text = "Pick List";
                      }
                  }

                  // Inventory layout keyed by the reference only; GeneraFiltro passes it escaped.
                  if (btnGeneraKardex.Text == "InventariosFH")
                  {
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      Ed_Producto.Enabled = false;
                      ImgbuscaProd.Visible = false;
                      imgCatProductos.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                      te_Referencia.Enabled=true;
                      lbTitulo.Text = "Inventarios FH";
                  }
                  // Layout depends first on the session Entidad and then on the database. The
                  // checks are independent ifs, so when more than one matches, the later block's
                  // settings win. The title is set once, after all of them.
                  if (btnGeneraKardex.Text == "Diferencias de Escaneo")
                  {
                      if (Session["Entidad"].ToString() == "2679")
                      {
                          da_Ini.Enabled = false;
                          da_Fin.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbAlmacen.Enabled = false;
                          cmbProducto.Enabled = false;
                          cbTalla.Enabled = false;
                          Ed_Producto.Enabled = false;
                          ImgbuscaProd.Visible = false;
                          imgCatProductos.Enabled = false;
                          Te_Descripcion.Enabled = false;
                          cmbTipoServicio.Enabled = false;
                          Ed_Ticket.Enabled = false;
                          cbTalla.Enabled = false;
                          cbTipoOrden.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbIngeniero.Enabled = false;
                          te_Referencia.Enabled = true;
                          te_Referencia.ToolTip = "Ingrese el No. de Factura";
                          lbTitulo.Text = "Diferencias de Escaneo";
                      
                      }
                      if (Session["Entidad"].ToString() == "2742")
                      {
                          da_Ini.Enabled = true;
                          da_Fin.Enabled = true;
                          cb_TipoEnvio.Enabled = false;
                          cmbAlmacen.Enabled = false;
                          cmbProducto.Enabled = false;
                          cbTalla.Enabled = false;
                          Ed_Producto.Enabled = false;
                          ImgbuscaProd.Visible = false;
                          imgCatProductos.Enabled = false;
                          Te_Descripcion.Enabled = false;
                          cmbTipoServicio.Enabled = false;
                          Ed_Ticket.Enabled = false;
                          cbTalla.Enabled = false;
                          cbTipoOrden.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbIngeniero.Enabled = false;
                      }
                      if (Session["Entidad"].ToString() == "2711")
                      {
                          da_Ini.Enabled = false;
                          da_Fin.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbAlmacen.Enabled = false;
                          cmbProducto.Enabled = false;
                          cbTalla.Enabled = false;
                          Ed_Producto.Enabled = false;
                          ImgbuscaProd.Visible = false;
                          imgCatProductos.Enabled = false;
                          Te_Descripcion.Enabled = false;
                          cmbTipoServicio.Enabled = false;
                          Ed_Ticket.Enabled = true;
                          cbTalla.Enabled = false;
                          cbTipoOrden.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbIngeniero.Enabled = false;
                      }
                      
                      // This database check comes after the entity checks. In GeneraFiltro its
                      // query is also assigned last, so it replaces any entity query when both
                      // apply.
                      if (Session["sBase"].ToString().Trim().ToUpper() == "FH_QUABEZA")
                      {
                          da_Ini.Enabled = false;
                          da_Fin.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbAlmacen.Enabled = false;
                          lbReferencia.Text = "Pedimento";
                          te_Referencia.Enabled = true;
                          te_Referencia.ReadOnly = false;
                          cmbProducto.Enabled = false;
                          cbTalla.Enabled = false;
                          Ed_Producto.Enabled = false;
                          ImgbuscaProd.Visible = false;
                          imgCatProductos.Enabled = false;
                          Te_Descripcion.Enabled = false;
                          cmbTipoServicio.Enabled = false;
                          Ed_Ticket.Enabled = false;
                          cbTalla.Enabled = false;
                          cbTipoOrden.Enabled = false;
                          cb_TipoEnvio.Enabled = false;
                          cmbIngeniero.Enabled = false;
                      }
                      lbTitulo.Text = "Diferencias de Escaneo";
                  }

                    // Bag difference layout with dates only. GeneraFiltro parses them without a
                    // blank check and appends the session Entidad unquoted.
                    if (btnGeneraKardex.Text == "Diferencia de Bolsas")
                  {
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cb_TipoEnvio.Enabled = false;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      Ed_Producto.Enabled = false;
                      ImgbuscaProd.Visible = false;
                      imgCatProductos.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                      
					   lbTitulo.Text = "Diferencia de Bolsas";
                  }
                  /************PEDIMENTO ADUANA**********/
					if (btnGeneraKardex.Text == "Pedimento Aduana")
                  {
                      // Customs layout with the ticket relabelled Pedimento and the reference
                      // enabled. The sReporte set here is overwritten by GeneraResultados with the
                      // button text, which for this report is the same string.
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cb_TipoEnvio.Enabled = false;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      Ed_Producto.Enabled = false;
                      ImgbuscaProd.Visible = false;
                      imgCatProductos.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      Ed_Ticket.Enabled = true;
					  lbTicket.Text="Pedimento";
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbIngeniero.Enabled = false;
					  te_Referencia.Enabled=true;
					  te_Referencia.ReadOnly=false;
                      lbTitulo.Text = "Pedimento Aduana";
                      Session["sReporte"] = "Pedimento Aduana";
                  }
				  // Input-order difference layout: the reference is the input. GeneraFiltro sends
				  // it escaped.
				  if (btnGeneraKardex.Text == "Diferencia Ord. Entrada")
                  {
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      Ed_Producto.Enabled = false;
                      ImgbuscaProd.Visible = false;
                      imgCatProductos.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      Ed_Ticket.Enabled = false;
					  lbTicket.Text = "Ticket";
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbIngeniero.Enabled = false;
					  te_Referencia.Enabled=true;
					  te_Referencia.ReadOnly=false;
                      lbTitulo.Text = "Diferencia Ord. entrada";
                      Session["sReporte"] = "Diferencia Ord. Entrada";
                  }
				  // Output-order difference layout: the ticket is the input. GeneraFiltro shows a
				  // prompt and builds no query when the ticket is empty.
				  if (btnGeneraKardex.Text == "Diferencia Ord. Salida")
                  {
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      Ed_Producto.Enabled = false;
                      ImgbuscaProd.Visible = false;
                      imgCatProductos.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      Ed_Ticket.Enabled = true;
					  lbTicket.Text="Ticket";
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbIngeniero.Enabled = false;
					  te_Referencia.Enabled=false;
					  te_Referencia.ReadOnly=false;
                      lbTitulo.Text = "Diferencia Ord. salida";
                      Session["sReporte"] = "Diferencia Ord. Salida";
                  }
				  // RETAS layout enables the dates. GeneraFiltro uses the dates converted at its
				  // start, so blank boxes send ''.
				  if (btnGeneraKardex.Text == "ReporteRETAS")
                  {
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      cbTipoOrden.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cbTalla.Enabled = false;
                      Ed_Producto.Enabled = false;
                      ImgbuscaProd.Visible = false;
                      imgCatProductos.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      cmbIngeniero.Enabled = false;
					  te_Referencia.Enabled=false;
                      lbTitulo.Text = "Reporte de RETAS";
                  }
				  /*******Inventario Antigüedad*******/
                  if (btnGeneraKardex.Text == "Inventario Antigüedad")
                  {
                      
                      // Aging inventory layout: warehouse and product search on, dates off.
                      // GeneraFiltro passes both combo values unquoted, placeholder 88888
                      // included.
                      cmbAlmacen.Enabled = true;
                      cmbProducto.Enabled = true;
                      cmbTipoServicio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      imgCatProductos.Visible = true;
                      ImgbuscaProd.Visible = true;
                      da_Ini.Enabled = false;
                      da_Fin.Enabled = false;
                      
					  Ed_Producto.Enabled = true;
					  Ed_Ticket.Enabled = false;
					  Te_Descripcion.Enabled=false;
                      te_Referencia.Enabled=false;
					  te_Referencia.ReadOnly=false;
					  lbTicket.Text="Ticket";
					  lbDescripcion.Text="Descripción";
                      lbTitulo.Text = "Reporte de Antigüedad de Inventario";
					  Session["sReporte"] = "Reporte de Antigüedad de Inventario";
                      
                  }
				  /*******Fin Inventario Antigüedad*******/
				  /*******Reporte Diferencia de Fechas *******/
				  if (btnGeneraKardex.Text=="ReporteDiferenciaFechas")
				  {
					  // Date-difference layout with dates only; GeneraFiltro reads the pair
					  // converted at its start.
					  cmbAlmacen.Enabled=false;
					  cmbProducto.Enabled=false;
					  cmbTipoServicio.Enabled=false;
					  cmbIngeniero.Enabled=false;
					  cb_TipoEnvio.Enabled=false;
					  cbTalla.Enabled=false;
					  cbTipoOrden.Enabled = false;
					  imgCatProductos.Visible=false;
					  ImgbuscaProd.Visible=false;
					 da_Ini.Enabled=true;
					 da_Fin.Enabled=true;
					  Ed_Producto.Enabled=false;
					  Ed_Ticket.Enabled = false;
					  Te_Descripcion.Enabled=false;
					  te_Referencia.Enabled=false;
					  te_Referencia.ReadOnly=false;
					  lbTicket.Text="Ticket";
					  lbDescripcion.Text="Descripción";
					  lbTitulo.Text = "Reporte de Diferencia de Fechas";
					  Session["sReporte"] = "ReporteDiferenciaFechas";
				  }
				  /*******FIn ReporteDiferenciaFechas*******/
				  /*******ReporteFacturacionDistribución*******/
				  if (btnGeneraKardex.Text == "ReporteFacturacionDistribucion")
				  {
					  // Billing distribution layout with dates only. GeneraFiltro adds the session
					  // ID_Persona ahead of them.
					  cmbAlmacen.Enabled=false;
					  cmbProducto.Enabled=false;
					  cmbTipoServicio.Enabled=false;
					  cmbIngeniero.Enabled=false;
					  cb_TipoEnvio.Enabled=false;
					  cbTalla.Enabled=false;
					  cbTipoOrden.Enabled = false;
					  imgCatProductos.Visible=false;
					  ImgbuscaProd.Visible=false;
					  da_Ini.Enabled=true;
					  da_Fin.Enabled=true;
					  Ed_Producto.Enabled=false;
					  Ed_Ticket.Enabled = false;
					  Te_Descripcion.Enabled=false;
					  te_Referencia.Enabled=false;
					  te_Referencia.ReadOnly=false;
					  lbTicket.Text="Ticket";
					  lbDescripcion.Text="Descripción";
					  lbTitulo.Text = "Reporte Facturacion Distribucion";
					  Session["sReporte"] = "ReporteFacturacionDistribucion";
				  }
				  /*******Fin ReporteFacturaciónDistribución*******/
				  /*******ReporteBWSeries*******/
				  if (btnGeneraKardex.Text == "ReporteBWSeries")
				  {
					  // Serial report layout with dates only. GeneraFiltro passes a fixed run of
					  // zero and empty arguments before the two dates.
					  cmbAlmacen.Enabled=false;
					  cmbProducto.Enabled=false;
					  cmbTipoServicio.Enabled=false;
					  cmbIngeniero.Enabled=false;
					  cb_TipoEnvio.Enabled=false;
					  cbTalla.Enabled=false;
					  cbTipoOrden.Enabled = false;
					  imgCatProductos.Visible=false;
					  ImgbuscaProd.Visible=false;
					  da_Ini.Enabled=true;
					  da_Fin.Enabled=true;
					  Ed_Producto.Enabled=false;
					  Ed_Ticket.Enabled = false;
					  Te_Descripcion.Enabled=false;
					  te_Referencia.Enabled=false;
					  te_Referencia.ReadOnly=false;
					  lbTicket.Text="Ticket";
					  lbDescripcion.Text="Descripción";
					  lbTitulo.Text = "ReporteBW Series";
					  Session["sReporte"] = "ReporteBWSeries";
				  }
				  /*******FinBWSeries*******/
				  /*******ReporteMpSeries*******/
				  if (btnGeneraKardex.Text == "ReporteMpSeries")
				  {
					  // Same as the previous serial report but with the warehouse enabled;
					  // GeneraFiltro passes it by name as @Almacen.
					  cmbAlmacen.Enabled=true;
					  cmbProducto.Enabled=false;
					  cmbTipoServicio.Enabled=false;
					  cmbIngeniero.Enabled=false;
					  cb_TipoEnvio.Enabled=false;
					  cbTalla.Enabled=false;
					  cbTipoOrden.Enabled = false;
					  imgCatProductos.Visible=false;
					  ImgbuscaProd.Visible=false;
					  da_Ini.Enabled=true;
					  da_Fin.Enabled=true;
					  Ed_Producto.Enabled=false;
					  Ed_Ticket.Enabled = false;
					  Te_Descripcion.Enabled=false;
					  te_Referencia.Enabled=false;
					  te_Referencia.ReadOnly=false;
					  lbTicket.Text="Ticket";
					  lbDescripcion.Text="Descripción";
					  lbTitulo.Text = "ReporteMP Series";
					  Session["sReporte"] = "ReporteMPSeries";
				  }
				  /*******FinReporteMpSeries*******/
				  /*******ReporteSeries*******/
				  if (btnGeneraKardex.Text == "ReporteSeries")
                  {
                     // Serial layout with ticket and reference enabled. GeneraFiltro passes both
                     // escaped, together with the dates.
                     cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      imgCatProductos.Visible = false;
                      ImgbuscaProd.Visible = false;
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      Ed_Producto.Enabled = false;
                      Ed_Ticket.Enabled = true;
                      Te_Descripcion.Enabled = false;
                      te_Referencia.Enabled = true;
                      te_Referencia.ReadOnly = false;
                      lbTicket.Text = "Ticket";
                      lbDescripcion.Text = "Descripción";
                      lbTitulo.Text = "Reporte de series";
                      Session["sReporte"] = "ReporteSeries";
                  }
                  /*******Fin ReporteSeries*******/
                  /*******ReporteNotaCarga*******/
                  if (btnGeneraKardex.Text == "ReporteNotaCarga")
                  {
                      // Load-note layout: ticket and dates are what GeneraFiltro reads.
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      imgCatProductos.Visible = false;
                      ImgbuscaProd.Visible = false;
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      Ed_Producto.Enabled = false;
                      Ed_Ticket.Enabled = true;
                      Te_Descripcion.Enabled = false;
                      te_Referencia.Enabled = false;
                      te_Referencia.ReadOnly = false;
                      lbTicket.Text = "Ticket";
                      lbDescripcion.Text = "Descripción";
                      lbTitulo.Text = "ReporteNotaCarga";
                      Session["sReporte"] = "ReporteNotaCarga";
                  }
				  /*******Fin ReporteNotaCarga*******/
                /*******ReporteDiferencias*******/
                  if (btnGeneraKardex.Text == "ReporteDiferencias")
                  {
                      // Scan-difference layout with the same inputs as ReporteSeries; GeneraFiltro
                      // calls its own procedure with the same arguments.
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      imgCatProductos.Visible = false;
                      ImgbuscaProd.Visible = false;
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      Ed_Producto.Enabled = false;
                      Ed_Ticket.Enabled = true;
                      Te_Descripcion.Enabled = false;
                      te_Referencia.Enabled = true;
                      te_Referencia.ReadOnly = false;
                      lbTicket.Text = "Ticket";
                      lbDescripcion.Text = "Descripción";
                      lbTitulo.Text = "Reporte de diferencias de escaneo";
                      Session["sReporte"] = "ReporteDiferencias";
                  }
                  /*******Fin ReporteDiferencias*******/
                  if (btnGeneraKardex.Text == "CalranexReporteRecolecciones")
                  {
                      // Pickups file layout with dates only. GeneraFiltro adds ID_Persona as a
                      // number, or 0 when it does not parse.
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      imgCatProductos.Visible = false;
                      ImgbuscaProd.Visible = false;
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      Ed_Producto.Enabled = false;
                      Ed_Ticket.Enabled = false;
                      Te_Descripcion.Enabled = false;
                      te_Referencia.Enabled = false;
                      te_Referencia.ReadOnly = false;
                      lbTicket.Text = "Ticket";
                      lbDescripcion.Text = "Descripción";
                      lbTitulo.Text = "Calranex Reporte Recolecciones";
                      Session["sReporte"] = "CalranexReporteRecolecciones";
                  }
                  // Packing layout: ticket, reference and dates. GeneraFiltro passes the reference
                  // as the pallet and sends blank dates as NULL.
                  if (btnGeneraKardex.Text == "ListaEmpaqueEmbarque")
                  {
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      imgCatProductos.Visible = false;
                      ImgbuscaProd.Visible = false;
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      Ed_Producto.Enabled = false;
                      Ed_Ticket.Enabled = true;
                      Te_Descripcion.Enabled = false;
                      te_Referencia.Enabled = true;
                      te_Referencia.ReadOnly = false;
                      lbTicket.Text = "Ticket";
                      lbDescripcion.Text = "Descripción";
                      lbTitulo.Text = "Lista de empaque";
                      Session["sReporte"] = "ListaEmpaqueEmbarque";
                  }
                  // Manual output-order layout: dates, ticket and reference. GeneraFiltro sends
                  // blank dates as NULL.
                  if (btnGeneraKardex.Text == "OrdenSalidaManual")
                  {
                      cmbAlmacen.Enabled = false;
                      cmbProducto.Enabled = false;
                      cmbTipoServicio.Enabled = false;
                      cmbIngeniero.Enabled = false;
                      cb_TipoEnvio.Enabled = false;
                      cbTalla.Enabled = false;
                      cbTipoOrden.Enabled = false;
                      imgCatProductos.Visible = false;
                      ImgbuscaProd.Visible = false;
                      da_Ini.Enabled = true;
                      da_Fin.Enabled = true;
                      Ed_Producto.Enabled = false;
                      Ed_Ticket.Enabled = true;
                      Te_Descripcion.Enabled = false;
                      te_Referencia.Enabled = true;
                      te_Referencia.ReadOnly = false;
                      lbTicket.Text = "Ticket";
                      lbDescripcion.Text = "Descripción";
                      lbTitulo.Text = "Orden Salida Manual";
                      Session["sReporte"] = "OrdenSalidaManual";
                  }

            }

            // Runs on every request, after the layout. It reapplies the session culture that
            // InitializeCulture already set. DateTime.Parse in GeneraFiltro and ToShortDateString
            // in LimpiaControles both follow this culture, so date text round-trips only while the
            // language stays the same between requests.
            String lang = Session["lang"].ToString();
            if ((lang != null))
            {
                if (Session["lang"] == null) { Session.Add("lang", lang); }
                if ((lang != ""))
                {

                    try
                    {
                        // The UI culture accepts a neutral name such as es, while
                        // CreateSpecificCulture maps it to a specific culture (es becomes es-ES)
                        // for formatting and parsing. A name the runtime does not know throws and
                        // lands in the catch, which shows a message and leaves Page_Load.
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(lang);
                        Thread.CurrentThread.CurrentCulture = CultureInfo.CreateSpecificCulture(lang);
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
        /// Called by the framework before controls are built, so the culture from Session lang is
        /// already in place when postback data is loaded and events fire. An empty lang leaves the
        /// server's default culture in force.
        /// </summary>
        protected override void InitializeCulture()
        {
            String lang = Session["lang"].ToString();
            if ((lang != null))
            {
                if ((lang != ""))
                {

                    try
                    {
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new
                          System.Globalization.CultureInfo(lang);
                        System.Threading.Thread.CurrentThread.CurrentCulture =
                          System.Globalization.CultureInfo.CreateSpecificCulture(lang);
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
        }
        /// <summary>
        /// Fills cmbProducto with active products joined to their language descriptions, plus the
        /// 88888 placeholder row, sorted by description. The display text is 'clave &gt;
        /// description', the format cmbProducto_SelectedIndexChanged cuts at the '&gt;'. Called
        /// only from imgCatProductos_Click, after its warehouse check.
        /// </summary>
        private void LlenaComboProductos()
        {
            try
            {
                string cadena = "SELECT p.producto, claveproducto,claveproducto + ' > ' +ip.descripcion Descripcion FROM producto p  INNER JOIN idiomaproducto ip ON p.producto = ip.producto Where status = 'ACTIVO' Union Select 88888,' Sin Seleccion',' Sin Seleccion' Order by 3";  


                cmbProducto.Items.Clear();

                cmbProducto.DataTextField = "descripcion";
                cmbProducto.DataValueField = "producto";
                cmbProducto.DataSource = Sentencia(lbServidor.Text.ToString(), lbBase.Text.ToString(), cadena).DefaultView;
                // this.DataBind binds every control on the page, so any other combo still holding
                // a DataSource in the same request is rebound too. If Sentencia returns null,
                // reading DefaultView throws, and the empty catch leaves the combo with the items
                // it had before.
                this.DataBind();
             
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills the engineer combo with the cliente rows whose TipoCliente is 13, plus the
        /// placeholder row, ordered by RazonSocial. Failures are swallowed in the same way as in
        /// LlenaComboProductos.
        /// </summary>
        private void LlenaComboIngeniero()
        {
            try
            {

                string cadena = "SELECT Cliente,RazonSocial FROM Cliente c  Where TipoCliente = 13 Union Select 88888,' Sin Seleccion' Order by 2";

                cmbIngeniero.Items.Clear();

                cmbIngeniero.DataTextField = "RazonSocial";
                cmbIngeniero.DataValueField = "Cliente";
                cmbIngeniero.DataSource = Sentencia(lbServidor.Text.ToString(), lbBase.Text.ToString(), cadena).DefaultView;
                this.DataBind();

            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds the warehouse list, limited to the session's GlAlmacen set when that value is not
        /// blank. The placeholder row is added for every report except Inventario, then everything
        /// is sorted by description.
        /// </summary>
        private void LlenaComboAlmacenes()
        {
            string cadena = "";
            try
            {
                cadena += "SELECT almacen, rtrim(descripcion)+'-'+rtrim(ciudad) descripcion FROM almacen";
                // The session value loses its first and last characters before going into the IN
                // list; for a stored '(3,7)' the list becomes 3,7. A one-character value makes
                // Substring throw, and the empty catch then leaves the combo unbound.
                if (Session["GlAlmacen"].ToString().Trim().Length > 0) cadena += " where almacen in (" + (Session["glalmacen"].ToString().Trim().Substring(1).Substring(0, Session["glalmacen"].ToString().Trim().Length - 2)) + ")";

                    if (btnGeneraKardex.Text != "Inventario")
                
                {
                    cadena += " Union";
                    cadena += " Select 88888,' Sin Seleccion'";
                }

                cadena += " Order by 2";
                cmbAlmacen.DataTextField = "descripcion";
                cmbAlmacen.DataValueField = "almacen";
                cmbAlmacen.DataSource = Sentencia(lbServidor.Text.ToString(), lbBase.Text.ToString(), cadena).DefaultView;
                this.DataBind();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fills the service-type combo from fh_procedimiento, which the query names in another
        /// database. The pro_tipo filter is added only when GlAlmacen is non-blank, and, as for
        /// warehouses, the placeholder row is left out for Inventario.
        /// </summary>
        private void LlenaComboTipoServicio()
        {
            string cadena = "";
            try
            {
                cadena += "SELECT id_procedimiento, rtrim(pro_nombre) nombre FROM fh_gestion..fh_procedimiento";
                if (Session["GlAlmacen"].ToString().Trim().Length > 0)
                    cadena += " where pro_tipo in ('S') ";

                if (btnGeneraKardex.Text != "Inventario")

                {
                    cadena += " Union";
                    cadena += " Select 88888,' Sin Seleccion'";
                }

                cadena += " Order by 2";
                cmbTipoServicio.DataTextField = "nombre";
                cmbTipoServicio.DataValueField = "id_procedimiento";
                cmbTipoServicio.DataSource = Sentencia(lbServidor.Text.ToString(), lbBase.Text.ToString(), cadena).DefaultView;
                this.DataBind();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Documentos leaves the application through Response.Redirect, with the reference and
        /// lbDocufy's key in the query string. The concentrated and summary service reports store
        /// the filter and transfer to their own pages. Every other report goes through
        /// GeneraResultados, which does nothing when GeneraFiltro returns empty text.
        /// </summary>
        protected void btnGeneraKardex_Click(object sender, EventArgs e)
        {
            if (btnGeneraKardex.Text == "Documentos")
            {
                Response.Redirect("http://docs.example/cgi-bin/Doctos.exe/?referencia=" + te_Referencia.Text + "&cliente=" + lbDocufy.Text.ToString());
            }
            else if (btnGeneraKardex.Text == "Concentrado de Servicios" || btnGeneraKardex.Text == "Resumen de Servicios")
            {

                // Session.Add replaces an existing key, so repeated clicks overwrite these values.
                // GeneraFiltro runs inside this sequence and also writes Fechainicio, FechaTermino
                // and LocalForaneo before the transfer.
                Session.Add("sServidor", lbServidor.Text.ToString());
                Session.Add("sBase", lbBase.Text.ToString());
                Session.Add("sQry", GeneraFiltro());
                Session.Add("sReporte", btnGeneraKardex.Text);
                if (btnGeneraKardex.Text == "Resumen de Servicios")
                {
                    Server.Transfer("ConsultaTotales.aspx", false);
                }
                else
                {
                    Server.Transfer("ConsultaConcentrado.aspx", false);
                }
            }
            else GeneraResultados(GeneraFiltro(), "");
               
        }
        /// <summary>
        /// Transfers only when there is query text. Empty text, from an unmatched report, a blank
        /// required ticket or the popup reports, leaves the user on this page. Server.Transfer
        /// hands the request to Consulta.aspx with sServidor, sBase, sQry and sReporte already in
        /// Session.
        /// </summary>
        private void GeneraResultados(string AStrQry, String salida)
        {
            if (AStrQry != "")
            {
                Session.Add("sServidor", lbServidor.Text.ToString());
                Session.Add("sBase", lbBase.Text.ToString());
                Session.Add("sQry", AStrQry);
                Session.Add("sReporte", btnGeneraKardex.Text);
                Server.Transfer("Consulta.aspx", false);
            }
        }

        private string lsReporte;

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal; for example a'b
        /// becomes a''b, and null becomes empty text.
        /// </summary>
        private static string EscapaTexto(string valor)
        {
            return (valor ?? "").Replace("'", "''");
        }

        /// <summary>
        /// Clears view state and the cve_usuario session key, then transfers to Inicio.aspx.
        /// </summary>
        private void linkButton2_Click(object sender, EventArgs e)
        {
            this.ViewState.Clear();
            Session.Remove("cve_usuario");
            Server.Transfer("Inicio.aspx");
        }

        /// <summary>
        /// Builds the SQL text for the current report from the page inputs, comparing
        /// btnGeneraKardex.Text against each report name in a chain of independent ifs. A name
        /// matched by one branch yields that branch's text, and a name matched by none returns
        /// empty text. Several branches also store the formatted dates in Session for the next
        /// page. The Packing List and Pick List branches return early with empty text after
        /// registering a popup script.
        /// </summary>
        private String GeneraFiltro()
        {
            string cadena = "";
            string r = "";
            string s = "";


            int vinCont = 0;

            // Both dates are converted up front into r and s for the branches that do not
            // recompute them; blank boxes leave them empty. DateTime.Parse follows the thread
            // culture set from Session lang.
            if (da_Ini.Text.Trim().Length > 0)
            {
                // Month and day are padded with spaces to two characters and the spaces then
                // turned into zeros. Month 3 and day 7 become ' 3' and ' 7', then '03' and '07',
                // giving a yyyyMMdd string. The year holds no spaces, so only the padding changes.
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
            }
            if (da_Fin.Text.Trim().Length > 0)
            {
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
            }
            // p and q copy the first conversion. Branches that later rebuild r and s do not always
            // refresh p and q, so each branch has to read the pair it is written for.
            string p = r;
            string q = s;
            if (btnGeneraKardex.Text == "ReporteFacturacionDistribucion")
            {
                // The literal 2 and an empty string come before the ID_Persona session value,
                // which is inserted unquoted, followed by the two quoted dates.
                cadena = "sp_FHL_FacturacionEnvioCuentas " + 2 + ",''," + Session["ID_Persona"].ToString() + ", '" + p + "' , '" + q + "' ";
            }
            if (btnGeneraKardex.Text == "ReporteBWSeries")
            {
                cadena = "sp_ScaneoGalrolorS 17,0,0,'',0,0,'','','', '" + p + "' , '" + q + "' ";
            }
            if (btnGeneraKardex.Text == "ReporteMpSeries")
            {
                // Named parameters: the warehouse and the two dates come from the page, and every
                // other argument is fixed.
                cadena = "sp_ScaneoGalrolorS  @Opt = 16, @Incidencia  = 0, @ID_OrdenSalida = 0, @Producto  = 0, @ID_OrdenSalidaD = '', @Almacen = '" + cmbAlmacen.SelectedValue.ToString() + "', @Localidad = '', @Oda_Serie = '', @Osa_ArchivoIntercambio = '', @FechaInicio = '" + p + "', @FechaFin = '" + q + "' ";
            }
            // Ticket and reference are trimmed, escaped and quoted. Blank dates go through as
            // empty literals ''.
            if (btnGeneraKardex.Text == "ReporteSeries")
            {
                cadena = " sp_FHL_Rpt_OrdenEntradaDetalleLectoraSerie @id_incidencia = '" + EscapaTexto(Ed_Ticket.Text.ToString().Trim()) + "', @referencia =  '" + EscapaTexto(te_Referencia.Text.ToString().Trim()) + "', @fechaIni = '" + p + "', @fechaFin = '" + q + "' ";
            }
            if (btnGeneraKardex.Text == "ReporteDiferencias")
            {
                cadena = " sp_FHL_Rpt_OrdenEntradaDetalleLectoraDiferencias @id_incidencia = '" + EscapaTexto(Ed_Ticket.Text.ToString().Trim()) + "', @referencia =  '" + EscapaTexto(te_Referencia.Text.ToString().Trim()) + "', @fechaIni = '" + p + "', @fechaFin = '" + q + "' ";
            }
            // Blank dates become SQL NULL instead of ''. For example, with only a start date the
            // call carries @fechaInicio = 'yyyyMMdd' and @fechaFin = NULL. Ticket and reference
            // are escaped.
            if (btnGeneraKardex.Text == "ListaEmpaqueEmbarque")
            {
                cadena = " sp_FHL_Rpt_EmbarqueDetalleLectora " + 
                    "@id_incidencia = '" + EscapaTexto(Ed_Ticket.Text.ToString().Trim()) + "', " + 
                    "@tarima = '" + EscapaTexto(te_Referencia.Text.ToString().Trim()) + "', " + 
                    "@fechaInicio = " + (p != null && p.Trim().Length > 0 ? "'" + p + "'" : "NULL")  + ", " + 
                    "@fechaFin  = " + (q != null && q.Trim().Length > 0 ? "'" + q + "'" : "NULL");
            }
            if (btnGeneraKardex.Text == "OrdenSalidaManual")
            {
                cadena = " sp_FHL_RptOrdenSalidaManual @fechaInicio  = " + (p != null && p.Trim().Length > 0 ? "'" + p + "'" : "NULL")
                        + ", @fechaTermino  = " + (q != null && q.Trim().Length > 0 ? "'" + q + "'" : "NULL")
                        + ", @Ticket = '" + EscapaTexto(Ed_Ticket.Text.ToString().Trim())
                        + "', @referencia = '" + EscapaTexto(te_Referencia.Text.ToString().Trim()) + "'";
            }
            // ID_Persona is parsed as an integer. On failure TryParse leaves vinCont at 0, and
            // both arms of the conditional print vinCont, so a non-numeric value such as abc sends
            // 0.
            if (btnGeneraKardex.Text == "CalranexReporteRecolecciones")
            {
                cadena = "EXEC sp_FHL_RPT_ArchivoSalidasCalranex " +
                    "@FechaInicial = " + (p != null && p.Trim().Length > 0 ? "'" + p + "'" : "NULL") + ""
                    + ",@FechaFinal = " + (q != null && q.Trim().Length > 0 ? "'" + q + "'" : "NULL") + "" +
                    ",@ID_PersonaUsuario = " + (Int32.TryParse(Session["ID_Persona"].ToString(), out vinCont) == true ? vinCont.ToString() : vinCont.ToString()) + "";
            }
            if (btnGeneraKardex.Text == "ReporteNotaCarga")
            {
                cadena = " sp_FHL_Rpt_OrdenEntradaNotaCarga @id_incidencia = '" + EscapaTexto(Ed_Ticket.Text.ToString().Trim()) + "', @fechaInicio = '" + p + "', @fechaFin = '" + q + "' ";
            }
            // Recomputes r and s exactly as at the start, so p and q end with the same values. For
            // the database named here, product and warehouse are sent with the range bounded by
            // 00:00 and 23:59; for others, only product and warehouse.
            if (btnGeneraKardex.Text == "Consulta Kardex")
            {
                if (da_Ini.Text.Trim().Length > 0)
                {
                    r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                    r = r.Replace(" ", "0");
                }
                if (da_Fin.Text.Trim().Length > 0)
                {
                    s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                    s = s.Replace(" ", "0");
                }
                p = r;
                q = s;
                if (Session["sBase"].ToString().ToUpper() != "FH_TALTEDEX")
                {
                    cadena = "sp_WebRptKardex " + cmbProducto.SelectedValue.ToString() + " , " + cmbAlmacen.SelectedValue.ToString();
                }
                else
                {
                    cadena = "sp_WebConsultaKardex " + cmbProducto.SelectedValue.ToString() + ",'" + p + " 00:00','"
                        + q + " 23:59'," + cmbAlmacen.SelectedValue.ToString();
                }
            }
            // Stores the dates in Session and sends the engineer's value unquoted. The placeholder
            // 88888 is sent when no engineer is chosen.
            if (btnGeneraKardex.Text == "Movimientos Por Ingeniero")
            {

                if (da_Ini.Text.Trim().Length > 0)
                {
                    r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                    r = r.Replace(" ", "0");
                }
                if (da_Fin.Text.Trim().Length > 0)
                {
                    s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                    s = s.Replace(" ", "0");
                }
                p = r;
                q = s;
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "Execute FH_OCE..SP_Ingeniero " + cmbIngeniero.SelectedValue + ",'" + r + "','" + s + "'";

            }
            // Dates quoted, then product and warehouse values unquoted, in that order.
            if (btnGeneraKardex.Text == "Consulta E/S")
            {
                cadena = "sp_WebRptEntradasSalidas '" + p + "' , '" + q + "', " + cmbProducto.SelectedValue.ToString() + " , " + cmbAlmacen.SelectedValue.ToString();
            }
            if (btnGeneraKardex.Text == "LogisticaInversa")
            {
                // Only the two dates, quoted, go to a procedure in the database named in the call.
                cadena = "FH_GESTION..Sp_WebConsultaIncidencia_Completo_V51_RPT '" + p + "','" + q + "'";
            }
            if (btnGeneraKardex.Text == "Scheduledforpickup")
            {
                // ID_Persona, four empty strings and the dates. When the checkbox is ticked, the
                // bare MostrarAntiguedad token is appended as one more argument.
                cadena = "FH_GESTION..Sp_WebConsultaIncidencia_Recolectado_V52 " + Session["ID_Persona"].ToString() + ",'','','','','" + p + "','" + q + "'" + (chkMostrarAntiguedad.Checked ? ",MostrarAntiguedad" : "");
            }
            if (btnGeneraKardex.Text == "InventariosFH")
            {
                // The reference is escaped but not trimmed.
                cadena = "sp_fhl_ReporteInventario '" + EscapaTexto(te_Referencia.Text) + "'";
            }
            if (btnGeneraKardex.Text == "Inventario")
            {
                cadena = "sp_WebRptInventario  " + cmbProducto.SelectedValue.ToString() + " , " + cmbAlmacen.SelectedValue.ToString();
            }
            if (btnGeneraKardex.Text == "Consumo")
            {
                // Each date is quoted with a space on either side, giving ' yyyyMMdd ', or '  '
                // when the box is blank.
                cadena = "sp_WebRptConsumos ' " + p + " ' , ' " + q + " '";
            }
            if (btnGeneraKardex.Text == "Antigüedad de Inventario")
            {
                cadena = "sp_WebRptAntiguedad " + cmbAlmacen.SelectedValue.ToString();
                // SelectedValue is tested after the default text is built: 88888 becomes 0, and
                // any other value keeps the call just above.
                if (cmbAlmacen.SelectedValue == "88888")
                {
                    cadena = "sp_WebRptAntiguedad 0";
                }
            }
            if (btnGeneraKardex.Text == "Ent. vs Sal.")
            {
                cadena = "sp_WebRptEntVsSal ' " + p + " ' , ' " + q + " '";
            }
            if (btnGeneraKardex.Text == "Inv. Por Modelo")
            {
                // The selected size is appended to the button text and title, so the sReporte
                // stored by GeneraResultados carries it. A size other than the three below leaves
                // cadena empty, and no transfer happens.
                btnGeneraKardex.Text = "Inv. Por Modelo " + cbTalla.SelectedValue;
                lbTitulo.Text = btnGeneraKardex.Text;
                if (cbTalla.SelectedValue == "Pantalon")
                {
                    cadena = "sp_WebRptInvTallaPant";
                }
                if (cbTalla.SelectedValue == "Pantalon Corto")
                {
                    cadena = "sp_WebRptInvTallaPantCorto";
                }
                if (cbTalla.SelectedValue == "Camisa")
                {
                    cadena = "sp_WebRptInvTallaCamisa";
                }
            }
            if (btnGeneraKardex.Text == "Servicios")
            {
               // Value 2 of the shipping-type combo maps to -1, and any other value goes through
               // trimmed and unquoted. The concentrated branches below use the same mapping for
               // LocalForaneo.
               string vstrTipoEnvio= "-1";
               if(cb_TipoEnvio.SelectedValue.ToString().Trim()!="2")
               {
                  vstrTipoEnvio=   cb_TipoEnvio.SelectedValue.ToString().Trim();
               }
                // Dates are quoted with surrounding spaces; the session Entidad and the shipping
                // value follow unquoted.
                cadena = "FH_Gestion..sp_WebRptServicios ' " + p + " ' , ' " + q + " '," + Session["Entidad"].ToString() + " ," + vstrTipoEnvio;
                
            }
            if (btnGeneraKardex.Text == "Recolecciones Detallado")
            {
                // Parsed without a blank check, so an empty date box throws FormatException here.
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "Execute FH_Calranex..sp_WebRptRecoleccionesDetallladoRevisado  '" + r + "','" + s + "',1";

            }
            if (btnGeneraKardex.Text=="Reporte de Reubicaciones")
            {
                // Needs both the matching database and a non-blank ticket; otherwise cadena stays
                // empty.
                if (Session["sBAse"].ToString().ToUpper()=="FH_GALROLOR" && Ed_Ticket.Text.Trim()!="")
                {
                    cadena = "Execute FH_Galrolor..sp_WebRptReubicacionReporte  '" + EscapaTexto(Ed_Ticket.Text.Trim())+ "' ";
                }
            }
            if (btnGeneraKardex.Text == "MiamiEntregas")
            {
                if (Session["sBAse"].ToString().ToUpper() == "FH_GALROLOR")
                {
                    r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                    r = r.Replace(" ", "0");
                    s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                    s = s.Replace(" ", "0");
                    cadena = "Execute sp_FHL_RptGalrolorFacturacion '" + r + "','" + s + "',27";
                }
            }
            // Shared by the concentrated and summary reports, which reach here from
            // btnGeneraKardex_Click. LocalForaneo is stored in Session along with the dates before
            // the transfer, and lbEntidad's text is inserted unquoted.
            if (btnGeneraKardex.Text == "Concentrado de Servicios" || btnGeneraKardex.Text == "Resumen de Servicios")
            {
                string localForaneo = "-1";
                if (cb_TipoEnvio.SelectedValue.ToString().Trim() != "2")
                {
                    localForaneo = cb_TipoEnvio.SelectedValue.ToString().Trim();
                }

                Session.Add("LocalForaneo", localForaneo);
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "Execute FH_Gestion..sp_rptConcentradoServicios  " +
                    lbEntidad.Text.Trim() + ",'" + r + "' , '" + s + "'," + localForaneo;

            }
            // Same construction as above with the R2 procedure. This name reaches GeneraFiltro
            // through GeneraResultados, because btnGeneraKardex_Click gives it no special route.
            if (btnGeneraKardex.Text == "Concentrado de ServiciosR2")
            {
                string localForaneo = "-1";
                if (cb_TipoEnvio.SelectedValue.ToString().Trim() != "2")
                {
                    localForaneo = cb_TipoEnvio.SelectedValue.ToString().Trim();
                }

                Session.Add("LocalForaneo", localForaneo);
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "Execute FH_Gestion..sp_rptConcentradoServiciosR2  " +
                    lbEntidad.Text.Trim() + ",'" + r + "' , '" + s + "'," + localForaneo;

            }
            if (btnGeneraKardex.Text == "Servicios Importacion")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                // In the query, r and s carry a time suffix: yyyyMMdd 00:00 and yyyyMMdd 23:59.
                // The Session copies below append a further suffix to these already suffixed
                // strings.
                r = r.Replace(" ", "0") + " 00:00";
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0") + " 23:59";


                Session.Add("Fechainicio", r+" 00:00");
                Session.Add("FechaTermino", s+" 23:59");

                if (Session["sBase"].ToString() == "FH_TELBEDOR")
                {
                    // ClienteGpo defaults to 0 when it is absent or empty and is inserted
                    // unquoted. A blank ticket becomes -88888 before escaping.
                    string vclientes = "0";
                    if (Session["ClienteGpo"] != null)
                    {
                        if (Session["ClienteGpo"].ToString().Length > 0)
                        {
                            vclientes = Session["ClienteGpo"].ToString();
                        }
                    }

                    string textBoxcheck = Ed_Ticket.Text;
                    if (Ed_Ticket.Text.Trim().Length == 0)
                    {
                        textBoxcheck = "-88888";
                    }
                    
                    
                    cadena = "Execute " + Session["sBase"].ToString() + "..SP_WebReporteServicios '" + r + "' , '" + s + "','"
                        + ddlstatus.SelectedValue.ToString().Trim() + "','" + EscapaTexto(te_Referencia.Text.Trim()) + "'," + vclientes + "," + Session["Entidad"].ToString() +  
                        ",'" + EscapaTexto(textBoxcheck) + "'";
                }
                else
                {
                    // One database gets only the two dates; every other database also gets the
                    // status and the escaped reference.
                    if (Session["sBase"].ToString() == "FH_GALROLOR")
                    {
                        cadena = "Execute " + Session["sBase"].ToString() + "..sp_WebRptSeguimientoImportacion '" + r + "' , '" + s + "'";
                    }
                    else
                    {

                        cadena = "Execute " + Session["sBase"].ToString() + "..sp_WebRptSeguimientoImportacion '" + r + "' , '" + s + "','"
                            + ddlstatus.SelectedValue.ToString().Trim() + "','" + EscapaTexto(te_Referencia.Text.Trim()) + "'";
                    }
                }


            }
            if (btnGeneraKardex.Text == "Servicios Importacion Facturado")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0") + " 00:00";
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0") + " 23:59";

                Session.Add("Fechainicio", r+" 00:00");
                Session.Add("FechaTermino", s+" 23:59");

                // Only the matching database gets a query, and elsewhere cadena stays empty.
                // ClienteGpo must be in Session for that database, because ToString() is called on
                // it directly.
                if (Session["sBase"].ToString().ToUpper() == "FH_TELBEDOR")
                {
                    cadena = "Execute " + Session["sBase"].ToString() + "..SP_WebReporteServiciosFacturado '" + r + "' , '" + s + "','"
                        + ddlstatus.SelectedValue.ToString().Trim() + "','" + EscapaTexto(te_Referencia.Text.Trim()) + "'," + Session["ClienteGpo"].ToString() + "," + Session["Entidad"].ToString();
                }
            }
            if (btnGeneraKardex.Text == "Reporte Servicios")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0") + " 00:00";
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0") + " 23:59";

                Session.Add("Fechainicio", r+" 00:00");
                Session.Add("FechaTermino", s+" 23:59");
                // The matching database adds ClienteGpo before Entidad; any other database sends
                // Entidad only.
                if (Session["sBase"].ToString().ToUpper() == "FH_TELBEDOR")
                {
                    cadena = "Execute " + Session["sBase"].ToString() + "..SP_WebReporteServicios '" + r + "' , '" + s + "','"
                        + ddlstatus.SelectedValue.ToString().Trim() + "','" + EscapaTexto(te_Referencia.Text.Trim()) + "'," + Session["ClienteGpo"].ToString() + "," + Session["Entidad"].ToString();
                }
                else
                {
                    cadena = "Execute " + Session["sBase"].ToString() + "..SP_WebReporteServicios '" + r + "' , '" + s + "','"
                        + ddlstatus.SelectedValue.ToString().Trim() + "','" + EscapaTexto(te_Referencia.Text.Trim()) + "'," + Session["Entidad"].ToString();
                }
            }
            if (btnGeneraKardex.Text == "Entradas Concentrado" || btnGeneraKardex.Text == "Entradas Detallado")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                string vstrTicket = "0";
                // For one database the query is the radio choice alone: 3 for RbAfectados, 1 for
                // RbSinAfectar, 0 when neither is checked. For others it sends the dates, the
                // ticket (0 when blank) and 1 for detailed or 0 for concentrated.
                if (Session["sBase"].ToString() == "FH_GALROLOR")
                {

                    if (RbAfectados.Checked)
                    {
                        afecta = 3;
                    }
                    if (RbSinAfectar.Checked)
                    {
                        afecta = 1;
                    }


                    cadena = "Execute Sp_WebRptOrdenEntrada " + afecta;
                }
                else
                {
                    if (Ed_Ticket.Text.Trim().Length > 0) vstrTicket = EscapaTexto(Ed_Ticket.Text.Trim());

                    cadena = "Execute Sp_WebRptOrdenEntrada  '" + r + "' , '" + s + "','" + vstrTicket + "'," + 1; 

                    if (btnGeneraKardex.Text=="Entradas Concentrado")
                    {
                        cadena = "Execute Sp_WebRptOrdenEntrada  '" + r + "' , '" + s + "','" + vstrTicket + "'," + 0;
                    }
                }
 
            }
            if (btnGeneraKardex.Text == "Reporte Apartado Series")
            {
                // A blank ticket and a blank product code are written back into their text boxes
                // as 0, so the page shows 0 after the click. Only the ticket and cmbProducto's
                // value enter the query.
                if (Ed_Ticket.Text.Trim() == "")
                {
                    Ed_Ticket.Text ="0";
                }
                if (Ed_Producto.Text.Trim() == "")
                {
                    Ed_Producto.Text ="0";
                }
                cadena = "Sp_WebRptOrdenSalidaSeries '" + EscapaTexto(Ed_Ticket.Text.Trim()) + "'," + cmbProducto.SelectedValue.ToString();
            }
            if (btnGeneraKardex.Text == "Orden de salida Agrupado" || btnGeneraKardex.Text == "Orden de Salida Detallado")
            {
                if (da_Ini.Text.Trim().Length > 0)
                {
                    r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                    r = r.Replace(" ", "0");
                }
                // A blank ticket becomes 0 and is written back to the box. The warehouse value is
                // inserted unquoted, and the third argument, 1 or 0, separates detailed from
                // grouped.
                if (Ed_Ticket.Text.Trim().Length == 0)
                {
                    Ed_Ticket.Text = "0";
                }
                if (da_Fin.Text.Trim().Length > 0)
                {
                    s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                    s = s.Replace(" ", "0");
                }
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "Execute Sp_WebRptOrdenSalida  '" + r + "' , '" + s + "',1," +
                    "'" + EscapaTexto(Ed_Ticket.Text.Trim()) + "'," + cmbAlmacen.SelectedValue + ",'" + EscapaTexto(te_Referencia.Text.Trim()) + "'";
                if (btnGeneraKardex.Text == "Orden de salida Agrupado")
                {
                    cadena = "Execute Sp_WebRptOrdenSalida '" + r + "' , '" + s + "',0," +
                        "'" + EscapaTexto(Ed_Ticket.Text.Trim()) + "'," + cmbAlmacen.SelectedValue + ",'" + EscapaTexto(te_Referencia.Text.Trim()) + "'";
                }

            }
            String p1 = "";
            if (btnGeneraKardex.Text == "Inventario Existencias")
            {
                // The placeholder 88888 maps to the empty p1, so the procedure gets '' for the
                // warehouse; any other value is quoted.
                if (cmbAlmacen.SelectedValue.ToString() == "88888")
                {
                    cadena = "Execute Sp_WebRpt_InventarioPorLocalidad_v3 '" + EscapaTexto(Ed_Producto.Text.Trim()) + "' , '" + p1 + "' , '"
                        + EscapaTexto(Te_Descripcion.Text.Trim()) + "' , '" + EscapaTexto(te_Referencia.Text.Trim()) + "'  ";

                }
                else
                {
                    cadena = "Execute Sp_WebRpt_InventarioPorLocalidad_v3 '" + EscapaTexto(Ed_Producto.Text.Trim()) + "' , '" + cmbAlmacen.SelectedValue.ToString()
                        + "' , '" + EscapaTexto(Te_Descripcion.Text.Trim()) + "' , '" + EscapaTexto(te_Referencia.Text.Trim()) + "'  ";
                }
            }
            if (btnGeneraKardex.Text == "Inventario por Localidad2")
            {
                // Unlike the v3 call above, the warehouse is inserted unquoted, placeholder
                // included.
                cadena = "Execute Sp_WebRpt_InventarioPorLocalidad '" + EscapaTexto(Ed_Producto.Text.Trim()) + "' , " + cmbAlmacen.SelectedValue.ToString() + " , '"
                    + EscapaTexto(Te_Descripcion.Text.Trim()) + "' , '" + EscapaTexto(te_Referencia.Text.Trim()) + "'  ";
            }
            if (btnGeneraKardex.Text == "Pick Slip")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0") + " 00:00";
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0") + " 23:59";

                Session.Add("Fechainicio", r+" 00:00");
                Session.Add("FechaTermino", s+" 23:59");

                // The procedure is qualified with the session database, and the warehouse is
                // appended unquoted.
                cadena = "Execute " + Session["sBase"].ToString() + "..SP_WebRptPickSlip '" + r + "' , '" + s + "'," + cmbAlmacen.SelectedValue;


            }
            if (btnGeneraKardex.Text == "MaximoMinimo")
            {
                cadena = "Execute " + Session["sBase"].ToString() + "..sp_Rpt_ejecutacorreoMaximoMinimo " + cmbAlmacen.SelectedValue.ToString();
            }
            if (btnGeneraKardex.Text == "Weekly")
            {
                // Blank boxes leave r and s as computed at the start, which are then also empty.
                if (da_Ini.Text.Trim().Length > 0)
                {
                    r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                    r = r.Replace(" ", "0");
                }
                if (da_Fin.Text.Trim().Length > 0)
                {
                    s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                    s = s.Replace(" ", "0");
                }
                // The trimmed session language code is the last argument, quoted.
                cadena = "Execute Sp_WebWeeklyRMA '" + r + "' , '" + s + "' , '" + EscapaTexto(te_Referencia.Text.Trim()) + "','" + Session["lang"].ToString().Trim () + "'";

            }
            if (btnGeneraKardex.Text == "Entradas Concentrado Afectado" || btnGeneraKardex.Text == "Entradas Detallado Afectado")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                // The concentrated procedure is the default and is replaced by the detailed one
                // for that variant; the warehouse is quoted.
                cadena = "Execute Sp_WebRptEntradaConcentrado  '" + cmbAlmacen.SelectedValue + "','" + r
                    + "' , '" + s + "'";
                if (btnGeneraKardex.Text == "Entradas Detallado Afectado")
                {
                    cadena = "Execute Sp_WebRptEntradaDetallado  '" + cmbAlmacen.SelectedValue + "','" + r
                        + "' , '" + s + "'";
                }
            }
            if (btnGeneraKardex.Text == "Salidas Concentrado Afectado" || btnGeneraKardex.Text == "Salidas Detallado Afectado")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                // Built before the variant is known, but only the detailed call uses it. A blank
                // ticket gives the bare ,-888888; otherwise the escaped ticket is quoted. The
                // concentrated call passes the service type quoted and the order type unquoted.
                string IDTicket = (Ed_Ticket.Text.Trim().Length == 0 ? ",-888888" : ",'" + EscapaTexto(Ed_Ticket.Text) + "'");
                cadena = "Execute Sp_WebRptSalidaConcentrado  '" + cmbAlmacen.SelectedValue + "','" + r + "' , '" + s + "','"
                    + cmbTipoServicio.SelectedValue + "'," + cbTipoOrden.SelectedValue;
                if (btnGeneraKardex.Text == "Salidas Detallado Afectado")
                {
                    cadena = "Execute Sp_WebRptSalidaDetallado  '" + cmbAlmacen.SelectedValue + "','" + r
                        + "' , '" + s + "'" + IDTicket;
                }
            }
            if (btnGeneraKardex.Text == "Entradas ABC")
            {
                cadena = "Execute Sp_WebRptEntradasContABC  " + cmbAlmacen.SelectedValue;
            }
            if (btnGeneraKardex.Text == "Inventario FH vs Cliente")
            {
                cadena = "Execute Sp_WebRpt_Inventario_vs_Cliente '" + EscapaTexto(te_Referencia.Text) + "'";
            }
            if (btnGeneraKardex.Text == "Cliente")
            {
                // Plain SELECT on the cliente table. The escaped reference sits between %
                // wildcards, so an empty reference returns every row.
                cadena = "select razonSocial,contacto,estado,ciudad,cp,calle,telefono,colonia from cliente where razonsocial like '%" + EscapaTexto(te_Referencia.Text) + "%'";
            }
            if (btnGeneraKardex.Text == "Semanal E/S")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "Execute Sp_WebRptSemanal_ES  '" + cmbAlmacen.SelectedValue.ToString() + "','" + r
                    + "' , '" + s + "'";
            }
            if (btnGeneraKardex.Text == "Recolecciones")
            {
                // No date parsing here: r and s are the values converted at the start, empty when
                // the boxes are blank.
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "Execute " + Session["sBase"].ToString() + "..Sp_WebRptRecolecciones '" + r
                    + "' , '" + s + "'";
            }
            // Dates are parsed without a blank check, and the procedure is qualified with the
            // session database.
            if (btnGeneraKardex.Text == "Facturacion_Detallado")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "Execute " + Session["sBase"].ToString() + "..sp_WebRptFacturasDetallado '" + r
                    + "' , '" + s + "'";
            }
            if (btnGeneraKardex.Text == "Facturacion_Concentrado")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "Execute " + Session["sBase"].ToString() + "..sp_WebRptFacturaConcentrado '" + r
                    + "' , '" + s + "'";
            }
            if (btnGeneraKardex.Text == "Pallet Scan")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "exec sp_WebRptPalletScaneados '" + r
                    + "' , '" + s + "'";
            }
            if (btnGeneraKardex.Text == "Cajas Scan")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                // One database uses its own scan procedure; all others share the box-scan
                // procedure.
                if (Session["sBase"].ToString() == "FH_ZENSATEC")
                {
                    cadena = "exec sp_WebRptScaneoZensatec '" + r + "' , '" + s + "'";
                }
                else
                {
                    cadena = "exec sp_WebRptCajasScaneadas '" + r + "' , '" + s + "'";
                }
            }
            if (btnGeneraKardex.Text == "Reporte Tipo3 Detallado")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                // ddlTipo's value is unquoted; the product code is trimmed, escaped and quoted.
                cadena = "exec sp_ReporteTipo3detallado '" + r + "' , '" + s + "'," + ddlTipo.SelectedValue.ToString() + ",'" + EscapaTexto(Ed_Producto.Text.Trim()) + "'";
            }
            if (btnGeneraKardex.Text == "Reporte Tipo3")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "exec sp_ReporteTipo3 '" + r + "' , '" + s + "'," + ddlTipo.SelectedValue.ToString() + ",'" + EscapaTexto(Ed_Producto.Text.Trim()) + "'";
            }
            if (btnGeneraKardex.Text == "Recoleccion Detallado")
            {
                r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                r = r.Replace(" ", "0");
                s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                s = s.Replace(" ", "0");
                Session.Add("Fechainicio", r);
                Session.Add("FechaTermino", s);
                cadena = "Execute FH_Calranex..sp_WebRptRecoleccionDetalladoConsulta '" + r + "','" + s + "'";

            }
            // For the matching database the call has no arguments and the dates are ignored.
            // Others send both dates plus a fixed 1.
            if (btnGeneraKardex.Text == "Facturacion")
            {
                if (Session["sBAse"].ToString().ToUpper() == "FH_QUABEZA")
                {
                    cadena = "Execute FH_Quabeza..sp_WebRpt_Facturacion ";
                }
                else
                {
                    r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                    r = r.Replace(" ", "0");
                    s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                    s = s.Replace(" ", "0");
                    Session.Add("Fechainicio", r);
                    Session.Add("FechaTermino", s);
                    cadena = "Execute FH_Gestion..sp_FacturacionCompleto '" + r
                        + "','" + s + "'" + ",1";
                }
            }
            // For one database, the ticket is stored as id_incidencia (even when blank), IdReporte
            // gets the report name, and a startup script opens GeneraARchivo.aspx in a small
            // window. The query assigned to cadena is not returned. The method returns empty text,
            // so GeneraResultados stays on this page and the popup works from Session.
            if (btnGeneraKardex.Text == "Packing List")
            {
                if (Session["sBAse"].ToString().ToUpper() == "FH_GALROLOR")
                {
                    string mensaje = "Introduce no de ticket";
                    if ((Session["id_incidencia"] == null))
                        Session.Add("id_incidencia", Ed_Ticket.Text.Trim());
                    else
                        Session["id_incidencia"] = Ed_Ticket.Text.Trim();

                    if (Ed_Ticket.Text.Length > 0) cadena = "Execute sp_ListaEmpaque '" + EscapaTexto(Ed_Ticket.Text.Trim()) + "'";
                    else
                        oPers.ShowMessage(mensaje, this);

                    if (Session["IdReporte"] == null)
                    {
                        Session.Add("IdReporte", btnGeneraKardex.Text);
                    }
                    else
                        Session["IdReporte"] = btnGeneraKardex.Text;

                    StringBuilder sb = new StringBuilder();
                    sb.Append("<script language='javascript'>");
                    sb.Append("window.open('GeneraARchivo.aspx','_blank','width=200,height=100');");
                    sb.Append("</script>");
                    // Registered under the fixed key JSScript. The page keeps only the first
                    // script registered with a given type and key in a request.
                    ClientScript.RegisterStartupScript(this.GetType(), "JSScript", sb.ToString());

                    return "";

                }
            }
            if (btnGeneraKardex.Text == "Pick List")
            {
                if (Session["sBAse"].ToString().ToUpper() == "FH_GALROLOR")
                {
                    string mensaje = "Introduce no de ticket";
                    if ((Session["id_incidencia"] == null))
                        Session.Add("id_incidencia", Ed_Ticket.Text.Trim());
                    else
                        Session["id_incidencia"] = Ed_Ticket.Text.Trim();

                    if (Ed_Ticket.Text.Length > 0) cadena = "Execute sp_FHL_Rpt_ListaSurtido '" + EscapaTexto(Ed_Ticket.Text.Trim()) + "'";
                    else
                        oPers.ShowMessage(mensaje, this);

                    if (Session["IdReporte"] == null)
                    {
                        Session.Add("IdReporte", btnGeneraKardex.Text);
                    }
                    else
                        Session["IdReporte"] = btnGeneraKardex.Text;





                    // Counts warehouses matching the Collection pattern among those used by the
                    // ticket's output orders. EsMiami is set to 1 when the count is positive and 0
                    // otherwise. A COUNT without GROUP BY yields one row, so the row test passes
                    // whenever the query returns a table.
                    oPers.Sentencia = "select count(*) cuenta from almacen where Collection like '%Miami%' and almacen in (select distinct almacen from Ordensalida where id_incidencia in ('" + EscapaTexto(Ed_Ticket.Text.Trim()) + "'))";
                    DataSet lds = oPers.BuscaInfo();
                    if (lds.Tables[0].Rows.Count > 0)
                    {
                        if (int.Parse(lds.Tables[0].Rows[0]["cuenta"].ToString().Trim()) > 0)
                        {
                            Session.Add("EsMiami", "1");
                        }
                        else
                        {
                            Session.Add("EsMiami", "0");
                        }
                    }


                    StringBuilder sb = new StringBuilder();
                    sb.Append("<script language='javascript'>");
                    sb.Append("window.open('GeneraARchivo.aspx','_blank','width=200,height=100');");
                    sb.Append("</script>");
                    ClientScript.RegisterStartupScript(this.GetType(), "JSScript", sb.ToString());

                    return "";
                }
                // Second database: no query and no blank-ticket prompt, only the Session values
                // and the popup.
                if (Session["sBAse"].ToString().ToUpper() == "FH_OCE")
                {
                    if ((Session["id_incidencia"] == null))
                        Session.Add("id_incidencia", Ed_Ticket.Text.Trim());
                    else
                        Session["id_incidencia"] = Ed_Ticket.Text.Trim();

                    if (Session["IdReporte"] == null)
                    {
                        Session.Add("IdReporte", btnGeneraKardex.Text);
                    }
                    else
                        Session["IdReporte"] = btnGeneraKardex.Text;



                    StringBuilder sb = new StringBuilder();
                    sb.Append("<script language='javascript'>");
                    sb.Append("window.open('GeneraARchivo.aspx','_blank','width=200,height=100');");
                    sb.Append("</script>");
                    ClientScript.RegisterStartupScript(this.GetType(), "JSScript", sb.ToString());

                    return "";
                }
            }
            if (btnGeneraKardex.Text == "Diferencias de Escaneo")
            {
                // Entity and database tests are independent. The database test comes last, so its
                // query replaces an entity query when both match.
                if (Session["Entidad"].ToString() == "2679")
                {
                    cadena = "Execute FH_Dalrotro..Sp_WebRptDiferenciaEscaneo '" + EscapaTexto(te_Referencia.Text.Trim()) + "'";

                }
                if (Session["Entidad"].ToString() == "2742")
                {
                    r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                    r = r.Replace(" ", "0");
                    s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                        + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                    s = s.Replace(" ", "0");
                    Session.Add("Fechainicio", r);
                    Session.Add("FechaTermino", s);
                    cadena = "Execute FH_TELBEDOR..SP_WebRptEscaneoTELBEDOR '" + r + "','" + s + "'";
                }
                if (Session["Entidad"].ToString() == "2711")
                {
                    cadena = "EXECUTE FH_GALROLOR..SP_RptDiferenciaEscaneo '" + EscapaTexto(Ed_Ticket.Text.Trim()) + "'";
                }
                if (Session["sbase"].ToString().ToUpper() == "FH_QUABEZA")
                {
                    cadena = "EXECUTE FH_QUABEZA..SP_RptDiferenciaEscaneo '" + EscapaTexto(te_Referencia.Text.Trim()) + "'";
                }
            }
            /*******Diferencia de Bolsas*******/			
			if (btnGeneraKardex.Text=="Diferencia de Bolsas")
			{
				// Dates are parsed without a blank check, and the session Entidad is appended
				// trimmed and unquoted.
				r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
				+ DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                    r=r.Replace(" ","0");
				s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                    s=s.Replace(" ","0");
                Session.Add ("Fechainicio",r);
                Session.Add("FechaTermino",s);
				cadena="Execute FHL..SP_WebRptDiferenciaEscaneoBolsa '"+r+"','"+s+"',"+Session["Entidad"].ToString().Trim();
			}
			/************PEDIMENTO ADUANA**********/
			if (btnGeneraKardex.Text=="Pedimento Aduana")
			{
				// Both dates are parsed without a blank check. The reference and ticket are
				// escaped but not trimmed.
				r = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2)
				+ DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2);
                    r=r.Replace(" ","0");
				s = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2)
                    + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2);
                    s=s.Replace(" ","0");
                Session.Add ("Fechainicio",r);
                Session.Add("FechaTermino",s);
				cadena="exec sp_WebRptImportacionAduana '"+r+"','"+s+"','"+EscapaTexto(te_Referencia.Text)+"','"+EscapaTexto(Ed_Ticket.Text)+"'";
			}
			if (btnGeneraKardex.Text == "Diferencia Ord. Entrada")
            {
                // Only the escaped reference is passed.
                cadena = "exec sp_WebRptDifEntradas '" + EscapaTexto(te_Referencia.Text) + "'";
            }
			/**********DIFERENCIA ORD. SALIDA *********/
			if (btnGeneraKardex.Text=="Diferencia Ord. Salida")
			{
			    string mensaje = "Introduce no de ticket";     
                // With a blank ticket a message is shown and cadena stays empty, so no transfer
                // follows. Length is tested before Trim, so a ticket made of spaces passes the
                // test and is sent as an empty literal.
                if (Ed_Ticket.Text.Length > 0) cadena = "exec sp_WebRptDifSalidas '" + EscapaTexto(Ed_Ticket.Text.Trim()) + "'";
                else
                    oPers.ShowMessage(mensaje, this);
			}
			/**************REPORTE RETAS***********/
			if (btnGeneraKardex.Text=="ReporteRETAS")
			{
				// Uses r and s from the start, so blank boxes send ''.
				cadena="exec sp_reporteRETAS '"+r+"','"+s+"'";
			}
            if (btnGeneraKardex.Text == "Inventario Antigüedad")
            {
				// Both combo values are trimmed and inserted unquoted.
				cadena= "EXECUTE SP_WebRpt_AntiguedadInventario "+cmbAlmacen.SelectedValue.ToString().Trim()+","+cmbProducto.SelectedValue.ToString().Trim();
            }
            if (btnGeneraKardex.Text == "ReporteDiferenciaFechas")
            {
				cadena= "EXECUTE sp_FHL_Rpt_DiferenciaFechas '"+r+"','"+s+"'";
            }
            // Empty when no branch matched or when a branch declined to build a query.
            return cadena;
        }

        protected void btnDoctos_Click(object sender, EventArgs e)
        {
            
        }
        /// <summary>
        /// Resets the filters: selections are cleared, both dates are set to today, and the
        /// reference and message are emptied. It also disables te_Referencia and cb_TipoEnvio,
        /// which the report blocks in Page_Load re-enable when needed. SelectedIndex -1 clears the
        /// shipping-type choice.
        /// </summary>
        private void LimpiaControles()
        {
            cmbAlmacen.ClearSelection();
            cmbProducto.ClearSelection();
            // ToShortDateString uses the thread culture that InitializeCulture set, so
            // GeneraFiltro's DateTime.Parse reads this text back under the same culture.
            da_Ini.Text = DateTime.Now.ToShortDateString();
            da_Fin.Text = DateTime.Now.ToShortDateString();
            te_Referencia.Text="";
            Lb_Msg.Text="";

            te_Referencia.Enabled = false;
            cbTalla.ClearSelection();
            cb_TipoEnvio.SelectedIndex = -1;
            cb_TipoEnvio.Enabled = false;
        }

        /// <summary>
        /// Same as the overload below, except that a failure's message is written to fsError before
        /// null is returned. Callers must check for null.
        /// </summary>
        public static DataTable Sentencia(string fsServidor, string fsBase, string fsQry, ref string fsError)
        {
            try
            {
                // Credentials come from the UsuarioBaseDatos and ContrasenaBaseDatos app settings;
                // server and database are spliced in as given. Connect Timeout is in seconds, so
                // 5700 allows over an hour and a half to connect, and the command timeout of 3600
                // allows an hour for the query.
                SqlConnection cn = new SqlConnection("server=" + fsServidor + ";uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + ";database=" + fsBase + ";Connect Timeout=5700");
                SqlCommand sqc = new SqlCommand(fsQry, cn);
                SqlDataAdapter SqlD = new SqlDataAdapter();

                sqc.CommandTimeout = 3600;
                SqlD.SelectCommand = sqc;
                cn.Open();
                DataSet oD = new DataSet();
                SqlD.SelectCommand.CommandTimeout = 3600;
                // The first result set lands in a table named Temp, and that table is returned.
                SqlD.Fill(oD, "Temp");
                DataTable o = new DataTable();
                o = oD.Tables["Temp"];
                cn.Close();
                return o;
            }
            catch (Exception ex)
            {
                fsError = ex.Message;
                return null;
            }
        }
        /// <summary>
        /// Used by the combo fillers. Any exception yields null, and no detail about it is kept.
        /// </summary>
        public static DataTable Sentencia(string fsServidor, string fsBase, string fsQry)
        {
            try
            {
                SqlConnection cn = new SqlConnection("server=" + fsServidor + ";uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + ";database=" + fsBase + ";Connect Timeout=5700");
                SqlCommand sqc = new SqlCommand(fsQry, cn);
                SqlDataAdapter SqlD = new SqlDataAdapter();
                
                sqc.CommandTimeout = 3600;
                SqlD.SelectCommand = sqc;
                cn.Open();
                DataSet oD = new DataSet();
                SqlD.SelectCommand.CommandTimeout = 3600;
                SqlD.Fill(oD, "Temp");
                DataTable o = new DataTable();
                o = oD.Tables["Temp"];
                cn.Close();
                return o;
            }
            catch(Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Opens a connection, runs the query and advances the reader to its first row before
        /// returning it, so callers read fields at once. The result of Read is not checked, so
        /// callers must test HasRows. The caller must close the reader and its connection.
        /// string.Format without arguments still parses braces, so a query containing { or } must
        /// double them or it throws FormatException.
        /// </summary>
        public static SqlDataReader Sqlr(string fsServidor, string fsBase, string fsQry)
        {

            SqlConnection cn = new SqlConnection("server=" + fsServidor +";uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + ";database=" + fsBase + ";Connect Timeout=200");
            SqlCommand sqc = new SqlCommand(string.Format(fsQry), cn);
            sqc.CommandTimeout = 300;
            cn.Open();
            SqlDataReader rdr = (sqc.ExecuteReader());
            rdr.Read();
            return rdr;
        }
        protected void Bt_InvTalla_Click(object sender, EventArgs e)
        {
        }

        protected void cbTalla_SelectedIndexChanged(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Hands off to the output-order header page with the server and database from the labels,
        /// a title, Accion set to Inicio and an empty Orden. Server.Transfer with false clears the
        /// form and query-string collections for the target page.
        /// </summary>
        protected void btnOSalida_Click(object sender, EventArgs e)
        {
            Session.Add("sServidor",lbServidor.Text.ToString());
            Session.Add ("sBase", lbBase.Text.ToString());
            Session.Add("sTitulo","Orden de Salida");
            Session.Add("Accion","Inicio");
            Session.Add("Orden","");
            Server.Transfer("FH_OrdenSalidaCab.aspx", false);
        }
        protected void btServicios_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Runs a statement that returns no rows. The result is 0 on success and 1 on any
        /// exception, and the error itself is discarded. No Connect Timeout is set, so the provider
        /// default applies; the command timeout is 300 seconds.
        /// </summary>
        public static int SSQL(string fsServidor, string fsBase, string fsSentencia)
        {
            try
            {
                SqlConnection cn = new SqlConnection("server=" + fsServidor + ";uid=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";pwd=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"] + ";database=" + fsBase);
                SqlCommand sqc = new SqlCommand(fsSentencia, cn);
                sqc.CommandTimeout = 300;
                cn.Open();
                sqc.ExecuteNonQuery();
                cn.Close();
                return 0;
            }
            catch
            {
                return 1;
            }
        }

 /// <summary>
 /// Same hand-off as btnOSalida_Click, for the input-order header page, plus Entidad copied from
 /// lbEntidad.
 /// </summary>
 protected void btnOEntrada_Click(object sender, EventArgs e)
        {
            Session.Add("sServidor",lbServidor.Text.ToString());
            Session.Add("sBase",lbBase.Text.ToString());
            Session.Add("sTitulo","Orden de Entrada");
            Session.Add("Accion","Inicio");
            Session.Add("Orden","");
            Session.Add("Entidad", lbEntidad.Text);
            Server.Transfer("FH_OrdenEntradaCab.aspx", false);
        }

        protected void btnServCon_Click(object sender, EventArgs e)
        {
        }

        protected void btnServRes_Click(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Clears the three static flags first, so if Permisos throws they stay false. Otherwise
        /// they take the values the clsPersLorraVio instance reports for the given role and option.
        /// Because the flags are static, the result of one call is seen by every other request
        /// until the next call.
        /// </summary>
        public static void Permiso(string fsServidor, string fsBase, string fsRoll, string fsOpcion)
        {
            pbGuardar = false;
            pbLeer = false;
            pbVer = false;
            
            clsPersLorraVio op = new clsPersLorraVio();
            op.Servidor = fsServidor;
            op.DataBase = fsBase;
            op.Permisos(fsRoll, fsOpcion);
            pbGuardar = op.Guardar;
            pbLeer = op.Leer;
            pbVer = op.Ver;
            op = null;
        }

        /// <summary>
        /// Second entry point for running a report, wired in InitializeComponent. Three groups of
        /// reports get their own handling; any other report takes the same GeneraFiltro and
        /// GeneraResultados path as btnGeneraKardex_Click.
        /// </summary>
        private void imgReporte_Click(object sender, ImageClickEventArgs e)
        {
            string pcfile;
            StreamWriter pltw;
                if (btnGeneraKardex.Text.ToUpper() == "Consulta Disposicion DGI".ToUpper())
                {
                    /*DispositionRequest*/
                    pcfile = "ConsDGI" + DateTime.Now.Hour.ToString() + "" + DateTime.Now.Minute.ToString() + "" + DateTime.Now.Second.ToString() + ".xml";
                    // The file name is built from the current hour, minute and second without
                    // padding; for example, 9:05:07 gives ConsDGI957.xml. The request file is
                    // written to a fixed local folder, and its name reaches consulta.aspx as fi.
                    pltw = new System.IO.StreamWriter("c:\\tmp\\" + pcfile);
                    pltw.WriteLine("<DispositionRequest>");
                    // LocationIdentifier is a fixed value. The ticket becomes RMAIdentifier only
                    // when it is non-blank, and the product code and serial are written as typed.
                    pltw.WriteLine("<LocationIdentifier>MX1</LocationIdentifier>");
                    if (Ed_Ticket.Text.Trim().Length > 0) pltw.WriteLine("<RMAIdentifier>" + Ed_Ticket.Text.Trim() + "</RMAIdentifier>");
                    pltw.WriteLine("<LineItem>");
                    pltw.WriteLine("<ProductIdentifier>" + Ed_Producto.Text.Trim() + "</ProductIdentifier>");
                    if (te_Referencia.Text.Trim().Length > 0) pltw.WriteLine("<SerialIdentifier>" + te_Referencia.Text + "</SerialIdentifier>)");
                    pltw.WriteLine("</LineItem>");
                    pltw.WriteLine("</DispositionRequest>");
                    pltw.Close();

                    Session["sReporte"] = "Consulta inventario DGI";
                    Server.Transfer("consulta.aspx?fi=" + pcfile);
                }
                else if (btnGeneraKardex.Text == "Documentos")
                {
                    string cadena1 = "";
                    string cadena2 = "";

                    // Both dates given: start at 00:00:00 and end at 23:59:59, zero-padded
                    // directly with PadLeft(2, '0'). For example, month 3 and day 7 give yyyy0307.
                    if (da_Ini.Text.Trim().Length > 0 && da_Fin.Text.Trim().Length > 0)
                    {
                        cadena1 = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2, '0')
                            + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2, '0') + " 00:00:00";
                        cadena2 = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2, '0')
                            + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2, '0') + " 23:59:59";
                    }
                    else if (da_Ini.Text.Trim().Length == 0 && da_Fin.Text.Trim().Length > 0)
                    {
                        // Only an end date: the start falls five days before now, at 00:00:00.
                        cadena1 = (DateTime.Now.AddDays(-5)).Year.ToString() + (DateTime.Now.AddDays(-5)).Month.ToString().PadLeft(2, '0') + (DateTime.Now.AddDays(-5)).Day.ToString().PadLeft(2, '0') + " 00:00:00";
                        cadena2 = DateTime.Parse(da_Fin.Text).Year.ToString() + DateTime.Parse(da_Fin.Text).Month.ToString().PadLeft(2, '0')
                            + DateTime.Parse(da_Fin.Text).Day.ToString().PadLeft(2, '0') + " 23:59:59";
                    }
                    else if (da_Ini.Text.Trim().Length > 0 && da_Fin.Text.Trim().Length == 0)
                    {
                        cadena1 = DateTime.Parse(da_Ini.Text).Year.ToString() + DateTime.Parse(da_Ini.Text).Month.ToString().PadLeft(2, '0') + DateTime.Parse(da_Ini.Text).Day.ToString().PadLeft(2, '0') + " 00:00:00";
                        // Only a start date: the end is today at 23:59:59. With both boxes blank,
                        // cadena1 and cadena2 stay empty and sQry is just a comma.
                        cadena2 = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString().PadLeft(2, '0') + DateTime.Now.Day.ToString().PadLeft(2, '0') + " 23:59:59";
                    }

                    Session.Add("sQry", cadena1 + "," + cadena2);
                    Session.Add("sReporte", btnGeneraKardex.Text);
                    Session.Add("DocumentoDocuFy", te_Referencia.Text);
                    Session.Add("ClienteDocuFy", lbDocufy.Text.ToString());

                    // With a blank reference, oPers.ConfirmaConsulta is given the target page and
                    // the method returns. Otherwise the transfer happens at once.
                    if (te_Referencia.Text.Trim().Length == 0)
                    {
                        oPers.ConfirmaConsulta("Consulta.aspx", this, "form1", te_Referencia.Text);
                        return;
                    }
                    Server.Transfer("Consulta.aspx");
                }
                else if(btnGeneraKardex.Text=="Servicios" || btnGeneraKardex.Text == "Concentrado de Servicios" || btnGeneraKardex.Text == "Resumen de Servicios")
                {
                    // The raw text of the date boxes, not yyyyMMdd, goes into Session here, along
                    // with the shipping type, service type and report name.
                    if (Session["FechaInicio"] == null) Session.Add("FechaInicio", da_Ini.Text); else Session["FechaInicio"] = da_Ini.Text;
                    if (Session["FechaTermino"] == null) Session.Add("FechaTermino", da_Fin.Text); else Session["FechaTermino"] = da_Fin.Text;
                    if (Session["TipoEnvio"] == null) Session.Add("TipoEnvio", cb_TipoEnvio.SelectedValue); else Session["TipoEnvio"] = cb_TipoEnvio.SelectedValue;
                    if (Session["TipoProcedimiento"] == null) Session.Add("TipoProcedimiento", cmbTipoServicio.SelectedValue); else Session["TipoProcedimiento"] = cmbTipoServicio.SelectedValue;
                    if (Session["IdReporte"] == null) Session.Add("IdReporte", btnGeneraKardex.Text); else Session["IdReporte"] = btnGeneraKardex.Text;

                    // The three service reports hand off to GeneraArchivo.aspx with GenDet=1 in
                    // the query string.
                    Server.Transfer("GeneraArchivo.aspx?GenDet=1");
                }
                else GeneraResultados(GeneraFiltro(), "");
        }

        /// <summary>
        /// Only a warehouse value of '0' blocks the catalogue load; the placeholder 88888 does not.
        /// LlenaComboProductos does not filter by warehouse, so every accepted value loads the same
        /// list.
        /// </summary>
        protected void imgCatProductos_Click(object sender, ImageClickEventArgs e)
        {
            if (cmbAlmacen.SelectedValue.ToString() == "0")
            {
                 oPers.ShowMessage("Almacen incorrecto", this);
            }
            else LlenaComboProductos();
        }
        /// <summary>
        /// BuscaProducto leaves the found product id in Lb_Msg, and that text is used here as the
        /// value to select. When no item carries it, the 88888 placeholder is selected, which
        /// relies on that item being present whenever the combo is not empty.
        /// </summary>
        protected void ImgbuscaProd_Click(object sender, ImageClickEventArgs e)
        {
            BuscaProducto(Ed_Producto.Text);
            cmbProducto.ClearSelection();
            string pdClave = Lb_Msg.Text;
            if (cmbProducto.Items.FindByValue(pdClave) != null)
            {
                cmbProducto.Items.FindByValue(pdClave).Selected = true;
            }
            else
            {
                if (cmbProducto.Items.Count > 0) cmbProducto.Items.FindByValue("88888").Selected = true;
            }
        }
        protected void cmbProducto_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Keeps the code part of the item text. For 'A12 > Item', the '>' sits at index 4 and
            // the first 3 characters, A12, are copied into Ed_Producto. Text with no '>', or with
            // '>' first, leaves the box unchanged.
            if (cmbProducto.SelectedItem.Text.IndexOf(">") > 0) Ed_Producto.Text = cmbProducto.SelectedItem.Text.Substring(0, cmbProducto.SelectedItem.Text.IndexOf(">") - 1);
        }

        /// <summary>
        /// Resolves the typed product code to its product id and puts matching items into
        /// cmbProducto. It returns early when the warehouse is -1 or 0, and when the combo has two
        /// or more items but the code is unknown. The result is handed over through Lb_Msg, which
        /// ends holding the product id when the final lookup finds a row and empty otherwise;
        /// ImgbuscaProd_Click reads it from there.
        /// </summary>
        private void BuscaProducto(string fsClaveProducto)
        {
            string cadena;
            SqlConnection cn;
            SqlCommand sqc;
            SqlDataReader rdr;
            ListItem oItem = null;
            Lb_Msg.Text = "";

            if (cmbAlmacen.SelectedValue.ToString() == "-1" || cmbAlmacen.SelectedValue.ToString() == "0")
            {
                oPers.ShowMessage("Almacen Incorrecto", this);
                return;
            }
            // With fewer than two items the combo is cleared here, and only the placeholder and
            // the final lookup fill it again.
            if (cmbProducto.Items.Count >= 2)
            {
                cadena = Ed_Producto.Text.PadRight(30, ' ');
                if (btnGeneraKardex.Text.ToUpper() != "Consulta Disposicion DGI".ToUpper())
                {
                    // Outside the DGI report the code alone identifies the product. For DGI the
                    // lookup is also limited to the session warehouse set, trimmed the same way as
                    // in LlenaComboAlmacenes.
                    oPers.Sentencia = "select producto from producto where claveproducto='" + EscapaTexto(Ed_Producto.Text) + "'";
                }
                else
                {
                    if (Session["glalmacen"] != null)
                    {
                        if (Session["glalmacen"].ToString().Trim().Length > 0)
                        {
                            oPers.Sentencia = "select producto from producto where claveproducto='" + EscapaTexto(Ed_Producto.Text) + "' and almacen in (" +
                                (Session["glalmacen"].ToString().Trim().Substring(1).Substring(0, Session["glalmacen"].ToString().Trim().Length - 2)) + ")";
                        }
                        else oPers.Sentencia = "select producto from producto where claveproducto='" + EscapaTexto(Ed_Producto.Text) + "'";
                    }
                    else oPers.Sentencia = "select producto from producto where claveproducto='" + EscapaTexto(Ed_Producto.Text) + "'";

                    
                }
                DataSet lds = oPers.BuscaInfo();
                if (lds.Tables[0].Rows.Count > 0)
                {
                    cadena = lds.Tables[0].Rows[0]["producto"].ToString();
                    // The product id, not a description, is written into Te_Descripcion.
                    Te_Descripcion.Text = cadena;
                }
                else
                {
                    // Unknown code: the first item is selected and the method stops, skipping the
                    // ClaveProducto session update and the final lookup.
                    cmbProducto.ClearSelection();
                    cmbProducto.Items[0].Selected = true;
                    return;
                }

                ListItem lt = cmbProducto.Items.FindByValue(cadena);
                // When the id is not among the current items, the combo is replaced by a single
                // item that shows the typed code and has the id as its value.
                if (lt == null)
                {
                    cmbProducto.Items.Clear();
                    oItem = new ListItem(Ed_Producto.Text.Trim(), lds.Tables[0].Rows[0]["producto"].ToString().Trim());
                    cmbProducto.Items.Add(oItem);
                    cmbProducto.ClearSelection();
                }
            }
            else cmbProducto.Items.Clear();
            // The code is stored in Session as ClaveProducto. The 88888 placeholder is then added
            // again if the clearing above removed it.
            Session.Add("ClaveProducto", fsClaveProducto);
            oItem = cmbProducto.Items.FindByValue("88888");
            if (oItem == null)
            {
                oItem = new ListItem("Sin Seleccion", "88888");
                cmbProducto.Items.Add(oItem);
            }
            // A second connection string, built from Session rather than from the labels, with the
            // same app-setting credentials.
            string sconn = "user id=" + System.Configuration.ConfigurationManager.AppSettings["UsuarioBaseDatos"] + ";data source=" + Session["sServidor"].ToString() + " ;persist security info=True;initial catalog=" + Session["sBase"].ToString() + ";password=" + System.Configuration.ConfigurationManager.AppSettings["ContrasenaBaseDatos"];
            cadena = "SELECT p.producto, claveproducto +'>'+Descripcion  as claveproducto from producto p";
            if (btnGeneraKardex.Text.ToUpper() != "Consulta Disposicion DGI".ToUpper())
            {
                // The join with Existencia means only products with stock rows match. Outside DGI,
                // when glalmacen is set, the join also limits those rows to the session
                // warehouses.
                if (Session["glalmacen"] != null && Session["glalmacen"].ToString().Trim().Length > 0)
                    cadena += " INNER JOIN Existencia e ON e.Almacen in(" + (Session["glalmacen"].ToString().Trim().Substring(1).Substring(0, Session["glalmacen"].ToString().Trim().Length - 2)) + ") And e.Producto = p.Producto ";
                else
                    cadena += " INNER JOIN Existencia e ON e.Producto = p.Producto ";

            }
            else
            {
                cadena += " INNER JOIN Existencia e ON e.Producto = p.Producto ";

            }
            // The code is bound as a parameter here, and null becomes empty text.
            cadena = cadena + " where claveproducto=@claveproducto";
            cn = new SqlConnection(sconn);
            sqc = new SqlCommand(string.Format(cadena), cn);
            sqc.Parameters.AddWithValue("@claveproducto", fsClaveProducto ?? "");
            cn.Open();
            rdr = (sqc.ExecuteReader());
            // Only the first row is used. A new item is added when no item value equals the
            // claveproducto column. Its text is that column, which is already clave>Descripcion,
            // followed by '>' and the id.
            rdr.Read();
            if (rdr.HasRows)
            {
                if (cmbProducto.Items.FindByValue(rdr["claveProducto"].ToString()) == null)
                {
                    oItem = new ListItem(rdr["claveProducto"].ToString() + ">" + rdr["Producto"].ToString().Trim(), rdr["Producto"].ToString().Trim());
                    cmbProducto.Items.Add(oItem);
                }

                Lb_Msg.Visible = false;
                // Lb_Msg is hidden and carries the id to ImgbuscaProd_Click.
                Lb_Msg.Text = rdr["Producto"].ToString().Trim();
            }

            cn.Close();
        }
    }
}
