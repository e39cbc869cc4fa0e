<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FHL_Cat_PersonaRollCab" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajax" %>
<html><head id="Head1" runat="server"><title>Roles de la persona</title></head><body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<asp:Label ID="lbTitulo" runat="server" /><br />
<asp:TextBox ID="TxtBusqueda" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" OnClick="imgMuestraTodo_Click" />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" OnClick="imgEdit_Click" />
<asp:ImageButton ID="imgEliminar" runat="server" ImageUrl="images/blank.gif" AlternateText="Eliminar" OnClick="imgEliminar_Click" />
<ajax:ConfirmButtonExtender ID="ConfirmButtonExtender1" runat="server" TargetControlID="imgEliminar" ConfirmText="¿Eliminar los roles seleccionados?" />
<asp:DataGrid ID="GrPersonaRoll" runat="server" AutoGenerateColumns="false">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="ID_Persona" HeaderText="Persona" />
<asp:BoundColumn DataField="ID_Roll" HeaderText="No." />
<asp:BoundColumn DataField="Roll" HeaderText="Rol" />
</Columns>
</asp:DataGrid>
<asp:DropDownList ID="CBO_Mensajes" runat="server" Visible="false" />
</ContentTemplate></asp:UpdatePanel>
</form>
</body></html>
