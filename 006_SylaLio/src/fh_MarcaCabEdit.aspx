<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_MarcaCabEdit" %>
<html>
<head runat="server"><title>Marca</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Marca" />
<br />
<asp:Label ID="lbMarcaTit" runat="server" Text="Marca" />
<br />
<asp:Label ID="lbMarcaID" runat="server" Text="Clave" />
<asp:TextBox ID="txtIdMarca" runat="server" ReadOnly="true" />
<br />
<asp:Label ID="lbFabricante" runat="server" Text="Fabricante" />
<asp:DropDownList ID="cmbFabricante" runat="server" /><br />
<asp:Label ID="lbDescripcion" runat="server" Text="Descripcion" />
<asp:TextBox ID="txtDescripcion" runat="server" />
<br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresa_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
</form>
</body>
</html>
