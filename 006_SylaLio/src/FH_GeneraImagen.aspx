<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_GeneraImagen" %>
<form id="form1" runat="server"></form>
