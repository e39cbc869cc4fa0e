<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.Fh_OrdenEntradaFiltro" %>
<html>
<head runat="server"><title>Filtro de inventario</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbAlmacen" runat="server" Text="Almacen" />
<asp:DropDownList ID="CBO_Filtro_Almacen" runat="server" />
<asp:Label ID="lbLocalidad" runat="server" Text="Ubicacion" />
<asp:TextBox ID="txtLocalidad" runat="server" />
<asp:Label ID="lbProducto" runat="server" Text="Producto" />
<asp:TextBox ID="txtProducto" runat="server" />
<asp:Label ID="lbdescripcion" runat="server" Text="Descripcion" />
<asp:TextBox ID="txtDescripcion" runat="server" />
<asp:Label ID="lblote" runat="server" Text="Lote" />
<asp:TextBox ID="txtlote" runat="server" />
<asp:Label ID="lbSerie" runat="server" Text="Serie" />
<asp:TextBox ID="txtSerie" runat="server" />
<asp:Label ID="lbcantidad" runat="server" Text="Cantidad" />
<asp:TextBox ID="txtcantidad" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" />
</form>
</body>
</html>
