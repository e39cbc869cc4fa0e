<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_EditaUsuarioRol" %>
<html><body>
<form id="Form1" runat="server">
No. <asp:TextBox ID="txtRolNo" runat="server" ReadOnly="true" /><br />
Rol <asp:TextBox ID="txtDescripcionRol" runat="server" /><br />
Estatus <asp:DropDownList ID="cmbEstatus" runat="server">
<asp:ListItem Value="">Seleccione</asp:ListItem><asp:ListItem Value="1">ACTIVO</asp:ListItem><asp:ListItem Value="2">INACTIVO</asp:ListItem>
</asp:DropDownList><br />
Nivel <asp:DropDownList ID="cboNivel" runat="server" /><br />
Cuenta <asp:DropDownList ID="cmbEntidad" runat="server" /><br />
<asp:ImageButton ID="ImageButton1" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" /><br />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body></html>
