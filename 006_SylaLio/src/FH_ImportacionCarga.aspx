<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_ImportacionCarga" %>
<html>
<head runat="server"><title>Importación de pedidos</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Importación de pedidos" /><br />
<asp:RadioButtonList ID="rbArchivo" runat="server"><asp:ListItem Value="0" Text="Pedidos" Selected="True" /><asp:ListItem Value="1" Text="Partidas" /><asp:ListItem Value="2" Text="Actualización de precios" /></asp:RadioButtonList>
<asp:Label ID="lblAlmacen" runat="server" Text="Almacén" /> <asp:DropDownList ID="cboAlmacen" runat="server" /><br />
<asp:Label ID="lbCliente" runat="server" Text="Cliente" /> <asp:DropDownList ID="cboCliente" runat="server" /><br />
<asp:Label ID="lbReferencia" runat="server" Text="Referencia" /> <asp:TextBox ID="txtReferencia" runat="server" /><br />
<asp:FileUpload ID="fuEntrada" runat="server" />
<asp:Label ID="lblProductos" runat="server" />
<asp:CheckBox ID="chkAfectaInventario" runat="server" Text="Afecta inventario" /><br />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:ImageButton ID="imgMuestraError" runat="server" ImageUrl="images/blank.gif" AlternateText="Bitácora" OnClick="imgMuestraError_Click" />
<asp:HyperLink ID="hlnkArchivoProc" runat="server" />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body>
</html>
