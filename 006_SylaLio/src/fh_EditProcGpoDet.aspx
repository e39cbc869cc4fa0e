<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_EditProcGpoDet" %>
<html><body>
<form id="Form1" runat="server">
Grupo <asp:Label ID="lblIdGrupo" runat="server" /><br />
No. <asp:TextBox ID="txtIdProcesoGrupoDetalle" runat="server" ReadOnly="true" /> <asp:TextBox ID="txtIdGrupo" runat="server" ReadOnly="true" /><br />
Proceso <asp:DropDownList ID="cmbProceso" runat="server" Enabled="false" /><br />
Tiempo de atencion <asp:TextBox ID="txtTiempoAtencion" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" /><br />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body></html>
