<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenDistribucionCabEdit" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<html>
<head runat="server"><title>FH_OrdenDistribucionCabEdit</title></head>
<body>
<form id="Form1" runat="server">
<asp:TextBox ID="Ed_Cliente" runat="server" />
<asp:TextBox ID="txtKmLongDistance" runat="server" />
<asp:Label ID="lblKmLongDistance" runat="server" Text="lblKmLongDistance" />
<asp:Label ID="lbTitulo" runat="server" Text="lbTitulo" />
<asp:Label ID="lbOrden" runat="server" Text="lbOrden" />
<asp:Label ID="lbEntidad" runat="server" Text="lbEntidad" />
<asp:Label ID="lblEntidad" runat="server"  />
<asp:Label ID="lbTicket" runat="server" Text="lbTicket" />
<asp:TextBox ID="txtTicket" runat="server" />
<asp:DropDownList ID="cmbTicket" runat="server" Visible="false" />
<asp:Label ID="lblCedis" runat="server" Text="lblCedis" />
<asp:DropDownList ID="ddlCedis" runat="server"><asp:ListItem Value="0" Text="Sin cedis" /><asp:ListItem Value="1" Text="CEDIS CENTRO" /><asp:ListItem Value="2" Text="CEDIS NORTE" /></asp:DropDownList>
<asp:Label ID="lbTicketsDisponibles" runat="server" Text="lbTicketsDisponibles" />
<asp:Label ID="lbTicketAsignados" runat="server" Text="lbTicketAsignados" />
<asp:ImageButton ID="imgAgregaTicket" runat="server" ImageUrl="images/blank.gif" AlternateText="imgAgregaTicket" OnClick="imgAgregaTicket_Click" />
<asp:Label ID="lbTicketSinAsignar" runat="server" Text="lbTicketSinAsignar" />
<asp:ListBox ID="lstTicketsSeleccionados" runat="server" SelectionMode="Multiple" />
<asp:ImageButton ID="imgMuestraTickets" runat="server" ImageUrl="images/blank.gif" AlternateText="imgMuestraTickets" />
<asp:ListBox ID="lstTickets" runat="server" />
<asp:TextBox ID="txtIncidenciasSalida" runat="server" />
<asp:ImageButton ID="imgRetiraTicket" runat="server" ImageUrl="images/blank.gif" AlternateText="imgRetiraTicket" OnClick="imgRetiraTicket_Click" />
<asp:Label ID="lbltitEmpResponsable" runat="server" Text="lbltitEmpResponsable" />
<asp:DropDownList ID="cboEmpresaResponsable" runat="server" />
<asp:Label ID="lbTipoServOri" runat="server" Text="lbTipoServOri" />
<asp:Label ID="lblOrigen" runat="server" Text="Origen" />
<asp:Label ID="lbOrden2" runat="server" Text="lbOrden2" />
<asp:TextBox ID="Ed_Orden" runat="server" />
<asp:Label ID="lbServicio" runat="server" Text="lbServicio" />
<asp:DropDownList ID="cmbProcedimiento" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbProcedimiento_SelectedIndexChanged" />
<asp:Label ID="lbtransporteCar" runat="server" Text="lbtransporteCar" />
<asp:DropDownList ID="cboTransporte" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cbotransporte_SelectedIndexChanged" />
<asp:Label ID="lbFechaServicio" runat="server" Text="lbFechaServicio" />
<ww:jQueryDatePicker ID="dtpFechaServicio" runat="server" />
<asp:Label ID="lbFechaEntreProg" runat="server" Text="lbFechaEntreProg" />
<ww:jQueryDatePicker ID="dtpFechaEntrega" runat="server" />
<asp:TextBox ID="txtHoraIncioCompromiso" runat="server" />
<asp:TextBox ID="txtHoraCita" runat="server" />
<asp:Label ID="lbSolicita" runat="server" Text="lbSolicita" />
<asp:TextBox ID="txtSolicita" runat="server" />
<asp:Label ID="lblIdSolicitante" runat="server"  />
<asp:Label ID="lbEstatus" runat="server" Text="lbEstatus" />
<asp:DropDownList ID="cmbEstatus" runat="server" />
<asp:Label ID="lbTipoCliente" runat="server" Text="lbTipoCliente" />
<asp:CheckBox ID="chkMayorista" runat="server" AutoPostBack="true" OnCheckedChanged="chkMayorista_CheckedChanged" />
<asp:CheckBox ID="chkMinorista" runat="server" AutoPostBack="true" OnCheckedChanged="chkMinorista_CheckedChanged" />
<asp:Label ID="lbPrioridad" runat="server" Text="lbPrioridad" />
<asp:DropDownList ID="cmbPrioridad" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbPrioridad_SelectedIndexChanged" />
<asp:Label ID="lbReferencia" runat="server" Text="lbReferencia" />
<asp:TextBox ID="txtReferencia" runat="server" />
<asp:Label ID="LblPedido" runat="server" Text="LblPedido" />
<asp:TextBox ID="TxtPedido" runat="server" />
<asp:Label ID="lbEntidadOrigen" runat="server" Text="lbEntidadOrigen" />
<asp:Label ID="lbRazonSocial" runat="server" Text="lbRazonSocial" />
<asp:TextBox ID="txtIdClienteOrigen" runat="server" />
<asp:TextBox ID="txtClienteOrigen" runat="server" />
<asp:ImageButton ID="imgBuscaClienteOrigen" runat="server" ImageUrl="images/blank.gif" AlternateText="imgBuscaClienteOrigen" />
<asp:DropDownList ID="cboCteOrigen" runat="server" />
<asp:Label ID="lbContacto" runat="server" Text="lbContacto" />
<asp:TextBox ID="ed_Contacto" runat="server" />
<table id="Table2" runat="server"><tr><td></td></tr></table>
<asp:Label ID="lbEntregaOrigen" runat="server" Text="lbEntregaOrigen" />
<asp:Label ID="lbLugar" runat="server" Text="lbLugar" />
<asp:TextBox ID="lblIDEntregaLugarOrigen" runat="server" />
<asp:TextBox ID="txtEntregaLugarOrigen" runat="server" />
<asp:ImageButton ID="imgEntregaLugarOrigen" runat="server" ImageUrl="images/blank.gif" AlternateText="imgEntregaLugarOrigen" />
<asp:DropDownList ID="cmbLugarEntregaOrigen" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbLugarEntregaOrigen_SelectedIndexChanged" />
<asp:Label ID="lbCalle" runat="server" Text="lbCalle" />
<asp:TextBox ID="txtCalle" runat="server" />
<asp:Label ID="lbColonia" runat="server" Text="lbColonia" />
<asp:TextBox ID="txtColonia" runat="server" />
<asp:Label ID="lbCP" runat="server" Text="lbCP" />
<asp:TextBox ID="txtCP" runat="server" />
<asp:Label ID="lbEntidad2" runat="server" Text="lbEntidad2" />
<asp:TextBox ID="txtEntidad" runat="server" />
<asp:Label ID="lbLocalForaneo" runat="server" Text="lbLocalForaneo" />
<asp:TextBox ID="txtLocaForaneoOrigen" runat="server" />
<asp:Label ID="lbZona" runat="server" Text="lbZona" />
<asp:TextBox ID="txtZonaEntrega" runat="server" />
<table id="Table7" runat="server"><tr><td></td></tr></table>
<asp:Label ID="lbEntidadDestino" runat="server" Text="lbEntidadDestino" />
<asp:Label ID="LBRazonSocial2" runat="server" Text="LBRazonSocial2" />
<asp:TextBox ID="txtIdClienteDestino" runat="server" />
<asp:TextBox ID="txtClienteDestino" runat="server" />
<asp:ImageButton ID="imgBuscaClienteDestino" runat="server" ImageUrl="images/blank.gif" AlternateText="imgBuscaClienteDestino" />
<asp:DropDownList ID="cmbClienteDestino" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbClienteDestino_SelectedIndexChanged" />
<asp:Label ID="lbContacto2" runat="server" Text="lbContacto2" />
<asp:TextBox ID="ed_ContactoDestino" runat="server" />
<table id="Table6" runat="server"><tr><td></td></tr></table>
<asp:Label ID="lbEntregaDestino" runat="server" Text="lbEntregaDestino" />
<asp:Label ID="lbLugar2" runat="server" Text="lbLugar2" />
<asp:TextBox ID="txtIdLugarEntregaDestino" runat="server" />
<asp:TextBox ID="txtLugarEntregaDestino" runat="server" />
<asp:ImageButton ID="imgBuscaLugarEntregaDestino" runat="server" ImageUrl="images/blank.gif" AlternateText="imgBuscaLugarEntregaDestino" />
<asp:DropDownList ID="cmbLugarEntregaDestino" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbLugarEntregaDestino_SelectedIndexChanged" />
<asp:Label ID="lbCalle2" runat="server" Text="lbCalle2" />
<asp:TextBox ID="txtCalleCteDestino" runat="server" />
<asp:Label ID="lbColonia2" runat="server" Text="lbColonia2" />
<asp:TextBox ID="txtColoniaCteDestino" runat="server" />
<asp:Label ID="lbCP2" runat="server" Text="lbCP2" />
<asp:TextBox ID="txtCPDestino" runat="server" />
<asp:Label ID="lbEntidad3" runat="server" Text="lbEntidad3" />
<asp:TextBox ID="txtEntidadDestino" runat="server" />
<asp:Label ID="lbLocalForaneo2" runat="server" Text="lbLocalForaneo2" />
<asp:TextBox ID="txtLocaForaneoDest" runat="server" />
<asp:Label ID="lbZona2" runat="server" Text="lbZona2" />
<asp:TextBox ID="txtZonaDestino" runat="server" />
<asp:Label ID="lblAutorizaLongDistance" runat="server" Text="lblAutorizaLongDistance" />
<asp:TextBox ID="txtAutorizaLongDistance" runat="server" />
<asp:Label ID="lbContactoCallCenter" runat="server" Text="lbContactoCallCenter" />
<asp:DropDownList ID="cboContactoCallCenter" runat="server"><asp:ListItem Value="-1" Text="Seleccione" /></asp:DropDownList>
<asp:Label ID="lbEnvio" runat="server" Text="lbEnvio" />
<asp:Label ID="lbTipoEnvio" runat="server" Text="lbTipoEnvio" />
<asp:DropDownList ID="cmbTipoEnvio" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbTipoEnvio_SelectedIndexChanged" />
<asp:Label ID="lbModoEnvio" runat="server" Text="lbModoEnvio" />
<asp:DropDownList ID="cmbTipoServII" runat="server" />
<asp:Label ID="lbTipoServicio" runat="server" Text="lbTipoServicio" />
<asp:DropDownList ID="cboTipoServicio" runat="server" />
<asp:Label ID="lbUnidadMedida" runat="server" Text="lbUnidadMedida" />
<asp:DropDownList ID="cboUnidadMedida" runat="server" />
<asp:Label ID="lbUnidadMedida2" runat="server" Text="lbUnidadMedida2" />
<asp:DropDownList ID="cboUnidadMedidas" runat="server" />
<asp:Label ID="lbCantidad" runat="server" Text="lbCantidad" />
<asp:TextBox ID="txtCantidad" runat="server" />
<asp:Label ID="lbPiezas" runat="server" Text="lbPiezas" />
<asp:TextBox ID="txtPiezas" runat="server" />
<asp:Label ID="lbPeso" runat="server" Text="lbPeso" />
<asp:TextBox ID="txtPeso" runat="server" />
<asp:Label ID="lblLongitud" runat="server" Text="lblLongitud" />
<asp:TextBox ID="txtLongitud" runat="server" />
<asp:Label ID="lbBultosFacturar" runat="server" Text="lbBultosFacturar" />
<asp:TextBox ID="txtBultosFact" runat="server" />
<asp:Label ID="lblAlto" runat="server" Text="lblAlto" />
<asp:TextBox ID="txtAlto" runat="server" />
<asp:Label ID="lbRestriTracCam" runat="server" Text="lbRestriTracCam" />
<asp:CheckBox ID="chkRestriccionCamion" runat="server" />
<asp:Label ID="lblAncho" runat="server" Text="lblAncho" />
<asp:TextBox ID="txtAncho" runat="server" />
<asp:Label ID="lbTipoUnidad" runat="server" Text="lbTipoUnidad" />
<asp:DropDownList ID="cmbTipoUnidad" runat="server" />
<asp:Label ID="lbMaterialPeligroso" runat="server" Text="lbMaterialPeligroso" />
<asp:CheckBox ID="chkMatPeligroso" runat="server" />
<asp:Label ID="lbGuia" runat="server" Text="lbGuia" />
<asp:TextBox ID="ed_Guia" runat="server" />
<asp:Label ID="lbImportacion" runat="server" Text="lbImportacion" />
<asp:CheckBox ID="chkImportacion" runat="server" AutoPostBack="true" OnCheckedChanged="chkImportacion_CheckedChanged" />
<asp:TextBox ID="txtImportacion" runat="server" />
<asp:Label ID="lbExportacion" runat="server" Text="lbExportacion" />
<asp:CheckBox ID="chkExportacion" runat="server" AutoPostBack="true" OnCheckedChanged="chkExportacion_CheckedChanged" />
<asp:TextBox ID="txtExportacion" runat="server" />
<asp:Label ID="lbFacturara" runat="server" Text="lbFacturara" />
<asp:TextBox ID="txtIDClienteAFacturar" runat="server" />
<asp:TextBox ID="txtClienteAFacturar" runat="server" />
<asp:ImageButton ID="imgBuscaClienteAFacturar" runat="server" ImageUrl="images/blank.gif" AlternateText="imgBuscaClienteAFacturar" />
<asp:Label ID="lbServiciosAdicionales" runat="server" Text="lbServiciosAdicionales" />
<asp:DropDownList ID="cboSolicitud" runat="server" Visible="false" />
<asp:Label ID="lblObservaciones" runat="server" Text="lblObservaciones" />
<asp:Label ID="lbServicio2" runat="server" Text="lbServicio2" />
<asp:DropDownList ID="cboServicioAdicional" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboServicioAdicional_SelectedIndexChanged" />
<asp:Label ID="lbCantidad2" runat="server" Text="lbCantidad2" />
<asp:TextBox ID="txtCantidadServAd" runat="server" />
<asp:Label ID="lbMonto" runat="server" Text="lbMonto" />
<asp:TextBox ID="txtMonto" runat="server" />
<asp:Label ID="lbNoPersonas" runat="server" Text="lbNoPersonas" />
<asp:TextBox ID="txtNoPersonas" runat="server" />
<asp:ImageButton ID="imgAgregar" runat="server" ImageUrl="images/blank.gif" AlternateText="imgAgregar" />
<asp:ImageButton ID="imgEliminaServAd" runat="server" ImageUrl="images/blank.gif" AlternateText="imgEliminaServAd" />
<asp:DataGrid ID="grdServiciosAdicionales" runat="server" AutoGenerateColumns="false"><Columns>
<asp:ButtonColumn CommandName="Select" Text="Sel" /><asp:BoundColumn DataField="NoServAdicional" /><asp:BoundColumn DataField="Sa_descripcion" />
<asp:BoundColumn DataField="Cantidad" /><asp:BoundColumn DataField="Monto" /><asp:BoundColumn DataField="NoPersonas" />
<asp:TemplateColumn><ItemTemplate><asp:TextBox ID="txtObservaciones" runat="server" Text='<%# Eval("Observaciones") %>' /></ItemTemplate></asp:TemplateColumn>
</Columns></asp:DataGrid>
<asp:Label ID="lbFacturacion" runat="server" Text="lbFacturacion" />
<asp:Label ID="lbEstadoOrigen" runat="server" Text="lbEstadoOrigen" />
<asp:DropDownList ID="cmbEstadoOrigen" runat="server" />
<asp:Label ID="lbEstadoDestino" runat="server" Text="lbEstadoDestino" />
<asp:DropDownList ID="cmbEstadoDestino" runat="server" />
<asp:Label ID="lbTipoServicioFacturacion" runat="server" Text="lbTipoServicioFacturacion" />
<asp:DropDownList ID="cboTipoServicioFacturacion" runat="server" />
<asp:Label ID="lbObservaciones" runat="server" Text="lbObservaciones" />
<asp:TextBox ID="Ed_Obs" runat="server" />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="imgRegresa" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="imgGuarda" />
<asp:ImageButton ID="imgGuardaSinNotificar" runat="server" ImageUrl="images/blank.gif" AlternateText="imgGuardaSinNotificar" OnClick="imgGuardaSinNotificar_Click" />
<asp:ImageButton ID="imgRegistroTarifaFacDist" runat="server" ImageUrl="images/blank.gif" AlternateText="imgRegistroTarifaFacDist" OnClick="imgRegistroTarifaFacDist_Click" />
<asp:Label ID="lblIdOrdenDistribucion" runat="server"  />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:Label ID="lblKmLDD" runat="server"  />
<asp:Label ID="lblIdProcedimiento" runat="server"  />
</form>
</body>
</html>
