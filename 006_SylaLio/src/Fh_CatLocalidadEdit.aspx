<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CatLocalidadEdit" %>
<html>
<head runat="server"><title>Localidad</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Localidad" /><br />
<asp:Label ID="lbLocalidad" runat="server" Text="Localidad" /><br />
<asp:Label ID="lbAlmacen" runat="server" Text="Almacen" /> <asp:DropDownList ID="cboAlmacen" runat="server" /><br />
<asp:Label ID="lbLocalidades" runat="server" Text="Localidad" /> <asp:TextBox ID="txtLocalidad" runat="server" /><br />
<asp:Label ID="LblGrupo" runat="server" Text="Grupo" Visible="false" /> <asp:TextBox ID="TxtGrupo" runat="server" Visible="false" /><br />
<asp:RadioButtonList ID="RbStatus" runat="server" RepeatDirection="Horizontal">
<asp:ListItem Value="1" Text="Activo" Selected="True" /><asp:ListItem Value="0" Text="Inactivo" />
</asp:RadioButtonList>
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click1" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click1" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
