<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenReubicacionCab" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<html>
<head runat="server"><title>Ordenes de reubicacion</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbOrdenReubicacion" runat="server" Text="Ordenes de reubicacion" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:TextBox ID="Ed_BuscarOrden" runat="server" />
<ww:jQueryDatePicker ID="da_FechaInicio" runat="server" />
<ww:jQueryDatePicker ID="da_FechaTermino" runat="server" />
<asp:DropDownList ID="cmbEstatus" runat="server">
<asp:ListItem Value="PENDIENTE" Text="PENDIENTE" />
<asp:ListItem Value="PROCESADA" Text="PROCESADA" />
<asp:ListItem Value="CANCELADA" Text="CANCELADA" />
<asp:ListItem Value="PENDING" Text="PENDING" />
<asp:ListItem Value="PROCESSED" Text="PROCESSED" />
<asp:ListItem Value="CANCELED" Text="CANCELED" />
<asp:ListItem Value="TODOS" Text="TODOS / ALL" />
</asp:DropDownList>
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" /><br />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nueva" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" OnClick="imgEdit_Click" />
<asp:ImageButton ID="imgPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Partidas" OnClick="imgPartidas_Click" />
<asp:ImageButton ID="imgEntradaInventario" runat="server" ImageUrl="images/blank.gif" AlternateText="Afectar inventario" OnClick="imgEntradaInventario_Click" />
<asp:ImageButton ID="img_BorrarPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Cancelar" OnClick="img_BorrarPartidas_Click" />
<asp:ImageButton ID="imgReporteReubicacion" runat="server" ImageUrl="images/blank.gif" AlternateText="Reporte" OnClick="imgReporteReubicacion_Click" />
<asp:ImageButton ID="imgMensaje" runat="server" ImageUrl="images/blank.gif" AlternateText="" /><br />
<asp:DataGrid ID="Gr_Cabecera" runat="server" AutoGenerateColumns="false" OnItemDataBound="Gr_Cabecera_ItemDataBound">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="ID_OrdenReubicacion" HeaderText="Orden" />
<asp:BoundColumn DataField="Id_Incidencia" HeaderText="Ticket" />
<asp:BoundColumn DataField="Estatus" HeaderText="Estatus" />
<asp:BoundColumn DataField="Almacen" HeaderText="No. almacen" />
<asp:BoundColumn DataField="DescripcionAlmacen" HeaderText="Almacen" />
<asp:BoundColumn DataField="Referencia" HeaderText="Referencia" />
<asp:BoundColumn DataField="Observaciones" HeaderText="Observaciones" />
<asp:BoundColumn DataField="EstatusOrden" HeaderText="Estatus" />
<asp:BoundColumn DataField="FechaAlta" HeaderText="Fecha" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
