<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_InventarioKit" %>
<html>
<head runat="server"><title>Ubicaciones del kit</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Ubicaciones" /><br />
<asp:DataGrid ID="Gr_Kit" runat="server" />
</form>
</body>
</html>
