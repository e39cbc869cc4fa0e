<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenCompraDetSerie" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Orden de compra</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Detalle de la orden de compra" /><br />
<asp:TextBox ID="Ed_BuscarProducto" runat="server" />
<asp:ImageButton ID="imgBuscarProducto" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgMuestraTodoDetalle" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:DataGrid ID="Gr_Detalle" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:BoundColumn DataField="Serie" HeaderText="Serie" />
<asp:BoundColumn DataField="Job" HeaderText="Job" />
<asp:BoundColumn DataField="Ticket" HeaderText="Ticket" />
<asp:BoundColumn DataField="Fecha" HeaderText="Fecha" />
<asp:ButtonColumn CommandName="Select" Text="Seleccionar" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
