<%@ Page Language="C#" AutoEventWireup="true" Inherits="BrataTo.FH_OrdenSalida" %>
<%@ Register Assembly="TMSWebControls" Namespace="TMSWebControls" TagPrefix="tms" %>
<html>
<head><title>Orden de salida</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" /> <asp:Label ID="lbMensaje" runat="server" ForeColor="Red" /><br />
<asp:Label ID="label5" runat="server" Text="Buscar orden" /> <asp:TextBox ID="Ed_BuscarOrden" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="../images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="../images/blank.gif" AlternateText="Todas" /><br />
<asp:Label ID="label1" runat="server" Text="Orden" /> <asp:TextBox ID="Ed_Orden" runat="server" />
<asp:Label ID="label6" runat="server" Text="Servicio" /> <asp:DropDownList ID="cmbProcedimiento" runat="server" />
<asp:Label ID="label3" runat="server" Text="Estatus" /> <asp:DropDownList ID="cmbEstatus" runat="server" />
<asp:Label ID="label7" runat="server" Text="Entrega" /> <tms:DatePicker ID="da_FechaEntrega" runat="server" /> <asp:TextBox ID="Ed_FechaSolEnt" runat="server" />
<asp:ImageButton ID="imgGuardaCabecera" runat="server" ImageUrl="../images/blank.gif" AlternateText="Guardar orden" /><br />
<asp:DataGrid ID="Gr_Cabecera" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20">
<Columns>
<asp:BoundColumn DataField="Osa_Orden" HeaderText="Orden" />
<asp:BoundColumn DataField="Id_Procedimiento" HeaderText="Id servicio" />
<asp:BoundColumn DataField="Id_Estatus" HeaderText="Id estatus" />
<asp:BoundColumn DataField="Procedimiento" HeaderText="Servicio" />
<asp:BoundColumn DataField="Estatus" HeaderText="Estatus" />
<asp:BoundColumn DataField="Fecha" HeaderText="Fecha" />
<asp:BoundColumn DataField="FechaSolEntrega" HeaderText="Entrega" />
<asp:ButtonColumn CommandName="Select" Text="Elegir" />
</Columns>
</asp:DataGrid>
<asp:Label ID="lbProducto" runat="server" Text="Producto" Visible="false" /> <asp:TextBox ID="Ed_Producto" runat="server" Visible="false" />
<asp:ImageButton ID="ImgbuscaProd" runat="server" ImageUrl="../images/blank.gif" AlternateText="Buscar producto" Visible="false" />
<asp:DropDownList ID="cmbProducto" runat="server" Visible="false" AutoPostBack="true" OnSelectedIndexChanged="cmbProducto_SelectedIndexChanged" />
<asp:Label ID="lbEstatus" runat="server" Text="Estatus" Visible="false" /> <asp:DropDownList ID="cmbEstatusDetalle" runat="server" Visible="false" />
<asp:Label ID="lbCantidad" runat="server" Text="Cantidad" Visible="false" /> <asp:TextBox ID="Ed_Cantidad" runat="server" Visible="false" />
<asp:ImageButton ID="imgGuardaDetalle" runat="server" ImageUrl="../images/blank.gif" AlternateText="Guardar partida" Visible="false" /><br />
<asp:Label ID="lbBuscarProducto" runat="server" Text="Buscar producto" Visible="false" /> <asp:TextBox ID="Ed_BuscarProducto" runat="server" Visible="false" />
<asp:ImageButton ID="imgBuscarProducto" runat="server" ImageUrl="../images/blank.gif" AlternateText="Buscar" Visible="false" />
<asp:ImageButton ID="imgMuestraTodoDetalle" runat="server" ImageUrl="../images/blank.gif" AlternateText="Todas" Visible="false" /><br />
<asp:DataGrid ID="Gr_Detalle" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20">
<Columns>
<asp:BoundColumn DataField="ClaveProducto" HeaderText="Producto" />
<asp:BoundColumn DataField="Id_Estatus" HeaderText="Id estatus" />
<asp:BoundColumn DataField="Descripcion" HeaderText="Descripcion" />
<asp:BoundColumn DataField="Cantidad" HeaderText="Cantidad" />
<asp:ButtonColumn CommandName="Select" Text="Elegir" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
