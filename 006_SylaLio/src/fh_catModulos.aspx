<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_catModulos" %>
<html><body>
<form id="Form1" runat="server">
<asp:TextBox ID="txtBuscar" runat="server" />
<asp:ImageButton ID="imgBuscar" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgMostrarTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" /><br />
<asp:Label ID="lblIdModulo" runat="server" /> <asp:Label ID="lblEstatusmod" runat="server" />
<asp:DataGrid ID="grdModulo" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:ButtonColumn CommandName="select" Text="Sel" />
<asp:BoundColumn DataField="id_modulo" HeaderText="No." />
<asp:BoundColumn DataField="mod_nombre" HeaderText="Nombre" />
<asp:BoundColumn DataField="mod_alias" HeaderText="Descripcion" />
<asp:BoundColumn DataField="mod_estatus" HeaderText="Estatus" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
