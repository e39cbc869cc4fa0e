<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_InventarioFinal" %>
<html>
<head runat="server"><title>Inventario final</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
