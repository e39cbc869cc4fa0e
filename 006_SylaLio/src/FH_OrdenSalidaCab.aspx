<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenSalidaCab" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head><title>Ordenes de salida</title></head>
<body>
<form id="frmOrdenSalidaCab" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Orden de Salida" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:ImageButton ID="imgPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Partidas" />
<asp:ImageButton ID="imgCargaPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Cargar partidas" />
<asp:ImageButton ID="imgSalidaInventario" runat="server" ImageUrl="images/blank.gif" AlternateText="Afectar inventario" />
<asp:ImageButton ID="imgRemision" runat="server" ImageUrl="images/blank.gif" AlternateText="Remision" OnClick="imgRemision_Click" />
<asp:ImageButton ID="imgPickList" runat="server" ImageUrl="images/blank.gif" AlternateText="Pick list" OnClick="imgPickList_Click" />
<asp:ImageButton ID="ImgEnvia3a4" runat="server" ImageUrl="images/blank.gif" AlternateText="Enviar 3A4" OnClick="ImgEnvia3a4_Click" />
<asp:ImageButton ID="ImgReporte" runat="server" ImageUrl="images/blank.gif" AlternateText="Reporte" OnClick="ImgReporte_Click" />
<asp:ImageButton ID="imgCorreo" runat="server" ImageUrl="images/blank.gif" AlternateText="Correo" />
<asp:ImageButton ID="imgDocumentos" runat="server" ImageUrl="images/blank.gif" AlternateText="Documentos" />
<asp:ImageButton ID="imgPedidoPDF" runat="server" ImageUrl="images/blank.gif" AlternateText="Pedido PDF" />
<asp:ImageButton ID="ImExcel" runat="server" ImageUrl="images/blank.gif" AlternateText="Excel" />
<asp:ImageButton ID="imgMensaje" runat="server" ImageUrl="images/blank.gif" AlternateText="Mensajes" /><br />
<asp:Label ID="label7" runat="server" Text="Orden" /> <asp:TextBox ID="Ed_BuscarOrden" runat="server" />
<ww:jQueryDatePicker ID="da_FechaInicio" runat="server" /> <ww:jQueryDatePicker ID="da_FechaTermino" runat="server" />
<asp:DropDownList ID="cmbEstatus" runat="server">
<asp:ListItem Value="TODAS">TODAS</asp:ListItem>
<asp:ListItem Value="PENDIENTE">PENDIENTE</asp:ListItem>
<asp:ListItem Value="PROCESADA">PROCESADA</asp:ListItem>
<asp:ListItem Value="PENDING">PENDING</asp:ListItem>
<asp:ListItem Value="PROCESSED">PROCESSED</asp:ListItem>
</asp:DropDownList>
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" /><br />
<asp:DataGrid ID="Gr_Cabecera" runat="server" OnItemDataBound="Gr_Cabecera_ItemDataBound">
<Columns><dgc:CheckBoxColumn /></Columns>
</asp:DataGrid>
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
