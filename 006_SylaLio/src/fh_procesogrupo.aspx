<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_procesogrupo" %>
<html><body>
<form id="Form1" runat="server">
Procedimiento <asp:DropDownList ID="cmbProcedimiento" runat="server" />
Prioridad <asp:DropDownList ID="cmbPrioridades" runat="server" />
Zona <asp:TextBox ID="txtZona" runat="server" /><br />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:ImageButton ID="imgProcesos" runat="server" ImageUrl="images/blank.gif" AlternateText="Procesos" /><br />
<asp:Label ID="lblIdGrupo" runat="server" />
<asp:DataGrid ID="grdProcesoGrupo" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:ButtonColumn CommandName="select" Text="Sel" />
<asp:BoundColumn DataField="ID_Grupo" HeaderText="No." />
<asp:BoundColumn DataField="Descripcion" HeaderText="Grupo" />
<asp:BoundColumn DataField="pro_nombre" HeaderText="Procedimiento" />
<asp:BoundColumn DataField="per_razonsocial" HeaderText="Cliente" />
<asp:BoundColumn DataField="id_Prioridad" HeaderText="Prioridad" />
<asp:BoundColumn DataField="id_Zona" HeaderText="Zona" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
