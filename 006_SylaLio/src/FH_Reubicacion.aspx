<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Reubicacion" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Reubicacion</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Reubicacion" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:Label ID="lbReubicacion" runat="server" />
<asp:Label ID="lbIncidencia" runat="server" Text="Ticket" />
<asp:TextBox ID="txtincidencia" runat="server" />
<asp:Label ID="lbAlmacen" runat="server" Text="Almacen" />
<asp:DropDownList ID="cmbAlmacen" runat="server" /><br />
<asp:Label ID="lbProducto" runat="server" Text="Producto" />
<asp:TextBox ID="txtProducto" runat="server" />
<asp:ImageButton ID="imgCatProductos" runat="server" ImageUrl="images/blank.gif" AlternateText="Productos" OnClick="imgCatProductos_Click" />
<asp:DropDownList ID="cmbProducto" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbProducto_SelectedIndexChanged" /><br />
<asp:Label ID="lbLocalidadOrigen" runat="server" Text="Ubicacion origen" />
<asp:TextBox ID="txtLocalidadOrigen" runat="server" />
<asp:ImageButton ID="ImgCatLocalidadOrigen" runat="server" ImageUrl="images/blank.gif" AlternateText="Ubicaciones" OnClick="ImgCatLocalidadOrigen_Click" />
<asp:DropDownList ID="cmbLocalidadOrigen" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbLocalidadOrigen_SelectedIndexChanged" />
<asp:ImageButton ID="ImageButton1" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="ImageButton1_Click" />
<asp:ImageButton ID="ImExcel" runat="server" ImageUrl="images/blank.gif" AlternateText="Excel" OnClick="ImExcel_Click" /><br />
<asp:ImageButton ID="imgSeleccionarTodos" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" OnClick="imgSeleccionarTodos_Click" />
<asp:CheckBox ID="chkSelTodos" runat="server" Visible="false" />
<asp:DataGrid ID="Gr_Ubicacion" runat="server" AutoGenerateColumns="false" OnItemDataBound="Gr_Ubicacion_ItemDataBound">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="ClaveProducto" HeaderText="Producto" />
<asp:BoundColumn DataField="Descripcion" HeaderText="Descripcion" />
<asp:BoundColumn DataField="Consecutivo" HeaderText="Consecutivo" />
<asp:BoundColumn DataField="Cantidad" HeaderText="Cantidad" />
<asp:BoundColumn DataField="Localizacion" HeaderText="Ubicacion" />
<asp:BoundColumn DataField="Almacen" HeaderText="Almacen" />
<asp:BoundColumn DataField="Producto" HeaderText="No." />
<asp:BoundColumn DataField="Lote" HeaderText="Lote" />
<asp:BoundColumn DataField="Serie" HeaderText="Serie" />
</Columns>
</asp:DataGrid>
<asp:Label ID="lblocalidadDestino" runat="server" Text="Ubicacion destino" />
<asp:TextBox ID="txtLocalidadDestino" runat="server" />
<asp:ImageButton ID="imgCatLocalidadDestino" runat="server" ImageUrl="images/blank.gif" AlternateText="Ubicaciones" OnClick="imgCatLocalidadDestino_Click" />
<asp:DropDownList ID="cmbLocalidadDestino" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbLocalidadDestino_SelectedIndexChanged" />
<asp:Label ID="lbCantidad" runat="server" Text="Cantidad" />
<asp:TextBox ID="txtCantidad" runat="server" />
<asp:ImageButton ID="imgSalidaInventario" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuardaCab_Click" />
</form>
</body>
</html>
