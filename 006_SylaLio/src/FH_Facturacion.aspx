<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Facturacion" %>
<html>
<head runat="server"><title>Facturacion</title></head>
<body>
<form id="Factura" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Facturacion" /> <asp:Label ID="lbFacturacion" runat="server" /><br />
<asp:Label ID="lbTicketSinAsignar" runat="server" Text="Tickets" /> <asp:TextBox ID="txtIncidenciasSalida" runat="server" />
<asp:ImageButton ID="imgAgregaTicket" runat="server" ImageUrl="images/blank.gif" AlternateText="Agregar" OnClick="imgAgregaTicket_Click" />
<asp:ImageButton ID="imgMuestraTickets" runat="server" ImageUrl="images/blank.gif" AlternateText="Ver tickets" OnClick="imgMuestraTickets_Click" /><br />
<asp:Label ID="lbTicketsDisponibles" runat="server" Text="Disponibles" />
<asp:ListBox ID="lstTickets" runat="server" SelectionMode="Multiple" OnSelectedIndexChanged="lstTickets_SelectedIndexChanged" />
<asp:Label ID="lbTicketAsignados" runat="server" Text="Asignados" />
<asp:ListBox ID="lstTicketsSeleccionados" runat="server" SelectionMode="Multiple" />
<asp:ImageButton ID="imgRetiraTicket" runat="server" ImageUrl="images/blank.gif" AlternateText="Retirar" OnClick="imgRetiraTicket_Click" /><br />
<asp:Label ID="LBRazonSocial2" runat="server" Text="Cliente" />
<asp:DropDownList ID="cmbClienteDestino" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbClienteDestino_SelectedIndexChanged" /><br />
<asp:Label ID="lbLugar2" runat="server" Text="Lugar de entrega" />
<asp:DropDownList ID="cmbLugarEntregaDestino" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbLugarEntregaDestino_SelectedIndexChanged" /><br />
<asp:Label ID="lbColonia2" runat="server" Text="Colonia" /> <asp:TextBox ID="txtColoniaCteDestino" runat="server" />
<asp:Label ID="lbCP2" runat="server" Text="CP" /> <asp:TextBox ID="txtCPDestino" runat="server" /><br />
<asp:Label ID="lblreferencia" runat="server" Text="Referencia" /> <asp:TextBox ID="txtReferencia" runat="server" /><br />
<asp:Label ID="lbFacturaInicial" runat="server" Text="Factura inicial" /> <asp:TextBox ID="txtFacturaInicial" runat="server" />
<asp:Label ID="lbFacturaFinal" runat="server" Text="Factura final" /> <asp:TextBox ID="txtFacturaFinal" runat="server" />
<asp:Label ID="lbAvisoNoFacturas" runat="server" /> <asp:Label ID="lblNoFacturas" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
