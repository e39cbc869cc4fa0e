<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_CatLocalidad" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Localidades</title></head>
<body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Localidades" /><br />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" OnClick="imgEdit_Click1" />
<input type="image" id="imgPartidas" runat="server" src="images/blank.gif" alt="Partidas" />
<asp:TextBox ID="txtLocalidad" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" OnClick="imgMuestraTodo_Click" /><br />
<asp:DataGrid ID="GrLocalidad" runat="server" AutoGenerateColumns="false" OnItemDataBound="GrLocalidad_ItemDataBound">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="almacen" />
<asp:BoundColumn DataField="localizacion" />
<asp:BoundColumn DataField="descripcion" />
<asp:BoundColumn DataField="grupo" />
<asp:BoundColumn DataField="id almacen" />
</Columns>
</asp:DataGrid>
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</form>
</body>
</html>
