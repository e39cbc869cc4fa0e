<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenEntradaRespaldar" %>
<html>
<head runat="server"><title>Respaldar ordenes de entrada</title></head>
<body>
<form id="Form1" runat="server">
Respaldar y limpiar ordenes de entrada<br />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Respaldar" OnClick="imgGuarda_Click" />
</form>
</body>
</html>
