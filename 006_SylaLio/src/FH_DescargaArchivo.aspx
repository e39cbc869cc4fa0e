<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_DescargaArchivo" %>
<html><head runat="server"><title>Descarga</title></head><body><form id="form1" runat="server"></form></body></html>
