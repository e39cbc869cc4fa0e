<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_GraficaMetrica" %>
<form id="Form1" runat="server"></form>
