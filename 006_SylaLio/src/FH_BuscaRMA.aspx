<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_BuscaRMA" %>
<html>
<head runat="server"><title>Copiar RMA</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Copiar RMA" /><br />
<asp:Label ID="lbIngresar" runat="server" Text="RMA" />
<asp:TextBox ID="TxtBoxBuscaRMA" runat="server" />
<asp:ImageButton ID="imgCopiaRMA" runat="server" ImageUrl="images/blank.gif" AlternateText="Copiar" OnClick="imgCopiaRMA_Click" />
</form>
</body>
</html>
