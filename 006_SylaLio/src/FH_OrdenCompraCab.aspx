<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenCompraCab" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Ordenes de compra</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Ordenes de compra" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
Almacen <asp:DropDownList ID="cmbAlmacen" runat="server" />
<asp:TextBox ID="Ed_BuscarOrden" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" /><br />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:ImageButton ID="imgPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Partidas" />
<asp:DataGrid ID="Gr_Cabecera" runat="server" AutoGenerateColumns="false">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="Id_Incidencia" HeaderText="Ticket" />
<asp:BoundColumn DataField="Oco_Orden" HeaderText="Orden" />
<asp:BoundColumn DataField="Fecha" HeaderText="Fecha" />
<asp:BoundColumn DataField="Estatus" HeaderText="Estatus" />
<asp:BoundColumn DataField="Oco_Referencia" HeaderText="Referencia" />
<asp:BoundColumn DataField="Descripcion" HeaderText="Almacen" />
<asp:BoundColumn DataField="Id_OrdenCompra" HeaderText="Id" />
<asp:BoundColumn DataField="Almacen" HeaderText="No. almacen" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
