<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.fh_EditProcedimientoDet" %>
<html><body>
<form id="Form1" runat="server">
Procedimiento <asp:Label ID="lblIdProcedimiento" runat="server" /> <asp:Label ID="lblNoProceso" runat="server" /><br />
<asp:ImageButton ID="imgRegresar" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" />
<asp:ImageButton ID="imgGuardar" runat="server" ImageUrl="images/blank.gif" AlternateText="Guardar" /><br />
<asp:Label ID="lbMensaje" runat="server" />
<asp:DataGrid ID="grdProceso" runat="server" AutoGenerateColumns="false">
<Columns>
<asp:ButtonColumn CommandName="select" Text="Sel" />
<asp:BoundColumn DataField="id_proceso" HeaderText="No." />
<asp:BoundColumn DataField="Prc_Nombre" HeaderText="Proceso" />
<asp:BoundColumn DataField="Est_Nombre" HeaderText="Estatus" />
<asp:BoundColumn DataField="Det_Secuencia" HeaderText="Secuencia actual" />
<asp:TemplateColumn HeaderText="Secuencia"><ItemTemplate><asp:TextBox ID="txtSecuencia" runat="server" Text='<%# DataBinder.Eval(Container.DataItem, "Det_Secuencia") %>' /></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
</form>
</body></html>
