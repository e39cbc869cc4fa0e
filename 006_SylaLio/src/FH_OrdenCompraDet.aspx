<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenCompraDet" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Orden de compra</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Detalle de la orden de compra" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:TextBox ID="Ed_BuscarProducto" runat="server" />
<asp:ImageButton ID="imgBuscarProducto" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgMuestraTodoDetalle" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" />
<asp:ImageButton ID="imgSeries" runat="server" ImageUrl="images/blank.gif" AlternateText="Series" />
<a href="FH_OrdenCompraDetSerie.aspx">Todas las series</a>
<asp:ImageButton ID="img_TipoSurtido" runat="server" ImageUrl="images/blank.gif" AlternateText="Tipo de surtido" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nueva partida" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar partida" />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:DataGrid ID="Gr_Detalle" runat="server" AutoGenerateColumns="false" OnItemCommand="Gr_Detalle_ItemCommand1">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="ClaveProducto" HeaderText="ClaveProducto" />
<asp:BoundColumn DataField="Descripcion" HeaderText="Descripcion" />
<asp:BoundColumn DataField="Cantidad" HeaderText="Cantidad" />
<asp:BoundColumn DataField="Costo" HeaderText="Costo" />
<asp:BoundColumn DataField="TipoSurtido" HeaderText="TipoSurtido" />
<asp:BoundColumn DataField="Series" HeaderText="Series" />
<asp:BoundColumn DataField="Apartadas" HeaderText="Apartadas" />
<asp:BoundColumn DataField="Disponibles" HeaderText="Disponibles" />
<asp:BoundColumn DataField="Id_OrdenCompra" HeaderText="Id_OrdenCompra" />
<asp:BoundColumn DataField="Producto" HeaderText="Producto" />
<asp:ButtonColumn CommandName="Select" Text="Seleccionar" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
