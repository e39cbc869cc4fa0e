<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenDistribucionDet" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Partidas de la orden de distribucion</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Orden" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nueva partida" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:ImageButton ID="ImgImprimeEtiqueta" runat="server" ImageUrl="images/blank.gif" AlternateText="Etiquetas" OnClick="ImgImprimeEtiqueta_Click" />
<asp:ImageButton ID="imgSeleccionaTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" OnClick="imgSeleccionaTodo_Click" />
<asp:TextBox ID="Ed_BuscarProducto" runat="server" />
<asp:ImageButton ID="imgBuscarProducto" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" /><br />
<asp:DataGrid ID="Gr_Detalle" runat="server" AutoGenerateColumns="false"><Columns>
<dgc:CheckBoxColumn /><asp:ButtonColumn CommandName="Select" Text="Sel" />
<asp:BoundColumn DataField="ID_OrdenDistribucionDetalle" /><asp:BoundColumn DataField="ID_OrdenDistribucion" />
<asp:BoundColumn DataField="claveproducto" HeaderText="Producto" /><asp:BoundColumn DataField="Descripcion" HeaderText="Descripcion" />
<asp:BoundColumn DataField="cantidad" HeaderText="Cantidad" /><asp:BoundColumn DataField="status" HeaderText="Estatus" />
<asp:BoundColumn DataField="Serie" HeaderText="Serie" /><asp:BoundColumn DataField="Lote" HeaderText="Lote" />
<asp:BoundColumn DataField="SubCollection" HeaderText="Tipo" />
</Columns></asp:DataGrid>
<asp:Label ID="lblIDOrdenDist" runat="server" /> <asp:Label ID="lblProducto" runat="server" /> <asp:Label ID="lblTicket" runat="server" />
<asp:Label ID="lblNoOrdenDist" runat="server" /> <asp:Label ID="lblIdOrdenDistDetalle" runat="server" /> <asp:Label ID="lblCuenta" runat="server" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
