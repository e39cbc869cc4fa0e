<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenReubicacionDetEdit" %>
<html>
<head runat="server"><title>Partidas de la orden de reubicacion</title></head>
<body>
<form id="Form1" runat="server">
<asp:DataGrid ID="Gr_Detalle" runat="server" />
</form>
</body>
</html>
