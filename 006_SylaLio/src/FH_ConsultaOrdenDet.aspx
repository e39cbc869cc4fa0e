<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_ConsultaOrdenDet" %>
<html>
<head runat="server"><title>Detalle del ticket</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="lbTitulo" />
<asp:Label ID="lbEnvio" runat="server" Text="lbEnvio" />
<asp:Label ID="lbEstatus" runat="server" Text="lbEstatus" />
<asp:Label ID="txtEstatus" runat="server" />
<asp:Label ID="LbOrden" runat="server" Text="LbOrden" />
<asp:Label ID="txtOrden" runat="server" />
<asp:Label ID="lbTipoServicio" runat="server" Text="lbTipoServicio" />
<asp:Label ID="txtTipoServ" runat="server" />
<asp:Label ID="lbFechaAlmacen" runat="server" Text="lbFechaAlmacen" />
<asp:Label ID="txtFechaAlmacen" runat="server" />
<asp:Label ID="lbETA" runat="server" Text="lbETA" />
<asp:Label ID="txtETA" runat="server" />
<asp:Label ID="lbFechaSalida" runat="server" Text="lbFechaSalida" />
<asp:Label ID="txtFechaConfirmacion" runat="server" />
<asp:Label ID="lbGuia" runat="server" Text="lbGuia" />
<asp:Label ID="Guia" runat="server" />
<asp:Label ID="lbLongDistance" runat="server" Text="lbLongDistance" />
<asp:Label ID="LongDistance" runat="server" />
<asp:Label ID="lbAutorizaLongDistance" runat="server" Text="lbAutorizaLongDistance" />
<asp:Label ID="AutorizaLongDistance" runat="server" />
<asp:Label ID="lbFechaAutorizaLongDistance" runat="server" Text="lbFechaAutorizaLongDistance" />
<asp:Label ID="FechaAutorizaLongDistance" runat="server" />
<asp:Label ID="lbKilometraje" runat="server" Text="lbKilometraje" />
<asp:Label ID="Kilometraje" runat="server" />
<asp:Label ID="Label3" runat="server" Text="Label3" />
<asp:Label ID="lbNumVecesETA" runat="server" Text="lbNumVecesETA" />
<asp:Label ID="txtNumReta" runat="server" />
<asp:Label ID="lbExpide" runat="server" Text="lbExpide" />
<asp:Label ID="txtAlmacen" runat="server" />
<asp:Label ID="txtcalle" runat="server" />
<asp:Label ID="txtciudad" runat="server" />
<asp:Label ID="txtestado" runat="server" />
<asp:Label ID="txtPais" runat="server" />
<asp:Label ID="txtcp" runat="server" />
<asp:Label ID="lbRecibe" runat="server" Text="lbRecibe" />
<asp:Label ID="txtContacto" runat="server" />
<asp:Label ID="txtcondes" runat="server" />
<asp:Label ID="txtdir1" runat="server" />
<asp:Label ID="txtdir2" runat="server" />
<asp:Label ID="txtdir3" runat="server" />
<asp:Label ID="txtdir4" runat="server" />
<asp:Label ID="txtciud" runat="server" />
<asp:Label ID="txtcp2" runat="server" />
<asp:Label ID="txtcd" runat="server" />
<asp:Label ID="txttel" runat="server" />
<asp:Label ID="lbPartes" runat="server" Text="lbPartes" />
<asp:DataGrid ID="Gr_Producto" runat="server" OnItemDataBound="Gr_Producto_ItemDataBound" />
<asp:Panel ID="paPOD" runat="server">
<asp:Label ID="Label1" runat="server" Text="POD" />
<asp:Label ID="lbFechallegadaReal" runat="server" Text="lbFechallegadaReal" />
<asp:Label ID="lbFechaPOD" runat="server" Text="lbFechaPOD" />
<asp:Label ID="lbRecibio" runat="server" Text="lbRecibio" />
<asp:Label ID="txtFechallegadaReal" runat="server" />
<asp:Label ID="txtHrPOD" runat="server" />
<asp:Label ID="txtRecibe" runat="server" />
</asp:Panel>
<asp:Label ID="lbNotas" runat="server" Text="lbNotas" />
<asp:DataGrid ID="Gr_Nota" runat="server" OnItemDataBound="Gr_Nota_ItemDataBound" />
<asp:Label ID="lbNotasServicio" runat="server" Text="lbNotasServicio" />
<asp:TextBox ID="txtNotas" runat="server" TextMode="MultiLine" />
<asp:Label ID="Label2" runat="server" Text="Label2" />
<asp:Label ID="Label4" runat="server" Text="Label4" />
<asp:Label ID="lblContacto" runat="server" />
<asp:DataGrid ID="grdDetalleGuia" runat="server" />
<asp:ImageButton ID="imgPedidoPDF" runat="server" ImageUrl="images/blank.gif" AlternateText="imgPedidoPDF" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
