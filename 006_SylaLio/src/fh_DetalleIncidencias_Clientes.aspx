<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_DetalleIncidencias_Clientes" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Incidencias del cliente</title></head>
<body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:Label ID="lbTitulo" runat="server" Text="Incidencias" /><br />
<asp:TextBox ID="txtBusqueda" runat="server" />
<asp:CheckBox ID="chkBuscaGuia" runat="server" Text="Guia" />
<asp:DropDownList ID="cboStatus" runat="server" />
<ww:jQueryDatePicker ID="dtInicio" runat="server" />
<ww:jQueryDatePicker ID="dtTermino" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgDetalle" runat="server" ImageUrl="images/blank.gif" AlternateText="Detalle" />
<asp:ImageButton ID="imgLocalizacion" runat="server" ImageUrl="images/blank.gif" AlternateText="Localizacion" OnClick="imgLocalizacion_Click" />
<asp:DataGrid ID="grIncidencias" runat="server" AutoGenerateColumns="false" OnItemDataBound="grIncidencias_ItemDataBound" OnSelectedIndexChanged="grIncidencias_SelectedIndexChanged">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="Ticket" />
<asp:BoundColumn DataField="Referencia" />
<asp:BoundColumn DataField="Est_Nombre" />
<asp:BoundColumn DataField="Servicio" />
<asp:BoundColumn DataField="Fecha de alta" />
<asp:BoundColumn DataField="Guia" />
<asp:BoundColumn DataField="ForaneoLocal" />
<asp:BoundColumn DataField="Ide_FechaTermino" />
<asp:BoundColumn DataField="Usuario" />
<asp:BoundColumn DataField="Progreso" />
<asp:BoundColumn DataField="odi_fechacompromiso" />
<asp:BoundColumn DataField="odi_contactodestino" />
<asp:BoundColumn DataField="Id_Entidad" />
<asp:BoundColumn DataField="Ide_Latitud" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
