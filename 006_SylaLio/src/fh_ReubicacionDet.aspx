<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_ReubicacionDet" %>
<html>
<head runat="server"><title>Detalle de reubicación</title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
