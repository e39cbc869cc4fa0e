<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenEntradaDetCab" %>
<html>
<head runat="server"><title>Productos de la orden</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Productos de la orden" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:TextBox ID="Ed_BuscarProducto" runat="server" />
<asp:ImageButton ID="imgBuscarProducto" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:DataGrid ID="Gr_Producto" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:BoundColumn DataField="Producto" HeaderText="Producto" />
<asp:BoundColumn DataField="Descripcion" HeaderText="Descripcion" />
<asp:BoundColumn DataField="ClaveProducto" HeaderText="Clave" />
<asp:BoundColumn DataField="Cantidad" HeaderText="Cantidad" />
<asp:BoundColumn DataField="CantidadASN" HeaderText="Cantidad ASN" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
