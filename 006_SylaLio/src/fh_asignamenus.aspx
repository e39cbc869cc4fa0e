<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_AsignaMenus" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html><body>
<form id="Form1" runat="server">
Rol <asp:Label ID="lblIdRoll" runat="server" /> <asp:Label ID="lblRoll" runat="server" /> Disponibles <asp:Label ID="lblOpcionesDisponibles" runat="server" /><br />
Modulo <asp:DropDownList ID="cmbModDisponibles" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbModDisponibles_SelectedIndexChanged" />
<asp:CheckBox ID="chkSelTodosLeer" runat="server" Text="Leer todos" AutoPostBack="true" OnCheckedChanged="chkSelTodosLeer_CheckedChanged" />
<asp:CheckBox ID="chkSelTodosGuardar" runat="server" Text="Guardar todos" AutoPostBack="true" OnCheckedChanged="chkSelTodosGuardar_CheckedChanged" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="Guardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" />
<asp:ImageButton ID="imgQuitar" runat="server" ImageUrl="images/blank.gif" AlternateText="Quitar" /><br />
<asp:Label ID="lbMensaje" runat="server" /><asp:Label ID="lblOrigen" runat="server" Visible="false" />
<asp:DataGrid ID="grdMenusDisponibles" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:BoundColumn DataField="mod_alias" HeaderText="Modulo" />
<dgc:CheckBoxColumn HeaderText="Leer" />
<dgc:CheckBoxColumn HeaderText="Guardar" />
<asp:BoundColumn DataField="id_opcion" HeaderText="Opcion" />
<asp:BoundColumn DataField="opc_alias" HeaderText="Descripcion" />
<asp:BoundColumn DataField="opc_nombre" HeaderText="Nombre" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
