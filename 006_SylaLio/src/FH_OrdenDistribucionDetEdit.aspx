<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenDistribucionDetEdit" %>
<%@ Register Assembly="TMSWebControls" Namespace="TMSWebControls" TagPrefix="tms" %>
<html>
<head runat="server"><title>Partida de la orden de distribucion</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Partida de la orden de distribucion" /> <asp:Label ID="lbPartida" runat="server" /><br />
<asp:Label ID="lbTicket" runat="server" Text="Ticket" /> <asp:TextBox ID="Ed_Incidencia" runat="server" ReadOnly="true" />
<asp:Label ID="lbOrden" runat="server" Text="Orden" /> <asp:TextBox ID="Ed_Orden" runat="server" ReadOnly="true" /><br />
<asp:Label ID="lbProducto" runat="server" Text="Producto" /> <asp:TextBox ID="Ed_Producto" runat="server" />
<asp:ImageButton ID="ImgbuscaProd" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:DropDownList ID="cmbProducto" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbProducto_SelectedIndexChanged" /><br />
<asp:Label ID="lbLote" runat="server" Text="Lote" /> <asp:CheckBox ID="chLote" runat="server" Enabled="false" />
<asp:Label ID="lbSerie" runat="server" Text="Serie" /> <asp:CheckBox ID="chSerie" runat="server" AutoPostBack="true" OnCheckedChanged="chSerie_CheckedChanged" /><br />
<asp:Label ID="lbEstatus" runat="server" Text="Estatus" /> <asp:DropDownList ID="cmbEstatusDetalle" runat="server" />
<asp:Label ID="lbCantidad" runat="server" Text="Cantidad" /> <asp:TextBox ID="Ed_Cantidad" runat="server" /><br />
<asp:Label ID="lbLote2" runat="server" Text="Lote" /> <asp:TextBox ID="Ed_Lote" runat="server" />
<asp:Label ID="lbSerie2" runat="server" Text="Serie" /> <asp:TextBox ID="Ed_Serie" runat="server" />
<asp:Label ID="lbJob" runat="server" Text="Job" /> <asp:TextBox ID="Ed_Job" runat="server" /><br />
<asp:Label ID="lbKit" runat="server" Text="Kit" /> <asp:TextBox ID="Ed_KitProducto" runat="server" />
<asp:ImageButton ID="ImgKitbuscaProd" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar kit" />
<asp:DropDownList ID="cmbKitProducto" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbKitProducto_SelectedIndexChanged" />
<asp:Label ID="lbKitSerie" runat="server" Text="Serie del kit" /> <asp:TextBox ID="Ed_KitSerie" runat="server" /><br />
<asp:Label ID="lbPeso" runat="server" Text="Peso" /> <asp:TextBox ID="Ed_Peso" runat="server" />
<asp:Label ID="lbCosto" runat="server" Text="Costo" /> <asp:TextBox ID="Ed_Costo" runat="server" />
<asp:Label ID="lbFechaCadu" runat="server" Text="Caducidad" /> <tms:DatePicker ID="ds_FechaCaducidad" runat="server" Visible="false" /> <tms:DatePicker ID="da_FechaCaducidad" runat="server" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:Label ID="lblIdOrdenDistribucion" runat="server" /> <asp:Label ID="lblIdOrdenDistribucionDet" runat="server" /> <asp:Label ID="lblCuenta" runat="server" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
