<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_EntradaClientes" %>
<html>
<head runat="server"><title>Entrada de clientes</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Entrada de clientes" /><br />
<asp:FileUpload ID="fuEntrada" runat="server" />
<asp:Label ID="lblProductos" runat="server" />
<asp:CheckBox ID="chkAfectaInventario" runat="server" Text="Afecta inventario" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:ImageButton ID="imgMuestraError" runat="server" ImageUrl="images/blank.gif" AlternateText="Bitácora" />
<asp:HyperLink ID="hlnkArchivoProc" runat="server" />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body>
</html>
