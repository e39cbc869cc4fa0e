<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CargaArchivoSalidasCalranex" %>
<html>
<head runat="server"><title>Carga de salidas Calranex</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Carga de salidas Calranex" /><br />
<asp:FileUpload ID="fuEntrada" runat="server" />
<asp:Label ID="lblProductos" runat="server" />
<asp:CheckBox ID="chkAfectaInventario" runat="server" Text="Afecta inventario" />
<asp:CheckBox ID="chkPrecios" runat="server" Visible="false" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:ImageButton ID="imgMuestraError" runat="server" ImageUrl="images/blank.gif" AlternateText="Bitácora" OnClick="imgMuestraError_Click" />
<asp:HyperLink ID="hlnkArchivoProc" runat="server" />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body>
</html>
