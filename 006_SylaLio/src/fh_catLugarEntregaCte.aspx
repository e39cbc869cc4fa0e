<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_catLugarEntregaCte" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Lugares de entrega</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Lugares de entrega" />
<br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:TextBox ID="txtNoCliente" runat="server" />
<asp:ImageButton ID="imgBuscar" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" />
<br /><asp:DataGrid ID="GrLugaresEntrega" runat="server" AutoGenerateColumns="false" OnItemDataBound="GrLugaresEntrega_ItemDataBound">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="EntregaLugar" /><asp:BoundColumn DataField="Calle" /><asp:BoundColumn DataField="Colonia" />
<asp:BoundColumn DataField="Ciudad" /><asp:BoundColumn DataField="CP" /><asp:BoundColumn DataField="Estado" /><asp:BoundColumn DataField="Contacto" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
