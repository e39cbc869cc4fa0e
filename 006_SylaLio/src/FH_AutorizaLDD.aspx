<%@ Page Language="C#" AutoEventWireup="true" Inherits="SylaLio.FH_AutorizaLDD" %>
<%@ Register Assembly="SylaLio" Namespace="DataGridControls" TagPrefix="dgc" %>
<html>
<head runat="server"><title>Autorizacion de Long Distance Drive</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lbtitulo" runat="server" Text="Autorizacion de Long Distance Drive" /><br />
<asp:ImageButton ID="imgBack" runat="server" ImageUrl="images/blank.gif" AlternateText="Regresar" OnClick="imgBack_Click" />
<asp:ImageButton ID="imgOrdenDistribucion" runat="server" ImageUrl="images/blank.gif" AlternateText="Orden de distribucion" OnClick="imgOrdenDistribucion_Click" />
<asp:ImageButton ID="imgBuscar" runat="server" ImageUrl="images/blank.gif" AlternateText="Almacenes con existencia" OnClick="imgBuscar_Click" />
<asp:ImageButton ID="imgGeneraPOD" runat="server" ImageUrl="images/blank.gif" AlternateText="POD" OnClick="imgGeneraPOD_Click" />
<asp:ImageButton ID="imgEnviaCorreo" runat="server" ImageUrl="images/blank.gif" AlternateText="Enviar correo" OnClick="imgEnviaCorreo_Click" /><br />
Km <asp:TextBox ID="txtKmLDD" runat="server" /> Autoriza <asp:TextBox ID="txtAutorizaLDD" runat="server" /><br />
<asp:DataGrid ID="grdProductos" runat="server"><Columns><dgc:CheckBoxColumn /></Columns></asp:DataGrid>
<asp:DataGrid ID="grdAlmacenes" runat="server" OnItemDataBound="grdAlmacenes_ItemDataBound" />
</form>
</body>
</html>
