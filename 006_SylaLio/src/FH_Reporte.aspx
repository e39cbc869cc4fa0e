<%@ Page Language="C#" AutoEventWireup="true" Culture="es-MX" Inherits="SylaLio.FH_Reporte" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="cr" %>
<html>
<head runat="server"><title>Reporte</title></head>
<body><form id="form1" runat="server"><cr:CrystalReportViewer ID="Crv_Cab" runat="server" /></form></body>
</html>
