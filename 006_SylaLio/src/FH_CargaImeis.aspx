<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CargaImeis" %>
<html>
<head runat="server"><title>Carga de IMEIs</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Carga de IMEIs" /><br />
<asp:FileUpload ID="fuEntrada" runat="server" />
<asp:Label ID="lblProductos" runat="server" />
<asp:CheckBox ID="chkAfectaInventario" runat="server" Text="Afecta inventario" /><br />
<asp:DropDownList ID="cmbClienteGrupo" runat="server" />
<asp:RadioButtonList ID="rbTipoIme" runat="server"><asp:ListItem Value="0" Text="Swap" Selected="True" /><asp:ListItem Value="1" Text="DOA" /><asp:ListItem Value="2" Text="Recolecciones" /><asp:ListItem Value="3" Text="Stock" /><asp:ListItem Value="4" Text="Accesorios" /></asp:RadioButtonList>
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:ImageButton ID="imgMuestraError" runat="server" ImageUrl="images/blank.gif" AlternateText="Bitácora" OnClick="imgMuestraError_Click" />
<asp:HyperLink ID="hlnkArchivoProc" runat="server" />
<asp:Label ID="lbMensaje" runat="server" />
</form>
</body>
</html>
