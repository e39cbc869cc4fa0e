<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenReubicacionCabEdit" %>
<html>
<head runat="server"><title>Orden de reubicacion</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Orden de reubicacion" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:Label ID="lbReubicacion" runat="server" />
<asp:Label ID="lbIncidencia" runat="server" Text="Ticket" />
<asp:TextBox ID="txtIncidencia" runat="server" /><br />
<asp:Label ID="lbAlmacen" runat="server" Text="Almacen" />
<asp:DropDownList ID="cmbAlmacen" runat="server" /><br />
<asp:Label ID="lbReferencia" runat="server" Text="Referencia" />
<asp:TextBox ID="txtReferecia" runat="server" /><br />
<asp:Label ID="lbObservaciones" runat="server" Text="Observaciones" />
<asp:TextBox ID="txtObservaciones" runat="server" TextMode="MultiLine" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:ImageButton ID="imgPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Partidas" OnClick="imgPartidas_Click" />
</form>
</body>
</html>
