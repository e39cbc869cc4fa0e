<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_ProcesoGrupoDetalle" %>
<html><body>
<form id="Form1" runat="server">
Grupo <asp:Label ID="lblIdGrupo" runat="server" /> <asp:Label ID="lblIdGrupoProcesoDet" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" />
<asp:DataGrid ID="grdProcesoGpoDet" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:ButtonColumn CommandName="select" Text="Sel" />
<asp:BoundColumn DataField="ID_ProcesogrupoDetalle" HeaderText="No." />
<asp:BoundColumn DataField="prc_nombre" HeaderText="Proceso" />
<asp:BoundColumn DataField="TiempoDeAtencion" HeaderText="Tiempo de atencion" />
<asp:BoundColumn DataField="est_nombre" HeaderText="Estatus" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
