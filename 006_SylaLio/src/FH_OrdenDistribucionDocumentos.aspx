<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenDistribucionDocumentos" %>
<html>
<head runat="server"><title>Documento de la orden de distribucion</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Documentos de la orden de distribucion" /> <asp:Label ID="lbOrdenDistribucionDoc" runat="server" /><br />
<asp:Label ID="lbTicket" runat="server" Text="Ticket" /> <asp:TextBox ID="txtTicket" runat="server" ReadOnly="true" />
<asp:Label ID="lbReferencia" runat="server" Text="Referencia" /> <asp:TextBox ID="txtReferencia" runat="server" /><br />
<asp:Label ID="lbDocumentos" runat="server" Text="Documentos" /> <asp:TextBox ID="txtDocumentos" runat="server" TextMode="MultiLine" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
