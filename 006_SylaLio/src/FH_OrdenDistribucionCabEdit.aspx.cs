/*
 * Declares the fields through which a partial ASP.NET Web Forms page class reaches its server
 * controls, plus a few private fields. The page class the runtime generates from the markup
 * derives from this one. It assigns each protected field whose name matches a control ID while
 * building the control tree, before the Init event. A field with no matching control stays null.
 * The private fields are outside that mechanism and hold only what this class's own code stores in
 * them.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using ConsumeCalranex_WS;
using PelvaVia;

namespace SylaLio
{
	public partial class FH_OrdenDistribucionCabEdit : System.Web.UI.Page
	{
        /// <summary>
        /// These are private, so the generated page class cannot assign them by control ID the way
        /// it fills the protected fields. They stay null until this class's own code stores a list
        /// in them. The protected cboCteOrigen field below is a separate member from
        /// m_cboCteOrigen.
        /// </summary>
        private DropDownList m_cboCteOrigen;
        private DropDownList m_cboCteDestino;
        private DropDownList m_cboEntregaDestino;
        private DropDownList m_cboEntregaOrigen;
        /// <summary>
        /// These fields are protected, so the generated page assigns them only when the markup has
        /// controls with exactly these IDs. If one side is renamed without the other, the field
        /// stays null and any access throws NullReferenceException.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox Ed_Cliente;
        protected System.Web.UI.WebControls.TextBox txtKmLongDistance;
        protected System.Web.UI.WebControls.Label lblKmLongDistance;
        /// <summary>
        /// This starts as null, so any member call on it needs an assignment first or it throws
        /// NullReferenceException. Persistencia resolves through one of the imported namespaces
        /// ConsumeCalranex_WS or PelvaVia. If both defined a type of that name, the reference would
        /// be ambiguous and fail to compile.
        /// </summary>
        private Persistencia oPersCalranex = null;
        /// <summary>
        /// A Web Forms page may contain only one server-side form, and controls that post back,
        /// such as the ImageButtons below, must sit inside it.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlForm Form1;
        protected System.Web.UI.WebControls.Label lbTitulo;
        protected System.Web.UI.WebControls.Label lbOrden;
        protected System.Web.UI.WebControls.Label lbEntidad;
        protected System.Web.UI.WebControls.Label lblEntidad;
        protected System.Web.UI.WebControls.Label lbTicket;
        /// <summary>
        /// TextBox.Text returns an empty string rather than null when nothing was entered, so code
        /// reading this value must test for empty, not null.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox txtTicket;
        protected System.Web.UI.WebControls.DropDownList cmbTicket;
        protected System.Web.UI.WebControls.Label lblCedis;
        /// <summary>
        /// Setting SelectedValue on a DropDownList to a value missing from its Items throws
        /// ArgumentOutOfRangeException, so the list must be filled before a stored value is
        /// selected.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList ddlCedis;
        protected System.Web.UI.WebControls.Label lbTicketsDisponibles;
        protected System.Web.UI.WebControls.Label lbTicketAsignados;
        /// <summary>
        /// An ImageButton click posts the form and raises Click with ImageClickEventArgs carrying
        /// the X and Y pixel coordinates of the click. CausesValidation defaults to true, so page
        /// validators run first unless the markup turns it off.
        /// </summary>
        protected System.Web.UI.WebControls.ImageButton imgAgregaTicket;
        protected System.Web.UI.WebControls.Label lbTicketSinAsignar;
        /// <summary>
        /// A ListBox posts back only the values of its selected items. Items added in code persist
        /// across postbacks only through view state, so with view state disabled the list comes
        /// back empty unless refilled on each request.
        /// </summary>
        protected System.Web.UI.WebControls.ListBox lstTicketsSeleccionados;
        protected System.Web.UI.WebControls.ImageButton imgMuestraTickets;
        protected System.Web.UI.WebControls.ListBox lstTickets;
        protected System.Web.UI.WebControls.TextBox txtIncidenciasSalida;
        protected System.Web.UI.WebControls.ImageButton imgRetiraTicket;
        protected System.Web.UI.WebControls.Label lbltitEmpResponsable;
        protected System.Web.UI.WebControls.DropDownList cboEmpresaResponsable;
        protected System.Web.UI.WebControls.Label lbTipoServOri;
        protected System.Web.UI.WebControls.Label lblOrigen;
        protected System.Web.UI.WebControls.Label lbOrden2;
        protected System.Web.UI.WebControls.TextBox Ed_Orden;
        protected System.Web.UI.WebControls.Label lbServicio;
        protected System.Web.UI.WebControls.DropDownList cmbProcedimiento;
        protected System.Web.UI.WebControls.Label lbtransporteCar;
        protected System.Web.UI.WebControls.DropDownList cboTransporte;
        protected System.Web.UI.WebControls.Label lbFechaServicio;
        /// <summary>
        /// jQueryDatePicker comes from the Westwind.Web.Controls assembly, so the markup must
        /// register a tag prefix for that assembly. The control's ID must also match this field
        /// name for the field to be assigned.
        /// </summary>
        protected Westwind.Web.Controls.jQueryDatePicker dtpFechaServicio;
        protected System.Web.UI.WebControls.Label lbFechaEntreProg;
        protected Westwind.Web.Controls.jQueryDatePicker dtpFechaEntrega;
        /// <summary>
        /// These time values arrive as free text and the declaration puts no limit on their format,
        /// so any parsing must handle empty or malformed input.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox txtHoraIncioCompromiso;
        protected System.Web.UI.WebControls.TextBox txtHoraCita;
        protected System.Web.UI.WebControls.Label lbSolicita;
        protected System.Web.UI.WebControls.TextBox txtSolicita;
        protected System.Web.UI.WebControls.Label lblIdSolicitante;
        protected System.Web.UI.WebControls.Label lbEstatus;
        protected System.Web.UI.WebControls.DropDownList cmbEstatus;
        protected System.Web.UI.WebControls.Label lbTipoCliente;
        /// <summary>
        /// CheckBox.Checked is rebuilt from the posted form on each postback. An unchecked box
        /// posts nothing, and the control reads that absence as false.
        /// </summary>
        protected System.Web.UI.WebControls.CheckBox chkMayorista;
        protected System.Web.UI.WebControls.CheckBox chkMinorista;
        protected System.Web.UI.WebControls.Label lbPrioridad;
        protected System.Web.UI.WebControls.DropDownList cmbPrioridad;
        protected System.Web.UI.WebControls.Label lbReferencia;
        protected System.Web.UI.WebControls.TextBox txtReferencia;
        protected System.Web.UI.WebControls.Label LblPedido;
        protected System.Web.UI.WebControls.TextBox TxtPedido;
        protected System.Web.UI.WebControls.Label lbEntidadOrigen;
        protected System.Web.UI.WebControls.Label lbRazonSocial;
        protected System.Web.UI.WebControls.TextBox txtIdClienteOrigen;
        protected System.Web.UI.WebControls.TextBox txtClienteOrigen;
        protected System.Web.UI.WebControls.ImageButton imgBuscaClienteOrigen;
        protected System.Web.UI.WebControls.DropDownList cboCteOrigen;
        protected System.Web.UI.WebControls.Label lbContacto;
        protected System.Web.UI.WebControls.TextBox ed_Contacto;
        /// <summary>
        /// Setting Visible to false on this server-side HtmlTable leaves the whole table and its
        /// contents out of the rendered output, though its child controls still exist on the
        /// server.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlTable Table2;
        protected System.Web.UI.WebControls.Label lbEntregaOrigen;
        protected System.Web.UI.WebControls.Label lbLugar;
        /// <summary>
        /// Despite the lbl prefix this field is a TextBox, so the browser posts its Text back and
        /// the user can edit it, unlike a Label.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox lblIDEntregaLugarOrigen;
        protected System.Web.UI.WebControls.TextBox txtEntregaLugarOrigen;
        protected System.Web.UI.WebControls.ImageButton imgEntregaLugarOrigen;
        protected System.Web.UI.WebControls.DropDownList cmbLugarEntregaOrigen;
        protected System.Web.UI.WebControls.Label lbCalle;
        protected System.Web.UI.WebControls.TextBox txtCalle;
        protected System.Web.UI.WebControls.Label lbColonia;
        protected System.Web.UI.WebControls.TextBox txtColonia;
        protected System.Web.UI.WebControls.Label lbCP;
        protected System.Web.UI.WebControls.TextBox txtCP;
        protected System.Web.UI.WebControls.Label lbEntidad2;
        protected System.Web.UI.WebControls.TextBox txtEntidad;
        protected System.Web.UI.WebControls.Label lbLocalForaneo;
        protected System.Web.UI.WebControls.TextBox txtLocaForaneoOrigen;
        protected System.Web.UI.WebControls.Label lbZona;
        protected System.Web.UI.WebControls.TextBox txtZonaEntrega;
        protected System.Web.UI.HtmlControls.HtmlTable Table7;
        protected System.Web.UI.WebControls.Label lbEntidadDestino;
        protected System.Web.UI.WebControls.Label LBRazonSocial2;
        protected System.Web.UI.WebControls.TextBox txtIdClienteDestino;
        protected System.Web.UI.WebControls.TextBox txtClienteDestino;
        protected System.Web.UI.WebControls.ImageButton imgBuscaClienteDestino;
        protected System.Web.UI.WebControls.DropDownList cmbClienteDestino;
        protected System.Web.UI.WebControls.Label lbContacto2;
        protected System.Web.UI.WebControls.TextBox ed_ContactoDestino;
        protected System.Web.UI.HtmlControls.HtmlTable Table6;
        protected System.Web.UI.WebControls.Label lbEntregaDestino;
        protected System.Web.UI.WebControls.Label lbLugar2;
        protected System.Web.UI.WebControls.TextBox txtIdLugarEntregaDestino;
        protected System.Web.UI.WebControls.TextBox txtLugarEntregaDestino;
        protected System.Web.UI.WebControls.ImageButton imgBuscaLugarEntregaDestino;
        protected System.Web.UI.WebControls.DropDownList cmbLugarEntregaDestino;
        protected System.Web.UI.WebControls.Label lbCalle2;
        protected System.Web.UI.WebControls.TextBox txtCalleCteDestino;
        protected System.Web.UI.WebControls.Label lbColonia2;
        protected System.Web.UI.WebControls.TextBox txtColoniaCteDestino;
        protected System.Web.UI.WebControls.Label lbCP2;
        protected System.Web.UI.WebControls.TextBox txtCPDestino;
        protected System.Web.UI.WebControls.Label lbEntidad3;
        protected System.Web.UI.WebControls.TextBox txtEntidadDestino;
        protected System.Web.UI.WebControls.Label lbLocalForaneo2;
        protected System.Web.UI.WebControls.TextBox txtLocaForaneoDest;
        protected System.Web.UI.WebControls.Label lbZona2;
        protected System.Web.UI.WebControls.TextBox txtZonaDestino;
        protected System.Web.UI.WebControls.Label lblAutorizaLongDistance;
        protected System.Web.UI.WebControls.TextBox txtAutorizaLongDistance;
        protected System.Web.UI.WebControls.Label lbContactoCallCenter;
        protected System.Web.UI.WebControls.DropDownList cboContactoCallCenter;
        protected System.Web.UI.WebControls.Label lbEnvio;
        protected System.Web.UI.WebControls.Label lbTipoEnvio;
        protected System.Web.UI.WebControls.DropDownList cmbTipoEnvio;
        protected System.Web.UI.WebControls.Label lbModoEnvio;
        protected System.Web.UI.WebControls.DropDownList cmbTipoServII;
        protected System.Web.UI.WebControls.Label lbTipoServicio;
        protected System.Web.UI.WebControls.DropDownList cboTipoServicio;
        protected System.Web.UI.WebControls.Label lbUnidadMedida;
        protected System.Web.UI.WebControls.DropDownList cboUnidadMedida;
        protected System.Web.UI.WebControls.Label lbUnidadMedida2;
        protected System.Web.UI.WebControls.DropDownList cboUnidadMedidas;
        protected System.Web.UI.WebControls.Label lbCantidad;
        /// <summary>
        /// The quantity, piece, weight and dimension boxes hold strings. Parsing empty or
        /// non-numeric text with int.Parse or decimal.Parse throws FormatException, while TryParse
        /// returns false instead.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox txtCantidad;
        protected System.Web.UI.WebControls.Label lbPiezas;
        protected System.Web.UI.WebControls.TextBox txtPiezas;
        protected System.Web.UI.WebControls.Label lbPeso;
        protected System.Web.UI.WebControls.TextBox txtPeso;
        protected System.Web.UI.WebControls.Label lblLongitud;
        protected System.Web.UI.WebControls.TextBox txtLongitud;
        protected System.Web.UI.WebControls.Label lbBultosFacturar;
        protected System.Web.UI.WebControls.TextBox txtBultosFact;
        protected System.Web.UI.WebControls.Label lblAlto;
        protected System.Web.UI.WebControls.TextBox txtAlto;
        protected System.Web.UI.WebControls.Label lbRestriTracCam;
        protected System.Web.UI.WebControls.CheckBox chkRestriccionCamion;
        protected System.Web.UI.WebControls.Label lblAncho;
        protected System.Web.UI.WebControls.TextBox txtAncho;
        protected System.Web.UI.WebControls.Label lbTipoUnidad;
        protected System.Web.UI.WebControls.DropDownList cmbTipoUnidad;
        protected System.Web.UI.WebControls.Label lbMaterialPeligroso;
        protected System.Web.UI.WebControls.CheckBox chkMatPeligroso;
        protected System.Web.UI.WebControls.Label lbGuia;
        protected System.Web.UI.WebControls.TextBox ed_Guia;
        protected System.Web.UI.WebControls.Label lbImportacion;
        protected System.Web.UI.WebControls.CheckBox chkImportacion;
        protected System.Web.UI.WebControls.TextBox txtImportacion;
        protected System.Web.UI.WebControls.Label lbExportacion;
        protected System.Web.UI.WebControls.CheckBox chkExportacion;
        protected System.Web.UI.WebControls.TextBox txtExportacion;
        protected System.Web.UI.WebControls.Label lbFacturara;
        protected System.Web.UI.WebControls.TextBox txtIDClienteAFacturar;
        protected System.Web.UI.WebControls.TextBox txtClienteAFacturar;
        protected System.Web.UI.WebControls.ImageButton imgBuscaClienteAFacturar;
        protected System.Web.UI.WebControls.Label lbServiciosAdicionales;
        protected System.Web.UI.WebControls.DropDownList cboSolicitud;
        protected System.Web.UI.WebControls.Label lblObservaciones;
        protected System.Web.UI.WebControls.Label lbServicio2;
        protected System.Web.UI.WebControls.DropDownList cboServicioAdicional;
        protected System.Web.UI.WebControls.Label lbCantidad2;
        protected System.Web.UI.WebControls.TextBox txtCantidadServAd;
        protected System.Web.UI.WebControls.Label lbMonto;
        protected System.Web.UI.WebControls.TextBox txtMonto;
        protected System.Web.UI.WebControls.Label lbNoPersonas;
        protected System.Web.UI.WebControls.TextBox txtNoPersonas;
        protected System.Web.UI.WebControls.ImageButton imgAgregar;
        protected System.Web.UI.WebControls.ImageButton imgEliminaServAd;
        /// <summary>
        /// A DataGrid renders rows only after DataBind. With view state enabled, its rows are
        /// restored on postback without rebinding, but changes to the underlying data show only
        /// after binding again.
        /// </summary>
        protected System.Web.UI.WebControls.DataGrid grdServiciosAdicionales;
        protected System.Web.UI.WebControls.Label lbFacturacion;
        protected System.Web.UI.WebControls.Label lbEstadoOrigen;
        protected System.Web.UI.WebControls.DropDownList cmbEstadoOrigen;
        protected System.Web.UI.WebControls.Label lbEstadoDestino;
        protected System.Web.UI.WebControls.DropDownList cmbEstadoDestino;
        protected System.Web.UI.WebControls.Label lbTipoServicioFacturacion;
        protected System.Web.UI.WebControls.DropDownList cboTipoServicioFacturacion;
        protected System.Web.UI.WebControls.Label lbObservaciones;
        protected System.Web.UI.WebControls.TextBox Ed_Obs;
        protected System.Web.UI.WebControls.ImageButton imgRegresa;
        /// <summary>
        /// imgGuarda and imgGuardaSinNotificar are separate buttons, and each needs its own Click
        /// handler wired in markup or code. A button with no handler still posts back and reruns
        /// the page lifecycle.
        /// </summary>
        protected System.Web.UI.WebControls.ImageButton imgGuarda;
        protected System.Web.UI.WebControls.ImageButton imgGuardaSinNotificar;
        protected System.Web.UI.WebControls.ImageButton imgRegistroTarifaFacDist;
        /// <summary>
        /// Label.Text set in code survives postbacks through view state when that is enabled, but
        /// the browser never posts it. A value kept here therefore cannot be changed through the
        /// form.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblIdOrdenDistribucion;
        /// <summary>
        /// When this list has no items, SelectedIndex is -1 and SelectedItem is null, so reading
        /// SelectedItem.Text on an empty list throws NullReferenceException.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList CBO_Mensajes;
        protected System.Web.UI.WebControls.Label lblKmLDD;
        /// <summary>
        /// The same view-state rule as lblIdOrdenDistribucion applies here. Reading Text before
        /// anything is assigned returns an empty string, not null.
        /// </summary>
        protected System.Web.UI.WebControls.Label lblIdProcedimiento;
	}
}
