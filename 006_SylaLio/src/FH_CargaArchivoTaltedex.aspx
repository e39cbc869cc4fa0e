<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CargaArchivoTaltedex" %>
<html>
<head runat="server"><title>Carga de archivo de entrada</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Carga de archivo de entrada" /><br />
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
