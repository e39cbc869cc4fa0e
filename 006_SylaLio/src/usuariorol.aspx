<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.UsuarioRol" %>
<html><body>
<form id="Form1" runat="server">
<asp:TextBox ID="txtIdRol" runat="server" /> <asp:TextBox ID="txtRolDescripcion" runat="server" /><br />
<asp:ImageButton ID="imgAgregar" runat="server" ImageUrl="images/blank.gif" AlternateText="Agregar" />
<asp:ImageButton ID="imgQuitar" runat="server" ImageUrl="images/blank.gif" AlternateText="Quitar" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:ImageButton ID="imgVerOpciones" runat="server" ImageUrl="images/blank.gif" AlternateText="Opciones" />
<asp:ImageButton ID="imgClonar" runat="server" ImageUrl="images/blank.gif" AlternateText="Clonar" /><br />
<asp:Label ID="lbMensaje" runat="server" /><br />
<asp:Label ID="Label7" runat="server" Text="Buscar" /> <asp:TextBox ID="txtBusqueda" runat="server" />
<asp:ImageButton ID="imgBuscar" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgTodos" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" /><br />
<asp:TextBox ID="txtIdroll" runat="server" Visible="false" />
<asp:Label ID="lblEntidad" runat="server" Visible="false" /><asp:Label ID="lblStatus" runat="server" Visible="false" />
<asp:Label ID="lblRoll" runat="server" Visible="false" /><asp:Label ID="lblJerarquia" runat="server" Visible="false" />
<asp:DataGrid ID="grdRoles" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:ButtonColumn CommandName="select" Text="Sel" />
<asp:BoundColumn DataField="Id_Roll" HeaderText="No." />
<asp:BoundColumn DataField="Rol_Nombre" HeaderText="Rol" />
<asp:BoundColumn DataField="Rol_Estatus" HeaderText="Estatus" />
<asp:BoundColumn DataField="ID_Jerarquia" HeaderText="Nivel" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
