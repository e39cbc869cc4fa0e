<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdenEntradaCab" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Ordenes de entrada</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbOrdenEntrada" runat="server" Text="Ordenes de entrada" /><br />
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
<asp:TextBox ID="Ed_BuscarOrden" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<ww:jQueryDatePicker ID="da_FechaInicio" runat="server" />
<ww:jQueryDatePicker ID="da_FechaTermino" runat="server" />
<asp:DropDownList ID="cmbEstatus" runat="server">
<asp:ListItem Value="TODAS" Text="Todas" />
<asp:ListItem Value="PENDIENTE" Text="Pendiente" />
<asp:ListItem Value="PROCESADA" Text="Procesada" />
<asp:ListItem Value="PENDING" Text="Pending" />
<asp:ListItem Value="PROCESSED" Text="Processed" />
</asp:DropDownList><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:ImageButton ID="imgPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Partidas" />
<asp:ImageButton ID="imgDocumentos" runat="server" ImageUrl="images/blank.gif" AlternateText="Documentos" />
<asp:ImageButton ID="imgEntradaInventario" runat="server" ImageUrl="images/blank.gif" AlternateText="Afectar inventario" />
<asp:ImageButton ID="imgAfectaSinNotificacion" runat="server" ImageUrl="images/blank.gif" AlternateText="Afectar sin notificar" OnClick="imgAfectaSinNotificacion_Click" />
<asp:ImageButton ID="imgCorreo" runat="server" ImageUrl="images/blank.gif" AlternateText="Correo" />
<asp:ImageButton ID="ImgFactura" runat="server" ImageUrl="images/blank.gif" AlternateText="Factura" OnClick="ImgFactura_Click" />
<asp:ImageButton ID="ImgReporte" runat="server" ImageUrl="images/blank.gif" AlternateText="Reporte" OnClick="ImgReporte_Click" />
<asp:ImageButton ID="img_ImprimeEtiquetas" runat="server" ImageUrl="images/blank.gif" AlternateText="Etiquetas" OnClick="img_ImprimeEtiquetas_Click" />
<asp:ImageButton ID="imgMensaje" runat="server" ImageUrl="images/blank.gif" AlternateText="Mensajes" Visible="false" />
<asp:DataGrid ID="Gr_Cabecera" runat="server" AutoGenerateColumns="false">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="Id_Incidencia" HeaderText="Ticket" />
<asp:BoundColumn DataField="Procedimiento" HeaderText="Servicio" />
<asp:BoundColumn DataField="Oen_Orden" HeaderText="Orden" />
<asp:BoundColumn DataField="Fecha" HeaderText="Fecha" />
<asp:BoundColumn DataField="Estatus" HeaderText="Estatus" />
<asp:BoundColumn DataField="Oen_Referencia" HeaderText="Referencia" />
<asp:BoundColumn DataField="Inc_Identificador" HeaderText="Identificador" />
<asp:BoundColumn DataField="DescripcionAlmacen" HeaderText="Almacen" />
<asp:BoundColumn DataField="Cliente" HeaderText="Cliente" />
<asp:BoundColumn DataField="EstatusOrden" HeaderText="Estatus orden" />
<asp:BoundColumn DataField="ID_OrdenEntrada" HeaderText="Id" />
<asp:BoundColumn DataField="Almacen" HeaderText="No. almacen" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
