<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CopiaRoll" %>
<html><body>
<form id="Form1" runat="server">
<asp:Label ID="lblTitulo" runat="server" /><br />
Rol actual <asp:TextBox ID="ed_RolActual" runat="server" ReadOnly="true" /> <asp:Label ID="lblIDRoll" runat="server" /><br />
Cuenta actual <asp:TextBox ID="ed_EntidadActual" runat="server" ReadOnly="true" /> <asp:Label ID="lblEntidadActual" runat="server" /><br />
Nuevo rol <asp:TextBox ID="ed_NuevoRoll" runat="server" /><br />
Nueva cuenta <asp:DropDownList ID="cmbNuevaEntidad" runat="server" /><br />
Nivel <asp:DropDownList ID="cmbJerarquia" runat="server" /><br />
Estatus <asp:DropDownList ID="cmbEstatus" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" /><br />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body></html>
