<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_RsltDetIncidencia" %>
<html>
<head runat="server"><title>Localizacion</title></head>
<body>
<form id="form1" runat="server">
</form>
</body>
</html>
