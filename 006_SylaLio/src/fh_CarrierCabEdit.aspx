<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CarrierCabEdit" %>
<html>
<head runat="server"><title>Transportista</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Transportista" />
<br />
<asp:Label ID="lbPrioridad" runat="server" Text="Transportista" />
<br />
<asp:Label ID="lbClave" runat="server" Text="Clave" />
<asp:TextBox ID="txtNoCondicionVta" runat="server" />
<br />
<asp:Label ID="lbDescripcion" runat="server" Text="Descripcion" />
<asp:TextBox ID="txtDescripcionCondVta" runat="server" />
<br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click1" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click1" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
