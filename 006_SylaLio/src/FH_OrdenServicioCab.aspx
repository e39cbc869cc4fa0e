<%@ Page Language="C#" AutoEventWireup="false" Inherits="SylaLio.FH_OrdenServicioCab" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head><title>Ordenes de servicio</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Ordenes de servicio" /><br />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:ImageButton ID="ImgReporte" runat="server" ImageUrl="images/blank.gif" AlternateText="Reporte" OnClick="ImgReporte_Click" />
<asp:ImageButton ID="imgDocumentos" runat="server" ImageUrl="images/blank.gif" AlternateText="Documentos" />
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
