<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_GeneraEtiquetas" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Etiquetas de recibo</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbOrdenEntrada" runat="server" Text="Etiquetas de la orden de entrada" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgSeleccionaTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Seleccionar todo" OnClick="imgSeleccionaTodo_Click" />
<asp:ImageButton ID="imgImprime" runat="server" ImageUrl="images/blank.gif" AlternateText="Imprimir" OnClick="imgImprime_Click" />
<asp:DataGrid ID="grdPartidas" runat="server" AutoGenerateColumns="false">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="id_incidencia" HeaderText="Ticket" />
<asp:BoundColumn DataField="claveproducto" HeaderText="Producto" />
<asp:BoundColumn DataField="descripcion" HeaderText="Descripcion" />
<asp:BoundColumn DataField="serie" HeaderText="Serie" />
<asp:BoundColumn DataField="Oen_referencia" HeaderText="RMA" />
<asp:BoundColumn DataField="AlmacenOrigen" HeaderText="Origen" />
</Columns>
</asp:DataGrid>
<asp:DataGrid ID="grdEtiquetasOCE" runat="server" AutoGenerateColumns="false">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="Job" HeaderText="Job" />
<asp:BoundColumn DataField="ClaveProducto" HeaderText="Producto" />
<asp:BoundColumn DataField="Descripcion" HeaderText="Descripcion" />
<asp:BoundColumn DataField="Cantidad" HeaderText="Cantidad" />
<asp:BoundColumn DataField="Tag" HeaderText="Tag" />
<asp:BoundColumn DataField="Ingeniero" HeaderText="Ingeniero" />
<asp:BoundColumn DataField="Observaciones" HeaderText="Observaciones" />
<asp:BoundColumn DataField="Tipo" HeaderText="Tipo" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
