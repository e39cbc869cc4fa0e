<%@ Page Language="C#" AutoEventWireup="true" Culture="es-MX" Inherits="SylaLio.GeneraARchivo" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="cr" %>
<html>
<head runat="server"><title>Metricas</title></head>
<body><form id="form1" runat="server"><cr:CrystalReportViewer ID="crvMetricaDet" runat="server" /></form></body>
</html>
