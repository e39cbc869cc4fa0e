<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_RegistraAviso" %>
<html>
<head runat="server"><title>Registrar aviso</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Registrar aviso" /><br />
<asp:Label ID="Label1" runat="server" Text="Ticket" />
<asp:TextBox ID="txtTicket" runat="server" ReadOnly="true" /><br />
<asp:Label ID="Label2" runat="server" Text="No. de bolsa" />
<asp:TextBox ID="txtNoBolsa" runat="server" /><br />
<asp:Label ID="Label3" runat="server" Text="No. de OS" />
<asp:TextBox ID="txtNoOS" runat="server" /><br />
<asp:Label ID="Label5" runat="server" Text="Contacto" />
<asp:TextBox ID="txtContacto" runat="server" /><br />
<asp:Label ID="Label4" runat="server" Text="Estatus" />
<asp:DropDownList ID="cboEstatus" runat="server" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresa_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
</form>
</body>
</html>
