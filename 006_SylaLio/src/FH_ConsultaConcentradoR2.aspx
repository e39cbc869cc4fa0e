<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.ConsultaConcentradoR2" %>
<html>
<head runat="server"><title>Concentrado de servicios</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" />
<asp:ImageButton ID="ImExcel" runat="server" ImageUrl="images/blank.gif" AlternateText="Excel" /><br />
<asp:DataGrid ID="GrResultado" runat="server" />
<asp:Button ID="button1" runat="server" Visible="false" />
<asp:Button ID="button2" runat="server" Visible="false" />
</form>
</body>
</html>
