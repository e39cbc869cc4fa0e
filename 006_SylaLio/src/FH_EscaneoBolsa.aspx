<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_EscaneoBolsa" %>
<html>
<head runat="server"><title>Cierre por bolsa</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Cierre por bolsa" /><br />
<asp:Label ID="Label1" runat="server" Text="No. de bolsa" /> <asp:TextBox ID="TxtNoBolsa" runat="server" AutoPostBack="true" OnTextChanged="TxtNoBolsa_TextChanged" /><br />
<asp:Label ID="LblError" runat="server" />
</form>
</body>
</html>
