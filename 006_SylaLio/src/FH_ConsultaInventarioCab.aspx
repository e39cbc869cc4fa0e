<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_ConsultaInventarioCab" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<%@ Register Assembly="DropDownCheckList" Namespace="UNLV.IAP.WebControls" TagPrefix="ddcl" %>
<html>
<head runat="server"><title>Consulta de inventario</title></head>
<body>
<form id="frmConsultaInvCab" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Inventario" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:Label ID="lbWareHouse" runat="server" Text="Almacen" />
<ddcl:DropDownCheckList ID="cmbAlmacen" runat="server" OnSelectedIndexChanged="cmbAlmacen_SelectedIndexChanged" />
<asp:Label ID="lbPartItem" runat="server" Text="Producto" />
<asp:TextBox ID="ed_Producto" runat="server" />
<asp:ImageButton ID="imgBusca" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBusca_Click" />
<asp:ImageButton ID="imgCatProducto" runat="server" ImageUrl="images/blank.gif" AlternateText="Productos" OnClick="imgCatProducto_Click" />
<asp:DropDownList ID="cmbProducto" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbProducto_SelectedIndexChanged" /><br />
<asp:ImageButton ID="imgConsultar" runat="server" ImageUrl="images/blank.gif" AlternateText="Detalle" OnClick="imgConsultar_Click" />
<asp:ImageButton ID="imgRefrescar" runat="server" ImageUrl="images/blank.gif" AlternateText="Limpiar" OnClick="imgRefrescar_Click" />
<asp:ImageButton ID="imgImprime" runat="server" ImageUrl="images/blank.gif" AlternateText="Imprimir" OnClick="imgImprime_Click" />
<asp:ImageButton ID="imgExcel" runat="server" ImageUrl="images/blank.gif" AlternateText="Excel" OnClick="imgExcel_Click" />
<asp:Label ID="Label1" runat="server" /><br />
<asp:DataGrid ID="Gr_Cabecera" runat="server" AutoGenerateColumns="false" OnItemDataBound="Gr_Cabecera_ItemDataBound">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="Depot" HeaderText="Almacen" />
<asp:BoundColumn DataField="ClaveProducto" HeaderText="Producto" />
<asp:BoundColumn DataField="Descripcion" HeaderText="Descripcion" />
<asp:BoundColumn DataField="Existencia" HeaderText="Existencia" />
<asp:BoundColumn DataField="Almacen" HeaderText="No. almacen" />
<asp:BoundColumn DataField="Comprometido" HeaderText="Comprometido" />
<asp:BoundColumn DataField="Disponible" HeaderText="Disponible" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
