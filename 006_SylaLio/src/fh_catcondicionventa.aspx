<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_catcondicionventa" %>
<html>
<head runat="server"><title>Condiciones de venta</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Condiciones de venta" />
<a href="fh_condicionventa.aspx?id=0">Nuevo</a>
<br /><asp:DataGrid ID="GrCondiciones" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:HyperLinkColumn DataTextField="id_ordencondicion" DataNavigateUrlField="id_ordencondicion" DataNavigateUrlFormatString="fh_condicionventa.aspx?id={0}" HeaderText="Clave" />
<asp:BoundColumn DataField="oco_nombre" HeaderText="Descripcion" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
