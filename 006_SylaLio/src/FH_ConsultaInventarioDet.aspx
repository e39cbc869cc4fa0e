<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_ConsultaInventarioDet" %>
<html>
<head runat="server"><title>Detalle de inventario</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Disponible" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:Label ID="lblPartInfo" runat="server" Text="Producto" />
<asp:Label ID="lblAlmacen" runat="server" />
<asp:ImageButton ID="imgImprime" runat="server" ImageUrl="images/blank.gif" AlternateText="Imprimir" OnClick="imgImprime_Click" />
<asp:ImageButton ID="imgExcel" runat="server" ImageUrl="images/blank.gif" AlternateText="Excel" OnClick="imgExcel_Click" /><br />
<asp:DataGrid ID="Gr_Parte" runat="server" OnItemDataBound="Gr_Parte_ItemDataBound" OnSelectedIndexChanged="Gr_Parte_SelectedIndexChanged" /><br />
<asp:Label ID="lb_Disponible" runat="server" Text="Disponible" />
<asp:DataGrid ID="gr_Disponible" runat="server" /><br />
<asp:Label ID="lblRecividos" runat="server" Text="Recibidos" />
<asp:DataGrid ID="gr_Receive" runat="server" OnItemDataBound="gr_Receive_ItemDataBound" /><br />
<asp:Label ID="lbOut" runat="server" Text="Salidas" />
<asp:DataGrid ID="gr_out" runat="server" OnSelectedIndexChanged="gr__SelectedIndexChanged" /><br />
<asp:Label ID="lblEsperado" runat="server" Text="Esperados" />
<asp:DataGrid ID="gr_Pendientes" runat="server" OnItemDataBound="gr_Pendientes_ItemDataBound" /><br />
<asp:Label ID="lbApartado" runat="server" Text="Apartados" />
<asp:DataGrid ID="gr_Apartado" runat="server" />
</form>
</body>
</html>
