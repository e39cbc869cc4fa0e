<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_catUsuario" %>
<html><body>
<form id="Form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Usuarios" /><br />
<asp:TextBox ID="txtBusqueda" runat="server" />
<asp:ImageButton ID="imgBuscaOrden" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgMuestraTodo" runat="server" ImageUrl="images/blank.gif" AlternateText="Todos" />
<asp:ImageButton ID="imgRegresa" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEdit" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:DataGrid ID="grdUsuarios" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:ButtonColumn CommandName="Select" Text="Sel" />
<asp:BoundColumn DataField="id_persona" HeaderText="No." />
<asp:BoundColumn DataField="nombre" HeaderText="Nombre" />
<asp:BoundColumn DataField="Estatus" HeaderText="Estatus" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
