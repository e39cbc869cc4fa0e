<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_catProcedimiento" %>
<html><body>
<form id="Form1" runat="server">
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:ImageButton ID="imgProcesosGrupo" runat="server" ImageUrl="images/blank.gif" AlternateText="Procesos" /><br />
<asp:Label ID="lbMensaje" runat="server" /> <asp:Label ID="lblIdProcedimiento" runat="server" />
<asp:DataGrid ID="grdProcedimiento" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:ButtonColumn CommandName="select" Text="Sel" />
<asp:BoundColumn DataField="ID_Procedimiento" HeaderText="No." />
<asp:BoundColumn DataField="Pro_Nombre" HeaderText="Procedimiento" />
<asp:BoundColumn DataField="estatus" HeaderText="Estatus" />
<asp:BoundColumn DataField="pro_ValidaPrioridad" HeaderText="Prioridad" />
<asp:BoundColumn DataField="pro_ValidaZona" HeaderText="Zona" />
<asp:BoundColumn DataField="pro_FechaEntregaCalculada" HeaderText="Fecha calculada" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
