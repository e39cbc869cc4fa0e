<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Manifiesto_CabDet" %>
<html>
<head runat="server"><title>Manifiesto</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="lbTitulo" />
<asp:Label ID="lbManifiesto" runat="server" Text="lbManifiesto" />
<asp:Label ID="lbMan" runat="server" Text="lbMan" />
<asp:TextBox ID="txtManifiesto" runat="server" />
<asp:Label ID="lbOperador" runat="server" Text="lbOperador" />
<asp:TextBox ID="txtOperador" runat="server" />
<asp:Label ID="lbAuxiliar" runat="server" Text="lbAuxiliar" />
<asp:TextBox ID="txtAuxiliar" runat="server" />
<asp:Label ID="lbReferencia" runat="server" Text="lbReferencia" />
<asp:TextBox ID="txtReferencia" runat="server" />
<asp:Label ID="lbZonaCliente" runat="server" Text="lbZonaCliente" />
<asp:TextBox ID="txtZonaCliente" runat="server" />
<asp:Label ID="lbVehiculo" runat="server" Text="lbVehiculo" />
<asp:TextBox ID="txtVehiculo" runat="server" />
<asp:Label ID="lblFechaEmbarque" runat="server" Text="lblFechaEmbarque" />
<asp:TextBox ID="txtFechaEmbarque" runat="server" />
<asp:Label ID="lblTipoEnvio" runat="server" Text="lblTipoEnvio" />
<asp:TextBox ID="txtTipoEnvio" runat="server" />
<asp:Label ID="lblZona" runat="server" Text="lblZona" />
<asp:TextBox ID="txtZona" runat="server" />
<asp:Label ID="lblNumEco" runat="server" Text="lblNumEco" />
<asp:TextBox ID="txtNumEco" runat="server" />
</form>
</body>
</html>
