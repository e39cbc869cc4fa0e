<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_EscaneoBolsaCab" %>
<html>
<head runat="server"><title>Escaneo de bolsas</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Escaneo de bolsas" /><br />
<asp:Label ID="lbTicket" runat="server" Text="Ticket" /> <asp:TextBox ID="txtTicket" runat="server" /><br />
<asp:Label ID="lbBolsa" runat="server" Text="Bolsa" /> <asp:Label ID="lbBolsaDes" runat="server" Text="No. de bolsa" /> <asp:TextBox ID="txtBolsa" runat="server" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
