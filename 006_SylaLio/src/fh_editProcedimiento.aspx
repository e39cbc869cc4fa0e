<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_editProcedimiento" %>
<html><body>
<form id="Form1" runat="server">
No. <asp:TextBox ID="txtIdProcedimiento" runat="server" ReadOnly="true" /><br />
Descripcion <asp:TextBox ID="txtDescripcion" runat="server" /><br />
Estatus <asp:DropDownList ID="cmbEstatus" runat="server" /><br />
Tipo <asp:DropDownList ID="cmbTipoProcedimiento" runat="server">
<asp:ListItem Value="E">Entradas</asp:ListItem><asp:ListItem Value="S">Salidas</asp:ListItem><asp:ListItem Value="P">Servicios</asp:ListItem>
</asp:DropDownList><br />
<asp:CheckBox ID="chkValidaPrioridad" runat="server" Text="Valida prioridad" />
<asp:CheckBox ID="chkValidaZona" runat="server" Text="Valida zona" />
<asp:CheckBox ID="chkFechaCalculada" runat="server" Text="Fecha de entrega calculada" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:ImageButton ID="imgDetalleProcedimiento" runat="server" ImageUrl="images/blank.gif" AlternateText="Procesos" /><br />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body></html>
