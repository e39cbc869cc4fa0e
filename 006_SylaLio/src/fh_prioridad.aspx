<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_Prioridad" %>
<html>
<head runat="server"><title>Prioridad</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Prioridad" />
<br />
<asp:Label ID="lbPrioridad" runat="server" Text="Prioridad" />
<br />
<asp:Label ID="lbClave" runat="server" Text="Clave" />
<asp:TextBox ID="txtNoCondicionVta" runat="server" />
<br />
<asp:Label ID="lbDescripcion" runat="server" Text="Descripcion" />
<asp:TextBox ID="txtDescripcionCondVta" runat="server" />
<br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
