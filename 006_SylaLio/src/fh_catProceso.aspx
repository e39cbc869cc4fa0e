<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_catProceso" %>
<html><body>
<form id="Form1" runat="server">
<asp:TextBox ID="TextBox1" runat="server" />
<asp:ImageButton ID="imgBuscar" runat="server" ImageUrl="images/blank.gif" AlternateText="Buscar" />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" /><br />
<asp:Label ID="lblIdproceso" runat="server" /> <asp:Label ID="lblDescripcion" runat="server" /> <asp:Label ID="lblEstatus" runat="server" />
<asp:DataGrid ID="grdProceso" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:ButtonColumn CommandName="select" Text="Sel" />
<asp:BoundColumn DataField="ID_Proceso" HeaderText="No." />
<asp:BoundColumn DataField="Prc_Nombre" HeaderText="Proceso" />
<asp:BoundColumn DataField="Est_Nombre" HeaderText="Estatus" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
