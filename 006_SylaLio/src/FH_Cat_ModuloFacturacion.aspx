<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Cat_ModuloFacturacion" %>
<html>
<head runat="server"><title>Modulo de facturacion</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
