<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_DetalleIncidencias" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Consola de incidencias</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Consola de incidencias" /><br />
<asp:TextBox ID="txtBusqueda" runat="server" />
<asp:CheckBox ID="chkBuscaGuia" runat="server" Text="Guia" />
<asp:DropDownList ID="cboStatus" runat="server" />
<ww:jQueryDatePicker ID="dtInicio" runat="server" />
<ww:jQueryDatePicker ID="dtTermino" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgDetalle" runat="server" ImageUrl="images/blank.gif" AlternateText="Detalle" />
<asp:ImageButton ID="IMG_Edit" runat="server" ImageUrl="images/blank.gif" AlternateText="Reprogramar" OnClick="IMG_Edit_Click" />
<asp:ImageButton ID="IMG_BorraRMA" runat="server" ImageUrl="images/blank.gif" AlternateText="Cancelar RMA" OnClick="IMG_BorraRMA_Click" />
<asp:ImageButton ID="imgGeneraPOD" runat="server" ImageUrl="images/blank.gif" AlternateText="POD" OnClick="imgGeneraPOD_Click" />
<asp:ImageButton ID="imgGeneraOND" runat="server" ImageUrl="images/blank.gif" AlternateText="OND" OnClick="imgGeneraOND_Click" />
<asp:ImageButton ID="imgLlegadaSitio" runat="server" ImageUrl="images/blank.gif" AlternateText="Llegada a sitio" OnClick="imgLlegadaSitio_Click" />
<asp:ImageButton ID="imgRegistraAviso" runat="server" ImageUrl="images/blank.gif" AlternateText="Registrar aviso" OnClick="imgRegistraAviso_Click" />
<asp:DataGrid ID="grIncidencias" runat="server" AutoGenerateColumns="false" OnItemDataBound="grIncidencias_ItemDataBound" OnSelectedIndexChanged="grIncidencias_SelectedIndexChanged">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="Ticket" />
<asp:BoundColumn DataField="Referencia" />
<asp:BoundColumn DataField="Estatus" />
<asp:BoundColumn DataField="Servicio" />
<asp:BoundColumn DataField="Fecha de alta" />
<asp:TemplateColumn><ItemTemplate><img alt="" src='FH_GeneraImagen.aspx?estatus=<%# Eval("Id_Estatus") %>&amp;progreso=<%# Eval("Progreso") %>' /></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
