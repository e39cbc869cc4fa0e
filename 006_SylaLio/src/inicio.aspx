<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.InicioSesion" %>
<html>
<head runat="server"><title>Inicio de sesion</title></head>
<body>
<form id="form1" runat="server">
<asp:Panel ID="PnlContenedor" runat="server">
<asp:Panel ID="PnlContenidoTab" runat="server">
<asp:Label ID="lblTitulo" runat="server" Text="Inicio de sesion" /><br />
<asp:Label ID="lblAviso" runat="server" /><br />
<asp:Label ID="Label2" runat="server" Text="Usuario" /> <asp:TextBox ID="edUname" runat="server" /><br />
<asp:Label ID="lblPwd" runat="server" Text="Contrasena" /> <asp:TextBox ID="edPasswd" runat="server" TextMode="Password" /><br />
<asp:LinkButton ID="linkButton1" runat="server" />
<asp:ImageButton ID="imgAcceso" runat="server" ImageUrl="images/blank.gif" AlternateText="Entrar" /><br />
<asp:Label ID="lblRoll" runat="server" Text="Rol" /> <asp:DropDownList ID="cmbRoll" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbRoll_SelectedIndexChanged" /><br />
<asp:Label ID="lblNvoPwd" runat="server" Text="Nueva contrasena" Visible="false" /> <asp:TextBox ID="txtNvoPwd" runat="server" TextMode="Password" Visible="false" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" Visible="false" /><br />
<asp:Label ID="lblMensaje" runat="server" />
<asp:DropDownList ID="cmbMensajes" runat="server" Visible="false" />
</asp:Panel>
<asp:Panel ID="PnlPie" runat="server">
<asp:Label ID="lblFechaPwd" runat="server" Visible="false" />
<asp:Label ID="lblsg" runat="server" />
</asp:Panel>
</asp:Panel>
</form>
</body>
</html>
