<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_Modulo" %>
<html><body>
<form id="Form1" runat="server">
No. <asp:TextBox ID="txtIdModulo" runat="server" ReadOnly="true" /><br />
Nombre <asp:TextBox ID="txtNombreModulo" runat="server" /><br />
Descripcion <asp:TextBox ID="txtDescripcionModulo" runat="server" /><br />
Estatus <asp:DropDownList ID="cmbEstatus" runat="server">
<asp:ListItem Value="1">ACTIVO</asp:ListItem><asp:ListItem Value="2">INACTIVO</asp:ListItem>
</asp:DropDownList><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" /><br />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body></html>
