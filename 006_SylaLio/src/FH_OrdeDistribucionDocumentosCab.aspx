<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_OrdeDistribucionDocumentosCab" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Documentos</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbTitulo" runat="server" Text="Documentos" /><br />
<asp:ImageButton ID="imgNuevo" runat="server" ImageUrl="images/blank.gif" AlternateText="Nuevo" OnClick="imgNuevo_Click" />
<asp:ImageButton ID="imgEditar" runat="server" ImageUrl="images/blank.gif" AlternateText="Editar" OnClick="imgEditar_Click" />
<asp:ImageButton ID="imgEliminar" runat="server" ImageUrl="images/blank.gif" AlternateText="Eliminar" OnClick="imgEliminar_Click" /><br />
<asp:DataGrid ID="Gr_Cabecera" runat="server" AutoGenerateColumns="false"><Columns>
<dgc:CheckBoxColumn /><asp:BoundColumn DataField="id_ordenDistribucion" HeaderText="Orden" />
<asp:BoundColumn DataField="Documentos" HeaderText="Documentos" /><asp:BoundColumn DataField="Referencia" HeaderText="Referencia" />
<asp:BoundColumn DataField="id_OrdenDistribucionDoc" />
</Columns></asp:DataGrid>
</form>
</body>
</html>
