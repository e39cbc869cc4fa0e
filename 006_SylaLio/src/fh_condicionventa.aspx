<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_condicionventa" %>
<html>
<head runat="server"><title>Condicion de venta</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Condicion de venta" />
<br />
<asp:Label ID="lbCondicionesVenta" runat="server" Text="Condiciones de venta" />
<br />
<asp:Label ID="lbClave" runat="server" Text="Clave" />
<asp:TextBox ID="txtNoCondicionVta" runat="server" />
<asp:ImageButton ID="btnBuscaCte" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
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
