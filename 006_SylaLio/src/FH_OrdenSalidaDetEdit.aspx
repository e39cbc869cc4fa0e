<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenSalidaDetEdit" %>
<html>
<head><title>Partida de salida</title></head>
<body>
<form id="FORM1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Partida del ticket" /><br />
<asp:TextBox ID="Ed_Producto" runat="server" />
<asp:ImageButton ID="ImgbuscaProd" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar producto" />
<asp:ImageButton ID="imgCatProductos" runat="server" ImageUrl="images/blank.gif" AlternateText="Catalogo" />
<asp:DropDownList ID="cmbProducto" runat="server" AutoPostBack="true" />
<asp:Label ID="lblProducto" runat="server" /><br />
<asp:Label ID="LbSolicitada" runat="server" Text="Solicitada" /> <asp:TextBox ID="Ed_Cantidad" runat="server" />
<asp:Label ID="LbApartada" runat="server" Text="Apartada" /> <asp:TextBox ID="Ed_PartidaApartado" runat="server" />
<asp:Label ID="LbCompra" runat="server" Text="Compra" /> <asp:TextBox ID="Ed_Compra" runat="server" />
<asp:TextBox ID="Ed_IdOrdenCompra" runat="server" ReadOnly="true" /><br />
<asp:Label ID="lbExistencia" runat="server" Text="Existencia" /> <asp:TextBox ID="Ed_Existencia" runat="server" ReadOnly="true" />
<asp:Label ID="LbDisponible" runat="server" Text="Disponible" /> <asp:TextBox ID="Ed_Disponible" runat="server" ReadOnly="true" />
<asp:Label ID="LbApartado" runat="server" Text="Apartado" /> <asp:TextBox ID="Ed_Apartado" runat="server" ReadOnly="true" /><br />
<asp:Label ID="LbTipoCambio" runat="server" Text="Tipo de cambio" /> <asp:TextBox ID="Ed_TipoCambio" runat="server" />
<asp:Label ID="LbCostoUnitario" runat="server" Text="Costo unitario" /> <asp:TextBox ID="Ed_Costo" runat="server" />
<asp:Label ID="LbSerieFabrica" runat="server" Text="Serie" /> <asp:TextBox ID="Ed_Serie" runat="server" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:LinkButton ID="linkButton1" runat="server" Visible="false" /> <asp:LinkButton ID="linkButton2" runat="server" Visible="false" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
