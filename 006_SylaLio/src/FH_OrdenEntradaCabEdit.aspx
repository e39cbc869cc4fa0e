<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenEntradaCabEdit" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<html>
<head runat="server"><title>Orden de entrada</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Orden de entrada" /> <asp:Label ID="lbEntrada" runat="server" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:Label ID="lbTicket" runat="server" Text="Ticket" /> <asp:TextBox ID="Ed_Incidencia" runat="server" ReadOnly="true" />
<asp:Label ID="lbOrden" runat="server" Text="Orden" /> <asp:TextBox ID="Ed_Orden" runat="server" ReadOnly="true" /><br />
<asp:Label ID="lbServicio" runat="server" Text="Servicio" /> <asp:DropDownList ID="cmbProcedimiento" runat="server" />
<asp:Label ID="lbAlmacen" runat="server" Text="Almacen" /> <asp:DropDownList ID="cmbAlmacen" runat="server" />
<asp:Label ID="lbEstatus" runat="server" Text="Estatus" /> <asp:DropDownList ID="cmbEstatus" runat="server" /><br />
<asp:Label ID="lbPO" runat="server" Text="Referencia" /> <asp:TextBox ID="Ed_Referencia" runat="server" />
<asp:TextBox ID="Ed_Identificador" runat="server" />
<asp:ImageButton ID="imgGeneraServicio" runat="server" ImageUrl="images/blank.gif" AlternateText="Generar ticket" />
<asp:DropDownList ID="cmbIncidencia" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbIncidencia_SelectedIndexChanged" /><br />
<asp:Label ID="lbFactura" runat="server" Text="Factura" /> <asp:TextBox ID="Ed_Documento" runat="server" />
<asp:Label ID="lbFechaFactura" runat="server" Text="Fecha factura" /> <ww:jQueryDatePicker ID="dtFechaFactura" runat="server" />
<asp:Label ID="lbValorFactura" runat="server" Text="Valor factura" /> <asp:TextBox ID="ed_ValorFactura" runat="server" />
<asp:Label ID="lblMoneda" runat="server" Text="Moneda" /> <asp:DropDownList ID="cmbMoneda" runat="server" />
<asp:Label ID="lbTipoCambio" runat="server" Text="Tipo de cambio" /> <asp:TextBox ID="ed_TipoCambio" runat="server" /><br />
<asp:Label ID="lbNumControl" runat="server" Text="Numero de control" /> <asp:TextBox ID="Ed_NumeroControl" runat="server" />
<asp:Label ID="lblPedimento" runat="server" Text="Pedimento" /> <asp:TextBox ID="Ed_NoPedimento" runat="server" />
<asp:Label ID="lblFechaPedimento" runat="server" Text="Fecha pedimento" /> <ww:jQueryDatePicker ID="FechaPedimento" runat="server" />
<asp:Label ID="lblAduana" runat="server" Text="Aduana" /> <asp:DropDownList ID="cmbAduana" runat="server" /><br />
<asp:Label ID="lblFechaLlegadaMexico" runat="server" Text="Llegada a Mexico" /> <ww:jQueryDatePicker ID="dtFechaLlegadaMexico" runat="server" />
<asp:Label ID="lblFechaLlegadaLaredo" runat="server" Text="Llegada a frontera" Visible="false" /> <ww:jQueryDatePicker ID="dtFechaLlegadaLaredo" runat="server" />
<asp:Label ID="lblFechaLlegadaAlmacen" runat="server" Text="Llegada al almacen" Visible="false" /> <ww:jQueryDatePicker ID="dtFechaLlegadaAlmacen" runat="server" /><br />
<asp:Label ID="lblIncoterm" runat="server" Text="Incoterm" /> <asp:DropDownList ID="cmbIncoterm" runat="server" />
<asp:Label ID="lblSalesorder" runat="server" Text="Sales order" /> <asp:TextBox ID="Ed_SalesOrder" runat="server" /><br />
<asp:Label ID="lbCliente" runat="server" Text="Cliente" /> <asp:DropDownList ID="cmbCliente" runat="server" />
<asp:Label ID="lbProveedor" runat="server" Text="Proveedor" /> <asp:DropDownList ID="cmbProveedor" runat="server" />
<asp:Label ID="lbTransportista" runat="server" Text="Transportista" /> <asp:DropDownList ID="cboTransportista" runat="server" /><br />
<asp:Label ID="lbCostoTotalFlete" runat="server" Text="Costo total flete" /> <asp:TextBox ID="ed_CostoTotalFlete" runat="server" />
<asp:Label ID="lbTotalFacturasFlete" runat="server" Text="Facturas por flete" /> <asp:TextBox ID="ed_TotalFacturasFlete" runat="server" />
<asp:Label ID="lbPesoTotal" runat="server" Text="Peso total" /> <asp:TextBox ID="txtPesoTotal" runat="server" />
<asp:Label ID="lbProcedencia" runat="server" Text="Procedencia" /> <asp:DropDownList ID="cmbProcedencia" runat="server" />
<asp:Label ID="lbMonedaFlete" runat="server" Text="Moneda flete" /> <asp:DropDownList ID="cmbMonedaFlete" runat="server" /><br />
<asp:Label ID="lbGuiaAmericana" runat="server" Text="Guia" /> <asp:TextBox ID="txtGuiaAmericana" runat="server" />
<asp:Label ID="lbEntradaParcial" runat="server" Text="Entrada parcial" /> <asp:CheckBox ID="chkEntradaParcial" runat="server" />
<asp:Label ID="lblCompex" runat="server" Text="Compex" /> <asp:CheckBox ID="ChkCompex" runat="server" /><br />
<asp:Label ID="lbObservaciones" runat="server" Text="Observaciones" /> <asp:TextBox ID="Ed_Obs" runat="server" TextMode="MultiLine" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:ImageButton ID="imgPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Partidas" OnClick="imgPartidas_Click" />
</form>
</body>
</html>
