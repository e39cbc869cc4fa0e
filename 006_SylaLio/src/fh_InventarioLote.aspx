<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_InventarioLote" %>
<html>
<head runat="server"><title>Lotes</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Series y lotes" /><br />
<asp:DataGrid ID="Gr_InventarioLote" runat="server" AutoGenerateColumns="false" OnItemCommand="Gr_InventarioLote_ItemCommand">
<Columns>
<asp:BoundColumn DataField="Consecutivo" HeaderText="Consecutivo" />
<asp:BoundColumn DataField="ClaveProducto" HeaderText="Producto" />
<asp:BoundColumn DataField="Serie" HeaderText="Serie" />
<asp:BoundColumn DataField="Lote" HeaderText="Lote" />
<asp:BoundColumn DataField="Localizacion" HeaderText="Ubicacion" />
<asp:BoundColumn DataField="Cantidad" HeaderText="Cantidad" />
<asp:ButtonColumn CommandName="Select" Text="Seleccionar" />
<asp:HyperLinkColumn DataNavigateUrlField="Consecutivo" DataNavigateUrlFormatString="FH_InventarioKit.aspx?Id={0}" Text="Ubicaciones" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
