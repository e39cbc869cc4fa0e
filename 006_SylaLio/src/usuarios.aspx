<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.Usuarios" %>
<html><body>
<form id="Form1" runat="server">
<asp:Label ID="Label1" runat="server" Text="Nombre" /> <asp:TextBox ID="txtNombre" runat="server" /><br />
<asp:Label ID="Label3" runat="server" Text="Paterno" /> <asp:TextBox ID="txtApPater" runat="server" /><br />
<asp:Label ID="Label2" runat="server" Text="Materno" /> <asp:TextBox ID="txtApMater" runat="server" /><br />
<asp:Label ID="Label5" runat="server" Text="Usuario" /> <asp:TextBox ID="txtAlias" runat="server" /><br />
<asp:Label ID="Label4" runat="server" Text="Contrasena" /> <asp:TextBox ID="txtSeguridad" runat="server" /> <asp:Label ID="lblPWD" runat="server" Visible="false" /><br />
<asp:Label ID="Label8" runat="server" Text="Cuenta" /> <asp:DropDownList ID="cmbCuentas" runat="server" Enabled="false" AutoPostBack="true" OnSelectedIndexChanged="cmbCuentas_SelectedIndexChanged" />
<asp:ImageButton ID="imgReasignar" runat="server" ImageUrl="images/blank.gif" AlternateText="Reasignar" /><br />
<asp:Label ID="Label9" runat="server" Text="Roles" Visible="false" /> <asp:DropDownList ID="cmbRoles" runat="server" /><br />
<asp:Label ID="Label6" runat="server" Text="Rol" /> <asp:DropDownList ID="cmbRol" runat="server" /><br />
<asp:Label ID="Label10" runat="server" Text="Estatus" /> <asp:DropDownList ID="cboEstatus" runat="server">
<asp:ListItem Value="1">Activo</asp:ListItem><asp:ListItem Value="2">Inactivo</asp:ListItem>
</asp:DropDownList><br />
<asp:TextBox ID="txtRoll" runat="server" Visible="false" /><asp:TextBox ID="txtCuenta" runat="server" Visible="false" />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" /><br />
<asp:Label ID="lbMensaje" runat="server" /><br />
<asp:Label ID="Label7" runat="server" Text="Buscar" /> <asp:TextBox ID="txtBusqueda" runat="server" />
<asp:ImageButton ID="imgBuscar" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:DataGrid ID="grdUsuario" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:ButtonColumn CommandName="Select" Text="Sel" />
<asp:BoundColumn DataField="id_persona" HeaderText="No." />
<asp:BoundColumn DataField="per_Nombre" HeaderText="Nombre" />
<asp:BoundColumn DataField="per_Paterno" HeaderText="Paterno" />
<asp:BoundColumn DataField="per_Materno" HeaderText="Materno" />
<asp:BoundColumn DataField="per_Alias" HeaderText="Usuario" />
<asp:TemplateColumn Visible="false" />
<asp:BoundColumn DataField="Estatus" HeaderText="Estatus" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
