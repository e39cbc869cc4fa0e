<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenSalidaCabEdit" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<%@ Register Assembly="TMSWebControls" Namespace="TMSWebControls" TagPrefix="tms" %>
<html>
<head><title>Orden de salida</title></head>
<body>
<form id="frmOrdensalidaCabEdit" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Orden de salida" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:ImageButton ID="imgPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Partidas" OnClick="imgPartidas_Click" />
<asp:ImageButton ID="imageButton1" runat="server" ImageUrl="images/blank.gif" Visible="false" /><br />
<asp:Label ID="lbServicio" runat="server" Text="Servicio" />
<asp:DropDownList ID="cmbProcedimiento" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbProcedimiento_SelectedIndexChanged" />
<asp:Label ID="lbTicket" runat="server" Text="Ticket" /> <asp:TextBox ID="textBox1" runat="server" ReadOnly="true" />
<asp:Label ID="lbSalida" runat="server" Text="Orden" /> <asp:TextBox ID="Ed_Orden" runat="server" ReadOnly="true" />
<asp:Label ID="lbRemision" runat="server" Text="Consecutivo" /> <asp:TextBox ID="Ed_Consecutivo" runat="server" ReadOnly="true" />
<asp:Label ID="lbFechaalta" runat="server" Text="Alta" /> <asp:TextBox ID="Ed_FechaAlta" runat="server" ReadOnly="true" /><br />
<asp:Label ID="lbAlmacen" runat="server" Text="Almacen" /> <asp:DropDownList ID="cmbAlmacen" runat="server" />
<asp:Label ID="lblAlmacenOriginal" runat="server" Visible="false" />
<asp:Label ID="lbAlmacenDestino" runat="server" Text="Almacen destino" Visible="false" />
<asp:DropDownList ID="cmbAlmacenDestino" runat="server" Visible="false" />
<asp:Label ID="lbTipo" runat="server" Text="Tipo" /><br />
<asp:Label ID="lbServicioJobPedido" runat="server" Text="Identificador" /> <asp:TextBox ID="Ed_Identificador" runat="server" />
<asp:ImageButton ID="imgGeneraServicio" runat="server" ImageUrl="images/blank.gif" AlternateText="Generar ticket" />
<asp:DropDownList ID="cmbIncidencia" runat="server" AutoPostBack="true" />
<asp:Label ID="lbOrdenJobCliente" runat="server" Text="Referencia" /> <asp:TextBox ID="Ed_Referencia" runat="server" />
<asp:Label ID="lbEstatus" runat="server" Text="Estatus" /> <asp:DropDownList ID="cmbEstatus" runat="server" />
<asp:Label ID="lblStatusOriginal" runat="server" Visible="false" />
<asp:Label ID="lbPrioridad" runat="server" Text="Prioridad" /> <asp:DropDownList ID="cmbPrioridad" runat="server" /><br />
<asp:Label ID="lblMotivoRegistroManual" runat="server" Text="Motivo de registro manual" /> <asp:DropDownList ID="cboMotivoRegistroManual" runat="server" /><br />
<asp:Label ID="lbTicketEntrada" runat="server" Text="Tickets de entrada" /> <asp:TextBox ID="txtOrdenEntrada" runat="server" />
<asp:ImageButton ID="imgAgregaTicket" runat="server" ImageUrl="images/blank.gif" AlternateText="Agregar ticket" OnClick="imgAgregaTicket_Click" />
<asp:ImageButton ID="imgEntradas" runat="server" ImageUrl="images/blank.gif" AlternateText="Entradas" OnClick="imgEntradas_Click" />
<asp:ListBox ID="lstTickets" runat="server" /> <asp:ListBox ID="lstTicketsSeleccionados" runat="server" SelectionMode="Multiple" />
<asp:ImageButton ID="imgRegresaTicket" runat="server" ImageUrl="images/blank.gif" AlternateText="Quitar ticket" OnClick="imgRegresaTicket_Click" /><br />
<asp:Label ID="lbCliente" runat="server" Text="Cliente" /> <asp:TextBox ID="Ed_Cliente" runat="server" ReadOnly="true" /> <asp:TextBox ID="Ed_ClienteValue" runat="server" ReadOnly="true" />
<asp:Label ID="lbRazonsocial" runat="server" Text="Razon social" /> <asp:DropDownList ID="cmbCliente" runat="server" AutoPostBack="true" /><br />
<asp:Label ID="lbCategoria" runat="server" Text="Categoria" /> <asp:DropDownList ID="cmbClienteTipo" runat="server" />
<asp:Label ID="lbCondicionesventa" runat="server" Text="Condiciones de venta" /> <asp:DropDownList ID="cmbClienteCondicionesVenta" runat="server" /><br />
<asp:Label ID="lbEntrega" runat="server" Text="Entrega" />
<asp:Label ID="lbFecha" runat="server" Text="Fecha" /> <ww:jQueryDatePicker ID="da_FechaEntrega" runat="server" />
<asp:Label ID="lbHora" runat="server" Text="Hora" /> <tms:AdvTimeEdit ID="Ed_TimeEntrega" runat="server" />
<asp:Label ID="lbLugar" runat="server" Text="Lugar" /> <asp:DropDownList ID="cmbLugarEntrega" runat="server" AutoPostBack="true" /><br />
<asp:Label ID="lbCalle" runat="server" Text="Calle" /> <asp:TextBox ID="Ed_Calle" runat="server" />
<asp:Label ID="lbColonia" runat="server" Text="Colonia" /> <asp:TextBox ID="Ed_Colonia" runat="server" />
<asp:Label ID="lbCP" runat="server" Text="CP" /> <asp:TextBox ID="Ed_Cp" runat="server" />
<asp:Label ID="lbEntidad" runat="server" Text="Estado" /> <asp:TextBox ID="Ed_Estado" runat="server" />
<asp:Label ID="lbZonaentrega" runat="server" Text="Zona" /> <asp:TextBox ID="Ed_Zona" runat="server" /><br />
<asp:Label ID="lbBultos" runat="server" Text="Bultos" /> <asp:TextBox ID="ed_Bultos" runat="server" />
<asp:Label ID="lbIngeniero" runat="server" Text="Ingeniero" /> <asp:DropDownList ID="cmbIngeniero" runat="server" />
<asp:Label ID="lbNombre" runat="server" Text="Nombre" /> <asp:DropDownList ID="cmbImgeniero" runat="server" /><br />
<asp:Label ID="lbObservaciones" runat="server" Text="Observaciones" /> <asp:TextBox ID="Ed_Obs" runat="server" TextMode="MultiLine" /><br />
<asp:Label ID="lbImporte" runat="server" Text="Importe" />
<asp:Label ID="lbSubtotal" runat="server" Text="Subtotal" /> <asp:TextBox ID="Ed_Subotal" runat="server" />
<asp:Label ID="lbIVA" runat="server" Text="IVA" /> <asp:TextBox ID="Ed_IVA" runat="server" />
<asp:Label ID="lbCargoadicional" runat="server" Text="Cargo adicional" /> <asp:TextBox ID="Ed_CargoAdicional" runat="server" Text="0" />
<asp:Label ID="lbTotal" runat="server" Text="Total" /> <asp:TextBox ID="Ed_Total" runat="server" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
