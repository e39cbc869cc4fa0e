<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_InventarioPrincipal" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Existencias</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Existencias" /><br />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Disponible" OnClick="imgBuscaOrden_Click" /><br />
<asp:DataGrid ID="Gr_Inventario" runat="server" AutoGenerateColumns="false" OnItemDataBound="Gr_Inventario_ItemDataBound">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="Producto" HeaderText="No." />
<asp:BoundColumn DataField="ClaveProducto" HeaderText="Producto" />
<asp:BoundColumn DataField="Descripcion" HeaderText="Descripcion" />
<asp:BoundColumn DataField="Localizacion" HeaderText="Ubicacion" />
<asp:BoundColumn DataField="Existencia" HeaderText="Existencia" />
<asp:BoundColumn DataField="Apartado" HeaderText="Apartado" />
<asp:BoundColumn DataField="Disponible" HeaderText="Disponible" />
<asp:BoundColumn DataField="Almacen" HeaderText="Almacen" />
</Columns>
</asp:DataGrid>
<asp:Label ID="lbl_Existencia" runat="server" Text="Existencia" /> <asp:Label ID="lbl_ToExis" runat="server" />
<asp:Label ID="lbl_Disponible" runat="server" Text="Disponible" /> <asp:Label ID="lbl_ToDispo" runat="server" />
<asp:Label ID="lbl_Apartado" runat="server" Text="Apartado" /> <asp:Label ID="lbl_ToApar" runat="server" />
</form>
</body>
</html>
