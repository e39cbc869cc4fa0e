<%@ Page Language="C#" AutoEventWireup="true" Culture="es-MX" Inherits="SylaLio.FH_RPT_Facturacion" %>
<html>
<head runat="server"><title>Facturacion</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" /><br />
<asp:DataGrid ID="GrResultado" runat="server" />
</form>
</body>
</html>
