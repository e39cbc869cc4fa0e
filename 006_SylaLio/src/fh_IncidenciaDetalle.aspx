<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_IncidenciaDetalle" %>
<html>
<head runat="server"><title>Detalle del ticket</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Ticket" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:DataGrid ID="grDetalleIncidencias" runat="server" AutoGenerateColumns="false" OnItemDataBound="grDetalleIncidencias_ItemDataBound">
<Columns>
<asp:BoundColumn DataField="Prc_Nombre" />
<asp:BoundColumn DataField="Avance" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
