<%@ Page Language="C#" AutoEventWireup="true" Culture="es-MX" Inherits="SylaLio.FH_Fac_Cat_Facturacion" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<html>
<head runat="server"><title>Datos de facturacion</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lblEdicion" runat="server" Text="Datos de facturacion" /> <asp:Label ID="lbNumero" runat="server" Text="No." /> <asp:TextBox ID="txtNoCte" runat="server" /><br />
<asp:Label ID="lblTicket" runat="server" Text="Ticket" /> <asp:TextBox ID="txtTicket" runat="server" /><br />
<asp:Label ID="lblReferencia" runat="server" Text="Referencia" /> <asp:TextBox ID="txtReferencia" runat="server" /><br />
<asp:Label ID="lblClientes" runat="server" Text="Cliente" /> <asp:DropDownList ID="cmbClientes" runat="server" /><br />
<asp:Label ID="lblCarrier" runat="server" Text="Carrier" /> <asp:DropDownList ID="cmbCarrier" runat="server" /><br />
<asp:Label ID="lblFechaSalida" runat="server" Text="Fecha de salida" /> <ww:jQueryDatePicker ID="dtpFechaSalida" runat="server" /><br />
<asp:Label ID="lblBultos" runat="server" Text="Bultos" /> <asp:TextBox ID="txtBultos" runat="server" /><br />
<asp:Label ID="lblPeso" runat="server" Text="Peso" /> <asp:TextBox ID="txtPeso" runat="server" /><br />
<asp:Label ID="lbEstado" runat="server" Text="Estado" /> <asp:DropDownList ID="cmbEstado" runat="server" /><br />
<asp:Label ID="lbEntiDelega" runat="server" Text="Ciudad" /> <asp:DropDownList ID="cmbCiudad" runat="server" /><br />
<asp:Label ID="lbCodigoPostal" runat="server" Text="CP" /> <asp:TextBox ID="txtCPCliente" runat="server" /><br />
<asp:Label ID="lbEstatus" runat="server" Text="Estatus" /> <asp:DropDownList ID="cmbEstatusCliente" runat="server" /><br />
<asp:ImageButton ID="imgNuevoR" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevoR_Click" />
<asp:ImageButton ID="imgGuardaRegistro" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:ImageButton ID="inmgAgregaEntregaLugar" runat="server" ImageUrl="images/blank.gif" AlternateText="Lugar de entrega" />
<asp:Button ID="btnGeneraKardex" runat="server" Visible="false" />
</form>
</body>
</html>
