<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.MELVIFEN_Cat_PersonaCab" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html><body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<asp:Label ID="lbTitulo" runat="server" Text="Personas" /><br />
<asp:TextBox ID="TxtBusqueda" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" OnClick="imgMuestraTodo_Click" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" OnClick="imgEdit_Click" />
<asp:ImageButton ID="imgRoll" runat="server" ImageUrl="images/blank.gif" AlternateText="Roles" OnClick="imgRoll_Click" />
<asp:ImageButton ID="ImgTelefono" runat="server" ImageUrl="images/blank.gif" AlternateText="Telefonos" Enabled="false" OnClick="ImgTelefono_Click" />
<asp:ImageButton ID="ImgReporte" runat="server" ImageUrl="images/blank.gif" AlternateText="Reporte" Enabled="false" OnClick="ImgReporte_Click" />
<asp:DataGrid ID="GrPersona" runat="server" AutoGenerateColumns="false" OnItemDataBound="GrPersona_ItemDataBound">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="Id_Persona" />
<asp:BoundColumn DataField="Nombre" />
<asp:BoundColumn DataField="Tipo" />
<asp:BoundColumn DataField="Per_Alias" />
<asp:BoundColumn DataField="Estatus" />
</Columns>
</asp:DataGrid>
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</ContentTemplate></asp:UpdatePanel>
</form>
</body></html>
