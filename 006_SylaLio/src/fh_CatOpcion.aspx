<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_CatOpcion" %>
<html><body>
<form id="Form1" runat="server">
Modulo <asp:DropDownList ID="cboModulos" runat="server" AutoPostBack="true" OnSelectedIndexChanged="cboModulos_SelectedIndexChanged" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" /><br />
<asp:Label ID="lblIdOpcion" runat="server" /> <asp:Label ID="lblIdModulo" runat="server" Visible="false" />
<asp:Label ID="lblDescripcionOpcion" runat="server" /> <asp:Label ID="lblOpcNombre" runat="server" Visible="false" /> <asp:Label ID="lblOpcEstatus" runat="server" Visible="false" />
<asp:DataGrid ID="grdOpcion" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:ButtonColumn CommandName="select" Text="Sel" />
<asp:BoundColumn DataField="id_opcion" HeaderText="No." />
<asp:BoundColumn DataField="id_Modulo" HeaderText="Modulo" />
<asp:BoundColumn DataField="mod_Alias" HeaderText="Alias modulo" />
<asp:BoundColumn DataField="opc_alias" HeaderText="Descripcion" />
<asp:BoundColumn DataField="Opc_Nombre" HeaderText="Nombre" />
<asp:BoundColumn DataField="opc_Estatus" HeaderText="Estatus" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
