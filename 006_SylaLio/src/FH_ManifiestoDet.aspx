<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_ManifiestoDet" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<html>
<head runat="server"><title>Ordenes por asignar</title></head>
<body>
<form id="form1" runat="server">
Del <ww:jQueryDatePicker ID="da_Ini" runat="server" /> al <ww:jQueryDatePicker ID="da_Fin" runat="server" />
<asp:TextBox ID="txtDescripcion" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" /><br />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Asignar" OnClick="imgGuarda_Click" />
<asp:ImageButton ID="imgSeleccionaTodos" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" OnClick="imgSeleccionaTodos_Click" />
<asp:CheckBox ID="chkSelTodos" runat="server" Visible="false" /><br />
<asp:DataGrid ID="GrManifiestosActivos" runat="server" OnItemDataBound="GrManifiestosActivos_ItemDataBound"><Columns><dgc:CheckBoxColumn /></Columns></asp:DataGrid>
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
