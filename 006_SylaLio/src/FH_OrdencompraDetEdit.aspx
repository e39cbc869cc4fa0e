<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenCompraDetEdit" %>
<html>
<head runat="server"><title>Partida de la orden de compra</title></head>
<body>
<form id="Form1" runat="server">
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
Producto <asp:TextBox ID="Ed_Producto" runat="server" />
Cantidad <asp:TextBox ID="Ed_Cantidad" runat="server" />
Costo <asp:TextBox ID="Ed_Costo" runat="server" />
Tipo de surtido <asp:DropDownList ID="cmbTipoSurtido" runat="server"><asp:ListItem Value="1" Text="1" /><asp:ListItem Value="0" Text="0" /></asp:DropDownList><br />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
</form>
</body>
</html>
