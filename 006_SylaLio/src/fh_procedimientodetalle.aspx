<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_ProcedimientoDetalle" %>
<html><body>
<form id="Form1" runat="server">
Procedimiento <asp:Label ID="lblNoProcedimiento" runat="server" /> <asp:Label ID="lblProceso" runat="server" />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Asignar procesos" />
<asp:DataGrid ID="grdProcesos" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:ButtonColumn CommandName="select" Text="Sel" />
<asp:BoundColumn DataField="id_proceso" HeaderText="No." />
<asp:BoundColumn DataField="Prc_Nombre" HeaderText="Proceso" />
<asp:BoundColumn DataField="Estatus" HeaderText="Estatus" />
<asp:BoundColumn DataField="Det_Secuencia" HeaderText="Secuencia" />
</Columns>
</asp:DataGrid>
</form>
</body></html>
