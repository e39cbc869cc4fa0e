<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.Menus" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html><body>
<script type="text/javascript">function AbreVentana() { window.open('Menus.aspx?op=<%= HttpUtility.UrlEncode(Convert.ToString(Session["Rol"])) %>', 'VistaPrevia', 'width=600,height=500'); }</script>
<form id="Form1" runat="server">
Rol <asp:Label ID="lblRoll" runat="server" /> Opciones <asp:Label ID="lblOpcionesAsignadas" runat="server" /><br />
Modulo <asp:DropDownList ID="cmbModAsignados" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cmbModAsignados_SelectedIndexChanged" />
<asp:CheckBox ID="chkSelTodos" runat="server" Text="Todos" AutoPostBack="true" OnCheckedChanged="chkSelTodos_CheckedChanged" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" AlternateText="Agregar opciones" />
<asp:ImageButton ID="imgQuitar" runat="server" ImageUrl="images/blank.gif" AlternateText="Quitar" />
<asp:ImageButton ID="imgPreview" runat="server" ImageUrl="images/blank.gif" AlternateText="Vista previa" /><br />
<asp:Label ID="lbMensaje" runat="server" /><asp:Label ID="lblOrigen" runat="server" Visible="false" />
<asp:DataGrid ID="grdMenus" runat="server" AutoGenerateColumns="false">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="mod_alias" HeaderText="Modulo" />
<asp:BoundColumn DataField="ID_Opcion" HeaderText="Opcion" />
<asp:BoundColumn DataField="opc_alias" HeaderText="Descripcion" />
<asp:BoundColumn DataField="per_lectura" HeaderText="Leer" />
<asp:BoundColumn DataField="per_escritura" HeaderText="Guardar" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
