<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenEntradaDet" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Partidas</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Partidas" /><br />
<asp:TextBox ID="Ed_BuscarProducto" runat="server" />
<asp:ImageButton ID="imgBuscarProducto" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:ImageButton ID="imgSeries" runat="server" ImageUrl="images/blank.gif" AlternateText="Series" OnClientClick="location='FH_OrdenEntradaDetSerie.aspx';return false;" />
<asp:DataGrid ID="Gr_Detalle" runat="server" AutoGenerateColumns="false">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="Producto" HeaderText="Producto" />
<asp:BoundColumn DataField="Consecutivo" HeaderText="Partida" />
<asp:BoundColumn DataField="ClaveProducto" HeaderText="Clave" />
<asp:BoundColumn DataField="Descripcion" HeaderText="Descripcion" />
<asp:BoundColumn DataField="Cantidad" HeaderText="Cantidad" />
<asp:BoundColumn DataField="CantidadASN" HeaderText="Cantidad ASN" />
<asp:BoundColumn DataField="Lote" HeaderText="Lote" />
<asp:BoundColumn DataField="Serie" HeaderText="Serie" />
<asp:BoundColumn DataField="Localizacion" HeaderText="Ubicacion" />
<asp:ButtonColumn CommandName="Select" Text="Editar" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
