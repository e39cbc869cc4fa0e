<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_EditProcesoGrupo" %>
<html><body>
<form id="Form1" runat="server">
No. <asp:TextBox ID="txtIdGrupo" runat="server" ReadOnly="true" /><br />
Cliente <asp:TextBox ID="txtPersona" runat="server" ReadOnly="true" /><br />
Procedimiento <asp:DropDownList ID="cmbProcedimiento" runat="server" /><br />
Descripcion <asp:TextBox ID="txtDescripcion" runat="server" /><br />
Zona <asp:TextBox ID="txtZona" runat="server" /><br />
Prioridad <asp:DropDownList ID="cmbPrioridades" runat="server" /><br />
Secuencia <asp:TextBox ID="txtSecuencia" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" /><br />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body></html>
