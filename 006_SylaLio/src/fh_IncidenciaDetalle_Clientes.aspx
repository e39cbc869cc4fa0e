<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_IncidenciaDetalle_Clientes" %>
<html>
<head runat="server"><title>Detalle del ticket</title></head>
<body>
<form id="form2" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Seguimiento" /><br />
<asp:Label ID="LblTicket" runat="server" Text="Ticket " />
<asp:Label ID="LblRef" runat="server" Text="Referencia " />
<asp:DataGrid ID="grDetalleIncidencias" runat="server" AutoGenerateColumns="false" OnItemDataBound="grDetalleIncidencias_ItemDataBound">
<Columns>
<asp:BoundColumn DataField="Url_ImgProceso" />
<asp:BoundColumn DataField="Avance" />
<asp:BoundColumn DataField="Prc_Nombre" />
<asp:BoundColumn DataField="Ide_FechaInicio" />
<asp:BoundColumn DataField="Ide_FechaTermino" />
</Columns>
</asp:DataGrid>
<asp:Panel ID="PnlNotas" runat="server">
<asp:Label ID="LblTituloNotas" runat="server" Text="Notas" />
<asp:TextBox ID="TxtNotas" runat="server" TextMode="MultiLine" />
</asp:Panel>
</form>
</body>
</html>
