<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_FacturacionEdit" %>
<html>
<head runat="server"><title>Factura</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Factura" /> <asp:Label ID="lbFacturacion" runat="server" />
<asp:Label ID="lblId" runat="server" /> <asp:Label ID="lblFacturaAnt" runat="server" Visible="false" /><br />
<asp:Label ID="lbTicket" runat="server" Text="Ticket" /> <asp:TextBox ID="txtTicket" runat="server" /><br />
<asp:Label ID="lbPedido" runat="server" Text="Pedido" /> <asp:TextBox ID="txtPedido" runat="server" /><br />
<asp:Label ID="lbFactura" runat="server" Text="Factura" /> <asp:TextBox ID="txtFactura" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
