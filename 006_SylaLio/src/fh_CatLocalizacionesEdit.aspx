<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_CatLocalizacionesEdit" %>
<html>
<head runat="server"><title>Localizacion</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Localizacion" /><br />
<asp:Label ID="lbLocalizacion" runat="server" Text="Localizacion" />
<asp:ImageButton ID="btnBuscaCte" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" /><br />
<asp:Label ID="lbAlmacen" runat="server" Text="Almacen" /> <asp:DropDownList ID="Cbo_Almacen" runat="server" /><br />
<asp:Label ID="lbDescripcionAlma" runat="server" Text="Descripcion del almacen" /> <asp:TextBox ID="TXT_DesAlma" runat="server" ReadOnly="true" /><br />
<asp:Label ID="lbLocalizacion2" runat="server" Text="Localizacion" /> <asp:TextBox ID="TXT_Localizacion" runat="server" /><br />
<asp:Label ID="lbDesLocali" runat="server" Text="Descripcion" /> <asp:TextBox ID="TXT_DesLocali" runat="server" /><br />
<asp:Label ID="lbPiso" runat="server" Text="Piso" /> <asp:TextBox ID="TXT_Piso" runat="server" /><br />
<asp:Label ID="lbPasillo" runat="server" Text="Pasillo" /> <asp:TextBox ID="TXT_Pasillo" runat="server" /><br />
<asp:Label ID="lbstatus" runat="server" Text="Estatus" />
<asp:DropDownList ID="Cbo_Status" runat="server"><asp:ListItem Value="1" Text="Activo" /><asp:ListItem Value="0" Text="Inactivo" /></asp:DropDownList><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
