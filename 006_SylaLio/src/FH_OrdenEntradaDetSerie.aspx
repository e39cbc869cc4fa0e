<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenEntradaDetSerie" %>
<html>
<head runat="server"><title>Series de la partida</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" /><br />
<asp:DataGrid ID="Gr_Detalle" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:BoundColumn DataField="Serie" HeaderText="Serie" />
<asp:BoundColumn DataField="Job" HeaderText="Job" />
<asp:ButtonColumn CommandName="Select" Text="Editar" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
