<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Fac_DistribucionCabEdit" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Tarifa de la orden de distribucion</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Tarifa de facturacion de la orden de distribucion" /><br />
<asp:Label ID="lblTicketPadre" runat="server" Text="Ticket" /> <asp:TextBox ID="txtTicketPadre" runat="server" ReadOnly="true" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" OnClick="imgMuestraTodo_Click" />
<input type="image" id="imgPartidas" runat="server" src="images/blank.gif" alt="Partidas" /><br />
<asp:Label ID="lblCedis" runat="server" Text="Cedis" /> <asp:Label ID="lblCedisDesc" runat="server" /> <asp:TextBox ID="txtCedis" runat="server" ReadOnly="true" />
<asp:Label ID="lblCedisSelec" runat="server" Text="Cambiar a" /> <asp:DropDownList ID="ddlCedis" runat="server" />
<asp:ImageButton ID="imgActualizaCedis" runat="server" ImageUrl="images/blank.gif" AlternateText="Actualizar cedis" OnClick="imgActualizaCedis_Click" /><br />
<asp:Label ID="lblTServ" runat="server" Text="Servicio" /> <asp:Label ID="lblTipoServicio" runat="server" /> <asp:TextBox ID="txtID_Procedimiento" runat="server" ReadOnly="true" />
<asp:Label ID="Label1" runat="server" Text="Tipo de tarifa" />
<asp:DropDownList ID="ddlTipoTarifa" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlTipoTarifa_SelectedIndexChanged" />
<asp:Label ID="lblCapturaManual" runat="server" Text="Captura manual" />
<asp:CheckBox ID="chkCapturaManual" runat="server" AutoPostBack="true" OnCheckedChanged="chkCapturaManual_CheckedChanged" /><br />
<asp:Label ID="lblTipoEnvio" runat="server" Text="Tipo de envio" /> <asp:DropDownList ID="ddlTipoEnvio" runat="server" />
<asp:Label ID="lblEOrigen" runat="server" Text="Origen" /> <asp:DropDownList ID="ddlEOrigen" runat="server" />
<asp:Label ID="lblEDestino" runat="server" Text="Destino" /> <asp:DropDownList ID="ddlEDestino" runat="server" />
<asp:Label ID="lblFamiliaVehiculo" runat="server" Text="Familia" /> <asp:DropDownList ID="ddlFamilia" runat="server" />
<asp:Label ID="lblZona" runat="server" Text="Zona" /> <asp:DropDownList ID="ddlZona" runat="server" />
<asp:Label ID="lblTabulador" runat="server" Text="Tabulador" /> <asp:TextBox ID="txtId_Tabulador" runat="server" ReadOnly="true" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresa_Click" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Tomar tarifa" OnClick="imgEdit_Click1" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" /><br />
<asp:DataGrid ID="GrLocalidad" runat="server" OnItemDataBound="GrLocalidad_ItemDataBound"><Columns><dgc:CheckBoxColumn /></Columns></asp:DataGrid>
</form>
</body>
</html>
