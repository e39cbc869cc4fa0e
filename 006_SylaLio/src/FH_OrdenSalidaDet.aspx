<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenSalidaDet" %>
<html>
<head><title>Partidas</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Partidas" /> <asp:Label ID="lblProducto" runat="server" /><br />
<asp:TextBox ID="Ed_BuscarProducto" runat="server" />
<asp:ImageButton ID="imgBuscarProducto" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscarProducto_Click" /><br />
<asp:DataGrid ID="Gr_Detalle" runat="server" OnItemDataBound="Gr_Detalle_ItemDataBound" OnItemCommand="Gr_Detalle_ItemCommand">
<Columns><asp:ButtonColumn CommandName="Select" Text="Ver" /></Columns>
</asp:DataGrid>
</form>
</body>
</html>
