<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenEntradaDisponible" %>
<html>
<head runat="server"><title>Disponible por lote</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Disponible por lote" /><br />
<asp:DataGrid ID="Gr_InventarioLote" runat="server" />
</form>
</body>
</html>
