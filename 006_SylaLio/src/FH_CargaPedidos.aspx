<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CargaPedidos" %>
<html>
<head runat="server"><title>Carga de pedidos</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Carga de pedidos" /><br />
<asp:Label ID="lblPedidos" runat="server" Text="Archivo de pedidos" /> <asp:FileUpload ID="fuPedidos" runat="server" /><br />
<asp:Label ID="lblCajas" runat="server" Text="Archivo de cajas" /> <asp:FileUpload ID="fuCajas" runat="server" /><br />
<asp:Label ID="Label1" runat="server" Text="Tipo de movimiento" />
<asp:DropDownList ID="cboTipoMovimiento" runat="server"><asp:ListItem Value="-1" Text="Sel." /><asp:ListItem Value="1" Text="Normal" /><asp:ListItem Value="2" Text="Reenvío" /></asp:DropDownList><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuardar_Click" />
</form>
</body>
</html>
