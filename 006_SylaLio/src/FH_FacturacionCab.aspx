<%@ Page Language="C#" AutoEventWireup="true" Culture="es-MX" Inherits="SylaLio.FH_FacturacionCab" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<%@ Register Assembly="SylaLio" Namespace="iX.Controls" TagPrefix="ix" %>
<html>
<head runat="server"><title>Facturacion</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Facturacion" /><br />
Ticket <asp:TextBox ID="Ed_BuscarOrden" runat="server" />
Del <ix:DatePickerctrl ID="da_FechaInicio" runat="server" /> al <ix:DatePickerctrl ID="da_FechaTermino" runat="server" />
<asp:DropDownList ID="cboEstatus" runat="server"><asp:ListItem Value="0">TODOS</asp:ListItem><asp:ListItem Value="1">PENDIENTE</asp:ListItem><asp:ListItem Value="2">FACTURADO</asp:ListItem></asp:DropDownList>
<asp:DropDownList ID="cboCuenta" runat="server" />
<asp:ImageButton ID="Img_Busca" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:ImageButton ID="imgImprime" runat="server" ImageUrl="images/blank.gif" AlternateText="Imprimir" />
<asp:DataGrid ID="Gr_Cabecera" runat="server" AutoGenerateColumns="false">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="Ticket" HeaderText="Ticket" />
<asp:BoundColumn DataField="Cuenta" HeaderText="Cuenta" />
<asp:BoundColumn DataField="FechaSalida" HeaderText="Salida" />
<asp:BoundColumn DataField="Ciudad" HeaderText="Ciudad" />
<asp:TemplateColumn HeaderText="Importe"><ItemTemplate><asp:TextBox ID="Ed_Importe" runat="server" Text='<%# Eval("Importe") %>' /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="Cliente" HeaderText="Cliente" />
<asp:BoundColumn DataField="Referencia" HeaderText="Referencia" />
<asp:BoundColumn DataField="Carrier" HeaderText="Carrier" />
<asp:BoundColumn DataField="Bultos" HeaderText="Bultos" />
<asp:BoundColumn DataField="Peso" HeaderText="Peso" />
<asp:BoundColumn DataField="PesoMinimo" HeaderText="Peso minimo" />
<asp:BoundColumn DataField="TarifaMinima" HeaderText="Tarifa minima" />
<asp:BoundColumn DataField="PrecioKilo" HeaderText="Precio kilo" />
<asp:BoundColumn DataField="Estado" HeaderText="Estado" />
<asp:BoundColumn DataField="CP" HeaderText="CP" />
<asp:BoundColumn DataField="Estatus" HeaderText="Estatus" />
<asp:BoundColumn DataField="ImporteTarifa" HeaderText="Importe por tarifa" />
<asp:BoundColumn DataField="id_RptFacturacion" HeaderText="ID" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
