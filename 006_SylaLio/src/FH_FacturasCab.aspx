<%@ Page Language="C#" AutoEventWireup="true" Culture="es-MX" Inherits="SylaLio.FH_FacturasCab" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<%@ Register Assembly="CrystalDecisions" Namespace="CrystalDecisions.Web" TagPrefix="cr" %>
<html>
<head runat="server"><title>Facturas</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Facturas" /><br />
<asp:Label ID="lblCuenta" runat="server" /> <asp:Label ID="lblOrdenDistribucion" runat="server" /> <asp:Label ID="lblIdOrdenDistribucion" runat="server" />
<asp:Label ID="lblTicket" runat="server" /> <asp:Label ID="lblStatus" runat="server" /> <asp:Label ID="lblIDCarrier" runat="server" />
Orden <asp:TextBox ID="Ed_BuscarOrden" runat="server" />
Del <ww:jQueryDatePicker ID="da_FechaInicio" runat="server" /> al <ww:jQueryDatePicker ID="da_FechaTermino" runat="server" />
<asp:Label ID="lblEstatus" runat="server" Text="Estatus" /> <asp:DropDownList ID="cboEstatus" runat="server" />
<asp:DropDownList ID="DropDownList1" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" />
<asp:ImageButton ID="imgVerTodos" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" /><br />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" OnClick="imgEdit_Click" />
<asp:ImageButton ID="imgPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Partidas" OnClick="imgPartidas_Click" />
<asp:ImageButton ID="imgImprime" runat="server" ImageUrl="images/blank.gif" AlternateText="Imprimir" OnClick="imgImprime_Click" />
<asp:Label ID="Label1" runat="server" Text="Guia" /> <asp:TextBox ID="txtGuia" runat="server" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar guia" OnClick="imgGuardar_Click" />
<asp:DataGrid ID="Gr_Cabecera" runat="server" AutoGenerateColumns="false">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="Pedido" HeaderText="Pedido" />
<asp:BoundColumn DataField="Ticket" HeaderText="Ticket" />
<asp:BoundColumn DataField="Factura" HeaderText="Factura" />
<asp:BoundColumn DataField="Fecha" HeaderText="Fecha" />
<asp:BoundColumn DataField="Guia" HeaderText="Guia" />
<asp:BoundColumn DataField="Total" HeaderText="Total" />
<asp:BoundColumn DataField="ID_B2B_3B18_Cab" HeaderText="ID" />
</Columns>
</asp:DataGrid>
<cr:CrystalReportViewer ID="crvPrueba" runat="server" Visible="false" />
<cr:CrystalReportSource ID="crFacCalranex" runat="server" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
