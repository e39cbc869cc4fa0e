<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_ManifiestoCab_Edit" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<html>
<head runat="server"><title>Manifiesto</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Manifiesto" /><br />
<asp:Label ID="lbManifiesto" runat="server" Text="Manifiesto" /> <asp:Label ID="lbMan" runat="server" /> <asp:TextBox ID="txtManifiesto" runat="server" ReadOnly="true" /><br />
<asp:Label ID="lbOperador" runat="server" Text="Operador" /> <asp:DropDownList ID="cmbOperador" runat="server" />
<asp:Label ID="lbAuxiliar" runat="server" Text="Auxiliar" /> <asp:DropDownList ID="cmbAuxiliar" runat="server" /><br />
<asp:Label ID="lbReferencia" runat="server" Text="Referencia" /> <asp:TextBox ID="txtReferencia" runat="server" />
<asp:Label ID="lbZonaCliente" runat="server" Text="Zona del cliente" /> <asp:TextBox ID="txtZonaCli" runat="server" /><br />
<asp:Label ID="lbVehiculo" runat="server" Text="Vehiculo" /> <asp:DropDownList ID="cmbvehiculo" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbvehiculo_SelectedIndexChanged" />
<asp:Label ID="lblNumEco" runat="server" Text="No. economico" /> <asp:DropDownList ID="cmbNumEco" runat="server" /><br />
<asp:Label ID="lblTipoEnvio" runat="server" Text="Tipo de envio" />
<asp:DropDownList ID="cmbTipoEnvio" runat="server"><asp:ListItem Value="1" Text="Local" /><asp:ListItem Value="2" Text="Foraneo" /></asp:DropDownList>
<asp:Label ID="lblZona" runat="server" Text="Zona" /> <asp:DropDownList ID="cmbZona" runat="server" />
<asp:Label ID="lblFechaEmbarque" runat="server" Text="Fecha de embarque" /> <ww:jQueryDatePicker ID="da_Ini" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
