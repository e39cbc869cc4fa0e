<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_editaProceso" %>
<html><body>
<form id="Form1" runat="server">
No. <asp:TextBox ID="txtIdProceso" runat="server" ReadOnly="true" /><br />
Descripcion <asp:TextBox ID="txtDescripcion" runat="server" /><br />
Estatus <asp:DropDownList ID="cmbEstatus" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" /><br />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body></html>
