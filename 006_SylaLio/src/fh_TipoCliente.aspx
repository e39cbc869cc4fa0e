<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_TipoCliente" %>
<html>
<head runat="server"><title>Tipo de cliente</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Tipo de cliente" />
<br />
<asp:Label ID="lbTipoCliente" runat="server" Text="Tipo de cliente" />
<br />
<asp:Label ID="lbClave" runat="server" Text="Clave" />
<asp:TextBox ID="txtTipoCte" runat="server" />
<asp:ImageButton ID="btnBuscaCte" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<br />
<asp:Label ID="lbDescripcion" runat="server" Text="Descripcion" />
<asp:TextBox ID="txtDescripcion" runat="server" />
<br />
<asp:TextBox ID="txtNoCte" runat="server" Visible="false" />
<asp:TextBox ID="txtRazonSocial" runat="server" Visible="false" />
<asp:Label ID="lblMensaje" runat="server" Text="" />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
