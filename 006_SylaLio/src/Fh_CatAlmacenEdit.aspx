<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CatAlmacenEdit" %>
<html>
<head runat="server"><title>Almacen</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Almacen" /><br />
<asp:Label ID="lbAlmacen" runat="server" Text="Almacen" /><br />
<asp:Label ID="lbClave" runat="server" Text="Clave" /> <asp:TextBox ID="txtAlmacen" runat="server" /><br />
<asp:Label ID="lbDescripcion" runat="server" Text="Descripcion" /> <asp:TextBox ID="txtDescripcion" runat="server" /><br />
<asp:Label ID="lbCalle" runat="server" Text="Calle" /> <asp:TextBox ID="txtCalle" runat="server" /><br />
<asp:Label ID="lbColonia" runat="server" Text="Colonia" /> <asp:TextBox ID="txtColonia" runat="server" /><br />
<asp:Label ID="lbCiudad" runat="server" Text="Ciudad" /> <asp:TextBox ID="txtCiudad" runat="server" /><br />
<asp:Label ID="lbCp" runat="server" Text="C.P." /> <asp:TextBox ID="txtCp" runat="server" /><br />
<asp:Label ID="lbTelefono" runat="server" Text="Telefono" /> <asp:TextBox ID="txtTelefono" runat="server" /><br />
<asp:Label ID="lbDiferencia" runat="server" Text="Diferencia horaria" /> <asp:TextBox ID="txtDiferencia" runat="server" /><br />
<asp:Label ID="lbDgi" runat="server" Text="DGI" /> <asp:CheckBox ID="chkdgi" runat="server" OnCheckedChanged="chkdgi_CheckedChanged" /><br />
<asp:Label ID="lbColeccion" runat="server" Text="Coleccion" /> <asp:TextBox ID="txtColeccion" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
