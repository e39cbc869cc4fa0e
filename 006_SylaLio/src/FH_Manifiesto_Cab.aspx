<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_Manifiesto_Cab" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<%@ Register Assembly="Westwind.Web.Controls" Namespace="Westwind.Web.Controls" TagPrefix="ww" %>
<html>
<head runat="server"><title>Manifiestos</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Manifiestos" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" OnClick="imgEdit_Click" />
<asp:ImageButton ID="imgPartidas" runat="server" ImageUrl="images/blank.gif" AlternateText="Entregas" OnClick="imgPartidas_Click" />
<asp:ImageButton ID="imgEliminar" runat="server" ImageUrl="images/blank.gif" AlternateText="Eliminar" OnClick="imgEliminar_Click" />
<asp:ImageButton ID="imgManifiesto" runat="server" ImageUrl="images/blank.gif" AlternateText="Imprimir" OnClick="imgManifiesto_Click" /><br />
Del <ww:jQueryDatePicker ID="da_Ini" runat="server" /> al <ww:jQueryDatePicker ID="da_Fin" runat="server" />
<asp:TextBox ID="txtDescripcion" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" /><br />
<asp:DataGrid ID="GrManifiestos" runat="server" OnItemDataBound="GrManifiestos_ItemDataBound"><Columns><dgc:CheckBoxColumn /></Columns></asp:DataGrid>
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
