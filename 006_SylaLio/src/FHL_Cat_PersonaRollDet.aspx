<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FHL_Cat_PersonaRollDet" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html><head id="Head1" runat="server"><title>Cuentas del rol</title></head><body>
<form id="form1" runat="server">
<asp:ScriptManager ID="ScriptManager1" runat="server" />
<asp:UpdatePanel ID="UpdatePanel1" runat="server"><ContentTemplate>
<asp:Label ID="LblTitulo" runat="server" /> <asp:Label ID="LblRazonSocial" runat="server" /><br />
<asp:Label ID="LblRollxCuenta" runat="server" Text="Rol" /> <asp:DropDownList ID="DDLRoll" runat="server" /> <asp:Label ID="LblRollR" runat="server" /><br />
<asp:Label ID="LblFiltro" runat="server" Text="Cuenta" /> <asp:TextBox ID="TxtBusqueda" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" OnClick="imgBuscaOrden_Click" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" OnClick="imgMuestraTodo_Click" />
<asp:ImageButton ID="imgSeleccionar" runat="server" ImageUrl="images/blank.gif" AlternateText="Seleccionar todos" OnClick="imgSeleccionar_Click" />
<asp:CheckBox ID="chkSelTodos" runat="server" Visible="false" />
<asp:DataGrid ID="DGCuenta" runat="server" AutoGenerateColumns="false">
<Columns>
<dgc:CheckBoxColumn />
<asp:BoundColumn DataField="id_persona" HeaderText="No." />
<asp:BoundColumn DataField="Acc_base" HeaderText="Cuenta" />
</Columns>
</asp:DataGrid>
<asp:ImageButton ID="ImgAgregar" runat="server" ImageUrl="images/blank.gif" AlternateText="Agregar" OnClick="ImgAgregar_Click" />
<asp:ImageButton ID="ImgQuitar" runat="server" ImageUrl="images/blank.gif" AlternateText="Quitar" OnClick="ImgQuitar_Click" /><br />
<asp:Label ID="LblCntAsg" runat="server" Text="Cuentas asignadas" /><br />
<asp:ListBox ID="ListBoxPro" runat="server" />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgRegresar_Click" />
<asp:ImageButton ID="imgGuarda" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" OnClick="imgGuarda_Click" />
</ContentTemplate></asp:UpdatePanel>
</form>
</body></html>
