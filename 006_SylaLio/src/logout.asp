<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.logout" %>
<html><body><form id="Form1" runat="server"></form></body></html>
