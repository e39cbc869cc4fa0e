<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Cat_TipoCajaCabEdit" %>
<html>
<head id="Head1" runat="server"><title>Tipo de caja</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<asp:Label ID="lblTitulo" runat="server" Text="Tipo de caja" />
<br />
<asp:Label ID="lbTipoCaja" runat="server" Text="Tipo de caja" />
<br />
<asp:Label ID="LblID_TipoCaja" runat="server" Text="Clave" />
<asp:TextBox ID="TxtID_TipoCaja" runat="server" ReadOnly="true" />
<br />
<asp:Label ID="LblTc_Descripcion" runat="server" Text="Descripcion" />
<asp:TextBox ID="TxtTc_Descripcion" runat="server" />
<br />
<asp:Label ID="LblTc_Alto" runat="server" Text="Alto" />
<asp:TextBox ID="TxtTc_Alto" runat="server" />
<br />
<asp:Label ID="LblTc_Largo" runat="server" Text="Largo" />
<asp:TextBox ID="TxtTc_Largo" runat="server" />
<br />
<asp:Label ID="LblTc_Ancho" runat="server" Text="Ancho" />
<asp:TextBox ID="TxtTc_Ancho" runat="server" />
<br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresa_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</ContentTemplate></asp:UpdatePanel>
</form>
</body>
</html>
