<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_CancelaRMA" %>
<html>
<head runat="server"><title>Cancelar RMA</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Cancelar RMA" /><br />
<asp:Label ID="lbIncidencia" runat="server" Text="Ticket" />
<asp:Label ID="lbId" runat="server" Text="Id" />
<asp:TextBox ID="TXT_Id" runat="server" ReadOnly="true" />
<asp:Label ID="Label1" runat="server" Text="RMA" />
<asp:TextBox ID="txtOrden" runat="server" ReadOnly="true" /><br />
<asp:Label ID="lbMotivo" runat="server" Text="Motivo" />
<asp:TextBox ID="TXT_Motivo" runat="server" TextMode="MultiLine" />
<asp:Label ID="lbFecha_Anterior" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
