<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenEntradaDetEdit" %>
<%@ Register Assembly="TMSWebControls" Namespace="TMSWebControls" TagPrefix="tms" %>
<html>
<head runat="server"><title>Partida de entrada</title></head>
<body>
<form id="frmCapturaOrdEntDetEdit" runat="server">
<asp:Label ID="lbDetEntrada" runat="server" Text="Partida de entrada" /> <asp:Label ID="lbMensaje" runat="server" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:Label ID="lbPartida" runat="server" />
<asp:Label ID="lbTicket" runat="server" Text="Ticket" /> <asp:TextBox ID="Ed_Incidencia" runat="server" ReadOnly="true" />
<asp:Label ID="lbOrden" runat="server" Text="Orden" /> <asp:TextBox ID="Ed_Orden" runat="server" ReadOnly="true" /><br />
<asp:Label ID="lbProducto" runat="server" Text="Producto" /> <asp:TextBox ID="Ed_Producto" runat="server" />
<asp:ImageButton ID="ImgbuscaProd" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgCatProductos" runat="server" ImageUrl="images/blank.gif" AlternateText="Catalogo" OnClick="imgCatProductos_Click" />
<asp:DropDownList ID="cmbProducto" runat="server" AutoPostBack="true" /><br />
<asp:Label ID="lbLote" runat="server" Text="Lote" /> <asp:CheckBox ID="chLote" runat="server" Enabled="false" />
<asp:Label ID="lbSerie" runat="server" Text="Serie" /> <asp:CheckBox ID="chSerie" runat="server" Enabled="false" /><br />
<asp:Label ID="lbKit" runat="server" Text="Kit" /> <asp:TextBox ID="Ed_KitProducto" runat="server" />
<asp:ImageButton ID="ImgKitbuscaProd" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar kit" />
<asp:ImageButton ID="imgBuscaTodoskit" runat="server" ImageUrl="images/blank.gif" AlternateText="Kits" />
<asp:DropDownList ID="cmbKitProducto" runat="server" AutoPostBack="true" /><br />
<asp:Label ID="lbPaisOrigen" runat="server" Text="Pais de origen" /> <asp:DropDownList ID="cboPaisOrigen" runat="server" />
<asp:Label ID="lbEstatus" runat="server" Text="Estatus" /> <asp:DropDownList ID="cmbEstatusDetalle" runat="server" /><br />
<asp:Label ID="lbCantidad" runat="server" Text="Cantidad" /> <asp:TextBox ID="Ed_Cantidad" runat="server" />
<asp:Label ID="lbCantidadASN" runat="server" Text="Cantidad ASN" /> <asp:TextBox ID="ed_CantidadASN" runat="server" />
<asp:Label ID="lbPermitirDif" runat="server" Text="Permitir diferencia" /> <asp:CheckBox ID="chkPermiteDiferencia" runat="server" /><br />
<asp:Label ID="lbLote2" runat="server" Text="Lote" /> <asp:TextBox ID="Ed_Lote" runat="server" />
<asp:DropDownList ID="cmbCosto" runat="server" Visible="false" />
<asp:Label ID="lbSerie2" runat="server" Text="Serie" /> <asp:TextBox ID="Ed_Serie" runat="server" />
<asp:Label ID="lbSerieFabrica" runat="server" Text="Serie de fabrica" /> <asp:TextBox ID="Ed_SerieFabrica" runat="server" />
<asp:Label ID="lbKitSerie" runat="server" Text="Serie del kit" /> <asp:TextBox ID="Ed_KitSerie" runat="server" /><br />
<asp:Label ID="lbUbicacion" runat="server" Text="Ubicacion" /> <asp:DropDownList ID="cmbLocalizacion" runat="server" />
<asp:ImageButton ID="imgLocDGI" runat="server" ImageUrl="images/blank.gif" AlternateText="Ubicacion DGI" OnClick="imgLocDGI_Click" />
<asp:Label ID="lbTarima" runat="server" Text="Tarima" /> <asp:TextBox ID="Ed_Tarima" runat="server" />
<asp:Label ID="lbPeso" runat="server" Text="Peso" /> <asp:TextBox ID="Ed_Peso" runat="server" />
<asp:Label ID="lbCosto" runat="server" Text="Costo" /> <asp:TextBox ID="Ed_Costo" runat="server" /><br />
<asp:Label ID="lbUnidadComercial" runat="server" Text="Unidad comercial" /> <asp:DropDownList ID="cmbUnidadComercial" runat="server" />
<asp:Label ID="lbJob" runat="server" Text="Job" /> <asp:TextBox ID="Ed_Job" runat="server" />
<asp:Label ID="lbSecuenciaFac" runat="server" Text="Secuencia factura" /> <asp:TextBox ID="txtSecuenciaFactura" runat="server" />
<asp:Label ID="lbNormaNOM" runat="server" Text="NOM" /> <asp:TextBox ID="txtNOM" runat="server" /><br />
<asp:Label ID="lbFechaCadu" runat="server" Text="Caducidad" /> <tms:DatePicker ID="da_FechaCaducidad" runat="server" />
<asp:Label ID="LblFechaFab" runat="server" Text="Fabricacion" /> <tms:DatePicker ID="dtFechaFab" runat="server" />
<asp:Label ID="LblPedimento" runat="server" Text="Pedimento" /> <asp:TextBox ID="TxtPedimento" runat="server" />
<asp:Label ID="LblAduana" runat="server" Text="Aduana" /> <asp:TextBox ID="TxtAduana" runat="server" />
<asp:Label ID="LblFechaPedimento" runat="server" Text="Fecha pedimento" /> <tms:DatePicker ID="dtFechaPedimento" runat="server" /><br />
<asp:CheckBox ID="chkCapturaContinua" runat="server" Text="Captura continua" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:ImageButton ID="imgAfectaEntrada" runat="server" ImageUrl="images/blank.gif" AlternateText="Afectar inventario" OnClick="imgAfectaEntrada_Click" />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
</form>
</body>
</html>
